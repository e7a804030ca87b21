/*
 * Validation helpers for a USB Power Delivery test module. They inspect a captured message trace
 * and record verdicts on test-result objects. Methods find atomic message sequences, such as power
 * negotiation or Discover SVIDs, through GetDesiredAMS and Validate_Alt_Mode_Sequence. They then
 * walk the expected elements of a sequence in order and use each element's GoodCRC index to fetch
 * the acknowledging packet from the port A message list. Timing checks turn VBUS voltage crossings
 * in the real-time data into times and compare the gaps with spec limits through ValidateTimeDiff.
 * Each method catches and logs its own exceptions and returns false rather than letting them
 * escape.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using USB_PDModule.DisplayPortTests;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// To get BrivatraPD framework object value
        /// </summary>
        DataStreamService m_StrmServ;
        public Rev3Helper objHelper;
        public bool IsOffLineValidation = false;
        public ConfiguredPacketDetails m_SupportedPDModes_Details;
        public SelvaDex.ReportHelpers.ReportGraph reportGraph;

        /// <summary>
        /// Sets the result first and then the description on the same result object. If
        /// TestResultObject or the details object is null, the exception is logged and nothing is
        /// updated.
        /// </summary>
        public void UpdateTestResult_with_Desc(TestCaseHelper.TestCaseDetails objTestCaseDetails, string desc, TestResult testResult)
        {
            try
            {
                objTestCaseDetails.TestResultObject.UpdateTestResult(testResult);
                objTestCaseDetails.TestResultObject.UpdateTestDesc(desc);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Returns the last group-timing assertion message at or after iPrevMsgInd, not the first,
        /// because the loop keeps overwriting retmsg. For example, with matches at 3 and 7 and
        /// iPrevMsgInd 2, the message at 7 is returned. It returns null if there is no match or if
        /// iPrevMsgInd is at or past the end of the list.
        /// </summary>
        public PDMessage GetGroupTimingMsg(PD_TesterCommCfg objTestComm, int iPrevMsgInd)
        {
            PDMessage retmsg = null;
            try
            {
                int pdmsgi = 0;

                // The assertion list is read again on every pass, so the bound tracks the list's
                // current count.
                for (int i = iPrevMsgInd; i < objTestComm.m_StrmSrv.GetAssertionMsgs.Count; i++)
                {
                    if (objTestComm.m_StrmSrv.GetAssertionMsgs[i].msgType == MsgType.AmsGroup_Timings)
                    {
                        retmsg = objTestComm.m_StrmSrv.GetAssertionMsgs[i];
                    }
                }
                

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }

            return retmsg;
        }

        /// <summary>
        /// Checks a power negotiation that the unit under test starts. The check walks
        /// Source_Capabilities, GoodCRC, Request and Accept in order and stops at the first element
        /// that is missing or has no recorded GoodCRC. Each failing step writes its own WARN or
        /// FAIL text. Only a full pass marks the result COMPLETE and returns true. pwrNegAms is
        /// always given the sequence that was found, even on failure, so callers can inspect it.
        /// </summary>
        public bool Initial_UUT_PDC_Check(TestCaseHelper.PDTestResult retTestRes, int iOccurance, int stAmsIndex, int spAmsIndex, out AtomicMessageSequence pwrNegAms)
        {
            bool rslt = false;
            pwrNegAms = null;
            try
            {
                //with MSG_COMPLETED_STATUS as in sequence but termination status as reject--> Expected
                GetDesiredAMS_Param objGetDesiredAMS_Param = new GetDesiredAMS_Param(stAmsIndex, spAmsIndex, AMSName.POWER_NEGOTIATION, SOP_TYPE.SOP, false, false, false);
                // The first search asks for a sequence with completed status. The second argument
                // is false here, and the tester-initiated variant passes true.
                pwrNegAms = GetDesiredAMS(objGetDesiredAMS_Param, false, iOccurance, AMSStatus.MSG_COMPLETE, false);
                // If no completed sequence is found, a second search is run with the last flag
                // set. Its result replaces pwrNegAms only when it is not null. A non-null but
                // incomplete first result is kept if the retry finds nothing.
                if (pwrNegAms == null || pwrNegAms.AMSCompletionStatus != AMSStatus.MSG_COMPLETE)
                {
                    AtomicMessageSequence pwrNegAMS_InComplete = GetDesiredAMS(objGetDesiredAMS_Param, false, iOccurance, AMSStatus.MSG_COMPLETE, true);
                    if (pwrNegAMS_InComplete != null)
                        pwrNegAms = pwrNegAMS_InComplete;
                }

                //to check UUT is power Negotiation initiator
                if (pwrNegAms != null && pwrNegAms.m_AMSName == AMSName.POWER_NEGOTIATION && pwrNegAms.BIsTesterInit != null && pwrNegAms.BIsTesterInit == false)
                {
                    // Element 0 is expected to be the Source_Capabilities message, with the flag
                    // set false. The GoodCRC check that follows uses true, so the flag alternates
                    // with the direction of each packet in the exchange.
                    ValidateMsgSeq objValUutDiscData = new ValidateMsgSeq(MsgType.SrcCapMsg, false, 0, SOP_TYPE.SOP,
                       0, MsgTypeSec.TCAV);
                    int iSeqInd = 0;
                    PDMessage uuutsrccpmsg = default(PDMessage);
                    // IsAMSElementPresentCheck reports on retTestRes itself when the element is
                    // absent, so this method writes nothing extra in that case.
                    rslt = IsAMSElementPresentCheck(pwrNegAms, iSeqInd, retTestRes, objValUutDiscData, out uuutsrccpmsg, false);

                    if (rslt)
                    {
                        // GoodCRCInd is an index into the port A total message list. A negative
                        // value means no acknowledgement was matched to this element.
                        int goodcrcind = pwrNegAms.ExpAMS.AmsElement[iSeqInd].GoodCRCInd;
                        if (goodcrcind < 0)
                        {
                            retTestRes.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2}. {3}{4}", TestResult.WARN.DeclaredName(), OriginType.CONS.DeclaredName(), MsgType.SNK_CAP.DeclaredName(), UsbPDHelper.PacketDesc, uuutsrccpmsg.ActualGlobalIndex), -1, false);
                            retTestRes.UpdateTestResult(TestResult.WARN);
                            rslt = false;
                        }
                        else
                        {
                            iSeqInd++;
                            ValidateMsgSeq objValtesGoodCRC_1 = new ValidateMsgSeq(MsgType.GoodCRC, true, 0, SOP_TYPE.SOP,
                                0, MsgTypeSec.TCAV);
                            PDMessage uutGoodCRC1;
                            rslt = IsAMSElementPresentCheck(pwrNegAms, iSeqInd, retTestRes, objValtesGoodCRC_1, out uutGoodCRC1, false);
                            if (rslt)
                            {
                                goodcrcind = pwrNegAms.ExpAMS.AmsElement[iSeqInd].GoodCRCInd;
                                if (goodcrcind < 0)
                                {
                                    retTestRes.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2}. {3}{4}", TestResult.FAIL.DeclaredName(), OriginType.PROV.DeclaredName(), MsgType.SNK_CAP.DeclaredName(), UsbPDHelper.PacketDesc, uutGoodCRC1.ActualGlobalIndex), -1, false);
                                    retTestRes.UpdateTestResult(TestResult.FAIL);
                                    rslt = false;
                                }
                                else
                                {
                                    // The GoodCRC that acknowledged element 1 is fetched here
                                    // because the receiver-response timing check below measures
                                    // from it to the Request.
                                    PDMessage provGoodCRC1 = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[goodcrcind];
                                    iSeqInd++;
                                    ValidateMsgSeq objValTesReq = new ValidateMsgSeq(MsgType.Request, false, 0, SOP_TYPE.SOP,
                                        0, MsgTypeSec.TCAV);
                                    PDMessage consreqmsg;
                                    rslt = IsAMSElementPresentCheck(pwrNegAms, iSeqInd, retTestRes, objValTesReq, out consreqmsg, false);

                                    if (rslt)
                                    {
                                        // From this point goodcrcind refers to the Request
                                        // element, so the packet fetched next is the GoodCRC for
                                        // the Request.
                                        goodcrcind = pwrNegAms.ExpAMS.AmsElement[iSeqInd].GoodCRCInd;
                                        if (goodcrcind < 0)
                                        {
                                            retTestRes.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2}. {3}{4}", TestResult.WARN.DeclaredName(), OriginType.CONS.DeclaredName(), MsgType.SNK_CAP.DeclaredName(), UsbPDHelper.PacketDesc, uutGoodCRC1.ActualGlobalIndex), -1, false);
                                            retTestRes.UpdateTestResult(TestResult.WARN);
                                            rslt = false;
                                        }
                                        else
                                        {
                                            // The response time is measured from the
                                            // acknowledgement of the previous message to the start
                                            // of the Request. It runs only after the Request's own
                                            // GoodCRC has been confirmed.
                                            T_ReceiverResponse_Validation(retTestRes, provGoodCRC1, consreqmsg);

                                            // consGoodCRC1 marks the start of the power-supply
                                            // transition window checked once the Accept is
                                            // acknowledged.
                                            PDMessage consGoodCRC1 = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[goodcrcind];
                                            iSeqInd++;
                                            ValidateMsgSeq objValTesAccept = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP,
                                                0, MsgTypeSec.TCAV);
                                            PDMessage prodaccptmsg;
                                            rslt = IsAMSElementPresentCheck(pwrNegAms, iSeqInd, retTestRes, objValTesAccept, out prodaccptmsg, false);
                                            if (rslt)
                                            {
                                                goodcrcind = pwrNegAms.ExpAMS.AmsElement[iSeqInd].GoodCRCInd;
                                                if (goodcrcind < 0)
                                                {
                                                    retTestRes.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2}. {3}{4}", TestResult.WARN.DeclaredName(), OriginType.CONS.DeclaredName(), MsgType.SNK_CAP.DeclaredName(), UsbPDHelper.PacketDesc, uutGoodCRC1.ActualGlobalIndex), -1, false);
                                                    retTestRes.UpdateTestResult(TestResult.WARN);
                                                    rslt = false;
                                                }
                                                else
                                                {
                                                    // The Accept's GoodCRC ends the transition window
                                                    // that starts at consGoodCRC1. The result is marked
                                                    // COMPLETE after the call, so any verdict the
                                                    // transition check records should be read with that
                                                    // later update in mind.
                                                    PDMessage prodAcceptGoodCRC = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[goodcrcind];
                                                    T_PSTransition_Validation(retTestRes, consGoodCRC1, prodAcceptGoodCRC);
                                                    retTestRes.UpdateTestResult(TestResult.COMPLETE);
                                                    retTestRes.UpdateTestDesc("Initial PD contract established");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // This branch is reached when no power negotiation was found, when the found
                    // sequence has another name, or when its initiator flag is null or true. A
                    // missing negotiation started by the unit is a FAIL.
                    retTestRes.UpdateTestDesc(string.Format("[{0}] {1} failed initiate {2} AMS", TestResult.FAIL.DeclaredName(), OriginType.PROV.DeclaredName(), AMSName.POWER_NEGOTIATION.DeclaredName()), -1, false);
                    retTestRes.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception ex)
            {
                rslt = false;
                LogExceptionIntoDebugLogger(ex);
            }
            return rslt;
        }

        /// <summary>
        /// Mirror of Initial_UUT_PDC_Check for a negotiation started by the tester. Every expected
        /// element's flag is inverted, and the search passes true instead of false. No power-supply
        /// transition is measured. The only timing check is the VDM receiver response between the
        /// Source_Capabilities and its GoodCRC.
        /// </summary>
        public bool Initial_Tester_PDC_Check(TestCaseHelper.PDTestResult retTestRes, int iOccurance, int stAmsIndex, int spAmsIndex, out AtomicMessageSequence pwrNegAms)
        {
            bool rslt = false;
            pwrNegAms = null;
            try
            {
                //with MSG_COMPLETED_STATUS as in sequence but termination status as reject--> Expected
                GetDesiredAMS_Param objGetDesiredAMS_Param = new GetDesiredAMS_Param(stAmsIndex, spAmsIndex, AMSName.POWER_NEGOTIATION, SOP_TYPE.SOP, false, false, false);
                // The retry on the next lines works the same way as in the unit-initiated check.
                // An incomplete sequence is used only when the completed-status search returns
                // null or an incomplete result.
                pwrNegAms = GetDesiredAMS(objGetDesiredAMS_Param, true, iOccurance, AMSStatus.MSG_COMPLETE, false);
                if (pwrNegAms == null || pwrNegAms.AMSCompletionStatus != AMSStatus.MSG_COMPLETE)
                {
                    AtomicMessageSequence pwrNegAMS_InComplete = GetDesiredAMS(objGetDesiredAMS_Param, true, iOccurance, AMSStatus.MSG_COMPLETE, true);
                    if (pwrNegAMS_InComplete != null)
                        pwrNegAms = pwrNegAMS_InComplete;
                }

                //to check tester is power Negotiation initiator
                if (pwrNegAms != null && pwrNegAms.m_AMSName == AMSName.POWER_NEGOTIATION && pwrNegAms.BIsTesterInit != null && pwrNegAms.BIsTesterInit == true)
                {
                    ValidateMsgSeq objValUutDiscData = new ValidateMsgSeq(MsgType.SrcCapMsg, true, 0, SOP_TYPE.SOP,
                       0, MsgTypeSec.TCAV);
                    int iSeqInd = 0;
                    PDMessage uuutsrccpmsg = default(PDMessage);
                    rslt = IsAMSElementPresentCheck(pwrNegAms, iSeqInd, retTestRes, objValUutDiscData, out uuutsrccpmsg, false);

                    if (rslt)
                    {
                        // A missing GoodCRC for the first Source_Capabilities is a FAIL here,
                        // while the unit-initiated check writes WARN for its first step.
                        int goodcrcind = pwrNegAms.ExpAMS.AmsElement[iSeqInd].GoodCRCInd;
                        if (goodcrcind < 0)
                        {
                            retTestRes.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2}. {3} {4}", TestResult.FAIL.DeclaredName(), OriginType.PROV.DeclaredName(), MsgType.SNK_CAP.DeclaredName(), UsbPDHelper.PacketDesc, uuutsrccpmsg.ActualGlobalIndex), -1, false);
                            retTestRes.UpdateTestResult(TestResult.FAIL);
                            rslt = false;
                        }
                        else
                        {
                            iSeqInd++;
                            ValidateMsgSeq objValtesGoodCRC_1 = new ValidateMsgSeq(MsgType.GoodCRC, false, 0, SOP_TYPE.SOP,
                                0, MsgTypeSec.TCAV);
                            PDMessage uutGoodCRC1;
                            rslt = IsAMSElementPresentCheck(pwrNegAms, iSeqInd, retTestRes, objValtesGoodCRC_1, out uutGoodCRC1, false);
                            if (rslt)
                            {
                                goodcrcind = pwrNegAms.ExpAMS.AmsElement[iSeqInd].GoodCRCInd;
                                if (goodcrcind < 0)
                                {
                                    retTestRes.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2}. {3} {4}", TestResult.WARN.DeclaredName(), OriginType.CONS.DeclaredName(), MsgType.SNK_CAP.DeclaredName(), UsbPDHelper.PacketDesc, uutGoodCRC1.ActualGlobalIndex), -1, false);
                                    retTestRes.UpdateTestResult(TestResult.WARN);
                                    rslt = false;
                                }
                                else
                                {
                                    // This runs only after the GoodCRC element is confirmed
                                    // present with a valid index, so both messages passed in come
                                    // from the same sequence.
                                    T_VDMReceiverResponse_Validation(retTestRes, uuutsrccpmsg, uutGoodCRC1);

                                    iSeqInd++;
                                    ValidateMsgSeq objValTesReq = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP,
                                        0, MsgTypeSec.TCAV);
                                    PDMessage testerRequestGoodCrc;
                                    rslt = IsAMSElementPresentCheck(pwrNegAms, iSeqInd, retTestRes, objValTesReq, out testerRequestGoodCrc, false);
                                    if (rslt)
                                    {
                                        goodcrcind = pwrNegAms.ExpAMS.AmsElement[iSeqInd].GoodCRCInd;
                                        if (goodcrcind < 0)
                                        {
                                            retTestRes.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2}. {3} {4}", TestResult.FAIL.DeclaredName(), OriginType.PROV.DeclaredName(), MsgType.SNK_CAP.DeclaredName(), UsbPDHelper.PacketDesc, uutGoodCRC1.ActualGlobalIndex), -1, false);
                                            retTestRes.UpdateTestResult(TestResult.FAIL);
                                            rslt = false;
                                        }
                                        else
                                        {
                                            iSeqInd++;
                                            ValidateMsgSeq objValTesAccept = new ValidateMsgSeq(MsgType.Accept, true, 0, SOP_TYPE.SOP,
                                                0, MsgTypeSec.TCAV);
                                            PDMessage consAcceptGoodCrc;
                                            rslt = IsAMSElementPresentCheck(pwrNegAms, iSeqInd, retTestRes, objValTesAccept, out consAcceptGoodCrc, false);
                                            if (rslt)
                                            {
                                                goodcrcind = pwrNegAms.ExpAMS.AmsElement[iSeqInd].GoodCRCInd;
                                                if (goodcrcind < 0)
                                                {
                                                    retTestRes.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2}. {3} {4}", TestResult.FAIL.DeclaredName(), OriginType.PROV.DeclaredName(), MsgType.SNK_CAP.DeclaredName(), UsbPDHelper.PacketDesc, uutGoodCRC1.ActualGlobalIndex), -1, false);
                                                    retTestRes.UpdateTestResult(TestResult.FAIL);
                                                    rslt = false;
                                                }
                                                else
                                                {
                                                    // COMPLETE and the contract text are written only
                                                    // when all four elements and their acknowledgements
                                                    // are present.
                                                    retTestRes.UpdateTestResult(TestResult.COMPLETE);
                                                    retTestRes.UpdateTestDesc("Initial PD contract established");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Unlike the unit-initiated check, a negotiation that the tester did not start
                    // is reported as WARN rather than FAIL.
                    retTestRes.UpdateTestDesc(string.Format("[{0}] {1} failed initiate {2} AMS", TestResult.WARN.DeclaredName(), OriginType.CONS.DeclaredName(), AMSName.POWER_NEGOTIATION.DeclaredName()), -1, false);
                    retTestRes.UpdateTestResult(TestResult.WARN);
                }
            }
            catch (Exception ex)
            {
                rslt = false;
                LogExceptionIntoDebugLogger(ex);
            }
            return rslt;
        }

        /// <summary>
        /// Compares how many PD modes were collected with how many the VIF model implies. The
        /// default expectation is 1. It becomes 2 only when the VDO version is Rev_3x and the spec
        /// version value is 3 or higher. For example, with SpecVal 3 a dictionary holding one entry
        /// fails with Expected:2 Obtained:1. A matching count leaves the result untouched. A null
        /// dictionary is logged as an exception.
        /// </summary>
        public void ValidatePDMode(TestCaseHelper.PDTestResult retTestRes, Dictionary<int, PDModeDetails> pdModeCollec)
        {
            try
            {
                int iExpNoOfPDMode = 1;
                if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VDO_Version) == SpecRevision.Rev_3x)
                {
                    // SPEC_VERSION is read only in the Rev_3x case. If it is null, the expectation
                    // stays at 1.
                    VIFElementClass specVer = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SPEC_VERSION);
                    if (specVer != null)
                    {
                        if (specVer.SpecVal < 3)
                            iExpNoOfPDMode = 1;
                        else
                            iExpNoOfPDMode = 2;
                    }
                }

                if (pdModeCollec.Count != iExpNoOfPDMode)
                {
                    retTestRes.UpdateTestResult(TestResult.FAIL);
                    retTestRes.UpdateTestDesc(string.Format("[{0}] The test condition Expected:{1} Obtained:{2}.Check the trace file and confirm the failure.", TestResult.FAIL.DeclaredName(), iExpNoOfPDMode, pdModeCollec.Count));
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

        }

        /// <summary>
        /// Finds the Discover SVIDs ACK response in the alternate-mode sequence and then checks
        /// that the response carries the DisplayPort SVID. Only the description is updated here,
        /// with COMPLETE or WARN text; the result state is left to Validate_Alt_Mode_Sequence.
        /// </summary>
        public bool Validate_UUT_DiscSVID_Resp_SOP(TestCaseHelper.PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool rslt = false;
            try
            {
                PDMessage objcntbsldprtvdm = null;
                AtomicMessageSequence atomicMessageSequence = null;
                // Both ref arguments start as null and are filled by the call. The message is
                // needed for the SVID check, and the sequence is needed to advance the iteration's
                // start index.
                rslt = Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.ALT_MODE, VDM_CMD.Discover_SVIDS, VDM_CMD_Type.RSP_ACK,
                   ref objcntbsldprtvdm, ref atomicMessageSequence);

                // If the sequence check passes but returns no message, the method returns true and
                // neither the description nor the start index changes.
                if (rslt && objcntbsldprtvdm != null)
                {
                    rslt = Is_DP_SVID_Available(objcntbsldprtvdm);
                    if (rslt)
                    {
                        valTestResult.UpdateTestDesc(string.Format("[{0}] {1} message SVID1 {2} and SVID2 {3} at protocol index {4}", TestResult.COMPLETE.DeclaredName(), objcntbsldprtvdm, PDSpecLimits.DP_SID, 0, objcntbsldprtvdm.ActualGlobalIndex));
                    }
                    else
                    {
                        valTestResult.UpdateTestDesc(string.Format("[{0}] check value's of SVID at protocol index {1} ", TestResult.WARN.DeclaredName(), objcntbsldprtvdm.ActualGlobalIndex));
                    }
                    // Moving iStAmsList to the found sequence's index makes later searches in the
                    // same iteration start from this sequence instead of from the beginning.
                    objCurentIterationDetail.iStAmsList = atomicMessageSequence.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return rslt;
        }

        /// <summary>
        /// Same check as the overload above, but the found sequence is also returned through
        /// discSVIDAmsSeqSOP. That value is null if the search throws before finding one.
        /// </summary>
        public bool Validate_UUT_DiscSVID_Resp_SOP(TestCaseHelper.PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail, out AtomicMessageSequence discSVIDAmsSeqSOP)
        {
            bool rslt = false;
            discSVIDAmsSeqSOP = null;
            try
            {
                PDMessage objcntbsldprtvdm = null;
                rslt = Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.ALT_MODE, VDM_CMD.Discover_SVIDS, VDM_CMD_Type.RSP_ACK,
                   ref objcntbsldprtvdm, ref discSVIDAmsSeqSOP);
                if (rslt && objcntbsldprtvdm != null)
                {
                    rslt = Is_DP_SVID_Available(objcntbsldprtvdm);
                    if (rslt)
                    {
                        valTestResult.UpdateTestDesc(string.Format("[{0}] {1} message SVID1 {2} and SVID2 {3} at protocol index {4}", TestResult.COMPLETE.DeclaredName(), objcntbsldprtvdm, PDSpecLimits.DP_SID, 0, objcntbsldprtvdm.ActualGlobalIndex));
                    }
                    else
                    {
                        valTestResult.UpdateTestDesc(string.Format("[{0}] check value's of SVID at protocol index {1} ", TestResult.WARN.DeclaredName(), objcntbsldprtvdm.ActualGlobalIndex));
                    }
                    // The out sequence doubles as the source of the new start index, in the same
                    // way as the overload above.
                    objCurentIterationDetail.iStAmsList = discSVIDAmsSeqSOP.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return rslt;
        }

        /// <summary>
        /// Reads SVID fields from the second PDO entry of the response, so a message with fewer
        /// than two entries ends in the catch block and returns false. With a non-empty expected
        /// list, it returns true if any listed field type holds its expected value. Every item is
        /// examined, because there is no break. With no list, it scans a fixed range of field types
        /// for the DisplayPort SID.
        /// </summary>
        public bool Is_DP_SVID_Available(PDMessage svidRespPdMsg, List<SVIDVesrionDataModel> lsexpDataModel = null)
        {
            bool rslt = false;
            try
            {
                if (lsexpDataModel != null && lsexpDataModel.Count> 0)
                {
                    foreach (var item in lsexpDataModel)
                    {                        
                        PDOElement svid1Info = default(PDOElement);
                        // TryGetHeaderMsgElement is asked for each expected field type in turn.
                        // The result is also checked for null and for a matching PdoType before
                        // its value is compared.
                        if (UsbPDHelper.TryGetHeaderMsgElement(svidRespPdMsg.PdoList[1], item.expectedID, out svid1Info))
                        {
                            if (svid1Info != null && svid1Info.PdoType == item.expectedID
                                && svid1Info.DecValue == item.expectedSVIDValue)
                            {
                                rslt = true;
                            }
                        }
                    }                   
                }
                else
                {
                    // The loop walks the enum by its integer values from
                    // DFP_UFPCanUseMultiFunctionPreference to
                    // MultifunctionDFPUFPPrefRetimerPrefUnstructVDM inclusive, so it depends on
                    // those members keeping that numeric order. It stops at the first field equal
                    // to PDSpecLimits.DP_SID.
                    for (int iCnt = (int)PDOEnum.DFP_UFPCanUseMultiFunctionPreference; iCnt <= (int)PDOEnum.MultifunctionDFPUFPPrefRetimerPrefUnstructVDM; iCnt++)
                    {
                        PDOElement svid1Info = default(PDOElement);
                        if (UsbPDHelper.TryGetHeaderMsgElement(svidRespPdMsg.PdoList[1], (PDOEnum)iCnt, out svid1Info))
                        {
                            if (svid1Info != null && svid1Info.PdoType == (PDOEnum)iCnt
                                && svid1Info.DecValue == PDSpecLimits.DP_SID)
                            {
                                rslt = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return rslt;
        }

        /// <summary>
        /// Returns true only when the port 1 VIF TYPE_C_STATE_MACHINE value, cast to uint, equals
        /// 2. Any other value returns false, and so does a missing element, since the exception is
        /// caught.
        /// </summary>
        public bool Read_Type_C_State_Machine()
        {
            bool rslt = false;
            try
            {
                uint rdSTATEMachine = (uint)ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(PDVendorInfoFields.TYPE_C_STATE_MACHINE).VIFSpecValue;

                if (rdSTATEMachine == 2)
                {
                    rslt = true;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DP -- _10_2_8_Step_2 -->> " + ex);
            }
            return rslt;
        }

        /// <summary>
        /// Measures the gap between VBUS coming up and the first Source_Capabilities. A null
        /// message is logged at INFO level, leaves the result untouched and returns false.
        /// </summary>
        public bool T_FirstSourceCap_Validation(TestCaseHelper.PDTestResult valTestResult, PDMessage firstSourceCapPdMsg)
        {
            bool rslt = false;
            try
            {
                if (firstSourceCapPdMsg != null)
                {
                    double dVbusUpTime = 0;
                    double dVbusUpVoltage = PDSpecLimits.tSafe0V_Max;
                    // Searches backwards from the message start time for the point where VBUS
                    // crosses dVbusUpVoltage. A negative tick means no crossing was found before
                    // the message.
                    long dVbusUpTick = GetClockTickForValue_InReverse((int)garner.VariableConstants.VariableType.vbusV, firstSourceCapPdMsg.dStartTime, 1, dVbusUpVoltage, false);

                    if (dVbusUpTick < 0)
                    {
                        valTestResult.UpdateTestResult(TestResult.FAIL);
                        valTestResult.UpdateTestDesc(string.Format("[{0}] VBUS is not in vSafe5V range", TestResult.FAIL.DeclaredName()));
                    }
                    else
                    {
                        dVbusUpTime = GetTimeForTicks(dVbusUpTick);

                        // Example: VBUS up at 1.200 s and the message at 1.350 s give a delta of
                        // 0.150. The times printed above use at most three decimals.
                        double dDelTaTime = firstSourceCapPdMsg.dStartTime - dVbusUpTime;

                        valTestResult.UpdateTestDesc(string.Format("VBUS up time: {0}s and {1} time: {2}s", dVbusUpTime.ToString("#0.###"), MsgType.SrcCapMsg.DeclaredName(), firstSourceCapPdMsg.dStartTime.ToString("#0.###")));

                        // The limit is tFirstSourceCap_Max multiplied by 1000, while the delta is
                        // passed unscaled. ValidateTimeDiff records the verdict and gives the
                        // return value.
                        rslt = ValidateTimeDiff(valTestResult, 0, PDSpecLimits.tFirstSourceCap_Max * 1000, dDelTaTime, true);
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Object is null");
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return rslt;

        }

        /// <summary>
        /// Checks that VBUS reaches vSafe5V_Min within tCCDebounce_Max plus tVBUSON_Max after the
        /// last debounce-state packet that comes before the given Source_Capabilities. Each missing
        /// input writes a distinct FAIL text and returns false.
        /// </summary>
        public bool T_VBUSOn_Validation(TestCaseHelper.PDTestResult valTestResult, List<PDMessage> pdMsgCollec, PDMessage srcCapPdMsg)
        {
            bool rslt = false;
            PDMessage poscc2ccDeb = default(PDMessage);

            long ticksVal = 0;
            double vSafe5VReacheTime = 0;
            try
            {
                if (srcCapPdMsg != null)
                {
                    // FindLast picks the debounce state nearest to the Source_Capabilities when
                    // several appear earlier in the trace. The search goes by ActualGlobalIndex,
                    // not by list position.
                    poscc2ccDeb = pdMsgCollec.FindLast(
                        x => x.fsmState_Present == MsgTypeSec.STS_POSCC2CCDEB && x.ActualGlobalIndex < srcCapPdMsg.ActualGlobalIndex);

                    if (poscc2ccDeb != null)
                    {
                        // The search runs forward from the debounce start time for VBUS reaching
                        // vSafe5V_Min. The last argument is true here, while the backward search
                        // in T_FirstSourceCap_Validation passes false.
                        ticksVal = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)garner.VariableConstants.VariableType.vbusV, poscc2ccDeb.dStartTime,
                            1, PDSpecLimits.vSafe5V_Min, true);

                        // A tick of 0 counts as not found here, while T_FirstSourceCap_Validation
                        // rejects only negative ticks.
                        if (ticksVal > 0)
                        {
                            vSafe5VReacheTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(ticksVal);
                            // Example: debounce at 2.000 s and vSafe5V at 2.180 s give 0.180. That
                            // value is compared with the sum of the two limits.
                            rslt = ValidateTimeDiff(valTestResult, 0, PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max, (vSafe5VReacheTime - poscc2ccDeb.dStartTime), true, "", true);
                            // The reached time and the packet index are written to the debug log
                            // at ERROR level, next to whatever verdict ValidateTimeDiff recorded.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, string.Format("{0} - vSafe5V reached time : {1}s.{2}{3}", FWAppObj.FWHost.GetCurrentDateAndTime(), vSafe5VReacheTime, UsbPDHelper.PacketDesc, srcCapPdMsg.ActualGlobalIndex));
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.FAIL);
                            valTestResult.UpdateTestDesc(string.Format("[{0}] VBUS voltage is not in vSafe5V range", TestResult.FAIL.DeclaredName()));
                        }
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.FAIL);
                        valTestResult.UpdateTestDesc(string.Format("[{0}] CC line termination is not in expected range", TestResult.FAIL.DeclaredName()));
                    }
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.FAIL);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] VBUS voltage is not in expected range", TestResult.FAIL.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return rslt;
        }

        /// <summary>
        /// Variant for a UFP unit under test. The start point is the last unattached-source state
        /// strictly between unattachedSrcMsg and the Source_Capabilities. Every failure path writes
        /// WARN instead of FAIL, and both messages must be non-null.
        /// </summary>
        public bool T_VBUSOn_ValidationUFPUUT(TestCaseHelper.PDTestResult valTestResult, List<PDMessage> pdMsgCollec, PDMessage srcCapPdMsg, PDMessage unattachedSrcMsg)
        {
            bool rslt = false;
            PDMessage poscc2ccDeb = default(PDMessage);

            long ticksVal = 0;
            double vSafe5VReacheTime = 0;
            try
            {
                if (srcCapPdMsg != null && unattachedSrcMsg != null)
                {
                    // Both bounds are exclusive by ActualGlobalIndex. A state packet equal to
                    // either message's index is not taken.
                    poscc2ccDeb = pdMsgCollec.FindLast(
                        x => x.fsmState_Present == MsgTypeSec.STSUNATTVSRC && x.ActualGlobalIndex < srcCapPdMsg.ActualGlobalIndex && x.ActualGlobalIndex > unattachedSrcMsg.ActualGlobalIndex);

                    if (poscc2ccDeb != null)
                    {
                        ticksVal = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)garner.VariableConstants.VariableType.vbusV, poscc2ccDeb.dStartTime,
                            1, PDSpecLimits.vSafe5V_Min, true);

                        if (ticksVal > 0)
                        {
                            vSafe5VReacheTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(ticksVal);
                            // The same limit as the FAIL variant applies: tCCDebounce_Max plus
                            // tVBUSON_Max, measured from the chosen state's start time.
                            rslt = ValidateTimeDiff(valTestResult, 0, PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max, (vSafe5VReacheTime - poscc2ccDeb.dStartTime), true, "", true);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, string.Format("{0} - vSafe5V reached time : {1}s.{2}{3}", FWAppObj.FWHost.GetCurrentDateAndTime(), vSafe5VReacheTime, UsbPDHelper.PacketDesc, srcCapPdMsg.ActualGlobalIndex));
                        }
                        else
                        {
                            // A VBUS that never reaches vSafe5V_Min, with a tick of 0 or below,
                            // yields WARN and returns false.
                            valTestResult.UpdateTestResult(TestResult.WARN);
                            valTestResult.UpdateTestDesc(string.Format("[{0}] VBUS voltage is not in vSafe5V range", TestResult.WARN.DeclaredName()));
                        }
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.WARN);
                        valTestResult.UpdateTestDesc(string.Format("[{0}] CC line termination is not in expected range", TestResult.WARN.DeclaredName()));
                    }
                }
                else
                {
                    // This WARN is written when either input message is null. The text refers to
                    // VBUS even though no voltage was read.
                    valTestResult.UpdateTestResult(TestResult.WARN);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] VBUS voltage is not in expected range", TestResult.WARN.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return rslt;
        }
    }
}
