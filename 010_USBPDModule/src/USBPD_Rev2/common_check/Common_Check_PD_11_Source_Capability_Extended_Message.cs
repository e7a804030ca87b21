/*
 * Checks the fields of a Source Capabilities Extended message captured on port A against the
 * values that the loaded VIF declares, as one common check in the USB PD validation flow.
 * InitTestRes must run first. It creates the result objects and the twelve error elements and adds
 * them to ErrLst. Validate then goes through each tester-initiated AMS_03 sequence, takes the
 * message that the sequence's second expected element matched, and records that message's global
 * index on each error element whose field check fails. UpdateCommonTestDesc turns the shared error
 * list into Pass or Fail on the single assertion, and AddTesttoMain hands the list and assertion
 * to MapPDPacketandErrorDescToTestResult before attaching the assertion to ValidationResult.
 * GetSourceRatedPDP supplies the expected SPR PDP when the VIF marks EPR support as source.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    /// <summary>
    /// Holds the state of one check run between calls: InitTestRes fills the fields, and the other
    /// overrides read them and add to them.
    /// </summary>
    internal class Common_Check_PD_11_Source_Capability_Extended_Message : CommonCheck
    {
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

        /// <summary>
        /// Validate writes only Incomplete or Fail states here, for an unloaded VIF, missing VIF
        /// values or too few PDO entries; the field-level outcome arrives through assertion1 when
        /// AddTesttoMain adds it.
        /// </summary>
        public override PDTestResult ValidationResult { get; set; }
        /// <summary>
        /// The one assertion of this check; it stays null until InitTestRes runs, so
        /// UpdateCommonTestDesc and AddTesttoMain depend on that call having happened.
        /// </summary>
        PDTestResult assertion1 = null;

        /// <summary>
        /// Filled by InitTestRes and read by UpdateCommonTestDesc and AddTesttoMain; an element
        /// counts as failed once its MsgInd list has any entry.
        /// </summary>
        List<PD_Error_Element> ErrLst = null;
        /// <summary>
        /// Each Err_ element collects the global indices of messages that failed one field check,
        /// plus optional descriptions; all stay null until InitTestRes, so Validate relies on that
        /// call having run, otherwise the exception goes to its catch block and is logged.
        /// </summary>
        PD_Error_Element Err_1A = null;
        PD_Error_Element Err_1B = null;
        PD_Error_Element Err_1C = null;
        PD_Error_Element Err_1D = null;
        PD_Error_Element Err_1E = null;
        PD_Error_Element Err_1F = null;
        PD_Error_Element Err_1G = null;
        PD_Error_Element Err_1H_1 = null;
        PD_Error_Element Err_1I_1 = null;
        PD_Error_Element Err_1H_2 = null;
        PD_Error_Element Err_1I_2 = null;
        PD_Error_Element Err_1J_1 = null;
        public Common_Check_PD_11_Source_Capability_Extended_Message(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
            // Only the list is created here; its elements are added in InitTestRes.
            ErrLst = new List<PD_Error_Element>();
        }

        /// <summary>
        /// Results build up on the error elements rather than being returned, and a second matching
        /// AMS_03 sequence adds further indices to the same elements.
        /// </summary>
        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {
                // With no known device type on port 1 the method ends without touching any result.
                if (((ModuleHelper.DUTType_P1 != USBPDDeviceType.USBPDDevice_None) && (ModuleHelper.DUTType_P1 != USBPDDeviceType.USBPDDevice_Unknown)))
                {
                    // An unloaded VIF leaves the check Incomplete, because every expected value
                    // below comes from it.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        this.ValidationResult.UpdateTestResult(TestResult.Incomplete);
                        this.ValidationResult.UpdateTestDesc("VIF file is not loaded", -1);
                    }
                    else
                    {
                        //Port A Validation
                        VIFElementClass ElmBat = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_Power_As_Source);

                        // ElmBat holds the VIF's PD_Power_As_Source element, used later for the
                        // SPR and EPR PDP comparisons; the two battery counts are compared with
                        // the battery fields. All three must be present or the check is marked
                        // Incomplete.
                        VIFElementClass numFixedBat = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Num_Fixed_Batteries);
                        VIFElementClass numSwappableSlots = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Num_Swappable_Battery_Slots);
                        if (ElmBat != null && numFixedBat != null && numSwappableSlots != null)
                        {
                            // Only the AMS list of port A is scanned.
                            List<AtomicMessageSequence> amslist = this.m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                            for (int j = 0; j < amslist.Count; j++)
                            {
                                AtomicMessageSequence ams2 = amslist[j];
                                // Matches every AMS_03 sequence the tester started; BIsTesterInit
                                // is read through .Value, so it must hold a value.
                                if ((((ams2.m_AMSName == AMSName.AMS_03)
                                    && ams2.BIsTesterInit.Value)))
                                {
                                    // Sets the base-class flag once a matching sequence is found,
                                    // even when its message is skipped later.
                                    UpdateTestRes = true;
                                    // The second element of the expected sequence points at the
                                    // captured message; -1 means no message was matched to it, and
                                    // the sequence is skipped.
                                    int indexOfMsg = ams2.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    if (indexOfMsg != -1)
                                    {
                                        // The index addresses the full message list of port A's
                                        // streamer, not the AMS list.
                                        PDMessage ActualRxPDMsg_PortA = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[indexOfMsg];
                                        if (ActualRxPDMsg_PortA != null)
                                        {
                                            // A message of any other type at that position is
                                            // skipped, and no error is recorded.
                                            if (ActualRxPDMsg_PortA.msgType == MsgType.SourceCapabilitiesExtended)
                                            {
                                                PDOData pdoObj = null;
                                                // The fields are read from the second entry of
                                                // PdoList. With fewer than two entries pdoObj stays
                                                // null and the else branch fails the test. Example:
                                                // a list with one entry gives Count 1, and since 1 <
                                                // 2 no entry is read.
                                                if (!(ActualRxPDMsg_PortA.PdoList.Count < 2))
                                                {
                                                    pdoObj = ActualRxPDMsg_PortA.PdoList[1];
                                                }
                                                if (pdoObj != null)
                                                {
                                                    // Each check below reads a named element and then a
                                                    // named sub-element. Several checks also compare the
                                                    // returned PdoType with the requested one, so a
                                                    // returned element of another type counts as a
                                                    // failure.
                                                    PDOElement elm1 = pdoObj.GetPDOElement(PDOEnum.Voltage_Regulation, "");
                                                    PDOElement elm1_1 = elm1.GetPDOSub_Element(PDOEnum.Load_Step, "");
                                                    // Load Step values above 1 fail. Example: 2 fails,
                                                    // while 0 or 1 passes if the type matches.
                                                    if (((elm1_1.ParamValue > 1) || (elm1_1.PdoType != PDOEnum.Load_Step)))
                                                    {
                                                        Err_1A.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                    }

                                                    PDOElement elm2 = elm1.GetPDOSub_Element(PDOEnum.Reserved, "");
                                                    // Reserved bits must read zero; any non-zero value
                                                    // flags Err_1B.
                                                    if (((elm2.ParamValue != 0) || (elm2.ParamValue == UInt32.MaxValue)))
                                                    {
                                                        Err_1B.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                    }


                                                    PDOElement elm11 = pdoObj.GetPDOElement(PDOEnum.VT_Regulation, "");
                                                    // The same zero rule applies to this reserved
                                                    // sub-field, recorded on Err_1C.
                                                    PDOElement elm11_1 = elm11.GetPDOSub_Element(PDOEnum.Reserved, "");
                                                    if (((elm11_1.ParamValue != 0) || (elm11_1.ParamValue == UInt32.MaxValue)))
                                                    {
                                                        Err_1C.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                    }


                                                    PDOElement elm12 = pdoObj.GetPDOElement(PDOEnum.VT_Compliance, "");
                                                    // The same zero rule again, recorded on Err_1D.
                                                    PDOElement elm12_1 = elm12.GetPDOSub_Element(PDOEnum.Reserved, "");
                                                    if (((elm12_1.ParamValue != 0) || (elm12_1.ParamValue == UInt32.MaxValue)))
                                                    {
                                                        Err_1D.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                    }

                                                    PDOElement elm3 = pdoObj.GetPDOElement(PDOEnum.Touch_Temp, "");

                                                    // Touch_Temp values above 2 fail; 0 through 2 pass
                                                    // if the type matches.
                                                    if (((elm3.ParamValue > 2) || (elm3.PdoType != PDOEnum.Touch_Temp)))
                                                    {
                                                        Err_1E.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                    }

                                                    PDOElement elm4 = pdoObj.GetPDOElement(PDOEnum.Source_Ip, "");
                                                    PDOElement elm4_1 = elm4.GetPDOSub_Element(PDOEnum.ExtendedPowerRange_EPR_Mode_Capable, "");
                                                    PDOElement elm4_2 = elm4.GetPDOSub_Element(PDOEnum.Source_Sink_Direct_Swap, "");
                                                    // Both Source Input sub-fields must be present by
                                                    // type; otherwise a missing-field description is
                                                    // added.
                                                    if ((elm4_1.PdoType != PDOEnum.ExtendedPowerRange_EPR_Mode_Capable) ||
                                                        (elm4_2.PdoType != PDOEnum.Source_Sink_Direct_Swap))
                                                    {
                                                        Err_1F.AddErrorDescription("Source inputs fields is missing");
                                                        Err_1F.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                    }

                                                    // The combination of bit 0 equal to zero and a
                                                    // non-zero bit 1 also fails, and the description
                                                    // carries both values. Example: bit 0 = 0 with bit 1
                                                    // = 1 fails, while bit 0 = 1 with bit 1 = 1 passes.
                                                    // This check and the previous one can both add the
                                                    // same message index.
                                                    if (elm4_1.ParamValue == 0 && elm4_2.ParamValue != 0)
                                                    {
                                                        Err_1F.AddErrorDescription($"Bit 0: {elm4_1.ParamValue} and " + $"Bit 1: {elm4_2.ParamValue} ");
                                                        Err_1F.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                    }

                                                    PDOElement elm4_3 = elm4.GetPDOSub_Element(PDOEnum.Reserved, "");
                                                    // The reserved part of Source Input must be zero and
                                                    // of type Reserved.
                                                    if (elm4_3.ParamValue != 0 || elm4_3.PdoType != PDOEnum.Reserved)
                                                    {
                                                        Err_1G.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                    }


                                                    PDOElement elm5_Fold = pdoObj.GetPDOElement(PDOEnum.Battery_Information, "");
                                                    PDOElement elm5 = elm5_Fold.GetPDOSub_Element(PDOEnum.Maximum_Voltage_Battery, "");
                                                    // The sub-field must be at most 4, equal the VIF's
                                                    // Num_Fixed_Batteries SpecVal, and both the element
                                                    // and sub-element types must match. Example: VIF
                                                    // value 2 with field 2 passes; field 3 fails even
                                                    // though it is within range.
                                                    if (!(elm5.ParamValue <= 4)
                                                        || (elm5.ParamValue != numFixedBat.SpecVal)
                                                        || elm5.PdoType != (PDOEnum.Maximum_Voltage_Battery)
                                                        || (elm5_Fold.PdoType != PDOEnum.Battery_Information))
                                                    {
                                                        Err_1H_1.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                    }

                                                    PDOElement elm6 = elm5_Fold.GetPDOSub_Element(PDOEnum.Minimum_Voltage, "");
                                                    // The same rule against Num_Swappable_Battery_Slots,
                                                    // except that the parent type is not checked again
                                                    // here.
                                                    if (!(elm6.ParamValue <= 4)
                                                        || (elm6.ParamValue != numSwappableSlots.SpecVal)
                                                        || (elm6.PdoType != PDOEnum.Minimum_Voltage))
                                                    {
                                                        Err_1H_2.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                    }
                                                    // A missing VIF entry falls back to Status_Ignore.
                                                    // That status matches neither branch below, so it
                                                    // ends in the missing-bit error.
                                                    Status? epr_support_as_src = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Support_as_Src) ?? Status.Status_Ignore;
                                                    PDOElement elm7_Fold = pdoObj.GetPDOElement(PDOEnum.Source_PDP_Rating, "");
                                                    PDOElement elm7 = elm7_Fold.GetPDOSub_Element(PDOEnum.Source_PDP_Rating, "");
                                                    // There are three cases. EPR support Pass compares
                                                    // the field with the largest rated value from
                                                    // GetSourceRatedPDP. NA compares it with
                                                    // PD_Power_As_Source rounded as below. Any other
                                                    // status, or a parent element of another type, is
                                                    // reported as missing.
                                                    if (epr_support_as_src == Status.Status_Pass && elm7_Fold.PdoType == PDOEnum.Source_PDP_Rating)
                                                    {
                                                        var maxPDO = GetSourceRatedPDP();
                                                        if (elm7.ParamValue != maxPDO || elm7.PdoType != PDOEnum.Source_PDP_Rating)
                                                        {
                                                            Err_1I_1.AddErrorDescription($"EPR_Support_As_Src is set and SPR_Source_PDP field is set to {elm7.ParamValue} Expected: {maxPDO}");
                                                            Err_1I_1.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                        }
                                                    }
                                                    else if (epr_support_as_src == Status.Status_NA && elm7_Fold.PdoType == PDOEnum.Source_PDP_Rating)
                                                    {
                                                        // The fractional part of PD_Power_As_Source decides
                                                        // the expected value: up to 0.5 it is truncated, and
                                                        // above 0.5 RoundUp_Custom supplies it. Example:
                                                        // 45.3 gives floor 45 and a remainder of about 0.3,
                                                        // so the field must be 45; for 45.7 the remainder
                                                        // 0.7 sends the comparison to RoundUp_Custom(45.7,
                                                        // 3, 500).
                                                        double sprOffer = Math.Floor(ElmBat.DecodedVal);
                                                        double remainvalue = (ElmBat.DecodedVal - sprOffer);
                                                        if (((remainvalue <= 0.5) && (elm7.ParamValue != sprOffer)) || ((remainvalue > 0.5) && (elm7.ParamValue != m_ObjValHelper.RoundUp_Custom(ElmBat.DecodedVal, 3, 500)))
                                                            || elm7.PdoType != PDOEnum.Source_PDP_Rating)
                                                        {
                                                            Err_1I_1.AddErrorDescription($"EPR_Support_As_Src is not set and SPR_Source_PDP field is not in consistent with PD_Power_As_Source Expected: {ElmBat.DecodedVal} Obtained: {elm7.ParamValue}");
                                                            Err_1I_1.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Err_1I_1.AddErrorDescription($"SPR_Source_PDP bit is missing in {MsgType.SourceCapabilitiesExtended.DeclaredName()} message packet");
                                                        Err_1I_1.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                    }
                                                    //Reserved
                                                    PDOElement elm7_2 = elm7_Fold.GetPDOSub_Element(PDOEnum.Reserved, "");
                                                    // The reserved sub-field of the SPR PDP element must
                                                    // be zero; this check runs whichever branch above
                                                    // was taken.
                                                    if (elm7_2.ParamValue != 0 || elm7_2.ParamValue == UInt32.MaxValue)
                                                    {
                                                        Err_1I_2.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                    }

                                                    PDOElement elm8_Fold = pdoObj.GetPDOElement(PDOEnum.EPR_Source_PDP_Rating, "");
                                                    // The EPR PDP checks run only when the element is
                                                    // present; a None type skips them without an error.
                                                    if (!(elm8_Fold.PdoType == PDOEnum.None))
                                                    {
                                                        PDOElement elm8 = elm8_Fold.GetPDOSub_Element(PDOEnum.EPR_Source_PDP_Rating, "");
                                                        // With EPR support Pass the field must equal
                                                        // PD_Power_As_Source's decoded value; with NA it
                                                        // must be zero; any other status records nothing.
                                                        if (epr_support_as_src == Status.Status_Pass && elm8_Fold.PdoType == PDOEnum.EPR_Source_PDP_Rating)
                                                        {
                                                            if (elm8.ParamValue != ElmBat.DecodedVal || elm8.PdoType != PDOEnum.EPR_Source_PDP_Rating)
                                                            {
                                                                Err_1J_1.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                            }
                                                        }
                                                        else if (epr_support_as_src == Status.Status_NA && elm8_Fold.PdoType == PDOEnum.EPR_Source_PDP_Rating)
                                                        {
                                                            if (elm8.ParamValue != 0 || elm8.PdoType != PDOEnum.EPR_Source_PDP_Rating)
                                                            {
                                                                Err_1J_1.AddMessageInd(ActualRxPDMsg_PortA.ActualGlobalIndex);
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Reached when PdoList has fewer than two entries.
                                                    // The test fails outright, but the loop continues
                                                    // with later sequences.
                                                    ValidationResult.UpdateTestResult(TestResult.Fail);
                                                    ValidationResult.UpdateTestDesc("DUT's PDO fields are not as expected", -1);

                                                }
                                            }

                                        }
                                    }

                                }
                            }
                        }
                        else
                        {
                            // Marked Incomplete rather than Fail, because the expected values
                            // cannot be built.
                            ValidationResult.UpdateTestResult(TestResult.Incomplete);
                            ValidationResult.UpdateTestDesc("VIF values for PD_Power_As_Source/Num_Fixed_Batteries/Num_Swappable_Battery_Slots is missing", -1);

                        }
                    }                                        
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the scan; indices already recorded stay on the error
                // elements.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void UpdateCommonTestDesc()
        {
            try
            {
                // Find returns the first element with a recorded index, or null when none has one,
                // which makes the assertion pass.
                PD_Error_Element desc = ErrLst.Find(x => x.MsgInd.Count > 0);
                if (desc == null)
                {
                    assertion1.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    assertion1.UpdateTestResult(TestResult.Fail);
                }
                // The assertion and the full error list go to the base-class mapping call whatever
                // the result.
                MapPDPacketandErrorDescToTestResult(assertion1, ErrLst);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Must run before Validate and the other overrides, because it builds every result object
        /// they use.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.Common_Check_PD_11_Source_Capability_Extended_Message);
                ValidationResult = new PDTestResult(CommonValTypeEn.Common_Check_PD_11_Source_Capability_Extended_Message.DeclaredName(), "");
                assertion1 = new PDTestResult("Source capabilities extended message fields check", "");
                // The assertion ID that is shown with the result.
                assertion1.TestAssertionDesc = "COMMON.CHECK.PD.11#1";
                // Each element gets a display name and an error ID; the reserved-field elements
                // share Reserved_Fld and differ only by name.
                Err_1A = new PD_Error_Element("Load Step");
                Err_1A.UpdateDescriptionID(CommonCheck_PD_Error.Load_Step);
                Err_1B = new PD_Error_Element("Reserved-Vlt Regulation Fld");
                Err_1B.UpdateDescriptionID(CommonCheck_PD_Error.Reserved_Fld);
                Err_1C= new PD_Error_Element("Reserved-Compliance Field");
                Err_1C.UpdateDescriptionID(CommonCheck_PD_Error.Reserved_Fld);
                Err_1D = new PD_Error_Element("Reserved-Touch Current");
                Err_1D.UpdateDescriptionID(CommonCheck_PD_Error.Reserved_Fld);
                Err_1E = new PD_Error_Element("Touch Temp Field");
                Err_1E.UpdateDescriptionID(CommonCheck_PD_Error.Touch_Temp_Field);
                Err_1F = new PD_Error_Element("Source Ip Field");
                Err_1F.UpdateDescriptionID(CommonCheck_PD_Error.Source_Ip_Field);
                Err_1G = new PD_Error_Element("Source Ip Field-Reserved");
                Err_1G.UpdateDescriptionID(CommonCheck_PD_Error.Source_Ip_Field_Reserved);
                Err_1H_1 = new PD_Error_Element("Battery-UN");
                Err_1H_1.UpdateDescriptionID(CommonCheck_PD_Error.Battery_UN);
                Err_1H_2 = new PD_Error_Element("Battery-LN");
                Err_1H_2.UpdateDescriptionID(CommonCheck_PD_Error.Battery_LN);
                Err_1I_1 = new PD_Error_Element("SPR_Source PDP");
                Err_1I_1.UpdateDescriptionID(CommonCheck_PD_Error.SPR_Source_PDP);
                Err_1I_2 = new PD_Error_Element("SPR_Source PDP-Res");
                Err_1I_2.UpdateDescriptionID(CommonCheck_PD_Error.Reserved_Fld);
                Err_1J_1 = new PD_Error_Element("EPR_Source PDP");
                Err_1J_1.UpdateDescriptionID(CommonCheck_PD_Error.EPR_Source_PDP);
                // The order of addition sets the order in which Find scans the list and in which
                // the list is passed on for mapping.
                ErrLst.Add(Err_1A);
                ErrLst.Add(Err_1B);
                ErrLst.Add(Err_1C);
                ErrLst.Add(Err_1D);
                ErrLst.Add(Err_1E);
                ErrLst.Add(Err_1F);
                ErrLst.Add(Err_1G);
                ErrLst.Add(Err_1H_1);
                ErrLst.Add(Err_1H_2);
                ErrLst.Add(Err_1I_1);
                ErrLst.Add(Err_1I_2);
                ErrLst.Add(Err_1J_1);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void AddTesttoMain()
        {
            try
            {
                // The mapping call is repeated here with the same list, and then assertion1 is
                // nested inside ValidationResult, so its outcome appears under the check's main
                // result.
                MapPDPacketandErrorDescToTestResult(assertion1, ErrLst);
                ValidationResult.AddTest(assertion1);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Returns the largest current × voltage product among the VIF power profiles of type
        /// FS_APDO. It returns 0 when the list is empty, when no profile qualifies, or when an
        /// exception occurs.
        /// </summary>
        private double GetSourceRatedPDP()
        {
            double powerAValue = 0;
            List<double> lstSourceRatedPDP = new List<double>();
            try
            {
                List<PowerProfile> supplyChartPts = new List<PowerProfile>();
                // The config helper fills the list through ref; the null check below also covers
                // the case where the helper leaves it null.
                m_ObjConfigHelper.GetPDOFromVIF(ref supplyChartPts, true);
                if (supplyChartPts != null && supplyChartPts.Count > 0)
                {
                    foreach (PowerProfile pdo in supplyChartPts)
                    {
                        //Calculate SPR PDP only from SPR PDO
                        if (pdo.supplyType == PowerSupplyType.FS_APDO)
                        {
                            double curr_ValueA = pdo.Current;
                            double vlt_ValueA = pdo.Voltage;
                            // Entries with a negative current or voltage are skipped.
                            if (curr_ValueA >= 0 && vlt_ValueA >= 0)
                            {
                                // Example: 3 A at 20 V adds 60, and 5 A at 9 V adds 45.
                                lstSourceRatedPDP.Add(curr_ValueA * vlt_ValueA);
                            }
                        }
                    }                   
                    // With 60 and 45, Max gives 60; an empty list yields 0 instead of the
                    // exception that Max throws on an empty sequence.
                    powerAValue = lstSourceRatedPDP.Count > 0 ? lstSourceRatedPDP.Max() : 0;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Stays 0 if the try block fails before the assignment.
            return powerAValue;
        }
    }
}
