/*
 * Runs USB PD compliance checks against a device under test: a link-layer Ping test, a dispatcher
 * for the source test cases E1 to E16, the E1 and E2 source checks, and a private helper that
 * programs a tester message sequence for E3. Each test first calls objTstrComm.SimulatePDContract
 * to bring the link to a contract. It then searches the CC-line capture in
 * objTstrComm.m_StrmSrv.GetCCLineMsg for the messages it grades, writes the verdict and
 * description into testObj.TestResultObject, and ends with objTstrComm.Stop_Service.
 * ExecuteSourcetests uses Get_Deterministic_sourceTestcasesCount only as a gate, sets one
 * controller configuration, and then walks ModuleHelper.TestCaseList in order, wrapping each
 * selected source test in start and end debug log calls. Tester message groups are built in a
 * fixed order: objTester.IsTesterCommEn is off while entries are assembled, back on before
 * ConfigGroupMsgs and TST_START, and the code waits GetTotalTime_TxRx before reading the capture.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using TestCaseHelper;
using static AppFrameWork.Host;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        #region Protocol Testcases

        /// <summary>
        /// -- e6 - Individual Ping message transmission -mAssert time (No CTeq spec)
        /// Page No:287
        /// Send Ping Message
        /// Pass Criteria:
        /// Ping message sent
        /// DUT Sends Goodcrc response for Ping message
        /// 
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TD_PD_LL_E6_Ping(TestCaseDetails testObj)
        {
            // The retry count passed to SimulatePDContract comes from iPDCDelay, as in the other
            // tests in this file.
            int lRetryCout = iPDCDelay;
            // Nothing in this method sets this flag to true, so it returns false on every path;
            // the verdict has to be read from testObj.TestResultObject.
            bool isRetVal = false;
            try
            {
                // Brings up a contract with TD_PD_Power_Role_Swap_1 and the configured m_RpValue.
                // Its Status is only checked after the Ping burst has been sent and waited on, so
                // the burst still runs, and costs its full time, when contract setup did not
                // succeed.
                ReturnStatus SourceReadyRes = objTstrComm.SimulatePDContract(ControllerConfigEnum.TD_PD_Power_Role_Swap_1,
                   m_RpValue, null, new Configure_PDC(MsgType.GET_SOURCE_CAP), testObj.DisplayName,
                   false, null, true, lRetryCout, 8, false, false, true, false, false,
                   true, true);
                // Tester communication stays off while the Ping group is assembled and is switched
                // back on just before the group is configured and started.
                objTester.IsTesterCommEn = false;
                FwMsgGrp lFwMsgGrp = new FwMsgGrp();
                lFwMsgGrp.cfgType = FwMsgCfgType.Seq;
                // The number of queued entries, LSADC_FPGA_SUB_SAMPLE, is also the number of Pings
                // the verification loop below expects to find, so both loops must use the same
                // count.
                for (int i = 0; i < LSADC_FPGA_SUB_SAMPLE; i++)
                {
                    FwMsgCfg lFwMsgCfg = new FwMsgCfg();
                    // Every entry gets the same Ping header from UpdateHeader, with both the
                    // receive-expect and transmit timers set to 100.
                    lFwMsgCfg.UpdateHeader(MsgType.Ping, 1, 0);
                    lFwMsgCfg.RxExpTimer = 100;
                    lFwMsgCfg.TxTimer = 100;

                    lFwMsgGrp.msgList.Add(lFwMsgCfg);
                }
                objTester.IsTesterCommEn = true;
                // The group must be configured before TST_START. Its total Tx/Rx time is then used
                // as the wait, so that every Ping and its answer are in the capture before it is
                // searched.
                objTester.ConfigGroupMsgs(lFwMsgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.TST_START);
                int lPktSklTime = lFwMsgGrp.GetTotalTime_TxRx();

                objTstrComm.WaitFor(lPktSklTime);

                //Verify Received message count
                objTstrComm.VerifyChangeInMsgCount(2, 250, 7);
                // Grading runs only if the contract came up. Otherwise, the contract step's own
                // result and error text are reported instead.
                if (SourceReadyRes.Status)
                {
                    // pLooseMsgDetected is the capture index where the next Ping search starts. It
                    // begins at 0 and moves past each Ping found, so no Ping is counted twice.
                    int pLooseMsgDetected = 0;
                    int delTaktTime = 0;
                    bool isSetValid = false;
                    int countMsg = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    PDMessage goodCRCPDMsg = null;
                    PDMessage txMsg = null;

                    // One SOP Ping validator is built once and reused for every search in the
                    // loop.
                    ValidateMsgSeq _GoodCRCV12_PasssPingSOP = new ValidateMsgSeq(MsgType.Ping, true, 0,
                        SOP_TYPE.SOP, 0, MsgTypeSec.UnKnown);

                    // GoodCRCReceived counts Pings found in the capture, and goodCRCTransmitted
                    // counts those that got a GoodCRC back. The second only increments inside the
                    // found branch, so it can never exceed the first.
                    int GoodCRCReceived = 0, goodCRCTransmitted = 0;
                    for (int i = 0; i < LSADC_FPGA_SUB_SAMPLE; i++)
                    {
                        // Searches from pLooseMsgDetected. When nothing is found, the start index
                        // is left unchanged, so the next pass searches the same range again.
                        goodCRCPDMsg = objHelperclass.GetPDMsgFromList(objTstrComm.m_StrmSrv.GetCCLineMsg, _GoodCRCV12_PasssPingSOP, pLooseMsgDetected);
                        if (goodCRCPDMsg != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(goodCRCPDMsg, testObj.TestResultObject);

                            GoodCRCReceived++;
                            // Moves past this Ping: a Ping at capture index 12 makes the next
                            // search start at 13.
                            pLooseMsgDetected = goodCRCPDMsg.MsgInd + 1;
                            // Looks for the GoodCRC answering this Ping by its type, capture index
                            // and origin. Only whether a message came back is used here; the
                            // timing and validity outputs are ignored.
                            txMsg = objHelperclass.VerifyGoodCRCresponse(objTstrComm.m_StrmSrv.GetCCLineMsg, goodCRCPDMsg.msgType, goodCRCPDMsg.MsgInd,
                                goodCRCPDMsg.IsTesterMsg, out delTaktTime, out isSetValid, true);

                            if (txMsg != null)
                                goodCRCTransmitted++;
                        }
                    }

                    // Every branch compares against the number of Pings queued. With 4 queued: 4
                    // found and 4 answered passes; 3 found is Failed as a tester-side send
                    // problem, whatever the answers; 4 found and 3 answered is DutFailed. Because
                    // answers never exceed Pings found, these three cases cover every outcome.
                    int msgRcvvalue = LSADC_FPGA_SUB_SAMPLE;
                    if (GoodCRCReceived == msgRcvvalue && goodCRCTransmitted == msgRcvvalue)
                        testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                    else if (GoodCRCReceived < msgRcvvalue)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send ping packets");
                    }
                    else if (GoodCRCReceived > goodCRCTransmitted)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.DutFailed);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to send goodCRC for ping packets");
                    }
                }
                else
                {
                    // Reports the contract step's own verdict and error text, since no Ping
                    // grading was possible.
                    testObj.TestResultObject.UpdateTestResult(SourceReadyRes.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(SourceReadyRes.GetError());

                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the method name. Stop_Service below still runs,
                // because it follows the catch rather than sitting inside the try.
                isRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GeneralException, "DeterministicTestEngine->TD_PD_LL_E6_Ping() " + ex);

            }
            // Stops the capture service for this test after both normal completion and a caught
            // exception.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return isRetVal;
        }

        #endregion

        /// <summary>
        /// Runs the selected source tests in the order they appear in ModuleHelper.TestCaseList,
        /// not in E-number order. The separate if blocks act as one switch, because each entry
        /// carries a single TestCaseEnum. The returned flag is never set true, and an exception
        /// thrown by one test ends the rest of the run after it is logged.
        /// </summary>
        public bool ExecuteSourcetests()
        {
            bool isRetVal = false;
            try
            {
                List<ConfigTestSelection> SourceTCList = null;
                // The out list is created before the helper's try block, so it is never null here.
                // It is non-empty exactly when some selected entry is one of TD_PD_SRC_E1 to
                // TD_PD_SRC_E16; only that emptiness is used below.
                Get_Deterministic_sourceTestcasesCount(out SourceTCList);
                if (SourceTCList.Count > 0)
                {
                    // HIGH_VBUS_COLLECTION is sent once per run, before the first source test, and
                    // only when at least one source test is selected.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.HIGH_VBUS_COLLECTION);
                    {
                        // Iterates the full test list rather than SourceTCList, re-checking
                        // IsSelected and the enum for each entry, so non-source entries are
                        // skipped here.
                        for (int tcCount = 0; tcCount < ModuleHelper.TestCaseList.Count; tcCount++)
                        {
                            TestCaseDetails td_tested_TC = ModuleHelper.TestCaseList[tcCount];
                            if (td_tested_TC.IsSelected)
                            {

                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E1)
                                {
                                    // The DebugLogging calls with true before and false after,
                                    // each carrying the current time, give each test a timestamped
                                    // start and end in the debug log. The test's own return value
                                    // is discarded.
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E1_Source_Capabilities_sent_timely(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }

                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E2)
                                {
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E2_Source_Capabilities_Fields_Checks(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }
                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E3)
                                {
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E3_SourceCapabilityTimer_Timeout(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }
                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E4)
                                {
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E4_SenderResponseTimer_Deadline_Request(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }

                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E5)
                                {
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E5_SenderResponseTimer_Timeout_Request(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }
                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E6)
                                {
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E6_PSHardResetTimer_Timeout(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }

                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E7)
                                {
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E7_Accept_sent_timely(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }
                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E8)
                                {
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E8_Accept_Fields_Checks(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }

                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E9)
                                {
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E9_PS_RDY_sent_timely(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }
                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E10)
                                {
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E10_PS_RDY_Fields_Checks(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }

                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E11)
                                {
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E11_Accept_Requests_can_be_met(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }
                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E12)
                                {
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E12_Reject_Requests_cannot_be_met(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }

                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E13)
                                {
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E13_Reject_Request_Invalid_Object_Position(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }
                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E14)
                                {
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E14_Atomic_Message_Sequence(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }

                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E15)
                                {
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E15_Give_Source_Cap(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }
                                if (td_tested_TC.TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E16)
                                {
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, true, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                    TD_PD_SRC_E16_PDO_Transition(td_tested_TC);
                                    objTstrComm.DebugLogging(td_tested_TC.DisplayName, false, DateTime.Now.ToLongTimeString(), td_tested_TC);
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                isRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GeneralException, "DeterministicTestEngine->ExecuteSourcetests() " + ex);
            }
            return isRetVal;
        }

        /// <summary>
        /// Builds a ConfigTestSelection, marked true, for selected source test entries E1 to E16.
        /// The out list is assigned before the try, so callers always receive a list, left as it
        /// stood if an exception is thrown and logged. curTC is declared outside the loop and is
        /// not reset per entry, so nothing is added until the first selected source test has been
        /// seen.
        /// </summary>
        public void Get_Deterministic_sourceTestcasesCount(out List<ConfigTestSelection> bSlctlst)
        {
            bSlctlst = new List<ConfigTestSelection>();
            try
            {
                List<TestCaseDetails> CurrTestList = ModuleHelper.TestCaseList;
                ConfigTestSelection curTC = null;
                for (int i = 0; i < CurrTestList.Count; i++)
                {
                    // Only selected entries are examined; each following if matches one enum value
                    // and creates the corresponding selection.
                    if (CurrTestList[i].IsSelected)
                    {
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E1)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E1, true);
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E2)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E2, true);
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E3)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E3, true);
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E4)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E4, true);
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E5)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E5, true);
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E6)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E6, true);
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E7)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E7, true);
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E8)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E8, true);
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E9)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E9, true);
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E10)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E10, true);
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E11)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E11, true);
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E12)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E12, true);
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E13)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E13, true);
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E14)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E14, true);
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E15)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E15, true);
                        if (CurrTestList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_SRC_E16)
                            curTC = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SRC_E16, true);
                        if(curTC != null)
                            bSlctlst.Add(curTC);
                    }
                }

            }

            catch (Exception ex)
            {

                // Logs the exception. The list keeps whatever entries were added before the
                // failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GeneralException, "ComplianceFactoryRev3-> Get_Deterministic_sourceTestcasesCount()" + ex);
            }
        }

        #region Src

        /// <summary>
        ///  TD.PD.SRC.E1 - Source_Capabilities Sent Timely
        ///  Start Test Case
        ///  Wait for USB PD Power Supply Discovery
        ///  As initiated by the DUT, the response to the power supply discovery
        ///  sequence should be within 250 ms of either being attached to a source
        ///  or 250 ms after the CC lines are stable(during EMI) .Prior to the
        ///  processing the request , within 250 ms of Reset a Source should First send
        ///  the Source_Capabilities message
        ///  
        /// Expected Result:
        ///  Source should First send the Source_Capabilities message with in 250 ms of
        ///  reset .
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TD_PD_SRC_E1_Source_Capabilities_sent_timely(TestCaseDetails testObj)
        {
            // The protocol capture index is recorded before the try, so it is set even if contract
            // setup throws.
            testObj.TestResultObject.ProtCaptureIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();
            bool isRetVal = false;
            try
            {
                int lRetryCout = iPDCDelay;
                // VBUS_POST_DEBOUNCE is sampled during contract setup, and that is what gives the
                // backward VBUS search below data to work on.
                List<LSADC_Channel> LSADCSequencer = new List<LSADC_Channel>();
                LSADCSequencer.Add(LSADC_Channel.VBUS_POST_DEBOUNCE);
                // Unlike E2, which uses m_RpValue, this test always uses SetRp3p0_22k when
                // simulating the contract.
                ReturnStatus SourceReadyRes = objTstrComm.SimulatePDContract(ControllerConfigEnum.TD_PD_Power_Role_Swap_0,
               RpValue.SetRp3p0_22k, null, new Configure_PDC(MsgType.GET_SOURCE_CAP), testObj.DisplayName,
                   false, LSADCSequencer, true, lRetryCout, 10, false, false, true, false, false, true, true);
                if (SourceReadyRes.Status)
                {

                    List<PDMessage> CCLinePDMsgs = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    ValidateMsgSeq _validateMsg = new ValidateMsgSeq(MsgType.SOURCE_CAP, false, 0,
                        SOP_TYPE.SOP, 0, MsgTypeSec.UnKnown);
                    // Takes the first SOP Source_Capabilities found searching from capture index
                    // 0, so the timing is measured on the earliest one the DUT sent.
                    var RecievedPDMsgs = objHelperclass.GetPDMsgFromList(CCLinePDMsgs, _validateMsg, 0, true);
                    if (RecievedPDMsgs != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(RecievedPDMsgs, testObj.TestResultObject);
                        // Called with the message start time before the tick lookup that needs
                        // VBUS samples from just before that time.
                        FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(RecievedPDMsgs.dStartTime);
                        // Searches the VBUS channel backward from the Source_Capabilities start,
                        // over a span of tFirstSourceCap_Max plus 0.05, for the tick tied to the
                        // vSafe5V_Min level. A result of -1 means no such tick in that span and is
                        // reported below as a capture problem.
                        long tIndex = FWAppObj.FWHost.RTDataManager.GetClockTickForValue_InReverse((int)LSADC_Channel.VBUS_POST_DEBOUNCE,
                            RecievedPDMsgs.dStartTime,
                            PDSpecLimits.tFirstSourceCap_Max + 0.05, PDSpecLimits.vSafe5V_Min, false);
                        if (tIndex != -1)
                        {
                            // Converts the found tick to a time on the same clock as the message's
                            // dStartTime.
                            double tmV = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tIndex);
                            double timeElapsedMsec = RecievedPDMsgs.dStartTime - tmV;

                            // The difference is in seconds, so it is scaled to milliseconds: a
                            // message at 1.300 and VBUS reaching the level at 1.120 give 0.180,
                            // which becomes 180 ms.
                            timeElapsedMsec = timeElapsedMsec * 1000;
                            // The 250 ms limit is strict and written inline: 180 ms passes, while
                            // exactly 250 ms or 280 ms is DutFailed, with the measured value
                            // placed in the description.
                            if (timeElapsedMsec < 250)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.DutFailed);
                                testObj.TestResultObject.UpdateTestDesc("DUT failed to initiate first source cap within 250ms. Obtained time difference is " + timeElapsedMsec.ToString() + "ms");

                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("Tester failed to capture Vbus signal. Please rerun the test case.");
                        }
                    }
                    else
                    {
                        // A missing Source_Capabilities is reported as Failed, a setup or capture
                        // issue, rather than as a DUT failure.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testObj.TestResultObject.UpdateTestDesc("Could not find Source cap Message, Please verify setup and re-run");

                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(SourceReadyRes.PDCtestRes);
                    string genricError = SourceReadyRes.GetError();
                    // An empty error from contract setup is replaced with ERR_PDC_OutOfBlue, so
                    // the description is never blank.
                    if (genricError == "")
                        genricError = ERR_PDC_OutOfBlue;
                    testObj.TestResultObject.UpdateTestDesc(genricError);

                }
            }
            catch (Exception ex)
            {
                // Logged only; Stop_Service runs after the catch, so the service is stopped either
                // way.
                isRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GeneralException, "DeterministicTestEngine->TD_PD_SRC_E1_Source_Capabilities_sent_timely() " + ex);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return isRetVal;
        }

        /// <summary>
        ///  TD.PD.SRC.E2 - Source_Capabilities Fields Checks
        ///  Start Test Case
        ///  Wait for USB PD Power Supply Discovery
        ///  Check outgoing Source Capabilities message
        ///  Expected Result
        ///  The Specification Revision field shall be 01b(Rev 2.0).
        ///  The Port as a Source Capabilities field shall indicate a fixed power Supply( PDO#1).
        ///   The voltage for the first PDO shall be 5V.
        ///  Reserved fields in PDO#1 shall be 0.
        ///  Following PDO's (2 to N)shall be in increasing order of voltage.
        ///  All Reserved=0
        ///  Divide the expected response of 5000mV by 50mV and convert the result to binary.
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TD_PD_SRC_E2_Source_Capabilities_Fields_Checks(TestCaseDetails testObj)
        {
            // The capture index is set before the try, as in E1, so it is recorded even when setup
            // throws.
            testObj.TestResultObject.ProtCaptureIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();
            bool isRetVal = false;
            try
            {
                int lRetryCout = iPDCDelay;
                List<LSADC_Channel> LSADCSequencer = new List<LSADC_Channel>();
                LSADCSequencer.Add(LSADC_Channel.VBUS_POST_DEBOUNCE);
                // Uses the same contract setup and VBUS sampling as E1, but with the configured
                // m_RpValue instead of a fixed Rp.
                ReturnStatus SourceReadyRes = objTstrComm.SimulatePDContract(ControllerConfigEnum.TD_PD_Power_Role_Swap_0,
               m_RpValue, null, new Configure_PDC(MsgType.GET_SOURCE_CAP), testObj.DisplayName,
                   false, LSADCSequencer, true, lRetryCout, 10, false, false, true, false, false, true, true);
                if (SourceReadyRes.Status)
                {

                    List<PDMessage> CCLinePDMsgs = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    ValidateMsgSeq _validateMsg = new ValidateMsgSeq(MsgType.SOURCE_CAP, false, 0,
                        SOP_TYPE.SOP, 0, MsgTypeSec.UnKnown);
                    // Gets the SOP Source_Capabilities from index 0. Its Header and PdoList supply
                    // every field checked below.
                    var RecievedPDMsgs = objHelperclass.Get_PDMessage(CCLinePDMsgs, _validateMsg, SOP_TYPE.SOP, null, 0);
                    if (RecievedPDMsgs != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(RecievedPDMsgs, testObj.TestResultObject);
                        // Decodes the message header so that the Specification Revision field can
                        // be read from it.
                        PDOData PdoData = UsbPDHelper.GetHeaderDetails(RecievedPDMsgs.Header, RecievedPDMsgs.sopType, RecievedPDMsgs.msgType);
                        PDOElement pdoSpecRev = PdoData.GetPDOElement(PDOEnum.SpecRev, "");
                        // A decoded revision of 2 ends the test as Passed and returns true at
                        // once, skipping the header and PDO checks below. The finally block still
                        // stops the service on this return.
                        if ((int)pdoSpecRev.DecValue == 2)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                            testObj.TestResultObject.UpdateTestDesc("The Specification Revision field is 10b(Rev 3.0)");
                            return true;
                        }

                        // Runs the shared header check for a Source message on Port1. The received
                        // PdoList count is passed in as the expected number of data objects.
                        objHelperclass.Validate_MsgHeader_Rev2_Deterministic(testObj.TestResultObject,
                            RecievedPDMsgs, RecievedPDMsgs.PdoList.Count, 0, Port_Power_Role.Source,
                            PD_PORT_Type.Port1, true, false);
                        
                        List<PDOData> dutPdoList = RecievedPDMsgs.PdoList;
                        // The checks below only ever write DutFailed results; none of them writes
                        // Passed.
                        if (dutPdoList.Count > 0)
                        {

                            // PDO#1 must have supply type parameter 0 and a decoded fixed voltage
                            // of exactly 5; each mismatch writes its own DutFailed description.
                            PDOElement pdoEleme = dutPdoList[0].GetPDOElement(PDOEnum.SupplyType,"");
                            PDOElement pdoVoltage = dutPdoList[0].GetPDOElement(PDOEnum.FixedPDOVoltage, "");
                            if (pdoEleme.ParamValue != 0)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.DutFailed);
                                testObj.TestResultObject.UpdateTestDesc("First PDO is not Fixed power Supply");
                                isRetVal = false;
                            }

                            if (pdoVoltage.DecValue != 5)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.DutFailed);
                                testObj.TestResultObject.UpdateTestDesc("First PDO is not 5V");
                                isRetVal = false;
                            }

                            // The header is decoded again to pick the reserved-bit mask for PDO#1.
                            // Mask 7 tests raw bits 22 to 24; mask 3, used when the revision
                            // parameter is 2, tests only bits 22 and 23.
                            PDOData PdoData1 = UsbPDHelper.GetHeaderDetails(RecievedPDMsgs.Header, RecievedPDMsgs.sopType, RecievedPDMsgs.msgType);
                            PDOElement pdoSpecRevision = PdoData1.GetPDOElement(PDOEnum.SpecRev, "");
                            int maskVal = 7;
                            if (pdoSpecRevision.ParamValue == 2)
                                maskVal = 3;

                            // For example, raw 0x00C00000 shifts to 3, which is non-zero under
                            // either mask and fails. Raw 0x01000000 shifts to 4, which fails under
                            // mask 7 but passes under mask 3.
                            if (((dutPdoList[0].PdoRawData >> 22) & maskVal) != 0)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.DutFailed);
                                testObj.TestResultObject.UpdateTestDesc("Invalid First PDO. Reserved bits are not zero");
                                isRetVal = false;
                            }


                            // Supply types must not decrease along the list. pdoEleme2 holds the
                            // last accepted type and is not advanced on a failure, so types 0, 2,
                            // 1, 1 fail at PDO index 2 and again at index 3.
                            PDOElement pdoEleme2 = pdoEleme;
                            for (int pdoIndex = 1; pdoIndex < dutPdoList.Count; pdoIndex++)
                            {
                                PDOElement curPdo = dutPdoList[pdoIndex].GetPDOElement(PDOEnum.SupplyType,"");
                                if (curPdo.ParamValue < pdoEleme2.ParamValue)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.DutFailed);
                                    testObj.TestResultObject.UpdateTestDesc("DUT Failed to set increasing order(PDO's)");
                                    isRetVal = false;
                                }
                                else { pdoEleme2 = curPdo; }

                                // Later PDOs with supply type 0 always get the two-bit reserved
                                // check with mask 3, whatever mask was chosen for PDO#1.
                                if (curPdo.ParamValue == 0)
                                {
                                    if (((dutPdoList[pdoIndex].PdoRawData >> 22) & 3) != 0)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.DutFailed);
                                        testObj.TestResultObject.UpdateTestDesc("Invalid PDO#" + pdoIndex + ". Reserved bits are not zero");
                                    }
                                }                               
                            }
                            // This second pass checks voltage order separately for each supply
                            // type. Type 0 compares FixedPDOVoltage; types 1 and 2 compare
                            // MaxVoltage; each has its own running baseline. PDOs of any other
                            // type are not compared.
                            pdoVoltage = pdoEleme;
                            PDOElement pdoBatteryMinVoltage = pdoEleme;
                            PDOElement pdoFixedMaxVoltage = pdoEleme;
                            for (int pdoindex = 1; pdoindex < dutPdoList.Count; pdoindex++)
                            {
                                PDOData pdo_data = dutPdoList[pdoindex];
                                PDOElement curPdoEle = null;
                                PDOElement curPdoElevol = null;
                                UsbPDHelper.TryGetHeaderMsgElement(pdo_data, PDOEnum.SupplyType, out curPdoEle);
                                // The out element is dereferenced right after
                                // TryGetHeaderMsgElement without checking the call's result. An
                                // element missing here would throw, and the catch below would log
                                // it.
                                if (curPdoEle.ParamValue == 0)
                                {
                                    UsbPDHelper.TryGetHeaderMsgElement(pdo_data, PDOEnum.FixedPDOVoltage, out curPdoElevol);
                                    // A voltage below the baseline fails and leaves the baseline
                                    // in place. Once the baseline is 15, fixed voltages 9 and then
                                    // 12 both fail, because 12 is still below 15.
                                    if (curPdoElevol.DecValue < pdoVoltage.DecValue)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.DutFailed);
                                        testObj.TestResultObject.UpdateTestDesc("DUT Failed to Increase " + curPdoEle?.ToString() + " Voltage order(Lowest -Highest)");
                                        isRetVal = false;
                                    }
                                    else
                                        pdoVoltage = curPdoElevol;

                                }
                                if (curPdoEle.ParamValue == 1)
                                {
                                    // Type 1 PDOs are ordered by MaxVoltage against
                                    // pdoBatteryMinVoltage, which is kept apart from the type 0
                                    // and type 2 baselines.
                                    UsbPDHelper.TryGetHeaderMsgElement(pdo_data, PDOEnum.MaxVoltage, out curPdoElevol);
                                    if (curPdoElevol.DecValue < pdoBatteryMinVoltage.DecValue)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.DutFailed);
                                        testObj.TestResultObject.UpdateTestDesc("DUT Failed to Increase " + curPdoEle?.ToString() + " Voltage order(Lowest -Highest)");
                                        isRetVal = false;
                                    }
                                    else
                                        pdoBatteryMinVoltage = curPdoElevol;
                                }
                                if (curPdoEle.ParamValue == 2)
                                {
                                    // Type 2 PDOs are ordered by MaxVoltage against their own
                                    // baseline, pdoFixedMaxVoltage.
                                    UsbPDHelper.TryGetHeaderMsgElement(pdo_data, PDOEnum.MaxVoltage, out curPdoElevol);
                                    if (curPdoElevol.DecValue < pdoFixedMaxVoltage.DecValue)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.DutFailed);
                                        testObj.TestResultObject.UpdateTestDesc("DUT Failed to Increase " + curPdoEle?.ToString() + " Voltage order(Lowest -Highest)");
                                        isRetVal = false;
                                    }
                                    else
                                        pdoFixedMaxVoltage = curPdoElevol;
                                }
                            }
                        }

                        else
                        {

                            // An empty PdoList is graded as DutFailed rather than as a setup
                            // failure, with a hint to confirm it against the capture.
                            testObj.TestResultObject.UpdateTestResult(TestResult.DutFailed);
                            testObj.TestResultObject.UpdateTestDesc("Found incomplete message details. Please verify the capture and confirm the failure");
                            isRetVal = false;
                        }

                    }
                    else
                    {
                        // A missing Source_Capabilities is treated as a setup issue (Failed),
                        // matching E1.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testObj.TestResultObject.UpdateTestDesc("Could not find Source cap Message, Please verify setup and re-run if needed");

                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(SourceReadyRes.PDCtestRes);
                    string genricError = SourceReadyRes.GetError();
                    // As in E1, a blank error from contract setup is replaced with
                    // ERR_PDC_OutOfBlue.
                    if (genricError == "")
                        genricError = ERR_PDC_OutOfBlue;
                    testObj.TestResultObject.UpdateTestDesc(genricError);
                }
            }
            catch (Exception ex)
            {
                isRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GeneralException, "DeterministicTestEngine->TD_PD_SRC_E2_Source_Capabilities_Fields_Checks() " + ex);
            }
            finally
            {
                // Placed in finally, so the service stops even on the early return for revision 2.
                objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            }
            return isRetVal;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Set the Ctrler to the state of having DUT connected 
        /// and does'nt sends the chirps
        /// </summary>
        private FwMsgGrp Config_TD_SRC_E3()
        {
            // Builds, sends and waits on a four-entry tester sequence, then resets the tester. It
            // returns the group that was sent, or an empty group if an exception occurred while
            // building or sending it.
            objTester.IsTesterCommEn = false;
            FwMsgGrp fObj = new FwMsgGrp();
            try
            {
                // CURRENT_MEAS_COLLECTION is issued with communication on. Communication is then
                // switched off before the calls whose m_databuffer_PDC contents are copied into
                // sequence entries.
                objTester.IsTesterCommEn = true;
                objTester.SetControllerConfiguration(ControllerConfigEnum.CURRENT_MEAS_COLLECTION);
                objTester.IsTesterCommEn = false;

                fObj.cfgType = FwMsgCfgType.Seq;
                FwMsgCfg FFEnableMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                // The sequence opens with TST_SENSE_DISABLE and closes with TST_SENSE_EN, both
                // built by Get_Non_Pd_MsgCfg_Buffer with 500.
                fObj.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.TST_SENSE_DISABLE, 500));
                FFEnableMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The bytes for the second entry are read from m_databuffer_PDC right after this
                // call, so nothing may change that buffer between the two lines.
                objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_VBUS_THRES_COP);

                FFEnableMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);

                fObj.msgList.Add(FFEnableMsg);
                
                FFEnableMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Same pattern for the third entry: the disable list GOODCRC, ATTACH and
                // PARTNER_NACK, passed with false, is read back from m_databuffer_PDC straight
                // into the entry.
                objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages>(){ TesterDisableMessages.GOODCRC,
                        TesterDisableMessages.ATTACH,TesterDisableMessages.PARTNER_NACK}, false);
                FFEnableMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);

                fObj.msgList.Add(FFEnableMsg);
                fObj.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.TST_SENSE_EN, 500));

                // Communication is restored before the group is configured and started. The method
                // then waits the group's total Tx/Rx time and checks the change in message count.
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(fObj);
                objTester.SetControllerConfiguration(ControllerConfigEnum.TST_START);
                objTstrComm.WaitFor(fObj.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 30, 1);
            }
            catch (Exception ex)
            {
                // On an exception, communication is switched back on and the partly built group is
                // discarded, so the caller receives an empty group.
                objTester.IsTesterCommEn = true;
                fObj = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GeneralException, "DeterministicTestEngine->Config_TD_SRC_E3()" + ex);
            }

            //Need to Reset the DUT State   
            objTester.IsTesterCommEn = true;
            // The hardware and USB resets run after both success and failure, in this order. They
            // are followed by ConfigureTesterDisableMessages with an empty list and true.
            objTester.SetControllerConfiguration(ControllerConfigEnum.TST_HW_RESET);
            objTester.SetControllerConfiguration(ControllerConfigEnum.USB_RESET);
            objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages>(), true);
            return fObj;
        }
        #endregion
    }
}
