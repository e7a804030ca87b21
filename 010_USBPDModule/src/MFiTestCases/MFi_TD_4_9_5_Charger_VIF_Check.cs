/*
 * Marks the VIF check from configuration state alone, with no capture. The result passes when a
 * VIF file is loaded and the device type is charger, provider-only or accessory. It fails with a
 * description for any other type, or when no VIF is loaded. Validate only returns the result
 * object that Configure has set.
 */
using System;
using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule.MFiTestCases
{
    class MFi_TD_4_9_5_Charger_VIF_Check : MFiTestCases
    {

        public MFi_TD_4_9_5_Charger_VIF_Check(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, MFiTestHelper objMFiHelper)
            : base(objTestCaseDetails, objCommonConfi, objMFiHelper)
        {

        }

        public override bool Configure()
        {
            try
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    // The device type is compared as an integer against the three accepted enum
                    // values; any other value falls to default and fails.
                    switch ((int)ModuleHelper.DUTType)
                    {
                        case (int)SelvaDex.USBPDDeviceType.CHARGER:
                        case (int)SelvaDex.USBPDDeviceType.PROVIDER_ONLY:
                        case (int)SelvaDex.USBPDDeviceType.ACCESSORY:
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.RESULT_PASS);
                                break;
                            }
                        default:
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.RESULT_FAIL);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Test case is only applicable for provider only ,consumer only or DRP DUT's");
                                break;
                            }
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.RESULT_FAIL);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF file was not loaded");
                }
                // After a result has been recorded, Configure returns false; it returns true only
                // when an exception occurs.
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// The empty try block does no further checking, so the returned object holds whatever
        /// Configure recorded.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {

            }
            catch (Exception ex)
            {
                MFiTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
