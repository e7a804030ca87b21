/*
 * Checks each PowerNegotiation atomic message sequence (AMS) on port A in which the unit under
 * test sends Source_Capabilities. For every supported PD mode it walks that mode's AMS range and
 * checks four things: the AMS follows a transition-to-sink PS_RDY, it does not cut into an
 * unfinished non-interruptible AMS, the DUT answers the tester's packet with Accept (or an
 * expected Reject, or Wait), and the DUT then sends PS_RDY within tSrcTransReq. InitTestRes builds
 * the assertions and error elements that Validate fills with packet indices. UpdateCommonTestDesc
 * turns those indices into Passed or Failed results, and AddTesttoMain registers the elements and
 * the assertions.
 */
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using TestCaseHelper;
using AppFrameWork;


namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    class COMMON_PROC_PD_11_UUT_Sent_Source_Capabilities : CommonProcedure
    {
        /// <summary>
        /// Passed as both message-type filters on every IgnoreList lookup in Validate.
        /// </summary>
        private const MsgType UninitMsgtype = MsgType.MsgType_None; // no message type to skip
        /// <summary>
        /// The four assertions become children of ValidationResult in AddTesttoMain, and
        /// UpdateCommonTestDesc sets each one from the count of packet indices in its matching
        /// error elements.
        /// </summary>
        private PDTestResult Assertion_1 = null; // COMMON.PROC.PD.11#1
        private PDTestResult Assertion_2 = null; // COMMON.PROC.PD.11#2
        private PDTestResult Assertion_3 = null; // COMMON.PROC.PD.11#3
        private PDTestResult Assertion_4 = null; // COMMON.PROC.PD.11#4
        /// <summary>
        /// Gets the DUT's first packet index for each checked AMS when the port is configured as
        /// DUT_Sink. It feeds Assertion_1.
        /// </summary>
        private PD_Error_Element sinkInit = null;
        /// <summary>
        /// Gets the first packet of an AMS that began right after an unfinished non-interruptible
        /// AMS with no Hard_Reset in between. It also feeds Assertion_1.
        /// </summary>
        private PD_Error_Element InNonInterruptible = null;
        /// <summary>
        /// These seven Request-field elements are grouped in ReqPDOErr. A non-empty one only lowers
        /// ValidationResult to Warning and never fails an assertion.
        /// </summary>
        private PD_Error_Element ErrObjPos = null;
        private PD_Error_Element ErrGiveBack = null;
        private PD_Error_Element ErrCapMismatch = null;
        private PD_Error_Element ErrUSBCommCap = null;
        private PD_Error_Element Err_NoUSBSus = null;
        private PD_Error_Element Err_OpCurr = null;
        private PD_Error_Element Err_MaxCurr = null;
        /// <summary>
        /// Gets the tester packet index when the DUT's reply is absent, or the reply index when the
        /// reply is neither Accept, an expected Reject nor Wait. It feeds Assertion_2.
        /// </summary>
        private PD_Error_Element Err_noAcc = null;
        /// <summary>
        /// Gets packet indices for a missing PS_RDY or a failed tSrcTransReq timer. It feeds
        /// Assertion_3.
        /// </summary>
        private PD_Error_Element Err_noPS_RDY = null;
        /// <summary>
        /// Gets the packet returned by the Wait follow-up when the wait limit was exceeded. It
        /// feeds Assertion_4.
        /// </summary>
        private PD_Error_Element TstrResentReq = null;
        /// <summary>
        /// Holds references to the same seven Request-field elements so they can be searched and
        /// mapped as one group.
        /// </summary>
        private List<PD_Error_Element> ReqPDOErr = null;

        /// <summary>
        /// Only creates the empty ReqPDOErr list. InitTestRes fills it, and each further call to
        /// InitTestRes appends seven more new elements.
        /// </summary>
        public COMMON_PROC_PD_11_UUT_Sent_Source_Capabilities(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
            ReqPDOErr = new List<PD_Error_Element>();
        }

        /// <summary>
        /// Must run before Validate, because every result object and error element used later is
        /// created here. Any exception is logged, and the fields assigned after the failing step
        /// stay null.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {

                // ObjErrResults_EleLst and ValidationResult are both keyed to Common_Proc_11, so
                // this procedure's errors and results are reported under one entry.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.Common_Proc_11);
                ValidationResult = new PDTestResult(CommonValTypeEn.Common_Proc_11.DeclaredName(), "");

                Assertion_1 = new PDTestResult("Validate Source capabilities message initiated by DUT", "");
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD.11#1";

                Assertion_2 = new PDTestResult("DUT should respond with Accept", "");
                Assertion_2.TestAssertionDesc = "COMMON.PROC.PD.11#2";

                Assertion_3 = new PDTestResult("DUT should send PS_RDY", "");
                Assertion_3.TestAssertionDesc = "COMMON.PROC.PD.11#3";

                Assertion_4 = new PDTestResult("Wait Message", "");
                Assertion_4.TestAssertionDesc = "COMMON.PROC.PD.11#4";

                // Built with an empty name. Its text comes only from the description ID set on the
                // next line.
                InNonInterruptible = new PD_Error_Element("");
                InNonInterruptible.UpdateDescriptionID(CommonProcedure_PD_Error.PD_Err_InNonInterruptible);

                sinkInit = new PD_Error_Element("Initiated by Consumer only DUT");
                sinkInit.UpdateDescriptionID(CommonProcedure_PD_Error.PD_Err_DUT_Init_SinkOnly);

                ErrObjPos = new PD_Error_Element("Object Position");
                ErrObjPos.UpdateDescriptionID(CommonProcedure_PD_Error.PD_Err_ReqObjectPos);
                
                ErrGiveBack = new PD_Error_Element("Give Back Flag");
                ErrGiveBack.UpdateDescriptionID(CommonProcedure_PD_Error.PD_Err_ReqGiveBackFlag);

                ErrCapMismatch = new PD_Error_Element("Capability Mismatch");
                ErrCapMismatch.UpdateDescriptionID(CommonProcedure_PD_Error.PD_Err_ReqCapMisMatch);

                ErrUSBCommCap = new PD_Error_Element("USB Communication capable");
                ErrUSBCommCap.UpdateDescriptionID(CommonProcedure_PD_Error.PD_Err_ReqUSBCommCap);

                Err_NoUSBSus = new PD_Error_Element("No USB Suspend");
                Err_NoUSBSus.UpdateDescriptionID(CommonProcedure_PD_Error.PD_Err_ReqNoUSBSus);

                Err_OpCurr = new PD_Error_Element("Operational Current");
                Err_OpCurr.UpdateDescriptionID(CommonProcedure_PD_Error.PD_Err_ReqOpCurrent);

                Err_MaxCurr = new PD_Error_Element("Max Current");
                Err_MaxCurr.UpdateDescriptionID(CommonProcedure_PD_Error.PD_Err_ReqMaxCurrent);

                // The order of insertion is the order in which ReqPDOErr is searched in
                // UpdateCommonTestDesc and mapped to ValidationResult.
                ReqPDOErr.Add(ErrObjPos);
                ReqPDOErr.Add(ErrGiveBack);
                ReqPDOErr.Add(ErrCapMismatch);
                ReqPDOErr.Add(ErrUSBCommCap);
                ReqPDOErr.Add(Err_NoUSBSus);
                ReqPDOErr.Add(Err_OpCurr);
                ReqPDOErr.Add(Err_MaxCurr);

                Err_noAcc = new PD_Error_Element("DUT didn't initiate Accept");
                Err_noAcc.UpdateDescriptionID(CommonProcedure_PD_Error.PD_Err_DUT_Init_NoAck);

                Err_noPS_RDY = new PD_Error_Element("DUT didn't initiate PS_RDY");
                Err_noPS_RDY.UpdateDescriptionID(CommonProcedure_PD_Error.PD_Err_DUT_Init_NoPS_RDY);

                // The retry count is put into the text once, here. A later change to
                // PDSpecLimits.nCtsWaitCount is not reflected in this element.
                TstrResentReq = new PD_Error_Element($"Tester has resent Request Message for {PDSpecLimits.nCtsWaitCount} times");
                TstrResentReq.UpdateDescriptionID(CommonProcedure_PD_Error.PD_Err_TstrResdReqMsg);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Overrides of the base-class storage. They stay null until InitTestRes assigns them.
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        public override PDTestResult ValidationResult { get; set; }
        /// <summary>
        /// When isTestCaseVal is true, only AMS indices from stInd to spInd, inclusive, are
        /// checked. For example, stInd 3 and spInd 5 skip loop indices 0–2 and 6 onward. The test
        /// is made on the loop index before GetDesiredAMS moves it forward.
        /// </summary>
        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {
                bool IsTesterInitialized = false;
                // The whole validation runs only if this lookup for Source_Capabilities sets
                // IsTesterInitialized. The same flag is stored in UpdateTestRes.
                m_ObjValHelper.IsSpecificMsgFound(ref IsTesterInitialized, MsgType.Source_Capabilities, false, VDM_CMD.Discover_SVIDs,
                        VDM_CMD_Type.InitByTester);
                UpdateTestRes = IsTesterInitialized;
                if (IsTesterInitialized)
                {

                    // The list of PD modes is used only for its count. Each position is passed to
                    // GetAMSStSpInd as a mode index.
                    var PM_List = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();                    
                    var PowerNegoAMSLst = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                    var TotalList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    

                    // Both values are refilled for every mode. A negative value means the mode has
                    // no AMS range.
                    int atomicmsgSeqNum = -1;
                    int atomicmsgSeqNumEnd = -1;

                    for(int index = 0; index < PM_List.Count; index++)
                    {
                        m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(index, out atomicmsgSeqNum, out atomicmsgSeqNumEnd, PowerNegoAMSLst);

                        if (atomicmsgSeqNum >= 0 && atomicmsgSeqNumEnd >= 0)
                        {
                            // The upper bound is inclusive. iAMS is also reassigned inside the
                            // loop, so the ++ resumes just after the AMS that was found.
                            for(int iAMS = atomicmsgSeqNum; iAMS <= atomicmsgSeqNumEnd; iAMS++)
                            {
                                if (isTestCaseVal && (iAMS < stInd || iAMS > spInd)) continue;
                                bool IssueAdded = true;
                                bool skip = false;

                                    // Searches from iAMS up to the range end for the next
                                    // PowerNegotiation AMS. When none is left, the break ends this
                                    // mode's scan.
                                    AtomicMessageSequence powerNegotiation = m_ObjValHelper.GetDesiredAMS(
                                        new GetDesiredAMS_Param(iAMS, atomicmsgSeqNumEnd, AMSName.PowerNegotiation));
                                    if (powerNegotiation == null) break;

                                    iAMS = powerNegotiation.AmsIndex;
                                    // This global start index reaches updateTesterError only as
                                    // the packet index printed in its messages.
                                    int icnt = powerNegotiation.GlobalStIndex;

                                    // Ignore Source cap not completed and is last in the testcase during abort
                                    ComValIgnMod ign_atomicmsgSeqNum = m_ObjValHelper.IgnoreList.GetMatchingElement(iAMS, true, CommonValTypeEn.Common_Proc_11,
                                                                     false, PDOEnum.none, false, AMSName.none, UninitMsgtype, UninitMsgtype);
                                    if (ign_atomicmsgSeqNum != null) continue;



                                    // The helper can set skip for this AMS, based on the AMS and
                                    // the full packet list, and a set skip drops the AMS.
                                    skip = m_ObjValHelper.ValidateAMSSeqBeforeDetach(powerNegotiation, skip, TotalList);
                                    if (skip) continue;


                                    // updateTesterError returns false on every path. An aborted
                                    // AMS is therefore reported there and then skipped by the
                                    // check below, while a completed AMS keeps IssueAdded true.
                                    if (powerNegotiation.AMSCompletionStatus == AMSStatus.Abort)
                                    {
                                        IssueAdded = updateTesterError(TotalList, PowerNegoAMSLst, powerNegotiation, icnt);
                                    }

                                    if (!IssueAdded) continue;

                                    // This applies only when the AMS is not the first in the
                                    // mode's range. The AMS just before it in the port's AMS list
                                    // is examined for an interruption.
                                    if (powerNegotiation.AmsIndex > atomicmsgSeqNum)
                                    {
                                        AtomicMessageSequence prevAMS = PowerNegoAMSLst[powerNegotiation.AmsIndex - 1];
                                        // An interruption counts only if the previous AMS is
                                        // non-interruptible and did not complete.
                                        if (prevAMS.AMSType == AMSType.NonInterruptible && prevAMS.AMSCompletionStatus != AMSStatus.Completed)
                                        {
                                            // A negative last-valid index means the previous AMS
                                            // has no usable packet, so no interruption is
                                            // recorded.
                                            int prevAMSValidInd = prevAMS.GetLastValidMsgInd();
                                            if (prevAMSValidInd >= 0)
                                            {
                                                // A Hard_Reset between the previous AMS's last valid
                                                // packet and this AMS's first packet clears the
                                                // interruption.
                                                PDMessage detachMsg = GetDetachMsg(TotalList, powerNegotiation, prevAMSValidInd);
                                                if (detachMsg == null)
                                                {
                                                    // If the previous AMS has the same name, it is
                                                    // recorded only when no transition-to-sink PS_RDY
                                                    // leads up to this AMS. An AMS with a different name
                                                    // is recorded at once.
                                                    if (powerNegotiation.m_AMSName == prevAMS.m_AMSName)
                                                    {
                                                        bool IsPrevCurrent = CheckCurrentStateTransition(TotalList, powerNegotiation.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                                        if (!IsPrevCurrent)
                                                        {
                                                            InNonInterruptible.AddMessageInd(powerNegotiation.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        InNonInterruptible.AddMessageInd(powerNegotiation.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Element 0 of the expected AMS is the DUT's
                                    // Source_Capabilities packet. Element 1 is the tester's
                                    // packet, element 2 the DUT's reply, and element 3 the DUT's
                                    // PS_RDY.
                                    int DUTRequestInd = powerNegotiation.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                    PDMessage DUTReqMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(DUTRequestInd);

                                    // Without a transition-to-sink PS_RDY before the DUT's packet,
                                    // the AMS is skipped with nothing recorded, even when the
                                    // packet is missing.
                                    bool IsCurrent = CheckCurrentStateTransition(TotalList, DUTRequestInd);

                                    if (IsCurrent == false) continue;
                                    // A missing DUT packet only lowers ValidationResult to
                                    // Warning. The reply checks are skipped.
                                    if (DUTReqMsg == null)
                                    {
                                        ValidationResult.UpdateTestResult(TestResult.Warning);
                                        ValidationResult.UpdateTestDesc("DUT's Source capability packet is missing", -1);
                                        continue;
                                    }

                                    // A sink-only DUT should not start this sequence, so every
                                    // checked AMS is recorded against Assertion_1.
                                    if (ModuleHelper.DUTType_P1 == USBPDDeviceType.DUT_Sink)
                                    {
                                        sinkInit.AddMessageInd(powerNegotiation.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                    }

                                    // validation 1 for request message from Sink
                                    int TesterAcceptInd = powerNegotiation.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                                    // The reply checks are skipped if the ignore list holds a
                                    // PowerNegotiation entry for any index, or an entry for this
                                    // AMS's index.
                                    ComValIgnMod ign_TstrAcc = m_ObjValHelper.IgnoreList.GetMatchingElement(-1, true, CommonValTypeEn.Common_Proc_11,
                                                                     false, PDOEnum.none, false, AMSName.PowerNegotiation, UninitMsgtype, UninitMsgtype);

                                    ComValIgnMod ign_atomicmsgSeqNum1 = m_ObjValHelper.IgnoreList.GetMatchingElement(powerNegotiation.AmsIndex, true, CommonValTypeEn.Common_Proc_11,
                                                                     false, PDOEnum.none, false, AMSName.none, UninitMsgtype, UninitMsgtype);
                                    if (ign_TstrAcc == null && ign_atomicmsgSeqNum1 == null)
                                    {
                                        PDMessage TesterAcceptMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(TesterAcceptInd);
                                        if (TesterAcceptMsg != null)
                                        {
                                            bool IsRejExp = false;
                                            // A matching entry means a Reject from the DUT is
                                            // expected. AcceptValidation then accepts it, and
                                            // PS_RdyValidation does not report a missing PS_RDY.
                                            ComValIgnMod ign_rej = m_ObjValHelper.IgnoreList.GetMatchingElement(-1, false, CommonValTypeEn.Common_Proc_11,
                                                                     false, PDOEnum.none, true, AMSName.none, UninitMsgtype, UninitMsgtype);
                                            if (ign_rej != null) IsRejExp = true;

                                            // The packet returned here, either the reply or the
                                            // packet found after Wait, is the start point for the
                                            // tSrcTransReq check in PS_RdyValidation.
                                            PDMessage DUT_Accept = AcceptValidation(TotalList, atomicmsgSeqNum, atomicmsgSeqNumEnd,
                                                                        powerNegotiation, IsRejExp);
                                            PS_RdyValidation(powerNegotiation, TotalList, IsRejExp, DUT_Accept);
                                        }
                                        else
                                        {
                                            // A missing tester packet lowers ValidationResult to
                                            // Warning. The message cites the DUT packet index.
                                            ValidationResult.UpdateTestResult(TestResult.Warning);
                                            ValidationResult.UpdateTestDesc(
                                            string.Format("{0}: Tester's request packet is missing. AMS index: {1} and Packet Index: {2}", this.TestCase.DeclaredName(),
                                            powerNegotiation.AmsIndex, DUTRequestInd), -1);
                                        }
                                    }
                                    else
                                    {
                                        // Writes ignored AMSs to the debug log only. They are not
                                        // part of the result.
                                        FWAppObj.FWHost.WriteToDebugLogger(FWAppObj.fw_DebugMode, $"Skipped: AMS: {powerNegotiation.m_AMSName.DeclaredName()} and Index: {powerNegotiation.AmsIndex}");
                                    }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Walks back from pktIndex to the nearest PS_RDY and stops there. It returns true only if
        /// that PS_RDY's present FSM state is one of the two transition states. For example, with a
        /// PS_RDY at 10 in fsmMasterSnk_TransitionSink and pktIndex 14, it checks 14 through 10 and
        /// returns true. When no PS_RDY is found, pktIndex is negative, or an index is out of
        /// range, the result is false.
        /// </summary>
        private bool CheckCurrentStateTransition(List<PDMessage> msgList, int pktIndex)
        {
            bool res = false;
            try
            {
                for(int ind= pktIndex; ind >= 0; ind--)
                {
                    // pktIndex is used as a position in msgList, so it must be within the list.
                    if(msgList[ind].msgType == MsgType.PS_RDY)
                    {
                        if (msgList[ind].fsmState_Present == MsgTypeSec.fsmMasterSnk_TransitionSink ||
                            msgList[ind].fsmState_Present == MsgTypeSec.fsmSRCTransitionSNKStateInit)
                        {
                            res = true;
                            break;
                        }
                        else break;
                    }
                }

            }
            catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return res;
        }

        /// <summary>
        /// Returns the first Hard_Reset whose global index lies strictly between PrevAMSValidInd
        /// and the first packet of the AMS. It returns null when there is none, or on an exception.
        /// </summary>
        private static PDMessage GetDetachMsg(List<PDMessage> msgList, AtomicMessageSequence powerNegotiation, int PrevAMSValidInd)
        {
            PDMessage res = null;
            try
            {
                res = msgList.Find(x => ((x.msgType == SelvaDex.MsgType.Hard_Reset)
                            && (x.ActualGlobalIndex > PrevAMSValidInd)
                            && (x.ActualGlobalIndex < powerNegotiation.ExpAMS.AmsElement[0].ObtainedPDMsgIndex)));
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return res;
        }

        /// <summary>
        /// Only AMSs with a reply element (more than two elements) are checked. Otherwise null is
        /// returned and nothing is recorded. The returned packet is the reply, or the packet found
        /// after a Wait, or null.
        /// </summary>
        private PDMessage AcceptValidation(List<PDMessage> msgList, int stAMSIndex, int spAMSIndex, AtomicMessageSequence powerNegotiation, bool IsRejExp)
        {
            PDMessage res = null;
            try
            {
                if (powerNegotiation.ExpAMS.AmsElement.Count > 2)
                {
                    int iSrcAcptInd = powerNegotiation.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                    res = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iSrcAcptInd);

                    if (res == null)
                    {
                        // A missing reply is recorded at the tester's packet (element 1), because
                        // no reply packet exists.
                        Err_noAcc.AddMessageInd(powerNegotiation.ExpAMS.AmsElement[1].ObtainedPDMsgIndex);
                    }
                    else if (res.msgType != SelvaDex.MsgType.Accept)
                    {
                        bool IsWaitTmrExceeded = false;
                        // It is set only in the Wait branch. The other branches never read it.
                        AMSName DestAms = 0;
                        // An expected Reject is accepted with nothing recorded. The Reject packet
                        // is still returned, and PS_RdyValidation then times from it.
                        if (res.msgType == SelvaDex.MsgType.Reject && IsRejExp) { }
                        else if (res.msgType == SelvaDex.MsgType.Wait)
                        {
                            // For Wait, the follow-up search walks the PowerNegotiation AMSs from this
                            // one and reads the reply at element 2. Resending the Request until the
                            // wait limit is exceeded is recorded against Assertion_4 at the packet
                            // that was returned.
                            DestAms = AMSName.PowerNegotiation;
                            res = m_ObjValHelper.ValidateWaitMessage(msgList, powerNegotiation.AmsIndex, spAMSIndex, DestAms, ref IsWaitTmrExceeded, true, 2);
                            if (IsWaitTmrExceeded && res != null)
                            {
                                TstrResentReq.AddMessageInd(res.ActualGlobalIndex);
                            }
                        }
                        else
                        {
                            // An unexpected reply type is recorded at the reply packet, with its
                            // message type added to the description.
                            Err_noAcc.AddMessageInd(powerNegotiation.ExpAMS.AmsElement[2].ObtainedPDMsgIndex);
                            Err_noAcc.AddErrorDescription($"DUT responds with {res.msgType.DeclaredName()}");
                        }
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
        /// Walks backward through the AMS list from amsSeq's start to find the AMS before it. It
        /// steps over AMSs that are tester-initiated or sent on SOP_Prime, and stops at a
        /// Discover_Identity AMS with more than two elements. TotMsgLst.Count only limits the
        /// number of steps. For a PowerNegotiation AMS, it then checks the DUT's
        /// Source_Capabilities against that previous AMS's first packet.
        /// </summary>
        private bool updateTesterError(List<PDMessage> TotMsgLst, List<AtomicMessageSequence> amsList, AtomicMessageSequence amsSeq, int Index)
        {
            bool res = false;
            PDMessage RequestMsg = null;
            AtomicMessageSequence prevAMS = null;
            int GlobalInd = amsSeq.GlobalStIndex;

            try
            {
                for (int iLoop = 0; iLoop < TotMsgLst.Count; iLoop++)
                {
                    // When the current start is not after the first AMS's start, the walk stops
                    // with prevAMS still null.
                    if (GlobalInd > amsList[0].GlobalStIndex)
                    {
                        prevAMS = amsList.GetPrevAMS(GlobalInd);
                        if (prevAMS != null)
                        {
                            // A previous AMS at the same start index leaves GlobalInd unchanged,
                            // so the next step repeats the same lookup.
                            if (prevAMS.GlobalStIndex == GlobalInd) continue;
                            else if ((prevAMS.BIsTesterInit == true)  || (prevAMS.SopType == SOP_TYPE.SOP_Prime))
                            {
                                // for EPR Mode entry validation
                                if (prevAMS.m_AMSName == AMSName.Discover_Identity 
                                    && prevAMS.ExpAMS.AmsElement.Count > 2) break;

                                GlobalInd = prevAMS.GlobalStIndex;
                            }
                            else break;
                        }
                    }
                    else break;
                }


                if (amsSeq.m_AMSName == AMSName.PowerNegotiation)
                {
                    bool isTransition = true;                    
                    // Finds the obtained packet index of Source_Capabilities inside this AMS. The
                    // index can be negative, which the check below guards against.
                    int DUTSrcReqInd = amsSeq.ExpAMS.GetObtIndex(MsgType.Source_Capabilities, out _, false, false);
                    // This uses the validation helper's own CheckCurrentStateTransition, not the
                    // private method of this class.
                    bool IsCurrent = m_ObjValHelper.CheckCurrentStateTransition(TotMsgLst, DUTSrcReqInd);

                    // The first packet of the previous AMS is taken as the message that this
                    // Source_Capabilities must follow for its Message ID check.
                    int objPos_GoodCrc = prevAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    RequestMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[objPos_GoodCrc];

                    if (IsCurrent)
                    {
                        if (DUTSrcReqInd >= 0)
                        {
                            PDMessage SrcCapsMsg = TotMsgLst[DUTSrcReqInd];
                            if (SrcCapsMsg != null)
                            {
                                PDOElement USBCommCap = UsbPDHelper.GetHeaderDetails(
                                    SrcCapsMsg.Header, SrcCapsMsg.sopType, SrcCapsMsg.msgType).
                                    GetPDOElement(PDOEnum.USB_Comm_Capable, "");

                                // GetPDOElement is checked by its PdoType to tell whether the
                                // field was found. A USB Communications Capable value other than 1
                                // rules out the expected transition.
                                if (USBCommCap.PdoType == PDOEnum.USB_Comm_Capable)
                                {
                                    if (USBCommCap.ParamValue != 1)
                                        isTransition = false;
                                }

                                PDOElement msgID = UsbPDHelper.GetHeaderDetails(
                                    SrcCapsMsg.Header, SrcCapsMsg.sopType, SrcCapsMsg.msgType).
                                    GetPDOElement(PDOEnum.Message_ID, "");

                                // Message ID rules: after PR_Swap, FR_Swap or Soft_Reset the ID
                                // must restart at 0. Otherwise it must be one more than the
                                // previous message's ID.
                                if (msgID.PdoType == PDOEnum.Message_ID)
                                {
                                    // Replacements for Source Caps
                                    if (RequestMsg.msgType == MsgType.PR_Swap || RequestMsg.msgType == MsgType.FR_Swap
                                        || RequestMsg.msgType == MsgType.Soft_Reset)
                                    {
                                        if (msgID.ParamValue != 0)
                                        {
                                            isTransition = false;

                                            ValidationResult.UpdateTestResult(TestResult.Failed);
                                            ValidationResult.UpdateTestDesc(
                                                $"{this.TestCase.DeclaredName()}: Invalid Message ID.Packet Index: {Index}", -1);
                                        }
                                    }
                                    else
                                    {
                                        // The separate 7-to-0 case handles the wrap of the 3-bit
                                        // Message ID. For example, a previous ID of 3 expects 4,
                                        // and 7 expects 0, because 7 + 1 = 8 never matches.
                                        if (msgID.ParamValue == RequestMsg.msgID + 1) isTransition = true;
                                        else if (msgID.ParamValue == 0 && RequestMsg.msgID == 7) isTransition = true;
                                        else
                                        {
                                            isTransition = false;
                                            ValidationResult.UpdateTestResult(TestResult.Failed);
                                            ValidationResult.UpdateTestDesc(
                                                $"{this.TestCase.DeclaredName()}: Invalid Message.Packet Index: {Index}", -1);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // A Warning about a missing tester packet is given only when the state is
                    // current and no USB Communications Capable or Message ID check failed.
                    if (isTransition && IsCurrent)
                    {
                        ValidationResult.UpdateTestResult(TestResult.Warning);
                        ValidationResult.UpdateTestDesc(
                            $"{this.TestCase.DeclaredName()}: Tester's request packet is missing.Packet Index: {Index}", -1);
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
        /// Element 3 is the DUT's PS_RDY. If it is absent while the AMS has that element, the
        /// tester's packet (element 1) is recorded. When both the reply from AcceptValidation and
        /// the PS_RDY exist, the tSrcTransReq timer between them is checked.
        /// </summary>
        private void PS_RdyValidation( AtomicMessageSequence powerNegotiation, List<PDMessage> msgList, bool IsRejExp,
            PDMessage DUT_Accept)
        {
            try
            {
                PDMessage RetMsg = null;

                if (powerNegotiation.ExpAMS.AmsElement.Count > 3)
                {
                    int iRetMsgInd = powerNegotiation.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                    RetMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iRetMsgInd);
                    if (RetMsg == null)
                    {
                        Err_noPS_RDY.AddMessageInd(powerNegotiation.ExpAMS.AmsElement[1].ObtainedPDMsgIndex);
                    }

                    if (DUT_Accept != null && RetMsg != null)
                    {
                        // A separate Informational result collects the timer outcome, so only a
                        // non-Passed status records an error and ValidationResult itself is not
                        // changed here.
                        PDTestResult result = new PDTestResult(TestValidationPriority.Informational);
                        m_ObjValHelper.ValidatetSrcTransReqTimer(result,msgList, DUT_Accept, RetMsg);
                        if (result.TestResult != TestResult.Passed)
                        {
                            Err_noPS_RDY.AddMessageInd(powerNegotiation.ExpAMS.AmsElement[3].ObtainedPDMsgIndex);                            
                            Err_noPS_RDY.AddErrorDescription($"tSrcTransReq timer fails. AMS Ind: {powerNegotiation.AmsIndex}");
                        }
                    }
                }
                else
                {
                    // With fewer than four elements, only a description is added, without a packet
                    // index. Assertion_3 is decided by the index count, so this alone does not
                    // fail it. An expected Reject suppresses even the description.
                    if (!IsRejExp)
                    {
                        Err_noPS_RDY.AddErrorDescription($"DUT's PS_RDY is missing. AMS Ind: {powerNegotiation.AmsIndex}");                        
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Must run after Validate. If every error element is empty, all four assertions pass.
        /// Otherwise each assertion is set from its own elements. Packet indices and descriptions
        /// are then copied into the results.
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try {
                // Finds the first Request-field element that has a packet index, or null if none
                // does.
                PD_Error_Element ReqErr = ReqPDOErr.Find(x => x.MsgInd.Count > 0);
                if (sinkInit.MsgInd.Count == 0 && InNonInterruptible.MsgInd.Count == 0 &&
                    Err_noAcc.MsgInd.Count == 0 && Err_noPS_RDY.MsgInd.Count == 0 &&
                    TstrResentReq.MsgInd.Count == 0 && ReqErr == null)
                {
                    Assertion_1.UpdateTestResult(TestResult.Passed);
                    Assertion_2.UpdateTestResult(TestResult.Passed);
                    Assertion_3.UpdateTestResult(TestResult.Passed);
                    Assertion_4.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    
                    // Assertion_1 is set twice, first from sinkInit and then from
                    // InNonInterruptible. How the second call combines with a Failed from the
                    // first depends on UpdateTestResult.
                    if (sinkInit.MsgInd.Count > 0) Assertion_1.UpdateTestResult(TestResult.Failed);
                    else Assertion_1.UpdateTestResult(TestResult.Passed);

                    if (InNonInterruptible.MsgInd.Count > 0) Assertion_1.UpdateTestResult(TestResult.Failed);
                    else Assertion_1.UpdateTestResult(TestResult.Passed);

                    if (Err_noAcc.MsgInd.Count > 0) Assertion_2.UpdateTestResult(TestResult.Failed);
                    else Assertion_2.UpdateTestResult(TestResult.Passed);

                    if (Err_noPS_RDY.MsgInd.Count > 0) Assertion_3.UpdateTestResult(TestResult.Failed);
                    else Assertion_3.UpdateTestResult(TestResult.Passed);

                    if (TstrResentReq.MsgInd.Count > 0) Assertion_4.UpdateTestResult(TestResult.Failed);
                    else Assertion_4.UpdateTestResult(TestResult.Passed);

                    // Request-field errors lower only the overall result to Warning. No assertion
                    // is failed for them.
                    if (ReqErr != null) ValidationResult.UpdateTestResult(TestResult.Warning);


                }

                // The mapping runs whether or not errors were found, so each result gets the
                // packets and descriptions of its elements.
                MapPDPacketandErrorDescToTestResult(Assertion_1, sinkInit);
                MapPDPacketandErrorDescToTestResult(Assertion_1, InNonInterruptible);
                MapPDPacketandErrorDescToTestResult(Assertion_2, Err_noAcc);
                MapPDPacketandErrorDescToTestResult(Assertion_3, Err_noPS_RDY);
                MapPDPacketandErrorDescToTestResult(Assertion_4, TstrResentReq);
                MapPDPacketandErrorDescToTestResult(ValidationResult, ReqPDOErr);

            }catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Registers the error elements with this procedure's list and attaches the four assertions
        /// under ValidationResult. Both objects must already exist from InitTestRes.
        /// </summary>
        public override void AddTesttoMain()
        {            
            try
            {
                ObjErrResults_EleLst.AddCommChkElement(sinkInit);
                ObjErrResults_EleLst.AddCommChkElement(InNonInterruptible);
                ObjErrResults_EleLst.AddCommChkElement(Err_noAcc);
                ObjErrResults_EleLst.AddCommChkElement(Err_noPS_RDY);                
                ObjErrResults_EleLst.AddCommChkElement(ReqPDOErr);
                ObjErrResults_EleLst.AddCommChkElement(TstrResentReq);

                ValidationResult.AddTest(Assertion_1);
                ValidationResult.AddTest(Assertion_2);
                ValidationResult.AddTest(Assertion_3);
                ValidationResult.AddTest(Assertion_4);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
