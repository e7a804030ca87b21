/*
 * Selects the test conditions and tester settings for a USB PD compliance test case.
 * TestCaseParamNew holds ExecutionDetails entries, each pairing device types with bring-up
 * procedures and their TestCondition lists. GetTestConditionDetailsForDeviceType keeps the entries
 * for one device type and decides which bring-up procedures apply, using CTS VIF flags, the device
 * carrier product type and the CTS device type. It merges each kept procedure's conditions through
 * ExecutionDetails.GetAllTestConditions. SetTesterPowerRole and SetTesterValFields map the
 * persisted DUT type, a bring-up procedure and the test case enum to a tester power role and
 * tester validation flags. Each method logs an exception and returns what it had built, so
 * SetTesterValFields can return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using TestCaseHelper;
using SelvaDex;
using AppFrameWork;
using Flir.Atlas.Live;
using Flir.Atlas.Image;
using NorveVo.AMS_validation;
namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// Holds one test case and its per-device execution details, and derives conditions and tester
    /// settings from them and from ModuleHelper's persisted VIF and DUT values.
    /// </summary>
    public class TestCaseParamNew
    {
        public ComplianceTestEnum TestCase = ComplianceTestEnum.None;
        /// <summary>
        /// When this stays null, GetTestConditionDetailsForDeviceType returns an empty dictionary.
        /// </summary>
        public List<ExecutionDetails> TestCondition_BUDetails = null;

        /// <summary>
        /// Returns bring-up procedure to test condition lists for devType. A procedure found in
        /// several matching entries gets the lists of all of them appended, in list order.
        /// </summary>
        public Dictionary<BringUpProcedure, List<PDM_TestConditions>> GetTestConditionDetailsForDeviceType(USBPDDeviceType devType)
        {
            Dictionary<BringUpProcedure, List<PDM_TestConditions>> dict = new Dictionary<BringUpProcedure, List<PDM_TestConditions>>();
            try
            {
                if (TestCondition_BUDetails != null)
                {
                    // FindAll returns a new list, empty when nothing matches, so the loop below
                    // simply does not run for an unknown device type.
                    List<ExecutionDetails> filteredList = TestCondition_BUDetails.FindAll(x => x.DeviceTypes.Contains(devType)) ?? new List<ExecutionDetails>();
                    // A missing value counts as FAIL, so the CTS branches below apply only when
                    // both flags are explicitly PASS.
                    Status? isCTSVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DUTNameExists) ?? Status.FAIL;
                    Status? istmpCTSVIFVCONNMissing = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TmpCts_VCONN_Missing) ?? Status.FAIL; ;
                    USBPDDeviceType chkDevType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_DeviceType) ?? USBPDDeviceType.NOT_DEFINED;
                    // This stays nullable. A null value compares unequal to NONE, so the code
                    // treats it like a real carrier product type.
                    VIF_Product_Type? dCarrier_prodtype = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.DeviceCarrier_ProductType);
                    for (int i = 0; i < filteredList.Count; i++)
                    {
                        bool assignTestCond = false;
                        foreach (KeyValuePair<BringUpProcedure, List<TestCondition>> bu in filteredList[i].BU_TstConditionDetails)
                        {
                            // The decision is reset for every bring-up procedure. The following
                            // blocks run in order, and each later block can overwrite an earlier
                            // one.
                            assignTestCond = false;
                            // With both CTS flags PASS, every procedure ends up included. This
                            // block covers the listed ones, and the block at 67 adds every other
                            // procedure except the two SourcePowerCap variants, which this list
                            // already contains. That includes HardReset even after the HardReset
                            // block clears it.
                            if (isCTSVIF == Status.PASS && istmpCTSVIFVCONNMissing == Status.PASS)
                            {
                                if (bu.Key == BringUpProcedure.OPMode_SourcePowerCap || bu.Key == BringUpProcedure.OPMode_SourcePowerCap_Dwnstream ||
                                    bu.Key == BringUpProcedure.OPMode_SinkPowerCap || bu.Key == BringUpProcedure.OPMode_Default ||
                                    bu.Key == BringUpProcedure.OPMode_Unattached || bu.Key == BringUpProcedure.OPMode_PR_Swap
                                    || bu.Key == BringUpProcedure.OPMode_DR_Swap)
                                    assignTestCond = true;

                            }
                            else if ((bu.Key == BringUpProcedure.OPMode_SourcePowerCap || bu.Key == BringUpProcedure.OPMode_SourcePowerCap_Dwnstream))
                            {
                                assignTestCond = false;
                            }
                            else
                            {
                                // Example: carrier NONE with CTS device type AMS_Testing excludes
                                // these procedures. Any other carrier or device type includes
                                // them.
                                if (dCarrier_prodtype != VIF_Product_Type.NONE || chkDevType != USBPDDeviceType.AMS_Testing)
                                {
                                    assignTestCond = true;
                                }
                            }
                            // HardReset is the complement of the rule at 52. It is included only
                            // in the NONE/AMS_Testing case, so that case yields HardReset alone
                            // while the other cases yield everything but HardReset and
                            // SourcePowerCap.
                            if (bu.Key == BringUpProcedure.OPMode_HardReset)
                            {
                                if (dCarrier_prodtype == VIF_Product_Type.NONE && chkDevType == USBPDDeviceType.AMS_Testing)
                                    assignTestCond = true;
                                else
                                {
                                    assignTestCond = false;
                                }

                            }
                            if (isCTSVIF == Status.PASS && istmpCTSVIFVCONNMissing == Status.PASS && !assignTestCond)
                            {
                                if (bu.Key != BringUpProcedure.OPMode_SourcePowerCap && bu.Key != BringUpProcedure.OPMode_SourcePowerCap_Dwnstream)
                                {
                                    assignTestCond = true;
                                }

                            }
                            if (assignTestCond)
                            {
                                // GetAllTestConditions builds a new list on every call, so the
                                // first entry's list can become the dictionary value and later
                                // entries can be appended to it.
                                if (dict.ContainsKey(bu.Key))
                                {
                                    List<PDM_TestConditions> pdModedetailsList = filteredList[i].GetAllTestConditions(bu.Key);
                                    dict[bu.Key].AddRange(pdModedetailsList);
                                }
                                else
                                {
                                    List<PDM_TestConditions> pdModedetailsList = filteredList[i].GetAllTestConditions(bu.Key);
                                    dict.Add(bu.Key, pdModedetailsList);
                                }
                            }

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Logs the exception and returns the partly filled dictionary instead of
                // rethrowing.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return dict;
        }

        /// <summary>
        /// Picks the tester power role for a bring-up procedure. The checks run in sequence and the
        /// last match wins, so the test-case-specific rules below override the device-type
        /// defaults. The default argument, PortConfiguration, matches neither default rule, so with
        /// it only the test-case lists can change the result.
        /// </summary>
        public TesterPowerRole SetTesterPowerRole(TestCaseDetails testObj, BringUpProcedure SetBringUp_ForConfiguration = BringUpProcedure.PortConfiguration)
        {
            // Stays PORT_DISABLED for Dead_Battery_PreTest and for any combination that no rule
            // below matches.
            TesterPowerRole port_Config = TesterPowerRole.PORT_DISABLED;
            try
            {
                USBPDDeviceType DutType_Persist = ModuleHelper.DUTType_P1;
                if (SetBringUp_ForConfiguration != BringUpProcedure.Dead_Battery_PreTest)
                {
                    if ((DutType_Persist == USBPDDeviceType.DRD ||
                        DutType_Persist == USBPDDeviceType.UFP ||
                        DutType_Persist == USBPDDeviceType.PORT)
                        && SetBringUp_ForConfiguration == BringUpProcedure.OPMode_Default)
                    {
                        port_Config = TesterPowerRole.Either_Provider_Consumer;
                    }
                    else if ((DutType_Persist == USBPDDeviceType.Charger || DutType_Persist == USBPDDeviceType.DFP) &&
                        SetBringUp_ForConfiguration == BringUpProcedure.OPMode_Unattached)
                    {
                        port_Config = TesterPowerRole.LimitedCommunication_PowerOn;
                    }

                    // ---Specifically for Few Test Cases of AMS Type
                    List<ComplianceTestEnum> saveConfigList = new List<ComplianceTestEnum> { ComplianceTestEnum.ENTRY_AMS_From_UFP, ComplianceTestEnum.ENTRY_AMS_From_DFP, ComplianceTestEnum.ENTRY_AMS_With_AMSRejF, ComplianceTestEnum.EXIT_AMS_From_UFP };
                    // Example: ENTRY_AMS_From_DFP gives Consumer even for a DRD with
                    // OPMode_Default, which first set Either_Provider_Consumer. A later rule can
                    // still replace it.
                    if (saveConfigList.Contains(testObj.TestCaseEnum)) port_Config = TesterPowerRole.Consumer;

                    //Masking Messages
                    List<ComplianceTestEnum> transmitSourceCap = new List<ComplianceTestEnum> { ComplianceTestEnum.ENTRY_Pulse_Masking, ComplianceTestEnum.ENTRY_ProtocolError_Masking, ComplianceTestEnum.ENTRY_RetryCounterError_Masking, ComplianceTestEnum.ExitError_Masking };
                    if (transmitSourceCap.Contains(testObj.TestCaseEnum)) port_Config = TesterPowerRole.Provider;

                    if (DutType_Persist == USBPDDeviceType.UFP && SetBringUp_ForConfiguration == BringUpProcedure.OPMode_DR_Swap)
                    {
                        // The ranges use >= and <= on enum values, so they depend on the
                        // declaration order of ComplianceTestEnum. A member inserted between the
                        // bounds joins the range.
                        if (testObj.TestCaseEnum == ComplianceTestEnum.ContractNeg_Load_NewPDO_RDO1 || testObj.TestCaseEnum == ComplianceTestEnum.ContractNeg_Load_NewPDO_RDO2
                            || (testObj.TestCaseEnum >= ComplianceTestEnum.ContractNeg_Load2_NewPDO && testObj.TestCaseEnum <= ComplianceTestEnum.ContractNeg_Load2_PROTOCOL)
                            || (testObj.TestCaseEnum >= ComplianceTestEnum.ContractNeg_Load3_NewPDO && testObj.TestCaseEnum <= ComplianceTestEnum.ContractNeg_Load3_PROTOCOL)
                            || (testObj.TestCaseEnum >= ComplianceTestEnum.SPRPPSCap_Load1_NewPDO && testObj.TestCaseEnum <= ComplianceTestEnum.SPRPPSCap_Load1_PROTOCOL)
                            )
                        {
                            port_Config = TesterPowerRole.Provider;
                        }
                    }
                    // Runs before the OPMode_PPS_StatusReport check below with the same DUT type
                    // and procedure. A test case inside both ranges would end as Provider.
                    if (DutType_Persist == USBPDDeviceType.DFP && SetBringUp_ForConfiguration == BringUpProcedure.OPMode_PR_Swap)
                    {
                        if (testObj.TestCaseEnum == ComplianceTestEnum.ContractNeg_Load_NewPDO_RDO1 || testObj.TestCaseEnum == ComplianceTestEnum.ContractNeg_Load_NewPDO_RDO2
                            || (testObj.TestCaseEnum >= ComplianceTestEnum.ContractNeg_Load2_NewPDO && testObj.TestCaseEnum <= ComplianceTestEnum.ContractNeg_Load2_PROTOCOL)
                            || (testObj.TestCaseEnum >= ComplianceTestEnum.ContractNeg_Load3_NewPDO && testObj.TestCaseEnum <= ComplianceTestEnum.ContractNeg_Load3_PROTOCOL)
                            || (testObj.TestCaseEnum >= ComplianceTestEnum.SPRPPSCap_Load1_NewPDO && testObj.TestCaseEnum <= ComplianceTestEnum.SPRPPSCap_Load1_PROTOCOL)
                            )
                        {
                            port_Config = TesterPowerRole.Consumer;
                        }
                    }
                    if (DutType_Persist == USBPDDeviceType.DFP && SetBringUp_ForConfiguration == BringUpProcedure.OPMode_PR_Swap)
                    {
                        if ((testObj.TestCaseEnum >= ComplianceTestEnum.OPMode_PPS_StatusReport && testObj.TestCaseEnum <= ComplianceTestEnum.OPMode_ERDO_WrongObjPos))
                        {
                            port_Config = TesterPowerRole.Provider;
                        }
                    }
                    if ((DutType_Persist == USBPDDeviceType.UFP || DutType_Persist == USBPDDeviceType.PORT) && SetBringUp_ForConfiguration == BringUpProcedure.OPMode_Default)
                    {
                        if ((testObj.TestCaseEnum >= ComplianceTestEnum.Alert_UFP_OCP_Valid && testObj.TestCaseEnum <= ComplianceTestEnum.Alert_UFP_OTP_Valid))
                        {
                            port_Config = TesterPowerRole.Provider;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return port_Config;

        }
        /// <summary>
        /// Builds the tester validation flags for one test case and bring-up procedure.
        /// pDModeDetails is read before the try, so it must not be null.
        /// </summary>
        public TesterFields_Validation SetTesterValFields(TestCaseDetails testObj, PDModeDetails pDModeDetails)
        {
            // Each flag becomes 0 or 1 through Convert.ToInt32 when passed to
            // TesterFields_Validation.
            bool sourceCapCMD = false, transmitSourceCap = false, GotoMin_CMD = false;
            TesterFields_Validation testerField = null;
            BringUpProcedure buProc = pDModeDetails.BuProc;
            try
            {
                USBPDDeviceType DutType_Persist = ModuleHelper.DUTType_P1;
                // An else-if chain, so only the first matching DUT type and procedure pair is
                // checked. The pairs follow the rules that select Provider or Consumer in
                // SetTesterPowerRole, except that contract negotiation on a DFP is tied here to
                // OPMode_Unattached.
                if (DutType_Persist == USBPDDeviceType.UFP && buProc == BringUpProcedure.OPMode_DR_Swap)
                {
                    if (testObj.TestCaseEnum == ComplianceTestEnum.ContractNeg_Load_NewPDO_RDO1 || testObj.TestCaseEnum == ComplianceTestEnum.ContractNeg_Load_NewPDO_RDO2
                        || (testObj.TestCaseEnum >= ComplianceTestEnum.ContractNeg_Load2_NewPDO && testObj.TestCaseEnum <= ComplianceTestEnum.ContractNeg_Load2_PROTOCOL)
                        || (testObj.TestCaseEnum >= ComplianceTestEnum.ContractNeg_Load3_NewPDO && testObj.TestCaseEnum <= ComplianceTestEnum.ContractNeg_Load3_PROTOCOL)
                        || (testObj.TestCaseEnum >= ComplianceTestEnum.SPRPPSCap_Load1_NewPDO && testObj.TestCaseEnum <= ComplianceTestEnum.SPRPPSCap_Load1_PROTOCOL))
                    {
                        transmitSourceCap = true;
                    }
                }
                else if (DutType_Persist == USBPDDeviceType.DFP && buProc == BringUpProcedure.OPMode_Unattached)
                {
                    if (testObj.TestCaseEnum == ComplianceTestEnum.ContractNeg_Load_NewPDO_RDO1 || testObj.TestCaseEnum == ComplianceTestEnum.ContractNeg_Load_NewPDO_RDO2
                        || (testObj.TestCaseEnum >= ComplianceTestEnum.ContractNeg_Load2_NewPDO && testObj.TestCaseEnum <= ComplianceTestEnum.ContractNeg_Load2_PROTOCOL)
                        || (testObj.TestCaseEnum >= ComplianceTestEnum.ContractNeg_Load3_NewPDO && testObj.TestCaseEnum <= ComplianceTestEnum.ContractNeg_Load3_PROTOCOL)
                        || (testObj.TestCaseEnum >= ComplianceTestEnum.SPRPPSCap_Load1_NewPDO && testObj.TestCaseEnum <= ComplianceTestEnum.SPRPPSCap_Load1_PROTOCOL))
                    {
                        transmitSourceCap = true;
                    }
                }
                else if (DutType_Persist == USBPDDeviceType.DFP && buProc == BringUpProcedure.OPMode_PR_Swap)
                {
                    if (testObj.TestCaseEnum >= ComplianceTestEnum.OPMode_PPS_StatusReport && testObj.TestCaseEnum <= ComplianceTestEnum.OPMode_ERDO_WrongObjPos)
                    {
                        transmitSourceCap = true;
                    }
                }
                else if ((DutType_Persist == USBPDDeviceType.UFP || DutType_Persist == USBPDDeviceType.PORT) && buProc == BringUpProcedure.OPMode_Default)
                {
                    if (testObj.TestCaseEnum >= ComplianceTestEnum.Alert_UFP_OCP_Valid && testObj.TestCaseEnum <= ComplianceTestEnum.Alert_UFP_OTP_Valid)
                    {
                        transmitSourceCap = true;
                    }
                }

                // GotoMin is set from the test condition alone, independent of the DUT type checks
                // above.
                if (pDModeDetails.TestCondition == PDM_TestConditions.GotoMin || pDModeDetails.TestCondition == PDM_TestConditions.GotoMin_Dwnstream)
                {
                    GotoMin_CMD = true;
                }

                testerField = new TesterFields_Validation(Convert.ToInt32(sourceCapCMD), Convert.ToInt32(transmitSourceCap), Convert.ToInt32(GotoMin_CMD));
            }
            catch(Exception ex)
            {
                // testerField is still null when an exception is logged here, so callers receive
                // null.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testerField;

        }

    }
    /// <summary>
    /// Links a set of device types to the test conditions of each bring-up procedure.
    /// </summary>
    public class ExecutionDetails
    {
        public List<USBPDDeviceType> DeviceTypes = null;
        public Dictionary<BringUpProcedure, List<TestCondition>> BU_TstConditionDetails = null;
        /// <summary>
        /// Lists the declared names of the device types with a trailing comma. Two types give
        /// "[A,B,]" and none give "[]". It needs DeviceTypes to be non-null.
        /// </summary>
        public override string ToString()
        {
            string str = "[";
            for (int i = 0; i < DeviceTypes.Count; i++)
            {
                str += string.Format("{0},", DeviceTypes[i].DeclaredName());
            }
            str += "]";
            return str;
        }
        /// <summary>
        /// Projects the TestCondition entries for buProc to their TestCond values in the same
        /// order. If buProc is absent, tstconds is null and Count throws.
        /// GetTestConditionDetailsForDeviceType only passes keys it enumerated from this
        /// dictionary.
        /// </summary>
        public List<PDM_TestConditions> GetAllTestConditions(BringUpProcedure buProc)
        {
            List<PDM_TestConditions> all = new List<PDM_TestConditions>();
            BU_TstConditionDetails.TryGetValue(buProc, out List<TestCondition> tstconds);
            for (int i = 0; i < tstconds.Count; i++)
            {
                all.Add(tstconds[i].TestCond);
            }
            return all;
        }
    }
    public class TestCondition
    {
        /// <summary>
        /// Only this field is copied out by GetAllTestConditions. NotSet remains when an entry
        /// never assigns it.
        /// </summary>
        public PDM_TestConditions TestCond = PDM_TestConditions.NotSet;
        public bool SOPPCap = false;
        public bool CaptiveCab = false;
    }
}
