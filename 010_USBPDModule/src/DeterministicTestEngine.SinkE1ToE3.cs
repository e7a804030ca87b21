/*
 * Runs the sink-side deterministic compliance tests E1, E2 and E3, builds the tester message
 * groups they depend on, and collects which selected sink test cases are supported. Each test
 * first sets up a PD contract with the tester acting as Source. It records how many CC-line
 * packets are already captured, then calls a Config_SNK3_* helper that queues and sends a tester
 * message sequence. After that it searches the captured packets from the recorded index onward and
 * times them against each other or against sampled VBus levels. The helpers share the objTester
 * and objTstrComm state: IsTesterCommEn is turned off while buffers are collected into a
 * FwMsgGroup and turned back on before the group is pushed. Verdicts and descriptions are written
 * to testObj.TestResultObject, and Stop_Service ends each test.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using TestCaseHelper;
namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Walks ModuleHelper.TestCaseList in order and adds a ConfigTestSelection (flag true) for
        /// each selected case whose enum is one of the thirteen sink enums tested below. Unselected
        /// cases and other enums are skipped. Example: [E2 selected, E4 unselected, E3 selected]
        /// yields two entries, E2 then E3.
        /// </summary>
        public void Get_Deterministic_SinkTestcasesCount(out List<ConfigTestSelection> bSlctlst)
        {
            // Assigned before the try so the caller always receives a list, even if reading the
            // test case list throws.
            bSlctlst = new List<ConfigTestSelection>();
            try
            {
                List<TestCaseHelper.TestCaseDetails> TestCases = ModuleHelper.TestCaseList;
                ConfigTestSelection bSlct = null;
                for (int icnt = 0; icnt < TestCases.Count; icnt++)
                {
                    if (TestCases[icnt].IsSelected)
                    {
                        // Reset for every selected case so that a case matching none of the enums
                        // leaves bSlct null and is not added. Without the reset, the previous
                        // case's selection would be added a second time.
                        bSlct = null;
                        // The ifs are independent, but a case has a single enum value, so at most
                        // one of them assigns bSlct.
                        if (TestCases[icnt].TestCaseEnum == ComplianceTestEnum.Sink_E1_SinkWaitCap_Status)
                            bSlct = new ConfigTestSelection(ComplianceTestEnum.Sink_E1_SinkWaitCap_Status, true);
                        if (TestCases[icnt].TestCaseEnum == ComplianceTestEnum.Sink_E2_SinkWaitCap_Timeout)
                            bSlct = new ConfigTestSelection(ComplianceTestEnum.Sink_E2_SinkWaitCap_Timeout, true);
                        if (TestCases[icnt].TestCaseEnum == ComplianceTestEnum.TD_PD_SNK_E3_Request_Sent_Timely)
                            bSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PD_SNK_E3_Request_Sent_Timely, true);
                        if (TestCases[icnt].TestCaseEnum == ComplianceTestEnum.Sink_E4_Disable_Valid_Status)
                            bSlct = new ConfigTestSelection(ComplianceTestEnum.Sink_E4_Disable_Valid_Status, true);
                        if (TestCases[icnt].TestCaseEnum == ComplianceTestEnum.Sink_E5_Accept_Sent_Timeout)
                            bSlct = new ConfigTestSelection(ComplianceTestEnum.Sink_E5_Accept_Sent_Timeout, true);
                        if (TestCases[icnt].TestCaseEnum == ComplianceTestEnum.Sink_E6_PS_Rdy_Timeout)
                            bSlct = new ConfigTestSelection(ComplianceTestEnum.Sink_E6_PS_Rdy_Timeout, true);
                        if (TestCases[icnt].TestCaseEnum == ComplianceTestEnum.Sink_E7_Device_Discovery_Complete)
                            bSlct = new ConfigTestSelection(ComplianceTestEnum.Sink_E7_Device_Discovery_Complete, true);
                        if (TestCases[icnt].TestCaseEnum == ComplianceTestEnum.Sink_E8_Hard_Reset)
                            bSlct = new ConfigTestSelection(ComplianceTestEnum.Sink_E8_Hard_Reset, true);
                        if (TestCases[icnt].TestCaseEnum == ComplianceTestEnum.Sink_E9_Soft_Reset)
                            bSlct = new ConfigTestSelection(ComplianceTestEnum.Sink_E9_Soft_Reset, true);
                        if (TestCases[icnt].TestCaseEnum == ComplianceTestEnum.Sink_E10_Vdm_Cmd_10msTimeout)
                            bSlct = new ConfigTestSelection(ComplianceTestEnum.Sink_E10_Vdm_Cmd_10msTimeout, true);
                        if (TestCases[icnt].TestCaseEnum == ComplianceTestEnum.Sink_E11_Discover_Identity_Response)
                            bSlct = new ConfigTestSelection(ComplianceTestEnum.Sink_E11_Discover_Identity_Response, true);
                        if (TestCases[icnt].TestCaseEnum == ComplianceTestEnum.Sink_E12_Discover_SVID)
                            bSlct = new ConfigTestSelection(ComplianceTestEnum.Sink_E12_Discover_SVID, true);
                        if (TestCases[icnt].TestCaseEnum == ComplianceTestEnum.Sink_E13_Discover_Modes)
                            bSlct = new ConfigTestSelection(ComplianceTestEnum.Sink_E13_Discover_Modes, true);
                        if (bSlct != null)
                            bSlctlst.Add(bSlct);
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception the entries added so far stay in the out list; the error is only
                // logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "ComplianceFactoryRev3-> Get_Deterministic_SinkTestcasesCount()" + ex, DebLogIdentifier.None);
            }
        }

        #region E1 Configure for SinkWaitCap Timeout Test

        /// <summary>
        /// While IsTesterCommEn is false, each objTester configuration call is followed by copying
        /// m_databuffer_PDC into a new FwMsgCfg, so the group collects what those calls produced.
        /// Here it holds the source-cap delay setting (value 300) as an SOP entry and
        /// SendHardReset(false) as a cRST entry. The group is then pushed as PowerGoodPkts in
        /// BIST_Carrier_Mode_0, the method waits, and the delay is set back to 0.
        /// </summary>
        public FwMsgGrp Config_SNK3_E1()
        {
            // Must be off before the configuration calls and back on (below) before
            // ConfigGroupMsgs, or the group would not carry these buffers.
            objTester.IsTesterCommEn = false;
            FwMsgGrp uMsgGrp = new FwMsgGrp();
            try
            {
                uMsgGrp.cfgType = FwMsgCfgType.Msgs;
                objTester.ConfigSrcCapDelayAfterVBusON(300, true,true,1);
                FwMsgCfg MsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                MsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                uMsgGrp.msgList.Add(MsgCfg);
                // SendHardReset must run before AddRange, because AddRange copies whatever
                // m_databuffer_PDC holds at that moment; the first entry is already in the list,
                // so reusing the variable is harmless.
                MsgCfg = new FwMsgCfg(false, false, SOP_TYPE.cRST, true);
                objTester.SendHardReset(false);
                MsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                uMsgGrp.msgList.Add(MsgCfg);
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(uMsgGrp, FwMsgGroupCategory.PowerGoodPkts);
                objTester.SetControllerConfiguration(ControllerConfigEnum.BIST_Carrier_Mode_0);
                // Waits for the group's total Tx/Rx time and then 4000 more, so the DUT's reaction
                // lands in the capture before the list is read.
                objTstrComm.WaitFor(uMsgGrp.GetTotalTime_TxRx());
                objTstrComm.WaitFor(4000);
                objTstrComm.VerifyChangeInMsgCount(1, 30, 1);
                // Restores the source-cap delay to 0 once the sequence has run; the test method
                // later sets it again to tTypeCSendSourceCap_Min in its cleanup.
                objTester.ConfigSrcCapDelayAfterVBusON(0, true, true, 1);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "DeterministicTestEngine->Config_E1() " + ex, DebLogIdentifier.None);
            }
            // Re-enabled on every exit, including the exception path, so later tester calls are
            // not left disabled.
            objTester.IsTesterCommEn = true;
            // On an exception this is the partly built group; the E1 test ignores the return
            // value.
            return uMsgGrp;
        }
        /// <summary>
        /// Times VBus against the tester's reset and Source Cap messages. After the contract it
        /// runs Config_SNK3_E1, finds the first tester Msg_SoftReset from index k on, and scans
        /// VBUS to find when it comes back up. If the DUT's next response is a Msg_SoftReset
        /// starting less than 0.31 s after that VBus rise, the test fails. Otherwise it reports the
        /// delay from the VBus rise to the tester's Source Cap and passes only if a GoodCRC answers
        /// that Source Cap.
        /// </summary>
        public bool TD_PD_SNK_E1_SinkWaitCapTimer_Deadline(TestCaseDetails testObj)
        {
            bool bStatus = false;
            string strDispName = testObj.DisplayName;
            // The capture index is stored on the result object so this result refers to the
            // capture taken for this run.
            int icapIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();
            testObj.TestResultObject.ProtCaptureIndex = icapIndex;
            try
            {
                ValidateMsgSeq MsgHRQ_Validate = null;
                PDMessage objMsgSrcCap = null;
                PDMessage objMsgReq = null;
                int respID;
                bool Is310immediateabrtpkt = false;
                int iRtDelay = iPDCDelay;
                List<LSADC_Channel> objReqLSch = new List<LSADC_Channel>();
                objReqLSch.Add(LSADC_Channel.LSADC_CC);
                ReturnStatus obRs;
                // The tester acts as Source with m_RpValue, and only the CC channel is requested;
                // iPDCDelay is passed as the estimated test time.
                obRs = objTstrComm.SimulatePDContract(ControllerConfigEnum.Source, m_RpValue, null, new Configure_PDC(MsgType.Msg_None), strDispName, false, objReqLSch, true, iEstTestTimeSecs: iRtDelay);
                if (obRs.Status)
                {
                    // Packet count before the configuration runs, so the searches below skip
                    // packets from the contract setup.
                    int k = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_SNK3_E1();
                    List<PDMessage> EvPkts = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    MsgHRQ_Validate = new ValidateMsgSeq(MsgType.Msg_SoftReset, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.TesterMsg);
                    // Finds the first tester-sent SOP Msg_SoftReset at or after index k.
                    objMsgSrcCap = objHelperclass.GetPDMsgFromList(EvPkts, MsgHRQ_Validate, k , false);
                    if (objMsgSrcCap != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(objMsgSrcCap, testObj.TestResultObject);
                         //For VBus rise from SafeOv
                        double dtSafeV5 = 0.0;
                        double vbusVolt = 0.0;
                        bool VBusFellBelowSafeV5 = false;
                        bool VBusHighRisingAfterFallBelowSafeV5 = false;
                        // VBus sampling starts at the end of the tester's reset message.
                        double sampleTime = objMsgSrcCap.dStopTime;
                        //50-50-pulse: Total 80(4.0sec)
                        for (int t = 0; t < 80; t++)
                        {
                            vbusVolt = (double)FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.VBUS, sampleTime);//VBus 4.95-0.15=4.8
                            // Below 2 marks the fall. Above 4.75 counts as the rise only after a
                            // fall has been seen, so a VBus that is still high at the start is
                            // ignored. Values from 2 to 4.75 change nothing. Example: 4.9, 1.5,
                            // 3.0, 4.9 gives a fall at the second sample and a rise at the fourth.
                            if (vbusVolt < 2)//vSave5V
                                VBusFellBelowSafeV5 = true;
                            else if (vbusVolt > 4.75) //PDC: Min >4.8
                                {
                                     if (VBusFellBelowSafeV5)
                                    {
                                        dtSafeV5 = sampleTime;
                                        VBusHighRisingAfterFallBelowSafeV5 = true;
                                    }
                            }
                            // Stops at the first rise after a fall, so dtSafeV5 has 50 ms
                            // resolution.
                            if (VBusHighRisingAfterFallBelowSafeV5 && VBusFellBelowSafeV5)
                                break;
                            sampleTime = sampleTime + 0.05;
                        }
                        // The first response after the tester's reset message, using the same
                        // validator; respID is not used afterwards.
                        objMsgReq = objHelperclass.GetPDMsgResponseFromList(EvPkts, objMsgSrcCap.MsgInd + 1, MsgHRQ_Validate, out respID, true, true);
                        if (objMsgReq != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(objMsgReq, testObj.TestResultObject);
                            //Check if the Hard Reset Req sent is immediate packet. If the Request packet is sent within 310ms
                            //that's wrong packet as per PD spec
                            if (objMsgReq.msgType == MsgType.Msg_SoftReset)
                            {
                                // Example: rise at 2.00 and DUT reset start at 2.20 gives 0.20,
                                // which is below 0.31, so the test fails.
                                double dtHRqTime= objMsgReq.dStartTime - dtSafeV5;
                                //Check time difference between packets. Consider PPD turn on
                                if (dtHRqTime < 0.31)
                                {
                                    Is310immediateabrtpkt = true;
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                    testObj.TestResultObject.UpdateTestDesc("DUT sent Hard Reset within 310ms after VBus ON");
                                }
                            }
                        }
                        // Reached when the early-reset check did not fail, including when no
                        // response was found or the response was not a Msg_SoftReset.
                        if (Is310immediateabrtpkt == false)
                        {
                            MsgHRQ_Validate = new ValidateMsgSeq(MsgType.Msg_SourceCap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.TesterMsg);
                            // Searches from k again, not from the reset message, so the first
                            // tester Source Cap after the configuration started is used.
                            objMsgReq = objHelperclass.GetPDMsgFromList(EvPkts, MsgHRQ_Validate, k , false);
                            if (objMsgReq != null)
                            {
                                testObj.TestResultObject.MapPacketDetails(objMsgReq, testObj.TestResultObject);
                                // Example: Source Cap start 2.35 and rise 2.00 gives "0.35sec";
                                // the format keeps at most two decimals.
                                double dDiff = objMsgReq.dStartTime - dtSafeV5;
                                testObj.TestResultObject.UpdateTestDesc("Time difference between Vbus up and Source cap is " + dDiff.ToString("##0.##") + "sec");
                                //VerifyGoodCRCresponse
                                bool IsRetryMsg = false;
                                // Pass needs a GoodCRC from the DUT matched to this Source Cap; if
                                // none is found, the test fails.
                                PDMessage objGoodCRC = objHelperclass.VerifyGoodCRCresponse(EvPkts, objMsgReq.msgType, objMsgReq.MsgInd, objMsgReq.IsTesterMsg, out respID, out IsRetryMsg);
                                if (objGoodCRC != null)
                                {
                                    testObj.TestResultObject.MapPacketDetails(objGoodCRC, testObj.TestResultObject);
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                    testObj.TestResultObject.UpdateTestDesc("DUT failed to send GoodCRC for Source cap initiated at 310ms after VBUS ON");
                                }
                            }
                            else
                            {
                                // A missing Source Cap is on the tester side, so it is recorded as
                                // Error rather than Failed.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                testObj.TestResultObject.UpdateTestDesc("Tester failed to send source cap");
                            }
                        }
                    }
                    else
                    {
                        // No tester reset message was found after index k, so nothing could be
                        // timed.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send Hard Reset");
                    }
                }
                else
                {
                    // Contract setup failed: the verdict comes from obRs, and an empty error text
                    // is replaced with ERR_PDC_OutOfBlue so the description is never blank.
                    testObj.TestResultObject.UpdateTestResult(obRs.PDCtestRes);
                    string strPDCError = obRs.GetError();
                    if (strPDCError == "")
                        strPDCError = ERR_PDC_OutOfBlue;
                    testObj.TestResultObject.UpdateTestDesc(strPDCError);
                }
            }
            catch (Exception exTemp)
            {
                // Exceptions are only logged; the result object keeps whatever was recorded before
                // the throw.
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "DeterministicTestEngine->TD_PD_SNK_E1_SinkWaitCapTimer_Deadline() " + exTemp, DebLogIdentifier.None);
            }
            // Runs after the try/catch on every path: it sets the source-cap delay to the spec
            // minimum and stops the capture service.
            objTester.ConfigSrcCapDelayAfterVBusON(PDSpecLimits.tTypeCSendSourceCap_Min, true, true, 1);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            // bStatus is not changed from false in this method; the verdict is read from
            // testObj.TestResultObject.
            return bStatus;
        }

        #endregion

        #region E2 Configure for SinkWaitCap Timeout Test

        /// <summary>
        /// Collects four SOP entries in order: not-to-send settings for
        /// Msg_SourceCap/Discover_Identity, a count of 254 for the same packet,
        /// Enable_Disable_SinkTxOK(false), and SendHardReset(false). The group is pushed as
        /// PowerGoodPkts in BIST_Carrier_Mode_0, and the method waits for the sequence. It then
        /// switches the not-to-send setting back off; the count is cleared by the test method's
        /// cleanup.
        /// </summary>
        public FwMsgGrp Config_SNK3_E2()
        {
            objTester.IsTesterCommEn = false;
            FwMsgGrp uMsgGrp = new FwMsgGrp();
            try
            {
                uMsgGrp.cfgType = FwMsgCfgType.Msgs;
                FwMsgCfg MsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Each configuration call is made just before AddRange because the copy takes the
                // current contents of m_databuffer_PDC.
                objTester.ConfigNotToSendPkt(true, MsgType.Msg_SourceCap, VDM_CMD.Discover_Identity, true);
                MsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                uMsgGrp.msgList.Add(MsgCfg);

                FwMsgCfg _MsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                objTester.CfgCnt_Not_To_Send_Packet(254, MsgType.Msg_SourceCap, VDM_CMD.Discover_Identity, true);
                _MsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                uMsgGrp.msgList.Add(_MsgCfg);
                //Disable Sending ACK
                FwMsgCfg MsgSCfgCRC = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objTester.Enable_Disable_SinkTxOK(false);
                MsgSCfgCRC.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                uMsgGrp.msgList.Add(MsgSCfgCRC);

                //Send Hardreset
                MsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                // This entry is built with the first two FwMsgCfg flags set to true, unlike the
                // three entries before it.
                objTester.SendHardReset(false);
                MsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                uMsgGrp.msgList.Add(MsgCfg);
                
                //write the cfg buffer in the controller
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(uMsgGrp, FwMsgGroupCategory.PowerGoodPkts);
                objTester.SetControllerConfiguration(ControllerConfigEnum.BIST_Carrier_Mode_0);
                objTstrComm.WaitFor(uMsgGrp.GetTotalTime_TxRx());
                objTstrComm.WaitFor(4000);
                // Waits as in E1, with 50 in place of 30 as the second argument.
                objTstrComm.VerifyChangeInMsgCount(1, 50, 1);
                objTester.ConfigNotToSendPkt(false, MsgType.Msg_SourceCap, VDM_CMD.Discover_Identity, true);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                // On an exception the partial group is dropped and an empty one is returned; the
                // E2 test does not use the return value.
                uMsgGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "DeterministicTestEngine->Config_E2() " + ex, DebLogIdentifier.None);
            }
            objTester.IsTesterCommEn = true;
            return uMsgGrp;
        }

        /// <summary>
        /// This function verifies presence of HardReset before and after sinkWaitCapTimer expiry.
        /// Expectation: tHardReset_Min=310ms so check  HardResetin range 310-620ms(tHardReset_Max)
        /// </summary>

        public bool TD_PD_SNK_E2_SinkWaitCapTimer_Timeout(TestCaseDetails testObj)
        {
            int icapIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();
            testObj.TestResultObject.ProtCaptureIndex = icapIndex;
            bool bStatus = false;
            PDMessage objCapMsg = null;
            PDMessage objHardResetMsg = null;
            PDMessage objDiscModeMsg = null;
            ValidateMsgSeq MsgHRQ_Validate = null;
            string strDispName = testObj.DisplayName;
            try
            {
                // Uses a 3.0 A Rp level instead of m_RpValue and captures CC, VBUS and VCONN,
                // since the VBus trace is needed to time the DUT's reset.
                int iRtDelay = iPDCDelay;
                List<LSADC_Channel> objReqLSch = new List<LSADC_Channel>();
                objReqLSch.Add(LSADC_Channel.LSADC_CC);
                objReqLSch.Add(LSADC_Channel.LSADC_VBUS);
                objReqLSch.Add(LSADC_Channel.LSADC_VCONN);
                // The sub-sample setting applies to this capture and is set back to 1000 in the
                // cleanup after the catch.
                objTstrComm.LSADC_FPGA_SUB_SAMPLE = LSADC_FPGA_SUB_SAMPLE;
                ReturnStatus obRs;
                obRs = objTstrComm.SimulatePDContract(ControllerConfigEnum.Source, RpValue.RpLevel_3_0A, null, new Configure_PDC(MsgType.Msg_None), strDispName, false, objReqLSch, true, iEstTestTimeSecs: iRtDelay);
                // On contract failure the error is recorded, the service is stopped, and the
                // method returns at once.
                if (!obRs.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(obRs.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(obRs.GetError());
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }
                int iPrePktCnt = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                Config_SNK3_E2();
                List<PDMessage> EvPkts = objTstrComm.m_StrmSrv.GetCCLineMsg;
                MsgHRQ_Validate = new ValidateMsgSeq(MsgType.Msg_SoftReset, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.TesterMsg);
                // The tester-sent Msg_SoftReset found from iPrePktCnt on is the reference for the
                // searches that follow.
                objCapMsg = objHelperclass.GetPDMsgFromList(EvPkts, MsgHRQ_Validate, iPrePktCnt, false);
                if (objCapMsg != null)
                {
                    testObj.TestResultObject.MapPacketDetails(objCapMsg, testObj.TestResultObject);
                    iPrePktCnt = objCapMsg.MsgInd;
                    MsgHRQ_Validate = new ValidateMsgSeq(MsgType.Msg_SoftReset, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.TesterMsg);
                    int ireqCount = 0;
                    // Both searches start just after the tester's message with the same validator
                    // but different flags. The first result is the DUT response that is judged.
                    // The second is used only for the error text when the first finds nothing.
                    objHardResetMsg = objHelperclass.GetPDMsgResponseFromList(EvPkts, objCapMsg.MsgInd + 1, MsgHRQ_Validate, out ireqCount, true, true);
                    objDiscModeMsg = objHelperclass.GetPDMsgResponseFromList(EvPkts, objCapMsg.MsgInd + 1, MsgHRQ_Validate, out ireqCount, false, false);
                    if (objHardResetMsg != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(objHardResetMsg, testObj.TestResultObject);
                        // Only a Msg_SoftReset that came from the DUT, not the tester, goes on to
                        // the VBus timing.
                        if ((objHardResetMsg.msgType == MsgType.Msg_SoftReset) && (!objHardResetMsg.IsTesterMsg))
                        {
                            double dVBusRiseTime = 0;
                            //Calculate tHardReset in seconds

                            double HRDt = objHardResetMsg.dStartTime - objCapMsg.dStartTime;
                            long VBusSafe5V = FWAppObj.FWHost.RTDataManager.GetClockTickForValue_InReverse(3, objHardResetMsg.dStartTime, HRDt, PDSpecLimits.vSafe5V_Min, false);
                            // -1 means no crossing was found in the window, which is treated as an
                            // incomplete capture (Error).
                            if (VBusSafe5V != -1)
                            {
                                double VBusSafe5Vstartdt = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(VBusSafe5V);
                                //Check for VBus rise before and faall below Sage0V again
                                long VBusSafe0Vstopti1 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, VBusSafe5Vstartdt, 0.3, 4.5, true);
                                if (VBusSafe0Vstopti1 != -1)
                                {
                                    double VBusSafe0Vstopdt1 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(VBusSafe0Vstopti1);
                                    // The VBus point must come no later than the DUT message,
                                    // otherwise the difference would be negative; that case is
                                    // reported as a capture mismatch.
                                    if (VBusSafe0Vstopdt1 <= objHardResetMsg.dStartTime)
                                    {
                                        dVBusRiseTime = objHardResetMsg.dStartTime - VBusSafe0Vstopdt1;
                                        testObj.TestResultObject.UpdateTestDesc("Hard reset start time : " + ModuleHelper.FormatTime(objHardResetMsg.dStartTime) + " . VBus High : " + ModuleHelper.FormatTime(VBusSafe0Vstopdt1));
                                        // Both bounds are inclusive. Example: VBus high at 1.050
                                        // and DUT reset at 1.450 give 0.400, which passes; 0.700
                                        // fails.
                                        if ((dVBusRiseTime >= 0.31) && (dVBusRiseTime <= 0.62))
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                        else
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc("Hard reset from DUT is at " + ModuleHelper.FormatTime(dVBusRiseTime) + ". Expected range 310-620ms");
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testObj.TestResultObject.UpdateTestDesc("Incomplete capture. Please re-run the test case. Mismatch in vbus rise time and hard reset");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                    testObj.TestResultObject.UpdateTestDesc("Incomplete capture. Please re-run the test case");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                testObj.TestResultObject.UpdateTestDesc("Incomplete capture. Please re-run the test case");
                            }
                        }
                        else
                        {
                            // A DUT response other than Msg_SoftReset fails the test, and its
                            // declared name goes into the description.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("DUT responded with " + objHardResetMsg.msgType.DeclaredName() +  " for HardReset");
                        }
                    }
                    else if (objDiscModeMsg != null)
                    {
                        // No DUT response was found, but the second search found a message, so the
                        // run is marked Error with that message type.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.UpdateTestDesc("Tester initiates " + objDiscModeMsg.msgType.DeclaredName() + " after hard reset");
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testObj.TestResultObject.UpdateTestDesc("DUT did not respond for hard reset");
                    }
                }
                else
                {
                    // The tester's own reset message was missing, so the DUT could not be judged.
                    testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                    testObj.TestResultObject.UpdateTestDesc("Tester Failed to send Hard Reset");
                }

            }
            catch (Exception exTemp)
            {
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "DeterministicTestEngine->TD_PD_SNK_E2_SinkWaitCapTimer_Timeout() " + exTemp, DebLogIdentifier.None);
            }
            // Reached after the try/catch on every path that did not return early. It clears the
            // not-to-send setting and count with Msg_None and 0, stops the service, and restores
            // the sub-sample to 1000.
            objTester.ConfigNotToSendPkt(false, MsgType.Msg_None, VDM_CMD.Discover_Identity, true);
            objTester.CfgCnt_Not_To_Send_Packet(0, MsgType.Msg_None, VDM_CMD.Discover_Identity, true);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            objTstrComm.LSADC_FPGA_SUB_SAMPLE = 1000;
            objTester.CfgCnt_Not_To_Send_Packet(0, MsgType.Msg_None, VDM_CMD.Discover_Identity, true);
            return bStatus;
        }
        #endregion

        #region E5 Configure for Deterministic test

        /// <summary>
        /// Sets a delay of 23 on Accept responses of the ping packet type, then adds that buffer
        /// and two non-PD entries (SPI busy, then SPI not busy, each with 500). The group is
        /// pushed, the method waits, and the delay is set back to 0. It returns null on every path,
        /// so callers get no group from it.
        /// </summary>
        public FwMsgGrp Config_SNK3_E5()
        {
            FwMsgGrp uMsgGrp = new FwMsgGrp();
            try
            {
                // Unlike the E1 and E2 helpers, communication is turned off inside the try; the
                // catch turns it back on.
                objTester.IsTesterCommEn = false;
                uMsgGrp.cfgType = FwMsgCfgType.Msgs;
                objTester.ConfigurePktDelay(MsgType.Msg_Accept, BeltaRex.Type_of_Msg.Ping_PktType,23,true);//23ms-> Delay time after 23ms-> Accept pkt response
                FwMsgCfg MsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                MsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                uMsgGrp.msgList.Add(MsgCfg);
                uMsgGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.WriteMagic_DataSPIBusy, 500));
                uMsgGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.WriteMagic_DataSPINotBusy, 500));
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(uMsgGrp, FwMsgGroupCategory.PowerGoodPkts);
                objTester.SetControllerConfiguration(ControllerConfigEnum.BIST_Carrier_Mode_0);
                objTstrComm.WaitFor(uMsgGrp.GetTotalTime_TxRx());
                objTstrComm.WaitFor(4000);
                // Waits as in E1 and E2, here with 250 as the second argument.
                objTstrComm.VerifyChangeInMsgCount(1, 250, 1);
                objTester.ConfigurePktDelay(MsgType.Msg_Accept, BeltaRex.Type_of_Msg.Ping_PktType, 0, true);//0ms-> Delay time -> Accept pkt response
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "DeterministicTestEngine->Config_E5() " + ex, DebLogIdentifier.None);
            }
            objTester.IsTesterCommEn = true;
            return null;
        }
        #endregion

        #region E3
        /// <summary>
        /// Sets up a contract, records the packet count, and then runs the contract setup again
        /// (its return value is not checked). It finds the first tester Source Cap in the new
        /// packets and the DUT's first response to it. The test passes only if that response is a
        /// Msg_Request starting no more than 15 ms after the Source Cap ends. Example: Source Cap
        /// stop 0.5000 and Request start 0.5120 give 0.012, a pass; 0.0160 fails.
        /// </summary>
        public bool TD_PD_SNK_E3_Request_Sent_Timely(TestCaseDetails testObj)
        {
            int icapIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();
            testObj.TestResultObject.ProtCaptureIndex = icapIndex;
            bool bStatus = false;
            string strDispName = testObj.DisplayName;
            try
            {

                PDMessage objMsgcap = null;
                PDMessage objMsgReq = null;
                ValidateMsgSeq MsgHRQ_Validate = null;
                int respID = 0;
                int iRtDelay = iPDCDelay;
                // No channels are added here, so an empty channel list is passed to both contract
                // setups.
                List<LSADC_Channel> objReqLSch = new List<LSADC_Channel>();
                ReturnStatus obRs;
                obRs = objTstrComm.SimulatePDContract(ControllerConfigEnum.Source, m_RpValue, null, new Configure_PDC(MsgType.Msg_None), strDispName, false, objReqLSch, true, iEstTestTimeSecs: iRtDelay);
                if (obRs.Status)
                {

                    // Counted between the two contract setups, so the search covers only packets
                    // from the second run.
                    int iPrePktCnt = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    objTstrComm.SimulatePDContract(ControllerConfigEnum.Source, m_RpValue, null, new Configure_PDC(MsgType.Msg_None), strDispName, false, objReqLSch, false, iEstTestTimeSecs: iRtDelay);
                    //2. Get the TX Sent message from the Original packet start index
                    objTstrComm.VerifyChangeInMsgCount(1,  iPrePktCnt+10, 1);
                    List<PDMessage> EvPkts = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    MsgHRQ_Validate = new ValidateMsgSeq(MsgType.Msg_SourceCap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.TesterMsg);
                    objMsgcap = objHelperclass.GetPDMsgFromList(EvPkts, MsgHRQ_Validate, iPrePktCnt, false);
                    // If no Source Cap is found, this method sets no result or description.
                    if (objMsgcap != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(objMsgcap, testObj.TestResultObject);
                        objMsgReq = objHelperclass.GetPDMsgResponseFromList(EvPkts, objMsgcap.MsgInd + 1, MsgHRQ_Validate, out respID, true, true);
                        if (objMsgReq != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(objMsgReq, testObj.TestResultObject);
                            if (objMsgReq.msgType == MsgType.Msg_Request)
                            {
                                double ChnPropDelay = 0.0;
                                ChnPropDelay = objMsgReq.dStartTime - objMsgcap.dStopTime;
                                // The limit is inclusive: exactly 0.015 s still passes.
                                if (ChnPropDelay <= 0.015)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                    testObj.TestResultObject.UpdateTestDesc("DUT failed to send request packet within 15 milli seconds");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                testObj.TestResultObject.UpdateTestDesc("DUT sent " + objMsgReq.msgType.DeclaredName() + " instead of Request packet");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send request packet");
                        }
                    }
                }
                else
                {
                    // Unlike E1, an empty error text from obRs is recorded as it is.
                    testObj.TestResultObject.UpdateTestResult(obRs.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(obRs.GetError());
                }

            }
            catch (Exception exTemp)
            {
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "DeterministicTestEngine->TD_PD_SNK_E3_Request_Sent_Timely() " + exTemp, DebLogIdentifier.None);
            }
            // Runs after the try/catch on every path, so the capture service is stopped even after
            // an exception.
            objTstrComm.Stop_Service(strDispName, true, testObj);
            return bStatus;
        }
        #endregion


    }
}
