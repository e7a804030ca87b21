namespace USB_PDModule.CBChargerTest
{
    /// <summary>
    /// Real-time data channel the CB cases read VBUS on: the tester's LSADC channel number.
    /// </summary>
    static class AppChannel
    {
        public const int CH1_VBus = (int)LSADC_Channel.PORTA_VBUS_VOLTAGE;
    }

    /// <summary>
    /// LSADC channels by their one-based channel number, as the CB cases read CC1/CC2.
    /// </summary>
    enum Channels
    {
        Ch5_CC2 = LSADC_Channel.PORTA_CC2_VOLTAGE,
        Ch6_CC1 = LSADC_Channel.PORTA_CC1_VOLTAGE,
    }

    /// <summary>
    /// Ids of the steps of a CB case's result, in step order.
    /// </summary>
    enum CB_TestStep_enum
    {
        Step_1 = 1,
        Step_2,
    }
}
