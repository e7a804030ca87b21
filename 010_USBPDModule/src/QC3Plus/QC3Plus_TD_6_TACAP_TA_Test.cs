/*
 * Judges a device's response to a QC3+ handshake, using the tester's captured assertion messages
 * and the VBUS, D+ and D- ADC data. Configure selects the tester configuration for this case.
 * Validate then walks the captured messages in order: float D+ and D-, drive D+, drive D- high, a
 * D+ pulse train, a D- pulse train, a combined pulse train, and then D+ and D- returned to HiZ.
 * After each message it checks a VBUS average or a timing against fixed windows. Most steps are
 * nested, so a missing message marks that step Incomplete and skips everything after it. Every
 * added step goes into ObjTestCaseDetails.TestResultObject, which Validate returns.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;
namespace USB_PDModule.QC3Plus
{
    /// <summary>
    /// One compliance test case, run through the TestCase base by calling Configure and then
    /// Validate.
    /// </summary>
    class QC3Plus_TD_6_TACAP_TA_Test : TestCase
    {
         /// <summary>
         /// Supplies objQC3Helper, which both pulse-train checks use for edge lists, the 30 ms
         /// pulse-range check, time formatting and timeOffsetForPulse.
         /// </summary>
         QC3Plus_Factory objQC3Plus = null;
         /// <summary>
         /// Finds tester assertion messages by data line (DP or DM) and operation (Float, Drive,
         /// UseHiZ, NoUse, PulseStart, PulseStop, and so on).
         /// </summary>
         QC_Legacy_Factory ObjQcLegacy = null;
         /// <summary>
         /// Stays NONE and is only passed to the QC_Legacy_Factory constructor.
         /// </summary>
         USBPDDeviceType usbdevice = USBPDDeviceType.NONE;

        /// <summary>
        /// Both factories are built once here and reused on every Validate call.
        /// </summary>
        public QC3Plus_TD_6_TACAP_TA_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            // Built from the base's ObjCommonConfi, while the line below passes the constructor
            // argument directly.
            objQC3Plus = new QC3Plus_Factory(ObjCommonConfi);
            // Field initializers run before the constructor body, so usbdevice is still NONE when
            // it is passed here.
            ObjQcLegacy = new QC_Legacy_Factory(usbdevice, objCommonConfi);
        }

        /// <summary>
        /// Sends a per-case configuration to the tester before capture, so the messages Validate
        /// looks for come from the matching sequence.
        /// </summary>
        public override bool Configure()
        {
            // Stays true on every path, so the caller sees success even when the tester call
            // throws.
            bool functionReturnValue = true;
            try
            {
                // The tester configuration index is derived from the test case enum by subtracting
                // START_QC3Plus. Renumbering the enum changes the configuration sent to the tester.
                ObjCommonConfi.objTester.QC3_Plus_Test_Configuration((int)ObjTestCaseDetails.TestCaseEnum - (int)ComplianceTestEnum.START_QC3Plus);
            }
            catch (Exception ex)
            {
                // The exception is only logged, and execution falls through to return true.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Configure-->>" + ex.ToString(), DebLogIdentifier.None);
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Builds the step results from the captured messages and the VBUS readings, and returns
        /// the shared result object with every step added along the reached path.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                // Used only to test for an empty capture; every lookup below reads
                // GetAssertionMsgs again.
                List<PDMessage> listmsg = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs;
                // The step objects are all created up front, but a step only appears in the report
                // once AddTest is called on it. Steps 11 and 17 are never added.
                PDTestResult objStep1 = new PDTestResult("Step1 - Float D+ and Float D-", "");
                PDTestResult objStep2 = new PDTestResult("Step2 - Check the Vbus is 5V", "");
                PDTestResult objStep3 = new PDTestResult("Step3 ", "");
                PDTestResult objStep4 = new PDTestResult("Step4 ", "");
                PDTestResult objStep5 = new PDTestResult("Step5 - Measure the Vbus Value", "");
                PDTestResult objStep6 = new PDTestResult("Step6 - QC3 Authentication - D+ Pulse Train", "");
                PDTestResult objStep7 = new PDTestResult("Step7 - Check the Vbus Range", "");
                PDTestResult objStep8 = new PDTestResult("Step8 ", "");
                PDTestResult objStep9 = new PDTestResult("Step9 - QC3 Authentication - D- Pulse Train", "");

                PDTestResult objStep10 = new PDTestResult("Step10 - Check the Vbus Range", "");

                PDTestResult objStep11 = new PDTestResult("Step11 ", "");
                PDTestResult objStep12 = new PDTestResult("Step12 - Check vbus voltage is in 5.7V ~ 6.3V", "");

                PDTestResult objStep14 = new PDTestResult("Step14 ", "");
                PDTestResult objStep15 = new PDTestResult("Step15 ", "");
                PDTestResult objStep16 = new PDTestResult("Step16 ", "");
                PDTestResult objStep17 = new PDTestResult("Step17 ", "");
                PDTestResult objStep18 = new PDTestResult("Step18 - Check SRC Cap level", "");
                PDTestResult objStep19 = new PDTestResult("Step19 - Check TACAP_TA range", "");
                PDTestResult objStep20 = new PDTestResult("Step20 - Check Vbus voltage is in vSafe5V range", "");
                PDTestResult objStep21 = new PDTestResult("Step21 ", "");
                PDTestResult objStep22 = new PDTestResult("Step22 - Verify Vbus voltage", "");
                PDTestResult objStep24 = new PDTestResult("Step24 ", "");
                PDTestResult objStep25 = new PDTestResult("Step25 - Verify vbus voltage is in vSafe5v", "");

                // With no captured assertion messages, the whole test is marked Incomplete and no
                // step is added.
                if (listmsg.Count > 0)
                {
                    // One Edge instance is shared by the D+ pulse-train edge check (step 6) and
                    // the D- one (step 9).
                    Edge edge = new Edge(1.5, 0.1, EdgeType.ConsectiveLSADCEdge);

                    // Passing 0 and 0 for the last two arguments looks up the float messages
                    // without an index constraint. Both must be present for step 1 to pass.
                    var dplusMsg4 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.Float, 0, 0);
                    var dminusMsg4 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.Float, 0, 0);

                    // The float step records only the D+ message as its packet, although both
                    // lines must have been floated.
                    if (dminusMsg4 != null && dplusMsg4 != null)
                    {
                        objStep1.UpdateTestResult(TestResult.Pass);
                        objStep1.MapPacketDetails(dplusMsg4);
                        ObjTestCaseDetails.TestResultObject.AddTest(objStep1);

                        // The vSafe5V limits come from PDSpecLimits. The same two limits are used
                        // again for step 25 at the end.
                        double min = PDSpecLimits.vSafe5V_Min;
                        double max = PDSpecLimits.vSafe5V_Max;
                        // VBUS is averaged at the stop time of the D- float message, with a 0.010
                        // window argument. vbusAvg is reused at step 22 as the base for that
                        // step's window.
                        double vbusAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, dminusMsg4.dStopTime, .010, true);

                        // The bounds are inclusive, so a reading exactly on vSafe5V_Min or
                        // vSafe5V_Max passes.
                        if (vbusAvg >= min && vbusAvg <= max)
                            objStep2.UpdateTestResult(TestResult.Pass);
                        else
                            objStep2.UpdateTestResult(TestResult.Fail);
                        // Values are rounded to 3 decimal places for display only. The pass/fail
                        // comparison above uses the unrounded value.
                        objStep2.UpdateTestDesc("Measured Vbus Voltage value: " + Math.Round(vbusAvg,3) +"V " + "at time: "
                                                + objQC3Plus.objQC3Helper.GetValueFormat(dminusMsg4.dStopTime,6) + "s." + " Expected range(" + min + "~" + max + ")V");
                        objStep2.MapPacketDetails(dminusMsg4.dStopTime);
                        ObjTestCaseDetails.TestResultObject.AddTest(objStep2);

                        // A found D+ Drive message passes step 3. If none is found, step 3 is
                        // marked Incomplete with the 0.6V message and validation stops.
                        var dplusdrivemsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.Drive, 0, 0);

                        if (dplusdrivemsg != null)
                        {
                            objStep3.UpdateTestResult(TestResult.Pass);
                            objStep3.MapPacketDetails(dplusdrivemsg);
                            ObjTestCaseDetails.TestResultObject.AddTest(objStep3);

                            // This looks up the DriveHigh operation on D-. Its absence is reported
                            // as a failure to apply 3.3V on D-.
                            var dminusMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.DriveHigh, 0, 0);

                            if (dminusMsg != null)
                            {
                                objStep4.UpdateTestResult(TestResult.Pass);
                                objStep4.MapPacketDetails(dminusMsg);
                                ObjTestCaseDetails.TestResultObject.AddTest(objStep4);

                                // VBUS is sampled 10 ms after the D- drive stops. This value is
                                // the reference for step 10, whose window is this reading plus or
                                // minus 0.1 V.
                                double vbusAvgWaitFor10ms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, dminusMsg.dStopTime + .010, .010, true);
                                // Step 5 always passes, because it only records the measurement
                                // for later comparison.
                                objStep5.UpdateTestResult(TestResult.Pass);
                                objStep5.UpdateTestDesc("Measured Vbus Voltage value: " + Math.Round(vbusAvgWaitFor10ms,3) +"V " + "at time: "
                                                        + objQC3Plus.objQC3Helper.GetValueFormat(dminusMsg.dStopTime + 0.010,6) + "s");
                                objStep5.MapPacketDetails(dminusMsg.dStopTime + 0.010);
                                ObjTestCaseDetails.TestResultObject.AddTest(objStep5);

                                // The D+ UseHiZ start and D+ NoUse stop bound the D+ pulse-train
                                // window. Both are needed, or step 6 is marked Incomplete.
                                var dplususeMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.UseHiZ, 0, 0);
                                var dplusnouse = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.NoUse, 0, 0);

                                if (dplusnouse != null && dplususeMsg != null)
                                {
                                    // Times are in seconds, as the "s" suffix in the step
                                    // descriptions shows.
                                    double startTimems = dplususeMsg.dStartTime;
                                    double stopTimems = dplusnouse.dStopTime;

                                    double Strobeposition = stopTimems - startTimems;
                                    Boolean isPositive;
                                    double EdgetimeofPositive;
                                    // The edge search window opens 0.1 s before the UseHiZ start.
                                    // GetEdgeList is given objStep6 so it can fill in that step's
                                    // result before the step is added.
                                    objQC3Plus.objQC3Helper.GetEdgeList(objStep6, LSADC_Channel.DP, startTimems - .1, stopTimems, edge, .0025, .0025, 16, out isPositive, out EdgetimeofPositive);
                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep6);

                                    // After the D+ pulse train, VBUS must settle between 7.4 and 9
                                    // V inclusive.
                                    double min7 = 7.4;
                                    double max7 = 9;
                                    // VBUS is sampled 20 ms after the D+ NoUse stop, with a 0.05
                                    // window argument, which is wider than the other samples here.
                                    double vbusAvgAftr10ms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, dplusnouse.dStopTime + .020, 0.05, true);
                                    if (vbusAvgAftr10ms >= min7 && vbusAvgAftr10ms <= max7)
                                        objStep7.UpdateTestResult(TestResult.Pass);
                                    else
                                        objStep7.UpdateTestResult(TestResult.Fail);
                                    objStep7.UpdateTestDesc("Measured Vbus Voltage value: " + Math.Round(vbusAvgAftr10ms,3) +"V " + "at time: "
                                                            + objQC3Plus.objQC3Helper.GetValueFormat(dplusnouse.dStopTime + .020,6) + "s." + " Expected range(" + min7 + "~" + max7 + ")V");
                                    objStep7.MapPacketDetails(dplusnouse.dStopTime + .020);
                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep7);

                                    // The D- UseHiZ start marks the end of the gap checked in step
                                    // 8 and the start of the D- pulse-train window for step 9.
                                    var dminususeMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.UseHiZ, 0, 0);
                                    var dminusnouseMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.NoUse, 0, 0);

                                    // Without a D- UseHiZ message, step 9 is marked Incomplete and
                                    // validation stops here.
                                    if (dminususeMsg != null)
                                    {
                                        objStep8.MapPacketDetails(dplusnouse.dStopTime, dminususeMsg.dStartTime);
                                        // The gap from the D+ NoUse stop to the D- UseHiZ start
                                        // must fall within 0.095 to 0.097 s. For example, 0.0962 s
                                        // passes, and 0.098 s marks step 8 Incomplete. Step 8 is
                                        // still added, and validation continues either way.
                                        double useMsgdelay = Math.Abs(dplusnouse.dStopTime - dminususeMsg.dStartTime);

                                        if (useMsgdelay < 0.095 || useMsgdelay > 0.097)
                                        {
                                            objStep8.UpdateTestDesc("Tester failed to waitFor 100ms");
                                            objStep8.UpdateTestResult(TestResult.Incomplete);
                                        }
                                        else
                                        {
                                            objStep8.UpdateTestResult(TestResult.Pass);
                                        }
                                        ObjTestCaseDetails.TestResultObject.AddTest(objStep8);


                                        // A missing D- NoUse stop marks step 9 Incomplete. This
                                        // uses the same D+ wording as the other branch.
                                        if (dminusnouseMsg != null)
                                        {
                                            double Ntimems = dminususeMsg.dStartTime;
                                            double nouseMsgstopTimems_ = dminusnouseMsg.dStopTime;

                                            double StrobepositionN = dminusnouseMsg.dStopTime - dminususeMsg.dStartTime;
                                            Boolean isPositiveN;
                                            double EdgetimeofPositiveN;

                                            // This mirrors the step 6 call on the DM channel, with
                                            // the window starting 0.1 s before the D- UseHiZ
                                            // start.
                                            objQC3Plus.objQC3Helper.GetEdgeList(objStep9, LSADC_Channel.DM, Ntimems - .1, nouseMsgstopTimems_, edge, .0025, .0025, 16, out isPositiveN, out EdgetimeofPositiveN);
                                            ObjTestCaseDetails.TestResultObject.AddTest(objStep9);

                                            // The packet span for step 9 runs 20 ms past the NoUse
                                            // stop. This mapping happens after the step has
                                            // already been added.
                                            objStep9.MapPacketDetails(dminususeMsg.dStartTime, dminusnouseMsg.dStopTime + .020);

                                            // VBUS is sampled 45 ms after the D- pulse train. The
                                            // D- pulse train must bring VBUS back to the step 5
                                            // level.
                                            double minuusMsgVddAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, dminusnouseMsg.dStopTime + .045, .010, true);
                                            // This is a relative window. For example, if step 5
                                            // measured 5.00 V, step 10 passes only for readings
                                            // from 4.90 V to 5.10 V inclusive.
                                            double lowerlimit = vbusAvgWaitFor10ms - 0.1;
                                            double upperlimit = vbusAvgWaitFor10ms + 0.1;
                                            if (minuusMsgVddAvg >= lowerlimit && minuusMsgVddAvg <= upperlimit)
                                                objStep10.UpdateTestResult(TestResult.Pass);
                                            else
                                                objStep10.UpdateTestResult(TestResult.Fail);
                                            objStep10.UpdateTestDesc("Measured Vbus Voltage value: " + Math.Round(minuusMsgVddAvg,3) +"V " + "at time: "
                                                                     + objQC3Plus.objQC3Helper.GetValueFormat(dminusnouseMsg.dStopTime + .045,6) + "s. " + "Expected range("
                                                                     + Math.Round(lowerlimit,3) + "~" + Math.Round(upperlimit,3) + ")V");
                                            ObjTestCaseDetails.TestResultObject.AddTest(objStep10);

                                            // VBUS is sampled 100 ms after the D- NoUse stop, with
                                            // a 0.020 window argument, and checked against a fixed
                                            // 5.7 to 6.3 V band.
                                            double nouseMsgVddAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, dminusnouseMsg.dStopTime + .1, .020, true);
                                            // The packet time is the same in both branches; only
                                            // the result differs.
                                            if (nouseMsgVddAvg >= 5.7 && nouseMsgVddAvg <= 6.3)
                                            {
                                                objStep12.UpdateTestResult(TestResult.Pass);
                                                objStep12.MapPacketDetails(dminusnouseMsg.dStopTime + .100);
                                            }
                                            else
                                            {
                                                objStep12.UpdateTestResult(TestResult.Fail);
                                                objStep12.MapPacketDetails(dminusnouseMsg.dStopTime + .100);
                                            }
                                            objStep12.UpdateTestDesc("Measured Vbus voltage is : " + ModuleHelper.FormatVolt(Math.Round(nouseMsgVddAvg, 4), Units.e_MilliVoltage) +
                                                                    " at time " + ModuleHelper.FormatTime(objQC3Plus.objQC3Helper.GetValueFormat(dminusnouseMsg.dStopTime + 0.1, 6), Units.e_Millisecond) + " s. Expected range[5.7V ~ 6.3V]");
                                            ObjTestCaseDetails.TestResultObject.AddTest(objStep12);


                                            // The combined pulse train is bounded by a PulseStart
                                            // on DP and a PulseStop on DM. If either is missing,
                                            // step 14 is marked Incomplete and nothing after it is
                                            // checked.
                                            var dmUseMsgqh = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.PulseStart, 0, 0);
                                            var dmNouseMsgqh = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.PulseStop, 0, 0);

                                            // Validate_30msPulseRange fills steps 15 and 16 over a
                                            // window starting 0.1 s before the PulseStart. If it
                                            // returns false, only those two steps are added.
                                            if (dmUseMsgqh == null || dmNouseMsgqh == null)
                                            {
                                                objStep14.UpdateTestResult(TestResult.Incomplete);
                                                objStep14.UpdateTestDesc("Tester failed to perform the QC3 pulse train on D+ and D-");
                                                ObjTestCaseDetails.TestResultObject.AddTest(objStep14);
                                            }
                                            else if (objQC3Plus.objQC3Helper.Validate_30msPulseRange(objStep15, objStep16, dmUseMsgqh.dStartTime - .1, dmNouseMsgqh.dStopTime, true))
                                            {
                                                // This is the gap between the end of the D- pulse
                                                // train and the start of the combined pulse train.
                                                double diffInTime = dmUseMsgqh.dStartTime - dminusnouseMsg.dStopTime;
                                                diffInTime -= 0.1;//included that time from previous message

                                                // The gap must be 0.350 to 0.380 s after subtracting
                                                // 0.1. For example, a PulseStart at 2.000 s and a D-
                                                // NoUse stop at 1.530 s give 0.470 − 0.1 = 0.370,
                                                // which passes. Steps 15 and 16 are added only on
                                                // this path.
                                                if (diffInTime >= 0.350 && diffInTime <= 0.380)
                                                {
                                                    objStep14.UpdateTestResult(TestResult.Pass);
                                                    objStep14.MapPacketDetails(dmUseMsgqh.dStartTime);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep14);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep15);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep16);

                                                    // VBUS is sampled 30 ms after the combined train
                                                    // stops. It is accepted in any of three bands: 7 V,
                                                    // 8 V or 9 V, each ±5%, giving 6.65–7.35, 7.6–8.4
                                                    // and 8.55–9.45.
                                                    double vbusAvg16ms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, dmNouseMsgqh.dStopTime + .03, .010, true);
                                                    if (vbusAvg16ms >= 6.65 && vbusAvg16ms <= 7.35)
                                                        objStep18.UpdateTestResult(TestResult.Pass);
                                                    else
                                                    {
                                                        if (vbusAvg16ms >= 7.6 && vbusAvg16ms <= 8.4)
                                                        {
                                                            objStep18.UpdateTestResult(TestResult.Pass);
                                                        }
                                                        else
                                                        {
                                                            if (vbusAvg16ms >= 8.55 && vbusAvg16ms <= 9.45)
                                                                objStep18.UpdateTestResult(TestResult.Pass);
                                                            else
                                                                objStep18.UpdateTestResult(TestResult.Fail);
                                                        }
                                                    }
                                                    objStep18.UpdateTestDesc("Measured SRC cap value is " + Math.Round(vbusAvg16ms, 3) + " V " + "at time " +
                                                                            ModuleHelper.FormatTime(objQC3Plus.objQC3Helper.GetValueFormat(dmNouseMsgqh.dStopTime + 0.03, 6), Units.e_Millisecond));
                                                    objStep18.MapPacketDetails(dmNouseMsgqh.dStopTime + .030);

                                                    // The level check below uses 7.0 V ± 0.35 (6.65 V)
                                                    // as the threshold for when the raised level is
                                                    // first reached.
                                                    bool result_plus_19 = false;
                                                    double expectedlevel = 7.0;
                                                    double ExplowerLimit = expectedlevel - 0.35;
                                                    double ExpUpperlimit = expectedlevel + 0.35;
                                                    // This looks for the VBUS crossing of 6.65 V within
                                                    // 0.035 s after the combined train stops. The code
                                                    // treats a returned 0 as "no crossing found".
                                                    double tacap_starttime = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue((int)LSADC_Channel.VBUS, dmNouseMsgqh.dStopTime, .035, ExplowerLimit, true);
                                                    // This defaults to 30 ms after the train. It is
                                                    // replaced by the measured crossing time when one is
                                                    // found, so step 19 times from the actual rise.
                                                    double expectedtime = dmNouseMsgqh.dStopTime + 0.03;

                                                    // A 0 here sets step 18 to Fail after the band check
                                                    // above has already set its result, and replaces its
                                                    // description.
                                                    if (tacap_starttime == 0)
                                                    {
                                                        objStep18.UpdateTestResult(TestResult.Fail);
                                                        objStep18.UpdateTestDesc("Source Cap value not incremented to expected value within 30ms," +
                                                             " Measured from " + dmNouseMsgqh.dStopTime + " to " + (dmNouseMsgqh.dStopTime + 0.35) + "s");
                                                    }
                                                    else
                                                    {
                                                        objStep18.UpdateTestResult(TestResult.Pass);
                                                        // expectedtime now holds the crossing time, which is
                                                        // the start point for the hold-time search in step
                                                        // 19.
                                                        expectedtime = tacap_starttime;
                                                    }
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep18);

                                                    // The threshold is narrowed to 7.0 ± 0.3. Only the
                                                    // lower value, 6.7 V, is used, as the level VBUS
                                                    // must drop through to end the hold period.
                                                    ExplowerLimit = expectedlevel - 0.3;
                                                    ExpUpperlimit = expectedlevel + 0.3;
                                                    double uuttime = 0;
                                                    double uuttime1 = 0;

                                                    // Both calls search 0.3 s from expectedtime for 6.7
                                                    // V, with the last flag false and then true. Step 19
                                                    // fails if neither call returns a nonzero time.
                                                    uuttime = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue((int)LSADC_Channel.VBUS, expectedtime, .300, ExplowerLimit, false);
                                                    uuttime1 = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue((int)LSADC_Channel.VBUS, expectedtime, .3, ExplowerLimit, true);

                                                    // If neither search finds a crossing, VBUS stayed at
                                                    // the raised level for the whole 0.3 s window, so
                                                    // step 19 fails.
                                                    if (uuttime == 0 && uuttime1 == 0)
                                                    {
                                                        objStep19.UpdateTestResult(TestResult.Fail);
                                                        objStep19.UpdateTestDesc("UUT maintained the Src Voltage more than the expected range, Time measured from " + expectedtime + " to "
                                                                                 + (expectedtime + 0.3));
                                                    }
                                                    else
                                                    {
                                                        double finaldif = 0;
                                                        // The result of the first call is preferred. The
                                                        // second is used only when the first returned 0.
                                                        if (uuttime > 0)
                                                            finaldif = Math.Abs(expectedtime - uuttime);
                                                        else
                                                            finaldif = Math.Abs(expectedtime - uuttime1);

                                                        // The hold time must be 0.2 to 0.25 s. For example,
                                                        // expectedtime 3.030 s and a crossing at 3.250 s
                                                        // give 0.220 s, which passes; a crossing at 3.300 s
                                                        // gives 0.270 s, which fails.
                                                        if (finaldif >= 0.2 && finaldif <= 0.25)
                                                            objStep19.UpdateTestResult(TestResult.Pass);
                                                        else
                                                            objStep19.UpdateTestResult(TestResult.Fail);
                                                        objStep19.UpdateTestDesc("UUT maintain source voltage range for " + finaldif + "s, Expected range is min(200ms) to max(250ms)," +
                                                            " Time measured from " + expectedtime + " to " + (expectedtime + 0.3));
                                                    }
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep19);

                                                    // VBUS is sampled 270 ms after the combined train
                                                    // stops, with a 0.030 window argument. By then the
                                                    // raised level should have ended, so it must be back
                                                    // in 4.75 to 5.5 V.
                                                    double MaitianLevel = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, dmNouseMsgqh.dStopTime + 0.27, 0.030, true);
                                                    if (MaitianLevel >= 4.75 && MaitianLevel <= 5.5)
                                                    {
                                                        objStep20.UpdateTestResult(TestResult.Pass);
                                                        objStep20.MapPacketDetails(dmNouseMsgqh.dStopTime + .270);
                                                    }
                                                    else
                                                    {
                                                        objStep20.UpdateTestResult(TestResult.Fail);
                                                        objStep20.MapPacketDetails(dmNouseMsgqh.dStopTime + .270);
                                                    }
                                                    objStep20.UpdateTestDesc("Measured vbus voltage is : " + Math.Round(MaitianLevel, 3) + " V " + "at time " +
                                                                           ModuleHelper.FormatTime(objQC3Plus.objQC3Helper.GetValueFormat(dmNouseMsgqh.dStopTime + 0.270, 6), Units.e_Millisecond) + ". Expected range[4.75V ~ 5.5V].");
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep20);

                                                    // This passes the PulseStop message's
                                                    // ActualGlobalIndex where the earlier D+ UseHiZ
                                                    // lookup passed 0. A missing message marks step 21
                                                    // Incomplete, but step 24 is still checked.
                                                    var dplusqh = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.UseHiZ, dmNouseMsgqh.ActualGlobalIndex, 0);
                                                    if (dplusqh != null)
                                                    {
                                                        objStep21.UpdateTestResult(TestResult.Pass);
                                                        objStep21.MapPacketDetails(dplusqh.dStartTime);
                                                        ObjTestCaseDetails.TestResultObject.AddTest(objStep21);
                                                        // VBUS is sampled 60 ms after the D+ HiZ message
                                                        // stops.
                                                        double dplusqhvbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, dplusqh.dStopTime + 0.06, .010, true);
                                                        // The window is relative to the step 2 reading. For
                                                        // example, a step 2 reading of 5.00 V gives an
                                                        // expected range of 5.45 to 5.75 V.
                                                        double lowerlimit1 = (vbusAvg + 0.45);
                                                        double upperlimt1 = (vbusAvg + 0.75);

                                                        if (dplusqhvbus >= lowerlimit1 && dplusqhvbus <= upperlimt1)
                                                        {
                                                            objStep22.UpdateTestResult(TestResult.Pass);
                                                        }
                                                        else
                                                        {
                                                            objStep22.UpdateTestResult(TestResult.Fail);
                                                        }
                                                        objStep22.UpdateTestDesc("Measured Vbus voltage : " + Math.Round(dplusqhvbus, 3) + "V." + " Expected range[" + Math.Round(lowerlimit1, 4) + "V ~ "
                                                            + Math.Round(upperlimt1, 4) + "V]");
                                                        ObjTestCaseDetails.TestResultObject.AddTest(objStep22);
                                                    }
                                                    else
                                                    {
                                                        objStep21.UpdateTestResult(TestResult.Incomplete);
                                                        objStep21.UpdateTestDesc("Tester failed to apply 3.3V on D+");
                                                        ObjTestCaseDetails.TestResultObject.AddTest(objStep21);
                                                    }

                                                    // This is the same indexed lookup as for D+, here on
                                                    // the DM line.
                                                    var dmdriveqh = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.UseHiZ, dmNouseMsgqh.ActualGlobalIndex, 0);
                                                    if (dmdriveqh != null)
                                                    {
                                                        objStep24.UpdateTestResult(TestResult.Pass);
                                                        objStep24.MapPacketDetails(dmdriveqh.dStartTime);
                                                        ObjTestCaseDetails.TestResultObject.AddTest(objStep24);

                                                        // The sample offset after the DM HiZ stop comes from
                                                        // the helper's timeOffsetForPulse. Step 25 then
                                                        // requires VBUS to be back within vSafe5V.
                                                        double dmVddqhvbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, dmdriveqh.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, .010, true);

                                                        if (dmVddqhvbus >= (PDSpecLimits.vSafe5V_Min) && dmVddqhvbus <= (PDSpecLimits.vSafe5V_Max))
                                                        {
                                                            objStep25.UpdateTestResult(TestResult.Pass);
                                                        }
                                                        else
                                                        {
                                                            objStep25.UpdateTestResult(TestResult.Fail);
                                                        }
                                                        objStep25.UpdateTestDesc("Measured Vbus voltage : " + Math.Round(dmVddqhvbus, 3) + "V." + " Expected range[" + PDSpecLimits.vSafe5V_Min +
                                                             "V ~ " + PDSpecLimits.vSafe5V_Max + "V]," + " at time " + objQC3Plus.objQC3Helper.GetValueFormat(dmdriveqh.dStopTime + 0.016, 6) + "s");
                                                        ObjTestCaseDetails.TestResultObject.AddTest(objStep25);
                                                    }
                                                    else
                                                    {
                                                        objStep24.UpdateTestResult(TestResult.Incomplete);
                                                        objStep24.UpdateTestDesc("Tester failed to apply 3.3V on D+");
                                                        ObjTestCaseDetails.TestResultObject.AddTest(objStep24);
                                                    }
                                                }
                                                else
                                                {
                                                    // The measured gap is still in seconds here, after
                                                    // the 0.1 subtraction.
                                                    objStep14.UpdateTestResult(TestResult.Incomplete);
                                                    objStep14.UpdateTestDesc("Tester not waited for 370ms after applying D- pulse. MEasured time delay " + diffInTime + "ms");
                                                    objStep14.MapPacketDetails(dmUseMsgqh.dStartTime);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep14);
                                                }
                                            }
                                            else
                                            {
                                                // The pulse-range check has already set these two
                                                // steps' results; only they are added, without step
                                                // 14.
                                                ObjTestCaseDetails.TestResultObject.AddTest(objStep15);//Strobe Updation
                                                ObjTestCaseDetails.TestResultObject.AddTest(objStep16);//Edge Updation
                                            }
                                        }
                                        else
                                        {
                                            objStep9.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                            objStep9.UpdateTestResult(TestResult.Incomplete);
                                            ObjTestCaseDetails.TestResultObject.AddTest(objStep9);
                                        }
                                    }
                                    else
                                    {
                                        // This is reached when no D- UseHiZ message exists, so
                                        // neither step 8 nor step 9's edge check has run.
                                        objStep9.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                        objStep9.UpdateTestResult(TestResult.Incomplete);
                                        ObjTestCaseDetails.TestResultObject.AddTest(objStep9);
                                    }
                                }
                                else
                                {
                                    // No D+ UseHiZ/NoUse pair was found, so the D+ pulse train
                                    // could not be bounded and nothing after step 5 runs.
                                    objStep6.UpdateTestResult(TestResult.Incomplete);
                                    objStep6.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep6);
                                }
                            }
                            else
                            {
                                // Step 3 has already been added as Pass. Only step 4 is added as
                                // Incomplete, and validation stops.
                                objStep4.UpdateTestDesc("Tester failed to apply 3.3V in D-");
                                objStep4.UpdateTestResult(TestResult.Incomplete);
                                ObjTestCaseDetails.TestResultObject.AddTest(objStep4);
                            }
                        }
                        else
                        {
                            objStep3.UpdateTestDesc("Tester failed to apply 0.6V in D+");
                            objStep3.UpdateTestResult(TestResult.Incomplete);
                            ObjTestCaseDetails.TestResultObject.AddTest(objStep3);
                        }
                    }
                    else
                    {
                        // If either float message is missing, only step 1 is reported, as
                        // Incomplete.
                        objStep1.UpdateTestDesc("Tester failed to float D+ and D-");
                        objStep1.UpdateTestResult(TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.AddTest(objStep1);
                    }
                }
                else
                {
                    // This sets the overall result directly rather than adding a step, since no
                    // capture data exists to judge.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Verify the signal capture and confirm the failure");
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, so the steps added before the throw are still
                // returned without an error result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Validate-->>" + ex.ToString(), DebLogIdentifier.None);
            }
            // The same shared object that AddTest filled on this run is returned.
            return (ObjTestCaseDetails.TestResultObject);
        }

    }
}
