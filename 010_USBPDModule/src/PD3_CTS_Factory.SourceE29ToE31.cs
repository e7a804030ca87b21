/*
 * Runs three source-side PPS communication-timer checks and builds the firmware message groups
 * that some of them send. Each test method calls ConfigurePPSPDO first and marks the case not
 * applicable when no APDO request results. It then sets the PPS custom-config flag around
 * SimulatePDContract and clears it straight after. Next it waits, reads the captured CC-line
 * messages from ObjCommunication.m_StrmSrv, finds the GoodCRC for a Request and a Hard_Reset, and
 * grades the time between them in milliseconds. The verdict goes to testObj.TestResultObject, and
 * every path past the APDO check stops the service before returning.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using static USB_PDModule.ModuleHelper;

#endregion

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        /// <summary>
        /// Checks how soon after the PPS contract's Request the DUT sends a Hard_Reset, passing at
        /// 10 ms or less. It takes one of two branches, depending on whether a DUT Hard_Reset
        /// already shows up in the capture from the contract phase.
        /// </summary>
        public bool SRC3_E29_SourcePPSCommTimer_Deadline(TestCaseDetails testObj)
        {
            bool functionReturn = false;
            try
            {
                var objConfig = new Configure_PDC(MsgType.SPR_PPS);
                // The out parameter replaces the instance built on the line above, so objConfig
                // holds whatever ConfigurePPSPDO produces.
                ConfigurePPSPDO(out objConfig, Is4VReq: true);

                // This early return comes before any tester setup, so it skips the cleanup at the
                // end of the method.
                if(!objConfig.IsAPDO_Req){
                    testObj.TestResultObject.UpdateTestResult(TestResult.Error_NotApplicable);
                    testObj.TestResultObject.UpdateTestDesc("DUT does not contain APDO's{0}");
                    return false;
                }
                // Auto-request is switched on before the contract so the tester keeps issuing PPS
                // requests. Every exit after this point switches it off again.
                this.objTester.PPS_Auto_Request(true, 11600, true);
                // The flag is read by SimulatePDContract and is cleared right after that call, so
                // it does not leak into later tests.
                ObjCommunication.IsCustomConfigReqd_PPS = Request_Cfg_Type.PPSRatio_VbusTrnsTimer;

                ReturnStatus rsSimulatePDContract = ObjCommunication.SimulatePDContract(
                    ControllerConfigEnum.CONFIG_PD_PORT_CC1DETECT,
                    RpValue.RP_3A_1, null, objConfig,
                    testObj.DisplayName,
                    IsPD3Validate: true, iEstTestTimeSecs: 2, iEstMsgCnt: 8);

                ObjCommunication.IsCustomConfigReqd_PPS = Request_Cfg_Type.None;
                // A failed contract copies its own result and error text into the test result,
                // undoes the auto-request and stops the service here, because the shared cleanup
                // at the bottom is not reached.
                if (!rsSimulatePDContract.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(rsSimulatePDContract.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc($"{rsSimulatePDContract.GetError()}");
                    this.objTester.PPS_Auto_Request(false, 0, false);
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }

                // Only DUT-sent Hard_Resets count here; Hard_Resets from the tester are filtered
                // out by IsTesterMsg.
                if (!ObjCommunication.m_StrmSrv.GetCCLineMsg.Any(x =>
                    x.msgType == MsgType.Hard_Reset && !x.IsTesterMsg))
                {
                    // Waits 15 seconds for further traffic before counting messages and reading
                    // the capture again.
                    ObjCommunication.WaitFor(15000);
                    ObjCommunication.VerifyChangeInMsgCount(2, 4, 2);

                    // Counts APDOs in the source capabilities found in the capture. Only a count
                    // above zero leads on to the timing check below.
                    var objLst = objHelper.GetPDOList_SrcPkt(ObjCommunication.m_StrmSrv.GetCCLineMsg);
                    var noOfApdo = ModuleHelper.GetOnlyAPDOs(objLst);

                    if (noOfApdo > 0)
                    {
                        bool ReqRcvd = false;
                        // This Any relies on LINQ visiting items in list order and stopping at the
                        // first true. ReqRcvd is set by the first Request, and only a DUT
                        // Hard_Reset seen after that counts. For example, the sequence Request,
                        // GoodCRC, Hard_Reset from the DUT gives true, while a Hard_Reset before
                        // any Request is ignored.
                        bool status= ObjCommunication.m_StrmSrv.GetCCLineMsg.Any(x =>  {
                            if (x.msgType == MsgType.Request){
                                ReqRcvd = true;
                                return false;
                            }

                            bool cond=
                                ReqRcvd &&
                                x.msgType == MsgType.Hard_Reset &&
                                !x.IsTesterMsg;

                           return cond ;
                        });
                    // No DUT Hard_Reset after a Request means the DUT never acted on the timer,
                    // which is graded as a fail.
                    if (!status){
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                    }else{
                        // This sequence is passed to Get_PDMessage as the reference, so the
                        // Hard_Reset is looked up in relation to the Request.
                        ValidateMsgSeq objMsgSequence_Req = new ValidateMsgSeq(
                            MsgType.Request,
                            true, 0, SOP_TYPE.SOP, 0,
                            MsgTypeSec.APDO);


                        ValidateMsgSeq objMsgSequence_Hard_Reset = new ValidateMsgSeq(
                            MsgType.Hard_Reset,
                            false, 0, SOP_TYPE.SOP_HRESET, 0,
                            MsgTypeSec.APDO);

                        // Locates the GoodCRC answering the SOP Request. Its stop time is where
                        // the timing window starts.
                        var ReqMsg = objHelper.VerifyGoodCRCresponse(testObj.TestResultObject,
                            ObjCommunication.m_StrmSrv.GetCCLineMsg,
                            MsgType.Request,
                            SOP_TYPE.SOP,
                            0, true, true, 0);

                        var hrsMsg = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg,
                            objMsgSequence_Hard_Reset,
                            SOP_TYPE.SOP_HRESET,
                            objMsgSequence_Req);

                        if (ReqMsg != null)
                        {
                            if (hrsMsg != null)
                            {
                                // The timestamps are scaled by 1000 to get milliseconds. For
                                // example, a GoodCRC ending at 3.2000 and a Hard_Reset starting at
                                // 3.2074 give 7.4 ms, which passes. A start of 3.2120 gives 12 ms,
                                // which fails.
                                double duration = (hrsMsg.dStartTime - ReqMsg.dStopTime) * 1000;
                                if (duration <= 10)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                    testObj.TestResultObject.UpdateTestDesc($"DUT initiated HardReset message at[{FormatTime(duration, Units.MilliSec)}]" +
                                                                            $" Limit:[not to receive <10ms]");
                                }
                                else
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            // When no GoodCRC is found for the Request, the case is marked Pass
                            // and the description records that the DUT did not respond.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                            testObj.TestResultObject.UpdateTestDesc(
                                $"DUT Failed to respond for Request message");
                        }
                    }
                    }
                }
                else
                {
                    // This branch covers a DUT Hard_Reset that already appeared during the
                    // contract. The same GoodCRC-to-Hard_Reset check runs without the 15-second
                    // wait.
                    var ReqMsg = objHelper.VerifyGoodCRCresponse(testObj.TestResultObject,
                        ObjCommunication.m_StrmSrv.GetCCLineMsg,
                        MsgType.Request, SOP_TYPE.SOP,
                        0, true, true, 0);
                    ValidateMsgSeq objMsgSequence_Hard_Reset = new ValidateMsgSeq(
                        MsgType.Hard_Reset,
                        false, 0, SOP_TYPE.SOP_HRESET, 0,
                        MsgTypeSec.APDO);

                    // Unlike the branch above, no Request sequence is passed, so the Hard_Reset is
                    // looked up on its own.
                    var hrsMsg = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg,
                                      objMsgSequence_Hard_Reset, SOP_TYPE.SOP_HRESET);

                    if (ReqMsg != null)
                    {
                        if (hrsMsg != null)
                        {
                            double duration = (hrsMsg.dStartTime - ReqMsg.dStopTime) * 1000;
                            if (duration <= 10)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                testObj.TestResultObject.UpdateTestDesc($"DUT initiated HardReset message at[{FormatTime(duration, Units.MilliSec)}]" +
                                                                        $" Limit:[not to receive <10ms]");
                            }
                            else
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                        testObj.TestResultObject.UpdateTestDesc(
                            $"DUT Failed to respond for Request message");
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception leaves whatever result was already recorded and only logs the
                // error. Execution then falls through to the same cleanup as a normal run.
                functionReturn = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "ComplianceFactoryRev3-> SRC3_E29_SourcePPSCommTimer_Deadline()" + ex);
            }
            // Shared cleanup for normal completion and for exceptions: stop PPS auto-requests,
            // then stop the stream service.
            this.objTester.PPS_Auto_Request(false, 0, false);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);

            return functionReturn;
        }

        #region SRC3_E30

        /// <summary>
        /// Config for E30
        /// </summary>
        public FwMsgGrp Config_SRC3_E30(Configure_PDC objconfig)
        {
            // Returns null if building throws, so callers must check the result before use.
            FwMsgGrp _functionReturnValue = null;
            try
            {
                // Tester communication is disabled while the buffers are built. Both the catch and
                // the normal exit set it back to true.
                objTester.IsTesterCommEn = false;
                _functionReturnValue = new FwMsgGrp();
                FwMsgCfg tFwMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The tester's data buffer is copied right after each configuration call, so each
                // FwMsgCfg holds the buffer's state following that call.
                objTester.ConfigExtnMsgResponse(MsgType.Request, C2_CustomCfg.manual);
                tFwMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                _functionReturnValue.msgList.Add(tFwMsg);

                // A new group replaces the previous one here, and the returned group holds only
                // the message built below.
                _functionReturnValue = new FwMsgGrp();
                tFwMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objTester.CfgCnt_Not_To_Send_Packet_Extended(50,MsgType.VDM,VDM_CMD.Attention);
                tFwMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                _functionReturnValue.msgList.Add(tFwMsg);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                _functionReturnValue = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> Config_SRC3_E30()" + ex);
            }

            // Runs on both the success path and the error path, so the tester is never left with
            // communication disabled.
            objTester.IsTesterCommEn = true;
            return _functionReturnValue;
        }

        /// <summary>
        /// Sets up the tester before the contract and then checks that the DUT's Hard_Reset falls
        /// 12 to 15 seconds after the GoodCRC for the tester's last Request. The tester settings
        /// changed here are restored on every exit after the APDO check.
        /// </summary>
        public bool SRC3_E30_SourcePPSCommTimer_Timeout(TestCaseDetails testObj)
        {
            bool functionReturn = false;
            try
            {
                var objConfig = new Configure_PDC(MsgType.SPR_PPS);
                ConfigurePPSPDO(out objConfig, Is4VReq: true);

                if (!objConfig.IsAPDO_Req){
                    testObj.TestResultObject.UpdateTestResult(TestResult.Error_NotApplicable);
                    testObj.TestResultObject.UpdateTestDesc("DUT does not contains APDO's{0}");
                    return false;
                }
                // Request responses are switched to manual before the contract. Every later exit
                // restores native mode.
                objTester.ConfigExtnMsgResponse(MsgType.Request, C2_CustomCfg.manual);
                
                
                ObjCommunication.WaitFor(500);
                objTester.CfgCnt_Not_To_Send_Packet_Extended(50,MsgType.VDM,VDM_CMD.Attention);
                // The PPS flag is set only after the tester configuration above, and is cleared
                // right after SimulatePDContract returns.
                ObjCommunication.IsCustomConfigReqd_PPS = Request_Cfg_Type.PPSRatio_VbusTrnsTimer;
               
                ReturnStatus rsSimulatePDContract = ObjCommunication.SimulatePDContract(
                    ControllerConfigEnum.CONFIG_PD_PORT_CC1DETECT,
                    RpValue.RP_3A_1, null, objConfig,
                    testObj.DisplayName,
                    IsPD3Validate: true, iEstTestTimeSecs: 2, iEstMsgCnt: 8);

                ObjCommunication.IsCustomConfigReqd_PPS = Request_Cfg_Type.None;
                if (!rsSimulatePDContract.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(rsSimulatePDContract.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc($"{rsSimulatePDContract.GetError()}");
                    // The failure path undoes all three tester changes here, because the shared
                    // cleanup at the bottom is not reached.
                    objTester.ConfigExtnMsgResponse(MsgType.Request, C2_CustomCfg.native);
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    objTester.CfgCnt_Not_To_Send_Packet_Extended(0, MsgType.VDM, VDM_CMD.Attention);
                    return false;
                }

                // Blocks the thread for 15 seconds, the upper end of the pass window, before the
                // capture is read.
                Thread.Sleep(15000);
                ObjCommunication.VerifyChangeInMsgCount(2, 5, 2);
                bool HardRstReceived = false;
                int globalindex = 0;

               
                    // Finds the first Hard_Reset from either sender. If there is none, globalindex
                    // stays 0 and the backward scan below checks only index 0.
                    for (int EventMsg = 0; EventMsg < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; EventMsg++){
                        if (ObjCommunication.m_StrmSrv.GetCCLineMsg[EventMsg].msgType == MsgType.Hard_Reset){
                            globalindex = EventMsg;
                            HardRstReceived = true;
                            break;
                        }
                    }
                
                PDMessage objMatch = null;

                // Walks backward from the Hard_Reset to the nearest tester-sent Request that is
                // directly followed by a GoodCRC. That GoodCRC's stop time starts the timing
                // window.
                for (int exit_for = globalindex; exit_for >= 0; exit_for--){
                    if (ObjCommunication.m_StrmSrv.GetCCLineMsg[exit_for].msgType == MsgType.Request &&
                        ObjCommunication.m_StrmSrv.GetCCLineMsg[exit_for].IsTesterMsg){
                        if (!(exit_for + 1 < 0))
                        {
                            if (ObjCommunication.m_StrmSrv.GetCCLineMsg[exit_for + 1].msgType == MsgType.GoodCRC)
                            {
                                objMatch = ObjCommunication.m_StrmSrv.GetCCLineMsg[exit_for + 1];
                                break; 
                            }
                        }
                    }
                }

                // Pass is recorded in three cases: no acknowledged Request was found, no
                // Hard_Reset was seen, or Get_PDMessage found no Hard_Reset. Each case has its own
                // description.
                if (objMatch != null)
                {
                    if (HardRstReceived) {
                        ValidateMsgSeq objMsgSeqHardReset = new ValidateMsgSeq(MsgType.Hard_Reset, false, 0, SOP_TYPE.SOP_HRESET, 0, MsgTypeSec.APDO);

                        var HardResetMessage = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg,
                                                objMsgSeqHardReset, SOP_TYPE.SOP_HRESET);
                        if (HardResetMessage != null){
                            // This difference uses the same ×1000 scaling as the E29 and E31
                            // checks.
                            var diff = (HardResetMessage.dStartTime - objMatch.dStopTime) * 1000;
                            // Both bounds are inclusive, in milliseconds. For example, a GoodCRC
                            // ending at 4.0 and a Hard_Reset starting at 17.5 give 13500, which
                            // passes. A start of 15.0 gives 11000, which fails.
                            if (diff >= 12000 && diff <= 15000){
                                testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                testObj.TestResultObject.UpdateTestDesc(
                                    $"DUT initiated HardReset message at[{FormatTime(diff, Units.MilliSec)}] Limit:[<15 Sec]");
                            }else{
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            }
                        }else{
                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                            testObj.TestResultObject.UpdateTestDesc(
                                $"DUT Failed to send HardReset message");

                        }
                    }else{
                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                        testObj.TestResultObject.UpdateTestDesc(
                            $"DUT Failed to send HardReset message");
                    }
                }else{
                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                    testObj.TestResultObject.UpdateTestDesc(
                        $"DUT Failed to respond for Request message");
                }
            }
            catch (Exception ex)
            {
                objTester.ConfigExtnMsgResponse(MsgType.Request, C2_CustomCfg.native);
                functionReturn = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "ComplianceFactoryRev3-> SRC3_E30_SourcePPSCommTimer_Timeout()" + ex);
            }
            // Restores native Request handling, stops the service and resets the Attention count
            // to 0, in the same order as the contract-failure path.
            objTester.ConfigExtnMsgResponse(MsgType.Request, C2_CustomCfg.native);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            objTester.CfgCnt_Not_To_Send_Packet_Extended(0, MsgType.VDM, VDM_CMD.Attention);
            return functionReturn;
        }

        #endregion

        #region SRC3_E31

        /// <summary>
        /// Builds a single SOP Request with a fixed header and a one-word payload. It returns null
        /// if building throws.
        /// </summary>
        public FwMsgGrp Config_SRC3_E31(Configure_PDC objconfig)
        {
            FwMsgGrp _functionReturnValue = null;
            try
            {
                // Tester communication is off while the message is built and is set back to true
                // on every exit.
                objTester.IsTesterCommEn = false;
                _functionReturnValue = new FwMsgGrp();
                FwMsgCfg objFwMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, false);

                // The header and payload are set directly on the message config rather than copied
                // from the tester buffer, unlike Config_SRC3_E30.
                objFwMsg.UpdateHeader(MsgType.Request, 2, 1, false);
                objFwMsg.UpdatePayload(new List<uint> {0x1880C832});

                _functionReturnValue.msgList.Add(objFwMsg);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                _functionReturnValue = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> Config_SRC3_E31()" + ex);
            }

            objTester.IsTesterCommEn = true;
            return _functionReturnValue;
        }

        /// <summary>
        /// After the contract, sends the Request built by Config_SRC3_E31 as a delayed firmware
        /// group. It then checks that a DUT Hard_Reset follows that Request's GoodCRC within 15 ms.
        /// </summary>
        public bool SRC3_E31_SourcePPSCommTimer_Stopped(TestCaseDetails testObj)
        {
            bool functionReturn = false;
            try
            {
                var objConfig = new Configure_PDC(MsgType.SPR_PPS);
                ConfigurePPSPDO(out objConfig, Is4VReq: true);

                if (!objConfig.IsAPDO_Req){
                    testObj.TestResultObject.UpdateTestResult(TestResult.Error_NotApplicable);
                    testObj.TestResultObject.UpdateTestDesc("DUT does not contains APDO's{0}");
                    return false;
                }

                ObjCommunication.IsCustomConfigReqd_PPS = Request_Cfg_Type.PPSRatio_VbusTrnsTimer;
                ReturnStatus rsSimulatePDContract = ObjCommunication.SimulatePDContract(
                    ControllerConfigEnum.CONFIG_PD_PORT_CC1DETECT,
                    RpValue.RP_3A_1, null, objConfig,
                    testObj.DisplayName,
                    IsPD3Validate: true, iEstTestTimeSecs: 2, iEstMsgCnt: 8);

                ObjCommunication.IsCustomConfigReqd_PPS = Request_Cfg_Type.None;
                if (!rsSimulatePDContract.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(rsSimulatePDContract.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc($"{rsSimulatePDContract.GetError()}");
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }

                // The objConfig argument is passed through. Config_SRC3_E31 does not read it.
                FwMsgGrp objSendSrcFwMsg = Config_SRC3_E31(objConfig);
                objSendSrcFwMsg.cfgType = FwMsgCfgType.Delayed;
                // Takes a message count before the group is configured and sent.
                ObjCommunication.GetMsgCount(MsgTypeSearch.GenericMsg);

                // The group is loaded first, and then the controller is switched to the
                // firmware-message transmit configuration, which sends it.
                objTester.ConfigGroupMsgs(objSendSrcFwMsg, FwMsgGroupCategory.PD_GROUP);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_TRNS_FWMSG);


                // Waits 30 seconds for the DUT to react before the message count and capture are
                // checked.
                ObjCommunication.WaitFor(30000);
                ObjCommunication.VerifyChangeInMsgCount(2, 6, 2);

                // When no GoodCRC for a Request is found, the else branch records Pass with a
                // "failed to respond" description.
                var GoodCRCMessage = objHelper.VerifyGoodCRCresponse(testObj.TestResultObject,
                    ObjCommunication.m_StrmSrv.GetCCLineMsg,
                    MsgType.Request,
                    SOP_TYPE.SOP,
                    0, true, true, 0);

                if (GoodCRCMessage != null)
                {
                    bool IsbfirstMsgPowerNegative = false;

                    // Scans forward from the GoodCRC's global index, so only a DUT Hard_Reset at
                    // or after the acknowledged Request counts.
                    for (int i = GoodCRCMessage.ActualGlobalIndex;
                        i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count;
                        i++)
                    {
                        if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Hard_Reset &&
                            !ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg)
                        {
                            IsbfirstMsgPowerNegative = true;
                            break;
                        }
                    }

                    if (IsbfirstMsgPowerNegative){
                        ValidateMsgSeq objMsgSequence = new ValidateMsgSeq(MsgType.Hard_Reset, false,
                            0, SOP_TYPE.SOP_HRESET, 0, MsgTypeSec.APDO);

                        var objMatch = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg,
                            objMsgSequence,
                            SOP_TYPE.SOP_HRESET);

                        if (objMatch != null)
                        {
                            // Scaled to milliseconds and compared inclusively. A GoodCRC ending at
                            // 6.000 and a Hard_Reset starting at 6.012 give 12 ms, which passes; a
                            // start of 6.020 gives 20 ms, which fails.
                            double diff = (objMatch.dStartTime - GoodCRCMessage.dStopTime) * 1000;
                            if (diff <= 15)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                testObj.TestResultObject.UpdateTestDesc(
                                    $"DUT initiated HardReset message at[{FormatTime(diff, Units.MilliSec)}] Limit:[not to receive < 15ms]");
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                    testObj.TestResultObject.UpdateTestDesc(
                        $"DUT Failed to respond for Request message");
                }
            }
            catch (Exception ex)
            {
                functionReturn = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "ComplianceFactoryRev3-> SRC3_E31_SourcePPSCommTimer_Stopped()" + ex);
            }
            // This method's only cleanup is stopping the service, shared by the normal and
            // exception paths.
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            return functionReturn;
        }

        #endregion

        #region SRC3_E32 Unchunked Extended Message

        /// <summary>
        /// Initializing E32 chunked extended message packet
        /// </summary>
        private FwMsgGrp Config_SRC3_E32_Tests()
        {
            // Starts as an empty group. On error it is replaced by another empty group, so callers
            // get an empty group rather than null.
            FwMsgGrp tFwMsgGrp = new FwMsgGrp();
            try
            {
                // 264 bytes in total: 4 fixed leading bytes followed by 260 data bytes.
                byte[] tPldByte = new byte[264];
                tPldByte[0] = 0x9F; tPldByte[1] = 0xF1;
                tPldByte[2] = 0x04; tPldByte[3] = 0x81;
                int tData = 0;
                byte[] tHdrPld;
                FwMsgCfg tFwMsg;
                // Fills the 260 data bytes with a counter that wraps at 256. Indices 4 through 259
                // get 0 through 255, and indices 260 through 263 get 0 through 3.
                for (int i = 0; i < 260; i++){
                    tPldByte[i + 4] = (byte)tData;
                    tData++;
                    if (tData == 256) tData = 0;
                }
                // Copies the first 26 data bytes over indices 108 through 133. Index 108 goes from
                // 104 to 0 and index 133 from 129 to 25.
                for (int i = 0; i < 26; i++){
                    tPldByte[108 + i] = tPldByte[i + 4];
                }
                // The whole 264-byte buffer is handed to the tester's extended-message settings.
                // The message config below carries only its first 30 bytes.
                this.objTester.ConfigExdMsgSettings(31U, tPldByte, true);
                // 30 bytes is the 4 leading bytes plus the first 26 data bytes, the same span
                // copied at offset 108.
                tHdrPld = new byte[30];
                for (int i = 0; i < 30; i++){
                    tHdrPld[i] = tPldByte[i];
                }
                // Unlike the E30 and E31 builders, this config uses true for its first two flags
                // and copies bytes straight from the local buffer.
                tFwMsg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                tFwMsg.MsgHdrPld.AddRange(tHdrPld);
                tFwMsgGrp.msgList.Add(tFwMsg);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                tFwMsgGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> Config_SRC3_E32_Tests()" + ex);
            }

            // IsTesterCommEn is set to true on exit, though this builder never sets it to false.
            objTester.IsTesterCommEn = true;
            return tFwMsgGrp;
        }

        #endregion
    }
}
