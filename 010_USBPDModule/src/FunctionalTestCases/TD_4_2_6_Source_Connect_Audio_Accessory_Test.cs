/*
 * Runs a source-role connection check against an audio accessory and judges the DUT from the
 * captured trace. The constructor sets the tester's power role and sampling ratio. Configure lets
 * the test run only when the DUT's Type-C state machine is Source and the captive-cable flag is
 * No. Validate matches two protocol messages and uses their start times to bound voltage and
 * current windows on the CC, VBUS and IB channels. The VIF's audio-accessory support field decides
 * which checks run, and every result goes into one list that is reported through the shared test
 * result object at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using SelvaDex;

using TestCaseHelper;
using USB_PDModule;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_2_6_Source_Connect_Audio_Accessory_Test : FunctionalTests
    {
        public TD_4_2_6_Source_Connect_Audio_Accessory_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            :base(objTestCaseDetails,objCommonConfi,objFunHelper)
        {
            // The role is assigned to a static member of FunctionalHelper, so it is shared state
            // that stays in effect for every later user until something assigns it again.
            FunctionalHelper.m_TesterPowerRole = ControllerConfigEnum.Source;
            // The computed ratio is stored in the inherited uiSubSamplingRatio field rather than
            // used here.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }

        public override bool Configure()
        {
            bool result = true;
            try
            {
                // Read once so that the gate and the failure descriptions below both use the same
                // state value.
                Type_C_State_Machine DUTTypeCState = ModuleHelper.DUT_Type_C_State_Machine;

                // Both conditions must hold; if either fails the test is not configured and the
                // result describes why.
                if (DUTTypeCState == Type_C_State_Machine.Source && IsPut_C == Status.No)
                {
                    base.Configure();
                }
                else
                {
                    result = false;

                    // A missing VIF takes precedence: the result becomes OTHER with the helper's
                    // VIF error text, and the state and cable messages are not added.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.OTHER);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc, false);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.PRECONDITIONFAIL);
                        // The two checks are independent, so a DUT that fails both gets both
                        // descriptions appended.
                        if (DUTTypeCState != Type_C_State_Machine.Source)
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not Source");
                        if (IsPut_C == Status.Yes)
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Captive cable is not set to NO");
                    }
                }
            }
            catch (Exception)
            {
                result = false;
                throw;
            }

            return result;
        }
        /// <summary>
        /// This method will verify the
        /// 1.Validation of protocol Message
        /// 2.Validation of voltage.
        /// </summary>
        public override PDTestResult Validate()
        {
            //List of the validation parameters for the protocol validation.
            List<ValidationParameters> lstValidationData = new List<ValidationParameters>();

            // First expected message, labelled Step 1; its start time becomes the opening edge of
            // every Step 2 to Step 4A window.
            ProtocolParameters prtParams = new ProtocolParameters(MsgType.VConnSwap, MsgTypeSec.Any, MsgTypeSec.Any);
            ValidationParameters valParams = new ValidationParameters(prtParams, new List<VoltageParameters>(), true, "Step - 1", -1, "CVS presents Audio Accessory CC terms with Ra");
            lstValidationData.Add(valParams);

            // Second expected message, labelled Step 5; its start time closes those windows and is
            // also where the Step 6 window begins.
            prtParams = new ProtocolParameters(MsgType.PRSwapAccept, MsgTypeSec.Any, MsgTypeSec.Any);
            valParams = new ValidationParameters(prtParams, new List<VoltageParameters>(), true, "Step - 5", 10, "CVS Transition to Disabled");
            lstValidationData.Add(valParams);

            // A null read is turned into Unknown, so a missing VIF field falls through to the
            // OTHER branch further down instead of being compared as null.
            Nullable<Status> VIFValue = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Supports_Audio_Accesory);
            if (VIFValue == null)
                VIFValue = Status.Unknown;

            // Fills validatedMsg on each list entry that matches the trace; entries with no match
            // keep a null validatedMsg, which the checks below test for.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValidationData, false);

            // These indices point at the two protocol entries added above; results appended later
            // go after them, so the positions stay valid.
            int index = 0;
            int acceptIndex = 1;
            // Both messages are needed to form a window, so if either is missing, no Step 2 to
            // Step 4A result is added.
            if (lstValidationData[index].validatedMsg != null && lstValidationData[acceptIndex].validatedMsg != null)
            {

                PDMessage pdVconn_Msg = lstValidationData[index].validatedMsg;
                PDMessage pdAcceptMsg = lstValidationData[acceptIndex].validatedMsg;

                PDTestResult objTestResult = new PDTestResult("PUT provides Rp");
                // The window length is the gap between the two start times, e.g. a first message
                // at 1.20 and an accept at 1.75 give 0.55.
                double elapsedTimeInS = pdAcceptMsg.dStartTime - pdVconn_Msg.dStartTime;
                // CC2 is averaged over the window and must stay between 0 and the Ra threshold
                // plus 0.1; the next check applies the same bounds to CC1, and both are reported
                // as Step 2.
                ObjFuncHelper.ValidateLSADCVoltage(ref objTestResult, LSADC_Channel.CC2_Differential, pdVconn_Msg.dStartTime, elapsedTimeInS, 0, PDSpecLimits.vRa_3A5V_Threshold + 0.1, false, Functional_Volt_Validation.AVG, false);
                lstValidationData.Add(new ValidationParameters(objTestResult, "Step - 2"));

                PDTestResult objTestResult1 = new PDTestResult("PUT provides Rp");
                ObjFuncHelper.ValidateLSADCVoltage(ref objTestResult1, LSADC_Channel.CC1_Differential, pdVconn_Msg.dStartTime, elapsedTimeInS, 0, PDSpecLimits.vRa_3A5V_Threshold + 0.1, false, Functional_Volt_Validation.AVG, false);
                lstValidationData.Add(new ValidationParameters(objTestResult1, "Step - 2"));

                // Yes adds three checks (VBUS, IB and one CC line), No adds only the VBUS check,
                // and Unknown adds an OTHER result.
                if (VIFValue == Status.Yes)
                {
                    string stepName = "Step - 3A(ii): DUT should not source Vbus";
                    PDTestResult objTestResult2 = new PDTestResult(TestValidationPriority.High);
                    objTestResult2.TestName = stepName;
                    ObjFuncHelper.ValidateLSADCVoltage(ref objTestResult2, LSADC_Channel.VBUS, pdVconn_Msg.dStartTime, ((pdAcceptMsg.dStartTime - pdVconn_Msg.dStartTime)), PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max);
                    lstValidationData.Add(new ValidationParameters(objTestResult2, ""));

                    stepName = "Step - 3A(iii): DUT should not draw current more than 500mA";
                    PDTestResult objTestResult3 = new PDTestResult(stepName, "");
                    // IB is checked against 0 to 0.5 over the same window, matching the 500mA
                    // limit in the step name.
                    ObjFuncHelper.ValidateLSADCVoltage(ref objTestResult3, LSADC_Channel.IB, pdVconn_Msg.dStartTime, (pdAcceptMsg.dStartTime - pdVconn_Msg.dStartTime), 0, 0.5);
                    lstValidationData.Add(new ValidationParameters(objTestResult3, ""));

                    stepName = "Step - 3A(iv): DUT should apply Rp in one CC line";
                    PDTestResult objTestResult4 = new PDTestResult(stepName, "");
                    // The helper picks the CC channel to measure from the argument true; the
                    // chosen channel gets the same upper bound as the Step 2 checks.
                    LSADC_Channel eLsadcChannel = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true);
                    ObjFuncHelper.ValidateLSADCVoltage(ref objTestResult4, eLsadcChannel, pdVconn_Msg.dStartTime, (pdAcceptMsg.dStartTime - pdVconn_Msg.dStartTime), 0, PDSpecLimits.vRa_3A5V_Threshold + 0.1, false);
                    lstValidationData.Add(new ValidationParameters(objTestResult4, ""));
                }
                else if (VIFValue == Status.No)
                {
                    string stepName = "Step - 4A: DUT should not source Vbus";
                    PDTestResult objTestResult2 = new PDTestResult(TestValidationPriority.High);
                    objTestResult2.TestName = stepName;
                    ObjFuncHelper.ValidateLSADCVoltage(ref objTestResult2, LSADC_Channel.VBUS, pdVconn_Msg.dStartTime, ((pdAcceptMsg.dStartTime - pdVconn_Msg.dStartTime)), PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max);
                    lstValidationData.Add(new ValidationParameters(objTestResult2, ""));
                }
                else
                {
                    // Reached for Unknown, including a VIF read that returned null; the
                    // description tells apart a missing VIF from a field that is present but
                    // unusable.
                    PDTestResult objTestResult2 = new PDTestResult("Type_C_Supports_Audio_Accesory VIF field", "");
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        objTestResult2.UpdateTestResult(TestResult.OTHER);
                        objTestResult2.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc, false);
                    }
                    else
                    {
                        objTestResult2.UpdateTestResult(TestResult.OTHER);
                        objTestResult2.UpdateTestDesc("Type_C_Supports_Audio_Accesory field value in VIF is not updated properly", false);
                    }
                    lstValidationData.Add(new ValidationParameters(objTestResult2, ""));
                }
            }

            // Step 6 depends only on the VIF value, so it runs even when the protocol messages
            // were not matched, and then reports the incomplete-capture description.
            if (VIFValue == Status.Yes)
            {
                    PDTestResult objTestResult1 = new PDTestResult("Step-6 : CVS verifies PUT transitions to Unattached.SRC after tCCDebounce");
                    double requiredVoltage = PDSpecLimits.vOPEN_Default;
                    // The upper bound is fixed at 4; the lower bound starts at vOPEN_Default and
                    // becomes vOPEN_3A5V only when the partner's current capability reads USB_30.
                    double maximumVoltage = 4;

                    Nullable<RpValue> VIFValue2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Port_Partner_Source_Current_Capability);
                    // The checks run only when the helper accepts the read value; either way, the
                    // Step 6 result is appended to the list below.
                    if (ModuleHelper.TryGetVIFElementStatus_New(VIFValue2, objTestResult1, USB_PD_Module_C2_Enums.Port_Partner_Source_Current_Capability, true))
                    {
                        if (VIFValue2 == RpValue.USB_30)
                        {
                            requiredVoltage = PDSpecLimits.vOPEN_3A5V;
                        }
                        if (lstValidationData[acceptIndex].validatedMsg != null)
                        {
                            // The window opens at the accept message's start and is
                            // tCCDebounce_Max divided by 1000 long.
                            ObjFuncHelper.ValidateLSADCVoltage(ref objTestResult1, LSADC_Channel.CC2_Differential, lstValidationData[acceptIndex].validatedMsg.dStartTime, (PDSpecLimits.tCCDebounce_Max / 1000), requiredVoltage, maximumVoltage);
                        }
                        else
                        {
                            objTestResult1.UpdateTestResult(TestResult.OTHER);
                            objTestResult1.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc, false);
                        }
                    }
                    lstValidationData.Add(new ValidationParameters(objTestResult1, "", -1));
                
            }
            // Folds every collected entry, protocol and voltage alike, into the shared result
            // object that is returned.
            ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, lstValidationData, true);
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
