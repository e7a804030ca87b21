/*
 * Checks whether a USB PD source advertises the power profiles that its declared PDP calls for.
 * SPRandEPRPowerRules is the entry point. It reads the VIF maximum supply power and splits the
 * received capability PDOs into an SPR list (below 22 V) and an EPR list (above 22 V). It then
 * passes one list to SPRPowerRules or EPRPowerRules. Those two pass fresh obtained and expected
 * rule models to UpdateObtainedPowerRule, compare PDO counts in ValidatePowerProfileCount, collect
 * all failure text in one string, and write it with the result to the PDTestResult. Every method
 * catches any exception and logs it instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2.Model;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        #region REV3.0 To validate encoded Power Profile with VIF

        /// <summary>
        /// Builds the power profile described by a VIF source PDO
        /// </summary>
        /// <param name="VIFSrcPdo"> VIF Source Pdo Component</param>
        /// <returns></returns>
        public PowerProfileModel ValidateVIFSrcPDOPowerProfile(VIFComplexType VIFSrcPdo)
        {
            // Created up front so that a default model is returned in three cases: the supply type
            // matches neither branch below, a variable supply has neither programmable type, or an
            // exception is caught.
            PowerProfileModel objPowerProfile = new PowerProfileModel();
            try
            {
                // Each lookup falls back to a default when the element is absent, so the branches
                // below can read DecodedVal and SpecVal without null checks.
                PowerSupplyType? powersupplytype = VIFSrcPdo.GetVifElement(USB_PD_Module_C2_Enums.SupplyType) ?? ProgrammablePowerSupplyType.Reserved;
                ProgrammablePowerSupplyType? programmabletype = VIFSrcPdo.GetVifElement(USB_PD_Module_C2_Enums.PowerSupplyType) ?? ProgrammablePowerSupplyType.Reserved;
                VIFElementClass voltvifdecode = VIFSrcPdo.GetVifElement(USB_PD_Module_C2_Enums.SrcPdoVoltage) ?? new VIFElementClass(0, 0);           // V
                VIFElementClass maxvifdecode = VIFSrcPdo.GetVifElement(USB_PD_Module_C2_Enums.SrcPdoMaxVoltage) ?? new VIFElementClass(0, 0);           // V
                VIFElementClass minvifdecode = VIFSrcPdo.GetVifElement(USB_PD_Module_C2_Enums.SrcPdoMinVoltage) ?? new VIFElementClass(0, 0);           // V
                VIFElementClass currvifdecode = VIFSrcPdo.GetVifElement(USB_PD_Module_C2_Enums.SrcPdoMaxCurrent) ?? new VIFElementClass(0, 0);           // A

                // Only the battery branch reads this power element, and it uses SpecVal rather
                // than DecodedVal.
                VIFElementClass vifPower = VIFSrcPdo.GetVifElement(USB_PD_Module_C2_Enums.SrcPdoPDP) ?? new VIFElementClass(0, 0);           // W

                // Check for Supply Type First
                if (powersupplytype == PowerSupplyType.FixedSupply)
                {
                    // A fixed supply is described by one voltage and its maximum current, so the
                    // min and max voltage elements are ignored here.
                    objPowerProfile = new PowerProfileModel(powersupplytype.Value, voltvifdecode.DecodedVal, currvifdecode.DecodedVal);
                }
                else if (powersupplytype == PowerSupplyType.VariableSupply)
                {
                    // The programmable type selects the variable or the battery model; both carry
                    // the min/max voltage range plus a current.
                    if (programmabletype == ProgrammablePowerSupplyType.VariableSupply)  // Programmable Type
                        objPowerProfile = new PowerProfileModel(powersupplytype.Value,programmabletype.Value, minvifdecode.DecodedVal, maxvifdecode.DecodedVal, currvifdecode.DecodedVal);
                    else if (programmabletype == ProgrammablePowerSupplyType.BatterySupply)  // Programmable Type
                    {
                        // Convert PDP to current according to PD specification
                        double caculatedcurrent = vifPower.SpecVal / maxvifdecode.DecodedVal;
                        // Battery PDOs carry power rather than current, so current is power
                        // divided by the maximum voltage: a power of 60 with a 20 V maximum gives
                        // 3 A. A zero maximum voltage makes the double division yield infinity or
                        // NaN instead of throwing.
                        objPowerProfile = new PowerProfileModel(powersupplytype.Value,programmabletype.Value, minvifdecode.DecodedVal, maxvifdecode.DecodedVal, caculatedcurrent);
                    }
                }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorTrace, MethodBase.GetCurrentMethod().Name + ex); }
            return objPowerProfile;
        }

        /// <summary>
        /// Compares the PDO counts of two rule models. For each mismatch it appends a message to
        /// testErrorDesc and marks objTestResult as failed. Checks do not stop at the first
        /// failure, so one call can report several.
        /// </summary>
        public void ValidatePowerProfileCount(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, ref string testErrorDesc, PDTestResult objTestResult, uint PDMsgSpecRev, double PDP)
        {
            try
            {

                // At or below 15 W the additional fixed PDO is optional. With FixedPdoCnt 1 and
                // AdditionalFixedPdoCnt 1, obtaining 1 or 2 passes and obtaining 3 fails.
                // Obtaining fewer than expected is not flagged in this branch.
                if (PDP <= 15)
                {
                    if (expPwrRule.FixedPdoCnt + expPwrRule.AdditionalFixedPdoCnt < obtPwrRule.FixedPdoCnt)
                    {
                        testErrorDesc += string.Format("{0} failed to send Fixed PDO's based on PDP. Obatined Fixed PDO's count: {1}, Exp:{2} \n",
                            OriginType.Module.DeclaredName(), obtPwrRule.FixedPdoCnt, expPwrRule.FixedPdoCnt + expPwrRule.AdditionalFixedPdoCnt);
                        objTestResult.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // Above 15 W the fixed counts must be equal, so both extra and missing fixed
                    // PDOs fail.
                    if (expPwrRule.FixedPdoCnt != obtPwrRule.FixedPdoCnt)
                    {
                        testErrorDesc += string.Format("{0} failed to send Fixed PDO's based on PDP. Obtained Fixed PDO's count: {1}, Exp:{2} \n",
                            OriginType.Module.DeclaredName(), obtPwrRule.FixedPdoCnt, expPwrRule.FixedPdoCnt);
                        objTestResult.UpdateTestResult(TestResult.Fail);
                    }

                }

                // Only a shortfall fails here; more augmented PDOs than expected are accepted.
                if (expPwrRule.AugPdoCnt > obtPwrRule.AugPdoCnt)
                {
                    testErrorDesc += string.Format("{0} failed to send {1} based on PDP. Obtained: {2}, Expected: {3}",
                        OriginType.Module.DeclaredName(), ProgrammablePowerSupplyType.SPRProgrammableSupply.DeclaredName(), obtPwrRule.AugPdoCnt, expPwrRule.AugPdoCnt);
                    objTestResult.UpdateTestResult(TestResult.Fail);
                }

                // The SPR AVS count is compared only when the specification revision value is 2.
                if (PDMsgSpecRev == 2)
                {
                    if (expPwrRule.SPR_AVSPdoCnt > obtPwrRule.SPR_AVSPdoCnt)
                    {
                        // Unlike the augmented-count message, this one carries no counts and no
                        // trailing newline, so it runs straight into any following message.
                        testErrorDesc += string.Format("{0} failed to send {1} based on PDP", OriginType.Module.DeclaredName(), ProgrammablePowerSupplyType.SPRProgrammableSupply.DeclaredName());
                        objTestResult.UpdateTestResult(TestResult.Fail);
                    }
                }

                // Checked for every revision, unlike the SPR AVS count above.
                if (expPwrRule.AVSPdoCnt > obtPwrRule.AVSPdoCnt)
                {
                    testErrorDesc += string.Format("{0} failed to send EPR Proprammable PDO's based on PDP", OriginType.Module.DeclaredName());
                    objTestResult.UpdateTestResult(TestResult.Fail);
                }

            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorTrace, MethodBase.GetCurrentMethod().Name + ex); }
        }


        /// <summary>
        /// Runs the SPR checks on one PDO list. Two empty rule models go to UpdateObtainedPowerRule
        /// with isEPR false and the caller's revision, and then the counts are compared. Failure
        /// text from both steps collects in one local string that is written to testobj at the end.
        /// </summary>
        public void SPRPowerRules(PDTestResult testobj, List<PsTestSelection> SupplyPDOlst, double PDP, bool isCableEmarked, uint pdMsgSpecRev = 0)
        {
            try
            {
                string testErrorDesc = "";
                // Stays NA unless UpdateObtainedPowerRule changes it through the ref parameter; an
                // NA result is reported as Pass below.
                TestResult testResult = TestResult.NA;

                PowerRuleDataModel objObtainedPwrRule = new PowerRuleDataModel();
                PowerRuleDataModel objExpectedPwrRule = new PowerRuleDataModel();

                UpdateObtainedPowerRule(objObtainedPwrRule, objExpectedPwrRule, SupplyPDOlst, PDP, isCableEmarked, ref testErrorDesc, ref testResult, false, pdMsgSpecRev);

                // ValidatePowerProfileCount marks failures directly on testobj rather than through
                // the local testResult, but appends its text to the same local description.
                ValidatePowerProfileCount(objObtainedPwrRule, objExpectedPwrRule, ref testErrorDesc, testobj, pdMsgSpecRev, PDP);

                if (testResult == TestResult.NA)
                {
                    testResult = TestResult.Pass;
                }

                // The description is written once, before the result, after every check has
                // appended to it.
                testobj.UpdateTestDesc(testErrorDesc);
                testobj.UpdateTestResult(testResult);
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorTrace, MethodBase.GetCurrentMethod().Name + ex); }
        }

        /// <summary>
        /// Same sequence as SPRPowerRules, except that UpdateObtainedPowerRule receives isEPR true
        /// and revision 0. ValidatePowerProfileCount still receives pdMsgSpecRev, so its SPR AVS
        /// check follows the real revision.
        /// </summary>
        public void EPRPowerRules(PDTestResult testobj, List<PsTestSelection> SupplyPDOlst, double pdpSrc, bool isCableEmarked, uint pdMsgSpecRev)
        {
            try
            {
                string testErrorDesc = "";
                TestResult testResult = TestResult.NA;

                PowerRuleDataModel objObtainedPwrRule = new PowerRuleDataModel();
                PowerRuleDataModel objExpectedPwrRule = new PowerRuleDataModel();

                UpdateObtainedPowerRule(objObtainedPwrRule, objExpectedPwrRule, SupplyPDOlst, pdpSrc, isCableEmarked, ref testErrorDesc, ref testResult, true, 0);

                ValidatePowerProfileCount(objObtainedPwrRule, objExpectedPwrRule, ref testErrorDesc, testobj, pdMsgSpecRev, pdpSrc);

                if (testResult == TestResult.NA)
                    testResult = TestResult.Pass;

                testobj.UpdateTestDesc(testErrorDesc);
                testobj.UpdateTestResult(testResult);
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorTrace, MethodBase.GetCurrentMethod().Name + ex); }
        }


        /// <summary>
        /// Validates the PDOs in srccap only when the VIF maximum supply power is available.
        /// Extended Source Capabilities use the whole PDO list with the SPR rules. Other messages
        /// are split by voltage, and isEPR picks which list and which rule set are used.
        /// </summary>
        public void SPRandEPRPowerRules(PDTestResult testobj, PDMessage srccap, bool isCableEmarked, ComplianceTestEnum TestCase=ComplianceTestEnum.ValidateSPRFixedSrcPDO, bool isEPR = true)
        {
            try
            {
                VIFElementClass vifPDP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SupplyMaxPower);

                // When the VIF value is unavailable nothing below runs and no result is written by
                // this method.
                bool isdataavailable = ModuleHelper.TryGetVIFElementStatus_New(vifPDP, testobj, USB_PD_Module_C2_Enums.SupplyMaxPower,true);
                // The specification revision read from the message header is passed to the rule
                // methods and decides whether the SPR AVS count is compared.
                PDOElement objPDODetails = UsbPDHelper.GetHeaderDetails(srccap.Header,srccap.sopType,srccap.msgType).GetPDOElement(PDOEnum.SpecificationRevision);
                if (srccap.msgPwrRole == Port_Power_Role.Source)
                {
                    // For a source message, any PDO whose cable current capability field is 1 sets
                    // isCableEmarked to true. The parameter is passed by value, so the change
                    // reaches only the calls made below.
                    PDOData pd = srccap.PdoList.Find(x => x.GetPDOElement(PDOEnum.Cablecurrentcapability).ParamValue == 1);
                    if(pd!= null)
                    {
                        isCableEmarked = true;
                    }

                }


                if (isdataavailable)
                {
                    // Starts as the VIF value. It is replaced by the calculated PDP for extended
                    // capabilities and for the EPR path, but the SPR path uses it unchanged.
                    double maxPDPwr = vifPDP.DecodedVal;
                    List<PsTestSelection> totalPowerPorfiles = ModuleHelper.GetAllPowerProfileWithoutDummyPDO(srccap);

                    if (srccap.msgType == MsgType.Extended_Source_Capabilities)
                        {
                        // Extended capabilities use the PDP derived from the fixed PDOs instead of
                        // the VIF figure.
                        maxPDPwr = GetcalculatedPDP(totalPowerPorfiles, maxPDPwr); // Get the actual obtained Power Profile
                        SPRPowerRules(testobj, totalPowerPorfiles, maxPDPwr, isCableEmarked, objPDODetails.ParamValue);
                        }
                    else
                        {
                        // Both lists are built on every call, but each path below uses only one of
                        // them.
                        List<PsTestSelection> lsteprpdo = new List<PsTestSelection>();
                        List<PsTestSelection> lstsprpdo = new List<PsTestSelection>();

                        for (int index = 0; index < totalPowerPorfiles.Count; index++)
                        {
                            // A PDO at exactly 22 V falls into neither list. For example, PDOs at
                            // 5, 9, 20 and 28 V give three SPR entries and one EPR entry.
                            if (totalPowerPorfiles[index].Voltage < 22)
                                lstsprpdo.Add(totalPowerPorfiles[index]);
                            else if (totalPowerPorfiles[index].Voltage > 22)
                                lsteprpdo.Add(totalPowerPorfiles[index]);
                        }
                        if (!isEPR)
                            {
                            SPRPowerRules(testobj, lstsprpdo, maxPDPwr, isCableEmarked, objPDODetails.ParamValue);
                            }
                            else
                            {

                            // The PDP is calculated from all PDOs, SPR and EPR alike, while only
                            // the EPR list is checked against it.
                            maxPDPwr = GetcalculatedPDP(totalPowerPorfiles, maxPDPwr);

                            EPRPowerRules(testobj, lsteprpdo, maxPDPwr, isCableEmarked, objPDODetails.ParamValue);
                            }
                       }
                }

            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorTrace, MethodBase.GetCurrentMethod().Name + ex); }
        }

        /// <summary>
        /// Sets the expected flags and PDO counts for a PDP by walking thresholds at 15, 27, 45,
        /// 60, 100, 140, 180 and 240 W. Exact threshold values have their own branches compared
        /// with == on doubles, so 45.0 hits the 45 W branch while 44.999 falls into the 27–45
        /// range. Flags are only ever set to true, so reusing a model keeps earlier flags. Above
        /// 240 W no band matches and only the trailing adjustments apply.
        /// </summary>
        public void UpdateExpectedPowerRuleProfile(PowerRuleDataModel expPwrRule, double uutPDP, bool isPPSPDO = false, bool IsEPR = false)
        {
            try
            {
                double THRESHOLD_PDPLee = 15;
                double THRESHOLD_PDPwr = 27;
                double THRESHOLD_PDPmeq = 45;
                double THRESHOLD_PDP = 60;
                double THRESHOLD_PDPhigh = 100;
                double THRESHOLD_PDPhigh_option2 = 140;
                double THRESHOLD_PDPhigh_option3 = 180;
                double THRESHOLD_PDPhigh_option4 = 240;

                // Below 15 W, one 5 V fixed PDO is expected plus one optional additional fixed
                // PDO, which ValidatePowerProfileCount treats as an upper bound.
                if (uutPDP < THRESHOLD_PDPLee)
                {
                    expPwrRule.Is5V_Lessthan3AFound = true;
                    expPwrRule.FixedPdoCnt = 1;
                    // 9.15.2 USBPD3.0 Source - Normal function - Sources with PDP < 15 W
                     expPwrRule.Is9V_Lessthan3AFound = true;
                    expPwrRule.AdditionalFixedPdoCnt = 1;
                }
                else if(uutPDP ==THRESHOLD_PDPLee)
                {
                     expPwrRule.Is5V_3AFound = true;
                    expPwrRule.FixedPdoCnt = 1;
                    expPwrRule.Is9V_Lessthan3AFound = true;
                    expPwrRule.AdditionalFixedPdoCnt = 1;
                }
                //15W < FixedSupply < 27W
                else if (uutPDP > THRESHOLD_PDPLee && uutPDP < THRESHOLD_PDPwr)
                {
                    expPwrRule.Is5V_3AFound = true;
                    expPwrRule.Is9V_Lessthan3AFound = true;
                    expPwrRule.Is9V_Prog_Lessthan3AFound = true;     // 9.15.3.1, 9.15.3.2 USBPD3.0 Source Normal function - Sources with PDP ≥ 15 W and PDP < 27W 
                    expPwrRule.FixedPdoCnt = 2;
                    expPwrRule.AugPdoCnt = 1;
                }
                else if(uutPDP == THRESHOLD_PDPwr)
                {
                     expPwrRule.Is5V_3AFound = true;
                    expPwrRule.Is9V_3AFound = true;
                    expPwrRule.Is9V_Prog_3AFound = true;
                    expPwrRule.FixedPdoCnt = 2;
                    expPwrRule.AugPdoCnt = 1;
                }

                //27W < FixedSupply < 45W
                else if (uutPDP > THRESHOLD_PDPwr && uutPDP < THRESHOLD_PDPmeq)
                {
                    expPwrRule.Is5V_3AFound = true;
                    expPwrRule.Is9V_3AFound = true;
                    expPwrRule.Is15V_Lessthan3AFound = true;
                    expPwrRule.Is9V_Prog_3AFound = true;
                    expPwrRule.Is15V_Prog_Lessthan3AFound = true;
                expPwrRule.Is15V_AVSFound = true;
                    expPwrRule.FixedPdoCnt = 3;
                    expPwrRule.AugPdoCnt = 2;
                }
                else if (uutPDP == THRESHOLD_PDPmeq)
                {
                    // Exactly 45 W expects 15 V at 3 A and one augmented PDO rather than two.
                    expPwrRule.Is5V_3AFound = true;
                    expPwrRule.Is9V_3AFound = true;
                    expPwrRule.Is15V_3AFound = true;
                    expPwrRule.Is15V_Prog_3AFound = true;
                expPwrRule.Is15V_AVSFound = true;
                    expPwrRule.FixedPdoCnt = 3;
                    expPwrRule.AugPdoCnt = 1;
                }

                //45W < FixedSupply < 60W
                else if (uutPDP > THRESHOLD_PDPmeq && uutPDP < THRESHOLD_PDP)
                {
                    expPwrRule.Is5V_3AFound = true;
                    expPwrRule.Is9V_3AFound = true;
                    expPwrRule.Is15V_3AFound = true;
                    expPwrRule.Is20V_Lessthan3AFound = true;
                    expPwrRule.Is15V_Prog_3AFound = true;
                    expPwrRule.Is20V_Prog_Lessthan3AFound = true;
                expPwrRule.Is15V_AVSFound = true;
                expPwrRule.Is20V_AVSFound = true;
                expPwrRule.FixedPdoCnt = 4;
                expPwrRule.AugPdoCnt = 2;
            }

            else if (uutPDP == THRESHOLD_PDP)
            {
                expPwrRule.Is5V_3AFound = true;
                expPwrRule.Is9V_3AFound = true;
                expPwrRule.Is15V_3AFound = true;
                expPwrRule.Is20V_3AFound = true;
                expPwrRule.Is20V_Prog_3AFound = true;
                expPwrRule.Is15V_AVSFound = true;
                    expPwrRule.Is20V_AVSFound = true;
                    expPwrRule.FixedPdoCnt = 4;
                expPwrRule.AugPdoCnt = 1;
            }

            else if (uutPDP > THRESHOLD_PDP && uutPDP < THRESHOLD_PDPhigh)
            {
                // Between 60 and 100 W the expectations match the exact 60 W case.
                expPwrRule.Is5V_3AFound = true;
                expPwrRule.Is9V_3AFound = true;
                expPwrRule.Is15V_3AFound = true;
                expPwrRule.Is20V_3AFound = true;
                expPwrRule.Is20V_Prog_3AFound = true;
                expPwrRule.Is15V_AVSFound = true;
                    expPwrRule.Is20V_AVSFound = true;

                    expPwrRule.FixedPdoCnt = 4;
                expPwrRule.AugPdoCnt = 1;
            }

            else if (uutPDP == THRESHOLD_PDPhigh)
            {
                expPwrRule.Is5V_3AFound = true;
                expPwrRule.Is9V_3AFound = true;
                expPwrRule.Is15V_3AFound = true;
                expPwrRule.Is20V_3AFound = true;
                expPwrRule.Is20V_Prog_5AFound = true;
                expPwrRule.Is15V_AVSFound = true;
                    expPwrRule.Is20V_AVSFound = true;
                    expPwrRule.FixedPdoCnt = 4;
                expPwrRule.AugPdoCnt = 1;
            }
            else if (uutPDP > THRESHOLD_PDPhigh && uutPDP <= THRESHOLD_PDPhigh_option2)
            {
                // From 100 W up each range includes its upper bound, and AugPdoCnt is not set.
                // With IsEPR the fixed count covers only the EPR voltages (28 V here) plus one AVS
                // PDO; otherwise four SPR fixed PDOs are expected.
                expPwrRule.Is5V_3AFound = true;
                expPwrRule.Is9V_3AFound = true;
                expPwrRule.Is15V_3AFound = true;
                expPwrRule.Is20V_3AFound = true;
                expPwrRule.Is20V_Prog_5AFound = true;
                expPwrRule.Is15V_AVSFound = true;
                expPwrRule.Is20V_AVSFound = true;
                if (IsEPR)
                {
                    expPwrRule.Is28V_5AFound = true;
                    expPwrRule.Is15V_28V_AVS_5AFound = true;
                    expPwrRule.FixedPdoCnt = 1;
                    expPwrRule.AVSPdoCnt = 1;
                }
                else
                {
                    expPwrRule.FixedPdoCnt = 4;
                }
            }

            else if (uutPDP > THRESHOLD_PDPhigh_option2 && uutPDP <= THRESHOLD_PDPhigh_option3)
            {
                // Each higher EPR band adds one fixed voltage: 28 and 36 V here, then 28, 36 and
                // 48 V in the next band.
                expPwrRule.Is5V_3AFound = true;
                expPwrRule.Is9V_3AFound = true;
                expPwrRule.Is15V_3AFound = true;
                expPwrRule.Is20V_3AFound = true;
                expPwrRule.Is20V_Prog_5AFound = true;
                expPwrRule.Is15V_AVSFound = true;
                expPwrRule.Is20V_AVSFound = true;
                if (IsEPR)
                {
                    expPwrRule.Is28V_5AFound = true;
                    expPwrRule.Is36V_5AFound = true;
                    expPwrRule.Is15V_36V_AVS_5AFound = true;
                    expPwrRule.FixedPdoCnt = 2;
                    expPwrRule.AVSPdoCnt = 1;
                }
                else
                {
                    expPwrRule.FixedPdoCnt = 4;
                }
            }

            else if (uutPDP > THRESHOLD_PDPhigh_option3 && uutPDP <= THRESHOLD_PDPhigh_option4)
            {
                expPwrRule.Is5V_3AFound = true;
                expPwrRule.Is9V_3AFound = true;
                expPwrRule.Is15V_3AFound = true;
                expPwrRule.Is20V_3AFound = true;
                expPwrRule.Is20V_Prog_5AFound = true;
                expPwrRule.Is15V_AVSFound = true;
                expPwrRule.Is20V_AVSFound = true;
                if (IsEPR)
                {
                    expPwrRule.Is28V_5AFound = true;
                    expPwrRule.Is36V_5AFound = true;
                    expPwrRule.Is48V_5AFound = true;
                    expPwrRule.Is15V_48V_AVS_5AFound = true;
                    expPwrRule.FixedPdoCnt = 3;
                    expPwrRule.AVSPdoCnt = 1;
                }
                else
                {
                    expPwrRule.FixedPdoCnt = 4;
                }
            }
           

            if (!isPPSPDO)
            {
                // Without PPS PDOs, the augmented and AVS counts are zeroed after the band logic,
                // whatever band set them.
                expPwrRule.AugPdoCnt = 0;
                expPwrRule.AVSPdoCnt = 0;
            }

            //Update for Rev2.0
            if (uutPDP > THRESHOLD_PDPwr)
            {
                // Above 27 W an SPR check expects one SPR AVS PDO. This is set after the PPS
                // reset, so it stays even when isPPSPDO is false; for example, 45 W with no EPR
                // and no PPS gives fixed 3, augmented 0 and SPR AVS 1.
                if (!IsEPR)
                    expPwrRule.SPR_AVSPdoCnt = 1;
            }

            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorTrace, MethodBase.GetCurrentMethod().Name + ex); }
        }

        /// <summary>
        /// Returns the largest voltage × current product among fixed-supply PDOs: 5 V 3 A, 9 V 3 A
        /// and 20 V 2.25 A give 45, and an empty or non-fixed list gives 0. The VIF figure is
        /// capped and compared against that result, and when they match in emulator mode the result
        /// is set to that equal value, so the fixed-PDO maximum is what is returned.
        /// </summary>
        public double GetcalculatedPDP(List<PsTestSelection> lstobtPDO, double vifPDPower)
        {
            double maxPower = 0;

            try
            {

                foreach (PsTestSelection lst in lstobtPDO)
                {
                    if (lst.supplytype == PowerSupplyType.FixedSupply)
                    {
                        double dpPower = lst.Voltage * lst.Current;
                        maxPower = Math.Max(maxPower, dpPower);
                    }
                }
                // VIF PDP values above 105 are reduced to 105 before the comparison below.
                double maxPowerVal = 105;
                if (vifPDPower > maxPowerVal)
                {
                    vifPDPower = maxPowerVal;
                }

                Status? vifalwaysenable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SystemModuleEmulatorMode);
                if (vifalwaysenable == Status.Enable && maxPower == vifPDPower)
                {
                    maxPower = vifPDPower;
                }

            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorTrace, MethodBase.GetCurrentMethod().Name + ex); }
            // If an exception is caught mid-loop, the largest product found so far is returned.
            return maxPower;
        }

        /// <summary>
        /// To get PPS Fixed Supply Nominal Voltage
        /// </summary>
        /// <param name="MaxVlt">Maximum Voltage</param>
        /// <returns></returns>
        public double GetPPSFixedNominalVoltage(double MaxVlt)
        {
            try
            {
                // Maps a PPS maximum voltage to its fixed nominal voltage: 11 gives 9, 16 gives 15
                // and 21 gives 20. Any other value is returned unchanged, because matching uses
                // exact equality on doubles.
                if (MaxVlt == 11)
                {
                    MaxVlt = 9;
                }
                else if (MaxVlt == 16)
                {
                    MaxVlt = 15;
                }
                else if (MaxVlt == 21)
                {
                    MaxVlt = 20;
                }
            }
            catch (Exception ex)
            { LogExceptionIntoDebugLogger(ex); }
            return MaxVlt;
        }

        #endregion
    }
}
