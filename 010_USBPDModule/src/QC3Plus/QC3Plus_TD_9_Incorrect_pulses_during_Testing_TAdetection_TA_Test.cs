/*
 * Checks a QC3+ capture in which the tester floats D+ and D-, applies set levels to the data
 * lines, sends D+ and D- pulse trains, and then sends pulse trains that must leave Vbus low,
 * measuring Vbus after each stage. Configure selects the tester's QC3+ configuration from the test
 * enum. Validate reads the stream server's assertion messages, finds each stage with
 * QC_Legacy_Factory lookups, and reads averages from RTDataManager. It adds one PDTestResult per
 * step to the test's result object in step order. The checks are nested: when a stage's message is
 * not found, that step is added as NA and no later step is added.
 */
using System;
using System.Collections.Generic;

using AppFrameWork;
using TestCaseHelper;
using SelvaDex;

namespace USB_PDModule.QC3Plus
{
    class QC3Plus_TD_9_Incorrect_pulses_during_Testing_TAdetection_TA_Test : TestCase
    {

        #region Variable
        /// <summary>
        /// Supplies objQC3Helper, which Validate uses for edge counting, value formatting and
        /// timeOffsetForPulse.
        /// </summary>
        private QC3Plus_Factory objQC3Plus = null;
        /// <summary>
        /// Finds the tester's operations among the assertion messages by data channel and operation
        /// type.
        /// </summary>
        private QC_Legacy_Factory ObjQcLegacy = null;

        /// <summary>
        /// Still NONE when the constructor passes it to QC_Legacy_Factory, because field
        /// initializers run before the constructor body.
        /// </summary>
        SelvaDex.USBPDDeviceType usbdevice = USBPDDeviceType.NONE;
        #endregion

        public QC3Plus_TD_9_Incorrect_pulses_during_Testing_TAdetection_TA_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            objQC3Plus = new QC3Plus_Factory(ObjCommonConfi);
            ObjQcLegacy = new QC_Legacy_Factory(usbdevice, objCommonConfi);
        }
        /// <summary>
        /// Always returns true. An exception from the tester call is only logged, so the caller
        /// proceeds as if configuration succeeded.
        /// </summary>
        public override bool Configure()
        {
            bool breturn = true;
            try
            {
                // The tester configuration index is the test enum offset by START_QC3Plus, so the first QC3+
                // case in the enum maps to index 0.
                ObjCommonConfi.objTester.QC3_Plus_Test_Configuration((int)ObjTestCaseDetails.TestCaseEnum - (int)ComplianceTestEnum.START_QC3Plus);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CONSOLE, "Configure-->>" + ex, DebLogIdentifier.TestAppSpecific);
            }
            return breturn;
        }

        /// <summary>
        /// Creates every result object up front, then walks the capture stage by stage. Each stage
        /// found adds its result to ObjTestCaseDetails.TestResultObject, and the next lookup is
        /// nested inside it. A failed lookup adds that step as NA with a reason and ends the chain,
        /// so the last step in a report shows where the tester's sequence was not found. From
        /// objTestResult13 on, the step number in each label is one higher than the number in the
        /// variable name; the comments below use the variable names.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                // Read once for the emptiness check. Each lookup below reads the GetAssertionMsgs
                // property again.
                List<PDMessage> AssertionPacketlist = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs;

                PDTestResult objTestResult1 = new PDTestResult("Step1 - Float D+ and Float D-", "");
                PDTestResult objTestResult2 = new PDTestResult("Step2 - Check the Vbus is 5V", "");
                PDTestResult objTestResult3 = new PDTestResult("Step3 ", "");
                PDTestResult objTestResult4 = new PDTestResult("Step4 ", "");
                PDTestResult objTestResult5 = new PDTestResult("Step5 - Measure the Vbus Value", "");

                PDTestResult objTestResult6 = new PDTestResult("Step6 - QC3 Authentication - D+ Pulse Train", "");
                PDTestResult objTestResult7 = new PDTestResult("Step7 - Check the Vbus Range", "");
                PDTestResult objTestResult8 = new PDTestResult("Step8 ", "");
                PDTestResult objTestResult9 = new PDTestResult("Step9 - QC3 Authentication - D- Pulse Train", "");
                PDTestResult objTestResult10 = new PDTestResult("Step10 - Check the Vbus Range", "");

                PDTestResult objTestResult11 = new PDTestResult("Step11 ", "");
                PDTestResult objTestResult12 = new PDTestResult("Step12 - Check vbus voltage is in 5.7V ~ 6.3V", "");

                PDTestResult objTestResult13 = new PDTestResult("Step14 ", "");
                PDTestResult objTestResult14 = new PDTestResult("Step15 ", "");
                PDTestResult objTestResult15 = new PDTestResult("Step16 ", "");
                PDTestResult objTestResult16 = new PDTestResult("Step17 - Check vbus is not incremented", "");
                PDTestResult objTestResult17 = new PDTestResult("Step18 - Check vbus is in vSafe5V", "");
                PDTestResult objTestResult18 = new PDTestResult("Step19 ", "");
                PDTestResult objTestResult19 = new PDTestResult("Step20 - Check vbus voltage range", "");
                PDTestResult objTestResult20 = new PDTestResult("Step21 ", "");
                PDTestResult objTestResult21 = new PDTestResult("Step22 ", "");
                PDTestResult objTestResult22 = new PDTestResult("Step23 - Check vbus voltage range", "");
               

                // With no assertion messages, no step is added. The whole test is set to NA, with
                // a prompt to check the capture.
                if (AssertionPacketlist.Count > 0)
                {


                    #region Float D+ & D-

                    // This one Edge object is passed to both pulse-train edge counts, D+ and D-,
                    // so changing it changes both checks.
                    Edge Level = new Edge(1.5, 0.1, EdgeType.Level);

                    // FloatDPMsg and FloatDMMsg are both looked up with index 0. Step 1 passes
                    // only when both exist, and its packet link uses FloatDPMsg.
                    PDMessage FloatDPMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Float, ChanelOpermsg.Firstpulses, 0);
                    PDMessage FloatDMMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus, ChanelOpermsg.Firstpulses, 0);
                    if (FloatDMMsg != null && FloatDPMsg != null)
                    {
                        objTestResult1.UpdateTestResult(TestResult.PASS);
                        objTestResult1.MapPacketDetails(FloatDPMsg);
                        ObjTestCaseDetails.TestResultObject.AddTest(objTestResult1);


                        #region Step 2 Check Vbus is 5V

                        double dVSafe5VLow_s2 = PDSpecLimits.vSafe5V_Min, dVSafe5VHigh_s2 = PDSpecLimits.vSafe5V_Max;
                        // Averages RTDataManager index 3 at the stop time of FloatDMMsg. The
                        // bounds are inclusive, so a reading exactly at vSafe5V_Min passes.
                        double dMeasVal_s2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, FloatDMMsg.dStopTime);
                        if (dMeasVal_s2 >= dVSafe5VLow_s2 && dMeasVal_s2 <= dVSafe5VHigh_s2)
                            objTestResult2.UpdateTestResult(TestResult.PASS);
                        else
                            objTestResult2.UpdateTestResult(TestResult.FAIL);

                        objTestResult2.UpdateTestDesc(string.Format("Measured Vbus Voltage value: {0}V ", Math.Round(dMeasVal_s2, 3)) + string.Format("at time: {0}s.", objQC3Plus.objQC3Helper.GetValueFormat(FloatDMMsg.dStopTime, 6)) + string.Format(" Expected range({0}~{1})V", objQC3Plus.objQC3Helper.GetValueFormat(dVSafe5VLow_s2, 6), objQC3Plus.objQC3Helper.GetValueFormat(dVSafe5VHigh_s2, 6)));
                        objTestResult2.MapPacketDetails(FloatDMMsg.dStopTime);
                        ObjTestCaseDetails.TestResultObject.AddTest(objTestResult2);
                        #endregion

                        #region Step3 Apply 0.6 in D+
                        // Steps 3 and 4 pass on presence alone: finding the message is the check,
                        // and each result links to its message.
                        PDMessage QC3PlusApply06DppulsesMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Float, ChanelOpermsg.Start_pulses_Set, 0);
                        if (QC3PlusApply06DppulsesMsg != null)
                        {
                            objTestResult3.UpdateTestResult(TestResult.PASS);
                            objTestResult3.MapPacketDetails(QC3PlusApply06DppulsesMsg);
                            ObjTestCaseDetails.TestResultObject.AddTest(objTestResult3);

                            #region Step4 Apply 3.3V in D-
                            // Called without the index argument that the Step 3 lookup passes.
                            PDMessage QC3PlusApply33VDMpulsesMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus, ChanelOpermsg.QC3_Pulse_Set);
                            if (QC3PlusApply33VDMpulsesMsg != null)
                            {
                                objTestResult4.UpdateTestResult(TestResult.PASS);
                                objTestResult4.MapPacketDetails(QC3PlusApply33VDMpulsesMsg);
                                ObjTestCaseDetails.TestResultObject.AddTest(objTestResult4);

                                #region Step5 Measure the Vbus value

                                // Read 10 ms after the D- set message ends. Step 5 always passes
                                // and only records the value. dVbus_9 later becomes the reference
                                // for objTestResult10: 5.05 V gives an accepted range of 4.95 V to
                                // 5.15 V.
                                double dVbus_9 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, QC3PlusApply33VDMpulsesMsg.dStopTime + 0.01);
                                objTestResult5.UpdateTestResult(TestResult.PASS);
                                objTestResult5.UpdateTestDesc(string.Format("Measured Vbus Voltage value: {0}V ", Math.Round(dVbus_9, 3)) + string.Format("at time: {0}s", objQC3Plus.objQC3Helper.GetValueFormat(QC3PlusApply33VDMpulsesMsg.dStopTime + 0.01, 6)), -1, false);
                                objTestResult5.MapPacketDetails(QC3PlusApply33VDMpulsesMsg.dStopTime + 0.01);
                                ObjTestCaseDetails.TestResultObject.AddTest(objTestResult5);
                                #endregion

                                #region Step6 D+ pulse train
                                // The D+ train runs from the start of the Float start word to the
                                // end of the Float stop word. Both must exist; otherwise
                                // objTestResult6 becomes NA and nothing after it is added.
                                PDMessage RestApply33Dp = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Float, ChanelOpermsg.Start_pulses_Word);
                                PDMessage FlotDpPulsesMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Float, ChanelOpermsg.Stop_Pulses_Word);
                                if (FlotDpPulsesMsg != null && RestApply33Dp != null)
                                {
                                    double dDplusStart = RestApply33Dp.dStartTime;
                                    double dDplusStop = FlotDpPulsesMsg.dStopTime;
                                    double dDplusDuration = dDplusStop - dDplusStart;
                                    bool detected = false;
                                    double dEdgeCount;
                                    // Counts D+ edges with the shared Level edge, from 100 ms
                                    // before the train starts until it ends. GetEdgeList receives
                                    // objTestResult6 and sets its verdict. This method adds the
                                    // result afterwards without reading detected or dEdgeCount.
                                    objQC3Plus.objQC3Helper.GetEdgeList(objTestResult6, LSADC_Channel.Dp, dDplusStart - 0.1, dDplusStop, Level, 0.0025, 0.0025, 16, out detected, out dEdgeCount);

                                    ObjTestCaseDetails.TestResultObject.AddTest(objTestResult6);
                                    #endregion

                                    #region Step7 Check VBus After D+ pulse
                                    double Step7dVbusRangeMin = 7.4, Step7dVbusRangeMax = 9.0;
                                    // Averages at the train end plus timeOffsetForPulse, with 0.05
                                    // and true as extra arguments. Readings from 7.4 V to 9.0 V
                                    // inclusive pass. The description and packet link use the
                                    // train end plus 20 ms.
                                    double Step7Value = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, FlotDpPulsesMsg.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, 0.05, true);
                                    if (Step7Value >= Step7dVbusRangeMin && Step7Value <= Step7dVbusRangeMax)
                                        objTestResult7.UpdateTestResult(TestResult.PASS);
                                    else
                                        objTestResult7.UpdateTestResult(TestResult.FAIL);

                                    objTestResult7.UpdateTestDesc(string.Format("Measured Vbus Voltage value: {0}V", Math.Round(Step7Value, 3)) + string.Format(" at time: {0}s. Expected range({1}~{2})V", objQC3Plus.objQC3Helper.GetValueFormat(FlotDpPulsesMsg.dStopTime + 0.02, 6), Step7dVbusRangeMin, Step7dVbusRangeMax), -1, false);
                                    objTestResult7.MapPacketDetails(FlotDpPulsesMsg.dStopTime + 0.02);

                                    ObjTestCaseDetails.TestResultObject.AddTest(objTestResult7);
                                    #endregion

                                    #region Step 9 to Step 18


                                    // Step9DppulsesMsg holds the Dminus start word and
                                    // Step9DmpulsesMsg the Dminus stop word. The gap check below
                                    // needs only the start word; the D- train check needs both.
                                    PDMessage Step9DppulsesMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus, ChanelOpermsg.Start_pulses_Word);
                                    PDMessage Step9DmpulsesMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus, ChanelOpermsg.Stop_Pulses_Word);

                                    if (Step9DppulsesMsg != null)
                                    {
                                        objTestResult8.MapPacketDetails(FlotDpPulsesMsg.dStopTime, Step9DppulsesMsg.dStartTime);
                                        // Absolute gap in seconds between the end of the D+ train
                                        // and the start of the D- train. For example, 2.300 s and
                                        // 2.396 s give 0.096, which passes.
                                        double dtimestap = Math.Abs(FlotDpPulsesMsg.dStopTime - Step9DppulsesMsg.dStartTime);
                                        // A gap outside 95 ms to 97 ms leaves Step 8 INCOMPLETE:
                                        // the tester did not wait as it should.
                                        if ((dtimestap < 0.095) || (dtimestap > 0.097))
                                        {
                                            objTestResult8.UpdateTestDesc("Tester failed to waitFor 100ms", -1, false);
                                            objTestResult8.UpdateTestResult(TestResult.NA);
                                        }
                                        else
                                        {
                                            objTestResult8.UpdateTestResult(TestResult.PASS);
                                        }

                                        // Added before the D- stop word is checked, so
                                        // objTestResult8 appears even when the D- train check
                                        // becomes NA.
                                        ObjTestCaseDetails.TestResultObject.AddTest(objTestResult8);

                                        #region Step D- 

                                        if (Step9DmpulsesMsg != null)
                                        {
                                            // Same edge count as the D+ train, but on the Dm
                                            // channel. The window runs from 100 ms before the D-
                                            // start word to the end of the stop word.
                                            double dDminusStart = Step9DppulsesMsg.dStartTime;
                                            double dDminusStop = Step9DmpulsesMsg.dStopTime;
                                            double dDminusDuration = Step9DmpulsesMsg.dStopTime - Step9DppulsesMsg.dStartTime;
                                            bool detected1 = false;
                                            double dEdgeCount1;
                                            objQC3Plus.objQC3Helper.GetEdgeList(objTestResult9, LSADC_Channel.Dm, dDminusStart - 0.1, dDminusStop, Level, 0.0025, 0.0025, 16, out detected1, out dEdgeCount1);

                                            ObjTestCaseDetails.TestResultObject.AddTest(objTestResult9);
                                            objTestResult9.MapPacketDetails(Step9DppulsesMsg.dStartTime, Step9DmpulsesMsg.dStopTime + 0.02);
                                            #region Check vbus Voltage 
                                            // Read 45 ms after the D- train ends and compared with
                                            // dVbus_9 plus or minus 0.1 V, inclusive.
                                            double dvbusvolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, Step9DmpulsesMsg.dStopTime + 0.045);
                                            double dVbusLow_10 = dVbus_9 - 0.1, dVbusHigh_10 = dVbus_9 + 0.1;
                                            if (dvbusvolt >= dVbusLow_10 && dvbusvolt <= dVbusHigh_10)
                                                objTestResult10.UpdateTestResult(TestResult.PASS);
                                            else
                                                objTestResult10.UpdateTestResult(TestResult.FAIL);

                                            objTestResult10.UpdateTestDesc(String.Format("Measured Vbus Voltage value: {0}V", Math.Round(dvbusvolt, 3)) + String.Format(" at time: {0}s.", objQC3Plus.objQC3Helper.GetValueFormat(Step9DmpulsesMsg.dStopTime + 0.045, 6)) + String.Format(" Expected range({0}~{1})V", Math.Round(dVbusLow_10, 3), Math.Round(dVbusHigh_10, 3)), -1, false);

                                            ObjTestCaseDetails.TestResultObject.AddTest(objTestResult10);


                                            #region Step 12 Check vbus voltage
                                            // Read 100 ms after the D- train ends, with 0.02 and
                                            // true as extra arguments. Readings from 5.7 V to 6.3
                                            // V inclusive pass, and both branches link the same
                                            // time.
                                            double Step12dEndValue = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, Step9DmpulsesMsg.dStopTime + 0.1, 0.02, true);
                                            if (Step12dEndValue >= 5.7 && Step12dEndValue <= 6.3)
                                            {
                                                objTestResult12.UpdateTestResult(TestResult.PASS);
                                                objTestResult12.MapPacketDetails(Step9DmpulsesMsg.dStopTime + 0.1);
                                                ObjTestCaseDetails.TestResultObject.AddTest(objTestResult12);
                                            }
                                            else
                                            {
                                                objTestResult12.UpdateTestResult(TestResult.FAIL);
                                                objTestResult12.UpdateTestDesc("Vbus volateg was not in 5.7V ~ 6.3V range. Measured value : " + ModuleHelper.FormatVolt(Step12dEndValue), -1, false);
                                                objTestResult12.MapPacketDetails(Step9DmpulsesMsg.dStopTime + 0.1);
                                                ObjTestCaseDetails.TestResultObject.AddTest(objTestResult12);
                                            }
                                            #endregion
                                            #endregion

                                            #region Step13 

                                            // The earlier Float lookups pass 0 or no index; this
                                            // one passes the D- stop message's ActualGlobalIndex
                                            // instead.
                                            PDMessage Step13DppulsesMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Float, ChanelOpermsg.Start_pulses_Word, Step9DmpulsesMsg.ActualGlobalIndex);
                                            if (Step13DppulsesMsg != null)
                                            {
                                                // Seconds from the end of the D- train to this start
                                                // word; 0.45 s to 0.48 s inclusive passes. For
                                                // example, 2.64 s and 3.10 s give 0.46. Outside that
                                                // range, objTestResult13 is set to NA rather than
                                                // FAIL.
                                                double timediff13 = Step13DppulsesMsg.dStartTime - Step9DmpulsesMsg.dStopTime;
                                                if ((0.45 <= timediff13) && (timediff13 <= 0.48))
                                                {
                                                    objTestResult13.UpdateTestResult(TestResult.PASS);
                                                    objTestResult13.MapPacketDetails(Step13DppulsesMsg.dStartTime);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objTestResult13);
                                                }
                                                else
                                                {
                                                    objTestResult13.UpdateTestResult(TestResult.NA);
                                                    objTestResult13.UpdateTestDesc(String.Format("Tester not waited for 370ms after applying D- pulse. Measured time delay {0}ms", timediff13), -1, false);
                                                    objTestResult13.MapPacketDetails(Step13DppulsesMsg.dStartTime);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objTestResult13);
                                                }

                                                // objTestResult14 passes whenever the start word was
                                                // found, whatever the delay check gave.
                                                objTestResult14.UpdateTestResult(TestResult.PASS);
                                                objTestResult14.MapPacketDetails(Step13DppulsesMsg.dStartTime);
                                                ObjTestCaseDetails.TestResultObject.AddTest(objTestResult14);

                                                // Chained from the Step 13 message's
                                                // ActualGlobalIndex. Vbus 20 ms after this message
                                                // ends must be strictly below 7.0 V, so exactly 7.0
                                                // V fails. Only the FAIL branch writes a
                                                // description.
                                                PDMessage Step14DmpulsesMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Float, ChanelOpermsg.Start_pulses_Word, Step13DppulsesMsg.ActualGlobalIndex);
                                                if (Step14DmpulsesMsg != null)
                                                {
                                                    double dVbusStep16 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, Step14DmpulsesMsg.dStopTime + 0.02);
                                                    if (dVbusStep16 < 7.0)
                                                    {
                                                        objTestResult15.UpdateTestResult(TestResult.PASS);
                                                        objTestResult15.MapPacketDetails(Step14DmpulsesMsg.dStopTime + 0.02);
                                                    }
                                                    else
                                                    {
                                                        objTestResult15.UpdateTestResult(TestResult.FAIL);
                                                        objTestResult15.MapPacketDetails(Step14DmpulsesMsg.dStopTime + 0.02);
                                                        objTestResult15.UpdateTestDesc("Measured vbus voltage after sending corrupted pulses is : " + ModuleHelper.FormatVolt(dVbusStep16) + " at time " + ModuleHelper.FormatTime(objQC3Plus.objQC3Helper.GetValueFormat(Step14DmpulsesMsg.dStopTime + 0.02, 6)), -1, false);
                                                    }
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objTestResult15);

                                                    #region Step17 Check vbus voltage 
                                                    // These two lookups pass 0 plus a fifth argument of
                                                    // 1; the Step 21 lookups repeat them with 2. Both
                                                    // messages must exist; otherwise objTestResult16 is
                                                    // added as NA and the chain stops.
                                                    PDMessage FlotDmPulsesMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Float, ChanelOpermsg.Start_pulses_Word, 0, 1);
                                                    PDMessage Step8DmpulsesMsg1 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Float, ChanelOpermsg.Stop_Pulses_Word, 0, 1);
                                                    if (FlotDmPulsesMsg != null && Step8DmpulsesMsg1 != null)
                                                    {
                                                        // Read 30 ms after the stop word and accepted from
                                                        // 4.75 V to 5.5 V inclusive. The link and text use
                                                        // the stop time plus 50 ms. dVbusStep17 is later the
                                                        // reference for objTestResult22.
                                                        double dVbusStep17 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, Step8DmpulsesMsg1.dStopTime + 0.03);
                                                        if (dVbusStep17 >= 4.75 && dVbusStep17 <= 5.5)
                                                        {
                                                            objTestResult16.UpdateTestResult(TestResult.PASS);
                                                            objTestResult16.MapPacketDetails(Step8DmpulsesMsg1.dStopTime + 0.05);
                                                        }
                                                        else
                                                        {
                                                            objTestResult16.UpdateTestResult(TestResult.FAIL);
                                                            objTestResult16.MapPacketDetails(Step8DmpulsesMsg1.dStopTime + 0.05);
                                                        }

                                                        objTestResult16.UpdateTestDesc(String.Format("Measured Vbus voltage value : {0}V ", Math.Round(dVbusStep17, 4)) + "at time " + ModuleHelper.FormatTime(objQC3Plus.objQC3Helper.GetValueFormat(Step8DmpulsesMsg1.dStopTime + 0.05, 6)) + " , Expected [4.75 ~ 5.5]V", -1, false);
                                                       
                                                        ObjTestCaseDetails.TestResultObject.AddTest(objTestResult16);
                                                        #endregion
                                                        #region Step19 Check vbus is 5V
                                                        // objTestResult17 passes without a measurement once
                                                        // the Step 17 messages are found.
                                                        objTestResult17.UpdateTestResult(TestResult.PASS);

                                                        ObjTestCaseDetails.TestResultObject.AddTest(objTestResult17);
                                                        #endregion
                                                        #region Step21 Apply 3.3 in D+
                                                        PDMessage QC3PlusApply33DpMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Float, ChanelOpermsg.Start_pulses_Word, 0, 2);
                                                        PDMessage Step20DmpulsesMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Float, ChanelOpermsg.Stop_Pulses_Word, 0, 2);

                                                        if (QC3PlusApply33DpMsg != null && Step20DmpulsesMsg != null)
                                                        {
                                                            objTestResult18.MapPacketDetails(QC3PlusApply33DpMsg.dStartTime);
                                                            objTestResult18.UpdateTestResult(TestResult.PASS);
                                                            ObjTestCaseDetails.TestResultObject.AddTest(objTestResult18);
                                                            #region Verify the vbus voltage difference
                                                            // Both averages use a 0.002 argument: one 15 ms
                                                            // before the D+ start word, the other 15 ms after
                                                            // the stop word.
                                                            double d3Pluswait = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, QC3PlusApply33DpMsg.dStartTime - 0.015, 0.002);
                                                            double d3Minuswait = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, Step20DmpulsesMsg.dStopTime + 0.015, 0.002);
                                                            // dtimediff holds the absolute difference of two
                                                            // voltage averages; 0.45 V to 0.75 V inclusive
                                                            // passes. For example, 5.60 V and 5.00 V give 0.60
                                                            // V.
                                                            double dtimediff = Math.Abs(d3Pluswait - d3Minuswait);

                                                            if (0.45 <= dtimediff && dtimediff <= 0.75)
                                                            {
                                                                objTestResult19.UpdateTestResult(TestResult.PASS);
                                                            }
                                                            else
                                                            {
                                                                objTestResult19.UpdateTestResult(TestResult.FAIL);
                                                                objTestResult19.UpdateTestDesc(String.Format("Pulse Dplus 3_3_Start Time : {0}", QC3PlusApply33DpMsg.dStartTime));


                                                            }
                                                            // Called on both branches, after the FAIL branch's
                                                            // own description call.
                                                            objTestResult19.UpdateTestDesc(string.Format("Measured vbus voltage difference : {0}V. Expected range[450mV ~ 750mV]", Math.Round(dtimediff, 4)));
                                                            objTestResult19.MapPacketDetails(QC3PlusApply33DpMsg.dStartTime-0.015,QC3PlusApply33DpMsg.dStartTime+0.015);
                                                            ObjTestCaseDetails.TestResultObject.AddTest(objTestResult19);
                                                            #endregion

                                                            #region Step23 Apply 3.3V in D-
                                                            // objTestResult20 passes without a check of its own
                                                            // once the Step 21 messages are found.
                                                            objTestResult20.UpdateTestResult(TestResult.PASS);
                                                            ObjTestCaseDetails.TestResultObject.AddTest(objTestResult20);
                                                            #endregion

                                                            #region Step25 Measure D- Transition for Step23  

                                                            // Looks for a Dminus start word using the D+ start
                                                            // message's ActualGlobalIndex. If none is found,
                                                            // objTestResult21 becomes NA and the chain ends.
                                                            PDMessage Step25DppulsesMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus, ChanelOpermsg.Start_pulses_Word, QC3PlusApply33DpMsg.ActualGlobalIndex);
                                                            if (Step25DppulsesMsg != null)
                                                            {
                                                                objTestResult21.UpdateTestResult(TestResult.PASS);
                                                                objTestResult21.MapPacketDetails(Step25DppulsesMsg.dStartTime);

                                                                ObjTestCaseDetails.TestResultObject.AddTest(objTestResult21);

                                                                #region Vbus voltage 

                                                                // Asks getLastpulses for a Dminus stop word with 0,
                                                                // 0. Vbus is read at that message's end plus
                                                                // timeOffsetForPulse.
                                                                PDMessage FloatDMpulse = ObjQcLegacy.getLastpulses(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus, ChanelOpermsg.Stop_Pulses_Word, 0, 0);
                                                                if (FloatDMpulse != null)
                                                                {
                                                                    double Vbusvolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, FloatDMpulse.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse);
                                                                    // Accepted within 0.1 V of the Step 17 reading,
                                                                    // inclusive: a dVbusStep17 of 5.00 V gives 4.90 V to
                                                                    // 5.10 V.
                                                                    double dVbusLow_4 = dVbusStep17 - 0.1, dVbusHigh_4 = dVbusStep17 + 0.1;
                                                                    if (Vbusvolt >= dVbusLow_4 && Vbusvolt <= dVbusHigh_4)
                                                                    {
                                                                        objTestResult22.UpdateTestResult(TestResult.PASS);
                                                                        objTestResult22.MapPacketDetails(FloatDMpulse.dStopTime + 0.01);
                                                                    }
                                                                    else
                                                                    {
                                                                        objTestResult22.UpdateTestResult(TestResult.FAIL);
                                                                        objTestResult22.MapPacketDetails(FloatDMpulse.dStopTime + 0.01);
                                                                    }
                                                                    objTestResult22.UpdateTestDesc(String.Format("Measured Value {0}V,", Math.Round(Vbusvolt, 4)) + String.Format("at time {0} s,", objQC3Plus.objQC3Helper.GetValueFormat(FloatDMpulse.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, 6)) + String.Format(" Expected range is {0} ~ {1}V", Math.Round(dVbusLow_4, 4), Math.Round(dVbusHigh_4, 4)), -1, false);
                                                                }
                                                                #endregion

                                                                // Added whether or not FloatDMpulse was found. When
                                                                // it was not found, no verdict or description is set
                                                                // on objTestResult22 here.
                                                                ObjTestCaseDetails.TestResultObject.AddTest(objTestResult22);

                                                            }
                                                            else
                                                            {
                                                                objTestResult21.UpdateTestResult(TestResult.NA);
                                                                objTestResult21.UpdateTestDesc("Tester failed to apply D- 0.6V", -1, false);
                                                                ObjTestCaseDetails.TestResultObject.AddTest(objTestResult21);
                                                            }
                                                            #endregion

                                                        }
                                                        else
                                                        {
                                                            // Reached when either Step 21 lookup fails.
                                                            // objTestResult18 becomes NA and no later step is
                                                            // added.
                                                            objTestResult18.UpdateTestResult(TestResult.NA);
                                                            objTestResult18.UpdateTestDesc("Tester failed to apply D+ 3.3V", -1, false);
                                                            ObjTestCaseDetails.TestResultObject.AddTest(objTestResult18);
                                                        }
                                                        #endregion
                                                    }
                                                    else
                                                    {
                                                        // The Step 17 result is reported as NA.
                                                        objTestResult16.UpdateTestResult(TestResult.NA);
                                                        objTestResult16.UpdateTestDesc("Tester failed to apply pulse on D+ for 2 times", -1, false);
                                                        ObjTestCaseDetails.TestResultObject.AddTest(objTestResult16);
                                                    }
                                                }
                                                else
                                                {
                                                    // Reached when the lookup chained from the Step 13
                                                    // message finds nothing, so no Vbus check is made.
                                                    objTestResult15.UpdateTestResult(TestResult.NA);
                                                    objTestResult15.UpdateTestDesc("Tester failed to apply pulse on D+ for 3 times", -1, false);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objTestResult15);
                                                }
                                            }
                                            else
                                            {
                                                // Reached when no Float start word is found after
                                                // the D- train. Only objTestResult14 is added;
                                                // objTestResult13 is not.
                                                objTestResult14.UpdateTestResult(TestResult.NA);
                                                objTestResult14.UpdateTestDesc("Tester failed to apply 3.3V on D+", -1, false);
                                                ObjTestCaseDetails.TestResultObject.AddTest(objTestResult14);
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            // Reached when the D- stop word is not found;
                                            // objTestResult8 was already added above.
                                            objTestResult9.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion", -1, false);
                                            objTestResult9.UpdateTestResult(TestResult.NA);
                                            ObjTestCaseDetails.TestResultObject.AddTest(objTestResult9);
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        // Reached when the D- start word is not found, so neither
                                        // the gap check nor the D- train check ran. It uses the
                                        // same NA text as the stop-word case.
                                        objTestResult9.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion", -1, false);
                                        objTestResult9.UpdateTestResult(TestResult.NA);
                                        ObjTestCaseDetails.TestResultObject.AddTest(objTestResult9);
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // Either lookup failing leaves objTestResult6 NA, and
                                    // objTestResult7 and later results are not added.
                                    objTestResult6.UpdateTestResult(TestResult.NA);
                                    objTestResult6.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion", -1, false);
                                    ObjTestCaseDetails.TestResultObject.AddTest(objTestResult6);
                                }
                            }
                            else
                            {
                                objTestResult4.UpdateTestDesc("Tester failed to apply 3.3V in D-", -1, false);
                                objTestResult4.UpdateTestResult(TestResult.NA);
                                ObjTestCaseDetails.TestResultObject.AddTest(objTestResult4);

                            }
                            #endregion
                        }
                        else
                        {
                            objTestResult3.UpdateTestDesc("Tester failed to apply 0.6V in D+", -1, false);
                            objTestResult3.UpdateTestResult(TestResult.NA);
                            ObjTestCaseDetails.TestResultObject.AddTest(objTestResult3);
                        }
                      
                        #endregion
           
                    }
                    else
                    {
                        objTestResult1.UpdateTestDesc("Tester failed to float D+ and D-",-1,false);
                        objTestResult1.UpdateTestResult(TestResult.NA);
                        ObjTestCaseDetails.TestResultObject.AddTest(objTestResult1);
                    }
                    #endregion
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NA);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Verify the signal capture and confirm the failure");
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and returns the results added so far. No NA is set for the
                // steps that were not reached.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CONSOLE, "Validate-->>" + ex, DebLogIdentifier.TestAppSpecific);
            }
            // Returns the same object that every AddTest call above filled.
            return ObjTestCaseDetails.TestResultObject;
        }


    }
}
