namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// What a DP Status check expects in the DPSrc_Snk_Connected field (the connected DP device as
    /// the TC_10_3_19/20 checks pass it: 2 for the source test, 1 for the sink test).
    /// </summary>
    public enum AckOrHPDCheck
    {
        ACK = 1,
        HPD = 2,
    }
}

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory.PD_Rev3
{
    /// <summary>Secondary types of the DisplayPort SVDM traffic in a PD3 capture.</summary>
    public enum DisplayPortSvdmMessageType
    {
        /// <summary>Same value as SelvaDex.MsgTypeSec.Group_commandtype_msg.</summary>
        DisplayPort_GroupCmd = 524,
    }
}

namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>Field values the DP pin-assignment checks compare against.</summary>
    public static class PDDIconstants
    {
        public const int C_EQUAL_TO_ZERO = 0;
    }
}
