/*
 * Pairs a compliance test with a capture location and a corner-case string, and starts with an
 * empty TestCaseDetails so results can be filled in without a null check.
 */
namespace USB_PDModule
{
    internal class OfflineValidationModel
    {
        public TestCaseHelper.ComplianceTestEnum TestName;
        public string CaptureLocation;
        public  TestCaseHelper.TestCaseDetails TestRes = null;
        public string CornerCase = "";
        public OfflineValidationModel(TestCaseHelper.ComplianceTestEnum testName, string captureLocation,string cornerCase)
        {
            TestName = testName;
            this.CaptureLocation = captureLocation;
            this.TestRes = new TestCaseHelper.TestCaseDetails();
            this.CornerCase = cornerCase;
        }
    }
}
