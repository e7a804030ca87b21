/*
 * Holds shared error texts and a flag, and checks that a VDM response carries the same VDM version
 * field as the message that started it. ValidateVDMVersion reads the VDMVer element from the first
 * PDO of each message, checks the initiator's value against the version chosen by checkID, then
 * compares the responder's value with it. Result and description go into the given PDTestResult.
 * Exceptions are logged, not rethrown, so the result keeps whatever was set before the failure.
 */
using System;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;
using Newtonsoft.Json;
using System.Security.Policy;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        public static string m_IncompleteErrDesc = "Incomplete capture, please re-run the test case";
        public static string m_VIF_Missing_Error_Desc = "VIF file is missing. Please load the VIF and re-run the test case";
        public static string PDModeErrorDescription = "Test execution mode PD2/PD3 is not updated properly";
        public static string DebugLogErrDesc = "#PD merged debug desc:";
        public static bool IsNewImp = false;

        public void ValidateVDMVersion(PDTestResult objTestResult, PDMessage resMsg, PDMessage initMsg, PD_Spec_Revision rev, int checkID)
        {
            try
            {
                // A null message, a null PdoList or an empty PdoList all give null here, and the
                // checks below report that as a missing field instead of throwing.
                PDOElement respVendorMsg = ((resMsg != null && resMsg.PdoList != null && resMsg.PdoList.Count > 0) ? resMsg.PdoList[0].GetPDOElement(PDOEnum.VDMVer) : null);
                PDOElement initVendorMsg = ((initMsg != null && initMsg.PdoList != null && initMsg.PdoList.Count > 0) ? initMsg.PdoList[0].GetPDOElement(PDOEnum.VDMVer) : null);
                if (respVendorMsg == null)
                {
                    objTestResult.UpdateTestResult(TestResult.TC_FAIL);
                    objTestResult.UpdateTestDesc(string.Format("{0} {1} field not present in {2}-{3}.", OriginType.RSP.DeclaredName(), PDOEnum.VDMVer.DeclaredName(), (resMsg?.vdmCmd)?.DeclaredName(), (resMsg?.vdmCmdType)?.DeclaredName()));
                    return;
                }
                // A missing initiator field is graded NC_FAIL, while a missing response field
                // above is graded TC_FAIL.
                if (initVendorMsg == null)
                {
                    objTestResult.UpdateTestResult(TestResult.NC_FAIL);
                    objTestResult.UpdateTestDesc(string.Format("{0} {1} field not present in {2}-{3}.", OriginType.INIT.DeclaredName(), PDOEnum.VDMVer.DeclaredName(), (initMsg?.vdmCmd)?.DeclaredName(), (initMsg?.vdmCmdType)?.DeclaredName()));
                    return;
                }
                // checkID 1 expects 0 and any other checkID expects 1; for example, checkID 2 with
                // an initiator value of 1 goes on to the response comparison.
                int actualVersion = checkID == 1 ? 0 : 1;
                if (initVendorMsg.ParamValue == actualVersion)
                {
                    bool isMatched = respVendorMsg.ParamValue == initVendorMsg.ParamValue;
                    objTestResult.UpdateTestResult(isMatched ? TestResult.TC_PASS : TestResult.TC_FAIL);
                    string resDesc = (isMatched ? string.Format("{0} {1} [{2}] = {3} {4} [{5}].", OriginType.RSP.DeclaredName(), PDOEnum.VDMVer.DeclaredName(), respVendorMsg.ParamValue, OriginType.INIT.DeclaredName(), PDOEnum.VDMVer.DeclaredName(), initVendorMsg.ParamValue) : string.Format("{0} {1} [{2}] is not equal to {3} {4} [{5}].", OriginType.RSP.DeclaredName(), PDOEnum.VDMVer.DeclaredName(), respVendorMsg.ParamValue, OriginType.INIT.DeclaredName(), PDOEnum.VDMVer.DeclaredName(), initVendorMsg.ParamValue));
                    objTestResult.UpdateTestDesc(resDesc);
                }
                else
                {
                    // This text must stay in step with the mapping chosen for actualVersion above.
                    string expectedVersion = ((checkID == 1) ? "Major=00b, Minor=00b" : "Major=01b, Minor=00b");
                    objTestResult.UpdateTestResult(TestResult.NC_FAIL);
                    objTestResult.UpdateTestDesc(string.Format("{0} {1} obtained value {2}, expected value {3}.", OriginType.INIT.DeclaredName(), PDOEnum.VDMVer.DeclaredName(), initVendorMsg.ParamValue, expectedVersion));
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
        }
    }
}
