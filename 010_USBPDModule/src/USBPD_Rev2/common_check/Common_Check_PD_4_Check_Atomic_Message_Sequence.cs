/*
 * Checks each atomic message sequence captured on port A against its expected message list and
 * sorts problems into three error sets: missing DUT responses, response-time mismatches and
 * missing tester responses. InitTestRes must run first, because it creates the result and error
 * objects that Validate writes into. Validate walks each PD mode's range of sequences, drops
 * ignored ones, and either times consecutive expected messages through ValidateTimeDifference or
 * sends partially passed sequences through UpdateTesterError. UpdateCommonTestDesc then turns the
 * collected indices into a pass or fail, and AddTesttoMain attaches the error sets and the
 * assertion to the shared result lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo.AMS_validation;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    class Common_Check_PD_4_Check_Atomic_Message_Sequence : CommonCheck
    {

        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// Single assertion of this check, tagged COMMON.CHECK.PD.4#1; null until InitTestRes runs.
        /// It passes only when ErrEle_1 and ErrEle_2 both stay empty.
        /// </summary>
        private PDTestResult assertion1 = null;

        /// <summary>
        /// Collects the global start indices of sequences judged to be missing a DUT response.
        /// </summary>
        private PD_Error_Element ErrEle_1 = null;
        /// <summary>
        /// Collects indices of messages whose response time fell outside the allowed window, each
        /// paired with an expected-versus-obtained description.
        /// </summary>
        private PD_Error_Element ErrEle_2 = null;
        /// <summary>
        /// Collects start indices of IDLE or Explicit_Contract sequences flagged by
        /// UpdateTesterError. It only raises ValidationResult to Warning and never changes
        /// assertion1.
        /// </summary>
        private PD_Error_Element ErrTstr = null;

        public Common_Check_PD_4_Check_Atomic_Message_Sequence(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
        }
        /// <summary>
        /// Fills the error elements for every sequence captured on port A. Results go only into
        /// fields, so UpdateCommonTestDesc must run afterwards to turn them into a verdict.
        /// </summary>
        public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            try
            {
                List<AtomicMessageSequence> amsList = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                // The flag is set only when at least one sequence was captured. An empty list
                // leaves it as the base class had it.
                if (amsList.Count > 0)
                {
                    UpdateTestRes = true;
                }
                // In Mode4 no sequence is inspected at all: any captured sequence yields a Warning
                // with the PD-mode description, an empty capture passes, and the early return
                // skips the per-mode loop.
                if (m_ObjValHelper.m_SupportedPDModes_Details.SuppMode == SupportedPDMode.Mode4)
                {
                    if (amsList.Count > 0)
                    {
                        ValidationResult.UpdateTestResult(TestResult.Warning);
                        ValidationResult.UpdateTestDesc(TestId + ":" + PDValidationHelper.PDModeErrorDescription);
                        assertion1.UpdateTestResult(TestResult.Warning);
                        assertion1.UpdateTestDesc("");
                    }
                    else
                    {
                        ValidationResult.UpdateTestResult(TestResult.Pass);
                        assertion1.UpdateTestResult(TestResult.Pass);
                    }
                    return;
                }
                List<PDMessage> totPdMsgLst = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // Only the number of entries is used; each position i is handed to GetAMSStSpInd
                // as a mode index.
                var PDModeAMSList = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int stInd = 0;
                int spInd = 0;
                for (int i = 0; i < PDModeAMSList.Count; i++)
                {
                    stInd = -1;
                    spInd = -1;
                    bool isCblRem = false;
                    // A cable DUT changes how GetAMSStSpInd picks the range, through the isCblRem
                    // argument.
                    if (ModuleHelper.DUTType == USBPDDeviceType.Cable)
                    {
                        isCblRem = true;
                    }
                    m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stInd, out spInd, amsList, isCblRem);
                    // A negative start or stop index from GetAMSStSpInd skips mode i entirely.
                    // Both bounds are inclusive, so a start of 3 and a stop of 5 checks entries 3,
                    // 4 and 5.
                    if (stInd >= 0 && spInd >= 0)
                    {
                        for (int amsInd = stInd; amsInd <= spInd; amsInd++)
                        {
                            AtomicMessageSequence obtAMSEle = amsList[amsInd];
                            {
                                // Handshake sequences for the USB communication test are skipped
                                // silently, without a log line.
                                if (obtAMSEle.m_AMSName == AMSName.Handshake_for_USBCommunication_Test)
                                {
                                    continue;
                                }

                                // True when the ignore list matches this sequence by position, by
                                // AMS name, or through a skip-all entry for this check.
                                bool isSkip = IgnoreValidation(ComValType, amsInd, true, m_ObjValHelper.IgnoreList, amsList[amsInd].m_AMSName);
                                if (!isSkip)
                                {
                                    var obtInd = m_ObjValHelper.IgnoreList.GetMatchingElement(-1, true, CommonValTypeEn.Check_Atomic_Message_Sequence, false, PDOEnum.NONE, false, obtAMSEle.m_AMSName);
                                    if (obtInd != null)
                                        isSkip = true;
                                }
                                if (!isSkip)
                                {
                                    if (obtAMSEle != null)
                                    {
                                        // For a sequence that did not fully pass, the helper's
                                        // return value replaces isSkip. That result decides
                                        // whether it goes to the normal branch below or to the
                                        // skipped branch.
                                        if (obtAMSEle.AMSCompletionStatus != AMSStatus.Full_Pass)
                                        {
                                            isSkip = m_ObjValHelper.ValidateAMSSeqBeforeDetach(obtAMSEle, isSkip, totPdMsgLst);
                                        }
                                    }

                                    // FIRST_Hard_Reset and No_Responce sequences are only logged
                                    // and can never add an error, whatever their skip state.
                                    if (obtAMSEle.m_AMSName == AMSName.FIRST_Hard_Reset || obtAMSEle.m_AMSName == AMSName.No_Responce)
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.warn, string.Format("{0} - {1} - {2}", obtAMSEle.AmsIndex, obtAMSEle.m_AMSName.DeclaredName(), obtAMSEle.AMSCompletionStatus.DeclaredName()));
                                    }
                                    else if (!isSkip)
                                    {
                                        // Complete or unassessed sequences get a timing check on
                                        // each consecutive pair of expected elements. With three
                                        // elements, j runs 0 and 1, checking pairs (0,1) and
                                        // (1,2).
                                        if (obtAMSEle.AMSCompletionStatus == AMSStatus.Full_Pass || obtAMSEle.AMSCompletionStatus == AMSStatus.Not_Started || obtAMSEle.AMSCompletionStatus == AMSStatus.Unknown)
                                        {
                                            for (int j = 0; j < obtAMSEle.ExpAMS.AmsElement.Count; j++)
                                            {
                                                if (j + 1 < obtAMSEle.ExpAMS.AmsElement.Count)
                                                {
                                                    ValidateTimeDifference(totPdMsgLst, obtAMSEle, j);
                                                }
                                            }
                                        }
                                        else if (obtAMSEle.AMSCompletionStatus != AMSStatus.Full_Pass)
                                        {
                                            // The sequence's global start index is used as the
                                            // marker for any missing-response error.
                                            int obtInd = obtAMSEle.GlobalStIndex;
                                            // Partially passed sequences go to UpdateTesterError,
                                            // except Hard_Reset, Soft_Reset and BIST, which are
                                            // only logged.
                                            if (obtAMSEle.AMSCompletionStatus == AMSStatus.Partial_Pass)
                                            {
                                                if (!isSkip)
                                                {
                                                    if (obtAMSEle.m_AMSName != AMSName.Handshake_for_USBCommunication_Test && obtAMSEle.m_AMSName != AMSName.Hard_Reset && obtAMSEle.m_AMSName != AMSName.Soft_Reset && obtAMSEle.m_AMSName != AMSName.BIST)
                                                    {
                                                        UpdateTesterError(totPdMsgLst, obtAMSEle, obtInd, amsInd);

                                                    }
                                                    else
                                                    {
                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.warn, string.Format("{0}", obtAMSEle.m_AMSName.DeclaredName()));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Any other status, such as No_StateTransition:
                                                // Soft_Reset and BIST are only logged and never
                                                // flagged.
                                                if (obtAMSEle.m_AMSName != AMSName.Soft_Reset && obtAMSEle.m_AMSName != AMSName.BIST)
                                                {
                                                    // A stalled explicit contract is reported missing
                                                    // only for the three listed DUT types. Even then, it
                                                    // is not reported when the VIF declares that an
                                                    // explicit contract exists.
                                                    if (obtAMSEle.m_AMSName == AMSName.Explicit_Contract && obtAMSEle.AMSCompletionStatus == AMSStatus.No_StateTransition)
                                                    {
                                                        if (ModuleHelper.DUTType == USBPDDeviceType.PowerSrc_CF || ModuleHelper.DUTType == USBPDDeviceType.PowerSnk_CF || ModuleHelper.DUTType == USBPDDeviceType.PowerSnk_DRP_CF)
                                                        {
                                                            // An absent VIF value is treated the same as a value
                                                            // other than SET.
                                                            var msgPresInd = m_ObjValHelper.GetVIFValue(USB_PD_Module_C2_Enums.ePD_EXPLICIT_POWER_CONTRACT_EXISTS, ValidationResult);
                                                            if (!msgPresInd.HasValue || (msgPresInd.HasValue && msgPresInd.Value != Status.SET))
                                                            {
                                                                ErrEle_1.AddMessageInd(obtInd);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // In this branch only PPS_COMMUNICATION can be
                                                        // flagged. It is flagged when its first expected
                                                        // element has fewer than two chunk details: one
                                                        // chunk flags it, two do not.
                                                        bool isUpdateErrEle = false;

                                                        if (obtAMSEle.m_AMSName == AMSName.PPS_COMMUNICATION)
                                                        {
                                                            isUpdateErrEle = (obtAMSEle.ExpAMS.AmsElement[0].ChunkDetails.Count >= 2) ? false : true;
                                                        }
                                                        if (isUpdateErrEle)
                                                        {
                                                            ErrEle_1.AddMessageInd(obtInd);
                                                        }
                                                    }
                                                }
                                                else FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.warn, string.Format("{0}", obtAMSEle.m_AMSName.DeclaredName()));
                                            }
                                            // Each sequence that did not fully pass and reaches
                                            // this point is logged with its index, name and
                                            // status, whether or not it was flagged.
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.warn, string.Format("{0} - {1} - {2}", obtAMSEle.AmsIndex, obtAMSEle.m_AMSName.DeclaredName(), obtAMSEle.AMSCompletionStatus.DeclaredName()));
                                        }
                                    }
                                    else
                                    {
                                        // Reached when ValidateAMSSeqBeforeDetach turned isSkip
                                        // on. Incomplete statuses are only logged, and any other
                                        // status still gets the pairwise timing check.
                                        if (obtAMSEle.AMSCompletionStatus == AMSStatus.Partial_Pass || obtAMSEle.AMSCompletionStatus == AMSStatus.Not_Started || obtAMSEle.AMSCompletionStatus == AMSStatus.No_StateTransition || obtAMSEle.AMSCompletionStatus == AMSStatus.Unknown)
                                        {
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.warn, string.Format("Error in FW ,Skipped {0} - {1} - {2}", obtAMSEle.AmsIndex, obtAMSEle.m_AMSName.DeclaredName(), obtAMSEle.AMSCompletionStatus.DeclaredName()));
                                        }
                                        else
                                        {
                                            for (int j = 0; j < obtAMSEle.ExpAMS.AmsElement.Count; j++)
                                            {
                                                if (j + 1 < obtAMSEle.ExpAMS.AmsElement.Count)
                                                {
                                                    ValidateTimeDifference(totPdMsgLst, obtAMSEle, j);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Sequences excluded by the ignore list are logged as skipped
                                    // and add no error.
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.warn, string.Format("Skipped {0} - {1} - {2}", obtAMSEle.AmsIndex, obtAMSEle.m_AMSName.DeclaredName(), obtAMSEle.AMSCompletionStatus.DeclaredName()));
                                }
                            }

                        }
                    }
                }

            }
            catch (Exception excp)
            {
                // An exception ends the whole walk. Errors collected before it stay in the error
                // elements.
                PDValidationHelper.LogExceptionIntoDebugLogger(excp);
            }
        }

        /// <summary>
        /// Times the gap between the GoodCRC for expected element k and the start of element k+1.
        /// The caller guarantees k+1 exists, and only pairs starting with a tester message are
        /// timed.
        /// </summary>
        private void ValidateTimeDifference(List<PDMessage> TotMsgLst, AtomicMessageSequence amsSeq, int k)
        {
            try
            {
                //ignore for last message
                if (amsSeq.ExpAMS.AmsElement[k].IsTesterMsg == true)
                {
                    // Pairs involving a power-role swap, structured VDMs, Discover Identity or
                    // Discover SVID commands, VDM requests, or a following
                    // rq_sink_fixed_variable_supply message are not timed.
                    if (amsSeq.ExpAMS.AmsElement[k + 1].ReqMsgType != MsgType.PrSwap_SourceOn && amsSeq.ExpAMS.AmsElement[k + 1].ReqMsgType != MsgType.VDMMsg_StructuredVDM && amsSeq.ExpAMS.AmsElement[k].VdmCMD != VDM_CMD.Discover_Identity && amsSeq.ExpAMS.AmsElement[k].VdmCMD != VDM_CMD.Discover_SVID && amsSeq.ExpAMS.AmsElement[k].VdmCMDTy != VDM_CMD_Type.REQ && amsSeq.ExpAMS.AmsElement[k].ReqMsgType != MsgType.PrSwap_Request && amsSeq.ExpAMS.AmsElement[k + 1].ReqMsgType != MsgType.rq_sink_fixed_variable_supply)
                    {
                        // An index of 0 or less counts as not found, so such a pair drops to the
                        // missing-message branch below.
                        int gdIndTst = amsSeq.ExpAMS.AmsElement[k].GoodCRCInd;
                        int nxtMsgIndDUT = amsSeq.ExpAMS.AmsElement[k + 1].ObtainedPDMsgIndex;

                        if (gdIndTst > 0 && nxtMsgIndDUT > 0)
                        {
                            // objGdCResDUT is the captured message for element k, objGdCResTst its
                            // GoodCRC, and objPDmSgDUT the captured message for element k+1.
                            PDMessage objGdCResDUT = TotMsgLst[amsSeq.ExpAMS.AmsElement[k].ObtainedPDMsgIndex];
                            PDMessage objGdCResTst = TotMsgLst[gdIndTst];
                            PDMessage objPDmSgDUT = TotMsgLst[nxtMsgIndDUT];
                            double dTimeDiff;
                            AMSName objAMSName;
                            // For chunked PPS traffic the timer starts at the GoodCRC of the last
                            // chunk instead of the first. If that GoodCRC is not found, the
                            // original one is kept.
                            if (amsSeq.m_AMSName == AMSName.PPS_COMMUNICATION)
                            {
                                PDMessage lastChunkMsg = objGdCResDUT;
                                m_ObjValHelper.ConsiderTheLastChunkMessage(amsSeq.ExpAMS.AmsElement[k].ChunkDetails, ref lastChunkMsg);
                                if (objGdCResDUT.ActualGlobalIndex != lastChunkMsg.ActualGlobalIndex)
                                {
                                    int gdCrcInd;
                                    bool isGdCrcFound;
                                    PDMessage lastChunkGdCrc = PDStateMachine.VerifyGoodCRCresponse(TotMsgLst, lastChunkMsg.msgType, lastChunkMsg.ActualGlobalIndex, true, out gdCrcInd, out isGdCrcFound, false);
                                    if (isGdCrcFound)
                                        objGdCResTst = lastChunkGdCrc;
                                }
                            }
                            // Stored times are scaled by 1000 into milliseconds. A next start of
                            // 0.0123 and a GoodCRC stop of 0.0100 give 2.3 ms.
                            dTimeDiff = objPDmSgDUT.dStartTime - objGdCResTst.dStopTime;
                            dTimeDiff = dTimeDiff * 1000;
                            // Sequences classified as FIRST_Hard_Reset are left unchecked.
                            objAMSName = PDStateMachine.GetAMSName(objGdCResDUT);
                            if (objAMSName == AMSName.FIRST_Hard_Reset)
                            {
                                return;
                            }

                            // The window is strictly positive and at most tReceiverResponse_Max. A
                            // zero or negative gap, where the next message starts before the
                            // GoodCRC ends, is a mismatch.
                            if (dTimeDiff > 0 && dTimeDiff <= PDSpecLimits.tReceiverResponse_Max)
                            {
                                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.warn, String.Format("Time Difference of GoodCRC of {0} and {1} is {2}ms at AMS Index : {3}", objGdCResDUT.msgType.DeclaredName(), objPDmSgDUT.msgType.DeclaredName(), dTimeDiff, amsSeq.AmsIndex));
                            }
                            else
                            {
                                // An out-of-window gap is excused only when the first message is a
                                // chunked extended message and the expected list contains a
                                // vendor_defined_message.
                                bool isChunked = false;
                                isChunked = CheckChunkedStatus(TotMsgLst, amsSeq, isChunked);
                                int matchedInd;
                                if (isChunked && amsSeq.ExpAMS.GetObtIndex(MsgType.vendor_defined_message, out matchedInd) > 0)
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.warn, string.Format("Skipped AMS {0} {1}", amsSeq.AmsIndex, amsSeq.m_AMSName.DeclaredName()));
                                }
                                else
                                {
                                    // Records the index of the late next message, with the limit
                                    // and the obtained gap rounded to five decimals.
                                    ErrEle_2.AddMessageInd(objPDmSgDUT.ActualGlobalIndex);
                                    ErrEle_2.AddErrorDescription(String.Format("Exp Time: {0}ms and ", PDSpecLimits.tReceiverResponse_Max) + String.Format("obt: {0}ms", Math.Round(dTimeDiff, 5)));
                                }
                            }
                        }
                        else
                        {
                            // Element k is already a tester message here, so this only flags the
                            // sequence when element k+1 is not a tester message.
                            if (!(amsSeq.ExpAMS.AmsElement[k].IsTesterMsg == true && amsSeq.ExpAMS.AmsElement[k + 1].IsTesterMsg == true))
                            {
                                ErrEle_2.AddMessageInd(amsSeq.GlobalStIndex);
                            }
                        }

                    }
                }

            }
            catch (Exception excp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(excp);
            }
        }
        /// <summary>
        /// Times element j of sequence k against element j of the following sequence k+1 in the
        /// port A list. If k is the last sequence, the index throws and the exception is only
        /// logged.
        /// </summary>
        private void ValidateTimeDiff(List<PDMessage> TotMsgLst, AtomicMessageSequence amsSeq, int j, int k)
        {
            try
            {
                AtomicMessageSequence nxtAMSEle = m_ObjConfigHelper.StrmServ.GetAMSList_PortA[k + 1];
                // If j is out of range in either sequence, both indices become 0, so the sequence
                // is flagged in the else branch.
                bool isInd = j < nxtAMSEle.ExpAMS.AmsElement.Count && j < amsSeq.ExpAMS.AmsElement.Count;
                int gdIndTst = isInd ? amsSeq.ExpAMS.AmsElement[j].GoodCRCInd : 0;
                int nxtMsgIndDUT = isInd ? nxtAMSEle.ExpAMS.AmsElement[j].ObtainedPDMsgIndex : 0;

                if (gdIndTst > 0 && nxtMsgIndDUT > 0)
                {
                    PDMessage objGdCResDUT = TotMsgLst[amsSeq.ExpAMS.AmsElement[j].ObtainedPDMsgIndex];
                    PDMessage objGdCResTst = TotMsgLst[gdIndTst];
                    PDMessage objPDmSgDUT = TotMsgLst[nxtMsgIndDUT];

                    // Only a next message sent by the DUT is timed; a tester message there
                    // produces neither a log line nor an error.
                    if (objPDmSgDUT != null && !objPDmSgDUT.IsTesterMsg)
                    {
                        // Unlike ValidateTimeDifference, the gap is absolute, so order does not
                        // matter. Stop 0.0125 and start 0.0100 still give 2.5 ms, and only an
                        // exactly equal pair fails the positive test.
                        double dTimeDiff = (Math.Abs(objPDmSgDUT.dStartTime - objGdCResTst.dStopTime) * PDSpecLimits.Thousand);
                        AMSName objAMSName = PDStateMachine.GetAMSName(objGdCResDUT);
                        if (objAMSName == AMSName.FIRST_Hard_Reset)
                        {
                            return;
                        }
                        double dExpTime = PDSpecLimits.tReceiverResponse_Max;
                        if (dTimeDiff > 0 && dTimeDiff <= dExpTime)
                        {
                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.warn, String.Format("Time Difference of GoodCRC of {0} and {1} is {2}ms at AMS Index : {3}", objGdCResDUT.msgType.DeclaredName(), objGdCResTst.msgType.DeclaredName(), Math.Round(dTimeDiff, 5), amsSeq.AmsIndex));
                        }
                        else
                        {
                            // The GoodCRC's index is recorded here, whereas ValidateTimeDifference
                            // records the late message.
                            ErrEle_2.AddMessageInd(objGdCResTst.ActualGlobalIndex);
                            ErrEle_2.AddErrorDescription(String.Format("Exp Time: {0}ms and obt: {1}ms", PDSpecLimits.tReceiverResponse_Max, Math.Round(dTimeDiff, 5)));
                        }

                    }
                }
                else
                {
                    // A missing index is flagged unless both elements are tester messages; an
                    // out-of-range j is always flagged.
                    if (!isInd)
                    {
                        ErrEle_2.AddMessageInd(amsSeq.GlobalStIndex);
                    }
                    else if (!(amsSeq.ExpAMS.AmsElement[j].IsTesterMsg == true && nxtAMSEle.ExpAMS.AmsElement[j].IsTesterMsg == true))
                    {
                        ErrEle_2.AddMessageInd(amsSeq.GlobalStIndex);
                    }
                }
            }
            catch (Exception excp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(excp);
            }
        }

        /// <summary>
        /// Returns true when the message captured for the first expected element has the extended
        /// bit set and its extended header's chunked field is 1. Otherwise, or on an exception, the
        /// incoming flag is returned unchanged.
        /// </summary>
        private static bool CheckChunkedStatus(List<PDMessage> TotMsgLst, AtomicMessageSequence amsSeq, bool IsChunked)
        {
            try
            {
                PDMessage pp = TotMsgLst[amsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                int isExtPkt = (int)UsbPDHelper.GetHeaderDetails(pp.Header, pp.sopType, pp.msgType).GetPDOElement(PDOEnum.HDR_ExtendedDetail, "").ParamValue;
                if (isExtPkt == 1)
                {
                    int IsChk = (int)UsbPDHelper.GetExtendedHeaderDetails(pp.ExtHeader).GetPDOElement(PDOEnum.EXTDHDR_ChunkedFieldDetail, "").ParamValue;
                    if (IsChk == 1)
                        IsChunked = true;
                }
            }
            catch (Exception excp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(excp);
            }
            return IsChunked;
        }
        /// <summary>
        /// Handles partially passed sequences. Unlike the other methods it has no try block, so an
        /// exception here ends Validate's whole walk.
        /// </summary>
        private void UpdateTesterError(List<PDMessage> TotMsgLst, AtomicMessageSequence amsSeq, int Index, int i)
        {
            // For these two sequence names, timing is compared against the next sequence in the
            // list rather than within the sequence itself.
            if (amsSeq.m_AMSName == AMSName.USB_BillBoard || amsSeq.m_AMSName == AMSName.Get_Set_VCONN_Swap)
            {
                for (int j = 0; j < amsSeq.ExpAMS.AmsElement.Count; j++)
                {
                    if (j + 1 < amsSeq.ExpAMS.AmsElement.Count)
                    {
                        ValidateTimeDiff(TotMsgLst, amsSeq, j, i);
                    }
                }
            }
            else
            {
                // For IDLE and Explicit_Contract, the missing tester response is judged from the
                // sink request and the state transition that follows it.
                if (amsSeq.m_AMSName == AMSName.IDLE || amsSeq.m_AMSName == AMSName.Explicit_Contract)
                {
                    // Stays true, so the sequence is flagged, unless the request fields below rule
                    // it out. This includes the case where no request index is found.
                    bool isDataLock = true;
                    int requestInd;

                    // Only the captured-message index of the request is kept; the matched expected
                    // index is discarded.
                    requestInd = amsSeq.ExpAMS.GetObtIndex(MsgType.rq_sink_fixed_variable_supply, out _);
                    // Nothing is recorded for this sequence unless the helper confirms the state
                    // transition for this request index.
                    bool result = m_ObjValHelper.CheckCurrentStateTransition(TotMsgLst, requestInd);

                    if (result)
                    {
                        if (requestInd >= 0)
                        {
                            PDMessage reqMsg = TotMsgLst[requestInd];
                            if (reqMsg != null)
                            {
                                PDOElement RDOobjPos = UsbPDHelper.GetHeaderDetails(reqMsg.Header, reqMsg.sopType, reqMsg.msgType).GetPDOElement(PDOEnum.RDO_ObjPos, "");
                                // The PdoType comparison confirms the field was actually decoded.
                                // Any object position other than 1 clears the flag.
                                if (RDOobjPos.PdoType == PDOEnum.RDO_ObjPos)
                                {
                                    if (RDOobjPos.ParamValue != 1)
                                    {
                                        isDataLock = false;
                                    }
                                }
                                PDOElement RDOGUF = UsbPDHelper.GetHeaderDetails(reqMsg.Header, reqMsg.sopType, reqMsg.msgType).GetPDOElement(PDOEnum.RDO_GiveBackFlag, "");
                                if (RDOGUF.PdoType == PDOEnum.RDO_GiveBackFlag)
                                {
                                    // A nonzero GiveBack flag fails ValidationResult outright with
                                    // the packet index, instead of adding a tester error.
                                    if (RDOGUF.ParamValue != 0)
                                    {
                                        isDataLock = false;
                                        ValidationResult.UpdateTestResult(TestResult.Fail);
                                        ValidationResult.UpdateTestDesc(String.Format("{0}: Check the PD message and confirm the failure.Packet index: {1}", TestCase.DeclaredName(), requestInd));
                                    }
                                }
                            }
                        }
                        // Records the sequence's global start index, passed in as Index.
                        if (isDataLock)
                            ErrTstr.AddMessageInd(Index);
                    }
                }
                else
                {
                    // All other partially passed sequences get the same pairwise timing check that
                    // Validate applies to complete ones.
                    for (int j = 0; j < amsSeq.ExpAMS.AmsElement.Count; j++)
                    {
                        if (j + 1 < amsSeq.ExpAMS.AmsElement.Count)
                        {

                            ValidateTimeDifference(TotMsgLst, amsSeq, j);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates fresh result and error objects; Validate and the reporting methods dereference
        /// them. Calling it again discards anything collected before.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(ComValType);
                ValidationResult = new PDTestResult(ComValType.DeclaredName() ?? "", "");
                assertion1 = new PDTestResult("Check Atomic message sequence", "");
                assertion1.TestAssertionDesc = "COMMON.CHECK.PD.4#1";
                ErrEle_1 = new PD_Error_Element("DUT response is missing");
                ErrEle_1.UpdateDescriptionID(CommonCheck_PD_Error.M_Check_AMS_MISSING);
                ErrEle_2 = new PD_Error_Element("Mismatch in response time");
                ErrEle_2.UpdateDescriptionID(CommonCheck_PD_Error.M_Check_AMS_RGT_TRANSMISSION_TIME);
                ErrTstr = new PD_Error_Element("Tester Response is missing");
                // The tester error reuses the same description ID as the response-time error, but
                // keeps its own message.
                ErrTstr.UpdateDescriptionID(CommonCheck_PD_Error.M_Check_AMS_RGT_TRANSMISSION_TIME);
            }
            catch (Exception excp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(excp);
            }
        }

        public override void UpdateCommonTestDesc()
        {
            try
            {
                // The assertion passes only when no missing-response and no timing indices were
                // collected. Tester errors are left out of this decision.
                if (ErrEle_1.MsgInd.Count == 0 && ErrEle_2.MsgInd.Count == 0)
                {
                    assertion1.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    assertion1.UpdateTestResult(TestResult.Fail);
                }
                // Tester errors only lower the overall result to Warning and are mapped onto
                // ValidationResult rather than assertion1.
                if (ErrTstr.MsgInd.Count > 0)
                {
                    ValidationResult.UpdateTestResult(TestResult.Warning);
                }
                MapPDPacketandErrorDescToTestResult(assertion1, ErrEle_1);
                MapPDPacketandErrorDescToTestResult(assertion1, ErrEle_2);
                MapPDPacketandErrorDescToTestResult(ValidationResult, ErrTstr);
            }
            catch (Exception excp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(excp);
            }
        }
        /// <summary>
        /// Attaches all three error elements, even empty ones, and nests assertion1 under
        /// ValidationResult.
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                ObjErrResults_EleLst.AddCommChkElement(ErrEle_1);
                ObjErrResults_EleLst.AddCommChkElement(ErrEle_2);
                ObjErrResults_EleLst.AddCommChkElement(ErrTstr);
                ValidationResult.AddTest(assertion1);
            }
            catch (Exception excp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(excp);
            }
        }

        /// <summary>
        /// Returns true when any of three ignore rules matches, and false for a null list or on an
        /// exception.
        /// </summary>
        public bool IgnoreValidation(CommonValTypeEn commonValId, int Obtindex, bool obtIsAMS, List<ComValIgnMod> ignLst, AMSName skipAMSName)
        {
            bool isIgnVal = false;
            try
            {
                if (ignLst != null)
                {
                    // Positional rule: an entry for this check with the same AMS flag and index.
                    // For example, Index 4 with IsAMS true ignores only the sequence at amsInd 4.
                    ComValIgnMod ignIndEle = ignLst.Find(x => x.CommonCheck == commonValId && x.IsAMS == obtIsAMS && x.Index == Obtindex);
                    if (ignIndEle != null)
                    {
                        isIgnVal = true;
                    }

                    // Name rule: always looked up under Check_Atomic_Message_Sequence, whatever
                    // commonValId is passed in.
                    ComValIgnMod ignSkipEle = ignLst.GetMatchingElement(-1, obtIsAMS, CommonValTypeEn.Check_Atomic_Message_Sequence, false, PDOEnum.NONE, false, skipAMSName);
                    if (ignSkipEle != null) isIgnVal = true;

                    // A SkipAll entry for this check ignores every sequence.
                    ComValIgnMod ignValEle = ignLst.Find(x => x.SkipAll && x.CommonCheck == commonValId);
                    if (ignValEle != null)
                    {
                        isIgnVal = true;
                    }
                }
            }
            catch (Exception excp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(excp);
            }
            return isIgnVal;
        }
    }
}
