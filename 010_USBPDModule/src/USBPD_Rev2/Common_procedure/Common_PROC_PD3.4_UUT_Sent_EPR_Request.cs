/*
 * Checks the EPR_Request messages that the unit under test sent in a captured USB PD trace, and
 * records each violation against a PD_Error_Element. InitTestRes builds the result objects and
 * error elements. Validate walks every recorded SPR/EPR mode period and passes each non-tester
 * EPR_Request in that period's assertion range to ValidateCommonProc3_4. That method finds the
 * request's AMS and runs the state and VIF checks of Step1Validation; while an EPR contract is
 * active it also checks the tester's Accept, the PS_RDY and the transition timer between them.
 * UpdateCommonTestDesc then turns the error elements into the pass or fail of Assertion_1, and
 * AddTesttoMain attaches it and the elements to the shared result objects.
 */
using AppFrameWork;
using USB_PDModule;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using EPRContractStates = SelvaDex.EPR_Contract_Status;

namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    class Common_PROC_PD3_4_UUT_Sent_EPR_Request : CommonProcedure
    {
        /// <summary>
        /// The single assertion of this procedure; UpdateCommonTestDesc decides its pass or fail
        /// from the error elements below, and it stays null until InitTestRes runs.
        /// </summary>
        PDTestResult Assertion_1 = null;
        /// <summary>
        /// Each error element collects message indices, and a non-empty index list counts as a
        /// failure when Assertion_1 is resolved.
        /// </summary>
        PD_Error_Element BefSourceCap = null;
        PD_Error_Element InNonInterruptible = null;
        PD_Error_Element IsSrcSPRmode = null;
        PD_Error_Element EPRSupportedAsSnkValidation = null;
        PD_Error_Element TstrAccMissing = null;
        PD_Error_Element TstrPSRdyMissing = null;
        PD_Error_Element EPRRequestMissing = null;

        /// <summary>
        /// Only forwards the helpers to CommonProcedure; m_ObjValHelper and m_ObjConfigHelper, used
        /// below, are inherited from it.
        /// </summary>
        public Common_PROC_PD3_4_UUT_Sent_EPR_Request(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper)
            : base(objConfigHelper, objValHelper)
        { }

        public override void InitTestRes()
        {
            try
            {
                // The error list and the top-level result both use
                // COMMON_PROC_PD_EPR_Request_Validation; AddTesttoMain later fills them with
                // Assertion_1 and the error elements made here.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.COMMON_PROC_PD_EPR_Request_Validation);
                ValidationResult = new PDTestResult(CommonValTypeEn.COMMON_PROC_PD_EPR_Request_Validation.DeclaredName(), "");
                Assertion_1 = new PDTestResult("Validate EPR Request message initiated by DUT", "");
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD.3.4#1";
                BefSourceCap = new PD_Error_Element("Tester did not send Source Capabilities before sending Accept message to Source EPR Capabilities");
                // Each element gets a report text and an error ID from CommonProcedure_PD_Error.
                BefSourceCap.UpdateDescriptionID(CommonProcedure_PD_Error.ERR_NO_SCAP_BEF_ACCEPT);
                InNonInterruptible = new PD_Error_Element("EPR mode entry is sent when partner is in Nn-Interruptible AMS");
                InNonInterruptible.UpdateDescriptionID(CommonProcedure_PD_Error.ERR_NON_INTERRUPTIBLE);
                IsSrcSPRmode = new PD_Error_Element("Not initiated as response for EPR Source cap or is in SPR Mode");
                IsSrcSPRmode.UpdateDescriptionID(CommonProcedure_PD_Error.ERR_INVALID_STATE_TO_SEND_MSG);
                EPRSupportedAsSnkValidation = new PD_Error_Element("VIF field EPR Supported As Sink is set to NO");
                EPRSupportedAsSnkValidation.UpdateDescriptionID(CommonProcedure_PD_Error.VIF_CONFIG_INVALID);
                TstrAccMissing = new PD_Error_Element("Accept is missing");
                TstrAccMissing.UpdateDescriptionID(CommonProcedure_PD_Error.ERR_ACCEPT_MSG_MISSING);
                TstrPSRdyMissing = new PD_Error_Element("PS_RDY is missing");
                TstrPSRdyMissing.UpdateDescriptionID(CommonProcedure_PD_Error.ERR_PS_RDY_MSG_MISSING);
                EPRRequestMissing = new PD_Error_Element("EPR request is missing");
                EPRRequestMissing.UpdateDescriptionID(CommonProcedure_PD_Error.ERR_REQ_MSG_MISSING);
            }
            catch (Exception ex)
            {
                // Failures are only logged, so a partly built set of fields can reach Validate;
                // any use of a null element there throws and is logged the same way.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            
        }

        /// <summary>
        /// Both overridden properties are assigned in InitTestRes and are null before it runs.
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst
        {
            get;
            set;
        }

        public override PDTestResult ValidationResult
        {
            get;
            set;
        }

        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {
                bool isEprRequestFound = false;
                // A quick search for any EPR_Request in the capture comes first; with none,
                // UpdateTestRes is false, no per-message checks run and no error indices are
                // added.
                m_ObjValHelper.IsSpecificMsgFound(ref isEprRequestFound, MsgType.EPR_Request, false, VDM_CMD.INVALID_VDM, VDM_CMD_Type.INVALID_VDM, MsgTypeSec.INVALID);
                UpdateTestRes = isEprRequestFound;
                if (isEprRequestFound)
                {
                    // The order of this list sets the index i that both range lookups below use.
                    List<KeyValuePair<int, PDModeDetails>> lstPDModeVals = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList(); // Recorded SPR/EPR mode Details
                    List<NorveVo.AMS_validation.AtomicMessageSequence> amsList = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                    List<PDMessage> MsgLst = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    for (int i = 0; i < lstPDModeVals.Count; i++)
                    {
                        int stInd_AMS = 0, spInd_AMS = 0;
                        // This AMS range is passed on to ValidateCommonProc3_4 with every request
                        // found in the same period.
                        m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stInd_AMS, out spInd_AMS, amsList);

                        int stInd_assert = 0, spInd_assert = 0;
                        m_ObjValHelper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out stInd_assert, out spInd_assert, MsgLst);

                        // Both bounds are included, so a range of 10 to 14 checks five packets;
                        // null slots in the message list are skipped.
                        for (int j = stInd_assert; j <= spInd_assert; j++)
                        {
                            PDMessage msg = MsgLst[j];
                            if (msg == null)
                            {
                                continue;
                            }

                            // Only requests sent by the unit under test count; tester-sent
                            // EPR_Request packets are not checked here.
                            if (msg.msgType == MsgType.EPR_Request && !(msg.IsTesterMsg))
                            {
                                // Ignore-list entries are matched against this request's own global
                                // index, so only the listed message is skipped.
                                ComValIgnMod val = ModuleExtension.GetMatchingElementNew(m_ObjValHelper.IgnoreList, msg.ActualGlobalIndex, false, CommonValTypeEn.COMMON_PROC_PD_EPR_Request_Validation, SkipCondition.None);
                                if (val != null)
                                {
                                    continue;
                                }

                                // The counter is raised only after the ignore-list check, so
                                // skipped requests do not add to TotalPacketsValidated.
                                this.TotalPacketsValidated++;
                                ValidateCommonProc3_4(amsList, MsgLst, stInd_AMS, spInd_AMS, msg);
                            }
                        }
                    }
                }
            }
            catch (Exception tx)
            {
                // An exception ends the whole scan, so the requests after the failing one are not
                // checked in this run.
                PDValidationHelper.LogExceptionIntoDebugLogger(tx);
            }
        }


        /// <summary>
        /// Validates one request: it finds the request's AMS, decides SPR or EPR mode from the DUT
        /// state at that AMS, runs the step-1 checks, and in EPR mode also checks the tester's
        /// Accept, the PS_RDY and the tSrcTransReq timer between them.
        /// </summary>
        public void ValidateCommonProc3_4(List<NorveVo.AMS_validation.AtomicMessageSequence> amsList, List<PDMessage> MsgLst, int iStInd, int iSpInd, PDMessage eprRequestMsg)
        {
            try
            {
                UpdateTestRes = true;
                // The AMS is looked up by the request's global index, the same index that the
                // ignore list and the error elements use.
                AtomicMessageSequence EprRequestAMS = LibExtension.GetAMSForMsg(amsList, eprRequestMsg.ActualGlobalIndex);
                
                AtomicMessageSequence ExpAMS = null;
                // Except in the partner-sent SPR request AMS, a child AMS that holds the request
                // is preferred, because its element list gives the positions the Accept and PS_RDY
                // checks read. The parent is the fallback when there are no children or none of
                // them holds the request.
                if(EprRequestAMS.m_AMSName != AMSName.SRC_PartnerSent_SPR_Request)
                {
                    var chAMS = EprRequestAMS.ChildAMSLst;
                    if (chAMS.Count > 0)
                    {
                        ExpAMS = LibExtension.GetAMSForMsg(chAMS, eprRequestMsg.ActualGlobalIndex);
                    }
                    if (ExpAMS == null)
                    {
                        ExpAMS = EprRequestAMS;
                    }
                }
                else
                {
                    ExpAMS = EprRequestAMS;
                }
                bool isSprMode = false;
                if (ExpAMS != null)
                {
                    // The DUT state at the message matched by the AMS's first element decides the
                    // mode; any contract status other than EPR_Mode_Active counts as SPR mode.
                    m_ObjValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(ExpAMS.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex, out PowerDataRoles dutDetails);
                    isSprMode = dutDetails.EPRContractStatus != EPRContractStates.EPR_Mode_Active ? true : false;
                    
                    // ExpAMS, not the parent AMS, is what Step1Validation receives as
                    // EprRequestAMS.
                    Step1Validation(amsList, eprRequestMsg, ExpAMS, isSprMode);
                }

                // In SPR mode the Accept, PS_RDY and timer checks are skipped; Step1Validation has
                // already flagged the request through IsSrcSPRmode.
                if(!isSprMode)
                {
                    PDMessage msgAcc;
                    // The returned position is not needed here; msgAcc is set only when the packet
                    // at that position is an Accept and is not on the ignore list.
                    var iAcc = TesterAcceptValidation(MsgLst, ExpAMS, out msgAcc);
                
                    if(msgAcc != null && msgAcc.msgType == MsgType.ACCEPT)
                    {
                        PDMessage msgPSRDY;
                        // The returned position iPReq is used only in the timer-failure log below.
                        var iPReq = TesterPS_RDYValidation(MsgLst, ExpAMS, out msgPSRDY);

                        if(msgAcc != null && msgPSRDY != null)
                        {
                            // ValidatetSrcTransReqTimer writes its verdict into ValidationResult,
                            // and the next test reads it to decide whether to record a failure.
                            m_ObjValHelper.ValidatetSrcTransReqTimer(ValidationResult, m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, msgAcc, msgPSRDY, true);

                            if (ValidationResult.TestResult != TestResult.Pass)
                            {
                                /* Failure If PS_RDY is not sent */
                                TstrPSRdyMissing.AddMessageInd(msgPSRDY.ActualGlobalIndex);
                                // The timer failure goes on the PS_RDY error element under the
                                // PS_RDY's own index, so the report shows it among the PS_RDY
                                // problems.
                                TstrPSRdyMissing.AddErrorDescription("Failure in EPR's mode tSrcTransReqMax timer");
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("EPR's mode tSrcTransReqMax failure.AMS Ind: {0}", iPReq), DebLogIdentifier.LocalLog);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }

        /// <summary>
        /// Runs the checks that need only the request and its AMS: the response to Source
        /// Capabilities, interruption of another AMS, the sender role or SPR mode, and the VIF
        /// setting. Each check only adds indices, so one finding does not stop the others.
        /// </summary>
        private void Step1Validation(List<AtomicMessageSequence> amsList, PDMessage eprRequestMsg, AtomicMessageSequence EprRequestAMS, bool isSprMode)
        {
            SourceCapRespValidation(eprRequestMsg, EprRequestAMS, amsList);

            // An AMS at index 0 has no predecessor that it could interrupt.
            if (EprRequestAMS.AmsIndex > 0)
            {
                AtomicMessageSequence prevAMS = amsList.GetPrevAMS(EprRequestAMS.GlobalStIndex);
                if (prevAMS != null)
                {
                    // The request is flagged when the previous SOP AMS has a completion status
                    // other than NotApplicable and this AMS is none of the three exempt kinds. For
                    // example, a request inside a SRC_SourceCap_AMS is not flagged, whatever came
                    // before it.
                    if (prevAMS.AMSType == AMSType.SOP_AMS)
                    {
                        if (prevAMS.AMSCompletionStatus != AMSStatus.NotApplicable)
                        {
                            if (EprRequestAMS.m_AMSName != AMSName.SRC_SourceCap_AMS && EprRequestAMS.m_AMSName != AMSName.Response_to_Soft_Reset_AMS
                                && EprRequestAMS.m_AMSName != AMSName.Response_to_Type_C_Error_Recovery_AMS)
                            {
                                // The index recorded here is the message matched by the AMS's
                                // first element, not the request's own global index.
                                InNonInterruptible.AddMessageInd(EprRequestAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                            }
                        }
                    }

                }
            }

            /* Port_Power_Role for EPR_Request is always be UFP */
            if (eprRequestMsg.msgPwrRole == Port_Power_Role.SRC_DFP || isSprMode)
            {
                // Either cause adds the same entry, keyed by the request's global index.
                IsSrcSPRmode.AddMessageInd(eprRequestMsg.ActualGlobalIndex);
            }

            // The VIF value is nullable, and only an explicit No flags the request; a null value
            // adds nothing.
            Status? EPR_Supported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Support_As_Sink);
            if (EPR_Supported == Status.No)
            {
                EPRSupportedAsSnkValidation.AddMessageInd(eprRequestMsg.ActualGlobalIndex);
            }
        }

        /// <summary>
        /// Flags a request in the partner-sent SPR request AMS when the AMS just before it is a
        /// Source Capabilities AMS whose completion status is not NotApplicable. Because AmsIndex
        /// must be above 1, the first two AMSs are never checked.
        /// </summary>
        private void SourceCapRespValidation(PDMessage eprRequestMsg, AtomicMessageSequence EprRequestAMS, List<AtomicMessageSequence> amsList)
        {
            if (EprRequestAMS.AmsIndex > 1)
            {
                AtomicMessageSequence prevAMS = amsList.GetPrevAMS(EprRequestAMS.GlobalStIndex);
                if (prevAMS.m_AMSName == AMSName.SRC_SourceCap_AMS && prevAMS.AMSCompletionStatus != AMSStatus.NotApplicable)
                {
                    if (EprRequestAMS.m_AMSName == AMSName.SRC_PartnerSent_SPR_Request)
                    {
                        IsSrcSPRmode.AddMessageInd(eprRequestMsg.ActualGlobalIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Tester sends PS_RDY Message Validation
        /// </summary>
        private int TesterPS_RDYValidation(List<PDMessage> MsgLst, AtomicMessageSequence ReqMsgSeq, out PDMessage msgPSRDY)
        {
            msgPSRDY = null;
            // This is the position of the tester's PS_RDY in the AMS element list: 3 by default, 2
            // in the partner-sent SPR request AMS, 4 in a Source Capabilities AMS and 5 after a
            // Soft Reset. For example, a Response_to_Soft_Reset_AMS with five elements fails the
            // count test below, so PS_RDY is recorded as missing under the AMS start index.
            int PSR_RDY_Ind = 3;
            try
            {
                if (ReqMsgSeq.m_AMSName == AMSName.SRC_PartnerSent_SPR_Request)
                    PSR_RDY_Ind = 2;
                if (ReqMsgSeq.m_AMSName == AMSName.SRC_SourceCap_AMS)
                    PSR_RDY_Ind = 4;
                else if (ReqMsgSeq.m_AMSName == AMSName.Response_to_Soft_Reset_AMS) //SoftReset or Startup
                    PSR_RDY_Ind = 5;

                if (ReqMsgSeq.ExpAMS.AmsElement.Count > PSR_RDY_Ind)
                {
                    int indPSRDY = ReqMsgSeq.ExpAMS.AmsElement[PSR_RDY_Ind].ObtainedPDMsgIndex;
                    // An index of 0 or below means no packet was matched; nothing is recorded,
                    // msgPSRDY stays null, and the caller then skips the timer check.
                    if (indPSRDY > 0)
                    {
                        PDMessage PS_RDY = MsgLst[indPSRDY];
                        // A packet of any other type at that position counts as a missing PS_RDY
                        // and is recorded under the AMS start index.
                        if (PS_RDY.msgType != MsgType.PS_RDY)
                        {
                            TstrPSRdyMissing.AddMessageInd(ReqMsgSeq.GlobalStIndex);
                            TstrPSRdyMissing.AddErrorDescription("Tester's PS_RDY message is missing");
                        }
                        else
                        {
                            msgPSRDY = PS_RDY;
                        }
                    }
                }
                else
                {
                    TstrPSRdyMissing.AddMessageInd(ReqMsgSeq.GlobalStIndex);
                }



            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            // The position is returned even after an exception; the caller uses it only for
            // logging.
            return PSR_RDY_Ind;
        }

        /// <summary>
        /// Tester sends Accept Message Validation
        /// </summary>
        private int TesterAcceptValidation(List<PDMessage> MsgLst, AtomicMessageSequence ReqMsgSeq, out PDMessage msgAcc)
        {
            msgAcc = null;
            // This is the position of the tester's reply: 2 in a normal cycle, 4 after a Soft
            // Reset and 1 in the partner-sent SPR request AMS. For example, in a normal AMS with
            // three elements, position 2 exists and its matched packet is checked; with only two
            // elements, the Accept is recorded as missing under the AMS start index.
            int Accept_ind = 2; //Normal cycle

            try
            {
                if (ReqMsgSeq.m_AMSName == AMSName.Response_to_Soft_Reset_AMS) //SoftReset or Startup
                    Accept_ind = 4;
                else if (ReqMsgSeq.m_AMSName == AMSName.SRC_PartnerSent_SPR_Request)
                    Accept_ind = 1;
                else { }

                if (ReqMsgSeq.ExpAMS.AmsElement.Count > Accept_ind)
                {
                    int indAcc = ReqMsgSeq.ExpAMS.AmsElement[Accept_ind].ObtainedPDMsgIndex;
                    if (indAcc > 0)
                    {
                        // The mode is derived again from the DUT state at the AMS's first message,
                        // the same way as in ValidateCommonProc3_4.
                        m_ObjValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(ReqMsgSeq.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex, out PowerDataRoles dutDetails);
                        bool isSprMode = dutDetails.EPRContractStatus != EPRContractStates.EPR_Mode_Active;
                        PDMessage accMsg = MsgLst[indAcc];
                        if (isSprMode)
                        {
                            // In SPR mode the expected reply is Not_Supported; any other reply
                            // fails ValidationResult directly instead of adding to an error
                            // element.
                            if (accMsg.msgType != MsgType.NOT_SUPPORTED)
                            {
                                ValidationResult.UpdateTestResult(TestResult.Fail);
                                ValidationResult.UpdateTestDesc(string.Format("Tester did not respond with {0} to {1} message and {2} in SPR mode", MsgType.NOT_SUPPORTED.DeclaredName(), MsgType.EPR_Request.DeclaredName(), OriginType.Tester.DeclaredName()), -1, false);
                            }
                        }
                        else
                        {
                            // In EPR mode a reply on the ignore list is neither flagged nor
                            // returned, so the PS_RDY and timer checks are skipped for that
                            // request.
                            ComValIgnMod ignVal = ModuleExtension.GetMatchingElementNew(m_ObjValHelper.IgnoreList, accMsg.ActualGlobalIndex, false, CommonValTypeEn.COMMON_PROC_PD_EPR_Request_Validation, SkipCondition.None);
                            if (ignVal == null)
                            {
                                if (accMsg.msgType != MsgType.ACCEPT)
                                {
                                    // This failure is recorded under the packet's own index,
                                    // unlike the too-short case below, which uses the AMS start
                                    // index.
                                    TstrAccMissing.AddMessageInd(indAcc);
                                    TstrAccMissing.AddErrorDescription(string.Format("{0}'s {1} message is missing and {2} in EPR mode", OriginType.Tester.DeclaredName(), MsgType.ACCEPT.DeclaredName(), OriginType.Tester.DeclaredName()));
                                }
                                else
                                {
                                    msgAcc = accMsg;
                                }
                            }
                        }
                    }
                }
                else
                {
                    TstrAccMissing.AddMessageInd(ReqMsgSeq.GlobalStIndex);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return Accept_ind;
        }

        /// <summary>
        /// Assertion_1 passes only when the six elements named in the condition hold no indices.
        /// All seven elements are then mapped onto it, so their packets and descriptions appear in
        /// the report.
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                if (BefSourceCap.MsgInd.Count == 0 && InNonInterruptible.MsgInd.Count == 0 && IsSrcSPRmode.MsgInd.Count == 0
                    && EPRSupportedAsSnkValidation.MsgInd.Count == 0 && TstrAccMissing.MsgInd.Count == 0 && TstrPSRdyMissing.MsgInd.Count == 0)
                {
                    Assertion_1.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    Assertion_1.UpdateTestResult(TestResult.Fail);
                }
                MapPDPacketandErrorDescToTestResult(Assertion_1, BefSourceCap);
                MapPDPacketandErrorDescToTestResult(Assertion_1, InNonInterruptible);
                MapPDPacketandErrorDescToTestResult(Assertion_1, IsSrcSPRmode);
                MapPDPacketandErrorDescToTestResult(Assertion_1, EPRSupportedAsSnkValidation);
                MapPDPacketandErrorDescToTestResult(Assertion_1, TstrAccMissing);
                MapPDPacketandErrorDescToTestResult(Assertion_1, TstrPSRdyMissing);
                MapPDPacketandErrorDescToTestResult(Assertion_1, EPRRequestMissing);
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
                // Hands the objects built in InitTestRes to the shared results; Assertion_1
                // carries whatever outcome UpdateCommonTestDesc last gave it.
                ValidationResult.AddTest(Assertion_1);
                ObjErrResults_EleLst.AddCommChkElement(BefSourceCap);
                ObjErrResults_EleLst.AddCommChkElement(InNonInterruptible);
                ObjErrResults_EleLst.AddCommChkElement(IsSrcSPRmode);
                ObjErrResults_EleLst.AddCommChkElement(EPRSupportedAsSnkValidation);
                ObjErrResults_EleLst.AddCommChkElement(TstrAccMissing);
                ObjErrResults_EleLst.AddCommChkElement(TstrPSRdyMissing);
                ObjErrResults_EleLst.AddCommChkElement(EPRRequestMissing);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
