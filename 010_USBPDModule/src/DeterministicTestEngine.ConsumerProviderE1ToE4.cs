/*
 * Runs the consumer/provider power-role-swap compliance checks against a unit under test and
 * grades each one from the captured CC-line traffic. ExecuteConsumer_ProviderTests first asks
 * Get_Deterministic_Consumer_Provider_Tests whether any selected case belongs to this group. If
 * so, it sets the controller configuration once, walks ModuleHelper.TestCaseList and dispatches
 * each selected case by its enum to a test method, with debug logging around each call. Each test
 * method resets the shared m_iCurrentMsgListIndex, programs the tester's swap responses and any
 * PS_RDY settings, simulates a PD contract and calls Validate_PR_Swap_Sequence; only when that
 * reports bInit does it hand the swap message's index to its Validate_ method. The Validate_
 * methods step through GoodCRC and follow-up messages in objTstrComm.m_StrmSrv.GetCCLineMsg using
 * objHelperclass, and write PASS, FAIL or INCOMPLETE plus a description into the PDTestResult.
 */
namespace USB_PDModule
{
    using AppFrameWork;
    using SelvaDex;
    using BeltaRex;
    using System;
    using System.Collections.Generic;
    using TestCaseHelper;

    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Test outcomes are written into each case's TestResultObject by the test methods, not
        /// returned here. An exception that escapes the loop ends the remaining cases and is logged
        /// in the catch below.
        /// </summary>
        public bool ExecuteConsumer_ProviderTests()
        {
            bool flag = false;
            try
            {
                // Get_Deterministic_Consumer_Provider_Tests assigns a new list before its own try
                // block, so bSlctlst is non-null here even if building it threw.
                List<ConfigTestSelection> bSlctlst = null;
                this.Get_Deterministic_Consumer_Provider_Tests(out bSlctlst);
                // The list only acts as a gate. It is non-empty when at least one selected entry
                // is one of the E1 to E5 cases; otherwise the controller configuration is left
                // untouched and no test runs.
                if (bSlctlst.Count > 0)
                {
                    // Applied once for the whole batch, before any test. Individual tests may
                    // issue their own SetControllerConfiguration afterwards.
                    this.objTester.SetControllerConfiguration(ControllerConfigEnum.UUT_IsConsumer_And_Provider_SCC);
                    // Walks the shared case list itself rather than the selection list, so the
                    // cases run in the list's stored order, not in enum order.
                    for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                    {
                        TestCaseDetails testObj = ModuleHelper.TestCaseList[i];
                        if (!testObj.IsSelected)
                        {
                            continue;
                        }
                        // The five checks are separate ifs, but the enum values differ, so an
                        // entry triggers at most one test. DebugLogging is called once with true
                        // before the test and once with false after it, each with the current
                        // wall-clock time.
                        if (testObj.TestCaseEnum == ComplianceTestEnum.TD_PD_CP_E1_PSSourceOffTimer_Deadline)
                        {
                            this.objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj, false);
                            this.TD_PD_CP_E1_PSSourceOffTimer_Deadline(testObj);
                            this.objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj, false);
                        }
                        if (testObj.TestCaseEnum == ComplianceTestEnum.TD_PD_CP_E2_PSSourceOffTimer_Timeout)
                        {
                            this.objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj, false);
                            this.TD_PD_CP_E2_PSSourceOffTimer_Timeout(testObj);
                            this.objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj, false);
                        }
                        if (testObj.TestCaseEnum == ComplianceTestEnum.TD_PD_CP_E3_PS_RDY_Sent_Timely)
                        {
                            this.objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj, false);
                            this.TD_PD_CP_E3_PS_RDY_Sent_Timely(testObj);
                            this.objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj, false);
                        }
                        if (testObj.TestCaseEnum == ComplianceTestEnum.TD_PD_CP_E4_SwapSourceStartTimer_Timeout)
                        {
                            this.objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj, false);
                            this.TD_PD_CP_E4_SwapSourceStartTimer_Timeout(testObj);
                            this.objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj, false);
                        }
                        if (testObj.TestCaseEnum == ComplianceTestEnum.TD_PD_CP_E5_PDO_Transition_After_PR_Swap)
                        {
                            this.objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj, false);
                            this.TD_PD_CP_E5_PDO_Transition_After_PR_Swap(testObj);
                            this.objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj, false);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // The conditional appends nothing when the exception is null, so the log call
                // itself cannot throw on a null reference here.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> ExecuteConsumer_ProviderTests()" + ((exception == null) ? null : exception.ToString()), DebLogIdentifier.FAC_UD);
            }
            return flag;
        }

        /// <summary>
        /// Produces one ConfigTestSelection for selected cases among the five CP enums, each
        /// created with true as its second argument. Unselected entries are skipped before any enum
        /// comparison.
        /// </summary>
        public void Get_Deterministic_Consumer_Provider_Tests(out List<ConfigTestSelection> bSlctlst)
        {
            // Assigned before the try so the out parameter is always set. If reading the case list
            // throws, the caller gets an empty or partly filled list rather than null.
            bSlctlst = new List<ConfigTestSelection>();
            try
            {
                List<TestCaseDetails> testCaseList = ModuleHelper.TestCaseList;
                ConfigTestSelection item = null;
                for (int i = 0; i < testCaseList.Count; i++)
                {
                    if (!testCaseList[i].IsSelected)
                    {
                        continue;
                    }
                    if (testCaseList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_CP_E1_PSSourceOffTimer_Deadline)
                    {
                        item = new ConfigTestSelection(ComplianceTestEnum.TD_PD_CP_E1_PSSourceOffTimer_Deadline, true);
                    }
                    if (testCaseList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_CP_E2_PSSourceOffTimer_Timeout)
                    {
                        item = new ConfigTestSelection(ComplianceTestEnum.TD_PD_CP_E2_PSSourceOffTimer_Timeout, true);
                    }
                    if (testCaseList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_CP_E3_PS_RDY_Sent_Timely)
                    {
                        item = new ConfigTestSelection(ComplianceTestEnum.TD_PD_CP_E3_PS_RDY_Sent_Timely, true);
                    }
                    if (testCaseList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_CP_E4_SwapSourceStartTimer_Timeout)
                    {
                        item = new ConfigTestSelection(ComplianceTestEnum.TD_PD_CP_E4_SwapSourceStartTimer_Timeout, true);
                    }
                    if (testCaseList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_CP_E5_PDO_Transition_After_PR_Swap)
                    {
                        item = new ConfigTestSelection(ComplianceTestEnum.TD_PD_CP_E5_PDO_Transition_After_PR_Swap, true);
                    }
                    // Only a non-null item is added, so selected entries seen before the first CP
                    // match contribute nothing.
                    if (item != null)
                    {
                        bSlctlst.Add(item);
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed; entries added before the exception stay in the
                // list.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> Get_Deterministic_Consumer_Provider_Tests()" + ((exception == null) ? null : exception.ToString()), DebLogIdentifier.FAC_UD);
            }
        }

        /// <summary>
        /// Turns on PS_RDY tracking on the LS lines, with 750 as its numeric argument.
        /// IsTesterCommEn ends up true whether or not that call throws: it is set in the catch and
        /// again after it.
        /// </summary>
        private FwMsgGrp Config_PD_CPE1_test()
        {
            FwMsgGrp group = null;
            try
            {
                this.objTester.Config_PS_RDY(PS_RDY_Type.PS_RDY_Tracking_LSlines, true, true, 750, true, true);
            }
            catch (Exception exception)
            {
                this.objTester.IsTesterCommEn = true;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> Config_PD_CPE1_test()" + ((exception == null) ? null : exception.ToString()), DebLogIdentifier.FAC_UD);
            }
            this.objTester.IsTesterCommEn = true;
            return group;
        }

        /// <summary>
        /// Starting at iPR_Swap_Resp, checks three things in order: the tester acknowledged the
        /// DUT's PR_Swap response with GoodCRC, the next message is PS_RDY, and that PS_RDY got its
        /// own GoodCRC. Only message order is checked here, with no timing limit. PASS or FAIL
        /// depends on the last GoodCRC alone. No Accept GoodCRC, no following message, or a
        /// non-PS_RDY message gives INCOMPLETE instead.
        /// </summary>
        public void Validate_TD_PD_CP_E1_PSSourceOffTimer_Deadline(PDTestResult testObj, int iPR_Swap_Resp)
        {
            try
            {
                List<PDMessage> getCCLineMsg = this.objTstrComm.m_StrmSrv.GetCCLineMsg;
                int MsgIndex = 0;
                bool bDone = false;
                bool isTesterMsg = true;
                // !isTesterMsg passes false for the PR_Swap response, which the failure text below
                // treats as the DUT's Accept acknowledged by the tester.
                PDMessage msgAccept_GoodCRC = this.objHelperclass.VerifyGoodCRCresponse(getCCLineMsg, MsgType.PR_SWAP_RESPONSE, iPR_Swap_Resp, !isTesterMsg, out MsgIndex, out bDone, true);
                if (msgAccept_GoodCRC != null)
                {
                    // The search starts one slot after the PR_Swap response (iPR_Swap_Resp + 1).
                    // For example, a response at index 12 starts the search at 13, so the response
                    // itself cannot be returned.
                    PDMessage msgPSRdy = this.objHelperclass.GetPDMsgResponseFromList(getCCLineMsg, iPR_Swap_Resp + 1, new ValidateMsgSeq(MsgType.PR_SWAP_RESPONSE, !isTesterMsg), out MsgIndex, true, true);
                    if (msgPSRdy != null)
                    {
                        // Stores the found message's index in the shared field that each test
                        // method resets to 0 before it runs.
                        this.m_iCurrentMsgListIndex = msgPSRdy.MsgInd;
                        if (msgPSRdy.msgType == MsgType.PS_RDY)
                        {
                            // Passes the PS_RDY's own IsTesterMsg, so the GoodCRC check follows
                            // whichever side sent that PS_RDY.
                            if (this.objHelperclass.VerifyGoodCRCresponse(getCCLineMsg, MsgType.PS_RDY, msgPSRdy.MsgInd, msgPSRdy.IsTesterMsg, out MsgIndex, out bDone, true) != null)
                            {
                                testObj.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("DUT failed to send goodCRC for PS_Ready", -1);
                            }
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.INCOMPLETE);
                            // The description names the message type that was actually found in
                            // place of PS_RDY.
                            testObj.UpdateTestDesc(msgPSRdy.msgType.DeclaredName() + " instead of PS_Ready", -1);
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.INCOMPLETE);
                        testObj.UpdateTestDesc("Tester failed to send PS_Ready", -1);
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.INCOMPLETE);
                    testObj.UpdateTestDesc("Tester failed to send GoodCRC for Accept", -1);
                }
            }
            catch (Exception exception)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Validate_TD_PD_CP_E1_PSSourceOffTimer_Deadline() " + ((exception == null) ? null : exception.ToString()), DebLogIdentifier.FAC_UD);
            }
        }

        /// <summary>
        /// E1 sets the tester to answer PR_Swap as sink, DR_Swap as UFP and VCONN_Swap as VCONN
        /// sink. It also configures the PS_RDY delay as No_Delay_PD_Delay with 390. All of this is
        /// done before the contract is simulated under UUT_IsConsumer_SCC with m_RpValue and
        /// iPDCDelay.
        /// </summary>
        public bool TD_PD_CP_E1_PSSourceOffTimer_Deadline(TestCaseDetails testObj)
        {
            bool flag = false;
            try
            {
                // Resets the shared index that the E1 validator later moves to the PS_RDY it
                // finds.
                this.m_iCurrentMsgListIndex = 0;
                this.objTester.SendPRSwap(PR_SWAP_ENUM.UUT_As_Sink, false);
                this.objTester.SendDRSwap(DR_SWAP_ENUM.UUT_As_UFP);
                this.objTester.SendVCONNSwap(VCONN_SWAP_ENUM.UUT_As_VCONN_Sink);
                int pDCInterMessageDelay = this.iPDCDelay;
                // An empty list, so no LSADC channel is passed as excluded from monitoring during
                // the contract.
                List<LSADC_Channel> lsadc_not_to_be_monitored_list = new List<LSADC_Channel>();
                this.objTester.Configure_PS_Ready_Delay(PS_RDY_Type.No_Delay_PD_Delay, 390L, false);
                ReturnStatus status = this.objTstrComm.SimulatePDContract(ControllerConfigEnum.UUT_IsConsumer_SCC, this.m_RpValue, null, new Configure_PDC(MsgType.Nothing), testObj.DisplayName, false, lsadc_not_to_be_monitored_list, true, pDCInterMessageDelay, 10, false, false, true, false, false, true, true);
                // If the contract cannot be set up, its status becomes the result and the service
                // is stopped here. The shared cleanup after the try is skipped, so PS_RDY tracking
                // is reset on this path itself.
                if (!status.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(status.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(status.GetError(), -1);
                    this.objTester.Config_PS_RDY(PS_RDY_Type.PS_RDY_Tracking_LSlines, true, false, 0, true, true);
                    this.objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
                    return false;
                }
                List<PDMessage> getCCLineMsg = this.objTstrComm.m_StrmSrv.GetCCLineMsg;
                bool bInit = false;
                PDMessage sentMsg = this.Validate_PR_Swap_Sequence(testObj.TestResultObject, out bInit);
                // bInit decides whether the E1 validator runs, and sentMsg.MsgInd gives it the
                // starting index. When bInit is false, a PD_RESPONSE_NOT_DETECTED result is
                // rewritten as INCOMPLETE with a swap-incomplete note. Any other result set by
                // Validate_PR_Swap_Sequence is kept.
                if (bInit)
                {
                    this.Validate_TD_PD_CP_E1_PSSourceOffTimer_Deadline(testObj.TestResultObject, sentMsg.MsgInd);
                }
                else if (testObj.TestResultObject.TestResult == TestResult.PD_RESPONSE_NOT_DETECTED)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testObj.TestResultObject.UpdateTestDesc("PR_Swap sequence is incomplete", -1);
                }
            }
            catch (Exception exception)
            {
                // The catch resets PS_RDY tracking and logs. The shared cleanup after it then runs
                // too, so tracking is reset a second time on this path.
                flag = false;
                this.objTester.Config_PS_RDY(PS_RDY_Type.PS_RDY_Tracking_LSlines, true, false, 0, true, true);
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_CP_E1_PSSourceOffTimer_Deadline() " + ((exception == null) ? null : exception.ToString()), DebLogIdentifier.FAC_UD);
            }
            // Common exit for the normal and exception paths. PS_RDY tracking is called with false
            // and 0 in place of the true and 750 used in Config_PD_CPE1_test, then the service
            // stops.
            this.objTester.Config_PS_RDY(PS_RDY_Type.PS_RDY_Tracking_LSlines, true, false, 0, true, true);
            this.objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return flag;
        }

        /// <summary>
        /// Measures the time from the end of the tester's GoodCRC for the DUT's PR_Swap response to
        /// the start of a Hard Reset sent by the DUT, searching forward from that GoodCRC. The
        /// delay is in seconds and passes only strictly between 0.748 and 0.922. For example, a
        /// GoodCRC stopping at 1.000 and a Hard Reset starting at 1.800 gives 0.800 and passes,
        /// while exactly 0.748 fails.
        /// </summary>
        public void Validate_TD_PD_CP_E2_PSSourceOffTimer_Timeout(PDTestResult testObj, int iPR_Swap_Resp)
        {
            try
            {
                List<PDMessage> getCCLineMsg = this.objTstrComm.m_StrmSrv.GetCCLineMsg;
                ValidateMsgSeq validate = null;
                PDMessage msgAccept_GoodCRC = null;
                PDMessage fromList = null;
                int MsgIndex = 0;
                bool bDone = false;
                bool isTesterMsg = true;
                msgAccept_GoodCRC = this.objHelperclass.VerifyGoodCRCresponse(getCCLineMsg, MsgType.PR_SWAP_RESPONSE, iPR_Swap_Resp, !isTesterMsg, out MsgIndex, out bDone, true);
                if (msgAccept_GoodCRC != null)
                {
                    // Each message found along the way is attached to the result record through
                    // MapPacketDetails, so the report carries the packets the verdict was based
                    // on.
                    testObj.MapPacketDetails(msgAccept_GoodCRC, testObj, null, false, "");
                    validate = new ValidateMsgSeq(MsgType.HardReset, !isTesterMsg);
                    // The search starts at the GoodCRC's MsgInd, so only a Hard Reset after the
                    // acknowledged swap can match.
                    fromList = this.objHelperclass.GetPDMsgFromList(getCCLineMsg, validate, msgAccept_GoodCRC.MsgInd, false);
                    if (fromList != null)
                    {
                        testObj.MapPacketDetails(fromList, testObj, null, false, "");
                        double hardResetDelay = fromList.dStartTime - msgAccept_GoodCRC.dStopTime;
                        if ((hardResetDelay > 0.748) && (hardResetDelay < 0.922))
                        {
                            testObj.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("HARDRESET sent by the UUT at " + hardResetDelay.ToString() + " s but expected within 720ms to 920ms", -1);
                        }
                    }
                    else
                    {
                        // Fallback when no Hard Reset message was captured. It scans port A's
                        // TotalmsgList for an entry after the GoodCRC by ActualGlobalIndex whose
                        // previous FSM state is hardResetRecieved and whose present state is a
                        // detached sink or source. Finding one still counts as PASS, with an
                        // explanatory note.
                        PDMessage expectedMsgDpMsg = this.objTstrComm.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(delegate (PDMessage x)
                        {
                            return ((x.ActualGlobalIndex > msgAccept_GoodCRC.ActualGlobalIndex) && (x.fsmState_Previous == MsgTypeSec.hardResetRecieved)) && ((x.fsmState_Present == MsgTypeSec.detachedSink) || (x.fsmState_Present == MsgTypeSec.DetatchedSrc));
                        });
                        if (expectedMsgDpMsg != null)
                        {
                            testObj.UpdateTestDesc("DUT failed to send hard reset, but recovered after PR_Swap", -1);
                            testObj.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT failed to send hard reset after PR_Swap and no error recovery", -1);
                        }
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.INCOMPLETE);
                    testObj.UpdateTestDesc("Tester failed to send GoodCRC for Accept", -1);
                }
            }
            catch (Exception exception)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Validate_TD_PD_CP_E2_PSSourceOffTimer_Timeout() " + ((exception == null) ? null : exception.ToString()), DebLogIdentifier.FAC_UD);
            }
        }

        /// <summary>
        /// E2 uses the same three swap responses as E1. It also switches the controller to
        /// UUT_IsConsumer_SCC_DR_Swap and configures the tester not to send PS_RDY, with a count of
        /// 5. The validator then looks for the DUT's Hard Reset after the Accept instead of a
        /// completed swap.
        /// </summary>
        public bool TD_PD_CP_E2_PSSourceOffTimer_Timeout(TestCaseDetails testObj)
        {
            bool flag = false;
            try
            {
                // Tester communication is enabled at the start and again on every exit path.
                this.objTester.IsTesterCommEn = true;
                this.objTester.SendDRSwap(DR_SWAP_ENUM.UUT_As_UFP);
                this.objTester.SendPRSwap(PR_SWAP_ENUM.UUT_As_Sink, false);
                this.objTester.SendVCONNSwap(VCONN_SWAP_ENUM.UUT_As_VCONN_Sink);
                this.m_iCurrentMsgListIndex = 0;
                this.objTester.SetControllerConfiguration(ControllerConfigEnum.UUT_IsConsumer_SCC_DR_Swap);
                this.objTester.CfgCnt_Not_To_Send_Packet(5, MsgType.PS_RDY, VDM_CMD.NotSupported, false);
                int pDCInterMessageDelay = this.iPDCDelay;
                List<LSADC_Channel> lsadc_not_to_be_monitored_list = new List<LSADC_Channel>();
                ReturnStatus status = this.objTstrComm.SimulatePDContract(ControllerConfigEnum.UUT_IsConsumer_SCC, this.m_RpValue, null, new Configure_PDC(MsgType.Nothing), testObj.DisplayName, false, lsadc_not_to_be_monitored_list, true, pDCInterMessageDelay, 10, false, false, true, false, false, true, true);
                // This early return clears the 5-packet suppression itself before stopping the
                // service, since it skips the shared cleanup below.
                if (!status.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(status.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(status.GetError(), -1);
                    this.objTester.IsTesterCommEn = true;
                    this.objTester.ConfigNotToSendPkt(true, MsgType.Nothing, VDM_CMD.NotSupported, true);
                    this.objTester.CfgCnt_Not_To_Send_Packet(0, MsgType.Nothing, VDM_CMD.NotSupported, true);
                    this.objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
                    return false;
                }
                bool bInit = false;
                // Unlike E1, a false bInit leaves whatever result Validate_PR_Swap_Sequence
                // recorded, with no rewrite to INCOMPLETE.
                PDMessage sentMsg = this.Validate_PR_Swap_Sequence(testObj.TestResultObject, out bInit);
                if (bInit)
                {
                    this.Validate_TD_PD_CP_E2_PSSourceOffTimer_Timeout(testObj.TestResultObject, sentMsg.MsgInd);
                }
            }
            catch (Exception exception)
            {
                flag = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_CP_E2_PSSourceOffTimer_Timeout() " + ((exception == null) ? null : exception.ToString()), DebLogIdentifier.FAC_UD);
            }
            // Shared exit, which also runs after an exception. It re-enables tester communication
            // and clears the not-to-send setting. It then sets the count back to 0 with
            // MsgType.Nothing, so the PS_RDY suppression does not carry into later tests, and
            // stops the service.
            this.objTester.IsTesterCommEn = true;
            this.objTester.ConfigNotToSendPkt(true, MsgType.Nothing, VDM_CMD.NotSupported, true);
            this.objTester.CfgCnt_Not_To_Send_Packet(0, MsgType.Nothing, VDM_CMD.NotSupported, true);
            this.objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return flag;
        }

        /// <summary>
        /// Walks four steps from iPR_Swap_Resp. First the tester's GoodCRC for the DUT's PR_Swap
        /// response, then the next message, which must be PS_RDY, then the GoodCRC for that PS_RDY,
        /// then the next PS_RDY after it, searched with ValidateMsgSeq(PS_RDY, true). The final
        /// PS_RDY's start minus that GoodCRC's stop must be at most 0.41 s. For example, 0.390
        /// passes, while 0.450 fails and is reported through FormatTime in milliseconds.
        /// </summary>
        public void Validate_TD_PD_CP_E3_PS_RDY_Sent_Timely(PDTestResult testObj, int iPR_Swap_Resp)
        {
            try
            {
                List<PDMessage> getCCLineMsg = this.objTstrComm.m_StrmSrv.GetCCLineMsg;
                PDMessage msgPSRdyGoodCRC = null;
                PDMessage msgPSRdy = null;
                ValidateMsgSeq validate = null;
                int MsgIndex = 0;
                bool bDone = false;
                bool isTesterMsg = true;
                PDMessage msgAccept_GoodCRC = this.objHelperclass.VerifyGoodCRCresponse(getCCLineMsg, MsgType.PR_SWAP_RESPONSE, iPR_Swap_Resp, !isTesterMsg, out MsgIndex, out bDone, true);
                if (msgAccept_GoodCRC != null)
                {
                    testObj.MapPacketDetails(msgAccept_GoodCRC, testObj, null, false, "");
                    validate = new ValidateMsgSeq(MsgType.PR_SWAP_RESPONSE, !isTesterMsg);
                    msgPSRdy = this.objHelperclass.GetPDMsgResponseFromList(getCCLineMsg, msgAccept_GoodCRC.MsgInd, validate, out MsgIndex, true, true);
                    if (msgPSRdy != null)
                    {
                        testObj.MapPacketDetails(msgPSRdy, testObj, null, false, "");
                        if (msgPSRdy.msgType == MsgType.PS_RDY)
                        {
                            // msgAccept holds the GoodCRC returned for the PS_RDY, not an Accept;
                            // its stop time starts the measured interval.
                            PDMessage msgAccept = this.objHelperclass.VerifyGoodCRCresponse(getCCLineMsg, msgPSRdy.msgType, msgPSRdy.MsgInd, msgPSRdy.IsTesterMsg, out MsgIndex, out bDone, true);
                            if (msgAccept != null)
                            {
                                testObj.MapPacketDetails(msgAccept, testObj, null, false, "");
                                validate = new ValidateMsgSeq(MsgType.PS_RDY, isTesterMsg);
                                msgPSRdyGoodCRC = this.objHelperclass.GetPDMsgResponseFromList(getCCLineMsg, msgAccept.MsgInd, validate, out MsgIndex, true, true);
                                if (msgPSRdyGoodCRC != null)
                                {
                                    testObj.MapPacketDetails(msgPSRdyGoodCRC, testObj, null, false, "");
                                    // A message that is found but is not PS_RDY fails with the
                                    // same wording as finding nothing.
                                    if (msgPSRdyGoodCRC.msgType == MsgType.PS_RDY)
                                    {
                                        double psRdyDelay = msgPSRdyGoodCRC.dStartTime - msgAccept.dStopTime;
                                        // The limit is inclusive, so exactly 0.41 s still passes.
                                        if (psRdyDelay <= 0.41)
                                        {
                                            testObj.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                            string str = ModuleHelper.FormatTime(psRdyDelay, Units.milliseconds);
                                            testObj.UpdateTestDesc("DUT sent " + MsgType.PS_RDY.DeclaredName() + " at " + str, -1);
                                        }
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(TestResult.FAIL);
                                        testObj.UpdateTestDesc("DUT Failed to send PS_Ready", -1);
                                    }
                                }
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc("DUT failed to send PS_Ready", -1);
                                }
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("DUT failed to send Good CRC for PS_Ready", -1);
                            }
                        }
                    }
                    else
                    {
                        testObj.UpdateTestDesc("Tester Failed to send PS_Ready", -1);
                        testObj.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                }
            }
            catch (Exception exception)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Validate_TD_PD_CP_E3_PS_RDY_Sent_Timely() " + ((exception == null) ? null : exception.ToString()), DebLogIdentifier.FAC_UD);
            }
        }

        /// <summary>
        /// E3 waits through WaitFor(0x7d0, which is 2000), then sets the same three swap responses
        /// as E1. It configures no PS_RDY delay or suppression, so the validator measures the DUT's
        /// own PS_RDY timing.
        /// </summary>
        public bool TD_PD_CP_E3_PS_RDY_Sent_Timely(TestCaseDetails testObj)
        {
            bool flag = false;
            try
            {
                this.m_iCurrentMsgListIndex = 0;
                this.objTstrComm.WaitFor(0x7d0);
                this.objTester.SendDRSwap(DR_SWAP_ENUM.UUT_As_UFP);
                this.objTester.SendPRSwap(PR_SWAP_ENUM.UUT_As_Sink, false);
                this.objTester.SendVCONNSwap(VCONN_SWAP_ENUM.UUT_As_VCONN_Sink);
                int pDCInterMessageDelay = this.iPDCDelay;
                List<LSADC_Channel> lsadc_not_to_be_monitored_list = new List<LSADC_Channel>();
                ReturnStatus status = this.objTstrComm.SimulatePDContract(ControllerConfigEnum.UUT_IsConsumer_SCC, this.m_RpValue, null, new Configure_PDC(MsgType.Nothing), testObj.DisplayName, false, lsadc_not_to_be_monitored_list, true, pDCInterMessageDelay, 10, false, false, true, false, false, true, true);
                // This early return only needs Stop_Service, because this test changes no PS_RDY
                // tracking or suppression settings.
                if (!status.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(status.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(status.GetError(), -1);
                    this.objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
                    return false;
                }
                List<PDMessage> getCCLineMsg = this.objTstrComm.m_StrmSrv.GetCCLineMsg;
                bool bInit = false;
                // As in E2, a false bInit keeps the result that Validate_PR_Swap_Sequence
                // recorded.
                PDMessage sentMsg = this.Validate_PR_Swap_Sequence(testObj.TestResultObject, out bInit);
                if (bInit)
                {
                    this.Validate_TD_PD_CP_E3_PS_RDY_Sent_Timely(testObj.TestResultObject, sentMsg.MsgInd);
                }
            }
            catch (Exception exception)
            {
                flag = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_CP_E3_PS_RDY_Sent_Timely() " + ((exception == null) ? null : exception.ToString()), DebLogIdentifier.FAC_UD);
            }
            // Runs on the normal and exception paths; the early return above calls Stop_Service
            // itself.
            this.objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return flag;
        }

        public void Validate_TD_PD_CP_E4_SwapSourceStartTimer_Timeout(PDTestResult testObj, int iPR_Swap_Resp)
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }
    }
}
