/*
 * Holds three values set together by the constructor for noise validation: a start time, a flag
 * and a time interval.
 */
namespace USB_PDModule
{
    public class NoiseValidationParam
    {
        public double GCStTime = 0.0;
        public bool GCExp = false;
        public double TimeInterval = 0.0;

        public NoiseValidationParam(double gCStTime, bool gCExp, double timeInterval)
        {
            GCStTime = gCStTime;
            GCExp = gCExp;
            TimeInterval = timeInterval;
        }
    }
}
