/*
 * Checks every Sink_Capabilities message the device under test sent on port A against the port's
 * VIF data and against ordering and power rules, and gathers the findings into ten error elements
 * that feed one assertion. Each captured message goes through four steps: 1A compares the header's
 * data object count with the VIF, 1B checks the first PDO, 1C compares each later PDO field by
 * field with its VIF entry, and 1D checks voltage order, duplicates and power per PDO. InitTestRes
 * must run before Validate because it builds everything Validate writes into. UpdateCommonTestDesc
 * then grades the assertion, and AddTesttoMain hands the results on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using NorveVo;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2.common_check;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    class Common_Check_PD_12_Check_Sink_Capabilities : CommonCheck
    {
        #region Properties

        /// <summary>
        /// Filled by AddTesttoMain with this check's error elements after InitTestRes has created
        /// it.
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

        /// <summary>
        /// Top-level result for this check, created in InitTestRes. Validate writes warnings and
        /// notes to it directly, and AddTesttoMain nests Assertion1 under it.
        /// </summary>
        public override PDTestResult ValidationResult { get; set; }

        #endregion

        #region Constructor

        public Common_Check_PD_12_Check_Sink_Capabilities(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper)
            : base(objConfigHelper, objValHelper)
        {
            // The list is created once here and stays empty until InitTestRes appends the error
            // elements.
            ErrLst = new List<PD_Error_Element>();
        }

        #endregion

        #region Local Variable

        /// <summary>
        /// The single assertion this check reports. UpdateCommonTestDesc sets it to Pass or Warning
        /// from the error elements.
        /// </summary>
        PDTestResult Assertion1 = null;
        /// <summary>
        /// One error element per step or rule, all created in InitTestRes. Each finding adds a
        /// description and the global index of the offending message to one of them. Err1D to Err1j
        /// are written only by the step 1D code.
        /// </summary>
        PD_Error_Element Err1A = null, Err1B = null, Err1C = null, Err1D = null, Err1E = null, Err1F = null, Err1G = null, Err1H = null, Err1I = null, Err1j = null;
        /// <summary>
        /// Holds the ten error elements in the order 1A to 1j. Grading and reporting work from this
        /// list rather than from the individual fields.
        /// </summary>
        private List<PD_Error_Element> ErrLst = null;

        #endregion

        #region Validate Function

        /// <summary>
        /// Runs steps 1A to 1D for each captured sink capabilities message, and the parameters are
        /// not read. Because the try wraps the whole loop, an exception raised outside the step
        /// methods is logged and ends validation of any remaining messages.
        /// </summary>
        public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            try
            {
                // Cables pass without any message being inspected.
                if (ModuleHelper.DUTType == USBPDDeviceType.CABLE)
                {
                    ValidationResult.UpdateTestResult(TestResult.Pass);
                    ValidationResult.UpdateTestDesc("DUT type is cable");
                }
                else
                {
                    // The capability element supplies the expected PDO count through SpecVal in
                    // step 1A. When it is absent, no message is checked at all.
                    VIFElementClass vifModelCapSet = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Capability);

                    // Only messages sent by the device are kept, because those marked by
                    // IsTesterMsg are filtered out.
                    List<PDMessage> ObjDUTSinkCapList_P1 = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.FindAll(x => x.msgType == MsgType.SinkCapabilities && !x.IsTesterMsg);

                    List<KeyValuePair<int, PDModeDetails>> PDMoDet_KVP = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                    // Sink PDO VIF entries are keyed by 1-based PDO position, which matches the
                    // pdoIndex passed to CheckPDOElement.
                    Dictionary<int, VIFComplexType> VIFSnkPdo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSinkPDO();

                    Status? VIFHighCapSet = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.HighCapSet);

                    Status? VIFUnconsPowerVIFElement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.UnconstrainedPwrEn);

                    Status? VIFSwapToDFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DR_Swap_To_DFP_Supported);

                    Status? VIFSwapToUFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DR_Swap_To_UFP_Supported);

                    // A missing data role swap field gives a warning, but validation continues.
                    // Step 1B then expects the Data Role Swap bit to be 0 unless the other field
                    // is asserted, because a null Status never equals Asserted.
                    if (!VIFSwapToDFP.HasValue || !VIFSwapToUFP.HasValue)
                    {
                        ValidationResult.UpdateTestResult(TestResult.Warning);
                        ValidationResult.UpdateTestDesc("VIF field DR_Swap_To_DFP_Supported/DR_Swap_To_UFP_Supported is missing");
                    }

                    FRSwap? VIFFRSReqAsInitSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.FR_Swap_Reqd_Type_C_Current_As_Initial_Source);

                    if (vifModelCapSet != null)
                    {
                        // Each message is validated on its own, but findings from all messages
                        // build up in the same error elements.
                        for (int IndexMessage1 = 0; IndexMessage1 < ObjDUTSinkCapList_P1.Count; IndexMessage1++)
                        {
                            // The inherited UpdateTestRes flag is set to true again before each
                            // message.
                            UpdateTestRes = true;

                            PDMessage SinkCap = ObjDUTSinkCapList_P1[IndexMessage1];

                            if (SinkCap != null)
                            {
                                // Reserved is the fallback when the header gives no revision. Step
                                // 1A then records that PD mode details were not captured, and step
                                // 1B skips the FRS requirement check.
                                PD_Spec_Revision specRevision = PD_Spec_Revision.Reserved;

                                var ids = UsbPDHelper.GetHeaderDetails(SinkCap.Header, SinkCap.sopType, SinkCap.msgType).GetPDOElement(PDOEnum.SpecRev_Temp, "");

                                // The header value is cast straight to PD_Spec_Revision, so only
                                // values matching Rev_2_0 or Rev_3_0 lead to a count comparison in
                                // step 1A.
                                if (ids.PdoType == PDOEnum.SpecRev_Temp)
                                    specRevision = (PD_Spec_Revision)ids.DecValue;
                                else
                                {
                                    ValidationResult.UpdateTestResult(TestResult.Information);
                                    ValidationResult.UpdateTestDesc("Couldn't capture PD mode", -1, false);
                                }

                                // The four steps write to separate error elements and do not use
                                // each other's results. Each one catches its own exceptions, so a
                                // failure in one still lets the next step run.
                                Step1AValidation(vifModelCapSet, specRevision, VIFSnkPdo, SinkCap);

                                step1BValidation(VIFSnkPdo, VIFHighCapSet, VIFUnconsPowerVIFElement, VIFSwapToDFP, VIFSwapToUFP, VIFFRSReqAsInitSrc, SinkCap, specRevision);

                                Step1CValidation(VIFSnkPdo, SinkCap);

                                Step1D_1I_1J_Validation(SinkCap);
                            }
                        }
                    }
                    else
                    {
                        // Without the capability element, consumer-only devices get no entry,
                        // while every other device type gets a warning on the overall result.
                        if (ModuleHelper.DUTType != USBPDDeviceType.CONSUMER_ONLY)
                        {
                            ValidationResult.UpdateTestResult(TestResult.Warning);
                            ValidationResult.UpdateTestDesc("VIF field FR_Swap_Reqd_Type_C_Current_As_Initial_Source is missing");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #region Step 1C

        /// <summary>
        /// Compares PDOs from the second onward with the VIF sink PDO at the same 1-based position;
        /// step 1B covers the first PDO. For example, a message with three PDOs visits i = 1 and 2
        /// and looks up VIF keys 2 and 3.
        /// </summary>
        private void Step1CValidation(Dictionary<int, VIFComplexType> VIFSnkPdo, PDMessage SinkCap)
        {
            try
            {
                if (VIFSnkPdo != null)
                {
                    for (int i = 1; i < SinkCap.PdoList.Count; i++)
                    {
                        // The message's supply type is read first so it can be compared with the
                        // type declared in the VIF entry before any field is checked.
                        PowerSupplyType SupplyType = (PowerSupplyType)(int)SinkCap.PdoList[i].GetPDOElement(PDOEnum.PowerSupplyType, "").ParamValue;

                        VIFComplexType vifElem = null;

                        // A PDO with no VIF entry is only written to the debug log, not to Err1C,
                        // so it adds no finding in this step.
                        if (VIFSnkPdo.TryGetValue((i + 1), out vifElem) == false)
                        {
                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, string.Format("VIFSnkPDO not found for index {0}", (i + 1)), DebLogIdentifier.None);
                            continue;
                        }

                        PowerSupplyType? vifSupplyType = vifElem.GetVifElement(USB_PD_Module_C2_Enums.Snk_Vif_PowerSupply_Type_X);

                        // A null VIF supply type also counts as a mismatch. On a mismatch the
                        // field checks are skipped, so only PDOs whose declared type agrees are
                        // compared field by field.
                        if (vifSupplyType != SupplyType)
                        {
                            Err1C.AddErrorDescription(string.Format(@"Mismatch in Supply Type. PD Message: {0} and VIF: {1}", SupplyType.DeclaredName(), vifSupplyType?.DeclaredName()));
                            Err1C.AddMessageInd(SinkCap.ActualGlobalIndex);
                            continue;
                        }

                        // Each branch checks the fields of one PDO layout against the VIF entry.
                        // Each branch method catches its own exceptions, so one bad VIF entry does
                        // not stop the remaining PDOs.
                        switch (SupplyType)
                        {
                            case PowerSupplyType.FixedSupply:
                                ValidateStep1CFixed(vifElem, SinkCap, (i + 1));
                                break;

                            case PowerSupplyType.VariableSupply:
                                ValidateStep1CVariable(vifElem, SinkCap, (i + 1));
                                break;

                            case PowerSupplyType.Battery:
                                ValidateStep1CBattery(vifElem, SinkCap, (i + 1));
                                break;

                            case PowerSupplyType.AugmentedPowerdataObject:
                                ValidateStep1CAugmentedPDO(vifElem, SinkCap, (i + 1));
                                break;

                            // Reached only when the message's type is outside the four handled
                            // supply types, because the VIF type has already matched it.
                            default:
                                Err1C.AddMessageInd(SinkCap.ActualGlobalIndex);
                                Err1C.AddErrorDescription(string.Format(@"Incorrect Supply Type: {0}", SupplyType.DeclaredName()));
                                break;
                        }
                    }
                }
                else
                {
                    ValidationResult.UpdateTestResult(TestResult.Information);
                    ValidationResult.UpdateTestDesc("VIF value for Sink PDO is missing");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                Err1C.AddErrorDescription("Step1C: Incomplete");
                Err1C.AddMessageInd(SinkCap.ActualGlobalIndex);
            }
        }

        /// <summary>
        /// Expects the reserved field to be 0, and the voltage and maximum operating current to
        /// equal the decoded VIF values, with any mismatch going to Err1C through CheckPDOElement.
        /// If reading a VIF value throws, the exception is logged and the remaining fields of this
        /// PDO are not checked.
        /// </summary>
        private void ValidateStep1CFixed(VIFComplexType VIFSnkPDO, PDMessage SinkCap, int pdoIndex)
        {
            try
            {
                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.Reserved, 0, SinkCap, pdoIndex);

                var vifVoltage = VIFSnkPDO.GetVifElement(USB_PD_Module_C2_Enums.Snk_Vif_x_Voltage);

                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.Voltage, vifVoltage.DecodedVal, SinkCap, pdoIndex);

                var vifcurrentmax = VIFSnkPDO.GetVifElement(USB_PD_Module_C2_Enums.Snk_Vif_Maximum_x_Current);

                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.MaximumOperatingCurrent, vifcurrentmax.DecodedVal, SinkCap, pdoIndex);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Variable PDOs compare minimum voltage, maximum voltage and maximum operating current
        /// with the VIF. An exception stops the checks that come after it for this PDO only.
        /// </summary>
        private void ValidateStep1CVariable(VIFComplexType VIFSnkPDO, PDMessage SinkCap, int pdoIndex)
        {
            try
            {
                var vifMinimumx_Voltage = VIFSnkPDO.GetVifElement(USB_PD_Module_C2_Enums.Snk_Vif_Minimum_x_Voltage);

                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.MinimumVoltage, vifMinimumx_Voltage.DecodedVal, SinkCap, pdoIndex);

                var vifMaximumx_Voltage = VIFSnkPDO.GetVifElement(USB_PD_Module_C2_Enums.Snk_Vif_Maximum_x_Voltage);

                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.MaximumVoltage, vifMaximumx_Voltage.DecodedVal, SinkCap, pdoIndex);

                var vifcurrentmax = VIFSnkPDO.GetVifElement(USB_PD_Module_C2_Enums.Snk_Vif_Maximum_x_Current);

                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.MaximumOperatingCurrent, vifcurrentmax.DecodedVal, SinkCap, pdoIndex);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Battery PDOs share the voltage range checks with variable PDOs. In place of current,
        /// they compare operational power with the VIF maximum power element.
        /// </summary>
        private void ValidateStep1CBattery(VIFComplexType VIFSnkPDO, PDMessage SinkCap, int pdoIndex)
        {
            try
            {
                var vifMinimumx_Voltage = VIFSnkPDO.GetVifElement(USB_PD_Module_C2_Enums.Snk_Vif_Minimum_x_Voltage);

                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.MinimumVoltage, vifMinimumx_Voltage.DecodedVal, SinkCap, pdoIndex);

                var vifMaximumx_Voltage = VIFSnkPDO.GetVifElement(USB_PD_Module_C2_Enums.Snk_Vif_Maximum_x_Voltage);

                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.MaximumVoltage, vifMaximumx_Voltage.DecodedVal, SinkCap, pdoIndex);

                var vifMax_x_Power = VIFSnkPDO.GetVifElement(USB_PD_Module_C2_Enums.Snk_Vif_Max_x_Power);

                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.OperationalPower, vifMax_x_Power.DecodedVal, SinkCap, pdoIndex);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Expects the programmable power supply type field and three reserved fields to be 0, with
        /// the reserved fields told apart by the last argument. It then compares the voltage range
        /// and maximum current with the VIF.
        /// </summary>
        private void ValidateStep1CAugmentedPDO(VIFComplexType VIFSnkPDO, PDMessage SinkCap, int pdoIndex)
        {
            try
            {
                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.ProgrammablePowerSupplyType, 0, SinkCap, pdoIndex);

                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.Reserved, 0, SinkCap, pdoIndex, "", "27");

                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.Reserved, 0, SinkCap, pdoIndex, "", "16");

                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.Reserved, 0, SinkCap, pdoIndex, "", "7");

                var vifSnk_Minimum_Voltage = VIFSnkPDO.GetVifElement(USB_PD_Module_C2_Enums.Snk_Vif_Minimum_x_Voltage);

                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.MinimumVoltage, vifSnk_Minimum_Voltage.DecodedVal, SinkCap, pdoIndex);

                var vifSnk_Vif_Maximum_Voltage = VIFSnkPDO.GetVifElement(USB_PD_Module_C2_Enums.Snk_Vif_Maximum_x_Voltage);

                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.MaximumVoltage, vifSnk_Vif_Maximum_Voltage.DecodedVal, SinkCap, pdoIndex);

                var vifSnk_Maximum_Current = VIFSnkPDO.GetVifElement(USB_PD_Module_C2_Enums.Snk_Vif_Maximum_x_Current);

                m_ObjValHelper.CheckPDOElement(Err1C, PDOEnum.MaximumCurrent, vifSnk_Maximum_Current.DecodedVal, SinkCap, pdoIndex);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion

        #region Step 1B

        /// <summary>
        /// Checks the first PDO of the message, which is always addressed as pdoIndex 1, and
        /// nothing is checked when the message has no PDOs. Expected values come from the device
        /// type and VIF flags. When TryGetVIFElementStatus_New reports a flag as unavailable, only
        /// the check that depends on that flag is skipped.
        /// </summary>
        private void step1BValidation(Dictionary<int, VIFComplexType> VIFSnkPdo, Status? HighCapSet,
            Status? UnconsPoweVIF, Status? SwapToDFP, Status? SwapToUFP, FRSwap? FRSReqAsInitSrc, PDMessage SinkCap, PD_Spec_Revision SpecRev)
        {
            try
            {
                if (SinkCap.PdoList.Count > 0)
                {
                    m_ObjValHelper.CheckPDOElement(Err1B, PDOEnum.SupplyType, 1, SinkCap, 1);

                    int Val = 0;

                    // The expected value is 1 for DRP, UFP and consumer-only devices and 0 for
                    // every other device type.
                    if (ModuleHelper.DUTType_P1 == USBPDDeviceType.DRP || ModuleHelper.DUTType_P1 == USBPDDeviceType.UFP ||
                        ModuleHelper.DUTType_P1 == USBPDDeviceType.CONSUMER_ONLY)
                    {
                        Val = 1;
                    }

                    m_ObjValHelper.CheckPDOElement(Err1B, PDOEnum.FrsRequired, Val, SinkCap, 1);

                    bool Step1BResult = ModuleHelper.TryGetVIFElementStatus_New(HighCapSet, ValidationResult, USB_PD_Module_C2_Enums.HighCapSet);

                    if (Step1BResult)
                    {
                        // Asserted maps to 1 and any other status to 0; unconstrained power below
                        // uses the same mapping.
                        int Valdata = HighCapSet == Status.Asserted ? 1 : 0;

                        m_ObjValHelper.CheckPDOElement(Err1B, PDOEnum.HigherCapability, Valdata, SinkCap, 1);
                    }

                    bool Step1BUnconsPoweVIF = ModuleHelper.TryGetVIFElementStatus_New(UnconsPoweVIF, ValidationResult, USB_PD_Module_C2_Enums.UnconstrainedPwrEn);

                    if (Step1BUnconsPoweVIF)
                    {
                        int Valdata = UnconsPoweVIF == Status.Asserted ? 1 : 0;

                        m_ObjValHelper.CheckPDOElement(Err1B, PDOEnum.UnconstrainedPower, Valdata, SinkCap, 1);
                    }

                    int Val1 = 0;

                    // Expected to be 1 if the device may swap data role in either direction, and 0
                    // otherwise, including when both fields are missing.
                    if (SwapToDFP == Status.Asserted || SwapToUFP == Status.Asserted)
                        Val1 = 1;

                    m_ObjValHelper.CheckPDOElement(Err1B, PDOEnum.DataRoleSwap, Val1, SinkCap, 1);

                    bool FRSReqAsInitSrcVal = ModuleHelper.TryGetVIFElementStatus_New(FRSReqAsInitSrc, ValidationResult, USB_PD_Module_C2_Enums.FR_Swap_Reqd_Type_C_Current_As_Initial_Source);

                    // The FRS requirement field is compared only for Rev 3.0 messages, passing the
                    // enum value as its integer. For any other revision this field is not checked,
                    // even when the VIF value is present.
                    if (FRSReqAsInitSrcVal)
                    {
                        if (SpecRev == PD_Spec_Revision.Rev_3_0)
                        {
                            m_ObjValHelper.CheckPDOElement(Err1B, PDOEnum.FrsRequirement, (int)FRSReqAsInitSrc.Value, SinkCap, 1);
                        }
                    }

                    m_ObjValHelper.CheckPDOElement(Err1B, PDOEnum.ProgrammablePowerSupplyType, 0, SinkCap, 1);

                    // The first PDO must report voltage 5 whatever the VIF says; only its current
                    // is taken from the VIF.
                    m_ObjValHelper.CheckPDOElement(Err1B, PDOEnum.Voltage, 5, SinkCap, 1);

                    // Reads the maximum current of VIF sink PDO 1. A null dictionary gives null,
                    // and TryGetVIFElementStatus_New decides whether that skips the check. A
                    // missing key 1 makes the indexer throw, and the catch then marks Step-1B as
                    // incomplete.
                    var VIFSnk_Vif_Maximum_Voltage = VIFSnkPdo?[1].GetVifElement(USB_PD_Module_C2_Enums.Snk_Vif_Maximum_x_Current);

                    bool ReadVif = ModuleHelper.TryGetVIFElementStatus_New(VIFSnk_Vif_Maximum_Voltage, ValidationResult, USB_PD_Module_C2_Enums.Snk_Vif_Maximum_x_Current);

                    if (ReadVif)
                    {
                        m_ObjValHelper.CheckPDOElement(Err1B, PDOEnum.Current, VIFSnk_Vif_Maximum_Voltage.DecodedVal, SinkCap, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends this step for the message, so checks after the failing one do
                // not run, and the step is recorded as incomplete against the message index.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                Err1B.AddErrorDescription("Step-1B: Incomplete");
                Err1B.AddMessageInd(SinkCap.ActualGlobalIndex);
            }
        }

        #endregion

        #region Step 1A

        /// <summary>
        /// Compares the header's data object count with the PDO count that the VIF capability
        /// element declares in SpecVal. The rule used depends on the spec revision.
        /// </summary>
        private void Step1AValidation(VIFElementClass VIFSnkPDOs, PD_Spec_Revision specRevision, Dictionary<int, VIFComplexType> VIFSnkPdo, PDMessage SinkCap)
        {
            try
            {
                var PDOIDs = UsbPDHelper.GetHeaderDetails(SinkCap.Header, SinkCap.sopType, SinkCap.msgType).GetPDOElement(PDOEnum.DataObjectCount, "");

                if (PDOIDs.PdoType == PDOEnum.DataObjectCount)
                {
                    // A count of 0 is reported, but the revision comparison below still runs.
                    if (PDOIDs.ParamValue == 0)
                    {
                        Err1A.AddMessageInd(SinkCap.ActualGlobalIndex);
                        Err1A.AddErrorDescription(string.Format(@"Number of Data object count: {0}", PDOIDs.ParamValue));
                    }

                    // For Rev 2.0, the SPR PPS sink PDOs listed in the VIF are subtracted from the
                    // VIF count before comparing. For example, a VIF count of 4 with one SPR PPS
                    // APDO expects 3 data objects.
                    if (specRevision == PD_Spec_Revision.Rev_2_0)
                    {
                        var SnkPPSPDO = VIFSnkPdo.Values.ToList().FindAll(new Predicate<VIFComplexType>(x => 
                        x.GetVifElement(USB_PD_Module_C2_Enums.Snk_Vif_PowerSupply_Type_X) == PowerSupplyType.AugmentedPowerdataObject && 
                        x.GetVifElement(USB_PD_Module_C2_Enums.Snk_Vif_ProgrammablePower_Supply_Type_X) == ProgrammablePowerSupplyType.SprProgrammablePowerSupply));

                        if (SnkPPSPDO != null)
                        {
                            if (!((VIFSnkPDOs.SpecVal - (ulong)SnkPPSPDO.Count) == PDOIDs.ParamValue))
                            {
                                Err1A.AddMessageInd(SinkCap.ActualGlobalIndex);
                                Err1A.AddErrorDescription(
                                    string.Format(
                                        @"Mismatch in number of Data object count: PD Message: {0} ,VIF: {1} and PPS PDO: {2}", PDOIDs.ParamValue,
                                        VIFSnkPDOs.SpecVal, SnkPPSPDO.Count));
                            }
                        }
                    }
                    else if (specRevision == PD_Spec_Revision.Rev_3_0)
                    {
                        // For Rev 3.0, the header count must equal the VIF count exactly.
                        if (!(((ulong)VIFSnkPDOs.SpecVal) == PDOIDs.ParamValue))
                        {
                            Err1A.AddMessageInd(SinkCap.ActualGlobalIndex);
                            Err1A.AddErrorDescription(
                                string.Format(@"Mismatch in number of Data object count: PD Message: {0} and VIF: {1}", PDOIDs.ParamValue, VIFSnkPDOs.SpecVal));
                        }
                    }
                    else
                    {
                        // Any other revision, including the Reserved fallback, is reported as
                        // missing PD mode details.
                        Err1A.AddMessageInd(SinkCap.ActualGlobalIndex);
                        Err1A.AddErrorDescription("PD Mode details is not captured");
                    }
                }
                else
                {
                    // The header gave no data object count field, so no comparison is possible.
                    Err1A.AddMessageInd(SinkCap.ActualGlobalIndex);
                    Err1A.AddErrorDescription("Number of Data Object field is missing");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                Err1A.AddErrorDescription("Step-1A: Incomplete");
                Err1A.AddMessageInd(SinkCap.ActualGlobalIndex);
            }
        }

        #endregion

        #endregion

        #region Update Test Result Data to ClassObject

        /// <summary>
        /// Must run before Validate, because it creates the result objects and every error element
        /// that Validate writes into, then appends them to ErrLst. Each call appends another ten
        /// elements to the same list.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                // Both the error list and the overall result are tagged with the Sink_Capablities
                // check type.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.Sink_Capablities);

                ValidationResult = new PDTestResult(CommonValTypeEn.Sink_Capablities.DeclaredName(), "");

                Assertion1 = new PDTestResult("Sink capabilities fields check", "");
                // The identifier reported with this assertion.
                Assertion1.TestAssertionDesc = "COMMON.CHECK.PD.12#1";

                #region Err1A

                Err1A = new PD_Error_Element("Mismatch in Number of Data Objects field");

                // The description ID links each error element to its report text, and every
                // element below follows the same pattern.
                Err1A.UpdateDescriptionID(CommonCheck_PD_Error.PD_12_1_PD_Err_1A);

                #endregion

                #region Err1B

                Err1B = new PD_Error_Element("First Sink PDO");

                Err1B.UpdateDescriptionID(CommonCheck_PD_Error.PD_12_1_PD_Err_1B);

                #endregion

                #region Err1C

                Err1C = new PD_Error_Element("VIF consistency check");

                Err1C.UpdateDescriptionID(CommonCheck_PD_Error.PD_12_1_PD_Err_1C);

                #endregion

                #region Err1D

                Err1D = new PD_Error_Element("Power Rules");

                Err1D.UpdateDescriptionID(CommonCheck_PD_Error.PD_12_1_PD_Err_1D);

                #endregion

                #region Err1E

                Err1E = new PD_Error_Element("PDO Sequence");

                Err1E.UpdateDescriptionID(CommonCheck_PD_Error.PD_12_1_PD_Err_1E);

                #endregion

                #region Err1F

                Err1F = new PD_Error_Element("Fixed PDO's");

                Err1F.UpdateDescriptionID(CommonCheck_PD_Error.PD_12_1_PD_Err_1F);

                #endregion

                #region Err1G

                Err1G = new PD_Error_Element("Variable PDo's");

                Err1G.UpdateDescriptionID(CommonCheck_PD_Error.PD_12_1_PD_Err_1G);

                #endregion

                #region Err1H

                Err1H = new PD_Error_Element("Battery PDO's");

                Err1H.UpdateDescriptionID(CommonCheck_PD_Error.PD_12_1_PD_Err_1H);

                #endregion

                #region Err1I

                Err1I = new PD_Error_Element("PPS PDO's");

                Err1I.UpdateDescriptionID(CommonCheck_PD_Error.PD_12_1_PD_Err_1I);

                #endregion

                #region Err1J

                Err1j = new PD_Error_Element("NO AVS APDO types");

                Err1j.UpdateDescriptionID(CommonCheck_PD_Error.PD_12_3_PD_Err_1B);

                #endregion

                // ErrLst keeps this order, and that is the order passed to
                // MapPDPacketandErrorDescToTestResult and AddCommChkElement.
                ErrLst.Add(Err1A);
                ErrLst.Add(Err1B);
                ErrLst.Add(Err1C);
                ErrLst.Add(Err1D);
                ErrLst.Add(Err1E);
                ErrLst.Add(Err1F);
                ErrLst.Add(Err1G);
                ErrLst.Add(Err1H);
                ErrLst.Add(Err1I);
                ErrLst.Add(Err1j);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Grades Assertion1 after validation. It is Pass when no error element holds any message
        /// index and Warning otherwise, so findings never turn this assertion into a Fail. The
        /// error elements' messages and descriptions are then mapped onto the assertion.
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                var errlstcheck = ErrLst.Find(new Predicate<PD_Error_Element>(x => x.MsgInd.Count > 0));

                if (errlstcheck == null)
                {
                    Assertion1.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    Assertion1.UpdateTestResult(TestResult.Warning);
                }

                MapPDPacketandErrorDescToTestResult(Assertion1, ErrLst);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Hands the error elements to the element list and nests Assertion1 under
        /// ValidationResult. It relies on InitTestRes having created both.
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                ObjErrResults_EleLst.AddCommChkElement(ErrLst);

                ValidationResult.AddTest(Assertion1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion

        #region Step1D_1I_1J_Validation

        /// <summary>
        /// Walks every PDO of the message in order and sends each to a helper chosen by supply
        /// type. The helper checks ordering and duplicates within that type and returns the PDO's
        /// power, which is then compared with the VIF PD_Power_As_Sink value. The per-type lists
        /// are local, so the ordering and duplicate rules apply within one message only.
        /// </summary>
        private void Step1D_1I_1J_Validation(PDMessage msgDUTSnkCap)
        {
            try
            {
                var vifMAxPPSPower = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_Power_As_Sink);

                List<double> FixSuppVlt = new List<double>();
                List<PDOVoltageRange> VarVlt = new List<PDOVoltageRange>();
                List<PDOVoltageRange> BatVlt = new List<PDOVoltageRange>();
                List<PDOVoltageRange> APDOVlt = new List<PDOVoltageRange>();

                // A value of -1 marks a power that could not be computed.
                double Power = -1;

                for (int i = 0; i < msgDUTSnkCap.PdoList.Count; i++)
                {
                    PowerSupplyType SupplyType = (PowerSupplyType)(int)msgDUTSnkCap.PdoList[i].GetPDOElement(PDOEnum.PowerSupplyType, "").DecValue;

                    // Minimum and maximum voltage are read for every PDO, but fixed PDOs ignore
                    // them and take their voltage from the Voltage field.
                    double MinVlt = msgDUTSnkCap.PdoList[i].GetPDOElement(PDOEnum.MinimumVoltage, "").DecValue;
                    double MaxVlt = msgDUTSnkCap.PdoList[i].GetPDOElement(PDOEnum.MaximumVoltage, "").DecValue;

                    PDOVoltageRange VltRange = new PDOVoltageRange(MinVlt, MaxVlt);

                    // Each helper appends to its own list, so voltage order is tracked separately
                    // for each supply type.
                    switch (SupplyType)
                    {
                        case PowerSupplyType.FixedSupply:
                            Power = ValidateFixedPDO(msgDUTSnkCap, i, FixSuppVlt);
                            break;

                        case PowerSupplyType.VariableSupply:
                            Power = ValidateVariablePDO(msgDUTSnkCap, i, MaxVlt, VltRange, VarVlt);
                            break;

                        case PowerSupplyType.Battery:
                            Power = ValidateBatteryPDO(msgDUTSnkCap, i, VltRange, BatVlt);
                            break;

                        case PowerSupplyType.AugmentedPowerdataObject:
                            Power = ValidateAugmentedPDO(msgDUTSnkCap, i, MaxVlt, VltRange, APDOVlt);
                            break;

                        default:
                            // An unknown supply type is recorded in Err1A. Because Power stays -1,
                            // it also produces the Err1D note below.
                            Err1A.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                            Err1A.AddErrorDescription(string.Format(@"Incorrect Supply Type: {0}.", SupplyType.DeclaredName()));
                            break;
                    }

                    if (Power != -1)
                    {
                        if (vifMAxPPSPower != null)
                        {
                            // For example, a fixed PDO decoding to voltage 5 and current 3 gives
                            // Power 15. If PD_Power_As_Sink decodes to 10, Err1D records "Obtained
                            // Power: 15W"; equal values pass.
                            if (Power > vifMAxPPSPower.DecodedVal)
                            {
                                Err1D.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                                Err1D.AddErrorDescription(string.Format(@"Obtained Power: {0}W", Power));
                            }
                        }
                        else
                        {
                            Err1D.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                            Err1D.AddErrorDescription("VIF field PD_Power_As_Sink is missing");
                        }
                    }
                    else
                    {
                        // Power stays -1 when a helper threw or when an APDO was not SPR PPS, such
                        // as an AVS APDO.
                        Err1D.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                        Err1D.AddErrorDescription("Couldn't validate PDP power as sink");
                    }

                    // Reset so that a PDO whose branch never sets Power, as in the default case,
                    // is not judged with the previous PDO's value.
                    Power = -1;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                Err1D.AddErrorDescription("Step1D: Incomplete");
                Err1D.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
            }
        }

        /// <summary>
        /// Checks that fixed voltages rise and do not repeat, then returns voltage times maximum
        /// operating current. The local named MinVoltage holds the fixed Voltage field.
        /// </summary>
        private double ValidateFixedPDO(PDMessage msgDUTSnkCap, int k, List<double> FixSuppVlt)
        {
            double Power = -1;

            try
            {
                double MinVoltage = msgDUTSnkCap.PdoList[k].GetPDOElement(PDOEnum.Voltage, "").DecValue;

                if (FixSuppVlt.Count > 0)
                {
                    // Compared only with the last voltage accepted, so a strictly lower value is
                    // flagged. An equal value passes here and is caught as a duplicate below.
                    if (FixSuppVlt.Last() > MinVoltage)
                    {
                        Err1E.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                        Err1E.AddErrorDescription("Fixed Supply voltage is not in Increasing order");
                    }
                }

                // Duplicates are not appended, so the list holds distinct voltages. For example,
                // voltages 5, 9, 5 flag the third in Err1E because 9 is above 5, and in Err1F
                // because 5 is already listed.
                if (FixSuppVlt.Contains(MinVoltage))
                {
                    Err1F.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                    Err1F.AddErrorDescription("Two Fixed PDO's has same voltage");
                }
                else
                {
                    FixSuppVlt.Add(MinVoltage);
                }

                Power = MinVoltage * msgDUTSnkCap.PdoList[k].GetPDOElement(PDOEnum.MaximumOperatingCurrent, "").DecValue;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return Power;
        }

        /// <summary>
        /// Checks that variable PDO minimum voltages do not fall and flags a repeated range in
        /// Err1G. It returns maximum voltage times maximum operating current. Temp refers to the
        /// same list as VarVlt.
        /// </summary>
        private double ValidateVariablePDO(PDMessage msgDUTSnkCap, int k, double MaxVlt, PDOVoltageRange VltRange, List<PDOVoltageRange> VarVlt)
        {
            double Power = -1;

            try
            {
                List<PDOVoltageRange> Temp = VarVlt;
                string Err = "Variable Minimum voltage";
                bool IsMAx = false;

                VltRange = CheckStep1E(msgDUTSnkCap, VltRange, Temp, Err, IsMAx);

                // List.Contains uses the range type's equality, so what counts as the same voltage
                // depends on how PDOVoltageRange defines Equals.
                if (VarVlt.Contains(VltRange))
                {
                    Err1G.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                    Err1G.AddErrorDescription("Two Variable PDO's has same voltage");
                }
                else
                    VarVlt.Add(VltRange);

                Power = MaxVlt * msgDUTSnkCap.PdoList[k].GetPDOElement(PDOEnum.MaximumOperatingCurrent, "").DecValue;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return Power;
        }

        /// <summary>
        /// Uses the same ordering and duplicate rules as variable PDOs, kept in a separate list.
        /// The power returned is the PDO's operational power field as read, not a product.
        /// </summary>
        private double ValidateBatteryPDO(PDMessage msgDUTSnkCap, int k, PDOVoltageRange VltRange, List<PDOVoltageRange> BatVlt)
        {
            double Power = -1;

            try
            {
                List<PDOVoltageRange> Temp = BatVlt;
                string Err = "Battery Minimum voltage";
                bool IsMAx = false;

                VltRange = CheckStep1E(msgDUTSnkCap, VltRange, Temp, Err, IsMAx);

                if (BatVlt.Contains(VltRange))
                {
                    Err1H.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                    Err1H.AddErrorDescription("Two Battery PDO's has same voltage");
                }
                else
                    BatVlt.Add(VltRange);

                Power = msgDUTSnkCap.PdoList[k].GetPDOElement(PDOEnum.OperationalPower, "").DecValue;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return Power;
        }

        /// <summary>
        /// Only SPR PPS APDOs are checked and given a power, and an AVS APDO is reported in Err1j.
        /// Every type other than SPR PPS returns -1, which step 1D reports as power it could not
        /// validate.
        /// </summary>
        private double ValidateAugmentedPDO(PDMessage msgDUTSnkCap, int k, double MaxVlt, PDOVoltageRange VltRange, List<PDOVoltageRange> APDOVlt)
        {
            double Power = -1;

            try
            {
                var ppst = (ProgrammablePowerSupplyType)(int)msgDUTSnkCap.PdoList[k].GetPDOElement(PDOEnum.ProgrammablePowerSupplyType, "").DecValue;

                if (ppst == ProgrammablePowerSupplyType.SprProgrammablePowerSupply)
                {
                    List<PDOVoltageRange> Temp = APDOVlt;
                    string Err = "APDO Maximum voltage";
                    bool IsMAx = true;

                    // APDO ordering is judged on maximum voltage rather than minimum.
                    VltRange = CheckStep1E(msgDUTSnkCap, VltRange, Temp, Err, IsMAx);

                    if (APDOVlt.Contains(VltRange))
                    {
                        Err1I.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                        Err1I.AddErrorDescription("Two Augmented PDO's has same voltage");
                    }

                    // Unlike the other helpers, this one appends the range even when it repeats an
                    // earlier one.
                    APDOVlt.Add(VltRange);

                    // Power is the PPS nominal voltage that the helper derives from the maximum
                    // voltage, multiplied by the maximum current.
                    MaxVlt = m_ObjValHelper.GetPPSFixedNominalVoltage(MaxVlt);

                    Power = MaxVlt * msgDUTSnkCap.PdoList[k].GetPDOElement(PDOEnum.MaximumCurrent, "").DecValue;
                }
                else if (ppst == ProgrammablePowerSupplyType.AvsProgrammablePowerSupply)
                {
                    Err1j.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                    Err1j.AddErrorDescription("AVS APDO type found");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return Power;
        }

        /// <summary>
        /// Flags Err1E when the current range's minimum is below the previous range's minimum, or
        /// its maximum below the previous maximum when IsMaxVlt is true; only the last list entry
        /// is compared. For example, a previous minimum of 9 and a current one of 5 adds ErrDesc
        /// followed by "is not in Increasing order". An empty list skips the check, and the range
        /// is returned unchanged.
        /// </summary>
        private PDOVoltageRange CheckStep1E(PDMessage msgDUTSrcCap, PDOVoltageRange VltRange, List<PDOVoltageRange> Temp, string ErrDesc, bool IsMaxVlt)
        {
            try
            {
                if (Temp.Count > 0)
                {
                    double preVal = Temp.Last().MinVoltage;
                    double curVal = VltRange.MinVoltage;

                    if (IsMaxVlt)
                    {
                        preVal = Temp.Last().MaxVoltage;
                        curVal = VltRange.MaxVoltage;
                    }

                    if (preVal > curVal)
                    {
                        Err1E.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err1E.AddErrorDescription(ErrDesc + " is not in Increasing order");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return VltRange;
        }
        #endregion
    }
}
