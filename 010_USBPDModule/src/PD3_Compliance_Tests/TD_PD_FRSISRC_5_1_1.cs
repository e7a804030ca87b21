/*
 * Runs two USB PD fast-role-swap tests in which the tester acts as the DUT's partner and results
 * go into the test case's result object. In the first class, ExecuteTestcase makes up to two
 * passes of ValidateFRSwapMessage. Each pass forms a contract, reads the DUT's Sink_Capabilities
 * after a tester-sent Get_Sink_Cap, mirrors them as tester source capabilities, switches external
 * power on and judges FR swap timing. Message captures from each pass go into captureMsglist,
 * which ValidateTest later checks for protocol, Vbus and power draw. In the second class the
 * tester sends Fast_Role_Swap without signaling, and validation expects a Hard_Reset after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using PD_Controller = BeltaRex.PD_Controller;
using Request_Cfg_Type = BeltaRex.Request_Cfg_Type;
using TestCaseHelper;
using System.Collections.Concurrent;
namespace USB_PDModule.PD3_Compliance_Tests
{
    /// <summary>
    /// ObjComm and testCase must both be set before ExecuteTestcase, and ExecuteTestcase must run
    /// before ValidateTest, because validation reads the captures and sinkPDOs left by the passes.
    /// </summary>
    public class TD_PD_FRSISRC3_E1_Normal_Conditions : ITestCase
    {

        #region Private Variables

        private PD_TesterCommCfg m_ObjComm = null;
        private BeltaRex.PD_Controller objTester = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Overwritten each time a Sink_Capabilities reply is parsed, so GetMaxCurrent sees the
        /// list from the last pass that got a reply.
        /// </summary>
        List<PsTestSelection> sinkPDOs = new List<PsTestSelection>();
        /// <summary>
        /// The key is pass number times two, plus one for the post-swap capture, so pass 0 uses
        /// keys 0 and 1 and pass 1 uses keys 2 and 3; values are slices made by GetUpdatedMsgList.
        /// </summary>
        private Dictionary<int, List<PDMessage>> captureMsglist = new Dictionary<int, List<PDMessage>>();
        private int keycount = 0;
        #endregion
        #region Methods

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Write-only, and every method here dereferences m_ObjComm, so it has to be assigned
        /// before any call.
        /// </summary>
        public PD_TesterCommCfg ObjComm
        {
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Builds a one-message group that ConfigGroupMsgs loads; if building throws, the error is
        /// logged and the group is returned without that message.
        /// </summary>
        private FwMsgGrp ConfigureGetSinkCap()
        {
            FwMsgGrp fwMsgGrp = new FwMsgGrp();
            try
            {
                m_ObjComm.objTester.IsTesterCommEn = false;
                fwMsgGrp.cfgType = FwMsgCfgType.PRE_PROCESS;
                //Instruct Tester to send Get_Sink_Cap message
                FwMsgCfg fMsgCfg_GetSinkCap = new FwMsgCfg(true, true, SOP_TYPE.SOP0, false);
                fMsgCfg_GetSinkCap.UpdateHeader(SelvaDex.MsgType.Get_Sink_Cap, 2, 0);
                fwMsgGrp.msgList.Add(fMsgCfg_GetSinkCap);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DetailedDebug, "TD_PD_FRSISRC3_E1_Normal_Conditions-> Configure()" + ex);
            }
            finally
            {
                // Runs on every path, so tester communication is turned back on even when building
                // the group fails.
                m_ObjComm.objTester.IsTesterCommEn = true;
            }
            return fwMsgGrp;
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRetValue = false;
            try
            {
                // Clearing the CC line log makes message indices start at zero for this run,
                // matching sinkCapIndex's start value of 0.
                m_ObjComm.m_StrmSrv.GetCCLineMsg.Clear();
                // Pass 0 uses this default Request; a pass that forms a contract replaces it with
                // a request for the last source PDO, which pass 1 then uses.
                Configure_PDC objPdc = new Configure_PDC(SelvaDex.MsgType.Request);
                // Only the first SimulatePDContract call gets true, because each completed pass
                // sets it to false.
                bool isStrmrStart = true;
                int iterate = 0;
                int sinkCapIndex = 0;
                List<PsTestSelection> srcPDOs = new List<PsTestSelection>();
                // Each pass adds one to iterate, or sets it to 2 when the DUT declares no FR swap
                // support, so the loop runs 0 then 1, or stops after pass 0.
                do
                {
                    if (iterate == 0)
                    {
                        PDTestResult valTestResult = new PDTestResult("FR_Swap Normal Condition Check.");
                        ValidateFRSwapMessage(ref objPdc, ref isStrmrStart, ref iterate, ref sinkCapIndex, ref srcPDOs, valTestResult);
                        testObj.TestResultObject.AddTest(valTestResult);
                    }
                    else if (iterate == 1)
                    {
                        PDTestResult valTestResult = new PDTestResult("FR_Swap Highest Voltage Request Condition Check.");
                        ValidateFRSwapMessage(ref objPdc, ref isStrmrStart, ref iterate, ref sinkCapIndex, ref srcPDOs, valTestResult);
                        testObj.TestResultObject.AddTest(valTestResult);
                    }
                }
                while (iterate <= 1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DetailedDebug, ex.StackTrace);
            }
            finally
            {
                // Runs even after an exception: power is switched off, the FR_swap_Enable(false)
                // of each pass is reversed and the service is stopped.
                m_ObjComm.objTester.ControlExternalPowerConnector(false);
                m_ObjComm.objTester.FR_swap_Enable(true);
                m_ObjComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            }

            return bRetValue;
        }

        /// <summary>
        /// The ref arguments carry state from one pass to the next: the request config, the
        /// streamer flag, the pass counter, the index to search for the sink reply from and the
        /// source PDO list. The verdict of the pass goes only into valTestResult.
        /// </summary>
        private void ValidateFRSwapMessage(ref Configure_PDC objPDC, ref bool isStrmrStart, ref int iterate, ref int sinkCapIndex, ref List<PsTestSelection> srcPDOs, PDTestResult valTestResult)
        {
            // DUT types other than UFP and DFP get no DR swap response configured.
            if (ModuleHelper.DUTType == USBPDDeviceType.UFP)
            {
                m_ObjComm.objTester.SendDRSwap(DR_SWAP_ENUM.DEVROLESWAP_ACCEPT);
            }
            else if (ModuleHelper.DUTType == USBPDDeviceType.DFP)
            {

                m_ObjComm.objTester.SendDRSwap(DR_SWAP_ENUM.DRSWAP_ACCEPT);
            }

            // Before the contract, the tester's own sink capability is a single fixed 5 V, 0.5 A
            // profile with the default FR swap current field.
            List<PowerProfile> profiles = new List<PowerProfile>();
            PowerProfile profile5V =
                new PowerProfile(5, 0.5, false, PowerSupplyType.Static, 0, ProgrammablePowerSupplyType.None, 0);
            profile5V.Fast_Role_Swap_USB_Type_C_Current = FRSwap.DefUsbTypeC_Current;
            profiles.Add(profile5V);
            m_ObjComm.objTester.SetSinkCapabilities(profiles);
            m_ObjComm.WaitFor(1000);
            //Get message count
            m_ObjComm.GetMsgCount(1);
            // Power stays off through the contract and the Get_Sink_Cap exchange and is switched
            // on only once a FR swap current field has been read.
            m_ObjComm.objTester.ControlExternalPowerConnector(false);
            ReturnStatus pdContract = m_ObjComm.SimulatePDContract(ControllerConfigEnum.CC_Connect_Normal,
                RpValue.Do3A, objPDC, testObj.DisplayName, true, ModuleHelper.GetPort1ChannelConfiguration(),
                isStrmrStart, null, 8, Request_Cfg_Type.Normal_Request, false, false, true, 10);
            // Contract capture for this pass, stored under the even key of the pass. ValidateTestCase reads
            // only the odd keys.
            captureMsglist[iterate * 2] = GetUpdatedMsgList();
            // On a failed contract only the FAIL text is set; the pass counter still moves on and
            // objPDC keeps its value.
            if (pdContract.Status)
            {
                m_ObjComm.objTester.CClineThresholdfor_FRswapDetection(550, 52, false);
                m_ObjComm.objTester.FR_swap_Enable(false);
                m_ObjComm.WaitFor(2000);
                // Taken from the last source packet in the log; it feeds the request built for the
                // next pass.
                srcPDOs = m_ObjComm.objHelper.GetPDOListFromLastSrcPkt(m_ObjComm.m_StrmSrv.GetCCLineMsg, false);
                // Blocks for at least five seconds so the reply is in the log before the search
                // below.
                SendGetSinkCapMessage();
                ValidateMsgSeq validateSeqMsg = new ValidateMsgSeq(SelvaDex.MsgType.Get_Sink_Cap);
                ValidateMsgSeq validateSeqMsgNeg = new ValidateMsgSeq(SelvaDex.MsgType.Sink_Capabilities, false);
                //Send Get_Sink_Cap and Received Sink_Capabilities msg
                PDMessage objPDmsg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg,
                    validateSeqMsgNeg, SOP_TYPE.SOP0, validateSeqMsg, sinkCapIndex);
                // The search start moves past the reply, so a reply found at index 40 makes the
                // next pass search from 41.
                if (objPDmsg != null)
                {
                    sinkCapIndex = objPDmsg.MsgInd + 1;
                    // Every DUT sink PDO becomes a fixed source profile with the same voltage and
                    // current, whatever its supply type.
                    sinkPDOs = ModuleHelper.GetPDO_SrcList(objPDmsg, true);
                    List<PowerProfile> sinkCaps = new List<PowerProfile>();
                    for(int j=0; j < sinkPDOs.Count; j++)
                    {
                        sinkCaps.Add(new PowerProfile(sinkPDOs[j].Voltage, sinkPDOs[j].Current, false, PowerSupplyType.Static, 0,
                            ProgrammablePowerSupplyType.None, 0));
                    }
                    m_ObjComm.objTester.SetSourceCapabilities(sinkCaps);
                    PDOElement pdo = new PDOElement();
                    // pdo stays null when the reply has no FR swap current field, which leads to
                    // the "incorrect message" FAIL below.
                    UsbPDHelper.TryGetPayloadMsgElement(objPDmsg.PdoList, PDOEnum.FRSwapCurrentReq, out pdo);
                    if (pdo != null)
                    {
                        m_ObjComm.GetMsgCount(1);
                        m_ObjComm.objTester.ControlExternalPowerConnector(true);
                        // The 60-second wait is the window in which the FR swap timing assertions
                        // are searched after power comes on.
                        m_ObjComm.WaitFor(60000);
                        // A field value of 0 means the DUT declared no FR swap support; any FR
                        // swap signal then fails. Setting iterate to 2 and returning ends the
                        // loop, writes no odd capture key, leaves objPDC unchanged and skips
                        // resetting the streamer flag.
                        if (pdo.ParamValue == 0)
                        {
                            if (m_ObjComm.objHelper.GetFRswap_timingMessage(m_ObjComm.m_StrmSrv.GetAssertionMsgs, false, false) != null)
                            {
                                valTestResult.UpdateTestResult(TestResult.FAIL);
                                valTestResult.UpdateTestDesc("DUT initiated FR_Swap signal and updated FR_Swap not supported in Sink capabilities message");
                            }
                            else
                            {
                                valTestResult.UpdateTestResult(TestResult.Section_Pass);
                                valTestResult.UpdateTestDesc("DUT cannot support for FR_Swap sequence and FR_Swap value in Sink_Cap message is " + GetBitValue(pdo.ParamValue));
                            }
                            iterate = 2;
                            return;
                        }
                        ValidateFRSwap(valTestResult, pdo.ParamValue);
                        // CommPORT is static, so it is switched only for the Eload call and then
                        // set back before any other tester traffic.
                        if ((int)ModuleHelper.TbtPortNo >= 2)
                        {
                            PD_Controller.CommPORT = CommunicationPORT.THD_HOLD;
                            m_ObjComm.objTester.ConfigEload(false, null);
                            PD_Controller.CommPORT = CommunicationPORT.TDCP_RECEPTACLE;
                        }
                        // The only place odd keys are written; it is reached only when the field
                        // exists and is nonzero.
                        captureMsglist[iterate * 2 + 1] = GetUpdatedMsgList();
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.FAIL);
                        valTestResult.UpdateTestDesc("DUT sent incorrect message.");
                    }
                }
                else
                {
                    // With no sink reply, a search for the Get_Sink_Cap alone tells a silent DUT
                    // (FAIL) apart from a tester that never sent it (ERROR).
                    objPDmsg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg,
                   validateSeqMsg, SOP_TYPE.SOP0, null, sinkCapIndex);
                    if (objPDmsg != null)
                    {
                        sinkCapIndex = objPDmsg.MsgInd + 1;
                        valTestResult.UpdateTestResult(TestResult.FAIL);
                        valTestResult.UpdateTestDesc("DUT not respond to Get_Sink_Cap message");

                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.ERROR);
                        valTestResult.UpdateTestDesc("Tester message is missing");
                    }
                }
                // The next request targets the last source PDO, with position PsIndex plus one, so
                // a PsIndex of 3 becomes 4, and both currents set to that PDO's current.
                objPDC = new Configure_PDC((uint)(srcPDOs[srcPDOs.Count - 1].PsIndex + 1), srcPDOs[srcPDOs.Count - 1].Current,
                srcPDOs[srcPDOs.Count - 1].Current, srcPDOs[srcPDOs.Count - 1].Voltage);
            }
            else
            {
                valTestResult.UpdateTestResult(TestResult.FAIL);
                valTestResult.UpdateTestDesc("PD-Contract failed, verify setup and re-run.");
            }
            iterate += 1;
            // Later passes reuse the streamer that the first contract started.
            isStrmrStart = false;
        }
        public bool ValidateTest()
        {
            return ValidateTestCase();
        }

        /// <summary>
        /// Sends the Get_Sink_Cap group and waits 5000 ms plus the group's own TX/RX time.
        /// </summary>
        private void SendGetSinkCapMessage()
        {
            //Instruct Tester to send Get_Sink_Cap message 
            FwMsgGrp fwMsgGrp = ConfigureGetSinkCap();
            fwMsgGrp.cfgType = FwMsgCfgType.PRE_PROCESS;
            m_ObjComm.objTester.ConfigGroupMsgs(fwMsgGrp);
            // The E2 class uses the same setting with a Fast_Role_Swap group, so the message sent
            // follows the group configured just before.
            m_ObjComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Send_GetSinkCap);
            m_ObjComm.WaitFor(5 * 1000 + fwMsgGrp.GetTotalTime_TxRx());
        }

        /// <summary>
        /// The two timing lookups differ only in their boolean flag. With both found, a gap under
        /// 60 passes: starts of 12.3 and 45.0 give 32.7, which passes. If only the first is found
        /// the result is ERROR. If neither is found, a nonzero sink field fails and zero passes.
        /// </summary>
        private void ValidateFRSwap(PDTestResult valTestResult, uint sinkCapParamValue)
        {
            PDMessage objPDmsg = m_ObjComm.objHelper.GetFRswap_timingMessage(m_ObjComm.m_StrmSrv.GetAssertionMsgs, false, false);
            PDMessage objPDmsg1 = m_ObjComm.objHelper.GetFRswap_timingMessage(m_ObjComm.m_StrmSrv.GetAssertionMsgs, true, false);
            if (objPDmsg != null)
            {
                if (objPDmsg1 != null)
                {
                    if (Math.Abs(objPDmsg1.dStartTime - objPDmsg.dStartTime) < 60)
                    {
                        valTestResult.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.FAIL);
                        valTestResult.UpdateTestDesc("DUT initiated FR_Swap signal at " + ModuleHelper.FormatTime(Math.Abs(objPDmsg1.dStartTime - objPDmsg.dStartTime)) + " Limit (<60Sec)");
                    }
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.ERROR);
                    valTestResult.UpdateTestDesc("Unexpected error occured while turning off the DUT.");
                }
            }
            else
            {
                if (sinkCapParamValue != 0)
                {
                    valTestResult.UpdateTestResult(TestResult.FAIL);
                    valTestResult.UpdateTestDesc("DUT is not initiated FR_Swap signal and FR_Swap value in Sink_Cap message is " + GetBitValue(sinkCapParamValue));
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.PASS);
                    valTestResult.UpdateTestDesc("DUT is not initiated FR_Swap signal and FR_Swap value in Sink_Cap message is " + GetBitValue(sinkCapParamValue));
                }
            }
        }

        #region Attributes
        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns></returns>
        private bool ValidateTestCase()
        {
            bool bRetValue = false;
            // Vbus measured at the end of the FR_Swap message must be at or below this value,
            // otherwise the capture fails.
            double vSafe5VMax = 5.5;

            // Checks run only while the overall result is still NOT_STARTED; otherwise it returns
            // at once.
            if (testObj.TestResultObject.TestResult !=
                AppFrameWork.TestResult.NOT_STARTED)
            {
                return bRetValue;
            }

            PDMessage frSwapMsg = null, rxedSrcMsg = null, vbusTransMsg = null;

            // Only keys 1 and 3 are read: each pass of ValidateFRSwapMessage adds its contract
            // capture first (keys 0, 2) and its post-swap capture second (keys 1, 3). A pass that
            // returns early or fails adds no second entry, so its odd key is absent and skipped.
            for (int j = 1; j < 4; j = j + 2)
            {
                if (!captureMsglist.ContainsKey(j))
                {
                    continue;
                }

                m_ObjComm.ValidateFR_Swap_protocol(testObj.TestResultObject, true, captureMsglist[j], out frSwapMsg,
                    out rxedSrcMsg, out vbusTransMsg);
                // frSwapMsg comes from the out parameter of ValidateFR_Swap_protocol. If no FR_Swap
                // was found there, this capture is marked FAIL and skipped.
                if (frSwapMsg == null)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testObj.TestResultObject.UpdateTestDesc("DUT did not send FR_Swap message.");
                    continue;
                }
                // Averaged Vbus is sampled at the stop time of the FR_Swap message that
                // ValidateFR_Swap_protocol found.
                double voltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTDSType.Vbus, frSwapMsg.dStopTime, 0.01, true);
                if (voltage <= vSafe5VMax)
                {
                    double current = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTDSType.Ibus, frSwapMsg.dStopTime, 0.1, true);

                    // Standby power check: 5.0 V × 0.6 A = 3.0 W fails the 2.5 W limit, while 5.0
                    // V × 0.4 A = 2.0 W passes.
                    double power = voltage * current;
                    if (power > 2.5)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testObj.TestResultObject.UpdateTestDesc("DUT is drawing power more than psnkstdby (2.5w).");
                    }
                    else
                        testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                    // Current is sampled 0.1 after the last message of the capture and compared
                    // with the largest declared sink current. A PASS from the power check above
                    // can still be overwritten by FAIL here.
                    double curr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTDSType.Ibus, captureMsglist[j][captureMsglist[j].Count - 1].dStopTime + 0.1, 0.1, true);
                    if (curr > GetMaxCurrent())
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testObj.TestResultObject.UpdateTestDesc("DUT is drawing current more than DUT declared.");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testObj.TestResultObject.UpdateTestDesc("DUT failed to set Vbus voltage below Vsafe5V max operating Point.");
                }
            }
            return bRetValue;
        }

        /// <summary>
        /// Largest current among the stored sink PDOs; sink PDOs of 3 A and 1.5 A give 3. With no
        /// PDOs it returns 0, so any positive current exceeds it.
        /// </summary>
        private double GetMaxCurrent()
        {
            double maxCurrent = 0;
            for (int i = 0; i < sinkPDOs.Count; i++)
            {
                maxCurrent = Math.Max(sinkPDOs[i].Current, maxCurrent);
            }
            return maxCurrent;
        }
        

        /// <summary>
        /// GetRange copies the log entries from m_PrevMsgind to the end into a new list, so later
        /// additions to the log do not change the capture.
        /// </summary>
        private List<PDMessage> GetUpdatedMsgList()
        {
            return m_ObjComm.m_StrmSrv.GetCCLineMsg.GetRange(m_ObjComm.m_PrevMsgind, m_ObjComm.m_StrmSrv.GetCCLineMsg.Count - m_ObjComm.m_PrevMsgind);
        }

        /// <summary>
        /// Formats a two-bit field for result text; any value other than 1, 2 or 3, including 0,
        /// prints as "00b".
        /// </summary>
        private string GetBitValue(uint paramVal)
        {
            string bitValue = string.Empty;
            switch (paramVal)
            {
                case 1:
                    bitValue = "01b";
                    break;
                case 2:
                    bitValue = "10b";
                    break;
                case 3:
                    bitValue = "11b";
                    break;
                default:
                    bitValue = "00b";
                    break;
            }
            return bitValue;
        }

        #endregion

        #endregion
    }
    /// <summary>
    /// One pass: form a contract, have the tester send a Fast_Role_Swap message without the FR swap
    /// signal, then look in the log for the DUT's Hard_Reset.
    /// </summary>
    public class TD_PD_FRSISRC3_E2_FR_Swap_Without_Signaling : ITestCase
    {

        #region Private Variables

        private PD_TesterCommCfg m_ObjComm = null;
        private BeltaRex.PD_Controller objTester = null;
        private TestCaseDetails testObj = null;
        #endregion

        #region Methods
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public PD_TesterCommCfg ObjComm
        {
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns></returns>
        /// 
        public bool ExecuteTestcase()
        {
            bool bRetValue = false;
            try
            {
                objTester = m_ObjComm.objTester;
                // Starts the streamer and uses a default Request with no channel configuration,
                // unlike the E1 passes.
                ReturnStatus pdContract = m_ObjComm.SimulatePDContract(ControllerConfigEnum.CC_Connect_Normal,
                    RpValue.Do3A, new Configure_PDC(SelvaDex.MsgType.Request), testObj.DisplayName, true, null,
                    true, null, 8, Request_Cfg_Type.Normal_Request, false, false, true, 100);
                if (pdContract.Status)
                {
                    //Reset message Count
                    m_ObjComm.GetMsgCount(1);

                    //Instruct Tester to send FR_Swap message 
                    FwMsgGrp fwMsgGrp = new FwMsgGrp();
                    fwMsgGrp.cfgType = FwMsgCfgType.PRE_PROCESS;
                    // A single Fast_Role_Swap message in a pre-process group, triggered below
                    // through the same controller setting as Get_Sink_Cap.
                    FwMsgCfg txMsgTxFrsWthoutsig = new FwMsgCfg(true, false, SOP_TYPE.SOP0, false);
                    txMsgTxFrsWthoutsig.UpdateHeader(SelvaDex.MsgType.Fast_Role_Swap, 2, 0);
                    txMsgTxFrsWthoutsig.RxExpTimer = 300; //300ms
                    fwMsgGrp.msgList.Add(txMsgTxFrsWthoutsig);

                    objTester.ConfigGroupMsgs(fwMsgGrp);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Send_GetSinkCap);
                    // A fixed 15-second window for the DUT to answer the unexpected FR_Swap before
                    // the service stops.
                    m_ObjComm.WaitFor(15 * 1000);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testObj.TestResultObject.UpdateTestDesc("PD-Contract Failed, verify setup and re-run.");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DetailedDebug, "TD_PD_FRSISRC3_E2_FR_Swap_Without_Signaling-> ExecuteTestcase()" + ex);
            }
            // Stop_Service sits outside the try, so it runs after both the contract failure and a
            // caught exception.
            m_ObjComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return bRetValue;
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            // Finds the tester's Fast_Role_Swap first, then searches for a device Hard_Reset
            // starting at that message's index. Any exception is swallowed and leaves the result
            // as it was.
            bool bRetValue = false;
            try
            {
                ValidateMsgSeq validateSeqMsg = new ValidateMsgSeq(SelvaDex.MsgType.Fast_Role_Swap);
                PDMessage objPDmsg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg,
                    validateSeqMsg, SOP_TYPE.SOP0);
                if (objPDmsg != null)
                {
                    // The search is limited to Device_HardReset signaling, so SOP messages in the
                    // log do not match.
                    validateSeqMsg = new ValidateMsgSeq(SelvaDex.MsgType.Hard_Reset, false, 0, SOP_TYPE.Device_HardReset);
                    PDMessage objPDmsg1 = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg,
                        validateSeqMsg, SOP_TYPE.Device_HardReset, null, objPDmsg.MsgInd);
                    if (objPDmsg1 == null)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testObj.TestResultObject.UpdateTestDesc("DUT Failed to send Hardreset message.");
                    }
                    else
                        testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.ERROR);
                    testObj.TestResultObject.UpdateTestDesc("Tester Failed to send FRswap message.");
                }                
            }
            catch (Exception)
            {
            }
            return bRetValue;
        }

        #endregion
    }
}
