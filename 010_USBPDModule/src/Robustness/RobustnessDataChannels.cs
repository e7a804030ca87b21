namespace USB_PDModule.Robustness
{
    /// <summary>
    /// Real-time data channel numbers the robustness cases read: the numbers are the tester's
    /// LSADC channels (port A VBUS voltage and current).
    /// </summary>
    static class PDW_Data_Signals
    {
        public const int VBUS = (int)LSADC_Channel.PORTA_VBUS_VOLTAGE;
    }

    static class RTDataOffsets
    {
        public const int OFFSET_VBus = (int)LSADC_Channel.PORTA_VBUS_VOLTAGE;
        public const int OFFSET_ELoadCurrent = (int)LSADC_Channel.PORTA_VBUS_CURRENT;
    }

    enum CollectType
    {
        VOLTAGE = LSADC_Channel.PORTA_VBUS_VOLTAGE,
    }
}
