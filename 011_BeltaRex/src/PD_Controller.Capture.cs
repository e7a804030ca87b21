namespace BeltaRex
{
    /// <summary>
    /// Capture settings of the controller (data channels, ADC enables, message timestamps). Each is
    /// one configuration write (dest 0xD5): [command] [arguments].
    /// </summary>
    public partial class PD_Controller
    {
        /// <summary>83 [channel]: clears a DMA channel's buffer.</summary>
        public bool ResetDMAData(DMAList channel)
        {
            return Config("ResetDMAData", 0x83, (byte)channel);
        }

        /// <summary>84 [bit 0 all off, bits 1-3 LSADC0-2 on].</summary>
        public bool EnableLSADCs(bool disableAll, bool lsadc0, bool lsadc1, bool lsadc2)
        {
            return Config("EnableLSADCs", 0x84, (byte)(Flag(disableAll) | Flag(lsadc0) << 1 | Flag(lsadc1) << 2 | Flag(lsadc2) << 3));
        }

        /// <summary>85 [ratio of each of eight ADC groups]: LSADC sub-sampling.</summary>
        public bool SetLsadcSubsamplingRate(int r0, int r1, int r2, int r3, int r4, int r5, int r6, int r7)
        {
            return Config("SetLsadcSubsamplingRate", 0x85, (byte)r0, (byte)r1, (byte)r2, (byte)r3, (byte)r4, (byte)r5, (byte)r6, (byte)r7);
        }

        /// <summary>86 [on]: timestamp packets among the captured messages.</summary>
        public bool EnableDisable_TimeStampAssertionPacket(bool enable)
        {
            return Config("EnableDisable_TimeStampAssertionPacket", 0x86, Flag(enable));
        }

        /// <summary>87 [assertion packet number] [iteration]: the tester puts a timestamped assertion message with this number into the captured stream.</summary>
        public bool InsertAssertionMessageListTimestamp(byte custompacketnumber = 1, int currentiteration = 1)
        {
            return Config("InsertAssertionMessageListTimestamp", 0x87, custompacketnumber, (byte)currentiteration);
        }

        /// <summary>88 [on]: PD interrupts to the host.</summary>
        public bool ConfigurePDInterrupts(bool enable)
        {
            return Config("ConfigurePDInterrupts", 0x88, Flag(enable));
        }

        /// <summary>89 [revision] [keep as reference]: PD specification revision in the tester's message headers.</summary>
        public bool SetTesterMsgRevNum(int revision, bool saverefernce = false)
        {
            return Config("SetTesterMsgRevNum", 0x89, (byte)revision, Flag(saverefernce));
        }

        /// <summary>8A [on] [SOP'' too]: the tester answers as a cable plug.</summary>
        public bool Config_CableEmulation(bool enable, bool sopDoublePrime)
        {
            return Config("Config_CableEmulation", 0x8A, Flag(enable), Flag(sopDoublePrime));
        }

        /// <summary>8B [on] [EPR]: PD merged (PDM) test mode.</summary>
        public bool SetPDMMode(bool enable, bool epr = false)
        {
            return Config("SetPDMMode", 0x8B, Flag(enable), Flag(epr));
        }

        /// <summary>8C: clears latched e-load errors.</summary>
        public bool Default_Eload_Error_Clear()
        {
            return Config("Default_Eload_Error_Clear", 0x8C);
        }

        /// <summary>8D: resets the tester's Ethernet PHY; the link is reopened afterwards.</summary>
        public bool EthernetPhyReset()
        {
            bool written = Config("EthernetPhyReset", 0x8D);
            System.Threading.Thread.Sleep(1000);
            return written && GetActiveEthernetCommunication().InitilizePort();
        }
    }
}
