/*
 * Checks advertised USB PD power objects against an expected power rule and records which expected
 * objects were matched. Each validator takes an expected and an obtained PowerRuleDataModel. For
 * every PDO flag that the expected model sets and the obtained model has not yet set, it compares
 * the advertised voltage exactly against a nominal value and checks the advertised current against
 * inclusive lower and upper bounds. On a mismatch it appends a message to strError and sets result
 * to Fail; on a match it sets the obtained flag. Flags that are already set are skipped, so a
 * caller that reuses one obtained model across calls (one call per advertised object) builds up
 * its matches. UpdateObtainedEPRPowerRule derives the bounds from the expected current, logs them,
 * and dispatches on voltage to a 28, 36 or 48 V fixed check, or to the matching AVS check when a
 * minimum voltage is given.
 */
using System;
using AppFrameWork;
using System.Reflection;
using SelvaDex;
using USB_PDModule.USBPD_Rev2.Model;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        #region 15V AND 15VPROG PDO Voltage Current Values
        /// <summary>
        /// Handles the 15 V programmable cases. For each case the expected rule asks for and the
        /// obtained rule has not yet matched, it requires progMinVlt to be exactly 5. It also
        /// requires voltage to equal volt_15VProg and advCurr to lie within dRndDwnVal_50mA to
        /// dRndUpVal_50mA, both ends included.
        /// </summary>
        private static void Validate15V_Prog(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, ref string strError, ref TestResult result, double progMinVlt, double volt_15VProg, double voltage, double advCurr, double dRndUpVal_50mA, double dRndDwnVal_50mA)
        {
            try
            {
                //Handling 15V less than 3A Prog PDO
                if (expPwrRule.Is15V_Prog_Lessthan3AFound)
                {
                    // Once the obtained flag is set, later calls skip this case, so a different
                    // PDO seen afterwards cannot add a failure for it. Until then, every call that
                    // reaches here is judged against this case, whatever PDO it carries.
                    if (!obtPwrRule.Is15V_Prog_Lessthan3AFound)
                    {
                        // The minimum-voltage message is added on its own and does not stop the
                        // voltage and current check below. A single call can therefore append two
                        // messages for the same case. The comparison is exact: 5.0 passes and 4.99
                        // fails.
                        if (progMinVlt != 5)
                        {
                            strError += string.Format("Power Rules: {0} failed to set Min voltage to 5V for 15V Prog PDO.\n", OriginType.Host.DeclaredName());
                            result = TestResult.Fail;
                        }
                        // Voltage must equal volt_15VProg exactly as a double, and both current
                        // bounds are inclusive. Example: with bounds 2.9 and 3.1 at 15 V, advCurr
                        // 3.0 passes and advCurr 3.15 fails.
                        if (!(voltage == volt_15VProg && advCurr >= dRndDwnVal_50mA && advCurr <= dRndUpVal_50mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 15V Prog PDO.\n", OriginType.Host.DeclaredName());
                            result = TestResult.Fail;
                        }
                        else
                        {
                            // The flag depends only on the voltage and current condition. It is
                            // set even when the minimum-voltage check above has just failed, and
                            // result stays Fail in that case because nothing here resets it.
                            obtPwrRule.Is15V_Prog_Lessthan3AFound = true;
                        }
                    }
                }
                //Handling 15V 3A Prog PDO
                if (expPwrRule.Is15V_Prog_3AFound)
                {
                    // This case is tested independently of the one above, using the same voltage,
                    // current and bounds. If the expected rule sets both flags, one matching call
                    // sets both obtained flags, and one mismatching call appends two messages.
                    if (!obtPwrRule.Is15V_Prog_3AFound)
                    {
                        if (progMinVlt != 5)
                        {
                            strError += string.Format("Power Rules: {0} failed to set Min voltage to 5V for 15V Prog PDO.\n", OriginType.Host.DeclaredName());
                            result = TestResult.Fail;
                        }
                        if (!(voltage == volt_15VProg && advCurr >= dRndDwnVal_50mA && advCurr <= dRndUpVal_50mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 15V Prog PDO.\n", OriginType.Host.DeclaredName());
                            result = TestResult.Fail;
                        }
                        else
                        {
                            obtPwrRule.Is15V_Prog_3AFound = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, such as one raised by a null model, is only logged. The method
                // name is joined directly to the exception text. strError and result keep whatever
                // was written to them before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString(), DebLogIdentifier.Both);
            }
        }
        #endregion
        #region 20V AND 20VPROG PDO Voltage Current Values
        /// <summary>
        /// Follows the same scheme as Validate15V_Prog for three 20 V programmable cases. All three
        /// are compared against volt_20VProg with the same current bounds and the same
        /// minimum-voltage requirement of 5. They differ only in which expected and obtained flags
        /// they read and set.
        /// </summary>
        private static void Validate20V_Prog(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, ref string strError, ref TestResult result, double progMinVlt, double volt_20VProg, double voltage, double advCurr, double dRndUpVal_50mA, double dRndDwnVal_50mA)
        {
            try
            {
                //Handling 20V less than 3A Prog PDO
                if (expPwrRule.Is20V_Prog_Lessthan3AFound)
                {
                    if (!obtPwrRule.Is20V_Prog_Lessthan3AFound)
                    {
                        if (progMinVlt != 5)
                        {
                            strError += string.Format("Power Rules: {0} failed to set Min voltage to 5V for 20V Prog PDO.\n", OriginType.Host.DeclaredName());
                            result = TestResult.Fail;
                        }
                        // Only voltage and current decide whether the flag below is set. The
                        // minimum-voltage check above can add a message and set Fail, but it
                        // cannot keep the flag clear.
                        if (!(voltage == volt_20VProg && advCurr >= dRndDwnVal_50mA && advCurr <= dRndUpVal_50mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 20V prog PDO.\n", OriginType.Host.DeclaredName());
                            result = TestResult.Fail;
                        }
                        else
                        {
                            obtPwrRule.Is20V_Prog_Lessthan3AFound = true;
                        }
                    }
                }
                //Handling 20V 3A Prog PDO
                if (expPwrRule.Is20V_Prog_3AFound)
                {
                    if (!obtPwrRule.Is20V_Prog_3AFound)
                    {
                        if (progMinVlt != 5)
                        {
                            strError += string.Format("Power Rules: {0} failed to set Min voltage to 5V for 20V Prog PDO.\n", OriginType.Host.DeclaredName());
                            result = TestResult.Fail;
                        }
                        if (!(voltage == volt_20VProg && advCurr >= dRndDwnVal_50mA && advCurr <= dRndUpVal_50mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 20V PDO.\n", OriginType.Host.DeclaredName());
                            result = TestResult.Fail;
                        }
                        else
                        {
                            obtPwrRule.Is20V_Prog_3AFound = true;
                        }
                    }
                }
                //Handling 20V 5A Prog PDO
                if (expPwrRule.Is20V_Prog_5AFound)
                {
                    // The third case reuses the identical bounds. One advertised current can
                    // therefore satisfy all three 20 V programmable cases in a single call when
                    // the expected rule sets all three flags.
                    if (!obtPwrRule.Is20V_Prog_5AFound)
                    {
                        if (progMinVlt != 5)
                        {
                            strError += string.Format("Power Rules: {0} failed to set Min voltage to 5V for 20V Prog PDO.\n", OriginType.Host.DeclaredName());
                            result = TestResult.Fail;
                        }
                        if (!(voltage == volt_20VProg && advCurr >= dRndDwnVal_50mA && advCurr <= dRndUpVal_50mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 20V PDO.\n", OriginType.Host.DeclaredName());
                            result = TestResult.Fail;
                        }
                        else
                        {
                            obtPwrRule.Is20V_Prog_5AFound = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString(), DebLogIdentifier.Both);
            }
        }
        #endregion
        #region 20V PDO Voltage Current Values
        /// <summary>
        /// Checks fixed 20 V PDOs with the match-or-fail scheme and no minimum-voltage requirement.
        /// Voltage must equal volt_20V exactly and advCurr must lie within the inclusive bounds.
        /// </summary>
        private static void Validate20VFixedPDO(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, ref string strError, ref TestResult result, double volt_20V, double voltage, double advCurr, double dRndUpVal_10mA, double dRndDwnVal_10mA)
        {
            try
            {
                // The under-3A case and the 3A case below test the same condition. Whichever of
                // them the expected rule asks for is matched or failed by the same call.
                if (expPwrRule.Is20V_Lessthan3AFound)
                {
                    if (!obtPwrRule.Is20V_Lessthan3AFound)
                    {
                        // A failure does not set the flag. A later call carrying a matching PDO
                        // can still set it, but the earlier message and the Fail result remain.
                        if (!(voltage == volt_20V && advCurr >= dRndDwnVal_10mA && advCurr <= dRndUpVal_10mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 20V {1} PDO (PDP/20.0).\n", OriginType.Host.DeclaredName(), PowerSupplyType.Fixed.DeclaredName());
                            result = TestResult.Fail;
                        }
                        else
                        {
                            obtPwrRule.Is20V_Lessthan3AFound = true;
                        }
                    }
                }

                // This case is evaluated even when the case above has just failed or matched in
                // the same call; the two outcomes are recorded separately.
                if (expPwrRule.Is20V_3AFound)
                {
                    if (!obtPwrRule.Is20V_3AFound)
                    {
                        if (!(voltage == volt_20V && advCurr >= dRndDwnVal_10mA && advCurr <= dRndUpVal_10mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 20V {1} PDO.\n", OriginType.Host.DeclaredName(), PowerSupplyType.Fixed.DeclaredName());
                            result = TestResult.Fail;
                        }
                        else
                        {
                            obtPwrRule.Is20V_3AFound = true;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString(), DebLogIdentifier.Both);
            }
        }
        #endregion
        #region 15V PDO Voltage Current Values
        /// <summary>
        /// Checks fixed 15 V PDOs with the same structure as Validate20VFixedPDO, using volt_15V as
        /// the required voltage and the same shared condition for both cases.
        /// </summary>
        private static void Validate15VFixedPDO(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, ref string strError, ref TestResult result, double volt_15V, double voltage, double advCurr, double dRndUpVal_10mA, double dRndDwnVal_10mA)
        {
            try
            {
                if (expPwrRule.Is15V_Lessthan3AFound)
                {
                    if (!obtPwrRule.Is15V_Lessthan3AFound)
                    {
                        // Example: if voltage is 20 and volt_15V is 15, this condition fails, and
                        // a 15 V failure is appended as long as the 15 V flag is expected and
                        // still clear.
                        if (!(voltage == volt_15V && advCurr >= dRndDwnVal_10mA && advCurr <= dRndUpVal_10mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 15V {1} PDO (PDP/15.0).\n", OriginType.Host.DeclaredName(), PowerSupplyType.Fixed.DeclaredName());
                            result = TestResult.Fail;
                        }
                        else
                        {
                            obtPwrRule.Is15V_Lessthan3AFound = true;
                        }
                    }
                }

                // As in the 20 V check, the 3A case uses exactly the same test as the under-3A
                // case above.
                if (expPwrRule.Is15V_3AFound)
                {
                    if (!obtPwrRule.Is15V_3AFound)
                    {
                        if (!(voltage == volt_15V && advCurr >= dRndDwnVal_10mA && advCurr <= dRndUpVal_10mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 15V {1} PDO.\n", OriginType.Host.DeclaredName(), PowerSupplyType.Fixed.DeclaredName());
                            result = TestResult.Fail;
                        }
                        else
                        {
                            obtPwrRule.Is15V_3AFound = true;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString(), DebLogIdentifier.Both);
            }
        }
        #endregion
        #region AVS APDO Voltage Current Values
        /// <summary>
        /// Checks the 15–28 V AVS range. It requires minVltg to equal volt_15V, voltage (the
        /// maximum) to equal volt_28V, and advCurr to lie within the inclusive bounds. It reads and
        /// sets only the Is15V_28V_AVS_5AFound flags.
        /// </summary>
        private static void Validate15V_28V_AVSAPDO(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, ref string strError, ref TestResult result, double volt_15V, double volt_28V, double minVltg, double voltage, double advCurr, double dRndUpVal_50mA, double dRndDwnVal_50mA)
        {
            try
            {
                if (expPwrRule.Is15V_28V_AVS_5AFound)
                {
                    if (!obtPwrRule.Is15V_28V_AVS_5AFound)
                    {
                        // UpdateObtainedEPRPowerRule calls this only when voltage is 28, so on
                        // that path the maximum-voltage comparison holds and the result depends on
                        // minVltg and the current. Example: minVltg 15, voltage 28, advCurr 5.0
                        // with bounds 4.9 to 5.1 passes; minVltg 15.5 fails.
                        if (!(minVltg == volt_15V && voltage == volt_28V && advCurr >= dRndDwnVal_50mA && advCurr <= dRndUpVal_50mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 15-28V AVS APDO.\n", OriginType.Host.DeclaredName());
                            result = TestResult.Fail;

                        }
                        else
                        {
                            obtPwrRule.Is15V_28V_AVS_5AFound = true;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString(), DebLogIdentifier.Both);
            }
        }

        /// <summary>
        /// Checks the 15–36 V AVS range the same way. The dispatcher reaches it when minVltg is
        /// positive and voltage is exactly 36.
        /// </summary>
        private static void Validate15V_36V_AVSAPDO(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, ref string strError, ref TestResult result, double volt_15V, double volt_36V, double minVltg, double voltage, double advCurr, double dRndUpVal_50mA, double dRndDwnVal_50mA)
        {
            try
            {
                if (expPwrRule.Is15V_36V_AVS_5AFound)
                {
                    if (!obtPwrRule.Is15V_36V_AVS_5AFound)
                    {
                        // minVltg must be exactly 15 as a double. Any other positive minimum with
                        // a 36 V maximum appends this message and leaves the flag clear.
                        if (!(minVltg == volt_15V && voltage == volt_36V && advCurr >= dRndDwnVal_50mA && advCurr <= dRndUpVal_50mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 15V-36V AVS APDO.\n", OriginType.Host.DeclaredName());
                            result = TestResult.Fail;

                        }
                        else
                        {
                            obtPwrRule.Is15V_36V_AVS_5AFound = true;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString(), DebLogIdentifier.Both);
            }
        }

        /// <summary>
        /// Checks the 15–48 V AVS range the same way. The dispatcher reaches it when minVltg is
        /// positive and voltage is exactly 48.
        /// </summary>
        private static void Validate15V_48V_AVSAPDO(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, ref string strError, ref TestResult result, double volt_15V, double volt_48V, double minVltg, double voltage, double advCurr, double dRndUpVal_50mA, double dRndDwnVal_50mA)
        {
            try
            {
                if (expPwrRule.Is15V_48V_AVS_5AFound)
                {
                    if (!obtPwrRule.Is15V_48V_AVS_5AFound)
                    {
                        // The bounds come from the same expected current as in the other AVS
                        // checks, so only the voltage pair distinguishes this case.
                        if (!(minVltg == volt_15V && voltage == volt_48V && advCurr >= dRndDwnVal_50mA && advCurr <= dRndUpVal_50mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 15-48V AVS APDO.\n", OriginType.Host.DeclaredName());
                            result = TestResult.Fail;

                        }
                        else
                        {
                            obtPwrRule.Is15V_48V_AVS_5AFound = true;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString(), DebLogIdentifier.Both);
            }
        }
        #endregion
        #region 28V PDO Voltage Current Values
        /// <summary>
        /// Checks a fixed 28 V PDO as a single case. It is reached from UpdateObtainedEPRPowerRule
        /// when minVltg is not positive and voltage is 28.
        /// </summary>
        private static void Validate28VFixedPDO(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, ref string strError, ref TestResult result, double volt_28V, double voltage, double advCurr, double dRndUpVal_10mA, double dRndDwnVal_10mA)
        {
            try
            {
                if (expPwrRule.Is28V_5AFound)
                {
                    if (!obtPwrRule.Is28V_5AFound)
                    {
                        // Example: with bounds 4.9 and 5.1, advCurr 5.0 sets Is28V_5AFound, while
                        // advCurr 4.5 appends the 28 V failure and leaves the flag clear for a
                        // later call.
                        if (!(voltage == volt_28V && advCurr >= dRndDwnVal_10mA && advCurr <= dRndUpVal_10mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 28V {1} PDO.\n", OriginType.Host.DeclaredName(), PowerSupplyType.Fixed.DeclaredName());
                            result = TestResult.Fail;

                        }
                        else
                        {
                            obtPwrRule.Is28V_5AFound = true;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString(), DebLogIdentifier.Both);
            }
        }
        #endregion
        #region 36V PDO Voltage Current Values
        /// <summary>
        /// Checks a fixed 36 V PDO as a single case. It is reached when minVltg is not positive and
        /// voltage is exactly 36.
        /// </summary>
        private static void Validate36VFixedPDO(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, ref string strError, ref TestResult result, double volt_36V, double voltage, double advCurr, double dRndUpVal_10mA, double dRndDwnVal_10mA)
        {
            try
            {
                if (expPwrRule.Is36V_5AFound)
                {
                    if (!obtPwrRule.Is36V_5AFound)
                    {
                        if (!(voltage == volt_36V && advCurr >= dRndDwnVal_10mA && advCurr <= dRndUpVal_10mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 36V {1} PDO.\n", OriginType.Host.DeclaredName(), PowerSupplyType.Fixed.DeclaredName());
                            result = TestResult.Fail;

                        }
                        else
                        {
                            obtPwrRule.Is36V_5AFound = true;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString(), DebLogIdentifier.Both);
            }
        }
        #endregion
        #region 48V PDO Voltage Current Values
        /// <summary>
        /// Checks a fixed 48 V PDO as a single case. It is reached when minVltg is not positive and
        /// voltage is exactly 48.
        /// </summary>
        private static void Validate48VFixedPDO(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, ref string strError, ref TestResult result, double volt_48V, double voltage, double advCurr, double dRndUpVal_10mA, double dRndDwnVal_10mA)
        {
            try
            {
                if (expPwrRule.Is48V_5AFound)
                {
                    if (!obtPwrRule.Is48V_5AFound)
                    {
                        if (!(voltage == volt_48V && advCurr >= dRndDwnVal_10mA && advCurr <= dRndUpVal_10mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 48V {1} PDO.\n", OriginType.Host.DeclaredName(), PowerSupplyType.Fixed.DeclaredName());
                            result = TestResult.Fail;

                        }
                        else
                        {
                            obtPwrRule.Is48V_5AFound = true;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString(), DebLogIdentifier.Both);
            }
        }
        #endregion
        #region 9V PDO Voltage Current Values
        /// <summary>
        /// Checks fixed 9 V PDOs with an under-3A case and a 3A case that share one condition, laid
        /// out like Validate20VFixedPDO.
        /// </summary>
        private static void Validate9VFixedPDO(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, ref string strError, ref TestResult result, double volt_9V, double voltage, double advCurr, double dRndUpVal_10mA, double dRndDwnVal_10mA)
        {
            try
            {
                if (expPwrRule.Is9V_Lessthan3AFound)
                {
                    if (!obtPwrRule.Is9V_Lessthan3AFound)
                    {
                        if (!(voltage == volt_9V && advCurr >= dRndDwnVal_10mA && advCurr <= dRndUpVal_10mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 9V {1} PDO (PDP/9.0).\n", OriginType.Host.DeclaredName(), PowerSupplyType.Fixed.DeclaredName());
                            result = TestResult.Fail;
                        }
                        else
                        {
                            obtPwrRule.Is9V_Lessthan3AFound = true;
                        }
                    }
                }
                //Handling 9V 3A PDO
                if (expPwrRule.Is9V_3AFound)
                {
                    if (!obtPwrRule.Is9V_3AFound)
                    {
                        if (!(voltage == volt_9V && advCurr >= dRndDwnVal_10mA && advCurr <= dRndUpVal_10mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 9V {1} PDO.\n", OriginType.Host.DeclaredName(), PowerSupplyType.Fixed.DeclaredName());
                            result = TestResult.Fail;
                        }
                        else
                        {
                            obtPwrRule.Is9V_3AFound = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString(), DebLogIdentifier.Both);
            }
        }
        #endregion
        #region 12V PDO Voltage Current Values
        /// <summary>
        /// Checks a fixed 12 V PDO as a single case. Unlike the other validators, it does not
        /// consult expPwrRule. The check therefore runs on every call until Is12V_Lessthan3AFound
        /// is set, whatever the expected rule contains.
        /// </summary>
        private static void Validate12VFixedPDO(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, ref string strError, ref TestResult result, double volt_12V, double voltage, double advCurr, double dRndUpVal_10mA, double dRndDwnVal_10mA)
        {
            try
            {
                // While the flag is clear, any call whose voltage is not volt_12V, or whose
                // current is outside the bounds, appends the 12 V failure and sets Fail.
                if (!obtPwrRule.Is12V_Lessthan3AFound)
                {
                    if (!(voltage == volt_12V && advCurr >= dRndDwnVal_10mA && advCurr <= dRndUpVal_10mA))
                    {
                        strError += string.Format("Power Rules: {0} failed to set 12V PDO.\n", OriginType.Host.DeclaredName());
                        result = TestResult.Fail;
                    }
                    else
                    {
                        obtPwrRule.Is12V_Lessthan3AFound = true;
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString(), DebLogIdentifier.Both);
            }
        }
        #endregion
        #region 5V PDO Voltage Current Values
        /// <summary>
        /// Checks fixed 5 V PDOs with an under-3A case and a 3A case that share one condition, in
        /// the same form as the 9, 15 and 20 V checks.
        /// </summary>
        private static void Validate5VFixedPDO(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, ref string strError, ref TestResult result, double volt_5V, double voltage, double advCurr, double dRndUpVal_10mA, double dRndDwnVal_10mA)
        {
            try
            {
                if (expPwrRule.Is5V_Lessthan3AFound)
                {
                    if (!obtPwrRule.Is5V_Lessthan3AFound)
                    {
                        // The voltage must equal volt_5V exactly, so a 5.0 V PDO matches, and any
                        // other voltage fails this expected case until a matching call sets its
                        // flag.
                        if (!(voltage == volt_5V && advCurr >= dRndDwnVal_10mA && advCurr <= dRndUpVal_10mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 5V {1} PDO (PDP/5.0).\n", OriginType.Host.DeclaredName(), PowerSupplyType.Fixed.DeclaredName());
                            result = TestResult.Fail;
                        }
                        else
                        {
                            obtPwrRule.Is5V_Lessthan3AFound = true;
                        }
                    }
                }

                if (expPwrRule.Is5V_3AFound)
                {
                    if (!obtPwrRule.Is5V_3AFound)
                    {
                        if (!(voltage == volt_5V && advCurr >= dRndDwnVal_10mA && advCurr <= dRndUpVal_10mA))
                        {
                            strError += string.Format("Power Rules: {0} failed to set 5V {1} PDO.\n", OriginType.Host.DeclaredName(), PowerSupplyType.Fixed.DeclaredName());
                            result = TestResult.Fail;

                        }
                        else
                        {
                            obtPwrRule.Is5V_3AFound = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString(), DebLogIdentifier.Both);
            }
        }
        #endregion
        /// <summary>
        /// This method will update the Obtained Power Rule object based on the given values with respect to power rule.
        /// It will also update the result and append the message respectively, if failure occurs.
        /// </summary>
        /// <param name="expPwrRule">Holds the Expected Power Rule values.</param>
        /// <param name="obtPwrRule">Holds the Obtained Power Rule values. It will hold the result data.</param>
        /// <param name="result">Result of the EPR Power Rule Verification</param>
        /// <param name="voltage">Voltage RDO corresponding to particular power rule to be updated.</param>
        /// <param name="expCurr">Operating Current RDO corresponding to particular power rule to be updated.</param>
        /// <param name="advCurr">This is the current present in the SrcCap based on advertised power rule values.</param>
        /// <param name="strError">To append the respective error message, if any failure.</param>
        /// <param name="minVltg">Used for AVS power rule update. It will be having a value, if AVS power rule. If fixed power rule, it will be 0.</param>
        public void UpdateObtainedEPRPowerRule(PowerRuleDataModel expPwrRule, PowerRuleDataModel obtPwrRule, double voltage, double expCurr, double advCurr, ref string strError, ref TestResult result, double minVltg = 0)
        {
            // Across this method and every validator it calls, result is only ever assigned Fail,
            // never reset. It still reads Pass afterwards only if the caller set it to Pass and
            // every check passed.
            try
            {
                // These are the nominal voltages the dispatched validators compare against. The
                // switches below use the same values as literals, so the two must stay in step.
                double volt_15V = 15;
                double volt_28V = 28;
                double volt_36V = 36;
                double volt_48V = 48;
                // A positive minVltg selects the AVS branch. The default 0, and any negative
                // value, falls through to the fixed branch.
                if (minVltg > 0)
                {
                    // Both bounds are derived from expCurr with the arguments 3 and 10. advCurr is
                    // passed through unrounded and compared against them inclusively.
                    double dRndDwnVal_50mA = RoundDown_Custom(expCurr, 3, 10);
                    double dRndUpVal_50mA = RoundUp_Custom(expCurr, 3, 10);
                    // Logs the inputs and the computed range at Error level on every call, before
                    // any check, so the range appears in the log even when validation passes.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                        $"minVltg:{minVltg}V, maxVltg:{voltage}V, Advertised Current:{advCurr}A, Expected Current Range:{dRndDwnVal_50mA}-{dRndUpVal_50mA}A", DebLogIdentifier.Both);
                    // A switch on a double matches exact values only. 28.0 goes to the 15–28 V
                    // check, while 27.99 or 20 falls to default.
                    switch (voltage)
                    {
                        case 28:
                            Validate15V_28V_AVSAPDO(expPwrRule, obtPwrRule, ref strError, ref result, volt_15V, volt_28V, minVltg, voltage, advCurr, dRndUpVal_50mA, dRndDwnVal_50mA);
                            break;
                        case 36:
                            Validate15V_36V_AVSAPDO(expPwrRule, obtPwrRule, ref strError, ref result, volt_15V, volt_36V, minVltg, voltage, advCurr, dRndUpVal_50mA, dRndDwnVal_50mA);
                            break;
                        case 48:
                            Validate15V_48V_AVSAPDO(expPwrRule, obtPwrRule, ref strError, ref result, volt_15V, volt_48V, minVltg, voltage, advCurr, dRndUpVal_50mA, dRndDwnVal_50mA);
                            break;
                        // Any other maximum voltage fails outright with an AVS message, and no
                        // obtained flag is touched. Example: minVltg 15 with voltage 20 ends here.
                        default:
                            strError += string.Format("Power Rules: {0} failed to set AVS APDO voltage based on PDP table in PD3 specification.\n", OriginType.Host.DeclaredName());
                            result = TestResult.Fail;
                            break;
                    }
                }
                else
                {
                    // The fixed branch computes its bounds from expCurr with the same arguments as
                    // the AVS branch.
                    double dRndDwnVal_10mA = RoundDown_Custom(expCurr, 3, 10);
                    double dRndUpVal_10mA = RoundUp_Custom(expCurr, 3, 10);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                        $"Voltage:{voltage}V, Advertised Current:{advCurr}A, Expected Current Range:{dRndDwnVal_10mA}-{dRndUpVal_10mA}A", DebLogIdentifier.Both);
                    // Only exact values of 28, 36 and 48 are dispatched in this branch.
                    switch (voltage)
                    {
                        case 28:
                            Validate28VFixedPDO(expPwrRule, obtPwrRule, ref strError, ref result, volt_28V, voltage, advCurr, dRndUpVal_10mA, dRndDwnVal_10mA);
                            break;
                        case 36:
                            Validate36VFixedPDO(expPwrRule, obtPwrRule, ref strError, ref result, volt_36V, voltage, advCurr, dRndUpVal_10mA, dRndDwnVal_10mA);
                            break;
                        case 48:
                            Validate48VFixedPDO(expPwrRule, obtPwrRule, ref strError, ref result, volt_48V, voltage, advCurr, dRndUpVal_10mA, dRndDwnVal_10mA);
                            break;
                        // Example: voltage 20 with minVltg 0 reaches this default and is reported
                        // as an EPR fixed voltage failure, because this switch has no 20 V case.
                        default:
                            strError += string.Format("Power Rules: {0} failed to set EPR fixed PDO voltage based on PDP table in PD3 specification.\n", OriginType.Host.DeclaredName());
                            result = TestResult.Fail;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // The validators catch their own exceptions, so this handler sees failures from
                // the bound computation, the logging or the default-branch message. strError and
                // result keep any changes made before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString(), DebLogIdentifier.Both);
            }
        }
    }
}
