/*
 * Checks the DUT's responses to VCONN_Swap messages sent by the tester in the captured PD traffic
 * and turns what it finds into four assertion results. InitTestRes must run first because it
 * builds the error elements and assertions that every other method writes to. Validate walks each
 * PD mode's packet range, finds tester-sent VCONN_Swap packets and their AMS, and passes each one
 * to ValidateCommonProc17. That method reads three VIF fields into instance fields, looks up the
 * DUT's VCONN role at the swap, and sends the response to the step 1A or step 1B rules, which
 * record message indices into error elements. UpdateCommonTestDesc then derives pass/fail from
 * those elements, and AddTesttoMain registers elements and assertions with the result lists.
 */
using System;
using System.Collections.Generic;
using USB_PDModule.USBPD_Rev2;
using SelvaDex;
using TestCaseHelper;
using NorveVo;
using AppFrameWork;
using NorveVo.AMS_validation;
using USB_PDModule;
namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    /// <summary>
    /// Holds per-run state in its fields, so one instance collects errors across every VCONN_Swap
    /// found in a capture until the results are reported.
    /// </summary>
    class COMMON_PROC_PD_17_Tester_Sent_Vconn_swap_message : CommonProcedure
    {
        /// <summary>
        /// The four assertion results stay null until InitTestRes runs. UpdateCommonTestDesc sets
        /// their verdicts and AddTesttoMain attaches them to ValidationResult.
        /// </summary>
        private PDTestResult Assertion_1 = null;
        private PDTestResult Assertion_2 = null;
        private PDTestResult Assertion_3 = null;
        private PDTestResult Assertion_4 = null;
        /// <summary>
        /// Collects swaps with no usable DUT response, Wait responses the VIF does not allow, and
        /// retry counts above nCtsWaitCount. It is keyed by AMS index or by response message index,
        /// depending on the path.
        /// </summary>
        private PD_Error_Element TstrResentVconnSwap = null;
        private PD_Error_Element VconnSwapWaitResp = null;
        /// <summary>
        /// Receives Reject and Not_Supported responses that the step 1A or 1B rules do not allow.
        /// </summary>
        private PD_Error_Element VconnSwapRejectResp = null;
        /// <summary>
        /// Receives Accept responses that the VIF fields do not permit.
        /// </summary>
        private PD_Error_Element VconnSwapAcceptResp = null;
        /// <summary>
        /// Used only by step 1B, for a response that is none of Wait, Reject, Not_Supported or
        /// Accept.
        /// </summary>
        private PD_Error_Element Err_noAcc = null;
        /// <summary>
        /// Receives a PS_RDY that is missing or falls outside the tVconnSourceOn window after
        /// Accept.
        /// </summary>
        private PD_Error_Element Err_noPS_RDY = null;
        /// <summary>
        /// The three VIF statuses start as Unknown and are overwritten on each ValidateCommonProc17
        /// call. Unknown or null matches neither Yes nor No, so checks against a specific value
        /// fail while a field is undetermined.
        /// </summary>
        private Status? vConnSwapToOnSupported = Status.Unknown;
        private Status? type_C_Source_VCONN = Status.Unknown;
        private Status? vConnSwapToOffSupported = Status.Unknown;
        public COMMON_PROC_PD_17_Tester_Sent_Vconn_swap_message(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper)
            : base(objConfigHelper, objValHelper)
        {
        }
        /// <summary>
        /// Must be called before Validate, UpdateCommonTestDesc or AddTesttoMain. Those methods
        /// dereference these objects, and any null reference there ends up in their catch blocks.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                // Both the element list and the overall result are tagged with the same procedure
                // enum, so reports from this class group under COMMON.PROC.PD.17.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.PD_COMMON_PROC_17_Tester_Sent_Vconn_Swap);
                ValidationResult = new PDTestResult(CommonValTypeEn.PD_COMMON_PROC_17_Tester_Sent_Vconn_Swap.DeclaredName());
                Assertion_1 = new PDTestResult("VCONN present check");
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD.17#1";
                Assertion_2 = new PDTestResult("PS_RDY is missing");
                Assertion_2.TestAssertionDesc = "COMMON.PROC.PD.17#2";
                Assertion_3 = new PDTestResult("VCONN present check");
                Assertion_3.TestAssertionDesc = "COMMON.PROC.PD.17#3";
                Assertion_4 = new PDTestResult("tVONNSourceOff timer check");
                Assertion_4.TestAssertionDesc = "COMMON.PROC.PD.17#4";
                // The current value of nCtsWaitCount is formatted into the title once, when the
                // element is created.
                TstrResentVconnSwap = new PD_Error_Element(string.Format("Tester has resent VCONN_Swap for {0} times", PDSpecLimits.nCtsWaitCount));
                TstrResentVconnSwap.UpdateDescriptionID(CommonProcedure_PD_Error.PD_COMMON_PROC_17_Tester_Has_ReSent_Vconn_Swap);
                VconnSwapWaitResp = new PD_Error_Element("VCONN_Swap Wait response");
                VconnSwapWaitResp.UpdateDescriptionID(CommonProcedure_PD_Error.PD_COMMON_PROC_17_Tester_Has_ReSent_Vconn_Swap);
                VconnSwapRejectResp = new PD_Error_Element("VCONN_Swap Reject response");
                VconnSwapRejectResp.UpdateDescriptionID(CommonProcedure_PD_Error.PD_COMMON_PROC_17_Vconn_Swap_Reject_Response);
                VconnSwapAcceptResp = new PD_Error_Element("VCONN_Swap Accept response");
                VconnSwapAcceptResp.UpdateDescriptionID(CommonProcedure_PD_Error.PD_COMMON_PROC_17_Vconn_swap_Accept_Response);
                // Updating limit error messages
                Err_noAcc = new PD_Error_Element("DUT didn't initiate Accept");
                Err_noAcc.UpdateDescriptionID(CommonProcedure_PD_Error.PD_COMMON_AMS_ACCEPT_NOT_DETECTED);
                Err_noPS_RDY = new PD_Error_Element("DUT didn't initiate PS_RDY");
                Err_noPS_RDY.UpdateDescriptionID(CommonProcedure_PD_Error.PD_COMMON_AMS_PSRDY_NOT_DETECTED);
            }
            catch (Exception ex)
            {
                // Any failure here is only logged. Fields created before the failure stay set and
                // the rest stay null.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        public override PDTestResult ValidationResult { get; set; }
        /// <summary>
        /// Validation only starts if the capture contains at least one VCONN_Swap. UpdateTestRes
        /// mirrors that result, so a capture without a swap validates nothing.
        /// </summary>
        public override void Validate(bool isTestCaseVal = false, int stInd = 00, int spInd = 00)
        {
            try
            {
                bool retVal = false;
                m_ObjValHelper.IsSpecificMsgFound(ref retVal, MsgType.VCONN_Swap, true, VDM_CMD.DisplayPortConfig, VDM_CMD_Type.ACK);
                UpdateTestRes = retVal;
                if (retVal == true)
                {
                    // The loop indexes PDModeInfo with keys 0 to Count-1, so the keys must be
                    // contiguous from zero. A missing key throws, and the catch below ends the
                    // whole validation.
                    Dictionary<int, PDModeDetails> PDModeInfo = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex;
                    List<PDMessage> totalMsgList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    List<NorveVo.AMS_validation.AtomicMessageSequence> totalAmsList = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                    for (int l_eachModeInd = 0; l_eachModeInd < PDModeInfo.Count; l_eachModeInd++)
                    {
                        PD_Spec_Revision specVersion = PDModeInfo[l_eachModeInd].rev;
                        m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(l_eachModeInd, out int l_stInd, out int l_spInd, totalAmsList);

                        // Gets the inclusive packet range for this mode. The inner loop includes
                        // pktSpInd, so that last packet is also examined.
                        m_ObjValHelper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(l_eachModeInd, out int pktStInd, out int pktSpInd, totalMsgList);
                        for (int l_outInd = pktStInd; l_outInd <= pktSpInd; l_outInd++)
                        {
                            PDMessage l_pdMsg = totalMsgList[l_outInd];
                            // Only tester-originated VCONN_Swap packets count. DUT-initiated swaps
                            // are ignored by this procedure.
                            if (l_pdMsg.msgType == MsgType.VCONN_Swap && l_pdMsg.IsTesterMsg == true)
                            {
                                /// Increase the total packets validated count
                                TotalPacketsValidated += 1;
                                // Maps the packet's global index to its AMS. A packet with no AMS
                                // is counted as validated but gets no further checks.
                                AtomicMessageSequence l_vdmReqObj = totalAmsList.GetAMSForMsg(l_pdMsg.ActualGlobalIndex);
                                if (l_vdmReqObj != null)
                                {
                                    // The AMS is validated only when the ignore list returns an
                                    // element matching this AMS index and procedure type. A null
                                    // match skips the swap.
                                    ComValIgnMod l_ignMod = m_ObjValHelper.IgnoreList.GetMatchingElement(l_vdmReqObj.AmsIndex, true, CommonValTypeEn.PD_COMMON_PROC_17_Tester_Sent_Vconn_Swap);
                                    if (l_ignMod != null)
                                        ValidateCommonProc17(totalMsgList, l_vdmReqObj, specVersion);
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
            finally
            {
                // Runs in the finally block, so the count is logged even when an exception stopped
                // the loop part way through.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("Validated: {0} {1} packets", TotalPacketsValidated, MsgType.VCONN_Swap.DeclaredName()));
            }
        }
        /// <summary>
        /// specRev defaults to Rev_3_0 when a caller omits it. Step 1A and 1B handle Rev_1_0 and
        /// Rev_2_0 as special cases, so the default changes which Reject and Not_Supported
        /// responses are flagged.
        /// </summary>
        public void ValidateCommonProc17(List<PDMessage> totalMessageList, AtomicMessageSequence vconnSwapAMS, PD_Spec_Revision specRev = PD_Spec_Revision.Rev_3_0)
        {
            // The VIF fields are re-read on every call and stored in instance fields.
            // ValidateStep1A and ValidateStep1B read these fields, so they must only run after
            // this method has filled them.
            vConnSwapToOnSupported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_VCONN_SWAP_TO_ON_SUPPORTED);

            type_C_Source_VCONN = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_0_6_USB_TYPE_C_SET_SOURCE_VCONN_CAPABILITY);

            vConnSwapToOffSupported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_VCONN_SWAP_TO_OFF_SUPPORTED);

            try
            {
                PowerDataRoles stateMachinePowerDataRole;
                // The role is taken at the first AMS element, the tester's VCONN_Swap itself. The
                // DUT's VCONN state just before the swap decides which rule set applies.
                m_ObjValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(vconnSwapAMS.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex, out stateMachinePowerDataRole);
                // The DUT is not currently the VCONN source, so the swap asks it to turn VCONN on.
                // Responses are judged against the swap-to-on rules of step 1A.
                if (!stateMachinePowerDataRole.IsVconnSource)
                {
                    // An AMS with fewer than two elements has no response slot, so the swap is
                    // recorded as unanswered under its AMS index.
                    if (vconnSwapAMS.ExpAMS.AmsElement.Count < 2)
                    {
                        TstrResentVconnSwap.AddMessageInd(vconnSwapAMS.AmsIndex);
                        TstrResentVconnSwap.AddErrorDescription(string.Format("{0} failed to respond to {1} message.", OriginType.DUT.DeclaredName(), MsgType.VCONN_Swap.DeclaredName()));
                    }
                    else
                    {
                        // A negative obtained index means the response element was expected but no
                        // matching packet was captured.
                        int responseMsgInd = vconnSwapAMS.ExpAMS.AmsElement[1].FirstObtainedPDMsgIndex;
                        if (responseMsgInd < 0)
                        {
                            TstrResentVconnSwap.AddMessageInd(vconnSwapAMS.AmsIndex);
                            TstrResentVconnSwap.AddErrorDescription(string.Format("{0} failed to respond to {1} message.", OriginType.DUT.DeclaredName(), MsgType.VCONN_Swap.DeclaredName()));
                        }
                        else
                        {
                            PDMessage vconnSwapResponseMsg = totalMessageList[responseMsgInd];
                            if (vconnSwapResponseMsg != null)
                            {
                                /// Validation for step 1A
                                vconnSwapAMS = ValidateStep1A(vconnSwapAMS, vconnSwapResponseMsg, specRev);
                            }
                            else
                            {
                                TstrResentVconnSwap.AddMessageInd(vconnSwapAMS.AmsIndex);
                                TstrResentVconnSwap.AddErrorDescription(string.Format("{0} failed to respond to {1} message.", OriginType.DUT.DeclaredName(), MsgType.VCONN_Swap.DeclaredName()));
                            }
                        }
                    }

                    /// validate PS_RDY
                    if (vconnSwapAMS.SecAMSStat == AMSStatus_Secondary.NoState)
                        UutPsRdyValidation(vconnSwapAMS);

                }
                else
                {
                    // The DUT is already VCONN source, so the swap asks it to give up VCONN. The
                    // same response-lookup steps lead to the step 1B rules instead.
                    if (vconnSwapAMS.ExpAMS.AmsElement.Count < 2)
                    {
                        TstrResentVconnSwap.AddMessageInd(vconnSwapAMS.AmsIndex);
                        TstrResentVconnSwap.AddErrorDescription(string.Format("{0} failed to respond to {1} message.", OriginType.DUT.DeclaredName(), MsgType.VCONN_Swap.DeclaredName()));
                    }
                    else
                    {
                        int responseMsgInd = vconnSwapAMS.ExpAMS.AmsElement[1].FirstObtainedPDMsgIndex;
                        if (responseMsgInd < 0)
                        {
                            TstrResentVconnSwap.AddMessageInd(vconnSwapAMS.AmsIndex);
                            TstrResentVconnSwap.AddErrorDescription(string.Format("{0} failed to respond to {1} message.", OriginType.DUT.DeclaredName(), MsgType.VCONN_Swap.DeclaredName()));
                        }
                        else
                        {
                            PDMessage vconnSwapResponseMsg = totalMessageList[responseMsgInd];
                            if (vconnSwapResponseMsg != null)
                            {
                                /// Validation for step 1B
                                vconnSwapAMS = ValidateStep1B(vconnSwapAMS, vconnSwapResponseMsg, specRev);
                            }
                            else
                            {
                                TstrResentVconnSwap.AddMessageInd(vconnSwapAMS.AmsIndex);
                                TstrResentVconnSwap.AddErrorDescription(string.Format("{0} failed to respond to {1} message.", OriginType.DUT.DeclaredName(), MsgType.VCONN_Swap.DeclaredName()));
                            }
                        }
                    }

                    /// Check the VCONN level at the tester's PS_RDY
                    if (vconnSwapAMS.ExpAMS.AmsElement.Count > 2)
                    {
                        int possibleUnexpectedPKTInd = vconnSwapAMS.ExpAMS.AmsElement[2].FirstObtainedPDMsgIndex;
                        if (possibleUnexpectedPKTInd > 0)
                        {
                            PDMessage unexpectedPKT = totalMessageList[possibleUnexpectedPKTInd];
                            if (unexpectedPKT != null)
                            {
                                if (unexpectedPKT.msgType == MsgType.PS_RDY && unexpectedPKT.IsTesterMsg)
                                {
                                    // The ADC channel follows the active CC line. A value of 1
                                    // selects one feedback channel and any other value selects the
                                    // other, so the initial assignment is always replaced.
                                    int ccLineActive = m_ObjConfigHelper.m_objPDCtrl.GetCCLineActive();
                                    double vconnValue = 0.0;
                                    LSADC_Channel VConn = LSADC_Channel.PCB_THERM_ADC_CH_LS_0p9_VCONN_FB_LS;
                                    if (ccLineActive == 1)
                                    {
                                        VConn = LSADC_Channel.PCB_THERM_ADC_CH_LS_1p5_VCONN_FB_RLINE;
                                    }
                                    else
                                    {
                                        VConn = LSADC_Channel.PCB_THERM_ADC_CH_LS_2p4_VCONN_FB_VLINE;
                                    }

                                    // VCONN is sampled at the tester PS_RDY's start time, using
                                    // the chosen channel as the real-time data index.
                                    vconnValue = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)VConn, unexpectedPKT.dStartTime);
                                    // The comparison is inclusive, so a reading exactly equal to
                                    // VConn_Min_V or VConn_Max_V is treated as out of range and
                                    // written to the debug log with the method name.
                                    if (vconnValue <= PDSpecLimits.VConn_Min_V || vconnValue >= PDSpecLimits.VConn_Max_V)
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("{0} , VbusNonCC = {1}v", System.Reflection.MethodBase.GetCurrentMethod().Name, vconnValue));
                                    }
                                }
                                else
                                {
                                    // A third element that is not a tester PS_RDY is logged as a
                                    // missing PS_RDY, without changing any error element.
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("{0} , {1} not found", System.Reflection.MethodBase.GetCurrentMethod().Name, MsgType.PS_RDY.DeclaredName()));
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
        /// Looks up the obtained Accept and PS_RDY packets in the expected AMS. The out value tmpp
        /// is not used. This checks that PS_RDY follows Accept within tVconnSourceOnMax_ms.
        /// </summary>
        private void UutPsRdyValidation(AtomicMessageSequence vConnSwapAMS)
        {
            int msg1Index = -1, msg2Index = -1, tmpp = -1;
            msg1Index = vConnSwapAMS.ExpAMS.GetObtIndex(MsgType.Accept, out tmpp);
            PDMessage acceptMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msg1Index);
            msg2Index = vConnSwapAMS.ExpAMS.GetObtIndex(MsgType.PS_RDY, out tmpp);
            PDMessage psRdyMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msg2Index);
            if (psRdyMsg == null)
            {
                // A missing PS_RDY is recorded against the second AMS element's obtained index,
                // the DUT's response, and no description text is added.
                Err_noPS_RDY.AddMessageInd(vConnSwapAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex);
            }

            if (psRdyMsg != null)
            {
                // Check for occurence of PS_RDY within tVconnSourceOn
                double diff = psRdyMsg.dStartTime - acceptMsg.dStopTime;
                // The message times are scaled by 1000 to compare with the millisecond limit. For
                // example, an Accept that stops at 2.000 and a PS_RDY that starts at 2.030 give 30
                // ms, which must not exceed tVconnSourceOnMax_ms.
                diff *= 1000.0;
                // A negative difference, meaning PS_RDY starts before Accept ends, also fails. The
                // window is closed at both ends, so 0 ms and exactly the maximum both pass.
                if ((diff >= 0) && (diff <= PDSpecLimits.tVconnSourceOnMax_ms))
                {
                    //No Errors
                }
                else
                {
                    // Error, PS_RDY timeout
                    Err_noPS_RDY.AddMessageInd(vConnSwapAMS.ExpAMS.AmsElement[2].ObtainedPDMsgIndex);
                    Err_noPS_RDY.AddErrorDescription(string.Format("tVconnSourceOn max timer fails. AMS Ind: {0}", vConnSwapAMS.AmsIndex));
                }


            }
        }

        public override void UpdateCommonTestDesc()
        {
            // Each verdict depends on the error elements' index counts, so this must run after
            // Validate has processed every swap in the capture.
            try
            {
                /// Check for TstrResentVconnSwap
                if (TstrResentVconnSwap.MsgInd.Count == 00 && VconnSwapWaitResp.MsgInd.Count == 00 && VconnSwapRejectResp.MsgInd.Count == 00 && VconnSwapAcceptResp.MsgInd.Count == 00 && Err_noAcc.MsgInd.Count == 00)
                {
                    Assertion_1.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    Assertion_1.UpdateTestResult(TestResult.Failed);
                }
                // Copies each element's packets and descriptions into Assertion_1, whether it
                // passed or failed.
                MapPDPacketandErrorDescToTestResult(Assertion_1, TstrResentVconnSwap);
                MapPDPacketandErrorDescToTestResult(Assertion_1, VconnSwapWaitResp);
                MapPDPacketandErrorDescToTestResult(Assertion_1, VconnSwapRejectResp);
                MapPDPacketandErrorDescToTestResult(Assertion_1, VconnSwapAcceptResp);
                MapPDPacketandErrorDescToTestResult(Assertion_1, Err_noAcc);

                // Assertions 2, 3 and 4 all take their verdict from the Err_noPS_RDY count. Each
                // then has a different element mapped into it for the reported packets.
                if (Err_noPS_RDY.MsgInd.Count == 0)
                {
                    Assertion_2.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    Assertion_2.UpdateTestResult(TestResult.Failed);
                }
                MapPDPacketandErrorDescToTestResult(Assertion_2, Err_noPS_RDY);

                if (Err_noPS_RDY.MsgInd.Count == 0)
                {
                    Assertion_3.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    Assertion_3.UpdateTestResult(TestResult.Failed);
                }
                MapPDPacketandErrorDescToTestResult(Assertion_3, VconnSwapWaitResp);

                if (Err_noPS_RDY.MsgInd.Count == 0)
                {
                    Assertion_4.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    Assertion_4.UpdateTestResult(TestResult.Failed);
                }
                MapPDPacketandErrorDescToTestResult(Assertion_4, VconnSwapAcceptResp);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Registers the six error elements and then the four assertions. InitTestRes must have
        /// run, or the null references are caught and logged here.
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                ObjErrResults_EleLst.AddCommChkElement(TstrResentVconnSwap);
                ObjErrResults_EleLst.AddCommChkElement(VconnSwapWaitResp);
                ObjErrResults_EleLst.AddCommChkElement(VconnSwapRejectResp);
                ObjErrResults_EleLst.AddCommChkElement(VconnSwapAcceptResp);
                ObjErrResults_EleLst.AddCommChkElement(Err_noAcc);
                ObjErrResults_EleLst.AddCommChkElement(Err_noPS_RDY);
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

        /// <summary>
        /// Reads the retry count of the first AMS element, the tester's VCONN_Swap. Only a count
        /// strictly above nCtsWaitCount is an error. For example, with a limit of 3, a RetryCount
        /// of 3 passes and 4 is recorded.
        /// </summary>
        public void WaitMessage_CountCheck(AtomicMessageSequence vconnSwapAMS, PDMessage vconnSwapResponseMsg)
        {
            try
            {
                int retryCount = vconnSwapAMS.ExpAMS.AmsElement[0].RetryCount;
                if (retryCount > PDSpecLimits.nCtsWaitCount)
                {
                    // The error is keyed to the DUT's Wait message index, not the AMS index used
                    // by the unanswered-swap errors.
                    TstrResentVconnSwap.AddMessageInd(vconnSwapResponseMsg.ActualGlobalIndex);
                    TstrResentVconnSwap.AddErrorDescription(string.Format("VCONN_Swap retry count is more than {0}", PDSpecLimits.nCtsWaitCount));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Step 1A: the DUT is not VCONN source. Wait is allowed only when the VIF declares swap-to-on
        /// or Type-C VCONN sourcing. Accept fails when either of those fields is No. Any response
        /// other than Wait, Reject, Not_Supported or Accept counts as no response.
        /// </summary>
        public AtomicMessageSequence ValidateStep1A(AtomicMessageSequence vconnSwapAMS, PDMessage vconnSwapResponseMsg, PD_Spec_Revision specRev)
        {
            try
            {
                // A Wait response is allowed when either VIF field is Yes. The resend count is
                // then checked against nCtsWaitCount.
                if (vconnSwapResponseMsg.msgType == MsgType.Wait)
                {
                    /// VCONN_SWAP_TO_ON_SUPPORTED set
                    if (vConnSwapToOnSupported == Status.Yes || type_C_Source_VCONN == Status.Yes)
                    {
                        WaitMessage_CountCheck(vconnSwapAMS, vconnSwapResponseMsg);
                    }
                    else
                    {
                        // A Wait that the VIF does not allow is recorded against the response
                        // packet without adding a description.
                        TstrResentVconnSwap.AddMessageInd(vconnSwapResponseMsg.ActualGlobalIndex);
                    }
                }
                else if (vconnSwapResponseMsg.msgType == MsgType.Reject)
                {
                    // A Reject from a Type-A DUT is never flagged. DUT types other than Type-A and
                    // PD_0_6_TypeC also fall through this branch without an error.
                    if (ModuleHelper.DUTType == USBPDDeviceType.PD_0_6_TypeA || ModuleHelper.DUTType == USBPDDeviceType.PD_TypeA)
                    {
                        // According to PD spec DUT does not need to reject
                    }
                    else if (ModuleHelper.DUTType == USBPDDeviceType.PD_0_6_TypeC)
                    {
                        // For a Type-C DUT, any Reject is accepted under Rev_1_0. Under Rev_2_0 it
                        // is accepted only when swap-to-on is Yes. Under any other revision, such
                        // as the Rev_3_0 default, the Reject is always recorded.
                        if (specRev == PD_Spec_Revision.Rev_1_0)
                        {
                            /// DUT needs accpet/reject for SOP' PRSwap
                        }
                        else if (vConnSwapToOnSupported == Status.Yes && specRev == PD_Spec_Revision.Rev_2_0)
                        {
                            /// DUT needs accpet/reject for SOP'
                        }
                        else
                        {
                            VconnSwapRejectResp.AddMessageInd(vconnSwapResponseMsg.ActualGlobalIndex);
                            VconnSwapRejectResp.AddErrorDescription(string.Format("{0} respond {1} to VCONN_Swap message and {2} type is {3} and PD spec Revision is {4} and {5} field is set to {6}", OriginType.DUT.DeclaredName(), vconnSwapResponseMsg.msgType.DeclaredName(), OriginType.DUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName(), specRev.DeclaredName(), USB_PD_Module_C2_Enums.PD_VCONN_SWAP_TO_ON_SUPPORTED.DeclaredName(), vConnSwapToOnSupported?.DeclaredName()));
                        }
                    }
                }
                else if (vconnSwapResponseMsg.msgType == MsgType.NotSupported)
                {
                    // Not_Supported is flagged for every DUT that is not PD_0_6_TypeC, and for a
                    // Type-C DUT that declares swap-to-on Yes. For example, a Type-C DUT with
                    // swap-to-on No is not flagged.
                    if (ModuleHelper.DUTType != USBPDDeviceType.PD_0_6_TypeC || vConnSwapToOnSupported == Status.Yes)
                    {
                        VconnSwapRejectResp.AddMessageInd(vconnSwapResponseMsg.ActualGlobalIndex);
                        VconnSwapRejectResp.AddErrorDescription(string.Format("{0} respond {1} to VCONN_Swap message and {2} type is {3} and ", OriginType.DUT.DeclaredName(), vconnSwapResponseMsg.msgType.DeclaredName(), OriginType.DUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName())
                            + string.Format("{0} VIF field set to {1}", USB_PD_Module_C2_Enums.PD_VCONN_SWAP_TO_ON_SUPPORTED.DeclaredName(), vConnSwapToOnSupported?.DeclaredName()));
                    }
                }
                else if (vconnSwapResponseMsg.msgType == MsgType.Accept)
                {
                    // Accept fails only when a field is explicitly No. If both fields are Unknown,
                    // neither comparison matches, so the Accept passes.
                    if (vConnSwapToOnSupported == Status.No || type_C_Source_VCONN == Status.No)
                    {
                        VconnSwapAcceptResp.AddMessageInd(vconnSwapResponseMsg.ActualGlobalIndex);
                        VconnSwapAcceptResp.AddErrorDescription(string.Format("{0} respond {1} to VCONN_Swap message and {2} field is set to {3} and {4} field is set to {5}", OriginType.DUT.DeclaredName(), vconnSwapResponseMsg.msgType.DeclaredName(), USB_PD_Module_C2_Enums.PD_VCONN_SWAP_TO_ON_SUPPORTED.DeclaredName(), vConnSwapToOnSupported?.DeclaredName(), USB_PD_Module_C2_Enums.PD_0_6_USB_TYPE_C_SET_SOURCE_VCONN_CAPABILITY.DeclaredName(), type_C_Source_VCONN?.DeclaredName()));
                    }
                    else
                    {
                        /// All good
                    }
                }
                else
                {
                    // A response of any other type is treated as no response and recorded under
                    // the AMS index.
                    TstrResentVconnSwap.AddMessageInd(vconnSwapAMS.AmsIndex);
                    TstrResentVconnSwap.AddErrorDescription(string.Format("{0} failed to respond to {1} message.", OriginType.DUT.DeclaredName(), MsgType.VCONN_Swap.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // The AMS is returned unchanged. The method reports only through the error elements,
            // and an exception leaves whatever errors were added before it.
            return vconnSwapAMS;
        }
        /// <summary>
        /// Step 1B: the DUT is VCONN source. Wait and Accept are valid only when swap-to-off is
        /// Yes, together with either Type-C VCONN sourcing set to Yes, or set to No on a Type-A
        /// DUT. Any other response type is recorded as a missing Accept.
        /// </summary>
        public AtomicMessageSequence ValidateStep1B(AtomicMessageSequence vconnSwapAMS, PDMessage vconnSwapResponseMsg, PD_Spec_Revision specRev)
        {
            try
            {
                // condMet is shared by the Wait and Accept branches. Each call takes exactly one
                // branch, so the flag never carries over between them.
                bool condMet = false;
                if (vconnSwapResponseMsg.msgType == MsgType.Wait)
                {
                    // Wait is valid with swap-to-off Yes plus Type-C VCONN sourcing Yes. It is
                    // also valid with swap-to-off Yes and sourcing No, but only on a Type-A DUT.
                    if (type_C_Source_VCONN == Status.Yes && vConnSwapToOffSupported == Status.Yes)
                    {
                        condMet = true;
                    }
                    else if (type_C_Source_VCONN == Status.No && vConnSwapToOffSupported == Status.Yes && (ModuleHelper.DUTType == USBPDDeviceType.PD_0_6_TypeA || ModuleHelper.DUTType == USBPDDeviceType.PD_TypeA))
                    {
                        condMet = true;
                    }
                    if (condMet == false)
                    {
                        // Wrong wait message
                        TstrResentVconnSwap.AddMessageInd(vconnSwapResponseMsg.ActualGlobalIndex);
                        TstrResentVconnSwap.AddErrorDescription(string.Format("{0} respond {1} to VCONN_Swap message and ", OriginType.DUT.DeclaredName(), vconnSwapResponseMsg.msgType.DeclaredName())
                            + string.Format("{0} field is set to {1} and {2} field is set to {3} and {4} is {5}", USB_PD_Module_C2_Enums.PD_VCONN_SWAP_TO_OFF_SUPPORTED.DeclaredName(), vConnSwapToOffSupported?.DeclaredName(), USB_PD_Module_C2_Enums.PD_0_6_USB_TYPE_C_SET_SOURCE_VCONN_CAPABILITY.DeclaredName(), type_C_Source_VCONN?.DeclaredName(), OriginType.DUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName()));
                    }
                    else
                    {
                        // A permitted Wait still fails if the tester had to resend VCONN_Swap more
                        // than nCtsWaitCount times.
                        WaitMessage_CountCheck(vconnSwapAMS, vconnSwapResponseMsg);
                    }

                }
                else if (vconnSwapResponseMsg.msgType == MsgType.Reject)
                {
                    // A Reject is always flagged under Rev_2_0. Under Rev_1_0 it is flagged only
                    // if a condition below holds. Under any other revision it is not flagged.
                    if (specRev == PD_Spec_Revision.Rev_2_0)
                    {
                        VconnSwapRejectResp.AddMessageInd(vconnSwapResponseMsg.ActualGlobalIndex);
                        VconnSwapRejectResp.AddErrorDescription(string.Format("{0} respond {1} to VCONN_Swap message and PD spec Revision is {2}", OriginType.DUT.DeclaredName(), vconnSwapResponseMsg.msgType.DeclaredName(), specRev.DeclaredName()));
                    }
                    else if (specRev == PD_Spec_Revision.Rev_1_0)
                    {
                        // Under Rev_1_0, a Reject is flagged when swap-to-on is Yes, Type-C VCONN
                        // sourcing is Yes, or the DUT is PD_0_6_TypeC.
                        if (vConnSwapToOnSupported == Status.Yes || type_C_Source_VCONN == Status.Yes || ModuleHelper.DUTType == USBPDDeviceType.PD_0_6_TypeC)
                        {
                            VconnSwapRejectResp.AddMessageInd(vconnSwapResponseMsg.ActualGlobalIndex);
                            VconnSwapRejectResp.AddErrorDescription(string.Format("{0} respond {1} to VCONN_Swap message and {2} type is {3} and PD spec Revision is {4} ", OriginType.DUT.DeclaredName(), vconnSwapResponseMsg.msgType.DeclaredName(), OriginType.DUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName(), specRev.DeclaredName())
                                + string.Format("and {0} is {1} and {2} is {3}", USB_PD_Module_C2_Enums.PD_0_6_USB_TYPE_C_SET_SOURCE_VCONN_CAPABILITY.DeclaredName(), type_C_Source_VCONN?.DeclaredName(), USB_PD_Module_C2_Enums.PD_VCONN_SWAP_TO_ON_SUPPORTED.DeclaredName(), vConnSwapToOnSupported?.DeclaredName()));
                        }
                    }
                }
                else if (vconnSwapResponseMsg.msgType == MsgType.NotSupported)
                {
                    // The same scheme as Reject with the revisions swapped: Not_Supported is
                    // always flagged under Rev_1_0, conditionally under Rev_2_0, and never under
                    // other revisions.
                    if (specRev == PD_Spec_Revision.Rev_1_0)
                    {
                        VconnSwapRejectResp.AddMessageInd(vconnSwapResponseMsg.ActualGlobalIndex);
                        VconnSwapRejectResp.AddErrorDescription(string.Format("{0} respond {1} to VCONN_Swap message and PD spec Revision is {2}", OriginType.DUT.DeclaredName(), vconnSwapResponseMsg.msgType.DeclaredName(), specRev.DeclaredName()));
                    }
                    else if (specRev == PD_Spec_Revision.Rev_2_0)
                    {
                        if (vConnSwapToOnSupported == Status.Yes || type_C_Source_VCONN == Status.Yes || ModuleHelper.DUTType == USBPDDeviceType.PD_0_6_TypeC)
                        {
                            VconnSwapRejectResp.AddMessageInd(vconnSwapResponseMsg.ActualGlobalIndex);
                            VconnSwapRejectResp.AddErrorDescription(string.Format("{0} respond {1} to VCONN_Swap message and {2} type is {3} and PD spec Revision is {4} ", OriginType.DUT.DeclaredName(), vconnSwapResponseMsg.msgType.DeclaredName(), OriginType.DUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName(), specRev.DeclaredName())
                            + string.Format("and {0} is {1} and {2} is {3}", USB_PD_Module_C2_Enums.PD_0_6_USB_TYPE_C_SET_SOURCE_VCONN_CAPABILITY.DeclaredName(), type_C_Source_VCONN?.DeclaredName(), USB_PD_Module_C2_Enums.PD_VCONN_SWAP_TO_ON_SUPPORTED.DeclaredName(), vConnSwapToOnSupported?.DeclaredName()));
                        }
                    }
                }
                else if (vconnSwapResponseMsg.msgType == MsgType.Accept)
                {
                    // The Accept conditions match the Wait conditions above. Swap-to-off must be
                    // Yes, and either sourcing is Yes or it is No on a Type-A DUT.
                    if (vConnSwapToOffSupported == Status.Yes && type_C_Source_VCONN == Status.Yes)
                    {
                        condMet = true;
                    }
                    else if (vConnSwapToOffSupported == Status.Yes && type_C_Source_VCONN == Status.No && (ModuleHelper.DUTType == USBPDDeviceType.PD_0_6_TypeA || ModuleHelper.DUTType == USBPDDeviceType.PD_TypeA))
                    {
                        condMet = true;
                    }
                    if (condMet == false)
                    {
                        VconnSwapAcceptResp.AddMessageInd(vconnSwapResponseMsg.ActualGlobalIndex);
                        VconnSwapAcceptResp.AddErrorDescription(string.Format("{0} respond {1} to VCONN_Swap message and ", OriginType.DUT.DeclaredName(), vconnSwapResponseMsg.msgType.DeclaredName()) +
                            string.Format("{0} field is set to {1} and {2} field is set to {3} and {4} type is {5}", USB_PD_Module_C2_Enums.PD_VCONN_SWAP_TO_OFF_SUPPORTED.DeclaredName(), vConnSwapToOffSupported?.DeclaredName(), USB_PD_Module_C2_Enums.PD_0_6_USB_TYPE_C_SET_SOURCE_VCONN_CAPABILITY.DeclaredName(), type_C_Source_VCONN?.DeclaredName(), OriginType.DUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName()));
                    }
                    else
                    {
                        /// Accept all good
                    }
                }
                else
                {
                    // Any other response type lands in Err_noAcc, keyed by the response packet's
                    // global index, with the received type in the description.
                    Err_noAcc.AddMessageInd(vconnSwapResponseMsg.ActualGlobalIndex);
                    Err_noAcc.AddErrorDescription(string.Format("{0} responded {1} to VCONN_Swap message.", OriginType.DUT.DeclaredName(), vconnSwapResponseMsg.msgType.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return vconnSwapAMS;
        }
    }
}
