/*
 * Checks the sink's behaviour around its wait-for-capabilities timing after a tester Hard Reset.
 * On the non-firmware path, Configure builds a post-contract message group: a message with TxTimer
 * 5 after a source-cap delay of 300, a hard reset, an entry with TxTimer 2000 after an assertion
 * timestamp is inserted, and a final TxTimer 5 entry after the delay is changed to 50. On the
 * firmware path, validation goes through each PD mode, finds the tester hard reset, and times the
 * next Source_Capabilities against the moment VBUS reaches vSafe5V. It then expects a Request
 * after that Source_Capabilities.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo.AMS_validation;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SNK_3_SinkWaitCapTimer_Deadline_Old_Implementation : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Fixes the executed version at PD2_0 and copies the host's firmware flag, which selects
        /// the configuration and validation paths.
        /// </summary>
        public TEST_PD_PROT_SNK_3_SinkWaitCapTimer_Deadline_Old_Implementation(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            this.m_SupportedPDVersion = TCaseExecutionlVersion.PD2_0;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool Configure()
        {
            // Stays false if an exception is thrown before a branch assigns it. On the firmware
            // path it becomes true whatever base.Configure returns.
            bool result = false;
            try
            {
                if (IsFWImple)
                {
                    result = true;
                    base.Configure();
                }
                else
                {
                    ConstructAfterPDCMessageGroup();

                    // Passes a zeroed tester-field set to the helper before the base configuration
                    // runs.
                    TesterFields_Validation objTesterFields_Validation = new TesterFields_Validation(0, 0, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterFields_Validation);
                    result = base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        #region test cases
        /// <summary>
        /// Every entry copies whatever m_databuffer_PDC holds right after the controller call
        /// before it. Reordering or removing those calls therefore changes the bytes each entry
        /// carries.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp objMessageGroupAfterPDC = new FwMsgGrp();
            objMessageGroupAfterPDC.cfgType = FwMsgCfgType.MSGS_NO_RESPONSE;

            // Tester communication stays off while the group is built and is turned back on just
            // before returning.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

            // value_index 1 is set to 300 here and to 50 later. The first entry takes its bytes
            // from the buffer as left by this call.
            m_ObjConfHelp.m_objPDCtrl.ConfigSrcCapDelayAfterVBusON(300, init_value: true, save_value: true, value_index: 1);

            FwMsgCfg objPDMsgCfg1 = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP_MSG);
            objPDMsgCfg1.TxTimer = 5;
            objPDMsgCfg1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            objMessageGroupAfterPDC.msgList.Add(objPDMsgCfg1);

            //2) issue hardreset message
            objPDMsgCfg1 = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_RESET_1);
            m_ObjConfHelp.m_objPDCtrl.SendHardReset(waitForMsg: false);


            objPDMsgCfg1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            objMessageGroupAfterPDC.msgList.Add(objPDMsgCfg1);


            FwMsgCfg objPDMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP_MSG);
            // TxTimer 2000 for this entry, compared with 5 for the entries before and after it.
            objPDMsgCfg.TxTimer = 2000;

            // The assertion timestamp is inserted before this entry copies the buffer, so the
            // bytes it carries come from that call.
            m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
            objPDMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            objMessageGroupAfterPDC.msgList.Add(objPDMsgCfg);
            m_ObjConfHelp.m_objPDCtrl.ConfigSrcCapDelayAfterVBusON(50, init_value: true, save_value: true, value_index: 1);


            // The variable is reused with a new instance, so the earlier entries already added to
            // the list are not changed.
            objPDMsgCfg1 = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP_MSG);
            objPDMsgCfg1.TxTimer = 5;
            objPDMsgCfg1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            objMessageGroupAfterPDC.msgList.Add(objPDMsgCfg1);

            m_ObjConfHelp.MessageGroup_AfterPDC = objMessageGroupAfterPDC;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

            // Always returns true, whatever the controller calls did.
            return true;
        }
        #endregion test cases
        #region Validation

        public override PDTestResult Validate()
        {
            base.Validate();
            PDTestResult testResult = new PDTestResult("SinkWaitCapTimer Deadline Check", "");
            // When the PC/CP assertion check returns true, the result is returned with only what
            // that check recorded.
            bool result = m_ObjPD2Helper.Check_PC_CP_Assertion(testResult);
            if (result)
            {
                return testResult;
            }
            try
            {
                // The non-firmware path calls ValidationChanges_SW_Config, which has an empty
                // body, so no per-mode results are added there.
                if (IsFWImple)
                    ValidationChanges_FirmwareConfig(testResult);
                else
                    ValidationChanges_SW_Config(testResult);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return testResult;
        }


        private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                List<AtomicMessageSequence> lstAms = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> lstPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int iStAMS = -1;
                int iSpAMS = -1;
                PD_Spec_Revision rev = PD_Spec_Revision.LASTONE;
                PDTestResult st1SrcCapResp = new PDTestResult("", "");
                for (int k = 0; k < lstPDModeIndex.Count; k++)
                {
                    // This per-mode subtest receives the hard reset timing and Request checks and
                    // is added to the mode's container.
                    PDTestResult hardreset = new PDTestResult("SinkWaitCapTimer  Hard Reset check", $"TEST.PD.PROT.SNK.3#{1}");
                    PDTestResult sourcecap = new PDTestResult("SinkWaitCapTimer Request message check", $"TEST.PD.PROT.SNK.3#{1}");
                    iStAMS = -1;
                    rev = lstPDModeIndex[k].Value.rev;
                    iSpAMS = -1;
                    st1SrcCapResp = new PDTestResult("", "");
                    // Each mode uses the same full message list. Only the start and stop indices
                    // from GetAssertionPacketStSpInd and GetAMSStSpInd limit the search to mode k.
                    List<PDMessage> TotalmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(k, out iStAMS, out iSpAMS, lstAms);
                    int iStMsg = 0;
                    int iSpMsg = 0;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(k, out iStMsg, out iSpMsg, TotalmsgList);
                    CurrentIterationDetails objCurrentIterInd = new CurrentIterationDetails(TotalmsgList, iStMsg, iSpMsg, lstAms, iStAMS, iSpAMS);
                    st1SrcCapResp.TestName = lstPDModeIndex[k].Value.TestConditionName;
                    int iAssertion = 1;
                    int iReference = 0;
                    int iImplementation = 0;
                    // The hard reset check runs only when a tester Get_Source_Cap AMS for
                    // assertion 1 is found in this mode's window. If none is found, the mode's
                    // container is added empty.
                    AtomicMessageSequence ams = m_ObjPD2Helper.FindAMSForCheckID(testResult, iAssertion,
                       objCurrentIterInd, out iReference, out iImplementation, AMSName.TesterGET_SOURCE_CAP);
                    if (ams != null)
                    {
                        // The top-level testResult is passed in as well, so a missing hard reset
                        // or an unexpected message type is written to the overall result rather
                        // than to the subtest.
                        HardResetValidation(testResult, objCurrentIterInd.iStAmsList, objCurrentIterInd.iSPAmsList, hardreset);
                        st1SrcCapResp.AddTest(hardreset);
                    }
                    testResult.AddTest(st1SrcCapResp);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        private void HardResetValidation(PDTestResult testResult, int iStAMS, int iSpAMS, PDTestResult st1Waitcaptimer)
        {
            try
            {
                // Searches for a HARD_RESET AMS of type SOP_TYPE_RESET_1 between the given AMS
                // bounds.
                GetDesiredAMS_Param objGetDesiredAMS_Param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.HARD_RESET, SOP_TYPE.SOP_TYPE_RESET_1);
                AtomicMessageSequence ams = m_ObjPD2Helper.GetDesiredAMS(objGetDesiredAMS_Param, true);
                int indexMsgGlobal = 0;
                if (ams is null)
                {
                    testResult.UpdateTestResult(TestResult.Not_Tested);
                    testResult.UpdateTestDesc("Tester initiated HardReset message not found");
                    return;
                }
                // Element 0 of the hard reset AMS gives the reset's global index. Every later
                // search starts from this index.
                indexMsgGlobal = ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                List<PDMessage> TotalmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                ValidateMsgSeq validMsgSeq_1 = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.SOP_TYPE_SOP_MSG, indexMsgGlobal, MsgTypeSec.NONE);
                PDMessage RespMsg = null;
                ValidateMsgSeq validMsgSeq_sourcecap = new ValidateMsgSeq(MsgType.SRC_CAP, true, 0, SOP_TYPE.SOP_TYPE_SOP_MSG, indexMsgGlobal, MsgTypeSec.NONE);
                // Looks for a Source_Capabilities from the hard reset index onward. The returned
                // message is not always a SRC_CAP, because the type is checked again below.
                RespMsg = m_ObjPD2Helper.objHelper.GetPDMsgFromList(TotalmsgList, validMsgSeq_sourcecap, indexMsgGlobal, true);
                if (RespMsg != null)
                {
                    if (RespMsg.msgType == MsgType.SRC_CAP)
                    {
                        PDMessage HardReset = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(indexMsgGlobal);

                        // Finds the clock tick at which VBUS reaches vSafe5V_Min, starting the
                        // search at the reset start time plus 0.15, and then turns that tick back
                        // into a time.
                        long stopTimeticks = m_ObjPD2Helper.GetClockTickForValue(voltageLevel: 3, startTime: HardReset.dStartTime + 0.15, resolution: 1.0, voltval: PDSpecLimits.vSafe5V_Min, IsTesterMsg: true);
                        double vsafe5vStart = m_ObjPD2Helper.GetTimeForTicks(stopTimeticks);
                        // Measures from the moment VBUS reaches vSafe5V to the end of the
                        // Source_Capabilities. For example, vSafe5V at 1.20 s with the SRC_CAP
                        // ending at 1.45 s gives 0.25, which is within 0.31 and gives NO_Validate.
                        // An end at 1.60 s gives 0.40, which gives Not_Tested.
                        double timeDiff = (RespMsg.dStopTime - vsafe5vStart);
                        if (timeDiff <= 0.31)
                        {
                            st1Waitcaptimer.UpdateTestResult(TestResult.NO_Validate);
                            st1Waitcaptimer.UpdateTestDesc("Tester intiates HardReset at " + (HardReset.dStartTime + 0.15).ToString("#0.#####") + "s and Src Cap at " + RespMsg.dStopTime.ToString("#0.#####") + "s." + "Vbus reached vsafe5v " + (vsafe5vStart).ToString("#0.#####") + "s.");
                            st1Waitcaptimer.UpdateTestDesc("Tester transmits Source Cap within tTypeCSinkWaitCap min " + timeDiff.ToString("#0.#####") + "s");
                        }
                        else
                        {
                            st1Waitcaptimer.UpdateTestResult(TestResult.Not_Tested);
                            st1Waitcaptimer.UpdateTestDesc("Tester intiates HardReset at " + (HardReset.dStartTime + 0.15).ToString("#0.#####") + "s and Src Cap at " + RespMsg.dStopTime.ToString("#0.#####") + "s." + "Vbus reached vsafe5v " + (vsafe5vStart).ToString("#0.#####") + "s.");
                            st1Waitcaptimer.UpdateTestDesc("Tester transmits Source Cap within tTypeCSinkWaitCap min " + timeDiff.ToString("#0.#####") + "s");
                        }
                        // The Request check runs for both timing outcomes and writes the subtest
                        // result again, replacing the timing result.
                        Validate_RequestMessage(RespMsg, st1Waitcaptimer);
                    }
                    else
                    {
                        // For a message of a different type, the message's source decides the
                        // result: Not_Tested if the tester sent it, Fail if the UUT sent it.
                        string name = "";
                        if (RespMsg.IsTesterMsg)
                        {
                            st1Waitcaptimer.UpdateTestResult(TestResult.Not_Tested);
                            name = "Tester";
                        }
                        else
                        {
                            st1Waitcaptimer.UpdateTestResult(TestResult.Fail);
                            name = "UUT";
                        }
                        testResult.UpdateTestDesc($"{name} sent {RespMsg.msgType.DeclaredName()} after HardReset");
                        return;

                    }
                }
                else
                {
                    // When no Source_Capabilities is found, the code looks at the message right
                    // after the hard reset, but only if one exists. If none exists, no result is
                    // written.
                    if ((indexMsgGlobal + 1) < m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count)
                    {
                        PDMessage HardReset = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(indexMsgGlobal);
                        PDMessage timeresppdmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[indexMsgGlobal + 1];
                        if (timeresppdmsg != null)
                        {
                            if (!(timeresppdmsg.IsTesterMsg))
                            {
                                // The gap is measured between the two start times. For example, a
                                // reset at 2.00 s followed by a UUT message at 2.40 s gives 0.40,
                                // which is under 0.62 and gives Fail. A gap of 0.62 or more writes
                                // no result.
                                double timeDiff = timeresppdmsg.dStartTime - HardReset.dStartTime;
                                if (timeDiff < 0.62)
                                {
                                    st1Waitcaptimer.UpdateTestResult(TestResult.Fail);
                                    st1Waitcaptimer.UpdateTestDesc(string.Format("UUT responds with {0} for {1} within {2}ms", timeresppdmsg.msgType, HardReset.msgType, timeDiff.ToString()));
                                }
                            }
                            else
                            {
                                st1Waitcaptimer.UpdateTestResult(TestResult.Not_Tested);
                                st1Waitcaptimer.UpdateTestDesc(string.Format("Tester initiated {0} after Hardreset", timeresppdmsg.msgType));
                            }
                        }
                        else
                        {
                            st1Waitcaptimer.UpdateTestResult(TestResult.Not_Tested);
                            st1Waitcaptimer.UpdateTestDesc("No response found for HardReset");

                        }
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void ValidationChanges_SW_Config(PDTestResult testResult)
        {
        }

        private void Validate_RequestMessage(PDMessage respmsg, PDTestResult result)
        {
            try
            {
                List<PDMessage> TotalmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // Builds a criterion for a Request on SOP, looked for from the message after the
                // Source_Capabilities.
                ValidateMsgSeq validateSinkRespCap = new ValidateMsgSeq(MsgType.REQ, false, 0,
             SOP_TYPE.SOP_TYPE_SOP_MSG, (respmsg.ActualGlobalIndex + 1), MsgTypeSec.NONE);
                PDMessage mag = m_ObjPD2Helper.objHelper.Get_PDMessage(TotalmsgList, validateSinkRespCap, SOP_TYPE.SOP_TYPE_SOP_MSG, null, respmsg.ActualGlobalIndex);
                if (mag != null)
                {
                    // If the first message returned is not a Request, the result is Fail. If no
                    // message is returned, the result is also Fail and the description names the
                    // Source_Capabilities and its global index.
                    if (mag.msgType == MsgType.REQ)
                    {
                        result.UpdateTestResult(TestResult.NO_Validate);
                        return;
                    }
                    else
                    {
                        result.UpdateTestResult(TestResult.Fail);
                        result.UpdateTestDesc("After Hardreset DUT responded with " + mag.msgType.DeclaredName() + " message for tester initiated Sourcecap");
                        return;
                    }
                }
                else
                {
                    result.UpdateTestResult(TestResult.Fail);
                    result.UpdateTestDesc($"No response message found after {respmsg.msgType.DeclaredName()} at protocol index#{respmsg.ActualGlobalIndex}");
                    return;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion Validation
    }
}
