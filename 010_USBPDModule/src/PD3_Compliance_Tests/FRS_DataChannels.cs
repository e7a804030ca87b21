namespace USB_PDModule.PD3_Compliance_Tests
{
    /// <summary>
    /// Real-time data channels the fast role swap cases read: the tester's LSADC channel numbers.
    /// </summary>
    enum RTDSType
    {
        Vbus = LSADC_Channel.PORTA_VBUS_VOLTAGE,
        Ibus = LSADC_Channel.PORTA_VBUS_CURRENT,
    }
}
