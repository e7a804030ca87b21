/*
 * Checks the timing of each Hard Reset atomic message sequence captured on port A against the
 * board's VBUS measurements. Validate walks the AMS list, skips entries matched by the ignore
 * list, and runs Step1_A to Step1_D in order for each Hard Reset that is followed by a
 * Source_Capabilities message from the device under test. Each step runs only if the one before it
 * passed, and the VBUS timestamp found in B feeds C, whose timestamp then feeds D. Failures
 * accumulate in the shared ErrorEle_1, so InitTestRes must run before Validate, followed by
 * UpdateCommonTestDesc and then AddTesttoMain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using USB_PDModule;
using SelvaDex;
using TestCaseHelper;
using NorveVo;
using NorveVo.AMS_validation;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    public class Common_Check_PD_14_Check_Hard_Reset : CommonCheck
    {

        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// Stays null until InitTestRes runs; UpdateCommonTestDesc sets it to Pass or Fail from
        /// what ErrorEle_1 has collected.
        /// </summary>
        PDTestResult Assertion_1 = null;

        /// <summary>
        /// Collects one description and one global message index for each failed Hard Reset, across
        /// all sequences in the capture; steps A and B add their own entries, while C and D
        /// failures are recorded by Validate.
        /// </summary>
        PD_Error_Element ErrorEle_1 = null;

        /// <summary>
        /// Set again for each Hard Reset by GetEnterSucceedMessage before the steps run; Step1_C
        /// reads it to choose EPR or SPR tSrcRecover limits.
        /// </summary>
        private bool isEPRModeTime = false;
        public Common_Check_PD_14_Check_Hard_Reset(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper)
           : base(objConfigHelper, objValHelper)
        {

        }

        /// <summary>
        /// The three parameters are not used; every call scans the whole port A AMS list. Any
        /// exception ends the scan for the remaining sequences and is only logged.
        /// </summary>
        public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            try
            {
                List<AtomicMessageSequence> amsLst = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                for (int i = 0; i < amsLst.Count; i++)
                {
                    AtomicMessageSequence currAtomMsg = amsLst[i];
                    bool ignoreValidation = IgnoreValidation(this.ComValType, i, true, m_ObjValHelper.IgnoreList, currAtomMsg.m_AMSName);
                    if (!ignoreValidation)
                    {
                        // Looks for an ignore entry keyed by this check type and the sequence's
                        // AMS name, with an index of -1 and PDOEnum.ALL; a match skips the
                        // sequence just as IgnoreValidation does.
                        ComValIgnMod commonValChk = m_ObjValHelper.IgnoreList.GetMatchingElement(-1, true, CommonValTypeEn.Common_Check_PD_14, false, PDOEnum.ALL, false, currAtomMsg.m_AMSName);
                        if (commonValChk != null) ignoreValidation = true;
                    }
                    if (!ignoreValidation)
                    {
                        if (currAtomMsg.m_AMSName == AMSName.HardReset)
                        {
                            // Only the first expected element's obtained index is used to locate
                            // the Hard Reset packet; -1 means no matching packet was captured, so
                            // the sequence is skipped without any error.
                            int pdmsgInd = currAtomMsg.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            if (pdmsgInd != -1)
                            {
                                PDMessage msgHardReset = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[pdmsgInd];
                                if (msgHardReset != null && (msgHardReset.msgType == MsgType.Control_HardReset))
                                {
                                    // Must run before Step1_C, because the result selects which
                                    // tSrcRecover window applies to this Hard Reset.
                                    isEPRModeTime = GetEnterSucceedMessage(pdmsgInd);
                                    PDMessage srcCapmsg = GetNextSrcCapPdMsg(pdmsgInd);
                                    // GetNextSrcCapPdMsg can return an EPR or extended source caps
                                    // message, or simply the last message scanned, so this test
                                    // keeps only a plain Source_Capabilities that the tester did
                                    // not send; otherwise no timing check is made.
                                    if (srcCapmsg != null && srcCapmsg.msgType == MsgType.DataMessage_Source_capabilities && srcCapmsg.IsTesterMsg == false)
                                    {
                                        bool tRespond_Ok = Step1_A_Validation(msgHardReset);
                                        // Step1_B writes the time at which VBUS reaches vSafe0V
                                        // into t1. Step1_C then starts from that time and
                                        // overwrites t1 with its own crossing time, which becomes
                                        // the starting point for Step1_D.
                                        double t1 = 0;
                                        if (tRespond_Ok)
                                        {
                                            tRespond_Ok = Step1_B_Validation(msgHardReset, ref t1);
                                            if (tRespond_Ok)
                                            {
                                                tRespond_Ok = Step1_C_Validation(t1, ref t1);
                                                if (tRespond_Ok)
                                                {
                                                    tRespond_Ok = Step1_D_Validation(t1);
                                                    if (tRespond_Ok == false)
                                                    {

                                                        // Steps C and D add no error entries themselves, so
                                                        // their failures are recorded here against the Hard
                                                        // Reset packet's global index.
                                                        ErrorEle_1.AddErrorDescription("VBUS failed to reache vSafe5V before tSrcTurnOn max after rising above vSafe0V");
                                                        ErrorEle_1.AddMessageInd(msgHardReset.ActualGlobalIndex);

                                                    }
                                                }
                                                else
                                                {
                                                    ErrorEle_1.AddErrorDescription("VBUS is not below vSafe0V range for between tSrcRecover min and max");
                                                    ErrorEle_1.AddMessageInd(msgHardReset.ActualGlobalIndex);
                                                }

                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Must run before Validate, because the step methods and Validate write into ErrorEle_1
        /// without checking it for null.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.Common_Check_PD_14);
                ValidationResult = new PDTestResult(CommonValTypeEn.Common_Check_PD_14.DeclaredName(), "");
                Assertion_1 = new PDTestResult(string.Format("Check {0} basic timing", MsgType.Control_HardReset.DeclaredName()), "");
                Assertion_1.TestAssertionDesc = "COMMON.CHECK.PD.14#1";
                ErrorEle_1 = new PD_Error_Element(string.Format("basic timing for a {0} didn't follow correctly", MsgType.Control_HardReset.DeclaredName()));
                ErrorEle_1.UpdateDescriptionID(CommonCheck_PD_Error.CommonCheckValidationPD_14);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        public override void UpdateCommonTestDesc()
        {
            try
            {
                // A single recorded message index from any Hard Reset in the capture is enough to
                // fail the whole assertion.
                if (ErrorEle_1.MsgInd.Count > 0)
                {
                    Assertion_1.UpdateTestResult(AppFrameWork.TestResult.Fail);
                }
                else
                {
                    Assertion_1.UpdateTestResult(AppFrameWork.TestResult.Pass);
                }
                MapPDPacketandErrorDescToTestResult(Assertion_1, ErrorEle_1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        public override void AddTesttoMain()
        {
            try
            {
                ValidationResult.AddTest(Assertion_1);
                // A null TestDesc is added as an empty description.
                ErrorEle_1.AddErrorDescription(ValidationResult.TestDesc ?? "");
                ObjErrResults_EleLst.AddCommChkElement(ErrorEle_1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Samples VBUS at the moment the Hard Reset message stops plus tPSHardReset min and passes
        /// if it is still at or above vSafe5V min. For example, a stop time of 2.000 s and a
        /// minimum of 0.025 s give a sample at 2.025 s. If an exception is thrown, it is logged,
        /// false is returned and no error entry is added.
        /// </summary>
        private bool Step1_A_Validation(PDMessage msgHardReset)
        {
            bool tRes = false;
            try
            {
                double tPSHardResetMin = msgHardReset.dStopTime + PDSpecLimits.tPSHardResetMin;
                double currentValue = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetValueAtTime(BoardMeasure.VBUS_Measure, tPSHardResetMin);
                if (currentValue >= PDSpecLimits.vSafe5V_Min)
                {
                    tRes = true;
                }
                else
                {
                    ErrorEle_1.AddErrorDescription("VBUS reached to below valid range of initial voltage before tPSHardReset min");
                    ErrorEle_1.AddMessageInd(msgHardReset.ActualGlobalIndex);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return tRes;
        }

        /// <summary>
        /// Searches VBUS from tPSHardReset min for a span of tPSHardReset max plus tSafe0V max,
        /// looking for the vSafe0V max level. On success the ref argument receives the crossing
        /// time; otherwise it is left unchanged.
        /// </summary>
        private bool Step1_B_Validation(PDMessage msgHardReset, ref double vSafe0V_MaxTime)
        {
            bool tRes = false;
            try
            {
                double tPSHardResetMin = msgHardReset.dStopTime + PDSpecLimits.tPSHardResetMin;
                // This is a duration, not an absolute time: it is passed as the length of the
                // search window and compared against the elapsed time.
                double searchEndtime = PDSpecLimits.tPSHardResetMax + PDSpecLimits.tSafe0V_Max;
                long DMMClkPulse = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(BoardMeasure.VBUS_Measure, tPSHardResetMin, searchEndtime, PDSpecLimits.vSafe0V_Max, false);
                // A tick count of zero or less means the level was not found in the window, and
                // that case gets the same error text as a crossing that came too late.
                if (DMMClkPulse > 0)
                {
                    double vSafe0V_Time = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(DMMClkPulse);
                    double elapedTime = vSafe0V_Time - tPSHardResetMin;
                    if (elapedTime < searchEndtime)
                    {
                        vSafe0V_MaxTime = vSafe0V_Time;
                        tRes = true;
                    }
                    else
                    {
                        ErrorEle_1.AddErrorDescription("VBUS failed to reach vSafe0V before tPSHardReset max plus tSafe0V max from leaving the valid range of initial voltage");
                        ErrorEle_1.AddMessageInd(msgHardReset.ActualGlobalIndex);
                    }
                }
                else
                {
                    ErrorEle_1.AddErrorDescription("VBUS failed to reach vSafe0V before tPSHardReset max plus tSafe0V max from leaving the valid range of initial voltage");
                    ErrorEle_1.AddMessageInd(msgHardReset.ActualGlobalIndex);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return tRes;
        }
        /// <summary>
        /// Searches from startTime, for tSrcRecover max, for the tick at which VBUS meets vSafe0V
        /// max again, and passes only if that crossing falls strictly between tSrcRecover min and
        /// max. For example, with limits of 0.66 s and 1.0 s, a crossing 0.8 s after startTime
        /// passes, while one at exactly 0.66 s fails. On failure the ref value is left unchanged
        /// and no error entry is added here.
        /// </summary>
        private bool Step1_C_Validation(double startTime, ref double vSafe0V_MaxTime)
        {
            bool tRes = false;
            try
            {
                double tSrcRecover_Init_Max = 0;
                double tSrcRecover_Init_Min = 0;
                if (isEPRModeTime)
                {
                    tSrcRecover_Init_Max = PDSpecLimits.tSrcRecover_EPR_Max_InSec;
                    tSrcRecover_Init_Min = PDSpecLimits.tSrcRecover_EPR_Min_InSec;
                }
                else
                {
                    tSrcRecover_Init_Max = PDSpecLimits.tSrcRecover_SPR_Max_InSec;
                    tSrcRecover_Init_Min = PDSpecLimits.tSrcRecover_SPR_Min_InSec;
                }
                long DMMClkPulse = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(BoardMeasure.VBUS_Measure, startTime, tSrcRecover_Init_Max, PDSpecLimits.vSafe0V_Max, true);
                if (DMMClkPulse > 0)
                {
                    double vBelowSafe0V_Time = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(DMMClkPulse);
                    double elapedTime = vBelowSafe0V_Time - startTime;
                    // Both bounds are exclusive, so an elapsed time equal to either limit counts
                    // as a failure.
                    if ((elapedTime > tSrcRecover_Init_Min) && (elapedTime < tSrcRecover_Init_Max))
                    {
                        vSafe0V_MaxTime = vBelowSafe0V_Time;
                        tRes = true;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return tRes;
        }
        /// <summary>
        /// Searches from startTime, the crossing time found by Step1_C, for tSrcTurnOn max, looking
        /// for vSafe5V min. It passes only if VBUS reaches that level strictly before the window
        /// ends.
        /// </summary>
        private bool Step1_D_Validation(double startTime)
        {
            bool tRes = false;
            try
            {
                double tDMMFindTimeLength = PDSpecLimits.tSrcTurnOn_Max_InSec;
                double tDMMFindVolt = PDSpecLimits.vSafe5V_Min;
                long DMMClkPulse = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(BoardMeasure.VBUS_Measure, startTime, tDMMFindTimeLength, tDMMFindVolt, true);
                if (DMMClkPulse > 0)
                {
                    double vAbove5V_Time = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(DMMClkPulse);
                    double elapedTime = vAbove5V_Time - startTime;
                    if (elapedTime < tDMMFindTimeLength)
                    {
                        tRes = true;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return tRes;
        }
        /// <summary>
        /// This function will check whether the given atomic message sequence is to be skipped according to the ignore list.
        /// </summary>
        /// <param name="commonValId"></param>
        /// <param name="Obtindex"></param>
        /// <param name="obtIsAMS"></param>
        /// <param name="ignLst"></param>
        /// <param name="skipAMSName"></param>
        /// <returns></returns>
        private bool IgnoreValidation(CommonValTypeEn commonValId, int Obtindex, bool obtIsAMS, List<ComValIgnMod> ignLst, AMSName skipAMSName)
        {
            // The result is true if any one of three entries exists: an entry for this check type
            // at this AMS position, an entry matched by this sequence's AMS name, or a SkipAll
            // entry for this check type. A null list means nothing is ignored.
            bool res = false;
            try
            {
                if (ignLst != null)
                {
                    ComValIgnMod currIgnMod = ignLst.Find(x => x.CommonCheck == commonValId
                     && x.IsAMS == obtIsAMS && x.Index == Obtindex);
                    if (currIgnMod != null)
                    {
                        res = true;
                    }
                    // This match always uses the Common_Check_PD_14 type rather than commonValId,
                    // together with the AMS name passed in.
                    ComValIgnMod currIgnMod1 = ignLst.GetMatchingElement(-1, obtIsAMS, CommonValTypeEn.Common_Check_PD_14, false,
                        PDOEnum.ALL, false, skipAMSName);
                    if (currIgnMod1 != null) res = true;
                    ComValIgnMod commonValChk = ignLst.Find(x => x.SkipAll == true && x.CommonCheck == commonValId);
                    if (commonValChk != null)
                    {
                        res = true;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return res;
        }

        /// <summary>
        /// This function will check if Enter is succeeded message comes in between the previoud hardreset packet and current hardreset or not.
        /// Return true if message will be found else false
        /// </summary>
        /// <param name="startIndex">hardReset index</param>
        /// <returns>
        /// Return true if message will be found else false
        /// </returns>
        private bool GetEnterSucceedMessage(int startIndex)
        {

            // The scan goes backwards from the packet just before the Hard Reset and stops at the
            // first deciding packet. An EPR_Mode packet with the Enter subtype gives true, while
            // GetPPSStatus, GetStatus, another Hard Reset or a null entry gives false. EPR_Mode
            // packets with other subtypes and all other packets are passed over. For example, in
            // the order HardReset, EPR_Mode Enter, Request, HardReset, the scan from the Request
            // packet reaches Enter and returns true. The loop condition i > 0 means the packet at
            // index 0 is never examined.
            bool isEPRModeMsgFound = false;
            try
            {
                //We have to check one back because incoming hardreset may case of epr_mode if
                //any step is going on then step will not be present between hardresets packet so
                //need to check 1 back also if anything found and we can stop search from there.
                for (int i = startIndex - 1; i > 0; i--)
                {
                    PDMessage msg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i];
                    if (msg != null)
                    {
                        if (msg.msgType == MsgType.Data_EPR_Mode)
                        {
                            if (msg.msgTypeSec == DataMessageType.EPR_Mode_Enter)
                            {
                                isEPRModeMsgFound = true;
                                break;
                            }
                        }
                        else
                        {
                            //every other msg type we need to check whether step has been executed yet.
                            if (msg.msgType == MsgType.Data_GetPPSStatus || msg.msgType == MsgType.Data_GetStatus || msg.msgType == MsgType.Control_HardReset)
                            {
                                isEPRModeMsgFound = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        isEPRModeMsgFound = false;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isEPRModeMsgFound;
        }
        /// <summary>
        /// This function will return the source capability message index which comes after hardreset packet.
        /// </summary>
        /// <param name="hardResetPacketIndex">Current hardResetPacketIndex</param>
        /// <returns></returns>
        private PDMessage GetNextSrcCapPdMsg(int hardResetPacketIndex)
        {
            // The scan starts at the Hard Reset packet itself and stops at the first
            // Source_Capabilities packet or at an EPR source caps or Source_Cap_Extended subtype.
            // If none of these is found, the last packet examined is returned. If the start index
            // is at or beyond the list's end, the result is null. A null entry in the list throws
            // an exception, which is logged, and the packet reached before it is returned.
            PDMessage msg = null;
            try
            {
                List<PDMessage> totalPDMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                for (int i = hardResetPacketIndex; i < totalPDMsg.Count; i++)
                {
                    msg = totalPDMsg[i];
                    if (msg.msgType == MsgType.DataMessage_Source_capabilities)
                    {
                        break;
                    }
                    if (msg.msgTypeSec == DataMessageType.EPR_Source_Capablities || msg.msgTypeSec == DataMessageType.ExtendedMessage_Source_Cap_Extended)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return msg;
        }
    }
}
