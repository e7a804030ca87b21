/*
 * Checks a captured USB PD trace for VCONN_Swap exchanges started by the UUT and grades them
 * against the VIF fields VCONN_Swap_To_On_Supported and VCONN_Swap_To_Off_Supported and against
 * PS_RDY timing. InitTestRes builds four assertion results and six error elements. Validate reads
 * the VIF fields, then walks each supported PD mode's range of atomic message sequences and passes
 * every VCONN_Swap sequence it finds to Step1Validation and Step2Validation, which record
 * offending message indices in the error elements. UpdateCommonTestDesc turns those elements into
 * Fail or NA per assertion, and AddTesttoMain attaches them to the overall result. Every field
 * starts null, so InitTestRes has to run before the other calls.
 */
using TestCaseEn = TestCaseHelper.ComplianceTestEnum;
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using NorveVo;
using AppFrameWork;
using System.Threading;
using System.Windows.Forms;
using NorveVo.AMS_validation;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    /// <summary>
    /// Common elements:
    /// DUT sent Vconn Swap
    /// </summary>
    class COMMON_PROC_PD_6_UUT_Sent_VCONN_Swap : CommonProcedure
    {
        #region Properties

        /// <summary>
        /// Assertion #1 fails when BefBU or InNonInterruptible holds any message index.
        /// </summary>
        PDTestResult Assertion_1 = null;

        /// <summary>
        /// Assertion #2 is driven by Step2A_1, the swap-to-on field and response check.
        /// </summary>
        PDTestResult Assertion_2 = null;

        /// <summary>
        /// Assertion #3 is driven by Step2A_2, the PS_RDY timing after a swap to on.
        /// </summary>
        PDTestResult Assertion_3 = null;

        /// <summary>
        /// Assertion #4 collects both Step2B_1 and Step2B_2, the swap-to-off checks.
        /// </summary>
        PDTestResult Assertion_4 = null;

        /// <summary>
        /// Filled by BeforePDCandInterruptibleCheck, and by Validate with index 0 when a mode has
        /// no sequence range.
        /// </summary>
        PD_Error_Element BefBU = null;

        PD_Error_Element InNonInterruptible = null;

        /// <summary>
        /// Marks swaps where the UUT was not VCONN source and the on field or the tester's response
        /// was wrong; also marked when the role is unknown.
        /// </summary>
        PD_Error_Element Step2A_1 = null;

        /// <summary>
        /// Marks swaps to on whose UUT PS_RDY is missing or late.
        /// </summary>
        PD_Error_Element Step2A_2 = null;

        /// <summary>
        /// Marks swaps where the UUT was VCONN source and the off field or the tester's response
        /// was wrong; also marked when the role is unknown.
        /// </summary>
        PD_Error_Element Step2B_1 = null;

        /// <summary>
        /// Marks swaps to off where element 2 is not a PS_RDY sent by the tester.
        /// </summary>
        PD_Error_Element Step2B_2 = null;

        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// Set in Validate before any sequence is checked; Step2A2Validation indexes it with
        /// ObtainedPDMsgIndex values, so it must hold the same port's full message list.
        /// </summary>
        List<PDMessage> msgList = null;

        #endregion

        /// <summary>
        /// Only hands both helpers to the base; all result state is created later in InitTestRes.
        /// </summary>
        public COMMON_PROC_PD_6_UUT_Sent_VCONN_Swap(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) :
                        base(objConfigHelper, objValHelper)
        { }

        /// <summary>
        /// Validates test case
        /// </summary>
        /// <param name="isTestCaseVal">Is test case val</param>
        /// <param name="stInd">Initial value.</param>
        /// <param name="spInd">The index.</param>
        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            // Any exception is logged and stops the remaining modes, leaving the error elements
            // with what was recorded so far.
            try
            {
                bool blnIsMsgFound = false;
                // The flag comes back by ref; when it stays false, UpdateTestRes is set false and
                // no VIF or sequence checks run.
                m_ObjValHelper.IsSpecificMsgFound(ref blnIsMsgFound, MsgType.VCONN_Swap, false, VDM_CMD.DiscoverModes,
                    VDM_CMD_Type.ACK, MsgTypeSec.VDM);
                UpdateTestRes = blnIsMsgFound;
                if (blnIsMsgFound)
                {

                    bool proceed = false;
                    Status? vconnOn = null;
                    Status? vconnOff = null;

                    // proceed turns true only when the VIF is loaded, the port is not a sink and
                    // both VCONN swap fields have values; otherwise VIFFieldsCheck has already
                    // written the reason into ValidationResult.
                    VIFFieldsCheck(ref proceed, ref vconnOn, ref vconnOff);
                    if (proceed)
                    {
                        // The position i in this list is both the mode number handed to
                        // GetAMSStSpInd and the index used to pick ListDict[i].Value for the
                        // checks below.
                        List<KeyValuePair<int, PDModeDetails>> ListDict = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                        List<AtomicMessageSequence> ams_list = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                        msgList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                        int stAMSIndex = -1;
                        int spAMSIndex = -1;

                        for (int i = 0; i < ListDict.Count; i++ )
                        {
                            // The match does not depend on i, so when such an entry exists every
                            // mode is skipped.
                            ComValIgnMod ignoreDueToPending = m_ObjValHelper.IgnoreList.Find(x => x.CommonCheck == ComValType &&
                                                x.ConditionID == SkipCondition.OperationalModeEntry && x.SkipAll);

                            if (ignoreDueToPending != null)
                            {
                                continue;
                            }
                            m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stAMSIndex, out spAMSIndex, ams_list);
                            // A negative start or stop index means no sequence range was found for
                            // this mode, which is reported through BefBU below.
                            if (stAMSIndex >= 0 && spAMSIndex >= 0)
                            {
                                for (int j = stAMSIndex; j <= spAMSIndex; j++)
                                {
                                    // Each search starts at j and ends at spAMSIndex, so it
                                    // returns the first VCONN_Swap sequence at or after the
                                    // current position.
                                    GetDesiredAMS_Param objParam = new GetDesiredAMS_Param(j, spAMSIndex, AMSName.VCONN_SWAP);
                                    AtomicMessageSequence VconnSwap_AMS_DUT = m_ObjValHelper.GetDesiredAMS(objParam);

                                    // A null result means no VCONN_Swap sequence is left in this
                                    // mode's range, so the scan moves to the next mode.
                                    if (VconnSwap_AMS_DUT == null)
                                    {
                                        /* No Match was found*/
                                        break; 
                                    }

                                    ComValIgnMod ignoreAMS = m_ObjValHelper.IgnoreList.GetMatchingElement(-1, true,
                                             CommonValTypeEn.HardResetCheckDuringEntry,
                                             false,
                                              PDOEnum.No_Specific_PDO, false,
                                              AMSName.VCONN_SWAP, MsgType.VenderDefinedMsg, MsgType.VenderDefinedMsg);
                                    
                                    if (ignoreAMS != null)
                                    {
                                        // j is not moved to the found sequence here, so the next
                                        // search starts only one position later.
                                        continue;
                                    }
                                    // Jumping to the found sequence lets the loop's j++ resume
                                    // after it; for a range 4..20 with a swap found at 9, the next
                                    // search starts at 10.
                                    j = VconnSwap_AMS_DUT.AmsIndex;
                                    Step1Validation(ams_list, i, VconnSwap_AMS_DUT, stAMSIndex, ListDict[i].Value);
                                    Step2Validation(vconnOn, vconnOff, VconnSwap_AMS_DUT, ListDict[i].Value);
                                }
                            }
                            else
                            {
                                // Index 0 stands in the error element for the whole trace because
                                // no sequence exists to point to.
                                BefBU.AddMessageInd(0);
                                BefBU.AddErrorDescription("Message sequence is missing");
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

        private void Step2Validation(Status? vconnOn, Status? vconnOff, AtomicMessageSequence VconnSwap_AMS_DUT, PDModeDetails det)
        {
            try
            {
                bool proceed = false;
                bool bIsUUTPsRdy = false;
                PowerDataRoles role = null;
                // The role is read at the first message of the swap, so it reflects the VCONN role
                // before the swap takes effect.
                m_ObjValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(VconnSwap_AMS_DUT.ExpAMS.
                                AmsElement[0].FirstObtainedPDMsgIndex, out role);
                // The ranges rely on the declaration order of TestCaseEn: every test case declared
                // between each pair of bounds is included. For those cases, revision 1.0 modes and
                // swaps started while the UUT is VCONN source are not checked.
                if ((TestCase >= TestCaseEn.UUT_RED_USBPD_2_0_TEST_PROC_8_16_2_2_NOT_SUPPORTED_SEND_VCONN_SWAP && TestCase <= TestCaseEn.UUT_RED_USBPD_3_0_TEST_PROC_8_16_2_2_1_NOT_SUPPORTED_SEND_VCONN_SWAP_TO_OFF) ||
                    (TestCase >= TestCaseEn.UUT_RED_USBPD_3_0_TEST_PROC_8_16_2_2B_SUPPORTED_SEND_VCONN_SWAP_TO_ON && TestCase <= TestCaseEn.UUT_RED_USBPD_3_0_TEST_PROC_8_16_2_2F_SUPPORTED_SEND_VCONN_SWAP_TO_OFF_EXPLICIT_CONTRACT))
                {
                    if (det.rev == PD_Spec_Revision.REV_1_0)
                    {
                        return;
                    }
                    if (role != null && role.IsVconnSource)
                    {
                        return;
                    }
                }

                if (role != null)
                {
                    // Not VCONN source means the UUT is asking to take VCONN, so the swap-to-on
                    // field and Assertion_2 apply.
                    if(!role.IsVconnSource)
                    {
                        // A UUT-started swap with the on field Host_Not_Supported is marked even
                        // before the response is examined.
                        if (vconnOn == Status.Host_Not_Supported)
                        {
                            Step2A_1.AddMessageInd(VconnSwap_AMS_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                        }
                        // false makes VconnSwapResp require element 2 to be a PS_RDY sent by the
                        // UUT.
                        VconnSwapResp(Assertion_2, vconnOn, VconnSwap_AMS_DUT,  out proceed, ref Step2A_1, USB_PD_Module_C2_Enums.VCONN_Swap_To_On_Supported, false);
                        // PS_RDY timing is measured only after the tester has answered with
                        // Accept.
                        if (proceed)
                            Step2A2Validation(Step2A_2, VconnSwap_AMS_DUT);
                    }
                    else
                    {
                        if (vconnOff == Status.Host_Not_Supported)
                        {
                            Step2B_1.AddMessageInd(VconnSwap_AMS_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                        }
                        // bIsUUTPsRdy is never set after its false initializer, so true is passed
                        // and element 2 must be a PS_RDY sent by the tester.
                        VconnSwapResp(Assertion_4, vconnOff, VconnSwap_AMS_DUT, out proceed, ref Step2B_1, USB_PD_Module_C2_Enums.VCONN_Swap_To_Off_Supported, !bIsUUTPsRdy);
                        // This repeats the tester PS_RDY check for Step2B_2 whether or not the
                        // tester accepted.
                        if ((VconnSwap_AMS_DUT.ExpAMS.AmsElement[2].IsTesterMsg &&
                            VconnSwap_AMS_DUT.ExpAMS.AmsElement[2].ReqMsgType == MsgType.PsRdy))
                        {
                            //Do Nothing
                        }
                        else
                        {
                            Step2B_2.AddMessageInd(VconnSwap_AMS_DUT.ExpAMS.AmsElement[2].ObtainedPDMsgIndex);
                        }
                    }
                }
                else
                {
                    // With no role known, the swap cannot be placed on either path, so the first
                    // message is marked in both the on and off elements.
                    Step2A_1.AddMessageInd(VconnSwap_AMS_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                    Step2A_2.AddMessageInd(VconnSwap_AMS_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                    Step2B_1.AddMessageInd(VconnSwap_AMS_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Findings go only into BefBU and InNonInterruptible; the mode index, the range start and
        /// the mode details are passed through for the helper's own checks.
        /// </summary>
        private void Step1Validation(List<AtomicMessageSequence> amsList, int i, 
            AtomicMessageSequence VconnSwap_AMS_DUT, int stAMSIndex, PDModeDetails det)
        {
            try
            {
                m_ObjValHelper.BeforePDCandInterruptibleCheck(amsList, i, VconnSwap_AMS_DUT, BefBU, InNonInterruptible, stAMSIndex, det);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Sets bProceed true only on the last branch; every early exit leaves it false, so
        /// Validate stops before walking the sequences.
        /// </summary>
        private void VIFFieldsCheck(ref bool bProceed, ref Status? vconnSwapOn,
            ref Status? vconnSwapOff)
        {
            try
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    if (!m_ObjValHelper.Porttype.HasValue || !m_ObjValHelper.PDDevType.HasValue)
                    {
                        // A missing product or port type is a hard Fail rather than Incomplete.
                        ValidationResult.UpdateTestResult(TestResult.Fail);
                        ValidationResult.UpdateTestDesc("VIF_Product_Type/PD_Port_Type is missing", -1);
                        return;
                    }
                    if (m_ObjValHelper.Porttype == VIF_Product_Type.Sink || 
                        m_ObjValHelper.PDDevType == USBPDDeviceType.Sink)
                    {
                        // For a sink port or sink device type no VCONN_Swap check applies, so the
                        // result flag is cleared and nothing is validated.
                        bProceed = false;
                        UpdateTestRes = false;
                        return;
                    }

                    // Each field is read as a nullable Status, and a missing entry shows up as no
                    // value in the check below.
                    vconnSwapOn = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement
                        (USB_PD_Module_C2_Enums.VCONN_Swap_To_On_Supported);
                    vconnSwapOff = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement
                        (USB_PD_Module_C2_Enums.VCONN_Swap_To_Off_Supported);

                    if (!vconnSwapOn.HasValue || !vconnSwapOff.HasValue)
                    {
                        // Either field missing makes the result Incomplete, because neither swap
                        // direction can be judged.
                        ValidationResult.UpdateTestResult(TestResult.Incomplete);
                        ValidationResult.UpdateTestDesc("VIF field for VCONN_Swap_To_On_Supported/VCONN_Swap_To_Off_Supported is missing", -1);
                    }
                    else
                    {
                        bProceed = true;
                    }
                }
                else
                {
                    ValidationResult.UpdateTestResult(TestResult.Incomplete);
                    // The null-coalescing step keeps the description non-null when no shared
                    // message text is set.
                    ValidationResult.UpdateTestDesc(PDValidationHelper.m_VIF_Missing_Error_Desc ?? "", -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Grades one swap against a single VIF field. res receives Fail or Incomplete, the error
        /// element receives message indices, and Proceed reports whether the tester accepted. The
        /// elements it reads are 0 for the VCONN_Swap, 1 for the reply and 2 for PS_RDY.
        /// </summary>
        public void VconnSwapResp(PDTestResult res, Status? stat, AtomicMessageSequence VconnSwap_AMS_DUT, out bool Proceed, ref PD_Error_Element Step2_4ErrorElement, 
                        USB_PD_Module_C2_Enums vConnOn_Off, bool bIsUUTPsRdy)
        {
            Proceed = false;
            try
            {
                // The field forbids the swap, yet element 0 was sent by the UUT, which fails the
                // assertion outright.
                if (stat == Status.Host_Not_Supported && VconnSwap_AMS_DUT.ExpAMS.AmsElement[0].IsTesterMsg == false)
                {
                    res.UpdateTestResult(TestResult.Fail);
                    res.UpdateTestDesc($"The VIF field {vConnOn_Off.DeclaredName()} is set to {stat?.DeclaredName()} and the UUT sends a {MsgType.VCONN_Swap.DeclaredName()} message", -1);
                }
                else if (stat == Status.UUT_Supported &&
                VconnSwap_AMS_DUT.ExpAMS.AmsElement[1].ObtainedPDMsgIndex > 0 &&
                VconnSwap_AMS_DUT.ExpAMS.AmsElement[1].ReqMsgType == MsgType.Accept)
                {
                    // An ObtainedPDMsgIndex of 0 counts as not obtained, so the tester must have
                    // sent an Accept at a positive index.
                    Proceed = true;
                    // bIsUUTPsRdy is compared directly with IsTesterMsg: false requires a UUT
                    // PS_RDY, and true requires a tester PS_RDY.
                    if ((VconnSwap_AMS_DUT.ExpAMS.AmsElement[2].IsTesterMsg == bIsUUTPsRdy &&
                                            VconnSwap_AMS_DUT.ExpAMS.AmsElement[2].ReqMsgType == MsgType.PsRdy))
                    {
                        //Do Nothing
                    }
                    else
                    {
                        Step2_4ErrorElement.AddMessageInd(VconnSwap_AMS_DUT.ExpAMS.AmsElement[2].ObtainedPDMsgIndex);
                    }
                }
                else
                {
                    // Reached for any other field value, for Host_Not_Supported when element 0
                    // came from the tester, or for a missing Accept, all of which are Incomplete.
                    Step2_4ErrorElement.AddMessageInd(VconnSwap_AMS_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                    res.UpdateTestResult(TestResult.Incomplete);
                    res.UpdateTestDesc($"Tester Didn't respond with {MsgType.Accept.DeclaredName()} for Vconn Swap", -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks that the UUT's PS_RDY follows its GoodCRC for the tester's Accept within
        /// tVconnSourceOnMax_ms. Every failure is recorded against the swap's first message.
        /// </summary>
        public void Step2A2Validation(PD_Error_Element ele, AtomicMessageSequence seq)
        {
            try
            {

                // The timing applies only when element 2 is a PS_RDY sent by the UUT at a positive
                // index.
                if (seq.ExpAMS.AmsElement[2].ObtainedPDMsgIndex > 0 &&
                                        seq.ExpAMS.AmsElement[2].ReqMsgType == MsgType.PsRdy && !seq.ExpAMS.AmsElement[2].IsTesterMsg)
                {
                    PDMessage msgPSRdy = msgList[seq.ExpAMS.AmsElement[2].ObtainedPDMsgIndex];
                    PDMessage msgAccept = msgList[seq.ExpAMS.AmsElement[1].ObtainedPDMsgIndex];
                    // This takes the latest GoodCRC from the UUT that starts strictly between the
                    // Accept and the PS_RDY, so it is the acknowledgement closest before PS_RDY.
                    PDMessage msgLast = msgList.FindLast(x => x.dStartTime > msgAccept.dStartTime &&
                                    x.dStartTime < msgPSRdy.dStartTime && x.msgType == MsgType.GoodCRC && !x.IsTesterMsg);

                    if (msgLast != null)
                    {
                        // The gap runs from the end of the GoodCRC to the start of PS_RDY and is
                        // scaled by 1000 to match the millisecond limit. A GoodCRC ending at
                        // 2.0010 with PS_RDY starting at 2.0005 gives -0.5, which fails the lower
                        // bound.
                        double timenew = msgPSRdy.dStartTime - msgLast.dStopTime;
                        timenew *= 1000;
                        if (!(timenew >= 0 && timenew <= PDSpecLimits.tVconnSourceOnMax_ms))
                        {
                            ele.AddMessageInd(seq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                            ele.AddErrorDescription("PS_Rdy is not within the expected time. Expected: 50ms (tVconnSourceOnMax_ms) , obtained: " + timenew.ToString("#0.###") + " ms");
                        }
                    }
                    else
                    {
                        // Without the UUT's GoodCRC there is no start point for the timer, so this
                        // is reported in place of a time.
                        ele.AddMessageInd(seq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                        ele.AddErrorDescription("DUT did not send GoodCRC for Accept");
                    }
                }
                else
                {
                    // A missing or tester-sent PS_RDY is marked with only an index and no
                    // description.
                    ele.AddMessageInd(seq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Turns the error elements filled by Validate into assertion results and then copies their
        /// packets and descriptions onto the matching assertion.
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                // With no index anywhere, nothing was found to fault, and all four assertions
                // become NA.
                if (BefBU.MsgInd.Count == 0 && InNonInterruptible.MsgInd.Count == 0 
                    && Step2A_1.MsgInd.Count == 0 && Step2A_2.MsgInd.Count == 0 && Step2B_1.MsgInd.Count == 0 
                    && Step2B_2.MsgInd.Count == 0)
                {
                    Assertion_1.UpdateTestResult(TestResult.NA);
                    Assertion_2.UpdateTestResult(TestResult.NA);
                    Assertion_3.UpdateTestResult(TestResult.NA);
                    Assertion_4.UpdateTestResult(TestResult.NA);
                }
                else
                {
                    // Assertion_1 is shared, so an entry in either element fails it.
                    if(BefBU.MsgInd.Count > 0 || InNonInterruptible.MsgInd.Count > 0)
                       Assertion_1.UpdateTestResult(TestResult.Fail);
                    else
                       Assertion_1.UpdateTestResult(TestResult.NA);

                    if (Step2A_1.MsgInd.Count > 0)
                        Assertion_2.UpdateTestResult(TestResult.Fail);
                    else
                        Assertion_2.UpdateTestResult(TestResult.NA);
                    
                    if (Step2A_2.MsgInd.Count > 0)
                        Assertion_3.UpdateTestResult(TestResult.Fail);
                    else
                        Assertion_3.UpdateTestResult(TestResult.NA);
                    
                    if (Step2B_1.MsgInd.Count > 0)
                        Assertion_4.UpdateTestResult(TestResult.Fail);
                    else
                        Assertion_4.UpdateTestResult(TestResult.NA);
                    
                    if (Step2B_2.MsgInd.Count > 0)
                        Assertion_4.UpdateTestResult(TestResult.Fail);
                    else
                        Assertion_4.UpdateTestResult(TestResult.NA);
                }

                // This mapping runs in both branches; Assertion_1 and Assertion_4 each receive two
                // elements.
                MapPDPacketandErrorDescToTestResult(Assertion_1, BefBU);
                MapPDPacketandErrorDescToTestResult(Assertion_1, InNonInterruptible);
                MapPDPacketandErrorDescToTestResult(Assertion_2, Step2A_1);
                MapPDPacketandErrorDescToTestResult(Assertion_3, Step2A_2);
                MapPDPacketandErrorDescToTestResult(Assertion_4, Step2B_1);
                MapPDPacketandErrorDescToTestResult(Assertion_4, Step2B_2);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Creates every result object the other methods use, and has to run before Validate,
        /// UpdateCommonTestDesc and AddTesttoMain. Calling it again replaces all results and
        /// discards earlier findings.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                // Both containers are tagged HardResetCheckDuringEntry, the same type used for the
                // ignore-list lookup in Validate.
                this.ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.HardResetCheckDuringEntry);
                this.ValidationResult = new PDTestResult(CommonValTypeEn.HardResetCheckDuringEntry.DeclaredName(), "");

                // TestAssertionDesc carries the COMMON.PROC.PD.6 assertion number shown with each
                // result.
                Assertion_1 = new PDTestResult("Vconn_Swap valid condition check - Tester Vconn Source", "");
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD.6#1";

                Assertion_2 = new PDTestResult("Vconn_Swap init and VIF field value comparison", "");
                Assertion_2.TestAssertionDesc = "COMMON.PROC.PD.6#2";

                Assertion_3 = new PDTestResult("tVCONNSourceOn Timer Validation", "");
                Assertion_3.TestAssertionDesc = "COMMON.PROC.PD.6#3";

                Assertion_4 = new PDTestResult("Vconn_Swap valid condition check - DUT Vconn Source", "");
                Assertion_4.TestAssertionDesc = "COMMON.PROC.PD.6#4";

                // BefBU and InNonInterruptible have empty names and rely on their description IDs
                // alone.
                BefBU = new PD_Error_Element("");
                BefBU.UpdateDescriptionID(CommonProcedure_PD_Error.BeforeBUnitIncorrect);

                InNonInterruptible = new PD_Error_Element("");
                InNonInterruptible.UpdateDescriptionID(CommonProcedure_PD_Error.InNonInterruptibleIncorrect);

                // Each step element pairs a readable name with its own OtherValuesNotMatched
                // description ID.
                Step2A_1 = new PD_Error_Element("VCONN_Swap_To_On_Supported field check");
                Step2A_1.UpdateDescriptionID(CommonProcedure_PD_Error.OtherValuesNotMatched_1);

                Step2A_2 = new PD_Error_Element("PS_RDY Timing validation");
                Step2A_2.UpdateDescriptionID(CommonProcedure_PD_Error.OtherValuesNotMatched_2);

                Step2B_1 = new PD_Error_Element("VCONN_Swap_To_Off_Supported field check");
                Step2B_1.UpdateDescriptionID(CommonProcedure_PD_Error.OtherValuesNotMatched_3);

                Step2B_2 = new PD_Error_Element("Tester PS_Rdy message check");
                Step2B_2.UpdateDescriptionID(CommonProcedure_PD_Error.OtherValuesNotMatched_4);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Attaches the objects that UpdateCommonTestDesc updates, so the assertion results and the
        /// error elements stay linked to ValidationResult and ObjErrResults_EleLst.
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                ValidationResult.AddTest(Assertion_1);
                ValidationResult.AddTest(Assertion_2);
                ValidationResult.AddTest(Assertion_3);
                ValidationResult.AddTest(Assertion_4);

                ObjErrResults_EleLst.AddCommChkElement(BefBU);
                ObjErrResults_EleLst.AddCommChkElement(InNonInterruptible);
                ObjErrResults_EleLst.AddCommChkElement(Step2A_1);
                ObjErrResults_EleLst.AddCommChkElement(Step2A_2);
                ObjErrResults_EleLst.AddCommChkElement(Step2B_1);
                ObjErrResults_EleLst.AddCommChkElement(Step2B_2);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
