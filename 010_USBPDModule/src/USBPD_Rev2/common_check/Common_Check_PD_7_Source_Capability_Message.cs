/*
 * Checks every Source_Capabilities message the device under test sends on port A against its VIF
 * declarations and the power-delivery rules. Failures are recorded in thirteen error elements, and
 * UpdateCommonTestDesc pairs each one with an assertion of the same number. InitTestRes must run
 * first, because every Err_ and Assertion_ field stays null until it does. Validate then walks
 * each supported PD mode's atomic message sequences and hands each DUT Source Capabilities message
 * to the first-PDO, voltage/current, power-rule and VIF-consistency checks. UpdateCommonTestDesc
 * and AddTesttoMain then turn the collected error indices into results and attach them to the
 * parent lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using TestCaseEnum = TestCaseHelper.ComplianceTestEnum;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    /// <summary>
    /// Fields used here without a declaration (m_ObjValHelper, m_ObjConfigHelper, TestCase,
    /// UpdateTestRes, MapPDPacketandErrorDescToTestResult) come from CommonCheck, because this
    /// class is not partial and declares none of them.
    /// </summary>
    class Common_Check_PD_7_Source_Capability_Message:CommonCheck
    {
        /// <summary>
        /// Created fresh by each InitTestRes call and handed the error elements in AddTesttoMain.
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

        /// <summary>
        /// Parent result that all thirteen assertions are added to; it also carries the whole-check
        /// Incomplete or Fail states set by Validate and its helpers.
        /// </summary>
        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// Shared between two steps for the current message: ValidateAllPDOsPowRules sets it after
        /// its PDO loop, and CheckPdMsgEPR_Mode reads it later during ValidateEachPDOConsistency.
        /// It ends up true when the captive-cable VIF value is anything other than NO, or when
        /// IsCableEmarked reports the cable as not limited to 3 A.
        /// </summary>
        bool isCableEmarked = false;

        /// <summary>
        /// Assertion_n is tagged with ID "COMMON.CHECK.PD.7#n" and is judged only by whether Err_n
        /// has collected any message index.
        /// </summary>
        PDTestResult Assertion_1 = null;
        PDTestResult Assertion_2 = null;
        PDTestResult Assertion_3 = null;
        PDTestResult Assertion_4 = null;
        PDTestResult Assertion_5 = null;
        PDTestResult Assertion_6 = null;
        PDTestResult Assertion_7 = null;
        PDTestResult Assertion_8 = null;
        PDTestResult Assertion_9 = null;
        PDTestResult Assertion_10 = null;
        PDTestResult Assertion_11 = null;
        PDTestResult Assertion_12 = null;
        PDTestResult Assertion_13 = null;

        /// <summary>
        /// Each error element accumulates global message indices and description strings across
        /// every Source Capabilities message in the capture, so one run can report several failing
        /// messages under one assertion.
        /// </summary>
        PD_Error_Element Err_1 = null;
        PD_Error_Element Err_2 = null;
        PD_Error_Element Err_3 = null;
        PD_Error_Element Err_4 = null;
        PD_Error_Element Err_5 = null;
        PD_Error_Element Err_6 = null;
        PD_Error_Element Err_7 = null;
        PD_Error_Element Err_8 = null;
        PD_Error_Element Err_9 = null;
        PD_Error_Element Err_10 = null;
        PD_Error_Element Err_11 = null;
        PD_Error_Element Err_12 = null;
        PD_Error_Element Err_13 = null;
        /// <summary>
        /// Reported through ValidationResult rather than an assertion, and kept out of ReqError, so
        /// AddTesttoMain registers it on its own.
        /// </summary>
        PD_Error_Element Err_FieldMissing = null;

        /// <summary>
        /// Holds Err_1 to Err_13 in order. It is created once in the constructor, so every call to
        /// InitTestRes appends thirteen more entries to the same list.
        /// </summary>
        List<PD_Error_Element> ReqError = null;


        public Common_Check_PD_7_Source_Capability_Message(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
            ReqError = new List<PD_Error_Element>();
        }


        /// <summary>
        /// Builds the result tree and error elements that every other method writes into. Each
        /// PDTestResult gets a display name plus an assertion ID, and each PD_Error_Element gets a
        /// label plus a description ID from CommonCheck_PD_Error.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.Common_Check_PD_7_Source_Capability_Message);
                ValidationResult = new PDTestResult(CommonValTypeEn.Common_Check_PD_7_Source_Capability_Message.DeclaredName(), "");

                Assertion_1 = new PDTestResult("Check Source Capability message", "");
                Assertion_1.TestAssertionDesc = "COMMON.CHECK.PD.7#1";
                Assertion_2 = new PDTestResult("Check Source Capability message", "");
                Assertion_2.TestAssertionDesc = "COMMON.CHECK.PD.7#2";
                Assertion_3 = new PDTestResult("Check Data Objects field", "");
                Assertion_3.TestAssertionDesc = "COMMON.CHECK.PD.7#3";
                Assertion_4 = new PDTestResult("Check First PDO", "");
                Assertion_4.TestAssertionDesc = "COMMON.CHECK.PD.7#4";
                Assertion_5 = new PDTestResult("Check Fixed PDO", "");
                Assertion_5.TestAssertionDesc = "COMMON.CHECK.PD.7#5";
                Assertion_6 = new PDTestResult("Check PPS Validation", "");
                Assertion_6.TestAssertionDesc = "COMMON.CHECK.PD.7#6";
                Assertion_7 = new PDTestResult("Check Power Rules", "");
                Assertion_7.TestAssertionDesc = "COMMON.CHECK.PD.7#7";
                Assertion_8 = new PDTestResult("Check PDO Consistency", "");
                Assertion_8.TestAssertionDesc = "COMMON.CHECK.PD.7#8";
                Assertion_9 = new PDTestResult("Check PDO Sequence", "");
                Assertion_9.TestAssertionDesc = "COMMON.CHECK.PD.7#9";
                Assertion_10 = new PDTestResult("Check Fixed PDO Voltage", "");
                Assertion_10.TestAssertionDesc = "COMMON.CHECK.PD.7#10";
                Assertion_11 = new PDTestResult("Check Variable PDO Voltage", "");
                Assertion_11.TestAssertionDesc = "COMMON.CHECK.PD.7#11";
                Assertion_12 = new PDTestResult("Check Battery PDO Voltage", "");
                Assertion_12.TestAssertionDesc = "COMMON.CHECK.PD.7#12";
                Assertion_13 = new PDTestResult("Check AVS Validation", "");
                Assertion_13.TestAssertionDesc = "COMMON.CHECK.PD.7#13";

                Err_1 = new PD_Error_Element("Discover Id SOP'");
                Err_1.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD_7_Err_1);
                Err_2 = new PD_Error_Element("Get_Source_Cap message response");
                Err_2.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD_7_Err_2);
                Err_3 = new PD_Error_Element("Data Object Field");
                Err_3.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD_7_Err_3);
                Err_4 = new PD_Error_Element("First PDO");
                Err_4.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD_7_Err_4);
                Err_5 = new PD_Error_Element("Fixed PDO");
                Err_5.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD_7_Err_5);
                Err_6 = new PD_Error_Element("PPS Validation");
                Err_6.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD_7_Err_6);
                Err_7 = new PD_Error_Element("Power Rules");
                Err_7.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD_7_Err_7);
                Err_8 = new PD_Error_Element("PDO Consistency");
                Err_8.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD_7_Err_8);
                Err_9 = new PD_Error_Element("PDO Sequence");
                Err_9.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD_7_Err_9);
                Err_10 = new PD_Error_Element("Fixed PDO Voltage");
                Err_10.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD_7_Err_10);
                Err_11 = new PD_Error_Element("Variable PDO Voltage");
                Err_11.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD_7_Err_11);
                Err_12 = new PD_Error_Element("Battery PDO Voltage");
                Err_12.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD_7_Err_12);
                Err_13 = new PD_Error_Element("AVS validation");
                Err_13.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD_7_Err_6);
                Err_FieldMissing = new PD_Error_Element("VIF Fields Validation");
                Err_FieldMissing.UpdateDescriptionID(CommonCheck_PD_Error.Fields_Validation);
                ReqError.Add(Err_1);
                ReqError.Add(Err_2);
                ReqError.Add(Err_3);
                ReqError.Add(Err_4);
                ReqError.Add(Err_5);
                ReqError.Add(Err_6);
                ReqError.Add(Err_7);
                ReqError.Add(Err_8);
                ReqError.Add(Err_9);
                ReqError.Add(Err_10);
                ReqError.Add(Err_11);
                ReqError.Add(Err_12);
                ReqError.Add(Err_13);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failure part-way through leaves the
                // later fields null.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Drives the whole check. It confirms a DUT Source Capabilities message exists and the PD
        /// mode is not USB PD 2 only, reads and verifies the VIF fields, then scans each mode's AMS
        /// range. Each AMS either updates the Discover Identity request and response used for cable
        /// decisions, or yields one DUT Source Capabilities message to validate.
        /// </summary>
        public override void Validate(Boolean IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            try
            {
                // A DUT type of NotSet or VPD skips everything, leaving ValidationResult as
                // InitTestRes created it.
                if (ModuleHelper.DUTType_P1 != USBPDDeviceType.NotSet && ModuleHelper.DUTType_P1 != USBPDDeviceType.VPD)
                {
                    //Validate old seq or new seq are are there,have one is enough to continue validation
                    Boolean bProceedValidation = IsSequenceFound();
                    // IsSequenceFound searches the whole port A message list for a non-tester
                    // Source Capabilities message, so with none present nothing is validated or
                    // reported.
                    if (bProceedValidation)
                    {
                        // When only the USB PD 2 mode is supported, the check ends as Incomplete
                        // with the shared mode error text.
                        if (m_ObjValHelper.m_SupportedPDModes_Details.SuppMode == SupportedPDMode.USBPD2)
                        {
                            ValidationResult.UpdateTestResult(TestResult.Incomplete);
                            ValidationResult.UpdateTestDesc(PDValidationHelper.PDModeErrorDescription);
                        }
                        else
                        {
                            // Each VIF port element is read with an 'as' cast, so a missing
                            // element or one of another type arrives as null. CheckVIFRequirements
                            // and the Vif_Null_Checker branch rely on that null.
                            ConnectorType? ConType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_SourceConType) as ConnectorType?;
                            Type_C_State_Machine? eleStateMachine = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_CurrentStateMachine) as Type_C_State_Machine?;
                            Status? captiveCab = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS2_Is_Captive_Cable_Present) as Status?;
                            VIFElementClass numSrcPDOs = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_number_of_Source_PPO) as VIFElementClass;
                            Status? usbSusCleared = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS2_USB_Suspend_May_Be_Cleared) as Status?;
                            Status? unconsPow = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS2_Unconstrained_Power) as Status?;
                            Status? usbCommCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS2_USB_Comm_Capable) as Status?;
                            Status? unchunkedExtSup = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS2_Unchunked_Extended_Messages_Supported) as Status?;
                            Status? hasInvariant = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS2_has_invariant_source_capabilities) as Status?;
                            VIFElementClass pdp_Source = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS2_PD_Power_As_Source) as VIFElementClass;
                            // The returned flag means the invariant-capabilities field could be
                            // read. CheckHasInvariantVIFField marks the check Incomplete for every
                            // Source Capabilities message when it is false.
                            Boolean isHasInvariant = ModuleHelper.TryGetVIFElementStatus_New(hasInvariant, ValidationResult, USB_PD_Module_C2_Enums.CTS2_has_invariant_source_capabilities, true);
                            // Reuses bProceedValidation as input, so the call returns true only if
                            // no requirement failed. A false result routes to the branch that
                            // lists the null VIF fields.
                            bProceedValidation = CheckVIFRequirements(ConType, eleStateMachine, captiveCab, numSrcPDOs, usbSusCleared, unconsPow, usbCommCap, unchunkedExtSup, pdp_Source, bProceedValidation);
                            if (bProceedValidation)
                            {
                                //Get the Param Value of Source Pdo message and check
                                List<KeyValuePair<int, PDModeDetails>> lKeyAms = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList<KeyValuePair<Int32, PDModeDetails>>();
                                // Every GetObtIndex result below is a position in this list, which
                                // is why each one is bounds-checked before indexing.
                                List<PDMessage> msgList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                                int iAmsSt = 0;
                                int iAmsSp = 0;
                                // Default only; each mode's entry overwrites it before any AMS of
                                // that mode is examined.
                                PD_Spec_Revision rev = PD_Spec_Revision.PD3_0;

                                // Carries the latest DUT Discover Identity SOP' request across
                                // AMSs and across modes. VDMSOP1Validation returns it unchanged
                                // when an AMS has none. It is dropped when a VDM SOP message sits
                                // between AMSs, at a PWR_LVL_NEG AMS, and at a Send_Src AMS.
                                PDMessage sourcePdoMsg = null;
                                // Passed to ValidateFirstPDO to pick the error wording for the
                                // unchunked-extended-messages bit.
                                Boolean bIsFirstSourceCap_DUT = true;
                                // Global stop index of the previous AMS, kept across modes,
                                // marking where the between-AMS gap search starts.
                                int PrevSpInd = 0;
                                for (int i = 0; i < lKeyAms.Count; i++)
                                {
                                    // Reset for each mode, so a Discover Identity response found
                                    // in one mode's AMSs is never used for another mode's Source
                                    // Capabilities.
                                    PDMessage VDMRespAckMsg = null;
                                    rev = lKeyAms[i].Value.rev;
                                    m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iAmsSt, out iAmsSp, m_ObjConfigHelper.StrmServ.GetAMSList_PortA);
                                    // A negative start or stop index means the mode has no AMS
                                    // range, and the mode is skipped.
                                    if (iAmsSt >= 0 && iAmsSp >= 0)
                                    {
                                        for (int CurrAMSInd = iAmsSt; CurrAMSInd <= iAmsSp; CurrAMSInd++)
                                        {
                                            AtomicMessageSequence curAMS = m_ObjConfigHelper.StrmServ.GetAMSList_PortA[CurrAMSInd];
                                            // Finds the first VDM SOP message strictly inside the
                                            // gap between AMSs. For example, with the previous AMS
                                            // stopping at 120 and this one starting at 130, a VDM
                                            // at 125 is found, and the stored SOP' request is
                                            // discarded so it is not linked to a later Source
                                            // Capabilities message.
                                            var ReadFlow = msgList.Find(x => (x.msgType == MsgType.VENDOR_DEFINED_MSG_SOP && x.ActualGlobalIndex > PrevSpInd && x.ActualGlobalIndex < curAMS.GlobalStIndex));
                                            if (ReadFlow != null)
                                                sourcePdoMsg = null;
                                            PrevSpInd = curAMS.GlobalSpIndex;
                                            // For CBL_READ_FLOW_MULTI the next gap starts at this
                                            // AMS's start, so VDM SOP messages inside it count as
                                            // lying between AMSs for the following AMS.
                                            if (curAMS.m_AMSName == AMSName.CBL_READ_FLOW_MULTI) PrevSpInd = curAMS.GlobalStIndex;
                                            #region SOP' Source Cap
                                            // A DUT-initiated SOP' cable read only refreshes the
                                            // Discover Identity request and response. No Source
                                            // Capabilities message is validated for this AMS.
                                            if (curAMS.BIsTesterInit == false && curAMS.SopType == SOP_TYPE.SOP1 && curAMS.m_AMSName == AMSName.CBL_READ_FLOW)
                                            {
                                                //finding tester's DiscIDSOP' res in DUT's 1st Source Cap, if not getting then 2nd SC in AMS just before this AMS also will be checked.
                                                sourcePdoMsg = VDMSOP1Validation(msgList, sourcePdoMsg, curAMS);
                                                VDMRespAckMsg = VDMRespAckCheck(VDMRespAckMsg, curAMS, msgList);
                                            }
                                            #endregion
                                            else if (curAMS.m_AMSName == AMSName.CBL_INIT_MULTI)
                                            {
                                                VDMRespAckMsg = VDMRespAckCheck(VDMRespAckMsg, curAMS, msgList);
                                            }
                                            else if (curAMS.m_AMSName == AMSName.PS_RDY || curAMS.m_AMSName == AMSName.UnconstrainedPS || curAMS.m_AMSName == AMSName.PWR_LVL_NEG || curAMS.m_AMSName == AMSName.Src_Cap_Change || curAMS.m_AMSName == AMSName.EPR_Source_Capabilities)
                                            {
                                                // Avoid finding tester's DiscIDSOP' res in Tester's init Source Cap, anyhow need to report SC err, so continue to SC validation
                                                if (curAMS.m_AMSName == AMSName.PWR_LVL_NEG) sourcePdoMsg = null;
                                                //finding tester's DiscIDSOP' res in DUT's 1st Source Cap, if not getting then 2nd SC in AMS just before this AMS also will be checked.
                                                sourcePdoMsg = VDMSOP1Validation(msgList, sourcePdoMsg, curAMS);
                                                VDMRespAckMsg = VDMRespAckCheck(VDMRespAckMsg, curAMS, msgList);
                                                int capIndex = -1;
                                                // GetObtIndex gives -1 when the expected AMS
                                                // obtained no Source Capabilities message, and a
                                                // port A message list position otherwise.
                                                capIndex = curAMS.ExpAMS.GetObtIndex(MsgType.SOURCE_CAPABILITIES_MSG, out int capCnt, false, false);
                                                if (capIndex != -1)
                                                {
                                                    PDMessage msgDUTSrcCap = null;
                                                    // A position past the end of the message list is
                                                    // treated the same as a missing message and only
                                                    // logged.
                                                    if (capIndex < msgList.Count)
                                                        msgDUTSrcCap = msgList[capIndex];
                                                    if (msgDUTSrcCap != null)
                                                    {
                                                        Boolean bHasInvFields = false;
                                                        // bHasInvFields is true when the VIF declares
                                                        // invariant capabilities as YES, or, failing that,
                                                        // when CheckSourceCapwithVIF accepts the message. It
                                                        // gates the data-object count, the PDP presence
                                                        // check and the per-PDO VIF consistency check.
                                                        if (CheckHasInvariantVIFField(hasInvariant, msgDUTSrcCap, isHasInvariant))
                                                        {
                                                            bHasInvFields = true;
                                                        }

                                                        // check Validation mode enum is set as "default" and the packet is SOP when packet exsing check is called
                                                        ComValIgnMod ignval = ModuleExtension.GetMatchingElementNew(m_ObjValHelper.IgnoreList, msgDUTSrcCap.ActualGlobalIndex, false, CommonValTypeEn.Common_Check_PD_7_Source_Capability_Message, SkipCondition.NONE);
                                                        // A matching ignore-list entry for this message
                                                        // index leaves the branch empty, so that message
                                                        // gets no checks at all.
                                                        if (ignval != null)
                                                        {

                                                        }
                                                        else
                                                        {
                                                            // Source Capabilities sent by the tester are only
                                                            // logged, never validated.
                                                            if (!msgDUTSrcCap.IsTesterMsg)
                                                            {
                                                                // For these two test cases the cable and power-role
                                                                // checks are skipped when a VDM SOP message appeared
                                                                // between AMSs and no Discover Identity request has
                                                                // been seen since.
                                                                if (this.TestCase == TestCaseEnum.USB_Comp_Test_Source_Capabilities_Message_Response_Uninterruptible_Power_or_PPS_Suppor
                                                                    || this.TestCase == TestCaseEnum.USB_Comp_Test_Source_Capabilities_Message_Response_Uninterruptible_Power_or_PPS_Suppor_For_EPR_Mode)
                                                                {
                                                                    if ((ReadFlow != null && sourcePdoMsg == null))
                                                                    {
                                                                        //No need to check this
                                                                    }
                                                                    else
                                                                    {
                                                                        CaptiveCableCheck(captiveCab, sourcePdoMsg, msgDUTSrcCap, curAMS, rev, bHasInvFields);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    CaptiveCableCheck(captiveCab, sourcePdoMsg, msgDUTSrcCap, curAMS, rev, bHasInvFields);
                                                                }
                                                                // PS_RDY and PWR_LVL_NEG AMSs count as the DUT's
                                                                // first Source Capabilities, and every other AMS
                                                                // kind counts as a later one.
                                                                if (curAMS.m_AMSName == AMSName.PS_RDY || curAMS.m_AMSName == AMSName.PWR_LVL_NEG)
                                                                    bIsFirstSourceCap_DUT = true;
                                                                else bIsFirstSourceCap_DUT = false;
                                                                // Every later check indexes PdoList[0], so an empty
                                                                // PDO list is reported once under Err_4 and the
                                                                // message gets no further checks.
                                                                if (msgDUTSrcCap.PdoList.Count > 0)
                                                                {
                                                                    //Check no of data objects 
                                                                    ValidateNoOfDataObj(numSrcPDOs, rev, msgDUTSrcCap, iAmsSt, iAmsSp, bHasInvFields);
                                                                    // VIF source PDOs are keyed from 1, matching the
                                                                    // one-based PDO positions used by
                                                                    // ValidateEachPDOConsistency and
                                                                    // ValidateVoltAndCurr.
                                                                    Dictionary<int, VIFComplexType> VIFSrcPdo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetSourcePDO();
                                                                    ValidateCommonCheck7(captiveCab, numSrcPDOs, usbSusCleared, unconsPow, usbCommCap, unchunkedExtSup, bHasInvFields, rev, bIsFirstSourceCap_DUT, VDMRespAckMsg, curAMS, msgDUTSrcCap, VIFSrcPdo);
                                                                }
                                                                else
                                                                {
                                                                    Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                                                                    Err_4.AddErrorDescription($"Mismatch in sourcecap PDO list {msgDUTSrcCap.PdoList.Count}");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                PDValidationHelper.LogExceptionIntoDebugLogger($"Tester message in AMS: {curAMS.AmsIndex}");
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        PDValidationHelper.LogExceptionIntoDebugLogger($"Source cap is missing in AMS: {curAMS.AmsIndex}");
                                                    }
                                                }
                                                else
                                                {
                                                    PDValidationHelper.LogExceptionIntoDebugLogger($"Source cap is missing in AMS: {curAMS.AmsIndex}");
                                                }
                                            }
                                            else if (curAMS.m_AMSName == AMSName.Send_Src)
                                            {
                                                // Clearing the stored request here stops a later
                                                // Source Capabilities message from being judged
                                                // against a Discover Identity request sent before
                                                // this AMS.
                                                sourcePdoMsg = null;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Reached whenever CheckVIFRequirements returned false, including
                                // when the VIF is not loaded. It names whichever of the seven
                                // required elements are null. Message index 0 is enough for
                                // UpdateCommonTestDesc to mark ValidationResult as Fail.
                                Vif_Null_Checker nullChecker = new Vif_Null_Checker();
                                nullChecker.CheckVifElementIsNull(USB_PD_Module_C2_Enums.CTS2_Is_Captive_Cable_Present, captiveCab);
                                nullChecker.CheckVifElementIsNull(USB_PD_Module_C2_Enums.CTS_number_of_Source_PPO, numSrcPDOs);
                                nullChecker.CheckVifElementIsNull(USB_PD_Module_C2_Enums.CTS2_USB_Suspend_May_Be_Cleared, usbSusCleared);
                                nullChecker.CheckVifElementIsNull(USB_PD_Module_C2_Enums.CTS2_Unconstrained_Power, unconsPow);
                                nullChecker.CheckVifElementIsNull(USB_PD_Module_C2_Enums.CTS2_USB_Comm_Capable, usbCommCap);
                                nullChecker.CheckVifElementIsNull(USB_PD_Module_C2_Enums.CTS2_Unchunked_Extended_Messages_Supported, unchunkedExtSup);
                                nullChecker.CheckVifElementIsNull(USB_PD_Module_C2_Enums.CTS2_PD_Power_As_Source, pdp_Source);
                                Err_FieldMissing.AddMessageInd(0);
                                Err_FieldMissing.AddErrorDescription($"Missing VIF fields : {nullChecker.nullVifElements}");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the scan at the current AMS; errors already collected are
                // still reported by UpdateCommonTestDesc.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Runs the per-message checks in a fixed order. ValidateAllPDOsPowRules must run before
        /// ValidateEachPDOConsistency, because it sets isCableEmarked, which CheckPdMsgEPR_Mode
        /// reads. The isHasInvariant argument is the per-message bHasInvFields, so the consistency
        /// step runs only for messages judged invariant.
        /// </summary>
        private void ValidateCommonCheck7(Status? captiveCab, VIFElementClass numSrcPDOs, Status? usbSusCleared, Status? unconsPow, Status? usbCommCap, Status? unchunkedExtSup, Boolean isHasInvariant, PD_Spec_Revision rev, Boolean bIsFirstSourceCap_DUT, PDMessage VDMRespAckMsg, AtomicMessageSequence curAMS, PDMessage SourceCap, Dictionary<int, VIFComplexType> VIFSrcPdo)
        {
            try
            {
                ValidateFirstPDO(usbSusCleared, unconsPow, usbCommCap, unchunkedExtSup, rev, bIsFirstSourceCap_DUT, SourceCap);
                ValidateVoltAndCurr(numSrcPDOs, SourceCap, VDMRespAckMsg, isHasInvariant, captiveCab);
                ValidateAllPDOsPowRules(SourceCap, VDMRespAckMsg, isHasInvariant, captiveCab);
                if (isHasInvariant)
                {
                    ValidateEachPDOConsistency(captiveCab, VIFSrcPdo, SourceCap, VDMRespAckMsg, curAMS, isHasInvariant);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// if required field is invariant then check with null
        /// </summary>
        /// <param name="hasInvariant"></param>
        /// <param name="sourceCaps"></param>
        /// <param name="isHasInvariant"></param>
        /// <returns></returns>
        public Boolean CheckHasInvariantVIFField(Status? hasInvariant, PDMessage sourceCaps, Boolean isHasInvariant)
        {
            // Example: the field read succeeded and the VIF value is YES, so the result is true
            // without looking at the message. With NO, the result is true only if
            // CheckSourceCapwithVIF accepts this message. If the field could not be read, the
            // result is false and the whole check is marked Incomplete.
            Boolean bHasInvFields = false;
            try
            {
                if (isHasInvariant)
                {
                    if (hasInvariant == Status.YES)
                    {
                        bHasInvFields = true;
                    }
                    else
                    {
                        Boolean bIsInvariant = m_ObjValHelper.CheckSourceCapwithVIF(sourceCaps);
                        if (bIsInvariant)
                        {
                            bHasInvFields = true;
                        }
                    }
                }
                else
                {
                    // Repeated for every Source Capabilities message, since Validate calls this
                    // once per message.
                    ValidationResult.UpdateTestResult(TestResult.Incomplete);
                    ValidationResult.UpdateTestDesc($"{USB_PD_Module_C2_Enums.CTS2_has_invariant_source_capabilities.DeclaredName()} VIF field value is missing");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bHasInvFields;
        }

        /// <summary>
        /// Looks for the tester's Discover Identity response in the AMS, and in each child AMS when
        /// the AMS reports -1. In the child scan the last child with a valid index wins, because
        /// the loop does not stop at the first match. When nothing is found the caller's earlier
        /// response is returned unchanged, so it carries over to later AMSs of the same mode.
        /// </summary>
        private PDMessage VDMRespAckCheck(PDMessage vdmRespMsg, AtomicMessageSequence curAMS, List<PDMessage> msgList)
        {
            try
            {
                //finding tester's DiscIDSOP' res in DUT's VDM RespACK , if not getting then error
                PDMessage msgCheck = null;
                int ind, cnt;
                ind = curAMS.ExpAMS.GetObtIndex(VDM_CMD.DISC_IDEN, VDM_CMD_Type.RESPONSE, true, out cnt);
                // Only -1 triggers the child scan. Any other out-of-range result, including a
                // position past the end of the message list, just writes the notification log
                // entry.
                if (ind >= 0 && ind < msgList.Count)
                {
                    msgCheck = msgList[ind];
                    vdmRespMsg = msgCheck;
                }
                else if (ind == -1)
                {
                    for (int k = 0; k < curAMS.ChildAMSLst.Count; k++)
                    {
                        int ind1 = curAMS.ChildAMSLst[k].ExpAMS.GetObtIndex(VDM_CMD.DISC_IDEN, VDM_CMD_Type.RESPONSE, true, out cnt);
                        if (ind1 >= 0 && ind1 < msgList.Count)
                        {
                            msgCheck = msgList[ind1];
                            vdmRespMsg = msgCheck;
                        }
                    }
                }
                else AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NotificationMode, $"Tester response for Discover Identity message is missing", DebLogIdentifier.Default);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return vdmRespMsg;
        }
        /// <summary>
        /// Runs two independent checks on one DUT message. The first applies when no captive cable
        /// is present and no Discover Identity SOP' request was seen. The second flags a Source
        /// Capabilities message sent while the DUT's power role is SINK, except in the AMS kinds
        /// that are exempt.
        /// </summary>
        private void CaptiveCableCheck(Status? captiveCab, PDMessage msgVDM_SOP1_DUT, PDMessage msgDUTSrcCap, AtomicMessageSequence CurrSeq, PD_Spec_Revision rev, Boolean isHasInvariant = false)
        {
            try
            {
                if (captiveCab == Status.NO && msgVDM_SOP1_DUT == null)
                {
                    if (msgDUTSrcCap.msgPwrRole == Port_Power_Role.PWR_SRC && !msgDUTSrcCap.IsTesterMsg)
                    {
                        // A single offending PDO is enough to report the message. For example, a
                        // 20 V / 5 A PDO fails on current and a 28 V / 3 A PDO fails on voltage,
                        // using the same units as the 5 V first-PDO check.
                        PDOData eleData = msgDUTSrcCap.PdoList.Find(x => x.GetPDOElement(PDOEnum.MAX_CURR, "").DecValue > 3 || x.GetPDOElement(PDOEnum.VOLT, "").DecValue > 20);
                        if (eleData != null)
                        {
                            Err_1.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        }
                    }
                }

                if (msgDUTSrcCap.msgPwrRole == Port_Power_Role.SINK && !msgDUTSrcCap.IsTesterMsg)
                {
                    if (msgDUTSrcCap.msgType == MsgType.SOURCE_CAPABILITIES_MSG)
                    {
                        // Because && binds tighter than ||, the tester-initiated condition applies
                        // only to UnconstrainedPS and Deassert_UnchunkedSupport. Src_Cap_Change
                        // and PWR_LVL_NEG are exempt whoever started them.
                        if (CurrSeq.m_AMSName == AMSName.Src_Cap_Change || CurrSeq.m_AMSName == AMSName.PWR_LVL_NEG || (CurrSeq.m_AMSName == AMSName.UnconstrainedPS || CurrSeq.m_AMSName == AMSName.Deassert_UnchunkedSupport) && CurrSeq.BIsTesterInit == true)
                        {
                            //No need to check this
                        }
                        else if (CurrSeq.m_AMSName != AMSName.EPR_Source_Capabilities)
                        {
                            Err_2.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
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
        /// Walks the PDOs in order. It checks increasing and unique voltages per supply kind, zero
        /// flag bits in fixed PDOs after the first, reserved bits in APDOs, and that each PDO
        /// yielded a power figure. It then settles the cable state into isCableEmarked and hands
        /// the whole message to SPRandEPRPowerRules.
        /// </summary>
        private void ValidateAllPDOsPowRules(PDMessage msgDUTSrcCap, PDMessage VDMRespAckMsg, Boolean isHasInvariant, Status? captiveCab)
        {
            try
            {
                // Read again here rather than passed in. A null result is reported per PDO under
                // Err_7 when the message is invariant.
                VIFElementClass pdp_Source = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS2_PD_Power_As_Source) as VIFElementClass;
                // Fixed-supply voltages seen so far. Variable, battery and APDO PDOs keep their
                // own range lists, so ordering is only compared within one kind.
                List<double> lsitRange = new List<double>();
                #region for object range
                List<PDOVoltageRange> ListVariableRange = new List<PDOVoltageRange>();
                List<PDOVoltageRange> ListBatteryRange = new List<PDOVoltageRange>();
                List<PDOVoltageRange> ListAPDORange = new List<PDOVoltageRange>();

                // Computed per PDO and reset at the end of each iteration. Its only use here is
                // telling whether the PDO's kind was recognised, since it stays -1 otherwise.
                double MaxAllowedPOW = -1;
                double MaxAllowedCURR = -1;
                Boolean isFirstPdo = true;
                #endregion
                // i indexes PdoList from 0, and j is the one-based PDO position that
                // CheckPDOElement expects.
                for (int i = 0, j = 1; i < msgDUTSrcCap.PdoList.Count; i++, j++)
                {
                    PowerSupplyType eleSuppType = (PowerSupplyType)msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.SUPPLY_TYPE, "").DecValue;
                    double extract1 = msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.MAX_VOLT, "").DecValue;
                    double extract2 = msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.MIN_VOLT, "").DecValue;
                    // Built for every PDO, but only the variable, battery and non-AVS APDO
                    // branches use it.
                    PDOVoltageRange OneRange = new PDOVoltageRange(extract1, extract2);

                    List<PDOVoltageRange> Temp = null;
                    String ErrDesc = "";
                    Boolean IsMaxVlt = false;
                    if (eleSuppType == PowerSupplyType.FixedSupply)
                    {
                        double currentV = msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.VOLT, "").DecValue;
                        double currentC = ModuleHelper.RoundOff5digits(msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.MAX_CURR, "").DecValue);
                        MaxAllowedCURR = currentV;
                        // Example: a 9 V / 3 A fixed PDO gives 27.
                        MaxAllowedPOW = currentC * currentV;
                        if (lsitRange.Count > 0)
                        {
                            // Compares only with the last fixed voltage kept. For 5, 15, 9 the
                            // third PDO reports Err_9 because 15 > 9.
                            if (lsitRange.Last() > currentV)
                            {
                                Err_9.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                                Err_9.AddErrorDescription($"{PowerSupplyType.FixedSupply.DeclaredName()} Supply voltage is not in Increasing order");
                            }
                        }
                        // For 5, 9, 9 the second 9 reports Err_10 and is not stored, so later
                        // order checks still compare against the first 9.
                        if (lsitRange.Contains(currentV))
                        {
                            Err_10.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                            Err_10.AddErrorDescription($"Two {PowerSupplyType.FixedSupply.DeclaredName()} PDO's has same voltage");
                        }
                        else
                            lsitRange.Add(currentV);
                        // The first fixed PDO met is exempt. Each later fixed PDO must carry 0 in
                        // the dual-role, suspend, unconstrained, USB communications,
                        // data-role-swap and reserved flags, reported under Err_5.
                        if (!isFirstPdo)
                        {
                            m_ObjValHelper.CheckPDOElement(Err_5, PDOEnum.DUAL_ROLE_POW, 0, msgDUTSrcCap, j);
                            m_ObjValHelper.CheckPDOElement(Err_5, PDOEnum.USB_SUSP_SUPP, 0, msgDUTSrcCap, j);
                            m_ObjValHelper.CheckPDOElement(Err_5, PDOEnum.UNCONS_POW, 0, msgDUTSrcCap, j);
                            m_ObjValHelper.CheckPDOElement(Err_5, PDOEnum.POWER_USB_COMM, 0, msgDUTSrcCap, j);
                            m_ObjValHelper.CheckPDOElement(Err_5, PDOEnum.DAT_ROL_SWAP, 0, msgDUTSrcCap, j);
                            PDOElement hdrExtdCheck = UsbPDHelper.GetHeaderDetails(msgDUTSrcCap.Header, msgDUTSrcCap.sopType, msgDUTSrcCap.msgType).GetPDOElement(PDOEnum.HDR_SPEC_REV, "");
                            // The unchunked bit is checked only when the header's spec revision
                            // field is 2, which ValidateNoOfDataObj treats as PD 3.0.
                            if ((int)hdrExtdCheck.DecValue == 2)
                            {
                                m_ObjValHelper.CheckPDOElement(Err_5, PDOEnum.SRC_UNCHUNKED_CAP, 0, msgDUTSrcCap, j);
                            }
                            m_ObjValHelper.CheckPDOElement(Err_5, PDOEnum.RESERVED_BIT_11, 0, msgDUTSrcCap, j);
                        }
                        isFirstPdo = false;
                    }
                    else if (eleSuppType == PowerSupplyType.VariableSupply)
                    {
                        Temp = ListVariableRange;
                        ErrDesc = "Variable Minimum voltage";
                        IsMaxVlt = false;
                        MaxAllowedCURR = extract2;
                        double cur = ModuleHelper.RoundOff5digits(msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.MAX_CURR, "").DecValue);
                        MaxAllowedPOW = extract2 * cur;

                        // Orders variable PDOs by minimum voltage. CheckVoltageOrder returns the
                        // range it was given, so OneRange is unchanged.
                        OneRange = CheckVoltageOrder(msgDUTSrcCap, OneRange, Temp, ErrDesc, IsMaxVlt);

                        // The duplicate test depends on how PDOVoltageRange defines equality.
                        if (ListVariableRange.Contains(OneRange))
                        {
                            Err_11.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                            Err_11.AddErrorDescription($"Two {PowerSupplyType.VariableSupply.DeclaredName()} PDO's has same voltage");
                        }
                        else
                            ListVariableRange.Add(OneRange);
                    }
                    else if (eleSuppType == PowerSupplyType.BatterySupply)
                    {

                        Temp = ListBatteryRange;
                        ErrDesc = "Battery Minimum voltage";
                        IsMaxVlt = false;
                        MaxAllowedCURR = extract2;
                        // Battery PDOs are also ordered by minimum voltage. Their power figure is
                        // the PDO's own battery maximum power instead of a product.
                        OneRange = CheckVoltageOrder(msgDUTSrcCap, OneRange, Temp, ErrDesc, IsMaxVlt);
                        MaxAllowedPOW = msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.BATT_MAX_POW, "").DecValue;
                        if (ListBatteryRange.Contains(OneRange))
                        {
                            Err_12.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                            Err_12.AddErrorDescription($"Two {PowerSupplyType.BatterySupply.DeclaredName()} PDO's has same voltage");
                        }
                        else
                            ListBatteryRange.Add(OneRange);
                    }
                    else if (eleSuppType == PowerSupplyType.PPS)
                    {
                        PDOElement Ac_Ind = msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.PPS_PDO_TYPE, "");
                        // The PPS type field separates AVS PDOs from programmable-supply APDOs.
                        ProgrammablePowerSupplyType ppsType = UsbPDHelper.GetPPSSupplyType(Ac_Ind.ParamValue);
                        if (ppsType == ProgrammablePowerSupplyType.AdjustableVoltageSupply)
                        {
                            // An AVS PDO has one reserved-bit check against 0, reported under
                            // Err_13. Its power is set to 0 so the PDP check below does not flag
                            // it.
                            m_ObjValHelper.CheckPDOElement(Err_13, PDOEnum.RESERVED_BIT_11, 0, msgDUTSrcCap, j, "", "25");
                            MaxAllowedPOW = 0;
                        }
                        else
                        {
                            Temp = ListAPDORange;
                            ErrDesc = "APDO Maximum voltage";
                            IsMaxVlt = true;
                            // Programmable-supply APDOs are ordered by maximum voltage and always
                            // appended, so no duplicate check applies to them.
                            OneRange = CheckVoltageOrder(msgDUTSrcCap, OneRange, Temp, ErrDesc, IsMaxVlt);
                            ListAPDORange.Add(OneRange);
                            double voltage = extract2;
                            voltage = SourceTestsRev3.GetPDO_prog(voltage);
                            double current = ModuleHelper.RoundOff5digits(msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.MAX_CURR, "").DecValue);
                            MaxAllowedPOW = voltage * current;
                            // The three reserved-bit checks, each against 0 and reported under
                            // Err_6, differ only in their final argument.
                            m_ObjValHelper.CheckPDOElement(Err_6, PDOEnum.RESERVED_BIT_11, 0, msgDUTSrcCap, j, "", "26");
                            m_ObjValHelper.CheckPDOElement(Err_6, PDOEnum.RESERVED_BIT_11, 0, msgDUTSrcCap, j, "", "16");
                            m_ObjValHelper.CheckPDOElement(Err_6, PDOEnum.RESERVED_BIT_11, 0, msgDUTSrcCap, j, "", "7");
                        }
                    }
                    // For invariant messages each PDO must produce a power figure. Only a PDO
                    // whose supply type matched none of the four kinds leaves it at -1 and is
                    // reported under Err_7.
                    if (isHasInvariant)
                    {
                        if (pdp_Source == null)
                        {
                            Err_7.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                            Err_7.AddErrorDescription("VIF field PD_Power_As_Source is missing");
                        }
                        else
                        {
                            if (MaxAllowedPOW == -1)
                            {
                                Err_7.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                                Err_7.AddErrorDescription($"Couldn't validate PDP power as source");
                            }
                        }
                    }
                    // Resetting here keeps one PDO's figure from hiding an unrecognised supply
                    // type in the next PDO.
                    MaxAllowedPOW = -1;
                } //Done PDO Loop

                // Settles the cable state in two stages. Any captive-cable value other than NO
                // gives true. With NO, the result of IsCableEmarked is inverted. Example: a
                // Discover Identity response whose cable-speed parameter is 2 makes IsCableEmarked
                // return false, so isCableEmarked becomes true.
                isCableEmarked = true;
                TestCaseHelper.PDTestResult v = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.High);
                if (captiveCab == Status.NO)
                {
                    isCableEmarked = IsCableEmarked(msgDUTSrcCap, VDMRespAckMsg, isCableEmarked);
                    if (isCableEmarked)
                    {
                        isCableEmarked = false;
                    }
                    else
                    {
                        isCableEmarked = true;
                    }
                }
                else
                {
                    isCableEmarked = true;
                }

                //Check power rule w.r.to cable resistence 
                //SPR power rule
                m_ObjValHelper.SPRandEPRPowerRules(v, msgDUTSrcCap, isCableEmarked, this.TestCase);
                // The rule description is appended even on pass, using an empty string when null.
                // Only a Fail adds the message index that turns Assertion_7 to Fail.
                Err_7.AddErrorDescription(v.TestDesc ?? "");
                if (v.TestResult == TestResult.Fail)
                    Err_7.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Compares the new range only with the last stored range of the same kind, using minimum
        /// voltages, or maximum voltages when IsMaxVlt is set. An empty list skips the check.
        /// Example: variable 5–9 V followed by 3–12 V reports Err_9 because 5 &gt; 3. The range is
        /// returned unchanged.
        /// </summary>
        private PDOVoltageRange CheckVoltageOrder(PDMessage msgDUTSrcCap, PDOVoltageRange VltRange, List<PDOVoltageRange> Temp, String ErrDesc, Boolean IsMaxVlt)
        {
            try
            {
                if (Temp.Count > 0)
                {
                    double PreVlt = Temp.Last().MinVoltage;
                    double CurVlt = VltRange.MinVoltage;
                    if (IsMaxVlt)
                    {
                        PreVlt = Temp.Last().MaxVoltage;
                        CurVlt = VltRange.MaxVoltage;
                    }
                    if (PreVlt > CurVlt)
                    {
                        Err_9.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_9.AddErrorDescription($"{ErrDesc} is not in Increasing order");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return VltRange;
        }
        /// <summary>
        /// Checks the first PDO only. Its maximum current must match VIF PDO 1's peak current,
        /// CheckMaxCurrent then applies the cable limit, and the voltage must be exactly 5.
        /// </summary>
        private void ValidateVoltAndCurr(VIFElementClass numSrcPDOs, PDMessage msgDUTSrcCap, PDMessage msgVDM_SOP1_DUT, Boolean isHasInvariant, Status? captiveCab)
        {
            try
            {
                Boolean is3ACapOnly = false;
                #region checking for current array and supply type count
                // Safe to index because Validate only calls this when PdoList has at least one
                // entry.
                PDOElement fir_PDO_Value = msgDUTSrcCap.PdoList[0].GetPDOElement(PDOEnum.MAX_CURR, "");
                double init_MaxCur = fir_PDO_Value.DecValue;
                PDOElement type = msgDUTSrcCap.PdoList[0].GetPDOElement(PDOEnum.VOLT, "");
                double firstpdo_volt = type.DecValue;
                if (init_MaxCur == 3)
                {
                    is3ACapOnly = true;
                }
                #endregion
                //Fixed-Only,Fixed-3A - check obt peak current matching with given vif file 
                // and check obt supply type count with exp supply type count
                Dictionary<int, VIFComplexType> VIFSRCPDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetSourcePDO();
                VIFComplexType ele;
                // Key 1 is the first VIF source PDO, because the VIF dictionary is one-based.
                VIFSRCPDO.TryGetValue(1, out ele);
                if (ele != null)
                {
                    PeakCurrentCapability? SourcePdoPeakCurr = ele.GetVifElement(USB_PD_Module_C2_Enums.CTS_peak_current_PDO1) as PeakCurrentCapability?;
                    VIFElementClass numSrcPDO = ele.GetVifElement(USB_PD_Module_C2_Enums.CTS_number_of_Source_PPO) as VIFElementClass;
                    // All five conditions must hold; otherwise Err_4 reports the peak current as
                    // missing. The last two confirm that GetPDOElement returned elements of the
                    // requested kinds.
                    if (SourcePdoPeakCurr.HasValue
                        && numSrcPDO != null
                        && numSrcPDO != numSrcPDOs
                        && fir_PDO_Value.PdoType == PDOEnum.MAX_CURR
                        && type.PdoType == PDOEnum.VOLT)
                    {
                        // Compares the peak-current enum's integer value directly with the decoded
                        // current.
                        if ((int)SourcePdoPeakCurr != init_MaxCur)
                        {
                            Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                            Err_4.AddErrorDescription("Mismatch in peak current");
                        }
                        //this function we are going to add only at first PDO
                        is3ACapOnly = CheckMaxCurrent(msgDUTSrcCap, msgVDM_SOP1_DUT, 0, is3ACapOnly, Convert.ToDouble(numSrcPDO.DecodedVal), isHasInvariant, captiveCab, Err_4, PDOEnum.MAX_CURR);
                    }
                    else
                    {
                        Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_4.AddErrorDescription("VIF value for Source PDO 1 Peak current is missing");
                    }
                }
                else
                {
                    Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_4.AddErrorDescription("VIF value for Source PDO is missing");
                }

                double volt = msgDUTSrcCap.PdoList[0].GetPDOElement(PDOEnum.VOLT, "").DecValue;
                #region first pdo supply type must be 5v
                // Exact equality: any value other than 5 is reported under Err_4.
                if (volt != 5)
                {
                    Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_4.AddErrorDescription("Voltage is not set to 5");
                }
                #endregion
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks the first PDO's flag bits against the VIF. Every check also fails when
        /// GetPDOElement returned an element of a different kind, which is how an absent field is
        /// detected. All failures except the DR_Swap VIF case go to Err_4.
        /// </summary>
        private void ValidateFirstPDO(Status? usbSusCleared, Status? unconsPow, Status? usbCommCap, Status? unchunkedExtSup, PD_Spec_Revision rev, Boolean bIsFirstSourceCap_DUT, PDMessage msgDUTSrcCap)
        {
            try
            {
                PDOElement pdoSType = msgDUTSrcCap.PdoList[0].GetPDOElement(PDOEnum.SUPPLY_TYPE, "");
                if (pdoSType.PdoType != PDOEnum.SUPPLY_TYPE)
                {
                    Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_4.AddErrorDescription("Supply Type field is missing");
                }
                PDOElement dRole = msgDUTSrcCap.PdoList[0].GetPDOElement(PDOEnum.DUAL_ROLE_POW, "");
                // A direct cast, not 'as': a missing or differently typed element throws, and the
                // catch skips every remaining first-PDO check for this message.
                USBPDDeviceType DevType = (USBPDDeviceType)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS2_PortPwrDualRole);
                switch (DevType)
                {
                    // DRP, DFP_Plug and UFP_CFU_DTC devices must advertise Dual-Role Power as 1;
                    // every other device type must advertise 0.
                    case USBPDDeviceType.DRP:
                    case USBPDDeviceType.DFP_Plug:
                    case USBPDDeviceType.UFP_CFU_DTC:
                        if (dRole.PdoType != PDOEnum.DUAL_ROLE_POW || dRole.ParamValue != 1)
                        {
                            Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                            Err_4.AddErrorDescription($"Mismatch in Dual Role Power. Exp:1 and obtained:{dRole.ParamValue}");

                        }
                        break;
                    default:
                        if (dRole.PdoType != PDOEnum.DUAL_ROLE_POW || dRole.ParamValue != 0)
                        {
                            Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                            Err_4.AddErrorDescription($"Mismatch in Dual Role Power. Exp:0 and obtained:{dRole.ParamValue}");
                        }
                        break;
                }
                PDOElement uSupp = msgDUTSrcCap.PdoList[0].GetPDOElement(PDOEnum.USB_SUSP_SUPP, "");
                // A 1 bit always passes. A 0 bit fails when the VIF says USB suspend may not be
                // cleared, or when the field is absent.
                if (uSupp.ParamValue == 0)
                {
                    if (usbSusCleared == Status.NO || uSupp.PdoType != PDOEnum.USB_SUSP_SUPP)
                    {
                        Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_4.AddErrorDescription("USB Suspend Supported shall be set to 1b if VIF field USB_Suspend_May_Be_Cleared = NO ");
                    }
                }
                PDOElement Unc_Cap_Mism = msgDUTSrcCap.PdoList[0].GetPDOElement(PDOEnum.UNCONS_POW, "");
                // A VIF YES needs the bit at 1, and NO needs it at 0. A missing field fails
                // regardless of the VIF value.
                if ((unconsPow == Status.YES && Unc_Cap_Mism.ParamValue == 0)
                    || (unconsPow == Status.NO && Unc_Cap_Mism.ParamValue == 1)
                    || Unc_Cap_Mism.PdoType != PDOEnum.UNCONS_POW)
                {
                    Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_4.AddErrorDescription($"Mismatch in Unconstrained Power Field");
                }
                PDOElement Com_Cap = msgDUTSrcCap.PdoList[0].GetPDOElement(PDOEnum.POWER_USB_COMM, "");
                // Same rule for USB communications capable: a VIF YES needs 1, NO needs 0, and a
                // missing field always fails.
                if ((usbCommCap == Status.NO && Com_Cap.ParamValue == 1)
                    || Com_Cap.PdoType != PDOEnum.POWER_USB_COMM
                    || (usbCommCap == Status.YES && Com_Cap.ParamValue == 0))
                {
                    Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_4.AddErrorDescription($"Mismatch in USB_Communications_Capable");
                }
                PDOElement dRSwap = msgDUTSrcCap.PdoList[0].GetPDOElement(PDOEnum.DAT_ROL_SWAP, "");
                if (dRSwap.PdoType != PDOEnum.DAT_ROL_SWAP)
                {
                    Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_4.AddErrorDescription($"Mismatch in Data_Role_Swap");
                }
                else
                {
                    Status? usbDevCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS2_USB_Device_Capable) as Status?;
                    Status? usbHostCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS2_USB_Host_Capable) as Status?;
                    // When either VIF capability is YES, Data Role Swap must be 1. When both are
                    // NO, any value passes. If either value is missing, the whole check fails
                    // through ValidationResult instead of Err_4.
                    if (usbDevCap != null && usbHostCap != null)
                    {
                        if (usbDevCap == Status.YES || usbHostCap == Status.YES)
                        {
                            if (dRSwap.ParamValue != 1)
                            {
                                Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                                Err_4.AddErrorDescription($"Mismatch in Data_Role_Swap");
                            }
                        }
                    }
                    else
                    {
                        ValidationResult.UpdateTestResult(TestResult.Fail);
                        ValidationResult.UpdateTestDesc("VIF value for DR_Swap fields are not updated properly");
                    }
                }

                // The expected bit is 0 only for a VIF NO and 1 otherwise. CheckVIFRequirements
                // has already ensured the VIF value is not null.
                int unChkFlag = 1;
                if (unchunkedExtSup == Status.NO)
                    unChkFlag = 0;
                PDOElement checkUnc = msgDUTSrcCap.PdoList[0].GetPDOElement(PDOEnum.SRC_UNCHUNKED_CAP, "");
                PDOElement chkIsPD3_0orRev = UsbPDHelper.GetHeaderDetails(msgDUTSrcCap.Header, msgDUTSrcCap.sopType, msgDUTSrcCap.msgType).GetPDOElement(PDOEnum.HDR_SPEC_REV, "");
                string error = "";

                //first Source cap should be chunked(0) or unchunked(1) unchunkedSupport =1 and unChkFlag = 0, no error else error
                if (bIsFirstSourceCap_DUT)
                {
                    if ((((int)checkUnc.ParamValue != unChkFlag || checkUnc.PdoType != PDOEnum.SRC_UNCHUNKED_CAP) && (int)chkIsPD3_0orRev.DecValue == 2))
                    {
                        error = $"Unchunked Extended Messages Supported before first response. VIF: {unChkFlag} and Msg: {checkUnc.ParamValue}";
                        UpdateError(msgDUTSrcCap, error);
                    }
                }
                else
                {
                    //if unchunkedSupport =1 and unChkFlag = 0, then error else no error
                    if ((int)chkIsPD3_0orRev.DecValue == 2)
                    {
                        if ((int)checkUnc.ParamValue != unChkFlag || checkUnc.PdoType != PDOEnum.SRC_UNCHUNKED_CAP)
                        {
                            error = "Mismatch in Unchunked Extended Messages Supported";
                            UpdateError(msgDUTSrcCap, error);
                        }
                    }
                }

                PDOElement checkEPRCap = msgDUTSrcCap.PdoList[0].GetPDOElement(PDOEnum.EPR_MODE_CAP, "");
                PDOElement checkReservedBit = msgDUTSrcCap.PdoList[0].GetPDOElement(PDOEnum.RESERVED_BIT_11, "");
                // Check 1st PDO reserved bit and EPR Mode capable bit for PD3 mode

                Status? obtainedEPRMode = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_EPR_Mode_Capable) as Status?;

                // With revision field 2 both the reserved bits and the EPR Mode Capable bit are
                // checked. The EPR check compares the VIF Status value, cast to an unsigned
                // number, with the bit. With revision field 1 only the reserved bits are checked,
                // and any other value checks neither.
                if ((int)chkIsPD3_0orRev.DecValue == 2)
                {
                    if (checkReservedBit.ParamValue != 0 || checkReservedBit.PdoType != PDOEnum.RESERVED_BIT_11)
                    {
                        Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_4.AddErrorDescription("Reserved bits are not set to 0");
                    }
                    if ((uint?)obtainedEPRMode != checkEPRCap.ParamValue ||
                        checkEPRCap.PdoType != PDOEnum.EPR_MODE_CAP)
                    {
                        error = $"[Bit:23] Mismatch in EPR Mode Capable and VIF field EPR_Supported_as_Src value in PD3 mode";
                        UpdateError(msgDUTSrcCap, error);
                    }
                }
                else if ((int)chkIsPD3_0orRev.DecValue == 1)
                {
                    if (checkReservedBit.ParamValue != 0 || checkReservedBit.PdoType != PDOEnum.RESERVED_BIT_11)
                    {
                        Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_4.AddErrorDescription("Reserved bits are not set to 0");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// update error common method
        /// </summary>
        /// <param name="msgDUTSrcCap"></param>
        /// <param name="ErrDesc"></param>
        private void UpdateError(PDMessage msgDUTSrcCap, string ErrDesc)
        {
            // Every UpdateError call lands in Err_4, so it fails the first-PDO assertion.
            try
            {
                Err_4.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                Err_4.AddErrorDescription(ErrDesc);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Runs only for invariant messages. The revision comes from the message header when
        /// present and from the mode otherwise. Under PD 3.0 the PDO count must equal the VIF
        /// count; example: VIF 5, message 4 gives "Obt:4 and Exp:5". Under PD 2.0 SubtractPpsPdo
        /// computes the expected count.
        /// </summary>
        private void ValidateNoOfDataObj(VIFElementClass numSrcPDOs, PD_Spec_Revision rev, PDMessage msgDUTSrcCap, int amsSt, int amsSp, Boolean isHasInvariant)
        {
            try
            {
                if (isHasInvariant)
                {
                    PD_Spec_Revision ExpectedPD_Rev = rev;
                    // The header is always decoded as a SOP Source Capabilities header, whatever
                    // the message's recorded SOP type.
                    PDOElement checkIsRev = UsbPDHelper.GetHeaderDetails(msgDUTSrcCap.Header, SOP_TYPE.SOP, MsgType.SOURCE_CAPABILITIES_MSG).GetPDOElement(PDOEnum.HDR_SPEC_REV, "");
                    if (checkIsRev.PdoType == PDOEnum.HDR_SPEC_REV)
                    {
                        if ((int)checkIsRev.DecValue == 2)
                            ExpectedPD_Rev = PD_Spec_Revision.PD3_0;
                        else
                            ExpectedPD_Rev = PD_Spec_Revision.PD2_0;
                    }
                    int iNumofDataObj_PD_Pkt = msgDUTSrcCap.PdoList.Count;
                    if (ExpectedPD_Rev == PD_Spec_Revision.PD3_0)
                    {
                        if (iNumofDataObj_PD_Pkt != (int)numSrcPDOs.SpecVal)
                        {
                            Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                            Err_3.AddErrorDescription($"Data Object Field Obt:{iNumofDataObj_PD_Pkt} and Exp:{(int)numSrcPDOs.SpecVal} in PD3 Mode");
                        }
                    }
                    else
                    {
                        SubtractPpsPdo(msgDUTSrcCap, iNumofDataObj_PD_Pkt);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Builds the PD 2.0 expected PDO count by removing every VIF PPS PDO and every fixed PDO
        /// above 20 V. Example: 5, 9, 15, 20 and 28 V fixed plus one PPS gives 6 − 2 = 4. A VIF PDO
        /// with no supply type adds only a description, so by itself it does not fail Assertion_3.
        /// </summary>
        private void SubtractPpsPdo(PDMessage msgDUTSrcCap, int iNumofDataObj_PD_Pkt)
        {
            try
            {
                #region Data Objects
                Dictionary<int, VIFComplexType> d = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SourcePDOs;
                int decrement = 0;
                if (d != null)
                {
                    foreach (VIFComplexType ele in d.Values)
                    {
                        PowerSupplyType? SourcePdoSupplyType = ele.GetVifElement(USB_PD_Module_C2_Enums.CTS_SupplyType) as PowerSupplyType?;
                        VIFElementClass supMaxVolt = ele.GetVifElement(USB_PD_Module_C2_Enums.CTS_max_volt_SPR_E) as VIFElementClass;
                        if (SourcePdoSupplyType != null)
                        {
                            if (SourcePdoSupplyType.Value == PowerSupplyType.PPS)
                            {
                                decrement = decrement + 1;
                            }
                            else if (SourcePdoSupplyType.Value == PowerSupplyType.FixedSupply && supMaxVolt.DecodedVal > 20)
                            {
                                decrement = decrement + 1;
                            }
                        }
                        else
                        {
                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EngineeringMode, "Common_Check_PD_7_Source_Capability_Message -->> Step2Validation", DebLogIdentifier.Default);
                            Err_3.AddErrorDescription($"Supply type field is missing");
                        }
                    }
                }
                int expected = d.Count - decrement;
                if (iNumofDataObj_PD_Pkt != expected)
                {
                    Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_3.AddErrorDescription($"Data Object Field Obt:{iNumofDataObj_PD_Pkt} and Exp:{expected} in PD2 Mode");
                }
                #endregion
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Finds the Discover Identity request in the AMS. When the AMS reports -1, it falls back
        /// to the first element of the first child AMS. If neither yields a valid position, the
        /// caller's stored request is returned unchanged.
        /// </summary>
        private PDMessage VDMSOP1Validation(List<PDMessage> msgList, PDMessage msgVDM_SOP1_DUT, AtomicMessageSequence curAMS)
        {
            try
            {
                //finding tester's DiscIDSOP' res in DUT's 1st Source Cap, if not getting then 2nd SC in AMS just before this AMS also will be checked.
                PDMessage msgCheck = null;
                int ind, cnt;
                ind = curAMS.ExpAMS.GetObtIndex(VDM_CMD.DISC_IDEN, VDM_CMD_Type.REQUEST, false, out cnt);
                if (ind >= 0 && ind < msgList.Count)
                {
                    msgCheck = msgList[ind];
                    msgVDM_SOP1_DUT = msgCheck;
                }
                else if (ind == -1)
                {
                    if (curAMS.ChildAMSLst != null && curAMS.ChildAMSLst.Count > 0)
                    {
                        int VDM_INDEX = curAMS.ChildAMSLst[0].ExpAMS.AmsElement[0].ObtainedPDMsgIndex;// VDM_INDEX_IN_AMS_CBL_READ - active cable
                        if (VDM_INDEX >= 0 && VDM_INDEX < msgList.Count)
                        {
                            msgCheck = msgList[VDM_INDEX];
                            msgVDM_SOP1_DUT = msgCheck;
                        }
                        else AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NotificationMode, $"AMS: {curAMS.AmsIndex} VDM SOP' is missing", DebLogIdentifier.Default);
                    }
                    else AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NotificationMode, $"AMS: {curAMS.AmsIndex} VDM SOP' is missing", DebLogIdentifier.Default);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return msgVDM_SOP1_DUT;
        }

        /// <summary>
        /// Only Source Capabilities sent by the DUT count. Finding one also sets UpdateTestRes for
        /// the base class.
        /// </summary>
        private Boolean IsSequenceFound()
        {
            Boolean isSequenceFound = false;
            try
            {
                PDMessage chkSeqFound = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.IsTesterMsg == false && x.msgType == MsgType.SOURCE_CAPABILITIES_MSG);

                if (chkSeqFound != null)
                {
                    isSequenceFound = true;
                    UpdateTestRes = true;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isSequenceFound;
        }

        /// <summary>
        /// Returns false for an unsupported DUT type, an unloaded VIF (Incomplete), or any of the
        /// seven required elements being null (Fail). CheckPortSrcPowerType may update
        /// ValidationResult but does not affect the return value. ConType and eleStateMachine are
        /// used only in that call.
        /// </summary>
        private Boolean CheckVIFRequirements(ConnectorType? ConType,
                                                    Type_C_State_Machine? eleStateMachine,
                                                    Status? captiveCab,
                                                    VIFElementClass numSrcPDOs,
                                                    Status? usbSusCleared, Status? unconsPow,
                                                    Status? usbCommCap, Status? unchunkedExtSup,
                                                    VIFElementClass pdp_Source,
                                                    Boolean bProceedValidation)
        {
            try
            {
                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.NotSet || ModuleHelper.DUTType_P1 == USBPDDeviceType.VPD)
                {
                    bProceedValidation = false;
                }
                else
                {
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ValidationResult.UpdateTestResult(TestResult.Incomplete);
                        ValidationResult.UpdateTestDesc("VIF file is not loaded");
                        bProceedValidation = false;
                    }
                    else
                    {
                        m_ObjValHelper.CheckPortSrcPowerType(ConType, eleStateMachine, ValidationResult);
                        if (!captiveCab.HasValue
                            || numSrcPDOs == null
                            || !usbSusCleared.HasValue
                            || !unconsPow.HasValue
                            || !usbCommCap.HasValue
                            || !unchunkedExtSup.HasValue
                            || pdp_Source == null)
                        {
                            ValidationResult.UpdateTestResult(TestResult.Fail);
                            ValidationResult.UpdateTestDesc("VIF value for few fields is missing");
                            bProceedValidation = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bProceedValidation;
        }

        /// <summary>
        /// Must run after Validate, since it only reads the collected indices. An assertion with no
        /// message index becomes NA and any index makes it Fail, so nothing here sets Pass. A
        /// field-missing entry fails the parent result.
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                if (Err_1.MsgInd.Count == 0)
                    Assertion_1.UpdateTestResult(TestResult.NA);
                else
                    Assertion_1.UpdateTestResult(TestResult.Fail);

                if (Err_2.MsgInd.Count == 0)
                    Assertion_2.UpdateTestResult(TestResult.NA);
                else
                    Assertion_2.UpdateTestResult(TestResult.Fail);

                if (Err_3.MsgInd.Count == 0)
                    Assertion_3.UpdateTestResult(TestResult.NA);
                else
                    Assertion_3.UpdateTestResult(TestResult.Fail);

                if (Err_4.MsgInd.Count == 0)
                    Assertion_4.UpdateTestResult(TestResult.NA);
                else
                    Assertion_4.UpdateTestResult(TestResult.Fail);

                if (Err_5.MsgInd.Count == 0)
                    Assertion_5.UpdateTestResult(TestResult.NA);
                else
                    Assertion_5.UpdateTestResult(TestResult.Fail);

                if (Err_6.MsgInd.Count == 0)
                    Assertion_6.UpdateTestResult(TestResult.NA);
                else
                    Assertion_6.UpdateTestResult(TestResult.Fail);

                if (Err_7.MsgInd.Count == 0)
                    Assertion_7.UpdateTestResult(TestResult.NA);
                else
                    Assertion_7.UpdateTestResult(TestResult.Fail);

                if (Err_8.MsgInd.Count == 0)
                    Assertion_8.UpdateTestResult(TestResult.NA);
                else
                    Assertion_8.UpdateTestResult(TestResult.Fail);

                if (Err_9.MsgInd.Count == 0)
                    Assertion_9.UpdateTestResult(TestResult.NA);
                else
                    Assertion_9.UpdateTestResult(TestResult.Fail);

                if (Err_10.MsgInd.Count == 0)
                    Assertion_10.UpdateTestResult(TestResult.NA);
                else
                    Assertion_10.UpdateTestResult(TestResult.Fail);

                if (Err_11.MsgInd.Count == 0)
                    Assertion_11.UpdateTestResult(TestResult.NA);
                else
                    Assertion_11.UpdateTestResult(TestResult.Fail);

                if (Err_12.MsgInd.Count == 0)
                    Assertion_12.UpdateTestResult(TestResult.NA);
                else
                    Assertion_12.UpdateTestResult(TestResult.Fail);

                if (Err_13.MsgInd.Count == 0)
                    Assertion_13.UpdateTestResult(TestResult.NA);
                else
                    Assertion_13.UpdateTestResult(TestResult.Fail);

                if (Err_FieldMissing.MsgInd.Count > 0)
                {
                    ValidationResult.UpdateTestResult(TestResult.Fail);
                }
                // Copies each error element's message indices and descriptions into its paired
                // result; field-missing errors go to the parent result.
                MapPDPacketandErrorDescToTestResult(Assertion_1, Err_1);
                MapPDPacketandErrorDescToTestResult(Assertion_2, Err_2);
                MapPDPacketandErrorDescToTestResult(Assertion_3, Err_3);
                MapPDPacketandErrorDescToTestResult(Assertion_4, Err_4);
                MapPDPacketandErrorDescToTestResult(Assertion_5, Err_5);
                MapPDPacketandErrorDescToTestResult(Assertion_6, Err_6);
                MapPDPacketandErrorDescToTestResult(Assertion_7, Err_7);
                MapPDPacketandErrorDescToTestResult(Assertion_8, Err_8);
                MapPDPacketandErrorDescToTestResult(Assertion_9, Err_9);
                MapPDPacketandErrorDescToTestResult(Assertion_10, Err_10);
                MapPDPacketandErrorDescToTestResult(Assertion_11, Err_11);
                MapPDPacketandErrorDescToTestResult(Assertion_12, Err_12);
                MapPDPacketandErrorDescToTestResult(Assertion_13, Err_13);
                MapPDPacketandErrorDescToTestResult(ValidationResult, Err_FieldMissing);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }


        /// <summary>
        /// Err_FieldMissing is registered separately because ReqError holds only Err_1 to Err_13.
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                ObjErrResults_EleLst.AddCommChkElement(ReqError);
                ObjErrResults_EleLst.AddCommChkElement(Err_FieldMissing);
                ValidationResult.AddTest(Assertion_1);
                ValidationResult.AddTest(Assertion_2);
                ValidationResult.AddTest(Assertion_3);
                ValidationResult.AddTest(Assertion_4);
                ValidationResult.AddTest(Assertion_5);
                ValidationResult.AddTest(Assertion_6);
                ValidationResult.AddTest(Assertion_7);
                ValidationResult.AddTest(Assertion_8);
                ValidationResult.AddTest(Assertion_9);
                ValidationResult.AddTest(Assertion_10);
                ValidationResult.AddTest(Assertion_11);
                ValidationResult.AddTest(Assertion_12);
                ValidationResult.AddTest(Assertion_13);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Compares each PDO at position i with VIF PDO i + 1. Supply types are compared first, and
        /// a type mismatch skips the detailed checks for that PDO. Any exception, such as the VIF
        /// having fewer PDOs than the message, adds "Step7:Incomplete" and the message index to
        /// Err_8, which fails Assertion_8.
        /// </summary>
        public void ValidateEachPDOConsistency(Status? captiveCab, Dictionary<int, VIFComplexType> VIFSRCPDO, PDMessage SourceCap, PDMessage msgVDM_SOP1_DUT, AtomicMessageSequence amsCurr, Boolean isHasInvariant)
        {
            Boolean bEPRmode = false;
            try
            {
                if (VIFSRCPDO != null)
                {
                    // An enhanced Source Capabilities message with more than 7 PDOs is checked
                    // only for as many PDOs as GetSPRPowerProfile returns.
                    int noOfDataObj = SourceCap.PdoList.Count;
                    List<TestCaseHelper.PsTestSelection> listPpsObjPdoList = ModuleHelper.GetSPRPowerProfile(SourceCap);
                    if (SourceCap.msgType == MsgType.ENHANCED_SRC_CAP)
                    {
                        if (SourceCap.PdoList.Count > 7)
                        {
                            noOfDataObj = listPpsObjPdoList.Count;
                        }
                    }

                    Boolean is3ACapOnly = false;
                    // IsCableEmarked ignores its incoming flag, so this is true unless an accepted
                    // passive-cable response or a SINK-role DUT message with Dual-Role Power 1 is
                    // present.
                    is3ACapOnly = IsCableEmarked(SourceCap, msgVDM_SOP1_DUT, is3ACapOnly);
                    for (int i = 0; i < noOfDataObj; i++)
                    {
                        PowerSupplyType eleSuppType = (PowerSupplyType)(int)SourceCap.PdoList[i].GetPDOElement(PDOEnum.SUPPLY_TYPE, "").ParamValue;
                        VIFComplexType eleSourceCap = VIFSRCPDO[i + 1];
                        //Supply type check
                        PowerSupplyType? SourcePdoSupply = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_SupplyType) as PowerSupplyType?;
                        if (SourceCap.msgType == MsgType.ENHANCED_SRC_CAP)
                        {
                            // For enhanced messages the supply type is taken from the next PDO,
                            // one position past the VIF entry being compared.
                            eleSuppType = (PowerSupplyType)(int)SourceCap.PdoList[i + 1].GetPDOElement(PDOEnum.SUPPLY_TYPE, "").ParamValue;
                        }
                        // A null VIF supply type never matches, and the description then shows no
                        // VIF name.
                        if (SourcePdoSupply != eleSuppType)
                        {
                            Err_8.AddErrorDescription($"Mismatch in Supply Type. PD Message: {eleSuppType.DeclaredName()} and VIF: {SourcePdoSupply?.DeclaredName()}");
                            Err_8.AddMessageInd(SourceCap.ActualGlobalIndex);
                        }
                        else if (eleSuppType == PowerSupplyType.FixedSupply)
                        {
                            VIFElementClass fixed_SourcePdoVolt = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_max_volt_SPR_E) as VIFElementClass;
                            // A missing VIF voltage makes 0 the expected value.
                            m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.VOLT, fixed_SourcePdoVolt?.DecodedVal ?? 0, SourceCap, i + 1);
                            PeakCurrentCapability? SourcePdoPeakCurr = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_peak_current_PDO1) as PeakCurrentCapability?;
                            // A missing VIF peak current throws on .Value, ending up as the Step7
                            // Incomplete error.
                            m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.MAX_CURR, (int)SourcePdoPeakCurr.Value, SourceCap, i + 1);

                            //this function we are going to add only at first PDO
                            VIFElementClass SrcExtMaxVolt = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_max_volt_SPR_E) as VIFElementClass;
                            bEPRmode = CheckPdMsgEPR_Mode(SourceCap, fixed_SourcePdoVolt?.DecodedVal);
                            // The expected current is 5 when CheckPdMsgEPR_Mode holds; otherwise
                            // it is the decoded value of the VIF element read into SrcExtMaxVolt,
                            // or 0 if that element is missing.
                            double Current = bEPRmode ? 5 : SrcExtMaxVolt?.DecodedVal ?? 0;
                            CheckMaxCurrent(SourceCap, msgVDM_SOP1_DUT, i, is3ACapOnly, Current, isHasInvariant, captiveCab, Err_8, PDOEnum.MAX_CURR);
                        }
                        //Variable
                        else if (eleSuppType == PowerSupplyType.VariableSupply)
                        {
                            VIFElementClass min_var_SourcePdoVolt = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_min_volt_SPR_EPR_Fixed) as VIFElementClass;
                            VIFElementClass var_SourcePdoVolt = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_max_volt_SPR_E) as VIFElementClass;
                            m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.MIN_VOLT, min_var_SourcePdoVolt?.DecodedVal ?? 0, SourceCap, i + 1);
                            m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.MAX_VOLT, var_SourcePdoVolt?.DecodedVal ?? 0, SourceCap, i + 1);

                            //this function we are going to add at all variable PDO's
                            //We want to check main variable source capability should have a minimum of 3A for 2.5W and 3.0W test cases
                            VIFElementClass VarSrcCurr = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_max_curr_SPR_EPR_Fixed) as VIFElementClass;
                            Status? captiveCab_Check = ModuleHelper.GetVIFNewModel_P1.GetStaticPortComponent_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CTS2_Is_Captive_Cable_Present) as Status?;

                            // Only a VIF captive-cable value of NO leads to a current check for
                            // variable PDOs.
                            if (captiveCab_Check == Status.NO)
                            {
                                // When the VIF current is at most 3, or the cable was accepted,
                                // the VIF current is expected.
                                // Otherwise 3 is expected.
                                if (VarSrcCurr.DecodedVal <= 3 || is3ACapOnly == false)
                                {
                                    // Example: VIF 5 A with is3ACapOnly false expects 5. VIF 5 A
                                    // with is3ACapOnly true expects 3. VIF 2 A expects 2 either
                                    // way.
                                    m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.MAX_CURR, VarSrcCurr.DecodedVal, SourceCap, i + 1);
                                }
                                else
                                {
                                    m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.MAX_CURR, 3, SourceCap, i + 1);
                                }
                            }

                        }
                        else if (eleSuppType == PowerSupplyType.BatterySupply)
                        {
                            VIFElementClass batt_SourcePdoMinVolt = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_min_volt_SPR_EPR_Fixed) as VIFElementClass;
                            VIFElementClass batt_SourcePdoMaxCurr = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_max_volt_SPR_E) as VIFElementClass;
                            VIFElementClass maxPow = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_max_pow_SPR_E) as VIFElementClass;
                            // Battery PDOs are compared on minimum voltage, maximum voltage and
                            // maximum power; a missing VIF element makes 0 the expected value.
                            m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.MIN_VOLT, batt_SourcePdoMinVolt?.DecodedVal ?? 0, SourceCap, i + 1);
                            m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.MAX_VOLT, batt_SourcePdoMaxCurr?.DecodedVal ?? 0, SourceCap, i + 1);
                            m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.BATT_MAX_POW, maxPow?.DecodedVal ?? 0, SourceCap, i + 1);
                        }
                        else if (eleSuppType == PowerSupplyType.PPS)
                        {
                            ProgrammablePowerSupplyType? SourcePdoPPSType = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_PPS_Type) as ProgrammablePowerSupplyType?;

                            VIFElementClass ppsMinVolt = null, PpsMaxVolt = null, ppsMaxcurr = null;
                            // Programmable-supply APDOs check peak current, minimum and maximum
                            // voltage, APDO current and the cable limit. AVS APDOs check minimum
                            // voltage, APDO current and the cable limit. Any other or missing PPS
                            // type checks nothing.
                            if (SourcePdoPPSType == ProgrammablePowerSupplyType.ProgrammablePowerSupply)
                            {
                                PeakCurrentCapability? SourcePdoPeakCurr = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_peak_current_PDO1) as PeakCurrentCapability?;
                                m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.MAX_CURR, (int)SourcePdoPeakCurr.Value, SourceCap, i + 1);
                                ppsMinVolt = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_PPS_sink_min_volt) as VIFElementClass;
                                PpsMaxVolt = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_max_volt_SPR_E) as VIFElementClass;
                                ppsMaxcurr = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_PPS_max_curr) as VIFElementClass;
                                m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.MIN_VOLT, ppsMinVolt?.DecodedVal ?? 0, SourceCap, i + 1);
                                m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.MAX_VOLT, PpsMaxVolt?.DecodedVal ?? 0, SourceCap, i + 1);
                                m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.APDO_MAX_CURR, ppsMaxcurr?.DecodedVal ?? 0, SourceCap, i + 1);

                                bEPRmode = CheckPdMsgEPR_Mode(SourceCap, PpsMaxVolt?.DecodedVal);
                                double Current = bEPRmode ? 5 : PpsMaxVolt?.DecodedVal ?? 0;
                                CheckMaxCurrent(SourceCap, msgVDM_SOP1_DUT, i, is3ACapOnly, Current, isHasInvariant, captiveCab, Err_8, PDOEnum.MAX_CURR);
                            }
                            else if (SourcePdoPPSType == ProgrammablePowerSupplyType.AdjustableVoltageSupply)
                            {
                                ppsMinVolt = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_PPS_sink_min_volt) as VIFElementClass;
                                ppsMaxcurr = eleSourceCap.GetVifElement(USB_PD_Module_C2_Enums.CTS_PPS_max_curr) as VIFElementClass;
                                m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.MIN_VOLT, ppsMinVolt?.DecodedVal ?? 0, SourceCap, i + 1);
                                m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.APDO_MAX_CURR, ppsMaxcurr?.DecodedVal ?? 0, SourceCap, i + 1);
                                CheckMaxCurrent(SourceCap, msgVDM_SOP1_DUT, i, is3ACapOnly, ppsMaxcurr?.DecodedVal ?? 0, isHasInvariant, captiveCab, Err_8, PDOEnum.MAX_CURR);
                            }
                        }
                        else
                        {
                            // Reached only when VIF and message agree on a supply type outside the
                            // four handled kinds.
                            Err_8.AddMessageInd(SourceCap.ActualGlobalIndex);
                            Err_8.AddErrorDescription($"Incorrect Supply Type: {eleSuppType.DeclaredName()}");
                        }
                    }
                }
                else
                {
                    ValidationResult.UpdateTestResult(TestResult.Fail);
                    ValidationResult.UpdateTestDesc($"VIF value for Source PDO is missing");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                Err_8.AddErrorDescription("Step7:Incomplete");
                Err_8.AddMessageInd(SourceCap.ActualGlobalIndex);
            }
        }
        /// <summary>
        /// Passing DUT SourceCap to check Fixed, variable, battery PDO's are 3A capable or not
        /// If DUT responsed withh 3A capable for Fixed then no need to eligible for 3A, so returning true; else false
        /// </summary>
        /// <param name="SourceCap"></param>
        /// <param name="j"></param>
        /// <param name="is3ACapOnly"></param>
        /// <param name="MaxCurr"></param>
        /// <param name="isHasInvariant"></param>
        /// <param name="captiveCab"></param>
        /// <param name="Err"></param>
        private Boolean CheckMaxCurrent(PDMessage SourceCap, PDMessage msgVDM_SOP1_DUT, int j, Boolean is3ACapOnly, double MaxCurr, Boolean isHasInvariant, Status? captiveCab, PD_Error_Element Err, PDOEnum reqPDOEle)
        {
            // Applies only to messages sent with the DUT as source, judged invariant, with a VIF
            // captive-cable value of NO; otherwise nothing is checked and the flag passed in is
            // returned. Above 3 A the cable state is re-read through IsCableEmarked. Example: VIF
            // 5 A with no Discover Identity response gives true, so 3 is expected.
            try
            {
                if (SourceCap.msgPwrRole == Port_Power_Role.PWR_SRC)
                {
                    if (isHasInvariant)
                    {
                        if (captiveCab == Status.NO)
                        {
                            if (MaxCurr > 3)
                            {
                                is3ACapOnly = IsCableEmarked(SourceCap, msgVDM_SOP1_DUT, is3ACapOnly);
                            }
                            if (MaxCurr <= 3 || is3ACapOnly == false)
                            {
                                m_ObjValHelper.CheckPDOElement(Err, reqPDOEle, MaxCurr, SourceCap, j + 1);
                            }
                            else
                            {
                                m_ObjValHelper.CheckPDOElement(Err, reqPDOEle, 3, SourceCap, j + 1);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return is3ACapOnly;
        }

        /// <summary>
        /// check if cable emarked once and return true and store in is3ACapOnly bool variable
        /// if not return true and false in is3ACapOnly bool variable
        /// </summary>
        /// <param name="SourceCap">DUt source cap packet</param>
        /// <param name="msgVDM_SOP1_DUT">DUT Discover Identity SOP' received packet</param>
        /// <param name="is3ACapOnly"></param>
        /// <returns></returns>
        private Boolean IsCableEmarked(PDMessage SourceCap, PDMessage msgVDM_SOP1_DUT, Boolean is3ACapOnly)
        {
            // Defaults to true, which is what is returned if no evidence is found or anything
            // throws, including a response with fewer than five data objects.
            is3ACapOnly = true;//Active Cable Discover Id DUT response -> Rejected
            try
            {
                if (msgVDM_SOP1_DUT != null && SourceCap != null)
                {
                    if (msgVDM_SOP1_DUT.vdmCmdType == VDM_CMD_Type.RESPONSE)
                    {
                        // Reads the fifth data object of the Discover Identity response; only a
                        // parameter value of 2 clears the flag.
                        PDOElement passiveCableInid = msgVDM_SOP1_DUT.PdoList[4].GetPDOElement(PDOEnum.VDM2_USB_HOST_CABLE_SPEED, "");
                        if (passiveCableInid.ParamValue == 2)//Passive Cable Discover Id DUT response -> Accepted
                        {
                            is3ACapOnly = false;
                        }
                    }
                }
                else if (SourceCap != null)
                {
                    // Without a Discover Identity message, a SINK-role DUT message with any PDO
                    // advertising Dual-Role Power 1 also clears the flag.
                    if (SourceCap.IsTesterMsg == false && SourceCap.msgPwrRole == Port_Power_Role.SINK)
                    {
                        PDOData pdoFixData = SourceCap.PdoList.Find(x => x.GetPDOElement(PDOEnum.DUAL_ROLE_POW, "").ParamValue == 1);
                        if (pdoFixData != null)
                        {
                            is3ACapOnly = false;//VCON end Discover Id DUT response -> Accepted
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return is3ACapOnly;
        }

        /// <summary>
        /// Returns true only when all five conditions hold: the VIF maximum voltage is exactly 20,
        /// isCableEmarked is true, the first PDO's EPR Mode Capable bit is 1, VBUS at message start
        /// is above 20, and the VIF EPR capable value is YES. Example: a 28 V VBUS sample with the
        /// other four conditions met gives true.
        /// </summary>
        private Boolean CheckPdMsgEPR_Mode(PDMessage SourceCap, double? maxVoltage)
        {
            bool checkPdMsgEPR_Mode = false;
            try
            {
                if (maxVoltage == 20)
                {
                    //Get EPR Mode Status Field
                    Status? eprModeOperatingPrior_VIF_Field = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_EPR_Mode_Capable) as Status?;
                    // VBUS is sampled from the recorded voltage channel at the message's start
                    // time, not read from the message itself.
                    double vbusVoltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetValueAtTime(VIChannel.Voltage, SourceCap.dStartTime);

                    PDOElement eprModeCapableBit = SourceCap.PdoList[0].GetPDOElement(PDOEnum.EPR_MODE_CAP, "");
                    if (isCableEmarked && eprModeCapableBit != null && eprModeCapableBit.ParamValue == 1 && vbusVoltage > 20 && eprModeOperatingPrior_VIF_Field == Status.YES)
                    {
                        checkPdMsgEPR_Mode = true;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return checkPdMsgEPR_Mode;
        }
    }
}
