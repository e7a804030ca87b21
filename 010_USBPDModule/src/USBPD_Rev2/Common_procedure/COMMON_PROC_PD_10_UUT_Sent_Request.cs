/*
 * Checks every data message the unit under test sent on port A, treating each as a power request,
 * and gathers the problems it finds into error elements. Validate first confirms a Request exists
 * in the stream, then hands each message index to ValidateCommonProc. ValidateCommonProc looks up
 * the message's atomic message sequence and checks the payload, the sequence before it, the power
 * role, and the tester's Accept and PS_RDY replies through the two tester helpers. Every check
 * appends message indexes to a shared error element field. InitTestRes must run before the other
 * methods because it creates those fields; UpdateCommonTestDesc later turns them into one
 * assertion verdict, and AddTesttoMain attaches the assertion and error elements to the main
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo;
using NorveVo.AMS_validation;
using AMSCompletionStatus = NorveVo.AMS_validation.AMSStatus;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    /// <summary>
    /// This class validates UUT sent request
    /// </summary>
    class COMMON_PROC_PD_10_UUT_Sent_Request : CommonProcedure
    {
        //This class holds all the assertions verified in this procedure
        private TestCaseHelper.PDTestResult Assertion_1 = null;

        //all messages indexes, if there is other message than sourcecaps between apply cc and request
        private TestCaseHelper.PD_Error_Element BefSourceCap = null;
        //all messages indexes, if there is non interruptible sequence between sourcecaps and request
        private TestCaseHelper.PD_Error_Element InNonInterruptible = null;
        //Request msg without contract completed
        private TestCaseHelper.PD_Error_Element Request_WO_SrcCap = null;
        /// <summary>
        /// Collects the global index of each UUT data message whose power role is SRC.
        /// </summary>
        private TestCaseHelper.PD_Error_Element PowerRole_Mismatch = null;
        /// <summary>
        /// Collects the start index of each sequence in which the tester's Accept could not be
        /// found where expected.
        /// </summary>
        private TestCaseHelper.PD_Error_Element TstrAccMissing = null;
        /// <summary>
        /// Collects sequence start indexes where the tester's PS_RDY is absent, plus PS_RDY indexes
        /// whose tSrcTransReqMax timing check did not pass.
        /// </summary>
        private TestCaseHelper.PD_Error_Element TstrPSRdyMissing = null;
        private TestCaseHelper.PD_Error_Element EPRRequestMissing = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objConfigHelper"></param>
        /// <param name="objValHelper"></param>
        public COMMON_PROC_PD_10_UUT_Sent_Request(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) :
            base(objConfigHelper, objValHelper)
        {

        }

        /// <summary>
        /// Creates the result objects and error elements that Validate, UpdateCommonTestDesc and
        /// AddTesttoMain write into; until this runs those fields are null. Any exception is logged
        /// and swallowed, leaving later fields uncreated.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                // The error list and the overall result are both keyed by NOT_INITIATED_BY_UUT, so
                // reports group under that validation type.
                ObjErrResults_EleLst = new TestCaseHelper.Common_Check_PD_Element_List(CommonValTypeEn.NOT_INITIATED_BY_UUT);

                //create various assertions that may pass or fail in this validation
                ValidationResult = new TestCaseHelper.PDTestResult(CommonValTypeEn.NOT_INITIATED_BY_UUT.DeclaredName(), "");
                Assertion_1 = new TestCaseHelper.PDTestResult("Validate request message initiated by DUT", "");
                // Assertion ID shown in the report for the single assertion this procedure grades.
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD.10#1";

                //Add element to list, when there is any message other than sourcecaps and request
                BefSourceCap = new TestCaseHelper.PD_Error_Element("");
                BefSourceCap.UpdateDescriptionID(CommonProcedure_PD_Error.COMMON_PROC_PD_10_UUT_Sent_Request_BefSourceCap);

                //Add element to list, when there is Non Interruptable sequence between sourcecaps and request
                InNonInterruptible = new TestCaseHelper.PD_Error_Element("");
                InNonInterruptible.UpdateDescriptionID(CommonProcedure_PD_Error.COMMON_PROC_PD_10_UUT_Sent_Request_InNonInterruptible);

                //Add element to list, when there is Request msg without contract completed
                Request_WO_SrcCap = new TestCaseHelper.PD_Error_Element("Not initiated as response for Source cap");
                // The description ID sets the report text, while the constructor string labels the
                // element.
                Request_WO_SrcCap.UpdateDescriptionID(CommonProcedure_PD_Error.COMMON_PROC_PD_Check_UUT_Sent_Request_WO_SrcCap);

                PowerRole_Mismatch = new TestCaseHelper.PD_Error_Element("Port Power Role");
                PowerRole_Mismatch.UpdateDescriptionID(CommonProcedure_PD_Error.COMMON_PROC_PD_Check_UUT_Sent_PowerRole_Mismatch);

                TstrAccMissing = new TestCaseHelper.PD_Error_Element("Accept is missing");
                TstrAccMissing.UpdateDescriptionID(CommonProcedure_PD_Error.COMMON_PROC_PD_Check_Tstr_Acc_Missing);

                TstrPSRdyMissing = new TestCaseHelper.PD_Error_Element("PS_RDY is missing");
                TstrPSRdyMissing.UpdateDescriptionID(CommonProcedure_PD_Error.COMMON_PROC_PD_Check_Tstr_PSRdy_Missing);
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
        }

        /// <summary>
        /// This is a abstract property implements from CommonProcedure class
        /// </summary>
        public override TestCaseHelper.Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

        /// <summary>
        /// This is a abstract property implements from CommonProcedure class
        /// </summary>
        public override TestCaseHelper.PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// This fucntion validates UUT sent request
        /// </summary>
        public override void Validate(bool isTestCase, int stInd, int spInd)
        {
            try
            {
                // IsSpecificMsgFound sets this by reference to whether any DATA message with
                // secondary type REQUEST appears; when none does, no per-message checks run.
                bool msgFound = false;
                   
                //Check if Request is present in the stream
                m_ObjValHelper.IsSpecificMsgFound(ref msgFound, MsgType.DATA, false, VDM_CMD.RESERVED, VDM_CMD_Type.RESERVED, MsgTypeSec.REQUEST);

                //Update testresult regarding presence of Request
                UpdateTestRes = msgFound;

                //if Request Found then do validation
                if (msgFound)
                {
                    List<KeyValuePair<int, PDModeDetails>> keyValue = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                    // The AMS list and message list both come from port A; later code reads MsgLst
                    // by a message's global index, so positions in this list are treated as global
                    // indexes.
                    List<AtomicMessageSequence> amsList = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                    List<PDMessage> MsgLst = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // Every index is visited; ValidateCommonProc filters out messages that are not
                    // UUT data messages.
                    for (int j = 0; j < MsgLst.Count; j++)
                    {
                        ValidateCommonProc(amsList, MsgLst, j);
                    }
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
        }

        private void ValidateCommonProc(List<AtomicMessageSequence> amsList, List<PDMessage> MsgLst, int j)
        {
            // Each message has its own try block, so an exception while checking one message is
            // logged and the loop in Validate continues with the next.
            try
            {
                PDMessage atomicMsg = MsgLst[j];
                // Only data messages not sent by the tester go further; the secondary message type
                // is not checked here.
                if (atomicMsg.msgType != MsgType.DATA || atomicMsg.IsTesterMsg)
                    return;

                //update test result regading atomic sequence found
                UpdateTestRes = true;

                //store particular atomic message sequence
                AtomicMessageSequence atomicMsgSeq = LibExtension.GetAMSForMsg(amsList, atomicMsg.ActualGlobalIndex, false);
                // A UUT data message with no matching sequence fails the overall ValidationResult
                // directly, not Assertion_1, and the remaining checks are skipped for that
                // message.
                if (atomicMsgSeq == null)
                {
                    ValidationResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                    ValidationResult.UpdateTestDesc($"{TestCase.DeclaredName()}: Message sequence is missing", -1, true);
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Manual, $"TestId: {TestId} MsgInd:{atomicMsg.ActualGlobalIndex}");
                    return;
                }
                else
                {
                    // IgnoreValidation is given this validation type, the sequence start index and
                    // its AMS name against the helper's ignore list; a true result drops the
                    // message from every check below.
                    bool ignoreAMSValidation = m_ObjValHelper.IgnoreValidation(ComValType, atomicMsgSeq.GlobalStIndex, true, m_ObjValHelper.IgnoreList, atomicMsgSeq.m_AMSName);
                    if (ignoreAMSValidation)
                    {
                        return; // Ignore validation
                    }
                }

                // Skipped only when all three hold: the fixed-supply request sequence, started by
                // the UUT rather than the tester, with the sequence's power role SNK.
                if (atomicMsgSeq.m_AMSName == AMSName.UUT_MCDP_FW_REQ_FIXEDSUPPLY &&
                    atomicMsgSeq.BIsTesterInit == false && atomicMsgSeq.PwrRole == Port_Power_Role.SNK)
                {
                    return; // This AMS should not be validated.
                }

                //PD3.0-TD-5.35.1.2
                PDOElement pdo_ele2 = null;
                // Guards against an empty PdoList so index 0 is never read; with no PDOs, pdo_ele2
                // stays null and the else branch records a payload error.
                if (atomicMsg.PdoList.Count > 0) 
                    pdo_ele2 = atomicMsg.PdoList[0].GetPDOElement(PDOEnum.ALL_PDO, "");
                if (pdo_ele2 != null && pdo_ele2.PdoType != PDOEnum.NONE)
                {
                    // Example: in the fixed-supply request sequence, a first PDO element with
                    // ParamValue 2 adds nothing, while a value of 3 records this message; in other
                    // sequences a valid PDO type is enough.
                    if (pdo_ele2.ParamValue != 2 && atomicMsgSeq.m_AMSName == AMSName.UUT_MCDP_FW_REQ_FIXEDSUPPLY)
                        Request_WO_SrcCap.AddMessageInd(atomicMsg.ActualGlobalIndex);
                }
                else
                {
                    Request_WO_SrcCap.AddMessageInd(atomicMsg.ActualGlobalIndex);
                    Request_WO_SrcCap.AddErrorDescription("DUT's request message payload is incorrect");
                }

                // AmsIndex is used as a position in amsList, so a value of 0 has no previous
                // sequence and the check is skipped.
                if (atomicMsgSeq.AmsIndex > 0)
                {
                    AtomicMessageSequence previousMsgSeq = amsList[atomicMsgSeq.AmsIndex - 1];
                    if (previousMsgSeq.AMSType == AMSType.NON_INTERRUPTIBLE && 
                            previousMsgSeq.AMSCompletionStatus != AMSCompletionStatus.PASS)
                    {
                        // Power transition and PPS ramp sequences may directly follow an
                        // unfinished non-interruptible sequence without being flagged.
                        if (atomicMsgSeq.m_AMSName != AMSName.HOST_powerTransition &&
                            atomicMsgSeq.m_AMSName != AMSName.UUT_powerTransition &&
                            atomicMsgSeq.m_AMSName != AMSName.UUT_PPS_Ramp_ExpectPASS)
                        {
                            // Records the obtained message index of the current sequence's first
                            // expected element, not the index of atomicMsg.
                            InNonInterruptible.AddMessageInd(atomicMsgSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                        }

                    }
                }

                // A request must come from the sink side, so a data message whose role is SRC is
                // recorded as a role mismatch.
                if (atomicMsg.msgPwrRole == Port_Power_Role.SRC)
                {
                    PowerRole_Mismatch.AddMessageInd(atomicMsg.ActualGlobalIndex);
                }
                //PD3.1 check
                if (atomicMsg.msgPwrRole == Port_Power_Role.SNK && atomicMsg.msgType == MsgType.RESERVED_1)
                {
                    EPRRequestMissing.AddMessageInd(atomicMsg.ActualGlobalIndex);
                }

                PDMessage acceptPdMsg;
                // Accept is looked up before PS_RDY, and resType ends up holding the PS_RDY
                // element index, which is what the tSrcTransReqMax debug message prints.
                int resType = TesterAcceptValidation(MsgLst, atomicMsgSeq, out acceptPdMsg);

                PDMessage psRdyPdMsg;
                resType = TesterPS_RDYValidation(MsgLst, atomicMsgSeq, out psRdyPdMsg);

                // The timer is checked only when both replies were found and the second really is
                // PS_READY; otherwise any absence has already been recorded by the helpers.
                if (acceptPdMsg != null && psRdyPdMsg != null
                    && psRdyPdMsg.msgType == MsgType.CONTROL_PS_READY)
                {
                    // A throwaway result object used only to read the timer verdict; it is not
                    // added to any assertion.
                    PDTestResult resultPSRDy = new PDTestResult(TestCaseHelper.TestValidationPriority.High);
                    m_ObjValHelper.ValidatetSrcTransReqTimer(resultPSRDy, MsgLst, acceptPdMsg, psRdyPdMsg, false);

                    if (resultPSRDy.TestResult != AppFrameWork.TestResult.PASS)
                    {
                        // A timer failure is logged under the PS_RDY element, so
                        // UpdateCommonTestDesc grades it as FAIL rather than WARNING.
                        TstrPSRdyMissing.AddMessageInd(psRdyPdMsg.ActualGlobalIndex);
                        TstrPSRdyMissing.AddErrorDescription("Failure in tSrcTransReqMax timer");
                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Manual, $"tSrcTransReqMax  failure. AMS Indx: {resType}");
                    }
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
        }

        /// <summary>
        /// Finds the tester's PS_RDY for a request sequence and returns the AMS element index it
        /// expected PS_RDY at, whether or not it was found. Every miss it detects is recorded in
        /// TstrPSRdyMissing or TstrAccMissing, and psRdyPdMsg is set only when a PS_READY message
        /// is confirmed.
        /// </summary>
        private int TesterPS_RDYValidation(List<PDMessage> MsgLst, AtomicMessageSequence ReqMsgSeq, out PDMessage psRdyPdMsg)
        {
            psRdyPdMsg = null;
            int elementIndex = 2; // 3rd Element is PS_RDY
            bool pps_alert = false;

            try
            {
                #region AMS Test Plan Details
                // PS_RDY offsets per sequence: 2 by default, 3 for host power transitions, 4 for
                // UUT power transitions; each is one more than the Accept offset in
                // TesterAcceptValidation, so PS_RDY is expected in the element right after Accept.
                if (ReqMsgSeq.m_AMSName == AMSName.HOST_powerTransition)
                    elementIndex = 3;
                else if (ReqMsgSeq.m_AMSName == AMSName.UUT_powerTransition)
                    elementIndex = 4;
                else if (ReqMsgSeq.m_AMSName == AMSName.UUT_DPAlt_Req)
                {
                    // For DP alternate mode requests, fixed offsets are not used; the replies are
                    // searched in the message stream instead, and the normal branch below is
                    // skipped.
                    pps_alert = true;
                    //Find request msg's index
                    var pdElement = (ReqMsgSeq.ExpAMS.AmsElement.FirstOrDefault(element => element.ReqMsgType == MsgType.DATA));
                    if (pdElement != null)
                    {
                        int ppsAlertIndex = pdElement.ObtainedPDMsgIndex;
                        // An obtained index of 0 is treated as not captured, so the stream search
                        // is skipped.
                        if (ppsAlertIndex > 0)
                        {
                            PDMessage ppsAlert = MsgLst[ppsAlertIndex];
                            if (ppsAlert.msgType == MsgType.DATA)
                            {
                                ValidateMsgSeq rspMsgSeq1 = new ValidateMsgSeq(MsgType.DATA, false, 0, SOP_TYPE.NONE, 0, MsgTypeSec.REQUEST);
                                // Searches the stream from the message after the request for its
                                // response; the out parameter reuses ppsAlertIndex, whose earlier
                                // value is no longer needed.
                                PDMessage respMsg1 = m_ObjValHelper.GetPDMsgResponseFromList(MsgLst, ppsAlert.ActualGlobalIndex + 1, rspMsgSeq1, out ppsAlertIndex, true, true, false);
                                if (respMsg1 != null)
                                {
                                    if (respMsg1.msgType == MsgType.CONTROL_ACCEPT)
                                    {
                                        ValidateMsgSeq rspMsgSeq2 = new ValidateMsgSeq(MsgType.CONTROL_ACCEPT, true, 0, SOP_TYPE.NONE, 0, MsgTypeSec.REQUEST);
                                        // A second search starts just after the Accept to find the
                                        // message that follows it; only a PS_READY result is
                                        // accepted, and any other type leaves psRdyPdMsg null
                                        // without recording an error.
                                        PDMessage respMsg2 = m_ObjValHelper.GetPDMsgResponseFromList(MsgLst, respMsg1.ActualGlobalIndex + 1, rspMsgSeq2, out ppsAlertIndex, false, true, false);
                                        if (respMsg2 != null)
                                        {
                                            if (respMsg2.msgType == MsgType.CONTROL_PS_READY)
                                            {
                                                psRdyPdMsg = respMsg2;
                                            }
                                        }
                                        else
                                        {
                                            TstrPSRdyMissing.AddMessageInd(ReqMsgSeq.GlobalStIndex);
                                            TstrPSRdyMissing.AddErrorDescription("Tester's PS_RDY message is missing");
                                        }
                                    }
                                    else
                                    {
                                        // TesterAcceptValidation runs the same first search and
                                        // also records a missing Accept, so one sequence start
                                        // index can be added twice.
                                        TstrAccMissing.AddMessageInd(ReqMsgSeq.GlobalStIndex);
                                        TstrAccMissing.AddErrorDescription("Tester's accept message is missing");
                                    }
                                }
                            }
                        }

                    }
                }
                #endregion

                if (!pps_alert)
                {
                    // Normal Validation For other AMS.
                    if (ReqMsgSeq.ExpAMS.AmsElement.Count > elementIndex)
                    {
                        // The normal path reads FirstObtainedPDMsgIndex, while the Accept helper
                        // reads ObtainedPDMsgIndex for its element.
                        int onIndex = ReqMsgSeq.ExpAMS.AmsElement[elementIndex].FirstObtainedPDMsgIndex;
                        if (onIndex > 0)
                        {
                            PDMessage onMsg = MsgLst[onIndex];
                            //PD3.0-TD-6.42.1
                            if (onMsg.msgType != MsgType.CONTROL_PS_READY)
                            {
                                // Any other message at the PS_RDY position counts as PS_RDY
                                // missing, reported at the sequence start index instead of the
                                // wrong message's index.
                                TstrPSRdyMissing.AddMessageInd(ReqMsgSeq.GlobalStIndex);
                                TstrPSRdyMissing.AddErrorDescription("Tester's PS_RDY message is missing");
                            }
                            else
                            {
                                psRdyPdMsg = onMsg;
                            }
                        }
                    }
                    else
                    {
                        // When the sequence has too few elements to reach the PS_RDY offset, the
                        // start index is recorded without an error description.
                        TstrPSRdyMissing.AddMessageInd(ReqMsgSeq.GlobalStIndex);
                    }
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }

            return elementIndex;
        }
        /// <summary>
        /// Finds the tester's Accept for a request sequence and returns the AMS element index it
        /// expected Accept at. Misses go to TstrAccMissing with the sequence start index, and
        /// acceptPdMsg is set only when a CONTROL_ACCEPT message is confirmed.
        /// </summary>
        private int TesterAcceptValidation(List<PDMessage> MsgLst, AtomicMessageSequence ReqMsgSeq, out PDMessage acceptPdMsg)
        {
            acceptPdMsg = null;
            int elementIndex = 1; // Default : 2nd Element is Accept
            bool pps_alert = false;

            try
            {
                #region AMS Test Plan Details
                // Accept offsets per sequence: 1 by default, 2 for host power transitions, 3 for
                // UUT power transitions.
                if (ReqMsgSeq.m_AMSName == AMSName.HOST_powerTransition)
                    elementIndex = 2;
                else if (ReqMsgSeq.m_AMSName == AMSName.UUT_powerTransition)
                    elementIndex = 3;
                else if (ReqMsgSeq.m_AMSName == AMSName.UUT_DPAlt_Req)
                {
                    // DP alternate mode requests locate Accept by searching the stream after the
                    // request message instead of using a fixed element offset.
                    pps_alert = true;
                    //Find request msg's index
                    var pdElement = (ReqMsgSeq.ExpAMS.AmsElement.FirstOrDefault(element => element.ReqMsgType == MsgType.DATA));
                    if (pdElement != null)
                    {
                        int ppsAlertIndex = pdElement.ObtainedPDMsgIndex;
                        if (ppsAlertIndex > 0)
                        {
                            PDMessage ppsAlert = MsgLst[ppsAlertIndex];
                            if (ppsAlert.msgType == MsgType.DATA)
                            {
                                ValidateMsgSeq rspMsgSeq1 = new ValidateMsgSeq(MsgType.DATA, false, 0, SOP_TYPE.NONE, 0, MsgTypeSec.REQUEST);
                                // Uses the same search settings as the first search in
                                // TesterPS_RDYValidation, so both helpers see the same first
                                // response.
                                PDMessage respMsg1 = m_ObjValHelper.GetPDMsgResponseFromList(MsgLst, ppsAlert.ActualGlobalIndex + 1, rspMsgSeq1, out ppsAlertIndex, true, true, false);
                                if (respMsg1 != null)
                                {
                                    if (respMsg1.msgType == MsgType.CONTROL_ACCEPT)
                                    {
                                        acceptPdMsg = respMsg1;
                                    }
                                    else
                                    {
                                        TstrAccMissing.AddMessageInd(ReqMsgSeq.GlobalStIndex);
                                        TstrAccMissing.AddErrorDescription("Tester's accept message is missing");
                                    }
                                }
                                else
                                {
                                    // No response found at all is reported the same way as a wrong
                                    // response type.
                                    TstrAccMissing.AddMessageInd(ReqMsgSeq.GlobalStIndex);
                                    TstrAccMissing.AddErrorDescription("Tester's accept message is missing");
                                }
                            }
                        }
                        else
                        {
                            // Reached when the request element's obtained index is 0 or less; a
                            // missing DATA element records nothing.
                            TstrAccMissing.AddMessageInd(ReqMsgSeq.GlobalStIndex);
                            TstrAccMissing.AddErrorDescription("Request message not found in AMS elements");
                        }
                    }
                }
                #endregion

                if (!pps_alert)
                {
                    // Normal Validation For other AMS.
                    if (ReqMsgSeq.ExpAMS.AmsElement.Count > elementIndex)
                    {
                        // An index of 0 or less means no message was matched to this element, and
                        // nothing is recorded for it.
                        int onIndex = ReqMsgSeq.ExpAMS.AmsElement[elementIndex].ObtainedPDMsgIndex;
                        if (onIndex > 0)
                        {
                            PDMessage onMsg = MsgLst[onIndex];
                            if (onMsg.msgType != MsgType.CONTROL_ACCEPT)
                            {
                                TstrAccMissing.AddMessageInd(ReqMsgSeq.GlobalStIndex);
                                TstrAccMissing.AddErrorDescription("Tester's accept message is missing");
                            }
                            else
                            {
                                acceptPdMsg = onMsg;
                            }
                        }
                    }
                    else
                    {
                        // The sequence is too short to contain an Accept element at the chosen
                        // offset, so only the start index is recorded.
                        TstrAccMissing.AddMessageInd(ReqMsgSeq.GlobalStIndex);
                    }
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }

            return elementIndex;
        }

        /// <summary>
        /// This function finally updates test case decription on basis of test failure
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                // The assertion passes only when all six of these lists are empty.
                if (BefSourceCap.MsgInd.Count == 0 && InNonInterruptible.MsgInd.Count == 0 &&
                    Request_WO_SrcCap.MsgInd.Count == 0 && PowerRole_Mismatch.MsgInd.Count == 0 &&
                    TstrPSRdyMissing.MsgInd.Count == 0 && TstrAccMissing.MsgInd.Count == 0)
                {
                    Assertion_1.UpdateTestResult(AppFrameWork.TestResult.PASS);
                }
                else
                {
                    // Any missing or late PS_RDY makes the assertion FAIL; all other recorded
                    // problems, including a missing Accept, only give WARNING.
                    if (TstrPSRdyMissing.MsgInd.Count > 0)
                    {
                        Assertion_1.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                    }
                    else
                    {
                        Assertion_1.UpdateTestResult(AppFrameWork.TestResult.WARNING);
                    }
                }

                // Copies each element's recorded message indexes and descriptions into Assertion_1
                // so the report can point to the packets behind the verdict.
                MapPDPacketandErrorDescToTestResult(Assertion_1, BefSourceCap);
                MapPDPacketandErrorDescToTestResult(Assertion_1, InNonInterruptible);
                MapPDPacketandErrorDescToTestResult(Assertion_1, Request_WO_SrcCap);
                MapPDPacketandErrorDescToTestResult(Assertion_1, PowerRole_Mismatch);
                MapPDPacketandErrorDescToTestResult(Assertion_1, TstrPSRdyMissing);
                MapPDPacketandErrorDescToTestResult(Assertion_1, TstrAccMissing);
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
        }
        /// <summary>
        /// This function Add the edited test result to validationresult main object 
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                // Attaches the graded assertion to the overall result and registers four of the
                // error elements in the shared error list.
                ValidationResult.AddTest(Assertion_1);
                ObjErrResults_EleLst.AddCommChkElement(BefSourceCap);
                ObjErrResults_EleLst.AddCommChkElement(InNonInterruptible);
                ObjErrResults_EleLst.AddCommChkElement(Request_WO_SrcCap);
                ObjErrResults_EleLst.AddCommChkElement(PowerRole_Mismatch);
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
        }
    }
}
