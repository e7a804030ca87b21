/*
 * Runs a vendor-info compliance check on a device's Sink Capabilities reply, and holds a helper
 * that builds a one-message Get_Sink_Cap group. The test needs a loaded vendor info file before it
 * starts. It sets up a PD contract with the tester as sink or source, then reconfigures the tester
 * and waits so the exchange is captured on the CC line. It finds the Get_Sink_Cap request and the
 * Snk_Cap reply in that capture, then compares header fields and each power data object with the
 * matching vendor info entries, recording Fail with its own description for each mismatch. Power
 * figures taken from the PDOs feed a final check against the vendor info sink power value, and the
 * capture service is stopped before the method ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Flir.Atlas.Live;
using Flir.Atlas.Image;
using System.Windows;
using AppFrameWork;
using BeltaRex;
using System.IO;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using TestCaseHelper;
using SelvaDex;
using System.Net.Mail;
using System.Windows.Forms;
using CalibLibrary;

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        #region VNDI TESTS

        #region VNDI3.E8_Sink_Capabilities

        /// <summary>
        /// Results build up on testObj.TestResultObject. A failed comparison calls UpdateTestResult
        /// and UpdateTestDesc and then carries on, so one run can record several mismatch
        /// descriptions rather than stopping at the first. Pass is written in one place only, the
        /// spec revision branch. The method returns early when vendor info is missing, when the
        /// contract setup fails, or when the header spec revision value is 1; the last two stop the
        /// capture service themselves.
        /// </summary>
        public void VNDI3_E8_Sink_Capabilities(TestCaseDetails testObj)
        {
            try
            {
                // Nothing has been started at this point, so this path returns ReTest without
                // calling Stop_Service. Every later comparison reads from the vendor info model
                // and could not run without it.
                if (!ModuleHelper.IsVIFLoaded)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.ReTest);
                    testObj.TestResultObject.UpdateTestDesc($"Could not find Vendor-info File, please load Vendor info file and try again", -1);
                    return;
                }
                // The group returned here is used further down, after the contract exists: its
                // config type is switched to Swap_config and it is loaded as the Group_2 message
                // group.
                FwMsgGrp fMgTemp19 = Config_VNDI_Tests8();
                // The tester role defaults to Sink. Adapter and Guardaq_PD_Cable devices get the
                // Source role instead, and the chosen role is stored on ObjCommunication before
                // the contract call, which also receives it.
                ControllerConfigEnum configType = ControllerConfigEnum.Sink;
                if (DUTType == USBPDDeviceType.Adapter || DUTType == USBPDDeviceType.Guardaq_PD_Cable)
                    configType = ControllerConfigEnum.Source;
                ObjCommunication.ControllerMode = configType;
                // Sets up the contract with a 3.0 A Rp advertisement and a Get_Sink_Cap message
                // configuration. PD3 validation is on, and of the three ADC switches only LSADC is
                // enabled. The outcome comes back as a ReturnStatus rather than as an exception.
                ReturnStatus objRetStatus = ObjCommunication.SimulatePDContract(configType, RpValue._3_0A_RpRd,
                    null, new Configure_PDC(MsgType.Get_Sink_Cap), testObj.DisplayName, IsPD3Validate: true, null, true, 2, 8, EnableQD: false, EnableHsadc: false, EnableLSADC: true);
                // On a failed setup, the status object supplies both the verdict and its error
                // text. The capture service is stopped with the packet list attached before the
                // method returns.
                if (objRetStatus.Status == false)
                {
                    testObj.TestResultObject.UpdateTestResult(objRetStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objRetStatus.GetError(), -1);
                    ObjCommunication.Stop_Service(testObj.DisplayName, IsAddPktList: true, testObj);
                    return;
                }

                // The group is reconfigured after the contract is in place and before the
                // controller configuration changes, so it is already loaded when the tester
                // switches to Swap_Cable_Norm on the next step.
                fMgTemp19.cfgType = FwMsgCfgType.Swap_config;
                objTester.ConfigGroupMsgs(fMgTemp19, FwMsgGroupCategory.Group_2);

                objTester.SetControllerConfiguration(ControllerConfigEnum.Swap_Cable_Norm);

                // Waits for the capture delay so the exchange started by the new configuration
                // reaches the stream buffer before the captured CC line messages are counted and
                // searched.
                ObjCommunication.WaitFor(m_captureDelay);
                //capture the sink capabilities messages
                ObjCommunication.VerifyChangeInMsgCount(1, (int)MsgType.SourceCapabilities, 2);


                // Two search descriptors are built, both on SOP: the Get_Sink_Cap one with true as
                // its second argument and the Snk_Cap one with false. The reply is looked up with
                // the request descriptor passed as testerinitmsg, which ties the Snk_Cap search to
                // the Get_Sink_Cap request.
                ValidateMsgSeq vGetSinkCap = new ValidateMsgSeq(MsgType.Get_Sink_Cap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_Mode);
                ValidateMsgSeq vSinkCaps = new ValidateMsgSeq(MsgType.Snk_Cap, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_Mode);
                PDMessage mGetSink = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, vGetSinkCap);
                PDMessage mSinkCaps = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, vSinkCaps, testerinitmsg: vGetSinkCap);
                // A missing request yields ReTest in the outer else branch, with a description
                // pointing at the protocol capture. A request found without a Snk_Cap reply yields
                // Fail in the inner else branch.
                if (mGetSink != null)
                {
                    if (mSinkCaps != null)
                    {
                        // Decodes the reply's message header into named fields. NumDO holds the
                        // data object count. The Spec_Revision field is kept in pwrRole, and every
                        // later spec revision test reads it from there.
                        PDOData pdData = UsbPDHelper.GetHeaderDetails(mSinkCaps.Header, mSinkCaps.sopType, mSinkCaps.msgType);
                        PDOElement noofdo = pdData.GetPDOElement(PDOEnum.NumDO, string.Empty);
                        PDOElement pwrRole = pdData.GetPDOElement(PDOEnum.Spec_Revision, string.Empty);
                        int iSinkPDOCount = 0;
                        VIFComponentModel compVIFModel = null;
                        // The count stays 0 when the model is null. That case takes the same Fail
                        // path as a model that lists no sink PDOs. Example: a header NumDO of 2
                        // against three vendor info sink PDOs fails, while a NumDO of 3 passes
                        // without writing anything.
                        compVIFModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS();
                        if (compVIFModel != null)
                        {

                            iSinkPDOCount = compVIFModel.SinkPDOs.Count;
                        }
                        if (iSinkPDOCount > 0)
                        {
                            if (noofdo.ParamValue != iSinkPDOCount)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc($"No. of Data objects mismatch with respect to VI file.", -1);
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc($"Sink PDO from vif file not found", -1);
                        }
                        #region Spec Revision

                        // The vendor info model is fetched again for each field.
                        // TryGetVIFElementStatus_New writes its own description to the result
                        // object (IsDesNeeded) and returns whether the element can be used.
                        SpecRevision? svRev = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                            GetStaticPortElement(USB_PD_Module_C2_Enums.SPEC_REV);

                        bool isVIFSpecRev = ModuleHelper.TryGetVIFElementStatus_New(svRev, testObj.TestResultObject,
                            USB_PD_Module_C2_Enums.SPEC_REV, IsDesNeeded: true);
                        // The header value is compared with the vendor info enum cast to uint.
                        // Only an equal value writes Pass. On a mismatch, the description shows
                        // the raw header number next to the enum's declared name.
                        if (isVIFSpecRev == true)
                        {
                            // sink capability message's spec revision value is uint format.
                            if (pwrRole.ParamValue != (uint)svRev)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc($"Spec Revision mismatch with respect to VI file, DUT sent" +
                                    $"{pwrRole.ParamValue.ToString()}~ VIF file{svRev?.DeclaredName()}", -1);
                            }
                            else
                                testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                        }
                        #endregion

                        // When the header spec revision field reads 1, the service is stopped and
                        // the method returns here. The FR_Swap, per-PDO and power checks below
                        // therefore run only for other values.
                        if (pwrRole.ParamValue == 1)
                        {
                            ObjCommunication.Stop_Service(testObj.DisplayName, IsAddPktList: true, testObj);
                            return;
                        }

                        #region Data Objects
                        // The vendor info enum is cast to int and compared with the FR_SWAP field
                        // of the first PDO in the reply. If the element cannot be used, Fail is
                        // recorded but the comparison still runs with frswapforpdo left at 0, so a
                        // device that sends 0 adds no second mismatch.
                        FRSwap? frswap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                            GetStaticPortElement(USB_PD_Module_C2_Enums.FRSwapReqdTypeCCurrent);
                        bool isFwap = ModuleHelper.TryGetVIFElementStatus_New(frswap, testObj.TestResultObject,
                            USB_PD_Module_C2_Enums.FRSwapReqdTypeCCurrent, IsDesNeeded: true);
                        int frswapforpdo = 0;
                        if (isFwap == true)
                            frswapforpdo = (int)frswap;
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("FR_Swap_Reqd_Type_C_Current_As_Initial_Source" +
                                " Vendor info field is not updated", -1);
                        }
                        // FR_SWAP is read from PdoList[0] only; the other PDOs are not checked for
                        // this field.
                        PDOElement frRequiredresult = mSinkCaps.PdoList[0].GetPDOElement(PDOEnum.FR_SWAP, string.Empty);
                        if (frRequiredresult.ParamValue != frswapforpdo)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc($"Dut FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE mismatch with VIF file", -1);
                        }

                        #region SUPPLY AND CURRENT
                        // Holds the largest power among the checked PDOs that set it, which the
                        // PD power check below compares against the vendor info value.
                        double dmaxpower = 0.0;
                        // The model is fetched again here. If it is null, the whole per-PDO loop
                        // is skipped and dmaxpower stays 0.0 for the sink power comparison below.
                        compVIFModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS();
                        bool isSupplyType = false;
                        if (compVIFModel != null)
                        {
                            // Pairs vendor info entries with reply PDOs by position. The n-th
                            // entry of SinkPDOs, in enumeration order, is checked against
                            // PdoList[n]. iSinkPDOCountTemp is advanced at the end of each
                            // iteration whatever the outcome.
                            int iSinkPDOCountTemp = 0;
                            foreach (KeyValuePair<int, VIFComplexType> iObj in compVIFModel.SinkPDOs)
                            {
                                // The supply type from the packet is compared as an int with the
                                // vendor info PowerSupplyType. Only on a match does the code go on
                                // to the voltage and current fields, and the branches below select
                                // on the values 0, 1, 2 and 3.
                                PDOElement supplytype = mSinkCaps.PdoList[iSinkPDOCountTemp].GetPDOElement(PDOEnum.SupplyType, "");
                                PowerSupplyType? vifstype = iObj.Value.GetVifElement(USB_PD_Module_C2_Enums.SupplyType);
                                isSupplyType = ModuleHelper.TryGetVIFElementStatus_New(vifstype, testObj.TestResultObject,
                                    USB_PD_Module_C2_Enums.SupplyType, IsDesNeeded: true);
                                if (isSupplyType == true)
                                {
                                    int vifSupplyType = (int)vifstype;
                                    if (supplytype.ParamValue != vifSupplyType)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc($"Dut Supply type mismatch with VI file. \n " +
                                            $"VIF PDO index : {vifSupplyType}, Packet Index : {supplytype.ParamValue}.", -1);
                                    }
                                    else
                                    {
                                        #region NEW FIXED SUPPLY
                                        // In the fixed branch, power is the packet's voltage times
                                        // its maximum current; for example, DecValue 5.0 and 3.0
                                        // give 15.0. dmaxpower takes this value only when both
                                        // vendor info elements exist. Voltage and maximum current
                                        // are compared by exact equality of doubles, without
                                        // rounding.
                                        if (supplytype.ParamValue == 0)
                                        {
                                            //fixed supply
                                            PDOElement fixedsupplyvoltage = mSinkCaps.PdoList[iSinkPDOCountTemp].GetPDOElement(PDOEnum.Fixed_Voltage, "");
                                            PDOElement fixedOperatingCurrent = mSinkCaps.PdoList[iSinkPDOCountTemp].GetPDOElement(PDOEnum.Operative_Current, "");
                                            PDOElement fixedmaxcurrent = mSinkCaps.PdoList[iSinkPDOCountTemp].GetPDOElement(PDOEnum.Max_Current, "");
                                            double powerobtained = fixedsupplyvoltage.DecValue * fixedmaxcurrent.DecValue;
                                            VIFElementClass fixedsupplyvoltage_V = iObj.Value.GetVifElement(USB_PD_Module_C2_Enums.Sink_Fixed_Supply_Voltage);
                                            VIFElementClass fixedmaxcurrent_V = iObj.Value.GetVifElement(USB_PD_Module_C2_Enums.SinkFixedMaxCurrent_Array);
                                            if (fixedsupplyvoltage_V != null && fixedmaxcurrent_V != null)
                                            {
                                                dmaxpower = Math.Max(dmaxpower, powerobtained);
                                                double fixedsinkPDP = fixedsupplyvoltage_V.DecodedVal * fixedmaxcurrent_V.DecodedVal;
                                                if (fixedsupplyvoltage.DecValue != fixedsupplyvoltage_V.DecodedVal)
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                    testObj.TestResultObject.UpdateTestDesc($"Fixed supply voltage mismatch with respect to VI file, DUT sent" +
                                                        $"{fixedsupplyvoltage.DecValue.ToString("##.###")}~ VIF file " +
                                                        $"{fixedsupplyvoltage_V.DecodedVal.ToString("#0.0##")}", -1);
                                                }
                                                if (fixedmaxcurrent.DecValue != fixedmaxcurrent_V.DecodedVal)
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                    testObj.TestResultObject.UpdateTestDesc($"Fixed supply Operating current mismatch with respect to VI file, DUT sent" +
                                                        $"{fixedmaxcurrent.DecValue.ToString("##.###")}~ VIF file " +
                                                        $"{fixedmaxcurrent_V.DecodedVal.ToString("#0.0##")}", -1);
                                                }
                                            }
                                        }
                                        #endregion

                                        #region NEW BATTERY SUPPLY
                                        // The battery branch takes the Max_Power field directly as
                                        // the power. It folds that value into dmaxpower before the
                                        // vendor info null check, so the power counts even when
                                        // the voltage entries are missing. Voltages come from the
                                        // 50 mV fields and are compared exactly.
                                        if (supplytype.ParamValue == 1)
                                        {
                                            PDOElement batterystupplyminvoltage = mSinkCaps.PdoList[iSinkPDOCountTemp].GetPDOElement(PDOEnum.Min_Voltage_50mV, "");
                                            PDOElement batterystupplymaxvoltage = mSinkCaps.PdoList[iSinkPDOCountTemp].GetPDOElement(PDOEnum.Max_Voltage_50mV, "");
                                            PDOElement batterystupplymaxpower = mSinkCaps.PdoList[iSinkPDOCountTemp].GetPDOElement(PDOEnum.Max_Power, "");
                                            dmaxpower = Math.Max(dmaxpower, batterystupplymaxpower.DecValue);

                                            VIFElementClass batterystupplyminvoltage_V = iObj.Value.GetVifElement(USB_PD_Module_C2_Enums.Sink_Min_Voltage);
                                            VIFElementClass batterystupplymaxvoltage_V = iObj.Value.GetVifElement(USB_PD_Module_C2_Enums.Sink_Max_Voltage);

                                            if (batterystupplyminvoltage_V != null && batterystupplymaxvoltage_V != null)
                                            {
                                                if (!(batterystupplyminvoltage.DecValue == batterystupplyminvoltage_V.DecodedVal))
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                    testObj.TestResultObject.UpdateTestDesc($"Battery supply min-voltage mismatch with respect to VI file, DUT sent" +
                                                        $"{batterystupplyminvoltage.DecValue.ToString("##.###")}~ VIF file" +
                                                        $"{batterystupplyminvoltage_V.DecodedVal.ToString("#0.0##")}", -1);
                                                }
                                                if (!(batterystupplymaxvoltage.DecValue == batterystupplymaxvoltage_V.DecodedVal))
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                    testObj.TestResultObject.UpdateTestDesc($"Battery supply max-voltage mismatch with respect to VI file, DUT sent" +
                                                        $"{batterystupplymaxvoltage.DecValue.ToString("##.###")}~ VIF file" +
                                                        $"{batterystupplymaxvoltage_V.DecodedVal.ToString("#0.0##")}", -1);
                                                }
                                            }
                                        }
                                        #endregion

                                        #region NEW - VARIABLE SUPPLY
                                        // In the variable branch, power is the maximum voltage
                                        // times the maximum current, folded into dmaxpower before
                                        // the null check. Packet values are rounded with
                                        // RoundOff3digits before comparison, while the vendor info
                                        // values are used as decoded.
                                        if (supplytype.ParamValue == 2)
                                        {
                                            PDOElement variablesupplyminvoltage = mSinkCaps.PdoList[iSinkPDOCountTemp].GetPDOElement(PDOEnum.Min_Voltage_50mV, "");
                                            PDOElement variablesupplymaxvoltage = mSinkCaps.PdoList[iSinkPDOCountTemp].GetPDOElement(PDOEnum.Max_Voltage_50mV, "");
                                            PDOElement variablesupplymaxcurrent = mSinkCaps.PdoList[iSinkPDOCountTemp].GetPDOElement(PDOEnum.Max_Current, "");
                                            double powerobtained = variablesupplymaxvoltage.DecValue * variablesupplymaxcurrent.DecValue;
                                            dmaxpower = Math.Max(dmaxpower, powerobtained);
                                            VIFElementClass batterystupplyminvoltage_V = iObj.Value.GetVifElement(USB_PD_Module_C2_Enums.Sink_Min_Voltage);
                                            VIFElementClass batterystupplymaxvoltage_V = iObj.Value.GetVifElement(USB_PD_Module_C2_Enums.Sink_Max_Voltage);
                                            VIFElementClass variblesupplymaxcurent_V = iObj.Value.GetVifElement(USB_PD_Module_C2_Enums.Sink_Max_Current);


                                            if (batterystupplyminvoltage_V != null && batterystupplymaxvoltage_V != null && variblesupplymaxcurent_V != null)
                                            {
                                                if (!(variablesupplyminvoltage.DecValue.RoundOff3digits() == batterystupplyminvoltage_V.DecodedVal))
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                    testObj.TestResultObject.UpdateTestDesc($"Variable supply min-voltage mismatch with respect to VI file, DUT sent" +
                                                        $"{variablesupplyminvoltage.DecValue.ToString("##.###")}~ VIF file" +
                                                        $"{batterystupplyminvoltage_V.DecodedVal.ToString("#0.0##")}", -1);
                                                }
                                                if (!(variablesupplymaxvoltage.DecValue.RoundOff3digits() == batterystupplymaxvoltage_V.DecodedVal))
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                    testObj.TestResultObject.UpdateTestDesc($"Variable supply max-voltage mismatch with respect to VI file, DUT sent" +
                                                        $"{variablesupplymaxvoltage.DecValue.ToString("##.###")}~ VIF file" +
                                                        $"{batterystupplymaxvoltage_V.DecodedVal.ToString("#0.0##")}", -1);
                                                }
                                                if (!(variablesupplymaxcurrent.DecValue.RoundOff3digits() == variblesupplymaxcurent_V.DecodedVal))
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                    testObj.TestResultObject.UpdateTestDesc($"Variable supply Max current mismatch with respect to VI file, DUT sent" +
                                                        $"{variablesupplymaxcurrent.DecValue.ToString("##.###")}~ VIF file" +
                                                        $"{variblesupplymaxcurent_V.DecodedVal.ToString("#0.0##")}", -1);
                                                }
                                            }
                                        }
                                        #endregion

                                        #region New APDO
                                        // The APDO branch reads the 100 mV voltage fields and the
                                        // 50 mA current field. Its power, maximum voltage times
                                        // maximum current, joins dmaxpower only when all three
                                        // vendor info entries exist. Packet values go through
                                        // ModuleHelper.RoundOff3digits before the exact
                                        // comparison.
                                        if (supplytype.ParamValue == 3)
                                        {
                                            PDOElement PPSminvoltage = mSinkCaps.PdoList[iSinkPDOCountTemp].GetPDOElement(PDOEnum.Min_Voltage_100mV, "");
                                            PDOElement PPSmaxvoltage = mSinkCaps.PdoList[iSinkPDOCountTemp].GetPDOElement(PDOEnum.Max_Voltage_100mV, "");
                                            PDOElement PPSOPcurrent = mSinkCaps.PdoList[iSinkPDOCountTemp].GetPDOElement(PDOEnum.Max_Current_50mA, "");

                                            VIFElementClass vifppsminvoltage = iObj.Value.GetVifElement(USB_PD_Module_C2_Enums.APDO_Min_Voltage);
                                            VIFElementClass vifppsmaxvoltage = iObj.Value.GetVifElement(USB_PD_Module_C2_Enums.APDO_Max_Voltage);
                                            VIFElementClass vifppscurrent = iObj.Value.GetVifElement(USB_PD_Module_C2_Enums.APDO_Max_Current);

                                            if (vifppsminvoltage != null && vifppsmaxvoltage != null && vifppscurrent != null)
                                            {
                                                double calcPower = PPSmaxvoltage.DecValue * PPSOPcurrent.DecValue;
                                                dmaxpower = Math.Max(dmaxpower, calcPower);
                                                if (!(ModuleHelper.RoundOff3digits(PPSminvoltage.DecValue) == vifppsminvoltage.DecodedVal))
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                    testObj.TestResultObject.UpdateTestDesc($"APDO supply Min Voltage mismatch with respect to VI file, DUT sent" +
                                                        $"{PPSminvoltage.DecValue.ToString("##.###")}~ VIF file" +
                                                        $"{vifppsminvoltage.DecodedVal.ToString()}", -1);
                                                }
                                                if (!(ModuleHelper.RoundOff3digits(PPSmaxvoltage.DecValue) == vifppsmaxvoltage.DecodedVal))
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                    testObj.TestResultObject.UpdateTestDesc($"APDO supply Max Voltage mismatch with respect to VI file, DUT sent" +
                                                        $"{PPSmaxvoltage.DecValue.ToString("##.###")}~ VIF file" +
                                                        $"{vifppsmaxvoltage.DecodedVal.ToString("#0.0##")}", -1);
                                                }
                                                if (!(ModuleHelper.RoundOff3digits(PPSOPcurrent.DecValue) == vifppscurrent.DecodedVal))
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                    testObj.TestResultObject.UpdateTestDesc($"APDO supply Max Current mismatch with respect to VI file, DUT sent" +
                                                        $"{PPSOPcurrent.DecValue.ToString("##.###")}~ VIF file" +
                                                        $"{vifppscurrent.DecodedVal.ToString("#0.0##")}", -1);
                                                }
                                            }

                                        }
                                        #endregion
                                    }
                                }
                                else
                                {
                                    // When a vendor info entry has no usable supply type, every
                                    // field check for that position is skipped. The index still
                                    // advances, which keeps later entries aligned with their PDOs.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc($"VIF Supply type info not updated", -1);
                                }
                                iSinkPDOCountTemp++;

                            }
                        }
                        #endregion

                        #region PD Power As Sink
                        // dmaxpower is the largest per-PDO power gathered above. If it exceeds the
                        // vendor info sink power, the test fails; an equal or lower value passes.
                        // Example: PDOs giving 15.0 and 27.0 leave 27.0, which fails against 20.0
                        // and passes against 27.0. A null element records Fail with its own
                        // description instead.
                        VIFElementClass vPowerAsSink = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                            GetStaticPortElement(USB_PD_Module_C2_Enums.PDPowerAsSink);

                        bool isPowerAsSink = ModuleHelper.TryGetVIFElementStatus_New(vPowerAsSink, testObj.TestResultObject,
                            USB_PD_Module_C2_Enums.PDPowerAsSink, IsDesNeeded: true);
                        if (vPowerAsSink != null)
                        {
                            if (dmaxpower > vPowerAsSink.DecodedVal)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc($"PD power as sink mismatch with VIF", -1);
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc($"VIF info not updated for PD_Power_As_Sink field", -1);
                        }

                        #endregion


                        #endregion

                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc($"DUT failed to send sink capability message for Get sink capability.", -1);
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.ReTest);
                    testObj.TestResultObject.UpdateTestDesc($"Could not find expected messages, verify protocol capture and re-run if required.", -1);
                }
            }
            catch (Exception ex)
            {
                // The exception is written to the debug logger with the method name. No verdict is
                // written here, so the result keeps whatever was recorded before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"ComplianceFactoryRev3-> VNDI3_E8_Sink_Capabilities()" +
                    $"{ex}");
            }
            // Runs after both normal completion and a caught exception. It stops the capture
            // service and attaches the packet list for every path that has not already returned.
            ObjCommunication.Stop_Service(testObj.DisplayName, IsAddPktList: true, testObj);
        }
        #endregion
        #endregion
        #region Helper functions
        #region Config_VNDI_Tests9
        /// <summary>
        /// Builds a message group holding one SOP Get_Sink_Cap message configuration, whose header
        /// is updated with 2 and 0. If construction throws, the group is replaced by an empty one
        /// and the error is logged, so the caller gets a group either way. IsTesterCommEn is set to
        /// true on both paths before the method returns.
        /// </summary>
        private FwMsgGrp Config_VNDI_Tests9()
        {
            FwMsgGrp TempFw = new FwMsgGrp();
            try
            {
                FwMsgCfg TempMsg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                TempMsg.UpdateHeader(MsgType.Get_Sink_Cap, 2, 0);
                TempFw.msgList.Add(TempMsg);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                TempFw = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> Config_VNDI_Tests9()" + ex);
            }
            objTester.IsTesterCommEn = true;
            return TempFw;
        }
        #endregion
        #endregion
    }
}
