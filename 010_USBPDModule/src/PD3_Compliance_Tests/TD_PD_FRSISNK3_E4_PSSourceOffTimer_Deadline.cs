/*
 * Brings up a contract with the DUT as initial sink in the same way as the FR_Swap timeout test.
 * Before raising the fast-swap signal, it configures PS_RDY as NotSend with the value 600, and in
 * finally it reconfigures it with 5. ValidateTest checks a chain in the captured CC-line list: DUT
 * FR_Swap, then tester Accept, then tester PS_Ready, then DUT PS_Ready. Each search starts from
 * the index found by the previous one. When the DUT sends no FR_Swap at all, the VIF parameter
 * FR_SWAP_SUPPORTED_AS_INITIAL_SINK decides between NA and Failed. Results go into testObj's
 * result object; the methods' return values do not carry them.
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
    class TD_PD_FRSISNK3_E4_PSSourceOffTimer_Deadline : ITestCase
    {
        /// <summary>
        /// Wraps testObj, whose DisplayName and TestResultObject every method uses, so it must be
        /// set before a run.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        /// <summary>
        /// Both ExecuteTestcase and ValidateTest dereference m_ObjComm throughout, so it must be
        /// assigned first.
        /// </summary>
        public PD_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// Builds an empty NoConfig group. Any exception is logged and the group is still returned.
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, "TD_PD_FRSISNK3_E4_PSSourceOffTimer_Deadline-> Configure()" + ex, DebLogIdentifier.AppFrameworkEXLog);
            }
            return fwMsgGrp;
        }
        public bool ExecuteTestcase()
        {
            // Never set to true, so the method returns false; the verdict lives in
            // TestResultObject.
            bool status = false;
            try
            {
                m_ObjComm.m_PrevMsgind = 0;
                objTester = m_ObjComm.objTester;
                objTester.SetSourceCapabilities(1, 5.00, 3.00, 0, 0, 0, 0);                
                List<PowerProfile> lstPowerProfile = new List<PowerProfile>();
                // The single fixed sink profile (5.00, 0.500) advertises 1.5 A fast-swap current
                // to the DUT.
                PowerProfile powerprofile1 = new PowerProfile(5.00, 0.500, false, PowerSupplyType.Fixed, 0, ProgrammablePowerSupplyType.PPS, 0);
                powerprofile1.Fast_Role_Swap_USB_Type_C_Current = FRSwap.FRSwap_1_5A;
                lstPowerProfile.Add(powerprofile1);
                objTester.SetSinkCapabilities(lstPowerProfile);

                //bring up with DUT
                ReturnStatus status_get_Src = m_ObjComm.SimulatePDContract(ControllerConfigEnum.Source, RpValue.Rp_1_5A, new Configure_PDC(MsgType.NoMsg), testObj.DisplayName, true, ModuleHelper.GetPort1ChannelConfiguration(), true, null, 8, Request_Cfg_Type.MaxCurrent, false, false, true, 10);
                // A failed contract skips the stimulus and marks the run Failed, which later makes
                // ValidateTest return early.
                if (status_get_Src.Status)
                {
                    //SRC_Req
                    FwMsgGrp fwMsgGrp = ConfigureGetSourceCap();
                    fwMsgGrp.cfgType = FwMsgCfgType.NoConfig;
                    m_ObjComm.objTester.ConfigGroupMsgs(fwMsgGrp, FwMsgGroupCategory.NoCategory);
                    m_ObjComm.objTester.SetControllerConfiguration(ControllerConfigEnum.PSFail_TD);
                    // Waits 5000 plus the group's transfer time, so the Get_Source_Cap exchange is
                    // captured before the GetSinkCap search below.
                    m_ObjComm.WaitFor(5000 + fwMsgGrp.GetTotalTime_TxRx());
                    ValidateMsgSeq ValidateMsg = new ValidateMsgSeq(MsgType.GetSinkCap, false, 0, SOP_TYPE.SOP, 0);
                    ValidateMsgSeq ValidateMsgRes = new ValidateMsgSeq(MsgType.SinkCap, true, 0, SOP_TYPE.SOP, 0);
                    // The tester's SinkCap after the DUT's GetSinkCap only adds a description
                    // line; it does not affect the verdict.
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
                    // Unlike the FR_Swap timeout test, this changes only the PS_RDY handling,
                    // passing PS_RDY_Type.NotSend with the value 600. Other tester messages are
                    // left as configured.
                    objTester.Config_PS_RDY(PS_RDY_Type.NotSend, true, true, 600);
                    objTester.FRS_Signal_Init();
                    // The 15000 wait lets the whole FR_Swap, Accept and PS_Ready exchange land in
                    // the captured list before validation.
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, "TD_PD_FRSISNK3_E4_PSSourceOffTimer_Deadline-> ExecuteTestcase()" + ex, DebLogIdentifier.AppFrameworkEXLog);
            }
            finally
            {
                // Runs on every path, including a failed contract. It repeats the PS_RDY
                // configuration with 5 in place of 600 before stopping the service.
                objTester.Config_PS_RDY(PS_RDY_Type.NotSend,true,true,5);
                m_ObjComm.Stop_Service(testObj.DisplayName, true, testObj);
            }
            return status;
        }
        /// <summary>
        /// Reads the list captured during ExecuteTestcase. It returns true only on the early exit.
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;
            try
            {
                // Any result other than NotExecuted was set by ExecuteTestcase and is kept as is.
                if (testCase.TestResultObject.TestResult != TestResult.NotExecuted)
                    return true;
                //to check PS_RDY msgseq
                int prevIndex;
                ValidateMsgSeq validatemsg = new ValidateMsgSeq(MsgType.FR_Swap, false, 0, SOP_TYPE.SOP, 0);
                // The false flag selects a non-tester message, so this locates the DUT's FR_Swap
                // on SOP from index 0.
                PDMessage msg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, validatemsg, SOP_TYPE.SOP, null, 0);
                if (msg != null)
                {
                    validatemsg = new ValidateMsgSeq(MsgType.FR_Swap, false, 0, SOP_TYPE.SOP, 0);
                    ValidateMsgSeq validatemsgres = new ValidateMsgSeq(MsgType.Accept, true, 0, SOP_TYPE.SOP, 0);
                    // First link of the chain: the DUT's FR_Swap must be followed by the tester's
                    // Accept (true marks a tester message).
                    if (m_ObjComm.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, validatemsg, validatemsgres, false, false, false))
                    {
                        // Takes iPktIndex from the request object after the check as the start of
                        // the next search, so each later step looks only after the earlier match.
                        prevIndex = validatemsg.iPktIndex;
                        validatemsg = new ValidateMsgSeq(MsgType.Accept, true, 0, SOP_TYPE.SOP, prevIndex);
                        validatemsgres = new ValidateMsgSeq(MsgType.PS_Ready, true, 0, SOP_TYPE.SOP, 0);
                        if (m_ObjComm.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, validatemsg, validatemsgres, false, false, false))
                        {
                            prevIndex = validatemsg.iPktIndex;
                            validatemsg = new ValidateMsgSeq(MsgType.PS_Ready, true, 0, SOP_TYPE.SOP, prevIndex);
                            // The response flag is false, so the final PS_Ready must come from the
                            // DUT after the tester's PS_Ready.
                            validatemsgres = new ValidateMsgSeq(MsgType.PS_Ready, false, 0, SOP_TYPE.SOP, 0);
                            if (m_ObjComm.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, m_ObjComm.m_StrmSrv.GetCCLineMsg, validatemsg, validatemsgres, false, false, false))
                            {
                                // Passed is set only when all three links are found in order; a
                                // break at any link gives Failed with its own description.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                testObj.TestResultObject.UpdateTestDesc("DUT failed to respond PS_RDY message", -1, false);
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to respond Accept message", -1, false);
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testObj.TestResultObject.UpdateTestDesc("Accept message not found after DUT FR_Swap message", -1, false);
                    }
                }
                else
                {
                    // With no DUT FR_Swap, the VIF field decides: NO gives NA, YES gives Failed,
                    // and an unset value gives Failed as well.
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, "TD_PD_FRSISNK3_E4_PSSourceOffTimer_Deadline-> ExecuteTestcase()" + ex, DebLogIdentifier.AppFrameworkEXLog);
            }
            return status;
        }
        /// <summary>
        /// Builds a group holding one GetSourceCap header with the value 2. Exceptions are logged
        /// and the group is returned as far as it was filled.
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, "TD_PD_FRSISNK3_E4_PSSourceOffTimer_Deadline-> ConfigureGetSourceCap()" + ex, DebLogIdentifier.AppFrameworkEXLog);
            }

            return fwMsgGrp;
        }
        private PD_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Assigned from m_ObjComm.objTester inside ExecuteTestcase and reused by its finally
        /// block.
        /// </summary>
        private PD_Controller objTester = null;
        private TestCaseDetails testObj = null;        
    }
}
