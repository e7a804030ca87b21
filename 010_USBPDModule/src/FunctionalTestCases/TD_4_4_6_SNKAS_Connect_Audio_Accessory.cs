/*
 * Implements a sink-side Type-C test in which the DUT should enter the audio accessory state from
 * UNATTACHED_SNK and later return to UNATTACHED_SNK. Configure applies the same VIF and
 * state-machine gate as the other sink accessory tests, setting Error when no VIF is loaded and
 * NotApplicable with reasons when support is missing. Validate lists five expectations: a
 * no-transaction check, two state transitions, and UATU1 and ATAW entries flagged false. It passes
 * them to FunctionalHelper.VerifyTestCase, which records the outcome in the returned
 * TestResultObject.
 */
using System.Collections.Generic;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_4_6_SNKAS_Connect_Audio_Accessory : FunctionalTests
    {
        public TD_4_4_6_SNKAS_Connect_Audio_Accessory(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }
        public override bool Configure()
        {
            bool bRetval = true;
            try
            {

                // Gate: (audio accessory YES or VCONN-powered accessory YES) and SNK_Machine; an
                // exception from any VIF lookup is rethrown by the catch below.
                if ((ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY) == Status.YES || ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY) == Status.YES) && (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SNK_Machine))
                {
                    //Set Dataline Cease and Enable validations
                    bEnDataLinesValidation = true;
                    bEnDataLineCease_Validation = true;
                    // Data-line and data-line-cease validation are enabled ahead of the base
                    // configuration call, whose result does not change bRetval.
                    base.Configure();
                }
                else
                {
                    bRetval = false;
                    // With no VIF loaded, only Error and its message are recorded; none of the
                    // capability reasons are added.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Error);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF file is not loaded", -1);
                    }
                    else
                    {
                        // Each unmet condition appends its own description before the single
                        // NotApplicable result is set.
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
                throw;
            }
            return bRetval;
        }

        public override PDTestResult Validate()
        {
            List<ValidationParameters> lstValidationParams = new List<ValidationParameters>();
            // Like the Try.SNK test, this one starts with a no-transaction expectation.
            ProtocolParameters protocolParametersSOPMessageNotObserved = new ProtocolParameters(MsgType.MSG_TYPE_NO_TRANSACTION);
            lstValidationParams.Add(new ValidationParameters(protocolParametersSOPMessageNotObserved, new List<VoltageParameters>(), true, "", -1, ""));

            ProtocolParameters protocolParameters = new ProtocolParameters(MsgType.TYPE_C_STATE_TRANSITION, MsgTypeSec.UNATTACHED_SNK, MsgTypeSec.AUDIO_ACCESSORY);
            lstValidationParams.Add(new ValidationParameters(protocolParameters, new List<VoltageParameters>(), true, "", -1, ""));

            // The window centre is the product of the maximum SRC DRP duty cycle and the maximum
            // tDRP; the UATU1 entry accepts 2 below to 2 above that value, a window 4 wide.
            double dbTCCTimeout = PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max;
            ProtocolParameters protocolParametersUnAttached = new ProtocolParameters(MsgType.UATU1, MsgTypeSec.NA, MsgTypeSec.NA, (dbTCCTimeout) - 2, (dbTCCTimeout) + 2);
            // This entry and the ATAW entry pass false as their third argument, while the two
            // transition entries pass true.
            lstValidationParams.Add(new ValidationParameters(protocolParametersUnAttached, new List<VoltageParameters>(), false, "", -1, ""));

            ProtocolParameters protocolParametersAccessoryToUnattached = new ProtocolParameters(MsgType.TYPE_C_STATE_TRANSITION, MsgTypeSec.AUDIO_ACCESSORY, MsgTypeSec.UNATTACHED_SNK);
            lstValidationParams.Add(new ValidationParameters(protocolParametersAccessoryToUnattached, new List<VoltageParameters>(), true, "", -1, ""));

            // ATAW is given with only its MsgType, so no timing window is supplied for it.
            ProtocolParameters protocolParametersAttachWait = new ProtocolParameters(MsgType.ATAW);
            lstValidationParams.Add(new ValidationParameters(protocolParametersAttachWait, new List<VoltageParameters>(), false, "", -1, ""));

            // The outcome lands in TestResultObject, the same object Configure wrote to.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValidationParams);
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
