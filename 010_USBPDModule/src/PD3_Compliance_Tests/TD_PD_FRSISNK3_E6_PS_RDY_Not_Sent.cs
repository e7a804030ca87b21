/*
 * Runs a USB PD fast-role-swap check with the device under test as the initial sink. The tester
 * then sends the fast role swap signal and stops answering with GoodCRC. ExecuteTestcase sets up
 * the capabilities, the contract and the tester, and captures traffic through the shared m_ObjComm
 * object. ValidateTest then reads the captured CC-line message lists held by that same object. It
 * counts the PS_RDY repeats, looks for a Hard_Reset or FR-swap entry after the last one, and times
 * the VBUS drop. Both methods record their outcome on the result object of testObj.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using NorveVo;
using DevComponents.DotNetBar;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using PelvoTec;
using TestCaseHelper;


namespace USB_PDModule.PD3_Compliance_Tests
{
    class TD_PD_FRSISNK3_E6_PS_RDY_Not_Sent : ITestCase
    {
        /// <summary>
        /// Communication wrapper injected through ObjComm; it must be set before ExecuteTestcase or
        /// ValidateTest runs, because both dereference it without a null check.
        /// </summary>
        private PD_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Cached from m_ObjComm in ExecuteTestcase; the finally block and later steps use it.
        /// </summary>
        PD_Controller objTester = null;

        TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            set
            {
                testObj = value;
            }
            get
            {
                return testObj;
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
        /// Returns an empty Configure group with no messages, so nothing is queued for transmission
        /// at this stage.
        /// </summary>
        public FwMsgGrp Configure()
        {
            FwMsgGrp objMsgGrp = new FwMsgGrp();
            try
            {
                objMsgGrp.cfgType = FwMsgCfgType.Configure;
                return objMsgGrp;
            }
            catch (Exception ee)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_PD_FRSISNK3_E6_PS_RDY_Not_Sent-> Configure()" + ee);
            }
            return objMsgGrp;
        }

        /// <summary>
        /// Result reporting happens through testObj.TestResultObject rather than the return value,
        /// which stays false on every path shown.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRet = false;

            try
            {
                // Resetting the previous-message index before the contract makes later message
                // lookups start from the beginning of this run's capture.
                m_ObjComm.m_PrevMsgind = 0;
                objTester = m_ObjComm.objTester;
                // The tester offers a single 5 V / 3 A source PDO; the remaining voltage/current
                // slots are zeroed because pdoCount is 1.
                objTester.SetSourceCapabilities(pdoCount: 1, v1: 5, i1: 3, v2: 0, i2: 0, v3: 0, i3: 0);

                List<PowerProfile> capabiblities = new List<PowerProfile>();
                // The tester's own sink capability is a 5 V, 0.5 A profile tagged for FR-swap with
                // default Type-C current, so the DUT sees a peer that advertises FRS support.
                var profile = new PowerProfile(5, 0.5, false, PowerSupplyType.Other_Power_Supply, 0, ProgrammablePowerSupplyType.FRSwap_TypeC, 0);
                profile.Fast_Role_Swap_USB_Type_C_Current = FRSwap.Default_Power;
                capabiblities.Add(profile);
                objTester.SetSinkCapabilities(capabiblities);

                // Brings the link to a sink-ready contract at Rp 1.5 A using the FRS request
                // configuration; only the Status flag decides whether the rest of the test runs.
                bool bContract = m_ObjComm.SimulatePDContract(
                    ControllerConfigEnum.Snk_Ready,
                    RpValue.Rp_1_5A,
                    new Configure_PDC(1, 0.500, 0.500, 5),
                    (testObj).DisplayName,
                    true,
                    ModuleHelper.GetPort1ChannelConfiguration(), reqCfgTy: Request_Cfg_Type.FRS).Status;
                if (bContract)
                {
                    // Queues a single Get_Source_Cap from the tester before FR-swap is enabled.
                    FwMsgGrp objMsgGrp = ConfigureGetSourceCap();
                    objMsgGrp.cfgType = FwMsgCfgType.Configure;
                    m_ObjComm.objTester.ConfigGroupMsgs(objMsgGrp);

                    objTester.SetControllerConfiguration(ControllerConfigEnum.Snk_FR_Swap_Enabled_DRD);
                    // The wait covers a fixed 5000 ms plus the group's computed transmit/receive
                    // time, so a longer message group extends the wait automatically.
                    m_ObjComm.WaitFor(5000 + objMsgGrp.GetTotalTime_TxRx());

                    //Validating Get_Sink_Cap message
                    ValidateMsgSeq Rx_GetPSRDYWaitMsg = new ValidateMsgSeq(MsgType.Get_Sink_Cap, RcvMsgFormType.MSGTYP_NO_VALUE, 0, SOP_TYPE.SOP_MSG, ValidateMsgSeq.INVALID_MSGID, MsgTypeSec.NoSecValidation);
                    ValidateMsgSeq Tx_GetPSRDYWait = new ValidateMsgSeq(MsgType.GoodCRC, RcvMsgFormType.EQUAL_MSGTYP, 0, SOP_TYPE.SOP_MSG, ValidateMsgSeq.INVALID_MSGID, MsgTypeSec.NoSecValidation);
                    // Looks for a GoodCRC tied to a Get_Sink_Cap on SOP from index 0. A miss only
                    // adds a note and does not fail the test here.
                    PDMessage Rxmsg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, Tx_GetPSRDYWait, SOP_TYPE.SOP_MSG, Rx_GetPSRDYWaitMsg, 0);
                    if (Rxmsg != null)
                    {
                        testObj.TestResultObject.UpdateTestDesc("DUT sent Get_Sink_Cap message");
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestDesc("DUT not sent Get_Sink_Cap message." + "In Bring Up time DUT should send Get_Sink_Cap message");
                    }


					// From this point the tester is put into its fast-role-swap mode and stops
					// acknowledging messages, so the DUT's PS_RDY should go unanswered and be
					// retried.
					objTester.SetControllerConfiguration(ControllerConfigEnum.A4_1A_SSEND_SHUTDOWN);
					objTester.Configure_FRS_AMS_GoodCRC(false, true, false);
					// Disabling the GoodCRC reply is the core of the scenario; without it the DUT
					// would never see PS_RDY go unacknowledged.
					objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages> { TesterDisableMessages.Controller_Does_Not_Respond_GoodCRC }, false, false);
					objTester.FRS_Signal_Init();

                    // A fixed 15 s capture window for the DUT's retries and its follow-up
                    // Hard_Reset or recovery.
                    m_ObjComm.WaitFor(15000);
                }
                else
                {
                    // A failed contract is recorded here, and ValidateTest then returns early
                    // because the result is no longer NA.
                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                    testObj.TestResultObject.UpdateTestDesc("PD-Contract failed, verify setup and re-run.");
                }
            }
            catch (Exception ee)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_PD_FRSISNK3_E6_PS_RDY_Not_Sent-> ExecuteTestcase()" + ee);
            }
            finally
            {
                // The GoodCRC behaviour is restored on every exit, including after an exception,
                // so the next test does not inherit a silent tester.
                objTester.Configure_FRS_AMS_GoodCRC(false, false, false);
                m_ObjComm.Stop_Service(testName: (testObj).DisplayName, testObj: testObj, objQCStpServ: null);
            }
            return bRet;
        }

        /// <summary>
        /// retryCnt is the total number of consecutive transmissions, so the retries are retryCnt -
        /// 1. For example, 3 sends give "Obtained retry count is 2" with no result change, while 4
        /// sends fail with "[3]".
        /// </summary>
        private void RetryCountValidation(int retryCnt, string msg)
        {

            if (retryCnt <= 0)
                retryCnt = 1;   //It's used to avoid to show nRetryCount as 0 when error received.
            // Only exactly three transmissions pass; any other count sets the result to Failed.
            if (retryCnt == 3)
            {
                testObj.TestResultObject.UpdateTestDesc("Expected nRetryCount is 2." + "Obtained retry count is " + (retryCnt - 1).ToString());
            }
            else if (retryCnt > 3 || retryCnt < 3)
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                testObj.TestResultObject.UpdateTestDesc("DUT failed to set nRetryCount of " + msg + " Messages, DUT retry count is: " + "[" + (retryCnt - 1) + "]");
            }
            

        }
        /// <summary>
        /// Builds a one-message group that has the tester transmit Get_Source_Cap on SOP; on an
        /// exception it still returns the group, possibly without the message.
        /// </summary>
        public FwMsgGrp ConfigureGetSourceCap()
        {
            FwMsgGrp TotalCmmdObj = new FwMsgGrp();
            try
            {
                TotalCmmdObj.cfgType = FwMsgCfgType.Configure;
                FwMsgCfg Firstcommand = new FwMsgCfg(txEn: true, sop: SOP_TYPE.SOP_MSG);
                Firstcommand.UpdateHeader(MsgType.Get_Source_Cap, 2, 0, false);
                TotalCmmdObj.msgList.Add(Firstcommand);
            }
            catch (Exception ee)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_PD_FRSISNK3_E6_PS_RDY_Not_Sent-> ConfigureGetSourceCap()" + ee);
            }
            return TotalCmmdObj;
        }

        private void ValidateVBUSDrop(PDMessage pdMsg)
        {
            // Logged at Error level so the timestamp shows up even when debug logging is off.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Message stop time:" + pdMsg.dStopTime.ToString());
            // Asks the real-time data manager for the clock tick where the sampled value crosses
            // the given thresholds after the PS_RDY stop time; a negative result means no such
            // point was found.
            long clockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, pdMsg.dStopTime, 0.1, 4.75, false);
            // A tick of zero is accepted, so only negative results are treated as not found.
            if ((double)clockTick > -1)
            {
                double vbusTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTick);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "VBUS drop time:" + vbusTime.ToString());
                if (vbusTime > 0)
                {
                    double timeDiff = vbusTime - pdMsg.dStopTime;
                    // Converts the gap from seconds to milliseconds. For example, a stop time of
                    // 1.2000 s and a VBUS time of 1.2105 s give 10.5 ms, which is within the 16.1
                    // ms limit.
                    double ResTime = timeDiff * 1000;
                    if (ResTime <= 16.1)
                    {
                        testObj.TestResultObject.UpdateTestDesc("DUT response time:(" + ResTime.ToString("#0.######") + " mS),spec limit time interval is:[<= 16.1000000 mS]");
                        // A response inside the limit is marked OverrideFail rather than Passed,
                        // so the final verdict is left open and not automatically passed.
                        testObj.TestResultObject.UpdateTestResult(TestResult.OverrideFail);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestDesc("DUT response time:(" + ResTime.ToString("#0.######") + " mS),spec limit time interval is:[<= 16.1000000 mS]");
                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);

                    }
                }
                else
                {
                    // A non-positive VBUS time is reported the same way as a missing crossing.
                    testObj.TestResultObject.UpdateTestDesc("DUT not response within spec limit time interval:[<= 16.1000000 mS]");
                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestDesc("DUT not response within spec limit time interval:[<= 16.1000000 mS]");
                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
            }

        }

        /// <summary>
        /// Scans from iStartIndex for the first message whose type and tester flag match msgSeq. It
        /// then walks forward while the next message has the same type and returns the last one in
        /// that run. The run length goes into msgSeq.iOccurnInd. Example: [Accept, PS_RDY, PS_RDY,
        /// PS_RDY, GoodCRC] from 0 returns the PS_RDY at index 3 with count 3.
        /// </summary>
        private PDMessage GetLastOccurance_PDMessage(List<PDMessage> msgList, ref ValidateMsgSeq msgSeq, int iStartIndex)
        {
            PDMessage pdMsg = null;
            try
            {
                // The count starts at 1 so the first match counts itself; every same-type
                // successor adds one.
                int msgCnt = 1;
                for (int i = iStartIndex; i < msgList.Count; i++)
                {
                    if (msgList[i].msgType == msgSeq.MsgTyp && msgList[i].IsTesterMsg == msgSeq.IstesterMsg)
                    {
                        // The neighbour check compares only the message type, so a successor with
                        // a different tester flag still increments the count. The scan then skips
                        // past it until another full match appears.
                        if (i + 1 < msgList.Count)
                        {
                            if (msgList[i + 1].msgType == msgSeq.MsgTyp)
                            {
                                msgCnt++;
                                continue;
                            }
                        }                        
                        // Reached when the run ends or the list ends, so a match in the last slot
                        // is returned with the count accumulated so far.
                        pdMsg = msgList[i];
                        msgSeq.iOccurnInd = msgCnt;
                        break;
                    }
                }

            }
            catch (Exception ee)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetLastOccurance_PDMessage()" + ee);
            }
            return pdMsg;
        }


        /// <summary>
        /// Returns true without re-checking when a verdict is already set, for example after a
        /// contract failure in ExecuteTestcase; otherwise the result is written to the result
        /// object and the method returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRet = false;
            try
            {
                if (this.testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    return true;
                }

                ValidateMsgSeq SeqTestTerminated = new ValidateMsgSeq(MsgType.Test_Terminated, RcvMsgFormType.MSGTYP_NO_VALUE, 0, SOP_TYPE.SOP_MSG, ValidateMsgSeq.INVALID_MSGID, MsgTypeSec.NoSecValidation);
                // A Test_Terminated entry on SOP decides the branch. Its absence is treated as the
                // DUT never starting the swap, and the VIF settings then choose the verdict.
                PDMessage pdMsg = m_ObjComm.objHelper.Get_PDMessage(msglist: m_ObjComm.m_StrmSrv.GetCCLineMsg, Getmsgtype: SeqTestTerminated, soptyp: SelvaDex.SOP_TYPE.SOP_MSG, testerinitmsg: null, startIndex: 0);
                if (pdMsg != null)
                {
                    int iOccurance = 0;
                    PDMessage pdMsgDrp = null;
                    ValidateMsgSeq FRS0 = new ValidateMsgSeq(MsgType.Test_Terminated, RcvMsgFormType.MSGTYP_NO_VALUE, 0, SOP_TYPE.SOP_MSG, ValidateMsgSeq.INVALID_MSGID, MsgTypeSec.NoSecValidation);
                    ValidateMsgSeq rcvFRS0 = new ValidateMsgSeq(MsgType.Accept, RcvMsgFormType.EQUAL_MSGTYP, 0, SOP_TYPE.SOP_MSG, ValidateMsgSeq.INVALID_MSGID, MsgTypeSec.NoSecValidation);
                    // Each ValidatePDmsg_VDMmsgSeq call checks that the first sequence is followed
                    // by the second. It leaves the found packet index in the first object's
                    // iPktIndex, which the next stage uses as its starting point.
                    if (m_ObjComm.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, FRS0, rcvFRS0, false, false, false, false))
                    {
                        var iFRS0Index = FRS0.iPktIndex;
                        // FRS0 is rebuilt from the index found for each stage, chaining
                        // Test_Terminated, then Accept, then PS_RDY in order. If any link is
                        // missing, the nested blocks are skipped and the method writes no
                        // description of its own.
                        FRS0 = new ValidateMsgSeq(MsgType.Accept, RcvMsgFormType.EQUAL_MSGTYP, 0, SOP_TYPE.SOP_MSG, iFRS0Index, MsgTypeSec.NoSecValidation);

                        ValidateMsgSeq AcceptMsg = new ValidateMsgSeq(MsgType.PS_RDY, RcvMsgFormType.EQUAL_MSGTYP, 0, SOP_TYPE.SOP_MSG, ValidateMsgSeq.INVALID_MSGID, MsgTypeSec.NoSecValidation);
                        if (m_ObjComm.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, FRS0, AcceptMsg, false, false, false, false))
                        {
                            var iAcceptIndex = FRS0.iPktIndex;
                            FRS0 = new ValidateMsgSeq(MsgType.PS_RDY, RcvMsgFormType.EQUAL_MSGTYP, 0, SOP_TYPE.SOP_MSG, iAcceptIndex, MsgTypeSec.NoSecValidation);

                            ValidateMsgSeq psRdyMsg = new ValidateMsgSeq(MsgType.PS_RDY, RcvMsgFormType.MSGTYP_NO_VALUE, 0, SOP_TYPE.SOP_MSG, ValidateMsgSeq.INVALID_MSGID, MsgTypeSec.NoSecValidation);
                            if (m_ObjComm.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, FRS0, psRdyMsg, false, false, false, false))
                            {
                                // The count starts at the Accept index, so PS_RDY messages before
                                // the swap's Accept do not inflate the retry count.
                                PDMessage lastOccurance_PSRDY = GetLastOccurance_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, ref psRdyMsg, iAcceptIndex);
                                if (lastOccurance_PSRDY != null)
                                {
                                    iOccurance = psRdyMsg.iOccurnInd;
                                    // Two or more back-to-back PS_RDY messages show the DUT
                                    // retried after getting no GoodCRC. A single PS_RDY means it
                                    // was acknowledged, which matches the failure text below.
                                    if (iOccurance >= 2)
                                    {
                                        RetryCountValidation(iOccurance, "PS_RDY");

                                        // Hard_Reset is searched for in the Port A total message
                                        // list, starting from the position tied to the last
                                        // PS_RDY's global index.
                                        ValidateMsgSeq HRSet = new ValidateMsgSeq(MsgType.HardReset, RcvMsgFormType.MSGTYP_NO_VALUE, 0, SOP_TYPE.HARD_RESET, lastOccurance_PSRDY.ActualGlobalIndex, MsgTypeSec.NoSecValidation);
                                        pdMsgDrp = GetLastOccurance_PDMessage(m_ObjComm.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList, ref HRSet, HRSet.iPktIndex);
                                        if (pdMsgDrp == null)
                                        {
                                            // If no Hard_Reset is found, a Sink_FR_Swap entry of
                                            // type FRSwap after the same point is also accepted as
                                            // the DUT's recovery.
                                            ValidateMsgSeq SinkFRSwap = new ValidateMsgSeq(MsgType.Sink_FR_Swap, RcvMsgFormType.MSGTYP_NO_VALUE, 0, SOP_TYPE.FRSwap, lastOccurance_PSRDY.ActualGlobalIndex, MsgTypeSec.NoSecValidation);
                                            pdMsgDrp = GetLastOccurance_PDMessage(m_ObjComm.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList, ref SinkFRSwap, SinkFRSwap.iPktIndex);
                                        }

                                        if (pdMsgDrp == null)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send Hard_Reset and no Error_Recovery");
                                        }
                                        else
                                        {
                                            ValidateMsgSeq GoodCRCMsg = new ValidateMsgSeq(MsgType.GoodCRC, RcvMsgFormType.EQUAL_MSGTYP, 0, SOP_TYPE.SOP_MSG, ValidateMsgSeq.INVALID_MSGID, MsgTypeSec.NoSecValidation);
                                            // The GoodCRC after the last PS_RDY bounds the window.
                                            // The recovery entry must fall between that PS_RDY and
                                            // this GoodCRC by global index, otherwise the DUT did
                                            // something else first.
                                            PDMessage pdMsgEnd = GetLastOccurance_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, ref GoodCRCMsg, lastOccurance_PSRDY.ActualGlobalIndex);
                                            if (pdMsgEnd != null)
                                            {
                                                if (pdMsgDrp.ActualGlobalIndex >= lastOccurance_PSRDY.ActualGlobalIndex && pdMsgDrp.ActualGlobalIndex <= pdMsgEnd.ActualGlobalIndex)
                                                {
                                                    ValidateVBUSDrop(lastOccurance_PSRDY);
                                                }
                                                else
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                                    testObj.TestResultObject.UpdateTestDesc("DUT initiated unexpected sequence before sending HR or Error Recovery.");
                                                }
                                            }
                                            else
                                            {
                                                // With no closing GoodCRC there is no window to
                                                // check, so the timing is measured directly.
                                                ValidateVBUSDrop(lastOccurance_PSRDY);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc("Tester respond GoodCRC to PS_RDY message");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                    testObj.TestResultObject.UpdateTestDesc("DUT failed to respond PS_RDY message");
                                }
                            }
                        }
                    }
                }
                else
                {
					// The VIF FRS Type-C current value decides the verdict. Not_Supported makes
					// the test NotExecuted, Default_Power counts as a failure to swap, and any
					// other value fails with a note that the parameter was not updated.
					if(ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.FRS_Type_C_Current) == Status.Not_Supported)
					{
						testObj.TestResultObject.UpdateTestResult(TestResult.NotExecuted);
						testObj.TestResultObject.UpdateTestDesc("DUT unable to support for FR_Swap sequence and VIF parameter FR_SWAP_SUPPORTED_AS_INITIAL_SINK is NO");						
					}
					else if(ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.FRS_Type_C_Current) == Status.Default_Power)
					{
						testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
						testObj.TestResultObject.UpdateTestDesc("DUT failed to initiate FR_Swap message and VIF parameter FR_SWAP_SUPPORTED_AS_INITIAL_SINK is YES");						
					}
					else
					{
						testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
						testObj.TestResultObject.UpdateTestDesc("DUT failed to initiate FR_Swap message and VIF parameter FR_SWAP_SUPPORTED_AS_INITIAL_SINK is not updated");						
					}
                }
            }
            catch (Exception ee)
            {
                bRet = false;
                // The log text names ExecuteTestcase even though it comes from this method, so
                // search the debug log for that label when tracing validation errors.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_PD_FRSISNK3_E6_PS_RDY_Not_Sent-> ExecuteTestcase()" + ee);
            }
            return bRet;
        }

    }
}
