/*
 * Drives a Fast Role Swap scenario against the device under test (DUT) and then grades the
 * captured CC line traffic. ExecuteTestcase builds a PD contract, sends Get_Source_Cap, masks the
 * tester's GoodCRC handling for the FRS exchange, starts FRS signalling and waits while messages
 * are captured. Its finally block undoes the masking and stops the service. ValidateTest then
 * counts the DUT's FR_Swap messages and checks what came after them: response time to a Hard_Reset
 * or Soft_Reset, VBUS timing after Error_Recovery, and the retry count. If there are too few
 * FR_Swap messages, it falls back to the VIF setting. Both methods read m_ObjComm and testObj,
 * which must be assigned before either runs.
 */
using AppFrameWork;
using NorveVo;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Windows;
using Flir.Atlas.Image;
using TestCaseHelper;
using Flir.Atlas.Image.Measurements;
using System.ComponentModel;
using System.Windows.Controls;

namespace USB_PDModule.PD3_Compliance_Tests
{
    class TD_PD_FRSISNK3_E2_FR_Swap_Not_Sent : ITestCase
    {
        /// <summary>
        /// Shared tester link: it provides objTester, the helper used for message matching, and the
        /// stream service whose GetCCLineMsg list holds the captured CC line messages that both
        /// ExecuteTestcase and ValidateTest search.
        /// </summary>
        PD_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test record whose TestResultObject receives every description and result. ValidateTest
        /// reads its current result to decide whether to grade at all.
        /// </summary>
        TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public PD_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Contains Provision to configure the Message collection for individual test cases in TD
        /// </summary>
        /// <returns> returns FwMsgGrp List</returns>
        public FwMsgGrp Configure()
        {
            // Returns a SEND group with no messages. The traffic this test needs is configured
            // inside ExecuteTestcase instead.
            FwMsgGrp list = new FwMsgGrp();
            try
            {
                list.cfgType = FwMsgCfgType.SEND;
            }
            catch (Exception exp)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "TD_PD_FRSISRC3_E1_Normal_Conditions-> " +
                     "Configure()" + exp);
            }
            return list;
        }


        /// <summary>
        /// Assigned from m_ObjComm.objTester at the start of ExecuteTestcase. The finally block
        /// uses it to undo the GoodCRC masking.
        /// </summary>
        PD_Controller objTester = null;
        /// <summary>
        /// Contains the procedure to EXECUTE a  Test Case
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            try
            {
                m_ObjComm.m_PrevMsgind = 0;
                objTester = m_ObjComm.objTester;
                objTester.SetSourceCapabilities(1, 5, 3, 0, 0, 0, 0);

                // Sink capability list with a single PowerProfile (5, 0.5, ...) whose
                // Fast_Role_Swap_USB_Type_C_Current is set to DEFAULT.
                List<PowerProfile> PDO_Sink = new List<PowerProfile>();
                PowerProfile Sink_PDO1 = new PowerProfile(5, 0.5, false, PowerSupplyType.LOAD_OR_INTERNAL,
                     0, ProgrammablePowerSupplyType.NA, 0);
                Sink_PDO1.Fast_Role_Swap_USB_Type_C_Current = FRSwap.DEFAULT;
                PDO_Sink.Add(Sink_PDO1);
                objTester.SetSinkCapabilities(PDO_Sink);

                // Only a successful contract leads to the FRS steps. Otherwise the result is set
                // to FAIL, and the finally block still cleans up.
                ReturnStatus retval = m_ObjComm.SimulatePDContract(
                   ControllerConfigEnum.CFG_C1E1,
                   RpValue.Rp_3_0A,
                   new Configure_PDC(MsgType.PSourceOn),
                   testObj.DisplayName,
                   true,
                   ModuleHelper.GetPort1ChannelConfiguration(),
                   true,
                   null
                   );
                if (retval.Status)
                {
                    // Queues Get_Source_Cap from tester to DUT and switches the controller to
                    // CFG_C3E3. It then waits 5000 plus the group's total transmit/receive time so
                    // the exchange finishes before the capture is searched.
                    FwMsgGrp getSourceCapGroup = ConfigureGetSourceCap();
                    getSourceCapGroup.cfgType = FwMsgCfgType.SEND;
                    m_ObjComm.objTester.ConfigGroupMsgs(getSourceCapGroup, FwMsgGroupCategory.TESTER_TO_DUT);
                    m_ObjComm.objTester.SetControllerConfiguration(ControllerConfigEnum.CFG_C3E3);

                    m_ObjComm.WaitFor(5000 + getSourceCapGroup.GetTotalTime_TxRx());
                    m_ObjComm.GetMsgCount(1);

                    // Looks on SOP for a Get_Sink_Cap followed by Sink_Capabilities in the
                    // captured messages. Either outcome only adds a description and never changes
                    // the result.
                    ValidateMsgSeq tester_GetSinkCap = new ValidateMsgSeq(
                             MsgType.Get_Sink_Cap, false);
                    ValidateMsgSeq DUT_Sink_Cap = new ValidateMsgSeq(
                         MsgType.Sink_Capabilities, true);

                    PDMessage pho = m_ObjComm.objHelper.Get_PDMessage(
                        m_ObjComm.m_StrmSrv.GetCCLineMsg,
                        DUT_Sink_Cap, SOP_TYPE.SOP, tester_GetSinkCap);
                    if (pho != null)
                    {
                        testObj.TestResultObject.UpdateTestDesc("DUT sent Get_Sink_Cap message");
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestDesc("DUT not sent Get_Sink_Cap message." +
                            "In Bring Up time DUT should send Get_Sink_Cap message");
                    }


                    //MAsking FRS AMS msg
                    objTester.Configure_FRS_AMS_GoodCRC(false, false, true);

                    // Together with the GoodCRC masking above, this disables tester messages from
                    // the AFTER_DUT_CLR_FRS_GOODCRC_MSG point onward. ValidateTest later expects
                    // repeated DUT FR_Swap messages followed by a reset or Error_Recovery.
                    objTester.ConfigureTesterDisableMessages(new List<SelvaDex.TesterDisableMessages>
                    {SelvaDex.TesterDisableMessages.AFTER_DUT_CLR_FRS_GOODCRC_MSG}, false);

                    // Starts the FRS signalling. The 15000 wait that follows is the capture window
                    // that ValidateTest grades.
                    objTester.FRS_Signal_Init();

                    m_ObjComm.WaitFor(15000);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testObj.TestResultObject.UpdateTestDesc("PD-Contract failed, verify setup and re-run.");
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "TD_PD_FRSISRC3_E1_Normal_Conditions-> " +
                    "ExecuteTestcase()" + exp);
            }
            finally
            {
                // Runs after a failed contract or an exception as well. It clears the GoodCRC
                // masking set earlier and stops the service for this test.
                objTester.Configure_FRS_AMS_GoodCRC(false, false, false);
                m_ObjComm.Stop_Service(testObj.DisplayName, true, testObj);
            }

            return retValue;
        }

        /// <summary>
        /// Contains Procedure to Validate a test case results
        /// </summary>
        /// <returns> Result </returns>
        public bool ValidateTest()
        {
            bool retValue = false;
            try
            {
                // Grading happens only when execution left the result at COMPLETE. A result
                // already set, such as FAIL from a failed contract, is kept, and the method
                // returns true without inspecting any messages.
                if (testCase.TestResultObject.TestResult != TestResult.COMPLETE)
                {
                    return true;
                }

                // j counts the DUT FR_Swap messages in the first run found. nextInd ends wherever
                // ValidateNextMessage last left it, and page is the message taken from that index.
                int nextInd = 0;
                int j = 0;
                PDMessage page = null;
                for (int i = 0; i < m_ObjComm.m_StrmSrv.GetCCLineMsg.Count; i++)
                {
                    // Finds the first FR_Swap not sent by the tester and counts it, then lets
                    // ValidateNextMessage step to each further FR_Swap. For example, DUT FR_Swap
                    // messages at 10, 12 and 14 give j = 3: one original and two retries. The
                    // break means only this first run is examined.
                    if (m_ObjComm.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.FR_Swap &&
                        m_ObjComm.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == false)
                    {
                        nextInd = i;
                        j++;
                        while (m_ObjComm.objHelper.ValidateNextMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg,
                               MsgType.FR_Swap, false, nextInd, out nextInd))
                        {
                            j++;
                        }

                        // A lone FR_Swap (j = 1) leaves page null, and so does an index at or past
                        // the end of the list.
                        if (j >= 2 && m_ObjComm.m_StrmSrv.GetCCLineMsg.Count > nextInd)
                            page = m_ObjComm.m_StrmSrv.GetCCLineMsg[nextInd];

                        break;
                    }

                }


                // With at least one retry, the message after the run chooses the check. Hard_Reset
                // or Soft_Reset is timed from the FR_Swap before it, Error_Recovery is judged by
                // VBUS timing, and any other message, or none, sets FAIL.
                if (j >= 2)
                {
                    if (page != null)
                    {
                        //Error Recovery 4.6.2.4 Minimal DUT 
                        if (page.msgType == MsgType.Hard_Reset)
                        {
                            ValidateMsgSeq msg_FR_Swap = new ValidateMsgSeq(
                                    MsgType.FR_Swap, false);

                            ValidateMsgSeq dutHardReset = new ValidateMsgSeq(
                                        MsgType.Hard_Reset, false,
                                        sopType: SOP_TYPE.SOP_HARD_RESET);
                            // Measures from the FR_Swap at nextInd - 1 to the DUT Hard_Reset,
                            // matched with SOP_HARD_RESET, against a 16.1 ms upper limit. The
                            // retry count is checked afterwards.
                            m_ObjComm.objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg,
                            msg_FR_Swap, dutHardReset, 16.1, -1, false, nextInd - 1, false);

                            RetryCountValidation(j, "FR_Swap");
                        }
                        //Error Recovery 4.6.2.6 Minimal DUT via Soft Reset.docx
                        else if (page.msgType == MsgType.Soft_Reset)
                        {
                            ValidateMsgSeq msg_FR_Swap = new ValidateMsgSeq(
                                 MsgType.FR_Swap, false);

                            ValidateMsgSeq msg_Soft_Reset = new ValidateMsgSeq(
                                        MsgType.Soft_Reset, false);

                            // Same 16.1 ms timing as the Hard_Reset branch, but the end message is
                            // a normal Soft_Reset.
                            m_ObjComm.objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg,
                                msg_FR_Swap, msg_Soft_Reset, 16.1, -1, false, nextInd - 1, false);
                            RetryCountValidation(j, "FR_Swap");
                        }
                        else if (page.msgType == MsgType.Error_Recovery)
                        {
                            // Takes the nearest FR_Swap at or before nextInd as the origin for
                            // VBUS timing; if none is found, the test fails. RetryCountValidation
                            // runs after ValidateVBUSDrop, so a PASS there can still be followed
                            // by a FAIL for a wrong retry count.
                            PDMessage FR_Swap = GetLastFRSwapMessage(nextInd);
                            if (FR_Swap != null)
                            {
                                ValidateVBUSDrop(FR_Swap);
                                RetryCountValidation(j, "FR_Swap");
                            }
                            else{
                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                RetryCountValidation(j, "FR_Swap");
                                testObj.TestResultObject.UpdateTestDesc("DUT failed to send Hard_Reset and no Error_Recovery");

                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            RetryCountValidation(j, "FR_Swap");
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send Hard_Reset and no Error_Recovery");
                        }

                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        RetryCountValidation(j, "FR_Swap");
                    }

                }
                else
                {
                    // Fewer than two FR_Swap messages: the VIF element
                    // FAST_ROLE_SWAP_SUPPORTED_AS_INITIAL_SINK decides the result. NO gives N_A;
                    // YES, or any other value including none, gives FAIL.
                    Status? frsSupportedAsSink = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(
                       USB_PD_Module_C2_Enums.FAST_ROLE_SWAP_SUPPORTED_AS_INITIAL_SINK);
                    if (frsSupportedAsSink == Status.NO)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.N_A);
                        testObj.TestResultObject.UpdateTestDesc("DUT unable to support for FR_Swap sequence and " +
                            "VIF parameter FR_SWAP_SUPPORTED_AS_INITIAL_SINK is NO");
                    }
                    else if (frsSupportedAsSink == Status.YES)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to initiate FR_Swap message and " +
                            "VIF parameter FR_SWAP_SUPPORTED_AS_INITIAL_SINK is YES");
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to initiate FR_Swap message and " +
                            "VIF parameter FR_SWAP_SUPPORTED_AS_INITIAL_SINK is not updated");
                    }
                }

            }
            catch (Exception exp)
            {
                // Any exception is logged and the method returns false. Results written before the
                // exception stay in place.
                retValue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "TD_PD_FRSISRC3_E1_Normal_Conditions-> " +
                    "ValidateTest()" + exp);
            }
            return retValue;
        }

        /// <summary>
        /// In RTC - Message chart take the last FR_Swap message before hard_reset or error recovery happens
        /// </summary>
        private PDMessage GetLastFRSwapMessage(int nextInd)
        {
            // Walks backward from nextInd to index 0 and returns the first FR_Swap it meets from
            // either side, or null. The i < Count test only guards the start: if nextInd is at or
            // past the end, nothing is read and null is returned. The i < 0 check is what ends the
            // backward walk.
            PDMessage retValue = null;

            for (int i = nextInd; i < m_ObjComm.m_StrmSrv.GetCCLineMsg.Count; i--)
            {
                if (i < 0)
                {
                    break;
                }
                if (m_ObjComm.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.FR_Swap)
                {
                    retValue = m_ObjComm.m_StrmSrv.GetCCLineMsg[i];
                    break;
                }
            }
            return retValue;
        }
        /// <summary>
        /// PD3.0 Comp KBD document section 7.7.6.1 page 177
        /// </summary>
        private void ValidateVBUSDrop(PDMessage finalFRSwapMsg)
        {

            // Logs the FR_Swap stop time that serves as the timing origin below.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "FRSwap message stop time:" +
                finalFRSwapMsg.dStopTime.ToString());
            // Asks the real-time data manager for the Vbus clock tick tied to the FR_Swap stop
            // time, passing 0.1 and 4.75 as given. A result of -1 means no tick was found, and the
            // test fails.
            long tick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)RTDSType.Vbus,
                                finalFRSwapMsg.dStopTime, 0.1, 4.75);

            if (tick > -1)
            {
               
                double time = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SEQ_LOG, "VBUS drop time:" +
              time.ToString());
                if (time > 0)
                {
                    // The difference is treated as seconds and scaled to ms. For example, a VBUS
                    // time of 2.0105 with a stop time of 2.0000 gives 10.5 ms, which is within
                    // 16.1, so PASS; 2.0200 gives 20 ms and FAIL. Both branches write the same
                    // description format.
                    double responseTime = time - finalFRSwapMsg.dStopTime;
                    double limitTime = responseTime * 1000;//msec

                    if (limitTime <= 16.1)
                    {
                        testObj.TestResultObject.UpdateTestDesc("DUT response time:(" + limitTime.ToString("#0.######") +
                        " mS),spec limit time interval is:[<= 16.1000000 mS]");
                        testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestDesc("DUT response time:(" + limitTime.ToString("#0.######") +
                        " mS),spec limit time interval is:[<= 16.1000000 mS]");
                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    // A zero or negative time from GetTimeForTicks is treated as no response.
                    testObj.TestResultObject.UpdateTestDesc("DUT not response within spec limit time interval:" +
                        "[<= 16.1000000 mS]");
                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                }

            }
            else
            {
                testObj.TestResultObject.UpdateTestDesc("DUT not response within spec " +
                    "limit time interval:[<= 16.1000000 mS]");
                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
        }

        /// <summary>
        /// retryCnt counts the original FR_Swap plus its retries, so the reported retry count is
        /// retryCnt - 1. Exactly 3 (two retries) only adds a description and leaves the result as
        /// the earlier check set it; any other value sets FAIL. For example, j = 2 reports [1] and
        /// fails, while the clamp turns zero or less into 1, which reports 0.
        /// </summary>
        private void RetryCountValidation(int retryCnt, string msg)
        {
            //Trap it got ret_limit 1
            if (retryCnt <= 0)
                retryCnt = 1;


            if (retryCnt == 3)
            {
                testObj.TestResultObject.UpdateTestDesc("Expected nRetryCount is 2" +
                    ".Obtained retry count is " + (retryCnt - 1).ToString());
            }
            else if (retryCnt > 3 || retryCnt < 3)
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testObj.TestResultObject.UpdateTestDesc("DUT failed to set nRetryCount of " +
                    msg + " Messages, " +
               "DUT retry count is: [" + (retryCnt - 1).ToString() + "]");
            }
        }

        /// <summary>
        /// Build the message group for Get_Source_Cap
        /// </summary>
        public FwMsgGrp ConfigureGetSourceCap()
        {
            FwMsgGrp list = new FwMsgGrp();
            try
            {
                list.cfgType = FwMsgCfgType.SEND;
                // Builds one Get_Source_Cap entry using FwMsgCfg(true, true) and UpdateHeader with
                // 2. On an exception the error is logged, and the group is returned holding
                // whatever was added. ExecuteTestcase sets cfgType to SEND again before sending
                // it.
                FwMsgCfg msgCfg_SourceCap = new FwMsgCfg(true, true);
                msgCfg_SourceCap.UpdateHeader(MsgType.Get_Source_Cap, 2);
                list.msgList.Add(msgCfg_SourceCap);
            }
            catch (Exception exp)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "TD_PD_FRSISNK3_E2_FR_Swap_Not_Sent-> " +
                     "ConfigureGetSourceCap()" + exp);
            }
            return list;
        }
    }
}
