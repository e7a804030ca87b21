/*
 * Sets up a sink-side powered accessory test using the same gate as the other sink accessory
 * tests: audio or VCONN-powered accessory support in the VIF plus an SNK state machine. When the
 * gate fails, Configure returns false and records Error for a missing VIF, or NotApplicable with
 * one description per unmet condition. Validate builds no expectation list and calls no helper; it
 * hands back TestResultObject as earlier code left it.
 */
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_4_8_SNKAS_Connect_PoweredAccessory : FunctionalTests
    {
        public TD_4_4_8_SNKAS_Connect_PoweredAccessory(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // The sampling ratio is fixed at construction with the same arguments as the other
            // sink accessory tests.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }
        public override bool Configure()
        {
            bool bRetval = true;
            try
            {

                // Either accessory flag being YES is enough, but the SNK_Machine check must also
                // pass.
                if((ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY) == Status.YES || ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY) == Status.YES) && (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SNK_Machine))
                {
                    //Set Dataline Cease and Enable validations
                    bEnDataLinesValidation = true;
                    bEnDataLineCease_Validation = true;
                    // The base configuration runs after both data-line flags are enabled, and
                    // bRetval stays true whatever it returns.
                    base.Configure();
                }
                else
                {
                    bRetval = false;
                    // Error is recorded only when no VIF is loaded; otherwise the missing
                    // capabilities are listed and the result becomes NotApplicable.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Error);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF file is not loaded", -1);
                    }
                    else
                    {
                        if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.SNK_Machine)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State machine is not set to SNK");
                        }
                        if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY) != Status.YES)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_SUPPORTS_AUDIO_ACCESSORY is not set to YES");
                        }
                        if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY) != Status.YES)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY is not set to YES");
                        }
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    }
                }

            }
            catch (System.Exception)
            {
                bRetval = false;
                // Exceptions are rethrown to the caller.
                throw;
            }
            return bRetval;
        }

        public override PDTestResult Validate()
        {

            // No expectations are verified here, so the returned object holds only what Configure
            // or other callers recorded.
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
