namespace SelvaDex
{
    public static partial class UsbPDHelper
    {
        /// <summary>
        /// Licence status of the tester's modules, filled from the tester; test cases check it before they run.
        /// </summary>
        public static C2LicenseInfo LicenseInfo = new C2LicenseInfo();
    }
}
