using System;
using System.Collections.Generic;
using AppFrameWork;
using AppFrameWork.WebAppModels;
using SelvaDex;

namespace BeltaRex
{
    /// <summary>How the tester (as sink) sends its EPR_Request (PD_Controller_C2Gen2.EPRRequestMessage).</summary>
    public enum EPRReqConfiguration
    {
        Inform,
        REQUEST_PROGRAMMING
    }

    /// <summary>
    /// Settings and reads of the automation API (BrivatraC2Controller): controller links, EPR test
    /// settings, soft reset answers, AMS interruption, auto test mode, TBT VCONN shorting, D+/D-,
    /// Type-C current, sniffer, trigger output, stepped loading, ADCs and capabilities.
    ///
    /// Command bytes of this file (same frames as PD_Controller.Protocol.cs, 16-bit and 32-bit values LE):
    ///   D5 00 B0 2F [on]                                   EPR test flag
    ///   D5 00 B0 30                                        the tester sends EPR_Mode (Exit)
    ///   D5 00 B0 31 [configuration]                        EPR PPS e-load configuration (PPSELOADCFG)
    ///   D5 00 B0 32 [on]                                   EPR_Request sent unchunked
    ///   D5 00 B0 33 [on]                                   the tester sends SOP' Discover Identity
    ///   D5 00 B0 34 [response]                             answer to Soft_Reset
    ///   D5 00 B0 35 [response] [SOP]                       answer to Soft_Reset during a VDM
    ///   D5 00 B0 36 [duration LE16] [port]                 glitch after attach
    ///   D5 00 B0 37 [default] [expected LE16] [configured LE16] [expected kind] [configured kind]
    ///               [SOP] [port] [interrupt own message] [length] [payload]   message that interrupts an AMS
    ///   D5 00 B0 38 [on]                                   auto test mode
    ///   D5 00 B0 39 [port] [cable] [data role] [power role]                     auto test at maximum power
    ///   D5 00 B0 3A [port] [cable] [data role] [power role] [supply] [PDO] [mV LE16] [mA LE16]
    ///               [e-load] [e-load mode] [e-load %]                           auto test, user defined
    ///   D5 00 B0 3B [current mA LE16] [on]                 Type-C current of a non-PD tester
    ///   D5 00 B0 3C [on] [test cable on both ports] [option]                    sniffer mode
    ///   D5 00 B0 3D [rising edge] [duration us LE16]       trigger output pulse
    ///   D5 00 B0 3E [start mA LE16] [step mA LE16] [stop mA LE16] [drop mV LE16] [interval ms LE16]
    ///               [mode] [option 1 LE16] [reverse] [option 2 LE16] [option 3 LE16] [option 4 LE16]
    ///                                                      stepped load until the voltage drops
    ///   D5 00 B0 3F [on]                                   D+ shorted to D-
    ///   D5 00 B0 40 [channel] [mV LE16]                    D+ or D- voltage
    ///   D5 00 B0 41 [on]                                   QC 2.0/3.0 source emulation
    ///   D5 00 B0 42 [channel LE16] [LSADC0] [LSADC1] [LSADC2]                   LSADC channels
    ///   D5 00 B0 43                                        HSADC DMA capture
    ///   D5 00 B0 0D [configuration] 01 [CC1 Ra]            TBT fixture shorting of VCONN (B0 0D of SetTBTShortConfiguration)
    ///   DC 00 B2 42 [tester] -> [length LE16] [header LE16] [data objects LE32 ...]   capabilities
    ///   DC 00 B2 43 -> [mV LE32]                           HSADC value
    ///   DC 00 B2 44 -> [mA LE32]                           D+ current
    /// Soft_Reset goes as SendCommand (B2 01), BIST Test Data as SendBistTestData (B2 06).
    /// </summary>
    public partial class PD_Controller
    {
        const byte PROTO_EPR_TEST_FLAG = 0x2F, PROTO_EPR_MODE_EXIT = 0x30, PROTO_EPR_PPS_ELOAD = 0x31, PROTO_EPR_UNCHUNKED_REQ = 0x32,
                   PROTO_SOP_PRIME_DISCOV_ID = 0x33, PROTO_SOFT_RESET_RESPONSE = 0x34, PROTO_SOFT_RESET_RESPONSE_VDM = 0x35,
                   PROTO_GLITCH_AFTER_ATTACH = 0x36, PROTO_INTERRUPT_AMS = 0x37, PROTO_AUTO_TEST = 0x38, PROTO_AUTO_TEST_MAX_POWER = 0x39,
                   PROTO_AUTO_TEST_USER = 0x3A, PROTO_TYPEC_NON_PD = 0x3B, PROTO_SNIFFER = 0x3C, PROTO_TRIGGER_OUT = 0x3D,
                   PROTO_MODERATE_LOAD = 0x3E, PROTO_DPDM_SHORT = 0x3F, PROTO_DPDM_VOLTAGE = 0x40, PROTO_QC_SOURCE = 0x41,
                   PROTO_ADC_CONFIG = 0x42, PROTO_HSADC_DMA = 0x43;
        const byte QUERY_CAPABILITIES = 0x42, QUERY_HSADC = 0x43, QUERY_DPLUS_CURRENT = 0x44;

        static byte[] Milli16(double value) { return Le16((int)Math.Round(value * 1000)); }

        #region Controller links
        /// <summary>Forgets the tester addresses recorded per controller index (UpdateBRIVATRAControllerConfig).</summary>
        public static void ClearBRIVATRAControllerEthernetConfig()
        {
            if (FWAppObj.FWHost != null && FWAppObj.FWHost.HW_Connection_Infos != null)
                FWAppObj.FWHost.HW_Connection_Infos.Clear();
        }

        /// <summary>Gives this controller (at the active controller index) its own link to the tester at ipAddress (multi-controller mode).</summary>
        public void InitializeCustomEthernetCommunication(string ipAddress)
        {
            DisposeCustomEthernetCommunication();
            multiPortEthernetLink = new BrivatraEthernetLink_C2(ipAddress);
            s_ControllerLinks[FWAppObj.FWHost.Controller_Index] = multiPortEthernetLink;
        }

        /// <summary>Gives this controller its own link to the tester address UpdateBRIVATRAControllerConfig recorded.</summary>
        public void InitBRIVATRAEthernetlink()
        {
            InitializeCustomEthernetCommunication(BrivatraEthernetLink_C2.m_ipAddress);
        }

        /// <summary>Closes this controller's own link; InitilizePort opens it again.</summary>
        public void DisposeCustomEthernetCommunication()
        {
            if (multiPortEthernetLink != null)
                multiPortEthernetLink.Dispose();
        }
        #endregion

        #region Messages, EPR
        /// <summary>The tester sends Soft_Reset (SendCommand, B2 01).</summary>
        public bool SendSoftReset()
        {
            return SendCommand(new NorveVo.PDCommandParameter { msgType = MsgType.SoftReset, sopType = SOP_TYPE.SOP });
        }

        /// <summary>The tester sends BIST Test Data (SendBistTestData, B2 06).</summary>
        public bool Send_BIST_Test_Data_Temp(SOP_TYPE sopType)
        {
            return SendBistTestData(sopType, BIST_TYPE.BIST_Test_Data);
        }

        public bool Send_EPR_TestFlag(bool enable)
        {
            return ProtocolConfig("Send_EPR_TestFlag", PROTO_EPR_TEST_FLAG, Flag(enable));
        }

        public bool Send_EPR_Mode_Exit_Configuration()
        {
            return ProtocolConfig("Send_EPR_Mode_Exit_Configuration", PROTO_EPR_MODE_EXIT);
        }

        public bool Send_EPR_PPS_Eload_Configuration(byte ppsEloadCfg)
        {
            return ProtocolConfig("Send_EPR_PPS_Eload_Configuration", PROTO_EPR_PPS_ELOAD, ppsEloadCfg);
        }

        public bool Send_EPR_Unchunked_Request_Configuration(bool isUnchunked)
        {
            return ProtocolConfig("Send_EPR_Unchunked_Request_Configuration", PROTO_EPR_UNCHUNKED_REQ, Flag(isUnchunked));
        }

        public bool Send_SOP_Prime_DiscovID_Configuration(bool isSendSOPPrimeDiscId)
        {
            return ProtocolConfig("Send_SOP_Prime_DiscovID_Configuration", PROTO_SOP_PRIME_DISCOV_ID, Flag(isSendSOPPrimeDiscId));
        }

        /// <summary>How the tester answers Soft_Reset; the frame stays in m_databuffer_PDC for a message group.</summary>
        public bool ConfigureSoftResetResponse(int respMsgVal)
        {
            return ProtocolConfig("ConfigureSoftResetResponse", PROTO_SOFT_RESET_RESPONSE, (byte)respMsgVal);
        }

        public bool ConfigureSoftResetResponseForVDMMsg(int respMsgVal, SOP_TYPE sopType)
        {
            return ProtocolConfig("ConfigureSoftResetResponseForVDMMsg", PROTO_SOFT_RESET_RESPONSE_VDM, (byte)respMsgVal, (byte)sopType);
        }

        public bool Configure_GlitchAfterAttach_Msg(int iGlitch_Duration, ControllerPort port = ControllerPort.PORT_1)
        {
            return ProtocolConfig("Configure_GlitchAfterAttach_Msg", PROTO_GLITCH_AFTER_ATTACH, Bytes(Le16(iGlitch_Duration), new[] { (byte)port }).ToArray());
        }

        /// <summary>
        /// When the expected message arrives the tester interrupts the AMS with the configured one
        /// (with the given payload, none when null); setDefault returns to normal handling.
        /// </summary>
        public bool Configure_Msg_To_Interupt_AMS(bool setDefault, MsgType expectedMsg, MsgType configuredMsg, Type_of_Msg expectedKind, Type_of_Msg configuredKind,
                                                  int payloadLength, List<byte> payload, SOP_TYPE sopType, ControllerPort port, bool interruptTxMsg)
        {
            List<byte> data = payload ?? new List<byte>();
            return ProtocolConfig("Configure_Msg_To_Interupt_AMS", PROTO_INTERRUPT_AMS, Bytes(new[] { Flag(setDefault) }, Le16((int)expectedMsg), Le16((int)configuredMsg),
                                  new[] { (byte)expectedKind, (byte)configuredKind, (byte)sopType, (byte)port, Flag(interruptTxMsg), (byte)payloadLength },
                                  data.GetRange(0, Math.Min(payloadLength, data.Count))).ToArray());
        }
        #endregion

        #region Auto test mode
        public bool SetAutoTestMode(bool enable)
        {
            return ProtocolConfig("SetAutoTestMode", PROTO_AUTO_TEST, Flag(enable));
        }

        public bool ConfigureAutoTestMode_MaxPower(ControllerPort port, SelvaDex.CableType cable, PortDataRole dataRole, Port_Power_Role powerRole)
        {
            return ProtocolConfig("ConfigureAutoTestMode_MaxPower", PROTO_AUTO_TEST_MAX_POWER, (byte)port, (byte)cable, (byte)dataRole, (byte)powerRole);
        }

        public bool ConfigureAutoTestMode_UserDefined(ControllerPort port, SelvaDex.CableType cable, PortDataRole dataRole, Port_Power_Role powerRole, PowerSupplyType supplyType,
                                                      int pdoIndex, double voltage_mV, double current_mA, int eloadHandle, int eloadMode, int eloadPercent)
        {
            return ProtocolConfig("ConfigureAutoTestMode_UserDefined", PROTO_AUTO_TEST_USER, Bytes(new[] { (byte)port, (byte)cable, (byte)dataRole, (byte)powerRole, (byte)supplyType, (byte)pdoIndex },
                                  Le16((int)Math.Round(voltage_mV)), Le16((int)Math.Round(current_mA)), new[] { (byte)eloadHandle, (byte)eloadMode, (byte)eloadPercent }).ToArray());
        }
        #endregion

        #region Tester hardware
        /// <summary>TBT fixture VCONN shorting (B0 0D with the VCONN byte set), on the CC line that has Ra (CC1 when isCC1Ra).</summary>
        public bool SetTBTVConnShortConfiguration(TBT_Configuration configuration, bool isCC1Ra)
        {
            return ProtocolConfig("SetTBTVConnShortConfiguration :" + configuration.DeclaredName(), PROTO_TBT_SHORT, (byte)configuration, 1, Flag(isCC1Ra));
        }

        /// <summary>Type-C current (mA) the tester advertises without PD; enable false leaves it to the PD settings.</summary>
        public bool ConfigureTypeCNonPDAPI(double current_mA, bool enable)
        {
            return ProtocolConfig("ConfigureTypeCNonPDAPI", PROTO_TYPEC_NON_PD, Bytes(Le16((int)Math.Round(current_mA)), new[] { Flag(enable) }).ToArray());
        }

        public bool EmulateControllerAsSniffer(bool enable, bool isSplTestCableOnBothPorts, bool option)
        {
            return ProtocolConfig("EmulateControllerAsSniffer", PROTO_SNIFFER, Flag(enable), Flag(isSplTestCableOnBothPorts), Flag(option));
        }

        public bool ToggleTriggerOutput(bool useRisingEdge, int pulseDuration_us)
        {
            return ProtocolConfig("ToggleTriggerOutput", PROTO_TRIGGER_OUT, Bytes(new[] { Flag(useRisingEdge) }, Le16(pulseDuration_us)).ToArray());
        }

        /// <summary>
        /// The e-load steps its current from start to stop (mA) every interval until VBUS has dropped
        /// by the given millivolts; reverseOrientation loads the other channel.
        /// </summary>
        public bool ModerateLoadBeingApplied(double loadStart_mA, int loadStep_mA, double loadStop_mA, double voltageDropMin_mV, int stepInterval_ms, EloadMode mode,
                                             int option1, bool reverseOrientation, int option2, int option3, int option4)
        {
            return ProtocolConfig("ModerateLoadBeingApplied", PROTO_MODERATE_LOAD, Bytes(Le16((int)Math.Round(loadStart_mA)), Le16(loadStep_mA), Le16((int)Math.Round(loadStop_mA)),
                                  Le16((int)Math.Round(voltageDropMin_mV)), Le16(stepInterval_ms), new[] { (byte)mode }, Le16(option1), new[] { Flag(reverseOrientation) },
                                  Le16(option2), Le16(option3), Le16(option4)).ToArray());
        }

        public bool Short_Dplus_Dminus(bool isApplyShort)
        {
            return ProtocolConfig("Short_Dplus_Dminus", PROTO_DPDM_SHORT, Flag(isApplyShort));
        }

        /// <summary>Drives D+ or D- (the LSADC channel that measures it) to the given volts.</summary>
        public bool Set_Dplus_DMinus_PPS(double voltage, LSADC_Channel channel)
        {
            return ProtocolConfig("Set_Dplus_DMinus_PPS", PROTO_DPDM_VOLTAGE, Bytes(new[] { (byte)channel }, Milli16(voltage)).ToArray());
        }

        public bool EmulateTesterQC2_3source(bool enable)
        {
            return ProtocolConfig("EmulateTesterQC2_3source", PROTO_QC_SOURCE, Flag(enable));
        }
        #endregion

        #region ADCs and reads
        public bool ConfigureADC(LSADC_Channel channels, bool LSADC0En, bool LSADC1En, bool LSADC2En)
        {
            return ProtocolConfig("ConfigureADC", PROTO_ADC_CONFIG, Bytes(Le16((int)channels), new[] { Flag(LSADC0En), Flag(LSADC1En), Flag(LSADC2En) }).ToArray());
        }

        public bool Config_HSADC_DMA()
        {
            return ProtocolConfig("Config_HSADC_DMA", PROTO_HSADC_DMA);
        }

        /// <summary>HSADC value in volts (0 when the tester does not answer).</summary>
        public double ReadHSADC()
        {
            byte[] answer = ProtocolQuery("ReadHSADC", QUERY_HSADC);
            return answer == null ? 0 : BitConverter.ToInt32(answer, 0) / 1000.0;
        }

        /// <summary>Current on D+ in amps (0 when the tester does not answer).</summary>
        public double ReadDPlusCurrent()
        {
            byte[] answer = ProtocolQuery("ReadDPlusCurrent", QUERY_DPLUS_CURRENT);
            return answer == null ? 0 : BitConverter.ToInt32(answer, 0) / 1000.0;
        }

        /// <summary>
        /// Capabilities message the tester holds (its own when isTesterCapabilities, else the
        /// DUT's): header and data objects as on the wire; null when there is none.
        /// </summary>
        public bool ReadCapabilities(bool isTesterCapabilities, out byte[] payload)
        {
            payload = null;
            byte[] answer = new byte[READ_BUFFER_SIZE];
            if (!ProtocolSend("ReadCapabilities", QUERY_CAPABILITIES, Flag(isTesterCapabilities)) || !ReadReg(ref answer, "ReadCapabilities"))
                return false;
            int length = answer[0] | (answer[1] << 8);
            if (length == 0 || length > answer.Length - 2)
                return false;
            payload = new byte[length];
            Array.Copy(answer, 2, payload, 0, length);
            return true;
        }
        #endregion
    }
}
