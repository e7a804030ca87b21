namespace USB_PDModule
{
    /// <summary>Which side sent the CC-line messages a wait counts (PD_TesterCommCfg.VerifyChangeInMsgCount).</summary>
    public enum TxType
    {
        /// <summary>Messages the device under test transmitted.</summary>
        TX_BY_DUT
    }
}
