/*
 * Checks that a device's Source_Capabilities message, and its answers to role-swap requests, agree
 * with the loaded Vendor Info file (VIF). The single method does this in a fixed order. It reads
 * four swap-related VIF fields, gives the tester a Discover Identity response and simulates a PD
 * contract. It then takes a Source_Capabilities message from the captured CC-line traffic and
 * compares its flags and each PDO with the VIF source PDOs. Next it checks PS_Rdy and the CC
 * voltage, and finally looks for PR_Swap and DR_Swap exchanges after the contract traffic. Each
 * mismatch is written to testObj.TestResultObject and checking carries on, so one run can report
 * several mismatches.
 */
using System;
using System.Collections.Generic;
using System.Management;
using AppFrameWork;
using TestCaseHelper;
using BeltaRex;
using SelvaDex;
using Flir.Atlas.Image;
using Atlas_Live = Flir.Atlas.Live;
using System.Dynamic;
using Brivatra.Core.FilesManager;
using DPAuxDecoder;
using CalibLibrary;

namespace USB_PDModule
{
   public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Test ID:  TD.PD.VNDI.E5
        /// PD3.0 Deterministic Test
        /// Source Capabilities
        /// </summary>
        public bool TD_PD_VNDI_E5_Source_Capabilities(TestCaseDetails testObj)
        {

            // The verdict is carried by testObj.TestResultObject; this flag is only the return
            // value, and the catch block also sets it to false.
            bool bTestResult = false;
            objTester.IsTesterCommEn = true;
            try
            {
                // Without a VIF none of the comparisons below can run. Stop_Service is called here
                // because the early return skips the Stop_Service call at the end of the method.
                if (!ModuleHelper.IsVIFLoaded)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Stopped);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor Info file, please load Vendor info file and try again", -1, false);
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false,null);
                    return false;
                }
                // The four VIF port fields are read once up front and reused by the flag checks
                // and by the swap checks at the end. VNDI_Prefer_Src_Pwr_Role holds
                // Accepts_PR_Swap_As_Src, and VNDI_Prefer_Snk_Pwr_Role holds
                // Accepts_PR_Swap_As_Snk.
                Status? VNDI_Prefer_Src_Pwr_Role = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Accepts_PR_Swap_As_Src);
                VNDI_Prefer_Src_Pwr_Role = GetNotNullRef(VNDI_Prefer_Src_Pwr_Role);
                Status? VNDI_Prefer_Snk_Pwr_Role = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Accepts_PR_Swap_As_Snk);
                VNDI_Prefer_Snk_Pwr_Role = GetNotNullRef(VNDI_Prefer_Snk_Pwr_Role);
                // VNDI_DR_Snk_to_UFP holds DR_Swap_To_UFP_Supported, and VNDI_DR_SRC_to_DFP holds
                // DR_Swap_To_DFP_Supported.
                Status? VNDI_DR_Snk_to_UFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DR_Swap_To_UFP_Supported);
                VNDI_DR_Snk_to_UFP = GetNotNullRef(VNDI_DR_Snk_to_UFP);
                Status? VNDI_DR_SRC_to_DFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DR_Swap_To_DFP_Supported);
                VNDI_DR_SRC_to_DFP = GetNotNullRef(VNDI_DR_SRC_to_DFP);
                // Tester setup runs in this order before SimulatePDContract, so the tester is
                // already configured when contract traffic starts.
                Config_VDM_PriorTo_PDC();
                // These five words are passed unchanged as the tester's Discover Identity response
                // on SOP'.
                List<uint> lstData = new List<uint>();
                lstData.Add(0xFF008041);
                lstData.Add(0x58000000);
                lstData.Add(0x00000000);
                lstData.Add(0x10130659);
                lstData.Add(0x51000039);
                objTester.ConfigureDpAltModeVDM_DiscoverID_Response(SOP_TYPE.SOP_P, lstData);
                // The disconnect time passed to SimulatePDContract is iPDCDelay plus 4; for
                // example, an iPDCDelay of 10 gives 14.
                int vbusDiscTime = iPDCDelay + 4;

                // Only Vbus_Measured is sampled during the simulated contract.
                List<LSADC_Channel> lstMeasureParams = new List<LSADC_Channel>();
                lstMeasureParams.Add(LSADC_Channel.Vbus_Measured);
                // The contract is simulated with ControllerConfigEnum.SRC and the current
                // m_RpValue. The returned status decides whether the captured traffic is examined
                // at all.
                ReturnStatus tdRet = objTstrComm.SimulatePDContract(ControllerConfigEnum.SRC, m_RpValue, null, new Configure_PDC(MsgType.None), testObj.DisplayName, false, lstMeasureParams, true, vbusDiscTime, 10, false, false, true, false, false, true, true);
                // On failure the helper's own result and error text are copied into the test
                // result, and the method returns after stopping the service.
                if (!tdRet.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(tdRet.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(tdRet.GetError(), -1, false);
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false,null);
                    return false;
                }


                // This captured message list is searched by every later lookup: Src_Capability,
                // PS_Rdy, and the swap messages with their responses.
                List<PDMessage> pdMessageList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                // Describes the message to find: a Src_Capability on SOP. Get_PDMessage uses it to
                // select the message from the captured list.
                ValidateMsgSeq ValMsg = new ValidateMsgSeq(MsgType.Src_Capability, false, 0, SOP_TYPE.SOP, 0);
                PDMessage PdMsgSrcCap = objHelperclass.Get_PDMessage(pdMessageList, ValMsg);
                double peakVoltMax = 0;
                if (PdMsgSrcCap != null)
                {
                    testObj.TestResultObject.MapPacketDetails(PdMsgSrcCap, testObj.TestResultObject);
                    // A PDO count that differs from the VIF source PDO list records a failure but
                    // does not stop the per-field checks.
                    if (PdMsgSrcCap.PdoList.Count != ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SourcePDOs.Count)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testObj.TestResultObject.UpdateTestDesc("DUT PDO's not match with VI file", -1, false);
                    }
                    // An empty PDO list is treated as a capture problem (Stopped), not as a device
                    // failure; this is the else branch further down.
                    if (PdMsgSrcCap.PdoList.Count > 0)
                    {
                        // The capability flags are all read from PDO 0, because only the first PDO
                        // carries them.
                        PDOElement pdoUnchunkEle = PdMsgSrcCap.PdoList[0].GetPDOElement(PDOEnum.Unchunked_Extended_Msgs);
                        PDOElement pdoUsbCommIndication = PdMsgSrcCap.PdoList[0].GetPDOElement(PDOEnum.USB_Communications_Capable);
                        PDOElement pdoUsbSuspend = PdMsgSrcCap.PdoList[0].GetPDOElement(PDOEnum.USB_Suspend_Supported);
                        PDOElement pdoPowerRole = PdMsgSrcCap.PdoList[0].GetPDOElement(PDOEnum.Dual_Role_Power);
                        PDOElement pdoPowerExt = PdMsgSrcCap.PdoList[0].GetPDOElement(PDOEnum.Unconstrained_Power);

                        // Each VIF flag is fetched together with a bool from
                        // TryGetVIFElementStatus_New. The four bools gate the flag comparisons
                        // below.
                        Status? eUnchunk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Unchunked_Extended_Msgs);
                        bool UnchunkState = ModuleHelper.TryGetVIFElementStatus_New(eUnchunk, testObj.TestResultObject, USB_PD_Module_C2_Enums.Unchunked_Extended_Msgs);
                        Status? eUsbComm = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USB_Communications_Capable);
                        bool UsbCommState = ModuleHelper.TryGetVIFElementStatus_New(eUsbComm, testObj.TestResultObject, USB_PD_Module_C2_Enums.USB_Communications_Capable);
                        Status? eUsbSuspend = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USB_Suspend_May_Be_Cleared);
                        bool UsbSuspendState = ModuleHelper.TryGetVIFElementStatus_New(eUsbSuspend, testObj.TestResultObject, USB_PD_Module_C2_Enums.USB_Suspend_May_Be_Cleared);
                        Status? eExtPower = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Unconstrained_Power);
                        bool ExtPowerState = ModuleHelper.TryGetVIFElementStatus_New(eExtPower, testObj.TestResultObject, USB_PD_Module_C2_Enums.Unconstrained_Power);

                        // These comparisons run only when all four VIF fields could be read.
                        // Otherwise they are skipped without a failure being recorded here.
                        if (UnchunkState && UsbCommState && UsbSuspendState && ExtPowerState)
                        {

                            // Compares the VIF nullable Status with the packet bit cast to Status;
                            // any inequality, including a null VIF value, records a mismatch.
                            if (eUsbComm != (Status)pdoUsbCommIndication.ParamValue)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                testObj.TestResultObject.UpdateTestDesc("Mismatch in USB-Communications Capable", -1, false);
                            }

                            if (eExtPower != (Status)pdoPowerExt.ParamValue)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                testObj.TestResultObject.UpdateTestDesc("Mismatch in Externally powered bit", -1, false);
                            }

                            // The suspend check is one-sided. It fails only when
                            // USB_Suspend_May_Be_Cleared is No and the packet bit is 0. For
                            // example, VIF Yes with bit 0, or VIF No with bit 1, records nothing.
                            bool bSuspend = false;
                            if (eUsbSuspend == Status.No)
                                bSuspend = true;

                            if ((pdoUsbSuspend.ParamValue == 0) && bSuspend)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                testObj.TestResultObject.UpdateTestDesc("Mismatch in USB Suspend", -1, false);
                            }

                        }


                        // Dual_Role_Power bit 0 fails if either PR-swap acceptance field is Yes. A
                        // nonzero bit fails only if both fields are No, so one Yes and one No
                        // always passes.
                        if (pdoPowerRole.ParamValue == 0)
                        {
                            if (VNDI_Prefer_Snk_Pwr_Role == Status.Yes || VNDI_Prefer_Src_Pwr_Role == Status.Yes)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                testObj.TestResultObject.UpdateTestDesc("Power role bit value mismatch with VI file", -1, false);
                                // The three extra description lines log both VIF values and the
                                // raw bit, so the mismatch can be traced from the report.
                                testObj.TestResultObject.UpdateTestDesc("V_Accepts_PR_Swap_As_Src is " + VNDI_Prefer_Src_Pwr_Role?.DeclaredName(), -1, false);
                                testObj.TestResultObject.UpdateTestDesc("V_Accepts_PR_Swap_As_Snk is " + VNDI_Prefer_Snk_Pwr_Role?.DeclaredName(), -1, false);
                                testObj.TestResultObject.UpdateTestDesc("Power role bit is " + pdoPowerRole.ParamValue.ToString(), -1, false);
                            }
                        }
                        else if (VNDI_Prefer_Snk_Pwr_Role == Status.No && VNDI_Prefer_Src_Pwr_Role == Status.No)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("Power role bit value mismatch with VI file", -1, false);
                            testObj.TestResultObject.UpdateTestDesc("V_Accepts_PR_Swap_As_Src is " + VNDI_Prefer_Src_Pwr_Role?.DeclaredName(), -1, false);
                            testObj.TestResultObject.UpdateTestDesc("V_Accepts_PR_Swap_As_Snk is " + VNDI_Prefer_Snk_Pwr_Role?.DeclaredName(), -1, false);
                            testObj.TestResultObject.UpdateTestDesc("Power role bit is " + pdoPowerRole.ParamValue.ToString(), -1, false);

                        }

                        if (VNDI_DR_SRC_to_DFP != (Status)pdoUnchunkEle.ParamValue && VNDI_DR_Snk_to_UFP != (Status)pdoUnchunkEle.ParamValue)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("DUT not supported DR_Swap to UFP", -1, false);
                        }

                        var sourcepdos = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SourcePDOs;

                        var sortedsourcepdos = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SourcePDOs;
                        // i is the position in PdMsgSrcCap.PdoList that pairs with the current VIF
                        // PDO. It is advanced on the continue path and at the end of each pass, so
                        // the two lists stay in step.
                        int i = 0;
                        foreach (var tempPDO in sortedsourcepdos)
                        {
                            // A VIF PDO without a PDO_Type value is skipped entirely, but i still
                            // advances at the bottom of the loop.
                            PowerSupplyType? val = tempPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.PDO_Type);
                            if (val.HasValue)
                            {
                                PDOElement pdoPwrType = PdMsgSrcCap.PdoList[i].GetPDOElement(PDOEnum.DPM_Supply_Type);
                                // The packet supply type is compared numerically with the VIF
                                // PowerSupplyType. On a mismatch the field checks for this PDO are
                                // skipped, since they would read fields of the wrong PDO kind.
                                if (pdoPwrType.ParamValue != (uint)val.GetValueOrDefault())
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                    testObj.TestResultObject.UpdateTestDesc("Dut Supply type mismatch with VI file", -1, false);
                                    i = i + 1;
                                    continue;
                                }
                                else if (pdoPwrType.ParamValue == 0)
                                {
                                    PDOElement pdoFixedVolt = PdMsgSrcCap.PdoList[i].GetPDOElement(PDOEnum.DPM_Fixed_Supply_Voltage);
                                    PDOElement pdoFixedOpCurrent = PdMsgSrcCap.PdoList[i].GetPDOElement(PDOEnum.DPM_Fixed_Supply_OperationalCurrent);
                                    PDOElement pdoFixedMaxCurrent = PdMsgSrcCap.PdoList[i].GetPDOElement(PDOEnum.DPM_Fixed_Supply_Max_Current);
                                    // pdpower is the packet voltage times the packet max current,
                                    // in the PDOElement DecValue units; for example, 5 times 3
                                    // gives 15.
                                    double pdpower = pdoFixedVolt.DecValue * pdoFixedMaxCurrent.DecValue;
                                    peakVoltMax = pdoFixedMaxCurrent.DecValue;
                                    VIFElementClass voltageElement = tempPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.Voltage) as VIFElementClass;
                                    double voltage = 0;
                                    // A missing VIF Voltage is a failure, and voltage then stays 0
                                    // for the power check below.
                                    if (voltageElement != null)
                                    {
                                        voltage = voltageElement.DecodedVal;
                                        if (pdoFixedVolt.DecValue != voltageElement.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("Dut Fixed supply voltage mismatch with VI file", -1, false);
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc(string.Format("Could not get the voltage for PDO {0}", tempPDO.Key), -1, false);
                                    }
                                    // Peak_Current is read as a nullable PeakCurrentCapability,
                                    // and Max_Current as a VIFElementClass. Both must be present
                                    // for either current check to run.
                                    PeakCurrentCapability? peakCap = tempPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.Peak_Current) as PeakCurrentCapability?;
                                    VIFElementClass maxCurrent = tempPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.Max_Current) as VIFElementClass;
                                    double curMax = 0;
                                    double current;
                                    if (peakCap != null && maxCurrent != null)
                                    {
                                        curMax = maxCurrent.DecodedVal;
                                        // Both sides are truncated to int before comparing. For
                                        // example, a DecValue of 1.9 becomes 1 and is compared
                                        // with the enum's integer value.
                                        if ((int)pdoFixedOpCurrent.DecValue != (int)peakCap.Value)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("Dut Fixed supply Peak current mismatch with VI file. ", -1, false);
                                        }
                                        if (pdoFixedMaxCurrent.DecValue != maxCurrent.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("Dut Fixed supply Max current mismatch with VI file", -1, false);
                                            // The debug log records both max-current values so the
                                            // exact difference can be seen.
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, string.Format("VIF: {0} and Pakcet: {1}", maxCurrent.DecodedVal, pdoFixedMaxCurrent.DecValue));
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc("PDO max current and peak current is not updated", -1, false);
                                    }
                                    // current is the VIF voltage times the VIF max current, so it
                                    // is a power figure for comparison with pdpower. If either VIF
                                    // value was missing it is 0, and any positive packet product
                                    // then fails the check below.
                                    current = voltage * curMax;
                                    // This is a strict greater-than. For example, packet 5×3=15
                                    // against VIF 5×3=15 passes, while packet 5×3=15 against VIF
                                    // 5×2=10 fails.
                                    if (pdpower > current)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc("Dut Fixed supply, PD-power exceeded with VI file", -1, false);
                                    }
                                }
                                // Supply type 1 needs all three VIF battery fields; if any is
                                // missing, one combined failure is recorded instead of per-field
                                // checks.
                                if (pdoPwrType.ParamValue == 1) // Battery
                                {
                                    PDOElement pdoBattMinVolt = PdMsgSrcCap.PdoList[i].GetPDOElement(PDOEnum.DPM_Battery_Supply_MInVolatge);
                                    PDOElement pdoBatteryMaxVolt = PdMsgSrcCap.PdoList[i].GetPDOElement(PDOEnum.DPM_Battery_Supply_MaxVoltage);
                                    PDOElement pdoBatteryMaxPower = PdMsgSrcCap.PdoList[i].GetPDOElement(PDOEnum.DPM_Battery_MaxAllowablePower);
                                    VIFElementClass minVoltage = tempPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.Minimum_Voltage) as VIFElementClass;
                                    VIFElementClass maxVoltage = tempPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.Maximum_Voltage) as VIFElementClass;
                                    VIFElementClass maxPower = tempPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.Maximum_Allowable_Power) as VIFElementClass;
                                    if (minVoltage != null && maxVoltage != null && maxPower != null)
                                    {
                                        // The battery values are compared with exact double
                                        // equality, so any rounding difference between the decoded
                                        // values counts as a mismatch.
                                        if (pdoBattMinVolt.DecValue != minVoltage.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("Dut Battery supply min-voltage mismatch with VI file", -1, false);
                                        }
                                        if (pdoBatteryMaxVolt.DecValue != maxVoltage.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("Dut Battery supply Max-voltage mismatch with VI file", -1, false);
                                        }
                                        if (pdoBatteryMaxPower.DecValue != maxPower.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("Dut battery supply Max power mismatch with VI file", -1, false);
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc("VIF fields for battery PDO is not updated properly", -1, false);
                                    }
                                }
                                // Supply type 2 needs the VIF minimum voltage, maximum voltage and
                                // max current. Maximum_Allowable_Power is optional here.
                                if (pdoPwrType.ParamValue == 2) // variable
                                {
                                    PDOElement pdoVariableMinVoltage = PdMsgSrcCap.PdoList[i].GetPDOElement(PDOEnum.DPM_Variable_Supply_MInVolatge);
                                    PDOElement pdoVariableMaxVolt = PdMsgSrcCap.PdoList[i].GetPDOElement(PDOEnum.DPM_Variable_Supply_MaxVoltage);
                                    PDOElement pdoVariableMaxCurrent = PdMsgSrcCap.PdoList[i].GetPDOElement(PDOEnum.DPM_Variable_Supply_MaxCurrentCapability);
                                    // VariableMaxPower is the packet max voltage times the packet
                                    // max current; for example, 20 times 3 gives 60.
                                    double VariableMaxPower = pdoVariableMaxVolt.DecValue * pdoVariableMaxCurrent.DecValue;

                                    VIFElementClass minVoltage = tempPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.Minimum_Voltage) as VIFElementClass;
                                    VIFElementClass maxVoltage = tempPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.Maximum_Voltage) as VIFElementClass;
                                    VIFElementClass maxCurrent = tempPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.Max_Current) as VIFElementClass;
                                    VIFElementClass maxPower = tempPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.Maximum_Allowable_Power) as VIFElementClass;
                                    if (minVoltage != null && maxVoltage != null && maxCurrent != null)
                                    {
                                        if (pdoVariableMinVoltage.DecValue != minVoltage.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("Dut Variable supply Min-voltage mismatch with VI file", -1, false);
                                        }
                                        if (pdoVariableMaxVolt.DecValue != maxVoltage.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("Dut Variable supply Max-voltage mismatch with VI file", -1, false);
                                        }
                                        if (pdoVariableMaxCurrent.DecValue != maxCurrent.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("Dut Variable supply Max current mismatch with VI file", -1, false);
                                        }
                                        // The power check runs only when the VIF gives
                                        // Maximum_Allowable_Power, and it needs exact equality.
                                        // For example, 60 against a VIF value of 60 passes, and 45
                                        // would fail.
                                        if (maxPower != null && VariableMaxPower != maxPower.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("Dut Variable supply, PD-power exceeded with respect to VI file", -1, false);
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc("VIF fields for Variable PDO is not updated properly", -1, false);
                                    }
                                }

                            }
                            // Advancing here covers matched PDOs and PDOs without PDO_Type.
                            // Mismatched types advanced before their continue.
                            i = i + 1;
                        }
                        // Power_Rules runs after the per-PDO checks and writes into the same
                        // result object.
                        objHelperclass.Power_Rules(testObj.TestResultObject, PdMsgSrcCap);
                        

                        // A result still at Stopped after every check above is promoted to Passed.
                        // A Failed recorded earlier is not touched by this line.
                        if (testObj.TestResultObject.TestResult == TestResult.Stopped) testObj.TestResultObject.UpdateTestResult(TestResult.Passed);

                        ValidateMsgSeq valmsgtype = new ValidateMsgSeq(MsgType.PS_Rdy, false, 0, SOP_TYPE.SOP, 0);
                        // PS_Rdy is searched from index 0 of the same captured list.
                        PDMessage pdPsRdy = objHelperclass.GetPDMsgFromList(pdMessageList, valmsgtype, 0);
                        if (pdPsRdy != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(pdPsRdy, testObj.TestResultObject);

                            LSADC_Channel measureCCline = LSADC_Channel.CC_2;
                            if (objTester.GetCCLineActive() == 2)
                                measureCCline = LSADC_Channel.CC_1;

                            // The average is taken 0.1 after the PS_Rdy message's dStopTime over a
                            // 0.01 span, in the time units of dStopTime and the RTDataManager.
                            double valtage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)measureCCline, pdPsRdy.dStopTime + 0.1, 0.01, true);
                            // Both bounds are exclusive, so a reading exactly at vTermVolt_Min or
                            // vTermVolt_Max fails.
                            if (valtage > PDSpecLimits.vTermVolt_Min && valtage < PDSpecLimits.vTermVolt_Max)
                                testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                testObj.TestResultObject.UpdateTestDesc("DUT failed to advertise default Rp. Obtained = " + valtage.ToString("##.###"), -1, false);

                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send PS_Ready", -1, false);
                        }

                    }
                    else
                    {
                        // An empty PDO list lands here and is reported as Stopped.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Stopped);
                        testObj.TestResultObject.UpdateTestDesc("Could not able to capture Signal, please verify setup and re-run", -1, false);
                    }
                }
                else
                {
                    // No Src_Capability was found, so the flag and PDO checks were all skipped.
                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Source Capabilities message, please verify setup and re-run", -1, false);
                }

                // The message count is taken before the swap phase is configured, so the swap
                // searches below start after the contract traffic.
                int iCCMsgCnt = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                // This reconfigures the tester for the PR_Swap and DR_Swap phase, after the count
                // above has been taken.
                Config_TD_PD_VNDI_E5_Source_Capabilities();
                bool bSwapAccepted = false;
                bool UfpDRAccepted = false;
                // Pass 0 handles PR_Swap and sets bSwapAccepted; pass 1 handles DR_Swap and sets
                // UfpDRAccepted.
                List<MsgType> lstMaps = new List<MsgType>() { MsgType.PR_Swap, MsgType.DR_Swap };
                for (int i = 0; i < 2; i++)
                {
                    ValidateMsgSeq valMsg = new ValidateMsgSeq(lstMaps[i], true, 0, SOP_TYPE.SOP, 0);
                    // The request is searched from iCCMsgCnt onward, so for DR_Swap the search
                    // begins after the PR_Swap exchange found in pass 0.
                    PDMessage prsMsg = objHelperclass.GetPDMsgFromList(pdMessageList, valMsg, iCCMsgCnt);
                    int iCount = 0;
                    if (prsMsg != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(prsMsg, testObj.TestResultObject);
                        // iCCMsgCnt moves to each found message index, so the next pass does not
                        // match the same messages again.
                        iCCMsgCnt = prsMsg.MsgInd;
                        // The response is looked for starting at the message after the request.
                        PDMessage pdSwapAcptRes = objHelperclass.GetPDMsgResponseFromList(pdMessageList, prsMsg.MsgInd + 1, valMsg, out iCount, true, true);
                        if (pdSwapAcptRes != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(pdSwapAcptRes, testObj.TestResultObject);
                            iCCMsgCnt = pdSwapAcptRes.MsgInd;
                            // Both Accept and Wait count as accepted, Reject counts as refused,
                            // and any other message type is recorded as a failure.
                            if (pdSwapAcptRes.msgType == MsgType.Accept || pdSwapAcptRes.msgType == MsgType.Wait)
                            {
                                if (i == 0) bSwapAccepted = true;
                                else UfpDRAccepted = true;
                            }

                            if (pdSwapAcptRes.msgType != MsgType.Accept && pdSwapAcptRes.msgType != MsgType.Wait && pdSwapAcptRes.msgType != MsgType.Reject)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                testObj.TestResultObject.UpdateTestDesc("Unexpected response for " + lstMaps[i].DeclaredName(), -1, false);
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for " + lstMaps[i].DeclaredName(), -1, false);
                        }
                    }
                    else
                    {
                        // If the tester never sent the request, the flag stays false. The VIF
                        // comparison below can then add a failure on top of Stopped.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Stopped);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to initiate " + lstMaps[i].DeclaredName(), -1, false);
                    }
                }
                // PR_Swap acceptance is compared with Accepts_PR_Swap_As_Src. Accepted with Yes,
                // or refused with No, passes; other values of that field are not checked.
                if (!bSwapAccepted && VNDI_Prefer_Src_Pwr_Role == Status.Yes)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                    testObj.TestResultObject.UpdateTestDesc("PR_Swap response mismatch with VIF representation. Accept_PR_Swap is set to Yes", -1, false);
                }
                else if (bSwapAccepted && VNDI_Prefer_Src_Pwr_Role == Status.No)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                    testObj.TestResultObject.UpdateTestDesc("PR_Swap response mismatch with VIF representation. Accept_PR_Swap is set to No", -1, false);
                }

                // DR_Swap acceptance is compared with DR_Swap_To_UFP_Supported in the same
                // two-sided way as the PR_Swap check.
                if (!UfpDRAccepted && VNDI_DR_Snk_to_UFP == Status.Yes)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                    testObj.TestResultObject.UpdateTestDesc(string.Format("DR_Swap response mismatch with VIF representation.DR_Swap to UFP is set to {0}", VNDI_DR_Snk_to_UFP?.DeclaredName()), -1, false);
                }else if(UfpDRAccepted && VNDI_DR_Snk_to_UFP == Status.No)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                    testObj.TestResultObject.UpdateTestDesc(string.Format("DR_Swap response mismatch with VIF representation.DR_Swap to UFP is set to {0}", VNDI_DR_Snk_to_UFP?.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example indexing PdoList in the PDO loop, ends the checks. It
                // is logged with the method name and still reaches Stop_Service below.
                bTestResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "DeterministicTestEngine->TD_PD_VNDI_E5_Source_Capabilities() " + ex);

            }
            // This runs on every path that reaches the end of the method, including after an
            // exception, so the service is stopped after both normal and failed runs.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false,null);
            return bTestResult;
        }
    }
}
