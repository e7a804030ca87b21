/*
 * Checks a Sink Capabilities Extended message from the device under test against fixed field rules
 * and the port's VIF values, as one common check. InitTestRes must run first: it builds the
 * overall result, one sub-assertion and nineteen error elements in ErrLst, each tied to one field.
 * Validate then finds each tester-initiated Get_Sink_Cap_Extended exchange on port A, takes the
 * second PDO entry of the response and runs twelve field validators over it in a fixed order. Each
 * validator appends message indexes and descriptions only to its own error elements.
 * UpdateCommonTestDesc fails the sub-assertion when any error element holds a message index, and
 * AddTesttoMain attaches the sub-assertion to the overall result.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using NorveVo;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    /// <summary>
    /// The base constructor stores the two helpers, which this class reads as m_ObjConfigHelper for
    /// the stream service, AMS list and message lookup, and as m_ObjValHelper for the message
    /// search. All state lives in instance fields, and error entries build up across calls because
    /// nothing in this class clears them.
    /// </summary>
    class Common_Check_PD_15_Check_Sink_Capabilities_Extended_Message : CommonCheck
    {
        /// <summary>
        /// The single sub-assertion that carries the pass or fail of every field check. It stays
        /// null until InitTestRes runs, so UpdateCommonTestDesc or AddTesttoMain called earlier
        /// throws inside its try block and only logs.
        /// </summary>
        TestCaseHelper.PDTestResult assertion1 = null;
        /// <summary>
        /// Holds every error element of this check in the order InitTestRes adds them.
        /// UpdateCommonTestDesc reads this list to decide pass or fail, and
        /// MapPDPacketandErrorDescToTestResult reads it to attach packet indexes and texts.
        /// </summary>
        List<PD_Error_Element> ErrLst = null;
        /// <summary>
        /// There is one error element per checked field or sub-field. When a rule fails, a
        /// validator adds the message's global index and a description to its own element, so
        /// several failures of one field pile up in a single element.
        /// </summary>
        PD_Error_Element Err_1 = null;
        PD_Error_Element Err_2 = null;
        PD_Error_Element Err_3 = null;
        PD_Error_Element Err_4 = null;
        /// <summary>
        /// The battery pair splits Battery_Info into the swappable count (Err_5_1) and the fixed
        /// count (Err_5_2). A missing Battery_Info element flags both of them.
        /// </summary>
        PD_Error_Element Err_5_1 = null;
        PD_Error_Element Err_5_2 = null;
        /// <summary>
        /// Err_6_1 to Err_6_6 follow the six Sink_Modes bits that are compared with VIF statuses,
        /// and Err_6_7 takes the reserved bits. Err_6_1 also takes the error when the whole
        /// Sink_Modes element is absent.
        /// </summary>
        PD_Error_Element Err_6_1 = null;
        PD_Error_Element Err_6_2 = null;
        PD_Error_Element Err_6_3 = null;
        PD_Error_Element Err_6_4 = null;
        PD_Error_Element Err_6_5 = null;
        PD_Error_Element Err_6_6 = null;
        PD_Error_Element Err_6_7 = null;
        /// <summary>
        /// Err_7 to Err_9 collect every failure of the SPR minimum, operational and maximum PDP
        /// fields, including their cross-comparisons and reserved bits.
        /// </summary>
        PD_Error_Element Err_7 = null;
        PD_Error_Element Err_8 = null;
        PD_Error_Element Err_9 = null;
        /// <summary>
        /// Err_10 to Err_12 cover the EPR minimum, operational and maximum PDP fields. Their value
        /// rules depend on the EPR-as-sink VIF status.
        /// </summary>
        PD_Error_Element Err_10 = null;
        PD_Error_Element Err_11 = null;
        PD_Error_Element Err_12 = null;

        /// <summary>
        /// Only the empty error list is created here. InitTestRes adds its elements, so the list
        /// stays empty until that call.
        /// </summary>
        public Common_Check_PD_15_Check_Sink_Capabilities_Extended_Message(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
            ErrLst = new List<TestCaseHelper.PD_Error_Element>();
        }

        /// <summary>
        /// InitTestRes replaces this with a new list keyed by pdCheckSinkCapExt.
        /// </summary>
        public override TestCaseHelper.Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

        /// <summary>
        /// Overall result of this check. Validate writes Fail or Incomplete to it directly for
        /// whole-message problems, while per-field failures reach it only through assertion1 when
        /// AddTesttoMain runs.
        /// </summary>
        public override TestCaseHelper.PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// The field validators run only when all of these hold: the message was seen, the port-1
        /// device is neither Sink_Device nor UFP_Device, a VIF is loaded, and both battery VIF
        /// elements exist. Every other path either writes Incomplete or writes nothing at all.
        /// </summary>
        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            // foundBit starts false. It changes only through the ref argument of
            // IsSpecificMsgFound, which is asked for an extended message of the
            // SinkCapabilitiesExtended kind.
            bool foundBit = false;
            m_ObjValHelper.IsSpecificMsgFound(ref foundBit, MsgType.eXtended, false, VDM_CMD.DeviceCapabilities, VDM_CMD_Type.Responder_ACK, MsgTypeSec.SinkCapabilitiesExtended);
            // UpdateTestRes is set before the try block, so this value stands even if a later step
            // throws and is only logged.
            UpdateTestRes = foundBit;
            try
            {
                if (foundBit == true)
                {
                    // When port 1 is a Sink_Device or UFP_Device, the check is skipped without
                    // writing any result or description.
                    if (ModuleHelper.DUTType_P1 != USBPDDeviceType.Sink_Device && ModuleHelper.DUTType_P1 != USBPDDeviceType.UFP_Device)
                    {
                        if (ModuleHelper.IsVIFLoaded)
                        {
                            // Both battery VIF elements are fetched once here and passed down to
                            // ValidateBatteryInfo. The other validators fetch their own VIF values
                            // as they need them.
                            VIFElementClass   vifNumSwappableBatterySlots = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.pdc2_vifNum_Swappable_Battery_Slots);
                            VIFElementClass vifNumFixedBatteries = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.pdc2_vifNum_Fixed_Batteries);
                            // If either battery value is null, no AMS is inspected and the result
                            // becomes Incomplete. This happens even though most field rules do not
                            // use these two values.
                            if (vifNumSwappableBatterySlots != null && vifNumFixedBatteries != null)
                            {
                                // Every AMS on port A is scanned, and only Get_Sink_Cap_Extended
                                // ones started by the tester are checked. If several match, each
                                // response is validated in turn and all their errors accumulate in
                                // the same error elements.
                                List<NorveVo.AMS_validation.AtomicMessageSequence> objAMSList_PortA = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                                foreach (NorveVo.AMS_validation.AtomicMessageSequence objAMS in objAMSList_PortA)
                                {
                                    if (objAMS.m_AMSName == NorveVo.AMS_validation.AMSName.Get_Sink_Cap_Extended_AMS)
                                    {
                                        // BIsTesterInit is a nullable bool read through Value, so
                                        // an AMS with no value throws here. The outer catch logs
                                        // the exception, and the remaining AMS entries are not
                                        // scanned.
                                        if (objAMS.BIsTesterInit.Value)
                                        {
                                            UpdateTestRes = true;
                                            // Element 1 of the expected AMS supplies the stream
                                            // index of the response. Example: with
                                            // AmsElement.Count 2 and ObtainedPDMsgIndex 57,
                                            // message 57 is fetched. With zero or one element, -1
                                            // is passed to the lookup unchanged.
                                            int obtainedIndex = objAMS.ExpAMS.AmsElement.Count > 1 ? objAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex : -1;
                                            PDMessage msgSinkCapExt = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtainedIndex);
                                            // A null message from the lookup is skipped without
                                            // setting a result, and so is a message of another
                                            // type below.
                                            if (msgSinkCapExt != null)
                                            {
                                                if (msgSinkCapExt.msgType == MsgType.eXtended)
                                                {
                                                    // The sink data is the second entry of PdoList. A
                                                    // list with one entry or none leaves data null,
                                                    // which fails the check with the description in the
                                                    // else branch.
                                                    PDOData data = null; // Get the sink data
                                                    if (msgSinkCapExt.PdoList.Count > 1)
                                                        data = msgSinkCapExt.PdoList[1];
                                                    // Validate_EPRSinkMinimumPDP must run before the
                                                    // other two EPR checks because it returns the
                                                    // EPR-as-sink VIF status they need. The other
                                                    // validators do not depend on each other, and each
                                                    // catches its own exceptions, so one that throws
                                                    // does not stop the rest.
                                                    if (data != null)
                                                    {
                                                        // Validate the SKEDB version
                                                        ValidateSKEDB_Version(data, msgSinkCapExt);
                                                        // Validate the load step
                                                        ValidateLoadStep(data, msgSinkCapExt);
                                                        // Validate the compliances field
                                                        ValidateCompliancesField(data, msgSinkCapExt);
                                                        // Validate the touch temp field
                                                        ValidateTouchTempField(data, msgSinkCapExt);
                                                        // Validate the battery info
                                                        ValidateBatteryInfo(data, msgSinkCapExt,vifNumSwappableBatterySlots,vifNumFixedBatteries);
                                                        // Validate the sink modes
                                                        ValidateSinkMode(data, msgSinkCapExt);
                                                        // Validate the sink minimum PDP
                                                        ValidateSinkMinimumPDP(data, msgSinkCapExt);
                                                        // Validate the sink operational PDP
                                                        Validate_SinkOperationalPDP(data, msgSinkCapExt);
                                                        // Validate the sink maximum PDP
                                                        Validate_SinkMaximumPDP(data, msgSinkCapExt);
                                                        // Validate the EPR sink minimum PDP
                                                        Status? eprSuppAsSnk = Validate_EPRSinkMinimumPDP(data, msgSinkCapExt);
                                                        // Validate the EPR sink operational PDP
                                                        Validate_EPRSinkOperationalPDP(eprSuppAsSnk, data, msgSinkCapExt);
                                                        // Validate the EPR sink maximum PDP
                                                        Validate_EPRSinkMaximumPDP(eprSuppAsSnk, data, msgSinkCapExt);
                                                    }
                                                    else
                                                    {
                                                        // This is the only place Validate itself sets Fail.
                                                        // Field failures go into the error elements and
                                                        // become a result later, through
                                                        // UpdateCommonTestDesc.
                                                        ValidationResult.UpdateTestResult(TestResult.Fail);
                                                        ValidationResult.UpdateTestDesc("DUT's PDO fields are not as expected");
                                                    }
                                                }
                                            }
                                            // End of Validation for The DUT Sink Capabilities Extended Message
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Incomplete rather than Fail, because the battery rule cannot be
                                // judged without the VIF counts.
                                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                                ValidationResult.UpdateTestDesc("VIF values for Num_Fixed_Batteries or Num_Swappable_Battery_Slots are missing");
                            }
                        }
                        else
                        {
                            // Incomplete as well, because the battery, sink-mode and several PDP
                            // rules all compare against VIF values.
                            ValidationResult.UpdateTestResult(TestResult.Incomplete);
                            ValidationResult.UpdateTestDesc("VIF file is not loaded");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the scan, such as one from a null helper or a null AMS element,
                // is logged and swallowed. Results written before it stay as they are.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Update TestAssertion Description based on the state of sub ASSERT elements
        /// </summary>
        /// <see cref="PD_Error_Element"/>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                // List.Find returns the first element that has a recorded message index, or null
                // if none does. Example: if only Err_4 holds index 12, Err_4 is returned and the
                // assertion fails. If all elements are empty, it passes.
                PD_Error_Element obtainedErrEle = ErrLst.Find(x => x.MsgInd.Count > 0);

                if (obtainedErrEle == null)
                {
                    assertion1.UpdateTestResult(TestResult.pass);
                }
                else
                {
                    assertion1.UpdateTestResult(TestResult.Fail);
                }

                // The mapping runs after the result is set, on both the pass and the fail path, so
                // every error element's indexes and descriptions are attached to assertion1.
                MapPDPacketandErrorDescToTestResult(assertion1, ErrLst);
            }
            catch (Exception ex)
            {
                // If InitTestRes has not run, the null assertion1 leads here, and nothing is
                // changed.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Initialize Test Assertions and Error_Element
        /// update AssertionDesc, update ErrorDescID
        /// add Error_Element to newly created test assertion
        /// add common criteria test element to UpdateTestRes
        /// </summary>
        /// <see cref="UpdateTestRes"/>
        /// <see cref="TestCaseHelper.PD_Error_Element"/>
        /// <see cref="TestCaseHelper.PDTestResult"/>
        public override void InitTestRes()
        {
            try
            {
                // ValidationResult and the element list are replaced on every call, so a result
                // from an earlier run is dropped. The check name comes from DeclaredName of the
                // same enum value that keys the list.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.pdCheckSinkCapExt);
                ValidationResult = new PDTestResult(CommonValTypeEn.pdCheckSinkCapExt.DeclaredName(),"");

                //sub ASSERTION1 for Check_Sink_Capabilities_Extended_Message
                assertion1 = new PDTestResult("Sink capabilities extended message fields check", "");
                // This assertion ID is reported with the sub-assertion.
                assertion1.TestAssertionDesc = "COMMON.CHECK.PD.15#1";

                //CHECK the DUT's Sink Capabilities Extended Message SKEDB Version
                Err_1 = new PD_Error_Element("SKEDB Version field");
                // Each error element is built with a field label and then given a description ID
                // from CommonCheck_PD_Error.
                Err_1.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_pd_check_sink_cap_extended_skedb_version);

                // Validate the load step
                Err_2 = new PD_Error_Element("Load Step-Res");
                Err_2.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_pd_check_sink_cap_extended_load_step);

                // Validate the compliances field
                Err_3 = new PD_Error_Element("Compliance Field-Res");
                Err_3.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_pd_check_sink_cap_extended_load_step);

                // Validate the touch temp field
                Err_4 = new PD_Error_Element("Touch Temp Field");
                Err_4.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_pd_check_sink_cap_extended_touch_temp);

                // Validate the battery info
                Err_5_1 = new PD_Error_Element("Battery-UN");
                // The two battery elements take separate description IDs, so swappable and fixed
                // count errors are reported apart.
                Err_5_1.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_pd_check_sink_cap_extended_num_swap_batteries);
                Err_5_2 = new PD_Error_Element("Battery-LN");
                Err_5_2.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_pd_check_sink_cap_extended_num_fix_batteries);

                // Validate the sink modes
                Err_6_1 = new PD_Error_Element("Snk_PPS_Charging_Supported");
                // Each of the six sink-mode bits has its own element and description ID, which
                // lets ValidateSinkModeBit receive the element to fill as an argument.
                Err_6_1.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_pd_check_sink_cap_extended_pps_charging);
                Err_6_2 = new PD_Error_Element("Snk_VBUS_Powered");
                Err_6_2.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_pd_check_sink_cap_extended_vbus);
                Err_6_3 = new PD_Error_Element("Snk_AC_Supply_Powered");
                Err_6_3.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_pd_check_sink_cap_extended_ac);
                Err_6_4 = new PD_Error_Element("Snk_Battery_Powered");
                Err_6_4.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_pd_check_sink_cap_extended_battery);
                Err_6_5 = new PD_Error_Element("Snk_Battery_Essentially_Unlimited");
                Err_6_5.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_pd_check_sink_cap_extended_battery_unlimited);
                Err_6_6 = new PD_Error_Element("Snk_AVS_Supported");
                Err_6_6.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_pd_check_sink_cap_extended_avs);
                Err_6_7 = new PD_Error_Element("Sink Modes-Res");
                Err_6_7.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_pd_check_sink_cap_extended_load_step);

                // Validate the sink minimum PDP
                Err_7 = new PD_Error_Element("SPR_Sink_Min PDP");
                // The SPR PDP elements use the pdChkSinkCapExt IDs, and the EPR elements below use
                // pdChSinkCapExt IDs.
                Err_7.UpdateDescriptionID(CommonCheck_PD_Error.pdChkSinkCapExt_spr_sink_minimum_pdp_error);

                // Validate the sink operational PDP
                Err_8 = new PD_Error_Element("Sink operational PDP");
                Err_8.UpdateDescriptionID(CommonCheck_PD_Error.pdChkSinkCapExt_spr_sink_operational_pdp_error);

                // Validate the sink maximum PDP
                Err_9 = new PD_Error_Element("Sink Max PDP");
                Err_9.UpdateDescriptionID(CommonCheck_PD_Error.pdChkSinkCapExt_spr_sink_maximum_pdp_error);

                // Validate the EPR sink minimum PDP
                Err_10 = new PD_Error_Element("EPR Sink minimum PDP");
                Err_10.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_eprsink_build_max_min_pdp_vif);

                // Validate the EPR sink operational PDP
                Err_11 = new PD_Error_Element("EPR_Sink_Opr PDP");
                Err_11.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_eprsink_optn_max_vif);

                // Validate the EPR sink maximum PDP
                Err_12 = new PD_Error_Element("EPR_Sink_Max PDP");
                Err_12.UpdateDescriptionID(CommonCheck_PD_Error.pdChSinkCapExt_eprsink_optn_max_min_pdp);

                //add error messages(specific to assertions) to check Sink Capabilities Extended Message
                ErrLst.Add(Err_1);
                ErrLst.Add(Err_2);
                ErrLst.Add(Err_3);
                ErrLst.Add(Err_4);
                ErrLst.Add(Err_5_1);
                ErrLst.Add(Err_5_2);
                ErrLst.Add(Err_6_1);
                ErrLst.Add(Err_6_2);
                ErrLst.Add(Err_6_3);
                ErrLst.Add(Err_6_4);
                ErrLst.Add(Err_6_5);
                ErrLst.Add(Err_6_6);
                ErrLst.Add(Err_6_7);
                ErrLst.Add(Err_7);
                ErrLst.Add(Err_8);
                ErrLst.Add(Err_9);
                ErrLst.Add(Err_10);
                ErrLst.Add(Err_11);
                ErrLst.Add(Err_12);
            }
            catch (Exception ex)
            {
                // If construction throws partway through, the later fields stay null. Their
                // validators then throw inside their own try blocks and only log.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Add the Error_Elements into the test assertion
        /// add the test assertion to test result
        /// </summary>
        /// <see cref="assertion1"/>
        /// <see cref="TestCaseHelper.PD_Error_Element"/>
        /// <see cref="ValidationResult"/>
        public override void AddTesttoMain()
        {
            try
            {
                // This is the same mapping UpdateCommonTestDesc performs, repeated here.
                // assertion1 therefore carries the error details even if UpdateCommonTestDesc has
                // not run, before it is added to ValidationResult.
                MapPDPacketandErrorDescToTestResult(assertion1, ErrLst);

                ValidationResult.AddTest(assertion1);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #region Private Methods
        /// <summary>
        /// A null element or a negative DecValue counts as a missing field, and every validator
        /// here treats a negative DecValue as absent. The version must be exactly 1 and the element
        /// type must be SKEDB_Version. Example: ParamValue 2 adds one Err_1 entry reading
        /// Obtained:[2] Expected [1].
        /// </summary>
        private void ValidateSKEDB_Version(PDOData data, PDMessage msgSinkCapExt)
        {
            try
            {
                var eleSKEDBVersion = data.GetPDOElement(PDOEnum.SKEDB_Version);
                if (eleSKEDBVersion == null || eleSKEDBVersion.DecValue < 0)
                {
                    Err_1.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                    Err_1.AddErrorDescription($"Missing {PDOEnum.SKEDB_Version.DeclaredName()} field.");
                }
                else
                {
                    if ((eleSKEDBVersion.ParamValue != 1u) || (eleSKEDBVersion.PdoType != PDOEnum.SKEDB_Version))
                    {
                        Err_1.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_1.AddErrorDescription($"Invalid {PDOEnum.SKEDB_Version.DeclaredName()}: {eleSKEDBVersion.ParamValue}. " +
                            $"Obtained:[{eleSKEDBVersion.ParamValue}] Expected [1].");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// The Load_Step element holds two sub-elements: the Load_Step value, allowed to be 0 or 1,
        /// and Reserved1, which must be 0. When the element exists, both are checked independently,
        /// so one message can add two Err_2 entries.
        /// </summary>
        private void ValidateLoadStep(PDOData data, PDMessage msgSinkCapExt)
        {
            try
            {
                var eleLoadStepField = data.GetPDOElement(PDOEnum.Load_Step);
                if (eleLoadStepField == null || eleLoadStepField.DecValue < 0)
                {
                    Err_2.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                    Err_2.AddErrorDescription($"Missing {PDOEnum.Load_Step.DeclaredName()} field.");
                }
                else
                {
                    var eleLoadStep = eleLoadStepField.GetPDOSub_Element(PDOEnum.Load_Step);
                    if (eleLoadStep == null || eleLoadStep.DecValue < 0)
                    {
                        Err_2.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_2.AddErrorDescription($"Missing {PDOEnum.Load_Step.DeclaredName()} sub-field.");
                    }
                    else if ((eleLoadStep.DecValue > 1) || (eleLoadStep.PdoType != PDOEnum.Load_Step))
                    {
                        Err_2.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_2.AddErrorDescription($"Invalid {PDOEnum.Load_Step.DeclaredName()}: {eleLoadStep.ParamValue}. Expected: [0-1].");
                    }
                    var eleReserveSKEDBCompliances = eleLoadStepField.GetPDOSub_Element(PDOEnum.Reserved1);
                    if (eleReserveSKEDBCompliances == null || eleReserveSKEDBCompliances.DecValue < 0)
                    {
                        Err_2.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_2.AddErrorDescription($"Missing {PDOEnum.Reserved1.DeclaredName()} field.");
                    }
                    else if ((eleReserveSKEDBCompliances.ParamValue != 0u) || (eleReserveSKEDBCompliances.ParamValue == uint.MaxValue))
                    {
                        Err_2.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_2.AddErrorDescription($"Invalid {PDOEnum.Reserved1.DeclaredName()} value: {eleReserveSKEDBCompliances.ParamValue}. Expected: 0.");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Only the Reserved1 sub-element of SKEDB_Compliances is checked here. It must be 0, and
        /// errors go to Err_3.
        /// </summary>
        private void ValidateCompliancesField(PDOData data, PDMessage msgSinkCapExt)
        {
            try
            {
                var eleSKEDBCompliances = data.GetPDOElement(PDOEnum.SKEDB_Compliances);
                if (eleSKEDBCompliances == null || eleSKEDBCompliances.DecValue < 0)
                {
                    Err_3.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                    Err_3.AddErrorDescription($"Missing {PDOEnum.SKEDB_Compliances.DeclaredName()} field.");
                }

                else
                {
                    var eleReserveSKEDBCompliances = eleSKEDBCompliances.GetPDOSub_Element(PDOEnum.Reserved1);
                    if (eleReserveSKEDBCompliances == null || eleReserveSKEDBCompliances.DecValue < 0)
                    {
                        Err_3.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_3.AddErrorDescription($"Missing {PDOEnum.Reserved1.DeclaredName()} field.");
                    }
                    else if ((eleReserveSKEDBCompliances.ParamValue != 0u) || (eleReserveSKEDBCompliances.ParamValue == uint.MaxValue))
                    {
                        Err_3.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_3.AddErrorDescription($"Invalid {PDOEnum.Reserved1.DeclaredName()} value: {eleReserveSKEDBCompliances.ParamValue}. Expected: 0.");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Touch_Temp is read as one element with no sub-element lookup. It must lie between 0 and
        /// 3 and carry the Touch_Temp type, so a value of 4 or more fails.
        /// </summary>
        private void ValidateTouchTempField(PDOData data, PDMessage msgSinkCapExt)
        {
            try
            {
                var eleTouchTemp = data.GetPDOElement(PDOEnum.Touch_Temp);
                if (eleTouchTemp == null || eleTouchTemp.DecValue < 0.0)
                {
                    Err_4.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                    Err_4.AddErrorDescription($"Missing {PDOEnum.Touch_Temp.DeclaredName()} field.");
                }
                else
                {
                    if ((eleTouchTemp.ParamValue > 3u) || (eleTouchTemp.PdoType != PDOEnum.Touch_Temp))
                    {
                        Err_4.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_4.AddErrorDescription($"Invalid {PDOEnum.Touch_Temp.DeclaredName()} Obtained value: {eleTouchTemp.ParamValue} and Expected value: [0-3].");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// The swappable and fixed counts must each be at most 4 and must equal the VIF values
        /// passed in from Validate. Example: with VIF swappable SpecVal 1, a message value of 1
        /// passes and 0 fails with Expected: 1. A value of 5 breaks two rules but adds only one
        /// entry, because the conditions share one branch.
        /// </summary>
        private void ValidateBatteryInfo(PDOData data, PDMessage msgSinkCapExt, VIFElementClass numSwapSlots, VIFElementClass numFixedBattery)
        {
            try
            {
                var eleBattInfo = data.GetPDOElement(PDOEnum.Battery_Info);
                if (eleBattInfo == null || eleBattInfo.DecValue < 0)
                {
                    Err_5_1.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                    Err_5_2.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                    Err_5_1.AddErrorDescription($"Missing {PDOEnum.Battery_Info.DeclaredName()} field.");
                    Err_5_2.AddErrorDescription($"Missing {PDOEnum.Battery_Info.DeclaredName()} field.");
                }
                else
                {
                    // The swappable check also requires the parent element to have the
                    // Battery_Info type, which the fixed-count check does not.
                    var eleNumSwappableBatteries = eleBattInfo.GetPDOSub_Element(PDOEnum.Num_Swappable_Batteries);
                    if (eleNumSwappableBatteries == null || eleNumSwappableBatteries.DecValue < 0)
                    {
                        Err_5_1.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_5_1.AddErrorDescription($"Missing {PDOEnum.Num_Swappable_Batteries.DeclaredName()} field.");
                    }
                    else
                    {
                        if ((eleNumSwappableBatteries.ParamValue > 4u) ||
                            (eleNumSwappableBatteries.ParamValue != numSwapSlots.SpecVal) ||
                            (eleBattInfo.PdoType != PDOEnum.Battery_Info) ||
                            (eleNumSwappableBatteries.PdoType != PDOEnum.Num_Swappable_Batteries))
                        {
                            Err_5_1.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_5_1.AddErrorDescription($"Invalid {PDOEnum.Num_Swappable_Batteries.DeclaredName()} value: {eleNumSwappableBatteries.ParamValue}. Expected: {numSwapSlots.SpecVal}.");
                        }
                    }

                    // The fixed count is checked even when the swappable count has already failed,
                    // so both elements can fail for one message.
                    var eleNumFixedBatteries = eleBattInfo.GetPDOSub_Element(PDOEnum.Num_Fixed_Batteries);
                    if (eleNumFixedBatteries == null || eleNumFixedBatteries.DecValue < 0)
                    {
                        Err_5_2.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_5_2.AddErrorDescription($"Missing {PDOEnum.Num_Fixed_Batteries.DeclaredName()} field.");
                    }
                    else
                    {
                        if ((eleNumFixedBatteries.ParamValue > 4u) ||
                            (eleNumFixedBatteries.ParamValue != numFixedBattery.SpecVal) ||
                            (eleNumFixedBatteries.PdoType != PDOEnum.Num_Fixed_Batteries))
                        {
                            Err_5_2.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_5_2.AddErrorDescription($"Invalid {PDOEnum.Num_Fixed_Batteries.DeclaredName()} value: {eleNumFixedBatteries.ParamValue}. Expected: {numFixedBattery.SpecVal}.");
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
        /// Checks one Sink_Modes bit against its VIF status. The message bit must equal the numeric
        /// value of the VIF Status cast to uint, and the sub-element must carry the expected type.
        /// The method returns the message's bit, or 0 when the VIF status is null or Error or the
        /// bit is missing.
        /// </summary>
        private uint ValidateSinkModeBit(PDOElement eleSinkMode, PDOEnum subFieldEnum, USB_PD_Module_C2_Enums vifEnum, PD_Error_Element errElem, int msgIndex)
        {
            uint sinkModeActualVal = 0;
            Status? vifSupported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(vifEnum);
            // Without a usable VIF status, the message bit is not read at all. The missing VIF
            // entry is reported even when the message itself is correct.
            if (vifSupported == null || vifSupported == Status.Error)
            {
                errElem.AddMessageInd(msgIndex);
                errElem.AddErrorDescription($"Missing {vifEnum.DeclaredName()} VIF element.");
                return sinkModeActualVal;
            }

            var eleBit = eleSinkMode.GetPDOSub_Element(subFieldEnum);
            if (eleBit == null || eleBit.DecValue < 0)
            {
                errElem.AddMessageInd(msgIndex);
                errElem.AddErrorDescription($"Missing {subFieldEnum.DeclaredName()} field.");
            }
            else
            {
                // The bit is stored before the comparison, so a mismatched bit is still returned
                // to the caller.
                sinkModeActualVal = eleBit.ParamValue;
                if ((eleBit.ParamValue != (uint)vifSupported.Value) || (eleBit.PdoType != subFieldEnum))
                {
                    errElem.AddMessageInd(msgIndex);
                    errElem.AddErrorDescription($"Invalid {subFieldEnum.DeclaredName()} value: {eleBit.ParamValue}. Expected: {(uint)vifSupported.Value}.");
                }
            }
            return sinkModeActualVal;
        }
        /// <summary>
        /// Runs six bit checks and one reserved check over Sink_Modes, each into its own error
        /// element. Only the battery-unlimited rule depends on another bit, so the battery-powered
        /// call must come before it.
        /// </summary>
        private void ValidateSinkMode(PDOData data, PDMessage msgSinkCapExt)
        {
            try
            {
                var eleSinkMode = data.GetPDOElement(PDOEnum.Sink_Modes);
                // An absent Sink_Modes element is reported on Err_6_1 only. Err_6_2 to Err_6_7
                // stay clear for that message.
                if (eleSinkMode == null || eleSinkMode.DecValue < 0)
                {
                    Err_6_1.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                    Err_6_1.AddErrorDescription($"Missing {PDOEnum.Sink_Modes.DeclaredName()} field.");
                }
                else
                {
                    int msgIndex = msgSinkCapExt.ActualGlobalIndex;

                    ValidateSinkModeBit(eleSinkMode, PDOEnum.Snk_PPS_Charging_Supported, USB_PD_Module_C2_Enums.pdc2_snkmodep30, Err_6_1, msgIndex);

                    ValidateSinkModeBit(eleSinkMode, PDOEnum.Snk_VBUS_Powered, USB_PD_Module_C2_Enums.pdc2_snkmodevb, Err_6_2, msgIndex);

                    ValidateSinkModeBit(eleSinkMode, PDOEnum.Snk_AC_Supply_Powered, USB_PD_Module_C2_Enums.pdc2_snkmodeac, Err_6_3, msgIndex);

                    // battModeActualVal is 0 whenever the battery-powered bit is 0 or missing, or
                    // when its VIF status is missing or Error.
                    uint battModeActualVal = ValidateSinkModeBit(eleSinkMode, PDOEnum.Snk_Battery_Powered, USB_PD_Module_C2_Enums.pdc2_snkmodebatt, Err_6_4, msgIndex);

                    // The unlimited bit is checked here, not through ValidateSinkModeBit, because
                    // its expected value depends on the battery-powered bit. Its VIF status is
                    // tested before the message field is.
                    Status? vifBattUnlimited = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.pdc2_snkmodebtul);
                    var eleBattUnlimited = eleSinkMode.GetPDOSub_Element(PDOEnum.Snk_Battery_Essentially_Unlimited);
                    if (vifBattUnlimited == null || vifBattUnlimited == Status.Error)
                    {
                        Err_6_5.AddMessageInd(msgIndex);
                        Err_6_5.AddErrorDescription($"Missing {USB_PD_Module_C2_Enums.pdc2_snkmodebtul.DeclaredName()} VIF element.");
                    }
                    else if (eleBattUnlimited == null || eleBattUnlimited.DecValue < 0)
                    {
                        Err_6_5.AddMessageInd(msgIndex);
                        Err_6_5.AddErrorDescription($"Missing {PDOEnum.Snk_Battery_Essentially_Unlimited.DeclaredName()} field.");
                    }
                    else
                    {
                        // Without battery power, the unlimited bit must be 0 whatever the VIF
                        // says. With battery power, it must match the VIF status and carry its own
                        // type. Example: battery bit 0 with unlimited bit 1 fails with Expected 0.
                        if (battModeActualVal == 0u)
                        {
                            if (eleBattUnlimited.ParamValue != 0)
                            {
                                Err_6_5.AddMessageInd(msgIndex);
                                Err_6_5.AddErrorDescription($"Invalid {PDOEnum.Snk_Battery_Essentially_Unlimited.DeclaredName()} value: {eleBattUnlimited.ParamValue}. Expected 0 because Battery Powered is 0.");
                            }
                        }
                        else if ((eleBattUnlimited.ParamValue != (uint)vifBattUnlimited.Value) || (eleBattUnlimited.PdoType != PDOEnum.Snk_Battery_Essentially_Unlimited))
                        {
                            Err_6_5.AddMessageInd(msgIndex);
                            Err_6_5.AddErrorDescription($"Invalid {PDOEnum.Snk_Battery_Essentially_Unlimited.DeclaredName()} value: {eleBattUnlimited.ParamValue}. Expected: {(uint)vifBattUnlimited.Value}.");
                        }
                    }
                    // The AVS bit is checked the same way as the first four bits, after the
                    // unlimited rule.
                    ValidateSinkModeBit(eleSinkMode, PDOEnum.Snk_AVS_Supported, USB_PD_Module_C2_Enums.pdc2_snkmodeavs, Err_6_6, msgIndex);

                    var eleReserve = eleSinkMode.GetPDOSub_Element(PDOEnum.Reserved1);
                    // The reserved bits of Sink_Modes must be 0, and a missing sub-element is
                    // reported on Err_6_7.
                    if (eleReserve == null || eleReserve.DecValue < 0) { Err_6_7.AddMessageInd(msgIndex); 
                        Err_6_7.AddErrorDescription($"Missing {PDOEnum.Reserved1.DeclaredName()} field."); }
                    else
                    {
                        if ((eleReserve.ParamValue != 0u) || (eleReserve.ParamValue == uint.MaxValue))
                        {
                            Err_6_7.AddMessageInd(msgIndex);
                            Err_6_7.AddErrorDescription($"Invalid {PDOEnum.Reserved1.DeclaredName()} value: {eleReserve.ParamValue}. Expected: 0.");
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
        /// Checks the SPR minimum PDP: it must be at most 100, not above the operational PDP, equal
        /// to the VIF value, and have zero reserved bits. A missing sub-element returns at once and
        /// skips the rest. A missing operational element or VIF value is reported, but the
        /// remaining checks still run.
        /// </summary>
        private void ValidateSinkMinimumPDP(PDOData data, PDMessage msgSinkCapExt)
        {
            try
            {
                // Sink Minimum PDP Sink_Min_Pdp
                var eleSPR_Min_Pdp = data.GetPDOElement(PDOEnum.SPR_Sink_Min_Pdp);
                if (eleSPR_Min_Pdp == null || eleSPR_Min_Pdp.DecValue < 0)
                {
                    Err_7.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                    Err_7.AddErrorDescription($"Missing {PDOEnum.SPR_Sink_Min_Pdp.DeclaredName()} element.");
                }
                else
                {
                    var eleSinkMinPdp = eleSPR_Min_Pdp.GetPDOSub_Element(PDOEnum.SPR_Sink_Min_Pdp);
                    if (eleSinkMinPdp == null || eleSinkMinPdp.DecValue < 0)
                    {
                        Err_7.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_7.AddErrorDescription($"Missing {PDOEnum.SPR_Sink_Min_Pdp.DeclaredName()} sub-element.");
                        return;
                    }
                    // Example: 120 fails the 100 limit. A value of 30 with an operational PDP of
                    // 25 fails the ordering check below, as a separate Err_7 entry.
                    if ((eleSinkMinPdp.ParamValue > 100u) || (eleSinkMinPdp.PdoType != PDOEnum.SPR_Sink_Min_Pdp))
                    {
                        Err_7.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_7.AddErrorDescription($"Invalid {PDOEnum.SPR_Sink_Min_Pdp.DeclaredName()} value: {eleSinkMinPdp.ParamValue}. Must be <= 100W.");
                    }

                    var eleSinkOprPdp = data.GetPDOElement(PDOEnum.SPR_Sink_Opr_Pdp);
                    if (eleSinkOprPdp == null || eleSinkOprPdp.DecValue < 0)
                    {
                        Err_7.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_7.AddErrorDescription($"Missing {PDOEnum.SPR_Sink_Opr_Pdp.DeclaredName()} element for comparison.");
                    }
                    else
                    {
                        // The operational value comes from its sub-element when one is found, and
                        // otherwise from the element's own ParamValue.
                        var eleSinkOPDPVal = eleSinkOprPdp.GetPDOSub_Element(PDOEnum.SPR_Sink_Opr_Pdp);
                        uint sinkOPDPVal = (eleSinkOPDPVal == null || eleSinkOPDPVal.ParamValue < 0) ?
                            eleSinkOprPdp.ParamValue : eleSinkOPDPVal.ParamValue;

                        // The type test here is on the operational element, so a wrong type there
                        // also fails the minimum-PDP check.
                        if ((eleSinkMinPdp.ParamValue > sinkOPDPVal) || (eleSinkOprPdp.PdoType != PDOEnum.SPR_Sink_Opr_Pdp))
                        {
                            Err_7.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_7.AddErrorDescription($"Invalid {PDOEnum.SPR_Sink_Min_Pdp.DeclaredName()} value: {eleSinkMinPdp.ParamValue} is greater than {PDOEnum.SPR_Sink_Opr_Pdp.DeclaredName()}: {sinkOPDPVal}.");
                        }
                    }

                    // A null VIF element or a negative SpecVal counts as missing. The match uses
                    // DecValue, while the limit and ordering checks above use ParamValue.
                    VIFElementClass vifSupported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.pdc2_build_diff_spr_snk_pMaxandpMin);
                    if (vifSupported == null || vifSupported.SpecVal < 0)
                    {
                        Err_7.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_7.AddErrorDescription($"Missing {USB_PD_Module_C2_Enums.pdc2_build_diff_spr_snk_pMaxandpMin.DeclaredName()} VIF field.");
                    }
                    else if ((eleSinkMinPdp.DecValue != vifSupported.SpecVal) || (eleSPR_Min_Pdp.PdoType != PDOEnum.SPR_Sink_Min_Pdp))
                    {
                        Err_7.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_7.AddErrorDescription($"Invalid {PDOEnum.SPR_Sink_Min_Pdp.DeclaredName()} value: {eleSinkMinPdp.ParamValue}. Expected: {vifSupported.SpecVal}.");
                    }

                    // The reserved bits of the minimum-PDP element must be 0. This check is
                    // reached even when earlier checks have failed.
                    var eleReserve = eleSPR_Min_Pdp.GetPDOSub_Element(PDOEnum.Reserved1);
                    if (eleReserve == null || eleReserve.ParamValue < 0)
                    {
                        Err_7.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_7.AddErrorDescription($"Missing {PDOEnum.Reserved1.DeclaredName()} element.");
                    }
                    else
                    {
                        if ((eleReserve.ParamValue != 0u) || (eleReserve.ParamValue == uint.MaxValue))
                        {
                            Err_7.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_7.AddErrorDescription($"Invalid {PDOEnum.Reserved1.DeclaredName()} value: {eleReserve.ParamValue}. Expected: 0.");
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
        /// Checks the SPR operational PDP: the sub-element must be present, the value at most 100
        /// and equal to the VIF pdc2_build_diff_spr_snk_pMaxandpOpr value, and the reserved bits
        /// zero. A missing sub-element or VIF element returns early, so the reserved check does not
        /// run in that case.
        /// </summary>
        private void Validate_SinkOperationalPDP(PDOData data, PDMessage msgSinkCapExt)
        {
            try
            {
                // Sink Operational PDP Sink_Opr_PDP
                var eleSPR_Snk_Opr_Pdp = data.GetPDOElement(PDOEnum.SPR_Sink_Opr_Pdp);
                if (eleSPR_Snk_Opr_Pdp == null || eleSPR_Snk_Opr_Pdp.DecValue < 0)
                {
                    Err_8.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                    Err_8.AddErrorDescription($"Missing {PDOEnum.SPR_Sink_Opr_Pdp.DeclaredName()} element.");
                }
                else
                {
                    var eleSPR_Snk_OprPdp = eleSPR_Snk_Opr_Pdp.GetPDOSub_Element(PDOEnum.SPR_Sink_Opr_Pdp);
                    if (eleSPR_Snk_OprPdp == null || eleSPR_Snk_OprPdp.DecValue < 0)
                    {
                        Err_8.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_8.AddErrorDescription($"Missing {PDOEnum.SPR_Sink_Opr_Pdp.DeclaredName()} field.");
                        return;
                    }
                    // Example: 60 passes the limit and 101 fails it. Either way, the VIF match
                    // below still runs.
                    if ((eleSPR_Snk_OprPdp.ParamValue > 100u) ||
                        (eleSPR_Snk_OprPdp.PdoType != PDOEnum.SPR_Sink_Opr_Pdp))
                    {
                        Err_8.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_8.AddErrorDescription($"Invalid {PDOEnum.SPR_Sink_Opr_Pdp.DeclaredName()} value: {eleSPR_Snk_OprPdp.ParamValue}. Must be <= 100W.");
                    }

                    VIFElementClass vifSupported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.pdc2_build_diff_spr_snk_pMaxandpOpr);
                    if (vifSupported == null)
                    {
                        Err_8.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_8.AddErrorDescription($"Missing {USB_PD_Module_C2_Enums.pdc2_build_diff_spr_snk_pMaxandpOpr.DeclaredName()} element.");
                        return;
                    }

                    // This is an exact match, not a bound: with VIF SpecVal 45, only 45 passes.
                    if ((eleSPR_Snk_OprPdp.DecValue != vifSupported.SpecVal) || (eleSPR_Snk_OprPdp.PdoType != PDOEnum.SPR_Sink_Opr_Pdp))
                    {
                        Err_8.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_8.AddErrorDescription($"Invalid {PDOEnum.SPR_Sink_Opr_Pdp.DeclaredName()} value: {eleSPR_Snk_OprPdp.ParamValue}. Expected: {vifSupported.SpecVal}.");
                    }

                    var eleReserved = eleSPR_Snk_Opr_Pdp.GetPDOSub_Element(PDOEnum.Reserved1);
                    if (eleReserved == null || eleReserved.DecValue < 0)
                    {
                        Err_8.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_8.AddErrorDescription($"Missing {PDOEnum.Reserved1.DeclaredName()} element.");
                    }
                    else
                    {
                        if ((eleReserved.ParamValue != 0u) || (eleReserved.ParamValue == uint.MaxValue))
                        {
                            Err_8.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_8.AddErrorDescription($"Invalid {PDOEnum.Reserved1.DeclaredName()} value: {eleReserved.ParamValue}. Expected: 0.");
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
        /// Checks the SPR maximum PDP: it must be at most 100, not below the operational PDP, equal
        /// to the VIF value stored under pdc2_build_diff_spr_snk_Min3000_Max100, and have zero
        /// reserved bits.
        /// </summary>
        private void Validate_SinkMaximumPDP(PDOData data, PDMessage msgSinkCapExt)
        {
            try
            {
                // Sink Maximum PDP Sink_Max_PDP
                var eleSPR_Snk_Max_Pdp = data.GetPDOElement(PDOEnum.SPR_Sink_Max_PDP);
                if (eleSPR_Snk_Max_Pdp == null || eleSPR_Snk_Max_Pdp.DecValue < 0)
                {
                    Err_9.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                    Err_9.AddErrorDescription($"Missing {PDOEnum.SPR_Sink_Max_PDP.DeclaredName()} element.");
                }
                else
                {
                    var eleSPR_Snk_MaxPdp = eleSPR_Snk_Max_Pdp.GetPDOSub_Element(PDOEnum.SPR_Sink_Max_PDP);
                    if (eleSPR_Snk_MaxPdp == null || eleSPR_Snk_MaxPdp.DecValue < 0)
                    {
                        Err_9.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_9.AddErrorDescription($"Missing {PDOEnum.SPR_Sink_Max_PDP.DeclaredName()} sub-element.");
                        return;
                    }

                    if ((eleSPR_Snk_MaxPdp.ParamValue > 100u)
                        || (eleSPR_Snk_MaxPdp.PdoType != PDOEnum.SPR_Sink_Max_PDP))
                    {
                        Err_9.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_9.AddErrorDescription($"Invalid {PDOEnum.SPR_Sink_Max_PDP.DeclaredName()} value: {eleSPR_Snk_MaxPdp.ParamValue}. Must be <= 100W.");
                    }

                    var eleSinkOprPdp = data.GetPDOElement(PDOEnum.SPR_Sink_Opr_Pdp);
                    if (eleSinkOprPdp == null || eleSinkOprPdp.DecValue < 0)
                    {
                        Err_9.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_9.AddErrorDescription($"Missing {PDOEnum.SPR_Sink_Opr_Pdp.DeclaredName()} element for comparison.");
                    }
                    else
                    {
                        var eleSinkOPDPVal = eleSinkOprPdp.GetPDOSub_Element(PDOEnum.SPR_Sink_Opr_Pdp);
                        // Uses the same sub-element fallback as ValidateSinkMinimumPDP. Example: a
                        // maximum of 45 with an operational PDP of 60 fails, while 60 with 60
                        // passes, since only a strictly smaller maximum fails.
                        uint sinkOPDPVal = (eleSinkOPDPVal == null || eleSinkOPDPVal.ParamValue < 0) ? eleSinkOprPdp.ParamValue : eleSinkOPDPVal.ParamValue;

                        if ((eleSPR_Snk_MaxPdp.ParamValue < sinkOPDPVal) || (eleSPR_Snk_MaxPdp.PdoType != PDOEnum.SPR_Sink_Max_PDP))
                        {
                            Err_9.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_9.AddErrorDescription($"Invalid {PDOEnum.SPR_Sink_Max_PDP.DeclaredName()} value: {eleSPR_Snk_MaxPdp.ParamValue} is less than {PDOEnum.SPR_Sink_Opr_Pdp.DeclaredName()}: {sinkOPDPVal}.");
                        }
                    }

                    VIFElementClass vifSupported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.pdc2_build_diff_spr_snk_Min3000_Max100);
                    // A missing VIF element returns before the VIF match and the reserved bits are
                    // checked.
                    if (vifSupported == null)
                    {
                        Err_9.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_9.AddErrorDescription($"Missing {USB_PD_Module_C2_Enums.pdc2_build_diff_spr_snk_Min3000_Max100.DeclaredName()} VIF field.");
                        return;
                    }

                    if ((eleSPR_Snk_MaxPdp.DecValue != vifSupported.SpecVal) || (eleSPR_Snk_MaxPdp.PdoType != PDOEnum.SPR_Sink_Max_PDP))
                    {
                        Err_9.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_9.AddErrorDescription($"Invalid {PDOEnum.SPR_Sink_Max_PDP.DeclaredName()} value: {eleSPR_Snk_MaxPdp.ParamValue}. Expected: {vifSupported.SpecVal}.");
                    }

                    var eleReserved = eleSPR_Snk_Max_Pdp.GetPDOSub_Element(PDOEnum.Reserved1);
                    if (eleReserved == null || eleReserved.DecValue < 0)
                    {
                        Err_9.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                        Err_9.AddErrorDescription($"Missing {PDOEnum.Reserved1.DeclaredName()} element.");
                    }
                    else
                    {
                        if ((eleReserved.ParamValue != 0u) || (eleReserved.ParamValue == uint.MaxValue))
                        {
                            Err_9.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_9.AddErrorDescription($"Invalid {PDOEnum.Reserved1.DeclaredName()} value: {eleReserved.ParamValue}. Expected: 0.");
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
        /// Reads the EPR-as-sink VIF status, turning a null into Status.Error, and returns it for
        /// the two EPR checks that follow. NotSupported requires the field to be 0. Supported
        /// requires it to be no more than EPR_Sink_Opr_PDP and 240, and at least the VIF minimum.
        /// Any other status checks only presence. An exception returns Status.Error, so the later
        /// EPR checks skip their value rules.
        /// </summary>
        private Status? Validate_EPRSinkMinimumPDP(PDOData data, PDMessage msgSinkCapExt)
        {
            try
            {
                // EPR Sink Minimum PDP EPR_Sink_Min_PDP
                var eleEPRSinkMinPDP = data.GetPDOElement(PDOEnum.EPR_Sink_Min_PDP);
                // eleEPRSinkMaxPDP holds the EPR operational PDP element, which is the value the
                // minimum is compared with.
                var eleEPRSinkMaxPDP = data.GetPDOElement(PDOEnum.EPR_Sink_Opr_PDP);
                Status? epr_supp_as_snk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.pdc2_epr_supp_as_snk) ?? Status.Error;
                // The status is returned even when the element is missing, so the other EPR checks
                // still apply their own rules.
                if (eleEPRSinkMinPDP == null || eleEPRSinkMinPDP.DecValue < 0)
                {
                    Err_10.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                    Err_10.AddErrorDescription($"Missing {PDOEnum.EPR_Sink_Min_PDP.DeclaredName()} element.");
                }
                else
                {
                    if (epr_supp_as_snk == Status.NotSupported)
                    {
                        if ((eleEPRSinkMinPDP.ParamValue != 0) || (eleEPRSinkMinPDP.PdoType != PDOEnum.EPR_Sink_Min_PDP))
                        {
                            Err_10.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_10.AddErrorDescription($"Invalid {PDOEnum.EPR_Sink_Min_PDP.DeclaredName()} value: {eleEPRSinkMinPDP.ParamValue}. Expected 0 when EPR is not supported.");
                        }
                    }
                    else if (epr_supp_as_snk == Status.Supported)
                    {
                        if (eleEPRSinkMaxPDP == null || eleEPRSinkMaxPDP.DecValue < 0)
                        {
                            Err_10.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_10.AddErrorDescription($"Missing {PDOEnum.EPR_Sink_Opr_PDP.DeclaredName()} element for comparison.");
                        }
                        else if (eleEPRSinkMinPDP.ParamValue > eleEPRSinkMaxPDP.ParamValue)
                        {
                            Err_10.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_10.AddErrorDescription($"Invalid {PDOEnum.EPR_Sink_Min_PDP.DeclaredName()} value: {eleEPRSinkMinPDP.ParamValue} is greater than " +
                                $"{PDOEnum.EPR_Sink_Opr_PDP.DeclaredName()}: {eleEPRSinkMaxPDP.ParamValue}.");
                        }
                        if (eleEPRSinkMinPDP.ParamValue > 240u)
                        {
                            Err_10.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_10.AddErrorDescription($"Invalid {PDOEnum.EPR_Sink_Min_PDP.DeclaredName()} value: {eleEPRSinkMinPDP.ParamValue}. Must be <= 240W.");
                        }

                        VIFElementClass vifEPRSnkMinPDP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.pdc2_eprsink_minpdp);
                        if (vifEPRSnkMinPDP == null)
                        {
                            Err_10.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_10.AddErrorDescription($"Missing VIF element for {USB_PD_Module_C2_Enums.pdc2_eprsink_minpdp.DeclaredName()}.");
                        }
                        else if (vifEPRSnkMinPDP.SpecVal > eleEPRSinkMinPDP.DecValue)
                        {
                            Err_10.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_10.AddErrorDescription($"Invalid {PDOEnum.EPR_Sink_Min_PDP.DeclaredName()} value: {eleEPRSinkMinPDP.ParamValue} and VIF value: {vifEPRSnkMinPDP.SpecVal}.");
                        }
                    }
                }
                return epr_supp_as_snk;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                return Status.Error;
            }
        }
        /// <summary>
        /// With Supported status, the field must equal the VIF pdc2_eprsink_optn_max_vif value and
        /// carry its own type, and NotSupported requires 0. Any other status, including Error from
        /// a failed lookup, checks only that the element exists.
        /// </summary>
        private void Validate_EPRSinkOperationalPDP(Status? eprSuppAsSnk, PDOData data, PDMessage msgSinkCapExt)
        {
            try
            {
                // EPR Sink Operational PDP EPR_Sink_Opr_PDP.
                var eleEPRSinkOprPDP = data.GetPDOElement(PDOEnum.EPR_Sink_Opr_PDP);
                if (eleEPRSinkOprPDP == null || eleEPRSinkOprPDP.DecValue < 0)
                {
                    Err_11.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                    Err_11.AddErrorDescription($"Missing {PDOEnum.EPR_Sink_Opr_PDP.DeclaredName()} element.");
                }
                else
                {
                    if (eprSuppAsSnk == Status.NotSupported)
                    {
                        if ((eleEPRSinkOprPDP.ParamValue != 0) || (eleEPRSinkOprPDP.PdoType != PDOEnum.EPR_Sink_Opr_PDP))
                        {
                            Err_11.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_11.AddErrorDescription($"Invalid {PDOEnum.EPR_Sink_Opr_PDP.DeclaredName()} value: {eleEPRSinkOprPDP.ParamValue}. Expected 0 when EPR is not supported.");
                        }
                    }
                    else if (eprSuppAsSnk == Status.Supported)
                    {
                        VIFElementClass vifEPRMinMaxPDP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.pdc2_eprsink_optn_max_vif);
                        if (vifEPRMinMaxPDP == null)
                        {
                            Err_11.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_11.AddErrorDescription($"Missing VIF element for {USB_PD_Module_C2_Enums.pdc2_eprsink_optn_max_vif.DeclaredName()}.");
                        }
                        else if ((eleEPRSinkOprPDP.DecValue != vifEPRMinMaxPDP.SpecVal) || (eleEPRSinkOprPDP.PdoType != PDOEnum.EPR_Sink_Opr_PDP))
                        {
                            Err_11.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_11.AddErrorDescription($"Invalid {PDOEnum.EPR_Sink_Opr_PDP.DeclaredName()} value: {eleEPRSinkOprPDP.ParamValue} and VIF value: " +
                                $"{vifEPRMinMaxPDP.SpecVal}.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        private void Validate_EPRSinkMaximumPDP(Status? eprSuppAsSnk, PDOData data, PDMessage msgSinkCapExt)
        {
            try
            {
                // EPR Sink Maximum PDP EPR_Sink_Max_PDP.
                var eleEPRSinkMaxPDP = data.GetPDOElement(PDOEnum.EPR_Sink_Max_PDP);
                // eleEPRMinPDP holds the EPR operational PDP element, which serves as the lower
                // bound for the maximum.
                var eleEPRMinPDP = data.GetPDOElement(PDOEnum.EPR_Sink_Opr_PDP);
                if (eleEPRSinkMaxPDP == null || eleEPRSinkMaxPDP.DecValue < 0)
                {
                    Err_12.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                    Err_12.AddErrorDescription($"Missing {PDOEnum.EPR_Sink_Max_PDP.DeclaredName()} element.");
                }
                else
                {
                    if (eprSuppAsSnk == Status.NotSupported)
                    {
                        // When EPR is not supported, the maximum must be 0 and carry its own type.
                        if ((eleEPRSinkMaxPDP.ParamValue != 0) || (eleEPRSinkMaxPDP.PdoType != PDOEnum.EPR_Sink_Max_PDP))
                        {
                            Err_12.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_12.AddErrorDescription($"Invalid {PDOEnum.EPR_Sink_Max_PDP.DeclaredName()} value: {eleEPRSinkMaxPDP.ParamValue}. Expected 0 when EPR is not supported.");
                        }
                    }
                    else if (eprSuppAsSnk == Status.Supported)
                    {
                        // Under Supported, the checks stop at the first missing operational
                        // element, wrong type or missing VIF element, and later rules are then not
                        // reported.
                        if (eleEPRMinPDP == null || eleEPRMinPDP.DecValue < 0)
                        {
                            Err_12.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_12.AddErrorDescription($"Missing {PDOEnum.EPR_Sink_Opr_PDP.DeclaredName()} element.");
                            return;
                        }

                        if (eleEPRSinkMaxPDP.PdoType != PDOEnum.EPR_Sink_Max_PDP)
                        {
                            Err_12.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_12.AddErrorDescription($"Invalid PDO type. Expected {PDOEnum.EPR_Sink_Max_PDP.DeclaredName()}.");
                            return;
                        }

                        // Example: a maximum of 140 with an operational PDP of 140 passes, and 120
                        // fails. A maximum of 250 then also fails the 240 limit, as a separate
                        // entry.
                        if (eleEPRSinkMaxPDP.ParamValue < eleEPRMinPDP.ParamValue)
                        {
                            Err_12.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_12.AddErrorDescription($"{PDOEnum.EPR_Sink_Max_PDP.DeclaredName()} [{eleEPRSinkMaxPDP.ParamValue}] shall be greater than or equal to " +
                                $"{PDOEnum.EPR_Sink_Opr_PDP.DeclaredName()} [{eleEPRMinPDP.ParamValue}].");
                        }

                        if (eleEPRSinkMaxPDP.ParamValue > 240u)
                        {
                            Err_12.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_12.AddErrorDescription($"{PDOEnum.EPR_Sink_Max_PDP.DeclaredName()} [{eleEPRSinkMaxPDP.ParamValue}] shall be less than or equal to 240.");
                        }

                        VIFElementClass vifEPRMaxPDP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.pdc2_eprsink_optn_max_min_pdp);
                        if (vifEPRMaxPDP == null)
                        {
                            Err_12.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_12.AddErrorDescription($"Missing VIF element for {USB_PD_Module_C2_Enums.pdc2_eprsink_optn_max_min_pdp.DeclaredName()}.");
                            return;
                        }

                        // This is an exact match with the VIF value, unlike the lower-bound rule
                        // used for the EPR minimum.
                        if (eleEPRSinkMaxPDP.DecValue != vifEPRMaxPDP.SpecVal)
                        {
                            Err_12.AddMessageInd(msgSinkCapExt.ActualGlobalIndex);
                            Err_12.AddErrorDescription($"{PDOEnum.EPR_Sink_Max_PDP.DeclaredName()} [{eleEPRSinkMaxPDP.ParamValue}] does not match the VIF value [{vifEPRMaxPDP.SpecVal}].");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion
    }
}
