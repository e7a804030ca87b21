/*
 * Runs USB PD physical-layer reset and termination compliance tests, and dispatches the selected
 * protocol tests. Most test methods follow the same pattern. They prepare the tester, send one or
 * more messages, wait, then call GetUpdatedMsgs(0) to refresh m_msgList, the capture list that the
 * later checks share. Messages are sent either directly through SendCommand or by filling a
 * BeltaRex.FwMsgGrp, loading it with DevPdCtrl.ConfigGroupMsgs and then switching the controller
 * configuration. Verdicts go into PDSecTest sub-results, which are folded into the caller's result
 * object. Exceptions are logged and turn the method's return value to false.
 * ExeProtocolSpecificTests walks the selected test cases in list order and runs each matching
 * protocol test between two DebugLogging calls.
 */
using System;
using AtlasEx = Flir.Atlas.Image;
using AppFrameWork;
using USB_PDModule.Properties;
using System.Collections.Generic;
using System.Linq;
using NorveVo;
using NorveVo.AMS_validation;
using System.Drawing;
using Atlas = Flir.Atlas.Image;
namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        #region PD_COMMON_HIGH Tests
        #region 9.2 Reset
        /// <summary>
        /// PT_13_9_2_BMC_Physical_Layer 6 BMC_PHY_MSG_16 Hard Reset
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="testerMode"></param>
        /// <param name="msgType"></param>
        /// <returns></returns>
        public bool PHY_MSG_PT_13_9_2_BMC_PHY_MSG_HardReset_6(TestCaseHelper.PDTestResult testObj,SelvaDex.ControllerConfigEnum testerMode, SelvaDex.MsgType msgType)
        {
            // The return value only reports whether an exception escaped; the test verdict is
            // written into testObj. The one exception is an empty capture, which also returns
            // false.
            bool bRet = true;
            try
            {
                objHelper.GetMsgCount(1);
                // With IsTesterCommEn false, the SendCommand below is used to put the encoded Hard
                // Reset into DevPdCtrl.m_databuffer_PDC, and that buffer is copied into the group
                // entry. The copy must come after the command and before comms are re-enabled.
                DevPdCtrl.IsTesterCommEn = false;
                BeltaRex.FwMsgGrp msggrp = new BeltaRex.FwMsgGrp();
                // TX_MSG_ONLY group: the entries are transmitted by the controller once the group
                // is configured.
                msggrp.cfgType = BeltaRex.FwMsgCfgType.TX_MSG_ONLY;
                int msgtocapture = 10;
                BeltaRex.FwMsgCfg capmsgcfg = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP_MSG, true);

                objHelper.objTester.SendCommand(new NorveVo.PDCommandParameter(SelvaDex.MsgType.Hard_Reset, SelvaDex.SOP_TYPE.SOP_MSG, SelvaDex.VDM_CMD.REQ_ATTN_RESET, 0));

                capmsgcfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                msggrp.msgList.Add(capmsgcfg);
                DevPdCtrl.IsTesterCommEn = true;
                // The group is loaded first; switching to PDC_DFP_SRC_MODE afterwards is what
                // precedes the wait and the capture.
                DevPdCtrl.ConfigGroupMsgs(msggrp, BeltaRex.FwMsgGroupCategory.TEST_INT_MESSAGE_INTERMEDIATE);
                DevPdCtrl.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDC_DFP_SRC_MODE);

                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LOGFILE_AND_DEBUG, "Sent Hardreset message.",AppFrameWork.DebLogIdentifier.NORMAL);
                // The wait is the group's own transmit/receive time plus a 5000 ms margin; for
                // example, a GetTotalTime_TxRx of 300 gives a wait of 5300 ms.
                objHelper.WaitFor(msggrp.GetTotalTime_TxRx() + 5000);

                SrcCapRedundancyDelay();
                // Refreshes m_msgList, the shared capture list that every check below reads.
                GetUpdatedMsgs(0);

                // An empty capture is reported as a setup ERROR and ends the test early with a
                // false return.
                if (m_msgList.Count <= 0)
                {
                    testObj.UpdateTestResult(AppFrameWork.TestResult.ERROR);
                    testObj.UpdateTestDesc("Could not capture messages. Please verify the test setup and try again");
                    return false;
                }

                // The sub-test starts at NONE and later takes the verdict from
                // Validate_PDC_Tester.
                TestCaseHelper.PDSecTest secTestObj = new TestCaseHelper.PDSecTest("BMC_PHY_MSG_16", "", AppFrameWork.TestResult.NONE);
                bool isFound = false;
                // Only the presence of a Hard_Reset matters, so the scan stops at the first match.
                for (int i = 0; i < m_msgList.Count; i++)
                {
                    if (m_msgList[i].msgType == SelvaDex.MsgType.Hard_Reset)
                    {
                        isFound = true;
                        break;
                    }
                }

                // When no Hard_Reset was captured, the result is ERROR and no sub-test is
                // attached, yet the method still returns true.
                if (!isFound)
                {
                    testObj.UpdateTestResult(AppFrameWork.TestResult.ERROR);
                    testObj.UpdateTestDesc(ERR_STR_NoCap_Rerun);
                }
                else
                {
                    // Matching criteria for a GoodCRC on SOP, used by each poll below.
                    ValidateMsgSeq MsgValObj = new ValidateMsgSeq(SelvaDex.MsgType.GoodCRC, true, 0, SelvaDex.SOP_TYPE.SOP_MSG, 0, SelvaDex.MsgTypeSec.NONE);
                    const int recordGoodCRCdelay = 1000;
                    const int recordGoodCRCRetryCnt = 40;
                    int recordGoodCRCcounter = 0;
                    // Polls at most 40 times with a 1000 ms wait per miss, so up to about 40 s. It
                    // stops early once VerifyGoodCRCresponse reports data found. If it never does,
                    // the loop simply ends and validation below runs anyway.
                    while (recordGoodCRCcounter < recordGoodCRCRetryCnt)
                    {
                        // Searches the CC-line stream from its last index for a message matching
                        // MsgValObj; null means no match yet, so the loop waits and retries.
                        SelvaDex.PDMessage CurrMSG = objHelper.objHelper.GetPDMessage_From_Lastindex(objHelper.m_StrmSrv.GetCCLineMsg, MsgValObj, SelvaDex.SOP_TYPE.SOP_MSG, null);
                        if (CurrMSG != null)
                        {
                            bool isDataFound_0 = false;
                            int FramLossCount = 0;
                            // Only isDataFound_0 affects the flow here; it decides whether polling
                            // stops.
                            PDStateMachine.VerifyGoodCRCresponse(objHelper.m_StrmSrv.GetCCLineMsg, CurrMSG.msgType, CurrMSG.MsgInd, CurrMSG.IsTesterMsg, out FramLossCount, out isDataFound_0, false);
                            if (isDataFound_0)
                            {
                                break;
                            }
                        }
                        objHelper.WaitFor(recordGoodCRCdelay);
                        recordGoodCRCcounter++;
                    }
                    // A separate HIGH-priority result collects Validate_PDC_Tester's verdict over
                    // the whole m_msgList, from index 0 to Count. Its result and description are
                    // then copied into the sub-test.
                    TestCaseHelper.PDTestResult _testObj = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.HIGH);
                    objHelper.objHelper.Validate_PDC_Tester(_testObj, m_msgList, testerMode, 0, m_msgList.Count);
                    secTestObj.UpdateTestResult(_testObj.TestResult);
                    secTestObj.UpdateTestDesc(_testObj.TestDesc);

                    // The top-level result takes the sub-test's verdict; its description is
                    // replaced only when that verdict is FAIL.
                    testObj.UpdateTestResult(secTestObj.GetTestResult());
                    if (secTestObj.GetTestResult() == AppFrameWork.TestResult.FAIL)
                        testObj.UpdateTestDesc(secTestObj.GetTestDesc());
                    testObj.AddSecTest(secTestObj);
                }

            }
            catch (Exception ex)
            {
                // Any exception ends the test with a false return; testObj keeps whatever was
                // written before the throw.
                bRet = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGFILE_AND_DEBUG, "ComplianceTest : PHY_MSG_PT_13_9_2_BMC_PHY_MSG_HardReset_5() -> ", ex);
            }
            return bRet;
        }

        /// <summary>
        /// PT_13_9_2_BMC_Physical_Layer 7 BMC_PHY_MSG_14 SoftReset
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="testerMode"></param>
        /// <param name="msgType"></param>
        /// <returns></returns>
        public bool PHY_MSG_PT_13_9_2_BMC_PHY_MSG_SoftReset_7(TestCaseHelper.PDTestResult testObj, SelvaDex.ControllerConfigEnum testerMode, SelvaDex.MsgType msgType)
        {
            // Same convention as the hard reset test: false is returned only on an exception or an
            // empty capture.
            bool bRet = true;
            try
            {
                // Unlike the hard reset test, the configuration is set first and the Soft_Reset is
                // sent directly with tester comms enabled, with no message group.
                DevPdCtrl.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDC_DFP_MODE);
                objHelper.GetMsgCount(1);
                DevPdCtrl.IsTesterCommEn = true;

                objHelper.objTester.SendCommand(new NorveVo.PDCommandParameter(SelvaDex.MsgType.Soft_Reset, SelvaDex.SOP_TYPE.SOP_MSG, SelvaDex.VDM_CMD.REQ_ATTN_RESET, 0));
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Sent Softreset message."));
                // A fixed 5 s wait before reading the capture.
                objHelper.WaitFor(5000);

                GetUpdatedMsgs(0);

                if (m_msgList.Count <= 0)
                {
                    testObj.UpdateTestResult(AppFrameWork.TestResult.ERROR);
                    testObj.UpdateTestDesc("Could not capture messages. Please verify the test setup and try again");
                    return false;
                }

                // The sub-test stays NONE unless a Soft_Reset is found; the scan below sets it to
                // PASS or FAIL.
                TestCaseHelper.PDSecTest secTestObj = new TestCaseHelper.PDSecTest("BMC_PHY_MSG_14", "", AppFrameWork.TestResult.NONE);
                bool isFound = false;
                bool isCapValid = false;
                // Each Soft_Reset must be followed by an Accept somewhere later in the list. The
                // inner search starts at the Soft_Reset's own index, which can never be an Accept.
                // For example, [Soft_Reset, GoodCRC, Accept] gives PASS. [Accept, Soft_Reset]
                // gives FAIL, because nothing after index 1 is an Accept. The first Soft_Reset
                // without an Accept sets FAIL and stops the scan.
                for (int i = 0; i < m_msgList.Count; i++)
                {
                    if (m_msgList[i].msgType == SelvaDex.MsgType.Soft_Reset)
                    {
                        isFound = true;
                        isCapValid = false;

                        int startIdx = i + 1;
                        for (int j = i; j < m_msgList.Count; j++)
                        {
                            if (m_msgList[j].msgType == SelvaDex.MsgType.Accept)
                            {
                                isCapValid = true;
                                secTestObj.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                break;
                            }
                        }

                        if (!isCapValid)
                        {
                            secTestObj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                            break;
                        }
                    }
                }

                // With no Soft_Reset captured, ERROR is recorded. The sub-test, still at NONE, is
                // then also passed to UpdateTestResult and attached.
                if (!isFound)
                {
                    testObj.UpdateTestResult(AppFrameWork.TestResult.ERROR);
                    testObj.UpdateTestDesc(ERR_STR_NoCap_Rerun);
                }

                // The description is copied only on FAIL, matching the other tests in this region.
                testObj.UpdateTestResult(secTestObj.GetTestResult());
                if (secTestObj.GetTestResult() == AppFrameWork.TestResult.FAIL)
                    testObj.UpdateTestDesc(secTestObj.GetTestDesc());
                testObj.AddSecTest(secTestObj);
            }
            catch (Exception ex)
            {
                bRet = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGFILE_AND_DEBUG, "ComplianceTest : PHY_MSG_PT_13_9_2_BMC_PHY_MSG_SoftReset_6() -> ", ex);
            }
            return bRet;
        }

        /// <summary>
        /// PT_13_9_2_BMC_Physical_Layer 8 BMC_PHY_MSG_19 BIST
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="specrev"></param>
        /// <param name="testerMode"></param>
        /// <param name="msgType"></param>
        /// <returns></returns>
        public bool PHY_MSG_PT_13_9_2_BMC_PHY_MSG_CRC_Verify_8(TestCaseHelper.PDTestResult testObj, int specrev, SelvaDex.ControllerConfigEnum testerMode, SelvaDex.MsgType msgType)
        {
            // Same return convention as the tests above.
            bool bRet = true;
            try
            {
                objHelper.GetMsgCount(1);
                // Here the flag is toggled on objHelper.objTester rather than on DevPdCtrl, around
                // the building of the group.
                objHelper.objTester.IsTesterCommEn = false;
                BeltaRex.FwMsgGrp msggrp1 = new BeltaRex.FwMsgGrp();
                msggrp1.cfgType = BeltaRex.FwMsgCfgType.TX_MSG_ONLY;
                // The BIST entry is built from an explicit header and a single 32-bit payload
                // word, rather than copied from a data buffer.
                BeltaRex.FwMsgCfg bistMsg = new BeltaRex.FwMsgCfg(true, false, SelvaDex.SOP_TYPE.SOP_MSG, false);
                bistMsg.UpdateHeader(SelvaDex.MsgType.BIST, 1, 1, false);
                bistMsg.UpdatePayload(new List<uint>() { 0x80000000 });
                msggrp1.msgList.Add(bistMsg);
                objHelper.objTester.IsTesterCommEn = true;
                DevPdCtrl.ConfigGroupMsgs(msggrp1,BeltaRex.FwMsgGroupCategory.TEST_INT_MESSAGE_INTERMEDIATE);
                DevPdCtrl.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDC_DFP_SRC_MODE);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Sent BIST message."));
                // The margin here is 2000 ms, compared with 5000 ms in the hard reset test.
                objHelper.WaitFor(msggrp1.GetTotalTime_TxRx() + 2000);

                GetUpdatedMsgs(0);
                // The tester is switched to PDC_DFP_CABLE_VCONN before the empty-capture check, so
                // even the early return leaves it in that configuration.
                objHelper.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDC_DFP_CABLE_VCONN);
                if (m_msgList.Count <= 0)
                {
                    testObj.UpdateTestResult(AppFrameWork.TestResult.ERROR);
                    testObj.UpdateTestDesc("Could not capture messages. Please verify the test setup and try again");
                    return false;
                }

                // VerifyGoodCRCResponse writes its verdict for the BIST's GoodCRC on SOP into this
                // intermediate sub-test, which is never attached itself.
                TestCaseHelper.PDSecTest secTestObj = new TestCaseHelper.PDSecTest("BMC_PHY_MSG_X", "", AppFrameWork.TestResult.NONE);
                VerifyGoodCRCResponse(m_msgList, SelvaDex.MsgType.BIST, SelvaDex.SOP_TYPE.SOP_MSG, SelvaDex.Status.Success, secTestObj);

                TestCaseHelper.PDSecTest secTestObj1 = new TestCaseHelper.PDSecTest("BMC_PHY_MSG_19", "", AppFrameWork.TestResult.NONE);
                // A FAIL from the GoodCRC check is mapped to EXP_PASS on BMC_PHY_MSG_19; any other
                // result is copied unchanged. After the branch, the intermediate description is
                // passed in as well, in both cases.
                if (secTestObj.GetTestResult() == AppFrameWork.TestResult.FAIL)
                {
                    secTestObj1.UpdateTestResult(AppFrameWork.TestResult.EXP_PASS);
                    secTestObj1.UpdateTestDesc("Tester message with error in payload was not acknowledged by DUT with a GoodCRC message");
                }
                else
                    secTestObj1.UpdateTestResult(secTestObj.GetTestResult());

                secTestObj1.UpdateTestDesc(secTestObj.TestDesc);

                // Unlike the other tests, the top-level description is not updated here, even on
                // FAIL.
                testObj.UpdateTestResult(secTestObj1.GetTestResult());
                testObj.AddSecTest(secTestObj1);

                // Only when specrev is 1 does a second phase run. It sends five grouped entries in
                // this order: SinkTxOK off, tester revision 2, RequestThird, tester revision 1,
                // SinkTxOK on. Each setting entry copies objHelper.objTester.m_databuffer_PDC
                // right after the call that fills it, so every call and its AddRange must stay
                // adjacent and in this order.
                if (specrev == 1)
                {
                    // The same setup calls as the first phase are repeated before the new group is
                    // built.
                    objHelper.GetMsgCount(1);
                    objHelper.objTester.IsTesterCommEn = false;
                    msggrp1 = new BeltaRex.FwMsgGrp();
                    msggrp1.cfgType = BeltaRex.FwMsgCfgType.TX_MSG_ONLY;

                    BeltaRex.FwMsgCfg sinkTxOkOffMsg = new BeltaRex.FwMsgCfg(false, true, SelvaDex.SOP_TYPE.SOP_MSG, true);
                    objHelper.objTester.Enable_Disable_SinkTxOK(false);
                    sinkTxOkOffMsg.MsgHdrPld.AddRange(objHelper.objTester.m_databuffer_PDC);                    
                    msggrp1.msgList.Add(sinkTxOkOffMsg);

                    int rev = 2;
                    BeltaRex.FwMsgCfg revision2Msg = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP_MSG, true);
                    objHelper.objTester.SetTesterMsgRevNum(rev, true);
                    revision2Msg.MsgHdrPld.AddRange(objHelper.objTester.m_databuffer_PDC);
                    msggrp1.msgList.Add(revision2Msg);

                    BeltaRex.FwMsgCfg requestThirdMsg = new BeltaRex.FwMsgCfg(true, true, SelvaDex.SOP_TYPE.SOP_MSG, false);
                    // The payload word defaults to 0x00000002. When objHelper.IsDUTUnChunked is
                    // false, 0x00008002 is used instead, which is the same value with bit 15 also
                    // set.
                    uint msgval = 0x00000002;
                    
                        if(!objHelper.IsDUTUnChunked)
                        {
                            msgval = 0x00008002u;
                        }
                   
                    
                   requestThirdMsg.UpdateHeader(SelvaDex.MsgType.RequestThird, 2, 1, true);
                    requestThirdMsg.UpdatePayload(new List<uint>() { msgval });
                    msggrp1.msgList.Add(requestThirdMsg);

                    // Revision 1 is set again after the RequestThird, and its buffer is captured
                    // as the entry that follows it in the group.
                    rev = 1;
                    BeltaRex.FwMsgCfg revision1Msg = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP_MSG, true);
                    objHelper.objTester.SetTesterMsgRevNum(rev, true);
                    revision1Msg.MsgHdrPld.AddRange(objHelper.objTester.m_databuffer_PDC);
                    msggrp1.msgList.Add(revision1Msg); 
                    
                    
                    BeltaRex.FwMsgCfg sinkTxOkOnMsg = new BeltaRex.FwMsgCfg(false, true, SelvaDex.SOP_TYPE.SOP_MSG, true);
                    // SinkTxOK is turned back on last, so the final entry restores the state
                    // changed by the first entry.
                    objHelper.objTester.Enable_Disable_SinkTxOK(true);
                    
                    sinkTxOkOnMsg.MsgHdrPld.AddRange(objHelper.objTester.m_databuffer_PDC);
                    msggrp1.msgList.Add(sinkTxOkOnMsg);
                    
                    
                    objHelper.objTester.IsTesterCommEn = true;
                    // As in the first phase, the group is loaded before the configuration switch
                    // and the wait is sized from the group plus 2000 ms.
                    DevPdCtrl.ConfigGroupMsgs(msggrp1,BeltaRex.FwMsgGroupCategory.TEST_INT_MESSAGE_INTERMEDIATE);
                    DevPdCtrl.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDC_DFP_SRC_MODE);
                    objHelper.WaitFor(msggrp1.GetTotalTime_TxRx() + 2000);

                    // Refreshes m_msgList again; the first phase's capture is no longer used after
                    // this.
                    GetUpdatedMsgs(0);

                    TestCaseHelper.PDSecTest secTestObj2 = new TestCaseHelper.PDSecTest("BMC_PHY_MSG_20", "", AppFrameWork.TestResult.NONE);
                    TestCaseHelper.PDTestResult _testObj = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.HIGH);
                    // Checks for a GoodCRC response to the RequestThird on SOP across the
                    // refreshed m_msgList, writing into a fresh HIGH-priority result.
                    objHelper.objHelper.VerifyGoodCRCresponse(_testObj, m_msgList, SelvaDex.MsgType.RequestThird, SelvaDex.SOP_TYPE.SOP_MSG, 0, true, true);
                    secTestObj2.UpdateTestResult(_testObj.TestResult);
                    secTestObj2.UpdateTestDesc(_testObj.TestDesc);

                    // BMC_PHY_MSG_20 is folded in the same way: the verdict always, the
                    // description only on FAIL.
                    testObj.UpdateTestResult(secTestObj2.GetTestResult());
                    if (secTestObj2.GetTestResult() == AppFrameWork.TestResult.FAIL)
                        testObj.UpdateTestDesc(secTestObj2.GetTestDesc());
                    testObj.AddSecTest(secTestObj2);
                }
            }
            catch (Exception ex)
            {
                bRet = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGFILE_AND_DEBUG, "ComplianceTest : PHY_MSG_PT_13_9_2_BMC_PHY_MSG_CRC_Verify_7() -> ", ex);
            }
            return bRet;
        }

        #endregion 9.2 Reset

        #region 9.1 Termination Constraints
        /// <summary>
        /// 3.PHYTest_PT_13_9_1_BMC_Physical_Layer_C1_0_High_20210330.pdf
        /// </summary>
        /// <param name="testInfo"></param>
        /// <returns></returns>
        public bool PHYTest_PT_13_9_1_BMC_PHY_TERM(TestCaseHelper.TestCaseDetails testInfo)
        {
            // Returns false only when the contract fails or an exception occurs; verdicts go into
            // testInfo.TestResultObject.
            bool bRet = true;
            try
            {
                // Clears earlier sub-test entries so a rerun does not pile new results onto old
                // ones.
                testInfo.TestResultObject.TestList.Clear();
                // Puts the tester in PDC_SRC_MODE, then issues power-role, data-role and VCONN
                // swap commands in that order before the contract is set up.
                objHelper.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDC_SRC_MODE);
                objHelper.objTester.SendPRSwap(BeltaRex.PR_SWAP_ENUM.Src_To_Snk, false);
                objHelper.objTester.SendDRSwap(BeltaRex.DR_SWAP_ENUM.DFP_2_UFP);
                objHelper.objTester.SendVCONNSwap(BeltaRex.VCONN_SWAP_ENUM.Not_VCONN_2_VCONN, false);
                // Stays Invalid unless the DUT is DRP or UFP, in which case it becomes
                // PDC_CABLE_VCONN. The same value goes to SimulatePDContract and to
                // GetRpAssertionValue.
                SelvaDex.ControllerConfigEnum ctrlConfig = SelvaDex.ControllerConfigEnum.Invalid;
                if (DUTType == SelvaDex.USBPDDeviceType.DRP || DUTType == SelvaDex.USBPDDeviceType.UFP)
                {
                    ctrlConfig = SelvaDex.ControllerConfigEnum.PDC_CABLE_VCONN;
                }

                // The VCONN and VBUS ADC channels are added to LSAdccfg and also passed to
                // SimulatePDContract.
                List<AppFrameWork.LSADC_Channel> chlist = new List<AppFrameWork.LSADC_Channel>() { AppFrameWork.LSADC_Channel.PDC_VCONN, AppFrameWork.LSADC_Channel.PDC_VBUS };

                BeltaRex.FwMsgGrp msggrp1 = new BeltaRex.FwMsgGrp();
                msggrp1.cfgType = BeltaRex.FwMsgCfgType.TX_MSG_ONLY;
                BeltaRex.FwMsgCfg bistMsg = new BeltaRex.FwMsgCfg(true, true, SelvaDex.SOP_TYPE.SOP_MSG, false);
                // Unlike the BIST entry in the CRC test, this one sets a TxTimer of 1000.
                bistMsg.TxTimer = 1000;
                bistMsg.UpdateHeader(SelvaDex.MsgType.BIST, 1, 1, false);
                bistMsg.UpdatePayload(new List<uint>() { 0x80000000 });
                msggrp1.msgList.Add(bistMsg);
                AppFrameWork.LSADC_Configuration LSAdccfg = new AppFrameWork.LSADC_Configuration();
                LSAdccfg.PortA_Channels.AddRange(chlist);
                // The contract is negotiated before the BIST group is loaded. On failure, the
                // result is FAIL, the service is stopped here and false is returned, so the
                // Stop_Service call at the end is not reached twice.
                TestCaseHelper.ReturnStatus retStatus = objHelper.SimulatePDContract(ctrlConfig,m_testerRpval, null, new Configure_PDC(1, 0.1d, 0.1d, 5.0d), testInfo.DisplayName, false, chlist,true,2,8);
                if (!retStatus.Status)
                {
                    testInfo.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                    testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                    objHelper.Stop_Service(testInfo.DisplayName, true, testInfo, false);
                    return retStatus.Status;
                }

                // The BIST group is configured only after a successful contract, then sent by
                // switching to PDC_DFP_SRC_MODE.
                DevPdCtrl.ConfigGroupMsgs(msggrp1,BeltaRex.FwMsgGroupCategory.TEST_INT_MESSAGE_INTERMEDIATE);
                DevPdCtrl.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDC_DFP_SRC_MODE);
                // A fixed 5 s wait, with no GetUpdatedMsgs call; the checks below read the CC-line
                // stream directly.
                objHelper.WaitFor(5000);
                // Two result entries named with the suffixes _1 and _2 and the indices 0 and 1:
                // one for the BIST data check and one for the Rp assertion check.
                TestCaseHelper.PDTestResult testObj_24 = new TestCaseHelper.PDTestResult(testInfo.DisplayName + "_1", 0);
                TestCaseHelper.PDTestResult testObj_March8 = new TestCaseHelper.PDTestResult(testInfo.DisplayName + "_2", 1);
                // The BIST data is validated from objHelper.m_StrmSrv.GetCCLineMsg rather than
                // from m_msgList.
                Validate_BIST_testData(testObj_24, objHelper.m_StrmSrv.GetCCLineMsg, false);
                testInfo.TestResultObject.AddTest(testObj_24);

                // The Rp assertion is measured only when the CC-line stream holds at least one
                // message; otherwise the second result is ERROR.
                if (objHelper.m_StrmSrv.GetCCLineMsg.Count > 0)
                {
                    GetRpAssertionValue(testObj_March8, ctrlConfig, SelvaDex.SOP_TYPE.SOP_MSG);
                }
                else
                {
                    testObj_March8.UpdateTestDesc("Could not able to capture BIST, verify Protocol Capture and re-run if required.", -1,false);
                    testObj_March8.UpdateTestResult(AppFrameWork.TestResult.ERROR);
                }
                testInfo.TestResultObject.AddTest(testObj_March8);
                // The controller is put back in PDC_UFP only on the success path; an exception
                // skips this step.
                DevPdCtrl.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDC_UFP);
            }
            catch (Exception ex)
            {
                bRet = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGFILE_AND_DEBUG, "ComplianceTest : PHYTest_PT_13_9_1_BMC_PHY_TERM() -> ", ex);
            }
            // This call runs after the try/catch on both the success and the exception paths.
            objHelper.Stop_Service(testInfo.DisplayName, true, testInfo, false);
            return bRet;
        }
        #endregion 9.1 Termination Constraints
        #endregion

        /// <summary>
        /// PD2_CTS_Factory: ProtocolTest_PT_13_12_X_BMC_Protocol Layer Tests
        /// </summary>
        /// <returns></returns>
        public bool ExeProtocolSpecificTests()
        {
            // bRet starts false and is assigned only in the catch, so false is returned on every
            // path; outcomes live in each test case object.
            bool bRet = false;
            try
            {
                // Walks ModuleHelper.TestCaseList in order and skips unselected cases. A user stop
                // is checked before each selected case and returns at once, leaving the later
                // cases unrun.
                for (int index = 0; index < ModuleHelper.TestCaseList.Count; index++)
                {
                    TestCaseHelper.TestCaseDetails tObj = ModuleHelper.TestCaseList[index];
                    if (tObj.IsSelected)
                    {
                        if (objHelper.IsuserStopped())
                            return false;

                        // The checks are independent ifs, but TestCaseEnum holds one value, so
                        // each case runs at most one test. Each run sits between DebugLogging
                        // calls made with true before and false after, each given the current
                        // time.
                        if (tObj.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.PT_13_12_1_BMC_PROT_SEQ_GETCAPS)
                        {
                            objHelper.DebugLogging(tObj.DisplayName, true, DateTime.Now.ToLongTimeString(),tObj,false);
                            ProtocolTest_PT_13_12_1_BMC_PROT_SEQ_GETCAPS(tObj);
                            objHelper.DebugLogging(tObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tObj,false);
                        }

                        // The enum name and the method name differ in this pair (CHKCAP versus
                        // CHKCAB); the pairing stands as written.
                        if (tObj.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.PT_13_12_2_BMC_PROT_SEQ_CHKCAP_P_PC)
                        {
                            objHelper.DebugLogging(tObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tObj, false);
                            ProtocolTest_PT_13_12_2_BMC_PROT_SEQ_CHKCAB_P_PC(tObj);
                            objHelper.DebugLogging(tObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tObj, false);
                        }

                        if (tObj.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.PT_13_12_3_BMC_PROT_SEQ_NOMRK_P_PC)
                        {
                            objHelper.DebugLogging(tObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tObj, false);
                            ProtocolTest_PT_13_12_3_BMC_PROT_SEQ_NOMRK_P_PC(tObj);
                            objHelper.DebugLogging(tObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tObj, false);
                        }

                        if (tObj.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.PT_13_12_4_BMC_PROT_SEQ_CHKCAB_CP_ACC)
                        {
                            objHelper.DebugLogging(tObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tObj, false);
                            ProtocolTest_PT_13_12_4_BMC_PROT_SEQ_CHKCAB_CP_ACC(tObj);
                            objHelper.DebugLogging(tObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tObj, false);
                        }
                        // The start and end logging calls wrap each test the same way in every
                        // branch.
                        if (tObj.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.PT_13_12_5_BMC_PROT_SEQ_NOMRK_CP_ACC)
                        {
                            objHelper.DebugLogging(tObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tObj, false);
                            ProtocolTest_PT_13_12_5_BMC_PROT_SEQ_NOMRK_CP_ACC(tObj);
                            objHelper.DebugLogging(tObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tObj, false);
                        }

                        if (tObj.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.PT_13_12_6_BMC_PROT_SEQ_DRSWAP)
                        {
                            objHelper.DebugLogging(tObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tObj, false);
                            ProtocolTest_PT_13_12_6_BMC_PROT_SEQ_DRSWAP(tObj);
                            objHelper.DebugLogging(tObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tObj, false);
                        }
                        if (tObj.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.PT_13_12_7_BMC_PROT_SEQ_VCSWAP)
                        {
                            objHelper.DebugLogging(tObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tObj, false);
                            ProtocolTest_PT_13_12_7_BMC_PROT_SEQ_VCSWAP(tObj);
                            objHelper.DebugLogging(tObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tObj, false);
                        }

                        // Each branch passes the same TestCaseDetails object, which the called
                        // test fills with its result.
                        if (tObj.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.PT_13_12_8_BMC_PROT_DISCOV)
                        {
                            objHelper.DebugLogging(tObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tObj, false);
                            ProtocolTest_PT_13_12_8_BMC_PROT_DISCOV(tObj);
                            objHelper.DebugLogging(tObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tObj, false);
                        }
                            
                        if (tObj.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.PT_13_12_9_BMC_PROT_SEQ_PRSWAP)
                        {
                            objHelper.DebugLogging(tObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tObj, false);
                            ProtocolTest_PT_13_12_9_BMC_PROT_SEQ_PRSWAP(tObj);
                            objHelper.DebugLogging(tObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tObj, false);
                        }
                        if (tObj.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.PT_13_12_10_BMC_PROT_BIST_NOT_5V_SRC)
                        {
                            objHelper.DebugLogging(tObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tObj, false);
                            ProtocolTest_PT_13_12_10_BMC_PROT_BIST_NOT_5V_SRC(tObj);
                            objHelper.DebugLogging(tObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tObj, false);
                        }
                        if (tObj.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.PT_13_12_11_BMC_PROT_REV_NUM)
                        {
                            objHelper.DebugLogging(tObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tObj, false);
                            ProtocolTest_PT_13_12_11_BMC_PROT_REV_NUM(tObj);
                            objHelper.DebugLogging(tObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tObj, false);
                        }
                        // These last branches follow the same pattern; the order of the checks has
                        // no effect, since at most one can match.
                        if (tObj.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.PT_13_12_12_BMC_PROT_GSC_REC)
                        {
                            objHelper.DebugLogging(tObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tObj, false);
                            ProtocolTest_PT_13_12_12_BMC_PROT_GSC_REC(tObj);
                            objHelper.DebugLogging(tObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tObj, false);
                        }
                        if (tObj.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.PT_13_12_13_BMC_PROT_IGN_PPS)
                        {
                            objHelper.DebugLogging(tObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tObj, false);
                            ProtocolTest_PT_13_12_13_BMC_PROT_IGN_PPS(tObj);
                            objHelper.DebugLogging(tObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tObj, false);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the whole loop, so any selected cases after the failing one
                // are not run. The error is logged with the exception text appended to the
                // message.
                bRet = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LOGFILE_AND_DEBUG, "PD2_CTS_Factory_C1-> ExeProtocolSpecificTests()" + ex);
            }
            return bRet;
        }
    }
}
