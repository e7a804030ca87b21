/*
 * Runs a sink-side Type-C test in which the DUT should go from UNATTACHED_SNK to
 * DEBUG_ACCESSORY_SNK, followed by a timed UATU1 event. Configure gates applicability on the VIF's
 * audio or VCONN-powered accessory support and an SNK state machine, recording Error for a missing
 * VIF and NotApplicable otherwise. Validate builds a two-entry expectation list and passes it to
 * FunctionalHelper.VerifyTestCase, returning the shared TestResultObject it fills.
 */
using System.Collections.Generic;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_4_7_SNKAS_Connect_Debug_Accessory : FunctionalTests
    {
        public TD_4_4_7_SNKAS_Connect_Debug_Accessory(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }
        public override bool Configure()
        {
            bool bRetval = true;
            try
            {

                // Proceeds only if either accessory-support VIF field is YES and the DUT state
                // machine is SNK_Machine.
                if ((ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY) == Status.YES || ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY) == Status.YES) && (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SNK_Machine))
                {
                    //Set Dataline Cease and Enable validations
                    bEnDataLinesValidation = true;
                    bEnDataLineCease_Validation = true;
                    // Both data-line validation flags are already set when base.Configure() runs;
                    // its return value is not used.
                    base.Configure();
                }
                else
                {
                    bRetval = false;
                    // A missing VIF gives Error with its own message and skips the capability
                    // checks below.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Error);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF file is not loaded", -1);
                    }
                    else
                    {
                        // Each failed condition adds a separate description, so one run can report
                        // several reasons before NotApplicable is set.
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
                // Exceptions propagate to the caller after the catch.
                throw;
            }
            return bRetval;
        }

        public override PDTestResult Validate()
        {
            List<ValidationParameters> lstValidationParams = new List<ValidationParameters>();
            // Unlike the audio accessory test, no MSG_TYPE_NO_TRANSACTION entry comes before the
            // first transition.
            ProtocolParameters protocolParametersDebugAccessory = new ProtocolParameters(MsgType.TYPE_C_STATE_TRANSITION, MsgTypeSec.UNATTACHED_SNK, MsgTypeSec.DEBUG_ACCESSORY_SNK);
            lstValidationParams.Add(new ValidationParameters(protocolParametersDebugAccessory, new List<VoltageParameters>(), true, "", -1, ""));

            // Same UATU1 window as the audio accessory test: dcSRC_DRP_Max * tDRP_Max, with 2
            // either side.
            double dbTCCTimeout = PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max;
            ProtocolParameters protocolParametersUnAttachedUAT1 = new ProtocolParameters(MsgType.UATU1, MsgTypeSec.NA, MsgTypeSec.NA, (dbTCCTimeout) - 2, (dbTCCTimeout) + 2);
            List<VoltageParameters> lstvoltageParameters = new List<VoltageParameters>();
            PDSecTest testSecObjLSADC02Voltage = new PDSecTest("PUT transitions to unattached accessory", "", TestResult.Fail);
            VoltageParameters voltageParameter = new VoltageParameters(LSADC_Channel.LSADC_0_2, testSecObjLSADC02Voltage, 0, PDSpecLimits.tCCDebounce_Max / 1000d, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max, false);
            // This UATU1 entry passes true as its third argument, where the audio accessory test
            // passes false.
            lstValidationParams.Add(new ValidationParameters(protocolParametersUnAttachedUAT1, lstvoltageParameters, true, "", -1, ""));

            // VerifyTestCase records the outcome in the TestResultObject that is returned.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValidationParams);
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
