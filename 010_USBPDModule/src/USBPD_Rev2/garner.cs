using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// Capture channel numbers PDValidationHelper passes to the clock-tick searches, named as
    /// garner.VariableConstants.VariableType.vbusV: the channel index of the LSADC capture.
    /// </summary>
    public static class garner
    {
        public static class VariableConstants
        {
            public enum VariableType
            {
                vbusV = LSADC_Channel.PORTA_VBUS_VOLTAGE,
            }
        }
    }
}
