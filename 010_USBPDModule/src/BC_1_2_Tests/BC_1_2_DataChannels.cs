namespace USB_PDModule.BC_1_2_Tests
{
    /// <summary>
    /// Real-time data channels the BC 1.2 sink cases read: the tester's LSADC channel numbers.
    /// </summary>
    enum ePinNumber
    {
        eDp = LSADC_Channel.PORTA_D_PLUS,
        eDm = LSADC_Channel.PORTA_D_MINUS,
    }

    enum eDeviceParameter
    {
        I_DUT = LSADC_Channel.PORTA_VBUS_CURRENT,
    }
}
