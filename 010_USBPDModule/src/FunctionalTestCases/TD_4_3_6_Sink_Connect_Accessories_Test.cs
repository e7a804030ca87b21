/*
 * Checks that a sink which declares neither audio nor VCONN-powered accessory support keeps VBUS1A
 * within the vSafe0V limits while the tester runs. Configure accepts only a SINK state machine
 * with both VIF fields set to NO, then calls the base class Configure. Validate publishes four
 * expected control messages (Accept, Reject, Reject, Accept) and lets VerifyTestCase match them.
 * When the first and last are matched, it measures VBUS from the first match to the last message
 * captured on port A. The constructor sets the tester's power role to provider on
 * FunctionalHelper's type-level field.
 */
namespace USB_PDModule.FunctionalTestCases
{
    using System;
    using AppFrameWork;
    using SelvaDex;
    using TestCaseHelper;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// TD 4.3.6 Sink Connect Accessories
    /// This test verifies that a Sink which does not support accessories does not source VBUS.
    /// </summary>
    internal class TD_4_3_6_Sink_Connect_Accessories_Test : FunctionalTests
    {
        /// <summary>
        /// This Function is to get created the instance of the TD_4_3_6_Sink_Connect_Accessories_Test
        /// </summary>
        /// <param name="objTestCaseDetails">obj Test Case Details</param>
        /// <param name="objCommonConfi">CommonConfigration Object</param>
        /// <param name="objFunHelper">Dynamix Param </param>
        public TD_4_3_6_Sink_Connect_Accessories_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // Set through the type rather than the instance, so the provider role applies to every
            // user of FunctionalHelper until something else changes it.
            FunctionalHelper.m_TesterPowerRole = ControllerConfigEnum.PROVIDER;
            this.uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false);
        }

        /// <summary>
        /// This Function verifies the configurations required to run test case 
        /// </summary>
        /// <returns>false on any issue</returns>
        public override bool Configure()
        {
            Boolean bConfigSucc = true;

            try
            {
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SINK)
                {
                    Status? DUT_AUD_ACCESSORY_FIELD_ENABLED = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY);
                    // Either VIF lookup failing makes bRetStatus false, and Configure then returns
                    // false with no result text of its own.
                    Boolean bRetStatus = ModuleHelper.TryGetVIFElementStatus_New(DUT_AUD_ACCESSORY_FIELD_ENABLED, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY, true);
                    Status? DUT_TYPE_C_IS_VCONN_POWERED_ACCESSORY_FIELD_ENABLED = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY);
                    bRetStatus &= ModuleHelper.TryGetVIFElementStatus_New(DUT_TYPE_C_IS_VCONN_POWERED_ACCESSORY_FIELD_ENABLED, 
                        ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY, true);

                    if (bRetStatus)
                    {
                        // Both fields must be NO for the run to start. A YES on either one leads
                        // to the failing else branch.
                        if (DUT_AUD_ACCESSORY_FIELD_ENABLED == Status.NO && 
                            DUT_TYPE_C_IS_VCONN_POWERED_ACCESSORY_FIELD_ENABLED == Status.NO)
                        {
                            // bConfigSucc stays true on this path; the value returned by
                            // base.Configure is not read.
                            base.Configure();
                        }
                        else
                        {
                            bConfigSucc = false;
                            // With no VIF loaded the result is Error with the helper's VIF text.
                            // Otherwise it is Fail, with one description added for each field that
                            // is not NO.
                            if (!ModuleHelper.IsVIFLoaded)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Error);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                                if (DUT_AUD_ACCESSORY_FIELD_ENABLED != Status.NO)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field TYPE_C_IS_VCONN_POWERED_ACCESSORY is not set to NO");
                                if (DUT_TYPE_C_IS_VCONN_POWERED_ACCESSORY_FIELD_ENABLED != Status.NO)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field TYPE_C_SUPPORTS_AUDIO_ACCESSORY is not set to NO");
                            }
                        }
                    }
                    else
                    {
                        bConfigSucc = false;
                    }
                }
                else
                {
                    // Wrong role: Configure fails and the result is set to Fail with a description
                    // naming the expected role.
                    bConfigSucc = false;
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.SINK)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not set to SNK");
                }
            }
            catch (Exception)
            {
                bConfigSucc = false;
                // The exception is rethrown rather than logged, so the caller receives it, and the
                // local flag set above has no effect.
                throw;
            }
            return bConfigSucc;
        }

        /// <summary>
        /// Validate the test case 
        /// </summary>
        /// <returns>PDTestResult Object</returns>
        public override PDTestResult Validate()
        {
            // The entries carry step numbers 1, 2, 4 and 3. The VBUS check below reads positions 0
            // and 3 by list order, not by those numbers.
            try
            {
                // Declaration of the validation parameter list and publishing the expected message sequence
                List<ValidationParameters> validationParam = new List<ValidationParameters>();

                // Expected Protocol Parameters - Optional
                ProtocolParameters expectedProtParams1 = new ProtocolParameters(MsgType.CONTROL_CNTRL_MSG_ACCEPT);

                // Frame validation parameters
                validationParam.Add(new ValidationParameters(expectedProtParams1, "Step - 1", 1));

                // Expected Protocol Parameters - Optional
                ProtocolParameters expectedProtParams2 = new ProtocolParameters(MsgType.CONTROL_CNTRL_MSG_REJECT);

                // Frame validation parameters
                validationParam.Add(new ValidationParameters(expectedProtParams2, "Step - 2", 2));

                // Expected Protocol Parameters - Optional
                ProtocolParameters expectedProtParams3 = new ProtocolParameters(MsgType.CONTROL_CNTRL_MSG_REJECT);

                // Frame validation parameters
                validationParam.Add(new ValidationParameters(expectedProtParams3, "Step - 3", 4));

                // Expected Protocol Parameters - Optional
                ProtocolParameters expectedProtParams4 = new ProtocolParameters(MsgType.CONTROL_CNTRL_MSG_ACCEPT);

                // Frame validation parameters
                validationParam.Add(new ValidationParameters(expectedProtParams4, "Step - 3", 3));

                // Configure the validation parameters
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, validationParam, false);

                // With four entries this is 3, which is the second Accept.
                int iExpLastMsgInd = validationParam.Count - 1;

                // The VBUS check runs only when VerifyTestCase matched both the first Accept and
                // the last entry. Otherwise no VBUS test is added.
                if (validationParam[0].validatedMsg != null && validationParam[iExpLastMsgInd].validatedMsg != null)
                {
                    PDMessage msgStartMsg = validationParam[0].validatedMsg;
                    // The window ends at the last message on the port A CC-line streamer, not at
                    // the matched last entry.
                    PDMessage msgEndMsg = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.LastOrDefault();
                    PDTestResult tstVBUSValidation = new PDTestResult(TestValidationPriority.CRITICAL);
                    tstVBUSValidation.TestName = "DUT should not source VBUS";
                    // The duration is the end message's start time minus the first Accept's start
                    // time. For example, a first Accept at 2.0 and a last message at 7.5 give a
                    // 5.5 window, over which VBUS1A is checked against the vSafe0V limits.
                    ObjFuncHelper.ValidateLSADCVoltage(ref tstVBUSValidation, LSADC_Channel.VBUS1A,
                            msgStartMsg.dStartTime, (msgEndMsg.dStartTime - msgStartMsg.dStartTime),
                            PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max, false, Functional_Volt_Validation.MAX, true);
                    // Added as a separate CRITICAL test on the overall result, alongside the
                    // message-sequence steps.
                    ObjTestCaseDetails.TestResultObject.AddTest(tstVBUSValidation);
                }

                // Validate the publised message sequence
                ObjFuncHelper.UpdateTestResult(ObjTestResults, validationParam);
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and the result object is returned in whatever state it
                // had reached.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
