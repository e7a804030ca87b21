/*
 * Runs a fast role swap check with the DUT as the initial sink. The tester acts as source with Rp
 * 1.5A and offers a sink profile that advertises 1.5 A fast-swap current. After the contract,
 * ExecuteTestcase sends Get_Source_Cap under PSFail_TD, suppresses several tester messages, sets a
 * send count for Accept and raises the fast-swap signal. ValidateTest then reads the captured
 * CC-line list to find what follows the DUT's FR_Swap and the tester's GoodCRC, and times any
 * reset or error recovery against 45.00. Both methods share m_ObjComm and write verdicts into
 * testObj's result object rather than into their return values.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.PD3_Compliance_Tests;

namespace USB_PDModule.PD3_Compliance_Tests
{
    class TD_PD_FRSISNK3_E3_SenderResponseTimer_Times_Out : ITestCase
    {
        /// <summary>
        /// Wraps testObj, which supplies DisplayName and TestResultObject to every method, so it
        /// must be set before ExecuteTestcase runs.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        /// <summary>
        /// Every step of both test methods dereferences m_ObjComm, so this must be assigned before
        /// either runs.
        /// </summary>
        public PD_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// Builds an empty group typed NoConfig. If that throws, the exception is logged and the
        /// group is still returned.
        /// </summary>
        public FwMsgGrp Configure()
        {
            FwMsgGrp fwMsgGrp = new FwMsgGrp();
            try
            {
                fwMsgGrp.cfgType = FwMsgCfgType.NoConfig;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, "TD_PD_FRSISNK3_E3_SenderResponseTimer_Times_Out-> Configure()" + ex, DebLogIdentifier.AppFrameworkEXLog);
            }
            return fwMsgGrp;
        }
        public bool ExecuteTestcase()
        {
            // No path sets this to true, so the method returns false even when it succeeds. The
            // outcome is read from testObj.TestResultObject instead.
            bool status = false;
            try
            {

                m_ObjComm.m_PrevMsgind = 0;

                objTester = m_ObjComm.objTester;
                // One source capability (first argument 1) with the values 5.00 and 3.00, followed
                // by zeros.
                objTester.SetSourceCapabilities(1, 5.00, 3.00, 0, 0, 0, 0);                
                List<PowerProfile> lstPowerProfile = new List<PowerProfile>();
                // This single fixed profile (5.00, 0.500) is the tester's sink capability. It is
                // the reply the DUT sees to its Get_Sink_Cap, and its FRS current field is set to
                // 1.5 A just below.
                PowerProfile powerprofile1 = new PowerProfile(5.00, 0.500, false, PowerSupplyType.Fixed, 0, ProgrammablePowerSupplyType.PPS, 0);
                powerprofile1.Fast_Role_Swap_USB_Type_C_Current = FRSwap.FRSwap_1_5A;
                lstPowerProfile.Add(powerprofile1);
                objTester.SetSinkCapabilities(lstPowerProfile);

                //bring up with DUT
                ReturnStatus status_get_Src = m_ObjComm.SimulatePDContract(ControllerConfigEnum.Source, RpValue.Rp_1_5A, new Configure_PDC(MsgType.NoMsg), testObj.DisplayName, true, ModuleHelper.GetPort1ChannelConfiguration(), true, null, 8, Request_Cfg_Type.MaxCurrent, false, false, true, 10);
                // Only a successful contract leads to the fast-swap stimulus. Otherwise the run is
                // marked Failed here, and ValidateTest returns early because the result is no
                // longer NotExecuted.
                if (status_get_Src.Status)
                {
                    //SRC_Req
                    FwMsgGrp fwMsgGrp = ConfigureGetSourceCap();
                    fwMsgGrp.cfgType = FwMsgCfgType.NoConfig;
                    m_ObjComm.objTester.ConfigGroupMsgs(fwMsgGrp, FwMsgGroupCategory.NoCategory);
                    m_ObjComm.objTester.SetControllerConfiguration(ControllerConfigEnum.PSFail_TD);
                    // The wait grows with the group's own transfer time. For example, if
                    // GetTotalTime_TxRx returned 40, the wait would be 5040.
                    m_ObjComm.WaitFor(5000 + fwMsgGrp.GetTotalTime_TxRx());
                    //check get sink_cap from DUT
                    ValidateMsgSeq ValidateMsg = new ValidateMsgSeq(MsgType.GetSinkCap, false, 0, SOP_TYPE.SOP, 0);
                    ValidateMsgSeq ValidateMsgRes = new ValidateMsgSeq(MsgType.SinkCap, true, 0, SOP_TYPE.SOP, 0);
                    // Looks for the tester's SinkCap following the DUT's GetSinkCap, searching
                    // from index 0. Either outcome only adds a description and never changes the
                    // verdict.
                    PDMessage sinkcap_SOP = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, ValidateMsgRes, SOP_TYPE.SOP, ValidateMsg, 0);
                    if (sinkcap_SOP != null)
                    {
                        testObj.TestResultObject.UpdateTestDesc("DUT sent Get_Sink_Cap message", -1, false);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestDesc("DUT not sent Get_Sink_Cap message.In Bring Up time DUT should send Get_Sink_Cap message", -1, false);
                    }

                    int prevIndex;
                    prevIndex = m_ObjComm.GetMsgCount(1);
                    
                    // Stops the tester from sending power-supply control, all Source_Capabilities
                    // and Get_Sink_Cap messages. This keeps the traffic after the fast-swap signal
                    // limited to the DUT's FR_Swap handling.
                    objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() { TesterDisableMessages.PScontrol, TesterDisableMessages.AllSrcCapMessages, TesterDisableMessages.Get_Sink_Cap }, false, false);
                    // Sets a count of 1 for Accept. ValidateTest treats an Accept right after the
                    // FR_Swap as Incomplete, so the run depends on this setting.
                    objTester.CfgCnt_Not_To_Send_Packet(1, MsgType.Accept, VDM_CMD.Attention, true);
                    objTester.FRS_Signal_Init();
                    // The 15000 wait gives the DUT time to send FR_Swap and its follow-up, so they
                    // are in the captured list before ValidateTest reads it.
                    m_ObjComm.WaitFor(15000);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                    testObj.TestResultObject.UpdateTestDesc("PD-Contract failed, verify setup and re-run.", -1, false);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, "TD_PD_FRSISNK3_E3_SenderResponseTimer_Times_Out-> ExecuteTestcase()" + ex, DebLogIdentifier.AppFrameworkEXLog);
            }
            finally
            {
                // Runs on every path, including a failed contract or an exception. It calls
                // ConfigureTesterDisableMessages again with a null list and the second flag set to
                // true, then stops the service for this test.
                objTester.ConfigureTesterDisableMessages(null, true, false); 
                m_ObjComm.Stop_Service(testObj.DisplayName, true, testObj);
            }
            return status;
        }
        /// <summary>
        /// Depends on the message list captured during ExecuteTestcase. It returns true only on the
        /// early exit and false otherwise; the verdict itself goes into the result object.
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;
            try
            {
                // A result other than NotExecuted means ExecuteTestcase already decided the
                // outcome, for example a failed contract, so nothing is re-checked.
                if (testCase.TestResultObject.TestResult != TestResult.NotExecuted)
                {
                    return true;
                }
                //either soft reset or hard reset only should be sent
                ValidateMsgSeq validatemsg = new ValidateMsgSeq(MsgType.FR_Swap, false, 0, SOP_TYPE.SOP, 0);
                // The false flag selects a message that is not from the tester, so this finds the
                // DUT's first FR_Swap on SOP.
                PDMessage msg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, validatemsg, SOP_TYPE.SOP, null, 0);
                if (msg != null)
                {
                    PDMessage nmsg = null;
                    int tindex = 0;
                    // Finds the first DUT FR_Swap at i that is directly followed by a tester
                    // GoodCRC at i + 1. For FR_Swap at 10, GoodCRC at 11 and Hard_Rst at 12,
                    // tindex becomes 11 and nmsg is entry 12. If the GoodCRC is the last entry,
                    // nmsg stays null.
                    for (int i = 0; i < m_ObjComm.m_StrmSrv.GetCCLineMsg.Count; i++)
                    {
                        if (m_ObjComm.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.FR_Swap && m_ObjComm.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == false)
                        {
                            if (m_ObjComm.m_StrmSrv.GetCCLineMsg.Count > i + 1)
                            {
                                if (m_ObjComm.m_StrmSrv.GetCCLineMsg[i + 1].msgType == MsgType.GoodCRC && m_ObjComm.m_StrmSrv.GetCCLineMsg[i + 1].IsTesterMsg == true)
                                {
                                    tindex = i + 1;
                                    if (m_ObjComm.m_StrmSrv.GetCCLineMsg.Count > i + 2)
                                        nmsg = m_ObjComm.m_StrmSrv.GetCCLineMsg[i + 2];

                                    break;
                                }
                            }
                        }
                    }


                    // nmsg is null when no FR_Swap was directly acknowledged by the tester, or
                    // when nothing came after the GoodCRC. That case is reported as Incomplete,
                    // not Failed.
                    if (nmsg != null)
                    {
                        // Index tindex + 1 is i + 2, the same entry held in nmsg. Each branch
                        // below classifies the DUT's first message after the acknowledged FR_Swap.
                        if (m_ObjComm.m_StrmSrv.GetCCLineMsg[tindex + 1].msgType == MsgType.Hard_Rst)
                        {
                            //Validate Hard reset only
                            validatemsg = new ValidateMsgSeq(MsgType.FR_Swap, false, 0, SOP_TYPE.SOP, tindex - 1);
                            // Times from the FR_Swap at tindex - 1 to a Hard_Rst of type SOP_P
                            // against 45.00, with -1.0 as the other bound. Only this branch passes
                            // true as the last flag.
                            ValidateMsgSeq validatemsgres = new ValidateMsgSeq(MsgType.Hard_Rst, false, 0, SOP_TYPE.SOP_P, 0);
                            m_ObjComm.objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, validatemsg, validatemsgres, 45.00, -1.0, true, tindex - 1);
                        }
                        else if (m_ObjComm.m_StrmSrv.GetCCLineMsg[tindex + 1].msgType == MsgType.Soft_Rst)
                        {
                            //Validate soft reset only
                            //DUT should not send hard reset
                            validatemsg = new ValidateMsgSeq(MsgType.FR_Swap, false, 0, SOP_TYPE.SOP, tindex - 1);
                            // The Soft_Rst search starts at tindex + 1, which is the entry
                            // holding nmsg.
                            ValidateMsgSeq validatemsgres = new ValidateMsgSeq(MsgType.Soft_Rst, false, 0, SOP_TYPE.SOP, tindex + 1);
                            m_ObjComm.objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, validatemsg, validatemsgres, 45.00, -1.0, false, tindex - 1);
                        }
                        else if (m_ObjComm.m_StrmSrv.GetCCLineMsg[tindex + 1].msgType == MsgType.Error_Recovery)
                        {
                            //Validate error_recovery only
                            //DUT should not send hard reset
                            validatemsg = new ValidateMsgSeq(MsgType.FR_Swap, false, 0, SOP_TYPE.SOP, tindex - 1);
                            // Error recovery is matched by its own SOP_TYPE.Error_Recovery rather
                            // than by SOP.
                            ValidateMsgSeq validatemsgres = new ValidateMsgSeq(MsgType.Error_Recovery, false, 0, SOP_TYPE.Error_Recovery, 0);
                            m_ObjComm.objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, validatemsg, validatemsgres, 45.00, -1.0, false, tindex - 1);
                        }
                        else if (nmsg.msgType == MsgType.Accept)
                        {
                            // An Accept here means the tester acknowledged the swap despite the
                            // setup in ExecuteTestcase, so the timeout could not be exercised.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                            testObj.TestResultObject.UpdateTestDesc("Tester respond Accept to FR_Swap message", -1, false);
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send Hard_Reset and no Error_Recovery", -1, false);
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to respond FR_Swap Message, please re-run again.", -1, false);
                    }
                }
                else
                {
                    // Without any DUT FR_Swap, the VIF field decides the verdict: NO gives NA, YES
                    // gives Failed, and an unset (null) value also gives Failed.
                    SelvaDex.Status? capability46_2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                        GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.FR_SWAP_SUPPORTED_AS_INITIAL_SINK);
                    if (capability46_2 == SelvaDex.Status.NO)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                        testObj.TestResultObject.UpdateTestDesc("DUT unable to support for FR_Swap sequence and VIF parameter FR_SWAP_SUPPORTED_AS_INITIAL_SINK is NO", -1, false);
                    }
                    else if (capability46_2 == SelvaDex.Status.YES)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to initiate FR_Swap message and VIF parameter FR_SWAP_SUPPORTED_AS_INITIAL_SINK is YES", -1, false);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to initiate FR_Swap message and VIF parameter FR_SWAP_SUPPORTED_AS_INITIAL_SINK is not updated", -1, false);
                    }
                }
            }
            catch (Exception ex)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, "TD_PD_FRSISNK3_E3_SenderResponseTimer_Times_Out-> ExecuteTestcase()" + ex, DebLogIdentifier.AppFrameworkEXLog);
            }
            return status;
        }
        /// <summary>
        /// Builds a one-message group whose header is GetSourceCap with the value 2. If
        /// construction throws, the exception is logged and the partly filled group is returned.
        /// </summary>
        public FwMsgGrp ConfigureGetSourceCap()
        {
            FwMsgGrp fwMsgGrp = new FwMsgGrp();
            try
            {
                fwMsgGrp.cfgType = FwMsgCfgType.NoConfig;
                FwMsgCfg msgCfg = new FwMsgCfg(true, true);              
                msgCfg.UpdateHeader(MsgType.GetSourceCap, 2);
                fwMsgGrp.msgList.Add(msgCfg);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, "TD_PD_FRSISNK3_E3_SenderResponseTimer_Times_Out-> ConfigureGetSourceCap()" + ex, DebLogIdentifier.AppFrameworkEXLog);
            }
            return fwMsgGrp;
        }
        private PD_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Copied from m_ObjComm.objTester at the start of ExecuteTestcase, then used again in its
        /// finally block.
        /// </summary>
        private PD_Controller objTester = null;
        private TestCaseDetails testObj = null;        
    }
}
