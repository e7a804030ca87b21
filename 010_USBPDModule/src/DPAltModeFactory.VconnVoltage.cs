/*
 * Judges VCONN and VBUS behaviour of a device under test from averaged analog samples captured
 * around a PD message, and drives the tester through the VCONN-sourcing stimulus those checks
 * need. The ExecuteGrpMsg helper first records the assertion count, then applies a VBUS/VCONN
 * sequence and polls for a group timing message newer than that count. The validators take such a
 * message, sample the VBUS and VCONN channels at an offset from its start or stop time, and write
 * a PASS, FAIL or EMPTY verdict plus a description into the ref PDTestResult. EMPTY marks a
 * capture where the expected load or level was never reached, and FAIL marks a level outside
 * limits. Simulate_PDC_Detach resets the tester configuration, requests a supply and starts the
 * ADC streamer that supplies those samples, and GetSVIDList flattens nonzero element values out of
 * a message's PDO list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using AppFrameWork;
using BeltaRex;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class DPAltModeFactory
    {
        #region 2.2.4 Cable Assy with active Cable - TC_11_2_2_D_ValidateVCONNVoltage
        /// <summary>
        /// Checks VBUS and VCONN voltage under a VCONN load against the caller's VBUS bounds,
        /// sampling half a second after pdmsg starts. Vbus_max comes before Vbus_mix here, the
        /// reverse of TC_11_2_2_D_ValidateVCONNVoltage, so positional callers must pass them in
        /// this order. The checks run as gates: VBUS current must match vbusCrnt, then VCONN power
        /// must match dVCONNpwr, and only then are the voltages judged. A miss at either gate gives
        /// EMPTY rather than FAIL.
        /// </summary>
        public bool TC_11_2_2_D_ValidateVCONNVoltage_For_MultiPle_PDO(ref PDTestResult testinfo, PDMessage pdmsg, double VCONN_min, double dVCONNpwr, double vbusCrnt, double Vbus_max = 5.5, double Vbus_mix = 4.75)
        {
            bool retVal = false;
            try
            {
                // Without a message there is no time base to sample at, so the result is EMPTY
                // rather than FAIL.
                if (pdmsg == null)
                {
                    testinfo.UpdateTestResult(TestResult.EMPTY);
                    testinfo.UpdateTestDesc("Could not find expected messages, verify capture and re-run if required.");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "DPAltMode -->> TC_11_2_2_D_ValidateVCONNVoltage_For_MultiPle_PDO() -->> pdmsg == null", DebLogIdentifier.Default);
                    return retVal;
                }
                // The load label only feeds the summary text; any positive dVCONNpwr counts as
                // Full-Load.
                string sload = "No-Load";
                if (dVCONNpwr > 0)
                    sload = "Full-Load";

                double maxLimitforVbus = Vbus_max;
                double minLimitforVbus = Vbus_mix;
                double dVconn_max = 5.5;

                // These tolerances widen the judged windows outward: VBUS by 0.5% of each bound,
                // VCONN by 1%.
                double VbusLimitPercent = 0.005;
                double VconnPercentErrBand = 0.01;

                // Accepted VCONN power is dVCONNpwr ±10%, e.g. 1.5 W gives 1.35 to 1.65 W.
                double dVconnPowerLimit = dVCONNpwr + (dVCONNpwr * 0.1);
                double dVconnPowerLimitMin = dVCONNpwr - (dVCONNpwr * 0.1);

                // VBUS current must fall within ±15% of the requested value, e.g. 3 A gives 2.55
                // to 3.45 A.
                double dVbusCurrLimitMax = vbusCrnt + (vbusCrnt * 0.15);
                double dVbusCurrLimitMin = vbusCrnt - (vbusCrnt * 0.15);

                // At 1 A or less the band is a fixed ±0.2 A instead of a percentage: 0.5 A gives
                // 0.3 to 0.7 A, and 0 A gives -0.2 to 0.2 A.
                if (vbusCrnt <= 1)
                {
                    dVbusCurrLimitMax = vbusCrnt + 0.2;
                    dVbusCurrLimitMin = vbusCrnt - 0.2;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "DP :: if (vbusCrnt <= 1) :: dVbusCurrLimitMax:" + dVbusCurrLimitMax + ", dVbusCurrLimitMin:" + dVbusCurrLimitMin + ", VbusCurrent:" + vbusCrnt, DebLogIdentifier.Default);
                }

                // Only reached when vbusCrnt is at or below -0.2, where the band is reset to ±0.2
                // A around zero; e.g. -0.5 gives a maximum of -0.3 above, which is replaced here.
                if (dVbusCurrLimitMax <= 0)
                {
                    dVbusCurrLimitMax = 0.2;
                    dVbusCurrLimitMin = -0.2;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "DP :: if (dVbusCurrLimitMax <= 0) :: dVbusCurrLimitMax:" + dVbusCurrLimitMax + ", dVbusCurrLimitMin:" + dVbusCurrLimitMin + ", VbusCurrent:" + vbusCrnt, DebLogIdentifier.Default);
                }


                // All four channels are averaged over the same 0.008 window starting 0.5 after the
                // message start, so the values describe one instant. The centre-frequency and
                // minimum outputs are overwritten by each call and not read.
                double dTimeOffsetVconCurrMeas = pdmsg.dStartTime + 0.5;
                double dMinValue = 0.0, dCenterFreq = 0.0;
                double dVbusvolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_VOLT, dTimeOffsetVconCurrMeas, 0.008, out dCenterFreq, out dMinValue, true);
                double dVbusCurr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_CURRENT, dTimeOffsetVconCurrMeas, 0.008, out dCenterFreq, out dMinValue, true);
                double dVconnVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)objTestComm.VconnChnl, dTimeOffsetVconCurrMeas, 0.008, out dCenterFreq, out dMinValue, true);
                double dVconnCurr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VCONN_CURRENT2, dTimeOffsetVconCurrMeas, 0.008, out dCenterFreq, out dMinValue, true);

                testinfo.MapPacketDetails(pdmsg.dStartTime + 0.5, testinfo);
                double measVbus = dVbusvolt;
                // Cable-drop compensation: VBUS adds dCableCompensation times the requested
                // current vbusCrnt, while VCONN below uses its measured current. For example, a
                // factor of 0.1 at 3 A raises VBUS by 0.3. The raw reading is kept in measVbus for
                // the log.
                dVbusvolt = dVbusvolt + (dCableCompensation * vbusCrnt);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "dTimeOffsetVconCurrMeas   : " + dTimeOffsetVconCurrMeas + ", VbusVolt  :" + dVbusvolt + ", Measured Voltage :" + measVbus + ",Cable Comp: " + (dCableCompensation * vbusCrnt), DebLogIdentifier.Default);
                dVconnVolt = dVconnVolt + (dCableCompensation * dVconnCurr);

                string timeLog = "Vconn Power: " + dVCONNpwr.ToString("##.###") + ";, Ind " + dTimeOffsetVconCurrMeas.ToString("##.########");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, timeLog, DebLogIdentifier.Default);

                // First gate: if VBUS current is outside its band, the load was not applied and
                // the capture is reported EMPTY.
                if (dVbusCurr >= dVbusCurrLimitMin && dVbusCurr <= dVbusCurrLimitMax)
                {
                    // Abs makes a negative current reading still yield a positive power for the
                    // window check.
                    double dMeasVconnPwr = Math.Abs(dVconnVolt * dVconnCurr);
                    // A zero dVCONNpwr means no VCONN load was requested, so the power gate is
                    // skipped.
                    if (dVCONNpwr == 0 || (dMeasVconnPwr <= dVconnPowerLimit && dMeasVconnPwr >= dVconnPowerLimitMin))
                    {
                        // With the default bounds, the accepted VBUS range is 4.72625 to 5.5275 V.
                        if (dVbusvolt < (minLimitforVbus - (minLimitforVbus * VbusLimitPercent)) || dVbusvolt > (maxLimitforVbus + (maxLimitforVbus * VbusLimitPercent)))
                        {
                            testinfo.UpdateTestResult(TestResult.FAIL);
                            testinfo.UpdateTestDesc("DUT exceeded VBUS voltage limits[ " + Vbus_mix + "~ " + maxLimitforVbus + "].");
                        }
                        else
                        {
                            // The VCONN lower bound is VCONN_min less 1%, e.g. 3.0 V gives 2.97 V.
                            // The upper bound is fixed at 5.5 V plus 1%, which is 5.555 V.
                            if (dVconnVolt < (VCONN_min - (VCONN_min * VconnPercentErrBand)) || dVconnVolt > (dVconn_max + (dVconn_max * VconnPercentErrBand)))
                            {
                                testinfo.UpdateTestResult(TestResult.FAIL);
                                testinfo.UpdateTestDesc("DUT exceeded VCONN voltage limits[" + VCONN_min.ToString("#0.##") + "V - 5.5V].");
                            }
                            else
                            {
                                testinfo.UpdateTestResult(TestResult.PASS);
                            }
                        }
                        // This summary is written after every verdict in this branch, including
                        // after the FAIL descriptions above.
                        testinfo.UpdateTestDesc("VBUS Voltage at " + sload + " is: " + dVbusvolt.ToString("#0.####") + ",V Limit [ " + minLimitforVbus + "~ " + maxLimitforVbus + "]V, VCONN Voltage is :" + dVconnVolt.ToString("#0.####") + "V Limit [" + VCONN_min.ToString("#0.####") + "~ 5.5]V at time : " + dTimeOffsetVconCurrMeas.ToString() + "s");
                    }
                    else
                    {
                        // Measured VCONN power missed the ±10% window, so the load is treated as
                        // not applied and the result is EMPTY.
                        testinfo.UpdateTestResult(TestResult.EMPTY);
                        testinfo.UpdateTestDesc("Could not able to load VCONN, verify test capture and re-run if required");
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "dVCONNpwr :" + dVCONNpwr + " VbusCurrentLimitMax : " + dVconnPowerLimit + " dVconnCurrLimitMin: " + dVconnPowerLimitMin, DebLogIdentifier.Default);
                    }
                }
                else
                {
                    testinfo.UpdateTestResult(TestResult.EMPTY);
                    testinfo.UpdateTestDesc("Could not able to load VBUS Current, verify test capture and re-run if required");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "DP :: VbusCurent: " + dVbusCurr + ", dVconnCurrLimitMax: " + dVconnPowerLimit + ", dVbusCurrLimitMax: " + dVbusCurrLimitMax + " dVconnCurrLimitMin:" + dVconnPowerLimit + " dVbusCurrLimitMin:" + dVbusCurrLimitMin + " dVCONNpwr :" + dVCONNpwr, DebLogIdentifier.Default);
                }
            }
            catch (Exception ex)
            {
                // On an exception, testinfo keeps whatever verdict had been set before the throw;
                // the details go only to the debug log.
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "DPAltModeFactory->ValidateVCONNVoltage() " + ex.ToString(), DebLogIdentifier.Default);
            }
            return retVal;
        }

        /// <summary>
        /// Runs the same gated check as the multiple-PDO variant, but samples 0.01 after the
        /// message start and judges VBUS against fixed 4.75 to 5.5 V bounds widened by 0.5%. No
        /// packet details are mapped into testinfo.
        /// </summary>
        public bool TC_11_2_2_D_ValidateVCONNVoltage(ref PDTestResult testinfo, PDMessage pdmsg, double VCONN_min, double dVCONNpwr, double vbusCrnt, double Vbus_mix = 4.75, double Vbus_max = 5.5)
        {
            bool retVal = false;
            try
            {
                if (pdmsg == null)
                {
                    testinfo.UpdateTestResult(TestResult.EMPTY);
                    testinfo.UpdateTestDesc("Could not find expected messages, verify capture and re-run if required.");
                    return retVal;
                }
                string sload = "No-Load";
                if (dVCONNpwr > 0)
                    sload = "Full-Load";

                double maxLimitforVbus = 5.5;
                double minLimitforVbus = 4.75;
                double dVconn_max = 5.5;

                double VbusLimitPercent = 0.005;
                double VconnPercentErrBand = 0.01;

                double dVconnPowerLimit = dVCONNpwr + (dVCONNpwr * 0.1);
                double dVconnPowerLimitMin = dVCONNpwr - (dVCONNpwr * 0.1);

                double dVbusCurrLimitMax = vbusCrnt + (vbusCrnt * 0.15);
                double dVbusCurrLimitMin = vbusCrnt - (vbusCrnt * 0.15);

                // Below 1 A the ±15% band is replaced by a fixed ±0.2 A, e.g. 0.9 A gives 0.7 to
                // 1.1 A.
                if (vbusCrnt <= 1)
                {
                    dVbusCurrLimitMax = vbusCrnt + 0.2;
                    dVbusCurrLimitMin = vbusCrnt - 0.2;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "DP :: if (vbusCrnt <= 1) :: dVbusCurrLimitMax:" + dVbusCurrLimitMax + ", dVbusCurrLimitMin:" + dVbusCurrLimitMin + ", VbusCurrent:" + vbusCrnt, DebLogIdentifier.Default);
                }

                if (dVbusCurrLimitMax <= 0)
                {
                    dVbusCurrLimitMax = 0.2;
                    dVbusCurrLimitMin = -0.2;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "DP :: if (dVbusCurrLimitMax <= 0) :: dVbusCurrLimitMax:" + dVbusCurrLimitMax + ", dVbusCurrLimitMin:" + dVbusCurrLimitMin + ", VbusCurrent:" + vbusCrnt, DebLogIdentifier.Default);
                }

                // Sampling starts 0.01 after the message start, unlike the 0.5 offset in the
                // multiple-PDO variant; all channels share the 0.008 window.
                double dTimeOffsetVconCurrMeas = pdmsg.dStartTime + 0.01;
                double dMinValue = 0.0, dCenterFreq = 0.0;
                double dVbusvolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_VOLT, dTimeOffsetVconCurrMeas, 0.008, out dCenterFreq, out dMinValue, true);
                double dVbusCurr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_CURRENT, dTimeOffsetVconCurrMeas, 0.008, out dCenterFreq, out dMinValue, true);
                double dVconnVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)objTestComm.VconnChnl, dTimeOffsetVconCurrMeas, 0.008, out dCenterFreq, out dMinValue, true);
                double dVconnCurr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VCONN_CURRENT2, dTimeOffsetVconCurrMeas, 0.008, out dCenterFreq, out dMinValue, true);

                // Both voltages get the cable-drop correction before judging: VBUS from the
                // requested current, VCONN from the measured one.
                dVbusvolt = dVbusvolt + (dCableCompensation * vbusCrnt);
                dVconnVolt = dVconnVolt + (dCableCompensation * dVconnCurr);

                string timeLog = "Vconn Power: " + dVCONNpwr.ToString("##.###") + ";, Ind " + dTimeOffsetVconCurrMeas.ToString("##.########");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, timeLog, DebLogIdentifier.Default);

                if (dVbusCurr >= dVbusCurrLimitMin && dVbusCurr <= dVbusCurrLimitMax)
                {
                    double dMeasVconnPwr = Math.Abs(dVconnVolt * dVconnCurr);
                    // Zero requested power skips the power gate, matching the No-Load label.
                    if (dVCONNpwr == 0 || (dMeasVconnPwr <= dVconnPowerLimit && dMeasVconnPwr >= dVconnPowerLimitMin))
                    {
                        // After the 0.5% widening, the accepted VBUS range is 4.72625 to 5.5275 V.
                        if (dVbusvolt < (minLimitforVbus - (minLimitforVbus * VbusLimitPercent)) || dVbusvolt > (maxLimitforVbus + (maxLimitforVbus * VbusLimitPercent)))
                        {
                            testinfo.UpdateTestResult(TestResult.FAIL);
                            testinfo.UpdateTestDesc("DUT exceeded VBUS voltage limits[4.75V-5.5V].");
                        }
                        else
                        {
                            // For example, VCONN_min 4.75 gives a lower bound of 4.7025 V; the
                            // upper bound is 5.555 V.
                            if (dVconnVolt < (VCONN_min - (VCONN_min * VconnPercentErrBand)) || dVconnVolt > (dVconn_max + (dVconn_max * VconnPercentErrBand)))
                            {
                                testinfo.UpdateTestResult(TestResult.FAIL);
                                testinfo.UpdateTestDesc("DUT exceeded VCONN voltage limits[" + VCONN_min.ToString("#0.##") + "V - 5.5V].");
                            }
                            else
                            {
                                testinfo.UpdateTestResult(TestResult.PASS);
                            }
                        }
                        testinfo.UpdateTestDesc("VBUS Voltage at " + sload + " is: " + dVbusvolt.ToString("#0.####") + ", Limit [4.75V ~ 5.5V], VCONN Voltage is :" + dVconnVolt.ToString("#0.####") + "Limit [" + VCONN_min.ToString("#0.####") + "V ~ 5.5V] at time : " + dTimeOffsetVconCurrMeas.ToString() + "s");
                    }
                    else
                    {
                        testinfo.UpdateTestResult(TestResult.EMPTY);
                        testinfo.UpdateTestDesc("Could not able to load VCONN, verify test capture and re-run if required");
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "dVCONNpwr :" + dVCONNpwr + " VbusCurrentLimitMax : " + dVconnPowerLimit + " dVconnCurrLimitMin: " + dVconnPowerLimitMin, DebLogIdentifier.Default);
                    }
                }
                else
                {
                    testinfo.UpdateTestResult(TestResult.EMPTY);
                    testinfo.UpdateTestDesc("Could not able to load VBUS Current, verify test capture and re-run if required");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "DP :: VbusCurent: " + dVbusCurr + ", dVconnCurrLimitMax: " + dVconnPowerLimit + ", dVbusCurrLimitMax: " + dVbusCurrLimitMax + " dVconnCurrLimitMin:" + dVconnPowerLimit + " dVbusCurrLimitMin:" + dVbusCurrLimitMin + " dVCONNpwr :" + dVCONNpwr, DebLogIdentifier.Default);
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "DPAltModeFactory->ValidateVCONNVoltage() " + ex.ToString(), DebLogIdentifier.Default);
            }
            return retVal;
        }
        #endregion
        #region 2.2.4 Cable Assy with active Cable - TC_11_3_1_VCONN_Sourcing
        /// <summary>
        /// Applies four VBUS/VCONN steps to the tester, then waits for a group timing message that
        /// arrived after the steps began. The assertion count is taken before any stimulus, so
        /// GetGrouptimingMsg can skip older messages. Returns null if no message turns up or an
        /// exception is raised.
        /// </summary>
        private PDMessage TC_11_3_1_ExecuteGrpMsg_VconnSrcing(bool enableVcon, double VbusVot, double VconnVolt)
        {
            PDMessage pdmsg = null;
            try
            {
                int prevCnt = objTestComm.m_StrmSrv.GetAssertionMsgs.Count;

                // This application type uses the Gen2 calls. The last VBUS argument goes 0, 1, 0,
                // 0 across the four steps, and VCONN is set to VconnVolt after each step.
                if (FWAppObj.FWHost.ApplicationType == AppType.MidiCtrlLib)
                {
                    // Assertion flow setting VCONN off to on
                    objTester.SetTesterVBUSVoltageForGen2(0, VbusVot, 5.0, 0, 0, 0, 0);
                    objTestComm.WaitFor(100);
                    objTester.SetTesterVCONNVoltageForGen2(VconnVotage: VconnVolt, crntLimit: 0, testerType: 0, channel: 0, validate: 1, applytimer: 0, issubticks: true);

                    objTestComm.WaitFor(100);
                    objTester.SetTesterVBUSVoltageForGen2(0, VbusVot, 5.0, 0, 0, 0, 1);
                    objTestComm.WaitFor(100);
                    objTester.SetTesterVCONNVoltageForGen2(VconnVotage: VconnVolt, crntLimit: 0, testerType: 0, channel: 0, validate: 1, applytimer: 0, issubticks: true);

                    objTestComm.WaitFor(100);
                    objTester.SetTesterVBUSVoltageForGen2(0, VbusVot, 5.0, 0, 0, 0, 0);
                    objTestComm.WaitFor(100);
                    objTester.SetTesterVCONNVoltageForGen2(VconnVotage: VconnVolt, crntLimit: 0, testerType: 0, channel: 0, validate: 1, applytimer: 0, issubticks: true);

                    objTestComm.WaitFor(100);
                    objTester.SetTesterVBUSVoltageForGen2(0, VbusVot, 5.0, 0, 0, 0, 0);
                    objTestComm.WaitFor(100);
                    objTester.SetTesterVCONNVoltageForGen2(VconnVotage: VconnVolt, crntLimit: 0, testerType: 0, channel: 0, validate: 1, applytimer: 0, issubticks: true);
                }
                else
                {
                    // Other application types use the other tester calls, where the first VBUS
                    // argument follows the same 0, 1, 0, 0 pattern.
                    objTestComm.WaitFor(100);
                    objTester.SetTesterVBUSVoltage(0, VbusVot, 5.0);
                    objTestComm.WaitFor(100);
                    objTester.SetVCONN_Voltage(VconnVotage: VconnVolt, testerType: false);

                    objTestComm.WaitFor(100);
                    objTester.SetTesterVBUSVoltage(1, VbusVot, 5.0);
                    objTestComm.WaitFor(100);
                    objTester.SetVCONN_Voltage(VconnVotage: VconnVolt, testerType: false);

                    objTestComm.WaitFor(100);
                    objTester.SetTesterVBUSVoltage(0, VbusVot, 5.0);
                    objTestComm.WaitFor(100);
                    objTester.SetVCONN_Voltage(VconnVotage: VconnVolt, testerType: false);

                    objTestComm.WaitFor(100);
                    objTester.SetTesterVBUSVoltage(0, VbusVot, 5.0);
                    objTestComm.WaitFor(100);
                    objTester.SetVCONN_Voltage(VconnVotage: VconnVolt, testerType: false);
                    objTestComm.WaitFor(100);
                }

                // Each attempt is preceded by WaitFor(5000). retriesCnt grows only on a miss, so
                // the loop gives up after the 16th null result and returns null.
                int retriesCnt = 0;
                while (true)
                {
                    objTestComm.WaitFor(5000);
                    pdmsg = GetGrouptimingMsg(prevCnt);
                    if (pdmsg == null)
                        retriesCnt++;

                    if (retriesCnt > 15)
                    {
                        break;
                    }
                    if (pdmsg != null)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "DPAltModeFactory -> ExecuteGrpMsg_Vconnloading() " + ex.ToString(), DebLogIdentifier.Default);
            }
            return pdmsg;
        }

        /// <summary>
        /// Judges VCONN power drawn by the DUT at a given VBUS level. The limit is 1.5 W, or 0.07 W
        /// when vconnpwr is exactly 0.25. That is an exact double comparison, so the caller must
        /// pass 0.25 literally.
        /// </summary>
        public bool TC_11_3_1_ValidateVCONNVolt(ref PDTestResult testobj, PDMessage pdmsg, double VCONNvolt, double vbusVolt, double vconnpwr)
        {
            bool retVal = false;
            try
            {
                double dVconnPowerLimit = 1.5; // should not consume vconn power more than 1.5W 
                string lmtMsg = " <= 1.5W";
                if (vconnpwr == 0.25)
                {
                    lmtMsg = "< 70mW";
                    dVconnPowerLimit = 0.07; // should not consume vconn power more than 70mW 
                }

                // The limit is picked before this check but only used after it; a null message
                // gives EMPTY.
                if (pdmsg == null)
                {
                    testobj.UpdateTestResult(TestResult.EMPTY);
                    testobj.UpdateTestDesc("Could not find expected messages, verify capture and re-run if required.");
                    return retVal;
                }
                objTestComm.WaitFor(1000);
                // VBUS must sit strictly inside vbusVolt ±15%, e.g. 5 V gives 4.25 to 5.75 V.
                // Otherwise the tester did not reach the level and the result is EMPTY.
                double vbusLimitPercent = 0.15;
                LSADC_Channel vconncurr = LSADC_Channel.VCONN_CURRENT1;
                LSADC_Channel vconnchnl = LSADC_Channel.VCONN_VOLT1;

                // The current and voltage channels are taken as a pair from the active VCONN
                // channel: VOLT2 selects the second pair, and any other value selects the first.
                if (objTestComm.VconnChnl == LSADC_Channel.VCONN_VOLT2)
                {
                    vconncurr = LSADC_Channel.VCONN_CURRENT2;
                    vconnchnl = LSADC_Channel.VCONN_VOLT2;
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, string.Format("vcnnCrnt : {0} and activeCCLineIndex {1}", vconncurr.DeclaredName(), objTestComm.VconnChnl.DeclaredName()), DebLogIdentifier.Default);
                //Get VBUS / VCONN
                double dMinValue = 0.0, dCenterFreq = 0.0;
                // All samples are averaged over 0.008 starting 0.5 after the message start, the
                // same time reported in the description.
                double Vbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_VOLT, pdmsg.dStartTime + 0.5, 0.008, out dCenterFreq, out dMinValue, true);
                double vconnCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)vconncurr, pdmsg.dStartTime + 0.5, 0.008, out dCenterFreq, out dMinValue, true);
                double Vconn = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)vconnchnl, pdmsg.dStartTime + 0.5, 0.008, out dCenterFreq, out dMinValue, true);
                double vbusRange_Low = vbusVolt - (vbusVolt * vbusLimitPercent);
                double vbusRange_High = vbusVolt + (vbusVolt * vbusLimitPercent);
                double vconnpwrHigh = vconnpwr + (vconnpwr * 0.2);
                double vconnpwrlow = vconnpwr - (vconnpwr * 0.2);
                testobj.MapPacketDetails(pdmsg.dStartTime + 0.5, testobj);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "VBUS Voltage: " + Vbus.ToString(), DebLogIdentifier.Default);
                if (Vbus > vbusRange_Low && Vbus < vbusRange_High)
                {
                    // Power is the product of the averaged voltage and current, taken as an
                    // absolute value so the sign of the current reading does not change the
                    // verdict.
                    double dTempVconnPwr = (Vconn * vconnCurrent);
                    double actualVal = System.Math.Abs(dTempVconnPwr);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, string.Format("actualVal {0}, dvconnpwr {1} , VconnChnlVolt {2},VconnChnlCrnt {3}  ", actualVal, dTempVconnPwr, Vconn, vconnCurrent), DebLogIdentifier.Default);
                    // The comparison is strict, so exactly 1.5 W (or 0.07 W) passes.
                    if (actualVal > dVconnPowerLimit)
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("DUT consumed VCONN power is : " + actualVal.ToString() + "W ,Limit [" + lmtMsg + "] at VBUS sourcing " + vbusVolt.ToString() + "V, Measured at " + (pdmsg.dStartTime + 0.5).ToString() + "s");
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("DUT consumed VCONN power is : " + actualVal.ToString() + "W ,Limit [" + lmtMsg + "] at VBUS sourcing " + vbusVolt.ToString() + "V, Measured at " + (pdmsg.dStartTime + 0.5).ToString() + "s");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.EMPTY);
                    testobj.UpdateTestDesc("Tester Could not able to increase VBUS voltage, verify capture and re-run if required.");
                }
            }
            catch (Exception ex) { }
            return retVal;
        }

        /// <summary>
        /// Runs three VCONN power checks against one message, provided more than six assertion
        /// messages have been captured; otherwise it reports EMPTY. Each check samples 0.5 after
        /// pdmsg's stop time, requires VCONN strictly within VCONNvolt ±10%, and then limits power
        /// to the base limit plus 10%. That gives 1.65 W for the first two checks and 0.077 W for
        /// the third. Each check calls UpdateTestResult in turn, and a null pdmsg throws at the
        /// first sample and ends in the catch.
        /// </summary>
        public bool TC_11_3_1_ValidateVCONNVoltage(ref PDTestResult testobj, PDMessage pdmsg, double VCONNvolt)
        {
            bool retVal = false;
            try
            {
                double errTolPercent = 0.1;

                // The count comes from the stream service's assertion list, not from pdmsg.
                if (objTestComm.m_StrmSrv.GetAssertionMsgs.Count > 6)
                {
                    LSADC_Channel vconncurr = LSADC_Channel.VCONN_CURRENT1;

                    if (objTestComm.VconnChnl == LSADC_Channel.VCONN_VOLT2)
                        vconncurr = LSADC_Channel.VCONN_CURRENT2;

                    double dVconnPowerLimit = 1.5; // should not consume vconn power more than 1.5W 
                    double dVconnPowerLimit1 = 0.07; // should not consume vconn power more than 70mW 

                    double dMinValue = 0.0, dCenterFreq = 0.0;
                    double Vbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_VOLT, pdmsg.dStopTime + 0.5, 0.008, out dCenterFreq, out dMinValue, true);
                    double vconnCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)vconncurr, pdmsg.dStopTime + 0.5, 0.008, out dCenterFreq, out dMinValue, true);
                    double Vconn = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)objTestComm.VconnChnl, pdmsg.dStopTime + 0.5, 0.008, out dCenterFreq, out dMinValue, true);


                    // For example, VCONNvolt 5.0 accepts 4.5 to 5.5 V exclusive; outside that
                    // window this check reports EMPTY.
                    if (Vconn > (VCONNvolt - (VCONNvolt * errTolPercent)) && Vconn < (VCONNvolt + (VCONNvolt * errTolPercent)))
                    {
                        double vconnpwr = (Vconn * vconnCurrent);

                        double actualVal = vconnpwr;
                        // The power limit is 1.5 W plus 10%, so up to 1.65 W passes.
                        if (actualVal > dVconnPowerLimit + (dVconnPowerLimit * errTolPercent))
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("DUT consumed VCONN power > 1.5W at VCONN sourcing 2.7V");
                        }
                        else
                            testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.EMPTY);
                        testobj.UpdateTestDesc("Could not capture expected signal, verify capture and re-run if required.");
                    }


                    // Resets the outputs and resamples at the same stop-time offset for the second
                    // check.
                    dMinValue = 0.0f; dCenterFreq = 0.0f;
                    Vbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_VOLT, pdmsg.dStopTime + 0.5, 0.008, out dCenterFreq, out dMinValue, true);

                    vconnCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)vconncurr, pdmsg.dStopTime + 0.5, 0.008, out dCenterFreq, out dMinValue, true);
                    Vconn = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)objTestComm.VconnChnl, pdmsg.dStopTime + 0.5, 0.008, out dCenterFreq, out dMinValue, true);


                    if (Vconn > (VCONNvolt - (VCONNvolt * errTolPercent)) && Vconn < (VCONNvolt + (VCONNvolt * errTolPercent)))
                    {
                        double vconnpwr = (Vconn * vconnCurrent);

                        double actualVal = vconnpwr;
                        if (actualVal > dVconnPowerLimit + (dVconnPowerLimit * errTolPercent))
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("DUT consumed VCONN power > 1.5W at VCONN sourcing 5.5V");
                        }
                        else
                            testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.EMPTY);
                        testobj.UpdateTestDesc("Could not capture expected signal, verify capture and re-run if required.");
                    }

                    dMinValue = 0.0f; dCenterFreq = 0.0f;
                    Vbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_VOLT, pdmsg.dStopTime + 0.5, 0.008, out dCenterFreq, out dMinValue, true);

                    vconnCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)vconncurr, pdmsg.dStopTime + 0.5, 0.008, out dCenterFreq, out dMinValue, true);
                    Vconn = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)objTestComm.VconnChnl, pdmsg.dStopTime + 0.5, 0.008, out dCenterFreq, out dMinValue, true);


                    if (Vconn > (VCONNvolt - (VCONNvolt * errTolPercent)) && Vconn < (VCONNvolt + (VCONNvolt * errTolPercent)))
                    {
                        double vconnpwr = (Vconn * vconnCurrent);

                        double actualVal = vconnpwr;

                        // The third check uses the 70 mW limit plus 10%, accepting up to 0.077 W.
                        if (actualVal > dVconnPowerLimit1 + (dVconnPowerLimit1 * errTolPercent))
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("DUT consumed VCONN power > 70mW at VCONN sourcing 2V");
                        }
                        else
                            testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.EMPTY);
                        testobj.UpdateTestDesc("Could not capture expected signal, verify capture and re-run if required.");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.EMPTY);
                    testobj.UpdateTestDesc("Could not capture expected signal, verify capture and re-run if required.");
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "DPAltModeFactory->TC_11_3_1_ValidateVCONNVoltage() " + ex.ToString(), DebLogIdentifier.Default);
            }
            return retVal;
        }

        #endregion
        /// <summary>
        /// Collects every nonzero ParamValue from the elements of pdmsg's PDO list, in list order.
        /// Entry 0 is skipped because the loop starts at index 1. A null message, or a list with
        /// one entry or none, yields an empty list. On an exception, the values gathered so far are
        /// returned.
        /// </summary>
        public List<uint> GetSVIDList(PDMessage pdmsg)
        {
            List<uint> list = new List<uint>();
            try
            {
                if (pdmsg != null)
                {
                    if (pdmsg.PdoList.Count > 0)
                    {
                        for (int i = 1; i < pdmsg.PdoList.Count; i++)
                        {
                            {
                                for (int j = 0; j < pdmsg.PdoList[i].ElementList.Count; j++)
                                {
                                    uint code = pdmsg.PdoList[i].ElementList[j].ParamValue;
                                    if (code != 0)
                                    {
                                        list.Add(code);
                                    }

                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "DeterministicTestEngine->GetSVIDList() " + ex.ToString(), DebLogIdentifier.Default);
                return list;
            }

            return list;

        }

        /// <summary>
        /// Puts the tester through a detach sequence and reconfigures it in testermode. It then
        /// requests power and, for a live run, starts the ADC streamer before enabling the CC pin.
        /// When the caller passes ADCcnlList, VBUS_VOLT is appended to that same list. Exceptions
        /// are logged and end the sequence at the failing step.
        /// </summary>
        public void Simulate_PDC_Detach(string testname, List<LSADC_Channel> ADCcnlList = null,
           PsTestSelection psTest = null, ControllerConfigEnum testermode = ControllerConfigEnum.PD_Controller_Config, bool IsLiveRun = true)
        {
            try
            {
                // The two VSAFE_0V settings are applied before the status update reports the DUT
                // as detached.
                objTester.SetControllerConfiguration(ControllerConfigEnum.VSAFE_0V_PinA2B2);
                objTester.SetControllerConfiguration(ControllerConfigEnum.VSAFE_0V_PinA2B2CLR);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(System.DateTime.Now.ToLongTimeString() + ": port: (" + 1 + ") DUT is detached.", 0));
                objTestComm.WaitFor(10);
                objTester.SetControllerConfiguration(ControllerConfigEnum.EnableSubTicksOnPubVbus);
                objTestComm.WaitFor(20);
                objTester.SetControllerConfiguration(testermode);
                objTestComm.WaitFor(50);

                // The default supply selection is index 0 at 5 V and 0.1 A.
                if (psTest == null)
                {
                    psTest = new PsTestSelection(0, true);
                    psTest.Current = 0.1;
                    psTest.Voltage = 5;
                }
                // In PD controller mode the tester sends a fixed-supply request for position
                // PsIndex + 1, passing psTest.Current as both current values. In any other mode it
                // advertises source capabilities instead.
                if (psTest != null && testermode == ControllerConfigEnum.PD_Controller_Config)
                    objTester.RequestPacketSetting(USbRegCode.FixedSupply, (uint)(psTest.PsIndex + 1), psTest.Current, psTest.Current, false,
              false, false, false, Request_Cfg_Type.PD_RevV20, true);
                else
                    objTester.SetSourceCapabilities(2, 5, 3, 9, 3);

                objTestComm.WaitFor(50);
                // VBUS_VOLT is always added, so the streamer samples it even when the caller asks
                // for no channels; calling again with the same list adds it a second time.
                if (ADCcnlList == null)
                    ADCcnlList = new List<LSADC_Channel>();
                ADCcnlList.Add(LSADC_Channel.VBUS_VOLT);


                if (ADCcnlList != null && IsLiveRun)
                {
                    LSADC_Configuration lsadcPortConfig = new LSADC_Configuration();
                    lsadcPortConfig.PortA_Channels.AddRange(ADCcnlList);


                    // setGlob becomes true when any current channel, SBU voltage or CC-to-VBUS
                    // channel is in the list, and it is passed through to StartStreamer.
                    bool setGlob = false;
                   
                    if (ADCcnlList.Contains(LSADC_Channel.VCONN_CURRENT1) || ADCcnlList.Contains(LSADC_Channel.CC1_TO_VBUS) || ADCcnlList.Contains(LSADC_Channel.VCONN_CURRENT2) || ADCcnlList.Contains(LSADC_Channel.VBUS_CURRENT))
                        setGlob = true;
                    if (ADCcnlList.Contains(LSADC_Channel.SBU2_VOLT) || ADCcnlList.Contains(LSADC_Channel.SBU1_VOLT) || ADCcnlList.Contains(LSADC_Channel.CC2_TO_VBUS))
                        setGlob = true;
                    // The streamer is started only when its CC line thread is not yet running, so
                    // a stream that is already running keeps its channel list.
                    if (objTestComm.m_StrmSrv.m_CClinethread == null)
                        objTestComm.m_StrmSrv.StartStreamer(testname, ADCcnlList, 1000, false, false, false, setGlob, true, true);
                    objTestComm.WaitFor(1000);
                }
                // The CC pin is enabled last, with Ra when ModuleHelper.Enable_Ra is set.
                if (ModuleHelper.Enable_Ra) { objTester.SetControllerConfiguration(ControllerConfigEnum.EnableCCPinRa); }
                else
                    objTester.SetControllerConfiguration(ControllerConfigEnum.EnableCCPin);
                objTestComm.WaitFor(1000);

            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "DPAltModeFactory-> Simulate_PDC_Detach()" + ex.ToString(), DebLogIdentifier.Default);

            }

        }
    }
}
