namespace USB_PDModule.SourcePowerTests
{
    /// <summary>
    /// Which check a message-count wait makes; passed as the wait's Is0OrMaxMsgCount flag (1 = on).
    /// </summary>
    public enum MsgCountTest
    {
        Is0OrMaxMsgCount = 1,
    }
}
