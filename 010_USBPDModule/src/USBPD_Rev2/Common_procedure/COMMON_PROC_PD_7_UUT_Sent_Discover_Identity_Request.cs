/*
 * Checks a captured port A message stream for a Discover Identity VDM request sent by the device
 * under test, and grades it under three assertions plus an overall result. InitTestRes must run
 * first: it creates the result objects and the error elements, and fills the three error lists
 * that the constructor allocated. Validate walks each supported PD mode's range of atomic message
 * sequences and, through the Step helper methods, records the indices of offending messages into
 * error elements. UpdateCommonTestDesc turns those recorded indices into pass, fail or unknown
 * results, and AddTesttoMain attaches the error lists and assertions to the overall result.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using static SelvaDex.UsbPDHelper;
using NorveVo;
namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    /// <summary>
    /// Common procedure 
    /// 7.3.7 Tests
    /// Validation block design -> Please refer Line#109 in 'Validation Block Requirement Sheet v1.0.4_2019.05.10_debug_ver.xlsx'
    /// </summary>
    class COMMON_PROC_PD_7_UUT_Sent_Discover_Identity_Request : CommonProcedure
    {
        #region Test Assertion
        /// <summary>
        /// The three assertions stay null until InitTestRes runs, so Validate, UpdateCommonTestDesc
        /// and AddTesttoMain all depend on it having been called first.
        /// </summary>
        TestCaseHelper.PDTestResult Assertion_1 = null;// -> COMMON.PROC.PD.7#1
        TestCaseHelper.PDTestResult Assertion_2 = null;// -> COMMON.PROC.PD.7#2
        TestCaseHelper.PDTestResult Assertion_3 = null;// -> COMMON.PROC.PD.7#3
        #endregion Test Assertion

        #region PD error description
        /// <summary>
        /// Step 1 error elements, one per sub-check; the suffix letter (1A to 1F) matches the check
        /// in Validate or the Step methods that records message indices into it, and all six are
        /// grouped into ErrLst1 for Assertion_1.
        /// </summary>
        TestCaseHelper.PD_Error_Element BefBU_1F = null;
        TestCaseHelper.PD_Error_Element InNonInterruptible_1E = null;
        TestCaseHelper.PD_Error_Element pd2Mode_1A = null;
        TestCaseHelper.PD_Error_Element pd3Mode_1B = null;
        TestCaseHelper.PD_Error_Element attemptDisc_SOP_1C = null;
        TestCaseHelper.PD_Error_Element SOP_2_1D = null;

        /// <summary>
        /// Step 2 errors, filled by Step2Validation and grouped into ErrLst2 for Assertion_2.
        /// </summary>
        TestCaseHelper.PD_Error_Element Err_2A_VDM_Cmd_Ty = null;
        TestCaseHelper.PD_Error_Element Err_2B_VDM_Cmd = null;

        /// <summary>
        /// Tester response errors, grouped into ErrLst3; UpdateCommonTestDesc reports them against
        /// the overall result as Unknown instead of failing an assertion.
        /// </summary>
        TestCaseHelper.PD_Error_Element Err_3A_SOP_1_RespTstr = null;
        TestCaseHelper.PD_Error_Element Err_3B_SOP_RespTstr = null;

        /// <summary>
        /// Kept outside all three lists; it alone decides Assertion_3 in UpdateCommonTestDesc.
        /// </summary>
        TestCaseHelper.PD_Error_Element Err_4_DUT_Init_Bef_TstrResp = null;

        /// <summary>
        /// Also added to ErrLst3, so any index recorded here triggers both the tester-mismatch and
        /// the missing-sequence branches in UpdateCommonTestDesc.
        /// </summary>
        TestCaseHelper.PD_Error_Element ErrAMSMissing = null;

        /// <summary>
        /// An error list counts as failing as soon as any of its elements holds at least one
        /// message index.
        /// </summary>
        List<TestCaseHelper.PD_Error_Element> ErrLst1 = null;
        List<TestCaseHelper.PD_Error_Element> ErrLst2 = null;
        List<TestCaseHelper.PD_Error_Element> ErrLst3 = null;
        #endregion PD error description

        /// <summary>
        /// The lists are allocated once here, and InitTestRes only appends to them, so each further
        /// InitTestRes call adds another set of elements to each list.
        /// </summary>
        public COMMON_PROC_PD_7_UUT_Sent_Discover_Identity_Request(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper)
            : base(objConfigHelper, objValHelper)
        {
            ErrLst1 = new List<TestCaseHelper.PD_Error_Element>();
            ErrLst2 = new List<TestCaseHelper.PD_Error_Element>();
            ErrLst3 = new List<TestCaseHelper.PD_Error_Element>();
        }

        public override void InitTestRes()
        {
            try
            {
                #region intialize the test result
                // The common-check element list is tagged with this procedure's type;
                // AddTesttoMain later registers every error element with it.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.COMMON_PROC_PD_7);
                #region overall Test result
                // The overall result carries the procedure's declared name; the three assertions
                // become its children in AddTesttoMain.
                ValidationResult = new PDTestResult(CommonValTypeEn.COMMON_PROC_PD_7.DeclaredName(), "");
                #endregion overall Test result


                #region Assertions
                Assertion_1 = new PDTestResult("Validate Discover ID request message initiated by DUT", "");
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD.7#1";

                Assertion_2 = new PDTestResult("Structured VDM Message Header check", "");
                Assertion_2.TestAssertionDesc = "COMMON.PROC.PD.7#2";

                Assertion_3 = new PDTestResult("Tester's VDM response check", "");
                Assertion_3.TestAssertionDesc = "COMMON.PROC.PD.7#3";
                #endregion Assertions
                #region Error description


                // Each error element pairs a short label with a description ID; several labels are
                // left empty, so the ID alone identifies those errors.
                BefBU_1F = new PD_Error_Element("");
                BefBU_1F.UpdateDescriptionID(CommonProcedure_PD_Error.BeforeBurstRx_PDC_T1_Failure);
                InNonInterruptible_1E = new PD_Error_Element("");
                InNonInterruptible_1E.UpdateDescriptionID(CommonProcedure_PD_Error.InNonInterruptible);
                pd3Mode_1B = new PD_Error_Element("VDM Init in PD3 Mode");
                pd3Mode_1B.UpdateDescriptionID(CommonProcedure_PD_Error.VDM_Init_By_UFP_In_PD3);
                pd2Mode_1A = new PD_Error_Element("VDM SOP' message initiated by UFP UUT in PD2 Mode");
                pd2Mode_1A.UpdateDescriptionID(CommonProcedure_PD_Error.UFP_UUT_Sent_Disc_In_PP2);
                attemptDisc_SOP_1C = new PD_Error_Element("VIF check: Attempts_Discov_SOP");
                attemptDisc_SOP_1C.UpdateDescriptionID(CommonProcedure_PD_Error.AttemptDiscov_SOP_Bit_Check);
                SOP_2_1D = new PD_Error_Element("");
                SOP_2_1D.UpdateDescriptionID(CommonProcedure_PD_Error.SOP_2_Message_Check);//1D


                // Membership in this list is what ties these six checks to Assertion_1 in
                // UpdateCommonTestDesc and MapPDPacketandErrorDescToTestResult.
                ErrLst1.Add(BefBU_1F);
                ErrLst1.Add(InNonInterruptible_1E);
                ErrLst1.Add(pd3Mode_1B);
                ErrLst1.Add(pd2Mode_1A);
                ErrLst1.Add(attemptDisc_SOP_1C);
                ErrLst1.Add(SOP_2_1D);

                Err_2A_VDM_Cmd_Ty = new PD_Error_Element("VDM Command Type");
                Err_2A_VDM_Cmd_Ty.UpdateDescriptionID(CommonProcedure_PD_Error.VDMCommandType);//22
                Err_2B_VDM_Cmd = new PD_Error_Element("VDM Command");
                Err_2B_VDM_Cmd.UpdateDescriptionID(CommonProcedure_PD_Error.VDMCommand);//23

                ErrLst2.Add(Err_2A_VDM_Cmd_Ty);
                ErrLst2.Add(Err_2B_VDM_Cmd);

                Err_3A_SOP_1_RespTstr = new PD_Error_Element("Tester Response for SOP'");
                Err_3A_SOP_1_RespTstr.UpdateDescriptionID(CommonProcedure_PD_Error.Tester_resp_SOP_1);
                Err_3B_SOP_RespTstr = new PD_Error_Element("Tester Response for SOP");
                Err_3B_SOP_RespTstr.UpdateDescriptionID(CommonProcedure_PD_Error.TESTER_No_resp_SOP);

                ErrAMSMissing = new PD_Error_Element("Message Sequence is missing");
                ErrAMSMissing.UpdateDescriptionID(CommonCheck_PD_Error.AMS_Missing);

                // ErrLst3 is mapped onto ValidationResult rather than Assertion_3, so problems
                // with the tester's reply do not count against the device.
                ErrLst3.Add(Err_3A_SOP_1_RespTstr);
                ErrLst3.Add(Err_3B_SOP_RespTstr);
                ErrLst3.Add(ErrAMSMissing);

                // Created but not added to any list; it is mapped to Assertion_3 on its own.
                Err_4_DUT_Init_Bef_TstrResp = new PD_Error_Element("VDM Init before tester response");
                Err_4_DUT_Init_Bef_TstrResp.UpdateDescriptionID(CommonProcedure_PD_Error.DUT_Initiated_Before_TstrResp);
                #endregion Error description
                #endregion intialize the test result

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failure partway through leaves the
                // remaining assertion and error fields null; later calls that touch them throw,
                // and their own handlers catch and log that.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }




        /// <summary>
        /// Overridden auto-properties; InitTestRes replaces both with new instances on each call.
        /// </summary>
        public override TestCaseHelper.Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        public override TestCaseHelper.PDTestResult ValidationResult { get; set; }

        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {
                #region step 1 discrimination

                // Filled by reference: true only when a Discover Identity VDM with Initiator
                // command type from the UFP is present; none of the checks below run without it.
                bool msgFound = false;
                m_ObjValHelper.IsSpecificMsgFound(ref msgFound, MsgType.VDM, false, VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator, MsgTypeSec.UFP); //No specific messages
                UpdateTestRes = msgFound;
                if (msgFound)
                {

                    // Index -1 with the false flag asks whether the whole procedure is on the
                    // ignore list; if it is, all three assertions pass and no message is
                    // inspected.
                    var CheckIgnore = m_ObjValHelper.IgnoreList.GetMatchingElement(-1, false, CommonValTypeEn.COMMON_PROC_PD_7, false, PDOEnum.NA, false, AMSName.NA, MsgType.MsgNone, MsgType.MsgNone);
                    if (CheckIgnore != null )
                    {
                        Assertion_1.UpdateTestResult(TestResult.Pass);
                        Assertion_2.UpdateTestResult(TestResult.Pass);
                        Assertion_3.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        Nullable<Status> attemptDiscovSOP_UFP;
                        Nullable<Status> captiveCable;
                        // Both outputs stay null when the VIF is not loaded; null later counts as
                        // neither Fail nor Pass, which disables check 1C and makes a missing
                        // tester reply always reportable.
                        GetVIFFields(out attemptDiscovSOP_UFP, out captiveCable);


                        //If there are more than one mode of operating port A enters into, we need to run the validation for each mode
                        //1.Below list has the data on modes of operation and start range and ending range for the selected option.

                        List<KeyValuePair<int, PDModeDetails>> modeDetails = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                        //2. We use the port A message strem for reference
                        List<AtomicMessageSequence> AMSLst = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;

                        List<PDMessage> PDMessageList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                        // Start and end are overwritten by GetAMSStSpInd for each mode; a negative
                        // value means the mode has no usable range and the mode is skipped.
                        int start = -1;
                        int end = -1;

                        //3.For Each mode of operation 
                        for (int i = 0; i < modeDetails.Count; i++)
                        {
                            // The mode's spec revision selects which header rules apply below: PD
                            // 2.0 goes through Step1AValidation, PD 3.0 through the SOP' Vconn
                            // checks, and any other value flags both 1A and 1B.
                            PD_Spec_Revision modeOfOperation = modeDetails[i].Value.rev;

                            //3.a.Each mode of operation has the corresponding starting and ending index in the port A message stream, determine
                            //the start and end range of AMS sequence for the mode in the mesasge collections.
                            m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out start, out end, AMSLst);

                            //So once we get the start and end of AMSes, we need to run validation of SOP,SOP' for the start and end AMSes
                            //Note: This can be executed multiple times based on support for each mode of operation

                            #region 3 Iteration
                            if (start >= 0 && end >= 0) //if both start and end are valid entries
                            {
                                // The range is inclusive at both ends; for example, start 4 and
                                // end 9 searches sequences 4 through 9 for a DUT-initiated SOP
                                // Discover Identity sequence.
                                for (int AMSIndex = start; AMSIndex <= end; AMSIndex++)
                                {
                                    //3.c Get the SOP AMS in the given range of AMSes, SOP AMS provides more details based on VDM Initiated detals we can drive the validation,
                                    //	For example, VDM Init by port type, SOP/SOP', COMMAND Type...
                                    GetDesiredAMS_Param objGetDesiredAMS = new GetDesiredAMS_Param(AMSIndex, end, AMSName.CommonProcedure_PD_7_1, SOP_TYPE.SOP,true);
                                    AtomicMessageSequence VDMDiscovID_DUT = m_ObjValHelper.GetDesiredAMS(objGetDesiredAMS);
                                    // No further matching sequence in this mode's range, so the
                                    // search for this mode stops here.
                                    if (VDMDiscovID_DUT == null)
                                        break;
                                    // This per-sequence ignore check uses the sequence's own index
                                    // with the true flag, so single sequences can be skipped while
                                    // the others are still validated.
                                    CheckIgnore = m_ObjValHelper.IgnoreList.GetMatchingElement(VDMDiscovID_DUT.AmsIndex, true, CommonValTypeEn.COMMON_PROC_PD_7, false, PDOEnum.NA, false, AMSName.NA, MsgType.MsgNone, MsgType.MsgNone);
                                    if ( CheckIgnore !=null)
                                        continue;

                                    // Element 0 of the expected sequence is the DUT's request; its
                                    // obtained index points into the port A total message list.
                                    int startMsgIndexDUT = VDMDiscovID_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                                    PDMessage VDM_DiscovIdDUT = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(startMsgIndexDUT);

                                    if (VDM_DiscovIdDUT != null)
                                    {
                                        #region VDM Init check
                                        // The header is decoded into PDO elements so the port data
                                        // role and Vconn Source fields can be read by position.
                                        PDOData VDM_DiscovIdDUT_Header = GetHeaderDetails(VDM_DiscovIdDUT.Header, VDM_DiscovIdDUT.sopType, VDM_DiscovIdDUT.msgType);//1A

                                        if (modeOfOperation == PD_Spec_Revision.PD_2_0)
                                        {
                                            // In PD 2.0 mode the header checks run only when the
                                            // message's aligned revision is not PD 3.0.
                                            if (VDM_DiscovIdDUT.SpecRevAlgn != SpecificationRevision_PD.PD_3_0)
                                                Step1AValidation(AMSLst, VDMDiscovID_DUT, VDM_DiscovIdDUT, VDM_DiscovIdDUT_Header, modeOfOperation);
                                        }
                                        else if (modeOfOperation == PD_Spec_Revision.PD_3_0)
                                        {
                                            // In PD 3.0 mode only SOP' requests are checked; a UFP
                                            // sending SOP' is flagged if the DUT is not the Vconn
                                            // source at that message, or if the header's Vconn
                                            // Source field reads 1.
                                            if (VDM_DiscovIdDUT.SpecRevAlgn != SpecificationRevision_PD.PD_3_0)
                                            {
                                                if (VDM_DiscovIdDUT.sopType == SOP_TYPE.SOP_1)//1B
                                                {
                                                    PowerDataRoles Data_Role_In_Port_A;
                                                    m_ObjValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(VDM_DiscovIdDUT.ActualGlobalIndex, out Data_Role_In_Port_A);
                                                    //in 3.0 Spec, below condition indicates UFP sending message SOP/SOP' with Vconn Source bit is set as 0, so not allowed behavior for 3.0
                                                    if (!Data_Role_In_Port_A.IsVconnSource)
                                                        pd3Mode_1B.AddMessageInd(VDMDiscovID_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                                    PDOElement Vconn_Source = VDM_DiscovIdDUT_Header.GetPDOElement(PDOEnum.Position1808);
                                                    if (Vconn_Source.ParamValue == 1)
                                                        pd3Mode_1B.AddMessageInd(VDMDiscovID_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The mode's revision is neither 2.0 nor 3.0, so
                                            // neither rule set can be applied; both 1A and 1B are
                                            // flagged with the same explanation.
                                            pd2Mode_1A.AddMessageInd(VDMDiscovID_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);//1A
                                            pd3Mode_1B.AddMessageInd(VDMDiscovID_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);//1B
                                            string desc = "Port data role is not decoded properly";
                                            pd2Mode_1A.AddErrorDescription(desc);
                                            pd3Mode_1B.AddErrorDescription(desc);
                                        }

                                        // 1C and 1D do not depend on the mode, so they run for
                                        // every request found.
                                        Step1C_1D_Validation(attemptDiscovSOP_UFP, VDMDiscovID_DUT, VDM_DiscovIdDUT);

                                        // The helpers receive the error element and record into it
                                        // directly: 1E when the sequence is interrupted by another
                                        // one in AMSLst, 1F when it starts before the PD contract
                                        // of mode i.
                                        m_ObjValHelper.IsAMSInterrupted(AMSLst, VDMDiscovID_DUT, InNonInterruptible_1E);//1E
                                        m_ObjValHelper.IsAMSInitiatedBeforePDC(VDMDiscovID_DUT, BefBU_1F, i);//1F
                                        #endregion VDM Init check
                                        #region Command check
                                        Step2Validation(VDMDiscovID_DUT, VDM_DiscovIdDUT);
                                        #endregion Command check
                                        #region Responder response
                                        // A second element means a tester reply was captured;
                                        // element 1 holds its message index.
                                        if (VDMDiscovID_DUT.ExpAMS.AmsElement.Count > 1)
                                        {
                                            int Tstr_Repsonse_MsgInd = VDMDiscovID_DUT.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                                            PDMessage VDM_DiscovIdTstr_Resp = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(Tstr_Repsonse_MsgInd);
                                            if (VDM_DiscovIdTstr_Resp != null)
                                            {
                                                // The reply was found in the stream, so its command
                                                // type is checked against the SOP or SOP' rule.
                                                Step3Validation(VDM_DiscovIdTstr_Resp);
                                            }
                                            else
                                            {
                                                // The reply index exists but no message is stored
                                                // there; the DUT request's index is recorded and the
                                                // overall result becomes Unknown, not Fail, because
                                                // the fault lies with the tester.
                                                Err_3B_SOP_RespTstr.AddMessageInd(startMsgIndexDUT);
                                                ValidationResult.UpdateTestResult(TestResult.Unknown);
                                                Err_3B_SOP_RespTstr.AddErrorDescription(string.Format("{0} failed to respond VDM Discover ID", OriginType.Tstr.DeclaredName()));
                                            }
                                        }
                                        else
                                        {
                                            // No reply element at all is accepted only when the
                                            // VIF reports a captive cable (Pass); a null or N_A
                                            // value still records the missing reply.
                                            if (captiveCable != Status.Pass)
                                            {
                                                Err_3B_SOP_RespTstr.AddMessageInd(startMsgIndexDUT);
                                                ValidationResult.UpdateTestResult(TestResult.Unknown);
                                                Err_3B_SOP_RespTstr.AddErrorDescription(string.Format("{0} failed to respond VDM Discover ID", OriginType.Tstr.DeclaredName()));
                                            }
                                        }
                                        #endregion Responder response
                                    }
                                    else
                                    {
                                        // The matched sequence's first message could not be
                                        // fetched, so the overall result fails rather than any
                                        // single assertion.
                                        ValidationResult.UpdateTestResult(TestResult.Fail);
                                        ValidationResult.UpdateTestDesc(string.Format("{0}'s VDM Discover ID initiator is missing", OriginType.DUT.DeclaredName()));
                                    }
                                }
                            }
                            #endregion
                        }

                    }
                }
                else
                {
                    // Without a Discover Identity request nothing is validated; the case is only
                    // logged, and UpdateTestRes was set to false above.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("No Discover ID in {0} test case", TestCase.DeclaredName()));
                }



                #endregion






            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #region Individual validations
        /// <summary>
        /// Applies the PD 2.0 header rules to a DUT request and records its index in pd2Mode_1A on
        /// any violation; the PDO element type is compared with the requested position to tell
        /// whether the field was actually decoded.
        /// </summary>
        private void Step1AValidation(List<AtomicMessageSequence> AMSLst, AtomicMessageSequence vdmDiscovId_DUT, PDMessage DUT_VDM_Init, PDOData dat, PD_Spec_Revision specRevision)
        {
            try
            {
                int startMsgIndexDUT = vdmDiscovId_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                if (DUT_VDM_Init.sopType == SOP_TYPE.SOP)
                {
                    //SOP message type
                    //The Port Data Role field shall be set to Downstream Facing Port
                    PDOElement portDataRole = dat.GetPDOElement(PDOEnum.Position1105);
                    // Flagged when the Port Data Role field is missing from the decoded header or
                    // reads 0.
                    if (portDataRole.PdoType != PDOEnum.Position1105 || portDataRole.DecValue == 0) //Ignore port data role bit's reserved 
                    {
                        pd2Mode_1A.AddMessageInd(startMsgIndexDUT);
                    }
                }
                else if (DUT_VDM_Init.sopType == SOP_TYPE.SOP_1)
                {
                    //SOP' message type
                    //The Vconn Source field shall be set to 0b.
                    PDOElement Vconn_SourceField = dat.GetPDOElement(PDOEnum.Position1808);
                    // When the Vconn Source field is missing from the header, the message is
                    // flagged directly by the outer else.
                    if (Vconn_SourceField.PdoType == PDOEnum.Position1808)
                    {
                        // A Vconn Source value of 1 is flagged; for 0, the DUT's recorded data
                        // role at this message decides the result.
                        if (Vconn_SourceField.ParamValue == 1)
                            pd2Mode_1A.AddMessageInd(startMsgIndexDUT);//1A
                        else
                        {
                            //If power delivery mode is DFP to UFP, then DFP would have initiated the SOP message on VDM discover ID
                            PowerDataRoles Data_Role_In_Port_A;
                            m_ObjValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(startMsgIndexDUT, out Data_Role_In_Port_A);
                            if (Data_Role_In_Port_A.DataRole_DUT == PD_PORT_Type.DFP)
                            {
                                // A DFP role is flagged only when the revision passed in is not PD
                                // 2.0.
                                if (!(specRevision == PD_Spec_Revision.PD_2_0))
                                    pd2Mode_1A.AddMessageInd(startMsgIndexDUT);
                            }
                            else if (Data_Role_In_Port_A.DataRole_DUT == PD_PORT_Type.NotDef)
                            {
                                // No role was captured for this index, so the overall result
                                // becomes Unknown instead of recording an error.
                                ValidationResult.UpdateTestResult(TestResult.Unknown);
                                ValidationResult.UpdateTestDesc("DUT state is not captured");
                            }
                        }
                    }
                    else
                    {
                        pd2Mode_1A.AddMessageInd(startMsgIndexDUT);
                    }
                }
                else
                {
                    // Any SOP type other than SOP or SOP' (for example SOP'') counts as a 1A
                    // violation.
                    pd2Mode_1A.AddMessageInd(startMsgIndexDUT);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Checks the tester's reply: on SOP only Responder_NAK is accepted, and on SOP' only
        /// Responder_ACK, the latter only when the VIF cable field is Fail. Failures record the
        /// reply's own global index, not the DUT request's.
        /// </summary>
        private void Step3Validation(PDMessage Tstr_VDM_Resp)
        {
            try
            {
                //VDM response -NAK for SOP, VDM response-ACK for SOP'
                if (Tstr_VDM_Resp.sopType == SOP_TYPE.SOP)
                {
                    if (Tstr_VDM_Resp.vdmCmdType != VDM_CMD_Type.Responder_NAK)//Allow NAK only for SOP
                    {
                        Err_3B_SOP_RespTstr.AddMessageInd(Tstr_VDM_Resp.ActualGlobalIndex);
                        Err_3B_SOP_RespTstr.AddErrorDescription(string.Format("Expected VDM response Responder_NAK. Obtained {0}", Tstr_VDM_Resp.vdmCmdType.DeclaredName()));
                    }
                }
                else if (Tstr_VDM_Resp.sopType == SOP_TYPE.SOP_1)
                {
                    //If captive Cable = No, Validate Command/response for SOP'
                    Nullable<Status> captiveCable;

                    // The captive cable field is read again here; a null result becomes N_A, so
                    // the SOP' ACK rule is skipped when the field is absent.
                    captiveCable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Cable_Is_Captive_Field) ?? Status.N_A;

                    if (captiveCable == Status.Fail)
                    {
                        string errDesc = "";
                        // The description is built first and the error is recorded only if it is
                        // non-empty, so a correct ACK leaves Err_3A untouched.
                        if (Tstr_VDM_Resp.vdmCmdType != VDM_CMD_Type.Responder_ACK)//Allow ACK only for SOP'
                            errDesc = "Tester's Responder Ack is missing\n";
                        if (!string.IsNullOrEmpty(errDesc))
                        {
                            Err_3A_SOP_1_RespTstr.AddMessageInd(Tstr_VDM_Resp.ActualGlobalIndex);
                            Err_3A_SOP_1_RespTstr.AddErrorDescription(errDesc);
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
        /// The two checks are independent, so a request with both a wrong command type and a wrong
        /// command is recorded in both 2A and 2B under the same index.
        /// </summary>
        private void Step2Validation(AtomicMessageSequence vdmDiscovId_DUT, PDMessage DUT_VDM_Init)
        {
            try
            {
                if (DUT_VDM_Init.vdmCmdType != VDM_CMD_Type.Initiator)
                {
                    Err_2A_VDM_Cmd_Ty.AddMessageInd(vdmDiscovId_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                }
                if (DUT_VDM_Init.vdmCmd != VDM_CMD.Discover_Identity)
                {
                    Err_2B_VDM_Cmd.AddMessageInd(vdmDiscovId_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        private void Step1C_1D_Validation(Nullable<Status> attemptDiscovSOP_UFP, AtomicMessageSequence vdmDiscovId_DUT, PDMessage DUT_VDM_Init)
        {
            //Step #1: UFP sends VDM Discover ID request (SOP or SOP’ sent by DUT)
            //UFP is not allowed to send VDM SOP request, if the bit(Attempt_Discov_SOP) is set to 0b
            try
            {
                // Only an explicit Fail enforces the rule; N_A (cable port types) and null (VIF
                // missing) never flag 1C.
                if (attemptDiscovSOP_UFP == Status.Fail && (DUT_VDM_Init.sopType == SOP_TYPE.SOP))
                {
                    attemptDisc_SOP_1C.AddMessageInd(vdmDiscovId_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                }

                // Any DUT-initiated request on SOP'' is recorded, whatever the mode or VIF values.
                if (DUT_VDM_Init.sopType == SOP_TYPE.SOP_2)
                {
                    SOP_2_1D.AddMessageInd(vdmDiscovId_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Reads the VIF values used by Validate. att is N_A for VCONN-powered cables, null when
        /// the VIF or the field is missing, and otherwise the Attempts_Disc_ID_Counter element;
        /// captiveCable is the Cable_Is_Captive_Field element when the VIF is loaded.
        /// </summary>
        private void GetVIFFields(out Nullable<Status> att, out Nullable<Status> captiveCable)
        {
            // Both outputs start as null, so they keep that value if the VIF is not loaded or a
            // read throws.
            att = null; captiveCable = null;
            try
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    captiveCable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Cable_Is_Captive_Field);//All power delivery mode Captive cable type field value is correct

                    #region Atempts Discov SOP control
                    if (m_ObjValHelper.Porttype != VIF_Product_Type.VCONNPOWERED_CABLE) //If port type is Cable, then Attempts Discov is not applicable.
                    { //Port type is either cable of Cable/Cable Plug.

                        att = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Attempts_Disc_ID_Counter);
                        if (att == null)
                        {

                            // A missing field makes the whole result Unknown but does not stop
                            // validation; Step1C_1D_Validation then treats the null value as not
                            // Fail.
                            ValidationResult.UpdateTestResult(TestResult.Unknown);
                            ValidationResult.UpdateTestDesc("VIF field for Attempts_Discov_SOP is missing", -1, true);
                        }
                    }
                    else
                        att = Status.N_A; //Cable port type, no need to check, its not applicable
                    #endregion
                }
                else
                {
                    this.ValidationResult.UpdateTestResult(TestResult.Unknown);
                    // When the VIF is not loaded, the shared missing-VIF description is used, with
                    // an empty string if it is null.
                    this.ValidationResult.UpdateTestDesc(PDValidationHelper.m_VIF_Missing_Error_Desc ?? "");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion Individual validations





        /// <summary>
        /// Get the description text for UpdateCommonTestDesc API, this API description is displayed as common description for all suceess and failures(assertion description under the selected common 
        /// test case block.
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {

                // Find returns the first element in each list that holds any message index, or
                // null; only null or non-null matters, not which element it is.
                var ErrElment1_Idx = ErrLst1.Find(x => x.MsgInd.Count > 0);
                var ErrElment2_Idx = ErrLst2.Find(x => x.MsgInd.Count > 0);
                var ErrElment3_Idx = ErrLst3.Find(x => x.MsgInd.Count > 0);

                // No recorded index anywhere, so all three assertions pass without touching the
                // overall result.
                if (ErrElment1_Idx == null && ErrElment2_Idx == null && ErrElment3_Idx == null && Err_4_DUT_Init_Bef_TstrResp.MsgInd.Count == 0 && ErrAMSMissing.MsgInd.Count == 0)
                {
                    Assertion_1.UpdateTestResult(TestResult.Pass);
                    Assertion_2.UpdateTestResult(TestResult.Pass);
                    Assertion_3.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    if (ErrElment1_Idx != null)
                        Assertion_1.UpdateTestResult(TestResult.Fail);
                    else
                        Assertion_1.UpdateTestResult(TestResult.Pass);

                    if (ErrElment2_Idx != null)
                        Assertion_2.UpdateTestResult(TestResult.Fail);
                    else
                        Assertion_2.UpdateTestResult(TestResult.Pass);

                    // Tester-side problems change only the overall result to Unknown; Assertion_3
                    // is decided solely by Err_4_DUT_Init_Bef_TstrResp below.
                    if (ErrElment3_Idx != null)
                    {
                        ValidationResult.UpdateTestResult(TestResult.Unknown);
                        ValidationResult.UpdateTestDesc("Mismatch in tester response");
                    }
                    if (ErrAMSMissing.MsgInd.Count > 0)
                    {
                        ValidationResult.UpdateTestResult(TestResult.Unknown);
                        ValidationResult.UpdateTestDesc("Message sequence is missing");
                    }
                    if (Err_4_DUT_Init_Bef_TstrResp.MsgInd.Count > 0)
                    {
                        Assertion_3.UpdateTestResult(TestResult.Fail);
                    }
                    else
                        Assertion_3.UpdateTestResult(TestResult.Pass);
                }


                // The mapping runs whether or not anything failed, so each result object receives
                // its error elements' packets and descriptions.
                MapPDPacketandErrorDescToTestResult(Assertion_1, ErrLst1);
                MapPDPacketandErrorDescToTestResult(Assertion_2, ErrLst2);
                MapPDPacketandErrorDescToTestResult(ValidationResult, ErrLst3);//ASSERTION_3 mapping is updated to ValidationResult
                MapPDPacketandErrorDescToTestResult(Assertion_3, Err_4_DUT_Init_Bef_TstrResp);



            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Must run after InitTestRes and normally after UpdateCommonTestDesc, since it attaches
        /// the same lists and assertion objects that those methods fill.
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                //Add Common Check PD block
                ObjErrResults_EleLst.AddCommChkElement(ErrLst1);
                ObjErrResults_EleLst.AddCommChkElement(ErrLst2);
                ObjErrResults_EleLst.AddCommChkElement(ErrLst3);
                ObjErrResults_EleLst.AddCommChkElement(Err_4_DUT_Init_Bef_TstrResp);

                // The assertions become children of the overall result, which is what gets
                // reported for this procedure.
                ValidationResult.AddTest(Assertion_1);
                ValidationResult.AddTest(Assertion_2);
                ValidationResult.AddTest(Assertion_3);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
