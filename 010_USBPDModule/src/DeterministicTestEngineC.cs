/*
 * Runs a vendor-information consistency test that compares a device's Sink_Capabilities message,
 * and its replies to PR_Swap and DR_Swap, against the loaded VIF model. Unless the device is an
 * E-cable, it first sets up a PD contract through objTstrComm, configures the tester's group
 * messages and controller, and waits for traffic on the CC line. It then searches the captured
 * CC-line messages with objHelperclass, checks the first PDO's flag bits and every non-augmented
 * PDO against the VIF, and checks the device's swap responses. Each check writes its verdict and
 * description into testObj.TestResultObject, and Stop_Service is called before every return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using Newtonsoft.Json;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Records its verdict only through testObj.TestResultObject. The bool it returns is false
        /// on both early exits and after a caught exception. Requires a VIF to be loaded. Later
        /// checks keep calling UpdateTestResult after earlier ones have done so.
        /// </summary>
        public bool TD_PD_VNDI_E6_Sink_Capabilities(TestCaseHelper.TestCaseDetails testObj)
        {
            // testRes is assigned nowhere except its declaration and the catch block, so the value
            // returned at the end comes from here or from the catch.
            var testRes = false;
            try
            {
                var displayName = testObj.DisplayName;
                // Without a loaded VIF, none of the GetVIFNewModel_P1 lookups below can be made,
                // so the test aborts, stops the service and returns before touching the tester.
                if (ModuleHelper.IsVIFLoaded == false)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor Info file, please load Vendor info file and try again");
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

                    return (false);
                }
                // The four swap-acceptance flags are read once, passed through GetNotNullRef, and
                // compared against Status.Y or Status.N both in the Dual-Role bit checks and in
                // the final swap-response checks.
                Status? V_Accepts_PR_Swap_As_Src = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                    .GetStaticPortElement(USB_PD_Module_C2_Enums.V_Accepts_PR_Swap_As_Src);
                V_Accepts_PR_Swap_As_Src = GetNotNullRef(V_Accepts_PR_Swap_As_Src);
                Status? V_Accepts_PR_Swap_As_Snk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                    .GetStaticPortElement(USB_PD_Module_C2_Enums.V_Accepts_PR_Swap_As_Snk);
                V_Accepts_PR_Swap_As_Snk = GetNotNullRef(V_Accepts_PR_Swap_As_Snk);
                Status? V_Accepts_DR_Swap_As_DFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                    .GetStaticPortElement(USB_PD_Module_C2_Enums.V_Accepts_DR_Swap_As_DFP);
                V_Accepts_DR_Swap_As_DFP = GetNotNullRef(V_Accepts_DR_Swap_As_DFP);
                Status? V_Accepts_DR_Swap_As_UFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                    .GetStaticPortElement(USB_PD_Module_C2_Enums.V_Accepts_DR_Swap_As_UFP);
                V_Accepts_DR_Swap_As_UFP = GetNotNullRef(V_Accepts_DR_Swap_As_UFP);
                // Holds a position in the CC-line message list. It starts at 0, which is what the
                // lookups get when the contract step is skipped for E-cables. It is later
                // reassigned from message counts and matched message indexes, so each search
                // continues after the previous one.
                var numOfPdMsgsInReplyToPDI = 0;
                // This message group is built before the contract is simulated, and it is only
                // applied to the tester after the contract succeeds.
                var ConfigobjGrp2 = Config_Consistency_Tests6();
                var iTemptPDCDelay = iPDCDelay;
                var listOfMonitoringChannels = new List<LSADC_Channel>();

                // E-cables skip the contract, the message configuration and the wait. For them the
                // Sink_Capabilities search runs over the existing message list from position 0.
                if ((UUTtype != USBPDDeviceType.Type_E_Cable))
                {
                    var srcReturnStatus = objTstrComm.SimulatePDContract(tstrMode: ControllerConfigEnum.CCLine1, m_RpValue, msgCfgGrp: null,
                        cfgPDC: new Configure_PDC(MsgType.ExternalRdo), displayName, ADCcnlList: listOfMonitoringChannels, iEstTestTimeSecs: iTemptPDCDelay);

                    if (srcReturnStatus.Status == false)
                    {
                        testObj.TestResultObject.UpdateTestResult(srcReturnStatus.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(replyString: srcReturnStatus.GetError());
                        objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

                        return (false);
                    }

                    // The message count is taken after the contract but before the new group is
                    // configured. Messages exchanged while setting up the contract are therefore
                    // not considered as the reply.
                    numOfPdMsgsInReplyToPDI = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    // The order matters here: the sink-capability group is loaded, then the
                    // controller is switched to SiPrMsg, which triggers the exchange that
                    // VerifyChangeInMsgCount waits on.
                    objTester.ConfigGroupMsgs(ConfigobjGrp2, FwMsgGroupCategory.SinkVNDCapabilities);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.SiPrMsg);

                    // Waits for an expected packet count of 40 within an estimated 2 seconds. The
                    // search below then runs over whatever messages were captured.
                    objTstrComm.VerifyChangeInMsgCount(iExpPktCnt: 40, iEstTimeSecs: 2);
                }

                var ListOfMessages = objTstrComm.m_StrmSrv.GetCCLineMsg;

                // Describes a Sink_Capabilities message on SOP that is not a response.
                // Get_PDMessage uses it to find the device's reply after the recorded message
                // count.
                var GetVNDMsgObject = new ValidateMsgSeq(MessageType: MsgType.Sink_Capabilities, bResponse: false, 0, SOP: SOP_TYPE.SOP, startIndex: 0,
                    VDMPacketType: MsgTypeSec.Vendor_DMs);

                var Output2 = this.objHelperclass.Get_PDMessage(ListOfMessages, GetVNDMsgObject, SOP_TYPE.SOP, null, numOfPdMsgsInReplyToPDI);

                // A null result means no Sink_Capabilities message was found. That case is failed
                // in the else branch, but execution still goes on to the swap checks.
                if (Output2 != null)
                {
                    testObj.TestResultObject.MapPacketDetails(Output2, testObj.TestResultObject);

                    var cntr_sink = 0;
                    // Only VIF sink PDOs that have a PPD_SinkPDOCap element are counted, and
                    // augmented ones are excluded. For example, a VIF listing Fixed, Variable and
                    // Augmented gives cntr_sink = 2, so a message carrying three PDOs triggers the
                    // mismatch branch.
                    var ConvertedData = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().SinkPDOs.Values.ToList().FindAll(x =>
                        x.GetVifElement(USB_PD_Module_C2_Enums.PPD_SinkPDOCap) != null);

                    for (var i = 0; i < ConvertedData.Count; i++)
                    {
                        var data1 = ConvertedData[i];
                        PowerSupplyType PPDSinkPDOType = data1.GetVifElement(USB_PD_Module_C2_Enums.PPD_SinkPDOCap);

                        if (PPDSinkPDOType != PowerSupplyType.Augmented)
                            cntr_sink++;
                    }

                    // On a count mismatch, the message is searched for a PDO whose PDOType equals
                    // Augmented. This separates an APDO the VIF excludes from a plain mismatch.
                    // Both cases fail.
                    if (Output2.PdoList.Count != cntr_sink)
                    {
                        var foundAPDO = Output2.PdoList.Find(x => x.GetPDOElement(PDOEnum.PDOType).ParamValue == (uint)PowerSupplyType.Augmented);
                        if (foundAPDO != null)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT responded with APDO in sink capabilities message");
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT PDO's not match with VI file");
                        }
                    }

                    // The capability flag bits are read only from the first PDO, so this block
                    // needs at least one PDO in the message.
                    if (Output2.PdoList.Count > 0)
                    {
                        var USBCommCap = Output2.PdoList[0].GetPDOElement(PDOEnum.USB_Comm);

                        var ExternalPowered = Output2.PdoList[0].GetPDOElement(PDOEnum.External_Pwr);

                        var HigherCapability = Output2.PdoList[0].GetPDOElement(PDOEnum.Higher_Capability);

                        var dualRolePwr = Output2.PdoList[0].GetPDOElement(PDOEnum.Dual_Role_Pwr);

                        var dualRoleData = Output2.PdoList[0].GetPDOElement(PDOEnum.Dual_Role_Data);

                        Status? USBCommCapable_VIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                            .GetStaticPortElement(USB_PD_Module_C2_Enums.USB_Comms_Capable);

                        // The three flag comparisons below run only if all three
                        // TryGetVIFElementStatus_New lookups succeed. If any one VIF element is
                        // missing, none of the three comparisons is made.
                        var retVal = ModuleHelper.TryGetVIFElementStatus_New(USBCommCapable_VIF, testObj.TestResultObject,
                            USB_PD_Module_C2_Enums.USB_Comms_Capable);

                        Status? UnconstrainedPower_VIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                            .GetStaticPortElement(USB_PD_Module_C2_Enums.Unconstrained_Power);

                        var retVal2 = ModuleHelper.TryGetVIFElementStatus_New(UnconstrainedPower_VIF, testObj.TestResultObject,
                            USB_PD_Module_C2_Enums.Unconstrained_Power);

                        Status? HigherCapabilitySet_VIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                            .GetStaticPortElement(USB_PD_Module_C2_Enums.Higher_Capability_Set);
                        var retVal3 = ModuleHelper.TryGetVIFElementStatus_New(HigherCapabilitySet_VIF, testObj.TestResultObject,
                            USB_PD_Module_C2_Enums.Higher_Capability_Set);

                        if (retVal && retVal2 && retVal3)
                        {
                            // Each raw bit value is cast to Status before comparing. The result
                            // therefore depends on the numeric values of Status matching the bit
                            // values 0 and 1.
                            if (USBCommCapable_VIF != (Status)USBCommCap.ParamValue)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DUT not supported USB-Communications Capable");
                            }

                            // The VIF Unconstrained_Power entry is compared with the PDO's
                            // External_Pwr bit.
                            if (UnconstrainedPower_VIF != (Status)ExternalPowered.ParamValue)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DUT is not Externally powered");
                            }

                            if (HigherCapabilitySet_VIF != (Status)HigherCapability.ParamValue)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("Higher capability set mismatch");
                            }
                        }

                        // Because the inner if has its own else, the outer else below pairs with
                        // the Type_C_Sink test. Sink-only devices must show Dual-Role power 0,
                        // which records Pass here. All other device types compare the bit against
                        // the PR_Swap flags.
                        if ((UUTtype == USBPDDeviceType.Type_C_Sink))
                            if ((dualRolePwr.ParamValue == 1))
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("For sink only DUT, Dual-Role power bit shall not be set to 1");
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                            }
                        else
                        if ((dualRolePwr.ParamValue == 0))
                        {
                            // A Dual-Role power bit of 0 conflicts with a VIF that accepts PR_Swap
                            // in either role. Both flags and the bit value are appended to the
                            // description.
                            if ((V_Accepts_PR_Swap_As_Src == Status.Y) || (V_Accepts_PR_Swap_As_Snk == Status.Y))
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("Power role bit value mismatch with VI file");
                                testObj.TestResultObject.UpdateTestDesc("V_Accepts_PR_Swap_As_Src is " + V_Accepts_PR_Swap_As_Src?.DeclaredName());
                                testObj.TestResultObject.UpdateTestDesc("V_Accepts_PR_Swap_As_Snk is " + V_Accepts_PR_Swap_As_Snk?.DeclaredName());
                                testObj.TestResultObject.UpdateTestDesc("Power role bit is " + dualRolePwr.ParamValue);
                            }
                        }
                        else
                        {
                            // A Dual-Role power bit of 1 conflicts only when the VIF rejects
                            // PR_Swap both as source and as sink. One accepted role is enough to
                            // justify the bit.
                            if ((V_Accepts_PR_Swap_As_Snk == Status.N) && (V_Accepts_PR_Swap_As_Src == Status.N))
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("Power role bit value mismatch with VI file");
                                testObj.TestResultObject.UpdateTestDesc("V_Accepts_PR_Swap_As_Src is " + V_Accepts_PR_Swap_As_Src?.DeclaredName());
                                testObj.TestResultObject.UpdateTestDesc("V_Accepts_PR_Swap_As_Snk is " + V_Accepts_PR_Swap_As_Snk?.DeclaredName());
                                testObj.TestResultObject.UpdateTestDesc("Power role bit is " + dualRolePwr.ParamValue);
                            }
                        }

                        // The Dual-Role data bit follows the same rule with the DR_Swap flags. A
                        // bit of 1 needs at least one role marked Y, and a bit of 0 needs neither
                        // role marked Y.
                        if (dualRoleData.ParamValue == 1)
                        {
                            if ((V_Accepts_DR_Swap_As_DFP == Status.N) && (V_Accepts_DR_Swap_As_UFP == Status.N))
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DR_Swap support bit mismatch with VI file");
                            }
                        }
                        else
                        {
                            if ((V_Accepts_DR_Swap_As_DFP == Status.Y) || (V_Accepts_DR_Swap_As_UFP == Status.Y))
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DR_Swap support bit mismatch with VI file");
                            }
                        }

                        #region ModuleSpecificMaxPower

                        // Starts true and is cleared by any PDO whose computed power, scaled by
                        // 1000, exceeds max_wat.SpecVal. The final Pass or Fail at the end of this
                        // region depends on it alone.
                        var bMaxPwrTestRes = true;
                        VIFElementClass max_wat = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                            .GetStaticPortElement(USB_PD_Module_C2_Enums.PPD_SinkMaxPwr);
                        var maxpwrTestRes = ModuleHelper.TryGetVIFElementStatus_New(max_wat, testObj.TestResultObject,
                            USB_PD_Module_C2_Enums.PPD_SinkMaxPwr);

                        // If the sink maximum power element cannot be read, max_wat is replaced
                        // with a new element built from -1 and 0. The later SpecVal comparisons
                        // then still have an object to read.
                        if (maxpwrTestRes == false) max_wat = new VIFElementClass(-1d, 0u);

                        var sinkPdoData = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().SinkPDOs;

                        var counter = 0;
                        var sinkPDOs = new Dictionary<int, VIFComplexType>();

                        // Builds the VIF side of the PDO comparison. Augmented entries are
                        // dropped, and entries whose PDO type cannot be read mark the test Aborted
                        // without being added.
                        foreach (var data1 in sinkPdoData)
                        {
                            PowerSupplyType? sinkPDOType = data1.Value.GetVifElement(USB_PD_Module_C2_Enums.PPD_SinkPDOCap);
                            if (sinkPDOType.HasValue)
                            {
                                if (sinkPDOType.Value != PowerSupplyType.Augmented)
                                    sinkPDOs.Add(data1.Key, data1.Value);
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                testObj.TestResultObject.UpdateTestDesc("Sink PDO is not decoded properly");
                            }
                        }

                        // Pairs VIF entries, taken in dictionary enumeration order, with message
                        // PDOs by position through counter. If sinkPDOs is empty, the loop body
                        // never runs and bMaxPwrTestRes stays true.
                        foreach (var data1 in sinkPDOs)
                        {
                            // The count check sits inside the loop, so it runs on the first
                            // iteration. A mismatch aborts and breaks before any per-PDO check or
                            // power check is made.
                            if (sinkPDOs.Count != Output2.PdoList.Count)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                testObj.TestResultObject.UpdateTestDesc($"Number of PDO's doesnt matches with VIF file. VIF PDO count {sinkPDOs.Count} and message PDO count {Output2.PdoList.Count}");
                                break;
                            }

                            PowerSupplyType? PPDSinkPDOType = data1.Value.GetVifElement(USB_PD_Module_C2_Enums.PPD_SinkPDOCap);

                            if (PPDSinkPDOType != null)
                            {
                                var DUTSuppType = Output2.PdoList[counter].GetPDOElement(PDOEnum.PDOType);

                                // On a type mismatch, counter has to be advanced here. The
                                // continue skips the increment at the bottom of the loop, and
                                // without it every later VIF entry would be paired with the wrong
                                // message PDO.
                                if (DUTSuppType.ParamValue != (uint)PPDSinkPDOType.Value)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("Dut Supply type mismatch with VI file");
                                    counter++;
                                    continue;
                                }

                                // The Fixed, Battery and Variable branches are separate ifs rather
                                // than else-ifs. Only the branch matching the PDO type takes
                                // effect.
                                if (DUTSuppType.ParamValue == (uint)PowerSupplyType.Fixed)
                                {
                                    VIFElementClass SinkPDOCurrentFixed_VIF = data1.Value.GetVifElement(USB_PD_Module_C2_Enums.PPD_SinkPDOOpCurrent);
                                    VIFElementClass SinkPDOVoltFixed_VIF = data1.Value.GetVifElement(USB_PD_Module_C2_Enums.PPD_SinkPDOVoltFixed);

                                    if ((SinkPDOCurrentFixed_VIF != null) && (SinkPDOVoltFixed_VIF != null))
                                    {
                                        var OperatingCurr = Output2.PdoList[counter].GetPDOElement(PDOEnum.OperatingCurrentInPDOIn10mA);
                                        var MaxVoltage = Output2.PdoList[counter].GetPDOElement(PDOEnum.MaxVoltageInFixedPDO);

                                        // Operating power is the product of the two decoded
                                        // message values. For example, DecValue 3 and 5 give 15,
                                        // and 15 * 1000 = 15000 must not exceed max_wat.SpecVal.
                                        var operatingWat = OperatingCurr.DecValue * MaxVoltage.DecValue;

                                        if (MaxVoltage.DecValue != SinkPDOVoltFixed_VIF.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc(
                                                $"Dut Fixed supply voltage mismatch with VI file. VIF {SinkPDOVoltFixed_VIF.DecodedVal} amd PD message{MaxVoltage.DecValue}");
                                        }

                                        if (OperatingCurr.DecValue != SinkPDOCurrentFixed_VIF.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc(
                                                $"Dut Fixed supply Max current mismatch with VI file VIF {SinkPDOCurrentFixed_VIF.DecodedVal} amd PD message{OperatingCurr.DecValue}");
                                        }

                                        if (maxpwrTestRes == false) max_wat = new VIFElementClass(-1d, 0u);

                                        // The power limit is checked only when both Fixed VIF
                                        // elements exist. A Fixed PDO with missing VIF details
                                        // never clears bMaxPwrTestRes.
                                        if (operatingWat * 1000 > max_wat.SpecVal) bMaxPwrTestRes = false;
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("VIF details for Sink PDO (Fixed) is missing");
                                    }
                                }

                                if (DUTSuppType.ParamValue == (uint)PowerSupplyType.Battery)
                                {
                                    VIFElementClass minimum_voltage_op_battery_supply_VIF = data1.Value.GetVifElement(USB_PD_Module_C2_Enums.PPD_SinkPDOMinVoltage);

                                    VIFElementClass maximum_voltage_op_battery_supply_VIF = data1.Value.GetVifElement(USB_PD_Module_C2_Enums.PPD_SinkPDOMaxVoltage);

                                    VIFElementClass max_power_op_battery_supply_VIF = data1.Value.GetVifElement(USB_PD_Module_C2_Enums.PPD_SinkPDOOpPower);

                                    var minimum_voltage_op_battery_supply = Output2.PdoList[counter].GetPDOElement(PDOEnum.MinimumVoltageSupply);

                                    var maximum_voltage_op_battery_supply = Output2.PdoList[counter].GetPDOElement(PDOEnum.MaximumVoltageSupply);

                                    var max_power_op_battery_supply = Output2.PdoList[counter].GetPDOElement(PDOEnum.MaxPowerOpBatterySupply);

                                    // Copied before the VIF null check. The 1000 scaling below is
                                    // applied only when all three Battery VIF elements exist.
                                    // Otherwise the unscaled DecValue is what reaches the power
                                    // check at the end of this branch.
                                    var dMaxPower_op_batt_supply_W = max_power_op_battery_supply.DecValue;
                                    if ((minimum_voltage_op_battery_supply_VIF != null) && (maximum_voltage_op_battery_supply_VIF != null) &&
                                        (max_power_op_battery_supply_VIF != null))
                                    {
                                        dMaxPower_op_batt_supply_W *= 1000;

                                        // Battery values are compared exactly as decoded, without
                                        // the rounding used in the Variable branch.
                                        if (minimum_voltage_op_battery_supply.DecValue != minimum_voltage_op_battery_supply_VIF.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc(
                                                $"Dut Battery supply min-voltage mismatch with VI file. VIF {minimum_voltage_op_battery_supply_VIF.DecodedVal} amd PD message{minimum_voltage_op_battery_supply.DecValue}");
                                        }

                                        if (maximum_voltage_op_battery_supply.DecValue != maximum_voltage_op_battery_supply_VIF.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc(
                                                $"Dut Battery supply Max-voltage mismatch with VI file. VIF {maximum_voltage_op_battery_supply_VIF.DecodedVal} amd PD message{maximum_voltage_op_battery_supply.DecValue}");
                                        }

                                        if (max_power_op_battery_supply.DecValue != max_power_op_battery_supply_VIF.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc(
                                                $"Dut Battery supply Max power mismatch with VI file. VIF {max_power_op_battery_supply_VIF.DecodedVal} amd PD message{max_power_op_battery_supply.DecValue}");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("VIF details for Sink PDO (battery) is missing");
                                    }

                                    // Unlike the Fixed branch, this power check runs whether or
                                    // not the Battery VIF details were present.
                                    if (dMaxPower_op_batt_supply_W > max_wat.SpecVal) bMaxPwrTestRes = false;
                                }

                                if (DUTSuppType.ParamValue == (uint)PowerSupplyType.Variable)
                                {
                                    var minimumVoltageSupply = Output2.PdoList[counter].GetPDOElement(PDOEnum.MinimumVoltageSupply);

                                    var maximumVoltageSupply = Output2.PdoList[counter].GetPDOElement(PDOEnum.MaximumVoltageSupply);

                                    var operatingCurrentInPDOIn10mA = Output2.PdoList[counter].GetPDOElement(PDOEnum.OperatingCurrentInPDOIn10mA);

                                    // Computed from the message alone, before the VIF null check.
                                    // The power limit at the end of this branch therefore applies
                                    // even when the Variable VIF details are missing.
                                    var waresult = maximumVoltageSupply.DecValue * operatingCurrentInPDOIn10mA.DecValue;

                                    VIFElementClass PPD_SinkPDOVarMinVoltageOpSupply_VIF = data1.Value.GetVifElement(USB_PD_Module_C2_Enums.PPD_SinkPDOMinVoltage);
                                    VIFElementClass PPD_SinkPDOVarMaxVoltageOpSupply_VIF = data1.Value.GetVifElement(USB_PD_Module_C2_Enums.PPD_SinkPDOMaxVoltage);
                                    VIFElementClass PPD_SinkPDOVarMaxCurr_VIF = data1.Value.GetVifElement(USB_PD_Module_C2_Enums.PPD_SinkPDOOpCurrent);

                                    if ((PPD_SinkPDOVarMinVoltageOpSupply_VIF != null) && (PPD_SinkPDOVarMaxVoltageOpSupply_VIF != null) &&
                                        (PPD_SinkPDOVarMaxCurr_VIF != null))
                                    {
                                        // Message values are passed through
                                        // AppFrameWork.Extension.RoundOff3digits before being
                                        // compared with the VIF DecodedVal. The VIF side is used
                                        // as stored.
                                        if (AppFrameWork.Extension.RoundOff3digits(minimumVoltageSupply.DecValue) !=
                                            PPD_SinkPDOVarMinVoltageOpSupply_VIF.DecodedVal)

                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc(
                                                $"Dut Variable supply Min-voltage mismatch with VI file. VIF {PPD_SinkPDOVarMinVoltageOpSupply_VIF.DecodedVal} and PD message {minimumVoltageSupply.DecValue}");
                                        }

                                        if (AppFrameWork.Extension.RoundOff3digits(maximumVoltageSupply.DecValue) != PPD_SinkPDOVarMaxVoltageOpSupply_VIF.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc(
                                                $"Dut Variable supply Max-voltage mismatch with VI file. VIF {PPD_SinkPDOVarMaxVoltageOpSupply_VIF.DecodedVal} and PD message {maximumVoltageSupply.DecValue}");
                                        }

                                        if (AppFrameWork.Extension.RoundOff3digits(operatingCurrentInPDOIn10mA.DecValue) != PPD_SinkPDOVarMaxCurr_VIF.DecodedVal)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc(
                                                $"Dut Variable supply Max current mismatch with VI file. VIF {PPD_SinkPDOVarMaxCurr_VIF.DecodedVal} and PD message {operatingCurrentInPDOIn10mA.DecValue}");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("VIF details for Sink PDO (Variable) is missing");
                                    }

                                    if (waresult * 1000 > max_wat.SpecVal) bMaxPwrTestRes = false;
                                }
                            }

                            // Reached for each VIF entry that did not hit the type-mismatch
                            // continue. It keeps counter equal to the number of VIF entries
                            // processed.
                            counter++;
                        }

                        // This writes Pass or Fail after all PDO and flag checks, so the order of
                        // UpdateTestResult calls determines which verdict is written last.
                        if (bMaxPwrTestRes == false)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc(
                                "Dut not requiring atleast one PDO as PD_Power as Sink on VI file");
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                        }

                        #endregion
                    }
                }
                else
                {
                    // The test is failed here, but execution continues into the swap checks using
                    // the same message list.
                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testObj.TestResultObject.UpdateTestDesc(
                        "Could not find Sink Capability message, please verify setup and re-run");
                }

                // Recounted before the swap configuration is applied. The PR_Swap and DR_Swap
                // searches then begin after the messages already captured.
                numOfPdMsgsInReplyToPDI = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                Config_TD_PD_VNDI_E6_Sink_Capabilities();

                var bGotATestRes = false;
                var bGotBTestRes = false;
                var reqMsgtype = new List<MsgType>()
                {
                    MsgType.PR_Swap,
                    MsgType.DR_Swap
                };


                // Iteration 0 looks for PR_Swap and iteration 1 for DR_Swap, matching the order in
                // reqMsgtype. The flag each sets depends on that order.
                for (var i = 0; i < 2; i++)
                {
                    var GetPRSwapMsgObject = new ValidateMsgSeq(MessageType: reqMsgtype[i], bResponse: true, 0, SOP: SOP_TYPE.SOP,
                        startIndex: 0, VDMPacketType: MsgTypeSec.Vendor_DMs);

                    // Searches for the swap request, with bResponse true, starting at the current
                    // position. When it is found, the position moves to its index so the response
                    // search starts at the next message.
                    var msg = this.objHelperclass.GetPDMsgFromList(ListOfMessages, GetPRSwapMsgObject,
                        numOfPdMsgsInReplyToPDI, false);

                    var msgIndex = 0;
                    if (msg != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(msg, testObj.TestResultObject);
                        numOfPdMsgsInReplyToPDI = msg.MsgInd;
                        // The reply is searched from the message just after the request. Its index
                        // becomes the new position, so the DR_Swap search in the next iteration
                        // starts after the PR_Swap reply.
                        var logicalResponse = this.objHelperclass.GetPDMsgResponseFromList(ListOfMessages, msg.MsgInd + 1,
                            GetPRSwapMsgObject, out msgIndex);

                        if (logicalResponse != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(logicalResponse, testObj.TestResultObject);
                            numOfPdMsgsInReplyToPDI = logicalResponse.MsgInd;

                            // Either Accept or PS_RDY counts as an accepting reply. A Reject or
                            // any other message type leaves the flag false and is judged by the
                            // VIF checks after the loop.
                            if (i == 0 && ((logicalResponse.msgType == MsgType.Accept) || (logicalResponse.msgType == MsgType.PS_RDY)))
                                bGotATestRes = true;

                            else if ((logicalResponse.msgType == MsgType.Accept) || (logicalResponse.msgType == MsgType.PS_RDY)) bGotBTestRes = true;
                        }
                        else
                        {
                            // A request with no reply fails the test. A request the tester never
                            // sent is marked Aborted in the branch below.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for " + reqMsgtype[i].DeclaredName());
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to initiate " + reqMsgtype[i].DeclaredName());
                    }
                }

                // A PR_Swap that was not accepted fails only when the VIF claims acceptance as
                // sink. For DR_Swap, only the UFP acceptance flag is checked.
                if (bGotATestRes == false && V_Accepts_PR_Swap_As_Snk == Status.Y)
                {
                    // A missing PR_Swap exchange also leaves bGotATestRes false, so an Aborted
                    // result above can be followed by this Fail when the VIF says Y.
                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testObj.TestResultObject.UpdateTestDesc("PR_Swap response mismatch with VIF representation");
                }

                if ((V_Accepts_DR_Swap_As_UFP == Status.Y) && (bGotBTestRes == false))
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testObj.TestResultObject.UpdateTestDesc("DR_Swap response mismatch with VIF representation");
                }

            }
            catch (Exception e)
            {
                // Any exception ends the checks at the point it was thrown. It is logged with a
                // call stack, and control falls through to Stop_Service below.
                testRes = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PrintCallStack,
                    $"DeterministicTestEngine->TD_PD_VNDI_E6_Sink_Capabilities() {e}");
            }

            // Reached both after normal completion and after a caught exception. The two early
            // returns call Stop_Service themselves, so it runs once on every path.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return testRes;
        }
    }
}
