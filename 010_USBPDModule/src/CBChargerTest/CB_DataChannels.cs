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
    /// Ids of the steps of a CB case's result, in step order.
    /// </summary>
    enum CB_TestStep_enum
    {
        Step_1 = 1,
        Step_2,
    }
}
