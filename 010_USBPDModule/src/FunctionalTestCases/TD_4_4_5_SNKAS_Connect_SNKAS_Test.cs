/*
 * Checks a sink that supports audio or VCONN-powered accessories. Configure accepts the run only
 * when the configured state machine is Sink and the VIF marks at least one of the two accessory
 * fields Yes; it then enables data-line validation and calls base.Configure(). Otherwise it
 * records ErrorInTest or Fail with a reason for each unmet condition. Validate adds no checks of
 * its own and returns the shared result object.
 */
using System;
using AppFrameWork;
using SelvaDex;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// TD 4.4.5 SNKAS: G3.T1, G6.T1
    /// </summary>
    class TD_4_4_5_SNKAS_Connect_SNKAS_Test : FunctionalTests
    {
        public TD_4_4_5_SNKAS_Connect_SNKAS_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // The sampling ratio is set for every instance, unlike the data-line flags, which
            // Configure sets only when it accepts the run.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }

        /// <summary>
        /// TD 4.4.5.1 SNKAS Detect, Connect and Try.SNK
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool bConfigResult = true;
            try
            {
                Status? AudioAccessory = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY);
                Status? VconnCapability = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY);

                #region Added For Optimization : If the status it null, should return 2 (Purpose - VIF Loaded fail)
                // Mapping null to VIFNotLoaded means a missing value never equals Yes, so it
                // cannot satisfy the condition below.
                if (AudioAccessory == null)
                    AudioAccessory = Status.VIFNotLoaded;
                if (VconnCapability == null)
                    VconnCapability = Status.VIFNotLoaded;
                #endregion

                // Either Yes is enough; for example, audio Yes with VCONN-powered No is accepted.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Sink && (AudioAccessory == Status.Yes || VconnCapability == Status.Yes))
                {
                    bEnDataLinesValidation = true;
                    bEnDataLineCease_Validation = true;
                    base.Configure();
                }
                else
                {
                    bConfigResult = false;
                    // A missing VIF is checked first and reported as ErrorInTest, so no per-field
                    // reasons are added in that case.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.ErrorInTest);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF file is not loaded");
                    }

                    else
                    {
                        // Each check adds its own reason, so several can be listed. For example, a
                        // non-Sink state machine with audio Yes and VCONN-powered No records both
                        // the state machine reason and the VCONN-powered reason.
                        if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.Sink)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State machine is not set to SNK");
                        }
                        if (AudioAccessory != Status.Yes)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_SUPPORTS_AUDIO_ACCESSORY is not set to YES");
                        }
                        if (VconnCapability != Status.Yes)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY is not set to YES");
                        }

                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                    }
                }
            }
            catch (Exception)
            {
                bConfigResult = false;
                throw;
            }
            // Stays true after base.Configure(), whose return value is not used.
            return bConfigResult;
        }



        /// <summary>
        /// TD 4.4.5.1 SNKAS Detect, Connect and Try.SNK
        /// </summary>
        /// <returns></returns>
        public override TestCaseHelper.PDTestResult Validate()
        {
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
