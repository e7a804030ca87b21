namespace USB_PDModule.DisplayPortTests
{
    /// <summary>
    /// Active CC line number as the tester reports it (GetCCLineActive: 1 or 2).
    /// </summary>
    enum CC_Line_Enum
    {
        CC_1 = 1,
        CC_2 = 2,
    }

    /// <summary>
    /// Real-time data channel of the live VBUS voltage: the tester's LSADC channel number.
    /// </summary>
    enum RTDataChannel
    {
        RTDMVIFLiveVBus = LSADC_Channel.PORTA_VBUS_VOLTAGE,
    }
}
