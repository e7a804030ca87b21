/*
 * Runs three USB PD checks of a dual-role device against its Vendor Info file: whether it accepts
 * PR_Swap as source, accepts PR_Swap as sink, and itself requests PR_Swap as source. Each TD_ test
 * first checks that a VIF is loaded and builds a PD contract through
 * objTstrComm.SimulatePDContract with the device in the needed role. It then calls its matching
 * Config_Consistency_Tests helper to make the tester send or expect PR_Swap, and reads the
 * captured CC-line messages. The device's behaviour is compared with the matching VIF field, and
 * the outcome is written into testObj.TestResultObject. On every shown return path, each test
 * calls Stop_Service before it returns.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;
using BeltaRex;
using NorveVo.AMS_validation;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Maps a Status with no value to Status.NA and returns any other value as given, so
        /// callers get a non-empty Status.
        /// </summary>
        private static Status? GetNotNullRef(Status? status)
        {
            if (!status.HasValue)
                status = Status.NA;
            return status;
        }

        /// <summary>
        /// Enables tester communication, waits 500 through WaitFor, then has the tester send
        /// PR_Swap on SOP; the null return is ignored by the E7 test, which only needs the side
        /// effect.
        /// </summary>
        public FwMsgGrp Config_Consistency_Tests7()
        {
            try
            {
                objTester.IsTesterCommEn = true;
                objTstrComm.WaitFor(500);
                objTester.SendCommand(new NorveVo.PDCommandParameter(MsgType.PR_Swap, SelvaDex.SOP_TYPE.SOP));
            }
            catch (Exception ex)
            {
                // After a failure, tester communication is switched back off and the exception is
                // logged instead of thrown, so the caller goes on to read whatever was captured.
                objTester.IsTesterCommEn = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_Consistency_Tests7() " + ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Verify that DRP device accepts PR_Swap as source (Top Level)
        /// </summary>
        /// <param name="testObj">Instance of TestCaseDetails</param>
        /// <returns></returns>
        public bool TD_PD_VNDI_E7_Dual_Role_Devices_Accepts_PR_Swap_as_Source(TestCaseDetails testObj)
        {
            bool result = false;
            try
            {
                // Puts the tester's PR_Swap setting at PR_SWAP_S_TO_S before any contract is
                // built, so the swap is driven by the command sent later rather than by this
                // setting.
                objTester.SendPRSwap(PR_SWAP_ENUM.PR_SWAP_S_TO_S, false, false);

                // Without a VIF no expected behaviour exists, so the test is marked error and the
                // service is stopped here before the early return.
                if (!ModuleHelper.IsVIFLoaded)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.error);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor Info file, please load Vendor info file and try again");
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }

                int PDC_RESP_WAITTIME = iPDCDelay;
                List<LSADC_Channel> sadclist = new List<LSADC_Channel>();
                
                // Builds the contract with the device as source and iPDCDelay as the estimated
                // test time; any failure copies the contract's own result and error text and ends
                // the test.
                ReturnStatus res = objTstrComm.SimulatePDContract(ControllerConfigEnum.UUT_AS_SOURCE, this.m_RpValue, msgCfgGrp: null, cfgPDC: new Configure_PDC(), Testname: testObj.DisplayName, ADCcnlList: sadclist, iEstTestTimeSecs: PDC_RESP_WAITTIME);
                if (res.Status != true)
                {
                    testObj.TestResultObject.UpdateTestResult(res.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(res.GetError());
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }
                //Configure as Sink(with high capabilities) so that tester will send PR_Swap as Source to Sink
                List<PowerProfile> lstProf = new List<PowerProfile>();
                // Four fixed sink PDOs from 5 V to 20 V, the last at 5 A, make the tester look
                // like a high-power sink before it asks to swap roles.
                lstProf.Add(new PowerProfile(5.0, 3.0, true, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.NONE, 0));
                lstProf.Add(new PowerProfile(9.0, 3.0, true, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.NONE, 0));
                lstProf.Add(new PowerProfile(15.0, 3.0, true, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.NONE, 0));
                lstProf.Add(new PowerProfile(20.0, 5.0, true, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.NONE, 0));

                objTester.IsTesterCommEn = true;
                objTester.SetSinkCapabilities(lstProf);
                // The tester sends PR_Swap here; the capture must then be given time to record the
                // exchange before the CC-line list is read.
                Config_Consistency_Tests7();
                objTstrComm.VerifyChangeInMsgCount(5, 40, 0);

                List<PDMessage> lstPDMsgList = objTstrComm.m_StrmSrv.GetCCLineMsg;

                PDMessage srcCapMsg = null;
                ValidateMsgSeq vldMSrcCap = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0);
                // Source_Capabilities is looked for from index 0; without it the capture is
                // treated as incomplete and the result is error.
                srcCapMsg = objHelperclass.GetPDMsgFromList(lstPDMsgList, vldMSrcCap, 0);
                if (srcCapMsg != null)
                {
                    testObj.TestResultObject.MapPacketDetails(srcCapMsg, testObj.TestResultObject);

                    PDOElement pdoElement = null;
                    List<PDOData> pdoList = srcCapMsg.PdoList;
                    // The Unconstrained Power bit is carried only in the first fixed PDO of
                    // Source_Capabilities, so only pdoList[0] is read.
                    pdoElement = pdoList[0].GetPDOElement(PDOEnum.Unconstrained_Power, "");

                    ValidateMsgSeq vldMPrSw_Req = new ValidateMsgSeq(MsgType.PR_Swap, true, 0);
                    PDMessage prSwapMsg = objHelperclass.GetPDMsgFromList(lstPDMsgList, vldMPrSw_Req, 0);
                    if (prSwapMsg != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(prSwapMsg, testObj.TestResultObject);

                        // The tester may send PR_Swap more than once, so the loop walks to the
                        // last one; e.g. PR_Swap at MsgInd 12 and 15 leaves lastMsg at 15, and the
                        // response is searched for from 16.
                        PDMessage lastMsg = prSwapMsg;
                        while (prSwapMsg != null)
                        {
                            lastMsg = prSwapMsg;
                            prSwapMsg = objHelperclass.GetPDMsgFromList(lstPDMsgList, vldMPrSw_Req, lastMsg.MsgInd + 1);
                        }
                        int dif = 0;
                        // The response is looked up after the last PR_Swap; dif receives the value
                        // written through the out parameter and is not read afterwards.
                        PDMessage SwitchingMsg = objHelperclass.GetPDMsgResponseFromList(lstPDMsgList, lastMsg.MsgInd + 1, vldMPrSw_Req, out dif, true, true);
                        if (SwitchingMsg != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(SwitchingMsg, testObj.TestResultObject);

                            // A null Status means the VIF has no ACCEPTS_PR_SWAP_AS_SRC entry,
                            // which is scored as fail rather than error.
                            Status? vifpresent = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Accepts_PR_Swap_As_Src);
                            if (vifpresent == null)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.fail);
                                testObj.TestResultObject.UpdateTestDesc("VIF field ACCEPTS_PR_SWAP_AS_SRC is missing");
                            }
                            else if (vifpresent == Status.Support)
                            {
                                // With the VIF claiming support and Unconstrained Power at 0, only
                                // Accept passes; when the bit is set, Accept or Reject both pass.
                                if (pdoElement.ParamValue == 0)
                                {
                                    if (SwitchingMsg.msgType == MsgType.Accept)
                                    { testObj.TestResultObject.UpdateTestResult(TestResult.pass); }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.fail);
                                        testObj.TestResultObject.UpdateTestDesc("Unexpected response");
                                    }
                                }
                                else
                                {
                                    if ((SwitchingMsg.msgType == MsgType.Accept) || (SwitchingMsg.msgType == MsgType.Reject))
                                    { testObj.TestResultObject.UpdateTestResult(TestResult.pass); }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.fail);
                                        testObj.TestResultObject.UpdateTestDesc("Unexpected response");
                                    }
                                }
                            }
                            else if (vifpresent == Status.NotSupport)
                            {
                                // With the VIF claiming no support, Accept fails and any other
                                // response passes; a Status other than Support or NotSupport sets
                                // no result.
                                if (SwitchingMsg.msgType == MsgType.Accept)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.fail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT responded with accept for PR_Swap ");
                                }
                                else
                                { testObj.TestResultObject.UpdateTestResult(TestResult.pass); }
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for PR_Swap");
                        }
                    }
                    else
                    {
                        // A missing tester PR_Swap points at the test setup rather than the
                        // device, so this is scored as error, not fail.
                        testObj.TestResultObject.UpdateTestResult(TestResult.error);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to initiate PR_Swap");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.error);
                    testObj.TestResultObject.UpdateTestDesc("Incomplete capture");
                }
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_Consistency_Tests7() " + ex.ToString());
            }
            
            // Reached on the normal path and after a caught exception; the early returns above
            // stop the service themselves.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return result;
        }
        
        /// <summary>
        /// Enables tester communication, sends PR_Swap on SOP and then waits for the captured
        /// message count to change, using the arguments 5, 50 and 0; it always returns null.
        /// </summary>
        public FwMsgGrp Config_Consistency_Tests8()
        {
            try
            {
                objTester.IsTesterCommEn = true;
                objTester.SendCommand(new NorveVo.PDCommandParameter(MsgType.PR_Swap, SelvaDex.SOP_TYPE.SOP));
                objTstrComm.VerifyChangeInMsgCount(5, 50, 0);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_Consistency_Tests8() " + ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Verify that DRP device accepts PR_Swap as Sink (Top Level)
        /// </summary>
        /// <param name="testObj">An instance of TestCaseDetails class</param>
        /// <returns>returns true or false</returns>
        public bool TD_PD_VNDI_E8_Dual_Role_Devices_Accepts_PR_Swap_as_Sink(TestCaseDetails testObj)
        {
            bool result = false;

            try{
                // Both the PR_Swap and DR_Swap settings of the tester are reset before the
                // contract, so the only swap in the capture is the one sent later.
                objTester.SendPRSwap(PR_SWAP_ENUM.PR_SWAP_S_TO_S, false, false);
                objTester.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_D_TO_D);
                                
                if (!ModuleHelper.IsVIFLoaded)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.error);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor Info file, please load Vendor info file and try again");
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }
                ReturnStatus res = null;
                List<PDMessage> lstPDMsgList = objTstrComm.m_StrmSrv.GetCCLineMsg;

                int PDC_RESP_WAITTIME = iPDCDelay;
                // The tester as source offers a single 5 V 3 A PDO; the finally block replaces it
                // with a 5 V 3 A profile built with the flag set to true, so later tests get that
                // list even when this one throws.
                objTstrComm.Src_PDOs.Clear();
                objTstrComm.Src_PDOs.Add(new PowerProfile(5.0, 3.0, false, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.NONE, 0));
                res = objTstrComm.SimulatePDContract(ControllerConfigEnum.UUT_AS_SINK, this.m_RpValue, msgCfgGrp: null, cfgPDC: new Configure_PDC(), Testname: testObj.DisplayName, ADCcnlList: null, iEstTestTimeSecs: PDC_RESP_WAITTIME);
                // A true Status means the contract was made; otherwise the contract's result and
                // error text become the test outcome.
                if (res.Status)//Tester is DRP
                {
                    //start of pr_swap
                    Config_Consistency_Tests8();

                    #region Validate AMS
                    // The expected sequence is a tester PR_Swap answered by Reject; Reject is
                    // replaced by Accept only when the VIF says Support.
                    ValidateMsgSeq vldMGotoMin = new ValidateMsgSeq(MsgType.PR_Swap, true, 0);
                    ValidateMsgSeq vldMGotoMinAccept = new ValidateMsgSeq(MsgType.Reject, false, 0);

                    Status? vif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Accepts_PR_Swap_As_Snk);
                    // When the field is missing, fail is recorded, yet ValidatePDmsg_VDMmsgSeq
                    // still runs below with Reject expected and writes to the same result object.
                    if (vif == null)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.fail);
                        testObj.TestResultObject.UpdateTestDesc("VIF field Accepts_PR_Swap_As_Snk is missing");
                    }
                    else if (vif == Status.Support)
                    {
                        vldMGotoMinAccept = new ValidateMsgSeq(MsgType.Accept, false, 0);
                    }
                    // The tester PR_Swap and the expected response are checked by the helper
                    // against the captured list, and it writes the result itself.
                    objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, lstPDMsgList, vldMGotoMin, vldMGotoMinAccept, false, false, false, false);
                    #endregion
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(res.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(res.GetError());
                }
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_VNDI_E8_Dual_Role_Devices_Accepts_PR_Swap_as_Sink() " + ex.ToString());
            }
            finally
            {
                objTstrComm.Src_PDOs.Clear();
                PowerProfile p = new PowerProfile(5, 3.0, true, PowerSupplyType.FIXED_SUPPLY, 0);
                objTstrComm.Src_PDOs.Add(p);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            
            return result;
        }

        /// <summary>
        /// Loads the tester with one 5 V 6 A sink PDO and four fixed source PDOs, with the listed
        /// capability bits set or cleared. With communication paused, it builds a message group
        /// that expects a sent and a received PR_Swap. It then re-enables communication, posts the
        /// group, toggles CR, and waits the group's total transmit and receive time.
        /// </summary>
        public void Config_Consistency_Tests9(ControllerConfigEnum testermode)
        {
            try
            {
                //set sink capabilities
                List<PowerProfile> oPwrPrfList = new List<PowerProfile>();
                PowerProfile oPPConf = new PowerProfile(5, 6.0, true, PowerSupplyType.FIXED_SUPPLY, 0);
                oPPConf.dataRoleSwapbitCleared = true;
                oPPConf.USBCommCapbitCleared = true;
                oPPConf.HigherCapbitCleared = true;
                oPPConf.DualRolePowerbitSet = true;

                oPwrPrfList.Add(oPPConf);
                objTester.SetSinkCapabilities(oPwrPrfList);

                //Set Source capabilities
                oPwrPrfList = new List<PowerProfile>();
                oPPConf = new PowerProfile(5, 3.0, true, PowerSupplyType.FIXED_SUPPLY, 0);
                oPPConf.dataRoleSwapbitCleared = true;
                oPPConf.USBCommCapbitCleared = true;
                oPPConf.USBSuspendedbitSet = true;
                oPPConf.DualRolePowerbitSet = true;
                oPwrPrfList.Add(oPPConf);

                oPwrPrfList.Add(new PowerProfile(9.0, 3.0, false, PowerSupplyType.FIXED_SUPPLY, 0));
                oPwrPrfList.Add(new PowerProfile(15.0, 3.0, false, PowerSupplyType.FIXED_SUPPLY, 0));
                oPwrPrfList.Add(new PowerProfile(20.0, 5.0, false, PowerSupplyType.FIXED_SUPPLY, 0));
                objTester.SetSourceCapabilities(oPwrPrfList, 5.0, 0.1, 5.0, 2.0, 5.0, 3.0);
                
                // Communication stays off while the message group is assembled and is switched on
                // again just before ConfigGroupMsgs posts it.
                objTester.IsTesterCommEn = false;
                  
                //Prepare msg for PR_Swap
                FwMsgGrp oFwMsgGrp = new FwMsgGrp();
                oFwMsgGrp.cfgType = FwMsgCfgType.ExpectedProtocolPackets;
                oFwMsgGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.Snd_PR_Swap, 500));
                 oFwMsgGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.Rcv_PR_Swap, 500));                
                
                //Send PR_Swap
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(oFwMsgGrp, FwMsgGroupCategory.PostMsg);


                // The CR toggle is issued after the group is posted; the wait below uses
                // GetTotalTime_TxRx, so it grows with the 500 given to each entry.
                objTester.SetControllerConfiguration(ControllerConfigEnum.Tester_CR_Toggle);
                objTstrComm.WaitFor(oFwMsgGrp.GetTotalTime_TxRx());
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_Consistency_Tests9() " + ex.ToString());
            }
        }

        // Verify that DRP device requests for PR_Swap as Source (Top Level)
        public bool TD_PD_VNDI_E9_Dual_Role_Devices_Requests_PR_Swap_as_Source(TestCaseDetails testObj)
        {
            bool result = false;

            try{
                
                if (!ModuleHelper.IsVIFLoaded)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.error);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor Info file, please load Vendor info file and try again");
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }

                // The device is run as source when its type is SOURCE, PROVIDER_CONSUMER or DRP,
                // and as sink for any other type.
                ControllerConfigEnum testermode = ControllerConfigEnum.UUT_AS_SINK;
                if ((UUTtype == USBPDDeviceType.SOURCE) || (UUTtype == USBPDDeviceType.PROVIDER_CONSUMER) || (UUTtype == USBPDDeviceType.DRP))
                {
                    testermode = ControllerConfigEnum.UUT_AS_SOURCE;
                }

                // The contract settings are built with setCapMismatchbit on and handed to
                // SimulatePDContract below.
                Configure_PDC Param_Obj = new Configure_PDC(voltage: 0.5, current: 0.5, pwr: 5);

                Param_Obj.setCapMismatchbit = true;
                int PDC_RESP_WAITTIME = iPDCDelay;
                List<LSADC_Channel> sadclist = new List<LSADC_Channel>();

                ReturnStatus res = objTstrComm.SimulatePDContract(testermode, this.m_RpValue, msgCfgGrp: null, cfgPDC: Param_Obj, Testname: testObj.DisplayName, ADCcnlList: sadclist, iEstTestTimeSecs: PDC_RESP_WAITTIME);
                if (res.Status != true)
                {
                    testObj.TestResultObject.UpdateTestResult(res.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(res.GetError());
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

                    return false;
                }

                //start of requesting pr_swap
                int valOfSt = objTstrComm.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;
                Config_Consistency_Tests9(testermode);
                // All captured packets are read in before the captured message list is handed to
                // ValidateVNDIE9.
                objTstrComm.Read_All_Packets_Dynamic_Delay(60, 10);

                Status? reqPRS_Src = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Requests_PR_Swap_As_Src);
                if (reqPRS_Src == null)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.fail);
                    testObj.TestResultObject.UpdateTestDesc("VIF field REQUESTS_PR_SWAP_AS_SRC is missing");
                }
                else
                {
                    // Value is read only after the null check above, so the validator always gets
                    // a definite Status.
                    ValidateVNDIE9(valOfSt, objTstrComm.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList, reqPRS_Src.Value, testObj.TestResultObject);
                }  
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_VNDI_E9_Dual_Role_Devices_Requests_PR_Swap_as_Source() " + ex.ToString());
            }

            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return result;
        }

        /// <summary>
        /// Groups the captured messages into atomic message sequences and takes the first PR_Swap
        /// sequence that the tester did not start and that begins after stInd. The VIF field must
        /// match what happened: Support needs such a PR_Swap, and NotSupport needs none. Any other
        /// Status counts as a mismatch and fails. When a PR_Swap is found, it must start less than
        /// 500 ms after the last power negotiation that came before it.
        /// </summary>
        public void ValidateVNDIE9(int stInd, List<PDMessage> msgLst,Status reqPRS_Src , PDTestResult testRes)
        {
            try
            {
                //The DRP Port will initiate the message exchange with PR_Swap and receive an Accept or Reject 
                // message from the test system.
                AMSGenerator amsGenerator = new AMSGenerator();
                List<AtomicMessageSequence> AmsLst = amsGenerator.GenerateAMSList(msgLst);

                AtomicMessageSequence PRSwapSeq = AmsLst.Find(x => (x.m_AMSName == AMSName.PR_Swap) && (x.BIsTesterInit == false) && x.GlobalStIndex > stInd);

                PDMessage prsMsg = null;
                if (PRSwapSeq != null)
                {
                    // The PR_Swap message is the first obtained message of the sequence's first
                    // element; an index outside msgLst leaves prsMsg null, as if no PR_Swap were
                    // seen.
                    int prsMsgIndex = PRSwapSeq.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;

                    if (prsMsgIndex < msgLst.Count)
                    {
                        prsMsg = msgLst[prsMsgIndex];
                    }
                }
                
                if ((reqPRS_Src == Status.Support && prsMsg != null) ||
                    (reqPRS_Src == Status.NotSupport && prsMsg == null))
                {
                    if (prsMsg != null)
                    {
                        // PRSwapSeq is non-null whenever prsMsg is, so this picks the latest
                        // NEGOTIATE_POWER sequence with a smaller AmsIndex than the swap.
                        AtomicMessageSequence spReqAMS = AmsLst.FindLast(x => (x.m_AMSName == AMSName.NEGOTIATE_POWER) && (x.AmsIndex < PRSwapSeq.AmsIndex));
                        if (spReqAMS != null)
                        {
                            int spMsgIndx = spReqAMS.GlobalSpIndex;
                            // A stop index of 0 or past the list end means the negotiation was not
                            // captured to its end, which is scored as error.
                            if (spMsgIndx > 0 && spMsgIndx < msgLst.Count)//if power negotiation sequence also present
                            {
                                PDMessage spMsg = msgLst[spMsgIndx];

                                // Times are in seconds: a negotiation ending at 2.100 and a
                                // PR_Swap starting at 2.350 give 0.25, shown as "Time difference:
                                // 0.25S", then 250 ms, which passes.
                                double time = prsMsg.dStartTime - spMsg.dStopTime;

                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("PR Swap msg: {0}", prsMsg.ActualGlobalIndex) +
                                    string.Format(" and Last AMS last msg: {0} and {1}", spMsg.ActualGlobalIndex, spMsg.msgType.DeclaredName()));

                                testRes.UpdateTestDesc("Time difference: " + (time).ToString("#0.###") + "S");
                                time = time * 1000;
                                if (time < 500)
                                {
                                    testRes.UpdateTestResult(TestResult.pass);
                                }
                                else
                                {
                                    testRes.UpdateTestResult(TestResult.fail);
                                    testRes.UpdateTestDesc("PR_Swap is received after 500ms");
                                }
                            }
                            else
                            {
                                testRes.UpdateTestResult(TestResult.error);
                                testRes.UpdateTestDesc("Power negotiation sequence is incomplete");
                            }
                        }
                        else
                        {
                            testRes.UpdateTestResult(TestResult.error);
                            testRes.UpdateTestDesc("Power negotiation is not captured");
                        }
                    }
                    else
                    {
                        // NotSupport with no device-started PR_Swap is the expected outcome and
                        // passes without a timing check.
                        testRes.UpdateTestResult(TestResult.pass);
                    }
                }
                else
                {
                    testRes.UpdateTestResult(TestResult.fail);
                    testRes.UpdateTestDesc("Mismatch in DUT's response and VIF field Requests_PR_Swap_As_Src");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->ValidateVNDIE9() " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns null; its try block has no statements.
        /// </summary>
        public FwMsgGrp Config_Consistency_Tests10()
        {
            FwMsgGrp oFwMsgGrp = null;
            try
            {
            }
            catch (Exception ex)
            {
                oFwMsgGrp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_Consistency_Tests10() " + ex.ToString());
            }
            return oFwMsgGrp;
        }
    }
}
