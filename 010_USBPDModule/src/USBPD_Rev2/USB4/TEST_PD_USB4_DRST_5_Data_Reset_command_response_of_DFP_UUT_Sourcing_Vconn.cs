/*
 * Checks a captured USB PD trace in which the tester sends Data_Reset to the unit under test, then
 * checks the reply, the VCONN off-and-on cycle, VBUS staying in the vSafe5V range, the
 * Data_Reset_Complete timing and a follow-up VDM exchange. PreConfigure sets up only after a VIF
 * field check made through the shared USB4_Helper. Validate runs ValidateFWConfig once for each
 * supported PD mode. ValidateFWConfig finds the Data_Reset atomic sequence in that mode's part of
 * the port A trace and runs its checks as a nested chain, where each failure settles every later
 * assertion. It hands the Data_Reset_Complete part to ValidateData_Reset_Complete and reports
 * seven assertion results in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelvaDex;

// USB PD Specific Namespaces
using NorveVo.AMS_validation;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.USB4
{
    /// <summary>
    /// Each instance builds one USB4_Helper from the same config and validation helpers given to
    /// the base. PreConfigure and every validation step reuse it, so what ReadVIFData loads stays
    /// available to the later branches that read CaptiveCable and USB4_Supported.
    /// </summary>
    internal class TEST_PD_USB4_DRST_5_Data_Reset_command_response_of_DFP_UUT_Sourcing_Vconn : USBPD_2_TestCase
    {
        USB4_Helper uSB4_Helper;

        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_USB4_DRST_5_Data_Reset_command_response_of_DFP_UUT_Sourcing_Vconn(TestCaseHelper.TestCaseDetails objtstCaseDetails,
         USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // The test is declared for every PD mode, and Validate in turn loops over every mode
            // listed in m_SupportedPDModes_Details.
            m_SupportedPDVersion = SupportedPDMode.All;
            // The firmware implementation setting is read from the framework host once, when the
            // test object is built.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;            
            uSB4_Helper = new USB4_Helper(tstrUtil, valHelper);
        }
        #region Initial Configuration
        /// <summary>
        /// To re construct the AMS after message grouping(if any)
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // The try body is empty, so no regrouping happens and this method always returns
            // false.
            bool bRetVal = false;
            try
            {
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// To perform configuration activities before executing the test case.
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            bool bRetVal = false;
            try
            {
                uSB4_Helper.ReadVIFData();
                // ObjTestResults is handed to the VIF check. If the check fails, the base
                // preconfiguration is skipped and the method returns false.
                bRetVal = uSB4_Helper.VIFFieldCheck(ObjTestResults);

                if (bRetVal)
                {
                    bRetVal = base.PreConfigure();
                }
                // This runs whether or not the VIF check passed, as long as nothing above threw.
                // It stores the integer form of what SetSamplingRatio returns for 50.
                m_ObjConfHelp.DEFAULT_SUB_SAMPLING_RATIO = (int)ModuleHelper.SetSamplingRatio(50, false);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        public override bool Configure()
        {
            bool bRetVal = false;
            try
            {
                // No test-specific setup is done here. The result is whatever the base
                // configuration returns, or false if it throws.
                bRetVal = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }
        #endregion
        #region Validation
        // Validation of test
        public override PDTestResult Validate()
        {
            // Exceptions are only logged, and the results gathered up to that point are still
            // returned.
            PDTestResult valResults = new PDTestResult(TestValidationPriority.Mandatory);
            try
            {
                // The base result is discarded. The base is only called first, before the checks
                // for each condition.
                base.Validate();

                Dictionary<int, PDModeDetails> dict = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                // The dictionary is indexed by the loop counter, so its keys must run from 0 to
                // Count-1. A missing key throws KeyNotFoundException, which the catch logs, and
                // this ends the loop early.
                for (int testCondition = 0; testCondition < dict.Count; testCondition++)
                {
                    // Each test condition gets its own result container. It is named after the
                    // condition, ValidateFWConfig fills it, and then it is added to the mandatory
                    // set.
                    PDTestResult testResult = new PDTestResult("PD3 Mode", "");
                    testResult.TestName = dict[testCondition].TestConditionName;

                    ValidateFWConfig(testResult, testCondition);

                    valResults.AddTest(testResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return valResults;
        }

        public void ValidateFWConfig(PDTestResult valTestResult, int testCondition)
        {
            try
            {
                List<AtomicMessageSequence> AMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> totalmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                //Atomic Sequence
                int iSP_AmsList_StartIndex = -1;
                int iSP_AmsList_StopIndex = -1;
                // Both lists cover the whole port A capture. These start and stop indices narrow
                // the AMS list to the part that belongs to this test condition.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testCondition, out iSP_AmsList_StartIndex, out iSP_AmsList_StopIndex, AMSList, false);

                // PD message
                int iSP_MsgList_StartIndex;
                int iSP_MsgList_StopIndex;
                // The same narrowing is applied to the raw message list, giving the packet window
                // in which this condition's checks look for messages.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(testCondition, out iSP_MsgList_StartIndex, out iSP_MsgList_StopIndex, totalmsgList, false);

                // This bundles both windows, and the helpers below search only inside it.
                CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(totalmsgList, iSP_MsgList_StartIndex, iSP_MsgList_StopIndex, AMSList, iSP_AmsList_StartIndex, iSP_AmsList_StopIndex);


                // Variable suffixes do not match the check IDs: objAssertion10 is #1 (response),
                // objAssertion8 is #2, objAssertion3 is #3, objAssertion4 is #5, objAssertion6 is
                // #7, objAssertion7 is #8 and objAssertion9 is #10.
                PDTestResult objAssertion10;
                PDTestResult objAssertion8;
                PDTestResult objAssertion3;
                PDTestResult objAssertion4;
                PDTestResult objAssertion6;
                PDTestResult objAssertion7;
                PDTestResult objAssertion9;

                objAssertion10 = new PDTestResult(string.Format("{0} command response check", MsgType.Data_Reset.DeclaredName()), "TEST.PD.USB4.DRST.5#1");
                objAssertion8 = new PDTestResult(string.Format("{0} VCONN voltage check", MsgType.Soft_Reset.DeclaredName()), "TEST.PD.USB4.DRST.5#2");
                objAssertion3 = new PDTestResult("VCONN Reapplied check", "TEST.PD.USB4.DRST.5#3");
                objAssertion4 = new PDTestResult("VCONN voltage rise time check", "TEST.PD.USB4.DRST.5#5");
                objAssertion6 = new PDTestResult(string.Format("{0} VBUS voltage check", MsgType.Data_Reset_Complete.DeclaredName()), "TEST.PD.USB4.DRST.5#7");
                objAssertion7 = new PDTestResult(string.Format("{0} command response time check", MsgType.Data_Reset_Complete.DeclaredName()), "TEST.PD.USB4.DRST.5#8");
                objAssertion9 = new PDTestResult("Device discovery process check", "TEST.PD.USB4.DRST.5#10");
                // Add command Ignore list 
                ComValIgnMod IgnoreMsg = new ComValIgnMod(-1, true, CommonValTypeEn.AMSSection, false,
                      null, false, AMSName.Discover_Identity_Port_Partner,
                      MsgType.VDM, VDM_CMD.Attention, VDM_CMD_Type.Initiator);
                // This adds a rule to the helper's ignore list for initiator Attention VDMs inside
                // the Discover_Identity_Port_Partner AMS section. It runs on every call, so one
                // entry is added per test condition.
                m_ObjPD2Helper.IgnoreList.Add(IgnoreMsg);

                int iStIndex = 1;
                int iAMSIndex = 0;
                int iCheckID = 0;
                PDMessage curGC = null;
                bool bIsRetry = false;
                bool bIsSRRetry = false;

                // This searches from start index 1 for a Data_Reset AMS in this iteration. A null
                // result means none was found, which is reported as Warn on all seven assertions
                // rather than Failed.
                AtomicMessageSequence objAMS_List = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, iStIndex, objCurrentIterationDetail, out iAMSIndex, out iCheckID, AMSName.Data_Reset);

                if (objAMS_List == null)
                {
                    objAssertion10.UpdateTestDesc("Check the AMS sequence and confirm the failure.");
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Warn, objAssertion10, objAssertion8, objAssertion3, objAssertion4, objAssertion6, objAssertion7, objAssertion9);
                }
                else
                {
                    #region Validate Data_Reset Request Of Port A
                    // Element 0 is the Data_Reset itself. A count of one or less means nothing
                    // followed it, so the unit under test fails all seven assertions.
                    if (objAMS_List.ExpAMS.AmsElement.Count <= 1)
                    {
                        objAssertion10.UpdateTestDesc(string.Format("UUT failed to respond {0} command", MsgType.Data_Reset.DeclaredName()));
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion10, objAssertion8, objAssertion3, objAssertion4, objAssertion6, objAssertion7, objAssertion9);
                    }
                    else
                    {
                        int iObtainedPDMsgIndex = objAMS_List.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // A negative index means the expected element was not matched to any
                        // captured message. This is treated as an analysis problem (Warn), not a
                        // failure of the unit.
                        if (iObtainedPDMsgIndex < 0)
                        {
                            objAssertion10.UpdateTestDesc("Check the AMS index and check ID");
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Warn, objAssertion10, objAssertion8, objAssertion3, objAssertion4, objAssertion6, objAssertion7, objAssertion9);
                        }
                        else
                        {
                            PDMessage UUT_DRST_PDMSG = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iObtainedPDMsgIndex);
                            if (UUT_DRST_PDMSG != null)
                            {
                                // The sequence must start with a Data_Reset sent by the tester.
                                // Any other message type or sender fails every assertion.
                                if (UUT_DRST_PDMSG.msgType == MsgType.Data_Reset && UUT_DRST_PDMSG.IsTesterMsg == true)
                                {
                                    // The reply is searched for on SOP, starting with the message
                                    // right after the Data_Reset (its global index plus one).
                                    ValidateMsgSeq validateMsg1 = new ValidateMsgSeq(MsgType.Data_Reset, true, 0, SOP_TYPE.SOP, UUT_DRST_PDMSG.ActualGlobalIndex + 1, MsgTypeSec.REQ);
                                    int index_resMsg = -1;
                                    PDMessage resMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList, validateMsg1.iPktIndex, validateMsg1, out index_resMsg, true, true, false);
                                    if (resMsg != null)
                                    {
                                        // validate the response to the Data_Reset PDMessage
                                        bool bRslt1 = uSB4_Helper.ValidateDataResetResponse(objAssertion10, resMsg);
                                        // objAssertion10 was handed to ValidateDataResetResponse,
                                        // which decides whether the later checks run at all.
                                        if (bRslt1)
                                        {
                                            // With CaptiveCable Disabled, the VCONN checks #2, #3
                                            // and #5 run. Otherwise they are marked NA below and
                                            // only the Data_Reset_Complete checks follow.
                                            if (uSB4_Helper.CaptiveCable == Status.Disabled)
                                            {
                                                // validate GoodCRC for DataResetResponse PDMessage
                                                curGC = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, resMsg.msgType, resMsg.ActualGlobalIndex, false,
                                                                                             out index_resMsg, out bIsRetry, false);
                                                if (curGC != null)
                                                {
                                                    // rslt_Time and offsetValue are passed by ref
                                                    // through both VCONN checks, so each call sees what
                                                    // the previous one left.
                                                    double offsetValue = 0;
                                                    double rslt_Time = 0;
                                                    double vconnValid_Timeout = 0;

                                                    // The VCONN-off threshold is vRaReconnect_V plus an
                                                    // offset that the helper derives from that limit and
                                                    // 25.
                                                    double vRaReconnect = uSB4_Helper.GetOffsetValue(PDSpecLimits.vRaReconnect_V, 25);
                                                    // The stop time of the GoodCRC to the reply is time
                                                    // zero for the VCONN power cycle check.
                                                    double refStartTime = curGC.dStopTime;

                                                    //Validate VCONN power re cycle
                                                    bool hasFailedLatestIteration = uSB4_Helper.ValidateVCONNPowerCycle(refStartTime, objAssertion8, objAssertion3, PDSpecLimits.tVconnzero_Max_InSec, PDSpecLimits.vRaReconnect_V + vRaReconnect, false,
                                                                                                                        ref rslt_Time, ref offsetValue);
                                                    // A true return from the helper counts as a failure.
                                                    // Only a false return moves on to the rise-time
                                                    // check.
                                                    if (!hasFailedLatestIteration)
                                                    {
                                                        // The time reported by the power-cycle check becomes
                                                        // the reference, so #5 measures from that point, not
                                                        // from the GoodCRC.
                                                        refStartTime = rslt_Time;
                                                        // Validate VCONN are valid after Power Cycle
                                                        hasFailedLatestIteration = uSB4_Helper.ValidateVCONNVoltage(rslt_Time, objAssertion4, PDSpecLimits.tVconnValid_InSec, PDSpecLimits.VConn_Min_V, true,
                                                                                                                  ref rslt_Time, ref offsetValue);
                                                        if (!hasFailedLatestIteration)
                                                        {
                                                            // This is the gap between the two times the helpers
                                                            // reported, in seconds. For example, a reference of
                                                            // 2.5000 s and an rslt_Time of 2.5006 s give 0.0006
                                                            // s.
                                                            vconnValid_Timeout = rslt_Time - refStartTime;
                                                            vconnValid_Timeout = (vconnValid_Timeout * 1000); //Time in miliseconds

                                                            // The gap must be above zero and at most
                                                            // tVconnValid_InSec converted the same way. So 0.6
                                                            // ms passes within that limit, while an unchanged
                                                            // rslt_Time (0 ms) fails.
                                                            if (vconnValid_Timeout > 0 && vconnValid_Timeout <= (PDSpecLimits.tVconnValid_InSec * 1000))
                                                            {
                                                                objAssertion4.UpdateTestDesc(string.Format("VCONN voltage is reaching to valid range in {0} mS", vconnValid_Timeout));
                                                                objAssertion4.UpdateTestResult(TestResult.Passed);
                                                            }
                                                            else
                                                            {
                                                                objAssertion4.UpdateTestDesc(String.Format("Check the VCONN voltage at {0} S and confirm failure", rslt_Time));
                                                                objAssertion4.UpdateTestResult(TestResult.Failed);
                                                            }

                                                            // By argument order, objAssertion6 (#7 VBUS),
                                                            // objAssertion9 (#10 discovery) and objAssertion7
                                                            // (#8 timing) land in parameters named
                                                            // objAssertion7, objAssertion10 and objAssertion8.
                                                            ValidateData_Reset_Complete(objAssertion6, objAssertion9, objAssertion7, objAMS_List, objCurrentIterationDetail, UUT_DRST_PDMSG, resMsg, curGC);
                                                        }
                                                        else
                                                        {
                                                            // The rise-time check failed, so #5 and every later
                                                            // assertion fail without looking at
                                                            // Data_Reset_Complete.
                                                            objAssertion7.UpdateTestResult(TestResult.Failed);
                                                            objAssertion6.UpdateTestResult(TestResult.Failed);
                                                            objAssertion9.UpdateTestResult(TestResult.Failed);
                                                            objAssertion4.UpdateTestResult(TestResult.Failed);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // When the power cycle check fails, #5, #7, #8 and
                                                        // #10 fail here. #2 and #3 keep whatever
                                                        // ValidateVCONNPowerCycle wrote into them.
                                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion4, objAssertion6, objAssertion7, objAssertion9);
                                                    }
                                                }
                                                else
                                                {
                                                    // Without the tester's GoodCRC there is no time
                                                    // reference, so every later assertion becomes a
                                                    // warning.
                                                    objAssertion8.UpdateTestDesc(string.Format("{0} failed to respond {1} command", OriginType.zTester.DeclaredName(), MsgType.GoodCRC.DeclaredName()));
                                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Warn, objAssertion8, objAssertion3, objAssertion4, objAssertion6, objAssertion7, objAssertion9);
                                                }
                                            }
                                            else
                                            {
                                                objAssertion8.UpdateTestDesc(string.Format("VIF field {0} is set to {1}.", USB_PD_Module_C2_Enums.VIF_4_2_UFP_eMarker_Paired_off_only_during_pSwap_Vsafe0.DeclaredName(), uSB4_Helper.CaptiveCable.DeclaredName()));
                                                // #2, #3 and #5 are set to NA here, but if the
                                                // GoodCRC check below fails they are overwritten
                                                // with Warn.
                                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NA, objAssertion8, objAssertion3, objAssertion4);

                                                // validate GoodCRC for DataResetResponse PDMessage
                                                curGC = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, resMsg.msgType, resMsg.ActualGlobalIndex, false,
                                                                                             out index_resMsg, out bIsRetry, false);
                                                // Unlike the CaptiveCable Disabled branch, this one
                                                // also requires the returned message to actually be
                                                // a GoodCRC.
                                                if (curGC != null && curGC.msgType == MsgType.GoodCRC)
                                                {
                                                    ValidateData_Reset_Complete(objAssertion6, objAssertion9, objAssertion7, objAMS_List, objCurrentIterationDetail, UUT_DRST_PDMSG, resMsg, curGC);
                                                }
                                                else
                                                {
                                                    objAssertion8.UpdateTestDesc(string.Format("{0} failed to respond {1} command", OriginType.zUUT.DeclaredName(), MsgType.GoodCRC.DeclaredName()));
                                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Warn, objAssertion8, objAssertion3, objAssertion4, objAssertion6, objAssertion7, objAssertion9);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // #1 is left as ValidateDataResetResponse set it. Only
                                            // the six later assertions are failed here.
                                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion8, objAssertion3, objAssertion4, objAssertion6, objAssertion7, objAssertion9);
                                        }
                                    }
                                    else
                                    {
                                        // No reply was found after the tester's Data_Reset. The
                                        // text gives the protocol index to look at, and all seven
                                        // assertions fail.
                                        objAssertion10.UpdateTestDesc(String.Format("Check the {0} response for {1} command at protocol index {2}", OriginType.zUUT.DeclaredName(), UUT_DRST_PDMSG.msgType.DeclaredName(), UUT_DRST_PDMSG.ActualGlobalIndex));
                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion10, objAssertion8, objAssertion3, objAssertion4, objAssertion6, objAssertion7, objAssertion9);
                                    }
                                }
                                else
                                {
                                    objAssertion10.UpdateTestDesc(String.Format("Check the {0} initiated command and confirm the failure", OriginType.zTester.DeclaredName()));
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion10, objAssertion8, objAssertion3, objAssertion4, objAssertion6, objAssertion7, objAssertion9);
                                }
                            }
                            else
                            {
                                // The matched index did not resolve to a message in the full list,
                                // so this is treated like an unmatched element (Warn).
                                objAssertion10.UpdateTestDesc("Check the AMS index and check ID");
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Warn, objAssertion10, objAssertion8, objAssertion3, objAssertion4, objAssertion6, objAssertion7, objAssertion9);
                            }
                        }
                    }
                    #endregion
                }
                // All seven results are added in check-ID order (#1, #2, #3, #5, #7, #8, #10)
                // whatever branch ran above.
                m_ObjPD2Helper.AddTestResult(valTestResult, objAssertion10);
                m_ObjPD2Helper.AddTestResult(valTestResult, objAssertion8);
                m_ObjPD2Helper.AddTestResult(valTestResult, objAssertion3);
                m_ObjPD2Helper.AddTestResult(valTestResult, objAssertion4);
                m_ObjPD2Helper.AddTestResult(valTestResult, objAssertion6);
                m_ObjPD2Helper.AddTestResult(valTestResult, objAssertion7);
                m_ObjPD2Helper.AddTestResult(valTestResult, objAssertion9);
            }
            catch (Exception ex)
            {
                // An exception before the AddTestResult calls leaves valTestResult without this
                // condition's assertions. It is only logged.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks the Data_Reset_Complete part of the sequence: that it is there, its GoodCRC, VBUS
        /// over three time windows, its timing, and then the VDM exchange or a direct pass or fail
        /// for #10. Here objAssertion7 is #7 (VBUS), objAssertion8 is #8 (timing) and
        /// objAssertion10 is #10 (discovery).
        /// </summary>
        private void ValidateData_Reset_Complete(PDTestResult objAssertion7, PDTestResult objAssertion10, PDTestResult objAssertion8, AtomicMessageSequence curAMS, CurrentIterationDetails objCurrentIterationDetail,
                                                 PDMessage dataResetPdMsg, PDMessage dataResetRespPdMsg, PDMessage pdMsgGoodCRC)
        {
            try
            {
                int index_dataRsetCompMsg;
                int index_CRespMsg;
                double dVbusVoltageDuringDataResetExchange = 0;
                // Read data_reset_complete message Generated by UUT.
                index_CRespMsg = curAMS.ExpAMS.AmsElement.Count > 2 ? curAMS.ExpAMS.AmsElement[2].ObtainedPDMsgIndex : -1;

                // Element 2 of the expected AMS is taken as the Data_Reset_Complete. With fewer
                // than three elements the index is -1, and like an unmatched element it fails #8,
                // #7 and #10.
                if (index_CRespMsg < 0)
                {
                    objAssertion8.UpdateTestDesc(String.Format("{0} failed to respond {1} command", OriginType.zUUT.DeclaredName(), MsgType.Data_Reset_Complete.DeclaredName()));
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion8, objAssertion7, objAssertion10);
                }
                else
                {
                    // Validate 'data_reset_complete' message.
                    PDMessage curPktForDRSTMsgRcvByDut = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index_CRespMsg);

                    // The message at that index must be a Data_Reset_Complete. Any other type, or
                    // no message at all, fails the same way as a missing one.
                    if (curPktForDRSTMsgRcvByDut != null && curPktForDRSTMsgRcvByDut.msgType == MsgType.Data_Reset_Complete)
                    {
                        PDMessage resGCMsg = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, MsgType.Data_Reset_Complete, curPktForDRSTMsgRcvByDut.ActualGlobalIndex, false,
                                                                                                                                             out index_dataRsetCompMsg, out bool bIsRetry, false);

                        // Without a GoodCRC to the Data_Reset_Complete, neither VBUS nor timing is
                        // checked.
                        if (resGCMsg != null)
                        {
                            // Read VBUS voltage during the data_reset process.
                            double tVbusMeas = dataResetRespPdMsg.dStartTime - dataResetPdMsg.dStartTime;
                            // Window 1 runs from the Data_Reset start to the reply start. For
                            // example, 1.000 s to 1.012 s gives 0.012 s, which is passed to the
                            // helper together with the Data_Reset message.
                            double resVoltageDuringDataReset = uSB4_Helper.ValidateVbusVoltage(dataResetPdMsg, tVbusMeas);

                            // Read VBUS voltage during the data_reset response.
                            tVbusMeas = curPktForDRSTMsgRcvByDut.dStartTime - dataResetRespPdMsg.dStopTime;
                            // Window 2 runs from the reply's stop to the Data_Reset_Complete's
                            // start and is tied to the reply message.
                            double resVoltageDuringDataResetResp = uSB4_Helper.ValidateVbusVoltage(dataResetRespPdMsg, tVbusMeas);

                            // Read VBUS voltage during the DRST_Complete.
                            tVbusMeas = resGCMsg.dStopTime - curPktForDRSTMsgRcvByDut.dStopTime;
                            // Window 3 runs from the Data_Reset_Complete's stop to the stop of its
                            // GoodCRC.
                            double resVoltageDuringDataRstComp = uSB4_Helper.ValidateVbusVoltage(curPktForDRSTMsgRcvByDut, tVbusMeas);

                            // All three readings must lie inside the vSafe5V minimum and maximum,
                            // inclusive. One reading outside fails #7, #8 and #10, and the timing
                            // and VDM checks are skipped.
                            if ((resVoltageDuringDataReset >= PDSpecLimits.vSafe5V_Min && resVoltageDuringDataReset <= PDSpecLimits.vSafe5V_Max) && (resVoltageDuringDataResetResp >= PDSpecLimits.vSafe5V_Min
                                && resVoltageDuringDataResetResp <= PDSpecLimits.vSafe5V_Max) && (resVoltageDuringDataRstComp >= PDSpecLimits.vSafe5V_Min && resVoltageDuringDataRstComp <= PDSpecLimits.vSafe5V_Max))
                            {
                                // The reported value is the plain mean. For example, 5.02, 5.00
                                // and 4.98 V average to 5.00 V, which is rounded to six decimals
                                // in the text.
                                dVbusVoltageDuringDataResetExchange = (resVoltageDuringDataReset + resVoltageDuringDataResetResp + resVoltageDuringDataRstComp) / 3;
                                objAssertion7.UpdateTestDesc(string.Format("VBUS is not changed and it is in valid range throughout the {0} process. Obtained voltage is {1}V",
                                    MsgType.Data_Reset.DeclaredName(), Math.Round(dVbusVoltageDuringDataResetExchange, 6)));
                                objAssertion7.UpdateTestResult(TestResult.Passed);

                                bool checkGoodCRCTime = false;
                                // This times the Data_Reset_Complete against the GoodCRC to the
                                // reply, with tDataResetFail_Max_InSec as the limit, and records
                                // the result in #8.
                                checkGoodCRCTime = uSB4_Helper.ValDataResetCompleteRespTime(pdMsgGoodCRC, curPktForDRSTMsgRcvByDut, objAssertion8,
                                                        PDSpecLimits.tDataResetFail_Max_InSec);
                                // The timing result only affects #8. Both branches then apply the
                                // same rules to #10.
                                if (checkGoodCRCTime)
                                {
                                    // Enabled checks the VDM exchange from this AMS up to the
                                    // iteration's AMS stop index, Disabled passes #10 outright,
                                    // and any other status fails it.
                                    if (uSB4_Helper.USB4_Supported == Status.Enabled)
                                    {
                                        //// CMD_ENTER_USB and ACK for CMD_ENTER_USB PD message validation.
                                        uSB4_Helper.ValidateVDMMessage(objCurrentIterationDetail, curAMS.AmsIndex,
                                                                    objCurrentIterationDetail.iSPAmsList, objAssertion10, SOP_TYPE.SOP);
                                    }
                                    else if (uSB4_Helper.USB4_Supported == Status.Disabled)
                                    {
                                        objAssertion10.UpdateTestResult(TestResult.Passed);
                                    }
                                    else
                                    {
                                        objAssertion10.UpdateTestResult(TestResult.Failed);
                                    }
                                }
                                else
                                {
                                    /// When the Data reset complete response time check fails,
                                    /// the VDM message details are still checked so that the expected and result columns are complete.
                                    if (uSB4_Helper.USB4_Supported == Status.Enabled)
                                    {

                                        //// CMD_ENTER_USB and ACK for CMD_ENTER_USB PD message validation.
                                        uSB4_Helper.ValidateVDMMessage(objCurrentIterationDetail, curAMS.AmsIndex,
                                                                      objCurrentIterationDetail.iSPAmsList, objAssertion10, SOP_TYPE.SOP);
                                    }
                                    else if (uSB4_Helper.USB4_Supported == Status.Disabled)
                                    {
                                        objAssertion10.UpdateTestResult(TestResult.Passed);
                                    }
                                    else
                                    {
                                        objAssertion10.UpdateTestResult(TestResult.Failed);
                                    }
                                }
                            }
                            else
                            {
                                // VBUS left the vSafe5V range in at least one window, so #7, #8
                                // and #10 all fail.
                                objAssertion7.UpdateTestDesc("VBUS changed and it is not in valid range throughout the data_reset process");
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion8, objAssertion7, objAssertion10);
                            }
                        }
                        else
                        {
                            // The Data_Reset_Complete was found but its GoodCRC was not, so #8, #7
                            // and #10 fail.
                            objAssertion8.UpdateTestDesc(string.Format("{0} respond {1} command", OriginType.zUUT.DeclaredName(), curPktForDRSTMsgRcvByDut.msgType.DeclaredName()));

                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion8, objAssertion7, objAssertion10);
                        }

                    }
                    else
                    {
                        objAssertion8.UpdateTestDesc(string.Format("{0} failed to respond {1} command", OriginType.zUUT.DeclaredName(), MsgType.Data_Reset_Complete.DeclaredName()));
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion8, objAssertion7, objAssertion10);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. The assertions keep whatever was set so far, and the
                // caller still adds them to the results.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
    }
}
