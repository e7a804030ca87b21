/*
 * Compares a received Source Capabilities message with the device's VIF model and records each
 * mismatch on the test result object. The single method first compares the PDO count and the
 * header revision, returns early when the revision field is 1, and then checks the first PDO's
 * extended-message field. After that it walks the VIF source PDO entries alongside the message's
 * PDO list and picks the checks for each PDO from its supply type field, 0 to 3. Derived power
 * values are passed to Validate_PDP or compared with the VIF source power. Failures are recorded
 * through UpdateTestResult and UpdateTestDesc, and any exception ends the check with a debug log
 * entry.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestCaseHelper;


namespace USB_PDModule
{
    public partial class SourceTestsRev3
    {
        /// <summary>
        /// Runs every consistency check in a fixed order on testobj, reading srccap's Header and
        /// PdoList and the VIF model from ModuleHelper. The method returns nothing, and its outcome
        /// is only what it writes to testobj. Several checks record PASS on a match and FAIL on a
        /// mismatch, so one call may leave several result updates on testobj.
        /// </summary>
        public void Source_Cap_Consistancy_check(PDTestResult testobj, PDMessage srccap)
        {
            try
            {
                // Only PDOs with more than one element are counted. For example, a list of three
                // PDOs where one has a single element gives a count of 2.
                int f_pdolist_count = 0;
                for (int i = 0; i < srccap.PdoList.Count; i++)
                {
                    if (srccap.PdoList[i].ElementList.Count > 1)
                    {
                        f_pdolist_count++;
                    }
                }
                VIFComponentModel vifmodel_ctst;
                // The model can be null, and the two null checks below handle that case for the
                // count comparison.
                vifmodel_ctst = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS();
                Dictionary<int, VIFComplexType> vifcomplexs = null;
                int ic_pdocount = 0;
                if (vifmodel_ctst != null) vifcomplexs = vifmodel_ctst.SourcePDOs;
                // If the model or its SourcePDOs map is null, ic_pdocount stays 0. Any message
                // with at least one counted PDO then fails the count check.
                if (vifcomplexs != null) ic_pdocount = vifcomplexs.Count;

                // This equality is also the gate for the per-PDO loop further down, so a count
                // mismatch skips all field-by-field checks.
                if (f_pdolist_count != ic_pdocount)
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("DUT PDO's not match with VI file {DUT sent: " + f_pdolist_count + "PDO's ~ Vi-File:" + ic_pdocount + "PDO's}", -1, false);
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.PASS);
                }

                // The revision sits in bits 6 and 7 of the header. For example, a header low byte
                // of 0xA1 (1010 0001) shifted right by 6 gives 0b10, and masking with 0x03 leaves
                // 2.
                uint revision_srccap = (srccap.Header >> 6) & 0x03;
                SpecRevision? vial_spec_version = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_Spec_Revision);
                // The revision comparison runs only when this status call returns true for the
                // Spec_Revision field.
                bool bl_status_vif_rev = ModuleHelper.TryGetVIFElementStatus_New(vial_spec_version, testobj, USB_PD_Module_C2_Enums.EnumPort.USB_C2_Spec_Revision, true);

                if (bl_status_vif_rev)
                {
                    // The nullable cast lets the raw two-bit value be compared with the enum's
                    // numeric value.
                    if (revision_srccap != (uint?)vial_spec_version)
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        // Both sides are shown with 1 added. A field value of 2 is printed as "Rev
                        // 3" for both the DUT and the VI file.
                        testobj.UpdateTestDesc("Revision not match with VI file {DUT Rev: " + (revision_srccap + 1) + " ~ Vi-File: Rev" + ((int)vial_spec_version.Value + 1) + "}", -1, false);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                }
                // When the revision field is 1, the method stops here, and the extended-message
                // and per-PDO checks below are skipped.
                if (revision_srccap == 1)
                {
                    return;
                }
                // This guard keeps the PdoList[0] access below from running on an empty list.
                if (srccap.PdoList.Count > 0)
                {
                    // Only the first PDO is read for this element.
                    PDOElement pe_extmsg = srccap.PdoList[0].GetPDOElement(PDOEnum.USBCommCap);
                    Status? xal_unchunked_extmg = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_Unchunked_Ext_Msgs);

                    bool bl_status_vif_unchunk = ModuleHelper.TryGetVIFElementStatus_New(xal_unchunked_extmg, testobj, USB_PD_Module_C2_Enums.EnumPort.USB_C2_Unchunked_Ext_Msgs, true);


                    if (bl_status_vif_unchunk)
                    {
                        // A mismatch records FAIL, but a match records nothing, unlike the count
                        // and revision checks.
                        if (pe_extmsg.ParamValue != (uint)xal_unchunked_extmg.Value)
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("DUT unable to set Unchunked Extended messages support {DUT sent: " + pe_extmsg.ParamValue + " ~ Vi-File:" + (int)xal_unchunked_extmg.Value + "}", -1, false);
                        }
                    }

                    // These two locals are reused by every PDO branch and reassigned before each
                    // Validate_PDP call. Their meaning changes per branch: for example, maxpwr
                    // holds a voltage value.
                    double maxpwr = 0.0;
                    double maxcurr = 0.0;

                    if (vifmodel_ctst != null)
                    {
                        // Equal counts keep the index in range: the counter stays below
                        // ic_pdocount, which equals f_pdolist_count, which is never more than
                        // PdoList.Count.
                        if (f_pdolist_count == ic_pdocount)
                        {
                            vifcomplexs = vifmodel_ctst.SourcePDOs;
                            // The counter pairs the n-th dictionary entry, in enumeration order,
                            // with the n-th PDO of the message.
                            int iic_cpounter = 0;
                            foreach (KeyValuePair<int, VIFComplexType> complexval in vifcomplexs)
                            {
                                // The same SourcePDO1 keys are read from each entry's own complex
                                // value, so every PDO is looked up with identical field names.
                                PowerSupplyType? kk = complexval.Value.GetVifElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Supply_Type);
                                // When the VIF entry has no supply type, no checks run for it, but
                                // the counter still advances at the end of the loop body.
                                if (kk != null)
                                {
                                    PDOElement pe_SourceCapTlpSuppType = srccap.PdoList[iic_cpounter].GetPDOElement(PDOEnum.TYPE);
                                    // The PDO's TYPE field is compared with the enum's integer
                                    // value, and that value then selects which of the four
                                    // branches runs.
                                    if (pe_SourceCapTlpSuppType.ParamValue != (int)kk)
                                    {
                                        testobj.UpdateTestResult(TestResult.FAIL);
                                        testobj.UpdateTestDesc("Dut Supply type mismatch with VI file", -1, false);
                                        // The counter must be advanced here because continue skips
                                        // the increment at the end of the loop body. Without it,
                                        // later PDOs would be paired with the wrong VIF entries.
                                        iic_cpounter++;
                                        continue;
                                    }
                                    else
                                    {
                                        // Type 0 branch: voltage, max current and peak current are
                                        // read from this PDO.
                                        if (pe_SourceCapTlpSuppType.ParamValue == 0)
                                        {
                                            PDOElement pe_Voltage = srccap.PdoList[iic_cpounter].GetPDOElement(PDOEnum.VOL);
                                            PDOElement pe_Maxcurr = srccap.PdoList[iic_cpounter].GetPDOElement(PDOEnum.MAXCURR);
                                            PDOElement pe_PeakCurr = srccap.PdoList[iic_cpounter].GetPDOElement(PDOEnum.PERCURR);
                                            maxcurr = pe_Maxcurr.DecValue;
                                            // maxpwr holds the voltage here, and maxcurr holds the
                                            // max current.
                                            maxpwr = pe_Voltage.DecValue;
                                            // DUT power is voltage times current. For example, 20
                                            // V with 3 A gives 60.
                                            double dRes = (pe_Voltage.DecValue * pe_Maxcurr.DecValue);
                                            VIFElementClass n_fmodel_vol = complexval.Value.GetVifElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Voltage);
                                            VIFElementClass n_fmodel_curr = complexval.Value.GetVifElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Current);

                                            PeakCurrentCapability? n_fmodel_peakcurr = complexval.Value.GetVifElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Peak_Current_Capability);
                                            bool bl_n_status_vol = ModuleHelper.TryGetVIFElementStatus_New(n_fmodel_vol, testobj, USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Voltage, true);
                                            bool bl_n_status_curr = ModuleHelper.TryGetVIFElementStatus_New(n_fmodel_curr, testobj, USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Current, true);
                                            double dVifRes = 0.0;
                                            // If either VIF field is missing, dVifRes stays 0. A
                                            // positive dRes then also trips the power-exceeded
                                            // check below.
                                            if (bl_n_status_vol & bl_n_status_curr)
                                            {
                                                dVifRes = (n_fmodel_vol.DecodedVal * n_fmodel_curr.DecodedVal);
                                            }
                                            else
                                            {
                                                testobj.UpdateTestResult(TestResult.FAIL);
                                                testobj.UpdateTestDesc("Source PDO voltage and maxcurrent was not updated", -1, false);
                                            }

                                            if (bl_n_status_vol)
                                            {
                                                // This is an exact double comparison with no
                                                // rounding, unlike the variable and APDO branches.
                                                if (pe_Voltage.DecValue != n_fmodel_vol.DecodedVal)
                                                {
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Dut Fixed supply voltage mismatch with VI file", -1, false);
                                                }
                                            }
                                            if (n_fmodel_peakcurr != null)
                                            {
                                                // The peak current is compared with the integer
                                                // value of the VIF peak-current enum.
                                                if (pe_PeakCurr.DecValue != (int)n_fmodel_peakcurr)
                                                {
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Dut Fixed supply Peak current mismatch with VI file", -1, false);
                                                }
                                            }
                                            if (bl_n_status_curr)
                                            {
                                                if (pe_Maxcurr.DecValue != n_fmodel_curr.DecodedVal)
                                                {
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Dut Fixed supply Max current mismatch with VI file", -1, false);
                                                    // The dictionary key identifies the PDO in the
                                                    // detail line, together with both current values.
                                                    testobj.UpdateTestDesc(string.Format("PDO [{0}] :" + " DUT sent {1}A but VIF value {2}A", complexval.Key, pe_Maxcurr.DecValue, n_fmodel_curr.DecodedVal), -1, false);
                                                }
                                            }
                                            // For example, a DUT product of 20 V × 3 A = 60
                                            // against a VIF product of 20 V × 2.25 A = 45 records
                                            // FAIL. Equal products pass.
                                            if (dRes > dVifRes)
                                            {
                                                testobj.UpdateTestResult(TestResult.FAIL);
                                                testobj.UpdateTestDesc("Dut Fixed supply, PD-power exceeded with VI file", -1, false);
                                                testobj.UpdateTestDesc(string.Format("PDO [{0}] :" + " DUT set power as {1}W but VIF value {2}W", complexval.Key, dRes, dVifRes), -1, false);
                                            }
                                            // This is the same voltage-times-current product as
                                            // dRes, passed on for the PDP validation.
                                            double maxVal = maxpwr * maxcurr;
                                            Validate_PDP(testobj, maxVal, maxpwr, maxcurr);
                                        }
                                        // Type 1 branch: despite the local names, these locals
                                        // hold min voltage, max voltage and max power.
                                        if (pe_SourceCapTlpSuppType.ParamValue == 1)
                                        {
                                            PDOElement pe_Mincurr = srccap.PdoList[iic_cpounter].GetPDOElement(PDOEnum.MINVOL);
                                            PDOElement pe_Maxcurr = srccap.PdoList[iic_cpounter].GetPDOElement(PDOEnum.MAXVOL);
                                            PDOElement pe_PeakCurr = srccap.PdoList[iic_cpounter].GetPDOElement(PDOEnum.MAXPOWER);
                                            maxpwr = pe_Maxcurr.DecValue;
                                            // maxpwr takes the max voltage, and maxcurr takes the
                                            // PDO's max power value.
                                            maxcurr = pe_PeakCurr.DecValue;
                                            VIFElementClass n_fmodel_fixedvolmax = complexval.Value.GetVifElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Min_Voltage);
                                            VIFElementClass n_fmodel_fixedcurrmax = complexval.Value.GetVifElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Voltage);
                                            VIFElementClass n_fmodel_fixedpwer = complexval.Value.GetVifElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Power);

                                            bool bl_curr_status_One = ModuleHelper.TryGetVIFElementStatus_New(n_fmodel_fixedvolmax, testobj, USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Min_Voltage, true);
                                            bool bl_curr_status_Two = ModuleHelper.TryGetVIFElementStatus_New(n_fmodel_fixedcurrmax, testobj, USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Voltage, true);
                                            bool bl_curr_status_Three = ModuleHelper.TryGetVIFElementStatus_New(n_fmodel_fixedpwer, testobj, USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Power, true);

                                            if (bl_curr_status_One)
                                            {
                                                // These three comparisons use exact equality, with
                                                // no rounding of the DUT values.
                                                if (pe_Mincurr.DecValue != n_fmodel_fixedvolmax.DecodedVal)
                                                {
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Dut Battery supply min-voltage mismatch with VI file", -1, false);
                                                }
                                            }
                                            if (bl_curr_status_Two)
                                            {
                                                if (pe_Maxcurr.DecValue != n_fmodel_fixedcurrmax.DecodedVal)
                                                {
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Dut Battery supply Max-voltage mismatch with VI file", -1, false);
                                                }
                                            }
                                            if (bl_curr_status_Three)
                                            {
                                                if (pe_PeakCurr.DecValue != n_fmodel_fixedpwer.DecodedVal)
                                                {
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Dut Fixed supply Max power mismatch with VI file", -1, false);
                                                }
                                            }
                                            // The PDO's max power is passed both as the power
                                            // argument and as the third argument, with the max
                                            // voltage between them.
                                            Validate_PDP(testobj, maxcurr, maxpwr, maxcurr);
                                        }
                                        // Type 2 branch: min voltage, max voltage and max current
                                        // are read, with the same misleading local names as in the
                                        // type 1 branch.
                                        if (pe_SourceCapTlpSuppType.ParamValue == 2)
                                        {
                                            PDOElement pe_Mincurr = srccap.PdoList[iic_cpounter].GetPDOElement(PDOEnum.MINVOL);
                                            PDOElement pe_Maxcurr = srccap.PdoList[iic_cpounter].GetPDOElement(PDOEnum.MAXVOL);
                                            PDOElement pe_PeakCurr = srccap.PdoList[iic_cpounter].GetPDOElement(PDOEnum.MAXCURR);
                                            maxpwr = pe_Maxcurr.DecValue;
                                            maxcurr = pe_PeakCurr.DecValue;
                                            // The DUT power is max voltage times max current. For
                                            // example, 20 V × 3 A = 60.
                                            double rx_tokuso_pwr = pe_Maxcurr.DecValue * pe_PeakCurr.DecValue;
                                            VIFElementClass n_fmodel_fixedvolmax = complexval.Value.GetVifElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Min_Voltage);
                                            VIFElementClass n_fmodel_fixedcurrmax = complexval.Value.GetVifElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Voltage);
                                            VIFElementClass n_fmodel_fixedpwer = complexval.Value.GetVifElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Current);
                                            VIFElementClass n_fmodel_fixedmaxpwer = complexval.Value.GetVifElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Power);

                                            bool bl_curr_status_One = ModuleHelper.TryGetVIFElementStatus_New(n_fmodel_fixedvolmax, testobj, USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Min_Voltage, true);
                                            bool bl_curr_status_Two = ModuleHelper.TryGetVIFElementStatus_New(n_fmodel_fixedcurrmax, testobj, USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Voltage, true);
                                            bool bl_curr_status_Three = ModuleHelper.TryGetVIFElementStatus_New(n_fmodel_fixedpwer, testobj, USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Current, true);
                                            bool bl_curr_status_Four = ModuleHelper.TryGetVIFElementStatus_New(n_fmodel_fixedmaxpwer, testobj, USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Power, true);
                                            if (bl_curr_status_One)
                                            {
                                                // Only the DUT value is rounded to three digits
                                                // before comparing. The VIF decoded value is used as
                                                // stored.
                                                if (ModuleHelper.RoundOff3digits(pe_Mincurr.DecValue) != n_fmodel_fixedvolmax.DecodedVal)
                                                {
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Dut Variable supply Min-voltage mismatch with VI file", -1, false);
                                                }
                                            }
                                            if (bl_curr_status_Two)
                                            {
                                                if (ModuleHelper.RoundOff3digits(pe_Maxcurr.DecValue) != n_fmodel_fixedcurrmax.DecodedVal)
                                                {
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Dut Variable supply Max-voltage mismatch with VI file", -1, false);
                                                }
                                            }
                                            if (bl_curr_status_Three)
                                            {
                                                if (ModuleHelper.RoundOff3digits(pe_PeakCurr.DecValue) != n_fmodel_fixedpwer.DecodedVal)
                                                {
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Dut Variable supply Max current mismatch with VI file", -1, false);
                                                }
                                            }
                                            if (bl_curr_status_Four)
                                            {
                                                // Only an excess fails. For example, 60 against a
                                                // VIF max power of 45 records FAIL, while 45 or less
                                                // records nothing.
                                                if (rx_tokuso_pwr > n_fmodel_fixedmaxpwer.DecodedVal)
                                                {
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Dut Variable supply, PD-power exceeded with respect to VI file", -1, false);
                                                }
                                            }

                                            // The current is rounded to five digits before the
                                            // product, so Validate_PDP receives max voltage times
                                            // rounded max current.
                                            maxcurr = ModuleHelper.RoundOff5digits(maxcurr);
                                            double maxVal = maxpwr * maxcurr;
                                            Validate_PDP(testobj, maxVal, maxpwr, maxcurr);
                                        }
                                        // Type 3 branch: min voltage, max voltage and max current
                                        // are read from this PDO.
                                        if (pe_SourceCapTlpSuppType.ParamValue == 3)
                                        {
                                            PDOElement pe_1MinVol = srccap.PdoList[iic_cpounter].GetPDOElement(PDOEnum.MINVOL);
                                            // The rounded value is written back into the message's
                                            // element, so the caller's srccap object is changed.
                                            // GetPDO_prog below also receives the rounded value.
                                            pe_1MinVol.DecValue = ModuleHelper.RoundOff3digits(pe_1MinVol.DecValue);
                                            PDOElement pe_1MaxVol = srccap.PdoList[iic_cpounter].GetPDOElement(PDOEnum.MAXVOL);
                                            PDOElement pe_MaxCurr = srccap.PdoList[iic_cpounter].GetPDOElement(PDOEnum.MAXCURR);
                                            maxpwr = pe_1MaxVol.DecValue;
                                            maxcurr = pe_MaxCurr.DecValue;
                                            VIFElementClass n_fmodel_malp_minvol = complexval.Value.GetVifElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Min_Voltage);
                                            VIFElementClass n_fmodel_malp_maxvol = complexval.Value.GetVifElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Voltage);
                                            VIFElementClass n_fmodel_malp_maxcurr = complexval.Value.GetVifElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Current);

                                            bool bl_curr_status_One = ModuleHelper.TryGetVIFElementStatus_New(n_fmodel_malp_minvol, testobj, USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Min_Voltage, true);
                                            bool bl_curr_status_Three = ModuleHelper.TryGetVIFElementStatus_New(n_fmodel_malp_maxvol, testobj, USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Voltage, true);
                                            bool bl_curr_status_Four = ModuleHelper.TryGetVIFElementStatus_New(n_fmodel_malp_maxcurr, testobj, USB_PD_Module_C2_Enums.EnumPort.USB_C2_SourcePDO1_Max_Current, true);
                                            if (bl_curr_status_One)
                                            {
                                                // Rounding again here leaves the stored value the
                                                // same, because it was already rounded above.
                                                if (ModuleHelper.RoundOff3digits(pe_1MinVol.DecValue) != n_fmodel_malp_minvol.DecodedVal)
                                                {
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Dut APDO supply Min-voltage mismatch with VI file", -1, false);
                                                }
                                            }
                                            if (bl_curr_status_Three)
                                            {
                                                if (ModuleHelper.RoundOff3digits(pe_1MaxVol.DecValue) != n_fmodel_malp_maxvol.DecodedVal)
                                                {
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Dut APDO supply Max-voltage mismatch with VI file", -1, false);
                                                }
                                            }
                                            if (bl_curr_status_Four)
                                            {
                                                if (ModuleHelper.RoundOff3digits(pe_MaxCurr.DecValue) != n_fmodel_malp_maxcurr.DecodedVal)
                                                {
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Dut APDO supply Max current mismatch with VI file", -1, false);
                                                }
                                            }
                                            double algorithm = 0;
                                            // GetPDO_prog takes the min and max voltage. It
                                            // returns the factor multiplied with the current
                                            // below, and sets ic_prog, which chooses between the
                                            // two validation paths.
                                            algorithm = GetPDO_prog(pe_1MinVol.DecValue, maxpwr, out var ic_prog, testobj);
                                            maxcurr = ModuleHelper.RoundOff5digits(maxcurr);
                                            // The PDO power is the returned factor times the
                                            // current rounded to five digits.
                                            var dPdoMxVal = algorithm * maxcurr;
                                            // When ic_prog is false, the power is compared
                                            // directly with the VIF PD_Power_As_Source field
                                            // instead of going through Validate_PDP.
                                            if (!ic_prog)
                                            {
                                                VIFElementClass xall_pdp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EnumPort.USB_C2_PD_Power_As_Source);
                                                if (ModuleHelper.TryGetVIFElementStatus_New(xall_pdp, testobj, USB_PD_Module_C2_Enums.EnumPort.USB_C2_PD_Power_As_Source, true))
                                                {
                                                    // The value may equal the PDP. For example, 45
                                                    // against a PDP of 45 records PASS, and 60 against
                                                    // 45 records FAIL.
                                                    if (dPdoMxVal <= xall_pdp.DecodedVal)
                                                    {
                                                        testobj.UpdateTestResult(TestResult.PASS);
                                                    }
                                                    else
                                                    {
                                                        testobj.UpdateTestResult(TestResult.FAIL);
                                                        // The PDO number is shown 1-based, so the first PDO
                                                        // appears as PDO [1].
                                                        testobj.UpdateTestDesc(string.Format("PDO [{0}] power is {1} but the PDP is {2}, Expected is <= PDP value", iic_cpounter+1, dPdoMxVal, xall_pdp.DecodedVal), -1, false);
                                                    }
                                                }
                                                else
                                                {
                                                    // A missing PD_Power_As_Source field counts as a
                                                    // failure, not a skipped check.
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("VIF field PD_Power_As_Source is not updated.", -1, false);
                                                }
                                            }
                                            else
                                            {
                                                // The extra supply-type argument tells Validate_PDP
                                                // that this power comes from an augmented PDO.
                                                Validate_PDP(testobj, dPdoMxVal, algorithm, maxcurr, PowerSupplyType.AUGMENTED_PDO_OR_PD_AVS);
                                            }
                                        }
                                    }
                                }
                                // This increment is reached for every PDO that is not skipped by
                                // continue, including supply types other than 0 to 3, which get no
                                // checks.
                                iic_cpounter++;
                            }
                        }
                    }
                }
            }
            catch (Exception stringNode)
            {
                // Any exception from the steps above ends the check here. The exception text is
                // logged with the method name, and nothing more is written to testobj, so it keeps
                // whatever results were recorded before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ("SourceTestsRev3->Source_Cap_Consistancy_check()" + stringNode), DebLogIdentifier.FileSystem);
            }
        }
    }
}
