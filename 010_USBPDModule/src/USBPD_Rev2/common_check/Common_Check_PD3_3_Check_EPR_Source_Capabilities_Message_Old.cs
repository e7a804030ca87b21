/*
 * Checks each EPR Source Capabilities message that the device under test sent on port A against
 * values loaded from the VIF model. Validate first requires that such a message was captured, that
 * the PD mode allows the check, that the VIF value read into EPRModeSup is Supported, and that the
 * required VIF fields are present. It then walks the captured message list, pairs each message
 * with its AMS element, and runs three groups of checks on it: the first-PDO checks, the per-PDO
 * consistency checks against VIF, and the ordering and power checks. Findings collect in the
 * eleven PD_Error_Element fields, which InitTestRes must create before Validate runs.
 * UpdateCommonTestDesc then turns those findings into a pass or fail on Assertion1, and
 * AddTesttoMain publishes both. Most steps catch their own exceptions, mark the result Incomplete
 * and log the exception, so one failing step does not stop the step methods that Validate calls
 * after it.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    /// <summary>
    /// Derives from CommonCheck, which supplies m_ObjConfigHelper, m_ObjValHelper,
    /// TotalPacketsValidated, UpdateTestRes and MapPDPacketandErrorDescToTestResult; none of these
    /// are declared in this class, but the methods below read and write them.
    /// </summary>
    internal class Common_Check_PD3_3_Check_EPR_Source_Capabilities_Message_Old : CommonCheck
    {
        #region Variables
        /// <summary>
        /// Created in InitTestRes and filled with ErrLst by AddTesttoMain; it stays null until
        /// InitTestRes has run.
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        /// <summary>
        /// Overall outcome of the check; every step that cannot finish writes Incomplete and a
        /// reason here, so InitTestRes must build it before any other method runs.
        /// </summary>
        public override PDTestResult ValidationResult { get; set; }
        /// <summary>
        /// The single assertion whose pass or fail UpdateCommonTestDesc decides from the error
        /// elements.
        /// </summary>
        private PDTestResult Assertion1 = null;
        /// <summary>
        /// Each Err_ field pairs message indices with descriptions and is created in InitTestRes; a
        /// message index is what later makes Assertion1 fail, while a description alone does not.
        /// </summary>
        private PD_Error_Element Err_1 = null;
        /// <summary>
        /// Data-object count findings from Step2Validation and SubtractPpsPdo.
        /// </summary>
        private PD_Error_Element Err_2 = null;
        /// <summary>
        /// First-PDO findings from Step3A_3H, Step3I_3K, UpdateError and the empty-PDO-list case in
        /// Validate.
        /// </summary>
        private PD_Error_Element Err_3 = null;
        /// <summary>
        /// Findings for later fixed PDOs whose flag fields are not 0.
        /// </summary>
        private PD_Error_Element Err_4 = null;
        /// <summary>
        /// Findings on APDO fields that must be 0.
        /// </summary>
        private PD_Error_Element Err_5 = null;
        /// <summary>
        /// Power-rule and PDP findings from Step9_11_Validation.
        /// </summary>
        private PD_Error_Element Err_6 = null;
        /// <summary>
        /// VIF consistency findings from Step7Validation, plus every maximum-current finding from
        /// CheckMaxCurrent, including the one for the first PDO.
        /// </summary>
        private PD_Error_Element Err_7 = null;
        /// <summary>
        /// Ordering findings from Step9_11_Validation and CheckStep8.
        /// </summary>
        private PD_Error_Element Err_8 = null;
        /// <summary>
        /// Duplicate fixed-voltage findings.
        /// </summary>
        private PD_Error_Element Err_9 = null;
        /// <summary>
        /// Duplicate variable-range findings.
        /// </summary>
        private PD_Error_Element Err_10 = null;
        /// <summary>
        /// Duplicate battery-range findings.
        /// </summary>
        private PD_Error_Element Err_11 = null;
        /// <summary>
        /// Holds Err_1 to Err_11 in order once InitTestRes has run; UpdateCommonTestDesc scans it
        /// to decide the result.
        /// </summary>
        private List<PD_Error_Element> ErrLst = null;
        #endregion

        public Common_Check_PD3_3_Check_EPR_Source_Capabilities_Message_Old(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
            // Only the list is built here; the elements in it, ValidationResult and Assertion1
            // come from InitTestRes, which therefore has to be called before Validate.
            ErrLst = new List<PD_Error_Element>();
        }

        /// <summary>
        /// The parameters are not read by this override; it examines every EPR Source Capabilities
        /// message in the capture. Each gate that fails records Incomplete with a reason, except
        /// two that stop without writing anything: no captured message, and Step1Validation
        /// returning false.
        /// </summary>
        public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            try
            {
                // With no EPR Source Capabilities message from the device, nothing below runs and
                // ValidationResult keeps the state InitTestRes gave it.
                if (IsSequenceFound() == true)
                {
                    // In PD2UsingPD3Chip mode no message is examined; the check is reported
                    // Incomplete with the shared mode description.
                    if (m_ObjValHelper.m_SupportedPDModes_Details.SuppMode == SupportedPDMode.PD2UsingPD3Chip)
                    {
                        ValidationResult.UpdateTestResult(TestResult.Incomplete);
                        ValidationResult.UpdateTestDesc(PDValidationHelper.PDModeErrorDescription);
                    }
                    else
                    {
                        // The VIF port values are read once, here. CheckVIFRequirements requires
                        // all of them, and the nullable ones are passed unchanged to Step3A_3H and
                        // Step3I_3K.
                        Port_SRC_Power_Type? SrcPowTy = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_99);
                        VIFElementClass numSrcPDOs = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_80);
                        Status? UsbSusCleared = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_194);
                        Status? UncPow = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_191);
                        Status? UsbCommCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_192);
                        Status? UnchunkExtSup = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_190);
                        VIFElementClass pdp_Source = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_90);

                        // Returns false, without recording anything, unless the EPR mode support
                        // status in VIF is Supported.
                        bool m_BProceedNextValidation = Step1Validation();
                        if (m_BProceedNextValidation == true)
                        {
                            // Starts true so that CheckVIFRequirements only has to clear it; when
                            // nothing is missing, that method returns the value it was given.
                            bool m_BProceedFurtherVal = true;

                            m_BProceedFurtherVal = CheckVIFRequirements(SrcPowTy, numSrcPDOs, UsbSusCleared, UncPow,
                                 UsbCommCap, UnchunkExtSup, pdp_Source, m_BProceedFurtherVal);

                            if (m_BProceedFurtherVal == true)
                            {
                                List<KeyValuePair<int, PDModeDetails>> sprModesInd = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                                // The port A capture in the order it was recorded; the loop below
                                // indexes this same list again through TotalmsgList.
                                List<PDMessage> PDMessage_DPM_DUT = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;//Total list

                                // Holds the latest Discover Identity ACK seen so far in list
                                // order. An EPR Source Capabilities message captured before any
                                // such ACK is checked with null here, and CheckMaxCurrent then
                                // only writes an info line instead of comparing currents.
                                PDMessage msgVDM_SOP1_DUT = null;

                                // Never changes inside the loop. It is passed to Step3A_3H as that
                                // method's first-source-cap flag, so that method always takes its
                                // first branch when called from here.
                                bool Is3ACapOnly = true;

                                //For all the validation in other Test cases also uses the same message with out discover VDM,
                                //through this msg will be used
                                for (int i = 0; i < PDMessage_DPM_DUT.Count; i++)
                                {
                                    // Same element as PDMessage_DPM_DUT[i], because both names
                                    // refer to one list.
                                    var MsgUI = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i];
                                    //Check VDM messages
                                    if (MsgUI.msgType == MsgType.TYPEC_VDM &&
                                         MsgUI.vdmCmd == VDM_CMD.DISCOVER_IDENTITY &&
                                         MsgUI.vdmCmdType == VDM_CMD_Type.RES_ACK)
                                    {

                                        // A later ACK overwrites an earlier one, so each source
                                        // cap message is paired with the nearest ACK before it.
                                        msgVDM_SOP1_DUT = MsgUI;
                                    }
                                    /////Check EPR_SOURCE_CAPABILITIES message
                                    else if (MsgUI.msgType == MsgType.EPR_SOURCE_CAPABILITIES && MsgUI.IsTesterMsg == false)
                                    {
                                        // Counted before the AMS lookup, so the logged total also
                                        // includes messages that end as Incomplete or are skipped
                                        // below.
                                        TotalPacketsValidated++;
                                        // Finds the AMS that covers this message by its global
                                        // index. A message outside every AMS makes the whole check
                                        // Incomplete, but the loop still goes on to the next
                                        // message.
                                        var AMS = LibExtension.GetAMSForMsg(m_ObjConfigHelper.StrmServ.GetAMSList_PortA, MsgUI.ActualGlobalIndex);
                                        if (AMS != null)
                                        {
                                            // indx is the position of this message type within the
                                            // expected AMS elements, or -1 when the AMS expects no
                                            // such element.
                                            int indx; AMS.ExpAMS.GetObtIndex(MsgUI.msgType, out indx);
                                            if (indx != -1)
                                            {
                                                AMSElement eleSrcCap = AMS.ExpAMS.AmsElement[indx];
                                                // ObtainedPDMsgIndex points back into the same
                                                // capture list, so this may be a different message
                                                // from MsgUI.
                                                var msgDUTSrcCap = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eleSrcCap.ObtainedPDMsgIndex];

                                                // msgDUTSrcCap is passed by ref, so for a chunked
                                                // exchange this call may replace it based on the
                                                // chunk details. Only the message left after this
                                                // call is validated.
                                                m_ObjValHelper.ConsiderTheLastChunkMessage(eleSrcCap.ChunkDetails, ref msgDUTSrcCap);

                                                // Only the message the AMS element resolves to is
                                                // checked. Any other EPR Source Capabilities message
                                                // in that AMS, such as an earlier chunk, is counted
                                                // but skipped without an error.
                                                if (MsgUI.ActualGlobalIndex == msgDUTSrcCap.ActualGlobalIndex)
                                                {
                                                    // The steps below read from PdoList[1] onward, so a
                                                    // message with an empty list goes to the else branch
                                                    // instead.
                                                    if (MsgUI.PdoList.Count > 0)
                                                    {
                                                        //Step3:Validation
                                                        Step3A_3H(UsbSusCleared, UncPow, UsbCommCap, UnchunkExtSup, Is3ACapOnly, MsgUI);

                                                        //Step 3I - 3K: 
                                                        Step3I_3K(numSrcPDOs, MsgUI, msgVDM_SOP1_DUT);

                                                        // Read again for each message and handed to
                                                        // Step7Validation, which filters dummy entries out
                                                        // of it before comparing.
                                                        Dictionary<int, VIFComplexType> SourcePDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSourcePDO();

                                                        //Step 7-Validate PDO only for SPR
                                                        Step7Validation(SourcePDO, MsgUI, msgVDM_SOP1_DUT);

                                                        //Step 9: 
                                                        Step9_11_Validation(MsgUI);
                                                    }
                                                    else
                                                    {
                                                        // Reached only when PdoList is empty, so the count
                                                        // written into the text is always 0.
                                                        Err_3.AddMessageInd(MsgUI.ActualGlobalIndex);
                                                        Err_3.AddErrorDescription(string.Format("Mismatch in EPR Sourcecap PDO list {0}",
                                                             MsgUI.PdoList.Count));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The AMS exists but expects no EPR Source
                                                // Capabilities element; the test becomes Incomplete
                                                // and the loop moves on to the next message.
                                                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                                                ValidationResult.UpdateTestDesc(string.Format("{0}: EPR source cap element is missing for #{1}", TestCase.DeclaredName(), MsgUI.ActualGlobalIndex));
                                            }
                                        }
                                        else
                                        {
                                            ValidationResult.UpdateTestResult(TestResult.Incomplete);
                                            ValidationResult.UpdateTestDesc(string.Format("{0}: AMS is missing for #{1}", TestCase.DeclaredName(), MsgUI.ActualGlobalIndex));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Reached when CheckVIFRequirements returned false; by then that
                                // method has already recorded its own, more specific reason.
                                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                                ValidationResult.UpdateTestDesc("Few VIF fields is missing");
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception here ends the loop for all remaining messages; findings already
                // added to the Err_ elements stay in place.
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs on every exit path, so the packet count is logged even after an exception
                // or an early gate.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogOnly, string.Format("Validated: {0} packets", TotalPacketsValidated));
            }

        }

        #region STEP1

        private bool Step1Validation()
        {
            // False is the default, so a missing status, any status other than Supported, and an
            // exception all stop Validate.
            bool m_BProceedNextValidation = false;

            try
            {
                // A missing VIF value becomes Status.NA through the null-coalescing operator, so
                // it never matches Supported.
                Status EPRModeSup = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_48) ?? Status.NA;
                if (EPRModeSup == Status.Supported)
                {
                    //Proceed next
                    m_BProceedNextValidation = true;
                }
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return m_BProceedNextValidation;
        }
        #endregion
        #region STEP2

        /// <summary>
        /// Compares the number of data objects in a message with VIF. It picks the rule from a
        /// header field: a direct match against the VIF count, or a count that leaves out
        /// programmable PDOs.
        /// </summary>
        private void Step2Validation(VIFElementClass numSrcPDOs, PDMessage msgDUTSrcCap)
        {
            try
            {
                PD_Spec_Revision m_PdRevDetected = PD_Spec_Revision.Unknown;

                //Section 6.2.13: hdr.specRevision -- SpecRev2->PD2.0, SpecRev3->PD3.0, SpecRev4->PD3.1
                //When the local port is configured as a Sink, its port partner may be a PD2.0, PD3.0, or PD3.1 Source.
                //The Header's Specification Revision field will be one of “Revision 2.0,” “Revision 3.0,” and “Revision 3.1” 
                //only if Request messages coming from the local port as a Sink have that field set to the same value.
                PDOElement hdrRev = SelvaDex.UsbPDHelper.GetHeaderDetails(msgDUTSrcCap.Header, SOP_TYPE.SOP, MsgType.EPR_SOURCE_CAPABILITIES).GetPDOElement(PDOEnum.SeqChkNumber);

                // Starts as Rev2 and changes to Rev3_1 only when the header element read as
                // SeqChkNumber decodes to 2. Any other value, or a lookup that returns a different
                // element type, keeps Rev2.
                m_PdRevDetected = PD_Spec_Revision.Rev2;
                if (hdrRev.PdoType == PDOEnum.SeqChkNumber)
                {
                    if (hdrRev.DecValue == 2) m_PdRevDetected = PD_Spec_Revision.Rev3_1;
                }

                // Entry 0 of PdoList is not counted as a data object, so a list of 8 entries gives
                // 7.
                int iNumofDataObj_PD_Pkt = msgDUTSrcCap.PdoList.Count - 1;

                if (m_PdRevDetected == PD_Spec_Revision.Rev3_1)
                {
                    // In the Rev3_1 case the count must equal numSrcPDOs.SpecVal; for example, 7
                    // in the message against 6 in VIF adds one Err_2 entry with both numbers.
                    if (iNumofDataObj_PD_Pkt != numSrcPDOs.SpecVal)
                    {
                        Err_2.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_2.AddErrorDescription(string.Format("Data Object Field Obt:{0} and Exp:{1} in PD3 Mode", iNumofDataObj_PD_Pkt, numSrcPDOs.SpecVal));
                    }
                }
                else
                {
                    // Any other revision compares against the VIF source PDO count minus the PDOs
                    // that VIF marks as Programmable.
                    SubtractPpsPdo(msgDUTSrcCap, iNumofDataObj_PD_Pkt);
                }
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Counts the VIF source PDOs whose supply type is Programmable and expects the message to
        /// carry the rest. For example, 5 VIF PDOs with 2 programmable ones give an expected count
        /// of 3.
        /// </summary>
        private void SubtractPpsPdo(PDMessage msgDUTSrcCap, int iNumofDataObj_PD_Pkt)
        {
            try
            {
                // Reads the SourcePDOs property, while the other steps call GetSourcePDO().
                Dictionary<int, VIFComplexType> SourcePDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().SourcePDOs;
                int iNumOfPpsPdo = 0;

                if (SourcePDO != null)
                {
                    foreach (VIFComplexType sourcePDO in SourcePDO.Values)
                    {
                        PowerSupplyType? PowSupTy = sourcePDO.GetVifElement(USB_PD_Module_C2_Enums.VIFORSPEC_152);
                        if (PowSupTy.HasValue)
                        {
                            if (PowSupTy.Value == PowerSupplyType.Programmable)
                            {
                                iNumOfPpsPdo = iNumOfPpsPdo + 1;
                            }
                        }
                        else
                        {
                            // A VIF PDO without a supply type is not counted as programmable. It
                            // adds only a description to Err_2 and no message index, so by itself
                            // it does not fail Assertion1.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogOnly, "Common_Check_PD_16_Check_EPR_Source_Capabilities_Message -->> Step2Validation");
                            Err_2.AddErrorDescription("Supply type field is missing");
                        }
                    }
                }

                int VIF_SrcSize = SourcePDO.Count - iNumOfPpsPdo;

                // The count passed in already excludes entry 0, so both sides count PDOs only.
                if (iNumofDataObj_PD_Pkt != VIF_SrcSize)
                {
                    Err_2.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_2.AddErrorDescription(string.Format("Data Object Field Obt:{0} and Exp:{1} in PD2 Mode", iNumofDataObj_PD_Pkt, VIF_SrcSize));
                }
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion

        #region STEP3a to STEP3h
        ///<summary>
        /// Check First Source Cap PDO Definition
        /// </summary>
        private void Step3I_3K(VIFElementClass numSrcPDOs, PDMessage msgDUTSrcCap, PDMessage msgVDM_SOP1_DUT)
        {
            try
            {
                // Local and false, so CheckMaxCurrent chooses its rule from the VIF maximum
                // current and, when that is above 3, from the cable identity.
                bool Is3ACapOnly = false;
                ///No need to check for controller and local port
                ///No need to check for the header object position

                //Step 3i: Check Maximum Current
                PDOElement peakCurr = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.MaxCurrent);
                // The element requested as MaxCurrent is handled here as the peak current and
                // compared with the VIF peak-current capability. The element requested as
                // MaximumCurrent is the value passed to CheckMaxCurrent.
                double MaxCurrent = peakCurr.DecValue;

                PDOElement maxCurr = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.MaximumCurrent);
                double MaxHighCurrent = maxCurr.DecValue;
                Dictionary<int, VIFComplexType> SourcePDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSourcePDO();

                // Key 1 is the first VIF source PDO, matching PdoList[1] in the message;
                // TryGetValue leaves sourcePDO null when that key is absent.
                SourcePDO.TryGetValue(1, out var sourcePDO);

                if (sourcePDO != null)
                {
                    PeakCurrentCapability? PeakCurrCap = sourcePDO.GetVifElement(USB_PD_Module_C2_Enums.VIFORSPEC_151);
                    VIFElementClass vif_147 = sourcePDO.GetVifElement(USB_PD_Module_C2_Enums.VIFORSPEC_147);
                    // The PdoType comparisons confirm that each looked-up element is the requested
                    // field before its value is used. If any of the four conditions fails, the
                    // peak-current and maximum-current checks are both skipped and only a
                    // missing-value finding is recorded.
                    if (PeakCurrCap.HasValue && vif_147 != numSrcPDOs && peakCurr.PdoType == PDOEnum.MaxCurrent && maxCurr.PdoType == PDOEnum.MaximumCurrent)
                    {
                        //Step 3j:
                        //If (‘CON= scon ( 1b2 )’ or local port in UFP mode), then evaluate the following rule:
                        //[Bit19:10]Peak Current = Field set to a value based on VIF field13 as per Table 6.10 below:
                        ///1- 0mA
                        ///2- 550mA
                        ///0-325 mA
                        if ((int)PeakCurrCap.Value != MaxCurrent)
                        {
                            // Raised when the numeric value of the PeakCurrentCapability enum
                            // differs from the decoded peak-current field of the first PDO.
                            Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                            Err_3.AddErrorDescription("Mismatch in peak current");
                        }

                        //Step 3k: Check Maximum Current 
                        ///check 9  Type- C Current Capability
                        ///For Validating “Type-C Current Capability 
                        CheckMaxCurrent(maxCurr, msgDUTSrcCap, msgVDM_SOP1_DUT, 1, Is3ACapOnly, vif_147);
                    }
                    else
                    {
                        Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_3.AddErrorDescription("VIF value for Source PDO 1 Peak current is missing");
                    }
                }
                else
                {
                    Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_3.AddErrorDescription("VIF value for Source PDO is missing");
                }

                //If ‘VIF field VSAFE5V = 1’ then evaluate the following rule:
                //[Bit 9:0] Voltage = Field set to 100 in binary 50 mV units
                double Vsafe5V = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.MaxVoltage).DecValue;
                // Runs whether or not the VIF lookups above succeeded: the first PDO's voltage
                // must decode to exactly 5, and any other value adds an Err_3 entry.
                if (Vsafe5V != 5)
                {
                    Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_3.AddErrorDescription(string.Format("Voltage is not set to 5"));
                }
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Check First Source cap Header and PDO object definition
        /// </summary>
        private void Step3A_3H(Status? usbSusCleared, Status? unconsPow, Status? usbCommCap, Status? unchunkedExtSup, bool bIsFirstSourceCap_DUT, PDMessage msgDUTSrcCap)
        {
            // Every check here reads the first PDO at PdoList[1] and reports into Err_3, either
            // directly or through UpdateError. A failed PdoType comparison is reported in the same
            // way as a wrong value.
            try
            {
                #region Check the Supply Type  
                PDOElement _supplyType = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.PowerSupplyType);
                // Only confirms that the supply type field is present; Step7Validation compares
                // its value with VIF.
                if (_supplyType.PdoType != PDOEnum.PowerSupplyType)
                {
                    Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_3.AddErrorDescription("Supply Type field is missing");
                }
                #endregion
                #region Check the PR_SWAP Validation 
                //Step 3A - Check Source Cap Header PDO - Port Configuration that is PD Port Power Role
                //[Bit 26:27] PD Port Power Role
                int PR_Swap = 0;
                // PR_Swap is the expected Port Power Role bit. It is 0 for a PROVIDER or CONSUMER
                // device type; for any other device type it becomes 1 when all four VIF statuses
                // below are present.
                if (!(ModuleHelper.DUTType == USBPDDeviceType.PROVIDER || ModuleHelper.DUTType == USBPDDeviceType.CONSUMER))
                {
                    Status? Status_AMS = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_2);
                    Status? Status_COMINTROL_DUT = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_1);
                    Status? Status_COMRESP_DUT = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_111);
                    Status? Status_COMINTROL_TESTER = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_112);
                    // Only the presence of each status is tested, not whether it is Supported.
                    // When any is missing, the test becomes Incomplete and the expected bit stays
                    // 0, and the comparison below still runs.
                    if (!(Status_AMS.HasValue && Status_COMINTROL_DUT.HasValue && Status_COMRESP_DUT.HasValue && Status_COMINTROL_TESTER.HasValue))
                    {
                        ValidationResult.UpdateTestResult(TestResult.Incomplete);
                        ValidationResult.UpdateTestDesc("VIF values for PR_Swap fields is missing");
                    }
                    else
                    {
                        PR_Swap = 1;
                    }
                }
                PDOElement PDPortPPwrRole = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.PortPowerRole);
                // Example: a device type outside PROVIDER and CONSUMER with all four statuses
                // present expects 1, so a role bit of 0 is reported as Exp:1 and obtained:0.
                if (PDPortPPwrRole.PdoType != PDOEnum.PortPowerRole || PDPortPPwrRole.ParamValue != (uint)PR_Swap)
                {
                    Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_3.AddErrorDescription(string.Format("Mismatch in Port Power Role. Exp:{0} and obtained:{1}",
                        PR_Swap, PDPortPPwrRole.ParamValue));
                }
                #endregion
                #region Check the USB Suspend Supported bit

                //Validate the USB Suspend Supported in the source cap
                PDOElement _USBSusSup = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.USBSuspendSupported);
                // A set bit is never questioned. A cleared bit is reported only when usbSusCleared
                // is NotSupported or the element is not the USB Suspend Supported field.
                if (_USBSusSup.ParamValue == 0)
                {
                    if (usbSusCleared == Status.NotSupported || _USBSusSup.PdoType != PDOEnum.USBSuspendSupported)
                    {
                        Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_3.AddErrorDescription("USB Suspend Supported shall be set to 1b if VIF field USB_Suspend_May_Be_Cleared = NO ");
                    }
                }

                #endregion
                #region Check Unconstrainted Power

                //Validate the unconstrained power present in the source cap
                //If (‘ VIF field Unconstrained_Power = 1’){
                //    [Bit 24]Unconstrained Power = 1b;
                //} else if (‘VIF field Unconstrained_Power = 0’) {
                //    [Bit: 24]Unconstrained Power = 0b;
                //}

                PDOElement _UnConPow = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.IndicatesUnconstrainedPower);
                // Supported requires 1 and NotSupported requires 0. A null status would match
                // neither, leaving only the PdoType test, but CheckVIFRequirements has already
                // required a value before this runs.
                if ((unconsPow == Status.Supported && _UnConPow.ParamValue == 0) || (unconsPow == Status.NotSupported && _UnConPow.ParamValue == 1) ||
                    _UnConPow.PdoType != PDOEnum.IndicatesUnconstrainedPower)
                {
                    Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_3.AddErrorDescription("Mismatch in Unconstrained Power Field");
                }

                #endregion
                #region Check the USB Communication Capability

                //Check the USB communication capability bit - If set, indicates that the Source port has USB communications
                //capability.
                //If (‘VIF field USB_Comm_Cap = 1’){
                //    [Bit 22]USB Communications Capable = 1b
                //}else if (‘VIF field USB_Comm_Cap = 0’){
                //    [Bit: 22]USB Communications Capable = 0b
                //}
                PDOElement _CommCap = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.IndicatesUSBCommunicationsCapability);
                // Same two-way rule as for unconstrained power: Supported requires the bit set and
                // NotSupported requires it cleared.
                if ((usbCommCap == Status.Supported && _CommCap.ParamValue == 0) ||
                    (usbCommCap == Status.NotSupported && _CommCap.ParamValue == 1) ||
                    _CommCap.PdoType != PDOEnum.IndicatesUSBCommunicationsCapability)
                {
                    Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_3.AddErrorDescription("Mismatch in USB_Communications_Capable");
                }
                #endregion
                #region Check the Data Role Swap

                //Check DRP Bit (Data_Role_Swap)
                //If (‘VIF field PD_DRP = 1’){
                //    [Bit 21]Data Role Swap = 1b
                //}else if (‘VIF field PD_DRP = 0’){
                //    [Bit: 21]Data Role Swap = 0b
                //}
                PDOElement PD_DRP = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.DataRoleSwap);
                // A missing element is reported with the same text as a real value mismatch.
                if (PD_DRP.PdoType != PDOEnum.DataRoleSwap)
                {
                    Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_3.AddErrorDescription("Mismatch in Data_Role_Swap");
                }
                else
                {
                    // A Data Role Swap bit of 0 is not compared with VIF at all. A bit of 1 fails
                    // only when both values read into PD_DRD and PD_DRH are NotSupported, and
                    // makes the test Incomplete when either of them is missing.
                    if (PD_DRP.ParamValue == 1)
                    {
                        Status? PD_DRD = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_44);
                        Status? PD_DRH = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_45);
                        if (!(PD_DRD.HasValue && PD_DRH.HasValue))
                        {
                            ValidationResult.UpdateTestResult(TestResult.Incomplete);
                            ValidationResult.UpdateTestDesc("VIF value for DR_Swap fields are not updated properly");
                        }
                        else
                        {
                            if (PD_DRD == Status.NotSupported && PD_DRH == Status.NotSupported)
                            {
                                Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                                Err_3.AddErrorDescription("Mismatch in Data_Role_Swap");
                            }

                        }
                    }
                }
                #endregion
                #region Check the Unchunked Extended Messages

                //Check the Unchunked Extended Messages Supported
                int Unchunk_Sup = 1;
                // Starts at 1, so every status other than NotSupported expects the bit to be set.
                if (unchunkedExtSup == Status.NotSupported) Unchunk_Sup = 0;
                PDOElement Pdo_Unchunk_Ext_Sup = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.UnchunkedExtendedMessagesSupported);
                // Read from the message's own header and SOP type; every revision-dependent check
                // below and in Step9_11_Validation runs only when this decodes to 2.
                PDOElement SpecRev = SelvaDex.UsbPDHelper.GetHeaderDetails(msgDUTSrcCap.Header, msgDUTSrcCap.sopType, msgDUTSrcCap.msgType).GetPDOElement(PDOEnum.SeqChkNumber);

                string ErrDesc = "";
                // Both branches report a mismatch only when SpecRev decodes to 2 and differ only
                // in the description they record. Validate always passes true, so the first branch
                // is the one taken.
                if (bIsFirstSourceCap_DUT == true)
                {   // first sourcecap before device request

                    //[Bit:23][24] Unchunked Extended Messages Supported
                    //> If ‘Unchunked_Extended_Message_Supported = NO’
                    //then the Source shall set ‘Unchunked Extended Messages Supported’ to ‘0’.
                    //else if ‘Unchunked_Extended_Message_Supported = YES’,
                    //’Source shall set ‘Unchunked Extended Messages Supported’ to ‘1’.
                    //For Source devices 
                    //If ‘Unchunked Extended Messages Supported’ is set to ‘1b’, 
                    //then ‘EPR Mode Capable’ is field valid; otherwise it shall be 0b.
                    if (Pdo_Unchunk_Ext_Sup.ParamValue != (uint)Unchunk_Sup || Pdo_Unchunk_Ext_Sup.PdoType != PDOEnum.UnchunkedExtendedMessagesSupported)
                    {
                        if ((int)SpecRev.DecValue == 2)
                        {
                            ErrDesc = string.Format("Unchunked Extended Messages Supported before first response. VIF: {0} and Msg: {1}", Unchunk_Sup, Pdo_Unchunk_Ext_Sup.ParamValue);
                            UpdateError(msgDUTSrcCap, ErrDesc);
                        }
                    }
                }
                else
                {
                    if ((int)SpecRev.DecValue == 2)
                    {
                        if (Pdo_Unchunk_Ext_Sup.ParamValue != (uint)Unchunk_Sup || Pdo_Unchunk_Ext_Sup.PdoType != PDOEnum.UnchunkedExtendedMessagesSupported)
                        {
                            ErrDesc = "Mismatch in Unchunked Extended Messages Supported";
                            UpdateError(msgDUTSrcCap, ErrDesc);
                        }
                    }

                }

                //[Bit:28:29]Capability Mismatch = shall be set to 0b as recommended in USB Type - C specification version 1.2.
                PDOElement Capa_Mismatch = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.CapabilityMismatch);

                //[Bit:23] “EPR Mode Capable”
                //< If the Extended Message Supported VIF field ‘EPRMDO_Ext_Supported’ is set [then the Source shall report EPR
                //Mode Capable matching the state of the USB EPR Mode’s status.
                //”status = udfSrc’s status field value) 0” per Section 6.5”
                //==> EPR_SUPPORT_AS_SRC == EPR Mode Capable
                //Else
                //<Source shall report 0 in this field if the feature is not supported.
                //In this case, ‘EPR Capabilities’ Extended Message can only report 0 in the
                //‘EPR mode capable‘ field’
                //==>EPR_SUPPORT_AS_SRC == EPR Mode Capable
                PDOElement Pdo_EPRSup = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.EPRModeCapableStatus);
                Status? PD_EPRModeSup = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_48);

                // Capability Mismatch must be 0 under either revision. Only the revision-2 branch
                // also compares EPR Mode Capable with the numeric value of the Status read into
                // PD_EPRModeSup.
                if ((int)SpecRev.DecValue == 2)
                {
                    if (Capa_Mismatch.ParamValue != 0 || Capa_Mismatch.PdoType != PDOEnum.CapabilityMismatch)
                    {
                        Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_3.AddErrorDescription("Reserved bits are not set to 0");
                    }

                    // A null PD_EPRModeSup makes the first part true, so UpdateError records a
                    // mismatch whatever the bit holds.
                    if (!(PD_EPRModeSup.HasValue && Pdo_EPRSup.ParamValue == (uint)PD_EPRModeSup.Value) || Pdo_EPRSup.PdoType != PDOEnum.EPRModeCapableStatus)
                    {
                        ErrDesc = "[Bit:23] Mismatch in EPR Mode Capable and VIF field EPR_Supported_as_Src value in PD3 mode";
                        UpdateError(msgDUTSrcCap, ErrDesc);
                    }
                }
                else
                {
                    if (Capa_Mismatch.ParamValue != 0 || Capa_Mismatch.PdoType != PDOEnum.CapabilityMismatch)
                    {
                        Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_3.AddErrorDescription("Reserved bits are not set to 0");
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion

        #region STEP7
        /// <summary>
        /// Step7 Validation-Validate PDO only for SPR and EPR
        /// </summary>
        private void Step7Validation(Dictionary<int, VIFComplexType> VIFSRCPDO, PDMessage EPRSourceCap, PDMessage msgVDM_SOP1_DUT)
        {
            try
            {
                // All VIF lookups below use the dictionary returned by RemoveDummyPDOFromVIFData,
                // while the null test that follows is made on the VIFSRCPDO argument.
                Dictionary<int, VIFComplexType> VIFSrcPDOs = null;
                //  Remove empty SrcPdo in len 16_f
                VIFSrcPDOs = m_ObjValHelper.RemoveDummyPDOFromVIFData(VIFSRCPDO);

                if (VIFSRCPDO != null)
                {
                    // Keeps only entries whose MaxVoltage and MaximumCurrent both decode to
                    // non-zero, so zero-filled PDOs drop out before the count comparison.
                    List<PDOData> PDOlist = EPRSourceCap.PdoList.FindAll(x => x.GetPDOElement(PDOEnum.MaxVoltage).DecValue != 0 && x.GetPDOElement(PDOEnum.MaximumCurrent).DecValue != 0);
                    // The first entry of the filtered list is not paired with a VIF PDO. With 4
                    // cleaned VIF PDOs the list must hold 5 entries, and entry i is then compared
                    // with VIF key i for i from 1 to 4.
                    if (PDOlist.Count - 1 == VIFSrcPDOs.Count)
                    {
                        for (int i = 1; i < PDOlist.Count; i++)
                        {
                            bool Is3ACapOnly = false;
                            // The raw field value is cast to PowerSupplyType, so the supply types
                            // are compared by the enum's numeric values.
                            PowerSupplyType? MsgPwSupTy = (PowerSupplyType)PDOlist[i].GetPDOElement(PDOEnum.PowerSupplyType).ParamValue;
                            //VIF_Src_PDO_Supply_Type will only contain elements for the available PDOs
                            PowerSupplyType? PwSupTy = VIFSrcPDOs[i].GetVifElement(USB_PD_Module_C2_Enums.VIFORSPEC_152);
                            // A comparison between nullables: a VIF PDO without a supply type
                            // differs from any message value, so it is reported and every per-type
                            // check is skipped for that PDO.
                            if (PwSupTy != MsgPwSupTy)
                            {
                                Err_7.AddErrorDescription(string.Format("Mismatch in Supply Type. PD Message: {0} and VIF: {1}", MsgPwSupTy?.DeclaredName(), PwSupTy?.DeclaredName()));
                                Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                            }
                            else
                            {
                                // A fixed PDO needs its voltage and peak current to equal VIF
                                // exactly; its maximum current is checked further down through
                                // CheckMaxCurrent.
                                if (MsgPwSupTy == PowerSupplyType.FixedSupply)
                                {
                                    PDOElement maxv = PDOlist[i].GetPDOElement(PDOEnum.MaxVoltage);
                                    PDOElement peakcurr = PDOlist[i].GetPDOElement(PDOEnum.MaxCurrent);
                                    VIFElementClass vifFixedVoltage = VIFSrcPDOs[i].GetVifElement(USB_PD_Module_C2_Enums.VIFORSPEC_153);
                                    if (maxv.DecValue != vifFixedVoltage.DecodedVal)
                                    {
                                        Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                        Err_7.AddErrorDescription(string.Format("Bit{0}{1}: Expected val: {2} , Obtained val:{3}", maxv.BitIndexRange, maxv.PdoType.DeclaredName(), vifFixedVoltage.DecodedVal, maxv.DecValue));
                                    }

                                    PeakCurrentCapability? peakcurrcap = VIFSrcPDOs[i].GetVifElement(USB_PD_Module_C2_Enums.VIFORSPEC_151);
                                    // The nullable peak capability is cast to double. A missing
                                    // VIF value throws here, and the catch then marks the step
                                    // Incomplete, adds Step7:Incomplete for this message and
                                    // abandons the remaining PDOs.
                                    if (peakcurr.DecValue != (double)peakcurrcap)
                                    {
                                        Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                        Err_7.AddErrorDescription(string.Format("Bit{0}{1}: Expected val: {2} , Obtained val:{3}", maxv.BitIndexRange, peakcurr.PdoType.DeclaredName(), (double)peakcurrcap, peakcurr.DecValue));
                                    }
                                }
                                else if (MsgPwSupTy == PowerSupplyType.VariableSupply || MsgPwSupTy == PowerSupplyType.BatterySupply)
                                {
                                    //MinV
                                    PDOElement MinV = PDOlist[i].GetPDOElement(PDOEnum.MinimumVoltage);
                                    // Variable and battery PDOs are compared on their minimum and
                                    // maximum voltage only in this branch; battery PDOs get no
                                    // current check in this method.
                                    PDOElement MaxV = PDOlist[i].GetPDOElement(PDOEnum.MaximumVoltage);
                                    VIFElementClass vifMinVoltage = VIFSrcPDOs[i].GetVifElement(USB_PD_Module_C2_Enums.VIFORSPEC_150);
                                    if (MinV.DecValue != vifMinVoltage.DecodedVal)
                                    {
                                        Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                        Err_7.AddErrorDescription(string.Format("Bit{0}{1}: Expected val: {2} , Obtained val:{3}", MinV.BitIndexRange, MinV.PdoType.DeclaredName(), vifMinVoltage.DecodedVal, MinV.DecValue));
                                    }

                                    //MaxV
                                    VIFElementClass vifMaxVoltage = VIFSrcPDOs[i].GetVifElement(USB_PD_Module_C2_Enums.VIFORSPEC_149);
                                    if (MaxV.DecValue != vifMaxVoltage.DecodedVal)
                                    {
                                        Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                        Err_7.AddErrorDescription(string.Format("Bit{0}{1}: Expected val: {2} , Obtained val:{3}", MaxV.BitIndexRange, MaxV.PdoType.DeclaredName(), vifMaxVoltage.DecodedVal, MaxV.DecValue));
                                    }
                                }
                                else if (MsgPwSupTy == PowerSupplyType.Programmable)
                                {
                                    //Programmable Supply Type
                                    ProgrammablePowerSupplyType? PpSupply = VIFSrcPDOs[i].GetVifElement(USB_PD_Module_C2_Enums.VIFORSPEC_136);
                                    VIFElementClass vifMaxVoltage = VIFSrcPDOs[i].GetVifElement(USB_PD_Module_C2_Enums.VIFORSPEC_149);
                                    VIFElementClass vifMinVoltage = VIFSrcPDOs[i].GetVifElement(USB_PD_Module_C2_Enums.VIFORSPEC_150);
                                    VIFElementClass vifMaxCurrent = VIFSrcPDOs[i].GetVifElement(USB_PD_Module_C2_Enums.VIFORSPEC_147);
                                    PDOElement minV = PDOlist[i].GetPDOElement(PDOEnum.MinimumVoltage);
                                    PDOElement MaxV = PDOlist[i].GetPDOElement(PDOEnum.MaximumVoltage);
                                    PDOElement maxI = PDOlist[i].GetPDOElement(PDOEnum.MaximumCurrent);
                                    PDOElement Capability = PDOlist[i].GetPDOElement(PDOEnum.Capability);
                                    // The Capability field must equal the numeric value of the VIF
                                    // APDO type, so a mismatch between the two programmable kinds
                                    // is reported on the first check.
                                    if (PpSupply == ProgrammablePowerSupplyType.APDO)
                                    {
                                        if (Capability.DecValue != (uint)PpSupply)
                                        {
                                            Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                            Err_7.AddErrorDescription(string.Format("Bit{0}{1}: Expected val: {2} , Obtained val:{3}", Capability.BitIndexRange, Capability.PdoType.DeclaredName(), (uint)PpSupply, Capability.DecValue));
                                        }

                                        if (minV.DecValue != vifMinVoltage.DecodedVal)
                                        {
                                            Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                            Err_7.AddErrorDescription(string.Format("Bit{0}{1}: Expected val: {2} , Obtained val:{3}", minV.BitIndexRange, minV.PdoType.DeclaredName(), vifMinVoltage.DecodedVal, minV.DecValue));
                                        }

                                        if (MaxV.DecValue != vifMaxVoltage.DecodedVal)
                                        {
                                            Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                            Err_7.AddErrorDescription(string.Format("Bit{0}{1}: Expected val: {2} , Obtained val:{3}", MaxV.BitIndexRange, MaxV.PdoType.DeclaredName(), vifMaxVoltage.DecodedVal, MaxV.DecValue));
                                        }

                                        // APDO current follows the same cable-dependent rule as
                                        // fixed and variable PDOs, using the VIF maximum current
                                        // of this PDO.
                                        CheckMaxCurrent(maxI, EPRSourceCap, msgVDM_SOP1_DUT, i, Is3ACapOnly, vifMaxCurrent);
                                    }

                                    else if (PpSupply == ProgrammablePowerSupplyType.AVS)
                                    {
                                        if (Capability.DecValue != (uint)PpSupply)
                                        {
                                            Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                            Err_7.AddErrorDescription(string.Format("Bit{0}{1}: Expected val: {2} , Obtained val:{3}", Capability.BitIndexRange, Capability.PdoType.DeclaredName(), (uint)PpSupply, Capability.DecValue));
                                        }

                                        if (minV.DecValue != vifMinVoltage.DecodedVal)
                                        {
                                            Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                            Err_7.AddErrorDescription(string.Format("Bit{0}{1}: Expected val: {2} , Obtained val:{3}", minV.BitIndexRange, minV.PdoType.DeclaredName(), vifMinVoltage.DecodedVal, minV.DecValue));
                                        }

                                        if (MaxV.DecValue != vifMaxVoltage.DecodedVal)
                                        {
                                            Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                            Err_7.AddErrorDescription(string.Format("Bit{0}{1}: Expected val: {2} , Obtained val:{3}", MaxV.BitIndexRange, MaxV.PdoType.DeclaredName(), vifMaxVoltage.DecodedVal, MaxV.DecValue));
                                        }

                                        // For AVS, the PDP field of the PDO is compared with a
                                        // single port-level VIF value, the same one Validate reads
                                        // into pdp_Source, rather than with a value from this VIF
                                        // PDO.
                                        VIFElementClass sourceavspdo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_90);
                                        PDOElement pwrdatobj = PDOlist[i].GetPDOElement(PDOEnum.PPS_PDP);
                                        if (pwrdatobj.DecValue != (double)sourceavspdo.DecodedVal)
                                        {
                                            Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                            Err_7.AddErrorDescription(string.Format("Bit{0}{1}: Expected val: {2} , Obtained val:{3}", pwrdatobj.BitIndexRange, pwrdatobj.PdoType.DeclaredName(), sourceavspdo.DecodedVal, pwrdatobj.DecValue));
                                        }
                                    }
                                    else
                                    {
                                        // Any programmable PDO whose VIF APDO type is neither APDO
                                        // nor AVS, including one with no type at all, is reported
                                        // here.
                                        Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                        Err_7.AddErrorDescription("Src_PDO_APDO_Type VIF Field is missing");
                                    }
                                }

                                // Only fixed and variable PDOs get this check. Battery PDOs get
                                // none, and APDOs have already been through CheckMaxCurrent above.
                                if (MsgPwSupTy == PowerSupplyType.FixedSupply || MsgPwSupTy == PowerSupplyType.VariableSupply)
                                {
                                    PDOElement pk = PDOlist[i].GetPDOElement(PDOEnum.MaximumCurrent);
                                    VIFElementClass max = VIFSrcPDOs[i].GetVifElement(USB_PD_Module_C2_Enums.VIFORSPEC_147);
                                    CheckMaxCurrent(pk, EPRSourceCap, msgVDM_SOP1_DUT, i, Is3ACapOnly, max);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A count mismatch skips every per-PDO comparison for this message and
                        // records a single Err_7 entry.
                        Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                        Err_7.AddErrorDescription("Consistency Check fail");
                    }
                }
                else
                {
                    ValidationResult.UpdateTestResult(TestResult.Incomplete);
                    ValidationResult.UpdateTestDesc("VIF value for Source PDO is missing", -1, true);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other catches, this one also records the message on Err_7, so an
                // exception here fails Assertion1 as well as marking Incomplete.
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                Err_7.AddErrorDescription("Step7:Incomplete");
                Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
            }

        }

        /// <summary>
        /// Common method to validate the Current capacity
        /// For SPR, FixedIMax
        /// For SPR, VariableIMax
        /// </summary>
        private bool CheckMaxCurrent(PDOElement pktMaxCurr, PDMessage EPRSourceCap, PDMessage msgVDM_SOP1_DUT, int j, bool Is3ACapOnly, VIFElementClass MaxCurr)
        {
            // Compares the PDO's maximum current with the VIF value MaxCurr. When VIF asks for
            // more than 3, the PDO must match it only if the cable identity shows ConnectorType 2;
            // otherwise the PDO must show exactly 3. Example: VIF 5 with ConnectorType 2 expects
            // 5; VIF 5 with any other connector type expects 3; VIF 3 expects 3 whatever the cable
            // is. The incoming Is3ACapOnly never changes which branch runs. All findings go to
            // Err_7, including those for the first PDO.
            try
            {
                // Without a Discover Identity ACK captured before this message, no comparison is
                // made; only an info line is logged.
                if (msgVDM_SOP1_DUT != null)
                {
                    // The cable identity is consulted only above 3, and IsCableEmarked replaces
                    // the incoming flag.
                    if (MaxCurr.DecodedVal > 3)
                    {
                        Is3ACapOnly = IsCableEmarked(msgVDM_SOP1_DUT, Is3ACapOnly);
                    }

                    //implemented like this, when cable is not emarked or no response for DISCOVER VDM
                    if (MaxCurr.DecodedVal <= 3 || Is3ACapOnly == false)
                    {
                        if (MaxCurr.DecodedVal != pktMaxCurr.DecValue)
                        {
                            Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                            Err_7.AddErrorDescription(string.Format("Bit{0}{1}: Expected Val: {2} , Obtained Val:{3}", pktMaxCurr.BitIndexRange, pktMaxCurr.PdoType.DeclaredName(), MaxCurr.DecodedVal, pktMaxCurr.DecValue));
                        }
                    }
                    else
                    {
                        if (pktMaxCurr.DecValue != 3)
                        {
                            Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                            Err_7.AddErrorDescription(string.Format("Bit{0}{1}: Expected val:3 , Obtained val:{2}", pktMaxCurr.BitIndexRange, pktMaxCurr.PdoType.DeclaredName(), pktMaxCurr.DecValue));
                        }
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "DUT failed to initiate VDM SOP' message");
                }
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returns the flag as set by IsCableEmarked when VIF is above 3, or otherwise the
            // value the caller passed in.
            return Is3ACapOnly;
        }
        #endregion

        /// <summary>
        /// Checks that a range does not go below the last range of the same PDO type already stored
        /// in Temp. It compares minimum voltages, or maximum voltages when IsMaxVlt is true.
        /// Example: a stored variable minimum of 9 followed by a new one of 5 reports that the
        /// variable minimum voltage is not in increasing order; an equal value passes. With Temp
        /// empty nothing is compared. The range is returned unchanged either way, and the caller
        /// decides whether to store it.
        /// </summary>
        private PDOVoltageRange CheckStep8(PDMessage msgDUTSrcCap, PDOVoltageRange VltRange, List<PDOVoltageRange> Temp, string ErrDesc, bool IsMaxVlt)
        {
            try
            {
                if (Temp.Count > 0)
                {
                    double LastPdoMaxV = Temp.Last().MinVoltage;
                    double MinPdoMaxV = VltRange.MinVoltage;
                    if (IsMaxVlt)
                    {
                        LastPdoMaxV = Temp.Last().MaxVoltage;
                        MinPdoMaxV = VltRange.MaxVoltage;
                    }

                    // Uses the last stored entry, not the smallest one, so only adjacent ranges of
                    // the same type are compared.
                    if (LastPdoMaxV > MinPdoMaxV)
                    {
                        Err_8.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_8.AddErrorDescription(ErrDesc + " is not in Increasing order");
                    }
                }
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return VltRange;
        }


        private void Step9_11_Validation(PDMessage msgDUTSrcCap)
        {
            // Walks every PDO after entry 0. Along the way it checks order and duplicates per
            // supply type, checks that flag fields are 0 on later fixed PDOs, works out each PDO's
            // power for Validate_PDP, and finally runs the power rules on the whole message.
            try
            {
                // Only tested for null below; Validate_PDP receives the message, the computed
                // power and the voltage, not this value.
                VIFElementClass EPR_Cap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIFORSPEC_90);
                //PDP_Source is in watt

                List<double> PdVoltList = new List<double>();
                List<PDOVoltageRange> VariablePdoTyPdoVoltRange = new List<PDOVoltageRange>();
                List<PDOVoltageRange> BatteryPdoTyPdoVoltRange = new List<PDOVoltageRange>();
                List<PDOVoltageRange> PPSPdoTyPdoVoltRange = new List<PDOVoltageRange>();
                // -1 means no power has been computed yet. The value is reset after each PDO, so a
                // PDO whose type matches none of the branches reports that PDP could not be
                // validated.
                double PDPwrFactMax = -1;
                double PktDecValMaxVolt = -1;
                // True only until the first fixed PDO has been handled; each later fixed PDO must
                // have the flag fields carried by the first PDO set to 0.
                bool Is5VPdo = true;
                // Once a fixed PDO of 0 V is found, this stays true for the rest of the message,
                // so Validate_PDP is skipped for that PDO and for every PDO after it.
                bool bIsZerosBCSupplyType = false;
                TestCaseHelper.PDTestResult Step6PdRslt;


                for (int i = 1; i < msgDUTSrcCap.PdoList.Count; i++)
                {
                    // DecValue is cast to the enum here, while Step7Validation casts ParamValue.
                    PowerSupplyType pdoTy = (PowerSupplyType)msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.PowerSupplyType).DecValue;
                    double pktDecValMinVolt = msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.MinimumVoltage).DecValue;
                    double pktDecValMaxV = msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.MaximumVoltage).DecValue;
                    // Minimum and maximum voltages are read for every PDO, fixed ones included,
                    // but only the variable, battery and programmable branches use this range.
                    PDOVoltageRange PdoVoltRange = new PDOVoltageRange(pktDecValMinVolt, pktDecValMaxV);
                    List<PDOVoltageRange> Temp = null;
                    string ErrDesc = "";
                    bool IsMaxVoltage = false;

                    if (pdoTy == PowerSupplyType.FixedSupply)
                    {
                        double pktDecValMaxVoltage = msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.MaxVoltage).DecValue;
                        double rndMaxCurr = ModuleHelper.RoundOff5digits(msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.MaximumCurrent).DecValue);

                        PktDecValMaxVolt = pktDecValMaxVoltage;
                        // Example: a fixed PDO of 20 and 3 gives a product of 60; the current is
                        // rounded to five digits before multiplying.
                        PDPwrFactMax = PktDecValMaxVolt * rndMaxCurr; //A*v --> power in W

                        if (pktDecValMaxVoltage != 0)
                        {
                            if (PdVoltList.Count > 0)
                            {
                                //62    Check. 'PDV1 GTT (Global Test Tool) PDO Order 'validation detects 
                                //PD_Fixed_Supply_V (PowerDataObject|FixedSupply|MaxVoltage) CAP_1 2.812500000000V
                                //is immediately followed by CAP_2 0.000000000000V instead of being followed by a PDO with an equal or larger 'PD_Fixed_Supply_V'
                                if (PdVoltList.Last() > pktDecValMaxVoltage)
                                {
                                    // Compared with the last fixed voltage stored, not with the
                                    // previous PDO. With 5 and 15 stored, a 9 is reported and then
                                    // stored, so a following 12 passes the order check.
                                    Err_8.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                                    Err_8.AddErrorDescription("Fixed Supply voltage is not in Increasing order");
                                }

                            }
                            if (PdVoltList.Contains(pktDecValMaxVoltage))
                            {
                                // A repeated voltage is reported and not stored again. For
                                // example, 9 after 9 is not out of order, because 9 is not greater
                                // than 9, but it is reported here as a duplicate.
                                Err_9.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                                Err_9.AddErrorDescription("Two Fixed PDO's has same voltage");
                            }
                            else PdVoltList.Add(pktDecValMaxVoltage);
                        }
                        else
                        {
                            bIsZerosBCSupplyType = true;
                        }
                        if (!Is5VPdo)
                        {
                            #region check zero for other pdo types
                            // Each CheckPDOElement call expects the named field of this PDO to be
                            // 0 and reports to Err_4, with i + 1 passed as the position argument.
                            m_ObjValHelper.CheckPDOElement(Err_4, PDOEnum.PortPowerRole, 0, msgDUTSrcCap, i + 1);
                            m_ObjValHelper.CheckPDOElement(Err_4, PDOEnum.USBSuspendSupported, 0, msgDUTSrcCap, i + 1);
                            m_ObjValHelper.CheckPDOElement(Err_4, PDOEnum.IndicatesUnconstrainedPower, 0, msgDUTSrcCap, i + 1);
                            m_ObjValHelper.CheckPDOElement(Err_4, PDOEnum.IndicatesUSBCommunicationsCapability, 0, msgDUTSrcCap, i + 1);
                            m_ObjValHelper.CheckPDOElement(Err_4, PDOEnum.DataRoleSwap, 0, msgDUTSrcCap, i + 1);

                            //If EPRSourceCap response
                            PDOElement SpecRev_Response = SelvaDex.UsbPDHelper.GetHeaderDetails(msgDUTSrcCap.Header, msgDUTSrcCap.sopType, msgDUTSrcCap.msgType).GetPDOElement(PDOEnum.SeqChkNumber);
                            // The unchunked bit is required to be 0 only when the header field
                            // decodes to 2, the same condition Step3A_3H uses.
                            if ((int)SpecRev_Response.DecValue == 2)
                            {
                                m_ObjValHelper.CheckPDOElement(Err_4, PDOEnum.UnchunkedExtendedMessagesSupported, 0, msgDUTSrcCap, i + 1);
                            }
                            m_ObjValHelper.CheckPDOElement(Err_4, PDOEnum.CapabilityMismatch, 0, msgDUTSrcCap, i + 1);
                            #endregion
                        }
                        // Cleared after the first fixed PDO, whose flag fields Step3A_3H has
                        // already compared with VIF.
                        Is5VPdo = false;
                    }
                    else if (pdoTy == PowerSupplyType.VariableSupply)
                    {
                        Temp = VariablePdoTyPdoVoltRange;
                        ErrDesc = "Variable Minimum voltage";
                        IsMaxVoltage = false;
                        PktDecValMaxVolt = pktDecValMaxV;
                        double rndMaxCurr = ModuleHelper.RoundOff5digits(msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.MaximumCurrent).DecValue);
                        PDPwrFactMax = pktDecValMaxV * rndMaxCurr;
                        // CheckStep8 returns the range it was given, so this assignment leaves
                        // PdoVoltRange as it was.
                        PdoVoltRange = CheckStep8(msgDUTSrcCap, PdoVoltRange, Temp, ErrDesc, IsMaxVoltage);
                        // Duplicates are found with List.Contains, so what counts as the same
                        // range depends on how PDOVoltageRange defines equality; a range that
                        // breaks the order is still stored.
                        if (VariablePdoTyPdoVoltRange.Contains(PdoVoltRange))
                        {
                            Err_10.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                            Err_10.AddErrorDescription("Two Variable PDO's has same voltage");
                        }
                        else VariablePdoTyPdoVoltRange.Add(PdoVoltRange);
                    }
                    else if (pdoTy == PowerSupplyType.BatterySupply)
                    {
                        Temp = BatteryPdoTyPdoVoltRange;
                        ErrDesc = "Battery Minimum voltage";
                        IsMaxVoltage = false;
                        PktDecValMaxVolt = pktDecValMaxV;
                        PdoVoltRange = CheckStep8(msgDUTSrcCap, PdoVoltRange, Temp, ErrDesc, IsMaxVoltage);
                        // Battery PDOs carry a power value directly, so the Power field is used
                        // instead of a voltage times current product.
                        PDPwrFactMax = msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.Power).DecValue;

                        if (BatteryPdoTyPdoVoltRange.Contains(PdoVoltRange))
                        {
                            Err_11.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                            Err_11.AddErrorDescription("Two Battery PDO's has same voltage");
                        }
                        else BatteryPdoTyPdoVoltRange.Add(PdoVoltRange);
                    }
                    else if (pdoTy == PowerSupplyType.Programmable)
                    {
                        // Capability chooses between the APDO rule and the other programmable
                        // rule; every programmable range is stored without a duplicate check.
                        ProgrammablePowerSupplyType PpTy = (ProgrammablePowerSupplyType)msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.Capability).DecValue;
                        Temp = PPSPdoTyPdoVoltRange;
                        ErrDesc = "APDO Maximum voltage";
                        IsMaxVoltage = true;
                        PdoVoltRange = CheckStep8(msgDUTSrcCap, PdoVoltRange, Temp, ErrDesc, IsMaxVoltage);
                        PPSPdoTyPdoVoltRange.Add(PdoVoltRange);

                        if (PpTy == ProgrammablePowerSupplyType.APDO)
                        {
                            PktDecValMaxVolt = pktDecValMaxV;

                            // GetPDO_prog converts the decoded maximum voltage before the power
                            // product is formed.
                            PktDecValMaxVolt = SourceTestsRev3.GetPDO_prog(PktDecValMaxVolt);
                            double rndMaxCurr = ModuleHelper.RoundOff5digits(msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.MaximumCurrent).DecValue);
                            PDPwrFactMax = PktDecValMaxVolt * rndMaxCurr;

                            // These three calls report to Err_5 rather than Err_4, so APDO field
                            // problems are counted separately from fixed-PDO ones.
                            m_ObjValHelper.CheckPDOElement(Err_5, PDOEnum.MaxCurrent, 0, msgDUTSrcCap, i + 1, "", "26");
                            m_ObjValHelper.CheckPDOElement(Err_5, PDOEnum.CapabilityMismatch, 0, msgDUTSrcCap, i + 1, "", "16");
                            m_ObjValHelper.CheckPDOElement(Err_5, PDOEnum.CapabilityMismatch, 0, msgDUTSrcCap, i + 1, "", "7");
                        }
                        else
                        {
                            // Other programmable PDOs take PPS_PDP as their power and keep the
                            // PktDecValMaxVolt left over from the PDO before them.
                            PDPwrFactMax = msgDUTSrcCap.PdoList[i].GetPDOElement(PDOEnum.PPS_PDP).DecValue;
                        }

                    }
                    // Tested once per PDO, so a missing VIF value adds one Err_6 entry for each
                    // PDO in the message.
                    if (EPR_Cap == null)
                    {
                        Err_6.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_6.AddErrorDescription("VIF field PD_Power_As_Source is missing");
                    }
                    else if (PDPwrFactMax != -1)
                    {
                        if (!bIsZerosBCSupplyType)
                            m_ObjValHelper.Validate_PDP(msgDUTSrcCap, Err_6, PDPwrFactMax, PktDecValMaxVolt, pdoTy);
                    }
                    else
                    {
                        Err_6.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_6.AddErrorDescription("Couldn't validate PDP power as source");
                    }
                    PDPwrFactMax = -1;
                }

                //Power_Rule
                Step6PdRslt = new TestCaseHelper.PDTestResult();
                // Runs once for the whole message on a new PDTestResult. Its description is always
                // copied into Err_6, but a message index is added only on Fail, so a description
                // that does not come with a failure does not fail Assertion1.
                m_ObjValHelper.objHelper.Power_Rules(Step6PdRslt, msgDUTSrcCap, true);
                Err_6.AddErrorDescription(Step6PdRslt.TestDesc == null ? "" : Step6PdRslt.TestDesc);
                if (Step6PdRslt.TestResult == TestResult.Fail) Err_6.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private bool IsSequenceFound()
        {
            bool bSequenceFound = false;
            try
            {
                // Only messages the tester did not send count; the first match is enough.
                PDMessage msgEPRSrcCap = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => !x.IsTesterMsg && x.msgType == MsgType.EPR_SOURCE_CAPABILITIES);
                if (msgEPRSrcCap != null)
                {
                    bSequenceFound = true;
                    // Sets the UpdateTestRes flag inherited from CommonCheck, and only when a
                    // message is found.
                    UpdateTestRes = true;
                }
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bSequenceFound;
        }

        /// <summary>
        /// Clears the proceed flag when the VIF file is not loaded or when any of the seven values
        /// is missing, recording the reason on ValidationResult; otherwise it returns the incoming
        /// flag unchanged. An exception leaves the flag as it was passed in.
        /// </summary>
        private bool CheckVIFRequirements(Port_SRC_Power_Type? srcPowTy, VIFElementClass numSrcPDOs, Status? usbSusCleared, Status? unconsPow, Status? usbCommCap, Status? unchunkedExtSup, VIFElementClass pdp_Source, bool bProceedValidation)
        {
            try
            {
                if (!ModuleHelper.IsVIFLoaded)
                {
                    ValidationResult.UpdateTestResult(TestResult.Incomplete);
                    ValidationResult.UpdateTestDesc("VIF file is not loaded");
                    bProceedValidation = false;
                }
                else if (!(srcPowTy.HasValue && numSrcPDOs != null && usbSusCleared.HasValue && unconsPow.HasValue && usbCommCap.HasValue && unchunkedExtSup.HasValue) || pdp_Source == null)
                {
                    ValidationResult.UpdateTestResult(TestResult.Incomplete);
                    ValidationResult.UpdateTestDesc("VIF value for few fields is missing");
                    bProceedValidation = false;
                }
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bProceedValidation;
        }

        /// <summary>
        /// Add Logic: Check the cable support both discover identity and discover SVID,if not proceed with SPR PDOs for current capailibilty
        /// </summary>
        /// <param name="msgVDM_SOP1_DUT"></param>
        /// <param name="is3ACapOnly"></param>
        /// <returns></returns>
        private bool IsCableEmarked(PDMessage msgVDM_SOP1_DUT, bool is3ACapOnly)
        {
            //EMKi msg should be verified only for the current >3A.               
            //In this case, ‘Only 3 A is supported’ it will not contain the Connector Type vdo.
            is3ACapOnly = true;
            // The incoming is3ACapOnly has already been overwritten with true, so the result
            // depends only on the message. It is false only for an ACK whose PdoList[4] holds a
            // ConnectorType field equal to 2. A shorter list throws, and the catch in
            // CheckMaxCurrent then marks the result Incomplete.
            if (msgVDM_SOP1_DUT != null)
            {
                if (msgVDM_SOP1_DUT.vdmCmdType == VDM_CMD_Type.RES_ACK)
                {
                    PDOElement ConnectorTypeDecVal = msgVDM_SOP1_DUT.PdoList[4].GetPDOElement(PDOEnum.ConnectorType);
                    if (ConnectorTypeDecVal.ParamValue == 2)
                    {
                        is3ACapOnly = false;
                    }
                }
            }
            return is3ACapOnly;
        }

        /// <summary>
        /// Records one Err_3 finding, index and description together, for the Step3A_3H checks that
        /// are routed through this method.
        /// </summary>
        private void UpdateError(PDMessage msgDUTSrcCap, string ErrDesc)
        {
            try
            {
                Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                Err_3.AddErrorDescription(ErrDesc);
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #region Common methods
        /// <summary>
        /// Must run before Validate. It builds ValidationResult, Assertion1 and the eleven error
        /// elements that every step writes into, and appends the elements to ErrLst from Err_1 to
        /// Err_11. ErrLst itself comes from the constructor and is appended to here, not replaced.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.ChecckEpr_Source_Capabilities_Message);
                ValidationResult = new PDTestResult(CommonValTypeEn.ChecckEpr_Source_Capabilities_Message_Old.DeclaredName(), "");

                // Assertion1 is the only assertion this check adds to ValidationResult.
                Assertion1 = new PDTestResult("EPR_Source Capabilities messages fields check", "");
                Assertion1.TestAssertionDesc = "COMMON.CHECK.PD3.3#1";

                Err_1 = new PD_Error_Element("EPR_Support_as_Src");
                Err_1.UpdateDescriptionID(CommonCheck_PD_Error.Checkepr_source_capabilities_message_96);
                Err_2 = new PD_Error_Element("Data Object Field");
                Err_2.UpdateDescriptionID(CommonCheck_PD_Error.Checkepr_source_capabilities_message_28);
                Err_3 = new PD_Error_Element("First PDO");
                Err_3.UpdateDescriptionID(CommonCheck_PD_Error.Checkepr_source_capabilities_message_29);
                Err_4 = new PD_Error_Element("Fixed PDO");
                Err_4.UpdateDescriptionID(CommonCheck_PD_Error.Checkepr_source_capabilities_message_30);
                Err_5 = new PD_Error_Element("PPS Validation");
                Err_5.UpdateDescriptionID(CommonCheck_PD_Error.Checkepr_source_capabilities_message_31);
                Err_6 = new PD_Error_Element("Power Rules");
                Err_6.UpdateDescriptionID(CommonCheck_PD_Error.Checkepr_source_capabilities_message_32);
                Err_7 = new PD_Error_Element("PDO Consistency");
                Err_7.UpdateDescriptionID(CommonCheck_PD_Error.Checkepr_source_capabilities_message_33);
                Err_8 = new PD_Error_Element("PDO Sequence");
                Err_8.UpdateDescriptionID(CommonCheck_PD_Error.Checkepr_source_capabilities_message_34);
                Err_9 = new PD_Error_Element("Fixed PDO Voltage");
                Err_9.UpdateDescriptionID(CommonCheck_PD_Error.Checkepr_source_capabilities_message_35);
                Err_10 = new PD_Error_Element("Variable PDO Voltage");
                Err_10.UpdateDescriptionID(CommonCheck_PD_Error.Checkepr_source_capabilities_message_36);
                Err_11 = new PD_Error_Element("Battery PDO Voltage");
                Err_11.UpdateDescriptionID(CommonCheck_PD_Error.Checkepr_source_capabilities_message_37);

                ErrLst.Add(Err_1);
                ErrLst.Add(Err_2);
                ErrLst.Add(Err_3);
                ErrLst.Add(Err_4);
                ErrLst.Add(Err_5);
                ErrLst.Add(Err_6);
                ErrLst.Add(Err_7);
                ErrLst.Add(Err_8);
                ErrLst.Add(Err_9);
                ErrLst.Add(Err_10);
                ErrLst.Add(Err_11);
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }

        public override void UpdateCommonTestDesc()
        {
            // An element counts as failing only when it holds at least one message index.
            // Descriptions added without an index, such as the missing supply type text from
            // SubtractPpsPdo, leave Assertion1 passing.
            PD_Error_Element err = this.ErrLst.Find(x => x.MsgInd.Count > 0);
            if (err == null)
            {
                this.Assertion1.UpdateTestResult(TestResult.Pass);

            }
            else
            {
                this.Assertion1.UpdateTestResult(TestResult.Fail);

            }
            // Copies the collected message indices and descriptions from every element into
            // Assertion1, whatever result was set above.
            this.MapPDPacketandErrorDescToTestResult(this.Assertion1, this.ErrLst);

        }

        public override void AddTesttoMain()
        {
            try
            {
                // Both objects come from InitTestRes, so this needs that method to have run; any
                // failure marks the check Incomplete instead of throwing.
                ObjErrResults_EleLst.AddCommChkElement(ErrLst);
                ValidationResult.AddTest(Assertion1);

            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        #endregion

    }
}
