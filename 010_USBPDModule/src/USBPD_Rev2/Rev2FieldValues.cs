namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// Action field of the EPR_Mode data object (USB PD 3.1): 1 Enter, 2 Enter Acknowledged,
    /// 3 Enter Succeeded.
    /// </summary>
    public enum eprModeActionCode
    {
        Enter = 1,
        Enter_Ack = 2,
        Enter_Success = 3,
    }

    /// <summary>
    /// DFP_D pin assignment bits of a DisplayPort Capabilities VDO; None is no assignment (0).
    /// </summary>
    public enum DFPDPinAssign
    {
        None = 0,
    }
}
