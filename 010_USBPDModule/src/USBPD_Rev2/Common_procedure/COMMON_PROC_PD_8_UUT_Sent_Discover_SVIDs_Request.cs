/*
 * Checks a captured USB PD trace on port A for structured VDM Discover SVIDs requests sent by the
 * device under test, and records each problem as a message index, sometimes with a description, in
 * error elements grouped under three assertions and an overall result. InitTestRes builds the
 * results and error elements. Validate reads two VIF fields and walks the AMS range of each
 * supported PD mode. For each matching request it checks the header, SOP type, interruption,
 * timing against the contract and the tester's reply. UpdateCommonTestDesc then turns the recorded
 * indices into Pass, Fail or Review, and AddTesttoMain attaches everything to the main lists. All
 * state lives in fields shared by these calls, so InitTestRes must run first. Every method except
 * the constructor catches and logs its own exceptions, so a failure leaves partial results rather
 * than propagating.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SelvaDex;
using NorveVo.AMS_validation;
using TestCaseHelper;
using MTypes = SelvaDex.MsgType;
using static USB_PDModule.USBPD_Rev2.Common_procedure.COMMON_PROC_PD_8_UUT_Sent_Discover_SVIDs_Request;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    /// <summary>
    /// Common procedure PD.8, tied to
    /// CommonValTypeEn.COMMON_PROC_PD_8_UUT_Sent_Discover_SVIDs_Request, which is used both for its
    /// result list and for its result name.
    /// </summary>
    class COMMON_PROC_PD_8_UUT_Sent_Discover_SVIDs_Request : CommonProcedure
    {
        #region Private
        /// <summary>
        /// Assertion results #1 to #3; they are created in InitTestRes and become children of
        /// ValidationResult in AddTesttoMain.
        /// </summary>
        private PDTestResult Assertion_1 = null;
        private PDTestResult Assertion_2 = null;
        private PDTestResult Assertion_3 = null;
        /// <summary>
        /// Error elements for steps 1A to 2B, step 3 and tester mismatches; each collects message
        /// indices of offending packets and stays null until InitTestRes runs.
        /// </summary>
        private PD_Error_Element BefBU_1F = null;
        private PD_Error_Element InNonInterruptible_1E = null;
        private PD_Error_Element pd2Mode_1A = null;
        private PD_Error_Element pd3Mode_1B = null;
        private PD_Error_Element attemptDisc_SOP_1C = null;
        private PD_Error_Element SOP_2_1D = null;
        private PD_Error_Element Err_2A_VDM_Cmd_Ty = null;
        private PD_Error_Element Err_2B_VDM_Cmd = null;
        private PD_Error_Element Err_3_DUTInitBeforeTesterResp = null;
        private PD_Error_Element ErrTstr = null;
        /// <summary>
        /// Groupings that decide which assertion fails: step 1 elements go in the first list and
        /// steps 2A/2B in the second; both are filled in InitTestRes.
        /// </summary>
        List<PD_Error_Element> ErrorLstAsrt1 = null;
        List<PD_Error_Element> ErrorLstAsrt2 = null;
        #endregion

        public COMMON_PROC_PD_8_UUT_Sent_Discover_SVIDs_Request(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper)
               : base(objConfigHelper, objValHelper)
        {
            // The lists are created once here, so InitTestRes only has to add elements to them.
            ErrorLstAsrt1 = new List<PD_Error_Element>();
            ErrorLstAsrt2 = new List<PD_Error_Element>();
        }

        #region Public
        /// <summary>
        /// Overall result for the procedure; it is set to Review when ErrTstr holds any index, and
        /// to Pass when the trace has no device-sent structured VDM.
        /// </summary>
        public override PDTestResult ValidationResult { get; set; }
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        #endregion
        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {
                // Both stay null if the VIF is not loaded or lacks the fields; a null attempts
                // status never matches Status.N, so step 1C then raises nothing.
                Status? capCable = null, attDiscovSOP_UFP = null;
                GetVIFFields(ref capCable, ref attDiscovSOP_UFP);
                // Supported modes are taken in dictionary enumeration order; the loop position i
                // is what GetAMSStSpInd and the before-contract check use to select a mode.
                List<KeyValuePair<int, PDModeDetails>> LstPDModes = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                List<AtomicMessageSequence> amsList = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                List<PDMessage> msgList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                bool MsgFnd = false;
                // If the trace has no structured VDM from the device at all, the procedure passes
                // without any per-mode scan.
                MsgFnd = IsMsgFnd(msgList, MsgFnd);
                if (MsgFnd)
                {
                    int stAMSIndex = -1, spAMSIndex = -1;
                    PDMessage CmdResponse = null;
                    for (int i = 0; i < LstPDModes.Count; i++)
                    {
                        // Gives the first and last AMS index belonging to mode i; a negative value
                        // on either side means that mode has no sequence range.
                        m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stAMSIndex, out spAMSIndex, amsList, false);
                        if (stAMSIndex >= 0 && spAMSIndex >= 0)
                        {
                            // Scans the range one request at a time; each search starts at j and
                            // is bounded by spAMSIndex.
                            for (int j = stAMSIndex; j <= spAMSIndex; j++)
                            {
                                GetDesiredAMS_Param getDesParam = new GetDesiredAMS_Param(j, spAMSIndex, AMSName.VDM_DISCOV_SVID_STRUCTURED, SOP_TYPE.SOP, true, false, false);
                                // Looks for the next structured Discover SVIDs AMS on SOP; null
                                // means no further request in this mode's range, which ends the
                                // scan for this mode.
                                AtomicMessageSequence vdmDiscovSVId_DUT = m_ObjValHelper.GetDesiredAMS(getDesParam, false, 0, AMSStatus.UN_DEFINED, false, true, AMSStatus_Secondary.UN_DEFINED);
                                if (vdmDiscovSVId_DUT == null)
                                {
                                    break;
                                }
                                // Set as soon as one matching request is found; it is not reset in
                                // this method.
                                UpdateTestRes = true;
                                // Jumps the loop to the found AMS so the following j++ resumes
                                // after it; for example, with range 5..12 and a request found at
                                // AMS 7, the next search starts at 8.
                                j = vdmDiscovSVId_DUT.AmsIndex;
                                // The first expected element of the AMS is the device's initiating
                                // message; its obtained index points into the total message list.
                                int fetchDes_index = vdmDiscovSVId_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                PDMessage DUT_VDM_Init = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(fetchDes_index);
                                if (DUT_VDM_Init != null)
                                {
                                    // Decodes the header so the data role and cable plug bits can
                                    // be read.
                                    PDOData dat = UsbPDHelper.GetHeaderDetails(DUT_VDM_Init.Header, DUT_VDM_Init.sopType, DUT_VDM_Init.msgType);
                                    PDOElement eleCabPlug = new PDOElement();
                                    PDOElement eledatRle = dat.GetPDOElement(PDOEnum.DATAROLE, "");
                                    // Messages whose aligned revision is Reserved skip the 1A/1B
                                    // revision checks but still go through the later checks.
                                    if (DUT_VDM_Init.SpecRevAlgn != SpecificationRevision_PD.Reserved)
                                    {
                                        if (DUT_VDM_Init.sopType == SOP_TYPE.SOP_P)
                                        {
                                            // On SOP', a cable plug bit of 1 marks the message as
                                            // coming from a cable plug rather than a port; it goes
                                            // to 1A under PD2 and to 1B otherwise.
                                            eleCabPlug = dat.GetPDOElement(PDOEnum.CBLPLG, "");
                                            if (eleCabPlug.ParamValue == 1)
                                            {
                                                if (DUT_VDM_Init.SpecRevAlgn == SpecificationRevision_PD.PD2)
                                                    pd2Mode_1A.AddMessageInd(DUT_VDM_Init.ActualGlobalIndex);
                                                else
                                                    pd3Mode_1B.AddMessageInd(DUT_VDM_Init.ActualGlobalIndex);
                                            }
                                        }
                                        else
                                        {
                                            // On any other SOP type only PD2 is checked: data role
                                            // 0 (UFP in the PD header encoding) sending this
                                            // request is flagged as a 1A error.
                                            if (DUT_VDM_Init.SpecRevAlgn == SpecificationRevision_PD.PD2)
                                            {
                                                if (eledatRle.ParamValue == 0)
                                                    pd2Mode_1A.AddMessageInd(DUT_VDM_Init.ActualGlobalIndex);
                                            }
                                        }
                                    }
                                    // Adds 1C, 1D, 2A and 2B entries for this request; see
                                    // Step1C_2B_Validation.
                                    Step1C_2B_Validation(attDiscovSOP_UFP, vdmDiscovSVId_DUT, DUT_VDM_Init);
                                    // Records the request in 1E if another sequence interrupted
                                    // it, and in 1F if it started before the power contract for
                                    // mode i.
                                    m_ObjValHelper.IsAMSInterrupted(amsList, vdmDiscovSVId_DUT, InNonInterruptible_1E);
                                    m_ObjValHelper.IsAMSInitiatedBeforePDC(vdmDiscovSVId_DUT, BefBU_1F, i);
                                    // Describes the structured Discover SVIDs VDM on SOP that the
                                    // following search looks for among later messages.
                                    ValidateMsgSeq vdmval = new ValidateMsgSeq(VDM_CMD.SVDM, VDM_CMD_Type.INITIATOR, false, 0, SOP_TYPE.SOP, 0, MTypes.DISCOVER_SVIDS);
                                    int vdm_ind = 0;
                                    // The search starts at the message right after the request, so
                                    // the reply must come after it in the trace.
                                    CmdResponse = m_ObjValHelper.GetPDMsgResponseFromList(msgList, DUT_VDM_Init.ActualGlobalIndex + 1, vdmval, out vdm_ind, true, true, false);
                                    if (CmdResponse != null)
                                    {
                                        // Any reply type other than ACK counts as a tester
                                        // mismatch, which later puts the overall result into
                                        // Review instead of failing an assertion.
                                        if (CmdResponse.vdmCmdType != VDM_CMD_Type.RESPONDER_ACK)
                                        {
                                            ErrTstr.AddMessageInd(CmdResponse.ActualGlobalIndex);
                                            ErrTstr.AddErrorDescription(string.Format("Tester responds with {0} for Discover SVID", CmdResponse.vdmCmdType.DeclaredName()));
                                        }
                                    }
                                    else
                                    {
                                        // With no reply found, the mismatch is recorded against
                                        // the request's own index.
                                        ErrTstr.AddMessageInd(DUT_VDM_Init.ActualGlobalIndex);
                                        ErrTstr.AddErrorDescription("Tester failed to respond for Discover SVID");
                                    }
                                }
                                else
                                {
                                    Err_2A_VDM_Cmd_Ty.AddMessageInd(fetchDes_index);
                                    Err_2A_VDM_Cmd_Ty.AddErrorDescription("DUT's Vendor defined discover ID initiator is missing");
                                }
                            }
                        }
                        else
                        {
                            // A mode with no AMS range is reported through the 1F element at index
                            // 0, so it fails assertion 1.
                            BefBU_1F.AddMessageInd(0);
                            BefBU_1F.AddErrorDescription("Message sequence is missing");
                        }
                    }
                }
                else
                {
                    // No device-sent structured VDM means nothing to check, so the overall result
                    // passes directly.
                    ValidationResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                }
            }
            catch (Exception ex)
            {
                // Whatever was recorded before the exception remains and is still evaluated by
                // UpdateCommonTestDesc.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Returns true when any non-tester message is a structured VDM of any command, not only
        /// Discover SVIDs; otherwise it returns the passed-in value unchanged, which the caller
        /// passes as false.
        /// </summary>
        private static bool IsMsgFnd(List<PDMessage> msgList, bool MsgFnd)
        {
            try
            {
                PDMessage vdmCmdInit = msgList.Find(x => x.vdmCmd == VDM_CMD.SVDM && x.IsTesterMsg == false);
                if (vdmCmdInit != null)
                {
                    MsgFnd = true;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return MsgFnd;
        }

        //!< Validate 1E and 1F step
        private void Step1E_1F_Validation(List<AtomicMessageSequence> amsList, int i, AtomicMessageSequence vdmDiscovSVId_DUT, int stAMSIndex, PDModeDetails det)
        {
            try
            {
                m_ObjValHelper.BeforePDCandInterruptibleCheck(amsList, i, vdmDiscovSVId_DUT, BefBU_1F, InNonInterruptible_1E, stAMSIndex, det);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        //!< Validate 1C and 2B Step
        private void Step1C_2B_Validation(Status? attemptDiscovSOP_UFP, AtomicMessageSequence vdmDiscovSVId_DUT, PDMessage DUT_VDM_Init)
        {
            try
            {
                if (attemptDiscovSOP_UFP == Status.N)
                {
                    attemptDisc_SOP_1C.AddMessageInd(vdmDiscovSVId_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                }
                if (DUT_VDM_Init.sopType == SOP_TYPE.SOP_PP)
                {
                    SOP_2_1D.AddMessageInd(vdmDiscovSVId_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                }
                if (DUT_VDM_Init.vdmCmdType != VDM_CMD_Type.INITIATOR)
                {
                    Err_2A_VDM_Cmd_Ty.AddMessageInd(vdmDiscovSVId_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                }
                if (DUT_VDM_Init.vdmCmd != VDM_CMD.SVDM)
                {
                    Err_2B_VDM_Cmd.AddMessageInd(vdmDiscovSVId_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                    Err_2B_VDM_Cmd.AddErrorDescription(string.Format("VDM_CMD is set to {0}", DUT_VDM_Init.vdmCmd.DeclaredName()));
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        //!< Validate 1A and 1B step
        private PDOElement Step1A_BValidation(List<KeyValuePair<int, PDModeDetails>> val, int i, AtomicMessageSequence vdmDiscovSVId_DUT, PDMessage DUT_VDM_Init, PDOData dat, PDOElement eleCabPlug, PDOElement eledatRle)
        {
            try
            {
                if (val[i].Value.rev == PD_Spec_Revision.REV_20)
                {
                    if (eledatRle.ParamValue == 0)
                        pd2Mode_1A.AddMessageInd(vdmDiscovSVId_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);

                    if (DUT_VDM_Init.sopType == SOP_TYPE.SOP_P)
                    {
                        eleCabPlug = dat.GetPDOElement(PDOEnum.CBLPLG, "");
                        if (eleCabPlug.ParamValue == 1)
                        {
                            pd2Mode_1A.AddMessageInd(vdmDiscovSVId_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                        }
                    }
                }
                else if (val[i].Value.rev == PD_Spec_Revision.REV_30)
                {
                    if (DUT_VDM_Init.sopType == SOP_TYPE.SOP_P)
                    {
                        eleCabPlug = dat.GetPDOElement(PDOEnum.CBLPLG, "");
                        if (eleCabPlug.ParamValue == 1)
                        {
                            pd3Mode_1B.AddMessageInd(vdmDiscovSVId_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                        }
                    }
                }
                else
                {
                    pd2Mode_1A.AddMessageInd(vdmDiscovSVId_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                    pd3Mode_1B.AddMessageInd(vdmDiscovSVId_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                    string ErrorDes = "Port data role is not decoded properly";
                    pd2Mode_1A.AddErrorDescription(ErrorDes);
                    pd3Mode_1B.AddErrorDescription(ErrorDes);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returns the cable plug element read on SOP', or the element passed in when that
            // branch did not run.
            return eleCabPlug;
        }

        /// <summary>
        /// Hub devices get NotTested for both fields instead of a VIF lookup. Otherwise both come
        /// from the static port elements of the first port's VIF model. A missing VIF or a null
        /// field is logged as a tester mismatch at index 0.
        /// </summary>
        private void GetVIFFields(ref Status? cap, ref Status? att)
        {
            try
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    if (ModuleHelper.DUTType != USBPDDeviceType.USBPDHubDevice)
                    {
                        cap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CAPTIVECABLE);
                        att = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.ATTDISCVSOPUFP);
                    }
                    else
                    {
                        cap = Status.NotTested;
                        att = Status.NotTested;
                    }

                    if (cap == null || att == null)
                    {
                        ErrTstr.AddMessageInd(0);
                        ErrTstr.AddErrorDescription("VIF field for Captive_Cable/Attempts_Discov_SOP is missing");
                    }
                }
                else
                {
                    ErrTstr.AddMessageInd(0);
                    ErrTstr.AddErrorDescription(PDValidationHelper.m_VIF_Missing_Error_Desc);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #region UpdateCommonTestDesc & InitTestRes & AddTesttoMain

        /// <summary>
        /// Update the Steps description of Parent method
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                // Find returns the first element of the group that holds any index, or null when
                // the whole group is empty.
                var Striter1 = ErrorLstAsrt1.Find(x => x.MsgInd.Count > 0);
                var Striter2 = ErrorLstAsrt2.Find(x => x.MsgInd.Count > 0);

                //If the Steps List is empty then updates results as Pass other wise Fail
                if (Striter1 == null && Striter2 == null && Err_3_DUTInitBeforeTesterResp.MsgInd.Count == 0)
                {
                    Assertion_1.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    Assertion_2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    Assertion_3.UpdateTestResult(AppFrameWork.TestResult.Pass);
                }
                else
                {
                    if (Striter1 != null)
                    {
                        Assertion_1.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    }
                    else
                        Assertion_1.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    if (Striter2 != null)
                    {
                        Assertion_2.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    }
                    else
                        Assertion_2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    if (Err_3_DUTInitBeforeTesterResp.MsgInd.Count > 0)
                    {
                        Assertion_3.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    }
                    else
                        Assertion_3.UpdateTestResult(AppFrameWork.TestResult.Pass);
                }
                // Tester mismatches do not fail any assertion; they only mark the overall result
                // for review.
                if (ErrTstr.MsgInd.Count > 0)
                    ValidationResult.UpdateTestResult(AppFrameWork.TestResult.Review);

                // Copies the collected indices and descriptions onto each result so the offending
                // packets appear under the matching assertion.
                MapPDPacketandErrorDescToTestResult(Assertion_1, ErrorLstAsrt1);
                MapPDPacketandErrorDescToTestResult(Assertion_2, ErrorLstAsrt2);
                MapPDPacketandErrorDescToTestResult(Assertion_3, Err_3_DUTInitBeforeTesterResp);
                MapPDPacketandErrorDescToTestResult(ValidationResult, ErrTstr);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Intialize the Error Elements
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.COMMON_PROC_PD_8_UUT_Sent_Discover_SVIDs_Request);
                ValidationResult = new PDTestResult(CommonValTypeEn.COMMON_PROC_PD_8_UUT_Sent_Discover_SVIDs_Request.DeclaredName(), "");
                Assertion_1 = new PDTestResult("Validate Discover ID request message initiated by DUT", "");
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD.8#1";
                Assertion_2 = new PDTestResult("Structured VDM Message Header check", "");
                Assertion_2.TestAssertionDesc = "COMMON.PROC.PD.8#2";
                Assertion_3 = new PDTestResult("Tester's VDM response check", "");
                Assertion_3.TestAssertionDesc = "COMMON.PROC.PD.8#3";
                BefBU_1F = new PD_Error_Element("");
                BefBU_1F.UpdateDescriptionID(CommonProcedure_PD_Error.ERROR_Step1F_BU);
                InNonInterruptible_1E = new PD_Error_Element("");
                InNonInterruptible_1E.UpdateDescriptionID(CommonProcedure_PD_Error.ERROR_Step1E_INT);
                pd3Mode_1B = new PD_Error_Element("VDM Init PD3 Mode");
                pd3Mode_1B.UpdateDescriptionID(CommonProcedure_PD_Error.ERROR_Step1B_VDM);
                pd2Mode_1A = new PD_Error_Element("VDM Init PD2 Mode");
                pd2Mode_1A.UpdateDescriptionID(CommonProcedure_PD_Error.ERROR_Step1A_VDM);
                attemptDisc_SOP_1C = new PD_Error_Element("Attempts_Discov_SOP VIF field check");
                attemptDisc_SOP_1C.UpdateDescriptionID(CommonProcedure_PD_Error.ERROR_Step1C_VIF);
                Err_2A_VDM_Cmd_Ty = new PD_Error_Element("VDM Command Type");
                Err_2A_VDM_Cmd_Ty.UpdateDescriptionID(CommonProcedure_PD_Error.ERROR_Step2A_TY);
                Err_2B_VDM_Cmd = new PD_Error_Element("VDM Command");
                Err_2B_VDM_Cmd.UpdateDescriptionID(CommonProcedure_PD_Error.ERROR_Step2B_CMD);
                SOP_2_1D = new PD_Error_Element("DUT initiates this message with SOP'' SOP Type");
                SOP_2_1D.UpdateDescriptionID(CommonProcedure_PD_Error.ERROR_Step2_D);
                // Assertion 1 covers steps 1A to 1F and assertion 2 covers 2A and 2B; step 3 and
                // ErrTstr stay standalone elements.
                ErrorLstAsrt1.Add(BefBU_1F);
                ErrorLstAsrt1.Add(InNonInterruptible_1E);
                ErrorLstAsrt1.Add(pd2Mode_1A);
                ErrorLstAsrt1.Add(pd3Mode_1B);
                ErrorLstAsrt1.Add(attemptDisc_SOP_1C);
                ErrorLstAsrt1.Add(SOP_2_1D);
                ErrorLstAsrt2.Add(Err_2A_VDM_Cmd_Ty);
                ErrorLstAsrt2.Add(Err_2B_VDM_Cmd);
                Err_3_DUTInitBeforeTesterResp = new PD_Error_Element("");
                Err_3_DUTInitBeforeTesterResp.UpdateDescriptionID(CommonProcedure_PD_Error.ERROR_Step3_DUTInitResp);
                ErrTstr = new PD_Error_Element("Tester Mismatch");
                ErrTstr.UpdateDescriptionID(CommonProcedure_PD_Error.ERROR_TESTER_MISMATCH);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Add the Error Elements to main list
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                ObjErrResults_EleLst.AddCommChkElement(ErrorLstAsrt1);
                ObjErrResults_EleLst.AddCommChkElement(ErrorLstAsrt2);
                ObjErrResults_EleLst.AddCommChkElement(Err_3_DUTInitBeforeTesterResp);
                ObjErrResults_EleLst.AddCommChkElement(ErrTstr);
                ValidationResult.AddTest(Assertion_1);
                ValidationResult.AddTest(Assertion_2);
                ValidationResult.AddTest(Assertion_3);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
    }
}
