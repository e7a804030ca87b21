/*
 * Grades captured USB PD traffic from a test iteration against expected atomic message sequences
 * (AMS), and writes verdicts and descriptions into a PDTestResult. Each validator locates an AMS
 * through GetDesiredAMS, GetNextAvailableAms or FindAMSForCheckID and checks that it completed. It
 * then resolves the AMS's expected elements to captured PDMessages, mostly through the port A
 * streamer, and checks each message's type, sender, SOP or timing. UpdateVifData folds three VIF
 * fields into one Status that the structured VDM checks branch on. Every method wraps its body in
 * a try/catch that logs the exception, so a failure part way through keeps whatever result was
 * already recorded.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using System.Reflection;
using NorveVo;
using NorveVo.AMS_validation;
using TestCaseHelper;

using AMSName = NorveVo.AMS_validation.AMSName;
using USB_PDModule;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Checks that the iteration's completed Explicit_Contract_Negotiation AMS on SOP begins
        /// with Source_Capabilities, Request, GoodCRC and Accept, in that order, using its first
        /// four expected elements. Each match records passed and moves to the next element, and the
        /// first mismatch ends the walk. A failure text cites the index of the last message that
        /// did match, because the missing message itself may be null. currentAMS is returned so the
        /// caller can continue from the same sequence.
        /// </summary>
        public void Validate_UUT_PDC_Check(PDTestResult retTestRes, CurrentIterationDetails objCurrentIterationDetail, out AtomicMessageSequence currentAMS)
        {
            // Set first, so the caller sees null when no AMS is found or when an exception is
            // thrown before the assignment.
            currentAMS = null;
            try
            {
               
                // Walks the expected element positions 0, 1, 2 and 3 in order, one step for each
                // message that matches.
                int curExpAMSIndex = 0;


                GetDesiredAMS_Param pram = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Explicit_Contract_Negotiation, SOP_TYPE.SOP, false, false, false);

                // A null result is reported below as an unsuccessful contract, with no packet
                // mapped.
                currentAMS = GetDesiredAMS(pram, false, 0, AMSStatus.COMPLETED, false);

           
                if (currentAMS != null)
                {
                    // FirstObtainedPDMsgIndex maps the expected element to its position in the
                    // iteration's msgList.
                    int actIndex = currentAMS.ExpAMS.AmsElement[curExpAMSIndex].FirstObtainedPDMsgIndex;
                    PDMessage pdMsg = objCurrentIterationDetail.msgList[actIndex];
                    if (pdMsg != null && pdMsg.msgType == MsgType.Source_Capabilities)
                    {
                        retTestRes.UpdateTestResult(TestResult.passed);
                        ++curExpAMSIndex;
                        // Source_Capabilities matched, so the next expected element must be the
                        // Request.
                        actIndex = currentAMS.ExpAMS.AmsElement[curExpAMSIndex].FirstObtainedPDMsgIndex;
                        PDMessage requestMsg = objCurrentIterationDetail.msgList[actIndex];
                        if (requestMsg != null && requestMsg.msgType == MsgType.Request)
                        {
                            retTestRes.UpdateTestResult(TestResult.passed);
                            ++curExpAMSIndex;
                            actIndex = currentAMS.ExpAMS.AmsElement[curExpAMSIndex].FirstObtainedPDMsgIndex;
                            PDMessage goodCrcMsg = objCurrentIterationDetail.msgList[actIndex];
                            if (goodCrcMsg != null && goodCrcMsg.msgType == MsgType.GoodCRC)
                            {
                                retTestRes.UpdateTestResult(TestResult.passed);
                                ++curExpAMSIndex;
                                actIndex = currentAMS.ExpAMS.AmsElement[curExpAMSIndex].FirstObtainedPDMsgIndex;
                                PDMessage acceptMsg = objCurrentIterationDetail.msgList[actIndex];
                                if (acceptMsg != null && acceptMsg.msgType == MsgType.Accept)
                                {
                                    retTestRes.UpdateTestResult(TestResult.passed);
                                    retTestRes.UpdateTestDesc("PD contract is established and the sequence has been followed as per CTS requirements", -1);
                                    retTestRes.MapPacketDetails(acceptMsg);
                                }
                                else
                                {
                                    retTestRes.UpdateTestResult(TestResult.failed);
                                    // Cites the GoodCRC's index, because acceptMsg may be null
                                    // here.
                                    retTestRes.UpdateTestDesc(string.Format("UUT failed to send {0} mesaage at packet index{1}", MsgType.Accept.DeclaredName(), goodCrcMsg.ActualGlobalIndex), -1);
                                    retTestRes.MapPacketDetails(goodCrcMsg);
                                }
                            }
                            else
                            {
                                retTestRes.UpdateTestResult(TestResult.failed);
                                retTestRes.UpdateTestDesc(string.Format("UUT failed to send {0} mesaage at packet index{1}", MsgType.GoodCRC.DeclaredName(), requestMsg.ActualGlobalIndex), -1);
                                retTestRes.MapPacketDetails(requestMsg);
                            }
                        }
                        else
                        {
                            // The Request comes from the tester, so its absence makes the result
                            // incomplete rather than a UUT failure.
                            retTestRes.UpdateTestResult(TestResult.incomplete);
                            retTestRes.UpdateTestDesc(string.Format("Tester failed to send {0} mesaage at packet index{1}", MsgType.Request.DeclaredName(), pdMsg.ActualGlobalIndex), -1);
                            retTestRes.MapPacketDetails(pdMsg);
                        }
                    }
                    else
                    {
                        // pdMsg may be null at this point, so no packet is mapped.
                        retTestRes.UpdateTestResult(TestResult.failed);
                        retTestRes.UpdateTestDesc(string.Format("UUT failed to send {0} mesaage.", MsgType.Source_Capabilities.DeclaredName()), -1);
                    }
                }
                else
                {
                    retTestRes.UpdateTestResult(TestResult.failed);
                    retTestRes.UpdateTestDesc("PD contract is not successfull", -1);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Looks for the first ExitMode AMS after the Enter Mode response's global index and
        /// returns true only when it completed and its element 1 is an ACK sent by the UUT on the
        /// requested SOP. It writes descriptions but never calls UpdateTestResult, so the caller
        /// decides the verdict from the returned bool.
        /// </summary>
        public bool ValidateVDMExitMode(PDTestResult objTestCase, PDMessage respMsg_Enter_Mode, SOP_TYPE sopType = SOP_TYPE.SOP)
        {
            bool isExitModeAcked = false;
            try
            {
                // Searching from the Enter Mode response's index keeps an earlier Exit Mode
                // exchange from being picked.
                AtomicMessageSequence amsExitMode = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetNextAvailableAms(AMSName.ExitMode, respMsg_Enter_Mode.ActualGlobalIndex);
                if (amsExitMode != null && amsExitMode.m_AMSName == AMSName.ExitMode && amsExitMode.AMSCompletionStatus == AMSStatus.COMPLETED)
                {
                    // Element 1 is the message checked as the UUT's reply. The index is -1 when
                    // the AMS has only one expected element.
                    int index_PdMsg = (amsExitMode.ExpAMS.AmsElement.Count > 1) ? amsExitMode.ExpAMS.AmsElement[1].ObtainedPDMsgIndex : -1;
                    PDMessage msg_SentData = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index_PdMsg);
                    // All four conditions must hold. A tester message, a NAK or BUSY, or a reply
                    // on another SOP type all fall to the failure text.
                    if (msg_SentData != null && msg_SentData.vdmCmdType == VDM_CMD_Type.ACK && !msg_SentData.IsTesterMsg && msg_SentData.sopType == sopType)
                    {
                        objTestCase.UpdateTestDesc(string.Format("{0} sent {1} {2} for Exit Mode at protocol index {3}.", OriginType.UUT.DeclaredName(), msg_SentData.vdmCmd.DeclaredName(), msg_SentData.vdmCmdType.DeclaredName(), msg_SentData.ActualGlobalIndex), -1);
                        isExitModeAcked = true;
                    }
                    else
                    {
                        objTestCase.UpdateTestDesc(string.Format("{0} failed to sent {1} for Exit Mode at AMS index {2}.", OriginType.UUT.DeclaredName(), VDM_CMD_Type.ACK.DeclaredName(), amsExitMode.AmsIndex), -1);
                    }
                }
                else
                {
                    // Also reached when amsExitMode is null, which is passed through unchanged.
                    UpdateInComplete_Seq(objTestCase, amsExitMode);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return isExitModeAcked;
        }

        /// <summary>
        /// Reads the Discover_ufp, Discover_dfp and Attempts_Discover VIF port elements into the
        /// ref arguments, so callers can both branch on and report them. It returns a single folded
        /// Status. The status starts as Unknown, so an exception while reading returns Unknown, and
        /// any ref values written before the throw stay updated.
        /// </summary>
        public Status? UpdateVifData(ref Status? is_Discover_ufp_val, ref Status? is_Discover_Dfp_Val, ref Status? is_Attempts_Discover_Val)
        {
            Status? status = Status.Unknown;
            try
            {
                is_Discover_ufp_val = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Discover_ufp);
                is_Discover_Dfp_Val = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Discover_dfp);
                is_Attempts_Discover_Val = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Attempts_Discover);
                if ((is_Discover_ufp_val == Status.Unknown || is_Discover_Dfp_Val == Status.Unknown) || (is_Attempts_Discover_Val == Status.Unknown))
                {
                    status = Status.Unknown;
                }
                // If any one field is Supported, this branch wins and overrides the Unknown set
                // just above. Otherwise an Unknown field keeps the result Unknown, and every other
                // case, including null fields, ends as Unsupported. So Unknown is returned when no
                // field is Supported and one is Unknown, or when reading the VIF throws.
                if ((is_Attempts_Discover_Val == Status.Supported || is_Discover_Dfp_Val == Status.Supported) || is_Discover_ufp_val == Status.Supported)
                {
                    status = Status.Supported;
                }
                else if ((is_Attempts_Discover_Val == Status.Unsupported && is_Discover_ufp_val == Status.Unsupported && is_Discover_Dfp_Val == Status.Unsupported))
                {
                    status = Status.Unsupported;
                }
                else
                {
                    // Worked case: ufp Unsupported, dfp Unknown and attempts null give Unknown.
                    // ufp Unsupported, dfp Unsupported and attempts null give Unsupported.
                    status = (is_Discover_ufp_val == Status.Unknown || is_Discover_Dfp_Val == Status.Unknown || is_Attempts_Discover_Val == Status.Unknown) ? Status.Unknown : Status.Unsupported;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(string.Format("{0} Exception: {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }

        /// <summary>
        /// Finds the Attention AMS for checkID and requires the tester to have sent the Attention
        /// VDM as element 0 of a completed sequence. Only then is the UUT's reaction graded by
        /// ValidateAttentionResponsesMessage. A missing AMS or a wrong first message is incomplete,
        /// and an unfinished AMS goes to UpdateInComplete_Seq. supportsStructured_VDMs is passed
        /// through untouched.
        /// </summary>
        public void ValidateAttentionMsg(CurrentIterationDetails objCurrentIterationData, PDTestResult objTestCaseResult, Status? supportsStructured_VDMs, int checkID)
        {
            try
            {
                AtomicMessageSequence amsCurrent;

                int actIndex, expAMSIDx;
                amsCurrent = FindAMSForCheckID(objTestCaseResult, checkID, objCurrentIterationData, out actIndex, out expAMSIDx, AMSName.Attention);

                if (amsCurrent == null)
                {
                    objTestCaseResult.UpdateTestResult(TestResult.incomplete);
                    objTestCaseResult.UpdateTestDesc(string.Format("{0} failed to initiate Attention", OriginType.CTS.DeclaredName()), -1);
                    return;
                }

                if (amsCurrent.AMSCompletionStatus == AMSStatus.COMPLETED)
                {
                    // Element 0 is the tester's Attention. The index is -1 when the AMS has no
                    // elements.
                    int PdMsgIndex = (amsCurrent.ExpAMS.AmsElement.Count > 0) ? amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex : -1;
                    PDMessage msg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(PdMsgIndex);
                    if (msg != null && msg.vdmCmd == VDM_CMD.Attention && msg.IsTesterMsg)
                    {
                        objTestCaseResult.MapPacketDetails(msg);
                        ValidateAttentionResponsesMessage(objTestCaseResult, objCurrentIterationData.msgList, msg, amsCurrent, supportsStructured_VDMs);
                    }
                    else
                    {
                        objTestCaseResult.UpdateTestResult(TestResult.incomplete);
                        objTestCaseResult.UpdateTestDesc(string.Format("{0} failed to initiate {1} message.", OriginType.CTS.DeclaredName(), VDM_CMD.Attention.DeclaredName()), -1);
                    }
                }
                else
                {
                    UpdateInComplete_Seq(objTestCaseResult, amsCurrent);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Grades whether and how fast the UUT answered the tester's Attention, based on the VIF's
        /// Supports Structured VDMs status. A response is any non-tester message at element 1. With
        /// Supported, a response must start within tCTSSenderResponse max after the GoodCRC that
        /// acknowledged the Attention, and no response also passes. With Unsupported, both outcomes
        /// pass. Any other status fails.
        /// </summary>
        void ValidateAttentionResponsesMessage(PDTestResult objTestCaseResult, List<PDMessage> msgList, PDMessage initialMessage, AtomicMessageSequence amsCurrent, Status? supportsStructured_VDMs)
        {
            try
            {

                int index_PdMsg = (amsCurrent.ExpAMS.AmsElement.Count > 1) ? amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex : -1;
                PDMessage msg_SentData = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index_PdMsg);
                // Only the sender is checked. Any UUT message at element 1 counts as a response,
                // whatever its type.
                bool respondTo_Attention = msg_SentData != null && !msg_SentData.IsTesterMsg;

                // A null status yields a null name through the null-conditional, which
                // string.Format prints as empty brackets.
                string sVDM_Val = string.Format("Supports Structured VDMs = [{0}]", supportsStructured_VDMs?.DeclaredName());
                switch (supportsStructured_VDMs)
                {
                    case Status.Supported:
                        if (respondTo_Attention)
                        {
                            objTestCaseResult.MapPacketDetails(msg_SentData);

                            // Finds the GoodCRC that acknowledged the initial Attention. Both out
                            // values are discarded. When it returns null, only the packet has been
                            // mapped, and no verdict or description is written.
                            PDMessage goodCRC_Res = PDStateMachine.VerifyGoodCRCresponse(msgList, initialMessage.msgType, initialMessage.ActualGlobalIndex, initialMessage.IsTesterMsg, out _, out _);
                            if (goodCRC_Res != null)
                            {
                                // The interval is measured in seconds, from the end of the GoodCRC
                                // to the start of the response. For example, a stop at 1.0100 s
                                // and a start at 1.0123 s give 0.0023 s.
                                double lapsedTime_sec = msg_SentData.dStartTime - goodCRC_Res.dStopTime;
                                // Values are rounded to 5 decimals in seconds and then scaled by
                                // Thousand for millisecond display. For example, 0.00234567 s
                                // becomes 0.00235 before scaling.
                                objTestCaseResult.UpdateTestDesc(string.Format("Detected response message from {0} .tCtsSenderResponse max : [{1}ms] and obtained [{2}ms].", OriginType.UUT.DeclaredName(), PDSpecLimits.tCTSSenderResponse_Max_Sec * PDSpecLimits.Thousand, Math.Round(lapsedTime_sec, 5) * PDSpecLimits.Thousand) +
                                                                 string.Format("{0} at protocol index {1}.", sVDM_Val, msg_SentData.ActualGlobalIndex), -1);
                                // Compares the unrounded seconds with the limit. An interval
                                // exactly equal to the maximum passes.
                                objTestCaseResult.UpdateTestResult(lapsedTime_sec <= PDSpecLimits.tCTSSenderResponse_Max_Sec ? TestResult.passed : TestResult.failed);
                            }
                        }
                        else
                        {
                            objTestCaseResult.MapPacketDetails(initialMessage);
                            objTestCaseResult.UpdateTestResult(TestResult.passed);
                            objTestCaseResult.UpdateTestDesc(string.Format("{0} did not respond to {1} message and {2} at protocol index {3}.", OriginType.UUT.DeclaredName(), VDM_CMD.Attention.DeclaredName(), sVDM_Val, initialMessage.ActualGlobalIndex), -1);
                        }
                        break;
                    case Status.Unsupported:
                        objTestCaseResult.MapPacketDetails(respondTo_Attention ? msg_SentData : initialMessage);
                        objTestCaseResult.UpdateTestResult(TestResult.passed);
                        objTestCaseResult.UpdateTestDesc(respondTo_Attention ?
                            string.Format("{0} responded to the {1} message. ", OriginType.UUT.DeclaredName(), VDM_CMD.Attention.DeclaredName()) + string.Format("{0} at protocol index {1}.", sVDM_Val, msg_SentData.ActualGlobalIndex) :
                            string.Format("{0} did not respond to the {1} message. ", OriginType.UUT.DeclaredName(), VDM_CMD.Attention.DeclaredName()) + string.Format("{0} at protocol index {1}.", sVDM_Val, initialMessage.ActualGlobalIndex), -1);
                        break;

                    // Covers Unknown, null and any other Status value.
                    default:
                        objTestCaseResult.MapPacketDetails(initialMessage);
                        objTestCaseResult.UpdateTestResult(TestResult.failed);
                        objTestCaseResult.UpdateTestDesc("Supports Structured VDMs VIF fields are missing. Verify the VIF and confirm the failure.", -1);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Grades a response interval against the sender response window for the given spec
        /// revision. The limits arrive in seconds and are scaled by Thousand before the comparison,
        /// so diffSendRespTime must already be in milliseconds. Both bounds are strict, so an
        /// interval exactly equal to either limit fails.
        /// </summary>
        public void TimerValidationOfHardResetMessage(PDTestResult valAssertionTestResult, PDMessage hardResetPdMsg, double diffSendRespTime, PD_Spec_Revision specRev)
        {
            try
            {
                // Both start at 0.0 because they are passed by ref. If they stayed 0.0, the range
                // check below could never pass.
                double tSenderResponseTimer_Min_SPRev_Sec = 0.0;
                double tSenderResponseTimer_Max_SPRev_Sec = 0.0;

                GetSenderResponseMinAndMaxLimit(specRev, ref tSenderResponseTimer_Min_SPRev_Sec, ref tSenderResponseTimer_Max_SPRev_Sec);

                tSenderResponseTimer_Max_SPRev_Sec = tSenderResponseTimer_Max_SPRev_Sec * PDSpecLimits.Thousand;
                tSenderResponseTimer_Min_SPRev_Sec = tSenderResponseTimer_Min_SPRev_Sec * PDSpecLimits.Thousand;

                // Strict on both sides: a value in the open interval between min and max passes,
                // and anything else, including either bound, fails.
                if (diffSendRespTime > tSenderResponseTimer_Min_SPRev_Sec && diffSendRespTime < tSenderResponseTimer_Max_SPRev_Sec)
                {
                    valAssertionTestResult.UpdateTestDesc(string.Format("{0} responded with {1} within {2}~{3}ms.Obtained interval is {4}ms at protocol index #{5}.",OriginType.UUT.DeclaredName(), hardResetPdMsg.msgType.DeclaredName(), tSenderResponseTimer_Min_SPRev_Sec, tSenderResponseTimer_Max_SPRev_Sec, Math.Round(diffSendRespTime, 4), hardResetPdMsg.ActualGlobalIndex), -1);
                    valAssertionTestResult.UpdateTestResult(TestResult.passed);
                }
                else
                {
                    valAssertionTestResult.UpdateTestDesc(string.Format("{0} failed to respond {1} within {2}~{3}ms.Obtained interval is {4}ms at protocol index #{5}",OriginType.UUT.DeclaredName(), hardResetPdMsg.msgType.DeclaredName(), tSenderResponseTimer_Min_SPRev_Sec, tSenderResponseTimer_Max_SPRev_Sec, Math.Round(diffSendRespTime, 4), hardResetPdMsg.ActualGlobalIndex), -1);
                    valAssertionTestResult.UpdateTestResult(TestResult.failed);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks the UUT's reply to the tester's Discover Identity REQ. checkID 1 selects the
        /// first result object, and any other value selects the second. An Unknown VIF status fails
        /// at once. When the AMS is complete and the REQ is present, the reply at element 1 goes to
        /// ValidateStructuredVDMResponse, and only a valid VDM reply goes on to ValidateVDMVersion.
        /// The selected result object is returned in every path.
        /// </summary>
        public PDTestResult ValidateStructuredVDM_RevisionFwVal(PDTestResult s1DiscoverIDResponse, PDTestResult st2RevisionCheck, PD_Spec_Revision rev, CurrentIterationDetails objCurrentIterationDetail, int checkID)
        {
            PDTestResult objTestResult = (checkID == 1) ? s1DiscoverIDResponse : st2RevisionCheck;

            // The initial values only satisfy the ref parameters; UpdateVifData overwrites them.
            Status? _isDiscoverUfpVal = Status.Unknown, _isDiscoverDfpVal = Status.Unknown, _isAttemptsDiscoverVal = Status.Unknown;

            try
            {
                Status? supportsStructured_VDMs = UpdateVifData(ref _isDiscoverUfpVal, ref _isDiscoverDfpVal, ref _isAttemptsDiscoverVal);

                // Given how UpdateVifData folds its result, Unknown arrives here when no field is
                // Supported and one is Unknown, or when the VIF read threw.
                if (supportsStructured_VDMs == Status.Unknown)
                {
                    objTestResult.UpdateTestResult(TestResult.failed);
                    objTestResult.UpdateTestDesc("Supports Structured VDMs VIF fields are missing. Verify the VIF and confirm the failure.", -1);
                    return objTestResult;
                }

                AtomicMessageSequence amsCurrent = null;

                // actIndex and expAMSIDx are filled by FindAMSForCheckID but not used afterwards.
                int actIndex, expAMSIDx; amsCurrent = FindAMSForCheckID(objTestResult, checkID, objCurrentIterationDetail, out actIndex, out expAMSIDx, AMSName.DiscoverIdentity);

                if (amsCurrent == null)
                {
                    objTestResult.UpdateTestResult(TestResult.incomplete);
                    objTestResult.UpdateTestDesc(string.Format("{0} failed to initiate {1}.", OriginType.CTS.DeclaredName(), AMSName.DiscoverIdentity.DeclaredName()), -1);
                }
                else
                {

                    if (amsCurrent.AMSCompletionStatus == AMSStatus.COMPLETED)
                    {
                        // Describes the expected tester message, a Discover_Identity REQ on SOP,
                        // which is checked at element 0.
                        ValidateMsgSeq _valMsgRes_ = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.REQ, true, 0, SOP_TYPE.SOP, 0);
                        int respMsgIndex = 0; PDMessage respMsg;
                        // When the check returns false, this method writes nothing further to the
                        // result.
                        bool flag = IsAMSElementPresentCheck(amsCurrent, respMsgIndex, objTestResult, _valMsgRes_, out respMsg);

                        if (flag)
                        {
                            // respMsg holds the element 0 message checked against the expected
                            // REQ, so null here means the tester never sent it.
                            if (respMsg == null)
                            {
                                objTestResult.UpdateTestResult(TestResult.incomplete);
                                objTestResult.UpdateTestDesc(string.Format("{0} failed to initiate {1} {2} {3} message.", OriginType.CTS.DeclaredName(), MsgType.VDM.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName(), VDM_CMD_Type.REQ.DeclaredName()), -1);
                            }
                            else
                            {
                                // Element 1 is the UUT's reply. The index is -1 when the AMS has
                                // only one element.
                                int index_PdMsg = (amsCurrent.ExpAMS.AmsElement.Count > 1) ? amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex : -1;
                                PDMessage msg_SentData = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index_PdMsg);

                                if (msg_SentData != null)
                                {
                                    bool isTargetResponse = ValidateStructuredVDMResponse(objTestResult, rev, msg_SentData, supportsStructured_VDMs, _isDiscoverUfpVal, _isDiscoverDfpVal, _isAttemptsDiscoverVal);

                                    if (isTargetResponse)
                                    {
                                        ValidateVDMVersion(objTestResult, msg_SentData, respMsg, rev, checkID);
                                    }
                                }
                                else
                                {
                                    // Silence passes only when structured VDMs are Unsupported and
                                    // the revision is PD 2.0. For example, Unsupported with
                                    // revision 3.0 fails.
                                    objTestResult.UpdateTestResult(supportsStructured_VDMs == Status.Unsupported && rev == PD_Spec_Revision._20 ? TestResult.passed : TestResult.failed);
                                    string txtData = supportsStructured_VDMs == Status.Unsupported && rev == PD_Spec_Revision._20 ?
                                       string.Format("{0} ignored {1} {2} {3} {4} message in {5} Mode at protocol index {6} and Supports_Structured_VDMs is {7}.", OriginType.UUT.DeclaredName(), OriginType.CTS.DeclaredName(), MsgType.VDM.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName(), VDM_CMD_Type.REQ.DeclaredName(), rev.DeclaredName(), respMsg.ActualGlobalIndex, supportsStructured_VDMs?.DeclaredName()) :
                                       string.Format("{0} failed to respond to {1} {2} {3} message in {4} Mode at protocol index {5} and Supports_Structured_VDMs is {6}.", OriginType.UUT.DeclaredName(), MsgType.VDM.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName(), VDM_CMD_Type.REQ.DeclaredName(), rev.DeclaredName(), respMsg.ActualGlobalIndex, supportsStructured_VDMs?.DeclaredName());
                                    objTestResult.UpdateTestDesc(txtData, -1);
                                }
                            }
                        }
                    }
                    else
                    {
                        UpdateInComplete_Seq(objTestResult, amsCurrent);
                        // Sets undefined after UpdateInComplete_Seq has written its description
                        // for the unfinished sequence.
                        objTestResult.UpdateTestResult(TestResult.undefined);
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return objTestResult;
        }

        /// <summary>
        /// Classifies the UUT's reply to Discover Identity. A VDM passes when its command type is
        /// ACK, NAK or BUSY. Not_Supported passes only with Unsupported VIF status in PD 3.0. Every
        /// other message type fails. The return value is true only for the passing VDM case, so a
        /// passing Not_Supported still returns false and the caller skips the version check.
        /// </summary>
        public bool ValidateStructuredVDMResponse(PDTestResult objTestResult, PD_Spec_Revision rev, PDMessage resMsg, Status? isSupportedVDM, Status? _isDiscoverUfpVal, Status? _isDiscoverDfpVal, Status? _isAttemptsDiscoverVal)
        {
            bool isValidResponse = false;
            try
            {
                switch (resMsg.msgType)
                {
                    case MsgType.VDM:
                        {
                            // IgnoreList is shared class state. This entry records the reply's
                            // global index against DiscoverIdentity. It is added before the
                            // command type is judged, so it is added for failing VDM replies too.
                            ComValIgnMod A2_ComValIgnMod = new ComValIgnMod(resMsg.ActualGlobalIndex, false, CommonValTypeEn.Unknown, false, null, false, AMSName.DiscoverIdentity, MsgType.Unknown, VDM_CMD.Unknown, VDM_CMD_Type.Unknown);
                            IgnoreList.Add(A2_ComValIgnMod);
                            isValidResponse = resMsg.vdmCmdType == VDM_CMD_Type.ACK || resMsg.vdmCmdType == VDM_CMD_Type.NAK || resMsg.vdmCmdType == VDM_CMD_Type.BUSY;
                            objTestResult.UpdateTestResult(isValidResponse ? TestResult.passed : TestResult.failed);
                            objTestResult.UpdateTestDesc(string.Format("{0} responded with {1} {2} at protocol index {3}.", OriginType.UUT.DeclaredName(), resMsg.vdmCmd.DeclaredName(), resMsg.vdmCmdType.DeclaredName(), resMsg.ActualGlobalIndex), -1);
                            break;
                        }
                    case MsgType.Not_Suported:
                        {
                            if (isSupportedVDM == Status.Unsupported)
                            {
                                // With Unsupported VIF status, Not_Supported is accepted in PD 3.0
                                // mode and fails in any other revision.
                                objTestResult.UpdateTestResult(rev == PD_Spec_Revision._30 ? TestResult.passed : TestResult.failed);
                                objTestResult.UpdateTestDesc(string.Format("{0} responded with {1} message at protocol index {2} in {3} Mode.", OriginType.UUT.DeclaredName(), MsgType.Not_Suported.DeclaredName(), resMsg.ActualGlobalIndex, rev.DeclaredName()), -1);
                            }
                            else
                            {
                                // The caller has already returned on Unknown, so this branch
                                // mainly sees Supported. The text lists all three VIF fields to
                                // show the conflict.
                                objTestResult.UpdateTestResult(TestResult.failed);
                                objTestResult.UpdateTestDesc(string.Format("{0} responded with {1} at protocol index {2}, ", OriginType.UUT.DeclaredName(), resMsg.msgType.DeclaredName(), resMsg.ActualGlobalIndex) +
                                                               string.Format("but {0} is {1}, {2} is {3} and {4} is {5}.", USB_PD_Module_C2_Enums.Discover_ufp.DeclaredName(),_isDiscoverUfpVal?.DeclaredName(), USB_PD_Module_C2_Enums.Attempts_Discover.DeclaredName(),_isAttemptsDiscoverVal?.DeclaredName(), USB_PD_Module_C2_Enums.Discover_dfp.DeclaredName(), _isDiscoverDfpVal?.DeclaredName()), -1);
                            }
                            break;
                        }
                    // Any other message type, including a non-VDM data or control reply, fails and
                    // returns false.
                    default:
                        {
                            objTestResult.UpdateTestResult(TestResult.failed);
                            objTestResult.UpdateTestDesc(string.Format("{0} responded with {1} at protocol index {2}.", OriginType.UUT.DeclaredName(), resMsg.msgType.DeclaredName(), resMsg.ActualGlobalIndex), -1);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return isValidResponse;
        }
    }
}
