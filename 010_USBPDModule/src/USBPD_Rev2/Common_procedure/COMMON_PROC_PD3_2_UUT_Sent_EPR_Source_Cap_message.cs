/*
 * Grades the EPR_Source_Capabilities messages that the unit under test sends in a captured USB PD
 * trace, using three assertions and a set of error elements. InitTestRes builds the assertions and
 * error elements. Validate then walks port A's AMS list for each supported PD mode and records
 * offending packet indices into the error elements, calling the private helpers to check the
 * follow-up sequence. UpdateCommonTestDesc turns those recorded indices into pass, fail or warning
 * results, and AddTesttoMain attaches them to ValidationResult. Calls must come in that order,
 * because the result fields stay null until InitTestRes runs and the verdicts only make sense
 * after Validate has filled the error elements.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using AMSCompletionStatus = NorveVo.AMS_validation.AMSStatus;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
   /// <summary>
   /// Results live in instance fields that Validate and its helpers add to and that
   /// UpdateCommonTestDesc reads; nothing in this class clears them between runs.
   /// </summary>
   internal class COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message : CommonProcedure
    {
        #region "Private variables"


        /// <summary>
        /// Common Test Assertions
        /// </summary>

        PDTestResult Assertion_1 = null;
        /// <summary>
        /// Assertion_2 reports whether the UUT answered the tester's EPR_Request with Accept; it
        /// fails exactly when Err_noAcc holds at least one message index.
        /// </summary>
        PDTestResult Assertion_2 = null;
        /// <summary>
        /// Assertion_3 reports whether PS_RDY followed the Accept; it fails exactly when
        /// Err_noPS_RDY holds at least one message index.
        /// </summary>
        PDTestResult Assertion_3 = null;

        /// <summary>
        /// Error
        /// </summary>
        PD_Error_Element SinkInit = null;
        /// <summary>
        /// Flagged when an EPR AMS follows a non-interruptible AMS that did not complete validly,
        /// with no Hard_Reset between them; see Validate_NON_Interrupt_AMS.
        /// </summary>
        PD_Error_Element InNonInterruptible = null;
        /// <summary>
        /// Collects EPR_Capable VIF mismatches and source caps sent before EPR mode entry; a
        /// missing VIF value adds only a description, which does not change Assertion_1.
        /// </summary>
        PD_Error_Element EPRSupAsSrc = null;
        /// <summary>
        /// Flagged when EPR source caps appear with no earlier EPR mode entry in the mode, or with
        /// a Soft_Reset or Hard_Reset since that entry.
        /// </summary>
        PD_Error_Element IsSPRMode = null;
        /// <summary>
        /// The eight PDO-level errors are grouped in ReqPDOErr; UpdateCommonTestDesc turns any of
        /// them holding an index into a warning on Assertion_1.
        /// </summary>
        PD_Error_Element ErrObjPosNoEprPdo = null;
        PD_Error_Element ErrObjPosEprPdo = null;
        PD_Error_Element ErrGiveBack = null;
        PD_Error_Element ErrCapMismatch = null;
        PD_Error_Element ErrUSBCommCap = null;
        PD_Error_Element Err_NoUSBSus = null;
        PD_Error_Element Err_OpCurr = null;
        PD_Error_Element Err_MaxCurr = null;
        /// <summary>
        /// Receives the AMS start index when no UUT Accept is found, plus a description from
        /// ValidateEPR_sequence.
        /// </summary>
        PD_Error_Element Err_noAcc = null;
        /// <summary>
        /// Receives the AMS start index and a description when no UUT PS_RDY is found.
        /// </summary>
        PD_Error_Element Err_noPS_RDY = null;
        PD_Error_Element ErrNoEPRKeepAliveResp = null;
        /// <summary>
        /// Created once in the constructor; each InitTestRes call appends eight entries to it.
        /// </summary>
        List<PD_Error_Element> ReqPDOErr = null;




        #endregion "Private variables"
        /// <summary>
        /// Hands both helpers to the base constructor. Only the PDO error list is created here, so
        /// every other result field stays null until InitTestRes runs.
        /// </summary>
        public COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message(USBPD_Rev2.USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper): base(objConfigHelper,objValHelper)
        {
            ReqPDOErr = new List<TestCaseHelper.PD_Error_Element>();
        }



        /// <summary>
        /// Creates the overall result, the three assertions and all error elements, ties each
        /// element to a description ID, then registers the eight PDO errors in ReqPDOErr. An
        /// exception is logged and swallowed, which can leave later fields null.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                // The element list and ValidationResult are both keyed by this procedure's enum
                // value.
                ObjErrResults_EleLst = new TestCaseHelper.Common_Check_PD_Element_List(CommonValTypeEn.COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message);
                //// Initializing TestResult
                ValidationResult = new PDTestResult(CommonValTypeEn.COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message.DeclaredName(), "");
                //// Initializing Assertion 1
                Assertion_1 = new PDTestResult("Validate " + MsgType.EPR_Source_Capabilities.DeclaredName() + " message initiated by " + OriginType.UUT.DeclaredName(), "");
                // The assertion IDs follow the COMMON.PROC.PD3.2#n pattern, numbered like
                // Assertion_1 to Assertion_3.
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD3.2#1";

                //// Initializing Assertion 2
                Assertion_2 = new PDTestResult(OriginType.UUT.DeclaredName() + " should respond with " + MsgType.Accept.DeclaredName(), "");
                Assertion_2.TestAssertionDesc = "COMMON.PROC.PD3.2#2";
                //// Initializing Assertion 3
                Assertion_3 = new PDTestResult(OriginType.UUT.DeclaredName() + " should send " + MsgType.PS_RDY.DeclaredName(), "");
                Assertion_3.TestAssertionDesc = "COMMON.PROC.PD3.2#3";

                //// Initializing Error: Source
                EPRSupAsSrc = new TestCaseHelper.PD_Error_Element(USB_PD_Module_C2_Enums.EPR_Capable_Elem.DeclaredName() + " VIF field check");
                // The label names the VIF field; the description ID links the element to its
                // catalogued error text.
                EPRSupAsSrc.UpdateDescriptionID(CommonProcedure_PD_Error.UUT_Sent_EPR_Source_Cap_message_EPRSupportAsSrc);

                //// Initializing Error: Initiated As SPR
                IsSPRMode = new TestCaseHelper.PD_Error_Element(OriginType.UUT.DeclaredName() + " is in SPR mode");
                IsSPRMode.UpdateDescriptionID(CommonProcedure_PD_Error.UUT_Sent_EPR_Source_Cap_message_IsInSPrMode);



                //// Initializing Error: initiated
                InNonInterruptible = new TestCaseHelper.PD_Error_Element("");
                // Created with an empty label, so its reported meaning comes only from the
                // description ID.
                InNonInterruptible.UpdateDescriptionID(CommonProcedure_PD_Error.UUT_Sent_EPR_Source_Cap_message_InNonInterruptible);

                //// Initializing Error: Sink Init
                SinkInit = new TestCaseHelper.PD_Error_Element("Initiated by Consumer only " + OriginType.UUT.DeclaredName());
                SinkInit.UpdateDescriptionID(CommonProcedure_PD_Error.UUT_Sent_EPR_Source_Cap_message_SinkInitiated);

                //// Initializing the Error Elements: Request PDO cases
                //// Initializing Error: Object Position 
                ErrObjPosNoEprPdo = new TestCaseHelper.PD_Error_Element("Object Position for " + MsgType.EPR_Source_Capabilities.DeclaredName() + " message with no EPR PDOs");
                ErrObjPosNoEprPdo.UpdateDescriptionID(CommonProcedure_PD_Error.UUT_Sent_EPR_Source_Cap_message_NoEPRPDO);
                // Both object position errors are bound to the same description ID.
                ErrObjPosEprPdo = new TestCaseHelper.PD_Error_Element("Object Position for " + MsgType.EPR_Source_Capabilities.DeclaredName() + " message with EPR PDOs");
                ErrObjPosEprPdo.UpdateDescriptionID(CommonProcedure_PD_Error.UUT_Sent_EPR_Source_Cap_message_NoEPRPDO);


                ////PDO Errors 
                ErrGiveBack = new PD_Error_Element("Give Back Flag");
                ErrGiveBack.UpdateDescriptionID(CommonProcedure_PD_Error.UUT_Sent_EPR_Source_Cap_message_GiveBackFlag);
                ////PDO Errors 
                ErrCapMismatch = new PD_Error_Element("Capability Mismatch");
                ErrCapMismatch.UpdateDescriptionID(CommonProcedure_PD_Error.UUT_Sent_EPR_Source_Cap_message_CapMismatch);
                ////PDO Errors 
                ErrUSBCommCap = new PD_Error_Element("USB Communication capable");
                ErrUSBCommCap.UpdateDescriptionID(CommonProcedure_PD_Error.UUT_Sent_EPR_Source_Cap_message_USBCommCap);
                ////PDO Errors 
                Err_NoUSBSus = new PD_Error_Element("No USB Suspend");
                Err_NoUSBSus.UpdateDescriptionID(CommonProcedure_PD_Error.UUT_Sent_EPR_Source_Cap_message_NoUSBSus);
                ////PDO Errors 
                Err_OpCurr = new PD_Error_Element("Operational Current");
                Err_OpCurr.UpdateDescriptionID(CommonProcedure_PD_Error.UUT_Sent_EPR_Source_Cap_message_OpCurr);
                ////PDO Errors 
                Err_MaxCurr = new PD_Error_Element("Max Current");
                Err_MaxCurr.UpdateDescriptionID(CommonProcedure_PD_Error.UUT_Sent_EPR_Source_Cap_message_MaxCurr);



                // The order of ReqPDOErr sets which error UpdateCommonTestDesc picks: Find returns
                // the earliest entry with a message index, so ErrObjPosNoEprPdo wins when several
                // are set.
                ReqPDOErr.Add(ErrObjPosNoEprPdo);
                ReqPDOErr.Add(ErrObjPosEprPdo);
                ReqPDOErr.Add(ErrGiveBack);
                ReqPDOErr.Add(ErrCapMismatch);
                ReqPDOErr.Add(ErrUSBCommCap);
                ReqPDOErr.Add(Err_NoUSBSus);
                ReqPDOErr.Add(Err_OpCurr);
                ReqPDOErr.Add(Err_MaxCurr);


                // The Accept and PS_RDY errors are kept out of ReqPDOErr; they drive Assertion_2
                // and Assertion_3 instead.
                Err_noAcc = new TestCaseHelper.PD_Error_Element(OriginType.UUT.DeclaredName() + " didn't initiate " + MsgType.Accept.DeclaredName());
                Err_noAcc.UpdateDescriptionID(CommonProcedure_PD_Error.UUT_Sent_EPR_Source_Cap_message_NoAccept);
                Err_noPS_RDY = new TestCaseHelper.PD_Error_Element(OriginType.UUT.DeclaredName() + " didn't initiate " + MsgType.PS_RDY.DeclaredName());
                Err_noPS_RDY.UpdateDescriptionID(CommonProcedure_PD_Error.UUT_Sent_EPR_Source_Cap_message_NoPsRDY);

                ErrNoEPRKeepAliveResp = new TestCaseHelper.PD_Error_Element(OriginType.UUT.DeclaredName() + " didn't respond with " + MsgTypeSec.EPRKeepAliveAck.DeclaredName());
                ErrNoEPRKeepAliveResp.UpdateDescriptionID(CommonProcedure_PD_Error.UUT_Sent_EPR_Source_Cap_message_NoEPRKeepAliveResp);


            }

            catch (Exception e)
            {
                // Setup errors are only logged, so a partial setup shows up later as caught null
                // references.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        #region Properties

        /// <summary>
        /// Auto-property overriding the base; InitTestRes assigns it and AddTesttoMain adds the PDO
        /// errors to it.
        /// </summary>
        public override TestCaseHelper.Common_Check_PD_Element_List ObjErrResults_EleLst
        {
            get;
            set;
        }
        /// <summary>
        /// Overall result; UpdateCommonTestDesc sets it to Pass when no PDO error is flagged, and
        /// ValidateEPR_sequence can mark it Fail directly.
        /// </summary>
        public override PDTestResult ValidationResult
        {
            get;
            set;
        }
        #endregion Properties



        /// <summary>
        /// Scans each supported PD mode's AMS range for UUT EPR source caps in three kinds of AMS
        /// and fills the error elements. Any exception ends the whole scan and is logged, but the
        /// indices recorded so far stay in place.
        /// </summary>
        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {

                bool isFound = false;
                // Looks for any EPR_Source_Capabilities in the capture, with no VDM command or
                // secondary type filter.
                m_ObjValHelper.IsSpecificMsgFound(ref isFound, MsgType.EPR_Source_Capabilities, false, VDM_CMD.None, VDM_CMD_Type.None, MsgTypeSec.None);
                //// Initializing Test Result as Check Not Performed
                UpdateTestRes = isFound;

                // With no such message nothing below runs, so no error element gains an index.
                if (isFound)
                {


                    // The dictionary's Count sets how many modes are walked; the mode number i
                    // goes to the range helpers and is not used as a dictionary key here.
                    Dictionary<int, PDModeDetails> dctIntPDModeDetails = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex;
                    List<NorveVo.AMS_validation.AtomicMessageSequence> amsList = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                    List<PDMessage> totPdList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    // -1 marks the range indices as unset until the helpers fill them.
                    int stAMSIndex = -1;
                    int spAMSIndex = -1;
                    int stAssetPacketCount = -1;
                    int spAssetPacketCount = -1;

                    // The VIF is read once per Validate call: EPR_Capable for the source check,
                    // and DRPSwapIndicator to tell whether the port is configured as Consumer.
                    // Either value may be null.
                    Status? portvif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Capable_Elem);
                    USBPDDeviceType? confugType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DRPSwapIndicator);

                    for (int i = 0; i < dctIntPDModeDetails.Count; i++)
                    {
                        m_ObjValHelper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out stAssetPacketCount, out spAssetPacketCount, totPdList);
                        // Fills the AMS start and stop indices for mode i; the loop over k
                        // includes both ends.
                        m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stAMSIndex, out spAMSIndex, amsList);


                        // Reset for each mode. It turns false once a tester-initiated EPR_Mode AMS
                        // is seen and stays false for the rest of that mode's AMSs, which flips
                        // the role filter in later child lookups.
                        bool testIsSrc = true;

                        // AmsIndex of the last EPR_Mode_Entry child seen in this mode; -1 means no
                        // entry yet, which the EPR_Src_Cap branch treats as SPR mode.
                        int prevIndex = -1;
                        for (int k = stAMSIndex; k <= spAMSIndex; k++)
                        {

                            // Null entries are skipped.
                            NorveVo.AMS_validation.AtomicMessageSequence ams = amsList[k];

                            if (ams != null)
                            {

                                // Only the EPR_Mode branch fills this.
                                NorveVo.AMS_validation.AtomicMessageSequence eprMDAMS = null;


                                #region Tester initiated
                                // For an EPR_Entry started by the tester, the UUT's EPR source
                                // caps are expected as the second element of the expected
                                // sequence.
                                if (ams.m_AMSName == AMSName.EPR_Entry && ams.BIsTesterInit == true)
                                {
                                    int indx = -1;

                                    if (ams.ExpAMS.AmsElement.Count > 1)
                                    {
                                        // An index of 0 counts as not found, like a negative one.
                                        indx = ams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                        if (indx > 0)
                                        {
                                            PDMessage objpd = totPdList[indx];
                                            // Only UUT-sent EPR_Source_Capabilities are judged; a
                                            // tester message or another type at that index is
                                            // passed over.
                                            if (objpd != null && objpd.msgType == MsgType.EPR_Source_Capabilities && objpd.IsTesterMsg == false)
                                            {
                                                // check sink
                                                if (confugType == USBPDDeviceType.Consumer)
                                                {
                                                    // A port configured as Consumer should not send EPR
                                                    // source caps, so the packet's global index is
                                                    // recorded and no further checks run for it.
                                                    this.SinkInit.AddMessageInd(objpd.ActualGlobalIndex);
                                                }
                                                else
                                                {
                                                    //// Check previous AMS is NI/I (failed AMS)
                                                    NorveVo.AMS_validation.AtomicMessageSequence prevAMS = amsList[k - 1];
                                                    // prevAMS is amsList[k - 1], so this path needs an
                                                    // AMS before k. When that AMS is non-interruptible
                                                    // and did not complete validly, the EPR AMS may have
                                                    // interrupted it.
                                                    if (prevAMS.AMSType == AMSType.NonInterruptible && prevAMS.AMSCompletionStatus != AMSCompletionStatus.Valid)
                                                    {
                                                        // The ignore list lookup is keyed on this AMS's
                                                        // index with the flag set to true; a match
                                                        // suppresses the interruption check.
                                                        ComValIgnMod ignMod = ModuleExtension.GetMatchingElement(this.m_ObjValHelper.IgnoreList, ams.AmsIndex, true, CommonValTypeEn.COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message, false, PDOEnum.COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message, false, AMSName.None, MsgType.None, MsgType.None);
                                                        if (ignMod == null)
                                                            Validate_NON_Interrupt_AMS(prevAMS, ams, totPdList, stAMSIndex);
                                                    }
                                                    if (portvif != null)
                                                    {
                                                        // A VIF value of NotSupported contradicts the UUT
                                                        // sending EPR source caps, so the message is flagged
                                                        // and the VIF value goes into the description.
                                                        if (portvif == Status.NotSupported)
                                                        {
                                                            this.EPRSupAsSrc.AddMessageInd(indx);
                                                            this.EPRSupAsSrc.AddErrorDescription(string.Format("{0} is set to {1}",USB_PD_Module_C2_Enums.EPR_Capable_Elem.DeclaredName(),portvif?.DeclaredName()));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // For a missing VIF value only a description is
                                                        // added, with no message index, so this alone does
                                                        // not fail Assertion_1.
                                                        this.EPRSupAsSrc.AddErrorDescription(string.Format("{0} not found",USB_PD_Module_C2_Enums.EPR_Capable_Elem.DeclaredName()));
                                                    }
                                                    // The sequence is validated only when an EPR mode
                                                    // entry was seen earlier in this mode; otherwise
                                                    // this branch records nothing more.
                                                    if (prevIndex >= 0 && prevIndex < ams.AmsIndex)
                                                    {
                                                        // The search window opens at the global stop index
                                                        // of the remembered entry AMS.
                                                        int searchStartIndex = amsList[prevIndex].GlobalSpIndex;
                                                        int searchStopIndex = ams.GlobalStIndex;

                                                        // Looks for a Soft_Reset, a Hard_Reset or a hard
                                                        // reset FSM state strictly between the end of that
                                                        // entry AMS and the start of this one. For example,
                                                        // if the entry ends at 120 and this AMS starts at
                                                        // 180, a Soft_Reset at 150 is found.
                                                        PDMessage pdMessage = totPdList.Find(x => x.ActualGlobalIndex > searchStartIndex && x.ActualGlobalIndex < searchStopIndex && (x.msgType == MsgType.Soft_Reset || x.msgType == MsgType.Hard_Reset || x.fsmState_Present == MsgTypeSec.HARD_RESET));

                                                        // EPR mode is taken as still active only when no
                                                        // reset lies in between, and only then are the
                                                        // Request, Accept and PS_RDY checked.
                                                        if (pdMessage == null)
                                                            ValidateEPR_sequence(ams, indx, totPdList);
                                                    }
                                                    else
                                                    {
                                                    }

                                                }
                                            }
                                        }

                                    }
                                    else
                                    {

                                    }
                                }
                                #endregion

                                #region Tester Resp
                                else if (ams.m_AMSName == AMSName.EPR_Mode)
                                {
                                    // A tester-initiated EPR_Mode means the tester is the EPR
                                    // source, so child lookups from here on in this mode search
                                    // with the source flag false.
                                    if (ams.BIsTesterInit == true)
                                        testIsSrc = false;
                                    // Looks for the EPR_Mode_Entry child that matches the current
                                    // role flag, with an unknown SOP type.
                                    GetDesiredAMS_Param objParam = new GetDesiredAMS_Param(AMSName.EPR_Mode_Entry, SOP_TYPE.UNKNOWN_SOP, false, testIsSrc, false);
                                    eprMDAMS = ams.GetDesiredChildList(objParam);
                                    if (eprMDAMS != null)
                                    {
                                        // Remembers the entry so that later EPR_Src_Cap AMSs in
                                        // this mode can check for resets since it.
                                        prevIndex = eprMDAMS.AmsIndex;     //// Based on EPR support/initiator
                                        ValidateEpr_SRC_Cap(totPdList, eprMDAMS, ams, amsList, testIsSrc, stAMSIndex); //// EPRM (As Though SPR)	Provides the non-SPR capabilities of the Source / Sink.
                                    }
                                    else
                                    {
                                        // With no mode entry found, any EPR source caps inside
                                        // this EPR_Mode AMS were sent while still in SPR mode.
                                        GetDesiredAMS_Param erroObjParam = new GetDesiredAMS_Param(AMSName.EPR_Src_Cap, SOP_TYPE.UNKNOWN_SOP, false, testIsSrc, false);

                                        NorveVo.AMS_validation.AtomicMessageSequence eprErAMS = ams.GetDesiredChildList(erroObjParam);

                                        if (eprErAMS != null)
                                        {
                                            if (eprErAMS.ExpAMS.AmsElement.Count > 0)
                                            {
                                                int errInd = eprErAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                // An index of 0 or below means no obtained message;
                                                // the ignore list is checked by message index with
                                                // the flag false.
                                                if (errInd > 0)
                                                {
                                                    ComValIgnMod ignMod = ModuleExtension.GetMatchingElement(this.m_ObjValHelper.IgnoreList, errInd, false, CommonValTypeEn.COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message, false, PDOEnum.COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message, false, AMSName.None, MsgType.None, MsgType.None);
                                                    if (ignMod == null)
                                                        IsSPRMode.AddMessageInd(errInd);
                                                }
                                            }
                                        }

                                    }
                                }
                                #endregion

                                #region EPR_Src_Cap
                                else if (ams.m_AMSName == AMSName.EPR_Src_Cap && ams.BIsTesterInit == false)
                                {
                                    // For an EPR_Src_Cap started by the UUT, the caps message is
                                    // the first expected element.
                                    int indx = -1;

                                    if (ams.ExpAMS.AmsElement.Count > 0)
                                    {
                                        indx = ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                        if (indx > 0)
                                        {
                                            // Unlike the EPR_Entry branch, the ignore list is
                                            // checked by message index before anything else, so an
                                            // ignored message skips every check below.
                                            ComValIgnMod ignMod = ModuleExtension.GetMatchingElement(this.m_ObjValHelper.IgnoreList, indx, false, CommonValTypeEn.COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message, false, PDOEnum.COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message, false, AMSName.None, MsgType.None, MsgType.None);
                                            if (ignMod == null)
                                            {
                                                PDMessage objpd = totPdList[indx];
                                                if (objpd != null && objpd.msgType == MsgType.EPR_Source_Capabilities && objpd.IsTesterMsg == false)
                                                {
                                                    // check sink
                                                    if (confugType == USBPDDeviceType.Consumer)
                                                    {
                                                        // With a Consumer configuration the message is
                                                        // flagged and the remaining checks are skipped, as
                                                        // in the EPR_Entry branch.
                                                        this.SinkInit.AddMessageInd(objpd.ActualGlobalIndex);
                                                    }
                                                    else
                                                    {
                                                        //// Check previous AMS is NI/I (failed AMS)
                                                        NorveVo.AMS_validation.AtomicMessageSequence prevAMS = amsList[k - 1];
                                                        // Same interruption check as above, also keyed on
                                                        // this AMS's index.
                                                        if (prevAMS.AMSType == AMSType.NonInterruptible && prevAMS.AMSCompletionStatus != AMSCompletionStatus.Valid)
                                                        {
                                                            ComValIgnMod ignMod1 = ModuleExtension.GetMatchingElement(this.m_ObjValHelper.IgnoreList, ams.AmsIndex, true, CommonValTypeEn.COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message, false, PDOEnum.COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message, false, AMSName.None, MsgType.None, MsgType.None);
                                                            if (ignMod1 == null)
                                                                Validate_NON_Interrupt_AMS(prevAMS, ams, totPdList, stAMSIndex);
                                                        }
                                                        //// Validate EPR Src Cap
                                                        if (portvif != null)
                                                        {
                                                            if (portvif == Status.NotSupported)
                                                            {
                                                                this.EPRSupAsSrc.AddMessageInd(indx);
                                                                this.EPRSupAsSrc.AddErrorDescription(string.Format("{0} is set to {1}", USB_PD_Module_C2_Enums.EPR_Capable_Elem.DeclaredName(), portvif?.DeclaredName()));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // As above, a missing VIF value adds only a
                                                            // description.
                                                            this.EPRSupAsSrc.AddErrorDescription(string.Format("{0} not found", USB_PD_Module_C2_Enums.EPR_Capable_Elem.DeclaredName()));
                                                        }
                                                        // Unlike the EPR_Entry branch, every path here ends
                                                        // in a verdict: a reset since the last EPR mode
                                                        // entry, or no entry at all, means the UUT sent EPR
                                                        // caps while in SPR mode.
                                                        if (prevIndex >= 0 && prevIndex < ams.AmsIndex)
                                                        {
                                                            int searchStartIndex = amsList[prevIndex].GlobalSpIndex;
                                                            int searchStopIndex = ams.GlobalStIndex;

                                                            PDMessage pdMessage = totPdList.Find(x => x.ActualGlobalIndex > searchStartIndex && x.ActualGlobalIndex < searchStopIndex && (x.msgType == MsgType.Soft_Reset || x.msgType == MsgType.Hard_Reset || x.fsmState_Present == MsgTypeSec.HARD_RESET));
                                                            // For example, with the entry AMS at index 4 ending
                                                            // at packet 120 and this AMS at index 9 starting at
                                                            // 180, no reset between them leads to the sequence
                                                            // check, while a Hard_Reset at 160 flags IsSPRMode.
                                                            if (pdMessage == null)
                                                                ValidateEPR_sequence(ams, indx, totPdList);
                                                            else
                                                                this.IsSPRMode.AddMessageInd(indx);
                                                        }
                                                        else
                                                        {
                                                            // prevIndex is -1 or not before this AMS, so no EPR
                                                            // mode entry precedes it in this mode.
                                                            this.IsSPRMode.AddMessageInd(indx);
                                                        }

                                                    }
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {

                                    }
                                }
                                #endregion
                                else
                                {

                                }
                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logged only; modes not yet scanned are left unchecked.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// checks for proper validation of EPR Source caplist
        /// </summary>
        private void ValidateEpr_SRC_Cap(List<PDMessage> msgList, NorveVo.AMS_validation.AtomicMessageSequence eprModeSuccessAMS, NorveVo.AMS_validation.AtomicMessageSequence eprModeEnterAMS, List<NorveVo.AMS_validation.AtomicMessageSequence> amsList, bool isEprSrcTester, int stAMSIndex)
        {
            try
            {
                // check source
                GetDesiredAMS_Param objParam = new GetDesiredAMS_Param(AMSName.EPR_Src_Cap, SOP_TYPE.UNKNOWN_SOP, false, isEprSrcTester, false);
                // eprModeEnterAMS is the parent EPR_Mode AMS and eprModeSuccessAMS is its
                // EPR_Mode_Entry child; the EPR_Src_Cap child is looked up in the same parent with
                // the role flag passed in.
                NorveVo.AMS_validation.AtomicMessageSequence eprSrcCapAMS = eprModeEnterAMS.GetDesiredChildList(objParam);

                if (eprSrcCapAMS != null)
                {
                    // The helper flags caps that come before the mode entry, and the remaining
                    // checks are skipped for them.
                    if (Is_EPR_Src_cap_Before_EPR_Mode(eprSrcCapAMS, eprModeSuccessAMS))
                    {
                        int index, match;
                        // Packet index of the first EPR_Source_Capabilities in the expected
                        // sequence; 0 or less stops the check.
                        index = eprSrcCapAMS.ExpAMS.GetObtIndex(MsgType.EPR_Source_Capabilities, out match, false);
                        if (index > 0)
                        {
                            // Only UUT-initiated caps are judged; when the tester sends them,
                            // nothing is recorded.
                            if (eprSrcCapAMS.BIsTesterInit == false)
                            {

                                // The AMS just before the EPR_Mode parent, so the parent must not
                                // be the first entry of the AMS list.
                                NorveVo.AMS_validation.AtomicMessageSequence prevAMS = amsList[eprModeEnterAMS.AmsIndex - 1];
                                Status? portvif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Capable_Elem);
                                USBPDDeviceType? confugType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DRPSwapIndicator);

                                // A Consumer configuration is flagged at the parent's first
                                // message, but unlike in Validate the checks below still run.
                                if (confugType.HasValue && confugType == USBPDDeviceType.Consumer)
                                {
                                    this.SinkInit.AddMessageInd(eprModeEnterAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                }

                                //// Check previous AMS is NI/I (failed AMS)
                                if (prevAMS.AMSType == AMSType.NonInterruptible && prevAMS.AMSCompletionStatus != AMSCompletionStatus.Valid)
                                {
                                    // The ignore lookup is keyed on the EPR_Src_Cap AMS index,
                                    // while the interruption test itself uses the parent AMS.
                                    ComValIgnMod ignMod = ModuleExtension.GetMatchingElement(this.m_ObjValHelper.IgnoreList, eprSrcCapAMS.AmsIndex, true, CommonValTypeEn.COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message, false, PDOEnum.COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message, false, AMSName.None, MsgType.None, MsgType.None);
                                    if (ignMod == null)
                                        Validate_NON_Interrupt_AMS(prevAMS, eprModeEnterAMS, msgList, stAMSIndex);
                                }

                                // A null VIF value records nothing here and also skips the
                                // sequence check; any value other than NotSupported leads to the
                                // sequence check.
                                if (portvif != null)
                                {
                                    if (portvif == Status.NotSupported)
                                    {
                                        this.EPRSupAsSrc.AddMessageInd(index);
                                        this.EPRSupAsSrc.AddErrorDescription(string.Format("{0} is set to {1}", USB_PD_Module_C2_Enums.EPR_Capable_Elem.DeclaredName(), portvif?.DeclaredName()));
                                    }
                                    else
                                    {
                                        ValidateEPR_sequence(eprSrcCapAMS, index, msgList);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {

                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }


        /// <summary>
        /// Returns false and flags EPRSupAsSrc when the caps AMS comes before the mode entry AMS by
        /// AmsIndex; the same or a later position returns true. For example, caps at AmsIndex 6 and
        /// the entry at 7 give false. An exception also returns false.
        /// </summary>
        private bool Is_EPR_Src_cap_Before_EPR_Mode(NorveVo.AMS_validation.AtomicMessageSequence eprSrcCapAMS, NorveVo.AMS_validation.AtomicMessageSequence eprModeSuccessAMS)
        {
            bool isValid = false;
            try
            {
                if (eprSrcCapAMS.AmsIndex < eprModeSuccessAMS.AmsIndex)
                {
                    // Records the caps AMS's global start index, not the index of the caps message
                    // itself.
                    this.EPRSupAsSrc.AddMessageInd(eprSrcCapAMS.GlobalStIndex);
                    this.EPRSupAsSrc.AddErrorDescription(string.Format("{0} sent the {1} message before {2}",OriginType.UUT.DeclaredName(),MsgType.EPR_Source_Capabilities.DeclaredName(), AMSName.EPR_Mode_Entry.DeclaredName()));
                }
                else
                {
                    isValid = true;
                }
            }

            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return isValid;
        }

        /// <summary>
        /// Confirms that the caps at msgIndex were sent by the UUT, then follows the same AMS to
        /// the tester's EPR_Request, the UUT's Accept and then PS_RDY. It has no catch of its own,
        /// so exceptions reach the caller's handler.
        /// </summary>
        private void ValidateEPR_sequence(NorveVo.AMS_validation.AtomicMessageSequence eprSrcCapAMS, int msgIndex, List<PDMessage> msgList)
        {
            // Fetches by global index through the stream service rather than from the passed list.
            PDMessage objPDMessage = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
            if (objPDMessage != null && objPDMessage.msgType == MsgType.EPR_Source_Capabilities && objPDMessage.IsTesterMsg == false)
            {
                int match;
                // msgIndex is reused to hold the EPR_Request position within the same AMS.
                msgIndex = eprSrcCapAMS.ExpAMS.GetObtIndex(MsgType.EPR_Request, out match, false);
                if (msgIndex > 0)
                {
                    objPDMessage = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                    // The request must come from the tester; a UUT-sent or missing request ends
                    // the check with no error recorded.
                    if (objPDMessage != null && objPDMessage.msgType == MsgType.EPR_Request && objPDMessage.IsTesterMsg)
                    {
                        PDMessage objAccept = ValidateAcceptMsg(eprSrcCapAMS);
                        // A non-null result goes on to the PS_RDY check.
                        if (objAccept != null)
                            this.ValidatePs_RdyMsg(eprSrcCapAMS, msgList, objAccept);
                        else
                        {
                            // ValidateAcceptMsg has already recorded the AMS start index; this
                            // adds the description text.
                            Err_noAcc.AddErrorDescription(string.Format("{0} failed to send the {1} message", OriginType.UUT.DeclaredName(), MsgType.Accept.DeclaredName()));
                        }
                    }
                }
            }
            else
            {
                // Reached when msgIndex does not hold a UUT EPR_Source_Capabilities. The overall
                // result fails directly, outside the error elements, and -1 is passed as the
                // index.
                ValidationResult.UpdateTestResult(TestResult.Fail);
                this.ValidationResult.UpdateTestDesc(OriginType.UUT.DeclaredName() + "'s " + MsgType.EPR_Source_Capabilities.DeclaredName() + " packet is missing", -1, false);
            }
        }

        /// <summary>
        /// Returns the UUT's Accept from the AMS, or records the AMS start in Err_noAcc. When a
        /// message exists at the found index but is not a UUT Accept, it is flagged and still
        /// returned, so the caller goes on to the PS_RDY check with it. Exceptions are rethrown to
        /// the caller.
        /// </summary>
        private PDMessage ValidateAcceptMsg(NorveVo.AMS_validation.AtomicMessageSequence eprSrcCapAMS)
        {
            PDMessage objPDMessage = null;
            try
            {
                int index, match;
                index = eprSrcCapAMS.ExpAMS.GetObtIndex(MsgType.Accept, out match, false);
                string acceptErr = string.Format("{0} failed to send the {1} message", OriginType.UUT.DeclaredName(), MsgType.Accept.DeclaredName());
                // A negative value means no Accept in the expected sequence; index 0 takes the
                // lookup path.
                if (index < 0)
                {
                    this.Err_noAcc.AddMessageInd(eprSrcCapAMS.GlobalStIndex);
                }
                else
                {
                    // Looked up by global index in the stream service's total list.
                    objPDMessage = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);
                    if (objPDMessage != null && objPDMessage.msgType == MsgType.Accept && objPDMessage.IsTesterMsg == false)
                    {
                        return objPDMessage;
                    }
                    else
                    {
                        this.Err_noAcc.AddMessageInd(eprSrcCapAMS.GlobalStIndex);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return objPDMessage;
        }

        /// <summary>
        /// Checks for the UUT's PS_RDY in the same AMS. When it is present, the Accept and PS_RDY
        /// pair goes to the validation helper, which reports into ValidationResult; a missing or
        /// mismatched PS_RDY flags Err_noPS_RDY with both an index and text.
        /// </summary>
        private void ValidatePs_RdyMsg(NorveVo.AMS_validation.AtomicMessageSequence eprSrcCapAMS, List<PDMessage> msgList, PDMessage acceptMsg)
        {
            try
            {
                int index, match;
                // A negative value means no PS_RDY in the expected sequence.
                index = eprSrcCapAMS.ExpAMS.GetObtIndex(MsgType.PS_RDY, out match, false);
                string psRdyErr = string.Format("{0} failed to send the {1} message", OriginType.UUT.DeclaredName(), MsgType.PS_RDY.DeclaredName());
                if (index < 0)
                {
                    this.Err_noPS_RDY.AddMessageInd(eprSrcCapAMS.GlobalStIndex);
                    this.Err_noPS_RDY.AddErrorDescription(psRdyErr);
                }
                else
                {
                    PDMessage objPDMessage = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);
                    if (objPDMessage != null && objPDMessage.msgType == MsgType.PS_RDY && objPDMessage.IsTesterMsg == false)
                    {
                        // Passes the whole trace together with the Accept and PS_RDY messages, so
                        // the helper can evaluate the transition between the two.
                        m_ObjValHelper.ValidatetSrcTransReqTimer(ValidationResult, msgList, acceptMsg, objPDMessage, true);
                    }
                    else
                    {
                        // Any message at the index that is not a UUT PS_RDY counts as missing.
                        this.Err_noPS_RDY.AddMessageInd(eprSrcCapAMS.GlobalStIndex);
                        this.Err_noPS_RDY.AddErrorDescription(psRdyErr);
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Finds the first Hard_Reset whose global index lies strictly between PrevAMSValidInd and
        /// the first obtained packet of powerNegotiation. For example, with bounds 40 and 55, a
        /// Hard_Reset at 47 is returned and one at 55 is not. Returns null when there is none, or
        /// when an exception, such as an AMS with no elements, is logged.
        /// </summary>
        private static PDMessage GetDetachMsg(List<PDMessage> msgList, NorveVo.AMS_validation.AtomicMessageSequence powerNegotiation, int PrevAMSValidInd)
        {



            PDMessage objPDMessage = null;
            try
            {
                objPDMessage = msgList.Find(x => x.msgType == MsgType.Hard_Reset && x.ActualGlobalIndex > PrevAMSValidInd && x.ActualGlobalIndex < powerNegotiation.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return objPDMessage;
        }

        /// <summary>
        /// Flags InNonInterruptible when an EPR AMS starts after a non-interruptible AMS that did
        /// not complete validly, with no Hard_Reset in between. The first AMS of the mode, and a
        /// prevAMS with no valid message, are exempt.
        /// </summary>
        private void Validate_NON_Interrupt_AMS(NorveVo.AMS_validation.AtomicMessageSequence prevAMS, NorveVo.AMS_validation.AtomicMessageSequence eprModeEnterAMS, List<PDMessage> msgList, int stAMSIndex)
        {

            try
            {
                PDMessage objPDMessage = null;
                // Packet index of the last valid message of the interrupted AMS; negative when
                // there is none.
                int powerNegAMSIndex = prevAMS.GetLastValidMsgInd();
                // For the first AMS of the mode, prevAMS lies outside the mode's range, so it is
                // not checked.
                if (eprModeEnterAMS.AmsIndex > stAMSIndex)
                {
                    if (!(powerNegAMSIndex < 0))
                    {
                        objPDMessage = GetDetachMsg(msgList, eprModeEnterAMS, powerNegAMSIndex);
                        // A Hard_Reset in the gap clears the interrupted sequence, so only its
                        // absence is an error; the flag is placed at the EPR AMS's first packet.
                        if (objPDMessage == null)
                            this.InNonInterruptible.AddMessageInd(eprModeEnterAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                        else
                        {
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
        /// Derives the assertion results from the indices recorded during Validate; it must run
        /// after Validate and before AddTesttoMain.
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                // The first PDO error holding a message index, in ReqPDOErr order, or null.
                PD_Error_Element objPdError = ReqPDOErr.Find(x => x.MsgInd.Count > 0);
                // With no PDO error the overall result passes; otherwise Assertion_1 becomes a
                // warning.
                if (objPdError == null)

                    ValidationResult.UpdateTestResult(TestResult.Pass);
                else
                    Assertion_1.UpdateTestResult(TestResult.Warning);

                // Copies the packets and descriptions of all PDO errors to Assertion_1, and those
                // of the first flagged one, which may be null, to the overall result.
                MapPDPacketandErrorDescToTestResult(Assertion_1, ReqPDOErr);
                MapPDPacketandErrorDescToTestResult(ValidationResult, objPdError);




                // Assertion_1 is set again from the four context errors; description-only entries
                // with no index do not count.
                if (this.SinkInit.MsgInd.Count == 0 && this.InNonInterruptible.MsgInd.Count == 0 && this.IsSPRMode.MsgInd.Count == 0 && this.EPRSupAsSrc.MsgInd.Count == 0)
                {
                    this.Assertion_1.UpdateTestResult(TestResult.Pass);
                }
                else
                    this.Assertion_1.UpdateTestResult(TestResult.Fail);


                // Each context error's packets and text are attached to Assertion_1 whether or not
                // it passed.
                MapPDPacketandErrorDescToTestResult(Assertion_1, this.SinkInit);
                MapPDPacketandErrorDescToTestResult(Assertion_1, this.InNonInterruptible);
                MapPDPacketandErrorDescToTestResult(Assertion_1, this.IsSPRMode);
                MapPDPacketandErrorDescToTestResult(Assertion_1, this.EPRSupAsSrc);

                // Only message indices count, so a description alone in Err_noAcc would not fail
                // Assertion_2.
                if (this.Err_noAcc.MsgInd.Count > 0)
                    Assertion_2.UpdateTestResult(TestResult.Fail);
                else
                    Assertion_2.UpdateTestResult(TestResult.Pass);
                MapPDPacketandErrorDescToTestResult(Assertion_2, Err_noAcc);

                // As with Accept, only message indices in Err_noPS_RDY decide Assertion_3.
                if (this.Err_noPS_RDY.MsgInd.Count > 0)
                    Assertion_3.UpdateTestResult(TestResult.Fail);
                else
                    Assertion_3.UpdateTestResult(TestResult.Pass);
                MapPDPacketandErrorDescToTestResult(Assertion_3, Err_noPS_RDY);
            }

            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }


        /// <summary>
        /// Publishes the results: the PDO errors go to the element list and the three assertions go
        /// under ValidationResult. It reads the verdicts set by UpdateCommonTestDesc, so it must
        /// run after it.
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {

                // Only the PDO errors are added to the element list; the context, Accept and
                // PS_RDY errors reach the report through the assertions.
                ObjErrResults_EleLst.AddCommChkElement(ReqPDOErr);

                this.ValidationResult.AddTest(this.Assertion_1);
                this.ValidationResult.AddTest(this.Assertion_2);
                this.ValidationResult.AddTest(this.Assertion_3);
                // A warning on any assertion lifts the overall result to Warning; Assertion_1 is
                // the one UpdateCommonTestDesc may mark Warning.
                if (this.Assertion_1.TestResult == TestResult.Warning || this.Assertion_2.TestResult == TestResult.Warning || this.Assertion_3.TestResult == TestResult.Warning)
                    this.ValidationResult.TestResult = TestResult.Warning;
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
    }
}
