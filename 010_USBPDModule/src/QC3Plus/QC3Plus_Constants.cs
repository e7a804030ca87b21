namespace USB_PDModule.QC3Plus
{
    /// <summary>
    /// Time unit of the QC3+ windows: one millisecond, in seconds.
    /// </summary>
    static class QC3Plus_Constants
    {
        public const double Part_Of_Sec = 0.001;
    }

    /// <summary>
    /// Real-time data channels the QC3+ cases read: the tester's LSADC channel numbers.
    /// </summary>
    enum SignalPath
    {
        VBUS = LSADC_Channel.PORTA_VBUS_VOLTAGE,
    }

    enum PDChannel
    {
        VBus = LSADC_Channel.PORTA_VBUS_VOLTAGE,
    }
}
