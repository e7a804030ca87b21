/*
 * Runs a USB PD fast role swap compliance check and grades how the DUT sends and retries its
 * Accept. ExecuteTestcase sets the tester's data role by DUT type, sets one sink capability with
 * FRS current, simulates a PD contract, and requests Get_Sink_Cap through SendGetSinkCapMessage
 * and ConfigureGetSinkCap. It then sets FRS GoodCRC handling, switches external power, and reads
 * FR swap timing markers. ValidateTest proceeds only when the result is COMPLETED. It walks the
 * captured CC line messages for Sink_FR_Swap, GoodCRC and Accept, counts repeated Accepts, and
 * checks Hard_Reset timing and the retry count. Both methods read m_ObjComm and testObj, so these
 * must be set before either method is called.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using BeltaRex;

namespace USB_PDModule.PD3_Compliance_Tests
{
    /// <summary>
    /// ExecuteTestcase and ValidateTest use testCase and ObjComm without null checks, so both
    /// properties must be assigned before either method runs.
    /// </summary>
    public class TD_PD_FRSISRC3_E3_Accept_Not_Sent : ITestCase
    {
        /// <summary>
        /// Supplies the tester (objTester), the captured message streams (m_StrmSrv), the parsing
        /// helper (objHelper), WaitFor delays, contract simulation and Stop_Service.
        /// </summary>
        private PD_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Holds the same tester as m_ObjComm.objTester, but is assigned only after the sink
        /// capabilities are set; the power-failure step uses it.
        /// </summary>
        private PD_Controller objTester = null;
        #region ITestCase Members
        /// <summary>
        /// Backs testCase; every verdict and description in this class is written through its
        /// TestResultObject.
        /// </summary>
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {                
                testObj = value;
            }
        }
        public PD_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        /// <summary>
        /// Adds no messages, so the returned FwMsgGrp is empty and sets up no tester messages.
        /// </summary>
        public FwMsgGrp Configure()
        {
            /*
             * Custom function define the tester configurations
             */
            FwMsgGrp objFwMsgJD = new FwMsgGrp();
            try
            {
               

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_PD_FRSISRC3_E1_Normal_Conditions-> Configure()" + ex, DebLogIdentifier.Functional);
            } 
            return objFwMsgJD;
        }
        /// <summary>
        /// Main test funtion.
        /// </summary>
        /// <returns>Returns true or false</returns>
        public bool ExecuteTestcase()
        {
            bool bResult = false;
            try
            {
                // A Type-C DRP port DUT makes the tester swap to UFP, and a DRD device DUT makes
                // it swap to DFP; any other DUT type gets no data role swap.
                if (ModuleHelper.DUTType == USBPDDeviceType.Type_C_DRP_Port)
                    m_ObjComm.objTester.SendDRSwap(DR_SWAP_ENUM.DR_to_UFP);
                else if (ModuleHelper.DUTType == USBPDDeviceType.DRD_Device)
                    m_ObjComm.objTester.SendDRSwap(DR_SWAP_ENUM.DR_to_DFP);
                //Set Sink cap with FRS Current Type
                List<PowerProfile> sinkCaps = new List<PowerProfile>();
                // Builds a single fixed-supply, SPR profile as the tester's only sink capability
                // entry.
                PowerProfile pp = new PowerProfile(5.0, 0.5, false, PowerSupplyType.FixedSupply, 0, ProgrammablePowerSupplyType.SprSupply, 0);
                // Marks the profile with the maximum fast role swap current, so the FRS current
                // field is nonzero in the advertised capabilities.
                pp.Fast_Role_Swap_USB_Type_C_Current = FRSwap.Max;                
                sinkCaps.Add(pp);
                // The capabilities are set before the contract, and WaitFor(1000) leaves the
                // tester time to apply them.
                m_ObjComm.objTester.SetSinkCapabilities(sinkCaps);
                m_ObjComm.WaitFor(1000);
                //PD-Contract will success irrespective of port power-role accept the message or not
                objTester = this.m_ObjComm.objTester;
                // External power starts off; switching it back on later is the step the code
                // labels as sink power failure.
                m_ObjComm.objTester.ControlExternalPowerConnector(false);
                // Only ret.Status decides whether the rest of the test runs; when it is false, the
                // else branch fails the test with a setup message.
                ReturnStatus ret = m_ObjComm.SimulatePDContract(ControllerConfigEnum.CCLineMessages_PDContract, RpValue.Rp_USBDefault, new Configure_PDC(MsgType.ProtocolError), testObj.DisplayName, true, ModuleHelper.GetPort1ChannelConfiguration());
                if (ret.Status)
                {
                    //FR swap send count submodule command
                    m_ObjComm.objTester.CClineThresholdfor_FRswapDetection(550, 52, false);
                    // FR swap is disabled here and re-enabled in the finally block with
                    // FR_swap_Enable(true).
                    m_ObjComm.objTester.FR_swap_Enable(false);
                    m_ObjComm.WaitFor(2000);
                    //Set Tester to get sink cap
                    SendGetSinkCapMessage();
                    // The request is a tester message (true) and the reply a DUT message (false),
                    // both at occurrence index 0.
                    ValidateMsgSeq sMsgtype = new ValidateMsgSeq(MsgType.Get_Sink_Cap, true, 0);
                    ValidateMsgSeq repMsgType = new ValidateMsgSeq(MsgType.Sink_Capabilities, false, 0);
                    //Validation of Get_Sink_Cap or Sink_Cap message
                    PDMessage getSinkCap_Sinkcap_msg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, repMsgType, SOP_TYPE.SOP, sMsgtype, 0);
                    // A reply found moves on to the power-failure step; a null reply falls to the
                    // else branch, which works out which side left the exchange incomplete.
                    if (getSinkCap_Sinkcap_msg != null)
                    {
                        //Sink power failure                  
                        objTester.Configure_FRS_AMS_GoodCRC(true, false, false);
                        // GoodCRC handling for the FRS exchange is set before external power is
                        // switched, so the setting already holds when the DUT reacts.
                        objTester.ControlExternalPowerConnector(true);
                        //wait for give time to finish test
                        m_ObjComm.WaitFor(60000);
        
                        // The two lookups differ only in their second flag and return two FR swap
                        // timing markers from the assertion stream.
                        PDMessage frschgDetected1 = m_ObjComm.objHelper.GetFRswap_timingMessage(m_ObjComm.m_StrmSrv.GetAssertionMsgs, false, false,0);
                        PDMessage frschgDetected2 = m_ObjComm.objHelper.GetFRswap_timingMessage(m_ObjComm.m_StrmSrv.GetAssertionMsgs, true, false,0);
                        if (frschgDetected1 !=null && frschgDetected2 !=null)
                        { 
                            //Expect DUT to initiate FRSwap signal after >60Sec
                            if (Math.Abs(frschgDetected2.dStartTime - frschgDetected1.dStartTime) > 60.0)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                                testObj.TestResultObject.UpdateTestDesc("DUT initiated FR_Swap signal at " + ModuleHelper.FormatTime(Math.Abs(frschgDetected2.dStartTime - frschgDetected1.dStartTime), Units.Second) + " Limit (>60Sec)");
                            }
                        }
                        // Only a missing first marker sets FAIL here. If both markers exist within
                        // 60 seconds, or only the second is missing, no verdict is written.
                        if (frschgDetected1 == null)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("DUT is not initiated FR_Swap signal");
                        }                      
                    }
                    else
                    {
                        // The fallback searches for the tester's Get_Sink_Cap alone. If it was
                        // sent, the DUT gave no reply (FAIL); if not, the tester never sent it
                        // (INVALID).
                        getSinkCap_Sinkcap_msg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, sMsgtype, SOP_TYPE.SOP );
                        if (getSinkCap_Sinkcap_msg != null)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("DUT not respond to Get_Sink_Cap message");
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.INVALID);
                            testObj.TestResultObject.UpdateTestDesc("Tester message is missing");
                        }
                    }
                }
                else{
                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testObj.TestResultObject.UpdateTestDesc("PD-Contract failed, verify setup and re-run.");
                }
            }            
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_PD_FRSISRC3_E3_Accept_Not_Sent-> ExecuteTestcase()" + ex, DebLogIdentifier.Functional);
            }
            finally
            {
                // Cleanup always restores GoodCRC handling, external power and FR swap. objTester
                // is set only after the sink caps are sent, so the tester is read from m_ObjComm
                // here, which also works after an exception before that point.
                m_ObjComm.objTester.Configure_FRS_AMS_GoodCRC(false, false, false);
                m_ObjComm.objTester.ControlExternalPowerConnector(false);
                m_ObjComm.objTester.FR_swap_Enable(true);
                // Tester settings are restored before Stop_Service, and this runs whether the test
                // body finished or threw.
                m_ObjComm.Stop_Service(testObj.DisplayName, true, testObj);
            }
            return bResult;
        }
        /// <summary>
        /// Contains the test case validation.
        /// </summary>
        /// <returns>Returns true of false.</returns>
        public bool ValidateTest()
        {
            bool bResult = false;
            try
            {
                // Any verdict other than COMPLETED returns true at once, so PASS, FAIL or INVALID
                // results from ExecuteTestcase skip the message analysis.
                if (testCase.TestResultObject.TestResult != TestResult.COMPLETED)
                    return true;
                // Counts the DUT Accepts the helper finds in a chain from the first Accept onward;
                // RetryCountValidation reports this value minus one as the retry count.
                int retryCnt = 0;
                ValidateMsgSeq stmsgIndex = new ValidateMsgSeq(MsgType.Sink_FR_Swap, true, 0);
                ValidateMsgSeq spmsgIndex = new ValidateMsgSeq(MsgType.Accept, false, 0);
                // Requires a tester Sink_FR_Swap followed by a DUT Accept somewhere in the
                // capture; if this check fails, nothing more is written here.
                if (m_ObjComm.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, stmsgIndex, spmsgIndex))
                {
                    #region validate accept and response timing
                    List<PDMessage> Capmsglst = m_ObjComm.m_StrmSrv.GetCCLineMsg;
                    PDMessage jmessage = null;
                    int fro_index = 0;
                    // Finds the first index i where a tester Sink_FR_Swap is followed by a DUT
                    // GoodCRC and then a DUT Accept.
                    for (int i = 0; i < Capmsglst.Count; i++)
                    {
                        int nxti;
                        if (m_ObjComm.objHelper.ValidateNextMessage(Capmsglst, MsgType.Sink_FR_Swap, true, i, out nxti))
                        {
                            if (m_ObjComm.objHelper.ValidateNextMessage(Capmsglst, MsgType.GoodCRC, false, nxti, out nxti))
                            {
                                if (m_ObjComm.objHelper.ValidateNextMessage(Capmsglst, MsgType.Accept, false, nxti, out nxti))
                                {
                                    // Logged at Error level for diagnosis; these lines read i + 2
                                    // and i + 3 as the Accept and the message after it.
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Accept message type " + Capmsglst[i + 2].msgType.DeclaredName(), DebLogIdentifier.Functional);
                                    if (i + 3 < Capmsglst.Count)
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Next to Accept " + Capmsglst[i + 3].msgType.DeclaredName(), DebLogIdentifier.Functional);
                                    // The code takes i + 2 as the Accept's index, treating the
                                    // three messages as consecutive entries.
                                    fro_index = i + 2;
                                    jmessage = Capmsglst[i + 2];
                                    break;
                                }
                            }
                        }
                    }
                    //Validate Accept, not getting two accept messages 
                    if (jmessage!= null)
                    {
                        int nxti;
                        // Each successful lookup adds one to retryCnt. For example, two lookups
                        // plus one more in the while loop give 3, which RetryCountValidation
                        // reports as 2 retries.
                        if (m_ObjComm.objHelper.ValidateNextMessage(Capmsglst, MsgType.Accept, false, fro_index, out nxti))
                        {
                            retryCnt += 1;
                            if (m_ObjComm.objHelper.ValidateNextMessage(Capmsglst, MsgType.Accept, false, nxti, out nxti))
                            {
                                retryCnt += 1;
                                while (m_ObjComm.objHelper.ValidateNextMessage(Capmsglst, MsgType.Accept, false, nxti, out nxti)) { retryCnt += 1; }
                                if (retryCnt >= 2)
                                {
                                    // A Hard_Reset after the last counted Accept is timed by the
                                    // helper. Otherwise the local method runs, and it writes FAIL
                                    // with "DUT failed to send Hard_Reset message" when none is
                                    // found.
                                    if (m_ObjComm.objHelper.ValidateNextMessage(Capmsglst, MsgType.Hard_Reset, false, nxti, out nxti))
                                    {
                                        ValidateMsgSeq msg_type1 = new ValidateMsgSeq(MsgType.Accept, false, 0);
                                        ValidateMsgSeq msg_type2 = new ValidateMsgSeq(MsgType.Hard_Reset, false, 0, SOP_TYPE.HardReset, 0);
                                        // The Accept-to-Hard_Reset gap is limited to 16.1 ms; -1.0
                                        // switches off the lower bound. The search starts at
                                        // fro_index + 2.
                                        m_ObjComm.objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, Capmsglst, msg_type1, msg_type2, 16.1, -1.0, false, fro_index + 2, false);
                                        RetryCountValidation(retryCnt, "Accept");
                                    }
                                    else
                                    {
                                        ValidateMsgSeq msg_type1 = new ValidateMsgSeq(MsgType.Accept, false, 0);
                                        ValidateMsgSeq msg_type2 = new ValidateMsgSeq(MsgType.Hard_Reset, false, 0, SOP_TYPE.HardReset, 0);
                                        //HardReset will not get, it shows not sent time is 200ms
                                        ValidateResponseTimeAndMsgpck(testObj.TestResultObject, Capmsglst, msg_type1, msg_type2, 16.1, -1.0, false, fro_index + 2);
                                        RetryCountValidation(retryCnt, "Accept");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                    RetryCountValidation(retryCnt, "Accept");
                                    testObj.TestResultObject.UpdateTestDesc("DUT failed to send Hard_Reset message");
                                }
                            }
                            else
                            {
                                // Only one Accept was counted (retryCnt 1). A tester GoodCRC after
                                // it means the tester acknowledged the Accept, so the run is
                                // INVALID rather than a DUT failure.
                                if (m_ObjComm.objHelper.ValidateNextMessage(Capmsglst, MsgType.GoodCRC, true, nxti, out nxti))
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.INVALID);
                                    testObj.TestResultObject.UpdateTestDesc("Tester respond GoodCRC to Accept message");
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                    // With retryCnt 1, RetryCountValidation reports a retry count
                                    // of 0.
                                    RetryCountValidation(retryCnt, "Accept");
                                }
                            }
                        }
                        else
                        {
                            // No Accept was found after fro_index, so retryCnt stays 0.
                            // RetryCountValidation raises it to 1 and reports 0 retries.
                            if (m_ObjComm.objHelper.ValidateNextMessage(Capmsglst, MsgType.GoodCRC, true, nxti, out nxti))
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.INVALID);
                                testObj.TestResultObject.UpdateTestDesc("Tester respond GoodCRC to Accept message");
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                RetryCountValidation(retryCnt, "Accept");
                            }
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, and bResult stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_PD_FRSISRC3_E3_Accept_Not_Sent-> ValidateTest()" + ex.StackTrace, DebLogIdentifier.Functional);
            }
            return bResult;
        }
        /// <summary>
        /// retry count result updation
        /// </summary>
        /// <param name="retryCnt">retryCnt</param>
        private void RetryCountValidation(int retryCnt,string msg)
        {
            // Raising 0 to 1 means "no Accept found" is reported as a retry count of 0, not -1.
            if (retryCnt <= 0)
                retryCnt = 1;
            // Only retryCnt 3 (two retries after the first Accept) leaves the verdict unchanged
            // and adds a description; every other value sets FAIL.
            if (retryCnt == 3) {
                testObj.TestResultObject.UpdateTestDesc("Expected nRetryCount is 2.Obtained retry count is " + (retryCnt - 1));
            }
            else if (retryCnt > 3 || retryCnt < 3)
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testObj.TestResultObject.UpdateTestDesc("DUT failed to set nRetryCount of "+msg+" Messages, DUT retry count is: [" + (retryCnt - 1) + "]");
            }
        }
        /// <summary>
        /// Finds a start message, then a response message, and measures the gap between the end of
        /// the start message and the beginning of the response. The limits are given in ms and
        /// divided by 1000 to compare with the gap in seconds; a negative limit switches off that
        /// bound. Returns true when both messages are found and the timing is judged, whether it
        /// passes or fails. Returns false when either message is missing or an exception occurs.
        /// </summary>
        public bool ValidateResponseTimeAndMsgpck(PDTestResult testObj, List<PDMessage> msglst, ValidateMsgSeq stmsgIndex, ValidateMsgSeq spmsgIndex, double maxTime_ms, double minTime_ms, bool isStartmsgGoodCRC = false, int stIndex = 0)
        {
            bool bResult = false;
            try
            {
                PDMessage sMessage = null;
                PDMessage respMessage = null;
                bool isMsgfound = false;
                int send_count = 0;
                int resp_count = 0;
                for (int i = stIndex; i < msglst.Count; i++)
                {
                    if (msglst[i].msgType == stmsgIndex.MsgTyp && msglst[i].IsTesterMsg == stmsgIndex.IstesterMsg)
                    {
                        //Validate the consecutive same message
                        if (i + 1 < msglst.Count && msglst[i + 1].msgType == stmsgIndex.MsgTyp)
                            continue;

                        // iOccurnInd picks which qualifying message to use; 0 takes the first, and
                        // each earlier match only increments send_count.
                        if (send_count < stmsgIndex.iOccurnInd)
                        {
                            send_count++;
                            continue;
                        }
                        sMessage = msglst[i];
                        // When the flag is set and the next entry is a GoodCRC, the timing starts
                        // from that GoodCRC instead.
                        if (isStartmsgGoodCRC)
                        {
                            if (i + 1 < msglst.Count)
                            {
                                if (msglst[i + 1].msgType == MsgType.GoodCRC)
                                    sMessage = msglst[i + 1];
                            }
                        }
                        isMsgfound = true;
                        break;
                    }
                }
                // This search also starts at stIndex rather than after sMessage. It matches only
                // once a start message was found.
                for (int i = stIndex; i < msglst.Count; i++)
                {
                    if (isMsgfound && msglst[i].msgType == spmsgIndex.MsgTyp && msglst[i].IsTesterMsg == spmsgIndex.IstesterMsg)
                    {
                        //Validate the consecutive same message
                        if (i + 1 < msglst.Count && msglst[i + 1].msgType == spmsgIndex.MsgTyp)
                            continue;
                        if (resp_count < spmsgIndex.iOccurnInd)
                        {
                            resp_count++;
                            continue;
                        }
                        respMessage = msglst[i];
                        break;
                    }
                }

                if (sMessage != null && respMessage != null)
                {
                    //Sink Tx (Send message over CC, so msg stop time)-> Source response (source response actual stattime, Sink message stopage)
                    double diffTime = 0;                    
                    // On the hardware selected here, the gap is the difference in sample indexes
                    // times the sample interval. For example, (2500 - 1000) × 1e-5 gives 0.015 s,
                    // which is 15 ms and within 16.1 ms. Other hardware subtracts the recorded
                    // times directly.
                    if(BeltaRex.PD_Controller.HWVer == HardwareSelect.GRLUSBPD_C_EvalBoard)
                    {
                        double sMessageEndTime =sMessage.dStopIndex;
                        double respMessageStartTime = respMessage.dStartIndex;
                        double index_time = respMessage.dSampleInt;
                        diffTime = (respMessageStartTime - sMessageEndTime) * index_time;
                    }
                    else
                        diffTime = respMessage.dStartTime - sMessage.dStopTime;
                    bool isErr = false;
                    string logMsg = "";
                    if (maxTime_ms >= 0)
                    {
                        if (diffTime > maxTime_ms / 1000)
                        {
                            logMsg = logMsg ?? "";
                            isErr = true;
                        }
                    }
                    if (minTime_ms >= 0)
                    {
                        if (diffTime < minTime_ms / 1000)
                        {
                            logMsg = logMsg ?? "";
                            isErr = true;
                        }
                    }
                    if (isErr)//Validation fail
                    {
                        // bResult is true on a timing failure as well, because it marks that a
                        // measurement was made, not that it passed.
                        bResult = true;
                        testObj.UpdateTestResult(TestResult.FAIL);
                        if (minTime_ms >= 0 && maxTime_ms >= 0)
                            testObj.UpdateTestDesc("Failed: DUT response Time:(" + ModuleHelper.FormatTime(diffTime, Units.Second) + "),Spec Limit Time interval is:[ " + ModuleHelper.FormatTime(minTime_ms / 1000, Units.Second) + "-" + ModuleHelper.FormatTime(maxTime_ms / 1000, Units.Second) + "]");
                        else if (minTime_ms >= 0)
                            testObj.UpdateTestDesc("Failed: DUT response Time:(" + ModuleHelper.FormatTime(diffTime, Units.Second) + "),Spec Limit Time interval is:[>= " + ModuleHelper.FormatTime(minTime_ms / 1000, Units.Second) + "]");
                        else if (maxTime_ms >= 0)
                            testObj.UpdateTestDesc("Failed: DUT response Time:(" + ModuleHelper.FormatTime(diffTime, Units.Second) + "),Spec Limit Time interval is:[<= " + ModuleHelper.FormatTime(maxTime_ms / 1000, Units.Second) + "]");
                    }
                    else
                    {
                        bResult = true;
                        testObj.UpdateTestResult(TestResult.PASS);
                        // The gap is shown in milliseconds and rounded to three decimals. For
                        // example, 0.0150004 s is shown as 15 ms.
                        double timeConfigured = Math.Abs(diffTime * 1000);
                        testObj.UpdateTestDesc(string.Format("DUT responded with {0} message for {1} message. Actual time interval is: {2}ms", spmsgIndex.MsgTyp.DeclaredName(), stmsgIndex.MsgTyp.DeclaredName(), Math.Round(timeConfigured, 3)));
                    }
                }
                else{
                    // The description names the response type, such as Hard_Reset, as the message
                    // the DUT did not send.
                    testObj.UpdateTestResult(TestResult.FAIL);
                    testObj.UpdateTestDesc(string.Format("DUT failed to send {0} message", spmsgIndex.MsgTyp.DeclaredName()));
                }              
            }
            catch (Exception ex)
            {
                bResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateResponseTime() " + ex);
            }
            return bResult;
        }
        /// <summary>
        /// Builds a CC-line config group holding one SOP Get_Sink_Cap message. Tester communication
        /// is turned off while the group is built, and the finally block turns it back on even if
        /// building throws.
        /// </summary>
        private FwMsgGrp ConfigureGetSinkCap()
        {
            /*
         * Custom function define the tester configurations
         */
            FwMsgGrp objFwMsgJD = new FwMsgGrp();
            try
            {
                //disable tester comm to for other functionality
                m_ObjComm.objTester.IsTesterCommEn = false;
                //Consider msg group as tester sequence configuration when testmeasurement is CCLine messages with Maxtime define.(we can define any timing other than Off)
                //Tester will check the maxtime of the tester config group before proceed to source capability
                objFwMsgJD.cfgType = FwMsgCfgType.CCLineMsgCfgGrp;
                // The group type marks it as a tester sequence configuration for CC line messages,
                // as the comment above describes.
                FwMsgCfg objFwPDMsgJD = new FwMsgCfg(true, true, SOP_TYPE.SOP);
                objFwPDMsgJD.UpdateHeader(MsgType.Get_Sink_Cap, 2, 0);
                objFwMsgJD.msgList.Add(objFwPDMsgJD);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_PD_FRSISRC3_E1_Normal_Conditions-> Configure()" + ex, DebLogIdentifier.Functional);
            }
            finally
            {
                //Enable tester after configure the message
                m_ObjComm.objTester.IsTesterCommEn = true;
            }
            return objFwMsgJD;
        }
        /// <summary>
        /// Send Get_Sink_Cap message
        /// </summary>
        private void SendGetSinkCapMessage()
        {
            // The group must be loaded as operating messages before SetControllerConfiguration
            // starts the Get_Sink_Cap step. The wait is 5000 ms plus the group's total transmit
            // and receive time, so the DUT's reply is captured before the caller looks for it.
            FwMsgGrp objFwJD = ConfigureGetSinkCap();
            //set to group to operating object
            objFwJD.cfgType = FwMsgCfgType.CCLineMsgCfgGrp;
            m_ObjComm.objTester.ConfigGroupMsgs(objFwJD, FwMsgGroupCategory.OperatingMsg);
            //after fw configuration
            m_ObjComm.objTester.SetControllerConfiguration(ControllerConfigEnum.CCLineMessages_GetSinkCAP);
            // delay for message response
            m_ObjComm.WaitFor(5000 + objFwJD.GetTotalTime_TxRx());
        }
        #endregion
    }
}
