using System;
using System.Collections.Generic;
using AppFrameWork;
using NorveVo;
using SelvaDex;

namespace BeltaRex
{
    /// <summary>
    /// Protocol side of the tester: swaps, messages the tester sends, Request settings, GoodCRC,
    /// spec revision, extended messages, fast role swap, message replacement, cable, TBT and EPR.
    ///
    /// Command bytes of this file (16-bit and 32-bit values LE):
    ///   D5 00 B0 [item] [args]  protocol setting (CMD_PROTOCOL_CONFIG), items PROTO_*
    ///   D5 00 B1 [item] [args]  VDM / DP alt mode setting (CMD_VDM_CONFIG, PD_Controller.Vdm.cs), items VDM_*
    ///   DC 00 B2 [item] [args]  runtime: the tester sends a message now (items SEND_*), or answers
    ///                           a query with one 'A' frame (items QUERY_*)
    ///   [reg code] 00 [RDO LE32] [cfg type] [options]  Request setting kept under a USbRegCode (dest = the code)
    /// </summary>
    public partial class PD_Controller
    {
        const byte CMD_PROTOCOL_CONFIG = 0xB0;
        const byte CMD_PROTOCOL_SEND = 0xB2;

        const byte PROTO_DR_SWAP = 0x01, PROTO_PR_SWAP = 0x02, PROTO_VCONN_SWAP = 0x03, PROTO_CABLE_TESTER = 0x04,
                   PROTO_EXT_POWER = 0x05, PROTO_GOODCRC_SPECREV = 0x06, PROTO_DISABLE_MSGS = 0x07, PROTO_UNCHUNKED_EXT = 0x08,
                   PROTO_VDM_REV = 0x09, PROTO_EXT_MSG_RESPONSE = 0x0A, PROTO_FRS_AMS_GOODCRC = 0x0B, PROTO_PS_RDY_GOODCRC = 0x0C,
                   PROTO_TBT_SHORT = 0x0D, PROTO_FRS_SIGNAL = 0x0E, PROTO_CNT_NOT_SEND_EXT = 0x0F, PROTO_REPLACE_MSGS = 0x10,
                   PROTO_EXT_MSG_SETTINGS = 0x11, PROTO_UNTIL_MSGID_ZERO = 0x12, PROTO_IFG_PD = 0x13, PROTO_GOODCRC_DELAY_OFF = 0x14,
                   PROTO_IFG_VDM = 0x15, PROTO_CNT_REPLACE = 0x16, PROTO_NO_GOODCRC_MSG = 0x17, PROTO_MASK_ERRORS = 0x18,
                   PROTO_CHUNK_DELAY = 0x19, PROTO_CHUNK_NO_REPLACE = 0x1A, PROTO_NO_GOODCRC_SOP = 0x1B, PROTO_GOODCRC_MSGID = 0x1C,
                   PROTO_MSGID = 0x1D, PROTO_IFG_GOODCRC = 0x1E, PROTO_PPS_AUTO_REQ = 0x1F, PROTO_CABLE_FLIP = 0x20,
                   PROTO_VDM_DELAY = 0x21, PROTO_CABLE_IRDROP = 0x22, PROTO_UNEXPECTED_AMS = 0x23, PROTO_DRSWAP_AFTER_ENTER = 0x24,
                   PROTO_GOODCRC_MSGID_INC = 0x25, PROTO_VCONN_SWAP_RETRY = 0x26, PROTO_EPR_REQUEST = 0x27, PROTO_TBT_SHORTING = 0x28,
                   PROTO_INTERRUPTS_OFF = 0x29, PROTO_SPEC_REV = 0x2A, PROTO_FRS_AC_TO_DC = 0x2B, PROTO_MAX_CURRENT_SEQ = 0x2C,
                   PROTO_BC12_FIXTURE = 0x2D, PROTO_ASSERTION_MSG = 0x2E;
        const byte SEND_PD_COMMAND = 0x01, SEND_HARD_RESET = 0x02, SEND_VDM_COMMAND = 0x03, SEND_RUNTIME_VDM = 0x04,
                   SEND_SOURCE_CAPS = 0x05, SEND_BIST_DATA = 0x06, SEND_BIST_CM2 = 0x07, SEND_BIST_IDLE_NOISE = 0x08,
                   SEND_BIST_GROUP_NOISE = 0x09;
        const byte QUERY_BIST_GOODCRC_COUNT = 0x40, QUERY_MSG_GROUP_STATUS = 0x41;

        /// <summary>PD revision the tester runs (set by the engine when it picks the PD mode).</summary>
        public static PD_Spec_Revision CurrentSpecRev = PD_Spec_Revision.REVISION_3_0;
        /// <summary>Spec revision (and chunking) of the tester's messages.</summary>
        public static SpecRevision SpecRev;

        static byte[] Le16(int v) { return new[] { (byte)v, (byte)(v >> 8) }; }
        static byte[] Le32(uint v) { return BitConverter.GetBytes(v); }

        bool ProtocolWrite(byte dest, byte command, string desc, byte item, IEnumerable<byte> args)
        {
            List<byte> wBuffer = new List<byte> { command, item };
            wBuffer.AddRange(args);
            return WriteReg(dest, 0x00, wBuffer.ToArray(), wBuffer.Count, desc);
        }

        bool ProtocolConfig(string desc, byte item, params byte[] args)
        {
            return ProtocolWrite(DEST_CONFIG, CMD_PROTOCOL_CONFIG, desc, item, args);
        }

        bool ProtocolSend(string desc, byte item, params byte[] args)
        {
            return ProtocolWrite(DEST_RUNTIME, CMD_PROTOCOL_SEND, desc, item, args);
        }

        /// <summary>Runtime query DC 00 B2 [item]; the answer, or null when none comes.</summary>
        byte[] ProtocolQuery(string desc, byte item)
        {
            byte[] answer = new byte[READ_BUFFER_SIZE];
            return ProtocolSend(desc, item) && ReadReg(ref answer, desc) ? answer : null;
        }

        static List<byte> Bytes(params IEnumerable<byte>[] parts)
        {
            List<byte> all = new List<byte>();
            foreach (IEnumerable<byte> p in parts)
                all.AddRange(p);
            return all;
        }

        #region Swaps
        /// <summary>B0 01 [mode]: data role swap behaviour (send, accept, reject, wait ...).</summary>
        public bool SendDRSwap(DR_SWAP_ENUM mode)
        {
            return ProtocolConfig("SendDRSwap :" + mode, PROTO_DR_SWAP, (byte)mode);
        }

        public bool SendDRSwap()
        {
            return SendDRSwap(DR_SWAP_ENUM.SEND_DR_SWAP);
        }

        /// <summary>B0 02 [mode] [option 1] [option 2]: power role swap behaviour.</summary>
        public bool SendPRSwap(PR_SWAP_ENUM mode, bool option1 = false, bool option2 = false)
        {
            return ProtocolConfig("SendPRSwap :" + mode, PROTO_PR_SWAP, (byte)mode, Flag(option1), Flag(option2));
        }

        public bool SendPRSwap()
        {
            return SendPRSwap(PR_SWAP_ENUM.SEND_PR_SWAP);
        }

        /// <summary>B0 03 [mode] [option 1] [option 2]: VCONN swap behaviour.</summary>
        public bool SendVCONNSwap(VCONN_SWAP_ENUM mode, bool option1 = false, bool option2 = false)
        {
            return ProtocolConfig("SendVCONNSwap :" + mode, PROTO_VCONN_SWAP, (byte)mode, Flag(option1), Flag(option2));
        }

        public bool SendVCONNSwap()
        {
            return SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_SWAP_ON);
        }

        /// <summary>B0 26 [delay ms LE16] [retry count] [initiate]: VCONN swap timing and retries.</summary>
        public bool ConfigureTimeDelay_RetryCntAndInitiateVCONNSwap(int delay_ms, int retryCount, bool initiate)
        {
            return ProtocolConfig("ConfigureTimeDelay_RetryCntAndInitiateVCONNSwap", PROTO_VCONN_SWAP_RETRY, Bytes(Le16(delay_ms), new[] { (byte)retryCount, Flag(initiate) }).ToArray());
        }

        /// <summary>B0 24 [on]: the tester sends DR_Swap after the Enter Mode ACK.</summary>
        public bool InitiateDR_Swap_After_EnterMode_Ack(bool enable)
        {
            return ProtocolConfig("InitiateDR_Swap_After_EnterMode_Ack", PROTO_DRSWAP_AFTER_ENTER, Flag(enable));
        }

        /// <summary>B0 2B [DC supported]: fast role swap power switch from AC to DC.</summary>
        public bool ConfigFRSwapSwitch_AC_To_DC(bool isDCSupported)
        {
            return ProtocolConfig("ConfigFRSwapSwitch_AC_To_DC", PROTO_FRS_AC_TO_DC, Flag(isDCSupported));
        }

        /// <summary>B0 0E: the tester signals fast role swap on CC.</summary>
        public bool FRS_Signal_Init()
        {
            return ProtocolConfig("FRS_Signal_Init", PROTO_FRS_SIGNAL);
        }
        #endregion

        #region Messages the tester sends
        /// <summary>B2 01 [message type LE16] [SOP] [VDM command] [SVID LE16]: the tester sends one message now.</summary>
        public bool SendCommand(PDCommandParameter cmd)
        {
            return ProtocolSend("SendCommand :" + cmd.msgType.DeclaredName(), SEND_PD_COMMAND, Bytes(Le16((int)cmd.msgType), new[] { (byte)cmd.sopType, (byte)cmd.vdmCmd }, Le16((int)cmd.SVID)).ToArray());
        }

        /// <summary>B2 02 [wait for the next message]: the tester sends Hard_Reset.</summary>
        public bool SendHardReset(bool waitForMsg = false)
        {
            return ProtocolSend("SendHardReset", SEND_HARD_RESET, Flag(waitForMsg));
        }

        /// <summary>B2 03 [SVID LE16] [SOP] [message type LE16] [VDM command] [VDM]: SVID given as hex text.</summary>
        public bool SendCommands(string svid, int sopType, int msgType, int vdmCmd, bool isVDM)
        {
            int svidValue = Convert.ToInt32(svid, 16);
            return ProtocolSend("SendCommands", SEND_VDM_COMMAND, Bytes(Le16(svidValue), new[] { (byte)sopType }, Le16(msgType), new[] { (byte)vdmCmd, Flag(isVDM) }).ToArray());
        }

        /// <summary>
        /// B2 04 [VDM command] [SOP] [length] [data]: the tester sends this VDM (e.g. DisplayPort
        /// Status) now; null data sends the command with no data objects.
        /// </summary>
        public bool SendRuntimeCommand(VDM_CMD vdmCmd, byte[] data, SOP_TYPE sopType = SOP_TYPE.SOP)
        {
            data = data ?? new byte[0];
            return ProtocolSend("SendRuntimeCommand :" + vdmCmd.DeclaredName(), SEND_RUNTIME_VDM, Bytes(new[] { (byte)vdmCmd, (byte)sopType, (byte)data.Length }, data).ToArray());
        }

        /// <summary>B2 05 [count] [fixed-supply PDO LE32 ...]: the tester sends Source_Capabilities with these PDOs.</summary>
        public bool SendSourceCapabilities(List<PowerProfile> pdos)
        {
            List<byte> wBuffer = new List<byte> { (byte)pdos.Count };
            foreach (PowerProfile p in pdos)
                wBuffer.AddRange(Le32(FixedPdo(p.Voltage, p.Current)));
            return ProtocolSend("SendSourceCapabilities", SEND_SOURCE_CAPS, wBuffer.ToArray());
        }

        /// <summary>B2 06 [SOP] [BIST mode]: BIST message.</summary>
        public bool SendBistTestData(SOP_TYPE sopType, BIST_TYPE bistType)
        {
            return ProtocolSend("SendBistTestData :" + bistType.DeclaredName(), SEND_BIST_DATA, (byte)sopType, (byte)bistType);
        }

        /// <summary>B2 07 [SOP]: BIST Carrier Mode 2.</summary>
        public bool SendBIST_CM2(SOP_TYPE sopType)
        {
            return ProtocolSend("SendBIST_CM2", SEND_BIST_CM2, (byte)sopType);
        }

        /// <summary>B2 08 [count LE16] [SOP] [noise] [initialise all packets]: BIST test data with idle noise on CC.</summary>
        public bool Send_BISTTestData_IdleNoise_CCline(int count, SOP_TYPE sopType, int noise, bool initAllPackets = false)
        {
            return ProtocolSend("Send_BISTTestData_IdleNoise_CCline", SEND_BIST_IDLE_NOISE, Bytes(Le16(count), new[] { (byte)sopType, (byte)noise, Flag(initAllPackets) }).ToArray());
        }

        /// <summary>B2 09 [count LE16] [SOP] [noise]: BIST test data with group noise on the other CC line.</summary>
        public bool Send_BISTTestData_GrpNoise_AltCCline(int count, SOP_TYPE sopType, int noise)
        {
            return ProtocolSend("Send_BISTTestData_GrpNoise_AltCCline", SEND_BIST_GROUP_NOISE, Bytes(Le16(count), new[] { (byte)sopType, (byte)noise }).ToArray());
        }

        /// <summary>B0 2E [start] [condition index]: assertion message of a test condition.</summary>
        public bool SendAsrtMsg(bool isTstProcStart, byte testCondInd)
        {
            return ProtocolConfig("SendAsrtMsg", PROTO_ASSERTION_MSG, Flag(isTstProcStart), testCondInd);
        }

        /// <summary>
        /// Query B2 40: [BIST count LE32] [GoodCRC count LE32] [GoodCRC failures LE32]; returns the
        /// GoodCRC count (0 when the tester does not answer).
        /// </summary>
        public uint ReadBistGoodCRCCount(out uint bistCount, out uint goodCrcFailCount)
        {
            byte[] answer = ProtocolQuery("ReadBistGoodCRCCount", QUERY_BIST_GOODCRC_COUNT);
            bistCount = answer == null ? 0 : BitConverter.ToUInt32(answer, 0);
            goodCrcFailCount = answer == null ? 0 : BitConverter.ToUInt32(answer, 8);
            return answer == null ? 0 : BitConverter.ToUInt32(answer, 4);
        }

        /// <summary>
        /// Query B2 41 [reset]: [completed] [executed packet count LE16] of the configured message
        /// group.
        /// </summary>
        public FwConfigStatus GetConfigureMsgsStatus(bool reset)
        {
            FwConfigStatus status = new FwConfigStatus();
            byte[] answer = new byte[READ_BUFFER_SIZE];
            if (ProtocolSend("GetConfigureMsgsStatus", QUERY_MSG_GROUP_STATUS, Flag(reset)) && ReadReg(ref answer, "GetConfigureMsgsStatus"))
            {
                status.IsExecutionCompleted = answer[0] != 0;
                status.ExecutedpckCount = answer[1] | (answer[2] << 8);
            }
            return status;
        }
        #endregion

        #region Request settings
        /// <summary>
        /// Fixed/variable Request data object: position bits 28-31, GiveBack 27, Capability
        /// Mismatch 26, USB Communications Capable 25, No USB Suspend 24, Unchunked Extended
        /// Messages 23, operating current bits 19-10 and maximum current bits 9-0 (10 mA units).
        /// </summary>
        static uint FixedRdo(uint position, double maxCurrent, double operatingCurrent, bool giveBack, bool capMismatch, bool usbComm, bool noUsbSuspend, bool unchunked)
        {
            uint rdo = (position & 0xF) << 28 | ((uint)Math.Round(operatingCurrent * 100) & 0x3FF) << 10 | ((uint)Math.Round(maxCurrent * 100) & 0x3FF);
            return rdo | (giveBack ? 1u << 27 : 0) | (capMismatch ? 1u << 26 : 0) | (usbComm ? 1u << 25 : 0) | (noUsbSuspend ? 1u << 24 : 0) | (unchunked ? 1u << 23 : 0);
        }

        /// <summary>
        /// Programmable (PPS) Request data object: position bits 28-31, Capability Mismatch 26,
        /// Unchunked Extended Messages 23, output voltage bits 20-9 (20 mV units), operating current
        /// bits 6-0 (50 mA units).
        /// </summary>
        static uint PpsRdo(uint position, double voltage, double current, bool capMismatch, bool noUsbSuspend, bool unchunked)
        {
            uint rdo = (position & 0xF) << 28 | ((uint)Math.Round(voltage * 50) & 0xFFF) << 9 | ((uint)Math.Round(current * 20) & 0x7F);
            return rdo | (capMismatch ? 1u << 26 : 0) | (noUsbSuspend ? 1u << 24 : 0) | (unchunked ? 1u << 23 : 0);
        }

        bool WriteRequestSetting(USbRegCode reg_code, string desc, uint rdo, Request_Cfg_Type reqType, params byte[] options)
        {
            List<byte> wBuffer = Bytes(Le32(rdo), new[] { (byte)reqType }, options);
            return WriteReg((byte)reg_code, 0x00, wBuffer.ToArray(), wBuffer.Count, desc + " :" + reg_code);
        }

        /// <summary>
        /// Request the tester (as sink) sends, kept under reg_code:
        /// [reg code] 00 [RDO LE32] [cfg type] [validate] [GE USB suspend] [default safe 5 V] [FW config].
        /// dRequestVoltage carries the maximum current of a fixed PDO and dRequestCurrent the
        /// operating current; freq sets GiveBack, higher Capability Mismatch, lower Unchunked
        /// Extended Messages, equal USB Communications Capable.
        /// </summary>
        public bool RequestPacketSetting(USbRegCode reg_code, uint ReqIndex, double dRequestVoltage, double dRequestCurrent, bool freq = false, bool higher = false,
                                         bool lower = false, bool equal = false, Request_Cfg_Type reqType = Request_Cfg_Type.NONE, bool NoUSBSuspend = false,
                                         bool GEUSBSuspend = false, bool DefSafe5V = false, bool FWCfg = false)
        {
            uint rdo = FixedRdo(ReqIndex, dRequestVoltage, dRequestCurrent, freq, higher, equal, NoUSBSuspend, lower);
            return WriteRequestSetting(reg_code, "RequestPacketSetting", rdo, reqType, Flag(GEUSBSuspend), Flag(DefSafe5V), Flag(FWCfg));
        }

        /// <summary>The same Request; the three flags follow GiveBack, Capability Mismatch and Unchunked Extended Messages.</summary>
        public bool RequestPacketSetting(USbRegCode reg_code, uint ReqIndex, double dRequestVoltage, double dRequestCurrent, bool isSinglePort, bool RetUnsupExBitVal, bool IsIgnorePdSpec)
        {
            return RequestPacketSetting(reg_code, ReqIndex, dRequestVoltage, dRequestCurrent, isSinglePort, RetUnsupExBitVal, IsIgnorePdSpec, false);
        }

        /// <summary>The same Request with the Capability Mismatch bit given by isCapMissmatch as well.</summary>
        public bool RequestPacketSetting(USbRegCode reg_code, uint ReqIndex, double dRequestVoltage, double dRequestCurrent, bool freq, bool higher, bool lower, bool equal, bool isCapMissmatch)
        {
            return RequestPacketSetting(reg_code, ReqIndex, dRequestVoltage, dRequestCurrent, freq, higher || isCapMissmatch, lower, equal);
        }

        /// <summary>The same Request with the configuration type given first (the count of this call form is not sent).</summary>
        public bool RequestPacketSetting(USbRegCode reg_code, uint ReqIndex, double dRequestVoltage, double dRequestCurrent, Request_Cfg_Type reqType, int count,
                                         bool freq, bool higher, bool lower, bool equal, bool NoUSBSuspend, bool GEUSBSuspend, bool DefSafe5V)
        {
            return RequestPacketSetting(reg_code, ReqIndex, dRequestVoltage, dRequestCurrent, freq, higher, lower, equal, reqType, NoUSBSuspend, GEUSBSuspend, DefSafe5V);
        }

        /// <summary>
        /// Request built by the caller: [reg code] 00 [0 LE32] [cfg type] [count] [add header]
        /// [data objects LE32 ...].
        /// </summary>
        public bool RequestPacketSetting(USbRegCode reg_code, Request_Cfg_Type reqType, RequestMessage msg, int count = 1, bool addPDH = false)
        {
            List<byte> options = Bytes(new[] { (byte)count, Flag(addPDH) }, msg.GetRawData_InBytes());
            return WriteRequestSetting(reg_code, "RequestPacketSetting", 0, reqType, options.ToArray());
        }

        /// <summary>A captured message resent as the Request: [count] [add header] [header LE16] [data objects LE32 ...].</summary>
        public bool RequestPacketSetting(USbRegCode reg_code, Request_Cfg_Type reqType, PDMessage msg, int count = 1, bool addPDH = false)
        {
            List<byte> options = Bytes(new[] { (byte)count, Flag(addPDH) }, Le16((int)msg.Header));
            foreach (uint dataObject in msg.PayloadList ?? new List<uint>())
                options.AddRange(Le32(dataObject));
            return WriteRequestSetting(reg_code, "RequestPacketSetting", 0, reqType, options.ToArray());
        }

        /// <summary>A PDO taken as the Request data object: [count] [add header] [PDO LE32].</summary>
        public bool RequestPacketSetting(USbRegCode reg_code, Request_Cfg_Type reqType, PDOData pdo, int count = 1, bool addPDH = false)
        {
            return WriteRequestSetting(reg_code, "RequestPacketSetting", 0, reqType, Bytes(new[] { (byte)count, Flag(addPDH) }, Le32(pdo.PdoRawData)).ToArray());
        }

        /// <summary>
        /// Programmable (PPS/AVS) Request kept under reg_code:
        /// [reg code] 00 [RDO LE32] [cfg type] [validate] [AVS volts] [15 V valid] [GE USB suspend].
        /// freq sets Capability Mismatch, higher Unchunked Extended Messages.
        /// </summary>
        public bool RequestPacketSetting_PPS(USbRegCode reg_code, uint ReqIndex, double dRequestVoltage, double dRequestCurrent, bool freq = false, bool higher = false,
                                             Request_Cfg_Type reqType = Request_Cfg_Type.NONE, bool NoUSBSuspend = false, int AVSVoltageInVolts = 0,
                                             bool is15Vvalid = false, bool GEUSBSuspend = false)
        {
            uint rdo = PpsRdo(ReqIndex, dRequestVoltage, dRequestCurrent, freq, NoUSBSuspend, higher);
            return WriteRequestSetting(reg_code, "RequestPacketSetting_PPS", rdo, reqType, (byte)AVSVoltageInVolts, Flag(is15Vvalid), Flag(GEUSBSuspend));
        }

        public bool RequestPacketSetting_PPS(USbRegCode reg_code, Request_Cfg_Type reqType, RequestMessage msg, int count = 1, bool addPDH = false)
        {
            return RequestPacketSetting(reg_code, reqType, msg, count, addPDH);
        }

        /// <summary>
        /// B0 1F [on] [interval LE16] [custom] [header LE16] [RDO LE32]: the tester keeps sending PPS
        /// Requests (custom: the given header and RDO).
        /// </summary>
        public bool PPS_Auto_Request(bool enable, int interval, bool custom, uint header = 0, uint rdo = 0)
        {
            return ProtocolConfig("PPS_Auto_Request", PROTO_PPS_AUTO_REQ, Bytes(new[] { Flag(enable) }, Le16(interval), new[] { Flag(custom) }, Le16((int)header), Le32(rdo)).ToArray());
        }

        /// <summary>
        /// B0 2C [current mA LE16] [start delay ms LE16] [step delay ms LE16] [loops] [floor mA LE16]
        /// [step mA LE16]: Requests with a falling maximum current.
        /// </summary>
        public bool ChangeMaxCurrentInRequestMsgSequence(double current, int startDelay_ms, int stepDelay_ms, int loopCount, int floor_mA, double stepSize)
        {
            return ProtocolConfig("ChangeMaxCurrentInRequestMsgSequence", PROTO_MAX_CURRENT_SEQ, Bytes(Le16((int)Math.Round(current * 1000)), Le16(startDelay_ms), Le16(stepDelay_ms),
                                  new[] { (byte)loopCount }, Le16(floor_mA), Le16((int)Math.Round(stepSize * 1000))).ToArray());
        }

        /// <summary>
        /// B0 27 [a] [b] [c] [header length] [header] [payload length] [payload]: EPR_Request the
        /// tester sends when asked.
        /// </summary>
        public bool Send_EPR_Request_Configuration(int option1, bool option2, int option3, List<byte> header, List<byte> payload)
        {
            return ProtocolConfig("Send_EPR_Request_Configuration", PROTO_EPR_REQUEST, Bytes(new[] { (byte)option1, Flag(option2), (byte)option3, (byte)header.Count }, header,
                                  new[] { (byte)payload.Count }, payload).ToArray());
        }
        #endregion

        #region GoodCRC, message ID, spec revision
        /// <summary>B0 06 [revision]: spec revision of the tester's GoodCRC.</summary>
        public bool Configure_GoodCRC_SpecRev(int specRev)
        {
            return ProtocolConfig("Configure_GoodCRC_SpecRev", PROTO_GOODCRC_SPECREV, (byte)specRev);
        }

        /// <summary>B0 2A [revision bits]: spec revision of the tester's messages.</summary>
        public bool ConfigSpecRev(int specRev)
        {
            return ProtocolConfig("ConfigSpecRev", PROTO_SPEC_REV, (byte)specRev);
        }

        /// <summary>B0 09 [VDM version] [on]: structured VDM version of the tester.</summary>
        public bool SetVDMRevNum(int vdmRev, bool enable = false)
        {
            return ProtocolConfig("SetVDMRevNum", PROTO_VDM_REV, (byte)vdmRev, Flag(enable));
        }

        /// <summary>B0 14 [disable]: GoodCRC delay off.</summary>
        public bool GoodCRCDelay_Disable_Register_API(bool disable = true)
        {
            return ProtocolConfig("GoodCRCDelay_Disable_Register_API", PROTO_GOODCRC_DELAY_OFF, Flag(disable));
        }

        /// <summary>B0 17 [message type LE16] [on] [count] [bring-up] [option 1] [option 2]: no GoodCRC to this message.</summary>
        public bool DisableGoodCRC_IndivdualPDMessage(MsgType msgType, bool enable, int count = 0, bool Bringup = false, bool option1 = false, bool option2 = false)
        {
            return ProtocolConfig("DisableGoodCRC_IndivdualPDMessage", PROTO_NO_GOODCRC_MSG, Bytes(Le16((int)msgType), new[] { Flag(enable), (byte)count, Flag(Bringup), Flag(option1), Flag(option2) }).ToArray());
        }

        /// <summary>B0 1B [SOP] [on]: no GoodCRC to messages of this SOP.</summary>
        public bool Disable_SOP_Specific_GoodCRC(SOP_TYPE sopType, bool enable)
        {
            return ProtocolConfig("Disable_SOP_Specific_GoodCRC", PROTO_NO_GOODCRC_SOP, (byte)sopType, Flag(enable));
        }

        /// <summary>B0 1C [on] [message ID]: GoodCRC with this message ID.</summary>
        public bool Configure_GoodCRC_msgID(bool enable, int msgId)
        {
            return ProtocolConfig("Configure_GoodCRC_msgID", PROTO_GOODCRC_MSGID, Flag(enable), (byte)msgId);
        }

        /// <summary>B0 25 [on]: GoodCRC message ID one above the one received.</summary>
        public bool IncrementGoodCRC_MsgId_by1(bool enable)
        {
            return ProtocolConfig("IncrementGoodCRC_MsgId_by1", PROTO_GOODCRC_MSGID_INC, Flag(enable));
        }

        /// <summary>B0 1D [on] [message type LE16] [message ID] [kind] [option]: send this message with a given message ID.</summary>
        public bool Configure_MsgID(bool enable, MsgType msgType, int msgId, Type_of_Msg kind, bool option)
        {
            return ProtocolConfig("Configure_MsgID", PROTO_MSGID, Bytes(new[] { Flag(enable) }, Le16((int)msgType), new[] { (byte)msgId, (byte)kind, Flag(option) }).ToArray());
        }

        /// <summary>B0 12 [on] [option] [message type LE16]: resend the message until its message ID wraps to zero.</summary>
        public bool ConfiguretoSend_packetUntilMsgID_BcomeZero(bool enable, bool option, MsgType msgType)
        {
            return ProtocolConfig("ConfiguretoSend_packetUntilMsgID_BcomeZero", PROTO_UNTIL_MSGID_ZERO, Bytes(new[] { Flag(enable), Flag(option) }, Le16((int)msgType)).ToArray());
        }

        /// <summary>B0 0B [allow send] [stop after messages] [header data]: GoodCRC during the FRS AMS.</summary>
        public bool Configure_FRS_AMS_GoodCRC(bool crc_allow_snd, bool NumberOfMsg_toStop, bool msgHdr_data)
        {
            return ProtocolConfig("Configure_FRS_AMS_GoodCRC", PROTO_FRS_AMS_GOODCRC, Flag(crc_allow_snd), Flag(NumberOfMsg_toStop), Flag(msgHdr_data));
        }

        /// <summary>B0 0C [GoodCRC to PS_RDY] [toggle] [repeat Request]: GoodCRC of PS_RDY in the FRS AMS.</summary>
        public bool Configure_FRS_AMS_GoodCRC(bool isGoodCRC_PS_Rdy, bool isGoodCRC_PS_Rdy_toggle, bool PS_RDY_inf_req, int port = 1)
        {
            return ProtocolConfig("Configure_FRS_AMS_GoodCRC", PROTO_PS_RDY_GOODCRC, Flag(isGoodCRC_PS_Rdy), Flag(isGoodCRC_PS_Rdy_toggle), Flag(PS_RDY_inf_req), (byte)port);
        }
        #endregion

        #region Message handling
        /// <summary>
        /// B0 07 [mask LE32] [option 1] [option 2]: messages the tester does not send, their
        /// TesterDisableMessages bits ORed into one mask (an empty list clears them all).
        /// </summary>
        public bool ConfigureTesterDisableMessages(List<TesterDisableMessages> messages, bool option1 = false, bool option2 = false)
        {
            uint mask = 0;
            foreach (TesterDisableMessages m in messages)
                mask |= (uint)m;
            return ProtocolConfig("ConfigureTesterDisableMessages", PROTO_DISABLE_MSGS, Bytes(Le32(mask), new[] { Flag(option1), Flag(option2) }).ToArray());
        }

        /// <summary>B0 08 [value] [option 1] [option 2]: Unchunked Extended Messages Supported bit of the tester.</summary>
        public bool SetTesterUnChkExdMsgSupport(int value, bool option1, bool option2)
        {
            return ProtocolConfig("SetTesterUnChkExdMsgSupport", PROTO_UNCHUNKED_EXT, (byte)value, Flag(option1), Flag(option2));
        }

        /// <summary>B0 0A [message type LE16] [response]: how the tester answers this (extended) message.</summary>
        public bool ConfigExtnMsgResponse(MsgType msgType, C2_CustomCfg response)
        {
            return ProtocolConfig("ConfigExtnMsgResponse :" + response, PROTO_EXT_MSG_RESPONSE, Bytes(Le16((int)msgType), new[] { (byte)response }).ToArray());
        }

        /// <summary>B0 11 [header LE32] [length] [data] [on]: extended message the tester sends.</summary>
        public bool ConfigExdMsgSettings(uint header, byte[] data, bool enable = false)
        {
            return ProtocolConfig("ConfigExdMsgSettings", PROTO_EXT_MSG_SETTINGS, Bytes(Le32(header), new[] { (byte)data.Length }, data, new[] { Flag(enable) }).ToArray());
        }

        /// <summary>B0 0F [count LE16] [message type LE16] [VDM command]: skip sending this message count times (counts above 255).</summary>
        public bool CfgCnt_Not_To_Send_Packet_Extended(int count, MsgType msgType, VDM_CMD vdmCmd)
        {
            return ProtocolConfig("CfgCnt_Not_To_Send_Packet_Extended", PROTO_CNT_NOT_SEND_EXT, Bytes(Le16(count), Le16((int)msgType), new[] { (byte)vdmCmd }).ToArray());
        }

        /// <summary>B0 10 [on] [reply LE16] [replacement LE16] [reply kind] [replacement kind]: answer a message with another.</summary>
        public bool Config_Replace_Msgs(bool Action, MsgType replyType, MsgType replacemsg, Type_of_Msg replyTypeVar, Type_of_Msg replcMsgTypeVar)
        {
            return ProtocolConfig("Config_Replace_Msgs", PROTO_REPLACE_MSGS, Bytes(new[] { Flag(Action) }, Le16((int)replyType), Le16((int)replacemsg), new[] { (byte)replyTypeVar, (byte)replcMsgTypeVar }).ToArray());
        }

        /// <summary>B0 16 [count]: how many times the replacement is sent.</summary>
        public bool Config_Count_Replace_Msg(int count)
        {
            return ProtocolConfig("Config_Count_Replace_Msg", PROTO_CNT_REPLACE, (byte)count);
        }

        /// <summary>B0 13: the tester interrupts its PD message with another (interframe gap test).</summary>
        public bool Config_InterFrameGap_PktInterruption_PD()
        {
            return ProtocolConfig("Config_InterFrameGap_PktInterruption_PD", PROTO_IFG_PD);
        }

        /// <summary>B0 15 [on]: the same for VDMs.</summary>
        public bool Config_InterFrameGap_PktInterruption_VDM(bool enable)
        {
            return ProtocolConfig("Config_InterFrameGap_PktInterruption_VDM", PROTO_IFG_VDM, Flag(enable));
        }

        /// <summary>B0 29: both packet interruptions (PD and VDM) off.</summary>
        public bool Disable_both_Interrupt_PD_VDM()
        {
            return ProtocolConfig("Disable_both_Interrupt_PD_VDM", PROTO_INTERRUPTS_OFF);
        }

        /// <summary>B0 1E [gap in 0.1 us LE16] [on] [message type LE16]: interframe gap before the GoodCRC / message.</summary>
        public bool Configure_InterFrameGap_GoodCRC_Delay(int gap, bool enable, MsgType msgType)
        {
            return ProtocolConfig("Configure_InterFrameGap_GoodCRC_Delay", PROTO_IFG_GOODCRC, Bytes(Le16(gap), new[] { Flag(enable) }, Le16((int)msgType)).ToArray());
        }

        /// <summary>B0 18 [mask LE16]: packet errors the tester does not report.</summary>
        public bool MaskPacketErrors(MaskPacketError mask)
        {
            return ProtocolConfig("MaskPacketErrors :" + mask.DeclaredName(), PROTO_MASK_ERRORS, Le16((int)mask));
        }

        /// <summary>B0 19 [delay] [chunk] [on]: delay before a chunk.</summary>
        public bool ChunkingDelayConfiguration(int delay_ms, uint chunk, bool enable = false)
        {
            return ProtocolConfig("ChunkingDelayConfiguration", PROTO_CHUNK_DELAY, (byte)delay_ms, (byte)chunk, Flag(enable));
        }

        /// <summary>B0 1A [chunk count] [chunk] [on]: chunks not replaced by the next message.</summary>
        public bool ChunkNoReplace(int chunks, int chunk, bool enable = false)
        {
            return ProtocolConfig("ChunkNoReplace", PROTO_CHUNK_NO_REPLACE, (byte)chunks, (byte)chunk, Flag(enable));
        }

        /// <summary>B0 23 [on]: the tester handles an unexpected AMS (soft reset) itself.</summary>
        public bool SetUnexpectedAMSHandle(bool enable)
        {
            return ProtocolConfig("SetUnexpectedAMSHandle", PROTO_UNEXPECTED_AMS, Flag(enable));
        }
        #endregion

        #region Cable, TBT, fixtures
        /// <summary>B0 04 [VCONN mV LE16] [option 1] [option 2] [option 3]: tester as cable tester supplying VCONN.</summary>
        public bool PrepareCableTesterMode(double vconn = 5.0, bool option1 = false, bool option2 = false, bool option3 = false)
        {
            return ProtocolConfig("PrepareCableTesterMode", PROTO_CABLE_TESTER, Bytes(Le16((int)Math.Round(vconn * 1000)), new[] { Flag(option1), Flag(option2), Flag(option3) }).ToArray());
        }

        /// <summary>B0 05 [on]: external power connector of the tester.</summary>
        public bool ControlExternalPowerConnector(bool enable)
        {
            return ProtocolConfig("ControlExternalPowerConnector", PROTO_EXT_POWER, Flag(enable));
        }

        /// <summary>B0 20 [on]: flipped cable.</summary>
        public bool EnableCableflipMode(bool enable)
        {
            return ProtocolConfig("EnableCableflipMode", PROTO_CABLE_FLIP, Flag(enable));
        }

        /// <summary>
        /// B0 22 [compensate] [cable kind] [cable] [port] [count] [port A LSADC channels ...]: cable
        /// IR drop compensation of the measured voltages.
        /// </summary>
        public bool CableIrDropConfiguration(bool compensate, LSADC_Configuration lsadc, IrDropCableTypes cableType, TestCable cable, ControllerPort port = ControllerPort.PORT_A)
        {
            List<byte> wBuffer = new List<byte> { Flag(compensate), (byte)cableType, (byte)cable, (byte)port, (byte)lsadc.PortA_Channels.Count };
            foreach (var channel in lsadc.PortA_Channels)
                wBuffer.Add((byte)channel);
            return ProtocolConfig("CableIrDropConfiguration", PROTO_CABLE_IRDROP, wBuffer.ToArray());
        }

        /// <summary>B0 0D [configuration]: TBT fixture VBUS/VCONN shorting switches.</summary>
        public bool SetTBTShortConfiguration(TBT_Configuration configuration)
        {
            return ProtocolConfig("SetTBTShortConfiguration :" + configuration.DeclaredName(), PROTO_TBT_SHORT, (byte)configuration);
        }

        /// <summary>B0 28 [on] [time ms LE32] [VCONN] [CC1 Ra]: timed VBUS short of the TBT fixture.</summary>
        public bool EnableTBTshorting(bool enable, uint time_ms)
        {
            return ProtocolConfig("EnableTBTshorting", PROTO_TBT_SHORTING, Bytes(new[] { Flag(enable) }, Le32(time_ms), new byte[] { 0, 0 }).ToArray());
        }

        /// <summary>The same for VCONN, on the CC line that has Ra (CC1 when isCC1Ra).</summary>
        public bool EnableVCONNTBTshorting(bool enable, uint time_ms, bool isCC1Ra)
        {
            return ProtocolConfig("EnableVCONNTBTshorting", PROTO_TBT_SHORTING, Bytes(new[] { Flag(enable) }, Le32(time_ms), new[] { (byte)1, Flag(isCC1Ra) }).ToArray());
        }

        /// <summary>B0 2D [configuration]: external BC 1.2 fixture.</summary>
        public bool BC_1_2_External_Fixtuer_Control(BC_1_2_TestConfiguration configuration)
        {
            return ProtocolConfig("BC_1_2_External_Fixtuer_Control", PROTO_BC12_FIXTURE, (byte)configuration);
        }

        /// <summary>B0 21 [VDM command] [delay ms LE16]: delay before the tester answers this VDM.</summary>
        public bool Config_VDM_Delay(VDM_CMD vdmCmd, double delay_ms)
        {
            return ProtocolConfig("Config_VDM_Delay", PROTO_VDM_DELAY, Bytes(new[] { (byte)vdmCmd }, Le16((int)Math.Round(delay_ms))).ToArray());
        }
        #endregion
    }
}
