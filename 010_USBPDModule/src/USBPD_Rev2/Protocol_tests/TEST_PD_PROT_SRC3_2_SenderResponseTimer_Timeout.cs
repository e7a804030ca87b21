/*
 * Checks that a device acting as a USB PD source issues Hard_Reset after its Source_Capabilities,
 * and times the delay. IsFWImple picks the bring-up procedure. The non-firmware path queues
 * controller commands that hold back one Request and add a Structured VDM request entry. On the
 * firmware path, Validate records step IDs, runs base validation and, for each test condition,
 * sets specRev and then calls ValidateSenderRespTimerFwCfg. That method grades tFirstSourceCap on
 * the first device announcement. It also measures the delay from that announcement, or from the
 * tester's GoodCRC to it, until Hard_Reset, and grades it against the condition's spec revision.
 */
using System;
using AppFrameWork;
using CalibLibrary;
using SelvaDex;
using NorveVo.AMS_validation;
using BeltaRex;
using System.Threading;
using TestCaseHelper;
using System.Collections.Generic;
using System.Linq;
using NorveVo;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Test case -   TEST.PD.PROT.SRC3.2  Sender Response Timer Timeout
    /// </summary>
    internal class TEST_PD_PROT_SRC3_2_SenderResponseTimer_Timeout : USBPD_2_TestCase
    {
        #region Properties

        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        #endregion Properties

        #region Local Variables

        /// <summary>
        /// Identifies current Test Case Revision
        /// </summary>
        PD_Spec_Revision specRev;

        #endregion Local Variables

        #region Constructor
        /// <summary>
        /// Initializing the local class variables
        /// </summary>
        /// <param name="objtstCaseDetails">Test Case Details</param>
        /// <param name="tstrUtil">Test Utility class</param>
        /// <param name="valHelper">Validating helper</param>
        public TEST_PD_PROT_SRC3_2_SenderResponseTimer_Timeout(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD2;
            // IsFWImple is read from the host once, at construction, and it decides the path that
            // both Configure and Validate take.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
            specRev = PD_Spec_Revision.Rev3_0;
        }

        #endregion Constructor

        #region public/private Methods
        /// <summary>
        /// Configure Or Setup Bringup Procedures For Test Execution
        /// </summary>
        /// <returns>True</returns>
        public override bool Configure()
        {
            // On the firmware path this stays true because base.Configure's result is discarded
            // there; on either path an exception sets it to false.
            bool flag = true;
            try
            {
                if (IsFWImple)
                {
                    flag = true;
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.PPS_ON;
                    base.Configure();
                }
                else
                {
                    // The non-firmware path queues the controller command group first and then
                    // returns base.Configure's result; the group method's own return value is not
                    // checked.
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.PPS_ON_WithOrphanRequest;
                    ConstructAfterPDCMessageGroup();
                    flag = base.Configure();
                }
            }
            catch (Exception ex)
            {
                flag = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return flag;
        }

        /// <summary>
        ///  Function to validate the required timer value
        /// </summary>
        /// <returns>PDTestResult</returns>
        public override PDTestResult Validate()
        {
            PDTestResult baseTestResult = new PDTestResult("Validate Sender Response Timer Timeout", "");
            try
            {
                // Step IDs are recorded before base validation, and only on the firmware path.
                if (IsFWImple)
                    PreVal();
                base.Validate();
                // When this returns true, the result is returned as that check left it, and no
                // per-condition timing is graded.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(baseTestResult))
                {
                    return baseTestResult;
                }
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(baseTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return baseTestResult;
        }

        /// <summary>
        /// Validate By test condition
        /// </summary>
        /// <param name="baseTestResult">Base test result</param>
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                // Conditions are looked up by key iter, so the loop expects keys 0 to Count-1. A
                // missing key throws; the catch logs it, and the remaining conditions are not
                // graded.
                Dictionary<int, PDModeDetails> test_Cases = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int iter = 0; iter < test_Cases.Count(); iter++)
                {
                    // specRev must be set before ValidateSenderRespTimerFwCfg runs, because the
                    // Hard_Reset timing is graded against the field.
                    this.specRev = test_Cases[iter].rev;
                    PDTestResult rev3ChkdSrcTestResult = new PDTestResult("PD3 Mode", "");
                    rev3ChkdSrcTestResult.TestName = test_Cases[iter].TestConditionName;

                    ValidateSenderRespTimerFwCfg(rev3ChkdSrcTestResult, iter);

                    baseTestResult.AddTest(rev3ChkdSrcTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Function to validate the sender response timer
        /// </summary>
        /// <param name="rev3ChkdSrcTestResult">test result</param>
        /// <param name="iter">iteration index</param>
        private void ValidateSenderRespTimerFwCfg(PDTestResult rev3ChkdSrcTestResult, int iter)
        {
            // This becomes false when the search finds no usable announcement or none follows a
            // Tx_Source_Capabilities state. The condition then fails with failDesSrcCap.
            bool flowExecution = true;
            try
            {
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int amsStartIndex = -1;
                int amsStopIndex = -1;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iter, out amsStartIndex, out amsStopIndex, amsList, false);
                int packetStartIndex, packetStopIndex;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iter, out packetStartIndex, out packetStopIndex, msgList, false);
                CurrentIterationDetails iterationDetails = new CurrentIterationDetails(msgList, packetStartIndex, packetStopIndex, amsList, amsStartIndex, amsStopIndex);
                // One general ignore entry is added for every condition before grading; entries
                // tied to specific AMS indexes are added below.
                ComValIgnMod tFirstSrcCap = new ComValIgnMod(true);
                m_ObjPD2Helper.IgnoreList.Add(tFirstSrcCap);

                PDTestResult rev3ChkdSrcTestResult1 = new PDTestResult("Source_Cap check", "TEST.PD.PROT.SRC3.2#1");
                PDTestResult rev3ChkdSrcTestResult2 = new PDTestResult("Hard_Reset check", "TEST.PD.PROT.SRC3.2#2");
                ValidateMsgSeq validateSrcCap = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Reserved);
                // The search starts at this condition's first packet. The message found gates the
                // scan and is the one whose details and tFirstSourceCap timing are reported.
                PDMessage Source_Cap_Msg = m_ObjPD2Helper.objHelper.GetPDMsgFromList(iterationDetails.msgList, validateSrcCap, packetStartIndex, true);
                // Both failure texts are built up front from the declared names of the DUT origin
                // and the message types.
                string failDesSrcCap = string.Format("{0} didn't sent {1} message.Please verify DUT", OriginType.DUT.DeclaredName(), MsgType.Source_Cap.DeclaredName());
                string failDesFrCap = string.Format("{0} didn't initiated {1} message.Please verify DUT", OriginType.DUT.DeclaredName(), MsgType.Hard_Reset.DeclaredName());
                if (Source_Cap_Msg != null)
                {
                    int firstSourceCap = Source_Cap_Msg.ActualGlobalIndex;
                    if (firstSourceCap > -1)
                    {
                        bool srcCheck = false;
                        bool hardResetCheck = false;
                        PDMessage PrevSourceCap = null;
                        // Grading starts only once a scanned message shows fsmState_Present as
                        // Tx_Source_Capabilities. From then on srcCheck stays set for the rest of
                        // the scan.
                        for (int i = packetStartIndex; i <= packetStopIndex && i < iterationDetails.msgList.Count; i++)
                        {
                            // PrevSourceCap takes every scanned message, so after the break it is
                            // the matched device announcement. Without a break, hardResetCheck
                            // stays false and PrevSourceCap is not used.
                            PrevSourceCap = iterationDetails.msgList[i];
                            if (PrevSourceCap.fsmState_Present == MsgTypeSec.Tx_Source_Capabilities)
                            {
                                srcCheck = true;
                            }
                            if (srcCheck)
                            {
                                // The first device Source_Capabilities at or after that state is
                                // the one timed against Hard_Reset. If its AMS is found, that AMS
                                // gets ignore entries for wTExpectedTimerMaxi_Swap and
                                // wTExpectedTimerMin_Norm.
                                if (PrevSourceCap.msgType == MsgType.Source_Capabilities && PrevSourceCap.IsTesterMsg == false)
                                {
                                    AtomicMessageSequence corresponding_AMS = LibExtension.GetAMSForMsg(iterationDetails.amsList, PrevSourceCap.ActualGlobalIndex, false);
                                    if (corresponding_AMS != null)
                                    {
                                        tFirstSrcCap = new ComValIgnMod(corresponding_AMS.AmsIndex, true, CommonValTypeEn.wTExpectedTimerMaxi_Swap, false, null, false, AMSName.Capability_Mismatch_NA, MsgType.PPS_Status, VDM_CMD.Reserved, VDM_CMD_Type.Reserved);
                                        m_ObjPD2Helper.IgnoreList.Add(tFirstSrcCap);
                                        tFirstSrcCap = new ComValIgnMod(corresponding_AMS.AmsIndex, true, CommonValTypeEn.wTExpectedTimerMin_Norm, false, null, false, AMSName.Capability_Mismatch_NA, MsgType.PPS_Status, VDM_CMD.Reserved, VDM_CMD_Type.Reserved);
                                        m_ObjPD2Helper.IgnoreList.Add(tFirstSrcCap);
                                    }
                                    rev3ChkdSrcTestResult.MapPacketDetails(Source_Cap_Msg);
                                    hardResetCheck = true;
                                    // Sub-result #1 grades Source_Cap_Msg, which can differ from
                                    // PrevSourceCap when announcements before the
                                    // Tx_Source_Capabilities state were skipped.
                                    m_ObjPD2Helper.ValidatetFirstSourceCapTimer(Source_Cap_Msg, rev3ChkdSrcTestResult1);
                                    rev3ChkdSrcTestResult.AddTest(rev3ChkdSrcTestResult1);
                                    break;
                                }
                            }
                        }

                        if (hardResetCheck)
                        {
                            // Hard_Reset is searched with SOP_Invalid, starting at the matched
                            // announcement's global index.
                            validateSrcCap = new ValidateMsgSeq(MsgType.Hard_Reset, false, 0, SOP_TYPE.SOP_Invalid, 0, MsgTypeSec.Reserved);
                            PDMessage objPDM = m_ObjPD2Helper.objHelper.GetPDMsgFromList(iterationDetails.msgList, validateSrcCap, PrevSourceCap.ActualGlobalIndex, true);
                            if (objPDM != null)
                            {
                                AtomicMessageSequence corresponding_AMS = LibExtension.GetAMSForMsg(iterationDetails.amsList, objPDM.ActualGlobalIndex, false);
                                if (corresponding_AMS != null)
                                {
                                    tFirstSrcCap = new ComValIgnMod(corresponding_AMS.AmsIndex, true, CommonValTypeEn.wTExpectedTimerMaxi_Swap, false, null, false, AMSName.Capability_Mismatch_NA, MsgType.PPS_Status, VDM_CMD.Reserved, VDM_CMD_Type.Reserved);
                                    m_ObjPD2Helper.IgnoreList.Add(tFirstSrcCap);
                                }
                                // Only non-null is known at this point. A message of any other
                                // type fails sub-result #2 with failDesFrCap.
                                if (objPDM.msgType == MsgType.Hard_Reset)
                                {
                                    // This Hard_Reset index is added to the ignore list for
                                    // tSenderResponse; its timing is graded here instead, by
                                    // TimerValidationOfHardResetMessage.
                                    ComValIgnMod hardResetIgnore = new ComValIgnMod(objPDM.ActualGlobalIndex, false, CommonValTypeEn.tSenderResponse, false, null, false, AMSName.Capability_Mismatch_NA, MsgType.Hard_Reset, VDM_CMD.Reserved, VDM_CMD_Type.Reserved);
                                    m_ObjPD2Helper.IgnoreList.Add(hardResetIgnore);
                                    double tReceivedSourceCap = 0d;
                                    PDMessage goodCrcMsg;
                                    int goodCrcIndex;
                                    bool goodCrcFound;
                                    goodCrcMsg = NorveVo.AMS_validation.PDStateMachine.VerifyGoodCRCresponse(iterationDetails.msgList, MsgType.Source_Capabilities, PrevSourceCap.ActualGlobalIndex, false, out goodCrcIndex, out goodCrcFound, false);
                                    // The reference time is the tester GoodCRC's stop time when
                                    // that GoodCRC is found; otherwise it is the announcement's
                                    // own stop time.
                                    if (goodCrcMsg != null && goodCrcMsg.msgType == MsgType.GoodCRC && goodCrcMsg.IsTesterMsg)
                                    {
                                        tReceivedSourceCap = goodCrcMsg.dStopTime;
                                    }
                                    else
                                    {
                                        tReceivedSourceCap = PrevSourceCap.dStopTime;
                                    }
                                    double tSentHardReset = objPDM.dStartTime;
                                    // Math.Abs makes the result independent of order. For example,
                                    // a reference of 2.500 s and a Hard_Reset start of 2.527 s
                                    // give 0.027 before scaling by PDSpecLimits.Thousand.
                                    double diffSentRespnseTimer = Math.Abs(tSentHardReset - tReceivedSourceCap) * PDSpecLimits.Thousand;
                                    m_ObjPD2Helper.TimerValidationOfHardResetMessage(rev3ChkdSrcTestResult2, objPDM, diffSentRespnseTimer, specRev);
                                }
                                else
                                {
                                    rev3ChkdSrcTestResult2.UpdateTestResult(TestResult.Fail);
                                    rev3ChkdSrcTestResult2.UpdateTestDesc(failDesFrCap, -1);
                                }
                            }
                            else
                            {
                                // When no Hard_Reset follows the announcement, sub-result #2 fails
                                // and is still attached to the condition.
                                rev3ChkdSrcTestResult2.UpdateTestResult(TestResult.Fail);
                                rev3ChkdSrcTestResult2.UpdateTestDesc(failDesFrCap, -1);
                            }
                            rev3ChkdSrcTestResult.AddTest(rev3ChkdSrcTestResult2);
                        }
                        else
                        {
                            // No device announcement followed the Tx_Source_Capabilities state, so
                            // neither sub-result is attached and the condition fails.
                            flowExecution = false;
                        }
                    }
                    else
                    {
                        flowExecution = false;
                    }
                }
                else
                {
                    flowExecution = false;
                }
                if (!flowExecution)
                {
                    rev3ChkdSrcTestResult.UpdateTestResult(TestResult.Fail);
                    rev3ChkdSrcTestResult.UpdateTestDesc(failDesSrcCap, -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Function that runs prior to validation
        /// Recording the step IDs
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (KeyValuePair<int, PDModeDetails> _item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    // Every condition key receives the same step ID string "1,2". An exception
                    // from Add is logged, and any keys not yet reached stay unrecorded.
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(_item.Key, new PDMStepID("1,2"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Constructs the after PDC message group.
        /// </summary>
        /// <returns>True</returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // This starts false and becomes true only after every entry has been queued.
            bool retValue = false;
            try
            {
                // Tester communication is turned off while the group is built and turned back on
                // at the end; if an exception occurs first, it stays off.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // Each entry follows one pattern: a controller call writes m_databuffer_PDC, then
                // AddRange copies that buffer into a new FwMsgCfg. The controller call must
                // therefore come before its copy. Entries are appended to MessageGroup_AfterPDC in
                // the order written.
                FwMsgGrp msgGrpBeforePDC = m_ObjConfHelp.MessageGroup_AfterPDC;

                FwMsgCfg fwMessage = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Tx_Source_Cap_and_Gen_Hard_Reset);
                fwMessage.TxTimer = 5;
                fwMessage.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrpBeforePDC.msgList.Add(fwMessage);

                FwMsgCfg fwMessage2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.PD2_Src_FRS_Cap);
                fwMessage2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwMessage2.TxTimer = 500;
                fwMessage2.RxExpTimer = 500;
                msgGrpBeforePDC.msgList.Add(fwMessage2);

                //clear PDC timer during each iteration
                FwMsgCfg fwMessage3 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Unlike the source capability timer test, this group has no
                // Disable_SOP_Specific_GoodCRC entry before the timer-clear entry.
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Clear_PDC_timer_at_Source_Cap);
                fwMessage3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrpBeforePDC.msgList.Add(fwMessage3);

                //DUT chunked(Irrespective of chunked or not with Counter = 1 for RQ msg)
                FwMsgCfg CfgMsg0_DUT = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The counter of 1 keeps the tester from sending one Request, so the
                // device's announcement stays unanswered and it must time out to a Hard_Reset.
                m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet(1, MsgType.Request, VDM_CMD.Reserved, true);
                CfgMsg0_DUT.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrpBeforePDC.msgList.Add(CfgMsg0_DUT);

                // This call also writes m_databuffer_PDC from m_ObjConfHelp.ReqMsg, so it must run
                // before the Structured VDM entry below copies the buffer.
                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.RegCode_REQPKT_LPM_CNTRL, Request_Cfg_Type.Structured_VDM_Command, m_ObjConfHelp.ReqMsg, 3, true); //Structured VDM    
                FwMsgCfg CfgMsg3_DUT = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                CfgMsg3_DUT.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC); //Structured VDM
                CfgMsg3_DUT.TxTimer = 5;
                msgGrpBeforePDC.msgList.Add(CfgMsg3_DUT);

                //Change to Src_Cap_msg
                FwMsgCfg fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The last entry switches to PD2_Src_Non_Sel_Cap_1 and has the largest Tx and Rx
                // expectation timers in the group.
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.PD2_Src_Non_Sel_Cap_1);
                fwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwMsgCfg.TxTimer = 1000;
                fwMsgCfg.RxExpTimer = 1000;
                msgGrpBeforePDC.msgList.Add(fwMsgCfg);
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true; //This has to be visible before FirstSourceCapTimer
                retValue = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                retValue = false;
            }
            // Configure does not check this value.
            return retValue;
        }
        #endregion public/private Methods
    }
}
