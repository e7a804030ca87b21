/*
 * Runs a fast role swap check in which the tester's FR_Swap PS_RDY is configured with 383. During
 * the run, the tester changes its configuration and source capabilities before external power
 * comes on. The role swap, sink capability, contract and Get_Sink_Cap steps match
 * TD_PD_FRSISRC3_E4_PS_RDY_Not_Sent, and so does the 60.0 timing check on the assertion capture.
 * After the contract this case applies Port1_FR_SWAP_Config and, once Sink_Cap is seen, loads a
 * single 5.0/3.0 source profile. ValidateTest hands all protocol checking to
 * m_ObjComm.ValidateFR_Swap_protocol, and only while the result is still Require_Validation.
 */
using System;
using System.Collections.Generic;
using BeltaRex;
using SelvaDex;
using System.Windows.Forms;
using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule.PD3_Compliance_Tests
{
    /// <summary>
    /// testCase and ObjComm must be assigned before ExecuteTestcase or ValidateTest is called,
    /// because both are dereferenced without a null check.
    /// </summary>
    public class TD_PD_FRSISRC3_E5_PSSourceOnTimer_Deadline : ITestCase
    {
        #region Definations
        PD_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Assigned from m_ObjComm.objTester after the first pause. The finally block checks it for
        /// null and skips the tester reset if an earlier step threw.
        /// </summary>
        PD_Controller objTester = null;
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
            // Returns an empty list-type group, so nothing is pre-loaded for Port 1.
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

        #region ExecuteTestcase
        /// <summary>
        /// This is the procedure for executing test case.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            try
            {
                // A Source DUT gets PR_SWAP and a Sink DUT gets DR_SWAP; any other type skips the
                // swap.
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
                // Single sink profile with 5.0 and 0.5 as its first two arguments and the FR_Swap
                // Type-C current set to Default_USB_Power.
                PowerProfile MaxPower_TestPort = new PowerProfile(5.0, 0.5, false, PowerSupplyType.PD_Power, 0, ProgrammablePowerSupplyType.EMarkerCable);
                MaxPower_TestPort.Fast_Role_Swap_USB_Type_C_Current = FRSwap.Default_USB_Power;
                powerProfileList.Add(MaxPower_TestPort);

                m_ObjComm.objTester.SetSinkCapabilities(powerProfileList);

                m_ObjComm.WaitFor(1000);
                objTester = m_ObjComm.objTester;

                m_ObjComm.objTester.ControlExternalPowerConnector(false);

                //Intialize PD4-Contract with keeping ext-power off.
                ReturnStatus rStatus = m_ObjComm.SimulatePDContract(ControllerConfigEnum.Port1_CCline, RpValue.Default_USB_Power, new Configure_PDC(MsgType.RequestMessage), testObj.DisplayName, true, ModuleHelper.GetPort1ChannelConfiguration(), true);
                // Applied right after SimulatePDContract and before rStatus is checked, so
                // Port1_FR_SWAP_Config is set even when the contract failed.
                objTester.SetControllerConfiguration(ControllerConfigEnum.Port1_FR_SWAP_Config);

                if (rStatus.Status)
                {
                    // FR_Swap detection threshold (550, 52) and the tester's own FR_Swap disabled;
                    // FR_swap_Enable(true) in finally undoes the latter only if objTester is set.
                    m_ObjComm.objTester.CClineThresholdfor_FRswapDetection(550, 52, false);
                    m_ObjComm.objTester.FR_swap_Enable(false);

                    m_ObjComm.WaitFor(2000);

                    // Blocks for 5000 plus the group's Tx/Rx time, then the capture is searched
                    // for the DUT's Sink_Cap after the tester's Get_Sink_Cap.
                    SendGetSinkCapMessage();

                    ValidateMsgSeq reqMsgSeq = new ValidateMsgSeq(MsgType.GetSinkCapMsg, true);
                    ValidateMsgSeq goodCrcMsgSeq = new ValidateMsgSeq(MsgType.Sink_Cap_Msg, false);

                    PDMessage CollectNext_msg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, goodCrcMsgSeq, SOP_TYPE.TYPE0, reqMsgSeq);
                    if (CollectNext_msg != null)
                    {
                        // Replaces the tester's source capabilities with one profile built from
                        // 5.0 and 3.0, passing the remaining limits to SetSourceCapabilities as
                        // given.
                        List<PowerProfile> powerProfileSRCList = new List<PowerProfile>();
                        powerProfileSRCList.Add((new PowerProfile(5.0, 3.0,
                                 false, PowerSupplyType.PD_Power, 0, ProgrammablePowerSupplyType.EMarkerCable)));
                        objTester.SetSourceCapabilities(powerProfileSRCList, 5.0, 0.1, 5.0, 2.0, 5.0, 3.0);

                        // FRS PS_RDY is set with 383 for this run; the finally block sets it back
                        // to 5.
                        objTester.Config_PS_RDY(PS_RDY_Type.FRS, true, true, 383);


                        objTester.ControlExternalPowerConnector(true);

                        // Fixed capture window after power is switched on; both FR_Swap timing
                        // entries are read only after it.
                        m_ObjComm.WaitFor(60000);

                        PDMessage CollectNext_Initialmsg = m_ObjComm.objHelper.GetFRswap_timingMessage(m_ObjComm.m_StrmSrv.GetAssertionMsgs, false);
                        PDMessage CollectNext_msg_PsRdy = m_ObjComm.objHelper.GetFRswap_timingMessage(m_ObjComm.m_StrmSrv.GetAssertionMsgs, true);

                        if (CollectNext_Initialmsg != null && CollectNext_msg_PsRdy != null)
                        {
                            // The gap is taken in either order. For example, 12.0 and 80.0 give
                            // 68.0, above 60.0, so the result becomes Warning; a gap of 60.0 or
                            // less changes nothing.
                            if (Math.Abs(CollectNext_msg_PsRdy.dStartTime - CollectNext_Initialmsg.dStartTime) > 60.0)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                testObj.TestResultObject.UpdateTestDesc(
                                    "DUT initiated FR_Swap signal at " + ModuleHelper.FormatTime(Math.Abs(CollectNext_msg_PsRdy.dStartTime - CollectNext_Initialmsg.dStartTime), Units.Time_ms)
                                    + " Limit (>60Sec)", -1, false);
                            }
                        }

                        // A missing initial FR_Swap entry is Fail even if the PS_RDY entry was
                        // found. An initial entry without a PS_RDY entry records nothing here.
                        if (CollectNext_Initialmsg == null)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT is not initiated FR_Swap signal.", -1, false);
                        }
                    }
                    else
                    {
                        // If the request itself was captured, the DUT did not reply. If it is
                        // absent, the tester never sent it, and that path records Error.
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
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode_Enabled, "TD_PD_FRSISRC3_E5_PSSourceOnTimer_Deadline-> ExecuteTestcase()" + ex, DebLogIdentifier.DEFAULT);
            }
            finally
            {
                if (objTester != null)
                {
                    objTester.Config_PS_RDY(PS_RDY_Type.FRS, true, true, 5);//Config back to default value
                    objTester.ControlExternalPowerConnector(false);//turn off Ext-power
                    objTester.FR_swap_Enable(true);
                }
                // Stop_Service runs whether or not the tester reset above ran.
                m_ObjComm.Stop_Service(testObj.DisplayName);
            }
            // Results go through TestResultObject; the returned value stays false.
            return bRetVal;
        }
        #endregion ExecuteTestcase
        /// <summary>
        /// This is the procedure for Validating test case.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            try
            {
                // Any result other than Require_Validation returns true without looking at the
                // capture.
                if (testCase.TestResultObject.TestResult == TestResult.Require_Validation)
                {
                    PDMessage PDMsg_Source_FR_Swap = null;
                    PDMessage PDMsg_PsRdy = null;
                    PDMessage AMSrstMsg = null;

                    // ValidateFR_Swap_protocol gets TestResultObject and the CC-line capture and
                    // records the outcome there; the FR_Swap, PS_RDY and AMS messages it returns
                    // stay local to this block.
                    m_ObjComm.ValidateFR_Swap_protocol(testObj.TestResultObject, true, m_ObjComm.m_StrmSrv.GetCCLineMsg, out PDMsg_Source_FR_Swap, out PDMsg_PsRdy, out AMSrstMsg);
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode_Enabled, "TD_PD_FRSISRC3_E5_PSSourceOnTimer_Deadline-> ValidateTest()" + ex, DebLogIdentifier.DEFAULT);
            }
            return bRetVal;
        }

        #region GetSinkCapMsg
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
                // IsTesterCommEn is false while the Get_Sink_Cap group is built, and the finally
                // block restores it to true even if building throws.
                m_ObjComm.objTester.IsTesterCommEn = false;
                objControllerConfigList.cfgType = FwMsgCfgType.FwMsgCfgListType;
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
            // sends it, and waits 5000 plus the group's Tx/Rx time.
            m_ObjComm.objTester.ConfigGroupMsgs(sinkCapGrp, FwMsgGroupCategory.FwMsgGroupUserType);
            m_ObjComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Port1_SRC_PDy_Messages);
            m_ObjComm.WaitFor(5000 + sinkCapGrp.GetTotalTime_TxRx());
        }
        #endregion GetSinkCapMsg
        #endregion member functions
    }
}
