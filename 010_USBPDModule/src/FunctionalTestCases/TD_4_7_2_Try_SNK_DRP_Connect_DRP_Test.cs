/*
 * Runs a Type-C conformance test in two phases against a DRP device and records each check in the
 * test case's shared result object. Configure first checks that the device is a DRP and that the
 * VIF reports the needed element. It then optionally steps the tester through nine data-line
 * iterations while recording USB data communication and cease results. Validate later rebuilds
 * atomic message sequences from the Port A capture and splits the capture into one window per
 * iteration, using the iteration-start assertions as boundaries. Validate_Iteration fills the
 * shared listValidationParameters in a fixed order, runs the framework verifier over it, and then
 * derives further checks from the messages the verifier matched. It appends those extra results to
 * the same list before the combined result is published.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using USB_PDModule;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_7_2_Try_SNK_DRP_Connect_DRP_Test : FunctionalTests
    {
        /// <summary>
        /// Holds the position of the Step 8 entry in listValidationParameters, recorded each time
        /// Validate_Iteration rebuilds the list. Step9and14_Validation and the Step 11 voltage
        /// check read it afterwards.
        /// </summary>
        int iStep8Index = 0;
        /// <summary>
        /// Holds the position of the Step 10 entry; Step9and14_Validation uses its matched message
        /// as the upper bound of the Step 9 search.
        /// </summary>
        int iStep10Index = 0;
        int iStep13Index = 0;
        /// <summary>
        /// Holds the position of the Step 12 entry, whose matched message starts the time window of
        /// the Step 13 search.
        /// </summary>
        int iStep12Index = 0;
        /// <summary>
        /// Shared by every validation method in this class and cleared at the start of each
        /// iteration. Entries are referenced by position, so the order in which Validate_Iteration
        /// adds them is part of the contract.
        /// </summary>
        List<ValidationParameters> listValidationParameters = null;
        /// <summary>
        /// The count of data conditions. It drives both the data-line loop in Configure and the
        /// per-iteration loop in Validate, so the tester must emit this many Start_Iteration
        /// assertions.
        /// </summary>
        int TotalIteration = 9;
        private AMSGenerator GenerateAMS = null;
        /// <summary>
        /// Turns on both data-line validation passes for the next Configure call and marks the run
        /// as a known-good host with manual data enumeration. In GUI mode it also selects the VBUS
        /// control channel index and adds LSADC channel 4 to the sampled channels.
        /// </summary>
        public TD_4_7_2_Try_SNK_DRP_Connect_DRP_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            bEnDataLinesValidation = true;
            bEnDataLineCease_Validation = true;
            bIsKGDHost = true;
            bIsDataEnumerationAutomated = false;
            listValidationParameters = new List<ValidationParameters>();
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50);
            if (FWAppObj.FWHost.ApplicationType == AppType.GUI)
            {
                FWAppObj.FWHost.RTDataManager.bIsChIndex_3_For_Func_Vbus_Ctrl = true;
                ChannelList.Add(LSADC_Channel.LSADC_Channel_4);
            }
            GenerateAMS = new AMSGenerator();
        }

        public override bool Configure()
        {
            bool bRetStatus = true;
            try
            {
                // Any Type-C state machine other than DRP marks the case NOT_TESTED and returns
                // false without touching the tester.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.TypeC_DRP)
                {
                    Status? vifStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_SW_BIST_TMODE);
                    // The helper reports whether the VIF lookup could be used. When it cannot,
                    // bRetStatus becomes false with no further result update here.
                    bool bStatus = ModuleHelper.TryGetVIFElementStatus_New(vifStatus, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.CTS_SW_BIST_TMODE, true);

                    if (bStatus)
                    {
                        if (vifStatus == Status.YES)
                        {
                            // Converts the test case enum into the request index that the tester
                            // expects in the TestSt_Msg2 VIF_Update assertions read below.
                            int RequestIndex = (int)ObjTestCaseDetails.TestCaseEnum - 254;
                            WebUIMessageReply dlgResult = null;
                            if (FWAppObj.FWHost.ApplicationType == AppType.GUI)
                            {
                                // Only GUI runs ask the operator to confirm the board setup. Other
                                // application types get a synthetic Yes reply, so they always go
                                // on to base configuration.
                                dlgResult = FWAppObj.FWHost.ShowMessage("Please ensure DUT is connected to C2 controller as per the setup diagram and click YES" +
                                    "\nClick NO if BRIVATRA-C2-Functional-BRD board is not available", ObjFuncHelper.GetRegressionSetupDiagram() ?? "",
                                    "USB Type - C Functional - " + ObjTestCaseDetails.DisplayName, System.Windows.Forms.MessageBoxButtons.YesNo,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                            }
                            else
                            {
                                dlgResult = new WebUIMessageReply();
                                dlgResult.ResponseButton = ResponseButton.Yes;
                            }
                            // A No answer ends Configure before base.Configure and before the
                            // data-line flags are cleared at the end of the method.
                            if (dlgResult.ResponseButton == ResponseButton.No)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.TEST_ERROR);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("This test case requires VBUS-EXT board");
                                return false;
                            }

                            base.Configure();

                            // Despite their names, these two variables hold global capture
                            // indices, not retry counts. The end-leg value is where the next
                            // iteration-start search begins, and the front-leg value anchors the
                            // cease search.
                            int usb_Pd_Hs_front_leg_retryCount = 0;
                            int usb_Pd_Hs_End_Leg_retryCount = 0;

                            if (bEnDataLinesValidation)
                            {
                                // Each pass creates two Warning-priority results, one for data
                                // communication and one for cease. Both are added at the bottom of
                                // the pass whatever path was taken, so nine passes always add
                                // eighteen results.
                                for (int iCount = 0; iCount < TotalIteration; iCount++)
                                {

                                    // The Start_Iteration values are used as consecutive enum
                                    // members, so iteration 3 (iCount 2) maps to Start_Iteration_1
                                    // + 2.
                                    MsgTypeSec MessageTypeSec = MsgTypeSec.Start_Iteration_1 + iCount;

                                    // Searches from the index of the previous iteration's start
                                    // assertion, so each pass moves forward through the capture
                                    // and does not match an earlier iteration's packet again.
                                    PDMessage msgAssertsHaltstate = Read_Test_State_AssertionPkt(0, usb_Pd_Hs_End_Leg_retryCount, false, MessageTypeSec, MsgType.Assertion, 120);

                                    TestCaseHelper.PDTestResult objTest = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.Warning);
                                    objTest.TestName = "USB 2.0/3.1 data communication validation. Iteration - " + iCount;
                                    TestCaseHelper.PDTestResult objTest_HS_Dis = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.Warning);
                                    objTest_HS_Dis.TestName = "USB 2.0/3.1 data communication cease. Iteration - " + iCount;

                                    if (msgAssertsHaltstate != null)
                                    {
                                        usb_Pd_Hs_End_Leg_retryCount = msgAssertsHaltstate.ActualGlobalIndex;
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STAGING, "#Functional debug - Start of check for assertion message (data lines validation - To halt state): " + DateTime.Now.ToString() + ".Iteration - " + iCount);
                                        ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read halt state assertion packet. Iteration - " + iCount);
                                        // Waits for the tester's request to begin data validation.
                                        // The search starts at the halt-state packet so that it
                                        // matches only a request that follows this iteration's
                                        // start.
                                        PDMessage msgAssertsData = Read_Test_State_AssertionPkt(RequestIndex, msgAssertsHaltstate.ActualGlobalIndex, false, MsgTypeSec.TestSt_Msg2, MsgType.VIF_Update, 120);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STAGING, "#Functional debug - Stop of check for assertion message (data lines validation - To halt state): " + DateTime.Now.ToString() + ". Iteration - " + iCount);
                                        if (msgAssertsData != null)
                                        {
                                            // Polls the tester's functional status twice, 100
                                            // apart, and only logs the values. The result does not
                                            // affect the flow.
                                            for (int iWaitLoopCount = 0; iWaitLoopCount < 2; iWaitLoopCount++)
                                            {
                                                int TestStatus = ObjCommonConfi.objTester.ReadFunctionalTestStatus();
                                                ObjCommonConfi.WaitFor(100);
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STAGING, "#Functional debug - Data validation assertion packet received Test execution status" + TestStatus + ": " + DateTime.Now.ToString() + ". Iteration - " + iCount);
                                            }
                                            usb_Pd_Hs_front_leg_retryCount = msgAssertsData.ActualGlobalIndex;
                                            // Shows the high-speed status form with cease mode off
                                            // and records the outcome in objTest. The tester is
                                            // then told to resume with false, the non-cease
                                            // variant.
                                            ObjFuncHelper.Load_HighSpeedStatusForm(objTest, ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum), false, ObjTestCaseDetails.DisplayName);

                                            ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(false);

                                            if (bEnDataLineCease_Validation)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STAGING, "#Functional debug - Start of check for assertion message (data lines validation - cease): " + DateTime.Now.ToString() + ". Iteration - " + iCount);
                                                ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read cease indication assertion packet. Iteration - " + iCount);
                                                // Starts one past the data-validation packet so that
                                                // the same TestSt_Msg2 assertion is not matched
                                                // again as the cease request.
                                                PDMessage msgAssertsData_cease = Read_Test_State_AssertionPkt(RequestIndex, usb_Pd_Hs_front_leg_retryCount + 1, true, MsgTypeSec.TestSt_Msg2, MsgType.VIF_Update, 120);
                                                if (msgAssertsData_cease != null)
                                                {
                                                    // When the earlier data communication check has
                                                    // already failed, the cease check is marked failed
                                                    // without showing the form. The tester is still
                                                    // resumed with true in either case.
                                                    if (objTest.TestResult == TestResult.FAILED)
                                                    {
                                                        objTest_HS_Dis.UpdateTestResult(TestResult.FAILED);
                                                        objTest_HS_Dis.UpdateTestDesc("Enumeration cease fails");
                                                    }
                                                    else
                                                    {
                                                        ObjFuncHelper.Load_HighSpeedStatusForm(objTest_HS_Dis, ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum), bEnDataLineCease_Validation, ObjTestCaseDetails.DisplayName);
                                                    }
                                                    ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                                                }
                                                else
                                                {
                                                    objTest_HS_Dis.UpdateTestResult(TestResult.TEST_ERROR);
                                                    objTest_HS_Dis.UpdateTestDesc("Tester message is missing to data communication cease status. Iteration - " + iCount);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            objTest.UpdateTestResult(TestResult.TEST_ERROR);
                                            objTest.UpdateTestDesc("Tester message is missing to start USB 2.0/3.1 data communication validation. Iteration - " + iCount);
                                        }
                                        // After each iteration that found its start assertion, the
                                        // method waits 10000 and logs the tester status once
                                        // before moving on to the next iteration.
                                        ObjCommonConfi.WaitFor(10000);
                                        for (int iCount1 = 0; iCount1 < 1; iCount1++)
                                        {
                                            int TestStatus = ObjCommonConfi.objTester.ReadFunctionalTestStatus();
                                            ObjCommonConfi.WaitFor(100);
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STAGING, "#Functional debug - After Data validation Test execution status" + TestStatus + ": " + DateTime.Now.ToString() + ". Iteration - " + iCount);
                                        }

                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STAGING, "#Functional debug - Stop of check for assertion message (data lines validation - cease): " + DateTime.Now.ToString() + ". Iteration - " + iCount);
                                        // End of 2.0/3.1 HS configure
                                    }
                                    else
                                    {
                                        objTest.UpdateTestResult(TestResult.TEST_ERROR);
                                        objTest.UpdateTestDesc("Iteration is missing to start USB 2.0/3.1 data communication validation. Iteration - " + iCount);
                                        objTest_HS_Dis.UpdateTestResult(TestResult.TEST_ERROR);
                                        objTest_HS_Dis.UpdateTestDesc("Iteration is missing to start USB 2.0/3.1 data communication cease status. Iteration - " + iCount);
                                    }

                                    ObjTestCaseDetails.TestResultObject.AddTest(objTest);
                                    ObjTestCaseDetails.TestResultObject.AddTest(objTest_HS_Dis);
                                }
                            }
                            // Captures the protocol capture offset after all iterations.
                            // Validation later adds it to a message's ActualGlobalIndex to point
                            // results at the right protocol capture entry.
                            ObjFuncHelper.iProtCaptureIndex = ObjCommonConfi.GetProtCaptureIndex();
                        }
                        else
                        {
                            bRetStatus = false;
                            // The YES check has already failed here, so the description depends
                            // only on whether a VIF file is loaded at all.
                            if (!ModuleHelper.IsVIFLoaded)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.TEST_ERROR);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_TESTED);
                                if (vifStatus != Status.YES)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SNK is not set to YES");
                            }
                        }
                    }
                    else
                        bRetStatus = false;

                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_TESTED);
                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.TypeC_DRP)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not DRP");
                    bRetStatus = false;
                }
            }
            catch (System.Exception)
            {
                bRetStatus = false;
                // The exception is rethrown, so the flag reset below does not run on this path.
                throw;
            }
            // Clearing both flags makes any later Configure call on this instance skip the
            // nine-iteration data-line exchange.
            bEnDataLinesValidation = false;
            bEnDataLineCease_Validation = false;
            return bRetStatus;
        }

        public override TestCaseHelper.PDTestResult Validate()
        {
            List<AtomicMessageSequence> validatedAMS = null;
            int iStartGlobalIndex;
            int iLastGlobalIndex;
            try
            {
                // Groups every Port A capture message into atomic message sequences once. Each
                // iteration then filters this shared list instead of regrouping.
                validatedAMS = this.GenerateAMS.GenerateAMSList(ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList);
                iStartGlobalIndex = -1;
                iLastGlobalIndex = -1;
                for (int iCount = 0; iCount < this.TotalIteration; iCount++)
                {
                    MsgTypeSec RequestIndex = MsgTypeSec.Start_Iteration_1 + iCount;
                    // The first iteration searches from index 0. Later iterations search from the
                    // previous iteration's start index, which keeps the start assertions in
                    // capture order.
                    if (iStartGlobalIndex == -1)
                        iStartGlobalIndex = 0;
                    PDMessage Iteration_Start_Assert = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.Assertion, RequestIndex, MsgTypeSec.Cmd_Ignore, MsgTypeSec.Cmd_Ignore);
                    if (Iteration_Start_Assert != null)
                    {
                        iStartGlobalIndex = Iteration_Start_Assert.ActualGlobalIndex;
                        // Index 8 is the ninth and final iteration, so no next start assertion
                        // exists. The window then runs to the end of the capture.
                        if (iCount == 8)//last iteration
                            iLastGlobalIndex = -1;
                        else
                        {
                            MsgTypeSec RequestIndex1 = MsgTypeSec.Start_Iteration_1 + iCount + 1;
                            // The next iteration's start assertion closes this window. If it is
                            // missing, the window stays open to the end of the capture.
                            PDMessage msgAssertsData = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.Assertion, RequestIndex1, MsgTypeSec.Cmd_Ignore, MsgTypeSec.Cmd_Ignore);
                            if (msgAssertsData != null)
                                iLastGlobalIndex = msgAssertsData.ActualGlobalIndex;
                            else
                                iLastGlobalIndex = -1;
                        }

                        // Example: iteration 0 starts at 100 and iteration 1 at 400, so only
                        // sequences with GlobalStIndex >= 100 and GlobalSpIndex <= 400 are kept.
                        // With no next start, the upper limit is the capture length.
                        int Count = iLastGlobalIndex;
                        if (Count == -1)
                            Count = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;

                        var filteredAMS = validatedAMS.FindAll(x => x.GlobalStIndex >= iStartGlobalIndex && x.GlobalSpIndex <= Count);
                        filteredAMS = filteredAMS ?? new List<AtomicMessageSequence>();

                        if (filteredAMS.Count > 0)
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STAGING, string.Format("Iteration Index:{0}: ", iCount) +
                                string.Format("Considered AMS from {0} to {1}", filteredAMS.First(), filteredAMS.Last())
                                );
                        else
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STAGING, string.Format("Iteration Index:{0}: AMS list is empty", iCount)
                                );

                        // iLastGlobalIndex is passed as -1 when the window is open-ended.
                        // Validate_Iteration treats that value specially.
                        this.Validate_Iteration(iCount, iStartGlobalIndex, iLastGlobalIndex, filteredAMS);
                    }
                    else//Expected iteration Start Assertion message missing
                    {
                        // A missing start assertion gives a single TEST_ERROR entry for that data
                        // condition, numbered from 1, and no step validation runs for it. The next
                        // iteration then searches from the last start that was found.
                        TestCaseHelper.PDTestResult assertionTest = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.Warning);
                        assertionTest.TestName = "Data condition " + (iCount + 1);
                        assertionTest.UpdateTestResult(TestResult.TEST_ERROR);
                        assertionTest.UpdateTestDesc("Captures for this data condition is missing");
                        ObjTestCaseDetails.TestResultObject.AddTest(assertionTest);
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so Validate always returns the result
                // object, including whatever results were already added.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return ObjTestCaseDetails.TestResultObject;
        }

        private void Validate_Iteration(int iItrCount, int iStartGlobalIndex, int iLastGlobalIndex, List<AtomicMessageSequence> amsLst)
        {
            try
            {
                // The list is rebuilt for every iteration. All index variables below are taken
                // from Count right after each Add, so they stay correct whether or not the
                // optional Step 2 entry is present.
                listValidationParameters.Clear();
                TestCaseHelper.PDTestResult objTest4_7_2_try_SNK = new TestCaseHelper.PDTestResult(string.Format("tDRP and dc.SRC.DRP Timing condition {0}", iItrCount + 1), "");
                objTest4_7_2_try_SNK.SetTestResultUpdatePriority(TestCaseHelper.TestValidationPriority.Fail);

                // The Step 2 control-message entry is expected only when IsPut_C is NO and Ra is
                // enabled.
                if (IsPut_C == Status.NO && ModuleHelper.Enable_Ra == true)
                {
                    ProtocolParameters ValParameters = new ProtocolParameters(MsgType.Ctrl, MsgTypeSec.Cmd_Ignore, MsgTypeSec.Cmd_Ignore, -1, -1, false, MsgTypeSec.Cmd_Ignore);
                    listValidationParameters.Add(new ValidationParameters(ValParameters, new List<VoltageParameters>(), true, "Step - 2", 2));  //Step 2 - WaitVbus not executed due to host powered port
                }

                // Step 3
                ProtocolParameters ValParameters1 = new ProtocolParameters(MsgType.UpdateFSM, MsgTypeSec.UpdateFSM_DisableState, MsgTypeSec.Drp_Toggle, -1, -1, false, MsgTypeSec.Cmd_Ignore);
                listValidationParameters.Add(new ValidationParameters(ValParameters1, new List<VoltageParameters>(), true, "Step - 3", 3));

                // Step 3Bii
                int idx_val1 = listValidationParameters.Count - 1;
                ProtocolParameters ValParameters2 = new ProtocolParameters(MsgType.UpdateFSM, MsgTypeSec.UpdateFSM_DRPState, MsgTypeSec.SnkAtt_Toggle, -1, -1, false, MsgTypeSec.Cmd_Ignore);
                listValidationParameters.Add(new ValidationParameters(ValParameters2, new List<VoltageParameters>(), true, "Step - 3Bii", 6));

                // idx_val2 points at the first Step 3Bii entry, the DRPState/SnkAtt_Toggle one.
                int idx_val2 = listValidationParameters.Count - 1;
                ProtocolParameters ValParameters3 = new ProtocolParameters(MsgType.UpdateFSM, MsgTypeSec.SnkAtt_Toggle, MsgTypeSec.SnkDbg_Toggle, -1, -1, false, MsgTypeSec.Cmd_Ignore);
                listValidationParameters.Add(new ValidationParameters(ValParameters3, new List<VoltageParameters>(), true, "Step - 3Bii", 7));

                // idx_val3 points at the second Step 3Bii entry, the SnkAtt_Toggle/SnkDbg_Toggle
                // one.
                int idx_val3 = listValidationParameters.Count - 1;
                TestCaseHelper.PDTestResult vdmTest = new TestCaseHelper.PDTestResult("VDM Validation", "");
                // VDM checking runs at build time over this iteration's filtered sequences. Its
                // finished result is then added as a ready-made entry.
                ObjFuncHelper.ValidateVDMUsingAMS(amsLst, vdmTest);
                listValidationParameters.Add(new ValidationParameters(vdmTest, "Step - 6 and 7", 9));

                // Step 8 - CVS programs Vadj for 3.7 V
                ProtocolParameters ValParameters7 = new ProtocolParameters(MsgType.VIF_Update, MsgTypeSec.Cmd_Ignore, MsgTypeSec.Cmd_Ignore, -1, -1, true, MsgTypeSec.SnkAtt);
                listValidationParameters.Add(new ValidationParameters(ValParameters7, new List<VoltageParameters>(), true, "Step - 8", 10, "CVS programs Vbus source to meet 3.7V"));
                iStep8Index = listValidationParameters.Count - 1;

                // Step 10 - CVS removes Rps
                ProtocolParameters ValParameters9 = new ProtocolParameters(MsgType.VIF_Update, MsgTypeSec.Cmd_Ignore, MsgTypeSec.Cmd_Ignore, -1, -1, true, MsgTypeSec.SnkAtt_to2);
                listValidationParameters.Add(new ValidationParameters(ValParameters9, new List<VoltageParameters>(), true, "Step - 10", 13, "CVS removes Rps"));
                iStep10Index = listValidationParameters.Count - 1;

                // Step 12
                ProtocolParameters ValParameters10 = new ProtocolParameters(MsgType.UpdateFSM, MsgTypeSec.UpdateFSM_DisableState, MsgTypeSec.Drp_Toggle, -1, -1, false, MsgTypeSec.Cmd_Ignore);
                listValidationParameters.Add(new ValidationParameters(ValParameters10, new List<VoltageParameters>(), true, "Step - 12", 15));
                iStep12Index = listValidationParameters.Count - 1;

                // Step 16
                ProtocolParameters ValParameters13 = new ProtocolParameters(MsgType.VIF_Update, MsgTypeSec.Cmd_Ignore, MsgTypeSec.Cmd_Ignore, -1, -1, true, MsgTypeSec.SnkDis);
                listValidationParameters.Add(new ValidationParameters(ValParameters13, new List<VoltageParameters>(), true, "Step - 16", 18, "CVS removes Vbus source"));
                // Position of the Step 16 Vbus-removal entry, whose matched message closes the
                // Step 13 search window.
                int idx_vbusdrop = listValidationParameters.Count - 1;

                //Step 17 - CVS should transition to disabled state
                ProtocolParameters ValParameters14 = new ProtocolParameters(MsgType.DisabledState, MsgTypeSec.Cmd_Ignore, MsgTypeSec.Cmd_Ignore, -1, -1, false, MsgTypeSec.Cmd_Ignore);
                listValidationParameters.Add(new ValidationParameters(ValParameters14, new List<VoltageParameters>(), false, "Step - 17", 19));
                // Position of the Step 17 disabled-state entry, which Step_17_18_Validation uses
                // as its anchor.
                int idx_stpt4 = listValidationParameters.Count - 1;

                // When no StkDis_to7 VIF update is found in the window, bNoRdDet is set and the
                // Step 15 AttachWait check is skipped later. This search runs before -1 is turned
                // into 0.
                PDMessage msgStep16 = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.VIF_Update, MsgTypeSec.StkDis_to7, MsgTypeSec.Cmd_Ignore, MsgTypeSec.Cmd_Ignore, iLastGlobalIndex);
                bool bNoRdDet = false;
                if (msgStep16 == null)
                {
                    bNoRdDet = true;
                }

                // An open-ended window (-1) becomes 0 here. That 0 is what VerifyTestCase receives
                // and what the Step 3b fallback searches get as their end index.
                if (iLastGlobalIndex == -1)
                    iLastGlobalIndex = 0;

                 // Fills validatedMsg on the entries added so far. Every lookup of validatedMsg
                 // below depends on this call running first.
                 ObjFuncHelper.VerifyTestCase(objTest4_7_2_try_SNK, listValidationParameters, false, iStartGlobalIndex, iLastGlobalIndex);

                // The Step 3b search is narrowed to the span between the Step 3 match and the
                // first Step 3Bii match. For each side that did not match, it falls back to the
                // iteration bounds.
                int idx700 = iStartGlobalIndex;
                int idx800 = iLastGlobalIndex;
                if (listValidationParameters[idx_val1].validatedMsg != null)
                {
                    idx700 = listValidationParameters[idx_val1].validatedMsg.ActualGlobalIndex;
                }
                if (listValidationParameters[idx_val2].validatedMsg != null)
                {
                    idx800 = listValidationParameters[idx_val2].validatedMsg.ActualGlobalIndex;
                }

                // Step 3b - PUT Rd check
                TestCaseHelper.PDTestResult objToggleRd = new TestCaseHelper.PDTestResult("Step - 3b: PUT Rd check", "");
                // First finds a packet carrying Drp_Toggle and DrpToDrp. Only if that exists does
                // it look for the DrpToDrp and DRPState packet in the same span.
                PDMessage Somepkt = ObjFuncHelper.Get_Assertion_Message(idx700, MsgType.UpdateFSM, MsgTypeSec.Cmd_Ignore, MsgTypeSec.Drp_Toggle, MsgTypeSec.DrpToDrp, idx800);
                PDMessage Somepkt1 = null;
                if (Somepkt != null)
                {
                    Somepkt1 = ObjFuncHelper.Get_Assertion_Message(idx700, MsgType.UpdateFSM, MsgTypeSec.Cmd_Ignore, MsgTypeSec.DrpToDrp, MsgTypeSec.UpdateFSM_DRPState, idx800);
                }

                // The Rd check gets a result only when the toggle packet exists but the follow-up
                // DRPState packet does not. A DrpToSnkUnAtt packet after the toggle marks it
                // FAILED. Otherwise a Drp_Toggle and DRPState packet marks it TEST_NOT_OKAY.
                if (Somepkt1 == null)
                {
                    if (Somepkt != null)
                    {
                        int idx = Somepkt.ActualGlobalIndex;
                        PDMessage msg = ObjFuncHelper.Get_Assertion_Message(idx, MsgType.UpdateFSM, MsgTypeSec.Cmd_Ignore, MsgTypeSec.DrpToDrp, MsgTypeSec.DrpToSnkUnAtt, iLastGlobalIndex);
                        if (msg != null)
                        {
                            objToggleRd.TestResult = TestResult.FAILED;
                            objToggleRd.UpdateTestDesc("PUT fails to assert Rd after tCCDebounce");
                        }
                        else
                        {
                            msg = ObjFuncHelper.Get_Assertion_Message(idx, MsgType.UpdateFSM, MsgTypeSec.Cmd_Ignore, MsgTypeSec.Drp_Toggle, MsgTypeSec.UpdateFSM_DRPState, iLastGlobalIndex);
                            if (msg != null)
                            {
                                objToggleRd.TestResult = TestResult.TEST_NOT_OKAY;
                                objToggleRd.ProtCaptureIndex = ObjFuncHelper.iProtCaptureIndex + msg.ActualGlobalIndex;
                            }
                        }
                    }
                }


                // Any path that leaves the result untouched adds no Step 3b entry, including the
                // path where both packets were found.
                if (objToggleRd.TestResult != TestResult.NOT_EXECUTED)
                {
                    ObjTestCaseDetails.TestResultObject.AddTest(objToggleRd);
                }

                // STEP 13 - Check that the PUT transitions to the AttachWait.SRC state within tDRP
                TestCaseHelper.PDTestResult objTest12 = new TestCaseHelper.PDTestResult("PUT transitions to AttachWait.SRC within tDRP", "");
                PDMessage msgStep12_PutAttWT = listValidationParameters[iStep12Index].validatedMsg;
                PDMessage msgStep16_CVS_Disable = listValidationParameters[idx_vbusdrop].validatedMsg;
                PDMessage msgStep13_PutAttWT = null;

                // Searches for the first Port A message whose start time lies between the Step 12
                // match and the Step 16 Vbus-removal match. Both anchors are needed, or the check
                // is reported as incomplete.
                if (msgStep12_PutAttWT != null && msgStep16_CVS_Disable != null)
                {
                    msgStep13_PutAttWT = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.msgType == MsgType.PortA &&
                    x.dStartTime >= msgStep12_PutAttWT.dStartTime && x.dStartTime <= msgStep16_CVS_Disable.dStartTime);

                    if (msgStep13_PutAttWT == null)
                    {
                        objTest12.UpdateTestResult(TestResult.FAILED);
                        objTest12.UpdateTestDesc("PUT's transition to AttachWait.SRC fails");
                    }
                    else
                    {
                        objTest12.UpdateTestResult(TestResult.TEST_NOT_OKAY);
                        ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(msgStep13_PutAttWT, objTest12);
                    }
                }
                else
                {
                    objTest12.UpdateTestResult(TestResult.TEST_ERROR);
                    objTest12.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }

                // Added after VerifyTestCase has already run, so this entry carries a finished
                // result and is not matched again by the verifier.
                listValidationParameters.Add(new ValidationParameters(objTest12, "Step - 13", 15));

                // Runs after the Step 13 search because it needs that message as the start point
                // of the AttachWait check.
                Step9and14_Validation(bNoRdDet, msgStep13_PutAttWT);

                // On the last iteration the upper bound becomes the capture length. This replaces
                // the 0 set earlier, so the disabled-state search can scan to the end.
                if (iItrCount == TotalIteration - 1)   //For the last iteration
                {
                    iLastGlobalIndex = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;
                }

                // Step 17 - Check that the CVS enters the disabled state
                Step_17_18_Validation(idx_stpt4, iLastGlobalIndex);

                // Step 11 - In this step, CVS confirms Vbus voltage range
                TestCaseHelper.PDTestResult objStep11Res = ObjFuncHelper.ValidateVbusVoltageDuringRegression(listValidationParameters[iStep8Index].validatedMsg, listValidationParameters[iStep8Index].objTestResult, iLastGlobalIndex, iStartGlobalIndex);

                listValidationParameters.Add(new ValidationParameters(objStep11Res, "", 11));

                // Step 4C - Check that the PUT transitions to the Attached state
                TestCaseHelper.PDTestResult objTest5 = new TestCaseHelper.PDTestResult("PUT's transition to Attached state", "");
                // Counts DRP toggles between the Step 3 match and the second Step 3Bii match, so
                // it depends on the positions captured earlier.
                Step4CValidation(listValidationParameters[idx_val1].validatedMsg, listValidationParameters[idx_val3].validatedMsg, objTest5);
                listValidationParameters.Add(new ValidationParameters(objTest5, "Step-4C", 8));

                // Combines every entry into the iteration result, including those appended after
                // VerifyTestCase. Results are published only when no exception occurred before
                // this point.
                ObjFuncHelper.UpdateTestResult(objTest4_7_2_try_SNK, listValidationParameters, true);
                ObjTestCaseDetails.TestResultObject.AddTest(objTest4_7_2_try_SNK);
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Appends the Step 9 result and, unless bSkip15 is true, the Step 15 result to the shared
        /// list. It must run after VerifyTestCase has matched the Step 8 and Step 10 entries.
        /// </summary>
        public void Step9and14_Validation(bool bSkip15, PDMessage msgStep13)
        {
            TestCaseHelper.PDTestResult objTest9 = null;
            TestCaseHelper.PDTestResult objTest14 = null;
            try
            {
                //STEP 9 - PUT should remain in Attached.SNK
                objTest9 = new TestCaseHelper.PDTestResult("PUT remains in Attached.SNK", "");
                objTest14 = new TestCaseHelper.PDTestResult("PUT remains in Attachwait.SRC for 500ms", "");

                PDMessage msgStep8Index = listValidationParameters[iStep8Index].validatedMsg;
                PDMessage msgStep10Index = listValidationParameters[iStep10Index].validatedMsg;

                // Step 9 passes as TEST_NOT_OKAY only when no SOP_START message lies between the
                // Step 8 and Step 10 matches. Any such message marks it FAILED.
                if (msgStep8Index != null && msgStep10Index != null)
                {
                    objTest9.dStartCapTime = msgStep8Index.dStartTime;
                    objTest9.dStopCapTime = msgStep8Index.dStopTime;
                    objTest9.ProtCaptureIndex = msgStep8Index.ActualGlobalIndex + ObjFuncHelper.iProtCaptureIndex;

                    PDMessage Soemlogmsg = ObjFuncHelper.Get_Assertion_Message(msgStep8Index.ActualGlobalIndex, MsgType.SOP_START, MsgTypeSec.Cmd_Ignore, MsgTypeSec.Cmd_Ignore, MsgTypeSec.Cmd_Ignore, msgStep10Index.ActualGlobalIndex);
                    if (Soemlogmsg == null)
                        objTest9.UpdateTestResult(TestResult.TEST_NOT_OKAY);
                    else
                    {
                        objTest9.UpdateTestResult(TestResult.FAILED);
                        objTest9.UpdateTestDesc("PUT doesnot maintain its CC termination");
                    }
                }
                // A result still NOT_EXECUTED means one of the two anchors was missing, and that
                // is reported as an incomplete capture.
                if (objTest9.TestResult == TestResult.NOT_EXECUTED)
                {
                    objTest9.UpdateTestResult(TestResult.TEST_ERROR);
                    objTest9.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }

                listValidationParameters.Add(new ValidationParameters(objTest9, "Step-9", 12));

                //Step - 14: PUT should stay in AttachWait.SRC state for 500ms
                if (bSkip15 == false)
                {
                    if (msgStep13 != null)
                    {
                        // The start time of the Step 13 message plus 0.5 marks the end of the
                        // window in which the PUT must stay in AttachWait.SRC.
                        double dFrndStTime = msgStep13.dStartTime + 0.5;
                        ObjFuncHelper.PUTInAttachWait500Ms(msgStep13, objTest14, dFrndStTime);
                    }
                    else
                    {
                        objTest14.UpdateTestResult(TestResult.TEST_ERROR);
                        objTest14.UpdateTestDesc("PUT's transition to AttachWait.SRC is missing");
                    }
                    // Recorded under the label Step-15 even though the comment above calls it Step
                    // 14.
                    listValidationParameters.Add(new ValidationParameters(objTest14, "Step-15", 17));
                }

            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Reports whether the tester reached the disabled state after the Step 17 match and before
        /// lastglobalindex. The result is appended after the try block, so it is recorded even when
        /// an exception was logged.
        /// </summary>
        public void Step_17_18_Validation(int vbuststpt4, int lastglobalindex)
        {
            TestCaseHelper.PDTestResult objTest18 = new TestCaseHelper.PDTestResult("CVS transition to disabled state", "");
            try
            {
                PDMessage msgValidatedPtPres = listValidationParameters[vbuststpt4].validatedMsg;

                if (msgValidatedPtPres != null)
                {
                    // The end index must lie past the anchor message. An index of 0, which an
                    // open-ended window on an earlier iteration produces, fails this check and is
                    // reported as a Rd detection mismatch.
                    if (lastglobalindex > msgValidatedPtPres.ActualGlobalIndex)
                    {
                        if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > 0)
                        {
                            //To get the disabled state capture
                            PDMessage msg = GetDisabledPacket(lastglobalindex, msgValidatedPtPres);

                            if (msg != null)
                            {
                                objTest18.UpdateTestResult(TestResult.TEST_NOT_OKAY);
                                objTest18.MapPacketDetails(msg);
                            }
                            else
                            {
                                objTest18.UpdateTestResult(TestResult.TEST_ERROR);
                                objTest18.UpdateTestDesc("Incomplete capture. Tester's transition to disabled state is missing");
                            }
                        }
                        else
                        {
                            objTest18.UpdateTestResult(TestResult.TEST_ERROR);
                            objTest18.UpdateTestDesc("Incomplete capture. PD pkt trace is missing");
                        }
                    }
                    else
                    {
                        objTest18.UpdateTestResult(TestResult.TEST_ERROR);
                        objTest18.UpdateTestDesc("Incomplete capture. Mismatch in Rd detection");
                    }
                }
                else
                {
                    objTest18.UpdateTestResult(TestResult.TEST_ERROR);
                    objTest18.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            listValidationParameters.Add(new ValidationParameters(objTest18, "Step-18", 20));
        }

        /// <summary>
        /// Function to Get Disabled Packet
        /// </summary>
        /// <param name="lastglobalindex"></param>
        /// <param name="msgvbusdrop"></param>
        /// <returns></returns>
        private PDMessage GetDisabledPacket(int lastglobalindex, PDMessage msgvbusdrop)
        {
            PDMessage msgFinal = null;
            try
            {
                // Returns the first Port A message that starts after the anchor, has an index
                // below lastglobalindex and is in the DisableState FSM state. It returns null when
                // no message matches or when the search throws.
                msgFinal = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.dStartTime > msgvbusdrop.dStartTime && x.ActualGlobalIndex < lastglobalindex && x.fsmState_Present == MsgTypeSec.UpdateFSM_DisableState);
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return msgFinal;
        }
        /// <summary>
        /// Reports the PUT's move to the attached state as failed when either anchor message is
        /// missing. Otherwise it judges the move by the number of DRP-state messages seen between
        /// the two anchors.
        /// </summary>
        private void Step4CValidation(PDMessage msgDis_UnattSrc, PDMessage msgAttState, TestCaseHelper.PDTestResult res)
        {
            try
            {
                if (msgAttState != null && msgDis_UnattSrc != null)
                {
                    List<PDMessage> StepC_DRPLst = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindAll(x => x.dStartTime > msgDis_UnattSrc.dStartTime
                    && x.dStartTime < msgAttState.dStartTime && x.fsmState_Present == MsgTypeSec.UpdateFSM_DRPState);

                    // Up to 5 DRP-state messages still give TEST_NOT_OKAY. Six or more mark the
                    // step FAILED, with the count in the description.
                    if (StepC_DRPLst?.Count > 5)
                    {
                        res.UpdateTestResult(TestResult.FAILED);
                        res.UpdateTestDesc(string.Format("DRP toggle count is {0}. It should be less than 5", StepC_DRPLst.Count));
                    }
                    else
                    {
                        res.UpdateTestResult(TestResult.TEST_NOT_OKAY);
                    }
                }
                else
                {
                    res.UpdateTestResult(TestResult.FAILED);
                    res.UpdateTestDesc("PUT's transition to attached state fails");
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
