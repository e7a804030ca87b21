namespace USB_PDModule.DisplayPortTests
{
    /// <summary>
    /// Values of the DisplayPort Capabilities VDO fields the DP Alt Mode cases expect (VESA DP Alt
    /// Mode): Port Capability (bits 1:0, 3 = both DFP_D and UFP_D), a single-bit feature, and the
    /// pin assignment bit mask (A = bit 0 ... F = bit 5).
    /// </summary>
    enum USB_PortCapability
    {
        DFP_D_UFP_D_SUPPORTED = 3,
    }

    enum FEATURE
    {
        SUPPORTED = 1,
    }

    enum PinAssignment
    {
        NONE = 0,
        C = 4,
        D = 8,
        E = 16,
    }

    /// <summary>
    /// DisplayPort Status VDO, DFP_D/UFP_D Connected (bits 1:0): 2 = UFP_D (DP sink) connected,
    /// 3 = both connected.
    /// </summary>
    enum Status_DPSrc_Snk_Connected
    {
        DP_Sink_enabled = 2,
        Both_DFP_D_and_a_UFP_D_are_connected = 3,
    }
}
