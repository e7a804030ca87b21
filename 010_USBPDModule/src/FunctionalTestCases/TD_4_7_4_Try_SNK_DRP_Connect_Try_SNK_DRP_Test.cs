/*
 * Checks a DRP port that implements Try.SNK by walking the port A capture in order and grading
 * each state-machine transition. Configure runs the test only when the VIF describes a DRP port
 * with TYPE_C_IMPLEMENTS_TRY_SNK set to YES. Validate carries one index, iCurrInd, from step to
 * step, so each search starts where the previous step matched and the steps must run in the order
 * written. When an earlier step does not pass, several later steps are marked ERR instead of
 * searched. Transition times are checked against PDSpecLimits, and the step results are added to
 * the shared result object in step order.
 */
using System;
using System.Linq;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_7_4_Try_SNK_DRP_Connect_Try_SNK_DRP_Test : FunctionalTests
    {
        //Constructor
        public TD_4_7_4_Try_SNK_DRP_Connect_Try_SNK_DRP_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
        : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // Enable data line Validation
            bEnDataLinesValidation = true;
            // Data-line cease validation is enabled alongside data-line validation. The host is
            // marked as not KGD and data enumeration is left manual; these are base-class fields
            // that this test only sets.
            bEnDataLineCease_Validation = true;
            bIsKGDHost = false;
            bIsDataEnumerationAutomated = false;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false);
        }

        #region "Abstract Methods"

        /// <summary>
        /// Returns true only when the DUT is DRP and the VIF element is YES, and only that path
        /// calls base.Configure. Every other path leaves false and normally records EXIT or ERR on
        /// the shared result object.
        /// </summary>
        public override bool Configure()
        {
            bool bConfigureResult = true;
            try
            {

                #region "Active_CC_Channel"
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                {

                    Status? TYPE_C_IMPLEMENTS_TRY_SNK = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SNK);
                    // The result object and element enum are passed to the helper, so when the
                    // element is not valid the only thing Configure itself does is return false.
                    bool isValid = ModuleHelper.TryGetVIFElementStatus_New(TYPE_C_IMPLEMENTS_TRY_SNK, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SNK);

                    if (isValid)
                    {
                        if (TYPE_C_IMPLEMENTS_TRY_SNK == Status.YES)
                        {
                            base.Configure();
                        }
                        else
                        {
                            bConfigureResult = false;
                            // An unloaded VIF is reported as ERR with the helper's VIF error text.
                            // A loaded VIF whose element is not YES is reported as EXIT, meaning
                            // the test does not apply to this port.
                            if (ModuleHelper.IsVIFLoaded == false)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.ERR);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc, -1, false);
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.EXIT);
                                if (TYPE_C_IMPLEMENTS_TRY_SNK != Status.YES)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SNK is not set to YES", -1, false);
                            }
                        }
                    }
                    else
                    {
                        bConfigureResult = false;
                    }


                }
                else
                {
                    // Non-DRP ports, such as source-only or sink-only, end the test as EXIT with a
                    // description.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.EXIT);
                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.DRP)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not DRP", -1, false);
                    bConfigureResult = false;
                }
                #endregion
            }
            catch (Exception)
            {
                bConfigureResult = false;
                // The bare throw keeps the original stack trace, so the caller gets the exception
                // rather than a false return.
                throw;
            }
            return bConfigureResult;
        }

        /// <summary>
        /// Builds one PDTestResult per checked step from the captured message list. iCurrInd always
        /// holds the capture index of the last matched transition and is the starting point for the
        /// next search.
        /// </summary>
        public override PDTestResult Validate()
        {
            int iCurrInd = 0;
            //Testresult
            PDTestResult testResult_Step1 = new PDTestResult("Step-1: FSM transition from disabled to unattahced.SNK", "");
            // Validate_Test_Step returns the index of the disabled to Unattached.SNK entry, which
            // becomes the start for Step 3.
            iCurrInd = ObjFuncHelper.Validate_Test_Step(testResult_Step1, false, iCurrInd, MsgType.SRC, MsgTypeSec.NA, MsgTypeSec.disabled, MsgTypeSec.unattached);
            #region "2.Get Time stamp for Step-3"
            PDMessage tmpRsltnMsgForTime2 = null;
            // The count check stops an out-of-range read when the capture ended early; in that
            // case the timestamp message stays null.
            if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > iCurrInd)
                tmpRsltnMsgForTime2 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iCurrInd];
            #endregion

            PDTestResult testResult_Step3 = new PDTestResult("Step-3,4: FSM transition from unattahced.SNK to AttachWait.SNK", "");
            iCurrInd = ObjFuncHelper.Validate_Test_Step(testResult_Step3, true, iCurrInd, MsgType.SRC, MsgTypeSec.NA, MsgTypeSec.unattached, MsgTypeSec.attachWaitSink);
            #region "2.Get Time stamp for Step-4"
            PDMessage tmpRsltnMsgForTime3 = null;
            if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > iCurrInd)
                tmpRsltnMsgForTime3 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iCurrInd];
            #endregion
            // The duration from Unattached.SNK to AttachWait.SNK is checked only when both
            // transitions were found. The upper bound is the DRP period times the source duty
            // cycle plus 5, so with values of 100 and 0.7 the window is 0 to 75.
            if (testResult_Step1.TestResult == TestResult.PASS && testResult_Step3.TestResult == TestResult.PASS)
            {
                double tMax = PDSpecLimits.tDRP_Max * PDSpecLimits.dcSRC_DRP_Max;
                tMax += 5;
                ObjFuncHelper.ValidateTimeDiff(testResult_Step3, tmpRsltnMsgForTime2, tmpRsltnMsgForTime3, 0, tMax);
            }

            PDSecTest secTest_Step5 = new PDSecTest("Step-5: PUT should provide Rd for tCCDebounce", "", TestResult.INFO);
            if (testResult_Step3.TestResult == TestResult.PASS)
            {
                // Step 3 passing is what makes iCurrInd point at the AttachWait.SNK entry, so this
                // index read relies on that check.
                PDMessage tmpMsg_1 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iCurrInd];
                // The minimum debounce is divided by 1000.0 for the voltage helper, so a limit of
                // 100 becomes 0.1.
                double tCCDebounce = PDSpecLimits.tCCDebounce_Min / 1000.0;
                LSADC_Channel Active_CC_Channel = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true, false);
                // Averages the active CC line over tCCDebounce from the AttachWait.SNK timestamp.
                // The average must lie between the default Rd minimum and the 3A Rd maximum, which
                // shows the port held Rd.
                VoltageParameters objVoltageParameters = new VoltageParameters(Active_CC_Channel, secTest_Step5, 0, tCCDebounce, PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max, true, Functional_Volt_Validation.AVG);
                ObjFuncHelper.ValidateAverageValue(objVoltageParameters, tmpMsg_1.dStartTime, tCCDebounce);
            }
            else
            {
                secTest_Step5.UpdateTestResult(TestResult.ERR);
                secTest_Step5.UpdateTestDesc("Incomplete capture, rerun the test case");
            }
            // Step 5 is reported as a sub-test of Step 3, not as a separate top-level step.
            testResult_Step3.AddSecTest(secTest_Step5);

            //Testresult
            PDTestResult testResult_Step6 = new PDTestResult("Step-6: FSM transition from AttachWait.SNK to AttachWait.SRC", "");
            // All three searches start from the same index and are tested in priority order. Rp
            // asserted after tTryCC passes. Going to Attached.SNK fails because the port stayed a
            // sink. Falling back to Unattached fails with no assertion. Finding none of them means
            // the capture is incomplete.
            PDMessage tmpMsgCaptured = ObjFuncHelper.Get_Assertion_Message(iCurrInd, MsgType.SRC, MsgTypeSec.NA, MsgTypeSec.attachWaitSink, MsgTypeSec.SRCDrpassertsRpsettva);
            PDMessage tmpMsgCapturedForInformation = ObjFuncHelper.Get_Assertion_Message(iCurrInd, MsgType.SRC, MsgTypeSec.NA, MsgTypeSec.attachWaitSink, MsgTypeSec.attachedSink);
            PDMessage tmpMsgCapturedForInformation_AttachWaitState = ObjFuncHelper.Get_Assertion_Message(iCurrInd, MsgType.SRC, MsgTypeSec.NA, MsgTypeSec.attachWaitSink, MsgTypeSec.unattached);
            if (tmpMsgCaptured != null)
            {
                iCurrInd = tmpMsgCaptured.ActualGlobalIndex;
                // The report index is the local capture index plus the helper's offset; every step
                // uses this pattern.
                testResult_Step6.ProtCaptureIndex = iCurrInd + ObjFuncHelper.iProtCaptureIndex;
                testResult_Step6.UpdateTestResult(TestResult.PASS);
            }
            else if (tmpMsgCapturedForInformation != null)
            {
                iCurrInd = tmpMsgCapturedForInformation.ActualGlobalIndex;
                testResult_Step6.ProtCaptureIndex = iCurrInd + ObjFuncHelper.iProtCaptureIndex;
                testResult_Step6.UpdateTestResult(TestResult.FAIL);
                testResult_Step6.UpdateTestDesc("PUT failed to remove Rp and assert Rd");
            }
            else if (tmpMsgCapturedForInformation_AttachWaitState != null)
            {
                iCurrInd = tmpMsgCapturedForInformation_AttachWaitState.ActualGlobalIndex;
                testResult_Step6.ProtCaptureIndex = iCurrInd + ObjFuncHelper.iProtCaptureIndex;
                testResult_Step6.UpdateTestResult(TestResult.FAIL);
                testResult_Step6.UpdateTestDesc("No assertion from PUT");
            }
            else
            {
                testResult_Step6.UpdateTestResult(TestResult.ERR);
                testResult_Step6.UpdateTestDesc("Incomplete capture. Rerun the test case");
            }

            PDMessage tmpMsgCaptured_Step6 = null;
            // A Step 6 pass is only provisional. It also needs the next transition into
            // AttachWait.SRC, and it is downgraded to FAIL if the port returned to Unattached
            // instead.
            if (testResult_Step6.TestResult == TestResult.PASS)
            {
                PDMessage tmpCaptureMsg = ObjFuncHelper.Get_Assertion_Message(iCurrInd, MsgType.SRC, MsgTypeSec.NA, MsgTypeSec.SRCDrpassertsRpsettva, MsgTypeSec.attachWaitSource);
                PDMessage tmpMsgCaptured_Completion = ObjFuncHelper.Get_Assertion_Message(iCurrInd, MsgType.SRC, MsgTypeSec.NA, MsgTypeSec.SRCDrpassertsRpsettva, MsgTypeSec.unattached);

                if (tmpCaptureMsg != null)
                {
                    iCurrInd = tmpCaptureMsg.ActualGlobalIndex;
                    testResult_Step6.ProtCaptureIndex = iCurrInd + ObjFuncHelper.iProtCaptureIndex;
                    // This entry is the start time for the AttachWait.SRC to Try.SNK interval
                    // below. It stays null whenever Step 6 does not fully pass.
                    tmpMsgCaptured_Step6 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iCurrInd];
                    testResult_Step6.UpdateTestResult(TestResult.PASS);
                }
                else if (tmpMsgCaptured_Completion != null)
                {
                    iCurrInd = tmpMsgCaptured_Completion.ActualGlobalIndex;
                    testResult_Step6.ProtCaptureIndex = iCurrInd + ObjFuncHelper.iProtCaptureIndex;
                    testResult_Step6.UpdateTestResult(TestResult.FAIL);
                    testResult_Step6.UpdateTestDesc("PUT asserted Rp");
                }
                else
                {
                    testResult_Step6.UpdateTestResult(TestResult.ERR);
                    testResult_Step6.UpdateTestDesc("Expected sequence is not obtained");
                }
            }
            //Testresult
            PDTestResult testResult_Step7 = new PDTestResult("Step-7: FSM transition from AttachWait.SRC to Try.SNK", "");
            // The Try.SNK search runs before the Step 6 check, but its result is used only when
            // Step 6 passed.
            PDMessage tmpMsgCaptured_For_Try_SNK = ObjFuncHelper.Get_Assertion_Message(iCurrInd, MsgType.SRC, MsgTypeSec.NA, MsgTypeSec.attachWaitSource, MsgTypeSec.trySink);

            if (testResult_Step6.TestResult == TestResult.PASS)
            {
                if (tmpMsgCaptured_For_Try_SNK != null)
                {
                    testResult_Step7.UpdateTestResult(TestResult.PASS);
                    iCurrInd = tmpMsgCaptured_For_Try_SNK.ActualGlobalIndex;
                    // The time from AttachWait.SRC to Try.SNK must be at least the minimum
                    // tCCDebounce and at most 5 ms beyond the maximum, and the result goes on Step 6.
                    ObjFuncHelper.ValidateTimeDiff(testResult_Step6, tmpMsgCaptured_Step6, tmpMsgCaptured_For_Try_SNK, PDSpecLimits.tCCDebounce_Min, PDSpecLimits.tCCDebounce_Max + 5, false);
                    testResult_Step7.ProtCaptureIndex = iCurrInd + ObjFuncHelper.iProtCaptureIndex;
                }
                else
                {
                    testResult_Step7.UpdateTestResult(TestResult.FAIL);
                    testResult_Step7.UpdateTestDesc("PUT failed to provide Rd for tCCDebounce");
                }
            }
            else
            {
                testResult_Step7.UpdateTestResult(TestResult.ERR);
                testResult_Step7.UpdateTestDesc("Incomplete capture. Rerun the test case.");
            }


            //Testresult
            PDTestResult testResult_Step9 = new PDTestResult("Step-9: Transition from Try.SNK to Attached.SNK", "");
            PDMessage tmpMsgCaptured_attachedSink = null;

            // If Step 7 passed but neither Attached.SNK nor a Try.SNK timeout is found, Step 9
            // gets no result update here.
            if (testResult_Step7.TestResult == TestResult.PASS)
            {
                tmpMsgCaptured_attachedSink = ObjFuncHelper.Get_Assertion_Message(iCurrInd, MsgType.SRC, MsgTypeSec.NA, MsgTypeSec.trySink, MsgTypeSec.attachedSink);
                PDMessage tmpMsgAssertionFailure = ObjFuncHelper.Get_Assertion_Message(iCurrInd, MsgType.SRC, MsgTypeSec.NA, MsgTypeSec.trySink, MsgTypeSec.trySinkTimeout);

                if (tmpMsgCaptured_attachedSink != null)
                {
                    iCurrInd = tmpMsgCaptured_attachedSink.ActualGlobalIndex;
                    // The allowed delay from Try.SNK to Attached.SNK runs from the minimum
                    // tTryCCDebounce up to the sum of tVBUSON, tTryCCDebounce and tDRPTry
                    // maximums. This covers waiting out tDRPTry, debouncing the source and VBUS
                    // coming up.
                    ObjFuncHelper.ValidateTimeDiff(testResult_Step9, tmpMsgCaptured_For_Try_SNK, tmpMsgCaptured_attachedSink,
                   PDSpecLimits.tTryCCDebounce_Min, PDSpecLimits.tVBUSON_Max + PDSpecLimits.tTryCCDebounce_Max + PDSpecLimits.tDRPTry_Max, true);
                    testResult_Step9.ProtCaptureIndex = iCurrInd + ObjFuncHelper.iProtCaptureIndex;
                }
                else if (tmpMsgAssertionFailure != null)
                {
                    testResult_Step9.UpdateTestResult(TestResult.FAIL);

                    iCurrInd = tmpMsgAssertionFailure.ActualGlobalIndex;
                    testResult_Step9.ProtCaptureIndex = iCurrInd + ObjFuncHelper.iProtCaptureIndex;
                    testResult_Step9.UpdateTestDesc("Source not detected for tTryCCDebounce after tDRpTry");
                }
            }
            else
            {
                testResult_Step9.UpdateTestResult(TestResult.ERR);
                testResult_Step9.UpdateTestDesc("Incomplete capture, rerun the test case");
            }

            #region "Step-9B: Checking PDC_A Tester End Cycle"
            // The PDC check uses its own index, tmpInd, so it does not move iCurrInd, and it is
            // renamed to sit between Step 9 and Step 10 in the report.
            int tmpInd = 0;
            PDTestResult pdc_a_result = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.PORT_A, ref tmpInd);
            pdc_a_result.TestName = "Step-9B: PDC validation";
            #endregion

            PDTestResult testResult_Step10 = new PDTestResult("Step-10: FSM transition from attached.SNK to disabled", "");
            // Step 10 searches from wherever iCurrInd ended, even if Steps 6 to 9 failed, so it
            // still runs on a partial capture.
            iCurrInd = ObjFuncHelper.Validate_Test_Step(testResult_Step10, false, iCurrInd, MsgType.SRC, MsgTypeSec.NA, MsgTypeSec.attachedSink, MsgTypeSec.disabled);
            #region "2.Get Time stamp for Step-10"
            PDMessage tmpRsltnMsgForTime10 = null;
            // The index is read only after a pass, because that is when Validate_Test_Step has
            // placed iCurrInd on the Attached.SNK to disabled entry.
            if (testResult_Step10.TestResult == TestResult.PASS)
                tmpRsltnMsgForTime10 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iCurrInd];
            #endregion

            PDTestResult testResult_Step11 = new PDTestResult("Step-11: PUT transitions to Unattached.SNK before tVBUSOFF expires", "");
            // Step 11 looks for the next VBUS message after the disabled transition rather than a
            // state message.
            iCurrInd = ObjFuncHelper.Validate_Test_Step(testResult_Step11, true, iCurrInd, MsgType.VBUS, MsgTypeSec.NA, MsgTypeSec.NA, MsgTypeSec.NA);
            #region "2.Get Time stamp for Step-11"
            PDMessage tmpRsltnMsgForTime11 = null;
            if (testResult_Step11.TestResult == TestResult.PASS)
                tmpRsltnMsgForTime11 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iCurrInd];
            #endregion
            // The disabled to VBUS interval must be at most tVBUSOFF_Max and is checked only when
            // both timestamps exist.
            if (tmpRsltnMsgForTime10 != null && tmpRsltnMsgForTime11 != null)
                ObjFuncHelper.ValidateTimeDiff(testResult_Step11, tmpRsltnMsgForTime10, tmpRsltnMsgForTime11, 0, PDSpecLimits.tVBUSOFF_Max);

            // Checks the CC terminations during the disabled state over tVBUSOFF_Max, scaled by
            // 1000.0 as Step 5 does, starting at the Step 10 entry. The outcome is recorded on
            // Step 11.
            ObjFuncHelper.ValidateRp_Rd_DisabledState(tmpRsltnMsgForTime10, PDSpecLimits.tVBUSOFF_Max / 1000.0, false, testResult_Step11);

            #region "Adding Test Steps to TestResult Object"

            // The order of the adds sets the order of the report. Step 5 appears only inside Step
            // 3, and the PDC result sits between Step 9 and Step 10.
            ObjTestCaseDetails.TestResultObject.AddTest(testResult_Step1);
            ObjTestCaseDetails.TestResultObject.AddTest(testResult_Step3);
            ObjTestCaseDetails.TestResultObject.AddTest(testResult_Step6);
            ObjTestCaseDetails.TestResultObject.AddTest(testResult_Step7);
            ObjTestCaseDetails.TestResultObject.AddTest(testResult_Step9);
            ObjTestCaseDetails.TestResultObject.AddTest(pdc_a_result);
            ObjTestCaseDetails.TestResultObject.AddTest(testResult_Step10);
            ObjTestCaseDetails.TestResultObject.AddTest(testResult_Step11);

            #endregion

            // The same shared result object that Configure may have updated is returned, now
            // holding every step added above.
            return ObjTestCaseDetails.TestResultObject;
        }
        #endregion

    }
}
