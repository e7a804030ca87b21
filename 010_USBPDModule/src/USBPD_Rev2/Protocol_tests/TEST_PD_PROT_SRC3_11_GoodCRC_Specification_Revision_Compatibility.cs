/*
 * Runs a USB PD protocol test in which a PD3 source receives GoodCRC messages carrying different
 * Specification Revision values, and grades how it responds. Configure branches on IsFWImple. The
 * firmware path selects a firmware bring-up procedure. The other path selects a plain bring-up
 * procedure and first fills the after-contract message group through
 * ConstructAfterPDCMessageGroup. Validate runs the base validation and returns early on the PC/CP
 * assertion check. In firmware mode it then walks every PD mode entry, finds a passing
 * EvaluateMessage sequence for each, and grades Source_Capabilities timing and GoodCRC handling as
 * nested results.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// 4.9.3 V3 and V2 Support - Good CRC Compatibility without subclause transitions
    /// </summary>
    internal class TEST_PD_PROT_SRC3_11_GoodCRC_Specification_Revision_Compatibility : USBPD_2_TestCase
    {
        #region Public Properties

        /// <summary>
        /// Set to PD3 in the constructor and never changed in this class.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        #endregion Public Properties

        #region Public Constructors

        public TEST_PD_PROT_SRC3_11_GoodCRC_Specification_Revision_Compatibility(TestCaseHelper.TestCaseDetails objtstCaseDetails,
            USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3;
            // Read once at construction; Configure and Validate both branch on this value, so the
            // host flag must already be set when the test object is created.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        #endregion Public Constructors

        #region Public Methods

        public override bool Configure()
        {
            // Stays false only if an exception escapes; in the firmware branch true is returned
            // regardless of what base.Configure reports.
            bool retValue = false;
            try
            {
                if (IsFWImple)
                {
                    retValue = true;
                    objBringUp.SetBringUp_ForConfiguration = NorveVo.AMS_validation.BringUpProcedure.ContractPhase_SPR_PPS_DRD_Rev3_FwCfg;
                    base.Configure();
                }
                else
                {
                    objBringUp.SetBringUp_ForConfiguration = NorveVo.AMS_validation.BringUpProcedure.ContractPhase_SPR_PPS_DRD_Rev3;
                    // The message group is filled before base.Configure runs; in the firmware
                    // branch no group is built here.
                    ConstructAfterPDCMessageGroup();
                    retValue = base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retValue;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            try
            {
                // Tester communication is turned off while the group is built; Validate turns it
                // back on in the non-firmware path.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                //Block 1
                FwMsgGrp group = m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgCfg msg1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                NorveVo.RequestMessage rm = new NorveVo.RequestMessage(false);
                rm.AddFixedVariableRequestDataObj(10, 10, 1, false, true, false, false, false, false);
                // Each controller call below leaves its frame in m_databuffer_PDC; the following
                // AddRange copies the buffer's current elements into the message, so the next call
                // can safely refill the buffer.
                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode._D5H_Tst_RequestPacket, Request_Cfg_Type.Legacy_Source_Capability_Request, rm, 3);
                msg1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                // Only a transmit timer is set here; the next block sets no timers at all.
                msg1.TxTimer = 500;
                group.msgList.Add(msg1);
                //Block 2
                ControllerConfigEnum controllerConfigEnum = ControllerConfigEnum.Enable_Tx_GoodCRC_Response;
                FwMsgCfg msg2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(controllerConfigEnum);
                msg2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                group.msgList.Add(msg2);
                //Block3
                FwMsgCfg msg3 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Get_Source_Cap);
                msg3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msg3.TxTimer = 500;
                msg3.RxExpTimer = 500;
                group.msgList.Add(msg3);

                // Block 1.3
                FwMsgCfg msg4 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Revision values 0, 1 and 2 are applied in turn (blocks 1.3, 1.6, 1.9), each
                // followed by the Reserved_UUT_Get_Source_Cap block; blocks 1.4 and 1.7 are
                // followed by a Get_Source_Cap block, while block 1.10 ends the group.
                m_ObjConfHelp.m_objPDCtrl.Configure_GoodCRC_SpecRev(0);
                msg4.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msg4.TxTimer = 500;
                msg4.RxExpTimer = 500;
                group.msgList.Add(msg4);

                // Block 1.4
                FwMsgCfg msg5 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Reserved_UUT_Get_Source_Cap);
                msg5.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msg5.TxTimer = 500;
                // The reserved-request blocks wait 1000 for a reply, twice the 500 used by the
                // other blocks.
                msg5.RxExpTimer = 1000;
                group.msgList.Add(msg5);

                // Block 1.5
                FwMsgCfg msg6 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Get_Source_Cap);
                msg6.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msg6.TxTimer = 500;
                msg6.RxExpTimer = 500;
                group.msgList.Add(msg6);

                // Block 1.6
                FwMsgCfg msg7 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.Configure_GoodCRC_SpecRev(1);
                msg7.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msg7.TxTimer = 500;
                msg7.RxExpTimer = 500;
                group.msgList.Add(msg7);

                // Block 1.7
                FwMsgCfg msg8 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Reserved_UUT_Get_Source_Cap);
                msg8.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msg8.TxTimer = 500;
                msg8.RxExpTimer = 1000;
                group.msgList.Add(msg8);

                // Block 1.8
                FwMsgCfg msg9 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Get_Source_Cap);
                msg9.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msg9.TxTimer = 500;
                msg9.RxExpTimer = 500;
                group.msgList.Add(msg9);

                // Block 1.9
                FwMsgCfg msg10 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.Configure_GoodCRC_SpecRev(2);
                msg10.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msg10.TxTimer = 500;
                msg10.RxExpTimer = 500;
                group.msgList.Add(msg10);

                // Block 1.10
                FwMsgCfg msg11 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Reserved_UUT_Get_Source_Cap);
                msg11.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msg11.TxTimer = 500;
                msg11.RxExpTimer = 1000;
                group.msgList.Add(msg11);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // True is returned even when an exception was caught, so a failure here is visible
            // only in the debug log.
            return true;
        }

        /// <summary>
        /// Grades when the first Source_Capabilities arrived relative to VBUS rising; retValue is
        /// never changed, so the method always returns true, and a null sequence leaves testObj
        /// untouched.
        /// </summary>
        private bool Validate_SourceCaps(PDTestResult testObj, NorveVo.AMS_validation.AtomicMessageSequence amsCurrent)
        {
            bool retValue = true;
            try
            {
                if (amsCurrent != null)
                {
                    int ams_index = amsCurrent.AmsIndex;
                    if (amsCurrent.AMSCompletionStatus == NorveVo.AMS_validation.AMSStatus.AMS_Pass)
                    {
                        // The index of the first obtained message is used directly as a position
                        // in TotalmsgList.
                        int psIndex = amsCurrent.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                        PDMessage srcCap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[psIndex];
                        testObj.MapPacketDetails(srcCap, null, null, false);
                        AppFrameWork.FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(srcCap.dStartTime);
                        // Searches backward from the Source_Capabilities start for the point where
                        // VBUS crossed vSafe5V_Min, over a window of tFirstSourceCap_Max plus
                        // 0.05; -1 means no crossing was found.
                        long ticks = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue_InReverse
                            (3, srcCap.dStartTime, PDSpecLimits.tFirstSourceCap_Max + 0.05, PDSpecLimits.vSafe5V_Min, isIncremental: false);
                        if (ticks != -1)
                        {
                            double dVBus_up_time = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(ticks);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Development, string.Format("dVBus_up_time - {0} ,  srcCap.dStartTime {1}", dVBus_up_time, srcCap.dStartTime));
                            // Times are in seconds and scaled to ms, e.g. a message at 1.200 and
                            // VBUS up at 1.020 gives 0.180, i.e. 180 ms, which passes when below
                            // tFirstSourceCap_Max times 1000.
                            double dresultTime = srcCap.dStartTime - dVBus_up_time;
                            dresultTime *= 1000;
                            if (dresultTime < (PDSpecLimits.tFirstSourceCap_Max * 1000))
                            {
                                testObj.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Warning);
                                testObj.UpdateTestDesc("DUT failed to initiate first source cap within 250ms. Obtained time difference is " + dresultTime.ToString() + "ms");
                            }
                        }
                        else
                        {
                            // A missing VBUS edge is graded Failed rather than Warning.
                            testObj.UpdateTestResult(TestResult.Failed);
                            testObj.UpdateTestDesc("Tester failed to capture Vbus signal. Please rerun the test case.");
                        }
                    }
                    else
                    {
                        // A sequence that did not pass is recorded as incomplete instead of being
                        // timed.
                        m_ObjPD2Helper.UpdateInComplete_Seq(testObj, amsCurrent);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retValue;
        }

        #endregion Public Methods

        #region Private Methods

        #region Validate API
        /// <summary>
        /// Checks that the sequence's first obtained message is a Source_Capabilities, then that a
        /// GoodCRC followed it and that the next message is not a repeated Source_Capabilities.
        /// </summary>
        private void ValidateGoodCRC(NorveVo.AMS_validation.AtomicMessageSequence ams, PDTestResult st1gCRC, List<PDMessage> msglist)
        {
            try
            {
                if (ams != null)
                {
                    // A sequence that did not pass is reported as incomplete, as in
                    // Validate_SourceCaps.
                    if (ams.AMSCompletionStatus == NorveVo.AMS_validation.AMSStatus.AMS_Pass)
                    {
                        // This uses ObtainedPDMsgIndex through GetMessageFromTotallist, whereas
                        // Validate_SourceCaps uses FirstObtainedPDMsgIndex and indexes the list
                        // directly.
                        int ams_index = ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage currentMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(ams_index);
                        if (currentMessage.msgType == MsgType.Source_capabilities)
                        {
                            // Passed is set up front; each branch below then sets Passed again or
                            // sets Warning with a description.
                            st1gCRC.UpdateTestResult(TestResult.Passed);
                            bool blGoodCrcFound = false;
                            int ExpectedValue;
                            PDMessage msgAfterGcrc;
                            // Looks for the GoodCRC answering the Source_Capabilities at its
                            // global index and returns the message found with the flag set when it
                            // exists.
                            msgAfterGcrc = NorveVo.AMS_validation.PDStateMachine.VerifyGoodCRCresponse(msglist, MsgType.Source_capabilities, currentMessage.ActualGlobalIndex, false, out ExpectedValue, out blGoodCrcFound);
                            if (blGoodCrcFound)
                            {
                                // ActualGlobalIndex is treated as a position in msglist; with the
                                // GoodCRC at 41 and 42 messages in the list, 42 is not below 42,
                                // so the "not found" warning is raised.
                                if (msgAfterGcrc.ActualGlobalIndex + 1 < msglist.Count)
                                {
                                    if (msglist[msgAfterGcrc.ActualGlobalIndex + 1].msgType == MsgType.Source_capabilities)
                                    {
                                        st1gCRC.UpdateTestResult(TestResult.Warning);
                                        // The description appends the retransmitted message's
                                        // ToString text, not a numeric index.
                                        st1gCRC.UpdateTestDesc("UUT retransmitted Source Capability message at protocol index#" + msglist[msgAfterGcrc.ActualGlobalIndex + 1].ToString());
                                    }
                                    else
                                        st1gCRC.UpdateTestResult(TestResult.Passed);
                                }
                                else
                                {
                                    st1gCRC.UpdateTestResult(TestResult.Warning);
                                    st1gCRC.UpdateTestDesc("Could not found expected message");
                                }
                            }
                            else
                            {
                                st1gCRC.UpdateTestResult(TestResult.Warning);
                                st1gCRC.UpdateTestDesc("Could not found expected message");
                            }
                        }
                        else
                        {
                            // Names which side sent the unexpected first message so the warning
                            // shows whether the UUT or the Tester was involved.
                            string whoTestr = "UUT";
                            if (currentMessage.IsTesterMsg)
                                whoTestr = "Tester";
                            st1gCRC.UpdateTestResult(TestResult.Warning);
                            st1gCRC.UpdateTestDesc(string.Format("{0} sent {1} message", whoTestr, currentMessage.msgType.DeclaredName()));
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(st1gCRC, ams);
                    }
                }
                else
                {
                    // A null sequence is also handed to UpdateInComplete_Seq, unlike
                    // Validate_SourceCaps, which leaves its result untouched.
                    m_ObjPD2Helper.UpdateInComplete_Seq(st1gCRC, ams);
                }
            }
            catch (System.Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion Validate API

        #region Validate Methods

        public override PDTestResult Validate()
        {
            // All grading in the firmware path is attached under this top-level "PD3" result.
            PDTestResult retValue = new PDTestResult("PD3", "");
            try
            {
                if (!IsFWImple)
                {
                    m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                    // In the non-firmware path, tester communication is re-enabled and the GoodCRC
                    // revision is set to 1 before the step conditions are registered and the base
                    // validation runs.
                    m_ObjConfHelp.m_objPDCtrl.Configure_GoodCRC_SpecRev(1);
                    PreVal();
                }
                base.Validate();
                // When the assertion check reports true, the result is returned as is and no
                // per-mode grading is added.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(retValue))
                {
                    return retValue;
                }
                if (IsFWImple)
                {
                    // Per-mode grading is only done in firmware mode.
                    ValidationChanges_FirmwareConfig(retValue);
                }
            }
            catch (System.Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retValue;
        }
        private void ValidationChanges_FirmwareConfig(PDTestResult PD3)
        {
            try
            {
                // The dictionary is copied to a list so each mode can be addressed by its position
                // i, which is also passed on as the mode index.
                List<KeyValuePair<int, PDModeDetails>> val = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                // A single result object collects every mode; its TestName is overwritten on each
                // pass, so after the loop it carries the last mode's condition name.
                PDTestResult rev3Src = new PDTestResult("PD3 Mode", "");
                for (int i = 0; i < val.Count; i++)
                {
                    rev3Src.TestName = val[i].Value.TestConditionName;
                    ValidateGcrcSpecRevCompatibilityFwCfg(rev3Src, i, val);
                }
                // The combined result is attached once, after all modes are graded.
                PD3.AddTest(rev3Src);
            }
            catch (System.Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// For mode i, the code narrows the AMS and message lists to that mode's ranges, finds the
        /// sequence for the check, and grades it only when the mode's revision is Rev_3_0.
        /// </summary>
        private void ValidateGcrcSpecRevCompatibilityFwCfg(PDTestResult rev3Src, int i, List<KeyValuePair<int, PDModeDetails>> val)
        {
            try
            {
                List<NorveVo.AMS_validation.AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> msglist = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int ams_start = -1, ams_stop = -1;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out ams_start, out ams_stop, amsList);
                int msg_start, msg_stop;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out msg_start, out msg_stop, msglist);
                CurrentIterationDetails currentIter = new CurrentIterationDetails(msglist, msg_start, msg_stop, amsList, ams_start, ams_stop);
                PD_Spec_Revision spec_Rev = val[i].Value.rev;
                int iterationNumber = 1, amsIndex = 0, msgIndex = 0;
                // Takes the first sequence for iteration 1 within the current ranges; its name
                // decides whether a further search is needed.
                NorveVo.AMS_validation.AtomicMessageSequence ams = m_ObjPD2Helper.FindAMSForCheckID(rev3Src, iterationNumber, currentIter, out amsIndex, out msgIndex, NorveVo.AMS_validation.AMSName.Unknown);
                if (ams != null && ams.m_AMSName != NorveVo.AMS_validation.AMSName.EvaluateMessage)
                {
                    NorveVo.AMS_validation.GetDesiredAMS_Param desiredAmsParam = new NorveVo.AMS_validation.GetDesiredAMS_Param(ams_start, ams_stop, NorveVo.AMS_validation.AMSName.EvaluateMessage, SOP_TYPE.SOP, false, false, false);
                    // When the first sequence is not EvaluateMessage, the code searches the mode's
                    // AMS range for a passing SOP EvaluateMessage sequence instead; this may
                    // return null.
                    ams = m_ObjPD2Helper.GetDesiredAMS(desiredAmsParam, false, 0, NorveVo.AMS_validation.AMSStatus.AMS_Pass, true, true, NorveVo.AMS_validation.AMSStatus_Secondary.NotApplicable);
                }
                if (spec_Rev == PD_Spec_Revision.Rev_3_0)
                {
                    if (ams != null && ams.m_AMSName == NorveVo.AMS_validation.AMSName.EvaluateMessage)
                    {
                        var st1Rx = new PDTestResult(string.Format("{0}.{1} Check", i + 1, MsgType.Source_capabilities.DeclaredName()), "TEST.PD.PROT.SRC3.11#1");
                        // The mode index is shown in binary, padded to two digits: i = 2 gives
                        // "10" and i = 0 gives "00"; PadLeft never truncates, so i = 4 would give
                        // "100".
                        var st1gCRC = new PDTestResult(string.Format("{0}.{1} Specification Revision with {2}b", i + 1, MsgType.Goodcrc.DeclaredName(), (Convert.ToString(i, 2).PadLeft(2, '0'))), "TEST.PD.PROT.SRC3.11#2");
                        // Both checks read the same sequence; their two results are added under
                        // the shared per-mode result.
                        Validate_SourceCaps(st1Rx, ams);
                        ValidateGoodCRC(ams, st1gCRC, msglist);
                        rev3Src.AddTest(st1Rx); rev3Src.AddTest(st1gCRC);
                    }
                    else
                    {
                        // The warning goes on the shared result, so it applies to the combined
                        // entry rather than to a single sub-check.
                        rev3Src.UpdateTestResult(TestResult.Warning);
                        rev3Src.UpdateTestDesc(string.Format("DUT failed to initiate {0} message", MsgType.Source_capabilities.DeclaredName()));
                    }
                }
                else
                {
                    // Any revision other than Rev_3_0 fails the whole combined result.
                    rev3Src.UpdateTestDesc("Invalid Spec Revision");
                    rev3Src.UpdateTestResult(TestResult.Failed);
                }
            }
            catch (System.Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion Validate Methods

        #region Pre Methods

        /// <summary>
        /// Registers step IDs "1,2" under every PD mode key; these match the #1 and #2 suffixes of
        /// the two sub-results built per mode.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (var item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1,2"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        
        #endregion Pre Methods

        #endregion Private Methods
    }
}
