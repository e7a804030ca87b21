/*
 * Runs a nine-iteration USB Type-C functional test for a dual-role device under test (PUT)
 * connected to a dual-role tester (CVS), in two phases that share per-iteration result objects.
 * Configure runs only when the VIF declares a DRP state machine and both TYPE_C_IMPLEMENTS_TRY_SNK
 * and TYPE_C_IMPLEMENTS_TRY_SRC are NO. It then follows the live tester stream: for each iteration
 * it waits for the start marker, runs high-speed data-line checks while the tester is halted, and
 * resumes the tester. Validate later walks the captured message list, bounds each iteration
 * between consecutive start markers, and passes that window to Validate_Iteration.
 * Validate_Iteration checks the attach, picks either the tester-source or the tester-sink path,
 * and runs the Vbus-drop steps. Both phases write into lstItrRes by iteration index, so Validate
 * needs Configure to have reached its iteration loop first.
 */
using AppFrameWork;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using SelvaDex;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// Holds per-run state: the per-iteration result list, the data-line validation flags inherited
    /// from the base class, and a stream position (iCCLineMsgIndex) that carries from one
    /// iteration's PD contract check into the next.
    /// </summary>
    class TD_4_5_4_DRP_Connect_DRP_Test : FunctionalTests
    {
        #region Constructor
        List<ValidationParameters> m_LstValParam = null;
        /// <summary>
        /// Holds one aggregate result per iteration. Configure appends them in loop order, so entry
        /// i always matches iteration i. Validate, Validate_Iteration and the step helpers find the
        /// right parent only by that index.
        /// </summary>
        List<PDTestResult> lstItrRes = null;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails">Object with TestCase details</param>
        /// <param name="objCommonConfi">Object with user and equipment settings</param>
        public TD_4_5_4_DRP_Connect_DRP_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi,
            FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // Both data-line flags are turned on here for the live phase of Configure. Configure
            // clears them after its loop, so the checks run during one Configure pass only.
            bEnDataLinesValidation = true;
            bEnDataLineCease_Validation = true;
            m_LstValParam = new List<ValidationParameters>();

            lstItrRes = new List<PDTestResult>();

            // The sub-sampling ratio is taken from the module helper with fixed arguments. It
            // controls how the base class samples the analog channels for this case.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50, false, 100);
            // Only a desktop host sets the real-time data manager flag and adds channel CH_9 to
            // this case's channel list. Other host types keep the base channel set.
            if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppFrameWork.AppType.Desktop)
            {
                AppFrameWork.FWAppObj.FWHost.RTDataManager.bIsChIndex_3_For_Func_Vbus_Ctrl = true;
                this.ChannelList.Add(AppFrameWork.LSADC_Channel.CH_9);
            }
        }
        #endregion Constructor

        #region Configure Method
        /// <summary>
        /// This method will verify the setup parameters and 
        /// collect user inputs required for test case execution
        /// </summary> 
        public override bool Configure()
        {
            // Starts true and is cleared on every branch where the test cannot run. An exception
            // anywhere in the body also makes Configure return false, without adding a
            // description.
            bool pass = true;
            try
            {
                // Only a DUT whose Type-C state machine is DRP goes further. Any other value falls
                // to the NotApplicable branch at the end.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                {
                    // Reads the Try.SNK capability from the port's static VIF elements. The helper
                    // on the next line must report the lookup valid before the nullable status is
                    // compared with NO.
                    Status? ImplementsTrySNK = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SNK);
                    bool valid1 = ModuleHelper.TryGetVIFElementStatus_New(ImplementsTrySNK, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SNK);

                    Status? ImplementsTrySRC = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SRC);
                    bool valid2 = ModuleHelper.TryGetVIFElementStatus_New(ImplementsTrySRC, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SRC);
                    // If either VIF lookup is invalid, the case stops with pass false. No
                    // NotApplicable or exception text is written on this branch.
                    if (!(valid1 && valid2))
                        pass = false;
                    else if (ImplementsTrySNK == Status.NO && ImplementsTrySRC == Status.NO)
                    {
                        WebUIMessageReply objResult = null;
                        // On the desktop host the operator confirms the setup from a Yes/No dialog
                        // that shows the regression setup diagram. On other hosts the reply is
                        // built as YES, so the test goes on without a prompt.
                        if (FWAppObj.FWHost.ApplicationType == AppType.Desktop)
                            objResult = FWAppObj.FWHost.ShowMessage("Please ensure DUT is connected to C2 controller as per the setup diagram and click YES" + "\n" + "Click NO if XYZ-C2-Functional-BRD board is not available", ObjFuncHelper.GetRegressionSetupDiagram() ?? "", "USB Type - C Functional - " + ObjTestCaseDetails.DisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.NO, 400);
                        else
                        {
                            objResult = new WebUIMessageReply() { ResponseButton = ResponseButton.YES };
                        }
                        // A NO reply marks the case ExceptionError and returns at once. The
                        // data-line flags stay set and the protocol capture index is not updated
                        // on this path.
                        if (objResult.ResponseButton == ResponseButton.NO)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.ExceptionError);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("This test case requires VBUS-EXT board");
                            return false;
                        }
                        if (objResult.ResponseButton == ResponseButton.YES)
                        {
                            // Calibration data is printed and base.Configure runs before any
                            // iteration packet is awaited. The live phase below assumes the base
                            // setup is done.
                            ObjFuncHelper.PrintCalibrationData();
                            base.Configure();

                            // endindex carries the search position across iterations. Each
                            // iteration's start marker moves it forward, so the next wait begins
                            // at that marker and does not return an earlier one. strtindex holds
                            // the halt-state packet index for the cease search.
                            int strtindex = 0, endindex = 0;
                            // Nine iterations. This matches the nine aggregate results created
                            // here and the nine start markers that Validate looks for.
                            for (int i = 0; i < 9; i++)
                            {
                                // The aggregate result for this iteration is created and added
                                // before any packet is read. Validate can then index it even if
                                // this iteration's live checks are skipped.
                                PDTestResult tsresItteration = new PDTestResult($"tDRP and dc.SRC.DRP Timing condition {i + 1}", "");
                                tsresItteration.SetTestResultUpdatePriority(TestValidationPriority.Critical);
                                lstItrRes.Add(tsresItteration);

                                // The marker for the current iteration is found by adding i to
                                // Start_Iteration_1, which needs the iteration markers to be
                                // consecutive enum values. For example, i = 3 selects the fourth
                                // marker.
                                MsgTypeSec msgStart = MsgTypeSec.Start_Iteration_1 + i;
                                // Waits for this iteration's start marker in the MSG_USPD stream,
                                // searching from endindex with a limit of 120 passed to the
                                // reader.
                                PDMessage msMsgStart = Read_Test_State_AssertionPkt(0, endindex, false, msgStart, MsgType.MSG_USPD, 120);
                                // The data-communication and cease results are made fresh for each
                                // iteration. They reach lstItrRes only when the start marker
                                // arrives and data-line validation is enabled. On the
                                // missing-marker branch below they are set but never attached.
                                PDTestResult tsObj = new PDTestResult(TestValidationPriority.None);
                                tsObj.TestName = "USB 2.0/3.1 data communication validation. Iteration - " + i.ToString();
                                PDTestResult tsObjEnd = new PDTestResult(TestValidationPriority.None);
                                tsObjEnd.TestName = "USB 2.0/3.1 data communication cease. Iteration - " + i.ToString();

                                if (msMsgStart != null)
                                {
                                    endindex = msMsgStart.ActualGlobalIndex;
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "#Functional debug - Start of check for assertion message (data lines validation - To halt state): " + DateTime.Now.ToString() + ".Iteration - " + i.ToString(), DebLogIdentifier.FunctionalCaseDebugger);
                                    if (bEnDataLinesValidation)
                                    {
                                        ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read halt state assertion packet. Iteration - " + i.ToString());
                                        // After the start marker, waits for the tester's
                                        // halt-state alert. The high-speed data check may only run
                                        // while the tester is halted at this point.
                                        PDMessage msDataMsgEnd = Read_Test_State_AssertionPkt(iTestId, msMsgStart.ActualGlobalIndex, false, MsgTypeSec.RECIEVED_ALERT_HALT_SATATE, MsgType.MSG_FUNC_INFO, 120);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "#Functional debug - Stop of check for assertion message (data lines validation - To halt state): " + DateTime.Now.ToString() + ". Iteration - " + i.ToString(), DebLogIdentifier.FunctionalCaseDebugger);
                                        if (msDataMsgEnd != null)
                                        {
                                            // Polls and logs the tester's functional status twice,
                                            // 100 apart. The values go only to the debug log and
                                            // do not affect any result.
                                            for (int j = 0; j < 2; j++)
                                            {
                                                int testStt = ObjCommonConfi.objTester.ReadFunctionalTestStatus();
                                                ObjCommonConfi.WaitFor(100);
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "#Functional debug - Data validation assertion packet received Test execution status" + testStt.ToString() + ": " + DateTime.Now.ToString() + ". Iteration - " + i.ToString(), DebLogIdentifier.FunctionalCaseDebugger);
                                            }

                                            // Records where the halt alert was found. The cease
                                            // search then starts one message past it and does not
                                            // match the same alert again.
                                            strtindex = msDataMsgEnd.ActualGlobalIndex;
                                            // Runs the high-speed status check into tsObj. The
                                            // tester is resumed only after this returns, so the
                                            // data check runs while the tester is still halted.
                                            ObjFuncHelper.Load_HighSpeedStatusForm(tsObj, ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum), false, ObjTestCaseDetails.DisplayName);
                                            ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(false);
                                            if (bEnDataLineCease_Validation)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "#Functional debug - Start of check for assertion message (data lines validation - cease): " + DateTime.Now.ToString() + ". Iteration - " + i.ToString(), DebLogIdentifier.FunctionalCaseDebugger);
                                                ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read cease indication assertion packet. Iteration - " + i.ToString());
                                                // The cease indication uses the same secondary type
                                                // as the first halt alert. It is told apart only by
                                                // starting the search at strtindex + 1 and by
                                                // passing true as the third argument.
                                                PDMessage PDObjCease = Read_Test_State_AssertionPkt(iTestId, strtindex + 1, true, MsgTypeSec.RECIEVED_ALERT_HALT_SATATE, MsgType.MSG_FUNC_INFO, 120);
                                                if (PDObjCease != null)
                                                {
                                                    // If the data-communication check already failed,
                                                    // the cease check is marked failed without running
                                                    // the status form again. Otherwise the form runs in
                                                    // cease mode.
                                                    if (tsObj.TestResult == TestResult.Fail)
                                                    {
                                                        tsObjEnd.UpdateTestResult(TestResult.Fail);
                                                        tsObjEnd.UpdateTestDesc("Enumeration cease fails");
                                                    }
                                                    else
                                                    {
                                                        ObjFuncHelper.Load_HighSpeedStatusForm(tsObjEnd, ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum), bEnDataLineCease_Validation, ObjTestCaseDetails.DisplayName);
                                                    }
                                                    // The tester is resumed a second time, with true,
                                                    // after the cease check. This happens only when the
                                                    // cease packet was received.
                                                    ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                                                }
                                                else
                                                {
                                                    // When no cease packet arrives, the tester is not
                                                    // resumed from here. The cease result records the
                                                    // missing message as ExceptionError.
                                                    tsObjEnd.UpdateTestResult(TestResult.ExceptionError);
                                                    tsObjEnd.UpdateTestDesc("Tester message is missing to data communication cease status. Iteration - " + i.ToString());
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A missing halt alert skips both the high-speed check
                                            // and the cease check. Only the data-communication
                                            // result is marked ExceptionError.
                                            tsObj.UpdateTestResult(TestResult.ExceptionError);
                                            tsObj.UpdateTestDesc("Tester message is missing to start USB 2.0/3.1 data communication validation. Iteration - " + i.ToString());
                                        }

                                        // Both results are attached whatever their outcome. A
                                        // cease result that was never updated stays in its initial
                                        // state under this iteration.
                                        lstItrRes[i].AddTest(tsObj);
                                        lstItrRes[i].AddTest(tsObjEnd);

                                    }
                                    // One more status poll after the data-line block, logged only.
                                    // It runs whether or not data-line validation was enabled.
                                    for (int j = 0; j < 1; j++)
                                    {
                                        int testStt = ObjCommonConfi.objTester.ReadFunctionalTestStatus();
                                        ObjCommonConfi.WaitFor(100);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "#Functional debug - After Data validation Test execution status" + testStt.ToString() + ": " + DateTime.Now.ToString() + ". Iteration - " + i.ToString(), DebLogIdentifier.FunctionalCaseDebugger);
                                    }
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "#Functional debug - Stop of check for assertion message (data lines validation - cease): " + DateTime.Now.ToString() + ". Iteration - " + i.ToString(), DebLogIdentifier.FunctionalCaseDebugger);
                                }
                                else
                                {
                                    // The start marker did not arrive. Both results are marked
                                    // ExceptionError, but they are not added to lstItrRes here, so
                                    // Validate later reports this iteration from the captured
                                    // stream only.
                                    tsObj.UpdateTestResult(TestResult.ExceptionError);
                                    tsObj.UpdateTestDesc("Iteration is missing to start USB 2.0/3.1 data communication validation. Iteration - " + i.ToString());
                                    tsObjEnd.UpdateTestResult(TestResult.ExceptionError);
                                    tsObjEnd.UpdateTestDesc("Iteration is missing to start USB 2.0/3.1 data communication cease status. Iteration - " + i.ToString());
                                }

                            }
                        }
                        else
                        {
                            pass = false;
                        }

                        // The flags are cleared once all nine iterations are handled. The protocol
                        // capture index is stored on the helper for the later validation phase.
                        bEnDataLinesValidation = false;
                        bEnDataLineCease_Validation = false;
                        ObjFuncHelper.iProtCaptureIndex = ObjCommonConfi.GetProtCaptureIndex();
                    }
                    else
                    {
                        pass = false;
                        // This branch is reached when Try.SNK or Try.SRC is not NO. With no VIF
                        // loaded it is an ExceptionError with the helper's VIF error text.
                        // Otherwise it is NotApplicable, with one reason added for each capability
                        // that is not NO.
                        if (!ModuleHelper.IsVIFLoaded)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.ExceptionError);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                        }
                        else
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                            if (ImplementsTrySNK != Status.NO)
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SNK is not set to NO");
                            if (ImplementsTrySRC != Status.NO)
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SRC is not set to NO");
                        }
                    }
                }
                else
                {
                    // A non-DRP state machine makes the whole case NotApplicable before any VIF
                    // element is read.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.DRP)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not DRP");
                    pass = false;
                }
            }
            catch (Exception)
            {
                pass = false;
            }
            return pass;
        }
        #endregion Configure Method

        #region Validate Method 
        /// <summary>
        /// This method will validate the DUT response obtained against the TS received
        /// </summary>
        /// <returns>TestResult object containing test result and description</returns>         
        public override PDTestResult Validate()
        {
            try
            {
                // indx becomes 0 for the first iteration. After that it holds the previous
                // iteration's start-marker index, so each marker search starts where the last one
                // was found.
                int indx = -1, nxtIndex = -1;
                for (int i = 0; i < 9; i++)
                {
                    MsgTypeSec msgstrt = MsgTypeSec.Start_Iteration_1 + i;
                    if (indx == -1)
                        indx = 0;

                    // Looks up this iteration's start marker in the capture. Without it, the
                    // iteration gets a single "captures missing" result and no step checks.
                    PDMessage msgSrtIteration = ObjFuncHelper.Get_Assertion_Message(indx, MsgType.MSG_USPD, msgstrt, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.DATA_AVAILABLE_STATE);
                    if (msgSrtIteration != null)
                    {
                        indx = msgSrtIteration.ActualGlobalIndex;
                        // The iteration window ends at the next iteration's start marker. The
                        // ninth iteration (i == 8) and any iteration whose next marker is missing
                        // use the end of the full message list instead.
                        if (i != 8)
                        {
                            MsgTypeSec msgnxtIteration = MsgTypeSec.Start_Iteration_1 + i + 1;
                            PDMessage nxtscrt = ObjFuncHelper.Get_Assertion_Message(indx, MsgType.MSG_USPD, msgnxtIteration, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.DATA_AVAILABLE_STATE);
                            if (nxtscrt != null)
                                nxtIndex = nxtscrt.ActualGlobalIndex;
                            else
                                nxtIndex = -1;
                        }
                        else
                            nxtIndex = -1;

                        // Treats both "not found" (-1) and 0 as having no upper bound. For
                        // example, if marker 4 is at global index 1200 and marker 5 at 1850,
                        // iteration i = 3 is checked over 1200..1850.
                        if (nxtIndex <= 0)
                            nxtIndex = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;

                        // All step results for this iteration are added to lstItrRes[i] inside
                        // Validate_Iteration and its helpers.
                        Validate_Iteration(i, indx, nxtIndex);
                    }
                    else
                    {
                        PDTestResult res = new PDTestResult(TestValidationPriority.None);
                        res.TestName = "Data condition " + (i + 1).ToString();
                        res.UpdateTestResult(TestResult.ExceptionError);
                        res.UpdateTestDesc("Captures for this data condition is missing");
                        lstItrRes[i].AddTest(res);
                    }

                    // Every iteration's aggregate is attached to the main result, whether it holds
                    // step results or only the missing-capture error.
                    ObjTestCaseDetails.TestResultObject.AddTest(lstItrRes[i]);
                }
            }
            catch (Exception e)
            {
                // An exception, including an index past the end of lstItrRes when Configure
                // stopped before its loop, ends the walk. The main result is returned with only
                // the iterations attached so far.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
        #endregion

        #region Validate_Iteration
        /// <summary>
        /// Checks one iteration between the global indices iStartGlobalIndex and iLastGlobalIndex.
        /// The disabled-to-attached steps and step 3C run first, then the tester-source or
        /// tester-sink path, and the Vbus-drop steps run last over the whole window.
        /// </summary>
        private void Validate_Iteration(int iItrCount, int iStartGlobalIndex, int iLastGlobalIndex)
        {
            try
            {
                // Set only on the tester-sink path. Step-4B is added to the iteration only when
                // Step_4B_Validation actually ran.
                bool AppDRPT2SRC = false;
                PDTestResult objDRPT1 = new PDTestResult(TestValidationPriority.None);
                objDRPT1.TestName = "Step:2-4 - PUT's transition from disabled to attached state " + iItrCount.ToString();
                int iStrIndex = iStartGlobalIndex;

                bool bAppSrcTester = false;
                bool bAppT2SRC = false;

                // The tester's move from disabled to Unattached.SRC anchors the iteration. Every
                // later search in this method starts from that message.
                PDMessage mesgT2SRC = ObjFuncHelper.Get_Assertion_Message(iStrIndex, MsgType.MSG_FUNC_ERROR, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.DISABLED_STATE2, MsgTypeSec.UNATTACHEDSRC_ANYTHING_STATE, iLastGlobalIndex);

                PDTestResult DD_Dis2Att_VbusLine = new PDTestResult("Step-4B: PUT sources Vbus within tCCDebounce + tVbusOn", "");
                PDMessage PDMsgUnattarrachandled = null;
                PDTestResult objStep3CResult = new PDTestResult("Step-3C : PUT's transition to Attached state", "");
                if (mesgT2SRC != null)
                {
                    iStrIndex = mesgT2SRC.ActualGlobalIndex;
                    // Two outcomes are searched from the same anchor: the attach ending in the
                    // attached-SRC state, which selects the tester-source path, or attach-wait
                    // ending in the attached-SNK state, which selects the tester-sink path. The
                    // SRC outcome wins when both are present.
                    PDMessage app_sourceorsink_T2SRC = ObjFuncHelper.Get_Assertion_Message(iStrIndex, MsgType.MSG_FUNC_ERROR, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.HANDLE_ATTACH_STATE, MsgTypeSec.HANDLE_ATTACHED_SRC_STATE, iLastGlobalIndex);
                    PDMessage app_sourceorsink = ObjFuncHelper.Get_Assertion_Message(iStrIndex, MsgType.MSG_FUNC_ERROR, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.TRANLISTION_ATTACHWAIT, MsgTypeSec.HANDLE_ATTACHED_SNK_STATE, iLastGlobalIndex);
                    // The chosen attach message bounds the toggle count in step 3C. It is null
                    // when neither transition was found, and step 3C then fails.
                    PDMsgUnattarrachandled = app_sourceorsink_T2SRC != null ? app_sourceorsink_T2SRC : app_sourceorsink;

                    if (app_sourceorsink_T2SRC != null)
                    {
                        iStrIndex = app_sourceorsink_T2SRC.ActualGlobalIndex;
                        objDRPT1.MapPacketDetails(app_sourceorsink_T2SRC);
                        objDRPT1.UpdateTestResult(TestResult.Info);
                        bAppSrcTester = true;
                        bAppT2SRC = true;
                    }
                    else if (app_sourceorsink != null)
                    {
                        iStrIndex = app_sourceorsink.ActualGlobalIndex;
                        objDRPT1.MapPacketDetails(app_sourceorsink);
                        objDRPT1.UpdateTestResult(TestResult.Info);
                        bAppT2SRC = true;
                        // Step-4B runs only on the sink path. It measures Vbus from the last
                        // toggle into AttachWait up to this attach.
                        Step_4B_Validation(objDRPT1, mesgT2SRC, DD_Dis2Att_VbusLine, app_sourceorsink);
                        AppDRPT2SRC = true;
                    }
                    else
                    {
                        objDRPT1.UpdateTestResult(TestResult.Fail);
                        objDRPT1.UpdateTestDesc("PUT's transition to Attached state fails");
                    }
                    // Step 3C runs whenever the disabled-to-Unattached.SRC message exists, even if
                    // neither attach transition was found.
                    Step3CValidation(mesgT2SRC, PDMsgUnattarrachandled, objStep3CResult);
                }
                else
                {
                    // Without the anchor message neither path runs. Step 3C is still added to the
                    // iteration, but it is never updated.
                    objDRPT1.UpdateTestResult(TestResult.ExceptionError);
                    objDRPT1.UpdateTestDesc("Tester failed to transit from disabled to Unattached.SRC");
                }

                lstItrRes[iItrCount].AddTest(objDRPT1);
                lstItrRes[iItrCount].AddTest(objStep3CResult);
                if (AppDRPT2SRC)
                    lstItrRes[iItrCount].AddTest(DD_Dis2Att_VbusLine);

                int iendIndex = 0;
                // The source or sink path runs only when an attach transition was found. Their
                // return values are not used after this point.
                if (bAppT2SRC)
                {
                    if (bAppSrcTester)
                        iendIndex = Validate_TesterSource(lstItrRes[iItrCount], iStrIndex, iLastGlobalIndex, iItrCount);
                    else
                        iendIndex = Validate_TesterSink(lstItrRes[iItrCount], iStrIndex, iLastGlobalIndex, iItrCount);
                }

                // The Vbus-drop steps run over the full iteration window, from the iteration start
                // marker rather than the attach position, and whatever the attach outcome was.
                VoltageDropValidation(lstItrRes[iItrCount], iStartGlobalIndex, iLastGlobalIndex);
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
        }
        #endregion Validate_Iteration

        #region Step 3C validation
        /// <summary>
        /// Counts the tester's entries into UNATTACHEDSNK_VBUS_ON strictly between the
        /// Unattached.SRC message and the attach message, and treats each entry as one DRP toggle.
        /// </summary>
        private void Step3CValidation(PDMessage msgDis_UnattSrc, PDMessage msgAttState, PDTestResult res)
        {
            try
            {
                /**
                 * 3C: PUT fails to transition to Attached State
                 * 3C error action steps:
                   • Tester checks that DRP toggling is less than 5 (ie. PUT is limited to 2 toggles of 40ms or 4 toggles of 20ms)
                 * */
                if (msgAttState != null && msgDis_UnattSrc != null)
                {
                    // The strict time comparisons leave out the two boundary messages. Only the
                    // full captured list of port A is searched.
                    List<PDMessage> lstdrp_rdproc = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindAll(x => x.dStartTime > msgDis_UnattSrc.dStartTime && x.dStartTime < msgAttState.dStartTime && x.fsmState_Present == MsgTypeSec.UNATTACHEDSNK_VBUS_ON);
                    // More than four toggles fails the step. For example, 5 toggles gives Fail
                    // with the count in the description, and 4 gives Info.
                    if (lstdrp_rdproc?.Count > 4)
                    {
                        res.UpdateTestResult(TestResult.Fail);
                        res.UpdateTestDesc($"DRP toggle count is {lstdrp_rdproc.Count}. It should be less than 5");
                    }
                    else
                    {
                        res.UpdateTestResult(TestResult.Info);
                    }
                }
                else
                {
                    res.UpdateTestResult(TestResult.Fail);
                    res.UpdateTestDesc("PUT's transition to attached state fails");
                }
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
        }
        #endregion Step 3C validation

        #region Step 4B validation
        /// <summary>
        /// Measures Vbus for step 4B on the sink path, from the tester's last move into AttachWait
        /// up to the tester's attached-SNK transition.
        /// </summary>
        private void Step_4B_Validation(PDTestResult objDis_To_Att, PDMessage msgDis_UnattSrc, PDTestResult tstres_step_4A, PDMessage msgUnatt_to_attSnk)
        {
            try
            {
                // FindLast picks the latest UNATTACHEDSNK_VBUS_ON to AttachWait transition inside
                // the window. Earlier toggles that reached AttachWait without attaching are
                // ignored.
                PDMessage msg4A = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x => x.dStartTime > msgDis_UnattSrc.dStartTime && x.dStartTime < msgUnatt_to_attSnk.dStartTime && x.fsmState_Previous == MsgTypeSec.UNATTACHEDSNK_VBUS_ON && x.fsmState_Present == MsgTypeSec.TRANLISTION_ATTACHWAIT);
                if (msg4A != null)
                {
                    // The port-two view of the same moment is fetched and mapped into the step
                    // result together with the port-A message.
                    PDMessage decodedmsg = ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(msg4A, null);

                    tstres_step_4A.MapPacketDetails(msg4A, null, decodedmsg);
                    // The averaging interval runs from AttachWait entry to attach. For example,
                    // 2.100 s to 2.350 s averages CH_3 over 0.250 s against the vSafe5V limits.
                    double dblDuration = msgUnatt_to_attSnk.dStartTime - msg4A.dStartTime;
                    ObjFuncHelper.ValidateLSADCVoltage(ref tstres_step_4A, LSADC_Channel.CH_3, msg4A.dStartTime, dblDuration, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max, false, Functional_Volt_Validation.AVG);
                }
                else
                {
                    // With no AttachWait transition, both the attach step and step 4B are marked
                    // ExceptionError, which overrides the attach step's earlier Info.
                    objDis_To_Att.UpdateTestDesc("Attachwait state transition is missing");
                    objDis_To_Att.UpdateTestResult(TestResult.ExceptionError);
                    tstres_step_4A.UpdateTestDesc("Attachwait state transition is missing");
                    tstres_step_4A.UpdateTestResult(TestResult.ExceptionError);
                }
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
        }
        #endregion Step 4B validation

        #region tester Source and sink validation
        /// <summary>
        /// An index into the port-A message list, not a global index, kept between calls. Each
        /// iteration's PD contract search starts one past the position the previous iteration
        /// reached.
        /// </summary>
        int iCCLineMsgIndex = 0;
        /// <summary>
        /// Checks the PD contract (step 9B) and Discover ID (steps 10–11) and adds both to testObj.
        /// It returns the global index of the message where the contract search stopped, or 0 if
        /// that position is past the end of the list.
        /// </summary>
        public int Validate_TesterSource(PDTestResult testObj, int iIndex, int iEndIndex, int iItr)
        {
            int createSourceRole = 0;

            try
            {
                // For example, if the previous iteration stopped at list position 340, this search
                // starts at 341. The first iteration always starts at 0.
                int indx = iCCLineMsgIndex + 1;
                if (iItr == 0)
                    indx = 0;
                // Validate_PDC_Tester moves indx forward by reference to the position it reached
                // in the port-A list.
                PDTestResult objstep9B_PdValidation = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.TesterSource_UUTSink, ref indx);
                //Make sure the index is incremented and is within bounds
                if (indx < ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count)
                {
                    //Get the global index from the index value. Global index is directly available in PDMessage object.
                    createSourceRole = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[indx].ActualGlobalIndex;
                }
                else
                {
                    // When the search runs off the end of the list, the contract step is marked
                    // ExceptionError and the method returns 0.
                    objstep9B_PdValidation.UpdateTestResult(TestResult.ExceptionError);
                    objstep9B_PdValidation.UpdateTestDesc("PD contract fails");
                }

                // The position reached is stored even when it is out of range. The Discover ID
                // search and the next iteration both continue from it.
                iCCLineMsgIndex = indx;
                objstep9B_PdValidation.TestName = "Step-9B - PD contract validation";
                testObj.AddTest(objstep9B_PdValidation);
                PDTestResult objStep10 = ObjFuncHelper.Validate_VDM_DiscoverID(iCCLineMsgIndex);
                objStep10.TestName = "Step-10 and 11 Discover ID validation";
                testObj.AddTest(objStep10);
            }
            catch(Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
            return createSourceRole;
        }

        /// <summary>
        /// Runs the tester-sink sequence. It checks that the PUT sources Vbus (4B), that the tester
        /// disconnects (5) and the PUT detaches within 20 ms (6), and that the tester re-attaches
        /// as source (7–8). It then always calls Validate_TesterSource for the PD contract steps.
        /// </summary>
        public int Validate_TesterSink(PDTestResult testObj, int iIndex, int iEndIndex, int itr)
        {
            int removeRdlocation = 0;
            try
            {
                #region Step:4B - PUT's Source vbus within 450ms
                PDTestResult tstRes_step4B = new PDTestResult(TestValidationPriority.None);
                tstRes_step4B.TestName = "Step:4B - PUT should source vbus";

                //
                //Validate Vbus Within 450ms
                //

                //Capture the current message to another object a function of type PDMessage, which contains all details of the current message 
                PDMessage mesgLocal = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iIndex];
                //FindTick returns -1 if cannot find vsafe5v.
                long FindTick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)AppFrameWork.LSADC_Channel.CH_3, mesgLocal.dStartTime, (PDSpecLimits.tVBUSON_Max / 1000.0), PDSpecLimits.vSafe5V_Min,true);
                // When no tick reaches vSafe5V_Min, the measurement starts at the message time
                // instead.
                double ftVbusToMin = 0;
                if (FindTick > 0)
                    ftVbusToMin = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FindTick);
                else
                    ftVbusToMin = mesgLocal.dStartTime;
                tstRes_step4B.UpdateTestDesc("PUT's Vbus detected at : " + ftVbusToMin.ToString("#0.###") + "S");

                // The window ends at the message time plus tVBUSON_Max, converted from
                // milliseconds to seconds. For example, with a 450 ms limit, a message at 1.000 s
                // and Vbus detected at 1.120 s, the average covers 1.120 to 1.450 s, a span of
                // 0.330 s.
                double ftVbusMaxTimeDbl = mesgLocal.dStartTime + (PDSpecLimits.tVBUSON_Max / 1000.0);
                double TimeDuration = ftVbusMaxTimeDbl - ftVbusToMin;

                double ftVoltageCheck = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.LSADC_Channel.CH_3, ftVbusToMin, TimeDuration, true);
                tstRes_step4B.UpdateTestDesc("Start time : " + ftVbusToMin.ToString("#0.###") + "S, Time interval " + TimeDuration.ToString("#0.###") + "S, Obtained value(Avg) " + ftVoltageCheck.ToString("#0.###") + "V");

                // An average of exactly 0 is taken as missing capture data, not as a failed
                // voltage. Otherwise the lower limit is exclusive and the upper limit inclusive.
                if (ftVoltageCheck == 0)
                {
                    tstRes_step4B.UpdateTestResult(TestResult.ExceptionError);
                    tstRes_step4B.UpdateTestDesc("Vbus capture is incomplete, please rerun the test case");
                }
                else if (ftVoltageCheck > PDSpecLimits.vSafe5V_Min && ftVoltageCheck <= PDSpecLimits.vSafe5V_Max)
                    tstRes_step4B.UpdateTestResult(TestResult.Info);
                else
                {
                    tstRes_step4B.UpdateTestResult(TestResult.Fail);
                    tstRes_step4B.UpdateTestDesc($"Expected voltage in vbus: 4.75 - 5.5. Obtained voltage is {ftVoltageCheck}");
                }
                #endregion Step:4B - PUT's Source vbus within 450ms

                // Step 5 looks for the tester leaving the attached-SNK state for disabled, from
                // the current message to the end of the iteration window.
                PDMessage msgstp5_Discon = ObjFuncHelper.Get_Assertion_Message(mesgLocal.ActualGlobalIndex, MsgType.MSG_FUNC_ERROR, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.HANDLE_ATTACHED_SNK_STATE, MsgTypeSec.DISABLED_STATE2, iEndIndex);
                PDTestResult objStep5 = new PDTestResult(TestValidationPriority.None);
                objStep5.TestName = "Step:5 - CVS transit from attached SNK to disabled";
                bool bAppPUT_dec4B = false;
                PDTestResult objStep6 = new PDTestResult(TestValidationPriority.None);
                objStep6.TestName = "Step:6 - PUT's tranisitions to Unattached.SNK";
                if (msgstp5_Discon != null)
                {
                    iIndex = msgstp5_Discon.ActualGlobalIndex;
                    objStep5.UpdateTestResult(TestResult.Info);
                    // The PUT's detach event is searched after the tester's disconnect. Its time
                    // gap from the disconnect gives the step-6 detach time.
                    PDMessage objStep6_Att_Snk = ObjFuncHelper.Get_Assertion_Message(iIndex, MsgType.MSG_FUNC_DETACH, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.DATA_AVAILABLE_STATE, iEndIndex);
                    if (objStep6_Att_Snk != null)
                    {
                        iIndex = objStep6_Att_Snk.ActualGlobalIndex;
                        // The gap is turned into milliseconds and must be below 20. For example,
                        // 0.0153 s gives 15.3 ms and Info, while 0.0210 s gives 21 ms and Fail.
                        double dblDetachTime = objStep6_Att_Snk.dStartTime - msgstp5_Discon.dStartTime;
                        dblDetachTime *= 1000;
                        double tDetachMax = 20;
                        if (dblDetachTime < tDetachMax)
                        {
                            objStep6.UpdateTestResult(TestResult.Info);
                            bAppPUT_dec4B = true;
                        }
                        else
                        {
                            objStep6.UpdateTestResult(TestResult.Fail);
                            objStep6.UpdateTestDesc("PUT tranisitions to Unattached.SNK should happen within tDetach = 20ms. Actual time difference is " + dblDetachTime.ToString("#0.###") + "ms");
                        }
                    }
                    else
                    {
                        objStep6.UpdateTestResult(TestResult.Fail);
                        objStep6.UpdateTestDesc("PUT tranisitions to Unattached.SNK fails");
                    }
                    // Checks the Rp/Rd state after the disconnect with a 0.02 argument and writes
                    // into step 6. This runs whether or not the detach was found in time.
                    ObjFuncHelper.ValidateRp_Rd_DisabledState(msgstp5_Discon, 0.02, false, objStep6);
                }
                else
                {
                    objStep5.UpdateTestResult(TestResult.ExceptionError);
                    objStep5.UpdateTestDesc("CVS transition from attached sink to disable fails");
                }
                PDTestResult objStep5a = new PDTestResult(TestValidationPriority.None);
                objStep5a.TestName = "Step:7 and 8- CVS transition to Attached.SRC";
                // Steps 7–8 are checked only when step 6 passed within tDetach. Otherwise they get
                // the helper's incomplete-sequence error.
                if (bAppPUT_dec4B)
                {
                    // Follows the tester from disabled to Unattached.SRC, then to the attach
                    // state, then to attached SRC. Each missing link gives its own ExceptionError
                    // text.
                    PDMessage objSourceOrSink_T1 = ObjFuncHelper.Get_Assertion_Message(iIndex, MsgType.MSG_FUNC_ERROR, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.DISABLED_STATE2, MsgTypeSec.UNATTACHEDSRC_ANYTHING_STATE, iEndIndex);
                    if (objSourceOrSink_T1 != null)
                    {
                        iIndex = objSourceOrSink_T1.ActualGlobalIndex;
                        PDMessage objDisabled_T12 = ObjFuncHelper.Get_Assertion_Message(iIndex, MsgType.MSG_FUNC_ERROR, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.UNATTACHEDSRC_ANYTHING_STATE, MsgTypeSec.HANDLE_ATTACH_STATE, iEndIndex);
                        if (objDisabled_T12 != null)
                        {
                            iIndex = objSourceOrSink_T1.ActualGlobalIndex;
                            PDMessage objDisabled_T12a = ObjFuncHelper.Get_Assertion_Message(iIndex, MsgType.MSG_FUNC_ERROR, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.HANDLE_ATTACH_STATE, MsgTypeSec.HANDLE_ATTACHED_SRC_STATE, iEndIndex);
                            if (objDisabled_T12a != null)
                            {
                                objStep5a.MapPacketDetails(objDisabled_T12a);
                                objStep5a.UpdateTestResult(TestResult.Info);
                            }
                            else
                            {
                                objStep5a.UpdateTestResult(TestResult.ExceptionError);
                                objStep5a.UpdateTestDesc("CVS transition from attachwait.SRC to attached.SRC is missing");
                            }


                        }
                        else
                        {
                            objStep5a.UpdateTestResult(TestResult.ExceptionError);
                            objStep5a.UpdateTestDesc("CVS transition from unattached.SRC to attachwait.SRC is missing");
                        }

                    }
                    else
                    {
                        objStep5a.UpdateTestResult(TestResult.ExceptionError);
                        objStep5a.UpdateTestDesc("CVS transition from disabled to unattached.SRC is missing");
                    }

                }
                else
                {
                    objStep5a.UpdateTestResult(TestResult.ExceptionError);
                    objStep5a.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }
                // Adds steps 5, 6 and 7–8 to the iteration in that order. The PD contract steps
                // from Validate_TesterSource follow them.
                testObj.AddTest(objStep5);
                testObj.AddTest(objStep6);
                testObj.AddTest(objStep5a);
            }

            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }

            // Runs outside the try block, so the tester-source checks still run after an exception
            // in the sink steps, and they add their results to the same parent.
            Validate_TesterSource(testObj, iIndex, iEndIndex,itr);
            return removeRdlocation;
        }
        #endregion tester Source and sink validation

        #region Voltage drop
        /// <summary>
        /// Checks steps 12–22 for one iteration window. Four tester markers are looked up
        /// independently from the window start: the Vbus drop, the Rp detach, the DRP Rp detection
        /// and the Rp-detached wait. Nested checks then fill the step results, which are added in a
        /// fixed order at the end.
        /// </summary>
        public void VoltageDropValidation(PDTestResult tstObj, int iStartGlobalIndex, int iEndGlobalIndex)
        {
            try
            {
                PDTestResult tsVbusReduced = new PDTestResult("Step-12 : CVS programs Vbus source to meet 3.7V at the PUT connector", "");
                PDMessage msgVbus = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.MSG_FUNC_INFO, MsgTypeSec.TT_EVT_DO_DRP_SRC_STATE_SEQ, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.DATA_AVAILABLE_STATE, iEndGlobalIndex);

                PDTestResult objStep13 = new PDTestResult("Step-14 : CVS removes Rp", "");
                PDMessage RpMsgstp14_tester = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.MSG_FUNC_INFO, MsgTypeSec.RP_DETACH, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.DATA_AVAILABLE_STATE, iEndGlobalIndex);
                
                PDTestResult objStep14 = new PDTestResult("Step-15 : PUT removes Rd or vbus source voltage is below 800mV", "");
                PDMessage msgstp14_plugdetect = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.MSG_FUNC_INFO, MsgTypeSec.DRP_DETECTION_RP, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.DATA_AVAILABLE_STATE, iEndGlobalIndex);
                
                PDTestResult objStep20 = new PDTestResult("Step-20 : CVS removes Vbus source", "");
                PDMessage msgstp22_AtachedSrctoDisabled = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.MSG_FUNC_INFO, MsgTypeSec.TT_EVT_RP_DETACHED_WAITING, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.DATA_AVAILABLE_STATE, iEndGlobalIndex);
               
                PDTestResult objStp16 = new PDTestResult("Step-16 : CVS applies Rd", "");
                PDMessage msgstep17_attachwaittoattacchwaitSrc = null;
                PDTestResult tsStp17 = new PDTestResult("Step-17 : PUT transitions to AttachWait.SRC within max tDRP", "");
                PDMessage msgStp17_AttachWaitState = null;
                PDTestResult tsStp19 = new PDTestResult("Step-19 : PUT remains in AttachWait.SRC for 500ms", "");
                PDTestResult tsStp21_Attachwait = new PDTestResult("Step-21 : PUT source Vbus before tVbusON", "");
                PDTestResult objstp21_vbusvoltagecheck = new PDTestResult("Step-21 : PUT source Vbus before tVbusON", "");
                PDTestResult tsStp21a = new PDTestResult("Step-22 : CVS tranisition to disabled", "");
                // When set, the step-19 result is left out of the iteration. It is set only when
                // no Rp-detection marker exists and the Rp-detach message is used for step 15.
                bool bIsVzero4T2SNK = false;
                if (msgVbus != null)
                {
                    tsVbusReduced.UpdateTestResult(TestResult.Info);
                    tsVbusReduced.MapPacketDetails(msgVbus);

                    if (RpMsgstp14_tester != null)
                    {
                        objStep13.UpdateTestResult(TestResult.Info);
                        objStep13.MapPacketDetails(RpMsgstp14_tester);
                        // Looks for any CC line status message between the Vbus drop marker and
                        // the Rp detach. If one exists, the PUT changed its termination while Vbus
                        // was at 3.7 V, and step 14 fails.
                        PDMessage msgTermRemoved = ObjFuncHelper.Get_Assertion_Message(msgVbus.ActualGlobalIndex, MsgType.MSG_CC_LINE_STATUS, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.DATA_AVAILABLE_STATE, RpMsgstp14_tester.ActualGlobalIndex);
                        if (msgTermRemoved == null)
                        {
                            objStep13.UpdateTestResult(TestResult.Info);
                            // With no Rp-detection marker, the tester's Rp-detach message becomes
                            // the reference for step 15, and step 19 is dropped from the report.
                            if (msgstp14_plugdetect == null)
                            {
                                msgstp14_plugdetect = RpMsgstp14_tester;
                                bIsVzero4T2SNK = true;
                            }
                            else
                            {
                                // When the Rp-detection marker exists, the flag stays false and
                                // step 19 is reported, whatever the helper check returns.
                                if (ObjFuncHelper.Check_Nxt_VBUS_800mV_Applicable_Steps(iStartGlobalIndex, iEndGlobalIndex))
                                {
                                    bIsVzero4T2SNK = false;
                                }
                            }
                            // The argument and parameter names differ. objStep20 becomes
                            // tstRes_Stp19, msgstp22_AtachedSrctoDisabled becomes msgVbusDrop,
                            // tsStp19 becomes tstResStp18, tsStp21_Attachwait becomes tstResStp20,
                            // and tsStp21a becomes tstResStp21.
                            msgstep17_attachwaittoattacchwaitSrc = PUT_RemovesRdDuringRegression(objStep14, msgstp14_plugdetect, objStep20, msgstp22_AtachedSrctoDisabled, objStp16, tsStp17, ref msgStp17_AttachWaitState, tsStp19, tsStp21_Attachwait, objstp21_vbusvoltagecheck, tsStp21a, iEndGlobalIndex);
                        }
                        else
                        {
                            objStep13.UpdateTestResult(TestResult.Fail);
                            objStep13.UpdateTestDesc("PUT removes CC line termination, while tester dropping its Vbus to 3.7V");
                        }
                    }
                    else
                    {
                        objStep13.UpdateTestResult(TestResult.ExceptionError);
                        objStep13.UpdateTestDesc("Tester transition to disabled state fails");
                    }

                }
                else
                {
                    tsVbusReduced.UpdateTestResult(TestResult.ExceptionError);
                    tsVbusReduced.UpdateTestDesc("Tester does not drop vbus");
                }

                // Adds results in report order. AddTestResToMain turns any result still
                // NotExecuted into an incomplete-sequence ExceptionError, so steps skipped by an
                // earlier failure show as errors.
                AddTestResToMain(tstObj, tsVbusReduced);
                // The helper's regression Vbus-voltage result is built from the drop marker and
                // the window, and is added straight after step 12.
                AddTestResToMain(tstObj, ObjFuncHelper.ValidateVbusVoltageDuringRegression(msgVbus, tsVbusReduced, iEndGlobalIndex, iStartGlobalIndex, false));
                AddTestResToMain(tstObj, objStep13);
                AddTestResToMain(tstObj, objStep14);
                AddTestResToMain(tstObj, objStp16);
                AddTestResToMain(tstObj, tsStp17);
                if (!bIsVzero4T2SNK)
                    AddTestResToMain(tstObj, tsStp19);
                AddTestResToMain(tstObj, objStep20);

                AddTestResToMain(tstObj, objstp21_vbusvoltagecheck);
                AddTestResToMain(tstObj, tsStp21a);
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Checks steps 15–22 once the PUT's Rd removal reference is known. The caller passes only
        /// a non-null msgRpDetected. It returns the tester's disabled-to-UNATTACHEDSNK_VBUS_ON
        /// message found for step 16, or null when none exists.
        /// </summary>
        private PDMessage PUT_RemovesRdDuringRegression(PDTestResult tstResStp_15, PDMessage msgRpDetected, PDTestResult tstRes_Stp19, PDMessage msgVbusDrop, PDTestResult tstResStp16, PDTestResult tstResStp17, ref PDMessage msgStp17_AttachWaitState, PDTestResult tstResStp18, PDTestResult tstResStp20, PDTestResult tstResStp21_vbusvoltagecheck, PDTestResult tstResStp21, int iendindex)
        {
            PDMessage msgVbus = null;
            try
            {
                tstResStp_15.UpdateTestResult(TestResult.Info);
                tstResStp_15.MapPacketDetails(msgRpDetected);

                // Searches from the Rd-removal reference for the tester moving from disabled to
                // UNATTACHEDSNK_VBUS_ON, which marks the tester applying Rd.
                msgVbus = ObjFuncHelper.Get_Assertion_Message(msgRpDetected.ActualGlobalIndex, MsgType.MSG_FUNC_ERROR, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.DISABLED_STATE2, MsgTypeSec.UNATTACHEDSNK_VBUS_ON, iendindex);
                if (msgVbus != null)
                {
                    //Applying Rd
                    tstResStp16.UpdateTestResult(TestResult.Info);
                    tstResStp16.MapPacketDetails(msgVbus);
                    // A Type-C status message with any of the three listed secondary types counts
                    // as the PUT reaching AttachWait.SRC.
                    msgStp17_AttachWaitState = ObjFuncHelper.Get_Assertion_Message(msgVbus.ActualGlobalIndex, MsgType.MSG_TYPEC_STATUS, new List<MsgTypeSec> { MsgTypeSec.PERFORM_SRCDRPSRC__STATUS2, MsgTypeSec.PERFORM_SRC_SRC_DRP_STATE3, MsgTypeSec.PERFORM_SRCDRPSRC__STATUS }, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.DATA_AVAILABLE_STATE, iendindex);
                    if (msgStp17_AttachWaitState != null)
                    {
                        tstResStp17.UpdateTestResult(TestResult.Info);
                        ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(msgStp17_AttachWaitState, tstResStp17);

                        // The PUT must stay in AttachWait for 0.5 s from that status message. For
                        // example, a status at 3.210 s sets the limit to 3.710 s.
                        double dblvbusdrop = msgStp17_AttachWaitState.dStartTime + 0.5;
                        tstResStp18.MapPacketDetails(msgStp17_AttachWaitState);
                        ObjFuncHelper.PUTInAttachWait500Ms(msgStp17_AttachWaitState, tstResStp18, dblvbusdrop);

                        if (msgVbusDrop != null)
                        {
                            tstRes_Stp19.UpdateTestResult(TestResult.Info);

                            // The tester's Vbus-removal message is mapped together with its
                            // port-two counterpart into the step result passed as tstRes_Stp19.
                            PDMessage Port2MsgReceiverSideStp19 = ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(msgVbusDrop, null);
                            tstRes_Stp19.MapPacketDetails(msgVbusDrop, null, Port2MsgReceiverSideStp19);

                            PDMessage msgVbus_Detacht = ObjFuncHelper.Get_Assertion_Message(msgRpDetected.ActualGlobalIndex, MsgType.MSG_FUNC_ERROR, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.TRANLISTION_ATTACHWAIT, MsgTypeSec.HANDLE_ATTACHED_SNK_STATE, msgVbusDrop.ActualGlobalIndex);
                            double duration = msgVbusDrop.dStartTime - msgRpDetected.dStartTime;

                            // Looks for the first CH_3 sample at vSafe5V_Min between Rd removal
                            // and the tester's Vbus removal. A positive time means the PUT sourced
                            // Vbus in that interval, and step 17 is marked failed.
                            long clockTick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.CH_3, msgRpDetected.dStartTime, duration, PDSpecLimits.vSafe5V_Min, true);
                            double ftVBusHasFallen = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTick);

                            if (ftVBusHasFallen <= 0.0)
                            {
                                // When Vbus did not reach that level, the tester's attached-SNK
                                // transition after the Vbus removal is searched for. If it is
                                // found, the step-22 disabled check runs from it.
                                msgVbus_Detacht = ObjFuncHelper.Get_Assertion_Message(msgVbusDrop.ActualGlobalIndex, MsgType.MSG_FUNC_ERROR, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.TRANLISTION_ATTACHWAIT, MsgTypeSec.HANDLE_ATTACHED_SNK_STATE, iendindex);

                                if (msgVbus_Detacht != null)
                                    Step_22_Disabled_Validation(tstResStp21, msgVbus_Detacht, iendindex);
                            }
                            else
                            {
                                tstResStp17.UpdateTestResult(TestResult.Fail);
                                tstResStp17.UpdateTestDesc("PUT moves to attached state before 500ms");
                            }
                            // The PUT Vbus check runs whenever the tester's Vbus-removal marker
                            // exists, whichever way the 500 ms check went.
                            DUTVbusValidation(msgVbusDrop, tstResStp21_vbusvoltagecheck, iendindex);
                        }
                        else
                        {
                            tstRes_Stp19.UpdateTestResult(TestResult.ExceptionError);
                            tstRes_Stp19.UpdateTestDesc("Tester does not remove Vbus");
                        }
                    }
                    else
                    {
                        tstResStp17.UpdateTestResult(TestResult.Fail);
                        tstResStp17.UpdateTestDesc("PUT transition fails");
                    }
                }
                else
                {
                    tstResStp16.UpdateTestResult(TestResult.ExceptionError);
                    tstResStp16.UpdateTestDesc("CVS does not assert Rd");
                }
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
            return msgVbus;
        }

        /// <summary>
        /// Passes the step-21 Vbus check to the helper and logs any exception from it, so the steps
        /// after it still run.
        /// </summary>
        private void DUTVbusValidation(PDMessage msgVbusDrop, PDTestResult tstResStp21_vbusvoltagecheck, int iendIndex)
        {
            try
            {
                ObjFuncHelper.DUTVbusValidationReg(msgVbusDrop, tstResStp21_vbusvoltagecheck, iendIndex);
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Step 22 passes if the tester reaches the disabled state from attached SNK, from
        /// UNATTACHEDSNK_VBUS_ON, or from AttachWait, each searched from the attach message. The
        /// packet mapped is the first found, in that order.
        /// </summary>
        private void Step_22_Disabled_Validation(PDTestResult tstResStp21, PDMessage msgAttState, int iendind)
        {
            try
            {
                PDMessage app_sourceorsink_disabled = ObjFuncHelper.Get_Assertion_Message(msgAttState.ActualGlobalIndex, MsgType.MSG_FUNC_ERROR, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.HANDLE_ATTACHED_SNK_STATE, MsgTypeSec.DISABLED_STATE2, iendind);
                PDMessage app_DRP_SRC = ObjFuncHelper.Get_Assertion_Message(msgAttState.ActualGlobalIndex, MsgType.MSG_FUNC_ERROR, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.UNATTACHEDSNK_VBUS_ON, MsgTypeSec.DISABLED_STATE2, iendind);

                PDMessage app_DRP_SRC2 = ObjFuncHelper.Get_Assertion_Message(msgAttState.ActualGlobalIndex, MsgType.MSG_FUNC_ERROR, MsgTypeSec.DATA_AVAILABLE_STATE, MsgTypeSec.TRANLISTION_ATTACHWAIT, MsgTypeSec.DISABLED_STATE2, iendind);

                if (app_sourceorsink_disabled != null || app_DRP_SRC != null || app_DRP_SRC2 != null)
                    tstResStp21.UpdateTestResult(TestResult.Info);
                else
                {
                    tstResStp21.UpdateTestResult(TestResult.ExceptionError);
                    tstResStp21.UpdateTestDesc("CVS transition to disabled state fails");
                }
                
                PDMessage msgfinal = null;
                if (app_sourceorsink_disabled != null)
                {
                    msgfinal = app_sourceorsink_disabled;
                    tstResStp21.MapPacketDetails(msgfinal, tstResStp21, null);
                }
                else if(app_DRP_SRC != null)
                {
                    msgfinal = app_DRP_SRC;
                    tstResStp21.MapPacketDetails(msgfinal, tstResStp21, null);
                }
                else if(app_DRP_SRC2 != null)
                {
                    msgfinal = app_DRP_SRC2;
                    tstResStp21.MapPacketDetails(msgfinal, tstResStp21, null);
                }
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
        }

        private void Step21Validation()
        {
            try
            {
                
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Adds res to resmain only when both are non-null. A child still NotExecuted is changed in
        /// place to ExceptionError with an incomplete-sequence text before it is added.
        /// </summary>
        public void AddTestResToMain(PDTestResult resmain, PDTestResult res)
        {
            try
            {
                if (res != null && resmain != null)
                {
                    if (res.TestResult == TestResult.NotExecuted)
                    {
                        res.TestResult = TestResult.ExceptionError;
                        res.UpdateTestDesc("Incomplete sequence. Please check the capture and re-run the test case");
                    }
                    resmain.AddTest(res);
                }
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
        }
        #endregion Voltage drop
    }
}
