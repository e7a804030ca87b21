namespace USB_PDModule
{
    /// <summary>
    /// Base of the PD2 compliance factory: the test names and channel numbers its test methods use.
    /// </summary>
    public class TestMethodsHelper
    {
        /// <summary>Names of the DUT tests reported by the PD2 factory.</summary>
        public enum DUT_TESTS_ENUM
        {
            GoodCRCtiming,
            BMC_PHY_MSG_1,
            BMC_PHY_MSG_2,
            BMC_PHY_MSG_3,
            BMC_PHY_MSG_4,
            BMC_PHY_MSG_5,
        }

        /// <summary>Names of the UUT checks reported by the PD2 factory.</summary>
        public enum UUT_TESTS_ENUM
        {
            PROT_PROC_GoodCRCtiming,
            VERIFY_CABLE_MSG_2,
            VERIFY_CABLE_MSG_4,
            VERIFY_CABLE_MSG_5,
            VERIFY_CABLE_MSG_6,
            VERIFY_CABLE_MSG_7,
        }

        /// <summary>RT data channels (LSADC channel numbers) read by the power tests.</summary>
        public enum ChannelNames
        {
            VBUS = AppFrameWork.LSADC_Channel.PORTA_VBUS_VOLTAGE,
            IBUS = AppFrameWork.LSADC_Channel.PORTA_VBUS_CURRENT,
        }

        public enum AnalogChannels
        {
            VBUS = AppFrameWork.LSADC_Channel.PORTA_VBUS_VOLTAGE,
        }

        /// <summary>Message source for GetMsgCount: the live PD stream of port A.</summary>
        public static class DecodeSrc
        {
            public const int PD_MSG_LIVE = 1;
        }

        /// <summary>Status kinds passed where StatusObject takes its progress value: plain messages, no progress.</summary>
        public static class StatusType
        {
            public const int NORMAL = 0;
            public const int OK = 0;
        }
    }
}
