/*
 * Checks a USB PD source's advertised power and current against the PD_Power_As_Source value
 * declared in its VIF, and holds the numeric helpers those checks use. Validate_PDP_Check walks
 * the PDOs of a Source_Capabilities message, truncates each PDO's power to whole milliwatts, keeps
 * a running maximum in ModuleHelper.DUTMAxPowerOffered and compares against the VIF power.
 * Validate_PDP compares one PDO's current with the VIF power divided by voltage, snapped to a 10
 * mA or 50 mA grid through RoundUp_Custom and RoundDown_Custom. GetPDO_prog maps voltages to a
 * nominal 5, 9, 15 or 20 V level, and CheckRp finds the peak CC-line sample between two messages.
 */
namespace USB_PDModule
{
    using AppFrameWork;
    using SelvaDex;
    using System;
    using TestCaseHelper;

    public partial class SourceTestsRev3
    {
        /// <summary>
        /// Records a result per PDO and then an overall result for the maximum offered power; dVol
        /// and dCurrInPDO describe the selected PDO, whose current is checked against the VIF power
        /// only when its power equals that maximum.
        /// </summary>
        public void Validate_PDP_Check(PDTestResult testobj, double dPDOpwr, double dVol, double dCurrInPDO, PDMessage srcCapMsg, PowerSupplyType supptype = 0)
        {
            try
            {
                double maxOfferedPwr = 0;
                var dlist = ModuleHelper.GetOnlyPDOs(srcCapMsg, true, false);
                double dmaxvol = 0;
                VIFElementClass PD_PowerAsSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_PowerAsSrc);
                bool bSetStatus = ModuleHelper.TryGetVIFElementStatus_New(PD_PowerAsSrc, testobj, USB_PD_Module_C2_Enums.PD_PowerAsSrc, true);
                // When the VIF element is null nothing is recorded.
                if (PD_PowerAsSrc != null)
                {
                    double dVIFpwr = PD_PowerAsSrc.DecodedVal;
                    if (dlist.Count > 0)
                    {
                        for (int i = 0; i < dlist.Count; i++)
                        {
                            PsTestSelection psSl = dlist[i];
                            double dPdoVol = 0;
                            double dCur = 0;
                            double dpwr = 0;
                            if (psSl.supplytype == PowerSupplyType.FixedSupply)
                            {
                                dPdoVol = psSl.Voltage;
                                dCur = psSl.Current;
                                dpwr = dPdoVol * dCur;
                            }
                            else if (psSl.supplytype == PowerSupplyType.PPS)
                            {
                                dPdoVol = psSl.Voltage;
                                dCur = psSl.Current;
                                dpwr = dPdoVol * dCur;
                            }
                            else if (psSl.supplytype != PowerSupplyType.Variable)
                            {
                                // Fixed and PPS PDOs get power V × I; types other than these and
                                // Variable are skipped, while a Variable PDO falls through with
                                // zero power and voltage, so it raises neither maximum and passes
                                // the comparison below.
                                continue;
                            }
                            // The int cast truncates rather than rounds, e.g. 9 V × 2.9999 A =
                            // 26.9991 W becomes 26999 and then 26.999 W.
                            var newValue = (int)(dpwr * 1000); // convert into mW
                            dpwr = (double)(newValue / 1000.0); // convert back into W
                            maxOfferedPwr = Math.Max(maxOfferedPwr, dpwr);
                            // Written on every iteration, so after the loop it holds the maximum
                            // over all PDOs.
                            ModuleHelper.DUTMAxPowerOffered = maxOfferedPwr;
                            dmaxvol = Math.Max(dmaxvol, dPdoVol);
                            // Together the two conditions pass any power up to dVIFpwr + 0.2 W:
                            // with 45 W declared, 45.15 W passes and 45.3 W fails.
                            if (dpwr <= dVIFpwr || (dpwr >= (dVIFpwr - 0.2) && dpwr <= (dVIFpwr + 0.2)))
                            {
                                testobj.UpdateTestResult(TestResult.Pass);
                            }
                            else if (dpwr > dVIFpwr)
                            {
                                testobj.UpdateTestResult(TestResult.Fail);
                                testobj.UpdateTestDesc($"DUT advertised source power profile (PDP) : ({dpwr}) was higher than the claimed source power({dVIFpwr} W )", -1, false);
                            }

                        }
                    }
                    else
                    {
                        // An empty PDO list leaves maxOfferedPwr at 0, so the later branch for
                        // lower-than-declared power also records a Pass with its own description.
                        testobj.UpdateTestResult(TestResult.Fail);
                        testobj.UpdateTestDesc($"DUT Failed to send Source Capabilities. Try Get_Capabilities and re-run the test", -1, false);
                    }
                    bool ccSinkCheck = false;
                    var selectvol = (dVol * dCurrInPDO);
                    if (selectvol == maxOfferedPwr)
                    {
                        // E.g. 45 W declared at 15 V gives 3.0 A; a selected current of 3.0 A sets
                        // ccSinkCheck directly.
                        var CCCurrentInPDO = dVIFpwr / dVol;
                        if (CCCurrentInPDO != dCurrInPDO)
                        {
                            var roundingValue = Extension.RoundUp(CCCurrentInPDO, 2);
                            var roundDown = Extension.RoundDown(CCCurrentInPDO, 2);
                            // The selected current passes only when it lies between the two-decimal
                            // round-up and round-down of the current implied by the declared power.
                            if ((dCurrInPDO <= roundingValue) && (dCurrInPDO >= roundDown))
                                ccSinkCheck = true;
                            else
                                ccSinkCheck = false;

                        }
                        else if (CCCurrentInPDO == dCurrInPDO)
                            ccSinkCheck = true;
                        else
                            ccSinkCheck = false;
                    }

                    // Above the declared power the result hinges on ccSinkCheck, and the
                    // description is written either way; when the maximum equals the declared
                    // power no further result is recorded.
                    if (maxOfferedPwr > dVIFpwr)
                    {
                        if (!ccSinkCheck)
                            testobj.UpdateTestResult(TestResult.Fail);
                        else
                            testobj.UpdateTestResult(TestResult.Pass);
                        testobj.UpdateTestDesc($"Maximum offered power by DUT ({maxOfferedPwr.ToString("##0.####")} W) is higher than the maximum power claimed by vendor in VIF({dVIFpwr.ToString("##0.####")} w)", -1, false);
                    }
                    else if (maxOfferedPwr < dVIFpwr)
                    {
                        testobj.UpdateTestResult(TestResult.Pass);
                        testobj.UpdateTestDesc($"Maximum offered power by DUT ({maxOfferedPwr.ToString("##0.####")} W) is lesser than the maximum power claimed by vendor in VIF({dVIFpwr.ToString("##0.####")} w)", -1, false);
                    }
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoLog, "SourceTestsRev3->Validate_PDP()" + ex); }
        }
        /// <summary>
        /// Truncates value to noOfDigits decimals, then rounds the scaled integer up to a multiple
        /// of roundDownLimit. With value 2.7777, 3 digits and limit 10: 2777 / 10 = 277.7, ceiling
        /// 278, × 10 = 2780, result 2.78; with limit 50 it gives 56 × 50 / 1000 = 2.8.
        /// </summary>
        public double RoundUp_Custom(double value, int noOfDigits, int roundDownLimit)
        {
            double scaled = 0, finalValue = 0;
            try
            {

                double multiplier = Math.Pow(10, noOfDigits);
                // Truncating first discards digits past noOfDigits, so 2.7809 becomes 2780 and
                // rounds up to 2.78, not 2.79.
                scaled = Math.Truncate(value * multiplier);

                finalValue = (Math.Ceiling(scaled / roundDownLimit) * roundDownLimit) / multiplier;
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoLog, "Extension=>RoundDown()" + e); }
            return finalValue;

        }
        /// <summary>
        /// Same scaling as RoundUp_Custom but floors to the multiple: 2.7777 with 3 digits gives
        /// 2.77 for limit 10 and 2.75 (55 × 50) for limit 50.
        /// </summary>
        public double RoundDown_Custom(double value, int noOfDigits, int roundDownLimit)
        {
            double scaled = 0, finalValue = 0;
            try
            {
                double multiplier = Math.Pow(10, noOfDigits);
                scaled = Math.Truncate(value * multiplier);
                var reminder = Math.Floor(scaled / roundDownLimit);

                finalValue = (reminder * roundDownLimit) / multiplier;
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoLog, "Extension=>RoundDown()" + e); }
            return finalValue;

        }
        /// <summary>
        /// Checks one PDO: its current dPDOpwr / dVal must match the VIF power divided by dVal on
        /// the allowed grid, and its power must not exceed the VIF power beyond the limits below.
        /// </summary>
        public void Validate_PDP(PDTestResult testobj, double dPDOpwr, double dVal, double dCurrent, PowerSupplyType supptype = PowerSupplyType.FixedSupply)
        {
            try
            {
                VIFElementClass PD_PowerAsSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_PowerAsSrc);
                bool bSetStatus = ModuleHelper.TryGetVIFElementStatus_New(PD_PowerAsSrc, testobj, USB_PD_Module_C2_Enums.PD_PowerAsSrc, true);
                if (bSetStatus)
                {
                    double dExpcCurrent = PD_PowerAsSrc.DecodedVal / dVal;
                    // Rounded to three decimals so it can compare equal to the milliamp-grid
                    // values computed next.
                    double input_Current = Math.Round((dPDOpwr / dVal), 3);

                    // roundDownOf10 holds the 10 mA round-up and roundUpOf10 the 10 mA round-down.
                    // For 25 W at 9 V (2.7777 A) they are 2.78 and 2.77, and roundDownOf50 is
                    // 2.75.
                    double roundDownOf10 = RoundUp_Custom(dExpcCurrent, 3, 10);
                    double roundUpOf10 = RoundDown_Custom(dExpcCurrent, 3, 10);

                    double roundDownOf50 = RoundDown_Custom(dExpcCurrent, 3, 50);

                    // Extended supplies below 3 A must equal the 50 mA round-down exactly; at 3 A
                    // or more any current from 3 A up to that round-down passes.
                    if (supptype == PowerSupplyType.Extended)
                    {
                        if (input_Current < 3)
                        {
                            if (input_Current == roundDownOf50)
                            {
                                testobj.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Fail);
                                testobj.UpdateTestDesc($"Dut PD_Power as source mismatch, " + $"Advertised current is {input_Current} A" + $" and expected current is {roundDownOf50} A (50mA RoundDown)", -1, false);
                            }
                        }
                        else
                        {
                            if (input_Current >= 3 && input_Current <= roundDownOf50)
                            {
                                testobj.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Fail);
                                testobj.UpdateTestDesc($"Dut PD_Power as source mismatch, " + $"Advertised current is {input_Current} A " + $"but limit is [3 ~ {roundDownOf50}  (50mA RoundDown)]A", -1, false);
                            }

                        }
                    }
                    else
                    {
                        // Other supply types below 3 A pass on either 10 mA neighbour; at 3 A or
                        // more the current must lie between 3 A and the 10 mA round-up.
                        if (input_Current < 3)
                        {
                            if (input_Current == roundUpOf10 || input_Current == roundDownOf10)
                            {
                                testobj.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Fail);
                                testobj.UpdateTestDesc($"Dut advertised current is {input_Current} A but RoundDown current is {roundUpOf10} A " + $"and RoundUp current is {roundDownOf10} A ", -1, false);

                            }

                        }
                        else
                        {
                            if (input_Current >= 3 && input_Current <= roundDownOf10)
                            {
                                testobj.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Fail);
                                testobj.UpdateTestDesc($"Dut PD_Power as source mismatch " + $"advertised current is {input_Current} A but limit is [3 ~ {roundDownOf10} (RoundUp10mA)]A", -1, false);
                            }
                        }
                    }
                    // Runs after the current check and can add a Fail on top of its result. The
                    // excess power divided by voltage is compared with allowMiliAmps exactly as
                    // computed, e.g. 1 W excess at 5 V gives 0.2.
                    if (dPDOpwr > PD_PowerAsSrc.DecodedVal)
                    {
                        double maxInputPowerRounded = dPDOpwr - PD_PowerAsSrc.DecodedVal;
                        var expextcurrent = maxInputPowerRounded / dVal;
                        double allowMiliAmps = 10;
                        bool extandedCheck = false;
                        // Extended supplies use 50 instead of 10, and always fail here at 5 V when
                        // the VIF power is in (27, 45] W or at 9 V when it is in (45, 100] W.
                        if (supptype == PowerSupplyType.Extended)
                        {
                            allowMiliAmps = 50;
                            if (dVal == 5)
                            {
                                if (PD_PowerAsSrc.DecodedVal > 27 && PD_PowerAsSrc.DecodedVal <= 45)
                                {
                                    extandedCheck = true;
                                }
                            }
                            else if (dVal == 9)
                            {
                                if (PD_PowerAsSrc.DecodedVal > 45 && PD_PowerAsSrc.DecodedVal <= 100)
                                {
                                    extandedCheck = true;
                                }
                            }
                        }
                        if (expextcurrent > allowMiliAmps || extandedCheck)
                        {
                            testobj.UpdateTestResult(TestResult.Fail);
                            testobj.UpdateTestDesc($"Dut PD_Power as Source mismatch with VI file", -1, false);
                        }

                    }
                    else
                    {
                        // A PDO power at or below the VIF power records a Pass here.
                        testobj.UpdateTestResult(TestResult.Pass);
                    }
                }

                else
                {
                    // Taken when TryGetVIFElementStatus_New reports the PD_Power_As_Source field
                    // as not set.
                    testobj.UpdateTestResult(TestResult.Fail);
                    testobj.UpdateTestDesc("VIF field PD_Power_As_Source is not updated.", -1, false);
                }
            }

            catch (Exception e) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoLog, "SourceTestsRev3->Validate_PDP()" + e);
            }
        }
        /// <summary>
        /// Maps a programmable supply's voltage range to a nominal level by its maximum: up to 5.9
        /// V gives 5, 11 gives 9, 16 gives 15, 21 gives 20. A minimum below 3 V or a maximum above
        /// 21 V clears isNormative and returns dmaxvol.
        /// </summary>
        public static double GetPDO_prog(double dminvol, double dmaxvol, out bool isNormative, PDTestResult testobj)
        {
            double dvol = 0;
            isNormative = true;
            try
            {
                // Exact comparison with 3.3; the failure is recorded but the mapping below still
                // runs.
                if (dminvol != 3.3)
                {
                    testobj.UpdateTestResult(TestResult.Fail);
                    testobj.UpdateTestDesc($"Invalid {PDOEnum.Augmented.DeclaredName()}, Minimum voltage needs to be 3.3V", -1, false);
                }
                // E.g. 3.3–11 V returns 9, 3.3–21 V returns 20, and 3.3–21.5 V returns 21.5 with
                // isNormative false.
                if (dminvol >= 3 && dmaxvol <= 5.9) dvol = 5;
                else if (dminvol >= 3 && dmaxvol <= 11) dvol = 9;
                else if (dminvol >= 3 && dmaxvol <= 16) dvol = 15;
                else if (dminvol >= 3 && dmaxvol <= 21) dvol = 20;
                else
                {
                    isNormative = false;
                    dvol = dmaxvol;
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoLog, "SourceTestsRev3->GetPDO_prog()" + ex); }
            return dvol;
        }
        /// <summary>
        /// Snaps a voltage down to its band: [5, 9) to 5, [9, 15) to 9, [15, 20) to 15, 20 and
        /// above to 20; below 5 V it is returned unchanged.
        /// </summary>
        public static double GetPDO_prog(double dVoltage)
        {
            try
            {
                // The checks run in sequence, but each snapped value lands inside its own band, so
                // a later check never moves it again; 12.5 V yields 9.
                if (dVoltage >= 5 && dVoltage < 9) dVoltage = 5; if (dVoltage >= 9 && dVoltage < 15) dVoltage = 9;
                if (dVoltage >= 15 && dVoltage < 20) dVoltage = 15; if (dVoltage >= 20) dVoltage = 20;
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoLog, "SourceTestsRev3->GetPDO_prog()" + ex); }
            return dVoltage;
        }
        /// <summary>
        /// Returns the highest CC-line sample in a 30 µs window starting midway between the end of
        /// firstMsg and the start of secondMsg.
        /// </summary>
        public double CheckRp(PDProtocolDecode CCline, PDMessage firstMsg, PDMessage secondMsg)
        {
            double yymax = 0;
            try
            {
                var FirstMessageStartIndex = firstMsg.dStopIndex;
                var SecondMessageStartIndex = secondMsg.dStartIndex;
                // Midpoint of the idle gap between the two messages, in sample indices.
                var MessageTime = (FirstMessageStartIndex + SecondMessageStartIndex) / 2;
                // Number of samples in 30 µs: with a 10 ns sample interval, 1e8 × 0.00003 = 3000
                // samples.
                var smplMiniSec = (1 / (CCline.m_CCLine.SampleInterval)) * 0.00003; //30us soft start time
                for (long i = ((long)MessageTime); i < (smplMiniSec + MessageTime); i++)
                {
                    var yy = CCline.m_CCLine.Signal.GetSafeData(i);
                    // yymax starts at 0, so a window holding only negative samples returns 0.
                    yymax = Math.Max(yy, yymax);
                }

            }
            catch (Exception e) { yymax = 0; FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoLog, "SourceTestsRev3->CheckRp()" + e); }
            // An exception resets the result to 0 after logging.
            return yymax;
        }
    }
}
