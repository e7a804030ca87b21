/*
 * Decodes USB Power Delivery messages from a captured CC-line waveform file and publishes them to
 * the host's results. Init_Msg builds a USB_PDCCLine from the file and pulls messages one by one.
 * Each message gets a timestamp relative to the trigger, a CRC and residue check, and a decoded
 * payload with VDM command fields. It then goes through a pass that marks which messages came from
 * the tester. The pass uses data-rate windows, the configured tester data role, or cable-specific
 * message rules. The decoded list is then written as rows into the "PacketList" table. The
 * remaining small classes hold report rows, product-capability values parsed from text, and
 * source/sink PDO and SVID mode settings.
 */
using AppFrameWork;
using NorveVo;
using SelvaDex;
using static SelvaDex.HelperC2Lib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace USB_PDModule
{
    /// <summary>
    /// Holds the decode state for one capture at a time: Init_Msg replaces the CC line, the capture
    /// geometry and MsgList on every call, so the timestamp helpers only reflect the most recently
    /// loaded file.
    /// </summary>
    public class PDProtocolDecode
    {
        #region Members
        /// <summary>
        /// Framework host taken from FWAppObj.FWHost in the constructor; it is passed to each
        /// USB_PDCCLine and used to look up the results table.
        /// </summary>
        private Host m_Host;
        /// <summary>
        /// Created anew by each Init_Msg call; ExecuteTermTest also reads raw samples from its
        /// Signal, so it must stay set after decoding.
        /// </summary>
        public USB_PDCCLine m_CCLine = null;
        /// <summary>
        /// Messages in decode order; the origin passes compare each EOP with the entry just before
        /// it, so the order must match the capture order.
        /// </summary>
        public List<PDMessage> MsgList = new List<PDMessage>();
        public string m_strCCLineFilename="";
        public string m_strVBusFilename = "";
        public string m_strILoadFilename = "";
        public bool m_IsResultAvailable = true;
        /// <summary>
        /// Set from the first file name decoded and then kept, because Init_Msg only assigns it
        /// while it is still empty.
        /// </summary>
        public string TestNameRef = "";
        /// <summary>
        /// Used by UpdateMsgsOrigin only when no tester bit-rate pair is found; UNKNOWN disables
        /// that fallback entirely.
        /// </summary>
        public PD_PORT_Type testerDataRole = PD_PORT_Type.UNKNOWN;
        /// <summary>
        /// Forwarded to GetNext_Message on every call, controlling whether the CC line produces
        /// per-bit detail for each message.
        /// </summary>
        public bool m_IsBitListReq = false;
        /// <summary>
        /// Trigger position as a percentage of the record; the timestamp formulas divide the
        /// product with m_RecLength by 100 to turn it into a sample index.
        /// </summary>
        public double m_TrgPosition = 0.0;
        public Int64 m_RecLength = 0;
        /// <summary>
        /// Multiplied by a sample-index difference in every timestamp calculation, and the string
        /// overload formats that product in seconds, so it is used as the time per sample.
        /// </summary>
        public double m_SampleRate = 0;
        #endregion

        /// <summary>
        /// Only records the tester role and bit-list option and binds the host; no capture is read
        /// until Init_Msg is called.
        /// </summary>
        public PDProtocolDecode(PD_PORT_Type tTstrMode = PD_PORT_Type.UNKNOWN, bool isBitListReq = false)
        {
            try
            {
                m_IsBitListReq = false;
                m_IsResultAvailable = true;
                m_Host = FWAppObj.FWHost;
                TestNameRef = "";
                this.testerDataRole = tTstrMode;
                MsgList = new List<PDMessage>();
                this.m_IsBitListReq = isBitListReq;
            }
            catch (System.Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB-PD : PDProtocolDecode() : PDProtocolDecode() -> " + ex.ToString()); }
        }

        /// <summary>
        /// Rebuilds the message as 32-bit words, with the header first and then each payload byte,
        /// and lets CalculateCRC produce both a computed CRC and a residue. A packet fails the
        /// check if the computed CRC differs from the CRC carried in the packet, or if the residue
        /// is not the fixed constant. Either failure marks the message with a Payload error type,
        /// appends text, and adds an error-detail entry.
        /// </summary>
        private void UpdateCRC(PDMessage msg)
        {
            try
            {
                // These message kinds are returned without any CRC fields being set, so their
                // m_CRCComp and m_CRCResidue keep whatever the decoder gave them.
                if (msg.msgType == MsgType.BIST || msg.msgType == MsgType.Cable_Reset || msg.msgType == MsgType.Hard_Reset)
                    return;

                // CRC validation for PD messages.
                CalculateCRC crc_validate_objj = new CalculateCRC();
                List<uint> rawdata = new List<uint>();
                
                for (int i = 0; i < msg.PdoByteList.Count; i++)
                {
                    rawdata.Add(msg.PdoByteList[i]);
                }
                // Pushing header inthe beginning
                rawdata.Insert(0, msg.Header);

                crc_validate_objj.FindCRC(rawdata);

                msg.m_CRCComp = crc_validate_objj.m_CRCComp;
                msg.m_CRCResidue = crc_validate_objj.m_CRCResidue;

                string strMsg = "";
                PDMessageErrorDetails msgerrorDetail = new PDMessageErrorDetails();
                // One Payload error-detail object is built up front, and the same instance is
                // added once for each failing check, so a packet failing both checks holds it
                // twice.
                msgerrorDetail.UpdateErrortype(PDErrorType.Payload);
                
                if (msg.m_CRCComp != msg.m_CRCPkt)
                {
                    msg.UpdateErrorType(PDErrorType.Payload);
                    strMsg = "The calculated CRC" + UsbPDHelper.GetHexString(msg.m_CRCComp, 32) +
                        "is different from that of packet CRC " + UsbPDHelper.GetHexString(msg.m_CRCPkt, 32) + "\n";
                    msg.UpdateError(strMsg);
                    msg.msgErrorLst.Add(msgerrorDetail);
                }
                // The residue is compared with the fixed constant that the message text below
                // reports as 0xC704DD7B; any other residue flags the packet even when the CRC
                // comparison above matched.
                if (msg.m_CRCResidue != 3338984827u)
                {
                    msg.UpdateErrorType(PDErrorType.Payload);
                    strMsg = "The obtained CRC-Residue" + UsbPDHelper.GetHexString(msg.m_CRCResidue, 32) + "is not equal to 0xC704DD7B\n";
                    msg.UpdateError(strMsg);
                    msg.msgErrorLst.Add(msgerrorDetail);
                }
            }
            catch (System.Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB-PD : PDProtocolDecode() : UpdateCRC() -> " + ex.ToString()); }
        }
        /// <summary>
        /// Loads one capture and decodes all its messages, then, when updateIntoResults is true,
        /// sets message origins and fills the results table. The two stages sit in separate try
        /// blocks, so a failure while decoding still lets the origin and table steps run on the
        /// messages gathered so far. The return value is false if either stage threw. IsCablepacket
        /// selects the cable origin rules, and eyeDiagRefInd is handed to the CC line unchanged.
        /// </summary>
        public bool Init_Msg(String fileName, bool updateIntoResults = true, bool IsCablepacket = false, EyeCrossPoint eyeDiagRefInd = EyeCrossPoint.UNKNOWN)
        {
            bool bRet = true;
            try
            {
                // Clearing first means each call's list holds only this file's messages, even
                // though TestNameRef may still name an earlier file.
                this.MsgList.Clear();
                //////////////////////////// extract the testname to add into results table for further temination purpose
                string strtestName = Path.GetFileNameWithoutExtension(fileName);
                if (TestNameRef == "") TestNameRef = strtestName;
                m_strCCLineFilename = fileName;
                m_CCLine = new USB_PDCCLine(m_Host, fileName, true);
                m_CCLine.IsProtDecodeOnly = true;
                m_CCLine.m_EyeCrossPt = eyeDiagRefInd;
                // The trigger position, record length and sample rate are copied here so that
                // UpdateTimestamp and GetTimeStamp can convert sample indexes without going back
                // to the signal.
                m_TrgPosition = m_CCLine.Signal.TriggerPosition;
                m_RecLength = m_CCLine.Signal.RecordLength;
                m_SampleRate = m_CCLine.Signal.SampleRate;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Regular, "##Packets used in Eye diagram");
                // GetNext_Message returning false is the only exit, so decoding runs until the CC
                // line reports no further message.
                while (true)
                {
                    PDMessage pkt = new PDMessage();
                    if (m_CCLine.GetNext_Message(out pkt, this.m_IsBitListReq))
                    {
                        // Timestamps and CRC come first; UpdateVDMParam then reads IsTesterMsg as
                        // the packet has it at decode time, because origins are only assigned
                        // after the whole list is built.
                        UpdateTimestamp(pkt);
                        UpdateCRC(pkt);
                        UpdateVDMParam(ref pkt);

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Regular, $"## Message type : {pkt.msgType.DeclaredName()} " +
                            $"Start time : {pkt.dStartTime} Stop time : {pkt.dStopTime}");

                        this.MsgList.Add(pkt);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (System.Exception)
            {
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB-PD : PDProtocolDecode() : Init_Msg() -> ");
            }
            try
            {
                // Origin marking must precede AddPktListIntoTable_Msg, since the table rows and
                // protocol log read the finished message list.
                if (updateIntoResults)
                {
                    if (IsCablepacket)
                        UpdateMsgsOrigin_cable();
                    else
                        UpdateMsgsOrigin();

                    AddPktListIntoTable_Msg();
                }

                bool bEnableLive = false;
                if (bEnableLive)
                {
                    ExecuteTermTest();
                }

            }
            catch (System.Exception)
            {
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB-PD : PDProtocolDecode() : Init_Msg() -> ");
            }

            return bRet;
        }

        #region update methods

        /// <summary>
        /// Estimates the idle CC-line voltage between packets. It pairs each SOP-type EOP with the
        /// next SOP-type message, and averages the raw samples in the gap after trimming 10% from
        /// each end. For example, an EOP stopping at sample 1000 followed by a message starting at
        /// 2000 trims 100 samples, so samples 1100 to 1899 are averaged. The mean of all gap
        /// averages is then compared with a voltage window to give Pass or Fail.
        /// </summary>
        private void ExecuteTermTest()
        {
            try
            {
                bool Q_tplus_highenuf = false;
                Double dStartOfEndOfPkt = 0; // in samples
                double dEndOfPktq = 0; // in samples
                double dCCVoltage = 0;
                double dCCSum = 0;
                int iCCCount = 0;
                for (int i = 0; i < MsgList.Count; i++)
                {
                    PDMessage pdmsg = MsgList[i];
                    if (pdmsg.sopType != SOP_TYPE.SOP) continue;
                    if (!Q_tplus_highenuf)
                    {
                        if (pdmsg.msgType == MsgType.EOP)
                        {
                            Q_tplus_highenuf = true;
                            dEndOfPktq = pdmsg.dStopIndex;
                            continue;
                        }
                    }
                    else
                    {
                        Q_tplus_highenuf = false; // reset and get for next pkt
                        dStartOfEndOfPkt = pdmsg.dStartIndex;
                        // The gap length times 0.1 is truncated to whole samples, and the trim
                        // keeps the average away from the edges of both packets.
                        Int64 iStartOfEOP = (Int64)((dStartOfEndOfPkt - dEndOfPktq) * 0.1); // split into 10 parts
                        Int64 iStartofEOP_T_prime = (Int64)(dStartOfEndOfPkt - iStartOfEOP);
                        Int64 iEnd_Eofq_tq = (Int64)(dEndOfPktq + iStartOfEOP);

                        double dSegSum = 0.0;
                        double dCCAvg = 0.0;
                        for (Int64 k = iEnd_Eofq_tq; k < iStartofEOP_T_prime; k++)
                        {
                            dSegSum = dSegSum + m_CCLine.Signal.GetSafeData(k);
                        }
                        dCCAvg = dSegSum / (iStartofEOP_T_prime - iEnd_Eofq_tq);
                        dCCSum = dCCSum + dCCAvg;
                        iCCCount++;
                    }
                }

                ControllerConfigEnum cnfgCType = ControllerConfigEnum.USBPDConfig;
                // With cnfgCType set to USBPDConfig and asPerUSB31 true, neither override below
                // matches, so the window stays 0.25 V to 1.5 V.
                double dMinCCV = 0.25;
                double dMaxCCV = 1.5;
                bool asPerUSB31 = true;
                if (asPerUSB31)
                {
                    if (cnfgCType == ControllerConfigEnum.USB31)
                    {
                        dMinCCV = 0.45;
                    }
                    if (cnfgCType == ControllerConfigEnum.USBTypeC)
                    {
                        dMinCCV = 0.85;
                        dMaxCCV = 2.45;
                    }
                }
                else
                {
                    dMinCCV = 0.25;
                    dMaxCCV = 0.61;
                }
                string strRes = "";
                dCCVoltage = dCCSum / iCCCount;
                if (dCCVoltage >= dMinCCV && dCCVoltage <= dMaxCCV)
                {
                    strRes = "Pass";
                }
                else
                {
                    strRes = "Fail";
                }
                string custMsg = "CC-line voltage = " + dCCVoltage.ToString("#0.###") + "V ( Limit: " + dMinCCV.ToString("#0.###") + " ~ " + dMaxCCV.ToString("#0.###") + " V )";

            }
            catch (System.Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB-PD : PDProtocolDecode() : ExecuteTermTest() -> ");
            }

        }
        /// <summary>
        /// Decodes the header and payload into PDO elements and a text description, storing both on
        /// the packet. For VDM messages it also extracts the command and command type. If the VID
        /// element equals vidQualcomm, it reads the first element's SVID command fields and
        /// converts them through DecodePayload into the packet's _QC fields. The packet is passed
        /// by ref, but its fields are changed on the same object.
        /// </summary>
        private void UpdateVDMParam(ref PDMessage pkt)
        {
            try
            {
                var pktHeader = UsbPDHelper.GetHeaderDetails(pkt.Header, pkt.sopType, pkt.msgType);
                var rev3PktPDOElements = UsbPDHelper.GetPdoDataListRev3(pktHeader, pkt.sopType, pkt.PdoByteList, pkt.msgType, pkt.IsTesterMsg, pkt);

                pkt.MsgDesc = UsbPDHelper.GetPayloadDesc(pkt.msgType, rev3PktPDOElements);
                pkt.PdoList = rev3PktPDOElements;

                if (pkt.msgType == MsgType.VDM)
                {
                    PDOElement vdmCmd = new PDOElement();
                    PDOElement vdmCmdType = new PDOElement();
                    if (UsbPDHelper.TryGetPayloadMsgElement(rev3PktPDOElements, PDOEnum.VDM_CMD, out vdmCmd))
                    {
                        pkt.vdmCmd = UsbPDHelper.GetVDMCommandEnum(vdmCmd.ParamValue);
                    }
                    if (UsbPDHelper.TryGetPayloadMsgElement(rev3PktPDOElements, PDOEnum.VDM_CMD_TYPE, out vdmCmdType))
                    {
                        // The decoded command-type value is cast straight to VDM_CMD_Type, so its
                        // numeric value must line up with that enum's members.
                        pkt.vdmCmdType = (VDM_CMD_Type)(int)(vdmCmdType.ParamValue);
                    }

                    // If QC_VDM, update the vardm cmd and type
                    PDOElement vidElem = new PDOElement();
                    uint vidQualcomm = 0x5C6;
                    UsbPDHelper.TryGetPayloadMsgElement(rev3PktPDOElements, PDOEnum.VID, out vidElem);
                    if (vidElem.ParamValue == vidQualcomm)
                    {
                        DecodePayload dp = new DecodePayload();
                        // The SVID command fields are read from element 0, so an empty element
                        // list leaves the _QC fields unset.
                        if (rev3PktPDOElements.Count > 0)
                        {
                            //VDM header values.
                            PDOElement vdm_command = rev3PktPDOElements[0].GetPDOElement(PDOEnum.VDM_SVID_CMD, "");//Command
                            PDOElement vdm_command_type = rev3PktPDOElements[0].GetPDOElement(PDOEnum.VDM_SVID_CMD_TYPE, "");//Command Type
                            pkt.vdmCmd_QC = dp.GetQuickChargeVDM(vdm_command_type.ParamValue);
                            pkt.vdmCmdType_QC = dp.GetQuickChargeVDM_Resp(vdm_command.ParamValue);
                        }
                    }

                }
            }
            catch (Exception) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB-PD : PDProtocolDecode() : UpdateVDMParam() -> "); }

        }
        /// <summary>
        /// Converts sample indexes to time relative to the trigger. For example, a trigger at 50%
        /// of a 1000-sample record puts sample 500 at zero, so a start index of 700 becomes 200
        /// times m_SampleRate and an index of 300 becomes a negative time.
        /// </summary>
        private void UpdateTimestamp(PDMessage pdmsg)
        {
            try
            {
                pdmsg.dStartTime = (pdmsg.dStartIndex - m_TrgPosition * m_RecLength / 100) * m_SampleRate;
                pdmsg.dStopTime = (pdmsg.dStopIndex - m_TrgPosition * m_RecLength / 100) * m_SampleRate;
            }
            catch (System.Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB-PD : PDProtocolDecode() : UpdateTimestamp() -> " + ex); }
        }

        /// <summary>
        /// Decides which messages the tester sent. First it looks for an SOP-type EOP whose data
        /// rate differs by at least 1.5 from the entry before it, where one of the two rates falls
        /// in the 312–313 window. If that is found, every message in the window is marked as
        /// tester. Otherwise, when testerDataRole is known, it marks messages whose data role
        /// matches. Finally, Hard_Reset and Cable_Reset are re-marked using a narrower 312.3–312.8
        /// window, whatever the earlier result was.
        /// </summary>
        private void UpdateMsgsOrigin()
        {
            try
            {
                bool bFound = false;
                double dMinTPrBitRate = 312;
                double dMaxTPrBitRate = 313;
                int i;
                ////////////////////////////////////////
                for (i = 0; i < this.MsgList.Count; i++)
                {
                    PDMessage pdmsg = this.MsgList[i];
                    // Only SOP messages can be the EOP of the pair, but the preceding entry at i -
                    // 1 is read whatever its SOP type.
                    if (pdmsg.sopType != SOP_TYPE.SOP) continue;
                    if (pdmsg.msgType == MsgType.EOP)
                    {
                        if (i > 0)
                        {
                            double prdr = this.MsgList[i - 1].dDataRate;
                            double currdr = this.MsgList[i].dDataRate;
                            double diff = Math.Abs(currdr - prdr);
                            if (diff >= 1.5) // threshold to capture the sop which is next to EOP
                            {
                                if (prdr >= dMinTPrBitRate && prdr <= dMaxTPrBitRate)
                                {
                                    bFound = true;
                                    break;
                                }
                                else if (currdr >= dMinTPrBitRate && currdr <= dMaxTPrBitRate)
                                {
                                    bFound = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Once a qualifying pair exists, the rate window alone decides origin for all
                // messages, including non-SOP ones, and the data role is ignored.
                if (bFound)
                {
                    for (int a = 0; a < this.MsgList.Count; a++)
                    {
                        PDMessage pdmsg = this.MsgList[a];
                        if (pdmsg.dDataRate >= dMinTPrBitRate && pdmsg.dDataRate <= dMaxTPrBitRate)
                        {
                            pdmsg.IsTesterMsg = true;
                        }
                        else
                        {
                            pdmsg.IsTesterMsg = false;
                        }
                    }
                }
                else
                {
                    // With no rate pair and an UNKNOWN tester role, IsTesterMsg keeps its decoded
                    // value, apart from the reset re-marking at the end.
                    if (this.testerDataRole != PD_PORT_Type.UNKNOWN)
                    {
                        PD_PORT_Type msgDataRole = testerDataRole;

                        bool IsEF = false;
                        bool IsSrSnkCap = false;
                        for (i = 0; i < this.MsgList.Count; i++)
                        {
                            PDMessage pdmsg = this.MsgList[i];

                            if (pdmsg.msgDataRole == msgDataRole) pdmsg.IsTesterMsg = true;
                            else pdmsg.IsTesterMsg = false;

                            // IsEF is set by an EF message and takes effect from the next message
                            // on. It stays set only while Src_Snk_Cap or EOP messages follow. Once
                            // a Src_Snk_Cap has been seen, each EOP in that run swaps the expected
                            // role between RP and RD. The swap applies to messages after the EOP,
                            // because the current one is already marked.
                            if (IsEF)
                            {
                                if (pdmsg.msgType == MsgType.Src_Snk_Cap) IsSrSnkCap = true;
                                if (pdmsg.msgType != MsgType.Src_Snk_Cap && pdmsg.msgType != MsgType.EOP) IsEF = false;
                                if (IsSrSnkCap)
                                {
                                    if (pdmsg.msgType != MsgType.Src_Snk_Cap && pdmsg.msgType != MsgType.EOP) IsEF = false;
                                    if (pdmsg.msgType == MsgType.EOP)
                                    {
                                        // Any role other than RP becomes RP, so starting from RD,
                                        // an EOP gives RP and the next EOP gives RD again.
                                        if (msgDataRole == PD_PORT_Type.RP) msgDataRole = PD_PORT_Type.RD;
                                        else msgDataRole = PD_PORT_Type.RP;
                                    }
                                }
                            }
                            if (pdmsg.msgType == MsgType.EF) IsEF = true;
                        }
                    }
                }

                // UFP of customer #2 unit, Cabel response of customer #6, #7, #13 unit, initial message is SOP report 360 bit rate as 360 Mbps or 260Mbps
                // This is just informative, dont apply in pass/fail.
                for (int a = 0; a < this.MsgList.Count; a++)
                {
                    // These bounds lie inside the 312–313 window used above, so a reset at 312.1
                    // is marked as not tester here even if the earlier pass marked it as tester.
                    var pkt = this.MsgList[a];
                    double tBitRate_only = 312.3;
                    double tBitRateonly = 312.8;
                    if (pkt.msgType == MsgType.Hard_Reset || pkt.msgType == MsgType.Cable_Reset)
                    {
                        if (pkt.dDataRate < tBitRate_only || pkt.dDataRate > tBitRateonly) pkt.IsTesterMsg = false;
                        else pkt.IsTesterMsg = true;
                    }
                }

            }
            catch (System.Exception) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB-PD : PDProtocolDecode() : UpdateMsgsOrigin() -> "); }

        }
        /// <summary>
        /// Cable variant of the origin pass. It uses a wider 311–314 window and checks EOPs of
        /// every SOP type. When no rate pair is found, it marks Soft_Reset and initiator VDMs as
        /// tester messages. An EOP is then marked the opposite of whether it follows one of those,
        /// and all other messages are marked as not tester. Exceptions are swallowed without
        /// logging.
        /// </summary>
        private void UpdateMsgsOrigin_cable()
        {
            try
            {
                int i;
                bool bFound = false;
                for (i = 0; i < this.MsgList.Count; i++)
                {
                    PDMessage pdmsg = this.MsgList[i];
                    if (pdmsg.msgType == MsgType.EOP)
                    {
                        if (i > 0)
                        {
                            double prdr = this.MsgList[i - 1].dDataRate;
                            double currdr = this.MsgList[i].dDataRate;
                            double diff = Math.Abs(currdr - prdr);
                            if (diff >= 1.5) // threshold to capture the sop which is next to EOP
                            {
                                // For example, rates of 312.5 before an EOP at 310.0 differ by 2.5
                                // and the first falls in 311–314, so the rate window decides
                                // origin for the whole list.
                                if (prdr >= 311 && prdr <= 314)
                                {
                                    bFound = true;
                                    break;
                                }
                                else if (currdr >= 311 && currdr <= 314)
                                {
                                    bFound = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (bFound)
                {
                    for (i = 0; i < this.MsgList.Count; i++)
                    {
                        PDMessage pdmsg = this.MsgList[i];
                        if (pdmsg.dDataRate >= 311 && pdmsg.dDataRate <= 314)
                        {
                            pdmsg.IsTesterMsg = true;
                        }
                        else
                        {
                            pdmsg.IsTesterMsg = false;
                        }
                    }
                }
                else
                {
                    for (i = 0; i < this.MsgList.Count; i++)
                    {
                        PDMessage pdmsg = this.MsgList[i];
                        if (pdmsg.msgType == MsgType.Soft_Reset || pdmsg.msgType == MsgType.VDM && pdmsg.vdmCmdType == VDM_CMD_Type.VDM_INIATOR)
                            pdmsg.IsTesterMsg = true;
                        else if (pdmsg.msgType == MsgType.EOP)
                        {
                            // An EOP at index 0 has no predecessor and is left with its decoded
                            // IsTesterMsg value.
                            if (i > 0)
                            {
                                var prepacket = this.MsgList[i - 1];
                                var prepacketmsgtype = prepacket.msgType;
                                var prevpacketVDMCmdType = prepacket.vdmCmdType;
                                if (prepacketmsgtype == MsgType.Soft_Reset || (prepacketmsgtype == MsgType.VDM && prevpacketVDMCmdType == VDM_CMD_Type.VDM_INIATOR)) pdmsg.IsTesterMsg = false;
                                else pdmsg.IsTesterMsg = true;
                            }
                        }
                        else pdmsg.IsTesterMsg = false;
                    }
                }

            }
            catch (System.Exception) { }

        }
        #endregion

        #region Public Functions.
        /// <summary>
        /// Numeric timestamp for an integer sample index, using the same trigger-relative formula
        /// as UpdateTimestamp; it returns 0 if the calculation throws.
        /// </summary>
        public double GetTimeStamp(Int64 dSamInd)
        {
            double dRet = 0;
            try
            {
                dRet = (dSamInd - m_TrgPosition * m_RecLength / 100) * m_SampleRate;
            }
            catch (System.Exception) { dRet = 0; FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB-PD : PDProtocolDecode() : GetTimeStamp() -> "); }
            return dRet;
        }
        /// <summary>
        /// String overload for fractional indexes; the result is formatted in seconds, and "-" is
        /// returned if formatting fails.
        /// </summary>
        public String GetTimeStamp(double dSamInd)
        {
            string dRet = "";
            try
            {
                double dstamp = (dSamInd - m_TrgPosition * m_RecLength / 100) * m_SampleRate;
                dRet = FormatTime(dstamp, Units.Seconds);
            }
            catch (System.Exception) { dRet = "-"; FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB-PD : PDProtocolDecode() : GetTimeStamp() -> "); }
            return dRet;
        }
        #endregion

        #region Local Members
        /// <summary>
        /// Logs the whole message list through ModuleHelper, then appends one row per message to
        /// the "PacketList" table if that table exists. The row holds names, roles, ID, type,
        /// description, start and stop times, data rate, type ordinal, header, payload bytes, two
        /// blank columns and the gap from the previous message. The column order has to match the
        /// table's layout, because rows are plain ArrayLists.
        /// </summary>
        private void AddPktListIntoTable_Msg()
        {
            try
            {
                var PktListTable = m_Host.ResultsKeeper.GetTable("PacketList");
                // Logging happens before the null check, so protocol data is recorded even when no
                // PacketList table exists.
                ModuleHelper.LogProtocolData(TestNameRef, MsgList, true);
                if (PktListTable != null)
                {

                    ModuleHelper.AddTestnameIntoPktListTable(TestNameRef);

                    double PrevEndSamInd = 0;
                    for (int i = 0; i < MsgList.Count; i++)
                    {
                        ArrayList rowData = new ArrayList();
                        PDMessage pkt = MsgList[i];
                        rowData.Add(pkt.sopType.DeclaredName());
                        rowData.Add(pkt.msgDataRole.DeclaredName() + "/" + pkt.msgPwrRole.DeclaredName());
                        rowData.Add(pkt.msgID.ToString());
                        rowData.Add(pkt.msgType.DeclaredName());
                        rowData.Add(pkt.MsgDesc);
                        string strStartTime = GetTimeStamp(pkt.dStartIndex);
                        rowData.Add(strStartTime);
                        string strStopTime = GetTimeStamp(pkt.dStopIndex);
                        rowData.Add(strStopTime);
                        rowData.Add(ModuleHelper.FormatNumber(pkt.dDataRate, Units.Seconds));
                        rowData.Add(((int)pkt.msgType).ToString()); //msgType order no used for sorting or any reference
                        // The header is shown as at least four hex digits, so 0x1A1 becomes
                        // "0x01A1".
                        rowData.Add("0x" + pkt.Header.ToString("X").PadLeft(4, '0'));
                        string strPDO = "";
                        for (int j = 0; j < pkt.PdoByteList.Count; j++)
                        {
                            // Each byte is written as two hex digits followed by a dash, so bytes
                            // 1 and 171 give "0x01-0xAB-" with a trailing dash.
                            strPDO = strPDO + "0x" + pkt.PdoByteList[j].ToString("X").PadLeft(2, '0') + "-";
                        }
                        rowData.Add(strPDO);
                        rowData.Add("");
                        rowData.Add("");  //kept for alignment bet msg decoder & results addition
                        // The first row has no predecessor and records a gap of 0, which is added
                        // as an integer rather than a formatted string.
                        if (i == 0)
                        {
                            PrevEndSamInd = pkt.dStopIndex;
                            rowData.Add(0);
                        }
                        else
                        {
                            // The gap runs from the previous message's stop to this one's start.
                            // For example, a stop at 1000 and a start at 1500 gives 500 times
                            // m_SampleRate, formatted as seconds.
                            double Diff = (pkt.dStartIndex - PrevEndSamInd) * m_SampleRate;
                            rowData.Add(ModuleHelper.FormatTime(Diff, Units.Seconds));
                            PrevEndSamInd = pkt.dStopIndex;
                        }
                        PktListTable.AddRowData(rowData);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PDProtocolDecode : AddPktListIntoTable_Msg", ex);
            }
        }

        #endregion
    }

    /// <summary>
    /// One report row: a parameter name plus two value strings, one for the file and one for the
    /// product capability. A null argument is stored as an empty string.
    /// </summary>
    public class PD_ReportDataRowInfo
    {
        public string strParamName = "";
        public string strParamVIfile = "";
        public string strParamProdCap = "";

        /// <summary>
        /// With only a name given, both value columns show "-".
        /// </summary>
        public PD_ReportDataRowInfo(string strN)
        {
            Init(strN, "-", "-");
        }
        public PD_ReportDataRowInfo(string strN, string strV1, string strV2)
        {
            Init(strN, strV1, strV2);
        }
        public void Init(string strN, string strV1, string strV2)
        {
            strParamName = strN ?? "";
            strParamVIfile = strV1 ?? "";
            strParamProdCap = strV2 ?? "";
        }
    }
    /// <summary>
    /// A product-capability value kept both as text and as a number. Assigning the text property
    /// also parses it into SpecValue or DecValue, so the text property should be set instead of the
    /// fields when both need to agree.
    /// </summary>
    public class ProdCapElement
    {
        public bool IsSelected = false;
        public bool IsValReq = false;
        public uint SpecValue = 0;
        public double DecValue = 0;
        public string m_SpecStrValue = "";
        public string m_DecStrValue = "";
        public ProdCapElement()
        {
            IsSelected = false;
            IsValReq = false;
            SpecValue = 0;
            DecValue = 0;
            m_SpecStrValue = "";
            m_DecStrValue = "";
        }
        /// <summary>
        /// The setter needs a non-null value, since it calls ToUpper on it. Text containing YES
        /// sets 1, and otherwise text containing NO sets 0. A hex "0x" string or a plain unsigned
        /// integer then overrides that. For example, "0x1F" gives 31. Text matching none of these
        /// keeps the previous SpecValue.
        /// </summary>
        public string SpecStrValue
        {
            get { return m_SpecStrValue; }
            set
            {
                m_SpecStrValue = value;
                string strtmp = m_SpecStrValue;
                // Contains is a substring test, so words like "NONE" or "UNKNOWN" also match NO
                // and set 0.
                if (strtmp.ToUpper().Contains("YES"))
                {
                    SpecValue = 1;
                }
                else if (strtmp.ToUpper().Contains("NO"))
                {
                    SpecValue = 0;
                }

                if (strtmp.Trim().ToUpper().StartsWith("0X")) // hex number
                {
                    strtmp = strtmp.Remove(0, 2);
                    uint iVal;
                    if (uint.TryParse(strtmp, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out iVal))
                    {
                        SpecValue = iVal;
                    }
                }
                else
                {
                    uint iVal;
                    if (uint.TryParse(strtmp, out iVal))
                    {
                        SpecValue = iVal;
                    }
                }
            }
        }
        /// <summary>
        /// Removes double quotes first, then applies the same YES/NO and hex rules as SpecStrValue.
        /// Non-hex text is parsed as a double with the current culture, so "2.5" sets 2.5 where the
        /// decimal separator is a dot.
        /// </summary>
        public string DecStrValue
        {
            get { return m_DecStrValue; }
            set
            {
                double dVal = 0;
                m_DecStrValue = value;
                m_DecStrValue = m_DecStrValue.Replace("\"", "");
                string strtmp = m_DecStrValue;

                if (strtmp.ToUpper().Contains("YES"))
                {
                    dVal = 1;
                    DecValue = dVal;
                }
                else if (strtmp.ToUpper().Contains("NO"))
                {
                    dVal = 0;
                    DecValue = dVal;
                }

                if (strtmp.Trim().ToUpper().StartsWith("0X")) // hex number
                {
                    strtmp = strtmp.Remove(0, 2);
                    long iVal;
                    // Hex text is parsed as a signed long before it is stored in the double, so
                    // "0xFF" becomes 255.
                    if (long.TryParse(strtmp, System.Globalization.NumberStyles.HexNumber, null, out iVal))
                    {
                        DecValue = iVal;
                    }
                }
                else
                {
                    if (double.TryParse(strtmp, out dVal))
                    {
                        DecValue = dVal;
                    }
                }
            }
        }
    }
    /// <summary>
    /// A YES/NO/NONE capability flag whose text and integer forms are kept in sync by the two
    /// property setters.
    /// </summary>
    public class ProdCapCheckElement
    {
        public bool IsSelected = false;
        private int m_CapValue = 0; // 1 - YES,0 - NO, 2 - NONE
        private string m_CapDesc = "";
        public ProdCapCheckElement()
        {
            IsSelected = false;
            m_CapValue = 0; // 1 - YES,0 - NO, 2 - NONE
            m_CapDesc = "";
        }
        public string CapDesc
        {
            get { return m_CapDesc; }
            set
            {
                m_CapDesc = value;
                // NONE is tested first because "NONE" also contains "NO". Text matching none of
                // the keywords leaves m_CapValue unchanged.
                if (m_CapDesc.ToUpper().Contains("NONE")) m_CapValue = 2;
                else if (m_CapDesc.ToUpper().Contains("YES") || m_CapDesc.ToUpper().Contains("TRUE")) m_CapValue = 1;
                else if (m_CapDesc.ToUpper().Contains("NO") || m_CapDesc.ToUpper().Contains("FALSE")) m_CapValue = 0;
            }
        }
        public int CapValue
        {
            get { return m_CapValue; }
            // Only 0, 1 and 2 rewrite the description; any other number is stored while the
            // previous text is kept.
            set
            {
                m_CapValue = value;
                if (m_CapValue == 0) m_CapDesc = "NO";
                else if (m_CapValue == 1) m_CapDesc = "YES";
                else if (m_CapValue == 2) m_CapDesc = "NONE";
            }
        }
    }

    /// <summary>
    /// Capability fields for one source PDO; each field is a ProdCapElement, so its value can be
    /// loaded from text.
    /// </summary>
    public class SOURCE_PDO
    {
        //Regular
        public PowerSupplyType Supply_Type = PowerSupplyType.FIXED_SUPPLY;
        public ProdCapElement Voltage = new ProdCapElement();
        public ProdCapElement MaxVoltage = new ProdCapElement();
        public ProdCapElement MinVoltage = new ProdCapElement();
        public ProdCapElement MaxCurrent = new ProdCapElement();
        public ProdCapElement PeakCurrent = new ProdCapElement();
        public ProdCapElement MaxPower = new ProdCapElement();
        //This contains the index in msg.Source_Cap_MsgPayLoad. It is NOT the actual PDO Index
        public int PDO_Index = 0;

        /// <summary>
        /// Each instance gets its own elements, so editing one PDO's values never affects another.
        /// </summary>
        public SOURCE_PDO()
        {
            PDO_Index = 0;
            Supply_Type = PowerSupplyType.FIXED_SUPPLY;
            Voltage = new ProdCapElement();
            MaxVoltage = new ProdCapElement();
            MinVoltage = new ProdCapElement();
            MaxCurrent = new ProdCapElement();
            MaxPower = new ProdCapElement();
            PeakCurrent = new ProdCapElement();
        }
    }

    /// <summary>
    /// Capability fields for one sink PDO, built the same way as SOURCE_PDO, with operating current
    /// and power in place of peak current and maximum power.
    /// </summary>
    public class SINK_PDO
    {
        //Regular
        public PowerSupplyType Supply_Type = PowerSupplyType.FIXED_SUPPLY;
        public ProdCapElement Voltage = new ProdCapElement();
        public ProdCapElement MaxVoltage = new ProdCapElement();
        public ProdCapElement MinVoltage = new ProdCapElement();
        public ProdCapElement OpCurrent = new ProdCapElement();
        public ProdCapElement OpPower = new ProdCapElement();

        public ProdCapElement MaxCurrent = new ProdCapElement();

        //This contains the index in msg.Source_Cap_MsgPayLoad. It is NOT the actual PDO Index
        public int PDO_Index = 0;

        public SINK_PDO()
        {
            PDO_Index = 0;
            Supply_Type = PowerSupplyType.FIXED_SUPPLY;
            Voltage = new ProdCapElement();
            MaxVoltage = new ProdCapElement();
            MinVoltage = new ProdCapElement();
            OpCurrent = new ProdCapElement();
            OpPower = new ProdCapElement();
            MaxCurrent = new ProdCapElement();
        }
    }

    /// <summary>
    /// Settings for one SVID: the allowed mode count range, whether the mode is fixed, and the list
    /// of modes with their mask and value.
    /// </summary>
    public class PD_VI_SVIDInfo
    {
        public SelectStatus IsModeFixed = SelectStatus.UNKNOWN;
        public int iModeMin = 0; // VI min allowed
        public int iModeMax = 0; //VI max allowed
        public int SVIDValue = 0;
        public List<PD_VI_SVIDModeInfo> ModeList = new List<PD_VI_SVIDModeInfo>();
        public PD_VI_SVIDInfo()
        {
            IsModeFixed = SelectStatus.UNKNOWN;
            iModeMin = 0; // VI min allowed
            iModeMax = 0; //VI max allowed
            SVIDValue = 0;
            ModeList = new List<PD_VI_SVIDModeInfo>();
        }
    }

    /// <summary>
    /// One SVID mode, stored as a 32-bit mask and value pair, with a flag for whether entering it
    /// is enabled.
    /// </summary>
    public class PD_VI_SVIDModeInfo
    {
        public Status IsEnterEnabled = Status.UNKNOWN;
        public UInt32 uiModeMask = 0;
        public UInt32 uiModeValue = 0;

        public PD_VI_SVIDModeInfo()
        {
            IsEnterEnabled = Status.UNKNOWN;
            uiModeMask = 0;
            uiModeValue = 0;
        }
    }
}
