/*
 * Checks a captured USB PD trace for DR_Swap requests sent by the unit under test and judges each
 * one against the unit's VIF DR_Swap capability fields. InitTestRes creates the assertion and four
 * error elements. Validate fills the error elements with message indexes, UpdateCommonTestDesc
 * turns them into a pass or fail for the single assertion, and AddTesttoMain registers them with
 * the result lists. The fields stay null until InitTestRes runs, so it has to be called first.
 * Each method catches and logs its own exceptions, so none reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;

namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    class COMMON_PROC_PD_12_UUT_Sent_DR_Swap : CommonProcedure
    {
        #region Objects

        /// <summary>
        /// The only assertion; UpdateCommonTestDesc decides its pass or fail from the four error
        /// elements below.
        /// </summary>
        private PDTestResult Assertion_1 = null;
        /// <summary>
        /// Handed to BeforePDCandInterruptibleCheck. Validate also records index 0 here when a mode
        /// has no message sequence range.
        /// </summary>
        private PD_Error_Element BefBU = null;
        /// <summary>
        /// Handed to BeforePDCandInterruptibleCheck together with BefBU; its description ID names
        /// the start-after-max-minus-margin check.
        /// </summary>
        private PD_Error_Element InNonInterruptible = null;
        /// <summary>
        /// Receives the index of each DR_Swap sent while the unit's data role is DFP and the VIF
        /// DR_Swap_To_UFP field is No.
        /// </summary>
        private PD_Error_Element drs_DFP_Check = null;
        /// <summary>
        /// Receives the index of each DR_Swap sent while the unit's data role is UFP and the VIF
        /// DR_Swap_To_DFP field is No.
        /// </summary>
        private PD_Error_Element drs_UFP_Check = null;

        #endregion Objects

        #region Constructor

        public COMMON_PROC_PD_12_UUT_Sent_DR_Swap(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) :
            base(objConfigHelper, objValHelper)
        {

        }

        #endregion Constructor

        #region Override_Members

        public override TestCaseHelper.Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        public override TestCaseHelper.PDTestResult ValidationResult { get; set; }

        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {

                bool bMsgFound = false;
                m_ObjValHelper.IsSpecificMsgFound(ref bMsgFound, MsgType.Data_Msg, false, VDM_CMD.DR_Swap, VDM_CMD_Type.Initiator_VDM, MsgTypeSec.SOP);
                // The found flag goes to UpdateTestRes, so a trace with no DR_Swap on SOP leaves
                // every error element empty.
                UpdateTestRes = bMsgFound;
                if (bMsgFound)
                {
                    bool bProceed = false;
                    Status? drs_DFP = null;
                    Status? drs_UFP = null;
                    // On return, drs_DFP and drs_UFP hold the VIF swap capabilities, and bProceed
                    // is true only when both have a value.
                    VIFFieldsCheck(ref bProceed, ref drs_DFP, ref drs_UFP);
                    if (bProceed)
                    {
                        // Each entry is one supported PD mode, and its position is the mode index
                        // used to find that mode's range of atomic message sequences.
                        List<KeyValuePair<int, PDModeDetails>> DictPortA = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                        List<AtomicMessageSequence> AMSLst = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                        List<PDMessage> totalmsglist = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                        int AMSStIndex = -1;
                        int AMSSpIndex = -1;

                        for (int iModeIndex = 0; iModeIndex < DictPortA.Count; iModeIndex++)
                        {
                            // An out value below zero means this mode has no sequence range, which
                            // sends control to the else branch.
                            m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(iModeIndex, out AMSStIndex, out AMSSpIndex, AMSLst);

                            if (AMSStIndex >= 0 && AMSSpIndex >= 0)
                            {
                                // Walks the mode's range, searching for the next DRSND sequence
                                // from m onward, and leaves the range at the first search that
                                // finds none.
                                for (int m = AMSStIndex; m <= AMSSpIndex; m++)
                                {
                                    GetDesiredAMS_Param objSearchPar = new GetDesiredAMS_Param(m, AMSSpIndex, NorveVo.AMS_validation.AMSName.DRSND, 0);
                                    AtomicMessageSequence objExpAMS = m_ObjValHelper.GetDesiredAMS(objSearchPar);

                                    if (objExpAMS == null)
                                        break;

                                    //Get the respective message sequence for before bus and interruptible checks
                                    m = m_ObjValHelper.BeforePDCandInterruptibleCheck(AMSLst, iModeIndex, objExpAMS, BefBU, InNonInterruptible, AMSStIndex, DictPortA[iModeIndex].Value);

                                    // The first element of the matched sequence is the DR_Swap
                                    // itself, and its obtained index points into the total message
                                    // list.
                                    int msg_ind = objExpAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                    PDMessage objTestedPDPacket = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msg_ind);
                                    if (objTestedPDPacket != null)
                                    {
                                        // Example: a DR_Swap sent while the unit was UFP asks to
                                        // become DFP, so with DRSToDFP = No its index goes to
                                        // drs_UFP_Check. Any value other than No records nothing.
                                        if ((objTestedPDPacket.msgDataRole == PD_PORT_Type.UFP) && drs_DFP == Status.No)
                                        {
                                            drs_UFP_Check.AddMessageInd(objExpAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                        }

                                        // Mirror case: a DR_Swap sent as DFP while DRSToUFP is No
                                        // goes to drs_DFP_Check.
                                        if ((objTestedPDPacket.msgDataRole == PD_PORT_Type.DFP) && drs_UFP == Status.No)
                                        {
                                            drs_DFP_Check.AddMessageInd(objExpAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                        }
                                    }
                                    else
                                    {
                                        // A matched sequence whose index yields no packet fails
                                        // the overall validation result directly, without touching
                                        // any error element.
                                        ValidationResult.UpdateTestResult(TestResult.Fail);
                                        ValidationResult.UpdateTestDesc("DUT DR_Swap is missing");
                                    }
                                }
                            }
                            else
                            {
                                // Recording index 0 makes BefBU non-empty, so a mode without a
                                // sequence range fails the assertion.
                                BefBU.AddMessageInd(0);
                                BefBU.AddErrorDescription("Message sequence is missing");
                            }
                        }
                    }
                    else
                    {
                        // VIFFieldsCheck has already recorded Fail and its own description here.
                        // Units other than Vendor_3 additionally get an NA result and description.
                        if (ModuleHelper.DUTType != USBPDDeviceType.Vendor_3)
                        {
                            ValidationResult.UpdateTestResult(TestResult.NA);
                            ValidationResult.UpdateTestDesc("DR_Swap_To_UFP_Supported/DR_Swap_To_DFP_Supported field is missing", -1, true);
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
        /// Units other than Vendor_3 read both fields from the CTS component model of
        /// GetVIFNewModel_P1. Vendor_3 units get Optional for both, so no No-based error can arise
        /// for them. A VIF that is not loaded, or a field without a value, marks the validation
        /// result Fail and leaves bProceed false.
        /// </summary>
        private void VIFFieldsCheck(ref bool bProceed, ref Status? drs_DFP, ref Status? drs_UFP)
        {
            try
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    if (ModuleHelper.DUTType != USBPDDeviceType.Vendor_3)
                    {
                        drs_DFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DRSToDFP);
                        drs_UFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DRSToUFP);
                    }
                    else
                    {
                        drs_DFP = Status.Optional;
                        drs_UFP = Status.Optional;
                    }
                    if (drs_DFP.HasValue && drs_UFP.HasValue)
                    {
                        bProceed = true;
                    }
                    else
                    {
                        ValidationResult.UpdateTestResult(TestResult.Fail);
                        ValidationResult.UpdateTestDesc("VIF field for DR_Swap_To_DFP_Supported/DR_Swap_To_UFP_Supported is missing");
                    }
                }
                else
                {
                    ValidationResult.UpdateTestResult(TestResult.Fail);
                    ValidationResult.UpdateTestDesc(PDValidationHelper.m_VIF_Missing_Error_Desc);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Has to run after Validate has filled the error elements. Every element is mapped onto
        /// Assertion_1 whether the assertion passed or failed.
        /// </summary>
        public override void UpdateCommonTestDesc()
        {

            try
            {
                // Pass requires every error element to be empty; any recorded message index fails
                // the assertion, and the mapping calls below attach the per-message details.
                if (BefBU.MsgInd.Count == 0 &&
                    InNonInterruptible.MsgInd.Count == 0 &&
                    drs_DFP_Check.MsgInd.Count == 0 &&
                    drs_UFP_Check.MsgInd.Count == 0
                    )
                {
                    Assertion_1.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    Assertion_1.UpdateTestResult(TestResult.Fail);
                }

                MapPDPacketandErrorDescToTestResult(Assertion_1, BefBU);
                MapPDPacketandErrorDescToTestResult(Assertion_1, InNonInterruptible);
                MapPDPacketandErrorDescToTestResult(Assertion_1, drs_DFP_Check);
                MapPDPacketandErrorDescToTestResult(Assertion_1, drs_UFP_Check);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Builds new result holders and error elements on every call, so the fields no longer
        /// point to indexes or verdicts from an earlier run.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.COMMON_PROC_PD_12_UUT_Sent_DR_Swap);
                ValidationResult = new PDTestResult(CommonValTypeEn.COMMON_PROC_PD_12_UUT_Sent_DR_Swap.DeclaredName() ?? "");

                Assertion_1 = new PDTestResult("Validate DR_Swap message initiated by DUT");
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD.12#1";

                BefBU = new PD_Error_Element("");
                BefBU.UpdateDescriptionID(CommonProcedure_PD_Error.BFR_BULS_PD_BUS_ST_CHK);

                InNonInterruptible = new PD_Error_Element("");
                InNonInterruptible.UpdateDescriptionID(CommonProcedure_PD_Error.STRT_AFTR_START_MAX_MINUS_MARGIN_CHK);

                // The two texts name the role and the VIF field that forbids the swap, matching
                // the two conditions in Validate.
                drs_DFP_Check = new PD_Error_Element($"{OriginType.module.DeclaredName()} is a DFP and the VIF field {USB_PD_Module_C2_Enums.DRSToUFP.DeclaredName()} is No");
                drs_DFP_Check.UpdateDescriptionID(CommonProcedure_PD_Error.DRS_DFP);

                drs_UFP_Check = new PD_Error_Element($"{OriginType.module.DeclaredName()} is a UFP and the VIF field {USB_PD_Module_C2_Enums.DRSToDFP.DeclaredName()} is No");
                drs_UFP_Check.UpdateDescriptionID(CommonProcedure_PD_Error.DRS_UFP);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Registers the four error elements with the common element list and places Assertion_1
        /// under ValidationResult. If InitTestRes has not run, the resulting exception is only
        /// logged.
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                ObjErrResults_EleLst.AddCommChkElement(drs_UFP_Check);
                ObjErrResults_EleLst.AddCommChkElement(drs_DFP_Check);
                ObjErrResults_EleLst.AddCommChkElement(InNonInterruptible);
                ObjErrResults_EleLst.AddCommChkElement(BefBU);
                ValidationResult.AddTest(Assertion_1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion Override_Members
    }
}
