using AppFrameWork;
using Flir.Atlas.Image;
using Flir.Atlas.Live;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Management;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule.PD3_Compliance_Tests
{
    /// <summary>
    /// This class contains the methods for Verifying prior to sending separate Hard and/orCable Resets, a Source supporting Fast Role Swap
    /// SHALL start the tFRSwapInit timer, (which starts immediately), and if the timer expires,
    /// transition to Sink Standby, not send any separate Hard and/orCable Resets, and assert its Sink Rp flags.
    /// </summary>
    class TD_PD_FRSISNK3_E5_PSSourceOffTimer_Timeout : ITestCase
    {
        /// <summary>
        /// State is kept per run; objTester is only assigned inside ExecuteTestcase, so the finally
        /// block depends on that assignment having happened.
        /// </summary>
        private PD_TesterCommCfg m_ObjComm = null;
        private PD_Controller objTester = null;
        private TestCaseHelper.TestCaseDetails testObj = null;
        public TestCaseHelper.TestCaseDetails testCase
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
        /// This function will used to configure only C-to-C test cases required messages.
        /// </summary>
        /// <returns>returns group of FWMsgs</returns>
        /// 
        public FwMsgGrp Configure()
        {
            // Only the config type is set here; the messages for this test are built in
            // ConfigureGetSourceCap.
            FwMsgGrp objMsgGrp = new FwMsgGrp();
            try
            {
                objMsgGrp.cfgType = FwMsgCfgType.SourceDefault;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "TD_PD_FRSISNK3_E5_PSSourceOffTimer_Timeout-> Configure()" + ex, DebLogIdentifier.AppFW);
            }
            return objMsgGrp;
        }
        /// <summary>
        /// /// This method execute testcase main steps.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool RetValue = false;
            try
            {
                m_ObjComm.m_PrevMsgind = 0;
                objTester = m_ObjComm.objTester;
                // The tester offers one fixed source capability and then advertises a single sink
                // profile with default USB FRS current, which gives the device a partner it can
                // swap roles with.
                objTester.SetSourceCapabilities(1, 5, 3, 0, 0, 0, 0);
                List<PowerProfile> prfList = new List<PowerProfile>();
                PowerProfile profile = new PowerProfile(5, 0.5, false, PowerSupplyType.Battery, 0, ProgrammablePowerSupplyType.Programmable_and_Variable_Power_Supply_PPS, 0);
                profile.Fast_Role_Swap_USB_Type_C_Current = FRSwap.FRS_Default_USB_ONLY;
                prfList.Add(profile);
                objTester.SetSinkCapabilities(prfList);

                //src cap:Fix-1(1)
                ReturnStatus retStatus = m_ObjComm.SimulatePDContract(ControllerConfigEnum.UFP_AS_SOURCE, RpValue.Rp3_0, new Configure_PDC(MsgType.Request), testObj.DisplayName, true, ModuleHelper.GetPort1ChannelConfiguration());
                // Every later step depends on a PD contract; without one the test fails straight
                // away and ValidateTest sees a result that is no longer InProgress.
                if (retStatus.Status)
                {
                    FwMsgGrp objFrwGet = ConfigureGetSourceCap();
                    objFrwGet.cfgType = FwMsgCfgType.SourceDefault;
                    m_ObjComm.objTester.ConfigGroupMsgs(objFrwGet);
                    m_ObjComm.objTester.SetControllerConfiguration(ControllerConfigEnum.DRP);
                    // The 5 s margin is added to the time the configured messages need, so the
                    // device has room to answer after the role change to DRP.
                    m_ObjComm.WaitFor(5000 + objFrwGet.GetTotalTime_TxRx());
                    ValidateMsgSeq getSrcCapSeq = new ValidateMsgSeq(MsgType.Get_Source_Cap, false);
                    ValidateMsgSeq sendSrcCapSeq = new ValidateMsgSeq(MsgType.Source_Capabilities, true);
                    // The result of this search is only written to the description; a missing
                    // Get_Sink_Cap does not change the test result.
                    PDMessage msg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, sendSrcCapSeq, SOP_TYPE.SOP, getSrcCapSeq);
                    if (msg != null)
                    {
                        testObj.TestResultObject.UpdateTestDesc("DUT sent Get_Sink_Cap message", -1);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestDesc("DUT not sent Get_Sink_Cap message.In Bring Up time DUT should send Get_Sink_Cap message", -1);
                    }

                    // The stored message count is refreshed here so later searches start from the
                    // last transmitted packet.
                    m_ObjComm.GetMsgCount(1); // this method is called so we can get the previous packet every time from the last tx packet

                    // STEP (4)
                    // Turn OFF 5V so that DUT detects Fast Role Swap and triggers FRS sequence

                    //1.STEP 4(a).  Drop VBUS below vSinkDisconnect
                    objTester.Config_PS_RDY(PS_RDY_Type.HoldVBUSValid__disableSourceCap_SendPSRDY, true, true, 920);

                    //STEP 8.  Disable messages from origin to prevent DUT from sending messages
                    //STEP 9.  Disable GoodCRC response from the tester
                    List<TesterDisableMessages> objTstDisMsgs = new List<TesterDisableMessages>();
                    // With the tester's GoodCRC suppressed, the device sees its messages go
                    // unacknowledged; that is what drives it toward a reset in this test.
                    objTstDisMsgs.Add(TesterDisableMessages.GOODCRC__ALL_MESSAGE);

                    objTester.ConfigureTesterDisableMessages(objTstDisMsgs,false); // disable DUT good CRC 
                    objTester.CfgCnt_Not_To_Send_Packet(1, MsgType.Data, VDM_CMD.Discover_Modes); // DUT should not receives goodcrcpackets from tester 

                    //STEP 10. Tester should stop sending FRS signal
                    objTester.FRS_Signal_Init();
                    // The fixed 15 second wait gives the device time to act after the swap is
                    // triggered, before the capture is stopped.
                    m_ObjComm.WaitFor(15000);       // Wait 15 seconds before ImDebug

                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testObj.TestResultObject.UpdateTestDesc("PD-Contract failed, verify setup and re-run.");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "TD_PD_FRSISNK3_E5_PSSourceOffTimer_Timeout-> ExecuteTestcase()" + ex, DebLogIdentifier.AppFW);
            }
            finally
            {

                // These restore steps run even after an exception so the tester leaves this test
                // with PS_RDY timing and GoodCRC responses back to normal.
                objTester.Config_PS_RDY(PS_RDY_Type.HoldVBUSValid__disableSourceCap_SendPSRDY, true, true, 5);
                objTester.ConfigureTesterDisableMessages(null, true, false);
                // Stop_Service runs last, after the tester settings are restored.
                m_ObjComm.Stop_Service(testObj.DisplayName);
            }



            return RetValue;
        }
        /// <summary>
        /// /// This method validate output data.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool RetValue = false;

            try
            {
                // Any result already set, such as the Fail written when the contract could not be
                // made, is left as it is and reported as done.
                if (testCase.TestResultObject.TestResult != TestResult.InProgress)
                    return true;

                // STEP (5)
                // Verify that DUT triggers the Hard Reset or Error Recovery right after timeout of FRS tSourceOff timer is complete


                ValidateMsgSeq preMsgCondV = new ValidateMsgSeq(MsgType.Accept, false);
                // Whether the device sent an Accept at all decides the path: with one, the reset
                // timing is checked; without one, the outcome depends on the VIF capability.
                PDMessage PreMsg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, preMsgCondV, SOP_TYPE.SOP, null);
                if (PreMsg != null)
                {
                    ValidateMsgSeq preMsgCondTV = new ValidateMsgSeq(MsgType.Accept, false);

                    ValidateMsgSeq srcCapCondV = new ValidateMsgSeq(MsgType.UnChunk_Extd, true);
                    if (m_ObjComm.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject,m_ObjComm.m_StrmSrv.GetCCLineMsg, preMsgCondTV, srcCapCondV))
                    {
                        // The Accept index found by the sequence check above bounds the next
                        // search, so the UnChunk_Extd match is taken relative to that Accept and
                        // not to an earlier one in the capture.
                        int limit = preMsgCondTV.iPktIndex;
                        PDMessage msg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, srcCapCondV, SOP_TYPE.SOP, preMsgCondTV, limit);
                        if (msg != null)
                        {
                            //There might not be immediate next msgs
                            if (m_ObjComm.m_StrmSrv.GetCCLineMsg.Count > msg.MsgInd + 1 && m_ObjComm.m_StrmSrv.GetCCLineMsg[msg.MsgInd + 1].msgType == MsgType.GoodCRC && m_ObjComm.m_StrmSrv.GetCCLineMsg[msg.MsgInd + 1].IsTesterMsg == false)
                            {
                                PDMessage msg2 = null;
                                // The capture can end right after the GoodCRC, so the count is
                                // checked before indexing msg.MsgInd + 2 to avoid running past the
                                // end of the list.
                                if (m_ObjComm.m_StrmSrv.GetCCLineMsg.Count > msg.MsgInd + 2)
                                { 
                                    msg2 = m_ObjComm.m_StrmSrv.GetCCLineMsg[msg.MsgInd + 2];
                                    if (msg2.msgType == MsgType.Hard_Reset)
                                    {
                                        ValidateMsgSeq preMsgTV = new ValidateMsgSeq(MsgType.UnChunk_Extd, true, msg.MsgInd);
                                        ValidateMsgSeq resetCondV = new ValidateMsgSeq(MsgType.Hard_Reset, false, 0, SOP_TYPE.Hard_Reset);//don't care for packetcount
                                        // The Hard_Reset condition uses the Hard_Reset SOP type,
                                        // so it is matched on that ordered set rather than on SOP;
                                        // 920 and 750 are passed as the timing limits.
                                        m_ObjComm.objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, preMsgTV, resetCondV, 920, 750, true, msg.MsgInd);
                                    }
                                    else if(msg2.msgType == MsgType.Cable_Reset)
                                    {
                                        ValidateMsgSeq preMsgTV = new ValidateMsgSeq(MsgType.UnChunk_Extd, true, msg.MsgInd);
                                        ValidateMsgSeq resetCondV = new ValidateMsgSeq(MsgType.Cable_Reset, false);//don't care for packetcount
                                        m_ObjComm.objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, preMsgTV, resetCondV, 920, 750, true, msg.MsgInd);
                                    }
                                    else if(msg2.msgType==MsgType.Soft_Reset)
                                    {
                                        // Unlike the Hard_Reset and Cable_Reset branches, this
                                        // passes msg.MsgInd as a later constructor argument with
                                        // SOP explicitly set, and passes false instead of true to
                                        // the timing check.
                                        ValidateMsgSeq preMsgTV = new ValidateMsgSeq(MsgType.UnChunk_Extd, true, 0, SOP_TYPE.SOP, msg.MsgInd);
                                        ValidateMsgSeq resetCondV = new ValidateMsgSeq(MsgType.Soft_Reset, false);//don't care for packetcount
                                        m_ObjComm.objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, preMsgTV, resetCondV, 920, 750, false, msg.MsgInd);
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        //M.24.LogsChange - Hardreset or errorr msg has been missed from descriptions.
                                        testObj.TestResultObject.UpdateTestDesc("DUT failed to send Hard_Reset and no Error_Recovery");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT failed to send Hard_Reset and no Error_Recovery");
                                }

                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DUT failed to send GoodCRC for Accept message");
                            }
                        }
                    }
                }
                else
                {
                    //Step-1
                    //Queries a VIF parameter of the DUT to ascertain if it is initial sink or not

                    // M.17.LogsChanges-Simmilar test cases has updated messages, hence updating description here as well
                    Status? frsSupported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.FR_Swap_Supported_As_Initial_Sink);
                    // A VIF value of NA blocks rather than fails, because the device does not
                    // claim Fast Role Swap as initial sink; YES or any other value means a swap
                    // was expected and did not happen.
                    if (frsSupported == Status.NA)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Block);
                        testObj.TestResultObject.UpdateTestDesc("DUT unable to support for FR_Swap sequence and VIF parameter FR_SWAP_SUPPORTED_AS_INITIAL_SINK is NO");
                    }
                    else if (frsSupported == Status.Supporting)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to initiate FR_Swap message and VIF parameter FR_SWAP_SUPPORTED_AS_INITIAL_SINK is YES");
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to initiate FR_Swap message and VIF parameter FR_SWAP_SUPPORTED_AS_INITIAL_SINK is not updated");
                    }
                }
            }
            catch (Exception ex)
            {
                RetValue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "TD_PD_FRSISNK3_E5_PSSourceOffTimer_Timeout-> ExecuteTestcase()" + ex, DebLogIdentifier.AppFW);
            }

            // This always returns false, even on a pass; the verdict is carried by
            // TestResultObject, not by the return value.
            return RetValue;
        }
        /// <summary>
        /// This function will used to configure only C-to-C test cases required messages.
        /// </summary>
        /// <returns>returns group of FWMsgs</returns>
        public FwMsgGrp ConfigureGetSourceCap()
        {
            FwMsgGrp objMsgGrp = new FwMsgGrp();
            try
            {
                objMsgGrp.cfgType = FwMsgCfgType.SourceDefault;
                FwMsgCfg objMessage = new FwMsgCfg();
                // Despite the method name, the message queued here is Get_Sink_Cap.
                objMessage.UpdateHeader(MsgType.Get_Sink_Cap, 2, 0);
                objMsgGrp.msgList.Add(objMessage);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "TD_PD_FRSISNK3_E5_PSSourceOffTimer_Timeout-> ConfigureGetSourceCap()" + ex, DebLogIdentifier.AppFW);
            }
            return objMsgGrp;
        }
    }
}
