/*
 * Checks a captured USB PD trace for the sequence in which the unit under test asks to enter EPR
 * mode, and grades it as seven assertions. Validate walks the captured atomic message sequences of
 * each supported PD mode. For every Request_EPR_Mode_Entry sequence it finds,
 * ValidateCommonProc3_6 runs the steps in order and moves to the next step only while the one
 * before returns true. Findings go either straight into the PDTestResult assertions or into
 * PD_Error_Element fields as message indices and descriptions, which UpdateCommonTestDesc turns
 * into FAIL or INFO and AddTesttoMain attaches to the overall result. The caller runs InitTestRes,
 * then Validate, then UpdateCommonTestDesc, then AddTesttoMain, the same order this class uses on
 * the nested PD.17 and PD3.4 procedures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using TestCaseHelper;
using CommonVal = SelvaDex.CommonValTypeEn;


namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    /// <summary>
    /// Results pile up in these fields across every EPR entry sequence found in one Validate call,
    /// so one instance grades all of them together.
    /// </summary>
    class COMMON_PROC_PD3_6_UUT_Sent_EPR_Mode_Enter : CommonProcedure
    {
        /// <summary>
        /// One result per step of COMMON.PROC.PD3.6, numbered to match the TestAssertionDesc
        /// strings set in InitTestRes; all stay null until InitTestRes runs.
        /// </summary>
        PDTestResult Assertion_1 = null;
        PDTestResult Assertion_2 = null;
        PDTestResult Assertion_3 = null;
        PDTestResult Assertion_4 = null;
        PDTestResult Assertion_5 = null;
        PDTestResult Assertion_6 = null;
        PDTestResult Assertion_7 = null;

        /// <summary>
        /// Error elements that feed Assertion_1; an element counts as a failure once it holds at
        /// least one message index, which UpdateCommonTestDesc tests through MsgInd.Count.
        /// </summary>
        PD_Error_Element ErrUutEnter = null;
        PD_Error_Element BefBU = null;
        PD_Error_Element InNonInterruptible = null;
        PD_Error_Element UUTTypevalidation = null;
        PD_Error_Element EPRSupportedAsSnkValidation = null;


        /// <summary>
        /// Error elements for Assertions 2 to 7 in declaration order; ErrTstrDiscId_EnterSucceeded
        /// collects findings from both Step5Validation and Step6Validation, so it alone decides
        /// Assertion_5 for both steps.
        /// </summary>
        PD_Error_Element ErrEPRModeCapNotSet = null;
        PD_Error_Element ErrTstrVconnSwap = null;
        PD_Error_Element ErrTstrEnterFailed = null;
        PD_Error_Element ErrTstrDiscId_EnterSucceeded = null;
        PD_Error_Element ErrTstrEprSourceCapabilities = null;
        PD_Error_Element UutEprContract = null;
        /// <summary>
        /// Groups the five Assertion_1 error elements so UpdateCommonTestDesc and AddTesttoMain can
        /// treat them as one list.
        /// </summary>
        private List<PD_Error_Element> ErrAsrt1 = null;


        /// <summary>
        /// The nested procedures built in CP17 and CP3_4 are constructed the same way from this
        /// instance's m_ObjConfigHelper and m_ObjValHelper.
        /// </summary>
        public COMMON_PROC_PD3_6_UUT_Sent_EPR_Mode_Enter(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
            // Created here rather than in InitTestRes, so the list lives as long as the instance;
            // each InitTestRes call appends five new elements, and a second call would leave the
            // first five in the list as well.
            ErrAsrt1 = new List<PD_Error_Element>();
        }

        /// <summary>
        /// Builds every result and error element; each is null until this runs, so Validate,
        /// UpdateCommonTestDesc and AddTesttoMain depend on it. An exception part way through is
        /// only logged and leaves the later fields null.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                // Element list keyed by this procedure's enum value; AddTesttoMain registers all
                // the error elements in it.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonVal.CP3_6_UUT_Sent_EPR_Mode_Enter);
                // The empty-string concatenation yields just the declared name of the procedure's
                // enum value as the overall result title.
                ValidationResult = new PDTestResult("" + CommonVal.CP3_6_UUT_Sent_EPR_Mode_Enter.DeclaredName() + "");


                // The string stored in TestAssertionDesc ties each assertion to its numbered step
                // of the procedure.
                Assertion_1 = new PDTestResult("Validate EPR_Mode_Enter initiated by DUT");
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD3.6#1";

                // Each error element gets a text and a description ID from
                // CommonProcedure_PD_Error; BefBU and InNonInterruptible get empty text and are
                // filled by BeforePDCandInterruptibleCheck in Step1Validation.
                ErrUutEnter = new PD_Error_Element("EPR_Mode_Enter message");
                ErrUutEnter.UpdateDescriptionID(CommonProcedure_PD_Error.CP3_6_ErrUutEnter);
                BefBU = new PD_Error_Element("");
                BefBU.UpdateDescriptionID(CommonProcedure_PD_Error.CP3_6_BefBU);
                InNonInterruptible = new PD_Error_Element("");
                InNonInterruptible.UpdateDescriptionID(CommonProcedure_PD_Error.CP3_6_InNonInterruptible);
                UUTTypevalidation = new PD_Error_Element("UUT is a Source");
                UUTTypevalidation.UpdateDescriptionID(CommonProcedure_PD_Error.CP3_6_UUTTypevalidation);
                EPRSupportedAsSnkValidation = new PD_Error_Element("VIF field EPR Supported As Sink is set to NO");
                EPRSupportedAsSnkValidation.UpdateDescriptionID(CommonProcedure_PD_Error.CP3_6_EPRSupportedAsSnkValidation);

                // Insertion order is the order Find scans in UpdateCommonTestDesc and the order
                // the group is handed to AddCommChkElement.
                ErrAsrt1.Add(ErrUutEnter);
                ErrAsrt1.Add(BefBU);
                ErrAsrt1.Add(InNonInterruptible);
                ErrAsrt1.Add(UUTTypevalidation);
                ErrAsrt1.Add(EPRSupportedAsSnkValidation);

                // Assertion_2 is written by Step2Validation and later set again from
                // ErrEPRModeCapNotSet in UpdateCommonTestDesc.
                Assertion_2 = new PDTestResult("Validate EPR_Mode_Enter response");
                Assertion_2.TestAssertionDesc = "COMMON.PROC.PD3.6#2";

                // Assertion_3 also receives the nested PD.17 result through CP17.
                Assertion_3 = new PDTestResult("Tester sends a Vconn_Swap message");
                Assertion_3.TestAssertionDesc = "COMMON.PROC.PD3.6#3";

                Assertion_4 = new PDTestResult("Validate EPR_Mode Enter failed message");
                Assertion_4.TestAssertionDesc = "COMMON.PROC.PD3.6#4";

                Assertion_5 = new PDTestResult("Validate SOP' Discover_Id and EPR Mode Enter Succeeded message");
                Assertion_5.TestAssertionDesc = "COMMON.PROC.PD3.6#5";

                Assertion_6 = new PDTestResult("EPR_Source_Cap message");
                Assertion_6.TestAssertionDesc = "COMMON.PROC.PD3.6#6";

                // Assertion_7 is also passed to CP3_4, which copies the nested PD3.4 result into
                // it.
                Assertion_7 = new PDTestResult("UUT establishes EPR contract");
                Assertion_7.TestAssertionDesc = "COMMON.PROC.PD3.6#7";

                ErrEPRModeCapNotSet = new PD_Error_Element("EPR Mode Capable bit was not set");
                ErrEPRModeCapNotSet.UpdateDescriptionID(CommonProcedure_PD_Error.CP3_6_ErrEPRModeCapNotSet);
                ErrTstrVconnSwap = new PD_Error_Element("Tester sends and completes the VCONN_Swap using common procedure COMMON.PROC.PD.17");
                ErrTstrVconnSwap.UpdateDescriptionID(CommonProcedure_PD_Error.CP3_6_ErrTstrVconnSwap);
                ErrTstrEnterFailed = new PD_Error_Element("Tester sends EPR Enter failed message");
                ErrTstrEnterFailed.UpdateDescriptionID(CommonProcedure_PD_Error.CP3_6_ErrTstrEnterFailed);
                ErrTstrDiscId_EnterSucceeded = new PD_Error_Element("Captive_Cable VIF field check and Tester sends SOP' Discover_Id and EPR Mode Enter Succeeded message");
                ErrTstrDiscId_EnterSucceeded.UpdateDescriptionID(CommonProcedure_PD_Error.CP3_6_ErrTstrDiscId_EnterSucceeded);
                ErrTstrEprSourceCapabilities = new PD_Error_Element("Tester sends EPR_Source_Capabilities message");
                ErrTstrEprSourceCapabilities.UpdateDescriptionID(CommonProcedure_PD_Error.CP3_6_ErrTstrEprSourceCapabilities);
                UutEprContract = new PD_Error_Element("UUT establishes EPR contract using COMMON.PROC.PD3.4");
                UutEprContract.UpdateDescriptionID(CommonProcedure_PD_Error.CP3_6_UutEprContract);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Set by InitTestRes; AddTesttoMain registers the error elements in it.
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

        /// <summary>
        /// Overall result, titled in InitTestRes; AddTesttoMain attaches the seven assertions to
        /// it, and Validate sets it to NA when no VIF is loaded.
        /// </summary>
        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// Entry point for grading the trace; nothing happens unless isTestCaseVal is true. For
        /// each supported PD mode it gets the range of captured AMS indices and keeps asking
        /// GetDesiredAMS for the next Request_EPR_Mode_Entry sequence in that range, handing each
        /// one and its first message to ValidateCommonProc3_6. An exception ends the whole scan and
        /// is only logged.
        /// </summary>
        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {
                if (isTestCaseVal)
                {
                    bool retVal = false;
                    // Looks for a Discover_Identity ACK data message in the capture; the outcome
                    // comes back through ref and is also stored in UpdateTestRes.
                    m_ObjValHelper.IsSpecificMsgFound(ref retVal, MsgType.Data, false, VDM_CMD.Discover_Identity, VDM_CMD_Type.ACK, MsgTypeSec.Discover_Identity);
                    UpdateTestRes = retVal;
                    // Without that ACK the procedure records nothing, so every assertion keeps the
                    // state InitTestRes gave it.
                    if (retVal)
                    {
                        // The later steps read VIF fields, so with no VIF the whole procedure is
                        // marked NA and no sequence is checked.
                        if (!(ModuleHelper.IsVIFLoaded))
                        {
                            // CANT TEST THIS STEP AS VIF VALUES CANT BE READ
                            ValidationResult.UpdateTestResult(TestResult.NA);
                            ValidationResult.UpdateTestDesc(PDValidationHelper.m_VIF_Missing_Error_Desc, updateFailRes: false);
                        }
                        else
                        {
                            // Modes are turned into a list so that position i can be passed to
                            // GetAMSStSpInd and, through ValidateCommonProc3_6, to
                            // Step1Validation.
                            List<KeyValuePair<int, PDModeDetails>> val = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                            // amsList and msgList come from port A's stream; every message lookup
                            // in this class indexes that same TotalmsgList.
                            List<AtomicMessageSequence> amsList = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                            List<PDMessage> msgList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                            int stAMSIndex = -1, spAMSIndex = -1;


                            for (int i = 0; i < val.Count; i++)
                            {
                                // Fills the start and stop AMS indices for mode i; a negative
                                // value in either means the mode has no usable range and is
                                // skipped.
                                m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stAMSIndex, out spAMSIndex, amsList, false);

                                if (stAMSIndex >= 0 && spAMSIndex >= 0)
                                {
                                    // Scans from stAMSIndex to spAMSIndex inclusive; the loop
                                    // variable is also moved forward inside the body.
                                    for (int Indx = stAMSIndex; Indx <= spAMSIndex; Indx++)
                                    {

                                        // Searches from Indx up to spAMSIndex for the next
                                        // Request_EPR_Mode_Entry sequence.
                                        GetDesiredAMS_Param tempAMSN = new GetDesiredAMS_Param(Indx, spAMSIndex, AMSName.Request_EPR_Mode_Entry);

                                        AtomicMessageSequence eprModeEnterAMS = m_ObjValHelper.GetDesiredAMS(tempAMSN);

                                        // No further entry sequence in this mode's range ends the
                                        // inner scan, and the outer loop moves to the next mode.
                                        if (eprModeEnterAMS == null)
                                        {
                                            break;
                                        }
                                        // Jumping Indx to the found sequence's own index means the
                                        // loop increment starts the next search just after it, so
                                        // each entry sequence is validated once; a match at 12
                                        // makes the next search start at 13.
                                        Indx = eprModeEnterAMS.AmsIndex;
                                        // Element 0 of the expected sequence is the UUT's entry
                                        // message; if it was not captured, the error is recorded
                                        // against the sequence's GlobalSpIndex because there is no
                                        // message index.
                                        if (eprModeEnterAMS.ExpAMS.AmsElement[0] != null)
                                        {

                                            int msgInd = eprModeEnterAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                                            // The captured index must fall inside msgList; an
                                            // index of -1 or one past the end takes the error
                                            // branch with that raw index.
                                            if (msgInd >= 0 && msgInd < msgList.Count)
                                            {


                                                PDMessage UUTEPREnterMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgInd];
                                                // A null message stops the scan of this mode, the
                                                // same way a missing sequence does.
                                                if (UUTEPREnterMsg == null)
                                                {
                                                    break;
                                                }


                                                // Runs all steps for this one entry sequence;
                                                // findings from every sequence in every mode go into
                                                // the same fields.
                                                ValidateCommonProc3_6(val, amsList, msgList, stAMSIndex, spAMSIndex, i, eprModeEnterAMS, UUTEPREnterMsg);
                                            }
                                            else
                                            {
                                                ErrUutEnter.AddMessageInd(eprModeEnterAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                                ErrUutEnter.AddErrorDescription(string.Format("Couldn't capture DUT's {0} message sequence", AMSName.Request_EPR_Mode_Entry.DeclaredName()));

                                            }
                                        }
                                        else
                                        {
                                            ErrUutEnter.AddMessageInd(eprModeEnterAMS.GlobalSpIndex);
                                            ErrUutEnter.AddErrorDescription(string.Format("Couldn't capture DUT's {0} message sequence", AMSName.Request_EPR_Mode_Entry.DeclaredName()));

                                        }
                                    }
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
        /// Runs the steps in procedure order and stops at the first gate that returns false. Step 1
        /// always runs, Step 2 must pass before Steps 3 to 5, those before Step 6, and Step 6
        /// before Step 7. A step that is skipped adds nothing, so its error element stays as
        /// earlier sequences left it.
        /// </summary>
        public void ValidateCommonProc3_6(List<KeyValuePair<int, PDModeDetails>> val, List<AtomicMessageSequence> amsList, List<PDMessage> msgList, int stAMSIndex, int spAMSIndex, int i, AtomicMessageSequence eprModeEnterAMS, PDMessage UUTEPREnterMsg)
        {
            try
            {
                // Step 1 only records findings and never stops the later steps.
                Step1Validation(val, amsList, stAMSIndex, i, eprModeEnterAMS, UUTEPREnterMsg);

                // false means an EPR Mode Capable bit was found clear in the sink or source
                // capabilities, and the tester's Enter Failed reply has already been checked.
                bool stepTwoVal = Step2Validation(stAMSIndex, spAMSIndex, eprModeEnterAMS);
                if (stepTwoVal)
                {
                    // false here only arises on the VCONN swap path in Step3_5Validation.
                    bool retVal = Step3_5Validation(msgList, spAMSIndex, eprModeEnterAMS, UUTEPREnterMsg);

                    if (retVal)
                    {
                        // true only when the tester's EPR_Mode_Enter_Succeeded message was found
                        // and checked.
                        bool step6Val = Step6Validation(eprModeEnterAMS);

                        if (step6Val)
                        {
                            Step7Validation(amsList, msgList, spAMSIndex, eprModeEnterAMS);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        //COMMON.PROC.PD3.6#2
        private bool Step2Validation(int stAMSIndex, int spAMSIndex, AtomicMessageSequence eprModeEnterAMS)
        {
            // Checks the EPR Mode Capable bit in two captured capability messages between
            // stAMSIndex and spAMSIndex, then the tester's reply to the entry message. The first
            // clear bit records an error, checks that the tester answered with
            // EPR_Mode_Enter_Failed carrying the matching Data value (3 on the sink side, 5 on the
            // source side) and returns false. Otherwise the result stays true, also when a
            // capability sequence or message is missing or an exception is logged.
            bool retVal = true;
            try
            {
                int dataField = 0;

                GetDesiredAMS_Param tempAMSN = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.Power_Data_Object, SOP_TYPE.NONE);
                AtomicMessageSequence sinkCapAMS = m_ObjValHelper.GetDesiredAMS(tempAMSN, false, 0);

                if (sinkCapAMS != null)
                {
                    // Element 0 of the found sequence gives the index of the message carrying the
                    // PDO list.
                    int index = sinkCapAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage sinkCapMsg = m_ObjValHelper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[index];

                    if (sinkCapMsg != null)
                    {
                        // Shifts the first PDO's raw word right by 22 and keeps the low bit, the
                        // bit the error text names as EPR Mode Capable in the RDO; a raw word of
                        // 0x00400000 gives 1 and passes, while 0x00000000 gives 0 and fails.
                        uint value = (sinkCapMsg.PdoList[0].PdoRawData >> 22) & 1;
                        if (value == 0)
                        {
                            retVal = false;
                            ErrEPRModeCapNotSet.AddMessageInd(sinkCapMsg.ActualGlobalIndex);
                            ErrEPRModeCapNotSet.AddErrorDescription("EPR Mode Capable bit is not set to 1 in RDO");
                            // Passed to ValidateEPR_Mode_Response as the Data value expected in
                            // the tester's reply.
                            dataField = 3;
                            ValidateEPR_Mode_Response(eprModeEnterAMS, dataField, Assertion_2);
                            return retVal;
                        }
                    }
                }


                tempAMSN = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.Source_Capabilities);
                AtomicMessageSequence sourceCapAMS = m_ObjValHelper.GetDesiredAMS(tempAMSN, true, 0);

                if (sourceCapAMS != null)
                {
                    int index = sourceCapAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage sourceCapMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];
                    if (sourceCapMsg != null)
                    {
                        // Reads parsed element 4 of the first PDO rather than raw bits; zero is
                        // treated as the EPR Mode Capable bit being clear in the Fixed PDO.
                        uint value = (sourceCapMsg.PdoList[0].ElementList[4].ParamValue);
                        if (value == 0)
                        {
                            retVal = false;
                            ErrEPRModeCapNotSet.AddMessageInd(sourceCapMsg.ActualGlobalIndex);
                            ErrEPRModeCapNotSet.AddErrorDescription("EPR Mode Capable bit is not set to 1 in Fixed PDO");
                            dataField = 5;
                            ValidateEPR_Mode_Response(eprModeEnterAMS, dataField, Assertion_2);
                            return retVal;
                        }
                    }
                }

                // Element 1 of the entry sequence is the reply to the UUT's message; an index of 0
                // or less is treated as not captured, and nothing is checked.
                if (eprModeEnterAMS.ExpAMS.AmsElement[1] != null)
                {
                    int index = eprModeEnterAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    if (index > 0)
                    {
                        PDMessage uut_Ack = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];
                        if (uut_Ack != null)
                        {
                            // Only a tester-sent EPR_Mode_Enter_Acknowledged data message is
                            // checked; any other message at that index passes without a finding.
                            if (uut_Ack.msgType == MsgType.Data && uut_Ack.msgTypeSec == MsgTypeSec.EPR_Mode_Enter_Acknowledged && uut_Ack.IsTesterMsg)
                            {
                                // Expects Action 2 and Data 0 in the reply's first data object;
                                // isIncomplete is true here, unlike in the Enter Failed checks.
                                m_ObjValHelper.CheckPDOElement(Assertion_2, PDOEnum.PDO0_ELEMENT1, 2, uut_Ack, 0, isIncomplete: true, desc: string.Format("Action field set to 2 at protocol index {0}", uut_Ack.ActualGlobalIndex));
                                m_ObjValHelper.CheckPDOElement(Assertion_2, PDOEnum.PDO0_ELEMENT2, 0, uut_Ack, 0, isIncomplete: true, desc: string.Format("Data field set to 0 at protocol index {0}", uut_Ack.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            // A null entry at a valid index fails Assertion_2 directly.
                            Assertion_2.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }


        /// <summary>
        /// Checks that the reply in element 1 of the entry sequence is a tester-sent
        /// EPR_Mode_Enter_Failed data message with Action 4 and the given Data value, writing into
        /// assResult. Step2Validation calls it with Data 3 or 5 and Step3_5Validation with Data 2.
        /// The check is skipped when element 1 is null or its index is 0 or less, and any other
        /// message type there adds no finding; only a null message fails assResult.
        /// </summary>
        public void ValidateEPR_Mode_Response(AtomicMessageSequence eprModeEnterAMS, int dataField, PDTestResult assResult)
        {
            try
            {
                if (eprModeEnterAMS.ExpAMS.AmsElement[1] != null)
                {
                    int index = eprModeEnterAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    if (index > 0)
                    {
                        PDMessage uut_Ack = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];
                        if (uut_Ack != null)
                        {
                            if (uut_Ack.msgType == MsgType.Data && uut_Ack.msgTypeSec == MsgTypeSec.EPR_Mode_Enter_Failed && uut_Ack.IsTesterMsg)
                            {
                                m_ObjValHelper.CheckPDOElement(assResult, PDOEnum.PDO0_ELEMENT1, 4, uut_Ack, 0, isIncomplete: false, desc: string.Format("Action field set to 4 at protocol index {0}", uut_Ack.ActualGlobalIndex));
                                m_ObjValHelper.CheckPDOElement(assResult, PDOEnum.PDO0_ELEMENT2, dataField, uut_Ack, 0, isIncomplete: false, desc: string.Format("Data field set to 0 at protocol index {0}", uut_Ack.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            assResult.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        //COMMON.PROC.PD3.6#1
        private void Step1Validation(List<KeyValuePair<int, PDModeDetails>> val, List<AtomicMessageSequence> amsList, int stAMSIndex, int i, AtomicMessageSequence eprModeEnterAMS, PDMessage TstEPREnterMsg)
        {
            // Grades step 1 against the UUT's entry message, which arrives as TstEPREnterMsg. The
            // Action check goes straight into Assertion_1, and the other findings become message
            // indices in the five ErrAsrt1 elements, which UpdateCommonTestDesc later turns into
            // the Assertion_1 result.
            try
            {
                // Reads the VIF static port element Captive_Cable_Info; an absent value is treated
                // as FALSE.
                Status? uutType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                                                        .GetStaticPortElement(USB_PD_Module_C2_Enums.Captive_Cable_Info);
                if (!uutType.HasValue)
                    uutType = Status.FALSE;
                // The message must be an EPR_Mode_Enter data message not sent by the tester, and
                // its Action field must then be 1.
                if (TstEPREnterMsg.msgType == MsgType.Data && TstEPREnterMsg.msgTypeSec == MsgTypeSec.EPR_Mode_Enter && !TstEPREnterMsg.IsTesterMsg)
                {
                    m_ObjValHelper.CheckPDOElement(Assertion_1, PDOEnum.PDO0_ELEMENT1, 1, TstEPREnterMsg, 0, isIncomplete: true
                        , desc: string.Format("Action field set to 1 at protocol index {0}", TstEPREnterMsg.ActualGlobalIndex));
                }
                else
                {
                    // Any other message at that index fails Assertion_1 with a fixed description.
                    Assertion_1.UpdateTestResult(TestResult.FAIL);
                    Assertion_1.UpdateTestDesc("UUT did not send EPR_Mode Enter message");
                }
                // Fills BefBU and InNonInterruptible for mode i, using that mode's details from
                // val, the entry sequence and the search start.
                m_ObjValHelper.BeforePDCandInterruptibleCheck(amsList, i, eprModeEnterAMS, BefBU, InNonInterruptible, stAMSIndex, val[i].Value);

                // Recorded under UUTTypevalidation at element 0's message index when the message's
                // power role is Source.
                if (TstEPREnterMsg.msgPwrRole == Port_Power_Role.Source)
                {
                    //DUT doesnt send “EPR_Mode Enter” command as the DUT is a source
                    UUTTypevalidation.AddMessageInd(eprModeEnterAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                }
                // A FALSE or absent Captive_Cable_Info value is recorded under
                // EPRSupportedAsSnkValidation at the same message index.
                if (uutType == Status.FALSE)
                {
                    //DUT doesnt send “EPR_Mode Enter” command as the VIF field “EPR Supported As Sink” not set
                    EPRSupportedAsSnkValidation.AddMessageInd(eprModeEnterAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        //COMMON.PROC.PD3.6#3
        public void CP17(List<PDMessage> msgList, int iSpAMS, PDTestResult asrt3Res, AtomicMessageSequence vconnSwapAMS)
        {
            // Runs the nested COMMON.PROC.PD.17 procedure over vconnSwapAMS for PD revision 3 in
            // the same InitTestRes, validate, UpdateCommonTestDesc, AddTesttoMain order this class
            // requires, so the nested results are complete before they are copied.
            try
            {
                COMMON_PROC_PD_17_Tester_Sent_Vconn_swap_message obj = new COMMON_PROC_PD_17_Tester_Sent_Vconn_swap_message(m_ObjConfigHelper, m_ObjValHelper);
                obj.InitTestRes();
                obj.ValidateCommonProc17(msgList, vconnSwapAMS, PD_Spec_Revision.REV3);
                obj.UpdateCommonTestDesc();
                obj.AddTesttoMain();
                // Copies the nested result into asrt3Res; the nested description is copied only
                // when that result is not INFO, so a passing run keeps asrt3Res's own description.
                asrt3Res.UpdateTestResult(obj.ValidationResult.TestResult);
                if (!(asrt3Res.TestResult == TestResult.INFO))
                {
                    asrt3Res.UpdateTestDesc(obj.ValidationResult.TestDesc);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        //COMMON.PROC.PD3.6#7
        public void CP3_4(List<AtomicMessageSequence> amsList, List<PDMessage> msgList, int iSpAMS, PDTestResult Assertion_7, AtomicMessageSequence amsCurr, PDMessage eprRequestMsg)
        {
            // Same pattern for COMMON.PROC.PD3.4: the nested procedure checks the EPR request from
            // amsCurr's AMS index up to iSpAMS, using eprRequestMsg as the UUT's request. The
            // parameter Assertion_7 hides the field of the same name, and Step7Validation passes
            // that field, so both refer to one object.
            try
            {
                Common_PROC_PD3_4_UUT_Sent_EPR_Request obj = new Common_PROC_PD3_4_UUT_Sent_EPR_Request(m_ObjConfigHelper, m_ObjValHelper);
                obj.InitTestRes();
                obj.ValidateCommonProc3_4(amsList, msgList, amsCurr.AmsIndex, iSpAMS, eprRequestMsg);
                obj.UpdateCommonTestDesc();
                obj.AddTesttoMain();
                // The nested description is copied only when the copied result is not INFO.
                Assertion_7.UpdateTestResult(obj.ValidationResult.TestResult);
                if (!(Assertion_7.TestResult == TestResult.INFO))
                {
                    Assertion_7.UpdateTestDesc(obj.ValidationResult.TestDesc);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void Step7Validation(List<AtomicMessageSequence> amsList, List<PDMessage> msgList, int iSpAMS, AtomicMessageSequence amsCurr)
        {
            // Grades the tester's EPR source capabilities and the contract that follows. It takes
            // the last NonInterrupted_AMS child of amsCurr, checks the time from a GoodCRC to the
            // last chunk of the tester's message, and then requires the UUT's reply in that
            // child's element 1 to be a control message before running PD3.4 on it. Missing pieces
            // are recorded under ErrTstrEprSourceCapabilities; a missing child adds nothing.
            try
            {
                // vLast: true asks for the last matching child rather than the first.
                GetDesiredAMS_Param tempAMSN = new GetDesiredAMS_Param(AMSName.NonInterrupted_AMS, SOP_TYPE.NONE, vLast: true);
                AtomicMessageSequence msgSnt_Grt_Than_Snk = amsCurr.GetDesiredChildList(tempAMSN);
                if (msgSnt_Grt_Than_Snk != null)
                {
                    int index = msgSnt_Grt_Than_Snk.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // An index of 0 or less counts as not captured and is recorded against
                    // amsCurr's first message instead.
                    if (index > 0)
                    {
                        PDMessage chunkMsgRes = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];
                        // The message may be chunked; ConsiderTheLastChunkMessage replaces
                        // chunkMsgRes through ref, and it is read again from TotalmsgList by its
                        // ActualGlobalIndex, so the timing uses the final chunk.
                        m_ObjValHelper.ConsiderTheLastChunkMessage(msgSnt_Grt_Than_Snk.ExpAMS.AmsElement[0].ChunkDetails, ref chunkMsgRes);
                        index = chunkMsgRes.ActualGlobalIndex;
                        chunkMsgRes = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];

                        if (chunkMsgRes != null)
                        {
                            // The timing reference is the GoodCRC of element 0 in child AMS 1 of
                            // amsCurr, so amsCurr needs at least two children here.
                            PDMessage pdPk = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[amsCurr.ChildAMSLst[1].ExpAMS.AmsElement[0].GoodCRCInd];
                            // Bounds of 0 to 50 in ValidateTimeDiff's units, written into
                            // Assertion_7.
                            m_ObjValHelper.ValidateTimeDiff(Assertion_7, pdPk, chunkMsgRes, 0, 50, true);


                            index = msgSnt_Grt_Than_Snk.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage dutResp = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];

                            // A control message from the UUT marks Assertion_6 INFO and is handed
                            // to CP3_4 as the EPR request; anything else is recorded as a missing
                            // tester sequence.
                            if (dutResp.msgType == MsgType.Control && !dutResp.IsTesterMsg)
                            {
                                Assertion_6.UpdateTestResult(TestResult.INFO);
                                CP3_4(amsList, msgList, iSpAMS, Assertion_7, amsCurr, dutResp);

                            }
                            else
                            {
                                ErrTstrEprSourceCapabilities.AddMessageInd(msgSnt_Grt_Than_Snk.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                ErrTstrEprSourceCapabilities.AddErrorDescription(string.Format("Couldn't capture Tester's {0} message sequence", AMSName.NonInterrupted_AMS.DeclaredName()));
                            }
                        }
                        else
                        {
                            ErrTstrEprSourceCapabilities.AddMessageInd(msgSnt_Grt_Than_Snk.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                            ErrTstrEprSourceCapabilities.AddErrorDescription(string.Format("Couldn't capture Tester's {0} message sequence", AMSName.NonInterrupted_AMS.DeclaredName()));
                        }
                    }
                    else
                    {
                        ErrTstrEprSourceCapabilities.AddMessageInd(amsCurr.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                        ErrTstrEprSourceCapabilities.AddErrorDescription(string.Format("Couldn't capture Tester's {0} message sequence", AMSName.NonInterrupted_AMS.DeclaredName()));
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        //COMMON.PROC.PD3.6#6
        private bool Step6Validation(AtomicMessageSequence eprModeEnterAMS)
        {
            // Checks the tester's EPR_Mode_Enter_Succeeded message into Assertion_5 and decides
            // whether Step7Validation runs. The entry sequence needs more than one child, and the
            // first message of its Check_For_EPR_Mode_Capability child must be an
            // EPR_Mode_Enter_Succeeded data message with Action 3 and Data 0 that follows the
            // GoodCRC of the UUT's entry message within 0 to 500. Only that path returns true; a
            // message of another type returns false with no finding.
            bool retVal = false;
            try
            {
                if (eprModeEnterAMS.ChildAMSLst.Count > 1)
                {
                    AtomicMessageSequence tstr_Ack = eprModeEnterAMS.GetDesiredChildList(AMSName.Check_For_EPR_Mode_Capability, SOP_TYPE.NONE);

                    if (tstr_Ack != null)
                    {
                        int index = tstr_Ack.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage tstr_Ack_Msg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];
                        if (tstr_Ack_Msg.msgType == MsgType.Data && tstr_Ack_Msg.msgTypeSec == MsgTypeSec.EPR_Mode_Enter_Succeeded)
                        {
                            m_ObjValHelper.CheckPDOElement(Assertion_5, PDOEnum.PDO0_ELEMENT1, 3, tstr_Ack_Msg, 0, false, "");
                            m_ObjValHelper.CheckPDOElement(Assertion_5, PDOEnum.PDO0_ELEMENT2, 0, tstr_Ack_Msg, 0, false, "");

                            // Timing starts at the GoodCRC that acknowledged element 0, the UUT's
                            // entry message.
                            int goodCrcIndex = eprModeEnterAMS.ExpAMS.AmsElement[0].GoodCRCInd;
                            PDMessage goodCrcResMessage = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[goodCrcIndex];

                            m_ObjValHelper.ValidateTimeDiff(Assertion_5, goodCrcResMessage, tstr_Ack_Msg, 0, 500, true);
                            retVal = true;
                        }
                    }
                    else
                    {
                        // With the child absent, the error points at the reply index of the first
                        // child; with one child or none, it points at the sequence's
                        // GlobalSpIndex.
                        ErrTstrDiscId_EnterSucceeded.AddMessageInd(eprModeEnterAMS.ChildAMSLst[0].ExpAMS.AmsElement[1].ObtainedPDMsgIndex);
                        ErrTstrDiscId_EnterSucceeded.AddErrorDescription(string.Format("Couldn't capture tester's {0} message sequence", AMSName.Check_For_EPR_Mode_Capability.DeclaredName()));
                    }
                }
                else
                {
                    ErrTstrDiscId_EnterSucceeded.AddMessageInd(eprModeEnterAMS.GlobalSpIndex);
                    ErrTstrDiscId_EnterSucceeded.AddErrorDescription(string.Format("Tester failed to send {0} message sequence after SOP\' Discover Identity Command", AMSName.Check_For_EPR_Mode_Capability.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        //COMMON.PROC.PD3.6#5
        private bool Step5Validation(AtomicMessageSequence eprModeEnterAMS, bool retVal, Status? CaptiveCableCheck)
        {
            // Grades the SOP' Discover_Identity exchange inside the entry sequence. Three fields
            // of the reply's fifth data object are checked into Assertion_5: element 7 against 2,
            // element 2 against 3, and bit 17 of the raw word against 1. When the reply is missing
            // or bit 17 is wrong, the tester's EPR_Mode_Enter_Failed with Data 1 is checked and
            // false is returned; otherwise the incoming retVal comes back unchanged.
            try

            {
                AtomicMessageSequence discIdReq = eprModeEnterAMS.GetDesiredChildList(AMSName.Discover_Identity, SOP_TYPE.SOP1);

                if (discIdReq == null)
                {
                    // With no SOP' Discover_Identity child there is no message to point to, so the
                    // error is recorded at message index 0.
                    ErrTstrDiscId_EnterSucceeded.AddMessageInd(0);
                    ErrTstrDiscId_EnterSucceeded.AddErrorDescription(string.Format("Couldn't capture Tester's {0} message sequence", AMSName.Discover_Identity.DeclaredName()));
                }
                else
                {
                    bool bIncorrectData = false;
                    // Element 1 of the child is the response to the tester's SOP' request.
                    int index = discIdReq.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    PDMessage discIdResp = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];

                    if (discIdResp != null)
                    {
                        int expectedVal = 2;//For Passive cables
                        int expectedVal1 = 3;//For Active cables
                        int expectedVal2 = 1;
                        m_ObjValHelper.CheckPDOElement(Assertion_5, PDOEnum.PDO4_ELEMENT7, expectedVal, discIdResp, 4, isIncomplete: false);
                        m_ObjValHelper.CheckPDOElement(Assertion_5, PDOEnum.PDO4_ELEMENT2, expectedVal1, discIdResp, 4, isIncomplete: false);
                        // bIncorrectData starts false and becomes true only when bit 17 matches,
                        // so true here means the bit was correct.
                        bIncorrectData = ValidateEPRmodeCapableBit(Assertion_5, bIncorrectData, discIdResp, 17, 4, expectedVal2);
                    }
                    // A raw word with bit 17 clear gives 0, ValidateEPRmodeCapableBit returns
                    // false, and the Enter Failed check runs with Data 1.
                    if (discIdResp == null || !bIncorrectData)
                    {
                        int index1 = 1;
                        ValidateEPREnterFailed(eprModeEnterAMS, index1, Assertion_5);
                        retVal = false;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        private void ValidateEPREnterFailed(AtomicMessageSequence currentAMS, int dataField, PDTestResult assResult)
        {
            // Checks a tester-sent EPR_Mode_Enter_Failed data message for Action 4 and the given
            // Data value. The message is the first element of the second child when currentAMS is
            // a Request_EPR_Mode_Entry sequence; for any other or a null sequence the index stays
            // 0 and the first message of the capture is read. A message of another type adds no
            // finding.
            try
            {
                int index = 0;
                if (currentAMS != null)
                {
                    if (currentAMS.m_AMSName == AMSName.Request_EPR_Mode_Entry)
                    {
                        index = currentAMS.ChildAMSLst[1].ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    }
                }
                PDMessage uut_Ack = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];
                if (uut_Ack.msgType == MsgType.Data && uut_Ack.msgTypeSec == MsgTypeSec.EPR_Mode_Enter_Failed && uut_Ack.IsTesterMsg)
                {
                    m_ObjValHelper.CheckPDOElement(assResult, PDOEnum.PDO0_ELEMENT1, 4, uut_Ack, 0, isIncomplete: false, desc: string.Format("Action field set to 2 at protocol index {0}", uut_Ack.ActualGlobalIndex));
                    m_ObjValHelper.CheckPDOElement(assResult, PDOEnum.PDO0_ELEMENT2, dataField, uut_Ack, 0, isIncomplete: false, desc: string.Format("Data field set to 0 at protocol index {0}", uut_Ack.ActualGlobalIndex));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private bool ValidateEPRmodeCapableBit(PDTestResult Assertion_5, bool retVal, PDMessage DiscoverIdRespmsg, int bitIndex, int pdoIndex, int expectedEPRVal)
        {
            // Isolates one bit of a raw data object word and compares it with expectedEPRVal: a
            // mismatch gives FAIL with a description and packet mapping, a match gives INFO and
            // returns true. On mismatch, null input or exception the passed-in retVal is returned
            // unchanged. For bitIndex 17 and a raw word of 0x00020000, (0x00020000 >> 17) & 1 is
            // 1, which matches an expected 1.
            try
            {
                if (DiscoverIdRespmsg != null)
                {
                    uint value = (DiscoverIdRespmsg.PdoList[pdoIndex].PdoRawData >> bitIndex) & 1;
                    if (value != expectedEPRVal)
                    {
                        Assertion_5.UpdateTestResult(TestResult.FAIL);
                        Assertion_5.UpdateTestDesc(string.Format("Check failed since the EPR mode capable field is not set to 1 at protocol index {0}", DiscoverIdRespmsg.ActualGlobalIndex));
                        Assertion_5.MapPacketDetails(DiscoverIdRespmsg);
                    }
                    else
                    {
                        retVal = true;
                        Assertion_5.UpdateTestResult(TestResult.INFO);
                    }
                }
                else
                {
                    // A null message fails Assertion_5 with fixed text.
                    Assertion_5.UpdateTestResult(TestResult.FAIL);
                    Assertion_5.UpdateTestDesc("SourceCap message is missing in the test case Bringup sequence");
                    Assertion_5.MapPacketDetails(DiscoverIdRespmsg);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        //COMMON.PROC.PD3.6#3#4#5
        private bool Step3_5Validation(List<PDMessage> msgList, int iSpAMS, AtomicMessageSequence eprModeEnterAMS, PDMessage UUTEPREnterMsg)
        {
            // Runs steps 3 to 5. It reads the VIF element
            // Struct_UUT_Information_EPRSupportedAsDfp, and only when that is FALSE does it get
            // the UUT's roles at the entry message. If the UUT is then the VCONN source, it grades
            // a tester-initiated Request_Soft_Reset child through CP17. A CP17 result other than
            // INFO records ErrTstrEnterFailed, checks the tester's Enter Failed reply with Data 2
            // in Assertion_4 and returns false without running Step5Validation.
            bool retVal = true;
            try
            {
                Status? DetectedVConnSourceVal = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                                                                              .GetStaticPortElement(USB_PD_Module_C2_Enums.Struct_UUT_Information_EPRSupportedAsDfp);
                if (DetectedVConnSourceVal == Status.FALSE)
                {
                    m_ObjValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(UUTEPREnterMsg.ActualGlobalIndex, out PowerDataRoles currDutRoles);
                    if (currDutRoles.IsVconnSource)
                    {
                        if (eprModeEnterAMS == null)
                        {
                            ErrTstrDiscId_EnterSucceeded.AddMessageInd(eprModeEnterAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                            ErrTstrDiscId_EnterSucceeded.AddErrorDescription(string.Format("Couldn't capture Tester's {0} message sequence", AMSName.Request_Soft_Reset.DeclaredName()));
                        }
                        else
                        {
                            // The VCONN swap sequence is looked up under
                            // AMSName.Request_Soft_Reset with SOP_TYPE.NONE.
                            AtomicMessageSequence vconn_Swap = eprModeEnterAMS.GetDesiredChildList(AMSName.Request_Soft_Reset, SOP_TYPE.NONE);

                            if (vconn_Swap != null)
                            {
                                if (vconn_Swap.BIsTesterInit == true)
                                {
                                    // Assertion_3 is set to INFO before CP17, so any other result
                                    // afterwards comes from the nested PD.17 run.
                                    Assertion_3.UpdateTestResult(TestResult.INFO);
                                    CP17(msgList, iSpAMS, Assertion_3, vconn_Swap);
                                    if (!(Assertion_3.TestResult == TestResult.INFO))
                                    {
                                        ErrTstrEnterFailed.AddMessageInd(UUTEPREnterMsg.ActualGlobalIndex);
                                        int index = 2;
                                        ValidateEPR_Mode_Response(eprModeEnterAMS, index, Assertion_4);
                                        retVal = false;
                                    }
                                }
                            }
                            else
                            {
                                // With no such child, Assertion_4 becomes NA and retVal stays
                                // true, so Step5Validation still runs.
                                Assertion_4.UpdateTestResult(TestResult.NA);
                                Assertion_4.UpdateTestDesc(string.Format("Tester's {0} message sequence not Found", AMSName.Request_Soft_Reset.DeclaredName()));
                            }
                        }
                    }
                    // Step5Validation runs whenever the swap check did not fail, including when
                    // the UUT was not the VCONN source or the swap was not tester-initiated.
                    if (retVal)
                    {
                        Step5Validation(eprModeEnterAMS, retVal, DetectedVConnSourceVal);
                    }
                }
                else
                {
                    // A TRUE or absent VIF value skips the VCONN check and goes straight to
                    // Step5Validation.
                    Step5Validation(eprModeEnterAMS, retVal, DetectedVConnSourceVal);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        public override void UpdateCommonTestDesc()
        {
            // Sets each assertion from its error elements: FAIL when any element holds a message
            // index, INFO otherwise, and then maps the recorded packets and descriptions onto it.
            // For Assertion_1, Find returns the first of the five ErrAsrt1 elements that has a
            // message index, or null when all are empty. This must run after Validate and before
            // AddTesttoMain.
            try
            {
                PD_Error_Element Checker = ErrAsrt1.Find(x => x.MsgInd.Count > 0);


                if (Checker == null)
                {
                    Assertion_1.UpdateTestResult(TestResult.INFO);
                }
                else Assertion_1.UpdateTestResult(TestResult.FAIL);
                MapPDPacketandErrorDescToTestResult(Assertion_1, ErrAsrt1);

                if (ErrEPRModeCapNotSet.MsgInd.Count > 0) Assertion_2.UpdateTestResult(TestResult.FAIL);
                else
                    Assertion_2.UpdateTestResult(TestResult.INFO);
                MapPDPacketandErrorDescToTestResult(Assertion_2, ErrEPRModeCapNotSet);

                if (ErrTstrVconnSwap.MsgInd.Count > 0) Assertion_3.UpdateTestResult(TestResult.FAIL);
                else
                    Assertion_3.UpdateTestResult(TestResult.INFO);
                MapPDPacketandErrorDescToTestResult(Assertion_3, ErrTstrVconnSwap);

                if (ErrTstrEnterFailed.MsgInd.Count > 0)
                    Assertion_4.UpdateTestResult(TestResult.FAIL);
                else
                    Assertion_4.UpdateTestResult(TestResult.INFO);
                MapPDPacketandErrorDescToTestResult(Assertion_4, ErrTstrEnterFailed);

                if (ErrTstrDiscId_EnterSucceeded.MsgInd.Count > 0)
                    Assertion_5.UpdateTestResult(TestResult.FAIL);
                else
                    Assertion_5.UpdateTestResult(TestResult.INFO);
                MapPDPacketandErrorDescToTestResult(Assertion_5, ErrTstrDiscId_EnterSucceeded);

                if (ErrTstrEprSourceCapabilities.MsgInd.Count > 0) Assertion_6.UpdateTestResult(TestResult.FAIL);
                else
                    Assertion_6.UpdateTestResult(TestResult.INFO);
                MapPDPacketandErrorDescToTestResult(Assertion_6, ErrTstrEprSourceCapabilities);

                if (UutEprContract.MsgInd.Count > 0) Assertion_7.UpdateTestResult(TestResult.FAIL);
                else
                    Assertion_7.UpdateTestResult(TestResult.INFO);
                MapPDPacketandErrorDescToTestResult(Assertion_7, UutEprContract);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void AddTesttoMain()
        {
            // Registers the error elements in ObjErrResults_EleLst, with ErrAsrt1 handed over as
            // one group, and then attaches Assertions 1 to 7 to ValidationResult in that order;
            // both containers must already have been built by InitTestRes.
            try
            {
                ObjErrResults_EleLst.AddCommChkElement(ErrAsrt1);
                ObjErrResults_EleLst.AddCommChkElement(ErrEPRModeCapNotSet);
                ObjErrResults_EleLst.AddCommChkElement(ErrTstrVconnSwap);
                ObjErrResults_EleLst.AddCommChkElement(ErrTstrEnterFailed);
                ObjErrResults_EleLst.AddCommChkElement(ErrTstrDiscId_EnterSucceeded);
                ObjErrResults_EleLst.AddCommChkElement(ErrTstrEprSourceCapabilities);
                ObjErrResults_EleLst.AddCommChkElement(UutEprContract);
                ValidationResult.AddTest(Assertion_1);
                ValidationResult.AddTest(Assertion_2);
                ValidationResult.AddTest(Assertion_3);
                ValidationResult.AddTest(Assertion_4);
                ValidationResult.AddTest(Assertion_5);
                ValidationResult.AddTest(Assertion_6);
                ValidationResult.AddTest(Assertion_7);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

    }
}
