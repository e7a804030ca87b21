namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// Step ids of the VCONN accessory source case's validation entries, in the order the case
    /// adds them.
    /// </summary>
    enum ProtocolStatesList
    {
        Attached = 1,
        Unattached,
        Source_reset_delay,
        PowerSupplyReceived,
        PowerSupplyActive,
        VDMStarted,
        VDMAck,
        Source_initial_state,
    }
}
