/*
 * Checks how a USB PD port partner answers host-initiated Get_Source_Info messages in the captured
 * port A trace and records one test-condition result per supported PD mode. Validate runs the
 * shared checks, stops on a PC/CP assertion, then walks the PD modes in order with a rotating
 * counter that picks the check IDs, the AMS lookup and which data-object rules apply. For each
 * mode, ValidateGetSourceInfoSequence finds the request AMS and its reply, and
 * ValidateGetSourceInforResponse grades the reply type against VIF port settings. ValidateSIDO
 * then checks the two Source_Info data objects against VIF values and against PDP figures that
 * GetReportedMaxPdp derives from the first message of the preceding AttachDetachCompletion AMS.
 * Entries added to the helper's shared IgnoreList suppress PDO-number checks for every mode and
 * SOP' VDM checks on the third check.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using TestCaseHelper;
using static USB_PDModule.ModuleHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Runs as a PD2_USBIF test case. The captive-cable VIF status is read once at construction. It
    /// sets how many Get_Source_Info checks rotate per cycle, and it selects which PDP rules the
    /// second check applies.
    /// </summary>
    internal class TEST_PD_PROT_SRC3_14_Source_Info : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Starts as NA. Pass limits the rotation to the first and second checks, and Fail switches
        /// the second check to the branch with the PDP2 upper-limit rule.
        /// </summary>
        Status? captiveCable = Status.NA;
        public TEST_PD_PROT_SRC3_14_Source_Info(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // A missing VIF element falls back to Status.NA. In that case comparisons with both
            // Pass and Fail are false, so the rotation keeps all three checks and the second check
            // takes its non-Fail branch.
            captiveCable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PD_CALIB_LNX_SET_CAPTIVE_CABLE) ?? Status.NA;
            m_SupportedPDVersion = SupportedPDMode.PD2_USBIF;
            // Read once here; Configure uses it to decide whether the base firmware configuration
            // runs at all.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool PreConfigure()
        {
            bool state = false;

            try
            {
                // An exception from the base step is logged and leaves state false, so the caller
                // sees a failed pre-configuration rather than an exception.
                state = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return state;
        }

        public override bool Configure()
        {
            bool state = false;

            try
            {
                //FW Configuration
                if (IsFWImple)
                {
                    // Without a firmware implementation the base configuration is skipped and the
                    // method reports false.
                    state = base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return state;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            bool state = false;
            try
            {
                // No message group is built after PDC; the method only reports success unless that
                // assignment itself throws.
                state = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return state;
        }

        public override PDTestResult Validate()
        {
            PDTestResult baseTestResult = new PDTestResult("Validate Source Info", "");
            try
            {
                base.Validate();

                // A PC/CP assertion recorded into baseTestResult ends validation here, so no
                // Get_Source_Info checks are added.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(baseTestResult)) return baseTestResult;

                #region Firmware Implementation 
                // All per-mode Source_Info checks are appended to baseTestResult inside this call.
                ValidationChanges_FirmwareConfig(baseTestResult);
                #endregion
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return baseTestResult;
        }

        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                #region Ignore Unwanted Validations for First AMS
                // Added once before the loop rather than per mode, so the same ignore entry is in
                // the shared list for every PD mode walked below.
                ComValIgnMod ignore = new ComValIgnMod(CommonValTypeEn.PdoNumber);// Pdo Num Mismatch Ignore as we are sending Data request        

                m_ObjPD2Helper.IgnoreList.Add(ignore);
                #endregion
                // Rotating check counter. 1 selects the first check (IDs #1 and #2), 2 the second
                // (#3 and #4), and any other value the third (#5 and #6).
                // ValidateGetSourceInfoSequence advances it through ref.
                int GetSrcCapNo = 1;
                Dictionary<int, PDModeDetails> m_SupportedPDModes_Details = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<AtomicMessageSequence> AMSLIST_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // Upper bound of the rotation. With 3, the counter runs 1, 2, 3; the third branch
                // sets it to 0 and the increment returns it to 1, so modes go first, second,
                // third, first. With captive cable Pass the bound is 2: after the second check the
                // counter becomes 3, exceeds 2 and resets to 1, so the third check never runs.
                int GetSourceVal = 3;
                if (captiveCable == Status.Pass)
                {
                    GetSourceVal = 2;
                }
                // The dictionary is indexed by 0..Count-1, so the PD-mode keys must run
                // contiguously from zero. A missing key throws KeyNotFoundException, which the
                // catch below logs, ending the walk for the remaining modes.
                for (int pdindx = 0; pdindx < m_SupportedPDModes_Details.Count; pdindx++)
                {
                    PDTestResult TestConditionResult = new PDTestResult();
                    TestConditionResult.TestName = m_SupportedPDModes_Details[pdindx].TestConditionName;

                    int StAmsList = -1;
                    int StSpList = 0; int SPAmsList = 0;
                    int OID_SPAmsList = -1;
                    PD_Spec_Revision rev = m_SupportedPDModes_Details[pdindx].rev;
                    // The full port A message list; the per-mode window computed next only bounds
                    // searches within it.
                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    // These two calls narrow the AMS list and the assertion packet list to the
                    // slice belonging to this PD mode. The resulting start and stop indexes bound
                    // every later AMS search for this mode.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(pdindx, out StAmsList, out OID_SPAmsList, AMSLIST_PortA);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(pdindx, out StSpList, out SPAmsList, msgList);

                    CurrentIterationDetails curItr = new CurrentIterationDetails(msgList, StSpList, SPAmsList, AMSLIST_PortA, StAmsList, OID_SPAmsList);
                    PDTestResult valOneTestResult = null; PDTestResult valTwoTestResult = null;
                    int iStAmsList = 0; int iSPAmsList = 0;
                    AtomicMessageSequence curAMS = null;
                    if (GetSrcCapNo == 1)
                    {
                        // For the first check the field result is valOne and the response result
                        // is valTwo. ValidateGetSourceInfoSequence adds valOne first in this case,
                        // keeping #1 ahead of #2.
                        valOneTestResult = new PDTestResult($"First {MsgType.Source_Info.DeclaredName()} field check", "TEST.PD.PROT.SRC3.14#1");
                        valTwoTestResult = new PDTestResult($"First {MsgType.Get_Source_Info.DeclaredName()} response check", "TEST.PD.PROT.SRC3.14#2");


                        int GetSrcCapNo1 = 1;
                        // The number passed to FindAMSForCheckID is 1 here, 4 for the second check
                        // and 6 for the third.
                        curAMS = m_ObjPD2Helper.FindAMSForCheckID(baseTestResult, GetSrcCapNo1, curItr, out iStAmsList, out iSPAmsList, AMSName.TestHostAMS);
                    }
                    else if (GetSrcCapNo == 2)
                    {
                        // For the second and third checks the response result is created first,
                        // matching the check IDs #3 and #5 that precede #4 and #6.
                        valTwoTestResult = new PDTestResult($"Second {MsgType.Get_Source_Info.DeclaredName()} response check", "TEST.PD.PROT.SRC3.14#3");
                        valOneTestResult = new PDTestResult($"Second {MsgType.Source_Info.DeclaredName()} field check", "TEST.PD.PROT.SRC3.14#4");
                        int GetSrcCapNo2 = 4;
                        curAMS = m_ObjPD2Helper.FindAMSForCheckID(baseTestResult, GetSrcCapNo2, curItr, out iStAmsList, out iSPAmsList, AMSName.TestHostAMS);
                    }
                    else
                    {
                        valTwoTestResult = new PDTestResult($"Third {MsgType.Get_Source_Info.DeclaredName()} response check", "TEST.PD.PROT.SRC3.14#5");
                        valOneTestResult = new PDTestResult($"Third {MsgType.Source_Info.DeclaredName()} field check", "TEST.PD.PROT.SRC3.14#6");
                        int GetSrcCapNo3 = 6;
                        curAMS = m_ObjPD2Helper.FindAMSForCheckID(baseTestResult, GetSrcCapNo3, curItr, out iStAmsList, out iSPAmsList, AMSName.TestHostAMS);
                        // Reset to 0 before validation. Inside ValidateGetSourceInfoSequence, 0
                        // marks the third check: it enables the SOP' VDM ignores and the
                        // third-check SIDO rules, and the increment at the end returns the counter
                        // to 1.
                        GetSrcCapNo = 0;
                    }

                    //Validate GetSourceInfo Sequence
                    ValidateGetSourceInfoSequence(curItr, curAMS, valOneTestResult, valTwoTestResult, TestConditionResult, baseTestResult, ref GetSrcCapNo); //GetSourceInfo
                    // Only reached with a value above the bound when captive cable is Pass (bound
                    // 2, counter 3). With bound 3 the third branch already wraps the counter.
                    if (GetSrcCapNo > GetSourceVal)
                    {
                        GetSrcCapNo = 1;                        
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Grades the reply to Get_Source_Info into valTwoTestResult. It returns true only for a
        /// Source_Info reply. An accepted Not_Supported reply marks valTwoTestResult Pass but still
        /// returns false, so the caller records the field check as Error because there are no data
        /// objects to check.
        /// </summary>
        private bool ValidateGetSourceInforResponse(PDTestResult valTwoTestResult, PDMessage responseMsg)
        {
            bool state = false;
            try
            {
                if (responseMsg.msgType == MsgType.Not_Supported)
                {
                    // Starts at zero because the helper only adds to the count it receives.
                    int staticVIFDataCount = 0;
                    Get_Type_C_State_Machine_SRCDRP(ref staticVIFDataCount);

                    Status? IntegrateSource = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PD_CALIB_LNX_SET_INTEGRATED_SOURCE_SINK);
                    Status? DualRole = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PD_CALIB_LNX_SET_DUAL_ROLE_PORT);

                    // Reports missing VIF data only when both flags are absent and no component
                    // reports SRC_DRP or DRP. If any one of them is present, the reply is judged
                    // by the branches below instead.
                    if ((IntegrateSource == null && DualRole == null && staticVIFDataCount <= 0))
                    {
                        valTwoTestResult.UpdateTestResult(TestResult.Fail);
                        valTwoTestResult.UpdateTestDesc($"{USB_PD_Module_C2_Enums.USB_PD_CALIB_LNX_SET_INTEGRATED_SOURCE_SINK.DeclaredName()} VIF field is missing");
                        valTwoTestResult.UpdateTestDesc($"{USB_PD_Module_C2_Enums.USB_PD_CALIB_LNX_SET_DUAL_ROLE_PORT.DeclaredName()} VIF field is missing");
                        valTwoTestResult.UpdateTestDesc($"{USB_PD_Module_C2_Enums.USB_PD_CALIB_LNX_SET_SRC_DRP_AT_POWERUP.DeclaredName()} VIF field is missing");
                    }
                    else if ((IntegrateSource == Status.Pass && DualRole == Status.Fail && staticVIFDataCount == 1))
                    {
                        valTwoTestResult.UpdateTestResult(TestResult.Pass);
                        valTwoTestResult.UpdateTestDesc($"{OriginType.PortPartner.DeclaredName()} responded with {responseMsg.msgType.DeclaredName()} at protocol index #{responseMsg.ActualGlobalIndex}");

                    }
                    else
                    {
                        // The failure description lists both flag values and the count so the
                        // mismatching VIF setting can be identified; a null flag prints as empty.
                        valTwoTestResult.UpdateTestResult(TestResult.Fail);
                        valTwoTestResult.UpdateTestDesc($"{OriginType.PortPartner.DeclaredName()} sent the {responseMsg.msgType.DeclaredName()} PD Message to {OriginType.Host.DeclaredName()} initiated {MsgType.Get_Source_Info.DeclaredName()} PD Message.");
                        valTwoTestResult.UpdateTestDesc($"The VIF field {USB_PD_Module_C2_Enums.USB_PD_CALIB_LNX_SET_INTEGRATED_SOURCE_SINK.DeclaredName()} value is {IntegrateSource?.DeclaredName()}");
                        valTwoTestResult.UpdateTestDesc($"The VIF field {USB_PD_Module_C2_Enums.USB_PD_CALIB_LNX_SET_DUAL_ROLE_PORT.DeclaredName()} value is {DualRole?.DeclaredName()}");
                        valTwoTestResult.UpdateTestDesc($"The number of SRC+DRP port is {staticVIFDataCount}");
                    }

                }
                else if (responseMsg.msgType == MsgType.Source_Info)
                {
                    // The only path that returns true, which lets the caller go on to check the
                    // data-object count and the SIDO fields.
                    valTwoTestResult.UpdateTestResult(TestResult.Pass);
                    valTwoTestResult.UpdateTestDesc($"{OriginType.PortPartner.DeclaredName()} respond {responseMsg.msgType.DeclaredName()} message for {MsgType.Get_Source_Info.DeclaredName()} message at protocol index #{responseMsg.ActualGlobalIndex}");
                    state = true;
                }
                else
                {
                    // Any other message type fails the response check; state stays false, so the
                    // caller marks the field check as Error.
                    valTwoTestResult.UpdateTestResult(TestResult.Fail);
                    valTwoTestResult.UpdateTestDesc($"{OriginType.PortPartner.DeclaredName()} respond {responseMsg.msgType.DeclaredName()} message for {MsgType.Get_Source_Info.DeclaredName()} message at protocol index #{responseMsg.ActualGlobalIndex}");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return state;
        }

        /// <summary>
        /// Checks SIDO1 and SIDO2 against VIF values. getSourceInfoNumber 1, 2 and 0 mark the
        /// first, second and third checks and enable extra rules. Each failing rule adds a Fail and
        /// a description, and checking continues, so one call can record several failures. Pass is
        /// set at the end only when no rule has failed.
        /// </summary>
        private void ValidateSIDO(PDMessage sourceInfoMsg, PDTestResult valOneTestResult, int getSourceInfoNumber, double maxPdp, double higherReportedPDP)
        {
            try
            {
                // Exactly two data objects are required before PdoList[0] and [1] are read. Any
                // other count fails and returns at once.
                if (sourceInfoMsg.PdoList.Count != 2)
                {
                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                    valOneTestResult.UpdateTestDesc($"Number of Data objects in {MsgType.Source_Info.DeclaredName()} message is not set to 2");
                    return;
                }
                PDOData objPDO = sourceInfoMsg.PdoList[0];
                PDOData objPDO2 = sourceInfoMsg.PdoList[1];
                PDOElement _SIDO1_PDOnumber = objPDO.GetPDOElement(PDOEnum.SIDO1_PDO_Instance, "");
                PDOElement _SIDO2_PDOnumber = objPDO2.GetPDOElement(PDOEnum.SIDO1_PDO_Instance, "");
                PDOElement _SIDO2_DispPort = objPDO2.GetPDOElement(PDOEnum.SIDO2_Display_Port, "");

                PDOElement _SIDO1_Reserved1 = objPDO.GetPDOElement(PDOEnum.SIDO1_Reserved30_24, "");
                PDOElement _SIDO2_Reserved1 = objPDO2.GetPDOElement(PDOEnum.SIDO1_Reserved30_24, "");

                PDOElement SIDO1_B23_16_PDP1 = objPDO.GetPDOElement(PDOEnum.SIDO1_PDP1B23_16, "");
                PDOElement SIDO1_B15_8_PDP2 = objPDO.GetPDOElement(PDOEnum.SIDO1_PDP2B15_8, "");
                PDOElement SIDO1_B7_0_HigherPDP3 = objPDO.GetPDOElement(PDOEnum.SIDO1_Higher_PDP3B7_0, "");
                PDOElement SIDO2_B17_9_PDP1 = objPDO2.GetPDOElement(PDOEnum.SIDO1_PDP1B23_16, "");
                PDOElement SIDO2_B8_0_PDP2 = objPDO2.GetPDOElement(PDOEnum.SIDO2_PDP2B8_0, "");

                // VIF values read here: number of source PDOs, total PDP, dual-role flag, the
                // index-of-max-power value and current PDP. A null element disables or fails the
                // rules that use it, as handled below.
                VIFElementClass staticVIFElementSrcCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PD_SRC_CAP_NUM_SRC_PDO);
                VIFElementClass staticVIFElementSrcCap_Max_pdp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PD_SRC_CAP_TOTAL_PDP);
                Status? DualRole = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PD_CALIB_LNX_SET_DUAL_ROLE_PORT);
                Status? SrcCapIndxMaxPwr = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PD_SRC_CAP_INDX_MAX_PWR);
                VIFElementClass staticVIFElementSrcCap_Current_pdp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PD_CTS_GET_PDP_CURRENT);

                // maxPdp is the raw Voltage×Current maximum from GetReportedMaxPdp, or 0 when no
                // attach message was found. With 0, this flag is true for any nonzero SIDO2 B8…0.
                // It is reused by the second-check rule, the first-check single-PDO rule and the
                // third-check rule.
                bool maxpdpchk = maxPdp < SIDO2_B8_0_PDP2.DecValue;
                string maxpdpcheck = $"PDP of the Source Capabilities from the current Explicit Contract is less than SIDO B8…0 {SIDO2_B8_0_PDP2.PdoType.DeclaredName()}";

                // A missing number-of-PDOs VIF element fails this rule. Otherwise the PDO-number
                // element of both SIDOs must equal its SpecVal.
                if (staticVIFElementSrcCap == null || _SIDO1_PDOnumber.ParamValue != staticVIFElementSrcCap.SpecVal || _SIDO2_PDOnumber.ParamValue != staticVIFElementSrcCap.SpecVal)
                {
                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                    valOneTestResult.UpdateTestDesc($"In SIDO1 and SIDO2, {PDOEnum.SIDO1_PDO_Instance.DeclaredName()} B31 does not match {USB_PD_Module_C2_Enums.USB_PD_SRC_CAP_NUM_SRC_PDO.DeclaredName()} VIF field.");
                }

                // When SIDO2 B30 is 1, the PDO-number element of SIDO2 must be 0.
                if ((_SIDO2_DispPort.ParamValue == 1 && _SIDO2_PDOnumber.ParamValue != 0))
                {
                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                    valOneTestResult.UpdateTestDesc($"In SIDO2,{PDOEnum.SIDO2_Display_Port.DeclaredName()} B30 is set to {_SIDO2_DispPort.ParamValue} and {PDOEnum.SIDO1_PDO_Instance.DeclaredName()} B31 is {_SIDO2_PDOnumber.ParamValue}.");
                }

                // Runs only when the VIF index-of-max-power value is present. Its int value must
                // equal SIDO2 B30.
                if ((SrcCapIndxMaxPwr.HasValue && _SIDO2_DispPort.ParamValue != (int)SrcCapIndxMaxPwr.Value))
                {
                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                    valOneTestResult.UpdateTestDesc($"In SIDO2, {PDOEnum.SIDO2_Display_Port.DeclaredName()} B30 does not match to the {USB_PD_Module_C2_Enums.USB_PD_SRC_CAP_INDX_MAX_PWR.DeclaredName()} VIF field.");
                }

                // Reserved bits must read as zero in each SIDO; each SIDO is checked and reported
                // separately.
                if ((_SIDO1_Reserved1.ParamValue != 0))
                {
                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                    valOneTestResult.UpdateTestDesc($"In SIDO1, Reserved B30…24 are not Zeros.");
                }
                if ((_SIDO2_Reserved1.ParamValue != 0))
                {
                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                    valOneTestResult.UpdateTestDesc($"In SIDO2, Reserved B29…18 are not Zeros.");
                }

                if (staticVIFElementSrcCap_Max_pdp != null)
                {
                    // The VIF total PDP is floored before comparing with the integer B23…16 field.
                    // For example, 65.5 becomes 65, so a reported 65 matches and 66 fails.
                    double StaticMaxPdp = Math.Floor(staticVIFElementSrcCap_Max_pdp.DecodedVal);
                    if (SIDO1_B23_16_PDP1.ParamValue != StaticMaxPdp)
                    {
                        valOneTestResult.UpdateTestResult(TestResult.Fail);
                        valOneTestResult.UpdateTestDesc($"In SIDO1, {SIDO1_B23_16_PDP1.PdoType.DeclaredName()} B23…16 is not equal to the {USB_PD_Module_C2_Enums.USB_PD_SRC_CAP_TOTAL_PDP.DeclaredName()} VIF field.");
                    }

                    if (getSourceInfoNumber == 2)
                    {
                        // Shared failure text for both captive-cable branches. It echoes the VIF
                        // values and the two SIDO1 PDP fields that were compared.
                        string AmsSpecVal = $"1.{USB_PD_Module_C2_Enums.USB_PD_SRC_CAP_NUM_SRC_PDO.DeclaredName()}=[{staticVIFElementSrcCap.SpecVal}], " +
                        $"{USB_PD_Module_C2_Enums.USB_PD_CALIB_LNX_SET_DUAL_ROLE_PORT.DeclaredName()}=[{DualRole?.DeclaredName()}], " +
                        $"{USB_PD_Module_C2_Enums.USB_PD_CALIB_LNX_SET_CAPTIVE_CABLE.DeclaredName()}=[{captiveCable?.DeclaredName()}], " +
                        $"[B23..16 {PDOEnum.SIDO1_PDP1B23_16.DeclaredName()}[{SIDO1_B23_16_PDP1.ParamValue}]]=[B15..8 {PDOEnum.SIDO1_PDP2B15_8.DeclaredName()}[{SIDO1_B15_8_PDP2.ParamValue}]].";
                        // True only for a single-PDO, dual-role port. It is false when the
                        // number-of-PDOs element is null.
                        bool singlePdoDualRole = staticVIFElementSrcCap != null && staticVIFElementSrcCap.SpecVal == 1 && DualRole == Status.Pass;
                        // Captive cable Fail: a single-PDO dual-role port fails when PDP1 equals
                        // PDP2. When the floored VIF PDP is above the threshold, SIDO1 B15…8 must
                        // not exceed it. With Pass or NA the else branch applies instead, and such
                        // a port fails when the two values differ.
                        if (captiveCable == Status.Fail)
                        {
                            if (singlePdoDualRole && SIDO1_B23_16_PDP1.ParamValue == SIDO1_B15_8_PDP2.ParamValue)
                            {
                                valOneTestResult.UpdateTestResult(TestResult.Fail);
                                valOneTestResult.UpdateTestDesc(AmsSpecVal);
                            }

                            // The threshold is PDSpecLimits.Thousand divided by 10 as a double.
                            // The same limit is applied to the floored VIF PDP and to SIDO1 B15…8.
                            if (StaticMaxPdp > PDSpecLimits.Thousand / 10d)
                            {
                                if (SIDO1_B15_8_PDP2.ParamValue > PDSpecLimits.Thousand / 10d)
                                {
                                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                                    valOneTestResult.UpdateTestDesc($"{OriginType.PortPartner.DeclaredName()} {USB_PD_Module_C2_Enums.USB_PD_SRC_CAP_TOTAL_PDP.DeclaredName()}=[{StaticMaxPdp}]W is >{PDSpecLimits.Thousand / 10d}W in VIF and {PDOEnum.SIDO1_PDP2B15_8.DeclaredName()}=[{SIDO1_B15_8_PDP2.ParamValue}W] is higher than {PDSpecLimits.Thousand / 10d}W in SIDO1.");
                                }
                            }
                        }
                        else
                        {
                            if (singlePdoDualRole && SIDO1_B23_16_PDP1.ParamValue != SIDO1_B15_8_PDP2.ParamValue)
                            {
                                valOneTestResult.UpdateTestResult(TestResult.Fail);
                                valOneTestResult.UpdateTestDesc(AmsSpecVal);
                            }
                        }
                        // On the second check, a maxPdp below SIDO2 B8…0 fails regardless of
                        // captive-cable state.
                        if (maxpdpchk)
                        {
                            valOneTestResult.UpdateTestResult(TestResult.Fail);
                            valOneTestResult.UpdateTestDesc(maxpdpcheck);
                        }
                    }
                }
                else
                {
                    // A missing total-PDP VIF element fails the check and skips both the B23…16
                    // comparison and all second-check rules.
                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                    valOneTestResult.UpdateTestDesc($"Check the VIF field {USB_PD_Module_C2_Enums.USB_PD_SRC_CAP_TOTAL_PDP.DeclaredName()} in the VIF file");
                }

                // PDP2 must lie in 1..PDP1. For example, with PDP1 45, a PDP2 of 0 or 60 fails and
                // 45 passes.
                if (SIDO1_B15_8_PDP2.ParamValue == 0 || SIDO1_B15_8_PDP2.ParamValue > SIDO1_B23_16_PDP1.ParamValue)
                {
                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                    valOneTestResult.UpdateTestDesc($"In SIDO1, {SIDO1_B15_8_PDP2.PdoType.DeclaredName()} B15…8 is either zero or higher than Maximum PDP.");
                }

                // The bound is reportMaxPdp from the highest-voltage fixed PDO. For example,
                // Voltage 400 and Current 300 give 20 × 3 = 60, so a B7…0 value of 60 or more
                // passes and 59 fails. When no attach message was found the bound is 0 and any
                // present element passes.
                bool rangeHigherSIDO = (SIDO1_B7_0_HigherPDP3 != null && higherReportedPDP <= SIDO1_B7_0_HigherPDP3.DecValue);
                if (!rangeHigherSIDO)
                {
                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                    valOneTestResult.UpdateTestDesc($"In SIDO1, {SIDO1_B7_0_HigherPDP3.PdoType.DeclaredName()} B7…0 ({SIDO1_B7_0_HigherPDP3.DecValue}) is not within the expected range [{higherReportedPDP}].");
                }
                if (staticVIFElementSrcCap_Current_pdp != null)
                {
                    // Exact equality between the element's DecValue and the VIF DecodedVal; no
                    // rounding is applied here.
                    if (SIDO2_B8_0_PDP2.DecValue != staticVIFElementSrcCap_Current_pdp.DecodedVal)
                    {
                        valOneTestResult.UpdateTestResult(TestResult.Fail);
                        valOneTestResult.UpdateTestDesc($"In SIDO2, {SIDO2_B8_0_PDP2.PdoType.DeclaredName()} B8…0 does not match the {USB_PD_Module_C2_Enums.USB_PD_CTS_GET_PDP_CURRENT.DeclaredName()}");
                    }
                }
                else
                {
                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                    valOneTestResult.UpdateTestDesc($"Check the VIF field {USB_PD_Module_C2_Enums.USB_PD_CTS_GET_PDP_CURRENT.DeclaredName()} in the VIF file");
                }

                // Rules for a single-PDO port. On the first check, PDP1 must equal PDP2 in SIDO1,
                // the two SIDO2 PDP elements must match, and maxpdpchk must be false. On the third
                // check, a dual-role port fails when PDP1 equals PDP2.
                if (staticVIFElementSrcCap != null && staticVIFElementSrcCap.SpecVal == 1)
                {
                    if (getSourceInfoNumber == 1)
                    {
                        if (SIDO1_B23_16_PDP1.ParamValue != SIDO1_B15_8_PDP2.ParamValue)
                        {
                            valOneTestResult.UpdateTestResult(TestResult.Fail);
                            valOneTestResult.UpdateTestDesc($"{USB_PD_Module_C2_Enums.USB_PD_SRC_CAP_NUM_SRC_PDO.DeclaredName()} is set to {staticVIFElementSrcCap.SpecVal}, and B23…16 {PDOEnum.SIDO1_PDP1B23_16.DeclaredName()} " +
                                $"value is [{SIDO1_B23_16_PDP1.ParamValue}],B15…B8 {PDOEnum.SIDO1_PDP2B15_8.DeclaredName()} value is [{SIDO1_B15_8_PDP2.ParamValue}]");
                        }
                        if (SIDO2_B17_9_PDP1.DecValue != SIDO2_B8_0_PDP2.DecValue)
                        {
                            valOneTestResult.UpdateTestResult(TestResult.Fail);
                            valOneTestResult.UpdateTestDesc($"{USB_PD_Module_C2_Enums.USB_PD_SRC_CAP_NUM_SRC_PDO.DeclaredName()} is set to {staticVIFElementSrcCap.SpecVal}, and 17…9 {PDOEnum.SIDO1_PDP1B23_16.DeclaredName()} value is [{SIDO2_B17_9_PDP1.DecValue}],B8…0 {PDOEnum.SIDO2_PDP2B8_0.DeclaredName()} value is [{SIDO2_B8_0_PDP2.DecValue}]");
                        }
                        if (maxpdpchk)
                        {
                            valOneTestResult.UpdateTestResult(TestResult.Fail);
                            valOneTestResult.UpdateTestDesc(maxpdpcheck);
                        }
                    }
                    if (getSourceInfoNumber == 0)
                    {
                        if (DualRole != null && DualRole == Status.Pass)
                        {
                            if (SIDO1_B15_8_PDP2.ParamValue == SIDO1_B23_16_PDP1.ParamValue)
                            {
                                valOneTestResult.UpdateTestResult(TestResult.Fail);

                                valOneTestResult.UpdateTestDesc($"{USB_PD_Module_C2_Enums.USB_PD_SRC_CAP_NUM_SRC_PDO.DeclaredName()} is set to [{staticVIFElementSrcCap.SpecVal}] and {USB_PD_Module_C2_Enums.USB_PD_CALIB_LNX_SET_DUAL_ROLE_PORT.DeclaredName()} is [{DualRole?.DeclaredName()}]" +
                                    $" and B23…16 {PDOEnum.SIDO1_PDP1B23_16.DeclaredName()} value is [{SIDO1_B23_16_PDP1.ParamValue} ],B15…B8  {PDOEnum.SIDO1_PDP2B15_8.DeclaredName()}  value is [ {SIDO1_B15_8_PDP2.ParamValue}]");

                            }
                        }
                    }
                }
                // Third-check rules that apply whatever the PDO count. When B23…16 is above 60,
                // PDP2 must differ from it: 100 and 100 fail, 100 and 60 pass. When VIF current
                // PDP is 60 or below, maxpdpchk being true fails.
                if (getSourceInfoNumber == 0)
                {
                    if (SIDO1_B23_16_PDP1.ParamValue > 60)
                    {
                        if (SIDO1_B15_8_PDP2.ParamValue == SIDO1_B23_16_PDP1.ParamValue)
                        {
                            valOneTestResult.UpdateTestResult(TestResult.Fail);
                            valOneTestResult.UpdateTestDesc($"{PDOEnum.SIDO1_PDP1B23_16.DeclaredName()} power is >60W and {PDOEnum.SIDO1_PDP2B15_8.DeclaredName()} value is [{SIDO1_B15_8_PDP2.ParamValue}] and {PDOEnum.SIDO1_PDP1B23_16.DeclaredName()} value " +
                                $"is [{SIDO1_B23_16_PDP1.ParamValue}]");
                        }
                    }
                    if ((staticVIFElementSrcCap_Current_pdp != null) && (staticVIFElementSrcCap_Current_pdp.DecodedVal <= 60) && maxpdpchk)
                    {
                        valOneTestResult.UpdateTestResult(TestResult.Fail);
                        valOneTestResult.UpdateTestDesc(maxpdpcheck);
                    }
                }
                // Pass is written only when no rule above recorded Fail. An early return on a
                // wrong object count skips this step.
                if (valOneTestResult.TestResult != TestResult.Fail)
                {
                    valOneTestResult.UpdateTestResult(TestResult.Pass);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Handles one PD mode. It finds the Get_Source_Info AMS, grades the reply and the
        /// Source_Info fields, and adds both results to testConditionResult in check-ID order. It
        /// then adds that result to baseTestResult and advances getSourceInfoNumber for the
        /// caller's rotation.
        /// </summary>
        private void ValidateGetSourceInfoSequence(CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence curAMS, PDTestResult valOneTestResult, PDTestResult valTwoTestResult, PDTestResult testConditionResult, PDTestResult baseTestResult, ref int getSourceInfoNumber)
        {
            try
            {
                // On the third check (0) this registers SOP' VDM ignore entries for the mode's
                // window; for other values it adds nothing.
                AddIgnoreList(objCurrentIterationDetail, getSourceInfoNumber, curAMS);
                int txAMSNum = 0;

                if (curAMS != null)
                {
                    // When FindAMSForCheckID returned some other AMS, this searches forward from
                    // it to the end of the mode's window for an SOP GetSourceInfo AMS. If none is
                    // found, curAMS becomes null and the Incomplete branch below runs.
                    if (curAMS.m_AMSName != AMSName.GetSourceInfo)
                    {
                        GetDesiredAMS_Param iP = new GetDesiredAMS_Param(curAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.GetSourceInfo, SOP_TYPE.SOP, false, false);
                        curAMS = m_ObjPD2Helper.GetDesiredAMS(iP, true);
                    }
                    if (curAMS != null)
                    {
                        PDMessage GetSourceInfoMsg = null; 
                        
                        // Expects Get_Source_Info as element 0 of the AMS; the found message is
                        // returned through GetSourceInfoMsg.
                        ValidateMsgSeq seq1 = new ValidateMsgSeq(MsgType.Get_Source_Info, true, 0, SOP_TYPE.SOP, txAMSNum);
                        bool msgpresence = m_ObjPD2Helper.IsAMSElementPresentCheck(curAMS, 0, valTwoTestResult, seq1, out GetSourceInfoMsg);
                        if (msgpresence == true)
                        {
                            int Respindx;
                            // The reply search starts at the message right after the request's
                            // global index in the mode's message list.
                            PDMessage ResponseMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList, GetSourceInfoMsg.ActualGlobalIndex + 1, seq1, out Respindx, true);

                            if (ResponseMsg != null)
                            {
                                bool state = ValidateGetSourceInforResponse(valTwoTestResult, ResponseMsg);
                                if (state)
                                {
                                    // The priority is raised only when the reply is Source_Info.
                                    testConditionResult.SetTestResultUpdatePriority(TestValidationPriority.Medium);
                                    if (ResponseMsg.iDataObjCnt == 2)
                                    {
                                        double maxPdp = 0; int reportMaxPdp = 0;
                                        // Looks up the AttachDetachCompletion AMS between the
                                        // mode's start index and the Get_Source_Info AMS. The
                                        // obtained index of its first element selects a message
                                        // from the full port A list, and that message's PDOs give
                                        // maxPdp and reportMaxPdp. If the AMS or message is
                                        // missing, both stay 0.
                                        GetDesiredAMS_Param iP = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, curAMS.AmsIndex, AMSName.AttachDetachCompletion);
                                        AtomicMessageSequence curAMS2 = m_ObjPD2Helper.GetDesiredAMS(iP, false);
                                        if (curAMS2 != null)
                                        {
                                            int indx = curAMS2.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                            PDMessage messg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[indx];

                                            if (messg != null)
                                            {
                                                List<PsTestSelection> newPDOList = GetAllPowerProfileWithoutDummyPDO(messg);//SupplyPDOList
                                                reportMaxPdp = GetReportedMaxPdp(newPDOList, ref maxPdp);
                                            }
                                        }

                                        // Set before ValidateSIDO so the field result already
                                        // carries the reply location; ValidateSIDO then adds its
                                        // own Fail entries and the final verdict.
                                        valOneTestResult.UpdateTestResult(TestResult.Pass);
                                        valOneTestResult.UpdateTestDesc($"{OriginType.PortPartner.DeclaredName()} responded with {ResponseMsg.msgType.DeclaredName()} message at protocol index {ResponseMsg.ActualGlobalIndex}.");
                                        ValidateSIDO(ResponseMsg, valOneTestResult, getSourceInfoNumber, maxPdp, reportMaxPdp);
                                    }
                                    else
                                    {
                                        // A Source_Info reply whose header count is not 2 fails
                                        // the field check without reading any data objects.
                                        valOneTestResult.UpdateTestResult(TestResult.Fail);
                                        valOneTestResult.UpdateTestDesc($"{OriginType.PortPartner.DeclaredName()} respond {ResponseMsg.msgType.DeclaredName()} message for {MsgType.Get_Source_Info.DeclaredName()} message." +
                                            $" The Number of Data Objects in the {MsgType.Source_Info.DeclaredName()} message is not 2");
                                    }
                                   
                                }
                                else
                                {
                                    // Any reply other than Source_Info, including an accepted
                                    // Not_Supported, leaves the field check as Error because there
                                    // are no SIDOs to check.
                                    valOneTestResult.UpdateTestResult(TestResult.Error);
                                }
                            }
                            else
                            {
                                // No reply was found after the request, so the response check
                                // fails and the field check becomes Error.
                                valTwoTestResult.UpdateTestDesc($"{OriginType.PortPartner.DeclaredName()} ignored the {OriginType.Host.DeclaredName()} initiated {MsgType.Get_Source_Info.DeclaredName()} message at the protocol index {GetSourceInfoMsg.ActualGlobalIndex}.");
                                valTwoTestResult.UpdateTestResult(TestResult.Fail);
                                valOneTestResult.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            // The request message is missing from the AMS. The response check
                            // becomes Incomplete rather than Fail, since the partner was never
                            // asked.
                            valTwoTestResult.UpdateTestDesc($"{OriginType.Host.DeclaredName()} failed to initiate the {MsgType.Get_Source_Info.DeclaredName()} message.");
                            valTwoTestResult.UpdateTestResult(TestResult.Incomplete);
                            valOneTestResult.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        valTwoTestResult.UpdateTestDesc("Kindly check the AMS sequence and confirm the failure.");
                        valTwoTestResult.UpdateTestResult(TestResult.Incomplete);
                        valOneTestResult.UpdateTestResult(TestResult.Error);
                    }
                }
                else
                {
                    //AMS Missing
                    valOneTestResult.UpdateTestResult(TestResult.Error);
                    valTwoTestResult.UpdateTestDesc($"{MsgType.Get_Source_Info.DeclaredName()} AMS not found");
                    valTwoTestResult.UpdateTestResult(TestResult.Incomplete);
                }

                // The first check records the field result (#1) and then the response result (#2).
                // The second and third checks record the response first (#3, #5) and then the
                // field result (#4, #6), matching the order of the check IDs.
                if (getSourceInfoNumber == 1)
                {
                    testConditionResult.AddTest(valOneTestResult);
                    testConditionResult.AddTest(valTwoTestResult);
                }
                else
                {
                    testConditionResult.AddTest(valTwoTestResult);
                    testConditionResult.AddTest(valOneTestResult);
                }

                baseTestResult.AddTest(testConditionResult);
                // Advanced last. An exception caught below therefore leaves the counter unchanged,
                // and the caller's next PD mode uses the same check number.
                getSourceInfoNumber++;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Only the third check (0) adds entries. For each start index across the mode's window, it
        /// looks for a passed SOP' Attention AMS not started by the tester and for a passed SOP'
        /// DiscoveryIdentityVDM AMS. It appends ignore entries keyed by their AMS index to the
        /// shared IgnoreList.
        /// </summary>
        public void AddIgnoreList(CurrentIterationDetails objCurrentIterationDetail, int getSourceInfoNumber, AtomicMessageSequence curAMS)
        {
            ComValIgnMod ignore = null;

            //Ignore Structured VDM and Attention VDM
            if (getSourceInfoNumber == 0)
            {
                for (int indx = objCurrentIterationDetail.iStAmsList; indx < objCurrentIterationDetail.iSPAmsList; indx++)
                {
                    GetDesiredAMS_Param iP_Attention = new GetDesiredAMS_Param(indx, objCurrentIterationDetail.iSPAmsList, AMSName.Attention, SOP_TYPE.SOP_PRIME);
                    AtomicMessageSequence curAMS_Attention = m_ObjPD2Helper.GetDesiredAMS(iP_Attention, false, 0, AMSStatus.Pass, true);
                    if (curAMS_Attention != null)
                    {
                        // The name, SOP' type and initiator are rechecked on the returned AMS; a
                        // tester-initiated Attention adds no entry.
                        if (curAMS_Attention.m_AMSName == AMSName.Attention && curAMS_Attention.SopType == SOP_TYPE.SOP_PRIME && curAMS_Attention.BIsTesterInit == false)
                        {
                            // Two entries per Attention AMS: one ignores the VDM command check and
                            // the other the SOP-type check.
                            ignore = new ComValIgnMod(curAMS_Attention.AmsIndex, true, CommonValTypeEn.VDMCmd, false, null, false, AMSName.TestHostAMS, MsgType.Structured_VDM, VDM_CMD.Attention, VDM_CMD_Type.initiator);
                            m_ObjPD2Helper.IgnoreList.Add(ignore);

                            ignore = new ComValIgnMod(curAMS_Attention.AmsIndex, true, CommonValTypeEn.SOPType, false, null, false, AMSName.TestHostAMS, MsgType.Structured_VDM, VDM_CMD.Attention, VDM_CMD_Type.initiator);
                            m_ObjPD2Helper.IgnoreList.Add(ignore);
                        }
                    }

                    GetDesiredAMS_Param iP_NonAttention = new GetDesiredAMS_Param(indx, objCurrentIterationDetail.iSPAmsList, AMSName.DiscoveryIdentityVDM, SOP_TYPE.SOP_PRIME);
                    AtomicMessageSequence curAMS_NonAttention = m_ObjPD2Helper.GetDesiredAMS(iP_NonAttention, false, 0, AMSStatus.Pass);
                    if (curAMS_NonAttention != null)
                    {
                        // A DiscoveryIdentityVDM AMS gets only the SOP-type entry.
                        ignore = new ComValIgnMod(curAMS_NonAttention.AmsIndex, true, CommonValTypeEn.SOPType, false, null, false, AMSName.TestHostAMS, MsgType.Structured_VDM, VDM_CMD.Attention, VDM_CMD_Type.initiator);
                        m_ObjPD2Helper.IgnoreList.Add(ignore);
                    }
                }
            }
        }

        /// <summary>
        /// Get all the variables in the Get_Type_C_State_Machine checking state to check if one of them are set to SRC+DRP or DRP.
        /// </summary>
        private void Get_Type_C_State_Machine_SRCDRP(ref int staticVIFDataCount)
        {
            try
            {
                // Scans every VIF component and adds to the caller's count without resetting it. A
                // null component list leaves the count unchanged.
                List<VIFComponentModel> VifComponents = GetVIFNewModel_P1.VifComponents;
                if (VifComponents != null)
                {
                    for (int indx = 0; indx < VifComponents.Count; indx++)
                    {
                        // The pattern match skips components whose element is absent or of another
                        // type, so they add nothing to the count.
                        if (VifComponents[indx].GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PD_CALIB_LNX_SET_SRC_DRP_AT_POWERUP) is Type_C_State_Machine Type_C_State_MachineValue)
                        {
                            // value==0 corresponds to SRC_DRP and 2 to DRP in the enum
                            if (Type_C_State_MachineValue == Type_C_State_Machine.SRC_DRP
                                || Type_C_State_MachineValue == Type_C_State_Machine.DRP)
                            {
                                staticVIFDataCount++;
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
        /// Gets the reported PDP of the highest voltage fixed PDO and the max PDP of all fixed PDOs.
        /// </summary>
        private int GetReportedMaxPdp(List<PsTestSelection> supplyPDOList, ref double maxPdp)
        {
            int reportMaxPdp = 0;
            try
            {
                // Picks the fixed PDO with the largest Voltage; other supply types are excluded,
                // and a null list yields null.
                PsTestSelection highestVoltageMax = supplyPDOList?
                                                .Where(x => x.supplytype == PowerSupplyType.Fixed)
                                                .OrderByDescending(x => x.Voltage)
                                                .FirstOrDefault();
                if (highestVoltageMax != null)
                {
                    // Scales Voltage by 0.05 and Current by 0.01 (the 50 mV and 10 mA steps of a
                    // USB PD fixed PDO), then truncates to int. For example, 400 and 300 give 20 V
                    // × 3 A = 60 W.
                    double vMax = highestVoltageMax.Voltage * 0.05;
                    double iMax = highestVoltageMax.Current * 0.01;
                    reportMaxPdp = (int)(vMax * iMax);
                }

                // maxPdp is the raw product of Voltage and Current, without the scaling used for
                // the return value; for example, 400 and 300 give 120000. When there is no fixed
                // PDO the result is 0, and a null list also yields 0.
                maxPdp = supplyPDOList?.Where(x => x.supplytype == PowerSupplyType.Fixed)
                                        .Select(x => x.Voltage * x.Current)
                                        .DefaultIfEmpty(0)
                                        .Max() ?? 0; // Max pdp

            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            // Returns 0 when the list is null, holds no fixed PDO, or an exception was logged.
            return reportMaxPdp;
        }
    }
}
