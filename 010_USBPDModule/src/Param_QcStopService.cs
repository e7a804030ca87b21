/*
 * Holds capture start and stop times in seconds and VBUS start and stop voltages, all zero by
 * default.
 */
namespace USB_PDModule
{
    public class Param_QcStopService
    {
        // FOR VBUS
        public double paramStartCapTime_Sec = 0;
        public double paramStopCapTime_Sec = 0;
        public double paramVbusVoltStart = 0;
        public double paramVbusVoltStop = 0;
    }
}
