/*
 * Runs a compliance test on a device that should act as a Source. It checks a timed chain of
 * protocol markers, then checks the voltages measured between those markers. The constructor sets
 * the shared tester role and the sampling ratio. Configure runs the base configuration only when
 * the device's Type-C state machine is Source. Validate builds an ordered list of
 * ValidationParameters and passes it to VerifyTestCase, which fills in the matched messages. It
 * then reads those matches back by saved index to run two extra voltage-average checks, which it
 * attaches as secondary results before the final UpdateTst call.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_2_4_Source_Connect_Try_SRC_DRP_Test : FunctionalTests
    {

        public TD_4_2_4_Source_Connect_Try_SRC_DRP_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // The field is set through the type name, so the Source role stays in effect for later
            // code until another constructor overwrites it.
            FunctionalHelper.m_TesterPowerRole = SelvaDex.ControllerConfigEnum.Source;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }

        public override bool Configure()
        {
            bool retValue = true;
            try
            {
                // The Type-C state machine value comes from ModuleHelper, not from the device. Any
                // value other than Source sends the test down the not-run branch.
                SelvaDex.Type_C_State_Machine sourceTypecState = ModuleHelper.DUT_Type_C_State_Machine;
                if (sourceTypecState == SelvaDex.Type_C_State_Machine.Source)
                {

                    // The return value of base.Configure is ignored, so retValue stays true on
                    // this path.
                    base.Configure();

                }
                else
                {
                    retValue = false;
                    // A missing VIF makes the result INDETERMINATE, because the role cannot be
                    // known. A loaded VIF that declares another role makes the result
                    // NOT_APPLICABLE instead.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.INDETERMINATE);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not Source");
                    }
                }
            }
            catch (Exception)
            {
                retValue = false;
                // The exception is rethrown to the caller, so no value is returned on this path.
                throw;
            }
            return retValue;
        }

        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {

                // Order matters in this list. Indices taken from Count - 1 right after an Add are
                // used later to read back each step's matched message, so inserting an entry
                // before them shifts every saved index.
                List<ValidationParameters> listValidationParameter = new List<ValidationParameters>();

                #region VALIDATE MESSAGES
                var attachedParams = new ProtocolParameters(SelvaDex.MsgType.SOP, SelvaDex.MsgTypeSec.HardReset, SelvaDex.MsgTypeSec.PowerSupplyReset);
                listValidationParameter.Add(new ValidationParameters(attachedParams, new List<VoltageParameters>(), true, "Step - 1", 1));

                var unAttachedCheckParams = new ProtocolParameters(SelvaDex.MsgType.SOP, SelvaDex.MsgTypeSec.PowerSupplyReset, SelvaDex.MsgTypeSec.Standard_SNK_RDY_Signal, 8, 12);
                listValidationParameter.Add(new ValidationParameters(unAttachedCheckParams, new List<VoltageParameters>(), true, "Step - 2", 2));

                // Step 3 uses a fixed window of 48 to 52, that is 50 ± 2, rather than a value
                // derived from PDSpecLimits.
                double drpTry_Min = 48;
                double drpTry_Max = 52;
                var hardResetParams = new ProtocolParameters(SelvaDex.MsgType.SOP, SelvaDex.MsgTypeSec.Standard_SNK_RDY_Signal, SelvaDex.MsgTypeSec.PowerSupplyReset, drpTry_Min, drpTry_Max);
                listValidationParameter.Add(new ValidationParameters(hardResetParams, new List<VoltageParameters>(), true, "Step - 3", 3));

                var toggleParams = new ProtocolParameters(SelvaDex.MsgType.SOP, SelvaDex.MsgTypeSec.PowerSupplyReset, SelvaDex.MsgTypeSec.AUTO);
                listValidationParameter.Add(new ValidationParameters(toggleParams, new List<VoltageParameters>(), true, "Step - 4 and 5", 5));
                // Four entries have been added at this point, so Count - 1 = 3 and this index
                // refers to the "Step - 4 and 5" entry.
                int iDebounceStateIndex = listValidationParameter.Count - 1;


                // The upper bound of the Step 7 window is the debounce maximum plus the Vbus-on
                // maximum. The lower bound is the debounce maximum alone.
                int tCCDebounsState_Max = PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max;

                var transitionParams = new ProtocolParameters(SelvaDex.MsgType.SOP, SelvaDex.MsgTypeSec.AUTO, SelvaDex.MsgTypeSec.Clock_CC_SinkNG, PDSpecLimits.tCCDebounce_Max, tCCDebounsState_Max);
                listValidationParameter.Add(new ValidationParameters(transitionParams, new List<VoltageParameters>(), true, "Step - 7", 6));

                // Count - 1 = 4 here, which refers to the Step 7 entry just added.
                int iVbusDebounceIndex = listValidationParameter.Count - 1;


                // The Step 10 window starts at tDRPTry_Max. Its upper bound adds tTryTimeout_Min
                // and a further 10 units of slack on top of that.
                var clockCCSnkNGParams = new ProtocolParameters(SelvaDex.MsgType.SOP, SelvaDex.MsgTypeSec.Clock_CC_SinkNG, SelvaDex.MsgTypeSec.Standard_CheckVBUSVoltageSignal, PDSpecLimits.tDRPTry_Max, PDSpecLimits.tDRPTry_Max + PDSpecLimits.tTryTimeout_Min + 10);
                List<VoltageParameters> lstVoltageParameter = new List<VoltageParameters>();
                TestCaseHelper.PDSecTest vbusTestDebounce = new TestCaseHelper.PDSecTest("Step - 11A: Vbus validation", "", TestResult.NOT_EXECUTED);
                // The two limits are summed as ints and then divided by 1000d, so the division is
                // done in floating point. For example, a sum of 1250 gives 1.25, where integer
                // division would give 1.
                var debounceTime = (PDSpecLimits.tVBUSON_Max + PDSpecLimits.tCCDebounce_Max) / 1000d;
                // Vbus is averaged from offset 0 to debounceTime and must stay within the vSafe5V
                // limits. The result is reported under the "Step - 11A" secondary test.
                VoltageParameters evaluateVbusDebounceParam = new VoltageParameters(LSADC_Channel.Vbus, vbusTestDebounce, 0, debounceTime,
                                                                                   PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max, true, Functional_Volt_Validation.AVG);
                lstVoltageParameter.Add(evaluateVbusDebounceParam);

                listValidationParameter.Add(new ValidationParameters(clockCCSnkNGParams, lstVoltageParameter, true, "Step - 10", 7));

                // Six entries exist at this point, so this index is 5. It refers to the Step 10
                // entry, whose matched message marks the end of the Step 8 window.
                int iCheckVBUSIndex = listValidationParameter.Count - 1;
                var checkCCSnkNGParams = new ProtocolParameters(SelvaDex.MsgType.SOP, SelvaDex.MsgTypeSec.Standard_CheckVBUSVoltageSignal, SelvaDex.MsgTypeSec.Standard_PS_RDY_Signal);
                listValidationParameter.Add(new ValidationParameters(checkCCSnkNGParams, new List<VoltageParameters>(), true, "Step - 11", 7));

                int errorCode = 0;
                TestCaseHelper.PDTestResult tstValidation = ObjFuncHelper.Validate_PDC_Tester(SelvaDex.ControllerConfigEnum.Source, ref errorCode);
                // The tester validation result is added as a ready-made entry, with no protocol
                // markers to match.
                listValidationParameter.Add(new ValidationParameters(tstValidation, "Step - 11B", 8));

                // VerifyTestCase must run before the Step 6 and Step 8 blocks, because they read
                // validatedMsg and objTestResult from the entries it has processed.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, listValidationParameter, true);

                #endregion

                #region STEP 6 AND 8
                #region STEP - 6
                TestCaseHelper.PDSecTest step6Test = new TestCaseHelper.PDSecTest("Step - 6: PUT transition to attached.SRC", "", TestResult.NOT_EXECUTED);
                // Step 6 can only be measured when both boundary messages were matched. If either
                // is null, the secondary test is marked INDETERMINATE.
                if ((listValidationParameter[iDebounceStateIndex].validatedMsg != null) && (listValidationParameter[iVbusDebounceIndex].validatedMsg != null))
                {
                    var firstDev_AttSNKMsg = listValidationParameter[iDebounceStateIndex].validatedMsg;
                    var thirdDev_UnattSRCMsg = listValidationParameter[iVbusDebounceIndex].validatedMsg;

                    // The window length is the gap between the two start times. For example,
                    // starts at 12.40 and 12.55 give a 0.15 window, which begins at the first
                    // message.
                    double step6Time = thirdDev_UnattSRCMsg.dStartTime - firstDev_AttSNKMsg.dStartTime;
                    var ccChannel = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true, false);

                    // The CC line average must fall between vRd_Default_Min and vRd_3A5V_Max. The
                    // offsets of 0 and 0 leave the window exactly as it is passed to
                    // ValidateAverageValue.
                    VoltageParameters evaluateAveragevoltageparam = new VoltageParameters(ccChannel, step6Test, 0, 0,
                                                                PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max);

                    ObjFuncHelper.ValidateAverageValue(evaluateAveragevoltageparam, firstDev_AttSNKMsg.dStartTime, step6Time);
                }
                else
                {
                    step6Test.UpdateTestResult(TestResult.INDETERMINATE);
                    step6Test.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }
                // The Step 6 result is attached to the "Step - 4 and 5" entry in both branches, so
                // it is always reported.
                listValidationParameter[iDebounceStateIndex].objTestResult.AddSecTest(step6Test, true);
                #endregion

                #region STEP - 8
                TestCaseHelper.PDSecTest step8Test = new TestCaseHelper.PDSecTest("Step - 8: PUT transitions to Unattached.SRC", "", TestResult.NOT_EXECUTED);
                if ((listValidationParameter[iVbusDebounceIndex].validatedMsg != null) && (listValidationParameter[iCheckVBUSIndex].validatedMsg != null))
                {
                    var testerAtt_UnattSrcMsg = listValidationParameter[iVbusDebounceIndex].validatedMsg;
                    var testerVbusOFF_UnattSrcMsg = listValidationParameter[iCheckVBUSIndex].validatedMsg;

                    // By default the Step 8 window runs from the Step 7 message start to the Step
                    // 10 message start.
                    double voltageTime = testerVbusOFF_UnattSrcMsg.dStartTime - testerAtt_UnattSrcMsg.dStartTime;
                    double voltageStartTime = testerAtt_UnattSrcMsg.dStartTime;
                    double MinVoltage = 0;
                    double MaxVoltage = 2.5;

                    // RTDataManager returns a clock tick tied to 2.5 V on Vbus inside the default
                    // window. A result of 0 leaves the default window unchanged.
                    long voltageStart = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.Vbus, testerAtt_UnattSrcMsg.dStartTime, voltageTime, MaxVoltage, false);
                    if (voltageStart != 0)
                    {
                        // A nonzero tick moves the window start to that tick's time, and the
                        // window still ends at the Step 10 message. For example, a start of 20.0,
                        // an end of 20.8 and a tick time of 20.3 give a window of 0.5 beginning at
                        // 20.3.
                        voltageStartTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(voltageStart);
                        voltageTime = testerVbusOFF_UnattSrcMsg.dStartTime - voltageStartTime;
                    }

                    // Vbus must average between 0 and 2.5 over the resulting window.
                    VoltageParameters evaluateVbusparam = new VoltageParameters(LSADC_Channel.Vbus, step8Test, 0, 0,
                                                     MinVoltage, MaxVoltage);

                    ObjFuncHelper.ValidateAverageValue(evaluateVbusparam, voltageStartTime, voltageTime);
                }
                else
                {
                    step8Test.UpdateTestResult(TestResult.INDETERMINATE);
                    step8Test.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }
                // The Step 8 result is attached to the Step 7 entry, not to the entry that owns
                // the Step 6 result.
                listValidationParameter[iVbusDebounceIndex].objTestResult.AddSecTest(step8Test, true);
                #endregion
                #endregion
            }
            catch (Exception )
            {
                // Any exception in Validate is only logged. Control still reaches UpdateTst, and
                // whatever result state had been reached is returned.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugMode, "Functional test cases -> TD_4_2_4_Source_Connect_Try_SRC_DRP_Test -> Validate()");
            }
            ObjFuncHelper.UpdateTst(ObjTestCaseDetails.TestResultObject);
            return ObjTestCaseDetails.TestResultObject;
        }

    }
}
