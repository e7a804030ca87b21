/*
 * Runs a USB Type-C functional test for a sink device under test that declares audio or
 * VCONN-powered accessory support, in two phases. Configure checks the VIF settings and the sink
 * state machine. It then handles nine tester-driven conditions: for each it waits for the tester's
 * assertion packets, runs USB high-speed data and cease checks, and tells the tester to resume.
 * Validate then walks the captured protocol trace, finds each condition's assertion message, and
 * bounds it by the next condition's message. Validate_Iteration checks each window for state
 * transitions, cycle count, VCONN, sink current and disabled-state termination, and merges the
 * step verdicts into the shared test result object.
 */
namespace USB_PDModule.FunctionalTestCases
{
    using AppFrameWork;
    using SelvaDex;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TestCaseHelper;
    using TD_API_Enums = TestCaseHelper.ComplianceTestEnum;

    internal class TD_4_4_2_SNKAS_Connect_DRP_Test : FunctionalTests
    {
        private int InternalTestId;

        /// <summary>
        /// Turns on both data-line phases of Configure and sets the sub-sampling ratio through
        /// ModuleHelper. Only in GUI mode does it flag channel index 3 for functional VBUS control
        /// and add the functional VBUS current channel to the channel list.
        /// </summary>
        public TD_4_4_2_SNKAS_Connect_DRP_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            bEnDataLinesValidation = true;
            bEnDataLineCease_Validation = true;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50u, false, 100u);
            if (FWAppObj.FWHost.ApplicationType == AppType.GUI_MODE_APP)
            {
                FWAppObj.FWHost.RTDataManager.bIsChIndex_3_For_Func_Vbus_Ctrl = true;
                ChannelList.Add(LSADC_Channel.Func_Vbus_Current);
            }
        }

        #region Methods

        override public bool Configure()
        {
            bool bReval = true;
            try
            {
                // The test runs only when the sink state machine is selected and at least one of
                // the two accessory flags is Yes. For example, audio accessory No with
                // VCONN-powered accessory Yes still runs. Otherwise the else branch records why
                // the test was skipped, and Configure returns false.
                if ((ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY) == Status.Yes
                    || ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY) == Status.Yes)
                    && ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SINK)
                {
                    // Offset of this test case from the base enum value. It is passed as the
                    // function offset for every assertion packet search of each condition.
                    int iStartFunIndex = ((int)ObjTestCaseDetails.TestCaseEnum) - (int)TD_API_Enums.TD_4_4_2_SNKAS_Connect_DRP_Test;

                    base.Configure();

                    // iPreviousIndex holds the global index of the current condition's start
                    // assertion, so the cease search can begin just after it. iProtocolStartIndex
                    // moves forward to each condition's completion packet, so the next condition's
                    // search starts past the packets already consumed.
                    int iPreviousIndex = 0;
                    int iProtocolStartIndex = 0;
                    if (bEnDataLinesValidation)
                    {
                        // Nine conditions are handled, mapped onto consecutive MsgTypeSec values
                        // starting at TestCondition_ID_1: iteration 0 waits for condition 1 and
                        // iteration 8 for condition 9. Every iteration adds exactly two results,
                        // one for validation and one for cease, whichever branch it takes.
                        for (int iItrCount = 0; iItrCount < 9; iItrCount++)
                        {
                            MsgTypeSec TestIteration = (MsgTypeSec)(iItrCount + TestStatus.TestCondition_ID_1);

                            // Waits up to TestExecutionTimeOut for the tester's announcement of
                            // this condition. A null result means it did not arrive, and the else
                            // branch fails both results for the iteration.
                            PDMessage dataLinesAssertionPkt = Read_Test_State_AssertionPkt(iStartFunIndex, iProtocolStartIndex, false, TestIteration,
                                                                                          MsgType.FunctionalTestVerification, TestExecutionTimeOut);

                            // Both results are created without a verdict. The validation result is
                            // handed to the high-speed status form, and its verdict is read again
                            // at the cease step to decide whether cease is checked at all.
                            PDTestResult DataLinesValidationStatus = new PDTestResult(TestValidationPriority.Priority_3);
                            DataLinesValidationStatus.TestName = "USB 2.0/3.1 data communication validation. Iteration - " + iItrCount.ToString();

                            PDTestResult DataLinesCeaseStatus = new PDTestResult(TestValidationPriority.Priority_3);
                            DataLinesCeaseStatus.TestName = "USB 2.0/3.1 data communication cease. Iteration - " + iItrCount.ToString();

                            if (dataLinesAssertionPkt != null)
                            {
                                // Saved here because the cease search further down starts one past
                                // this index rather than at the completion packet.
                                iPreviousIndex = dataLinesAssertionPkt.ActualGlobalIndex;

                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GUI_MODE, "#Functional debug - Start of check for assertion message (data lines validation - To halt state): " + DateTime.Now.ToString()
                                                                   + ".Iteration - " + iItrCount.ToString());

                                ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read halt state assertion packet. Iteration - " + iItrCount.ToString());
                                //read the Assertion packet from tester, waiting for tester to indicate Test State Execution End
                                PDMessage dataLinesAssertionEndPkt = Read_Test_State_AssertionPkt(iStartFunIndex, dataLinesAssertionPkt.ActualGlobalIndex, false,
                                                                                                  MsgTypeSec.Test_Data_Validation_Assert_Complete,
                                                                                                                               MsgType.FunctionalTestVerificationComplete, TestExecutionTimeOut);

                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GUI_MODE, "#Functional debug - Stop of check for assertion message (data lines validation - To halt state): " + DateTime.Now.ToString()
                                                        + ". Iteration - " + iItrCount.ToString());

                                #region Start data communication

                                // Data communication is exercised only when the tester signals
                                // completion. Without that signal the validation result fails and
                                // the cease step is skipped, but the trailing status reads still
                                // run.
                                if (dataLinesAssertionEndPkt != null)
                                {
                                    //Read Status to do checking
                                    for (int iStatRead = 0; iStatRead < 2; iStatRead++)
                                    {
                                        // These two status reads, each followed by a 100 wait,
                                        // only log the tester state; the values never affect a
                                        // verdict.
                                        int iStatus = ObjCommonConfi.objTester.ReadFunctionalTestStatus();
                                        ObjCommonConfi.WaitFor(100);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GUI_MODE, "#Functional debug - Data validation assertion packet received Test execution status"
                                                                            + iStatus.ToString() + ": " + DateTime.Now.ToString()
                                                                + ". Iteration - " + iItrCount.ToString());
                                    }

                                    // The next condition's start search begins at this completion
                                    // packet instead of at index 0.
                                    iProtocolStartIndex = dataLinesAssertionEndPkt.ActualGlobalIndex;

                                    //Start the data communication
                                    ObjFuncHelper.Load_HighSpeedStatusForm(DataLinesValidationStatus, ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum));

                                    //indicate Test Success Continue to tester
                                    ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(false);

                                    if (bEnDataLineCease_Validation)
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GUI_MODE, "#Functional debug - Start of check for assertion message (data lines validation - cease): " + DateTime.Now.ToString()
                                                                   + ". Iteration - " + iItrCount.ToString());

                                        // Unlike the two earlier searches, the cease search starts
                                        // one past the start assertion and passes true as its
                                        // flag.
                                        ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read cease indication assertion packet. Iteration - " + iItrCount.ToString());
                                        //read the Assertion packet from tester, waiting for tester to indicate Test Status Cease
                                        PDMessage dataLinesAssertionCeasePkt = Read_Test_State_AssertionPkt(iStartFunIndex, iPreviousIndex + 1, true,
                                            MsgTypeSec.Test_Data_Validation_Assert_Complete, MsgType.FunctionalTestVerificationComplete, TestExecutionTimeOut);

                                        // If high-speed validation already failed, the cease check
                                        // is not run and is failed directly as an enumeration
                                        // cease failure. Otherwise the form runs again with the
                                        // cease flag set. In both cases the tester is told to
                                        // resume with true.
                                        if (dataLinesAssertionCeasePkt != null)
                                        {
                                            if (DataLinesValidationStatus.TestResult == TestResult.Fail)
                                            {
                                                DataLinesCeaseStatus.UpdateTestResult(TestResult.Fail);
                                                DataLinesCeaseStatus.UpdateTestDesc("Enumeration cease fails");
                                            }
                                            else
                                            {
                                                ObjFuncHelper.Load_HighSpeedStatusForm(DataLinesCeaseStatus, ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum),
                                                                                       bEnDataLineCease_Validation);
                                            }

                                            //indicate Test Success and Continue execution
                                            ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                                        }
                                        else
                                        {
                                            // A missing cease packet fails only the cease result,
                                            // and this branch sends no resume to the tester.
                                            DataLinesCeaseStatus.UpdateTestResult(TestResult.Fail);
                                            DataLinesCeaseStatus.UpdateTestDesc("Tester message is missing to data communication cease status. Iteration - " + iItrCount.ToString());
                                        }
                                    }
                                }
                                else
                                {
                                    DataLinesValidationStatus.UpdateTestResult(TestResult.Fail);
                                    DataLinesValidationStatus.UpdateTestDesc("Tester message is missing to start USB 2.0/3.1 data communication validation. Iteration - " + iItrCount.ToString());
                                }

                                //Read Status to do checking
                                for (int iStatRead = 0; iStatRead < 10; iStatRead++)
                                {
                                    // Ten status reads, each followed by a 100 wait, pause every
                                    // iteration for at least ten wait periods and log each status,
                                    // whether or not the data steps succeeded.
                                    int iStatus = ObjCommonConfi.objTester.ReadFunctionalTestStatus();
                                    ObjCommonConfi.WaitFor(100);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GUI_MODE, "#Functional debug - After Data validation Test execution status"
                                                                        + iStatus.ToString() + ": " + DateTime.Now.ToString()
                                                            + ". Iteration - " + iItrCount.ToString());
                                }

                                #endregion Start data communication

                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GUI_MODE, "#Functional debug - Stop of check for assertion message (data lines validation - cease): " + DateTime.Now.ToString()
                                                           + ". Iteration - " + iItrCount.ToString());
                            }
                            else
                            {
                                DataLinesValidationStatus.UpdateTestResult(TestResult.Fail);
                                DataLinesValidationStatus.UpdateTestDesc("Iteration is missing to start USB 2.0/3.1 data communication validation. Iteration - " + iItrCount.ToString());

                                DataLinesCeaseStatus.UpdateTestResult(TestResult.Fail);
                                DataLinesCeaseStatus.UpdateTestDesc("Iteration is missing to start USB 2.0/3.1 data communication cease status. Iteration - " + iItrCount.ToString());
                            }
                            ObjTestCaseDetails.TestResultObject.AddTest(DataLinesValidationStatus);
                            ObjTestCaseDetails.TestResultObject.AddTest(DataLinesCeaseStatus);
                        }
                        // Both flags are cleared after the loop, so a later Configure call on the
                        // same instance skips the whole data-line phase.
                        bEnDataLinesValidation = false;
                        bEnDataLineCease_Validation = false;
                    }

                    // The protocol capture index is stored in the helper after the data phase, and
                    // this happens even when data-line validation was disabled.
                    ObjFuncHelper.iProtCaptureIndex = ObjCommonConfi.GetProtCaptureIndex();
                }
                else
                {
                    // If the VIF is not loaded, the only verdict is Cannot_be_Tested. Otherwise
                    // each unmet check records its own description and the verdict is Not_Tested.
                    // The accessory flags are checked separately, so a description for one flag
                    // can appear even when the other flag is Yes and the state machine was the
                    // actual cause.
                    bReval = false;
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Cannot_be_Tested);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF file is not loaded");
                    }
                    else
                    {
                        if (!(ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SINK))
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State machine is not set to SNK");
                        }

                        if (!(ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY) == Status.Yes))
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_SUPPORTS_AUDIO_ACCESSORY is not set to YES");
                        }

                        if (!(ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY) == Status.Yes))
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY is not set to YES");
                        }

                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Not_Tested);
                    }
                }
            }
            catch (Exception)
            {
                // The exception still propagates to the caller after bReval is cleared.
                bReval = false;
                throw;
            }

            return bReval;
        }

        override public PDTestResult Validate()
        {
            try
            {
                // The start and stop indices carry across iterations. When a condition's assertion
                // is missing, the next search still starts from the last assertion that was found.
                int iTestProtocolStartIndex = -1;
                int iTestProtocolStopIndex = -1;
                for (int iItrCount = 0; iItrCount < 9; iItrCount++)
                {
                    MsgTypeSec TestIteration = (MsgTypeSec)(iItrCount + TestStatus.TestCondition_ID_1);

                    // Only the first pass sees -1 here, so the first search starts at global index
                    // 0.
                    if (iTestProtocolStartIndex == -1)
                        iTestProtocolStartIndex = 0;
                    PDMessage AssertMsgResponse = ObjFuncHelper.Get_Assertion_Message(iTestProtocolStartIndex, MsgType.FunctionalTestVerification, TestIteration,
                                                                                      MsgTypeSec.IGNORE, MsgTypeSec.IGNORE, -1, -1);

                    if (AssertMsgResponse != null)
                    {
                        iTestProtocolStartIndex = AssertMsgResponse.ActualGlobalIndex;
                        // The window for condition n ends at the assertion for condition n+1. For
                        // example, condition 1 at global index 120 and condition 2 at 480 gives
                        // the window 120 to 480. The ninth condition, or one whose successor is
                        // missing, gets -1 as its stop index.
                        if (iItrCount != 8)
                        {
                            // Adding iItrCount to TestCondition_ID_2 names the following
                            // condition, using the same consecutive numbering as the cast at the
                            // top of the loop.
                            MsgTypeSec NextTestIteration = (MsgTypeSec)(iItrCount + TestStatus.TestCondition_ID_2);
                            PDMessage AssertMsgResponse_Nxt = ObjFuncHelper.Get_Assertion_Message(iTestProtocolStartIndex, MsgType.FunctionalTestVerification,
                                                  NextTestIteration, MsgTypeSec.IGNORE, MsgTypeSec.IGNORE, -1, -1);
                            if (AssertMsgResponse_Nxt != null)
                                iTestProtocolStopIndex = AssertMsgResponse_Nxt.ActualGlobalIndex;
                            else
                                iTestProtocolStopIndex = -1;
                        }
                        else
                        {
                            iTestProtocolStopIndex = -1;
                        }

                        Validate_Iteration(iItrCount, iTestProtocolStartIndex, iTestProtocolStopIndex);
                    }
                    else
                    {
                        // A missing assertion adds one Priority_0 Cannot_be_Tested entry named by
                        // the 1-based condition number, and none of that condition's step checks
                        // run.
                        PDTestResult testResult = new PDTestResult(TestValidationPriority.Priority_0);
                        testResult.TestName = "Data condition " + (iItrCount + 1);
                        testResult.UpdateTestResult(TestResult.Cannot_be_Tested);
                        testResult.UpdateTestDesc("Captures for this data condition is missing");
                        ObjTestCaseDetails.TestResultObject.AddTest(testResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, and the partly filled result object is
                // still returned.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Validates one condition inside the global index window that Validate supplies. Step 4 is
        /// judged directly from the capture. The remaining steps are described in a verification
        /// list and checked by the helper, after which the VBUS sink current and disabled-state
        /// termination checks are added. The step-4 entry goes into ObjTestResults, which is also
        /// passed to VerifyTestCase. The list's verdicts are merged into
        /// ObjTestCaseDetails.TestResultObject.
        /// </summary>
        private void Validate_Iteration(int iItrCount, int iStartGlobalIndex, int iLastGlobalIndex)
        {
            try
            {
                // iUS4Start and iUS4Stop begin as the condition window. They narrow to the CVS
                // Unattached.SNK entry and the PUT Rd event when those are found, and they are
                // used only for the cycle count.
                int iUS4Start = iStartGlobalIndex, iUS4Stop = iLastGlobalIndex;
                #region Step 4

                PDTestResult computeTestStatus = new PDTestResult("Step-4: CVS transition to Unattached.SNK for tDRP", "");
                //Get CVS transition to unattached state

                PDMessage cvsToUnattchSNKResponse = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.DataTraffic,
                                                                    MsgTypeSec.IGNORE, MsgTypeSec.SRC_SINK_MODE_SETTINGS, MsgTypeSec.Enter_Unattached_SNK,
                                                                    iLastGlobalIndex, -1);

                // The CVS search, the PUT Rd search and the cycle-count check each update the same
                // result object in turn.
                if (cvsToUnattchSNKResponse == null)
                {
                    computeTestStatus.UpdateTestDesc("CVS transition to Unattached.SNK is missing");
                    computeTestStatus.UpdateTestResult(TestResult.Cannot_be_Tested);
                }
                else
                {
                    iUS4Start = cvsToUnattchSNKResponse.ActualGlobalIndex;
                    computeTestStatus.UpdateTestDesc("CVS transitioned to Unattached.SNK");
                    computeTestStatus.UpdateTestResult(TestResult.Pass);
                }

                // PUT Rd is recognised by the SetStateUnattSNK and SetStateUnattSNK1 state pair.
                // The search starts at the window start, not at the CVS transition found above.
                PDMessage Put_Rd_Response = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.DataTraffic,
                                                                                 MsgTypeSec.IGNORE, MsgTypeSec.SetStateUnattSNK, MsgTypeSec.SetStateUnattSNK1,
                                                                                 iLastGlobalIndex, -1);

                if (Put_Rd_Response == null)
                {
                    computeTestStatus.UpdateTestDesc("PUT Rd is not detected");
                    computeTestStatus.UpdateTestResult(TestResult.Fail);
                }
                else
                {
                    iUS4Stop = Put_Rd_Response.ActualGlobalIndex;
                    computeTestStatus.UpdateTestDesc("PUT Rd detected");
                    computeTestStatus.UpdateTestResult(TestResult.Pass);
                }

                //Validate no more than 5 cycles b/w Unattached.SNK and Attached.SNK
                int iCycleCount = Validate_UnattachedSNK_Cycle(iUS4Start, iUS4Stop);

                // More than five Unattached.SNK entries between the two bounds fail the step,
                // while exactly five still passes.
                if (iCycleCount > 5)
                {
                    computeTestStatus.UpdateTestDesc(string.Format("CVS transition to {0} more than 5 times", MsgTypeSec.Enter_Unattached_SNK.DeclaredName()));
                    computeTestStatus.UpdateTestResult(TestResult.Fail);
                }
                else
                {
                    computeTestStatus.UpdateTestResult(TestResult.Pass);
                }

                ObjTestResults.AddTest(computeTestStatus);

                #endregion Step 4

                //CC Verification
                #region Verification for all tests
                //Verification list for the complete test execution
                //Verification step is based on the messages sent from tester
                List<ValidationParameters> VerificationList = new List<ValidationParameters>();

                //Step 3A
                ProtocolParameters ProtocolValidationStep3 = new ProtocolParameters(MsgType.DataTraffic, MsgTypeSec.SetStateUnattSNK, MsgTypeSec.SetStateUnattSNK1,
                                                             -1, -1, false);
                // Entries are added in step order with the IDs 4 through 9. Later code keeps the
                // list positions of steps 5A, 6 and 7 so it can reach those entries after
                // verification.
                VerificationList.Add(new ValidationParameters(ProtocolValidationStep3, new List<VoltageParameters>(), true, "Step - 3A", 4));

                #region Step 5D

                // When IsPut_C is No, step 5D checks the CC line returned by
                // GetVconn_or_ActiveCC_Line, tied to the step-3A state pair. The interval runs
                // from tCCDebounce_Max to tCCDebounce_Max + tVCONNON_Max, both divided by 1000,
                // with 0 and 0.2 as limits on the average. For any other IsPut_C value, step 5D is
                // listed with no voltage checks.
                if (IsPut_C == Status.No)
                {
                    PDSecTest PutVconnTest = new PDSecTest("Step - 5D: PUT does not supply Vconn", "", TestResult.Not_Validated);
                    double dStopTimeHoldoff = (PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVCONNON_Max) / 1000.0;
                    LSADC_Channel WhichCC = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false, false);
                    VoltageParameters VoltStep5D = new VoltageParameters(WhichCC, PutVconnTest, PDSpecLimits.tCCDebounce_Max / 1000.0, dStopTimeHoldoff, 0, 0.2, false, Functional_Volt_Validation.AVG, false);
                    VerificationList.Add(new ValidationParameters(ProtocolValidationStep3, VoltStep5D, false, "Step - 5D", 5));
                }
                else
                {
                    VerificationList.Add(new ValidationParameters(ProtocolValidationStep3, new List<VoltageParameters>(), true, "Step - 5D", 5));
                }

                #endregion Step 5D

                #region Step 3B

                // Step 3B expects FAIL_Attached_SNK to follow SetStateUnattSNK1, with
                // tCCDebounce_Max and tCCDebounce_Max + tVBUSON_Max as its two timing limits.
                ProtocolParameters ProtocolValidationStep3B = new ProtocolParameters(MsgType.DataTraffic, MsgTypeSec.SetStateUnattSNK1, MsgTypeSec.FAIL_Attached_SNK,
                                                             PDSpecLimits.tCCDebounce_Max, PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max, false);
                VerificationList.Add(new ValidationParameters(ProtocolValidationStep3B, new List<VoltageParameters>(), true, "Step - 3B", 6));

                #endregion Step 3B

                #region Step 5A

                PDTestResult vBusCurrentStatus = new PDTestResult("PUT sinks current according to CVS advertisement", "");
                // Step 5A is added with no voltage checks. Its current check is appended later at
                // iVBusCurrentValidateID, once the step 3B and step 6 messages are known.
                VerificationList.Add(new ValidationParameters(vBusCurrentStatus, "Step-5A", 7));
                int iVBusCurrentValidateID = VerificationList.Count - 1;

                #endregion Step 5A

                #region Step 6
                ProtocolParameters ProtocolValidationStep6 = new ProtocolParameters(MsgType.DataTraffic, MsgTypeSec.FAIL_Attached_SNK,
                                                                       MsgTypeSec.SRC_SINK_MODE_SETTINGS, -1, -1, false);
                VerificationList.Add(new ValidationParameters(ProtocolValidationStep6, new List<VoltageParameters>(), true, "Step - 6", 8));
                // The position of step 6 is kept so the disabled-state termination check can read
                // its verified entry.
                int iNextToDisable = VerificationList.Count - 1;
                #endregion Step 6

                #region Step 7
                ProtocolParameters ProtocolValidationStep7 = new ProtocolParameters(MsgType.DataTraffic, MsgTypeSec.SetStateUnattSNK, MsgTypeSec.FAIL_Disabled, 0,
                                                                     PDSpecLimits.tVBUSOFF_Max, false);
                VerificationList.Add(new ValidationParameters(ProtocolValidationStep7, new List<VoltageParameters>(), false, "Step-7", 9));
                // The position of step 7 is kept for the same termination check, paired with step
                // 6.
                int iToDisabled = VerificationList.Count - 1;
                #endregion Step 7

                #endregion Verification for all tests

                // A -1 window end becomes 0 only for VerifyTestCase; the step-4 searches above
                // already ran with -1.
                if (iLastGlobalIndex == -1)
                    iLastGlobalIndex = 0;

                //Verify the sequence and Vol and Cur of the steps
                ObjFuncHelper.VerifyTestCase(ObjTestResults, VerificationList, false, 0, iLastGlobalIndex);

                //Get Step 3B and Step 6 verified valid packets to verify sink current step 5A
                ValidationParameters Step3AValidPacket = VerificationList.FindLast(x => ((x.m_ProtocolParam != null)
                                        && (x.m_ProtocolParam.m_FSMPrevious == MsgTypeSec.SetStateUnattSNK1)
                                        && (x.m_ProtocolParam.m_FSMPresent == MsgTypeSec.FAIL_Attached_SNK)));

                // The search above, despite its variable name, returns the step-3B entry
                // (SetStateUnattSNK1 to FAIL_Attached_SNK). This one returns the step-6 entry.
                // Both are matched by state pair, and the current check needs a validated message
                // in each.
                ValidationParameters Step6ValidPacket = VerificationList.FindLast(x => ((x.m_ProtocolParam != null)
                                        && (x.m_ProtocolParam.m_FSMPrevious == MsgTypeSec.FAIL_Attached_SNK)
                                        && (x.m_ProtocolParam.m_FSMPresent == MsgTypeSec.SRC_SINK_MODE_SETTINGS)));

                bool bVBusValidationInitializationDone = false;

                // If either entry lacks a validated message, step 5A is marked Cannot_be_Tested
                // below.
                if (Step3AValidPacket.validatedMsg != null && Step6ValidPacket.validatedMsg != null)
                {
                    //Get VBUS capability for step 5A
                    Status? sinkSupport = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_SINK);
                    // A VIF value that TryGetVIFElementStatus_New does not accept also leaves the
                    // current check undone.
                    if (ModuleHelper.TryGetVIFElementStatus_New(sinkSupport, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_SINK, true))
                    {
                        // When TYPE_C_SUPPORTS_SINK is Yes, the current limit is taken from the PD
                        // contract negotiated inside the window. Any other value uses the non-PD
                        // VBUS current check instead.
                        if (sinkSupport == Status.Yes)
                        {
                            //Get SRC capability rdo
                            List<PDMessage> MsgList = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.FindAll(x => (x.dStartTime >= Step3AValidPacket.validatedMsg.dStartTime)
                                                                                                        && (x.dStopTime <= Step6ValidPacket.validatedMsg.dStopTime));
                            // The CC messages span from the start time of the step 3B message to
                            // the stop time of the step 6 message, and the first SOP
                            // Src_Capability among them is used.
                            ValidateMsgSeq searchCriteria = new ValidateMsgSeq(MsgType.Src_Capability, true, 0, SOP_TYPE.SOP);
                            PDMessage capabilityMsg = ObjCommonConfi.objHelper.GetPDMsgFromList(MsgList, searchCriteria, 0);

                            if (capabilityMsg != null)
                            {
                                int iNextCCMsgIndex = 0;
                                PDMessage capabilityRespMsg = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(MsgList, capabilityMsg.MsgInd + 1, searchCriteria,
                                                                                                                out iNextCCMsgIndex, true);

                                // Only a Request response yields a contract. Any other response,
                                // or none, leaves the check undone.
                                if (capabilityRespMsg != null && capabilityRespMsg.msgType == MsgType.Request)
                                {
                                    PDOElement OperatingPDO = null;
                                    if (capabilityRespMsg.PdoList.Count >= 1)
                                    {
                                        OperatingPDO = capabilityRespMsg.PdoList[0].GetPDOElement(PDOEnum.PDO_Operating_Position, "");
                                        // The requested object position must not exceed the number
                                        // of offered PDOs; otherwise setup is not marked done.
                                        if (capabilityMsg.PdoList.Count >= OperatingPDO.ParamValue)
                                        {
                                            bVBusValidationInitializationDone = true;
                                            //Get voltage Parameters to verify
                                            int iCurIndex = Math.Max((int)OperatingPDO.ParamValue - 1, 0);
                                            // Object position is 1-based, so position 2 selects
                                            // PdoList[1], and position 0 is clamped to the first
                                            // PDO. Max current uses 10 mA units in the USB PD
                                            // standard: a value of 300 gives 3000 mA, passed below
                                            // as 3.0 after dividing by 1000.
                                            double dCurrentValue = capabilityMsg.PdoList[iCurIndex].GetPDOElement(PDOEnum.PDO_Max_Current, "").ParamValue * 10u;
                                            ValidateMsgSeq searchCriteria1 = new ValidateMsgSeq(MsgType.PowerSourceReady, true, 0, SOP_TYPE.SOP);
                                            PDMessage powerSrcMsg = ObjCommonConfi.objHelper.GetPDMsgFromList(MsgList, searchCriteria1, iNextCCMsgIndex);
                                            // The current window starts at the first PS_RDY after
                                            // the Request when one is found, otherwise at the step
                                            // 3B message start. It lasts until the step 6 message
                                            // stops.
                                            double dStartTimeHoldoff = Step3AValidPacket.validatedMsg.dStartTime;

                                            if (powerSrcMsg != null)
                                                if (powerSrcMsg.msgType == MsgType.PowerSourceReady)
                                                    dStartTimeHoldoff = powerSrcMsg.dStartTime;

                                            PDSecTest PutSinkCurrent = new PDSecTest("Step 5A: PUT sinks current according to CVS advertisement", "", TestResult.Not_Validated);
                                            // LSADC_0 is averaged with 0 and the advertised
                                            // current as bounds. The parameter is then appended to
                                            // step 5A so its outcome is merged with the other
                                            // steps.
                                            VoltageParameters VoltStep5A = new VoltageParameters(LSADC_Channel.LSADC_0, PutSinkCurrent, 0, dCurrentValue / 1000, Functional_Volt_Validation.AVG);
                                            double dTresponse = Step6ValidPacket.validatedMsg.dStopTime - dStartTimeHoldoff;
                                            ObjFuncHelper.ValidateAverageValue(VoltStep5A, dStartTimeHoldoff, dTresponse, false, false);
                                            //Add it to verification parameters
                                            VerificationList[iVBusCurrentValidateID].m_LstVoltParam.Add(VoltStep5A);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Non-PD sinks are checked by the helper over the whole condition
                            // window, and the helper's return value decides whether setup counts
                            // as done.
                            bVBusValidationInitializationDone = ObjFuncHelper.Validate_Non_PD_UUT_VBUS_Cur(iStartGlobalIndex, iLastGlobalIndex, vBusCurrentStatus);
                        }
                    }
                }

                // Setup stays incomplete when messages are missing, the VIF value is rejected, no
                // Request arrives, the position is out of range or the non-PD check declines. Each
                // of these marks step 5A Cannot_be_Tested with the helper's incomplete
                // description.
                if (!bVBusValidationInitializationDone)
                {
                    vBusCurrentStatus.UpdateTestResult(TestResult.Cannot_be_Tested);
                    vBusCurrentStatus.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }

                // Termination in the disabled state is judged from the step 6 and step 7 entries,
                // with tVBUSOFF_Max as the limit and the test ID passed along.
                ObjFuncHelper.ValidateTermination_In_Disabled(VerificationList[iNextToDisable], VerificationList[iToDisabled], false, 0, PDSpecLimits.tVBUSOFF_Max, ObjTestCaseDetails.TestId);

                // Merges every entry of the verification list, including the step 5A current check
                // appended above, into the test's result object.
                ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, VerificationList, true);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failing condition does not stop
                // Validate from moving on to the next one.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// This function compute no of cycles b/w Unattached.SNK and Attached.SNK state
        /// </summary>
        /// <param name="startIndex">Start of CC message index</param>
        /// <param name="stopIndex">Last CC message index</param>
        /// <returns>Count of cycles to Unattached.SNK state</returns>
        private int Validate_UnattachedSNK_Cycle(int startIndex, int stopIndex)
        {
            int cycleCount = 0;
            try
            {
                // Counts over the port A CC line message list, filtering on ActualGlobalIndex
                // rather than on list position.
                List<PDMessage> ccLineList = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;

                int count = ccLineList.Count;
                // stopIndex is capped at the list's element count before filtering.
                if (stopIndex > count)
                    stopIndex = count;

                // Both bounds are exclusive, and either Unattached.SNK state counts. For example,
                // with bounds 100 and 200 and matching messages at 130, 150 and 170, the result is
                // 3; a message at exactly 100 or 200 would not count.
                cycleCount = ccLineList.Where(pdMsg => pdMsg.ActualGlobalIndex > startIndex && pdMsg.ActualGlobalIndex < stopIndex 
                && (pdMsg.fsmState_Present == MsgTypeSec.SetStateUnattSNK || pdMsg.fsmState_Present == MsgTypeSec.Enter_Unattached_SNK)).Count();
            }
            catch (Exception ex)
            {
                // On an exception the error is logged and 0 is returned, which step 4 treats as
                // within the five-cycle limit.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return cycleCount;
        }

        #endregion Methods
    }
}
