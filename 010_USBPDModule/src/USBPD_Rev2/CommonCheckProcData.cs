// The intention of this class is to maintain various common validation details
namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// Pairs a test result with its common-check element list; both references are stored as given
    /// and may be null.
    /// </summary>
    public class CommonCheckProcData
    {
        public TestCaseHelper.PDTestResult TstRes = null;
        public TestCaseHelper.Common_Check_PD_Element_List ComChkProcDetails = null;

        public CommonCheckProcData(TestCaseHelper.PDTestResult tstRes, TestCaseHelper.Common_Check_PD_Element_List comChkProcDetails)
        {
            TstRes = tstRes;
            ComChkProcDetails = comChkProcDetails;
        }
    }
}
