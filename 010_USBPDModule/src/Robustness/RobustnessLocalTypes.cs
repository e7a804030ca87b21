using SelvaDex;

namespace USB_PDModule.Robustness
{
    /// <summary>
    /// Secondary types of the tester's assertion packets for the robustness tests.
    /// </summary>
    enum AssertionMessageType
    {
        Robustness_ExitCriteria_Completed = 1120,
    }
}

namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// PD message names as secondary message types.
    /// </summary>
    static class PDMessageType
    {
        public const MsgTypeSec Request = MsgTypeSec.Request;
        public const MsgTypeSec Source_Capabilities = MsgTypeSec.Source_Capabilities;
    }
}
