namespace SelvaDex
{
    /// <summary>
    /// Tester measurements by their real-time data (LSADC) channel number.
    /// </summary>
    public enum MeasurementParameterType
    {
        /// <summary>VBUS current at the tester port.</summary>
        TesterIOUT = AppFrameWork.LSADC_Channel.PORTA_VBUS_CURRENT,
        /// <summary>VBUS voltage at the tester port.</summary>
        TesterVCC = AppFrameWork.LSADC_Channel.PORTA_VBUS_VOLTAGE,
    }
}
