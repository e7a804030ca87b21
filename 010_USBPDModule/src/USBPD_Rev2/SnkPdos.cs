namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// Helper class usded to store nacp capabilities of the the protocol port of the tester
    /// </summary>
    public class SnkPdos
    {
        /// <summary>
        /// Volatge
        /// </summary>
        public int Voltage = 0;
        /// <summary>
        /// Max current
        /// </summary>
        public int MaxCurrent = 0;
        /// <summary>
        /// Constrcutor 
        /// </summary>
        /// <param name="vlt"></param>
        /// <param name="maxCur"></param>
        public SnkPdos(int vlt, int maxCur)
        {
            // Values are stored as given, with no unit conversion or range check.
            Voltage = vlt;
            MaxCurrent = maxCur;
        }
    }
}
