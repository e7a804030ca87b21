using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// Result values the Rev2 validation helpers write into a PDTestResult, named as
    /// USBTestReport.USBTestResult.Pass / .Fail.
    /// </summary>
    public static class USBTestReport
    {
        public static class USBTestResult
        {
            public const TestResult Pass = TestResult.PASS;
            public const TestResult Fail = TestResult.FAIL;
        }
    }
}
