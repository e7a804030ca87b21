/*
 * Checks the header fields of each DUT message captured on CC port A for one common-check
 * assertion: specification revision, message ID sequence and retries, data object and data size
 * counts, port power role, cable plug and data role. InitTestRes builds the assertion and seven
 * error elements. Validate then feeds each supported PD mode's packet range through
 * ValidatePacket, which runs the step methods and records each failure as a message index plus a
 * description. UpdateCommonTestDesc and AddTesttoMain then fold those elements into the result. A
 * per-SOP message ID counter is shared by the steps within a mode, and resets, swaps and swap
 * indexes collected beforehand zero parts of it.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    /// <summary>
    /// The lifecycle needs InitTestRes first, then Validate, then UpdateCommonTestDesc and
    /// AddTesttoMain. Until InitTestRes runs, the assertion and error fields are null, and any use
    /// of them fails inside a try block where the exception is only logged.
    /// </summary>
    class Common_Check_PD_2_Check_Message_Header : CommonCheck
    {
        /// <summary>
        /// Required Element for test result
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        /// <summary>
        /// Overall result for this check. Mixed-mode captures set it directly; otherwise it
        /// receives assertion1 in AddTesttoMain.
        /// </summary>
        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// The single header assertion. UpdateCommonTestDesc fills it from ErrEle, and
        /// AddTesttoMain nests it under ValidationResult.
        /// </summary>
        private PDTestResult assertion1 = null;
        /// <summary>
        /// Errors in the specification revision of the first DUT message after an Accept or reset,
        /// found by IsFirstPacketChk.
        /// </summary>
        private PD_Error_Element Err1 = null;
        /// <summary>
        /// Catch-all header error element. It collects message ID mismatches, revision 0 or 3,
        /// revision mismatches with the tester and data-size checks for a few message types.
        /// </summary>
        private PD_Error_Element Err2 = null;
        private PD_Error_Element Err3 = null;
        /// <summary>
        /// Declared and listed, but the shown code records message ID failures in Err2 rather than
        /// here.
        /// </summary>
        private PD_Error_Element Err4_5_6 = null;
        /// <summary>
        /// Collects port power role results from Step7A_CValidation and the PR_Swap checks, and
        /// also the data role result of Step9Val.
        /// </summary>
        private PD_Error_Element Err7 = null;
        private PD_Error_Element Err8 = null;
        private PD_Error_Element Err9_10 = null;
        /// <summary>
        /// ActualGlobalIndex of the first DUT SOP control message after each PR_Swap sequence.
        /// ValidatePacket rebuilds it for every mode range, and the SOP counter is zeroed when such
        /// a message is reached.
        /// </summary>
        List<int> PRSwapInd = null;
        /// <summary>
        /// Same as PRSwapInd, but for completed FR_Swap sequences; filled by Step4E.
        /// </summary>
        List<int> FRSwapInd = null;
        /// <summary>
        /// Every error element, in a fixed order. UpdateCommonTestDesc searches it and
        /// AddTesttoMain hands it over as a whole.
        /// </summary>
        private List<PD_Error_Element> ErrEle = null;
        /// <summary>
        /// ActualGlobalIndex values of PR_Swap messages already checked against a fixed power role,
        /// plus their repeats. Step7A_CValidation skips these so they are not checked again against
        /// the state machine role. Validate clears it once, so it accumulates across all modes.
        /// </summary>
        private List<int> SkipPRSwapPSR = null;
        public Common_Check_PD_2_Check_Message_Header(USBPDConfigHelper objConfigHelper,
                        PDValidationHelper objValHelper)
                        : base(objConfigHelper, objValHelper)
        {
            // The constructor creates empty lists so that ResetMsgIdToZero* and the skip check can
            // call Contains before any swap scan has run.
            PRSwapInd = new List<int>();
            FRSwapInd = new List<int>();
            ErrEle = new List<PD_Error_Element>();
            SkipPRSwapPSR = new List<int>();
        }
        #region Public Methods
        /// <summary>
        /// The parameters are not read. The packet range comes from each PD mode's assertion start
        /// and stop indexes instead.
        /// </summary>
        public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            try
            {
                // Cleared per run so PR_Swap skips from an earlier Validate call don't suppress
                // power role checks now.
                SkipPRSwapPSR = new List<int>();
                bool UpdateTestRes = false;
                // Sets UpdateTestRes to true when CC line messages exist in the capture; every
                // branch below depends on it.
                m_ObjValHelper.IsCCLineMsgPresent(ref UpdateTestRes);
                // A mixed-mode capture is not header-checked at all. With no messages the result
                // is NotRunning; with messages it fails with the shared PD mode error description.
                if (m_ObjValHelper.m_SupportedPDModes_Details.SuppMode == SupportedPDMode.PDModeMixed)
                {
                    if (!UpdateTestRes)
                    {
                        ValidationResult.UpdateTestResult(TestResult.NotRunning);
                        assertion1.UpdateTestResult(TestResult.NotRunning);
                    }
                    else
                    {
                        ValidationResult.UpdateTestResult(TestResult.Failed);
                        ValidationResult.UpdateTestDesc(PDValidationHelper.PDModeErrorDescription);
                        assertion1.UpdateTestResult(TestResult.Failed);
                        assertion1.UpdateTestDesc(String.Empty);
                    }
                }
                else
                {
                    // Stores the flag on the base class so later result handling knows whether
                    // validation ran.
                    this.UpdateTestRes = UpdateTestRes;
                    if (UpdateTestRes)
                    {
                        // Every index handed to ValidatePacket and the step methods is a position
                        // in this list, and ActualGlobalIndex is also used to index it in
                        // ValidateSpecRev and UpdateFailureStep7PRSwap.
                        List<PDMessage> PacketDataList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                        List<KeyValuePair<int, PDModeDetails>> PDModesLst = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                        int AssertStInd = 0, AssertSpInd = 0;
                        //MsgIdCounter for SOP,SOP',SOP''
                        Dictionary<SOP_TYPE, int> msgIdCounter = new Dictionary<SOP_TYPE, int>();
                        msgIdCounter.Add(SOP_TYPE.SOP, 0);
                        msgIdCounter.Add(SOP_TYPE.SOP1, 0);
                        msgIdCounter.Add(SOP_TYPE.SOP2, 0);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, MethodBase.GetCurrentMethod().Name + string.Format(" CC.2 {0} start-----", this.TestCase.DeclaredName()));
                        for (int Pd_Mode_ind = 0; Pd_Mode_ind < PDModesLst.Count; Pd_Mode_ind++)
                        {
                            // Each PD mode starts counting from zero, so IDs from one mode never
                            // carry into the next mode's expectation.
                            msgIdCounter[SOP_TYPE.SOP] = 0;
                            msgIdCounter[SOP_TYPE.SOP1] = 0;
                            msgIdCounter[SOP_TYPE.SOP2] = 0;
                            // Finds the packet range of this mode. A negative start or stop means
                            // the mode has no usable range, and it is skipped without touching any
                            // error element.
                            m_ObjValHelper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(Pd_Mode_ind, out AssertStInd, out AssertSpInd, PacketDataList, false);
                            if (AssertStInd < 0 || AssertSpInd < 0)
                                continue;
                            //Validation for message id has to be done from beginning as message id will start from zero 
                            //irrespective to the PD mode and also irrespectieve to the SOP.
                            //Here for validation, for SOP'/SOP'', we have to parse message from the begining.
                            ValidatePacket(AssertStInd, AssertSpInd, PDModesLst[Pd_Mode_ind].Value, msgIdCounter);
                        }
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, MethodBase.GetCurrentMethod().Name + string.Format(" CC.2 {0} stop-----", this.TestCase.DeclaredName()));
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends validation for all remaining modes; it is only logged, so
                // partial failures already recorded stay in place.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Builds fresh result objects tagged with the message header check type and gives each
        /// error element its description ID. The Add calls are not guarded, so a second call
        /// appends a second set of elements to ErrEle.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.COMM_CC_PD_MSG_HEADER);
                ValidationResult = new PDTestResult(CommonValTypeEn.COMM_CC_PD_MSG_HEADER.DeclaredName(), "");
                assertion1 = new PDTestResult("Check message header fields", "");
                // Assertion identifier shown in the report next to the assertion name.
                assertion1.TestAssertionDesc = "COMMON.CHECK.PD.2#1";

                Err1 = new PD_Error_Element("First DUT Message");
                Err1.UpdateDescriptionID(CommonCheck_PD_Error.CC_PD_MSG_HEADER_FIRST);

                Err2 = new PD_Error_Element("ALL Messages");
                Err2.UpdateDescriptionID(CommonCheck_PD_Error.CC_PD_MSG_HEADER_ALL);

                Err3 = new PD_Error_Element("Data Object");
                Err3.UpdateDescriptionID(CommonCheck_PD_Error.CC_PD_MSG_HEADER_NO_DATA_OBJECTS);

                Err4_5_6 = new PD_Error_Element("Message ID");
                Err4_5_6.UpdateDescriptionID(CommonCheck_PD_Error.CC_PD_MSG_HEADER_MESSAGE_ID);

                Err7 = new PD_Error_Element("Power Role");
                Err7.UpdateDescriptionID(CommonCheck_PD_Error.CC_PD_MSG_HEADER_PWR_ROLE);

                Err8 = new PD_Error_Element("Cable Plug");
                Err8.UpdateDescriptionID(CommonCheck_PD_Error.CC_PD_MSG_HEADER_CABLE_PLUG);

                Err9_10 = new PD_Error_Element("Data Role");
                Err9_10.UpdateDescriptionID(CommonCheck_PD_Error.CC_PD_MSG_HEADER_DATA_ROLE);

                // This order decides which element Find in UpdateCommonTestDesc reaches first, and
                // the order in which elements are handed to the result list.
                ErrEle.Add(Err1);
                ErrEle.Add(Err2);
                ErrEle.Add(Err3);
                ErrEle.Add(Err4_5_6);
                ErrEle.Add(Err7);
                ErrEle.Add(Err8);
                ErrEle.Add(Err9_10);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Find returns the first element holding any message index. If one exists the assertion is
        /// marked Passed, otherwise NotRunning. MapPDPacketandErrorDescToTestResult then attaches
        /// the recorded indexes and descriptions to the assertion.
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                PD_Error_Element Err = ErrEle.Find(x => x.MsgInd.Count > 0);
                if (Err != null)
                {
                    assertion1.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    assertion1.UpdateTestResult(TestResult.NotRunning);
                }
                MapPDPacketandErrorDescToTestResult(assertion1, ErrEle);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Validate packet list
        /// </summary>
        public void ValidatePacket(int StInd, int SpInd, PDModeDetails modeDet, Dictionary<SOP_TYPE, int> msgIdCounter)
        {
            try
            {

                // Rebuilt per mode range, because Step7D_E and Step4E only collect swaps lying
                // wholly inside StInd..SpInd.
                PRSwapInd = new List<int>();
                FRSwapInd = new List<int>();
                // Both flags stay false until an Accept, Hard_Reset, Soft_Reset or Data_Reset is
                // seen. Until then IsFirstPacketChk does no first-message checks.
                bool bIsFirstDUTPacketSOP = false;
                bool bIsFirstDUTPacketSOP1 = false;
                PD_Spec_Revision specRev_Val = modeDet.rev;
                MsgType PrevMsgTy = MsgType.None_MsgType;
                SOP_TYPE PrevSOPTy = SOP_TYPE.none;
                int PrevMsgId = 0;
                // Number of back-to-back repeats of the same message seen so far. UpdateMessageId
                // returns it and it feeds the next iteration.
                int ObtRetryCnt = 0;
                int ExpRetryCnt = PDSpecLimits.nRetryCount_3_0;
                // The starting retry limit depends on the mode's revision. From the first checked
                // message on, it is replaced by the limit for that message's own header revision.
                if (specRev_Val == PD_Spec_Revision.PDRev1)
                    ExpRetryCnt = PDSpecLimits.nRetryCount_2_0;
                // The swap scans must run before the loop. They fill PRSwapInd, FRSwapInd and
                // SkipPRSwapPSR, which the loop reads while walking the same range.
                Step7D_E(StInd, SpInd);
                Step4E(StInd, SpInd);
                // Starts true, so the first message ID may be ahead of the count by one or two.
                // After that, only a clean SOP GoodCRC match in CheckCRCError turns the tolerance
                // back on.
                bool AddOffset = true;

                for (int Ind = StInd; Ind <= SpInd; Ind++)
                {
                    // Reset every iteration, so a revision picked up by IsFirstPacketChk only
                    // affects the Step3A_3C call for that same message.
                    specRev_Val = modeDet.rev;
                    PDMessage MsgCur = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[Ind];

                    // Looks the message up in the ignore list by its global index for this check
                    // type. A match takes it out of all header checks.
                    ComValIgnMod ignMod = m_ObjValHelper.IgnoreList.GetMatchingElement(MsgCur.ActualGlobalIndex, false, CommonValTypeEn.COMM_CC_PD_MSG_HEADER, false, PDOEnum.NONE,
                        false, NorveVo.AMS_validation.AMSName.None, MsgType.None_MsgType, MsgType.None_MsgType);
                    if (ignMod != null)
                    {
                        // For test cases 660 and 664 the first ignored message ends the scan of
                        // this range; for all others only that message is skipped.
                        if ((int)TestCase == 660 || (int)TestCase == 664)
                        {
                            break;
                        }
                        continue;
                    }
                    // Runs for every non-ignored message, including tester messages and GoodCRC,
                    // so resets and swaps zero the counters even when the message itself is not
                    // validated.
                    SetMessageId(msgIdCounter, MsgCur);
                    // Only control-category messages are checked; other categories and Reserved
                    // entries fall through without any check.
                    if (MsgCur.m_MsgCategory == MsgCatagory.Control && MsgCur.msgType != MsgType.Reserved)
                    {
                        // Accept and reset messages re-arm both first-message flags and become the
                        // previous message for retry detection. They are not themselves validated.
                        if (MsgCur.msgType == MsgType.Accept || MsgCur.msgType == MsgType.Hard_Reset
                            || MsgCur.msgType == MsgType.Soft_Reset || MsgCur.msgType == MsgType.Data_Reset)
                        {
                            bIsFirstDUTPacketSOP = true;
                            bIsFirstDUTPacketSOP1 = true;
                            PrevMsgTy = MsgCur.msgType;
                            PrevSOPTy = MsgCur.sopType;
                        }
                        else if (MsgCur.IsTesterMsg || MsgCur.msgType == MsgType.GoodCRC)
                            continue;
                        else if ((ModuleHelper.TestCable_P1 == AppFrameWork.TestCable.IntegratedCable || ModuleHelper.TestCable_P2 == AppFrameWork.TestCable.IntegratedCable)
                            && (MsgCur.sopType == SOP_TYPE.SOP1 || MsgCur.sopType == SOP_TYPE.SOP2)
                            && (MsgCur.msgPwrRole == Port_Power_Role.Sink_UNCONSTRAINED_PWR || MsgCur.msgPwrRole == Port_Power_Role.Sink))
                            continue;
                        else
                        {
                            // Counts only messages that reach the full set of header checks.
                            ObjErrResults_EleLst.TotalMsgsValidated++;
                            //Verify Spec Rev in First DUT Packet
                            IsFirstPacketChk(ref bIsFirstDUTPacketSOP, ref bIsFirstDUTPacketSOP1, ref specRev_Val, MsgCur);

                            //Resetting messageID to zero, after PR_Swap
                            ResetMsgIdToZeroAftPR_Swap(msgIdCounter, MsgCur);

                            //Resetting messageID to zero, after FR_swap
                            ResetMsgIdToZeroAftFR_Swap(msgIdCounter, MsgCur);

                            // Ignore-list lookup for MESSAGE_ID that does not depend on this
                            // message's index. Any match turns off ID comparison and the retry
                            // count for every message in the range.
                            ComValIgnMod SkipMsgId = m_ObjValHelper.IgnoreList.GetMatchingElement(-1, false, CommonValTypeEn.COMM_CC_PD_MSG_HEADER, false, PDOEnum.MESSAGE_ID,
                                                    false, NorveVo.AMS_validation.AMSName.None, MsgType.None_MsgType, MsgType.None_MsgType);
                            // Set by MessageIdValidation when the ID check is skipped.
                            // UpdateMessageId then leaves the counter alone on the no-GoodCRC
                            // path.
                            bool SkipRetry = false;
                            //Message Id Validation for all packets
                            MessageIdValidation(msgIdCounter, MsgCur, SkipMsgId, ref SkipRetry, AddOffset);

                            //Check whether this packet is retried.
                            int DUTMsgId = 0; bool DUTMsgIdFound = false;
                            // Looks for the GoodCRC answering this message. DUTMsgId comes back as
                            // the list index that CheckCRCError reads, and DUTMsgIdFound tells
                            // whether one was found.
                            PDStateMachine.VerifyGoodCRCresponse(m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgCur.msgType, 
                                MsgCur.ActualGlobalIndex, false, out DUTMsgId, out DUTMsgIdFound, true);
                            // Runs after MessageIdValidation, so the count it advances is the
                            // expectation for the next message of this SOP kind, not for this one.
                            ObtRetryCnt = UpdateMessageId(msgIdCounter, PrevMsgTy, PrevSOPTy, ObtRetryCnt, ExpRetryCnt,
                                                MsgCur, DUTMsgId, DUTMsgIdFound, PrevMsgId, SkipRetry, ref AddOffset);
                            //Updating the message type and sop type in temporary variable to validate next message type and 
                            //sop type
                            PrevMsgTy = MsgCur.msgType;
                            PrevSOPTy = MsgCur.sopType;
                            // The previous type, SOP kind and ID are kept so the next message can
                            // be recognised as a retry when all three match.
                            PrevMsgId = MsgCur.msgID;

                            //Check Spec Revision
                            uint SpecRev = UsbPDHelper.GetHeaderDetails(MsgCur.Header, MsgCur.sopType, MsgCur.msgType).GetPDOElement(PDOEnum.SPEC_REV, "").ParamValue;
                            // Values 0 and 3 are reported directly and not compared against the
                            // tester's revision.
                            if (SpecRev == 0 || SpecRev == 3)
                            {
                                Err2.AddMessageInd(MsgCur.ActualGlobalIndex);
                                Err2.AddErrorDescription(string.Format("Spec Revision is set to {0}", SpecRev));
                            }
                            else //No Validation for rev=0 and rev=3 packet
                            {
                                ValidateSpecRev(MsgCur, SpecRev);
                            }
                            // The retry limit chosen here is used by UpdateMessageId for the next
                            // message, not the current one.
                            if (SpecRev == 1)
                                ExpRetryCnt = PDSpecLimits.nRetryCount_2_0;
                            else
                                ExpRetryCnt = PDSpecLimits.nRetryCount_3_0;


                            //Step3A
                            //Step3C

                            Step3A_3C(MsgCur, specRev_Val);
                            if (MsgCur.msgType == MsgType.SenderResponseTO || MsgCur.msgType == MsgType.VconnSwapFailed ||
                                MsgCur.msgType == MsgType.VconnSwapRejected || MsgCur.msgType == MsgType.VconnSwapWait
                                || MsgCur.msgType == MsgType.NotSupported)
                            {
                                // These message types must report a data size of 1, and failures
                                // are filed under Err2.
                                m_ObjValHelper.CheckPDOElement(Err2, PDOEnum.DATA_SIZE, 1,
                                 MsgCur, 0);
                            }else if (MsgCur.msgType == MsgType.Revision)
                            {
                                // A Revision message must report one data object.
                                m_ObjValHelper.CheckPDOElement(Err3, PDOEnum.DATA_OBJ_COUNT, 1,
                                 MsgCur, 0);
                            }

                            //Step7A/C
                            if (!SkipPRSwapPSR.Contains(MsgCur.ActualGlobalIndex))
                                Step7A_CValidation(MsgCur);
                            else
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("Skipped Prt Pwr Rle ActGlbInd: {0}", MsgCur.ActualGlobalIndex));

                            //Step8A
                            //Step8B
                            Step8Val(MsgCur);

                            //Step9B
                            Step9Val(MsgCur);

                            //Step10B
                            Step10Val(MsgCur);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // An exception here stops the rest of this range, but counters and earlier results
                // remain.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Compares this message's revision with the most recent earlier tester control message in
        /// the list, other than Accept, resets and GoodCRC. Exactly one comparison is made; the
        /// scan ends at the first qualifying message.
        /// </summary>
        private void ValidateSpecRev(PDMessage msgCur, uint SpecRev)
        {
            try
            {
                // Get_Source_Cap and VDM messages are not compared.
                if ((msgCur.msgType != MsgType.Get_Source_Cap) && (msgCur.msgType != MsgType.VDM))
                {
                    // Walks backward from this message's ActualGlobalIndex used as a list
                    // position. Position 0 is never examined, and a Soft_Reset ends the search
                    // with no comparison made.
                    for (int i = msgCur.ActualGlobalIndex; i > 0; --i)
                    {
                        PDMessage msgPrev = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i];
                        if (msgPrev.msgType == MsgType.Soft_Reset)
                            break;
                        if (msgPrev.msgType == MsgType.Reserved)
                            continue;
                        // The current message is a DUT message, so this line also skips it at the
                        // start of the walk.
                        if (!msgPrev.IsTesterMsg)
                            continue;
                        if (msgPrev.msgType == MsgType.Accept || msgPrev.msgType == MsgType.Hard_Reset ||
                            msgPrev.msgType == MsgType.Soft_Reset || msgPrev.msgType == MsgType.Data_Reset || msgPrev.msgType == MsgType.GoodCRC)
                            continue;
                        if (msgPrev.m_MsgCategory != MsgCatagory.Control)
                            continue;
                        uint Sev = UsbPDHelper.GetHeaderDetails(msgPrev.Header, msgPrev.sopType, msgPrev.msgType).GetPDOElement(PDOEnum.SPEC_REV, "").ParamValue;
                        if (Sev != SpecRev)
                        {
                            Err2.AddMessageInd(msgCur.ActualGlobalIndex);
                            // Example: tester header revision 2 and DUT revision 1 records
                            // "Expected:2, obtained:1" for this message.
                            Err2.AddErrorDescription(string.Format("[Bits 7…6]Specification Revision not matching.Expected:{0}, obtained:{1}", Sev, SpecRev));
                        }
                        break;
                    }
                }
            }
            catch(Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

        }
        /// <summary>
        /// When the current message is the first DUT SOP control message after a PR_Swap recorded
        /// by Step7D_E, its SOP count is zeroed. MessageIdValidation then expects ID 0.
        /// </summary>
        private void ResetMsgIdToZeroAftPR_Swap(Dictionary<SOP_TYPE, int> msgIdCounter, PDMessage msgCur)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, MethodBase.GetCurrentMethod().Name + " msgIdCounter " +
                            string.Format("SOP={0} ", msgIdCounter[SOP_TYPE.SOP]) +
                            string.Format("SOP1={0} ", msgIdCounter[SOP_TYPE.SOP1]) +
                            string.Format("SOP2={0} ", msgIdCounter[SOP_TYPE.SOP2]) +
                             string.Format("current message type ={0} ActualGlobalIndex={1}",
                             msgCur.msgType.DeclaredName(), msgCur.ActualGlobalIndex));
            // PRSwapInd holds ActualGlobalIndex values, so the comparison is against the same
            // index kind.
            if (PRSwapInd.Contains(msgCur.ActualGlobalIndex))
            {
                if (msgIdCounter.ContainsKey(SOP_TYPE.SOP))
                {
                    msgIdCounter[SOP_TYPE.SOP] = 0;
                }
            }
        }
        /// <summary>
        /// Same reset as ResetMsgIdToZeroAftPR_Swap, driven by FRSwapInd entries from completed
        /// FR_Swap sequences.
        /// </summary>
        private void ResetMsgIdToZeroAftFR_Swap(Dictionary<SOP_TYPE, int> msgIdCounter, PDMessage msgCur)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, MethodBase.GetCurrentMethod().Name + " msgIdCounter " +
                            string.Format("SOP={0} ", msgIdCounter[SOP_TYPE.SOP]) +
                            string.Format("SOP1={0} ", msgIdCounter[SOP_TYPE.SOP1]) +
                            string.Format("SOP2={0} ", msgIdCounter[SOP_TYPE.SOP2]) +
                             string.Format("current message type ={0} ActualGlobalIndex={1}",
                             msgCur.msgType.DeclaredName(), msgCur.ActualGlobalIndex));
            if (FRSwapInd.Contains(msgCur.ActualGlobalIndex))
            {
                if (msgIdCounter.ContainsKey(SOP_TYPE.SOP))
                {
                    msgIdCounter[SOP_TYPE.SOP] = 0;
                }
            }
        }
        /// <summary>
        /// Runs for each validated message after an Accept or reset. While the SOP flag is set,
        /// each Source-role message other than Get_Source_Cap must carry the mode's revision. A
        /// Get_Source_Cap clears the flag and takes its revision, and the first SOP' VDM initiator
        /// does the same for the SOP' flag.
        /// </summary>
        private void IsFirstPacketChk(ref bool bIsFirstDUTPacketSOP, ref bool bIsFirstDUTPacketSOP1, ref PD_Spec_Revision specRev_Val,
            PDMessage msgCur)
        {
            try
            {
                uint SpecRev = UsbPDHelper.GetHeaderDetails(msgCur.Header, msgCur.sopType, msgCur.msgType).GetPDOElement(PDOEnum.SPEC_REV, "").ParamValue;
                // The flag is cleared only by Get_Source_Cap, so this check repeats for every DUT
                // Source message until one arrives.
                if (bIsFirstDUTPacketSOP && msgCur.msgPwrRole == Port_Power_Role.Source && msgCur.msgType != MsgType.Get_Source_Cap)
                {
                    // Compares the raw header value with the enum's underlying number, so it
                    // relies on PD_Spec_Revision values matching header encoding.
                    if (SpecRev != (uint)specRev_Val)
                    {
                        Err1.AddMessageInd(msgCur.ActualGlobalIndex);
                        Err1.AddErrorDescription(string.Format("[Bits 7…6]Specification Revision is set to {0}", SpecRev));
                    }
                }
                if (bIsFirstDUTPacketSOP)
                {
                    if (msgCur.msgType == MsgType.Get_Source_Cap)
                    {
                        // Updates specRev_Val by reference; ValidatePacket uses it for Step3A_3C
                        // on this same message only.
                        specRev_Val = UpdateSpecRev(specRev_Val, SpecRev);
                        bIsFirstDUTPacketSOP = false;
                    }
                }
                if (bIsFirstDUTPacketSOP1)
                {
                    if (msgCur.sopType == SOP_TYPE.SOP1 && msgCur.msgType == MsgType.VDM && msgCur.vdmCmdType == VDM_CMD_Type.VDM_INITIATOR)
                    {
                        specRev_Val = UpdateSpecRev(specRev_Val, SpecRev);
                        bIsFirstDUTPacketSOP1 = false;
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Maps header value 1 to PDRev1 and 2 to PDRev2. Any other value, such as 0 or 3, returns
        /// the input unchanged.
        /// </summary>
        private static PD_Spec_Revision UpdateSpecRev(PD_Spec_Revision specRev_Val, uint SpecRev)
        {
            if (SpecRev == 1)
                specRev_Val = PD_Spec_Revision.PDRev1;
            else if (SpecRev == 2)
                specRev_Val = PD_Spec_Revision.PDRev2;

            return specRev_Val;
        }
        /// <summary>
        /// Decides whether the SOP counter advances after this message and returns the retry count
        /// to carry forward. With a GoodCRC answer the retry count is reset. Without one, the count
        /// is advanced only once the same message has been repeated ExpRetryCnt times. addOffset
        /// records whether the next ID check may allow a lead of one or two.
        /// </summary>
        private int UpdateMessageId(Dictionary<SOP_TYPE, int> msgIdCounter, MsgType PrevMsgTy, SOP_TYPE PrevSOPTy, int ObtRetryCnt, int ExpRetryCnt,
            PDMessage msgCur, int iGCInd, bool iGCFound, int prevMsgId, bool skipFailUpdate, ref bool addOffset)
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, MethodBase.GetCurrentMethod().Name + " msgIdCounter " +
                                string.Format("SOP={0} ", msgIdCounter[SOP_TYPE.SOP]) +
                                string.Format("SOP1={0} ", msgIdCounter[SOP_TYPE.SOP1]) +
                                string.Format("SOP2={0} ", msgIdCounter[SOP_TYPE.SOP2]) +
                                 string.Format("current message type ={0} ActualGlobalIndex={1}",
                                 msgCur.msgType.DeclaredName(), msgCur.ActualGlobalIndex));
                // An acknowledged message is finished, so any retry run ends here.
                if (iGCFound)
                {
                    if (msgIdCounter.ContainsKey(msgCur.sopType))
                    {
                        // SOP counts advance only if CheckCRCError confirms a matching, CRC-clean
                        // GoodCRC. SOP' and SOP'' advance unconditionally and turn the tolerance
                        // off.
                        if (msgCur.sopType == SOP_TYPE.SOP)
                            CheckCRCError(msgIdCounter, msgCur, iGCInd, ref addOffset);
                        else
                        { 
                            msgIdCounter[msgCur.sopType] += 1;
                            addOffset = false;
                        }
                    }
                    ObtRetryCnt = 0;
                }
                else
                {
                    // No acknowledgement was seen, so the next ID check is strict.
                    addOffset = false;
                    //Checking for retry packet from Previous message
                    if (PrevMsgTy == msgCur.msgType && PrevSOPTy == msgCur.sopType && prevMsgId == msgCur.msgID)
                    {
                        ObtRetryCnt++;
                    }
                    else
                    {
                        ObtRetryCnt = 0;
                    }
                    if (!skipFailUpdate)
                    {
                        //Port does not retry SOP1 or SOP2 packets, although the test spec has a retry count for them.
                        if (ModuleHelper.DUTType_P1 == USBPDDeviceType.Cable 
                            && msgCur.sopType != SOP_TYPE.SOP)
                        {
                            msgIdCounter[msgCur.sopType] += 1;
                        }
                        else
                        {
                            // Example: with the count reaching ExpRetryCnt on the last allowed
                            // repeat, it resets to 0 and the SOP count advances, so the next fresh
                            // message is expected one ID higher.
                            if (ObtRetryCnt >= ExpRetryCnt)
                            {
                                ObtRetryCnt = 0;
                                //Message id can be incremented with if match found or if 
                                //current message is of different type and sop type
                                msgIdCounter[msgCur.sopType] += 1;
                            }
                        }
                    }
                    else
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("Skipped retry check for {0}", msgCur.ActualGlobalIndex));
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return ObtRetryCnt;
        }
        /// <summary>
        /// Compares the header MESSAGE_ID with the SOP count modulo 8. Example: a count of 9
        /// expects 1. When the tolerance flag is set, 2 or 3 is also accepted, but an ID ahead of
        /// the count is still reported if the AMS for this message type allows no retries. Without
        /// the tolerance only an exact match passes.
        /// </summary>
        private void MessageIdValidation(Dictionary<SOP_TYPE, int> msgIdCounter, PDMessage msgCur, ComValIgnMod SkipMsgId, ref bool skipRetry, bool isAddIdOffset)
        {
            try
            {
                // A configured MESSAGE_ID skip disables the comparison and tells UpdateMessageId
                // not to advance the count on retries.
                if (SkipMsgId == null)
                {
                    PDOElement MessageID_curr = null;
                    double ExpVal = msgIdCounter[msgCur.sopType] % 8;
                    double ExpVal1 = (msgIdCounter[msgCur.sopType] + 1) % 8;
                    //If the device head is missed during capture, then few messages of device might be missing during validation
                    double ExpVal2 = (msgIdCounter[msgCur.sopType] + 2) % 8;
                    PDOEnum EnumType = PDOEnum.MESSAGE_ID;
                    MessageID_curr = UsbPDHelper.GetHeaderDetails(msgCur.Header, msgCur.sopType, msgCur.msgType).GetPDOElement(EnumType, "");
                    //Validation for Message ID
                    if (MessageID_curr.PdoType == EnumType)
                    {
                        //Actual packet may have SOP or SOP' or SOP''
                        //based on SOP/SOP'/SOP'' of current packet and check the message ID.
                        if (isAddIdOffset)
                        {
                            if (MessageID_curr.DecValue.RoundOff3digits() != ExpVal.RoundOff3digits() 
                                && MessageID_curr.DecValue.RoundOff3digits() != ExpVal1.RoundOff3digits()
                                && MessageID_curr.DecValue.RoundOff3digits() != ExpVal2.RoundOff3digits())
                            {
                                Err2.AddErrorDescription(string.Format("{0}: Expected val: {1} , Obtained val:{2}, at Protocol Index {3}",
                                                                EnumType.DeclaredName(), ExpVal, MessageID_curr.DecValue, msgCur.ActualGlobalIndex));
                                Err2.AddMessageInd(msgCur.ActualGlobalIndex);
                            }                                
                            //Check whether retry is configured
                            else if((MessageID_curr.DecValue.RoundOff3digits() != ExpVal.RoundOff3digits()
                                && MessageID_curr.DecValue.RoundOff3digits() == ExpVal1.RoundOff3digits())
                                || MessageID_curr.DecValue.RoundOff3digits() == ExpVal2.RoundOff3digits())
                            {
                                //Check the message type in ams for retry count
                                AtomicMessageSequence amsInst = m_ObjConfigHelper.StrmServ.GetAMSList_PortA.GetAMSForMsg(msgCur.ActualGlobalIndex, false);
                                // Without an AMS, or without an expected AMS for it, a lead of one
                                // or two is accepted silently.
                                if (amsInst != null)
                                {
                                    if (amsInst.ExpAMS != null)
                                    {
                                        foreach (AMSElement amsEle in amsInst.ExpAMS.AmsElement)
                                        {
                                            if (amsEle.ReqMsgType == msgCur.msgType)
                                            {
                                                // A lead is only acceptable when the AMS element for
                                                // this request type allows retries; zero retries
                                                // means the jump is reported.
                                                if (amsEle.RetryCount == 0)
                                                {
                                                    Err2.AddErrorDescription(string.Format("{0}: Expected val: {1} , Obtained val:{2}, at Protocol Index {3}",
                                                                EnumType.DeclaredName(), ExpVal, MessageID_curr.DecValue, msgCur.ActualGlobalIndex));
                                                    Err2.AddMessageInd(msgCur.ActualGlobalIndex);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }                                
                            }
                        }
                        else
                        {
                            if (MessageID_curr.DecValue.RoundOff3digits() != ExpVal.RoundOff3digits())
                            {
                                Err2.AddErrorDescription(string.Format("{0}: Expected val: {1} , Obtained val:{2}, at Protocol Index {3}",
                                                                EnumType.DeclaredName(), ExpVal, MessageID_curr.DecValue, msgCur.ActualGlobalIndex)); 
                                Err2.AddMessageInd(msgCur.ActualGlobalIndex);
                            }
                        }
                    }
                    else
                    {
                        Err2.AddErrorDescription(string.Format("{0} is missing",EnumType.DeclaredName()));
                        Err2.AddMessageInd(msgCur.ActualGlobalIndex);
                    }
                }
                else
                    skipRetry = true;
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// For SOP messages, compares the header data role bit with the DUT role that the state
        /// machine gives for this global index. Failures and a missing role are filed under Err7.
        /// </summary>
        private void Step9Val(PDMessage msgCur)
        {
            try
            {
                if (msgCur.sopType == SOP_TYPE.SOP)
                {
                    PowerDataRoles DUTRole;
                    // The role comes from the AMS generator's state machine, so the check follows
                    // swaps that the state machine tracked.
                    m_ObjValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(msgCur.ActualGlobalIndex, out DUTRole);
                    if (DUTRole == null)
                    {
                        Err7.AddMessageInd(msgCur.ActualGlobalIndex);
                        Err7.AddErrorDescription(string.Format("Couldn't get DUT power role"));
                    }
                    else
                    {
                        int PowerRole_DUT = 0;
                        // A UFP data role sets an expected value of 0; any other role sets 1.
                        if (DUTRole.DataRole_DUT != PD_PORT_Type.UFP)
                            PowerRole_DUT = 1;

                        m_ObjValHelper.CheckPDOElement(Err7, PDOEnum.Port_Data_Role, PowerRole_DUT,
                        msgCur, 0);
                    }
                }
            }
            catch(Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Checks bit 8 of the header (cable plug for SOP' and SOP''). A value of 1 passes. A value
        /// of 0 is reported with expected 1 only when the product type equals the AMC plug value,
        /// and otherwise passes. Any other value is reported as a missing product type.
        /// </summary>
        private void Step8Val(PDMessage msgCur)
        {
            try
            {
                PDOElement prtpwrrle = UsbPDHelper.GetHeaderDetails(msgCur.Header, msgCur.sopType, msgCur.msgType).GetPDOElement(PDOEnum.PORT_PWR_RLE, "");
                // A header lacking the field is reported for every SOP kind, not just SOP' and
                // SOP''.
                if (prtpwrrle.PdoType == PDOEnum.PORT_PWR_RLE)
                {
                    if (msgCur.sopType == SOP_TYPE.SOP1 || msgCur.sopType == SOP_TYPE.SOP2)
                    {
                        if(prtpwrrle.ParamValue == 1 || (prtpwrrle.ParamValue == 0 && m_ObjValHelper.ProdTyUFP == VDM_PRODUCT_Type_UFP.VDM_bUFP9lProdType_AMC_PlugRev2))
                        {
                            if (prtpwrrle.ParamValue != 1)
                            {
                                Err8.AddMessageInd(msgCur.ActualGlobalIndex);
                                Err8.AddErrorDescription(string.Format("[Bit:8] Expected:1 Obtained:{0}",
                                                                prtpwrrle.ParamValue)); 
                            }
                        }
                        else if (prtpwrrle.ParamValue == 0)
                        {
                            if (prtpwrrle.ParamValue != 0)
                            {
                                Err8.AddMessageInd(msgCur.ActualGlobalIndex);
                                Err8.AddErrorDescription(string.Format("[Bit:8] Expected:0 Obtained:{0}",
                                                                prtpwrrle.ParamValue));
                            }
                        }
                        else
                        {
                            Err8.AddMessageInd(msgCur.ActualGlobalIndex);
                            Err8.AddErrorDescription(string.Format("DUT product type is missing"));
                        }
                    }
                }
                else
                {
                    Err8.AddMessageInd(msgCur.ActualGlobalIndex);
                    Err8.AddErrorDescription(string.Format("Port power role is missing"));
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// iGCInd is the list index of the GoodCRC found for msgCur. The SOP count advances, and
        /// the next ID check gets its one-or-two tolerance, only when that GoodCRC repeats msgCur's
        /// ID and carries no CRC error.
        /// </summary>
        private void CheckCRCError(Dictionary<SOP_TYPE, int> msgIdCounter, PDMessage msgCur, int iGCInd, ref bool addOffset)
        {
            try
            {
                PDMessage DUTMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iGCInd];
                PDMessageErrorDetails CRCErr = DUTMsg.msgErrorLst.Find(x => x.PDErrType == PDErrorType.CRCError);
                bool CRCVerify = false;
                // The GoodCRC must echo the message ID it acknowledges; a mismatch is treated like
                // a CRC error.
                if (msgCur.msgID == DUTMsg.msgID)
                    CRCVerify = true;
                if (CRCErr == null && CRCVerify)
                {
                    msgIdCounter[msgCur.sopType] += 1;
                    addOffset = true;
                }
                else
                {
                    addOffset = false;
                    // Logged through the exception logger as a message; no error element is
                    // updated for it.
                    PDValidationHelper.LogExceptionIntoDebugLogger(string.Format("CRC Error: {0}", DUTMsg.ActualGlobalIndex));
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Zeroes counters before the message is checked, so a reset message is validated against
        /// ID 0. Accept, Soft_Reset and Hard_Reset zero all three kinds. Get_Source_Cap_Extended
        /// zeroes only its own SOP kind. Data_Reset and both role-swap types zero only SOP' and
        /// SOP''.
        /// </summary>
        private void SetMessageId(Dictionary<SOP_TYPE, int> msgIdCounter, PDMessage msgCur)
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, MethodBase.GetCurrentMethod().Name + " msgIdCounter " +
                                string.Format("SOP={0} ", msgIdCounter[SOP_TYPE.SOP]) +
                                string.Format("SOP1={0} ", msgIdCounter[SOP_TYPE.SOP1]) +
                                string.Format("SOP2={0} ", msgIdCounter[SOP_TYPE.SOP2]) +
                                 string.Format("current message type ={0} ActualGlobalIndex={1}",
                                 msgCur.msgType.DeclaredName(), msgCur.ActualGlobalIndex));
                // Data_Reset is not in this group, so its SOP count keeps running even though
                // ValidatePacket treats it like a reset for the first-message flags.
                if (msgCur.msgType == MsgType.Accept || msgCur.msgType == MsgType.Soft_Reset ||
                    msgCur.msgType == MsgType.Hard_Reset)
                {
                    msgIdCounter[SOP_TYPE.SOP] = 0;
                    msgIdCounter[SOP_TYPE.SOP1] = 0;
                    msgIdCounter[SOP_TYPE.SOP2] = 0;
                }
                else if (msgCur.msgType == MsgType.Get_Source_Cap_Extended)
                {
                    msgIdCounter[msgCur.sopType] = 0;
                }
                else if (msgCur.msgType == MsgType.Data_Reset || msgCur.msgType == MsgType.Pr_Role_Swap)
                {
                    msgIdCounter[SOP_TYPE.SOP1] = 0;
                    msgIdCounter[SOP_TYPE.SOP2] = 0;

                }else if (msgCur.msgType == MsgType.PR_Swap)
                {
                    msgIdCounter[SOP_TYPE.SOP1] = 0;
                    msgIdCounter[SOP_TYPE.SOP2] = 0;
                }
            }
            catch(Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Validate extended bit fields in header 
        /// </summary>
        /// <param name="msgCur">Message to validate</param>
        /// <param name="specRev">Spec revision in previous header</param>
        private void Step3A_3C(PDMessage msgCur, PD_Spec_Revision specRev)
        {
            try
            {
                PDOElement specRevEle = UsbPDHelper.GetHeaderDetails(msgCur.Header, msgCur.sopType, msgCur.msgType).GetPDOElement(PDOEnum.SPEC_REV, "");
                if (specRevEle.PdoType == PDOEnum.SPEC_REV)
                {
                    // Casts the raw two-bit value directly to the enum, so the branch below relies
                    // on the enum's numbers matching header encoding.
                    specRev = (PD_Spec_Revision)(int)specRevEle.ParamValue;
                }
                //Verify Specification Revision
                if (specRev == PD_Spec_Revision.PDRev2)
                {
                    PDOData Data = UsbPDHelper.GetHeaderDetails(msgCur.Header, msgCur.sopType, msgCur.msgType);
                    PDOElement extBitEle;
                    UsbPDHelper.TryGetHeaderMsgElement(Data, PDOEnum.EXTENDED, out extBitEle);
                    PDOElement chunkEle = null;
                    if (extBitEle.PdoType == PDOEnum.EXTENDED)
                    {
                        if (extBitEle.ParamValue != 0)
                        {
                            DecodePayload Obj1 = new DecodePayload();
                            // The extended header is the first two payload bytes, low byte first.
                            // Example: bytes 0x1A then 0x80 give 0x801A.
                            uint ExtHeaderByte1 = (uint)(msgCur.PdoByteList[1] << 8 | msgCur.PdoByteList[0]) & 0xFFFF;
                            PDOData Data1 = Obj1.GetExtendedHeaderDetails(ExtHeaderByte1);
                            UsbPDHelper.TryGetHeaderMsgElement(Data1, PDOEnum.CHUNKED, out chunkEle);
                        }

                        if (extBitEle.ParamValue != 0)
                        {
                            if (chunkEle.PdoType == PDOEnum.CHUNKED)
                            {
                                // For chunked messages the expected data object count is the
                                // payload byte count divided by 4, rounded down. Example: 28 bytes
                                // expect 7.
                                if (chunkEle.ParamValue != 0)
                                {
                                    //Step 3C
                                    m_ObjValHelper.CheckPDOElement(Err3, PDOEnum.DATA_SIZE, msgCur.PdoByteList.Count / 4,
                                msgCur, 0);
                                }
                                else
                                {
                                    //Step 3C
                                    //Step 3D
                                    m_ObjValHelper.CheckPDOElement(Err3, PDOEnum.DATA_SIZE, 0,
                                msgCur, 0);
                                }
                            }
                            else
                            {
                                Err3.AddMessageInd(msgCur.ActualGlobalIndex);
                                Err3.AddErrorDescription(string.Format("Chunked PDO Element is missing {0}{1}", UsbPDHelper.PacketDesc, msgCur.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            //Step 3C
                            m_ObjValHelper.CheckPDOElement(Err3, PDOEnum.DATA_SIZE, msgCur.PdoList.Count,
                                msgCur, 0);
                        }
                    }
                    else
                    {
                        Err3.AddMessageInd(msgCur.ActualGlobalIndex);
                        Err3.AddErrorDescription(string.Format("Extended PDO Element is missing {0}{1}", UsbPDHelper.PacketDesc, msgCur.ActualGlobalIndex));
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Scans PR_Swap sequences lying wholly within the range that have more than three expected
        /// elements. The third element's first message must carry power role 0 and the fourth's
        /// power role 1. Both, with their repeats, go into SkipPRSwapPSR. The first DUT SOP control
        /// message after the fourth element, excluding resets, is recorded in PRSwapInd.
        /// </summary>
        private void Step7D_E(int StInd,int SpInd)
        {
            try
            {
                List<AtomicMessageSequence> AMSLst = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                if (AMSLst != null)
                {
                    List<AtomicMessageSequence> PRSwapAMSLst = AMSLst.FindAll(x => x.m_AMSName == AMSName.PRSwap && x.GlobalStIndex >= StInd && x.GlobalSpIndex <= SpInd);
                    if(PRSwapAMSLst != null)
                    {
                        for (int i = 0; i < PRSwapAMSLst.Count; i++)
                        {
                            AtomicMessageSequence temp = PRSwapAMSLst[i];
                            // Elements 2 and 3 are read below, so at least four are needed.
                            if(temp.ExpAMS.AmsElement.Count > 3)
                            {
                                int PSIndex = temp.ExpAMS.AmsElement[2].FirstObtainedPDMsgIndex;
                                UpdateFailureStep7PRSwap(PSIndex, Err7, 0);
                                PSIndex = temp.ExpAMS.AmsElement[3].FirstObtainedPDMsgIndex;
                                UpdateFailureStep7PRSwap(PSIndex, Err7, 1);
                                // The search for the next DUT message runs only when the fourth
                                // element has an obtained message index above zero.
                                if (PSIndex > 0)
                                {
                                    PDMessage PSMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList
                                                        .Find(x => x.ActualGlobalIndex > PSIndex && 
                                                        !x.IsTesterMsg && x.msgType != MsgType.Reserved && 
                                                        x.m_MsgCategory == MsgCatagory.Control && 
                                                        x.msgType != MsgType.Hard_Reset && 
                                                        x.msgType != MsgType.Soft_Reset && 
                                                        x.sopType == SelvaDex.SOP_TYPE.SOP);
                                        if (PSMsg != null)
                                        {
                                            PRSwapInd.Add(PSMsg.ActualGlobalIndex);
                                        }
                                }
                            }
                        }
                    }
                    
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// FR_Swap counterpart of Step7D_E, limited to sequences marked COMPLETED. It only records,
        /// in FRSwapInd, the first DUT SOP control message after the fourth element; no power role
        /// is checked here.
        /// </summary>
        private void Step4E(int StInd, int SpInd)
        {
            try
            {
                List<AtomicMessageSequence> AMSLst = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                if(AMSLst != null)
                {
                    List<AtomicMessageSequence> FRSwapAMSLst = AMSLst.FindAll(x => x.m_AMSName == AMSName.FRSwap && x.GlobalStIndex >= StInd && x.GlobalSpIndex <= SpInd);
                    if (FRSwapAMSLst != null)
                    {
                        for (int i = 0; i < FRSwapAMSLst.Count; i++)
                        {
                            AtomicMessageSequence temp = FRSwapAMSLst[i];
                            if(temp.AMSCompletionStatus == AMSStatus.COMPLETED)
                            {
                                if (temp.ExpAMS.AmsElement.Count > 3)
                                {
                                    // Zero or less means no obtained message for that element, so
                                    // there is nothing to search from.
                                    int PSIndex = temp.ExpAMS.AmsElement[3].FirstObtainedPDMsgIndex;
                                    if (PSIndex > 0)
                                    {
                                        PDMessage PSMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList
                                                            .Find(x => x.ActualGlobalIndex > PSIndex && !x.IsTesterMsg && x.msgType != MsgType.Reserved && x.m_MsgCategory == MsgCatagory.Control && x.msgType != MsgType.Hard_Reset && x.msgType != MsgType.Soft_Reset && x.sopType == SelvaDex.SOP_TYPE.SOP);
                                        if (PSMsg != null)
                                        {
                                            FRSwapInd.Add(PSMsg.ActualGlobalIndex);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Checks PORT_PWR_RLE of the message at list index Index against pwrRle and marks it as
        /// already checked. Following messages equal to it are marked too. The walk passes over
        /// non-control messages and stops at the first unequal control message.
        /// </summary>
        private void UpdateFailureStep7PRSwap(int Index,PD_Error_Element error, int pwrRle)
        {
            try
            {
                // Zero or less means the AMS element obtained no message.
                if(Index > 0)
                {
                    PDMessage curMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[Index];
                    if(curMsg != null)
                    {
                        // Adding the ActualGlobalIndex here is what makes ValidatePacket skip this
                        // message in Step7A_CValidation.
                        SkipPRSwapPSR.Add(curMsg.ActualGlobalIndex);
                        for(int i = Index + 1; i < m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count; i++)
                        {
                            PDMessage nextMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i];
                            if (curMsg.Equals(nextMsg))
                                SkipPRSwapPSR.Add(nextMsg.ActualGlobalIndex);
                            else
                            {
                                if (nextMsg.m_MsgCategory == MsgCatagory.Control)
                                    break;
                            }
                        }
                        m_ObjValHelper.CheckPDOElement(error, PDOEnum.PORT_PWR_RLE, pwrRle, curMsg, 0);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("Validated Prt Pwr Rle ActGlbInd: {0}", curMsg.ActualGlobalIndex));
                    }
                }
            }
            catch(Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// SOP' and SOP'' headers must carry 0 in the data role field.
        /// </summary>
        private void Step10Val(PDMessage msgCur)
        {
            try
            {
                if (msgCur.sopType == SOP_TYPE.SOP1 || msgCur.sopType == SOP_TYPE.SOP2)
                {
                    m_ObjValHelper.CheckPDOElement(Err9_10, PDOEnum.DATA_ROLE, 0,
                        msgCur, 0, "", "5" );
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// For SOP messages, expects power role bit 1 when the state machine says the DUT is Source
        /// at this index, and 0 otherwise. A missing role is reported instead of a check.
        /// </summary>
        private void Step7A_CValidation(PDMessage msgCur)
        {
            try
            {
                if (msgCur.sopType == SOP_TYPE.SOP)
                {
                    PowerDataRoles DUTRole;
                    m_ObjValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(msgCur.ActualGlobalIndex, out DUTRole);
                    if (DUTRole == null)
                    {
                        Err7.AddMessageInd(msgCur.ActualGlobalIndex);
                        Err7.AddErrorDescription(string.Format("Couldn't get DUT power role"));
                    }
                    else
                    {
                        int PowerRole_DUT = 0;
                        if (DUTRole.PowerRole_DUT == Port_Power_Role.Source)
                            PowerRole_DUT = 1;

                        m_ObjValHelper.CheckPDOElement(Err7, PDOEnum.PORT_PWR_RLE, PowerRole_DUT,
                        msgCur, 0);
                    }
                    // SenderResponseTO gets an extra check expecting 0, whatever the role check
                    // above found.
                    if (msgCur.msgType == MsgType.SenderResponseTO)
                    {
                        m_ObjValHelper.CheckPDOElement(Err7, PDOEnum.PORT_PWR_RLE, 0,
                        msgCur, 0);
                    }
                }
            }
            catch(Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Hands the error elements to the result list and nests the assertion under
        /// ValidationResult. Both must already hold their final content, so this runs after
        /// UpdateCommonTestDesc.
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                ObjErrResults_EleLst.AddCommChkElement(ErrEle);
                ValidationResult.AddTest(assertion1);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        #endregion Private Methods
    }
}
