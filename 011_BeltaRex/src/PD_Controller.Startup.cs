using System;
using SelvaDex;

namespace BeltaRex
{
    /// <summary>
    /// Protocol settings the test engine writes at start-up (PD_TesterCommCfg.SetTesterDefaultCfgInStartup).
    /// Each is one configuration write (dest 0xD5): [command] [arguments], 16-bit values LE.
    /// </summary>
    public partial class PD_Controller
    {
        bool Config(string desc, params byte[] wBuffer)
        {
            return WriteReg(DEST_CONFIG, 0x00, wBuffer, wBuffer.Length, desc);
        }

        static byte Flag(bool b) { return (byte)(b ? 1 : 0); }

        /// <summary>75 [delay ms LE16] [on] [send on VBUS on] [port]: Source_Capabilities delay after VBUS on.</summary>
        public bool ConfigSrcCapDelayAfterVBusON(uint delay_ms, bool enable = true, bool afterVbusOn = true, int port = 1)
        {
            return Config("ConfigSrcCapDelayAfterVBusON", 0x75, (byte)delay_ms, (byte)(delay_ms >> 8), Flag(enable), Flag(afterVbusOn), (byte)port);
        }

        /// <summary>76 [on] [message type] [VDM command] [SOP'']: the tester does not send this message.</summary>
        public bool ConfigNotToSendPkt(bool enable, MsgType msgType, VDM_CMD vdmCmd, bool cablePlug = false)
        {
            return Config("ConfigNotToSendPkt", 0x76, Flag(enable), (byte)msgType, (byte)vdmCmd, Flag(cablePlug));
        }

        /// <summary>77 [count] [message type] [VDM command] [VDM message]: skip sending this message count times.</summary>
        public bool CfgCnt_Not_To_Send_Packet(int count, MsgType msgType, VDM_CMD vdmCmd = VDM_CMD.Reserved, bool hasVDM = false)
        {
            return Config("CfgCnt_Not_To_Send_Packet", 0x77, (byte)count, (byte)msgType, (byte)vdmCmd, Flag(hasVDM));
        }

        /// <summary>78 [message type] [kind] [delay in 0.1 ms LE16] [on]: delay before the tester sends the message.</summary>
        public bool ConfigurePktDelay(MsgType msgType, Type_of_Msg kind, double delay_ms, bool enable = true)
        {
            int tenths = (int)Math.Round(delay_ms * 10);
            return Config("ConfigurePktDelay", 0x78, (byte)msgType, (byte)kind, (byte)tenths, (byte)(tenths >> 8), Flag(enable));
        }

        /// <summary>79 [PS_RDY timing] [delay ms LE16] [default timer]: PS_RDY delay.</summary>
        public bool Configure_PS_Ready_Delay(PS_RDY_Type psRdyType, double delay_ms, bool setDefaultTimer)
        {
            int ms = (int)Math.Round(delay_ms);
            return Config("Configure_PS_Ready_Delay", 0x79, (byte)psRdyType, (byte)ms, (byte)(ms >> 8), Flag(setDefaultTimer));
        }

        /// <summary>7A [on] [SOP]: the SOP the tester's messages use.</summary>
        public bool Configure_SOP(bool enable = true, long sop = 0)
        {
            return Config("Configure_SOP", 0x7A, Flag(enable), (byte)sop);
        }

        /// <summary>7B [gap in 0.1 us LE16] [interframe gap on] [packet delay on] [GoodCRC delay on].</summary>
        public bool Configure_InterFrameGap_PktDelay_GoodCRC(double gap_us, bool interFrameGap, bool packetDelay = false, bool goodCrcDelay = false)
        {
            int tenths = (int)Math.Round(gap_us * 10);
            return Config("Configure_InterFrameGap_PktDelay_GoodCRC", 0x7B, (byte)tenths, (byte)(tenths >> 8), Flag(interFrameGap), Flag(packetDelay), Flag(goodCrcDelay));
        }

        /// <summary>7C [normal EOP] [symbols cut]: end messages early for robustness tests.</summary>
        public bool Configure_Premature_EOP(bool normalEop, int symbolsCut)
        {
            return Config("Configure_Premature_EOP", 0x7C, Flag(normalEop), (byte)symbolsCut);
        }

        /// <summary>7D [normal EOP] [bit shift]: flip bits of the EOP.</summary>
        public bool Flip_EOP_Bits(bool normalEop, int shift)
        {
            return Config("Flip_EOP_Bits", 0x7D, Flag(normalEop), (byte)shift);
        }

        /// <summary>7E [on]: fast role swap detection.</summary>
        public bool FR_swap_Enable(bool enable)
        {
            return Config("FR_swap_Enable", 0x7E, Flag(enable));
        }

        /// <summary>7F [D+/D- legacy handshake on] [D+/D- off]: legacy Quick Charge handshake on the data lines.</summary>
        public bool QC_Legacy_start_Cmd(bool enableDpDm, bool disableDpDm = false)
        {
            return Config("QC_Legacy_start_Cmd", 0x7F, Flag(enableDpDm), Flag(disableDpDm));
        }

        /// <summary>80 [level mV LE16] [threshold] [on]: CC-line level that counts as a fast role swap signal.</summary>
        public bool CClineThresholdfor_FRswapDetection(int level_mV, byte threshold = 52, bool enable = false)
        {
            return Config("CClineThresholdfor_FRswapDetection", 0x80, (byte)level_mV, (byte)(level_mV >> 8), threshold, Flag(enable));
        }

        /// <summary>81 [timeout ms LE16] [on]: BIST delay detection.</summary>
        public bool ConfigureBISTDelayDet(int timeout_ms, bool enable)
        {
            return Config("ConfigureBISTDelayDet", 0x81, (byte)timeout_ms, (byte)(timeout_ms >> 8), Flag(enable));
        }

        /// <summary>82 [fixed data] [reset pointer per packet]: BIST carrier/test data pattern.</summary>
        public bool Config_BIST_Alternate_0_1(bool EnableFixedData, bool ResetPtrPerPkt)
        {
            return Config("Config_BIST_Alternate_0_1", 0x82, Flag(EnableFixedData), Flag(ResetPtrPerPkt));
        }
    }
}
