/*
 * Runs a fast role swap check in which the tester's PS_RDY is switched off, and then judges how
 * the device under test (DUT) retries and recovers. ExecuteTestcase sends a role swap that depends
 * on the DUT type, sets one sink capability with an FR_Swap current, and simulates a PD contract
 * with external power off. It then sends Get_Sink_Cap and, once a Sink_Cap reply is captured,
 * disables the tester's PS_RDY, turns external power on, waits 60000 and checks the captured
 * FR_Swap timing entries. ValidateTest runs only while the result is Require_Validation. It walks
 * the CC-line capture held by m_ObjComm, counting repeated DUT Source_Cap messages as retries and
 * then looking for a Hard Reset or module status marker after the last one. Both methods write
 * Fail, Error, Warning or Pass into the shared testObj.TestResultObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeltaRex;
using SelvaDex;
using System.Windows.Forms;
using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule.PD3_Compliance_Tests
{
    /// <summary>
    /// testCase and ObjComm must be assigned before ExecuteTestcase or ValidateTest is called,
    /// because both methods dereference testObj and m_ObjComm without a null check, including
    /// inside the finally block.
    /// </summary>
    public class TD_PD_FRSISRC3_E4_PS_RDY_Not_Sent : ITestCase
    {
        #region Definations
        PD_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Cached reference to m_ObjComm.objTester, used by the FR_Swap steps that come after the
        /// contract.
        /// </summary>
        PD_Controller objTester = null;
        /// <summary>
        /// Holds the TestResultObject that both ExecuteTestcase and ValidateTest write into;
        /// ValidateTest also reads its current result to decide whether to run at all.
        /// </summary>
        TestCaseDetails testObj = null;
        #endregion Definations
        #region Properties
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
        #endregion
        #region Member functions
        /// <summary>
        /// This is the configuation method for Port 1.
        /// </summary>
        /// <returns></returns>
        public FwMsgGrp Configure()
        {
            // Returns a list-type group with no messages added, so this case pre-loads nothing for
            // Port 1.
            FwMsgGrp objControllerConfigList = new FwMsgGrp();
            try
            {
                objControllerConfigList.cfgType = FwMsgCfgType.FwMsgCfgListType;
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode_Enabled, "TD_PD_FRSISRC3_E1_Normal_Conditions-> Configure()" + ex, DebLogIdentifier.DEFAULT);
            }
            return objControllerConfigList;
        }

        /// <summary>
        /// This is the procedure for executing test case.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            try
            {
                // SendDRSwap gets PR_SWAP for a Source DUT and DR_SWAP for a Sink DUT; any other
                // DUT type skips the swap and goes straight to the capability setup.
                if (ModuleHelper.DUTType == USBPDDeviceType.Source)
                {
                    m_ObjComm.objTester.SendDRSwap(DR_SWAP_ENUM.PR_SWAP);
                }
                else if (ModuleHelper.DUTType == USBPDDeviceType.Sink)
                {
                    m_ObjComm.objTester.SendDRSwap(DR_SWAP_ENUM.DR_SWAP);
                }

                //Configure tester with to initaite FR_SWAP

                List<PowerProfile> powerProfileList = new List<PowerProfile>();
                // Single sink profile built with 5.0 and 0.5 as its first two arguments; its
                // FR_Swap Type-C current field is set to Default_USB_Power before the list is
                // handed to the tester.
                PowerProfile MaxPower_TestPort = new PowerProfile(5.0, 0.5, false, PowerSupplyType.PD_Power, 0, ProgrammablePowerSupplyType.EMarkerCable);
                MaxPower_TestPort.Fast_Role_Swap_USB_Type_C_Current = FRSwap.Default_USB_Power;
                powerProfileList.Add(MaxPower_TestPort);

                m_ObjComm.objTester.SetSinkCapabilities(powerProfileList);

                // objTester is assigned only after this pause, so an exception in the calls above
                // leaves it null.
                m_ObjComm.WaitFor(1000);
                objTester = m_ObjComm.objTester;

                // External power starts off for the contract. Turning it on later, after the
                // Sink_Cap reply, is the event whose FR_Swap timing is then read from the
                // assertion capture.
                m_ObjComm.objTester.ControlExternalPowerConnector(false);

                //Intialize PD4-Contract with keeping ext-power off.
                ReturnStatus rStatus = m_ObjComm.SimulatePDContract(ControllerConfigEnum.Port1_CCline, RpValue.Default_USB_Power, new Configure_PDC(MsgType.RequestMessage), testObj.DisplayName, true, ModuleHelper.GetPort1ChannelConfiguration(), true);

                // If the contract fails, none of the FR_Swap steps run and the result is Fail, but
                // the finally block still resets the tester.
                if (rStatus.Status)
                {
                    // Sets the CC-line threshold used for FR_Swap detection (arguments 550 and 52)
                    // and disables the tester's own FR_Swap; FR_swap_Enable(true) in finally turns
                    // the latter back on.
                    m_ObjComm.objTester.CClineThresholdfor_FRswapDetection(550, 52, false);
                    m_ObjComm.objTester.FR_swap_Enable(false);

                    m_ObjComm.WaitFor(2000);

                    // Blocks for 5000 plus the group's Tx/Rx time, so the reply can already be in
                    // the CC-line capture when it is searched below.
                    SendGetSinkCapMessage();

                    // reqMsgSeq describes the tester's Get_Sink_Cap (flag true) and goodCrcMsgSeq
                    // the DUT's Sink_Cap reply (flag false); Get_PDMessage looks for that reply on
                    // SOP after the request.
                    ValidateMsgSeq reqMsgSeq = new ValidateMsgSeq(MsgType.GetSinkCapMsg, true);
                    ValidateMsgSeq goodCrcMsgSeq = new ValidateMsgSeq(MsgType.Sink_Cap_Msg, false);

                    PDMessage CollectNext_msg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, goodCrcMsgSeq, SOP_TYPE.TYPE0, reqMsgSeq);
                    if (CollectNext_msg != null)
                    {
                        objTester.Configure_FRS_AMS_GoodCRC(false, true, false); // Calculate the time to PS_RDY & AMS time
                        // The tester's PS_RDY is disabled before external power is switched on, so
                        // the capture taken during the next wait has no tester PS_RDY from this
                        // step.
                        objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() { TesterDisableMessages.PS_RDY_msg_disable }, false, false);
                        objTester.ControlExternalPowerConnector(true);

                        // Fixed capture window; the FR_Swap timing entries are only read from
                        // GetAssertionMsgs after it ends.
                        m_ObjComm.WaitFor(60000);

                        // The false lookup fills CollectNext_Initialmsg and the true lookup fills
                        // CollectNext_msg_PsRdy, both taken from the same assertion capture.
                        PDMessage CollectNext_Initialmsg = m_ObjComm.objHelper.GetFRswap_timingMessage(m_ObjComm.m_StrmSrv.GetAssertionMsgs, false);
                        PDMessage CollectNext_msg_PsRdy = m_ObjComm.objHelper.GetFRswap_timingMessage(m_ObjComm.m_StrmSrv.GetAssertionMsgs, true);

                        if (CollectNext_Initialmsg != null && CollectNext_msg_PsRdy != null)
                        {
                            // The gap is taken in either order. For example, start times of 10.0
                            // and 75.5 give 65.5, which is above 60.0, so the result becomes
                            // Warning and the formatted gap goes into the description. A gap of
                            // 60.0 or less changes nothing.
                            if (Math.Abs(CollectNext_msg_PsRdy.dStartTime - CollectNext_Initialmsg.dStartTime) > 60.0)// 60 mSec interval
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                testObj.TestResultObject.UpdateTestDesc(
                                    "DUT initiated FR_Swap signal at " + ModuleHelper.FormatTime(Math.Abs(CollectNext_msg_PsRdy.dStartTime - CollectNext_Initialmsg.dStartTime), Units.Time_ms)
                                    + " Limit (>60Sec)", -1, false);
                            }
                        }

                        // A missing initial FR_Swap entry fails the test whether or not the PS_RDY
                        // entry exists. An initial entry with no PS_RDY entry records nothing
                        // here.
                        if (CollectNext_Initialmsg == null)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT is not initiated  FR_Swap signal.", -1, false);
                        }
                    }
                    else
                    {
                        // If the Get_Sink_Cap request itself is in the capture, the DUT never
                        // answered it. If it is not there, the tester never sent it, and that path
                        // records Error.
                        CollectNext_msg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, reqMsgSeq);
                        if (CollectNext_msg != null)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT not respond to Get_Sink_Cap message", -1, false);
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.ERROR);
                            testObj.TestResultObject.UpdateTestDesc("Tester message is missing", -1, false);
                        }
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testObj.TestResultObject.UpdateTestDesc("PD-Contract failed, verify setup and re-run.", -1, false);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode_Enabled, "TD_PD_FRSISRC3_E4_PS_RDY_Not_Sent-> ExecuteTestcase()" + ex, DebLogIdentifier.DEFAULT);
            }
            finally
            {
                // Cleanup runs even when setup threw an exception. objTester is only set after the
                // first delay, so the tester is read from m_ObjComm here instead.
                m_ObjComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Port1_DefaultConfig_FR_SWAP); //Reset VBUS to Default-config  
                m_ObjComm.objTester.Configure_FRS_AMS_GoodCRC(false, false, false); // Calculate the time to PS_RDY & AMS time
                m_ObjComm.objTester.ControlExternalPowerConnector(false); //turn off Ext-power
                m_ObjComm.objTester.FR_swap_Enable(true);
                // Stop_Service is the last step, after the tester configuration, external power
                // and FR_Swap enable have been restored.
                m_ObjComm.Stop_Service(testObj.DisplayName);
            }
            // The outcome is reported through TestResultObject; the value returned here stays
            // false.
            return bRetVal;
        }

        /// <summary>
        /// This is the procedure for Validating test case.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            try
            {
                // Any result other than Require_Validation, for example a Fail or Error already
                // set by ExecuteTestcase, returns true without inspecting the capture.
                if (testCase.TestResultObject.TestResult == TestResult.Require_Validation)
                {
                    // RetryCnt counts the DUT's Source_Cap transmissions after the tester's
                    // PS_RDY, including the first one; RetryCountValidation subtracts one to get
                    // the retry count it reports.
                    int RetryCnt = 0;

                    ValidateMsgSeq reqMsgSeq = new ValidateMsgSeq(MsgType.PS_RDY_Msg, true);
                    ValidateMsgSeq goodCrcMsgSeq = new ValidateMsgSeq(MsgType.Accept_Msg, false);

                    // The first check pairs a tester PS_RDY with a DUT Accept, the second a DUT
                    // Accept with a DUT Source_Cap. If ValidatePDmsg_VDMmsgSeq returns false for
                    // either, this method records nothing further itself.
                    if (m_ObjComm.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, reqMsgSeq, goodCrcMsgSeq))
                    {
                        // The tester PS_RDY found here supplies the ActualGlobalIndex from which
                        // the last Source_Cap is searched later.
                        PDMessage CollectNext_msg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, reqMsgSeq);
                        reqMsgSeq = new ValidateMsgSeq(MsgType.Accept_Msg, false);
                        goodCrcMsgSeq = new ValidateMsgSeq(MsgType.Source_Cap_Msg, false);
                        if (m_ObjComm.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, reqMsgSeq, goodCrcMsgSeq))
                        {
                            PDMessage CollectNext_SoftReset = null;
                            int iIndex = 0;
                            // Finds the first exact five-message run: tester PS_RDY, DUT GoodCRC,
                            // DUT Accept, tester GoodCRC, DUT Source_Cap. It keeps that Source_Cap
                            // and its index. The reads at iii+1 to iii+4 need four more entries
                            // after any tester PS_RDY; if one is out of range, the exception lands
                            // in the catch, which only logs.
                            for (int iii = 0; iii < m_ObjComm.m_StrmSrv.GetCCLineMsg.Count; iii++)
                            {
                                if (m_ObjComm.m_StrmSrv.GetCCLineMsg[iii].msgType == MsgType.PS_RDY_Msg && m_ObjComm.m_StrmSrv.GetCCLineMsg[iii].IsTesterMsg == true)
                                {
                                    if (m_ObjComm.m_StrmSrv.GetCCLineMsg[iii + 1].msgType == MsgType.GoodCrcMsg && m_ObjComm.m_StrmSrv.GetCCLineMsg[iii + 1].IsTesterMsg == false)
                                    {
                                        if (m_ObjComm.m_StrmSrv.GetCCLineMsg[iii + 2].msgType == MsgType.Accept_Msg && m_ObjComm.m_StrmSrv.GetCCLineMsg[iii + 2].IsTesterMsg == false)
                                        {
                                            if (m_ObjComm.m_StrmSrv.GetCCLineMsg[iii + 3].msgType == MsgType.GoodCrcMsg && m_ObjComm.m_StrmSrv.GetCCLineMsg[iii + 3].IsTesterMsg == true)
                                            {
                                                if (m_ObjComm.m_StrmSrv.GetCCLineMsg[iii + 4].msgType == MsgType.Source_Cap_Msg && m_ObjComm.m_StrmSrv.GetCCLineMsg[iii + 4].IsTesterMsg == false)
                                                {
                                                    iIndex = iii + 4;
                                                    CollectNext_SoftReset = m_ObjComm.m_StrmSrv.GetCCLineMsg[iii + 4];
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            if (CollectNext_SoftReset != null)
                            {
                                // DUT has sent Source_Cap again, which will be considered as RetryCount = 1;
                                RetryCnt++;

                                // Each ValidateNextMessage call starts at the previous position
                                // and returns the next Source_Cap position through iNextIndex, so
                                // the chain moves forward. For example, four DUT Source_Cap in a
                                // row give RetryCnt 4, which is reported as 3 retries and Fail.
                                int iNextIndex;
                                //Validate DUT sends Source_Cap more than once, as DUT failed to get GoodCRCfor 1st Source_Cap.
                                if (m_ObjComm.objHelper.ValidateNextMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, MsgType.Source_Cap_Msg, false, iIndex, out iNextIndex))
                                {
                                    RetryCnt++;
                                    if (m_ObjComm.objHelper.ValidateNextMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, MsgType.Source_Cap_Msg, false, iNextIndex, out iNextIndex))
                                    {
                                        RetryCnt++;
                                        while (m_ObjComm.objHelper.ValidateNextMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, MsgType.Source_Cap_Msg, false, iNextIndex, out iNextIndex))
                                        {
                                            RetryCnt++;
                                        }

                                        //Minimum two Source_Cap shoud be sent in the case
                                        if (RetryCnt >= 2)
                                        {
                                            //Validate Hard Reset by DUT
                                            goodCrcMsgSeq = new ValidateMsgSeq(MsgType.Source_Cap_Msg, false, 0, SOP_TYPE.TYPE0, CollectNext_msg.ActualGlobalIndex);

                                            // Starts at goodCrcMsgSeq.iPktIndex and returns the
                                            // last DUT Source_Cap of the first matching run;
                                            // goodCrcMsgSeq.iOccurnInd receives the length of that
                                            // run.
                                            PDMessage CollectLastAvailableMsg = GetLastOccurance_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, ref goodCrcMsgSeq, goodCrcMsgSeq.iPktIndex);

                                            if (CollectLastAvailableMsg != null)
                                            {
                                                RetryCountValidation(RetryCnt, "PS_RDY");

                                                // Searches the port A total message list, from the
                                                // last Source_Cap onward, for a HardReset entry of
                                                // type Module_Status; if there is none, an SOP_SENT
                                                // entry of type Module_Status_2 is accepted instead.
                                                ValidateMsgSeq validateHardRest = new ValidateMsgSeq(MsgType.HardReset, false, 0, SOP_TYPE.Module_Status, CollectLastAvailableMsg.ActualGlobalIndex);

                                                PDMessage CollectHardReset = GetLastOccurance_PDMessage(m_ObjComm.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList, ref validateHardRest, validateHardRest.iPktIndex);

                                                if (CollectHardReset == null)
                                                {
                                                    validateHardRest = new ValidateMsgSeq(MsgType.SOP_SENT_Msg, false, 0, SOP_TYPE.Module_Status_2, CollectLastAvailableMsg.ActualGlobalIndex);
                                                    CollectHardReset = GetLastOccurance_PDMessage(m_ObjComm.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList, ref validateHardRest, validateHardRest.iPktIndex);
                                                }

                                                // With neither marker the result is Fail. Otherwise
                                                // ValidateResponseTime_Msgpck checks the time from
                                                // the last Source_Cap to the marker against 16.1.
                                                if (CollectHardReset == null)
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                    testObj.TestResultObject.UpdateTestDesc("DUT failed to send Hard_Reset and no Error_Recovery", -1, false);
                                                }
                                                else
                                                {
                                                    m_ObjComm.objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, goodCrcMsgSeq, validateHardRest, 16.1, -1.0f, false, CollectLastAvailableMsg.ActualGlobalIndex);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            RetryCountValidation(RetryCnt, "PS_RDY");
                                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send Error_Recovery message", -1, false);
                                        }
                                    }
                                    else
                                    {
                                        // Exactly two Source_Cap: the result is Pass if the entry
                                        // right after the first matched Source_Cap is a tester
                                        // GoodCRC. Otherwise it is Fail with RetryCnt 2, reported
                                        // as 1 retry.
                                        if (m_ObjComm.m_StrmSrv.GetCCLineMsg[iIndex + 1].msgType == MsgType.GoodCrcMsg && m_ObjComm.m_StrmSrv.GetCCLineMsg[iIndex + 1].IsTesterMsg == true)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                            testObj.TestResultObject.UpdateTestDesc("Tester respond GoodCRC to PS_RDY message", -1, false);
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            RetryCountValidation(RetryCnt, "PS_RDY");
                                        }
                                    }
                                }
                                else
                                {
                                    // Exactly one Source_Cap: the result is Pass if a tester
                                    // GoodCRC follows from iIndex. Otherwise it is Fail with
                                    // RetryCnt 1, reported as 0 retries.
                                    if (m_ObjComm.objHelper.ValidateNextMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, MsgType.GoodCrcMsg, true, iIndex, out iNextIndex))
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        testObj.TestResultObject.UpdateTestDesc("Tester respond GoodCRC to Accept message", -1, false);
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        RetryCountValidation(RetryCnt, "Accept");
                                    }
                                }
                            }
                            else
                            {
                                // No five-message run was found, so RetryCnt is still 0.
                                // RetryCountValidation raises it to 1 and reports 0 retries.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                RetryCountValidation(RetryCnt, "PS_RDY");
                            }
                        }
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode_Enabled, ex.StackTrace, DebLogIdentifier.DEFAULT);
            }
            return bRetVal;
        }
        /// <summary>
        /// Turns a transmission count into a retry count by subtracting one. Only 3, which is two
        /// retries, leaves the result alone and adds an informational line. Any other count sets
        /// Fail. Counts of 0 or less are raised to 1 first, so they report 0 retries; for example,
        /// 5 reports 4 retries and Fail.
        /// </summary>
        private void RetryCountValidation(int retryCnt, string msg)
        {
            if (retryCnt <= 0) { retryCnt = 1; }
            if (retryCnt == 3)
            {
                testObj.TestResultObject.UpdateTestDesc("Expected nRetryCount is 2.Obtained retry count is " + (retryCnt - 1), -1, false);
            }
            else if (retryCnt > 3 || retryCnt < 3)
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                testObj.TestResultObject.UpdateTestDesc("DUT failed to set nRetryCount of " + msg + " Messages, DUT retry count is: [" + (retryCnt - 1) + "]", -1, false);
            }
        }

        /// <summary>
        /// Configure Get Sink Cap Message.
        /// </summary>
        /// <returns>FwMsgGrp</returns>
        private FwMsgGrp ConfigureGetSinkCap()
        {
            // Configuring Get Sink Cap message
            FwMsgGrp objControllerConfigList = new FwMsgGrp();
            FwMsgCfg ObjFwList = null;
            try
            {
                // IsTesterCommEn is false while the group is built, and the finally block sets it
                // back to true even if building throws.
                m_ObjComm.objTester.IsTesterCommEn = false;
                objControllerConfigList.cfgType = FwMsgCfgType.FwMsgCfgListType;
                // The group holds one SOP message whose header type is Get_Sink_Cap.
                ObjFwList = new FwMsgCfg(true, true, SOP_TYPE.TYPE0, false);
                ObjFwList.UpdateHeader(MsgType.GetSinkCapMsg, 2, 0, false);
                objControllerConfigList.msgList.Add(ObjFwList);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode_Enabled, "TD_PD_FRSISRC3_E1_Normal_Conditions-> Configure()" + ex, DebLogIdentifier.DEFAULT);
            }
            finally
            {
                m_ObjComm.objTester.IsTesterCommEn = true;

            }
            return objControllerConfigList;
        }
        private void SendGetSinkCapMessage()
        {
            FwMsgGrp sinkCapGrp = ConfigureGetSinkCap();
            sinkCapGrp.cfgType = FwMsgCfgType.FwMsgCfgListType;
            // Loads the group as a user-type group, switches Port 1 to the configuration that
            // sends it, then waits 5000 plus the group's Tx/Rx time before returning to the
            // caller.
            m_ObjComm.objTester.ConfigGroupMsgs(sinkCapGrp, FwMsgGroupCategory.FwMsgGroupUserType);
            m_ObjComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Port1_SRC_PDy_Messages);
            m_ObjComm.WaitFor(5000 + sinkCapGrp.GetTotalTime_TxRx());
        }

        /// <summary>
        /// Finds the first entry at or after iStartIndex that matches msgSeq's type and tester
        /// flag. While the next entry has the same type, it moves on and counts. It returns the
        /// last entry of that run and stores the count in msgSeq.iOccurnInd. For example,
        /// Source_Cap, Source_Cap, Source_Cap, GoodCRC gives the third Source_Cap with iOccurnInd
        /// 3. The lookahead compares only the type. If nothing matches, the result is null.
        /// </summary>
        private PDMessage GetLastOccurance_PDMessage(List<PDMessage> msgList, ref ValidateMsgSeq msgSeq, int iStartIndex)
        {
            PDMessage ObjMsg = null;
            try
            {
                int numOccur = 1;
                for (int iii = iStartIndex; iii < msgList.Count; iii++)
                {
                    if (msgList[iii].msgType == msgSeq.MsgTyp && msgList[iii].IsTesterMsg == msgSeq.IstesterMsg)
                    {
                        //Check for Occurance
                        if (iii + 1 < msgList.Count)
                        {
                            if (msgList[iii + 1].msgType == msgSeq.MsgTyp)
                            {
                                numOccur++;
                                continue;
                            }
                        }
                        ObjMsg = msgList[iii];
                        msgSeq.iOccurnInd = numOccur;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode_Enabled, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.DEFAULT);
            }
            return ObjMsg;
        }
        #endregion member functions     
    }
}
