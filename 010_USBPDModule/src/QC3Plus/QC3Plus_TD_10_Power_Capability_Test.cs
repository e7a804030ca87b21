/*
 * Checks a QC3+ charger's power capability from a captured stream of tester assertion messages and
 * real-time ADC samples. Configure sets packet-read timing and selects the tester configuration.
 * Validate then walks the captured messages in a fixed order: D+/D- float, 0.6 V/3.3 V setup, the
 * D+ and D- authentication pulse trains, the QC3+ pulse groups and finally the load. At time
 * points taken from each message it finds, it averages Vbus or load current to judge that step.
 * The steps are nested, so a missing expected message generally marks its step Incomplete and
 * skips every deeper step. The last power check branches on rated power, connector and cable type
 * held in ModuleHelper, going to PositiveCaseCheck or NegativeCheck. Step results go into
 * ObjTestCaseDetails.TestResultObject, which Validate returns.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using System.Linq;

namespace USB_PDModule.QC3Plus
{
    /// <summary>
    /// Test case whose Configure and Validate are called through the TestCase base. Validate judges
    /// data that has already been captured and does not drive the tester itself.
    /// </summary>
    class QC3Plus_TD_10_Power_Capability_Test : TestCase
    {
        /// <summary>
        /// Supplies objQC3Helper, which this class uses for edge-list checks, pulse-range checks,
        /// the load point A1 lookup and number formatting.
        /// </summary>
        QC3Plus_Factory objQC3Plus = null;
        /// <summary>
        /// Looks up tester messages in the assertion list by data channel (D+/D- or D-) and channel
        /// operation. A null return means the tester did not perform that action.
        /// </summary>
        QC_Legacy_Factory ObjQcLegacy = null;
        /// <summary>
        /// Field initializers run before the constructor body, so Source is the device type passed
        /// to QC_Legacy_Factory in the constructor.
        /// </summary>
        USBPDDeviceType usbdevice = USBPDDeviceType.Source;

        /// <summary>
        /// Builds both helper factories from the shared tester configuration. Validate and its
        /// private helpers use them without null checks, so they must be created here.
        /// </summary>
        public QC3Plus_TD_10_Power_Capability_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) :
            base(objTestCaseDetails, objCommonConfi)
        {
            objQC3Plus = new QC3Plus_Factory(ObjCommonConfi);
            ObjQcLegacy = new QC_Legacy_Factory(usbdevice, objCommonConfi);
        }

        /// <summary>
        /// QC 上電
        /// </summary>
        public override bool Configure()
        {
            // Nothing sets this to false, so Configure reports success even when the tester
            // configuration call throws and the exception is only logged.
            bool _bRet = true;

            try
            {
                ObjReadPacketDelay.MaxPktWaitTimeOut = 300;
                ObjReadPacketDelay.PacketReadWaitTimer_Sec = 50;
                // The tester configuration index is the test case enum value minus START_QC3Plus.
                ObjCommonConfi.objTester.QC3_Plus_Test_Configuration(((int)ObjTestCaseDetails.TestCaseEnum - (int)ComplianceTestEnum.START_QC3Plus));

            }
            catch (Exception ex)
            {
                // The exception is logged to the station log and swallowed, and the method still
                // returns true.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Configure-->>" + ex, DebLogIdentifier.StationLog);
            }
            return _bRet;
        }

        /// <summary>
        /// Validation completed
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                // Read once and used for the empty-capture check and the Eload search in the power
                // step. Every getQCLegacyMsg call below reads GetAssertionMsgs again on its own.
                List<PDMessage> lstMsgs = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs;
                // All step results are created up front so that whichever branch is reached can
                // fill in and add its own. A step object that no branch touches is never added to
                // the test result.
                PDTestResult s1_Step = new PDTestResult("Step1 - Float D+ and Float D-", "");
                PDTestResult s2_Step = new PDTestResult("Step2 - Check the Vbus is 5V", "");
                PDTestResult s3_Step = new PDTestResult("Step3 ", "");
                PDTestResult s4_Step = new PDTestResult("Step4 ", "");
                PDTestResult s5_Step = new PDTestResult("Step5 - Measure the Vbus Value", "");
                PDTestResult s6_Step = new PDTestResult("Step6 - QC3 Authentication - D+ Pulse Train", "");
                PDTestResult s7_Step = new PDTestResult("Step7 - Check the Vbus Range", "");
                PDTestResult s8_Step = new PDTestResult("Step8 ", "");
                PDTestResult s9_Step = new PDTestResult("Step9 - QC3 Authentication - D- Pulse Train", "");
                PDTestResult s10_Step = new PDTestResult("Step10 - Check the Vbus Range", "");
                PDTestResult s11_Step = new PDTestResult("Step11", "");
                PDTestResult s12_Step = new PDTestResult("Step12 - QC3+ Capable", "");
                PDTestResult s13_Step = new PDTestResult("Step13 - Ttadetection_ta", "");
                PDTestResult s14_Step = new PDTestResult("Step14 ", "");
                PDTestResult s15_Step = new PDTestResult("Step15 ", "");
                PDTestResult s16_Step = new PDTestResult("Step16 ", "");
                PDTestResult s17_Step = new PDTestResult("Step17 - Ensure SRC Cap set it on Vbus ", "");
                PDTestResult s18_Step = new PDTestResult("Step18 ", "");
                PDTestResult s19_Step = new PDTestResult("Step19 ", "");
                PDTestResult s20_Step = new PDTestResult("Step20 ", "");
                PDTestResult s21_Step = new PDTestResult("Step21 ", "");
                PDTestResult s22_Step = new PDTestResult("Step22 - Check DUT entered into QC3+ mode", "");
                PDTestResult s23_Step = new PDTestResult("Step23 - Set the load current to 3A", "");
                PDTestResult s24_Step = new PDTestResult("Step24 ", "");
                PDTestResult s25_Step = new PDTestResult("Step25 - Power Check", "");
                PDTestResult s26_Step = new PDTestResult("Step26 and Step27 -   Vbus Collapses / Vbus does not Collapses", "");
                PDTestResult s28_Step = new PDTestResult("Step28 -  Both Cases", "");
                PDTestResult s29_Step = new PDTestResult("Step29 ", "");
                PDTestResult s30_Step = new PDTestResult("Step30 -  Increase load current to 3 A", "");
                PDTestResult s31_Step = new PDTestResult("Step31 -  Load Point A2", "");
                PDTestResult s32_Step = new PDTestResult("Step32 -  Compare Load Points", "");
                PDTestResult s33_Step = new PDTestResult("Step33 -  Delta Value", "");

                // With no captured assertion messages, the whole test is marked Incomplete instead
                // of any step being judged.
                if (lstMsgs.Count > 0)
                {
                    // One falling-edge descriptor shared by the D+ (step 6) and D- (step 9)
                    // pulse-train edge checks.
                    Edge edge = new Edge(1.5, 100E-3, EdgeType.Falling);

                    //Step1: - Float D+ and Float D-
                    PDMessage floatPacket = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPlusDMinus, ChanelOpermsg.Float, 0);
                    // Both the D+/D- float and the D- float messages must be present. The D- float
                    // stop time is the instant at which Vbus is sampled in step 2.
                    PDMessage floatPacket1 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMinus, ChanelOpermsg.Float, 0);
                    if (floatPacket1 != null && floatPacket != null)
                    {
                        s1_Step.UpdateTestResult(TestResult.Pass);
                        s1_Step.MapPacketDetails(floatPacket);
                        ObjTestCaseDetails.TestResultObject.AddTest(s1_Step);

                        //Step2: - Check the Vbus is 5V
                        double MinVbus = PDSpecLimits.vSafe5V_Min;
                        double MaxVbus = PDSpecLimits.vSafe5V_Max;
                        // Vbus is read from the CC2_Ref ADC channel with a 0.01 averaging span and
                        // compared with the PDSpecLimits vSafe5V bounds, inclusive at both ends.
                        double VbusVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC2_Ref, floatPacket1.dStopTime, 0.01);
                        if (VbusVoltage >= MinVbus && VbusVoltage <= MaxVbus)
                            s2_Step.UpdateTestResult(TestResult.Pass);
                        else
                            s2_Step.UpdateTestResult(TestResult.Fail);
                        s2_Step.UpdateTestDesc($"Measured Vbus Voltage value: {Math.Round(VbusVoltage, 3)}V " +
                                               $"at time: {objQC3Plus.objQC3Helper.GetValueFormat(floatPacket1.dStopTime, 6)}s. Expected range({MinVbus}~{MaxVbus})V");

                        // Ties the step to the measurement instant rather than to a packet, so the
                        // report points at the sampled time.
                        s2_Step.MapPacketDetails(floatPacket1.dStopTime);
                        ObjTestCaseDetails.TestResultObject.AddTest(s2_Step);

                        //Step3
                        PDMessage applyVoltagePacketDp = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPlusDMinus, ChanelOpermsg.Voltage, 0);
                        // Step 3 needs the D+/D- voltage-apply message. Without it, step 3 is
                        // Incomplete and nothing after it runs.
                        if (applyVoltagePacketDp != null)
                        {
                            s3_Step.UpdateTestResult(TestResult.Pass);
                            s3_Step.MapPacketDetails(applyVoltagePacketDp);
                            ObjTestCaseDetails.TestResultObject.AddTest(s3_Step);
                            //Step4
                            PDMessage applyVoltagePacketDm = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMinus, ChanelOpermsg.Voltage3V3);

                            // Step 4 needs the D- 3.3 V message. Its stop time anchors the step 5
                            // measurement.
                            if (applyVoltagePacketDm != null)
                            {
                                s4_Step.UpdateTestResult(TestResult.Pass);
                                s4_Step.MapPacketDetails(applyVoltagePacketDm);
                                ObjTestCaseDetails.TestResultObject.AddTest(s4_Step);

                                //Step5: - Measure the Vbus Value
                                double vbusVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, applyVoltagePacketDm.dStopTime + 0.01, 0.01);
                                // Step 5 is always Pass. It only records Vbus (ADC channel index
                                // 3) 10 ms after D- reached 3.3 V, and that value, vbusVoltage,
                                // becomes the reference centre for the step 10 range.
                                s5_Step.UpdateTestResult(TestResult.Pass);
                                s5_Step.UpdateTestDesc($"Measured Vbus Voltage value: {Math.Round(vbusVoltage, 3)}V " +
                                    $"at time: {objQC3Plus.objQC3Helper.GetValueFormat(applyVoltagePacketDm.dStopTime + 0.01, 6)}s");
                                s5_Step.MapPacketDetails(applyVoltagePacketDm.dStopTime + 0.01);
                                ObjTestCaseDetails.TestResultObject.AddTest(s5_Step);
                                // Start of the D+ authentication pulse train. Its start time and
                                // the PTR_Stop message's stop time bound the step 6 edge search.
                                PDMessage dp_ptr = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPlusDMinus, ChanelOpermsg.QC3_PTR);

                                //Step6: - QC3 Authentication - D+ Pulse Train
                                PDMessage dm_ptr = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPlusDMinus, ChanelOpermsg.QC3_PTR_Stop);

                                // The train start and stop messages are both required. If either
                                // is missing, step 6 is Incomplete.
                                if (dm_ptr != null && dp_ptr != null)
                                {
                                    // stopTime (end of the D+ train) is kept beyond step 6 and
                                    // used in step 8 as the reference for the 100 ms gap check.
                                    var startTime = dp_ptr.dStartTime;
                                    var stopTime = dm_ptr.dStopTime;
                                    var d = stopTime - startTime;
                                    bool pass = false, isPass = false;
                                    double avgTime;
                                    // The edge search window opens 100 ms before the train start
                                    // to catch the first edge. GetEdgeList writes its verdict and
                                    // details into s6_Step itself.
                                    objQC3Plus.objQC3Helper.GetEdgeList(s6_Step, LSADC_Channel.DP, startTime - 100E-3, stopTime, edge, 2.5E-3, 2.5E-3, 16, out pass, out avgTime);

                                    ObjTestCaseDetails.TestResultObject.AddTest(s6_Step);

                                    //Step7: - Check the Vbus Range
                                    double minVoltage = 7.4, maxVoltage = 9.0;
                                    //#Step 7 - Check Vbus voltage 
                                    double VbusPulseTrainVal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC2_Ref, dm_ptr.dStopTime + 20E-3, 0.05);
                                    // Vbus is averaged with a 0.05 span starting 20 ms after the
                                    // D+ train ends and must lie in 7.4–9.0 V inclusive. Example:
                                    // 8.2 V passes and 9.1 V fails.
                                    if (VbusPulseTrainVal >= minVoltage && VbusPulseTrainVal <= maxVoltage)
                                        s7_Step.UpdateTestResult(TestResult.Pass);
                                    else
                                        s7_Step.UpdateTestResult(TestResult.Fail);
                                    s7_Step.UpdateTestDesc($"Measured Vbus Voltage value: {Math.Round(VbusPulseTrainVal, 3)}V" +
                                                           $" at time: {objQC3Plus.objQC3Helper.GetValueFormat(dm_ptr.dStopTime + 20E-3, 6)}s. Expected range({minVoltage}~{maxVoltage})V");
                                    s7_Step.MapPacketDetails(dm_ptr.dStopTime + 20E-3);
                                    ObjTestCaseDetails.TestResultObject.AddTest(s7_Step);


                                    //Tester must wait 100ms before applying D- Pulse Train
                                    dm_ptr = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMinus, ChanelOpermsg.QC3_PTR);
                                    // dm_ptr and dp_ptr are reused here: dm_ptr now holds the D-
                                    // pulse-train start and dp_ptr its stop, both searched on the
                                    // D- channel, which is the reverse of the naming above.
                                    dp_ptr = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMinus, ChanelOpermsg.QC3_PTR_Stop);
                                    // Without a D- train start message, step 8 is skipped and step
                                    // 9 is marked Incomplete.
                                    if (dm_ptr != null)
                                    {
                                        s8_Step.MapPacketDetails(stopTime, dm_ptr.dStartTime);
                                        // The gap is measured from the end of the D+ train to the
                                        // start of the D- train.
                                        var diff = Math.Abs(stopTime - dm_ptr.dStartTime);
                                        // Only a gap of 95–97 ms inclusive counts as the tester's
                                        // wait. Example: stopTime 1.2000 s and D- start 1.2965 s
                                        // give 96.5 ms, which passes; 98 ms gives Incomplete, not
                                        // Fail, because the fault lies with the tester.
                                        if (diff < 95E-3 || diff > 97E-3)
                                        {
                                            s8_Step.UpdateTestDesc("Tester failed to waitFor 100ms");
                                            s8_Step.UpdateTestResult(TestResult.Incomplete);
                                        }
                                        else
                                        {
                                            s8_Step.UpdateTestResult(TestResult.Pass);
                                        }
                                        ObjTestCaseDetails.TestResultObject.AddTest(s8_Step);

                                        //Step9- QC3 Authentication - D- Pulse Train
                                        if (dp_ptr != null)
                                        {
                                            // For the D- train, the start comes from the
                                            // reassigned dm_ptr and the stop from the reassigned
                                            // dp_ptr.
                                            var startTime1 = dm_ptr.dStartTime;
                                            var stopTime1 = dp_ptr.dStopTime;
                                            var d1 = dp_ptr.dStopTime - dm_ptr.dStartTime;
                                            bool pass1 = false;
                                            double avgTime1;
                                            // Same edge check as step 6 but on the DM channel,
                                            // again with the window opened 100 ms before the train
                                            // starts.
                                            objQC3Plus.objQC3Helper.GetEdgeList(s9_Step, LSADC_Channel.DM, startTime1 - 100E-3, stopTime1, edge, 2.5E-3, 2.5E-3, 16, out pass1, out avgTime1);
                                            ObjTestCaseDetails.TestResultObject.AddTest(s9_Step);
                                            s9_Step.MapPacketDetails(dm_ptr.dStartTime, dp_ptr.dStopTime + 20E-3);

                                            //Step10: - Check the Vbus Range
                                            var cusrsorDelta = 100E-3;
                                            // The step 10 window is the step 5 reading plus or
                                            // minus 100 mV. Example: a step 5 reading of 5.02 V
                                            // gives 4.92–5.12 V.
                                            double minVoltageWithCursor = vbusVoltage - cusrsorDelta;
                                            double maxVoltageWithCursor = vbusVoltage + cusrsorDelta;
                                            // Sampled 45 ms after the D- train ends, with a 0.01
                                            // averaging span.
                                            double dpPulseTrainValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC2_Ref, stopTime1 + 45E-3, 0.01);
                                            if (dpPulseTrainValue >= minVoltageWithCursor && dpPulseTrainValue <= maxVoltageWithCursor)
                                                s10_Step.UpdateTestResult(TestResult.Pass);
                                            else
                                                s10_Step.UpdateTestResult(TestResult.Fail);
                                            s10_Step.UpdateTestDesc($"Measured Vbus Voltage value: {Math.Round(dpPulseTrainValue, 3)}V" +
                                                                    $" at time: {stopTime1 + 45E-3}s." +
                                                                    $" Expected range({Math.Round(minVoltageWithCursor, 3)}~{Math.Round(maxVoltageWithCursor, 3)})V");

                                            ObjTestCaseDetails.TestResultObject.AddTest(s10_Step);
                                            //Step11: - Check the Vbus Range
                                            var avgVbusVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC2_Ref, stopTime1, 0.4);
                                            // The result is recorded in s12_Step. Vbus is averaged
                                            // over a 0.4 span from the D- train end and must be
                                            // within 5.7–6.3 V inclusive. The report maps the
                                            // whole 0.4 s window either way.
                                            if (avgVbusVoltage >= 5.7 && avgVbusVoltage <= 6.3)
                                            {
                                                s12_Step.UpdateTestResult(TestResult.Pass);
                                                s12_Step.MapPacketDetails(stopTime1, stopTime1 + 0.4);
                                            }
                                            else
                                            {
                                                s12_Step.UpdateTestResult(TestResult.Fail);
                                                s12_Step.MapPacketDetails(stopTime1, stopTime1 + 0.4);
                                            }

                                            // The time shown in the description is the D- train
                                            // end plus 100 ms, while the average itself starts at
                                            // the train end.
                                            s12_Step.UpdateTestDesc($"Measured Vbus voltage is : {ModuleHelper.FormatVolt(avgVbusVoltage)} at time : {ModuleHelper.FormatTime(stopTime1 + 100E-3)}. " +
                                                                     "Expected range[5.7V ~ 6.3V].");

                                            bool is3Ptr_Smult_Pass = false;
                                            ObjTestCaseDetails.TestResultObject.AddTest(s12_Step);
                                            // The QC3+ S-multiple pulse group needs both its D+/D-
                                            // start message and its D- stop message. If either is
                                            // missing, steps 14 and 15 are Incomplete.
                                            PDMessage dp3PtrSmult = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPlusDMinus, ChanelOpermsg.QC3_PLUSSMult);
                                            PDMessage dm3PtrSmult = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMinus, ChanelOpermsg.QC3_PLUSSMult_Stop);
                                            if (dp3PtrSmult != null && dm3PtrSmult != null)
                                            {
                                                // The pulse-range validation fills s14_Step and
                                                // s15_Step over a window that opens 10 ms before the
                                                // group starts. The SRC-cap check below runs
                                                // whatever this returns.
                                                is3Ptr_Smult_Pass = objQC3Plus.objQC3Helper.Validate_30msPulseRange(s14_Step, s15_Step, ((dp3PtrSmult.dStartTime) - 0.01), dm3PtrSmult.dStopTime);
                                                ObjTestCaseDetails.TestResultObject.AddTest(s14_Step);
                                                ObjTestCaseDetails.TestResultObject.AddTest(s15_Step);

                                                // Vbus is averaged with a 0.01 span starting 30 ms
                                                // after the pulse group ends.
                                                var srcCap = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC2_Ref, dm3PtrSmult.dStopTime + 0.03, 0.01);

                                                // Three accepted bands, each about ±5% of 7 V, 8 V
                                                // and 9 V (7 ± 0.35, 8 ± 0.4, 9 ± 0.45). A reading
                                                // in a gap, such as 7.5 V, fails.
                                                if (srcCap >= 6.65 && srcCap <= 7.35)
                                                {
                                                    s17_Step.UpdateTestResult(TestResult.Pass);
                                                }
                                                else if (srcCap >= 7.6 && srcCap <= 8.4)
                                                {
                                                    s17_Step.UpdateTestResult(TestResult.Pass);
                                                }
                                                else if (srcCap >= 8.55 && srcCap <= 9.45)
                                                {
                                                    s17_Step.UpdateTestResult(TestResult.Pass);
                                                }
                                                else
                                                {
                                                    s17_Step.UpdateTestResult(TestResult.Fail);
                                                }

                                                s17_Step.UpdateTestDesc($"Measured SRC cap value is {ModuleHelper.FormatVolt(srcCap)} " +
                                                    $"at time {ModuleHelper.FormatTime(dm3PtrSmult.dStopTime + 0.03)}");
                                                s17_Step.MapPacketDetails(dm3PtrSmult.dStopTime + 0.03);
                                                ObjTestCaseDetails.TestResultObject.AddTest(s17_Step);

                                                //Steps - QC 3.0 Charger Detect to QC 3.0 Complete
                                                PDMessage dp2PtrSmult = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPlusDMinus, ChanelOpermsg.QC3Plus_06V_SMult);
                                                // The second pulse group (the 0.6 V S-multiple)
                                                // likewise needs both its start and stop messages.
                                                // Otherwise steps 19 and 20 are Incomplete.
                                                PDMessage dm2PtrSmult = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMinus, ChanelOpermsg.QC3Plus_06V_SMult_Stop);

                                                if (dp2PtrSmult != null && dm2PtrSmult != null)
                                                {
                                                    // The window opens 100 ms before the group starts.
                                                    // Steps 22 onward run only when this validation
                                                    // returns true; otherwise nothing further is
                                                    // recorded.
                                                    var is2Ptr_Smult_Pass = objQC3Plus.objQC3Helper.Validate_20msPulseRange(s19_Step, s20_Step, dp2PtrSmult.dStartTime - 100E-3, dm2PtrSmult.dStopTime);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(s19_Step);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(s20_Step);

                                                    if (is2Ptr_Smult_Pass)
                                                    {
                                                        double valToCheckHostConnector;
                                                        // Vbus is averaged with a 0.01 span starting 100 ms
                                                        // after the second pulse group ends, and is expected
                                                        // back within 4.75–5.5 V inclusive.
                                                        valToCheckHostConnector = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC2_Ref, dm2PtrSmult.dStopTime + 0.1, 0.01);
                                                        if (valToCheckHostConnector >= 4.75 && valToCheckHostConnector <= 5.5)
                                                        {
                                                            s22_Step.UpdateTestResult(TestResult.Pass);
                                                            s22_Step.MapPacketDetails(dm2PtrSmult.dStopTime + 0.1);
                                                        }
                                                        else
                                                        {
                                                            s22_Step.UpdateTestResult(TestResult.Fail);
                                                            s22_Step.MapPacketDetails(dm2PtrSmult.dStopTime + 0.1);
                                                        }
                                                        s22_Step.UpdateTestDesc("Measured Vbus voltage value: " + ModuleHelper.FormatVolt(Math.Round(valToCheckHostConnector, 4)) + " at time : " + ModuleHelper.FormatTime(dm2PtrSmult.dStopTime + 0.1));

                                                        ObjTestCaseDetails.TestResultObject.AddTest(s22_Step);
                                                        //Step 23 - Set the load current to 3A

                                                        double setCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.IOUT, dm2PtrSmult.dStopTime + 0.2, 0.01);
                                                        // Load current is read on the IOUT channel 200 ms
                                                        // after the pulse group ends. Outside 2.5–3.3 A
                                                        // inclusive, the step is Incomplete because the
                                                        // tester did not apply the load, not because the DUT
                                                        // failed.
                                                        if ((setCurrent >= 2.5 && setCurrent <= 3.3))
                                                        {
                                                            s23_Step.UpdateTestResult(TestResult.Pass);
                                                            s23_Step.MapPacketDetails(dm2PtrSmult.dStopTime + 0.01);
                                                        }
                                                        else
                                                        {
                                                            s23_Step.UpdateTestResult(TestResult.Incomplete);
                                                            s23_Step.UpdateTestDesc(string.Format("Tester failed apply 3A load current, Measured at {0} sec", dm2PtrSmult.dStopTime + 0.1));
                                                            s23_Step.MapPacketDetails(dm2PtrSmult.dStopTime + 45E-3);
                                                        }

                                                        ObjTestCaseDetails.TestResultObject.AddTest(s23_Step);

                                                        // The cable-type branches are used only for a Type-C
                                                        // connector with a rated power of at least 45 W.
                                                        // Every other combination goes to the positive power
                                                        // check in the else branch.
                                                        if ((ModuleHelper.dQCratedPwr >= 45) && ModuleHelper.QCconnector == QCconnectorType.TypeC)
                                                        {
                                                            if (ModuleHelper.QCConnectorCableType == QCConnectorTypeCableType.TypeAndTypeC)
                                                            {
                                                                // Finds the later QC3 D+ pulse train using the extra
                                                                // arguments 0 and 1. Its position marks where the
                                                                // sink's power request ends.
                                                                PDMessage dp3Ptr = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPlusDMinus, ChanelOpermsg.QC3_PTR, 0, 1);
                                                                if (dp3Ptr == null)
                                                                {
                                                                    s24_Step.UpdateTestDesc("Tester failed to apply pulse on D+ from 0.6 V to 3.3 V for 2.5ms,then back to 0.6 V for 5 times");
                                                                    s24_Step.UpdateTestResult(TestResult.Incomplete);
                                                                    ObjTestCaseDetails.TestResultObject.AddTest(s24_Step);
                                                                    // Returns early with step 24 Incomplete. This is the
                                                                    // same result object the method returns at its end.
                                                                    return ObjTestCaseDetails.TestResultObject;
                                                                }
                                                                else
                                                                {
                                                                    // The step is replaced so its title reads as the
                                                                    // positive power check before PositiveCaseCheck
                                                                    // fills it in.
                                                                    s25_Step = new PDTestResult("Step25 - Positive Check", "");
                                                                    PositiveCaseCheck(s24_Step, s25_Step, dp3Ptr);
                                                                }

                                                            }
                                                            else if (ModuleHelper.QCConnectorCableType == QCConnectorTypeCableType.TypeAndTypeAC)
                                                            {
                                                                // With the TypeAndTypeAC cable, power above 45 W is
                                                                // not expected, so this branch uses the negative
                                                                // check.
                                                                s25_Step = new PDTestResult("Step25 - Negative Check", "");

                                                                PDMessage loadPacket = null;

                                                                // Scans forward from the second pulse group's
                                                                // position in the captured list and takes the first
                                                                // Eload command. The indices are logged for tracing.
                                                                for (int i = dm2PtrSmult.ActualGlobalIndex; i < lstMsgs.Count; i++)
                                                                {
                                                                    if (lstMsgs[i].m_MsgCategory == MsgCatagory.Eload_Cmd)
                                                                    {
                                                                        loadPacket = lstMsgs[i];
                                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("G1 {0} G2 {1}", i, lstMsgs.Count), DebLogIdentifier.StationLog);
                                                                        break;
                                                                    }
                                                                }
                                                                // Without an Eload command after the pulse group,
                                                                // the step is Incomplete instead of being judged on
                                                                // power.
                                                                if (loadPacket != null)
                                                                {
                                                                    NegativeCheck(loadPacket, s25_Step);
                                                                }
                                                                else
                                                                {
                                                                    s25_Step.UpdateTestDesc("Tester failed to initiate the configured Eload");
                                                                    s25_Step.UpdateTestResult(TestResult.Incomplete);
                                                                }
                                                                ObjTestCaseDetails.TestResultObject.AddTest(s25_Step);
                                                            }
                                                            else
                                                            {
                                                                // Any other cable type value leaves step 25
                                                                // Incomplete, with a hint to check the configured
                                                                // field.
                                                                s25_Step.UpdateTestDesc("Check the QC Connector Cable type field");
                                                                s25_Step.UpdateTestResult(TestResult.Incomplete);
                                                            }
                                                        }
                                                        else
                                                        {

                                                            // Path for non-Type-C connectors or rated power
                                                            // below 45 W. It uses the same lookup and early
                                                            // return as the TypeAndTypeC branch.
                                                            PDMessage dp3Ptr = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPlusDMinus, ChanelOpermsg.QC3_PTR, 0, 1);

                                                            if (dp3Ptr == null)
                                                            {
                                                                s24_Step.UpdateTestDesc("Tester failed to apply pulse on D+ from 0.6 V to 3.3 V for 2.5ms,then back to 0.6 V for 5 times");
                                                                s24_Step.UpdateTestResult(TestResult.Incomplete);
                                                                ObjTestCaseDetails.TestResultObject.AddTest(s24_Step);
                                                                return ObjTestCaseDetails.TestResultObject;
                                                            }
                                                            PositiveCaseCheck(s24_Step, s25_Step, dp3Ptr);

                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Reached when either message of the second pulse
                                                    // group is missing. Both steps are marked Incomplete
                                                    // so the report shows which D+/D- transition the
                                                    // tester did not make.
                                                    s19_Step.UpdateTestResult(TestResult.Incomplete);
                                                    s20_Step.UpdateTestResult(TestResult.Incomplete);
                                                    s19_Step.UpdateTestDesc("Tester failed to apply D+ from 0.6 V to 3.3 V for 2.5ms");
                                                    s20_Step.UpdateTestDesc("Tester failed to apply D- from 3.3 V to 0.6 V for 2.5ms");
                                                    ObjTestCaseDetails.TestResultObject.AddTest(s19_Step);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(s20_Step);
                                                }
                                            }
                                            else
                                            {
                                                // Reached when either message of the first
                                                // S-multiple pulse group is missing. None of the
                                                // later steps are evaluated.
                                                s14_Step.UpdateTestResult(TestResult.Incomplete);
                                                s15_Step.UpdateTestResult(TestResult.Incomplete);
                                                s14_Step.UpdateTestDesc("Tester failed to apply D+ 3.3");
                                                s15_Step.UpdateTestDesc("Tester failed to apply D- 0.6");
                                                ObjTestCaseDetails.TestResultObject.AddTest(s14_Step);
                                                ObjTestCaseDetails.TestResultObject.AddTest(s15_Step);
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the D- train has a start message but no
                                            // stop message.
                                            s9_Step.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                            s9_Step.UpdateTestResult(TestResult.Incomplete);
                                            ObjTestCaseDetails.TestResultObject.AddTest(s9_Step);
                                        }
                                    }
                                    else
                                    {
                                        // Reached when no D- train start message is found, in
                                        // which case step 8 is not recorded either.
                                        s9_Step.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                        s9_Step.UpdateTestResult(TestResult.Incomplete);
                                        ObjTestCaseDetails.TestResultObject.AddTest(s9_Step);
                                    }

                                }
                                else
                                {
                                    // The D+ train start or stop message is missing, so
                                    // authentication cannot be judged and no later step runs.
                                    s6_Step.UpdateTestResult(TestResult.Incomplete);
                                    s6_Step.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                    ObjTestCaseDetails.TestResultObject.AddTest(s6_Step);
                                }
                            }
                            else
                            {
                                s4_Step.UpdateTestDesc("Tester failed to apply 3.3V in D-");
                                s4_Step.UpdateTestResult(TestResult.Incomplete);
                                ObjTestCaseDetails.TestResultObject.AddTest(s4_Step);
                            }
                        }
                        else
                        {
                            s3_Step.UpdateTestDesc("Tester failed to apply 0.6V in D+");
                            s3_Step.UpdateTestResult(TestResult.Incomplete);
                            ObjTestCaseDetails.TestResultObject.AddTest(s3_Step);
                        }
                    }
                    else
                    {
                        s1_Step.UpdateTestDesc("Tester failed to float D+ and D-");
                        s1_Step.UpdateTestResult(TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.AddTest(s1_Step);
                    }


                }
                else
                {
                    // The whole test result, not a single step, gets the Incomplete status and a
                    // note to check the capture.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Verify the signal capture and confirm the failure");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed. Steps already added stay in the returned
                // result, so a partial report is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "QC3P - 10 ->> " + ex, DebLogIdentifier.StationLog);
            }
            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Order matters here: Step24_ToCheckMaxPower supplies the measuring time, power and
        /// minimum, which positiveCheck then judges into s25_Step before s25_Step is added.
        /// </summary>
        private void PositiveCaseCheck(PDTestResult s24_Step, PDTestResult s25_Step, PDMessage dp3Ptr)
        {
            // Positive case Check
            double tLastLoadPointA1, timeToMesureLoadPointA1, loadPointA1, power_LoadPointA1, minPower;
            Step24_ToCheckMaxPower(s24_Step, dp3Ptr, out tLastLoadPointA1, out timeToMesureLoadPointA1, out loadPointA1, out power_LoadPointA1, out minPower);
            positiveCheck(s25_Step, timeToMesureLoadPointA1, power_LoadPointA1, minPower);
            ObjTestCaseDetails.TestResultObject.AddTest(s25_Step);
        }

        private void Step24_ToCheckMaxPower(PDTestResult s24_Step, PDMessage dp3Ptr, out double tLastLoadPointA1, out double timeToMesureLoadPointA1, out double loadPointA1, out double power_LoadPointA1, out double minPower)
        {
            // Must be assigned before being passed by ref. If Get_LoadPointA1 leaves it at 0, the
            // measuring time below becomes -1.1 s.
            tLastLoadPointA1 = 0;
            //Here tLastLoadPointA1 is is Dp-3Ptr fall
            objQC3Plus.objQC3Helper.Get_LoadPointA1(dp3Ptr.ActualGlobalIndex, ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, s24_Step, ref tLastLoadPointA1);

            timeToMesureLoadPointA1 = tLastLoadPointA1 - 1.1;//t0 corresponds to time 1.1 seconds before the falling edge of last D+ 3Ptr in which the sink requests a power level.             
            loadPointA1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC2_Ref, timeToMesureLoadPointA1, 0.2);

            // Step 24 is set to Pass unconditionally. It only records the A1 voltage and current,
            // and the pass/fail decision falls to step 25.
            s24_Step.UpdateTestResult(TestResult.Pass);
            s24_Step.UpdateTestDesc(string.Format("Voltage at Load Point A1 is {0} at time {1}s", Math.Round(loadPointA1, 3), objQC3Plus.objQC3Helper.GetValueFormat(timeToMesureLoadPointA1, 6)));

            double average = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.IOUT, timeToMesureLoadPointA1, 0.2);
            s24_Step.UpdateTestDesc(string.Format("Current at Load Point A1 is {0} at time {1}s", Math.Round(average, 3), objQC3Plus.objQC3Helper.GetValueFormat(timeToMesureLoadPointA1, 6)));

            // Power at load point A1 is the averaged voltage times the averaged current over the
            // same 0.2 span. Example: 9.0 V × 5.0 A = 45 W.
            power_LoadPointA1 = loadPointA1 * average;
            // The minimum is 99% of the rated power. Example: a rating of 45 W gives 45 − 0.45 =
            // 44.55 W.
            minPower = ModuleHelper.dQCratedPwr - (ModuleHelper.dQCratedPwr * 0.01);

        }

        /// <summary>
        /// Judges a cable that must not carry 45 W or more. Power is taken at the Eload command's
        /// stop time, and a follow-up current reading can override the verdict with Incomplete.
        /// </summary>
        private void NegativeCheck(PDMessage loadPacket, PDTestResult objtestResult)
        {
            try
            {
                if (loadPacket != null)
                {
                    // Current and voltage are both averaged over a 0.001 span at the load
                    // command's stop time, so the product is a near-instant power reading.
                    double current = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.IOUT, loadPacket.dStopTime, 0.001);
                    double vbusAa_Load = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC2_Ref, loadPacket.dStopTime, 0.001);
                    double power_LoadPointAa1 = current * vbusAa_Load;
                    // Strictly between 0 and 45 W passes. Example: 5.0 V × 3.0 A = 15 W passes,
                    // while 0 W (no load drawn) and 45 W both fail.
                    if (power_LoadPointAa1 > 0 && power_LoadPointAa1 < 45)
                    {
                        objtestResult.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        objtestResult.UpdateTestResult(TestResult.Fail);
                    }
                    objtestResult.UpdateTestDesc("Connected cable type is TypeA_TypeC [Standard cable]," +
                       string.Format("Measured Power is {0}W at time {1} s, ", objQC3Plus.objQC3Helper.GetValueFormat(power_LoadPointAa1, 2), objQC3Plus.objQC3Helper.GetValueFormat(loadPacket.dStopTime, 6)) +
                      "Expected is < 45W");

                    // Current is averaged with a 0.002 span starting 5 ms after the load command.
                    // Above 0.8 A, the load is still considered applied, and the earlier Pass or
                    // Fail is replaced by Incomplete.
                    double LoadSetTime = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.IOUT, loadPacket.dStopTime + 5E-3, 0.002);
                    if ((LoadSetTime > 0.800))
                    {
                        objtestResult.UpdateTestResult(TestResult.Incomplete);
                        objtestResult.UpdateTestDesc("Tester applied load for more than 5s");
                    }
                }
                else
                {
                    objtestResult.UpdateTestDesc("Tester failed to apply load");
                    objtestResult.UpdateTestResult(TestResult.Incomplete);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "NegativeCheck() -->>" + ex, DebLogIdentifier.StationLog);
            }
        }

        /// <summary>
        /// Compares the A1 power with the 99% minimum, inclusive.
        /// </summary>
        private void positiveCheck(PDTestResult s25_Step, double timeToMesureLoadPointA1, double power_LoadPointA1, double minPower)
        {
            // Example: with a 45 W rating, 44.6 W passes against 44.55 W and 44.5 W fails.
            if (power_LoadPointA1 >= minPower)
            {
                s25_Step.UpdateTestResult(TestResult.Pass);
            }
            else
            {
                s25_Step.UpdateTestResult(TestResult.Fail);
            }

            // The expected value printed here is the rated power itself, while the comparison
            // above uses 99% of it.
            s25_Step.UpdateTestDesc(string.Format("Measured Power is {0} W at ", objQC3Plus.objQC3Helper.GetValueFormat(power_LoadPointA1, 2)) +
                string.Format("time {0}s,", objQC3Plus.objQC3Helper.GetValueFormat(timeToMesureLoadPointA1, 6)) +
                string.Format(" Expected range is greater than {0}W", objQC3Plus.objQC3Helper.GetValueFormat(ModuleHelper.dQCratedPwr, 2)));
        }

        /// <summary>
        /// Checks the load current at load point B against the rating implied by the Vbus level
        /// there. Voltage and current are both averaged over a 0.2 span starting 200 ms after the
        /// load-point message stops.
        /// </summary>
        private void Check_RatedCurrent(PDTestResult s28_Step, PDMessage loadPointB)
        {
            // The logged time is the message stop time plus 100 ms, while the average starts at
            // plus 200 ms.
            double loadPointBVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC2_Ref, loadPointB.dStopTime + 0.2, 0.2);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("loadPointBVoltage : {0}v at time {1}s", loadPointBVoltage, objQC3Plus.objQC3Helper.GetValueFormat(loadPointB.dStopTime + 100E-03, 6)), DebLogIdentifier.StationLog);

            // The voltage chooses the expected current. Example: 9.0 V gives 2 A.
            double expectedRatedCurrent = GetTheRatedCurrent(loadPointBVoltage);
            double minRatedCurr, maxRatedCurr;
            // ModuleHelper derives the accepted current limits from the expected current and
            // 100E-3.
            ModuleHelper.GetLoadCurrentMinMaxLimit(expectedRatedCurrent, 100E-3, out minRatedCurr, out maxRatedCurr);
            double ratedCurrentMeasured = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.IOUT, loadPointB.dStopTime + 0.2, 0.2);
            //Check Measured Current
            if (ratedCurrentMeasured >= minRatedCurr && ratedCurrentMeasured <= maxRatedCurr)
            {
                // A current within the limits, inclusive, passes. Otherwise the step is
                // Incomplete, not Fail, and the description adds the limits and the expected
                // current.
                s28_Step.UpdateTestResult(TestResult.Pass);
                s28_Step.UpdateTestDesc(string.Format("Measured Vbus Voltage {0}V and Rated Current {1}A ", Math.Round(loadPointBVoltage, 4), Math.Round(ratedCurrentMeasured, 4)) +
                    string.Format("at time {0}s", objQC3Plus.objQC3Helper.GetValueFormat(loadPointB.dStopTime + 100E-3, 6)));
            }
            else
            {
                s28_Step.UpdateTestDesc(string.Format("Measured Vbus Voltage {0}V and Rated Current {1}A ", Math.Round(loadPointBVoltage, 4), Math.Round(ratedCurrentMeasured, 4)) +
                    string.Format("at time {0}s, Expected limit [{1} ~ {2} A]", loadPointB.dStopTime + 0.2, minRatedCurr, maxRatedCurr));
                s28_Step.UpdateTestDesc($"expectedRatedCurrent {expectedRatedCurrent}");
                s28_Step.UpdateTestResult(TestResult.Incomplete);
            }
        }

        /// <summary>
        /// Maps a Vbus level to the rated load current using three bands that do not overlap. A NaN
        /// input matches none of the comparisons, so 0 is returned.
        /// </summary>
        public double GetTheRatedCurrent(double vbusVoltage)
        {
            double ratedCurrent = 0.0;
            try
            {
                // At or below 5.5 V the rating is 3 A. Example: 5.0 V gives 3 A.
                if (vbusVoltage <= 5.5)
                    ratedCurrent = 3;

                // Above 5.5 V and below 9.9 V the rating is 2 A. Example: 9.0 V gives 2 A, and
                // exactly 5.5 V stays at 3 A.
                if ((vbusVoltage > 5.5) && (vbusVoltage < 9.9))
                    ratedCurrent = 2;

                // From 9.9 V upward the rating is 1.5 A. Example: 12 V gives 1.5 A.
                if (vbusVoltage >= 9.9)
                    ratedCurrent = 1.5;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "GetTheRatedCurrent -->>" + ex, DebLogIdentifier.StationLog);
            }
            // Returns the band's current, or the initial 0 when no band matched.
            return ratedCurrent;
        }
    }
}
