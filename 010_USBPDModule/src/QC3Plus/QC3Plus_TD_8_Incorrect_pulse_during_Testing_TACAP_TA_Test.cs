/*
 * Checks a captured QC3+ session against timing and voltage windows and records each step as a
 * PDTestResult. In the session the tester floats D+ and D-, applies 0.6 V on D+ and 3.3 V on D-,
 * sends a D+ pulse train and a D- pulse train, and then sends later pulses. Configure sends the
 * tester a configuration number derived from the test case enum. Validate then finds tester events
 * in the captured assertion messages through ObjQcLegacy, measures voltages and edges through
 * FWAppObj.FWHost.RTDataManager and objQC3Plus.objQC3Helper, and appends every step to
 * ObjTestCaseDetails.TestResultObject. Steps are nested, so a step runs only when the events it
 * depends on were found; a missing event adds an INCOMPLETE entry and skips everything deeper.
 * Validate returns that shared result object whether the steps finish or an exception is caught.
 */
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AppFrameWork;
using TestCaseHelper;
using CalibLibrary;
using System.IO;
using System.Windows.Threading;

namespace USB_PDModule.QC3Plus
{
    /// <summary>
    /// Incorrect pulse during QC3+ pulse test(TA/AP/TACAP)
    /// </summary>
    class QC3Plus_TD_8_Incorrect_pulse_during_Testing_TACAP_TA_Test : TestCase
    {
        /// <summary>
        /// Its objQC3Helper supplies edge listing, time formatting, the 30 ms pulse check and
        /// timeOffsetForPulse to Validate.
        /// </summary>
        QC3Plus_Factory objQC3Plus = null;
        /// <summary>
        /// Used to look up tester events (getQCLegacyMsg, getLastpulses) in the captured assertion
        /// messages.
        /// </summary>
        QC_Legacy_Factory ObjQcLegacy = null;
        /// <summary>
        /// Never assigned, so it keeps its default value; it is only passed to the
        /// QC_Legacy_Factory constructor.
        /// </summary>
        USBPDDeviceType usbdevice = default(USBPDDeviceType);
        /// <summary>
        /// Builds both factories once per test case instance; the base constructor runs before this
        /// body.
        /// </summary>
        public QC3Plus_TD_8_Incorrect_pulse_during_Testing_TACAP_TA_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            // Passes the inherited ObjCommonConfi, while the next line passes the constructor
            // argument objCommonConfi directly.
            objQC3Plus = new QC3Plus_Factory(ObjCommonConfi);
            ObjQcLegacy = new QC_Legacy_Factory(usbdevice, objCommonConfi);
        }

        /// <summary>
        /// Sends the test configuration to the tester before capture. Returns true in every case,
        /// including when the tester call throws, so a configuration failure shows only in the
        /// debug log.
        /// </summary>
        public override bool Configure()
        {
            bool ret = true;
            try
            {
                // The test case enum value minus START_QC3Plus is sent to the tester as the QC3+
                // configuration number, so this stays correct only while these test cases keep the
                // same enum order.
                this.ObjCommonConfi.objTester.QC3_Plus_Test_Configuration((int)this.ObjTestCaseDetails.TestCaseEnum - (int)ComplianceTestEnum.START_QC3Plus);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and ret stays true.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Configure-->>" + ex, DebLogIdentifier.File);
            }
            return ret;
        }
        /// <summary>
        /// Walks the captured assertion messages in step order and fills
        /// ObjTestCaseDetails.TestResultObject. Each step's entry is added with AddTest once its
        /// result is set, and steps with nothing to measure are added as PASS. The returned object
        /// is the same one every step writes to.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                // Used only for the empty check below; every later lookup reads GetAssertionMsgs
                // from m_StrmSrv again.
                List<PDMessage> lstRespPackets = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs;
                // All step results are created up front with their display names. Each gets a
                // result, description and mapped time only on the path that reaches it, and
                // several are added with a result but no description.
                PDTestResult float_dplus_dminus = new PDTestResult("Step1 - Float D+ and Float D-", "");
                PDTestResult Checkvbus_5V = new PDTestResult("Step2 - Check the Vbus is 5V", "");
                PDTestResult Apply_0v6_dplus = new PDTestResult("Step3 ", "");
                PDTestResult Apply_3v3_dminus = new PDTestResult("Step4 ", "");
                PDTestResult measure_vbus = new PDTestResult("Step5 - Measure the Vbus Value", "");
                PDTestResult QC3_Authentication_firstpulsetrain_dplus = new PDTestResult("Step6 - QC3 Authentication - D+ Pulse Train", "");
                PDTestResult Check_the_vbus_range = new PDTestResult("Step7 - Check the Vbus Range", "");
                PDTestResult verify_Tdonotpd = new PDTestResult("Step8 ", "");
                PDTestResult QC3_Authentication_secondpulsetrain_dminus = new PDTestResult("Step9 - QC3 Authentication - D- Pulse Train", "");
                PDTestResult Check_the_vbus_range_2 = new PDTestResult("Step10 - Check the Vbus Range", "");
                PDTestResult verify_Tdonotpd_1 = new PDTestResult("Step11 ", "");
                PDTestResult measure_vbus_voltage4 = new PDTestResult("Step12 - Check vbus voltage is in 5.7V ~ 6.3V", "");
                PDTestResult Checkforthegapbetweentwopulsetrains = new PDTestResult("Step14 ", "");
                PDTestResult verify_wait_for100ms_to_applypulses = new PDTestResult("Step15 ", "");
                PDTestResult verify_pulsetrain_for_30ms = new PDTestResult("Step16 ", "");
                PDTestResult Applydminus_continously_without_waiting_any_ms = new PDTestResult("Step17 ", "");
                PDTestResult verify_2ms_before = new PDTestResult("Step18 - Check SRC cap level", "");
                PDTestResult verify_wait_Tdpplus = new PDTestResult("Step19 ", "");

                PDTestResult verify_wait_Tsafe0v = new PDTestResult("Step20 ", "");
                PDTestResult measure_VsafeSRC = new PDTestResult("Step21 - Check vbus is in vSafe5v", "");
                PDTestResult Check_for_the_last_pulsetrain_Tdplusdelay = new PDTestResult("Step22 ", "");
                PDTestResult verify_delayin_100ms = new PDTestResult("Step23 ", "");

                PDTestResult verify_the_pd_at_ta_pd_contract_mode = new PDTestResult("Step24 - Check vbus voltage range", "");
                PDTestResult verify_PDO_4 = new PDTestResult("Step25 ", "");
                PDTestResult verify_pd_delay_in_ms = new PDTestResult("Step26 ", "");
                PDTestResult verify_wait_30ms_pulse = new PDTestResult("Step27 ", "");
                #region Step-1
                // With no captured assertion messages nothing is evaluated, and the else branch at
                // the end marks the whole test INCOMPLETE.
                if (lstRespPackets.Count > 0)
                {
                    // One edge definition shared by every GetEdgeList call in this method.
                    Edge measureedge = new Edge(1.5, 0.1, EdgeType.Any);
                    // Step 1 needs both a D+ Float and a D- Float event; a null from either lookup
                    // is treated as the tester not floating the lines.
                    var stsdplusdminus_float = this.ObjQcLegacy.getQCLegacyMsg(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                        Datachannelmsg.D_Plus, ChanelOpermsg.Float, 0, 0);
                    var enddplusdminus_float = this.ObjQcLegacy.getQCLegacyMsg(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                        Datachannelmsg.D_Minus, ChanelOpermsg.Float, 0, 0);
                    if (enddplusdminus_float != null && stsdplusdminus_float != null)
                    {
                        float_dplus_dminus.UpdateTestResult(TestResult.PASS);
                        // The step is mapped to the D+ float event, while Step 2 below uses the D-
                        // float stop time.
                        float_dplus_dminus.MapPacketDetails(stsdplusdminus_float);
                        this.ObjTestCaseDetails.TestResultObject.AddTest(float_dplus_dminus);
                        #region Step-2
                        // The pass range runs from PDSpecLimits.vSafe5V_Min to vSafe5V_Max and is
                        // inclusive at both ends.
                        double dAverageVbusbeforetesting_beforepdstartup = PDSpecLimits.vSafe5V_Min;
                        double dAverageVbusbeforetesting_aftepdstartup = PDSpecLimits.vSafe5V_Max;
                        // Averages samples near the D- float stop time; this step reports the
                        // result as Vbus.
                        double dAverageVbusbeforetesting = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, enddplusdminus_float.dStopTime, 0.01, true);
                        if (dAverageVbusbeforetesting >= dAverageVbusbeforetesting_beforepdstartup && dAverageVbusbeforetesting <= dAverageVbusbeforetesting_aftepdstartup)
                            Checkvbus_5V.UpdateTestResult(TestResult.PASS);
                        else
                            Checkvbus_5V.UpdateTestResult(TestResult.FAIL);
                        // The description records the rounded value, the time formatted by
                        // GetValueFormat with 6, and the expected range, whether the step passed
                        // or failed.
                        Checkvbus_5V.UpdateTestDesc($"Measured Vbus Voltage value: {Math.Round(dAverageVbusbeforetesting, 3)}V at time: {objQC3Plus.objQC3Helper.GetValueFormat(enddplusdminus_float.dStopTime, 6)}s." + $" Expected range({dAverageVbusbeforetesting_beforepdstartup}~{dAverageVbusbeforetesting_aftepdstartup})V");
                        Checkvbus_5V.MapPacketDetails(enddplusdminus_float.dStopTime);
                        this.ObjTestCaseDetails.TestResultObject.AddTest(Checkvbus_5V);
                        #endregion Step-2

                        #region Step-3
                        // Step 3 only checks that the D+ 0.6 V event exists; no voltage is
                        // measured here.
                        var stsdplus_0v6 = this.ObjQcLegacy.getQCLegacyMsg(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                        Datachannelmsg.D_Plus, ChanelOpermsg.Apply_0V6, 0, 0);

                        if (stsdplus_0v6 != null)
                        {
                            Apply_0v6_dplus.UpdateTestResult(TestResult.PASS);
                            Apply_0v6_dplus.MapPacketDetails(stsdplus_0v6);
                            this.ObjTestCaseDetails.TestResultObject.AddTest(Apply_0v6_dplus);
                            #region Step-4
                            // Step 4 likewise only requires the D- 3.3 V event to exist.
                            var stsdminus_3v3 = this.ObjQcLegacy.getQCLegacyMsg(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                            Datachannelmsg.D_Minus, ChanelOpermsg.Apply_3V3, 0, 0);
                            if (stsdminus_3v3 != null)
                            {
                                Apply_3v3_dminus.UpdateTestResult(TestResult.PASS);
                                Apply_3v3_dminus.MapPacketDetails(stsdminus_3v3);
                                this.ObjTestCaseDetails.TestResultObject.AddTest(Apply_3v3_dminus);
                                #region Step-5
                                // Measured 10 ms after the 3.3 V event stops. The step always
                                // passes, but the value is kept in dAverageVbus because Step 10
                                // builds its pass window from it.
                                double dAverageVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, stsdminus_3v3.dStopTime + 0.01, 0.01, true);
                                measure_vbus.UpdateTestResult(TestResult.PASS);
                                measure_vbus.UpdateTestDesc($"Measured Vbus Voltage value: {Math.Round(dAverageVbus, 3)}V " + $"at time: {objQC3Plus.objQC3Helper.GetValueFormat(stsdminus_3v3.dStopTime + 0.01, 6)}s");
                                measure_vbus.MapPacketDetails(stsdminus_3v3.dStopTime + 0.01);
                                this.ObjTestCaseDetails.TestResultObject.AddTest(measure_vbus);
                                #endregion Step-5

                                #region Step-6
                                // The first D+ Pulse_Start and Pulse_Stop events bound the first
                                // pulse train. Both must exist, otherwise Step 6 is INCOMPLETE and
                                // nothing after it runs.
                                var st_dplus_firstpulse = this.ObjQcLegacy.getQCLegacyMsg(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                                   Datachannelmsg.D_Plus, ChanelOpermsg.Pulse_Start, 0, 0);

                                var endpulosdplus_firstpulse = this.ObjQcLegacy.getQCLegacyMsg(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                                Datachannelmsg.D_Plus, ChanelOpermsg.Pulse_Stop, 0, 0);

                                if (endpulosdplus_firstpulse != null && st_dplus_firstpulse != null)
                                {
                                    bool TooFewDetect;
                                    double last_pulse = 0;
                                    double dFirstPulseTime_dplus = st_dplus_firstpulse.dStartTime;
                                    double dEndPulseTime_dplus = endpulosdplus_firstpulse.dStopTime;
                                    // Searches for edges from 100 ms before the first pulse start
                                    // to the last pulse stop, with 2.5 ms parameters and a count
                                    // of 16, and GetEdgeList writes the outcome into the step
                                    // result. The TooFewDetect and last_pulse values returned here
                                    // are not read afterwards.
                                    objQC3Plus.objQC3Helper.GetEdgeList(QC3_Authentication_firstpulsetrain_dplus, LSADC_Channel.D_plus, dFirstPulseTime_dplus - 0.1, dEndPulseTime_dplus, measureedge, 2.5 / 1000, 2.5 / 1000, 16, out TooFewDetect, out last_pulse);
                                    this.ObjTestCaseDetails.TestResultObject.AddTest(QC3_Authentication_firstpulsetrain_dplus);
                                    #region Step-7
                                    // Step 7 expects Vbus from 7.4 V to 9.0 V inclusive after the
                                    // D+ train. For example, 8.9 V passes and 9.05 V fails.
                                    double dVofSRCMin = 7.4;
                                    double dVofSRCmax = 9.0;
                                    // The average is taken at the pulse stop plus
                                    // timeOffsetForPulse, while the reported time and the mapped
                                    // point below use a fixed 0.02 s offset.
                                    double dAverageVbus_afterapplyingDplus = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, endpulosdplus_firstpulse.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, 0.05, true);


                                    if (dAverageVbus_afterapplyingDplus >= dVofSRCMin && dAverageVbus_afterapplyingDplus <= dVofSRCmax)
                                        Check_the_vbus_range.UpdateTestResult(TestResult.PASS);
                                    else
                                        Check_the_vbus_range.UpdateTestResult(TestResult.FAIL);
                                    Check_the_vbus_range.UpdateTestDesc($"Measured Vbus Voltage value: {Math.Round(dAverageVbus_afterapplyingDplus, 3)}V" +
                                        $" at time: {objQC3Plus.objQC3Helper.GetValueFormat(endpulosdplus_firstpulse.dStopTime + 0.02, 6)}s. " +
                                        $"Expected range({dVofSRCMin}~{dVofSRCmax})V");
                                    Check_the_vbus_range.MapPacketDetails(endpulosdplus_firstpulse.dStopTime + 0.02);
                                    this.ObjTestCaseDetails.TestResultObject.AddTest(Check_the_vbus_range);
                                    #endregion Step-7

                                    #region Step-8
                                    // The first D- Pulse_Start and Pulse_Stop events bound the
                                    // second train. Step 8 needs only the start; the stop is
                                    // checked before Step 9.
                                    var sttotd_plus_to_endtd = this.ObjQcLegacy.getQCLegacyMsg(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                                   Datachannelmsg.D_Minus, ChanelOpermsg.Pulse_Start, 0, 0);

                                    var endtd_plus_to_endtd = this.ObjQcLegacy.getQCLegacyMsg(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                                    Datachannelmsg.D_Minus, ChanelOpermsg.Pulse_Stop, 0, 0);

                                    if (sttotd_plus_to_endtd != null)
                                    {
                                        verify_Tdonotpd.MapPacketDetails(endpulosdplus_firstpulse.dStopTime, sttotd_plus_to_endtd.dStartTime);
                                        // Gap in seconds from the end of the D+ train to the start
                                        // of the D- train. Only 0.095 s to 0.097 s inclusive
                                        // passes. For example, 0.096 passes, while 0.094 or 0.100
                                        // gives INCOMPLETE and is reported as the tester not
                                        // waiting, but later steps still run.
                                        double dTdnopddiff = Math.Abs(endpulosdplus_firstpulse.dStopTime - sttotd_plus_to_endtd.dStartTime);
                                        if ((dTdnopddiff < 0.095 || dTdnopddiff > 0.097))
                                        {
                                            verify_Tdonotpd.UpdateTestDesc("Tester failed to waitFor 100ms", -1, false);
                                            verify_Tdonotpd.UpdateTestResult(TestResult.INCOMPLETE);
                                        }
                                        else
                                        {
                                            verify_Tdonotpd.UpdateTestResult(TestResult.PASS);
                                        }
                                        this.ObjTestCaseDetails.TestResultObject.AddTest(verify_Tdonotpd);
                                        #region Step-9
                                        // Without the D- Pulse_Stop event, Step 9 is INCOMPLETE
                                        // and all later steps are skipped.
                                        if (endtd_plus_to_endtd != null)
                                        {
                                            bool TooFewDetect_final;
                                            double last_pulse_dminus = 0;
                                            double dFirstPulseTime_dminus = sttotd_plus_to_endtd.dStartTime;
                                            double dEndPulseTime_dminus = endtd_plus_to_endtd.dStopTime;
                                            // Same edge search as Step 6, but on D-, with the same
                                            // count of 16. TooFewDetect_final, declared here, is
                                            // reused as the output of the searches in Steps 23 and
                                            // 25.
                                            objQC3Plus.objQC3Helper.GetEdgeList(QC3_Authentication_secondpulsetrain_dminus, LSADC_Channel.D_minus, dFirstPulseTime_dminus - 0.1, dEndPulseTime_dminus, measureedge, 2.5 / 1000, 2.5 / 1000, 16, out TooFewDetect_final, out last_pulse_dminus);
                                            this.ObjTestCaseDetails.TestResultObject.AddTest(QC3_Authentication_secondpulsetrain_dminus);
                                            // Maps the step from the D- train start to 20 ms after
                                            // its stop.
                                            QC3_Authentication_secondpulsetrain_dminus.MapPacketDetails(sttotd_plus_to_endtd.dStartTime, endtd_plus_to_endtd.dStopTime + 0.02);
                                            #region Step-10
                                            // Step 10 requires Vbus 45 ms after the D- train to be
                                            // within 0.1 V of the Step 5 reading. For example, if
                                            // Step 5 read 5.02 V, then 4.92 V to 5.12 V passes and
                                            // 5.2 V fails.
                                            double dAverageVbus_afterapplyingDminus = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, endtd_plus_to_endtd.dStopTime + 0.045, 0.01, true);
                                            double dVofSRCMin_final = dAverageVbus - 0.1;
                                            double dVofSRCmax_final = dAverageVbus + 0.1;

                                            if (dAverageVbus_afterapplyingDminus >= dVofSRCMin_final && dAverageVbus_afterapplyingDminus <= dVofSRCmax_final)
                                                Check_the_vbus_range_2.UpdateTestResult(TestResult.PASS);
                                            else
                                                Check_the_vbus_range_2.UpdateTestResult(TestResult.FAIL);
                                            Check_the_vbus_range_2.UpdateTestDesc($"Measured Vbus Voltage value: {Math.Round(dAverageVbus_afterapplyingDminus, 3)}V " + $"at time: {objQC3Plus.objQC3Helper.GetValueFormat(endtd_plus_to_endtd.dStopTime + 0.045, 6)}s. " + $"Expected range({Math.Round(dVofSRCMin_final, 3)}~{Math.Round(dVofSRCmax_final, 3)})V");
                                            this.ObjTestCaseDetails.TestResultObject.AddTest(Check_the_vbus_range_2);
                                            #endregion Step-10
                                            #region Step-11
                                            // Step 11 measures nothing and is always recorded as
                                            // PASS.
                                            verify_Tdonotpd_1.UpdateTestResult(TestResult.PASS);
                                            this.ObjTestCaseDetails.TestResultObject.AddTest(verify_Tdonotpd_1);
                                            #endregion Step-11
                                            #region Step-12
                                            // Averaged 100 ms after the D- train stops, and 5.7 V
                                            // to 6.3 V inclusive passes. The failure text reports
                                            // the time as the train stop, without the 0.1 s offset
                                            // used for the average and the mapping.
                                            double dLastVbusCheck = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, endtd_plus_to_endtd.dStopTime + 0.1, 0.02, true);
                                            if (dLastVbusCheck >= 5.7 && dLastVbusCheck <= 6.3)
                                            {
                                                measure_vbus_voltage4.UpdateTestResult(TestResult.PASS);
                                                measure_vbus_voltage4.MapPacketDetails(endtd_plus_to_endtd.dStopTime + 0.1);
                                                this.ObjTestCaseDetails.TestResultObject.AddTest(measure_vbus_voltage4);
                                            }
                                            else
                                            {
                                                measure_vbus_voltage4.UpdateTestResult(TestResult.FAIL);
                                                measure_vbus_voltage4.UpdateTestDesc($"Vbus voltage was not in 5.7V ~ 6.3V range. Measured value : {ModuleHelper.FormatVolt(dLastVbusCheck)}" + $" at time {objQC3Plus.objQC3Helper.GetValueFormat(endtd_plus_to_endtd.dStopTime, 6)} s");
                                                measure_vbus_voltage4.MapPacketDetails(endtd_plus_to_endtd.dStopTime + 0.1);
                                                this.ObjTestCaseDetails.TestResultObject.AddTest(measure_vbus_voltage4);
                                            }
                                            #endregion Step-12
                                            #region Step-13
                                            // The start marker of the next sequence is taken from
                                            // D+ and the last marker from D-, each found by its
                                            // Tsm_qc3p_mintime_100ms event type.
                                            var stnext_pulse = this.ObjQcLegacy.getQCLegacyMsg(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                                            Datachannelmsg.D_Plus, ChanelOpermsg.Tsm_qc3p_mintime_100ms_start, 0, 0);

                                            var end_pulse = this.ObjQcLegacy.getQCLegacyMsg(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                                            Datachannelmsg.D_Minus, ChanelOpermsg.Tsm_qc3p_mintime_100ms_last, 0, 0);
                                            // Checks the pulses between the two markers, starting
                                            // 100 ms before the D+ marker. It fills both the 100
                                            // ms wait step and the 30 ms pulse step, and its
                                            // return value gates the SRC cap check below.
                                            bool b30ms_2ndpulse = objQC3Plus.objQC3Helper.Validate_30msPulseRange(verify_wait_for100ms_to_applypulses, verify_pulsetrain_for_30ms, stnext_pulse.dStartTime - 0.1, end_pulse.dStopTime, false);
                                            if (stnext_pulse != null)
                                            {
                                                // Gap in seconds from the end of the D- train to the
                                                // next D+ marker, and 0.45 s to 0.48 s inclusive
                                                // passes. For example, 0.46 passes and 0.50 gives
                                                // INCOMPLETE; later steps run in both cases.
                                                double delayTime = Math.Abs(stnext_pulse.dStartTime - endtd_plus_to_endtd.dStopTime);
                                                if (delayTime >= 0.45 && delayTime <= 0.48)
                                                {
                                                    Checkforthegapbetweentwopulsetrains.UpdateTestResult(TestResult.PASS);
                                                    Checkforthegapbetweentwopulsetrains.MapPacketDetails(endtd_plus_to_endtd.dStopTime, stnext_pulse.dStartTime);
                                                    this.ObjTestCaseDetails.TestResultObject.AddTest(Checkforthegapbetweentwopulsetrains);
                                                }
                                                else
                                                {
                                                    Checkforthegapbetweentwopulsetrains.UpdateTestResult(TestResult.INCOMPLETE);
                                                    Checkforthegapbetweentwopulsetrains.UpdateTestDesc($"Tester not waited for 370ms after applying D- pulse. Measured time delay {delayTime}ms, Measurement points {endtd_plus_to_endtd.dStopTime}sec to {stnext_pulse.dStartTime}sec");
                                                    Checkforthegapbetweentwopulsetrains.MapPacketDetails(endtd_plus_to_endtd.dStopTime, stnext_pulse.dStartTime);
                                                    this.ObjTestCaseDetails.TestResultObject.AddTest(Checkforthegapbetweentwopulsetrains);
                                                }
                                            }
                                            // Both 30 ms pulse results are added whatever happened
                                            // above, each carrying what Validate_30msPulseRange
                                            // wrote into it.
                                            this.ObjTestCaseDetails.TestResultObject.AddTest(verify_wait_for100ms_to_applypulses);
                                            #endregion Step-14
                                            this.ObjTestCaseDetails.TestResultObject.AddTest(verify_pulsetrain_for_30ms);


                                            // Step 17 measures nothing and is always recorded as
                                            // PASS.
                                            Applydminus_continously_without_waiting_any_ms.UpdateTestResult(TestResult.PASS);
                                            this.ObjTestCaseDetails.TestResultObject.AddTest(Applydminus_continously_without_waiting_any_ms);

                                            // The SRC cap check and every later step run only when
                                            // Validate_30msPulseRange returned true.
                                            if (b30ms_2ndpulse)
                                            {
                                                // Averaged 30 ms after the last marker. Three bands
                                                // pass: 6.65–7.35 V, 7.6–8.4 V and 8.55–9.45 V.
                                                // Values between the bands fail, so 7.5 V fails
                                                // while 7.0 V, 8.0 V and 9.0 V pass.
                                                double dAverageVbusfinal = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, end_pulse.dStopTime + 0.03, 0.01, true);
                                                if (dAverageVbusfinal >= 6.65 && dAverageVbusfinal <= 7.35)
                                                {
                                                    verify_2ms_before.UpdateTestResult(TestResult.PASS);
                                                }
                                                else if (dAverageVbusfinal >= 7.6 && dAverageVbusfinal <= 8.4)
                                                {
                                                    verify_2ms_before.UpdateTestResult(TestResult.PASS);
                                                }
                                                else if (dAverageVbusfinal >= 8.55 && dAverageVbusfinal <= 9.45)
                                                {
                                                    verify_2ms_before.UpdateTestResult(TestResult.PASS);
                                                }
                                                else
                                                {
                                                    verify_2ms_before.UpdateTestResult(TestResult.FAIL);
                                                }
                                                verify_2ms_before.UpdateTestDesc($"Measured SRC cap value is {Math.Round(dAverageVbusfinal, 4)}V" + " at time " + ModuleHelper.FormatTime(end_pulse.dStopTime + 0.03));
                                                verify_2ms_before.MapPacketDetails(end_pulse.dStopTime + 0.03);
                                                this.ObjTestCaseDetails.TestResultObject.AddTest(verify_2ms_before);

                                                #region Step-19

                                                // Same D+ Pulse_Start lookup as Step 6, except the
                                                // last argument is 1 instead of 0. Finding this
                                                // event is all that Step 19 checks.
                                                var stSafeVolt_5V = this.ObjQcLegacy.getQCLegacyMsg(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                                                Datachannelmsg.D_Plus, ChanelOpermsg.Pulse_Start, 0, 1);
                                                if (stSafeVolt_5V != null)
                                                {
                                                    verify_wait_Tsafe0v.UpdateTestResult(TestResult.PASS);
                                                    verify_wait_Tsafe0v.MapPacketDetails(stSafeVolt_5V);
                                                    this.ObjTestCaseDetails.TestResultObject.AddTest(verify_wait_Tsafe0v);
                                                    #region Step-20
                                                    // Step 20 averages 50 ms after that pulse stops and
                                                    // passes from 4.75 V to 5.5 V inclusive. The value
                                                    // is kept in iSafeVoltage because Step 25 builds its
                                                    // window around it.
                                                    double iSafeVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, stSafeVolt_5V.dStopTime + 0.05, 0.02, true);
                                                    if (iSafeVoltage >= 4.75 && iSafeVoltage <= 5.5)
                                                    {
                                                        measure_VsafeSRC.UpdateTestResult(TestResult.PASS);

                                                        // The description and the mapped point use 30 ms
                                                        // after the stop, not the 50 ms used for the
                                                        // average.
                                                        measure_VsafeSRC.UpdateTestDesc($"Vbus Voltage : {Math.Round(iSafeVoltage, 3)}V at time {objQC3Plus.objQC3Helper.GetValueFormat(stSafeVolt_5V.dStopTime + 0.03, 6)}s");
                                                        measure_VsafeSRC.MapPacketDetails(stSafeVolt_5V.dStopTime + 0.03);
                                                        this.ObjTestCaseDetails.TestResultObject.AddTest(measure_VsafeSRC);
                                                        #region Step-21                                                  
                                                        // Searches from the pulse stop with 0.035 and 5.5 as
                                                        // arguments, and a positive return is taken as the
                                                        // time the level was reached. It overwrites the
                                                        // result and description of measure_VsafeSRC, which
                                                        // was already added above. A non-positive return
                                                        // also sets the whole test to FAIL.
                                                        double timeofmeasurement = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue(3, stSafeVolt_5V.dStopTime, 0.035, 5.5, false);
                                                        if (timeofmeasurement > 0)
                                                        {
                                                            measure_VsafeSRC.UpdateTestResult(TestResult.PASS);
                                                            measure_VsafeSRC.UpdateTestDesc($"Vbus voltage is in vsafe5V range at {timeofmeasurement}, Measured from {stSafeVolt_5V.dStopTime}");
                                                        }
                                                        else
                                                        {
                                                            measure_VsafeSRC.UpdateTestResult(TestResult.FAIL);
                                                            measure_VsafeSRC.UpdateTestDesc($"DUTs Vbus voltage is not within the vsafe5V range within Ttransition (30ms), Measured from {stSafeVolt_5V.dStopTime} to " + $"{stSafeVolt_5V.dStopTime + 0.035}");
                                                            // Apart from the empty-capture branch, this is the
                                                            // only place that sets the overall result directly.
                                                            this.ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                        }

                                                        #endregion Step-21
                                                        #region Step-22
                                                        // The third pair of D+ Pulse_Start and Pulse_Stop
                                                        // lookups, with last argument 2. Both events are
                                                        // needed, otherwise Step 22 is INCOMPLETE.
                                                        var sttnopddplus_dplus_start = this.ObjQcLegacy.getQCLegacyMsg(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                                                        Datachannelmsg.D_Plus, ChanelOpermsg.Pulse_Start, 0, 2);

                                                        var Tdnopd_dplus_start_stop = this.ObjQcLegacy.getQCLegacyMsg(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                                                        Datachannelmsg.D_Plus, ChanelOpermsg.Pulse_Stop, 0, 2);
                                                        if (sttnopddplus_dplus_start != null && Tdnopd_dplus_start_stop != null)
                                                        {
                                                            // Delay in seconds from the Step 19 pulse stop to
                                                            // this pulse start, and 0.09 s to 0.117 s inclusive
                                                            // passes. For example, 0.1 passes, while 0.12 gives
                                                            // INCOMPLETE and skips the later steps.
                                                            double Tdnopddplusdiff = Math.Abs(sttnopddplus_dplus_start.dStartTime - stSafeVolt_5V.dStopTime);
                                                            Check_for_the_last_pulsetrain_Tdplusdelay.MapPacketDetails(stSafeVolt_5V.dStopTime, sttnopddplus_dplus_start.dStartTime);
                                                            if ((Tdnopddplusdiff >= 0.09 && Tdnopddplusdiff <= 0.117))
                                                            {
                                                                Check_for_the_last_pulsetrain_Tdplusdelay.UpdateTestResult(TestResult.PASS);
                                                                this.ObjTestCaseDetails.TestResultObject.AddTest(Check_for_the_last_pulsetrain_Tdplusdelay);
                                                                #region Step-23

                                                                double last_pulse_dplus = 0;
                                                                // Edge search from 10 ms before the pulse start,
                                                                // with a count of 3. Its TooFewDetect_final output
                                                                // decides whether Steps 24 and 25 run.
                                                                objQC3Plus.objQC3Helper.GetEdgeList(verify_delayin_100ms, LSADC_Channel.D_plus, sttnopddplus_dplus_start.dStartTime - 0.010, Tdnopd_dplus_start_stop.dStopTime, measureedge, 2.5 / 1000, 2.5 / 1000, 3, out TooFewDetect_final, out last_pulse_dplus);
                                                                this.ObjTestCaseDetails.TestResultObject.AddTest(verify_delayin_100ms);
                                                                #endregion Step-23
                                                                if (TooFewDetect_final)
                                                                {
                                                                    // Compares averages taken 15 ms before the pulse
                                                                    // start and 15 ms after the pulse stop, each with
                                                                    // 0.005 as the window argument. The absolute
                                                                    // difference must be 0.45 V to 0.75 V inclusive. For
                                                                    // example, 7.1 V before and 7.7 V after gives 0.6 V
                                                                    // and passes, and Math.Abs makes the direction of
                                                                    // the change irrelevant.
                                                                    double d7100mvperiod_after_applypulse = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, sttnopddplus_dplus_start.dStartTime - 0.015, 0.005, true);
                                                                    double d7100_after100msidle = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, Tdnopd_dplus_start_stop.dStopTime + 0.015, 0.005, true);
                                                                    double diffvolt = Math.Abs(d7100mvperiod_after_applypulse - d7100_after100msidle);
                                                                    if (diffvolt >= 0.45 && diffvolt <= 0.75)
                                                                    {
                                                                        verify_the_pd_at_ta_pd_contract_mode.UpdateTestResult(TestResult.PASS);
                                                                        // Mapped 60 ms after the stop time of the
                                                                        // pulse-start event, not of the pulse-stop event.
                                                                        verify_the_pd_at_ta_pd_contract_mode.MapPacketDetails(sttnopddplus_dplus_start.dStopTime + 0.06);
                                                                    }
                                                                    else
                                                                    {
                                                                        verify_the_pd_at_ta_pd_contract_mode.UpdateTestResult(TestResult.FAIL);
                                                                        verify_the_pd_at_ta_pd_contract_mode.MapPacketDetails(sttnopddplus_dplus_start.dStopTime + 0.06);
                                                                    }

                                                                    verify_the_pd_at_ta_pd_contract_mode.UpdateTestDesc($"Measured vbus voltage before D+ and after D+ pulse is {Math.Round(diffvolt, 4)}V, Expected range[450mV ~ 750mV].");
                                                                    this.ObjTestCaseDetails.TestResultObject.AddTest(verify_the_pd_at_ta_pd_contract_mode);
                                                                    #region Step-24
                                                                    // The second D- Pulse_Start and Pulse_Stop pair,
                                                                    // with last argument 1. If either is missing, the
                                                                    // step is INCOMPLETE and Step 25 does not run.
                                                                    var st_dminus_pd3 = this.ObjQcLegacy.getQCLegacyMsg(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                                                                    Datachannelmsg.D_Minus, ChanelOpermsg.Pulse_Start, 0, 1);

                                                                    var end_dminus_pd3 = this.ObjQcLegacy.getQCLegacyMsg(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                                          Datachannelmsg.D_Minus, ChanelOpermsg.Pulse_Stop, 0, 1);
                                                                    if (st_dminus_pd3 != null && end_dminus_pd3 != null)
                                                                    {
                                                                        // last_pulse_dplus is reset and reused as the output
                                                                        // of this D- search.
                                                                        last_pulse_dplus = 0;
                                                                        // The same count-of-3 edge search, on D-, from 10 ms
                                                                        // before the pulse start. It overwrites
                                                                        // TooFewDetect_final, which then gates Step 25.
                                                                        objQC3Plus.objQC3Helper.GetEdgeList(verify_pd_delay_in_ms, LSADC_Channel.D_minus, st_dminus_pd3.dStartTime - 0.010, end_dminus_pd3.dStopTime, measureedge, 2.5 / 1000, 2.5 / 1000, 3, out TooFewDetect_final, out last_pulse_dplus);
                                                                        this.ObjTestCaseDetails.TestResultObject.AddTest(verify_pd_delay_in_ms);
                                                                        #region Step-25
                                                                        if (TooFewDetect_final)
                                                                        {
                                                                            // getLastpulses looks up a D- Pulse_Stop event; a
                                                                            // null result makes the step INCOMPLETE rather than
                                                                            // failed.
                                                                            var end_dminus_pd3_last_pulse = this.ObjQcLegacy.getLastpulses(this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                                                                                 Datachannelmsg.D_Minus, ChanelOpermsg.Pulse_Stop, 0, 0);

                                                                            if (end_dminus_pd3_last_pulse != null)
                                                                            {
                                                                                // Vbus after the last D- pulse must be within 0.1 V
                                                                                // of the Step 20 reading. For example, iSafeVoltage
                                                                                // of 5.05 V gives a window of 4.95 V to 5.15 V, so
                                                                                // 5.1 V passes and 5.2 V fails.
                                                                                double dVofSRCMin_tmp = iSafeVoltage - 0.1;
                                                                                double dVofSRCmax_tmp = iSafeVoltage + 0.1;
                                                                                double dAverageVbus_afterapplyingDminus_final = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, end_dminus_pd3_last_pulse.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, 0.01, true);

                                                                                if (dAverageVbus_afterapplyingDminus_final >= dVofSRCMin_tmp && dAverageVbus_afterapplyingDminus_final <= dVofSRCmax_tmp)
                                                                                {
                                                                                    verify_wait_30ms_pulse.UpdateTestResult(TestResult.PASS);
                                                                                }
                                                                                else
                                                                                {
                                                                                    verify_wait_30ms_pulse.UpdateTestResult(TestResult.FAIL);
                                                                                }


                                                                                verify_wait_30ms_pulse.UpdateTestDesc($"Measured Value {Math.Round(dAverageVbus_afterapplyingDminus_final, 4)}V," + $"at time {objQC3Plus.objQC3Helper.GetValueFormat(end_dminus_pd3_last_pulse.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, 6)} s, " + $"Expected range is {Math.Round(dVofSRCMin_tmp, 4)} ~ {Math.Round(dVofSRCmax_tmp, 4)}V");
                                                                                this.ObjTestCaseDetails.TestResultObject.AddTest(verify_wait_30ms_pulse);
                                                                            }
                                                                            else
                                                                            {
                                                                                verify_wait_30ms_pulse.UpdateTestResult(TestResult.INCOMPLETE);
                                                                                verify_wait_30ms_pulse.UpdateTestDesc($"Check the Pulse_Stop for D_Minus and confirm the failure");
                                                                                this.ObjTestCaseDetails.TestResultObject.AddTest(verify_wait_30ms_pulse);
                                                                            }
                                                                        }
                                                                        #endregion Step-25
                                                                    }
                                                                    else
                                                                    {
                                                                        // Reached when the second D- start or stop event is
                                                                        // missing.
                                                                        verify_pd_delay_in_ms.UpdateTestResult(TestResult.INCOMPLETE);
                                                                        verify_pd_delay_in_ms.UpdateTestDesc($"Tester failed to apply D- 0.6V");
                                                                        this.ObjTestCaseDetails.TestResultObject.AddTest(verify_pd_delay_in_ms);
                                                                    }
                                                                    #endregion Step-24
                                                                }

                                                            }
                                                            else
                                                            {
                                                                // A delay outside 0.09–0.117 s gives INCOMPLETE, and
                                                                // Steps 23 through 25 are skipped.
                                                                Check_for_the_last_pulsetrain_Tdplusdelay.UpdateTestResult(TestResult.INCOMPLETE);
                                                                Check_for_the_last_pulsetrain_Tdplusdelay.UpdateTestDesc($"Tester failed to wait for 100ms, Measured {Tdnopddplusdiff} sec, Measured points {stSafeVolt_5V.dStopTime} sec to {sttnopddplus_dplus_start.dStartTime} sec");
                                                                this.ObjTestCaseDetails.TestResultObject.AddTest(Check_for_the_last_pulsetrain_Tdplusdelay);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Reached when either the third D+ start event or
                                                            // the third D+ stop event is missing.
                                                            Check_for_the_last_pulsetrain_Tdplusdelay.UpdateTestResult(TestResult.INCOMPLETE);
                                                            Check_for_the_last_pulsetrain_Tdplusdelay.UpdateTestDesc($"Tester failed to apply D+ 3.3V");
                                                            this.ObjTestCaseDetails.TestResultObject.AddTest(Check_for_the_last_pulsetrain_Tdplusdelay);
                                                        }
                                                        #endregion Step-22
                                                    }
                                                    else
                                                    {
                                                        // Step 20 fails outside 4.75–5.5 V, and every step
                                                        // after it is skipped.
                                                        measure_VsafeSRC.UpdateTestResult(TestResult.FAIL);
                                                        measure_VsafeSRC.UpdateTestDesc($"Vbus value was not in vSafe5V range. Measured vbus value : {ModuleHelper.FormatVolt(iSafeVoltage)} at time : " + ModuleHelper.FormatTime(objQC3Plus.objQC3Helper.GetValueFormat(stSafeVolt_5V.dStopTime + 0.03, 6)));
                                                        measure_VsafeSRC.MapPacketDetails(stSafeVolt_5V.dStopTime + 0.03);
                                                        this.ObjTestCaseDetails.TestResultObject.AddTest(measure_VsafeSRC);
                                                    }
                                                    #endregion Step-20
                                                }
                                                else
                                                {
                                                    // Reached when the Step 19 pulse start is not found;
                                                    // every step after it is skipped.
                                                    verify_wait_Tsafe0v.UpdateTestResult(TestResult.INCOMPLETE);
                                                    verify_wait_Tsafe0v.UpdateTestDesc($"Tester failed to apply D+ 3.3V");
                                                    this.ObjTestCaseDetails.TestResultObject.AddTest(verify_wait_Tsafe0v);
                                                }
                                                #endregion Step-19
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the D- Pulse_Stop is missing. The
                                            // branch below gives the same text when the D-
                                            // Pulse_Start is missing.
                                            QC3_Authentication_secondpulsetrain_dminus.UpdateTestDesc($"Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                            QC3_Authentication_secondpulsetrain_dminus.UpdateTestResult(TestResult.INCOMPLETE);
                                            this.ObjTestCaseDetails.TestResultObject.AddTest(QC3_Authentication_secondpulsetrain_dminus);
                                        }
                                        #endregion Step-9
                                    }
                                    else
                                    {
                                        QC3_Authentication_secondpulsetrain_dminus.UpdateTestDesc($"Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                        QC3_Authentication_secondpulsetrain_dminus.UpdateTestResult(TestResult.INCOMPLETE);
                                        this.ObjTestCaseDetails.TestResultObject.AddTest(QC3_Authentication_secondpulsetrain_dminus);
                                    }
                                    #endregion Step-8
                                }
                                else
                                {
                                    // Reached when the first D+ Pulse_Start or Pulse_Stop is
                                    // missing.
                                    QC3_Authentication_firstpulsetrain_dplus.UpdateTestResult(TestResult.INCOMPLETE);
                                    QC3_Authentication_firstpulsetrain_dplus.UpdateTestDesc($"Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                    this.ObjTestCaseDetails.TestResultObject.AddTest(QC3_Authentication_firstpulsetrain_dplus);
                                }
                                #endregion Step-6
                            }
                            else
                            {
                                // Reached when no D- 3.3 V event was captured.
                                Apply_3v3_dminus.UpdateTestDesc($"Tester failed to apply 3.3V in D-");
                                Apply_3v3_dminus.UpdateTestResult(TestResult.INCOMPLETE);
                                this.ObjTestCaseDetails.TestResultObject.AddTest(Apply_3v3_dminus);
                            }
                            #endregion Step-4
                        }
                        else
                        {
                            // Reached when no D+ 0.6 V event was captured.
                            Apply_0v6_dplus.UpdateTestDesc($"Tester failed to apply 0.6V in D+");
                            Apply_0v6_dplus.UpdateTestResult(TestResult.INCOMPLETE);
                            this.ObjTestCaseDetails.TestResultObject.AddTest(Apply_0v6_dplus);
                        }
                        #endregion Step-3
                    }
                    else
                    {
                        // Reached when either float event is missing; no later step is added.
                        float_dplus_dminus.UpdateTestDesc($"Tester failed to float D+ and D-");
                        float_dplus_dminus.UpdateTestResult(TestResult.INCOMPLETE);
                        this.ObjTestCaseDetails.TestResultObject.AddTest(float_dplus_dminus);
                    }
                }
                #endregion Step-1
                else
                {
                    // Reached only when the capture held no assertion messages. The overall result
                    // becomes INCOMPLETE and no step entries are added.
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc($"Verify the signal capture and confirm the failure");
                }
            }
            catch (Exception e)
            {
                // Any exception ends validation at that point. Entries already added stay, and the
                // overall description is overwritten, but the overall result is not changed here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Validate-->>" + e, DebLogIdentifier.File);
                this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc($"Check the capture and confirm the failure");
            }
            // The same object every step added to, returned on success and after a caught
            // exception alike.
            return this.ObjTestCaseDetails.TestResultObject;
        }
    }
}
