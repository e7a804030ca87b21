/*
 * Runs one QC3Plus compliance case by walking a recorded sequence of tester events on D+ and D-
 * and checking Vbus readings at the times of those events. Configure must run before Validate: it
 * selects the tester setup, and Validate then reads the assertion messages that the stream service
 * captured. Validate finds each event with the legacy factory, reads Vbus at offsets from the
 * event's start or stop time, and adds one PDTestResult per step to the shared TestResultObject. A
 * missing event marks that step INCOMPLETE and stops the walk, so later steps are never added.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.QC3Plus
{
    /// <summary>
    /// Each instance holds two helper factories built from the same common configuration, and both
    /// Configure and Validate use it through the base class properties ObjCommonConfi and
    /// ObjTestCaseDetails.
    /// </summary>
    class QC3Plus_TD_5_TAdetection_TA_Test : TestCase
    {
        /// <summary>
        /// Supplies objQC3Helper, which Validate uses for edge-list checks, time formatting, the
        /// pulse time offset and the QC3P capability check.
        /// </summary>
        QC3Plus_Factory objQC3Plus = null;
        /// <summary>
        /// Finds captured events by data channel and operation, and also gives the last matching
        /// pulse for the final Vbus check.
        /// </summary>
        QC_Legacy_Factory ObjQcLegacy = null;
        /// <summary>
        /// Field initializers run before the constructor body, so this instance already exists when
        /// it is handed to the legacy factory below.
        /// </summary>
        USBPDDeviceType usbdevice = new USBPDDeviceType();
        /// <summary>
        /// Both factories are built here, so they are ready before the framework calls Configure or
        /// Validate.
        /// </summary>
        public QC3Plus_TD_5_TAdetection_TA_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            // Uses the base class property ObjCommonConfi, which at this point holds the
            // configuration passed to the constructor.
            objQC3Plus = new QC3Plus_Factory(ObjCommonConfi);
            // Takes the constructor parameter directly along with the device type field set above.
            ObjQcLegacy = new QC_Legacy_Factory(usbdevice,objCommonConfi);
        }
        /// <summary>
        /// Returns true even when the tester call throws; in that case the exception is only
        /// written to the debug log, and Validate then finds whatever the capture holds.
        /// </summary>
        public override bool Configure()
        {
            // Nothing in the method sets this to false, so it is the fixed return value.
            bool isConfigured = true;
            try
            {
                // The tester configuration index is the test case enum value minus a fixed offset
                // of START_QC3Plus. Renumbering or reordering the enum changes which configuration the
                // tester loads.
                ObjCommonConfi.objTester.QC3_Plus_Test_Configuration((int)ObjTestCaseDetails.TestCaseEnum - (int)ComplianceTestEnum.START_QC3Plus);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Configure-->>" + ex);
            }
            return isConfigured;
        }
        /// <summary>
        /// Steps are nested so that each check runs only when the events it depends on were found.
        /// The final result object is returned from the early exit after the capability check and
        /// from the end of the method, and it is also returned when an exception occurs, holding
        /// only the steps added before that point.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                // An empty list means nothing was captured, and the whole case is then marked
                // INCOMPLETE without adding any step.
                List<PDMessage> assertionMsgs = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs;
                // Every step object is created up front with an empty description. A step appears
                // in the result only when AddTest is called for it on the path actually taken.
                PDTestResult Step1 = new PDTestResult("Step1 - Float D+ and Float D-", "");
                PDTestResult Step2 = new PDTestResult("Step2 - Check the Vbus is 5V", "");
                PDTestResult Step3 = new PDTestResult("Step3 ", "");
                PDTestResult Step4 = new PDTestResult("Step4 ", "");
                PDTestResult Step5 =  new PDTestResult("Step5 - Measure the Vbus Value", "");
                PDTestResult Step6 = new PDTestResult("Step6 - QC3 Authentication - D+ Pulse Train", "");
                PDTestResult Step7 = new PDTestResult("Step7 - Check the Vbus Range", "");
                PDTestResult Step8 = new PDTestResult("Step8 ", "");
                PDTestResult Step9 = new PDTestResult("Step9 - QC3 Authentication - D- Pulse Train", "");
                PDTestResult Step10 = new PDTestResult("Step10 - Check the Vbus Range", "");
                PDTestResult Step11 = new PDTestResult("Step11 ", "");

                // Step12 and Step14 are filled in later by ValidateQC3P_Capable rather than in
                // this method.
                PDTestResult Step12 = new PDTestResult("Step12 - Check vbus is in 5.7V ~ 6.3V", "");

                PDTestResult Step14 = new PDTestResult("Step14 - Check vbus is in 6V range for 400ms to 500ms", "");
                PDTestResult Step15 = new PDTestResult("Step15 ", "");
                PDTestResult Step16 = new PDTestResult("Step16 - Check Vbus reaches vSafe5V with in 500ms", "");
                PDTestResult Step17 = new PDTestResult("Step17 ", "");

                PDTestResult Step18 = new PDTestResult("Step18 - Check Vbus voltage step increment", "");
                PDTestResult Step20 = new PDTestResult("Step20 ", "");
                PDTestResult Step21 = new PDTestResult("Step21 - Check Vbus reaches vSafe5V", "");

                // All later lookups call GetAssertionMsgs again instead of using this local list.
                if (assertionMsgs.Count > 0)
                {
                    // One edge definition is shared by both pulse-train checks, for D+ in Step6
                    // and for D- in Step9.
                    Edge selfpwrd = new Edge(1.5, 0.1, EdgeType.FALLING);
                    // Step1 needs both the D+ and the D- high-pulse events. If either is missing,
                    // only Step1 is added, marked INCOMPLETE.
                    PDMessage msg_patternentry = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dplus, ChanelOpermsg.Highpulse);
                    PDMessage msg_patternentry_d_min_pulse = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMinus, ChanelOpermsg.Highpulse);
                    // Step1 is tied to the D+ event, while the Vbus reading for Step2 is taken at
                    // the stop time of the D- event.
                    if ((null != msg_patternentry_d_min_pulse) && (null != msg_patternentry))
                    {
                        Step1.UpdateTestResult(TestResult.PASS);
                        Step1.MapPacketDetails(msg_patternentry);
                        ObjTestCaseDetails.TestResultObject.AddTest(Step1);
                        // The same spec limits are read again for the final Step21 check, so both
                        // checks use the same range.
                        double vSafe5V_Min = PDSpecLimits.vSafe5V_Min;
                        double vSafe5V_Max = PDSpecLimits.vSafe5V_Max;
                        // The first argument, 3, is the same in every Vbus reading in this file.
                        // Only the time changes from one reading to the next.
                        double _vbusvoltage_atQCInit = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, msg_patternentry_d_min_pulse.dStopTime, 0.01, true);

                        // Both limits are inclusive. A reading equal to vSafe5V_Min or vSafe5V_Max
                        // passes.
                        if ((_vbusvoltage_atQCInit >= vSafe5V_Min) && (_vbusvoltage_atQCInit <= vSafe5V_Max))
                            Step2.UpdateTestResult(TestResult.PASS);
                        else
                            Step2.UpdateTestResult(TestResult.FAIL);
                        // The description holds the reading rounded to three decimals, the
                        // formatted time and the spec range, so a failed run shows what was
                        // measured and when.
                        Step2.UpdateTestDesc("Measured Vbus Voltage value: " +
                            Math.Round(_vbusvoltage_atQCInit, 3) + "V" +
                            " at time: " + objQC3Plus.objQC3Helper.GetValueFormat(msg_patternentry_d_min_pulse.dStopTime) +
                            "s." +
                            string.Format(" Expected range({0}~{1})V", vSafe5V_Min, vSafe5V_Max));

                        Step2.MapPacketDetails(msg_patternentry_d_min_pulse.dStopTime);
                        ObjTestCaseDetails.TestResultObject.AddTest(Step2);



                        // Step3 looks up a D+ voltage-level event. Without it, Step3 is added as
                        // INCOMPLETE and nothing after it runs.
                        PDMessage msg_patternexit = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dplus, ChanelOpermsg.VoltageLevel);
                        if (null != msg_patternexit)
                        {
                            Step3.UpdateTestResult(TestResult.PASS);
                            Step3.MapPacketDetails(msg_patternexit);
                            ObjTestCaseDetails.TestResultObject.AddTest(Step3);
                            // Step4 depends on the D- apply event. Its stop time sets when the
                            // baseline Vbus reading is taken.
                            PDMessage msg_d_min_apply_3v3 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMinus, ChanelOpermsg.Apply3v3);
                            if (null != msg_d_min_apply_3v3)
                            {
                                Step4.UpdateTestResult(TestResult.PASS);
                                Step4.MapPacketDetails(msg_d_min_apply_3v3);
                                ObjTestCaseDetails.TestResultObject.AddTest(Step4);
                                // The reading is taken 0.01 s after the D- event stops. Step10
                                // later uses this value as the reference for its ±0.1 V window.
                                double _vbusValue = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, msg_d_min_apply_3v3.dStopTime + 0.01, 0.01, true);
                                // Step5 always passes, because it only records the measured value
                                // and its time for use in the report.
                                Step5.UpdateTestResult(TestResult.PASS);
                                Step5.UpdateTestDesc(
                                    "Measured Vbus Voltage value: "
                                    + Math.Round(_vbusValue, 3) + "V" + string.Format(" at time: {0}s",
                                       objQC3Plus.objQC3Helper.GetValueFormat(msg_d_min_apply_3v3.dStopTime + 0.01)));
                                Step5.MapPacketDetails(msg_d_min_apply_3v3.dStopTime + 0.01);
                                ObjTestCaseDetails.TestResultObject.AddTest(Step5);
                                // The D+ mid pulse gives the start and the D+ low pulse gives the
                                // end of the first pulse-train window. Both must exist, or Step6
                                // is added as INCOMPLETE.
                                PDMessage Qc3p_pulse_p = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dplus, ChanelOpermsg.MidPulse);
                                PDMessage msg_qc3pulse_pupdown = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dplus, ChanelOpermsg.LowPulse);
                                // Both D- lookups come after this check, so a missing D+ pulse
                                // skips every D- step.
                                if (null != msg_qc3pulse_pupdown && null != Qc3p_pulse_p)
                                {

                                    // The window passed to GetEdgeList starts 0.1 s before the mid
                                    // pulse so that the first edge falls inside it. For example, a
                                    // start of 2.300 s and a stop of 2.800 s scan from 2.200 s to
                                    // 2.800 s.
                                    double msg1start = Qc3p_pulse_p.dStartTime;
                                    double msg1stop = msg_qc3pulse_pupdown.dStopTime;
                                    double msg1timeoffset = msg1stop - msg1start;
                                    double measured;
                                    bool flag;
                                    // GetEdgeList writes its verdict into Step6 itself. The flag
                                    // and measured outputs are not read afterwards.
                                    objQC3Plus.objQC3Helper.GetEdgeList(Step6, LSADC_Channel.D_Plus_Pulse_Train, msg1start - 0.1, msg1stop, selfpwrd,
                                        0.0025, 0.0025, 16, out flag, out measured);
                                    ObjTestCaseDetails.TestResultObject.AddTest(Step6);
                                    // After the D+ pulse train, Vbus must fall in 7.4 V to 9 V,
                                    // limits included. This band is fixed here and does not come
                                    // from PDSpecLimits.
                                    double expMinpulseValue = 7.4;
                                    double expMaxpulseValue = 9;


                                    // The reading is taken at the D+ low pulse stop time plus the
                                    // helper's timeOffsetForPulse. The same offset time is used in
                                    // the description and in the packet mapping.
                                    double avg_vbus_at_hlfwave = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, msg_qc3pulse_pupdown.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse,
                                 0.05);
                                    if ((avg_vbus_at_hlfwave >= expMinpulseValue) && (avg_vbus_at_hlfwave <= expMaxpulseValue))
                                        Step7.UpdateTestResult(TestResult.PASS);
                                    else
                                        Step7.UpdateTestResult(TestResult.FAIL);

                                    Step7.UpdateTestDesc("Measured Vbus Voltage value: " + Math.Round(avg_vbus_at_hlfwave, 3) + "V " +
                                        "at time: " + objQC3Plus.objQC3Helper.GetValueFormat(msg_qc3pulse_pupdown.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse) +
                                        " s. " +
                                        string.Format("Expected range({0}~{1})V", expMinpulseValue, expMaxpulseValue));

                                    Step7.MapPacketDetails(msg_qc3pulse_pupdown.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse);


                                    ObjTestCaseDetails.TestResultObject.AddTest(Step7);
                                    // Both D- pulse events are looked up together, but only the
                                    // mid pulse is checked before Step8. The low pulse is checked
                                    // afterwards, before Step9.
                                    PDMessage msg_dminis_pulse = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMinus, ChanelOpermsg.MidPulse);
                                    PDMessage msg_qc3pulse_pminus_updown = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMinus, ChanelOpermsg.LowPulse);
                                    // When the D- mid pulse is missing, Step9 is added as
                                    // INCOMPLETE and Step8 is skipped.
                                    if (null != msg_dminis_pulse)
                                    {
                                        Step8.MapPacketDetails(msg_qc3pulse_pupdown.dStopTime, msg_dminis_pulse.dStartTime);

                                        // This is the gap between the end of the D+ train and the
                                        // start of the D- train. Math.Abs makes the order of the
                                        // two events irrelevant.
                                        double _timespand = Math.Abs(msg_qc3pulse_pupdown.dStopTime - msg_dminis_pulse.dStartTime);

                                        // Only gaps from 0.095 s to 0.097 s inclusive pass. For
                                        // example, 0.096 s passes, while 0.100 s marks Step8
                                        // INCOMPLETE. Either way, later steps still run.
                                        if (_timespand < 0.095 || _timespand > 0.097)
                                        {
                                            Step8.UpdateTestDesc("Tester failed to waitFor 100ms");
                                            Step8.UpdateTestResult(TestResult.INCOMPLETE);
                                        }
                                        else
                                        {
                                            Step8.UpdateTestResult(TestResult.PASS);
                                        }
                                        ObjTestCaseDetails.TestResultObject.AddTest(Step8);

                                        // Without the D- low pulse the window for the D- train has
                                        // no end, so Step9 is added as INCOMPLETE in place of the
                                        // edge check.
                                        if (null != msg_qc3pulse_pminus_updown)
                                        {
                                            double msgstart = msg_dminis_pulse.dStartTime;
                                            double msgstop = msg_qc3pulse_pminus_updown.dStopTime;
                                            double msgtimeoffset = msg_qc3pulse_pminus_updown.dStopTime - msg_dminis_pulse.dStartTime;
                                            double measured1;
                                            bool flag1;
                                            // This repeats the D+ check on the D- channel with the
                                            // same edge, the same 0.1 s lead-in and the same
                                            // counts.
                                            objQC3Plus.objQC3Helper.GetEdgeList(Step9, LSADC_Channel.D_Minus_Pulse_Train, msgstart - 0.1, msgstop, selfpwrd, 
                                                0.0025, 0.0025, 16, out flag1, out measured1);
                                            ObjTestCaseDetails.TestResultObject.AddTest(Step9);
                                            // The mapped range goes 0.02 s past the low pulse
                                            // stop, so the report shows the trailing edge.
                                            Step9.MapPacketDetails(msg_dminis_pulse.dStartTime, msg_qc3pulse_pminus_updown.dStopTime + 0.02);

                                            // Vbus is read at the D- low pulse stop plus
                                            // timeOffsetForPulse, the same offset used in Step7.
                                            double avg_vbus_at_pminus = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, msg_qc3pulse_pminus_updown.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse,
                                 0.01);
                                            // The window is the Step5 baseline ±0.1 V. For
                                            // example, a baseline of 5.02 V gives 4.92 V to 5.12
                                            // V, so 5.10 V passes and 5.15 V fails.
                                            double minValue = _vbusValue - 0.1;
                                            double maxValue = _vbusValue + 0.1;
                                            if ((avg_vbus_at_pminus >= minValue) && (avg_vbus_at_pminus <= maxValue))
                                                Step10.UpdateTestResult(TestResult.PASS);
                                            else
                                                Step10.UpdateTestResult(TestResult.FAIL);

                                            Step10.UpdateTestDesc("Measured Vbus Voltage value: " + Math.Round(avg_vbus_at_pminus, 3) + "V" +
                                                " at time: " + objQC3Plus.objQC3Helper.GetValueFormat(msg_qc3pulse_pminus_updown.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse) +
                                                "s. " +
                                                string.Format("Expected range({0}~{1})V", Math.Round(minValue, 3), Math.Round(maxValue, 3)));
                                            ObjTestCaseDetails.TestResultObject.AddTest(Step10);
                                            // The helper fills Step12 and Step14 from the D- low
                                            // pulse. Both are added whatever it returns, and false
                                            // ends validation right after they are added.
                                            bool status = objQC3Plus.objQC3Helper.ValidateQC3P_Capable(msg_qc3pulse_pminus_updown, Step12, Step14);
                                            if (status)
                                            {

                                                // The capability steps go into the result before the
                                                // reset check, so the report keeps the steps in
                                                // order.
                                                ObjTestCaseDetails.TestResultObject.AddTest(Step12);
                                                ObjTestCaseDetails.TestResultObject.AddTest(Step14);
                                                // The reset reading is taken 0.6 s after the D-
                                                // train stops. Step16 passes for 4.75 V to 5.5 V
                                                // inclusive, so for example 5.05 V passes and 5.6 V
                                                // fails.
                                                double measuredvbusvoltage1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, msg_qc3pulse_pminus_updown.dStopTime + 0.6, 0.01);
                                                // These bounds are written here and are different
                                                // from the PDSpecLimits vSafe5V range used in Step2
                                                // and Step21.
                                                if (measuredvbusvoltage1 >= 4.75 && measuredvbusvoltage1 <= 5.50)
                                                {
                                                    Step16.UpdateTestResult(TestResult.PASS);
                                                    Step16.MapPacketDetails(msg_qc3pulse_pminus_updown.dStopTime + 0.6);
                                                }
                                                else
                                                {
                                                    Step16.UpdateTestResult(TestResult.FAIL);
                                                    Step16.MapPacketDetails(msg_qc3pulse_pminus_updown.dStopTime + 0.6);
                                                }
                                                Step16.UpdateTestDesc("Measured Vbus voltage is : " + ModuleHelper.FormatVolt(measuredvbusvoltage1)
                                                    + string.Format(" at time : {0}s. Expected range[4.75V ~ 5.5V]",
                                                         objQC3Plus.objQC3Helper.GetValueFormat(msg_qc3pulse_pminus_updown.dStopTime + 0.6)));
                                                ObjTestCaseDetails.TestResultObject.AddTest(Step16);

                                                // These lookups pass the ActualGlobalIndex of the D-
                                                // low pulse, unlike the earlier lookups. Both D+
                                                // events must be found, or Step17 is added as
                                                // INCOMPLETE.
                                                PDMessage msg_Cnt_dplusjmp = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dplus, ChanelOpermsg.MidPulse, msg_qc3pulse_pminus_updown.ActualGlobalIndex);
                                                PDMessage msg_Cnt_dplusjmpMinus = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dplus, ChanelOpermsg.LowPulse, msg_qc3pulse_pminus_updown.ActualGlobalIndex);
                                                // Step17 passes only on finding the events and
                                                // records no measurement.
                                                if (null != msg_Cnt_dplusjmp && null != msg_Cnt_dplusjmpMinus)
                                                {
                                                    Step17.UpdateTestResult(TestResult.PASS);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(Step17);
                                                    // Vbus is sampled 0.015 s before the D+ mid pulse
                                                    // starts and 0.015 s after the D+ low pulse stops,
                                                    // so the two readings fall on either side of the
                                                    // step.
                                                    double measuredvbusvoltage1stmid = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, msg_Cnt_dplusjmp.dStartTime - 0.015, 0.005);
                                                    double measuredvbusvoltagestmidetoggle = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, msg_Cnt_dplusjmpMinus.dStopTime + 0.015, 0.005);
                                                    // Math.Abs makes a rise and a fall count the same.
                                                    // For example, 5.00 V and 5.60 V give 0.60, which is
                                                    // inside the pass range.
                                                    double diffofvbus_atpulsesv = Math.Abs(measuredvbusvoltage1stmid - measuredvbusvoltagestmidetoggle);
                                                    // The limits 0.45 and 0.75 are compared with a
                                                    // difference of volts, and both limits are
                                                    // inclusive. A failure adds Step18 as FAIL, and
                                                    // nothing after it runs.
                                                    if (diffofvbus_atpulsesv >= 0.45 && diffofvbus_atpulsesv <= 0.75)
                                                    {
                                                        Step18.UpdateTestResult(TestResult.PASS);
                                                        Step18.UpdateTestDesc(string.Format("Measured vbus voltage increment is : {0}mV. Expected range[450mV ~ 750mV]",
                                                            Math.Round(diffofvbus_atpulsesv, 4)));
                                                        ObjTestCaseDetails.TestResultObject.AddTest(Step18);
                                                        // This second D- pair is looked up with the
                                                        // ActualGlobalIndex of the D+ mid pulse found above.
                                                        // Both events must exist for Step20 to pass.
                                                        PDMessage _2ndDpulseStart = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMinus, ChanelOpermsg.MidPulse, msg_Cnt_dplusjmp.ActualGlobalIndex);
                                                        PDMessage _2ndDpulseStop = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMinus, ChanelOpermsg.LowPulse, msg_Cnt_dplusjmp.ActualGlobalIndex);
                                                        if (null != _2ndDpulseStart && null != _2ndDpulseStop)
                                                        {
                                                            Step20.UpdateTestResult(TestResult.PASS);
                                                            ObjTestCaseDetails.TestResultObject.AddTest(Step20);

                                                            // The final check uses the last D- low pulse in the
                                                            // capture rather than the pair found for Step20.
                                                            PDMessage _lastNegMsg = ObjQcLegacy.getLastpulses(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMinus, ChanelOpermsg.LowPulse);

                                                            if (_lastNegMsg != null)
                                                            {
                                                                Step21.UpdateTestResult(TestResult.PASS);
                                                                // Vbus is read at the last pulse's stop plus
                                                                // timeOffsetForPulse and compared with the inclusive
                                                                // vSafe5V limits. The mapped time is stop plus 0.01
                                                                // s.
                                                                double _vbus = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, _lastNegMsg.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse,
                                               0.01);

                                                                var vSafe5VMin = PDSpecLimits.vSafe5V_Min;
                                                                var vSafe5VMax = PDSpecLimits.vSafe5V_Max;

                                                                // The branch below overwrites the PASS set just
                                                                // above, so the Vbus comparison decides Step21's
                                                                // result.
                                                                if (_vbus >= vSafe5VMin && _vbus <= vSafe5VMax)
                                                                {
                                                                    Step21.UpdateTestResult(TestResult.PASS);
                                                                    Step21.MapPacketDetails(_lastNegMsg.dStopTime + 0.01);
                                                                }
                                                                else
                                                                {
                                                                    Step21.UpdateTestResult(TestResult.FAIL);
                                                                    Step21.MapPacketDetails(_lastNegMsg.dStopTime + 0.01);
                                                                }

                                                                Step21.UpdateTestDesc(string.Format("Measured Value {0}V,", Math.Round(_vbus, 4)) +
                                                                    string.Format("at time {0} s,", objQC3Plus.objQC3Helper.GetValueFormat(_lastNegMsg.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse)) +
                                                                    string.Format(" Expected range is {0} ~ {1}V", vSafe5VMin, vSafe5VMax));
                                                            }
                                                            // Step21 is added even when no last pulse is found.
                                                            // In that case it keeps its untouched initial state
                                                            // and empty description.
                                                            ObjTestCaseDetails.TestResultObject.AddTest(Step21);
                                                        }
                                                        else
                                                        {
                                                            // A missing second D- pair ends the walk here, with
                                                            // Step20 marked INCOMPLETE.
                                                            Step20.UpdateTestDesc("Tester failed to apply 0.6V on D-");
                                                            Step20.UpdateTestResult(TestResult.INCOMPLETE);
                                                            ObjTestCaseDetails.TestResultObject.AddTest(Step20);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Step18.UpdateTestDesc(string.Format("Vbus voltage was not incremented as expected range[450mV ~ 750mV]. Measured incremented difference : {0}mV.", diffofvbus_atpulsesv));
                                                        Step18.UpdateTestResult(TestResult.FAIL);
                                                        ObjTestCaseDetails.TestResultObject.AddTest(Step18);
                                                    }
                                                }
                                                else
                                                {
                                                    // This branch runs when either D+ event after the D-
                                                    // train is missing. Step18 and later steps are not
                                                    // added.
                                                    Step17.UpdateTestDesc("Tester failed to apply 3.3V on D+");
                                                    Step17.UpdateTestResult(TestResult.INCOMPLETE);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(Step17);
                                                }
                                            }
                                            else
                                            {
                                                // These steps hold whatever ValidateQC3P_Capable
                                                // wrote into them, so the report shows why the
                                                // capability check failed.
                                                ObjTestCaseDetails.TestResultObject.AddTest(Step12);
                                                ObjTestCaseDetails.TestResultObject.AddTest(Step14);
                                                // This early exit skips the steps from Step16 onward
                                                // and returns the same result object as the end of
                                                // the method.
                                                return ObjTestCaseDetails.TestResultObject;

                                            }
                                        }
                                        else
                                        {
                                            Step9.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                            Step9.UpdateTestResult(TestResult.INCOMPLETE);
                                            ObjTestCaseDetails.TestResultObject.AddTest(Step9);

                                        }
                                    }
                                    else
                                    {
                                        Step9.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                        Step9.UpdateTestResult(TestResult.INCOMPLETE);
                                        ObjTestCaseDetails.TestResultObject.AddTest(Step9);
                                    }
                                }
                                else
                                {
                                    // Runs when either the D+ mid pulse or the D+ low pulse is
                                    // missing. None of the D- steps are added.
                                    Step6.UpdateTestResult(TestResult.INCOMPLETE);
                                    Step6.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                    ObjTestCaseDetails.TestResultObject.AddTest(Step6);

                                }
                            }
                            else
                            {
                                Step4.UpdateTestDesc("Tester failed to apply 3.3V in D-");
                                Step4.UpdateTestResult(TestResult.INCOMPLETE);
                                ObjTestCaseDetails.TestResultObject.AddTest(Step4);
                            }
                        }
                        else
                        {
                            Step3.UpdateTestDesc("Tester failed to apply 0.6V in D+");
                            Step3.UpdateTestResult(TestResult.INCOMPLETE);
                            ObjTestCaseDetails.TestResultObject.AddTest(Step3);
                        }
                    }
                    else
                    {
                        Step1.UpdateTestDesc("Tester failed to float D+ and D-");
                        Step1.UpdateTestResult(TestResult.INCOMPLETE);
                        ObjTestCaseDetails.TestResultObject.AddTest(Step1);
                    }
                }
                else
                {
                    // With no captured messages, the result is set on the whole case rather than
                    // on any step, so the report holds no step entries.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Verify the signal capture and confirm the failure");
                }
            }
            catch (Exception ex)
            {
                // An exception thrown part way through is only logged. The steps added before it
                // stay in the result returned below.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Validate-->>" + ex);
            }
            // Every path through the method, including an empty capture and a caught exception,
            // returns this shared result object.
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
