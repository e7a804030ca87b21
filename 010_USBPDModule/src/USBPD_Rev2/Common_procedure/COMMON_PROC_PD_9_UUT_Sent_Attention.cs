/*
 * Checks a captured USB PD trace for Attention structured VDMs sent by the device under test and
 * records each problem against two assertions. InitTestRes must run first, because it creates the
 * two PDTestResult assertions and the error elements and files them into ErrLstAsrt1 and
 * ErrLstAsrt2. Until then every field stays null. Validate walks each supported PD mode's message
 * sequences, finds each Attention sequence and passes its DUT message to the three step checks.
 * Those checks only add message indices and descriptions to the shared error elements.
 * UpdateCommonTestDesc then turns the lists into pass or fail, and AddTesttoMain attaches the
 * lists and assertions to the overall result.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    class COMMON_PROC_PD_9_UUT_Sent_Attention : CommonProcedure
    {
        /// <summary>
        /// Assertion_1 is judged from ErrLstAsrt1 and Assertion_2 from ErrLstAsrt2. Both are
        /// created in InitTestRes.
        /// </summary>
        PDTestResult Assertion_1 = null;
        PDTestResult Assertion_2 = null;

        /// <summary>
        /// Error elements filled during Validate. A non-empty message index list in any of them
        /// fails the assertion whose list holds it.
        /// </summary>
        PD_Error_Element BefBU_1F = null;
        PD_Error_Element InNonInterruptible_1E = null;
        PD_Error_Element pd2_Init = null;
        PD_Error_Element pd3_Init = null;
        PD_Error_Element modalOpSup_Err = null;
        PD_Error_Element sopCheck = null;

        PD_Error_Element Err2A_CmdTy = null;
        PD_Error_Element Err2B_Cmd = null;
        PD_Error_Element Err3_Cmd = null;

        /// <summary>
        /// Created in the constructor so InitTestRes can append to them. Which list an element sits
        /// in decides which assertion it can fail.
        /// </summary>
        List<PD_Error_Element> ErrLstAsrt1 = null;
        List<PD_Error_Element> ErrLstAsrt2 = null;
        public COMMON_PROC_PD_9_UUT_Sent_Attention(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
            ErrLstAsrt1 = new List<PD_Error_Element>();
            ErrLstAsrt2 = new List<PD_Error_Element>();
        }
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        public override PDTestResult ValidationResult { get; set; }
        /// <summary>
        /// The parameters are not read here. Nothing is checked unless the trace holds an Attention
        /// initiator VDM and VIFFieldsCheck allows proceeding.
        /// </summary>
        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {

                bool bProceed = false;
                Status? modalOp = null;
                bool updatetestresult = false;

                // The ref flag comes back from the helper's search for a vendor-defined data
                // message with command Attention and type Initiator. It is also kept in
                // UpdateTestRes.
                m_ObjValHelper.IsSpecificMsgFound(ref updatetestresult, MsgType.DataMessage, false, VDM_CMD.Attention, VDM_CMD_Type.Initiator, MsgTypeSec.VendorDefined);
                UpdateTestRes = updatetestresult;

                if (updatetestresult)
                {
                    // Sets bProceed only when the VIF is loaded and modalOp resolved. modalOp is
                    // later passed to Step1A_1DValidation for the modal-operation check.
                    VIFFieldsCheck(ref bProceed, ref modalOp);
                    if (bProceed)
                    {

                        List<KeyValuePair<int, PDModeDetails>> pdMList = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                        List<AtomicMessageSequence> lst = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                        List<PDMessage> allTotal = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                        int startInd = -1, stopInd = -1;
                        // One pass per supported PD mode. n indexes both pdMList and the mode
                        // whose sequence range GetAMSStSpInd returns.
                        for (int m = 0, n = 0; n < pdMList.Count; n++)
                        {
                            m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(n, out startInd, out stopInd, lst);
                            // A negative start or stop means no sequence range was found for this
                            // mode, which the else branch records.
                            if (startInd >= 0 && stopInd >= 0)
                            {
                                // Scans the range for Attention sequences. o is replaced inside
                                // the body, so the scan continues from the position the helper
                                // returns.
                                for (int o = startInd; o <= stopInd; o++)
                                {
                                    GetDesiredAMS_Param gp = new GetDesiredAMS_Param(o, stopInd, AMSName.ValidateAttention_PD_Audit_DUT);
                                    AtomicMessageSequence pr = m_ObjValHelper.GetDesiredAMS(gp, true);
                                    // When no further Attention sequence is found in the range,
                                    // the scan for this mode ends.
                                    if (pr == null)
                                        break;

                                    m++;
                                    // The helper may record failures in BefBU_1F and
                                    // InNonInterruptible_1E. Its return value becomes the scan
                                    // position before the loop's increment.
                                    o = m_ObjValHelper.BeforePDCandInterruptibleCheck(lst, n, pr, BefBU_1F, InNonInterruptible_1E, startInd, pdMList[n].Value);
                                    // The DUT's message is normally the sequence's first element.
                                    // When the tester initiated the sequence it is the second, and
                                    // a tester-initiated sequence with fewer than two elements is
                                    // skipped.
                                    int index = pr.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                                    if (pr.BIsTesterInit.Value)
                                    {
                                        if (pr.ExpAMS.AmsElement.Count >= 2)
                                            index = pr.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                        else
                                            continue;
                                    }

                                    PDMessage DUT_VDM_Init = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);
                                    if (DUT_VDM_Init != null)
                                    {
                                        
                                        // All three steps run on the same Attention; Step3
                                        // inspects the sequence rather than the message.
                                        Step1A_1DValidation(modalOp, pdMList, n, DUT_VDM_Init);
                                        Step2Validation(DUT_VDM_Init);
                                        Step3Validation(pr);
                                    }
                                    else
                                    {
                                        // A missing message marks the whole result incomplete, but
                                        // scanning carries on.
                                        ValidationResult.UpdateTestResult(TestResult.Incomplete);
                                        ValidationResult.UpdateTestDesc("DUT's Vendor defined discover ID initiator is missing");
                                    }
                                }
                            }
                            else
                            {
                                // Index 0 marks no specific message, so a mode without a sequence
                                // range still fails Assertion_1.
                                BefBU_1F.AddMessageInd(0);
                                BefBU_1F.AddErrorDescription("Message sequence is missing");
                            }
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
        /// Checks the DUT Attention header against the mode revision val[i]. In PD2 a UFP port data
        /// role is an error, and in PD2 or PD3 an SOP' message whose cable plug field reads cable
        /// plug is an error. An unknown revision flags both revision elements. The modal and SOP
        /// checks at the end then run regardless.
        /// </summary>
        private void Step1A_1DValidation(Status? modalOp, List<KeyValuePair<int, PDModeDetails>> val, int i, PDMessage DUT_VDM_Init)
        {
            try
            {
                //Step1A: Validate Attention request message initiated by DUT
                PDOData Dut_VDM_header_details = UsbPDHelper.GetHeaderDetails(DUT_VDM_Init.Header, DUT_VDM_Init.sopType, DUT_VDM_Init.msgType);
                PDOElement pde = new PDOElement();
                PDOElement outPortElement = Dut_VDM_header_details.GetPDOElement(PDOEnum.port_data_role);

                // A reserved element type means the port data role was not decoded, so the
                // revision checks are skipped and the result becomes incomplete.
                if (outPortElement.PdoType != PDOEnum.reserved)
                {
                    if (val[i].Value.rev == PD_Spec_Revision.PD2)
                    {
                        if (outPortElement.ParamValue == (uint)PortDataRole.UFP)
                        {
                            pd2_Init.AddMessageInd(DUT_VDM_Init.ActualGlobalIndex);
                            var stdStr = string.Format("DUT Port data role is {0}", PortDataRole.UFP);
                            pd2_Init.AddErrorDescription(stdStr);
                        }
                        if (DUT_VDM_Init.sopType == SOP_TYPE.SOP_Prime)
                        {
                            pde = Dut_VDM_header_details.GetPDOElement(PDOEnum.cable_plug);
                            // A missing cable plug field is flagged and logged, and its ParamValue
                            // is still compared below.
                            if (pde.PdoType == PDOEnum.reserved)
                            {
                                pd2_Init.AddMessageInd(DUT_VDM_Init.ActualGlobalIndex);
                                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Common Proc 9 - PDO Enum cable Plug is missing");
                            }
                            if (pde.ParamValue == (uint)Cable_Plug.CablePlug)
                            {
                                pd2_Init.AddMessageInd(DUT_VDM_Init.ActualGlobalIndex);
                            }
                        }
                    }
                    else if (val[i].Value.rev == PD_Spec_Revision.PD3)
                    {
                        if (DUT_VDM_Init.sopType == SOP_TYPE.SOP_Prime)
                        {
                            pde = Dut_VDM_header_details.GetPDOElement(PDOEnum.cable_plug);
                            if (pde.ParamValue == (uint)Cable_Plug.CablePlug)
                            {
                                pd3_Init.AddMessageInd(DUT_VDM_Init.ActualGlobalIndex);
                            }
                        }
                    }
                    else
                    {
                        // Reached for a revision other than PD2 or PD3, so both revision elements
                        // get the message and the same description.
                        pd2_Init.AddMessageInd(DUT_VDM_Init.ActualGlobalIndex);
                        pd3_Init.AddMessageInd(DUT_VDM_Init.ActualGlobalIndex);
                        var stdStr = "Port data role is not decoded properly";
                        pd2_Init.AddErrorDescription(stdStr);
                        pd3_Init.AddErrorDescription(stdStr);
                    }
                }
                else
                {
                    ValidationResult.UpdateTestResult(TestResult.Incomplete);
                    ValidationResult.UpdateTestDesc("DUT's port data role in Vendor defined discover ID initiator is missing");
                }

                // Example: with modalOp NotSupported, each Attention checked adds its index here
                // and so fails Assertion_1.
                if (modalOp == Status.NotSupported)
                {
                    modalOpSup_Err.AddMessageInd(DUT_VDM_Init.ActualGlobalIndex);
                }
                // A message on either cable-plug SOP type fails Assertion_1.
                if (DUT_VDM_Init.sopType == SOP_TYPE.SOP_Double_Primed || DUT_VDM_Init.sopType == SOP_TYPE.SOP_Prime)
                {
                    sopCheck.AddMessageInd(DUT_VDM_Init.ActualGlobalIndex);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Re-checks the header fields the search in Validate matched on, recording expected and
        /// obtained names. Both errors can be added for the same message.
        /// </summary>
        private void Step2Validation(PDMessage DUT_VDM_Init)
        {
            if (DUT_VDM_Init.vdmCmdType != VDM_CMD_Type.Initiator)
            {
                Err2A_CmdTy.AddMessageInd(DUT_VDM_Init.ActualGlobalIndex);
                Err2A_CmdTy.AddErrorDescription(string.Format("Expected: {0} and Obtained: {1}", VDM_CMD_Type.Initiator.DeclaredName(), DUT_VDM_Init.vdmCmdType.DeclaredName()));
            }
            if (DUT_VDM_Init.vdmCmd != VDM_CMD.Attention)
            {
                Err2B_Cmd.AddMessageInd(DUT_VDM_Init.ActualGlobalIndex);
                Err2B_Cmd.AddErrorDescription(string.Format("Expected: {0} and Obtained: {1}", VDM_CMD.Attention.DeclaredName(), DUT_VDM_Init.vdmCmd.DeclaredName()));
            }
        }
        /// <summary>
        /// Any second element in the Attention sequence is recorded, with its index and text, as a
        /// tester response to the Attention.
        /// </summary>
        private void Step3Validation(AtomicMessageSequence VDMAttention)
        {
            // The Count test guards the index access, and the null test skips an empty second
            // slot.
            if (VDMAttention.ExpAMS.AmsElement.Count > 1 && VDMAttention.ExpAMS.AmsElement[1] != null)
            {
                Err3_Cmd.AddMessageInd(VDMAttention.ExpAMS.AmsElement[1].ObtainedPDMsgIndex);
                Err3_Cmd.AddErrorDescription(string.Format("Expected: No Response from Tester and Obtained: {0}", VDMAttention.ExpAMS.AmsElement[1]));
            }
        }
        /// <summary>
        /// Resolves modalOp. A DRP provider DUT counts as Supported without reading the VIF, while
        /// other types read ModalOperationSupported from the VIF static port elements. When no VIF
        /// is loaded or the field has no value, bProceed stays false and the result is marked
        /// incomplete.
        /// </summary>
        private void VIFFieldsCheck(ref bool bProceed, ref Status? modalOp)
        {
            try
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    if (ModuleHelper.DUTType == USBPDDeviceType.PD_DRP_Provider)
                        modalOp = Status.Supported;
                    else
                        modalOp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.ModalOperationSupported);

                    if (!modalOp.HasValue)
                    {
                        ValidationResult.UpdateTestResult(TestResult.Incomplete);
                        ValidationResult.UpdateTestDesc("VIF field modal operation supported is missing");
                    }
                    else
                    {
                        bProceed = true;
                    }
                }
                else
                {
                    ValidationResult.UpdateTestResult(TestResult.Incomplete);
                    ValidationResult.UpdateTestDesc(PDValidationHelper.m_VIF_Missing_Error_Desc);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Each assertion fails when any element in its list holds a message index, and passes
        /// otherwise. For example, one index in Err2B_Cmd fails Assertion_2, while Assertion_1
        /// passes if none of its six elements has an index. Without InitTestRes the null assertions
        /// throw, and the exception is only logged.
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                PD_Error_Element pd = ErrLstAsrt1.Find(x => x.MsgInd.Count > 0);
                PD_Error_Element pd1 = ErrLstAsrt2.Find(x => x.MsgInd.Count > 0);
                if (pd == null && pd1 == null)
                {
                    Assertion_1.UpdateTestResult(TestResult.Pass);
                    Assertion_2.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    if (pd != null)
                        Assertion_1.UpdateTestResult(TestResult.Fail);
                    else
                        Assertion_1.UpdateTestResult(TestResult.Pass);

                    if (pd1 != null)
                        Assertion_2.UpdateTestResult(TestResult.Fail);
                    else
                        Assertion_2.UpdateTestResult(TestResult.Pass);
                }

                MapPDPacketandErrorDescToTestResult(Assertion_1, ErrLstAsrt1);
                MapPDPacketandErrorDescToTestResult(Assertion_2, ErrLstAsrt2);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// The lists come from the constructor and are only appended to here. ValidationResult is
        /// titled with the declared name of this check's enum value.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.CommonCheck_PD_UUT_Sent_Attention);
                ValidationResult = new PDTestResult(CommonValTypeEn.CommonCheck_PD_UUT_Sent_Attention.DeclaredName() + "", "");

                Assertion_1 = new PDTestResult("Validate attention request message initiated by DUT", "");
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD.9#1";
                Assertion_2 = new PDTestResult("Structured VDM message header check", "");
                Assertion_2.TestAssertionDesc = "COMMON.PROC.PD.9#2";
                BefBU_1F = new PD_Error_Element("");
                BefBU_1F.UpdateDescriptionID(CommonProcedure_PD_Error.AMSValidationfailure_BeforePC);
                InNonInterruptible_1E = new PD_Error_Element("");
                InNonInterruptible_1E.UpdateDescriptionID(CommonProcedure_PD_Error.AMSValidationFailure_NonInterruptible);

                pd2_Init = new PD_Error_Element("Attention PD2 Mode");
                pd2_Init.UpdateDescriptionID(CommonProcedure_PD_Error.PD_Fail_Vendor_Defined_disc_ID_Init);
                pd3_Init = new PD_Error_Element("Attention PD3 Mode");
                pd3_Init.UpdateDescriptionID(CommonProcedure_PD_Error.PD_Fail_Vendor_Defined_disc_ID_ResP);
                modalOpSup_Err = new PD_Error_Element("Modal Operation Check");
                modalOpSup_Err.UpdateDescriptionID(CommonProcedure_PD_Error.PD_Fail_Vendor_Defined_disc_ID_Done);
                sopCheck = new PD_Error_Element("SOP Check");
                sopCheck.UpdateDescriptionID(CommonProcedure_PD_Error.Fail_SVID_Discover_Mode);

                // These six elements decide Assertion_1 in UpdateCommonTestDesc.
                ErrLstAsrt1.Add(BefBU_1F);
                ErrLstAsrt1.Add(InNonInterruptible_1E);
                ErrLstAsrt1.Add(pd3_Init);
                ErrLstAsrt1.Add(pd2_Init);
                ErrLstAsrt1.Add(modalOpSup_Err);
                ErrLstAsrt1.Add(sopCheck);

                Err2A_CmdTy = new PD_Error_Element("VDM Command Type");
                Err2A_CmdTy.UpdateDescriptionID(CommonProcedure_PD_Error.IDHInitVDM_CmdType);
                Err2B_Cmd = new PD_Error_Element("VDM Command");
                Err2B_Cmd.UpdateDescriptionID(CommonProcedure_PD_Error.IDHInitVDM_Cmd);
                Err3_Cmd = new PD_Error_Element("VDM Attention message ignore");
                Err3_Cmd.UpdateDescriptionID(CommonProcedure_PD_Error.IDHInitVDM_Cmd);

                // These three elements decide Assertion_2.
                ErrLstAsrt2.Add(Err2A_CmdTy);
                ErrLstAsrt2.Add(Err2B_Cmd);
                ErrLstAsrt2.Add(Err3_Cmd);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Needs InitTestRes first, since ObjErrResults_EleLst, ValidationResult and both
        /// assertions are created there.
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                ObjErrResults_EleLst.AddCommChkElement(ErrLstAsrt2);
                ObjErrResults_EleLst.AddCommChkElement(ErrLstAsrt1);


                ValidationResult.AddTest(Assertion_1);
                ValidationResult.AddTest(Assertion_2);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
    }
}
