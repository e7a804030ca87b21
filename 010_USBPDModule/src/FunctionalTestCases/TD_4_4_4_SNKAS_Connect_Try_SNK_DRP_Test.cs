/*
 * Defines a USB Type-C functional test that runs only when the VIF marks audio or VCONN-powered
 * accessory support and the DUT uses the sink state machine. It then checks a captured sequence of
 * sink-side state transitions against timing windows. Configure decides whether the test applies
 * and records an Error or NotApplicable result with reasons when a precondition fails; otherwise
 * it turns on the data-line checks and defers to the base class. Validate builds an ordered list
 * of expected events and hands it to the shared FunctionalHelper, which writes into the
 * TestResultObject that Validate returns.
 */
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_4_4_SNKAS_Connect_Try_SNK_DRP_Test : FunctionalTests
    {
        public TD_4_4_4_SNKAS_Connect_Try_SNK_DRP_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // Fixes this test's sub-sampling ratio once, at construction, from
            // ModuleHelper.SetSamplingRatio(500, false, 100), so it is set before Configure or
            // Validate runs.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }
        public override bool Configure()
        {
            bool bRetval = true;
            try
            {

                // Both parts must hold: at least one of the two accessory-support VIF fields is
                // YES, and the DUT's Type-C state machine is SNK_Machine.
                if((ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY) == Status.YES || ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY) == Status.YES) && (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SNK_Machine))
                {
                    //Set Dataline Cease and Enable validations
                    bEnDataLinesValidation = true;
                    bEnDataLineCease_Validation = true;
                    // Both validation flags are set before base.Configure() runs; the base call's
                    // return value is not read, so bRetval stays true on this path.
                    base.Configure();
                }
                else
                {
                    // Any failed precondition makes Configure return false, and the recorded
                    // result separates a missing VIF (Error) from an unsupported DUT
                    // (NotApplicable).
                    bRetval = false;
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Error);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF file is not loaded", -1);
                    }
                    else
                    {
                        // The three checks are independent, so the description can gather several
                        // reasons. For example, a non-SNK DUT that supports only the audio
                        // accessory gets both the state-machine message and the VCONN-powered
                        // message.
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
                // Exceptions from the VIF lookups or from base.Configure() reach the caller
                // unchanged.
                throw;
            }
            return bRetval;
        }

        public override PDTestResult Validate()
        {
            // Upper bound shared by the ATAW entry and the TRY_SNK to PD_DEBOUNCE entry; each
            // accepts 70 - 2 = 68 up to 70.
            const int tTryTimeDebounce = 70;
            List<ValidationParameters> lstValidationParams = new List<ValidationParameters>();
            // The list opens with a MSG_TYPE_NO_TRANSACTION expectation with no voltage checks;
            // every entry in this method passes true as its third ValidationParameters argument.
            ProtocolParameters protocolParametersAllMessageNotObserved = new ProtocolParameters(MsgType.MSG_TYPE_NO_TRANSACTION);
            lstValidationParams.Add(new ValidationParameters(protocolParametersAllMessageNotObserved, new List<VoltageParameters>(), true, "", -1, ""));

            ProtocolParameters protocolParametersAttachedWait_SNK = new ProtocolParameters(MsgType.TYPE_C_STATE_TRANSITION, MsgTypeSec.UNATTACHED_SNK, MsgTypeSec.ATTACHWAIT_SNK);
            lstValidationParams.Add(new ValidationParameters(protocolParametersAttachedWait_SNK, new List<VoltageParameters>(), true, "", -1, ""));

            // The ATTACHWAIT_SNK to TRY_SNK transition must fall in the 4 to 6 window.
            ProtocolParameters protocolParametersTrySNK = new ProtocolParameters(MsgType.TYPE_C_STATE_TRANSITION, MsgTypeSec.ATTACHWAIT_SNK, MsgTypeSec.TRY_SNK, 4, 6);
            lstValidationParams.Add(new ValidationParameters(protocolParametersTrySNK, new List<VoltageParameters>(), true, "", -1, ""));

            ProtocolParameters protocolParametersAttachedWait_SRC = new ProtocolParameters(MsgType.ATAW, MsgTypeSec.NA, MsgTypeSec.NA, tTryTimeDebounce - 2, tTryTimeDebounce);
            lstValidationParams.Add(new ValidationParameters(protocolParametersAttachedWait_SRC, new List<VoltageParameters>(), true, "", -1, ""));

            ProtocolParameters protocolParametersPDDebounceState = new ProtocolParameters(MsgType.TYPE_C_STATE_TRANSITION, MsgTypeSec.TRY_SNK, MsgTypeSec.PD_DEBOUNCE, tTryTimeDebounce - 2, tTryTimeDebounce);
            lstValidationParams.Add(new ValidationParameters(protocolParametersPDDebounceState, new List<VoltageParameters>(), true, "", -1, ""));

            // The PD_DEBOUNCE to CC_DEBOUNCE step is bounded by the spec tCCDebounce limits
            // instead of the local constant.
            ProtocolParameters protocolParameters_PDDebounceToccdebounce = new ProtocolParameters(MsgType.TYPE_C_STATE_TRANSITION, MsgTypeSec.PD_DEBOUNCE, MsgTypeSec.CC_DEBOUNCE, PDSpecLimits.tCCDebounce_Min, PDSpecLimits.tCCDebounce_Max);
            lstValidationParams.Add(new ValidationParameters(protocolParameters_PDDebounceToccdebounce, new List<VoltageParameters>(), true, "", -1, ""));

            // The UATU1 window runs from tPDDebounce_Min + tDRPTry_Min up to 70 + tDRPTry_Max, so
            // the upper bound uses the local 70 where the lower one uses the PD debounce minimum.
            ProtocolParameters protocolParameters_UnAttach = new ProtocolParameters(MsgType.UATU1, MsgTypeSec.NA, MsgTypeSec.NA, PDSpecLimits.tPDDebounce_Min + PDSpecLimits.tDRPTry_Min, tTryTimeDebounce + PDSpecLimits.tDRPTry_Max);
            lstValidationParams.Add(new ValidationParameters(protocolParameters_UnAttach, new List<VoltageParameters>(), true, "", -1, ""));

            // VerifyTestCase writes its outcome into TestResultObject, which is then returned as
            // this test's PDTestResult.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValidationParams);
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
