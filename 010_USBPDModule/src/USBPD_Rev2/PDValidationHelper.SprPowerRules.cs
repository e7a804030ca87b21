/*
 * Checks the power data objects (PDOs) that a source advertised in its capabilities against the
 * source PDOs declared in the VIF, and records the findings in an obtained power-rule model.
 * UpdateObtainedPowerRule counts the captured PDOs, builds the expected model, filters the VIF
 * PDOs to the SPR or EPR range and pairs them by position with the captured list. For each pair it
 * computes an expected current with GetExpectedCurrentValue. It then sends the PDO to the
 * fixed/PPS, SPR AVS or EPR rule checker. Every checker appends to the shared strError and sets
 * result to FAIL on a mismatch, and sets "found" flags on obtPwrRule once a rule is met.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using NorveVo;
using System.Windows.Threading;
using USB_PDModule.USBPD_Rev2;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http;
using USB_PDModule.USBPD_Rev2.Model;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Fills obtPwrRule from lsSrcCapPDO and compares each captured PDO with its VIF
        /// counterpart. Errors go into strError and result, and are never thrown; any exception is
        /// only logged. isEPR decides whether the SPR set (up to about 21 V) or the EPR set (above
        /// 22 V) is counted and checked. pdMsgSpecRev == 1 drops SPR AVS and programmable VIF
        /// entries from the SPR comparison.
        /// </summary>
        public void UpdateObtainedPowerRule(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, List<PsTestSelection> lsSrcCapPDO, double pdpSrcVIF, bool isCableEmarked, ref string strError, ref TestResult result, bool isEPR = true, uint pdMsgSpecRev = 0)
        {
            try
            {
                // Carried from one PDO to the next and handed to GetExpectedCurrentValue, which
                // returns it unchanged if that method throws before assigning a new value.
                double expCurr = 0;
                double voltage = 0;
                double advCurr = 0;
                bool augFound = false;
                // SPR mode counts fixed PDOs below 21 V (zero-volt entries excluded) and SPR
                // programmable PDOs below 22 V; a non-zero programmable count marks augmented PDOs
                // as present.
                if (!isEPR)
                {
                    obtPwrRule.FixedPdoCnt = (short)lsSrcCapPDO.FindAll(x => x.supplytype == PowerSupplyType.FixedSupply && x.Voltage < 21 && x.Voltage != 0).Count;
                    obtPwrRule.AugPdoCnt = (short)lsSrcCapPDO.FindAll(x => x.supplytype == PowerSupplyType.Programmable && x.Voltage < 22 && x.ppsSupplytype == ProgrammablePowerSupplyType.SPR).Count;
                    if (obtPwrRule.AugPdoCnt != 0)
                    {
                        augFound = true;
                    }
                }
                else
                {
                    // EPR mode counts every non-zero fixed PDO at any voltage and every AVS
                    // programmable PDO, whatever its voltage.
                    obtPwrRule.FixedPdoCnt = (short)lsSrcCapPDO.FindAll(x => x.supplytype == PowerSupplyType.FixedSupply && x.Voltage != 0).Count;
                    obtPwrRule.AVSPdoCnt = (short)lsSrcCapPDO.FindAll(x => x.supplytype == PowerSupplyType.Programmable && x.ppsSupplytype == ProgrammablePowerSupplyType.AVS).Count;
                    if (obtPwrRule.AVSPdoCnt != 0)
                    {
                        augFound = true;
                    }
                }
                // SPR AVS PDOs below 22 V are counted in both modes.
                obtPwrRule.SPR_AVSPdoCnt = (short)lsSrcCapPDO.FindAll(x => x.supplytype == PowerSupplyType.Programmable &&
                                                                          x.Voltage < 22 && x.ppsSupplytype == ProgrammablePowerSupplyType.SPR_AVS).Count;
                // The expected model must be built from the VIF and PDP before any per-PDO check
                // below reads its flags.
                UpdateExpectedPowerRuleProfile(expPwrRule, pdpSrcVIF, augFound, isEPR);

                // Under message revision 1 no SPR AVS PDO is expected, so the expected count is
                // forced to zero after the profile is built.
                if (pdMsgSpecRev == 1)
                {
                    expPwrRule.SPR_AVSPdoCnt = 0;
                }

                int index = 0;
                Dictionary<int, VIFComplexType> vifSRCSrcCap;
                // Keyed VIF source PDO entries; only the values are used below, in the
                // dictionary's enumeration order.
                vifSRCSrcCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetSourcePDO();

                // SPR filter: keeps VIF entries whose fixed voltage or standard APDO voltage is at
                // most 21 V.
                if (!isEPR)
                {
                    Dictionary<int, VIFComplexType> TempvifSRCSrcCap = new Dictionary<int, VIFComplexType>();
                    foreach (var item in vifSRCSrcCap)
                    {
                        PowerSupplyType supplyType = item.Value.GetVifElement(USB_PD_Module_C2_Enums.VIFIndexSupplytype);
                        double vFValue = 0.0;
                        if (supplyType == PowerSupplyType.FixedSupply)
                        {
                            VIFElementClass VFSupplyType = item.Value.GetVifElement(USB_PD_Module_C2_Enums.VIFIndexVoltage);
                            vFValue = VFSupplyType.DecodedVal;
                        }
                        else if (supplyType == PowerSupplyType.Programmable)
                        {
                            ProgrammablePowerSupplyType? PPSType = item.Value.GetVifElement(USB_PD_Module_C2_Enums.VIFIndexProgrammablePowerSupplyType);
                            // An SPR AVS entry leaves vFValue at 0, so it always passes the 21 V
                            // test unless revision 1 drops it.
                            if (PPSType != ProgrammablePowerSupplyType.SPR_AVS)
                            {
                                VIFElementClass StdAPVoltType = item.Value.GetVifElement(USB_PD_Module_C2_Enums.VIFIndexStdAPDOVoltage);
                                vFValue = StdAPVoltType.DecodedVal;
                            }
                        }
                        if (vFValue <= 21)
                        {
                            // Under revision 1 programmable entries are left out, so only fixed
                            // (and other non-programmable) entries remain.
                            if (pdMsgSpecRev == 1 && supplyType != PowerSupplyType.Programmable)
                            {
                                TempvifSRCSrcCap.Add(item.Key, item.Value);
                            }
                            else if (pdMsgSpecRev != 1)
                            {
                                TempvifSRCSrcCap.Add(item.Key, item.Value);
                            }  
                        }
                    }
                    vifSRCSrcCap = TempvifSRCSrcCap;
                }
                else
                {
                    // EPR filter: keeps only entries whose fixed or APDO voltage is above 22 V, so
                    // the SPR part of an EPR source is not compared here.
                    Dictionary<int, VIFComplexType> TempvifSRCSrcCap = new Dictionary<int, VIFComplexType>();
                    foreach (var item in vifSRCSrcCap)
                    {
                        PowerSupplyType supplyType = item.Value.GetVifElement(USB_PD_Module_C2_Enums.VIFIndexSupplytype);
                        double vFValue = 0.0;
                        if (supplyType == PowerSupplyType.FixedSupply)
                        {
                            VIFElementClass VFSupplyType = item.Value.GetVifElement(USB_PD_Module_C2_Enums.VIFIndexVoltage);
                            // A missing voltage element yields 0.0, and the entry is then dropped
                            // by the 22 V test.
                            vFValue = VFSupplyType?.DecodedVal ?? 0.0;
                        }
                        else if (supplyType == PowerSupplyType.Programmable)
                        {
                            VIFElementClass StdAPVoltType = item.Value.GetVifElement(USB_PD_Module_C2_Enums.VIFIndexStdAPDOVoltage);
                            vFValue = StdAPVoltType?.DecodedVal ?? 0.0;
                        }
                        if (vFValue > 22)
                        {
                            TempvifSRCSrcCap.Add(item.Key, item.Value);
                        }
                    }
                    vifSRCSrcCap = TempvifSRCSrcCap;
                }

                // The check only runs when both lists are the same length. The n-th VIF entry is
                // then paired with the n-th captured PDO, so the two lists must be in the same
                // order.
                if (lsSrcCapPDO.Count == vifSRCSrcCap.Count)
                {
                    foreach (var vif in vifSRCSrcCap.Values)
                    {
                        PowerProfileModel presentVIFSRCPDOPwrProfile = null;
                        presentVIFSRCPDOPwrProfile = ValidateVIFSrcPDOPowerProfile(vif);

                        voltage = lsSrcCapPDO[index].Voltage;
                        // Advertised current is compared at 3 decimals and minimum voltage at 1
                        // decimal; for example, 2.9999 A becomes 3.0 A.
                        advCurr = lsSrcCapPDO[index].Current; advCurr = Math.Round(advCurr, 3);
                        double minVltg = lsSrcCapPDO[index].MinVoltage; minVltg = Math.Round(minVltg, 1);

                        // Worked per PDO from that PDO's VIF profile, the PDP and the cable
                        // e-marker.
                        expCurr = GetExpectedCurrentValue(isCableEmarked, expCurr, presentVIFSRCPDOPwrProfile, pdpSrcVIF);

                        if (lsSrcCapPDO[index].supplytype == PowerSupplyType.FixedSupply)
                        {
                            // In SPR mode a fixed PDO at 22 V or above is neither checked nor
                            // reported.
                            if (voltage < 22 && !isEPR)
                            {
                                UpdateObtainedSPRPowerRule(expPwrRule, obtPwrRule, voltage, expCurr, advCurr, ref strError, ref result);
                            }
                            else if (isEPR)
                            {
                                UpdateObtainedEPRPowerRule(expPwrRule, obtPwrRule, voltage, expCurr, advCurr, ref strError, ref result);
                            }
                        }
                        else if (lsSrcCapPDO[index].supplytype == PowerSupplyType.Programmable)
                        {
                            if (lsSrcCapPDO[index].ppsSupplytype == ProgrammablePowerSupplyType.AVS)
                            {
                                // The VIF peak current setting is read only for AVS PDOs and is
                                // checked against the whole captured list.
                                PeakCurrentCapability? programmableCurrentType = vif.GetVifElement(USB_PD_Module_C2_Enums.VIFIndexppsType);
                                // An AVS PDO is checked only in EPR mode and is passed its minimum
                                // voltage; in SPR mode it is skipped.
                                if (isEPR)
                                {
                                    UpdateObtainedEPRPowerRule(expPwrRule, obtPwrRule, voltage, expCurr, advCurr, ref strError,
                                   ref result, minVltg);
                                    ValidatePeakCurrentVifField(lsSrcCapPDO, ref strError, ref result, programmableCurrentType);
                                }
                            }
                            else if (lsSrcCapPDO[index].ppsSupplytype == ProgrammablePowerSupplyType.SPR_AVS)
                            {
                                double advCurr15V, advCurr20V;
                                advCurr15V = lsSrcCapPDO[index].Max_Current_15V;
                                advCurr20V = lsSrcCapPDO[index].Max_Current_20V;

                                // If no fixed 15 V or 20 V PDO was advertised, a default
                                // PsTestSelection supplies the expected current.
                                var sprAvs15VPDO = lsSrcCapPDO.Find(x => x.Voltage == 15 && x.supplytype == PowerSupplyType.FixedSupply) ?? new PsTestSelection(index, false);
                                var sprAvs20VPDO = lsSrcCapPDO.Find(x => x.Voltage == 20 && x.supplytype == PowerSupplyType.FixedSupply) ?? new PsTestSelection(index, false);
                                UpdateObtainedSPRAVSPowerRule(expPwrRule, obtPwrRule, sprAvs15VPDO.Current, advCurr15V, sprAvs20VPDO.Current, advCurr20V, ref strError, ref result);
                            }
                            else
                            {
                                // The remaining programmable PDOs (SPR PPS) go to the SPR rule
                                // with their minimum voltage, which selects its programmable
                                // branch.
                                UpdateObtainedSPRPowerRule(expPwrRule, obtPwrRule, voltage, expCurr, advCurr, ref strError, ref result, minVltg);
                            }
                        }
                        index++;
                    }
                }
                else
                {
                    // Assignment, not append, so any earlier text in strError is replaced by the
                    // count mismatch message.
                    strError =
                        $"Power Rules: {OriginType.SOURCE.DeclaredName()} failed to send pdos as specified in VIF." +
                        $"Expected:{vifSRCSrcCap.Count} obtained:{lsSrcCapPDO.Count}\n";
                    result = TestResult.FAIL;
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged under this method's name and swallowed, so result keeps
                // whatever value it had reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION,
                System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Fails the test when no peak current value was read, or when no PDO in the list has a
        /// peak current equal to it.
        /// </summary>
        private void ValidatePeakCurrentVifField(List<PsTestSelection> vifPdos, ref string strError, ref TestResult result, PeakCurrentCapability? peakcurrent)
        {
            try
            {
                bool isPeakCurrentFieldMatches = false;
                if (peakcurrent.HasValue)
                {
                    // Both sides are compared as strings: the enum is converted to its numeric
                    // value, then to text.
                    isPeakCurrentFieldMatches = vifPdos.Any(eprPeakCurrentPdo => eprPeakCurrentPdo.peakCurrent.ToString() == Convert.ToDouble(peakcurrent).ToString());
                }
                if (!isPeakCurrentFieldMatches)
                {
                    strError += $"Peak Current field dosen't matches with the Src_PDO_Peak_Current VIF field\n";
                    result = TestResult.FAIL;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION,
                System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        /// <summary>
        /// Works out the current a source is expected to offer at one VIF PDO. The result is capped
        /// at 3 A unless the cable is e-marked and the VIF current is above 3 A and at most 5 A. If
        /// the lookup throws, the passed-in expCurr is returned.
        /// </summary>
        private static double GetExpectedCurrentValue(bool isCableEmarked, double expCurr, PowerProfileModel presentVIFSRCPDOPwrProfile, double vifPDPSrc)
        {
            try
            {
                // Voltages for which a PDP-based current is worked out; any other voltage gets a
                // flat 3 A.
                List<double> LowPwrVoltageOptions = new List<double>() { 5, 9, 15, 20, 11, 16, 21, 28, 36, 48 };
                double VbusOverLoadExpMaxCurr = 3.0;
                if (LowPwrVoltageOptions.Contains(presentVIFSRCPDOPwrProfile.voltageVIF))
                {
                    // The VIF static port Vbus overload setting chooses between the two
                    // derivations below.
                    Status? enableVbusOverLoad = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIFIndexVbus_Overload_Event);
                    if (enableVbusOverLoad == Status.Active)    //VbusOverLoad VIF is Active
                    {
                        // Exactly 3 A in the VIF is taken as is.
                        if (presentVIFSRCPDOPwrProfile.maxCurrVIF == VbusOverLoadExpMaxCurr)        //vif_current = 3
                        {
                            expCurr = presentVIFSRCPDOPwrProfile.maxCurrVIF;
                        }
                        else if (presentVIFSRCPDOPwrProfile.maxCurrVIF < VbusOverLoadExpMaxCurr)    // vif_current < 3
                        {
                            // Below 3 A in the VIF, the current is PDP divided by voltage, capped
                            // at 3 A. For example, a 27 W PDP at 15 V gives 1.8 A, and 60 W at 15
                            // V gives 4 A, capped to 3 A.
                            double expCurrent = 0;
                            if (presentVIFSRCPDOPwrProfile.supTypeVIF == PowerSupplyType.Programmable)
                            {
                                // Programmable PDOs divide by the standard APDO voltage instead of
                                // the nominal voltage.
                                expCurrent = (vifPDPSrc / presentVIFSRCPDOPwrProfile.stdAPDOVltVIF);
                            }
                            else
                            {
                                expCurrent = (vifPDPSrc / presentVIFSRCPDOPwrProfile.voltageVIF);
                            }
                            if (expCurrent >= VbusOverLoadExpMaxCurr)
                            {
                                expCurr = VbusOverLoadExpMaxCurr;
                            }
                            else
                            {
                                expCurr = expCurrent;
                            }
                        }
                        else if (isCableEmarked && presentVIFSRCPDOPwrProfile.maxCurrVIF > 3 && presentVIFSRCPDOPwrProfile.maxCurrVIF <= 5)
                        {
                            expCurr = presentVIFSRCPDOPwrProfile.maxCurrVIF;
                        }
                        else
                        {
                            expCurr = VbusOverLoadExpMaxCurr;
                        }
                    }
                    else       //VbusOverLoad VIF is not Active
                    {
                        // Without Vbus overload the current is always PDP divided by voltage. For
                        // example, 45 W at 20 V gives 2.25 A, while 65 W at 20 V gives 3.25 A,
                        // which becomes 3 A or the VIF current on an e-marked 5 A cable.
                        double expCurrent = 0;
                        if (presentVIFSRCPDOPwrProfile.supTypeVIF == PowerSupplyType.Programmable)
                        {
                            expCurrent = (vifPDPSrc / presentVIFSRCPDOPwrProfile.stdAPDOVltVIF);
                        }
                        else
                        {
                            expCurrent = (vifPDPSrc / presentVIFSRCPDOPwrProfile.voltageVIF);
                        }
                        if (expCurrent >= VbusOverLoadExpMaxCurr)
                        {
                            if (isCableEmarked && presentVIFSRCPDOPwrProfile.maxCurrVIF > 3 && presentVIFSRCPDOPwrProfile.maxCurrVIF <= 5)
                            {
                                expCurr = presentVIFSRCPDOPwrProfile.maxCurrVIF;
                            }
                            else
                            {
                                expCurr = VbusOverLoadExpMaxCurr;
                            }
                        }
                        else
                        {
                            expCurr = expCurrent;
                        }
                    }
                }
                else
                {
                    // Voltages outside the list fall back to 3 A.
                    expCurr = VbusOverLoadExpMaxCurr;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION,
                System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }

            return expCurr;
        }

        /// <summary>
        /// Checks one SPR fixed or PPS PDO against the expected model, by exact voltage match.
        /// progMinVlt above zero selects the PPS checks (11, 16 or 21 V maximum); otherwise the
        /// fixed checks (5, 9, 15 or 20 V) run. Any other voltage sets FAIL.
        /// </summary>
        public void UpdateObtainedSPRPowerRule(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule,
                                               double voltage, double expCurr, double advCurr, ref string strError, ref TestResult result, double progMinVlt = 0.0)
        {
            try
            {
                //Selected Nominal Voltage Options
                const double volt_5V = 5;
                const double volt_9V = 9;
                const double volt_12V = 12;
                const double volt_15V = 15;
                const double volt_20V = 20;
                const double volt_11V = 11;
                const double volt_16V = 16;
                const double volt_21V = 21;

                // Only programmable PDOs are called with a minimum voltage. A PPS PDO whose
                // rounded minimum is 0 would take the fixed branch.
                if (progMinVlt > 0)
                {
                    // PPS current is accepted within the 50 mA steps around the expected value;
                    // fixed PDOs below use 10 mA steps.
                    double dRndDwnVal_50mA = RoundDown_Custom(expCurr, 3, 50);              // rounds down to nearest increment of 50 mA
                    double dRndUpVal_50mA = RoundUp_Custom(expCurr, 3, 50);                // rounds up to nearest increment of 50 mA

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, $"minVltg:{progMinVlt}V, maxVltg:{voltage}V, Advertised Current:{advCurr}A, Expected Current Range:{dRndDwnVal_50mA}-{dRndUpVal_50mA}A");

                    // Matching is exact on double values, so for example 11.0 matches but 10.99
                    // falls to default.
                    switch (voltage)
                    {
                        // 11 V, 16 V and 21 V PPS maximums map to the 9 V, 15 V and 20 V
                        // programmable rules.
                        case volt_11V:
                            Validate9V_Prog(expPwrRule, obtPwrRule, ref strError, ref result, progMinVlt, volt_11V, voltage, advCurr, dRndUpVal_50mA, dRndDwnVal_50mA);
                            break;
                        case volt_16V:
                            Validate15V_Prog(expPwrRule, obtPwrRule, ref strError, ref result, progMinVlt, volt_16V, voltage, advCurr, dRndUpVal_50mA, dRndDwnVal_50mA);
                            break;
                        case volt_21V:
                            Validate20V_Prog(expPwrRule, obtPwrRule, ref strError, ref result, progMinVlt, volt_21V, voltage, advCurr, dRndUpVal_50mA, dRndDwnVal_50mA);
                            break;
                        default:
                            strError += $"Power Rules: {OriginType.SOURCE.DeclaredName()} failed to set PPS voltage based on PDP table in PD3 specification.\n";
                            result = TestResult.FAIL;
                            break;
                    }
                }
                else
                {
                    double dRndUpVal_10mA = RoundUp_Custom(expCurr, 3, 10);                 // rounds up to nearest increment of 10 mA
                    double dRndDwnVal_10mA = RoundDown_Custom(expCurr, 3, 10);              // rounds down to nearest increment of 10 mA

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, $"Voltage:{voltage}V, Advertised Current:{advCurr}A, Expected Current Range:{dRndDwnVal_10mA}-{dRndUpVal_10mA}A");
                    switch (voltage)
                    {
                        case volt_5V:
                            Validate5VFixedPDO(expPwrRule, obtPwrRule, ref strError, ref result, volt_5V, voltage, advCurr, dRndUpVal_10mA, dRndDwnVal_10mA);
                            break;
                        case volt_9V:
                            Validate9VFixedPDO(expPwrRule, obtPwrRule, ref strError, ref result, volt_9V, voltage, advCurr, dRndUpVal_10mA, dRndDwnVal_10mA);
                            break;
                        case volt_12V:
                            // A 12 V fixed PDO adds a message, but result is not changed.
                            strError += $"Power Rules: {OriginType.SOURCE.DeclaredName()} applied an additional voltage of {voltage}V in a fixed " +
                                        $"PDO, violating the SPR PDO table in the PD3 specification.\n";
                            break;
                        case volt_15V:
                            Validate15VFixedPDO(expPwrRule, obtPwrRule, ref strError, ref result, volt_15V, voltage, advCurr, dRndUpVal_10mA, dRndDwnVal_10mA);
                            break;
                        case volt_20V:
                            Validate20VFixedPDO(expPwrRule, obtPwrRule, ref strError, ref result, volt_20V, voltage, advCurr, dRndUpVal_10mA, dRndDwnVal_10mA);
                            break;
                        default:
                            strError += $"Power Rules: {OriginType.SOURCE.DeclaredName()} failed to set fixed PDO voltage based on PDP table in PD3 specification.\n";
                            result = TestResult.FAIL;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION,
                System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Checks an SPR AVS PDO's two advertised maximum currents, for the 9–15 V and 15–20 V
        /// ranges, against the currents of the fixed 15 V and 20 V PDOs. Each range is checked only
        /// if the expected model requires it and no earlier PDO has already met it.
        /// </summary>
        public void UpdateObtainedSPRAVSPowerRule(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule,
                                               double expCurr15V, double advCurr15v, double expCurr20V, double advCurr20v, ref string strError, ref TestResult result)
        {
            try
            {
                if (expPwrRule.Is15V_AVSFound)
                {
                    if (!obtPwrRule.Is15V_AVSFound)
                    {
                        // Compared for exact equality, with no rounding tolerance; for example,
                        // 3.0 A against 2.99 A fails.
                        if (expCurr15V != advCurr15v)
                        {
                            strError += $"Power Rules: {OriginType.SOURCE.DeclaredName()} failed to set SPR AVS Max current (9V - 15V) range .\n";
                            result = TestResult.FAIL;
                        }
                        else
                        {
                            // Once set, later SPR AVS PDOs are not checked for this range.
                            obtPwrRule.Is15V_AVSFound = true;
                        }
                    }
                }
                // The 15–20 V range is judged independently of the 9–15 V result.
                if (expPwrRule.Is20V_AVSFound)
                {
                    if (!obtPwrRule.Is20V_AVSFound)
                    {
                        if (expCurr20V != advCurr20v)
                        {
                            strError += $"Power Rules: {OriginType.SOURCE.DeclaredName()} failed to set SPR AVS Max current (15V - 20V) range .\n";
                            result = TestResult.FAIL;
                        }
                        else
                        {
                            obtPwrRule.Is20V_AVSFound = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION,
                System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Validates a programmable PDO against the two expected 9 V PPS rules (below 3 A and at 3
        /// A), each only until it is first met. volt_9VProg is the required maximum voltage, 11 V
        /// as called here. The minimum voltage must be 5 V.
        /// </summary>
        static void Validate9V_Prog(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule,
                                    ref string strError, ref TestResult result, double progMinVlt,
                                    double volt_9VProg, double voltage, double advCurr,
                                    double dRndUpVal_50mA, double dRndDwnVal_50mA)
        {
            try
            {
                if (expPwrRule.Is9V_Prog_Lessthan3AFound)
                {
                    if (!obtPwrRule.Is9V_Prog_Lessthan3AFound)
                    {
                        // The minimum voltage failure is reported separately and does not stop the
                        // found flag from being set below.
                        if (progMinVlt != 5)
                        {
                            strError += $"Power Rules: {OriginType.SOURCE.DeclaredName()} failed to set Min voltage to 5V for 9V Prog PDO.\n";
                            result = TestResult.FAIL;
                        }
                        // Passes when the maximum voltage equals volt_9VProg and advCurr lies
                        // inside the rounded band. If the helpers round as their comments say, an
                        // expected 2.47 A gives a band of 2.45–2.50 A, so 2.46 A passes and 2.40 A
                        // fails.
                        if (voltage != volt_9VProg || advCurr < dRndDwnVal_50mA || dRndUpVal_50mA < advCurr)
                        {
                            strError += $"Power Rules: {OriginType.SOURCE.DeclaredName()} failed to set 9V Prog PDO.\n";
                            result = TestResult.FAIL;
                        }
                        else
                        {
                            obtPwrRule.Is9V_Prog_Lessthan3AFound = true;
                        }
                    }
                }

                // The same PDO may also meet the 3 A rule, because both flags are checked in turn
                // against the same values.
                if (expPwrRule.Is9V_Prog_3AFound)
                {
                    if (!obtPwrRule.Is9V_Prog_3AFound)
                    {
                        if (progMinVlt != 5)
                        {
                            strError += $"Power Rules: {OriginType.SOURCE.DeclaredName()} failed to set Min voltage to 5V for 9V Prog PDO.\n";
                            result = TestResult.FAIL;
                        }
                        if (voltage != volt_9VProg || advCurr < dRndDwnVal_50mA || dRndUpVal_50mA < advCurr)
                        {
                            strError += $"Power Rules: {OriginType.SOURCE.DeclaredName()} failed to set 9V Prog PDO." +
                                        $"Obtained current: {advCurr}A\n";
                            result = TestResult.FAIL;
                        }
                        else
                        {
                            obtPwrRule.Is9V_Prog_3AFound = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so flags already set in this call remain set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION,
                 System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }
    }
}
