/*
 * Runs a QC3+ detection test case in two parts. Configure tells the tester which case to drive.
 * Validate then judges the captured D+/D- assertion messages and sampled VUSB voltages against
 * timing and voltage limits, step by step. The legacy QC factory finds the tester-driven line
 * events, the real-time data manager measures Vbus around those events, and the QC3+ helper counts
 * edges, checks pulse ranges and formats times. Each step writes a PDTestResult into the shared
 * ObjTestCaseDetails.TestResultObject, and a step runs only when the events it depends on were
 * found.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.QC3Plus
{
    /// <summary>
    /// Builds its verdict step by step in the shared result object. A missing tester event ends the
    /// sequence with an Incomplete step. Most out-of-limit UUT measurements mark their step Fail
    /// and let the sequence go on.
    /// </summary>
    class QC3Plus_TD_1_QC3Plus_Detection_Test : TestCase
    {
        
        /// <summary>
        /// Supplies the QC3+ helper used for edge lists, pulse-range checks, time formatting and
        /// the pulse time offset added to several measurement points.
        /// </summary>
        QC3Plus_Factory objQC3Plus = null;
        /// <summary>
        /// Looks up D+ and D- events in the captured assertion messages by channel and operation.
        /// </summary>
        QC_Legacy_Factory ObjQcLegacy = null;
        /// <summary>
        /// Device type handed to the legacy factory; nothing in this class changes it from NONE.
        /// </summary>
        USBPDDeviceType usbdevice = USBPDDeviceType.NONE;

        public QC3Plus_TD_1_QC3Plus_Detection_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) :
            base(objTestCaseDetails, objCommonConfi)
        {
            // Both factories are built in the constructor, so Validate uses them directly without
            // creating or null-checking them.
            objQC3Plus = new QC3Plus_Factory(ObjCommonConfi);
            ObjQcLegacy = new QC_Legacy_Factory(usbdevice, objCommonConfi);
        }

        /// <summary>
        /// Sends the case index to the tester and logs any exception without rethrowing it. The
        /// method returns true on every path, so a configuration failure shows up only in the debug
        /// log and in what Validate later finds.
        /// </summary>
        public override bool Configure()
        {
            bool isBCOnfig = true;
            try
            {
                // The index is this case's offset from START_QC3Plus; for example, an enum value
                // of START_QC3Plus + 1 sends 1.
                ObjCommonConfi.objTester.QC3_Plus_Test_Configuration((Int32)ObjTestCaseDetails.TestCaseEnum - (int)ComplianceTestEnum.START_QC3Plus);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Configure-->>" + ex.ToString());
            }
            return isBCOnfig;
        }
        /// <summary>
        /// Results are added in step order, and each stage is nested inside the checks that found
        /// its events. The method returns the shared result object on every path: normal end, early
        /// return and caught exception.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                // This list is used only to test that capture produced any messages; each lookup
                // below reads GetAssertionMsgs again.
                List<PDMessage> objPdmsgs = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs;
                // All eighteen results are created up front, but each one is added to the report
                // only when its step is reached. An early stop leaves the later steps out of the
                // report instead of marking them.
                PDTestResult TestResult1 = new PDTestResult("Step1 - Float D+ and Float D-", "");
                PDTestResult TestResult2 = new PDTestResult("Step2 - Check the Vbus is 5V", "");
                PDTestResult TestResult3 = new PDTestResult("Step3 ", "");
                PDTestResult TestResult4 = new PDTestResult("Step4 ", "");
                PDTestResult TestResult5 = new PDTestResult("Step5 - Measure the Vbus Value", "");
                PDTestResult TestResult6 = new PDTestResult("Step6 - QC3 Authentication - D+ Pulse Train", "");
                PDTestResult TestResult7 = new PDTestResult("Step7 - Check the Vbus Range", "");
                PDTestResult TestResult8 = new PDTestResult("Step8 ", "");
                PDTestResult TestResult9 = new PDTestResult("Step9 - QC3 Authentication - D- Pulse Train", "");
                PDTestResult TestResult10 = new PDTestResult("Step10 - Check the Vbus Range", "");
                PDTestResult TestResult11 = new PDTestResult("Step11 - QC3+ Capable", "");
                // From here the variable numbers and labels differ: TestResult12 to TestResult17
                // report as Step13 to Step18, and TestResult18 as Step19.
                PDTestResult TestResult12 = new PDTestResult("Step13 ", "");
                PDTestResult TestResult13 = new PDTestResult("Step14 ", "");
                PDTestResult TestResult14 = new PDTestResult("Step15 ", "");
                PDTestResult TestResult15 = new PDTestResult("Step16 ", "");
                PDTestResult TestResult16 = new PDTestResult("Step17 ", "");
                PDTestResult TestResult17 = new PDTestResult("Step18 ", "");
                PDTestResult TestResult18 = new PDTestResult("Step19 - Vbus voltage reaches vSafe5V range", "");
                
                

                // An empty capture marks the whole test Incomplete, adds no step, and points the
                // operator at the signal capture.
                if (objPdmsgs.Count > 0)
                {
                    // One edge definition shared by the D+ pulse-train check in Step 6 and the D-
                    // pulse-train check in Step 9.
                    Edge edgeDef = new Edge(1.5, 0.1, EdgeType.BOTH);
                    PDMessage DPlusFloat = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPLUSVOLT, ChanelOpermsg.FLOAT, 0, 0);
                    PDMessage DMinusFloat = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMINUSVOLT, ChanelOpermsg.FLOAT, 0, 0);
                    // Step 1 needs both float events; without either, Step 1 is reported
                    // Incomplete and nothing after it runs.
                    if (DMinusFloat != null && DPlusFloat != null)   //Step 1
                    {
                        TestResult1.UpdateTestResult(TestResult.Pass);
                        // The step maps to the D+ float event only, although both events were
                        // required to pass.
                        TestResult1.MapPacketDetails(DPlusFloat);
                        ObjTestCaseDetails.TestResultObject.AddTest(TestResult1);
                        double vSafe5V_Min = PDSpecLimits.vSafe5V_Min;
                        double vSafe5V_Max = PDSpecLimits.vSafe5V_Max;

                        // Step 2 averages VUSB over 0.01 s at the end of the D- float and passes
                        // inside the vSafe5V limits, inclusive at both ends.
                        double vBusReaches_Step2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VUSB, DMinusFloat.dStopTime, 0.01);
                        if (vBusReaches_Step2 >= vSafe5V_Min && vBusReaches_Step2 <= vSafe5V_Max)
                            TestResult2.UpdateTestResult(TestResult.Pass);
                        else
                            TestResult2.UpdateTestResult(TestResult.Fail);
                        // The measured voltage is rounded to 3 decimals and the time formatted to
                        // 6, so 5.02347 V reports as 5.023.
                        TestResult2.UpdateTestDesc(string.Format("Measured Vbus Voltage value: {0}V ", Math.Round(vBusReaches_Step2, 3)) 
                                                  + string.Format("at time: {0}s. Expected range({1}~{2})V", objQC3Plus.objQC3Helper.GetValueFormat(DMinusFloat.dStopTime, 6), vSafe5V_Min, vSafe5V_Max));
                        TestResult2.MapPacketDetails(DMinusFloat.dStopTime);
                        ObjTestCaseDetails.TestResultObject.AddTest(TestResult2);

                        PDMessage DPlus600mV = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPLUSVOLT, ChanelOpermsg.LOW, 0, 0);
                        // Step 3 needs a D+ LOW event; when it is absent, Step 3 is Incomplete as
                        // a tester fault and the sequence ends.
                        if (DPlus600mV != null)     //Step 3
                        {
                            TestResult3.UpdateTestResult(TestResult.Pass);
                            TestResult3.MapPacketDetails(DPlus600mV);
                            ObjTestCaseDetails.TestResultObject.AddTest(TestResult3);
                            PDMessage DMinus3_3V = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMINUSVOLT, ChanelOpermsg.HIGH, 0, 0);
                            // Step 4 needs a D- HIGH event and handles its absence the same way as
                            // Step 3.
                            if (DMinus3_3V != null)      //Step 4
                            {
                                TestResult4.UpdateTestResult(TestResult.Pass);
                                TestResult4.MapPacketDetails(DMinus3_3V);
                                ObjTestCaseDetails.TestResultObject.AddTest(TestResult4);

                                //Step5 - Measure the Vbus Value
                                double vBusReaches_Step5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VUSB, DMinus3_3V.dStopTime + 0.01, 0.01);
                                // Step 5 always passes. It records Vbus 10 ms after the D- high
                                // event ends, and that value becomes the baseline for Step 10.
                                TestResult5.UpdateTestResult(TestResult.Pass);
                                TestResult5.UpdateTestDesc(string.Format("Measured Vbus Voltage value: {0}V ", Math.Round(vBusReaches_Step5, 3)) + string.Format("at time: {0}s", objQC3Plus.objQC3Helper.GetValueFormat(DMinus3_3V.dStopTime + 0.01, 6)));
                                TestResult5.MapPacketDetails(DMinus3_3V.dStopTime + 0.01);
                                ObjTestCaseDetails.TestResultObject.AddTest(TestResult5);

                                PDMessage DPlusPulseTrainD3 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPLUSVOLT, ChanelOpermsg.INCREMENT, 0, 0);
                                PDMessage DPlusPulseTrainD3_End = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPLUSVOLT, ChanelOpermsg.PULSEEND, 0, 0);
                                // Step 6 needs both the start of the D+ increment train and its
                                // pulse end; if either is missing, Step 6 is Incomplete and the
                                // sequence ends.
                                if (DPlusPulseTrainD3_End != null && DPlusPulseTrainD3 != null)   //Step 6
                                {
                                    double pulseStartTime = DPlusPulseTrainD3.dStartTime;
                                    double pulseStopTime = DPlusPulseTrainD3_End.dStopTime;
                                    double PulseTime = DPlusPulseTrainD3_End.dStopTime - DPlusPulseTrainD3.dStartTime;
                                    // Validate PDMessage Increments 

                                    bool bRes = false;
                                    double edgeTimes;
                                    // The edge search starts 0.1 s before the train so an edge
                                    // right at the train start still lies inside the searched
                                    // span. TestResult6 is handed to GetEdgeList and added here
                                    // without a verdict of its own, so its result comes from that
                                    // helper.
                                    objQC3Plus.objQC3Helper.GetEdgeList(TestResult6, LSADC_Channel.DPLUS, pulseStartTime - 0.1, pulseStopTime, edgeDef, 0.0025, 0.0025, 16, out bRes, out edgeTimes);
                                    ObjTestCaseDetails.TestResultObject.AddTest(TestResult6);

                                    // Step 7 expects Vbus between 7.4 and 9 V inclusive after the
                                    // D+ train; for example, 8.1 V passes and 7.0 V fails.
                                    double actStartAverageVbusValue = 7.4;
                                    double actStopAverageVbusValue = 9;
                                    // Measured over 0.05 s at the train end plus the helper's
                                    // pulse offset, a wider window than the 0.01 s used for the
                                    // other averages.
                                    double vBusReaches_Step7 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VUSB, DPlusPulseTrainD3_End.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, 0.05);
                                    if (vBusReaches_Step7 >= actStartAverageVbusValue && vBusReaches_Step7 <= actStopAverageVbusValue)
                                        TestResult7.UpdateTestResult(TestResult.Pass);
                                    else
                                        TestResult7.UpdateTestResult(TestResult.Fail);
                                    TestResult7.UpdateTestDesc(string.Format("Measured Vbus Voltage value: {0}V ", Math.Round(vBusReaches_Step7, 3))
                                                                      + string.Format("at time: {0}s.", objQC3Plus.objQC3Helper.GetValueFormat(DPlusPulseTrainD3_End.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, 6))
                                                                      + string.Format(" Expected range({0}~{1})V", actStartAverageVbusValue, actStopAverageVbusValue));
                                    TestResult7.MapPacketDetails(DPlusPulseTrainD3_End.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse);
                                    ObjTestCaseDetails.TestResultObject.AddTest(TestResult7);

                                    //Step8 - Wait for 100mS
                                    PDMessage DMinusPulseTrainD2 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMINUSVOLT, ChanelOpermsg.INCREMENT, 0, 0);
                                    // The start of the D- increment train decides whether Step 8
                                    // runs at all; its end is checked afterwards for Step 9.
                                    PDMessage DMinusPulseTrainD2_End = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMINUSVOLT, ChanelOpermsg.PULSEEND, 0, 0);
                                    if (DMinusPulseTrainD2 != null)
                                    {
                                        TestResult8.MapPacketDetails(DPlusPulseTrainD3_End.dStopTime, DMinusPulseTrainD2.dStartTime);
                                        // This is the gap between the end of the D+ train and the
                                        // start of the D- train. Only 0.095 to 0.097 s inclusive
                                        // passes; for example, 0.096 s passes and 0.099 s gives
                                        // Incomplete. A gap outside the window is reported as a
                                        // tester timing fault, not a UUT failure.
                                        double waitTime = Math.Abs(DPlusPulseTrainD3_End.dStopTime - DMinusPulseTrainD2.dStartTime);
                                        if (waitTime < 0.095 || waitTime > 0.097)
                                        {
                                            TestResult8.UpdateTestDesc("Tester failed to waitFor 100ms");
                                            TestResult8.UpdateTestResult(TestResult.Incomplete);
                                        }
                                        else
                                        {
                                            TestResult8.UpdateTestResult(TestResult.Pass);
                                        }
                                        ObjTestCaseDetails.TestResultObject.AddTest(TestResult8);

                                        //Step9
                                        if (DMinusPulseTrainD2_End != null)
                                        {
                                            // Step 9 repeats the Step 6 edge check on the D- line
                                            // with the same edge definition, the same 0.1 s
                                            // lead-in and the same edge-count argument.
                                            double pulseStartTimeD3 = DMinusPulseTrainD2.dStartTime;
                                            double pulseStopTimeD3 = DMinusPulseTrainD2_End.dStopTime;
                                            double PulseTimeD3 = DMinusPulseTrainD2_End.dStopTime - DMinusPulseTrainD2.dStartTime;
                                            // Validate PDMessage Increments 

                                            bool bRes2 = false;
                                            double edgeTimes2;
                                            objQC3Plus.objQC3Helper.GetEdgeList(TestResult9, LSADC_Channel.DMINUS, pulseStartTimeD3 - 0.1, pulseStopTimeD3, edgeDef, 0.0025, 0.0025, 16, out bRes2, out edgeTimes2);
                                            ObjTestCaseDetails.TestResultObject.AddTest(TestResult9);
                                            // The mapped span runs 20 ms past the train end so the
                                            // packet view covers the settling after the last
                                            // pulse.
                                            TestResult9.MapPacketDetails(DMinusPulseTrainD2.dStartTime, DMinusPulseTrainD2_End.dStopTime + 0.02);

                                            // Step 10 compares Vbus after the D- train with the
                                            // Step 5 baseline and passes within ±0.1 V; for
                                            // example, a 5.02 V baseline accepts 4.92 to 5.12 V.
                                            double vBusReaches_Step10 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VUSB, DMinusPulseTrainD2_End.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, 0.01);
                                            double expValue_Step10_1 = vBusReaches_Step5 - 0.1;
                                            double expValue_Step10_2 = vBusReaches_Step5 + 0.1;
                                            if (vBusReaches_Step10 >= expValue_Step10_1 && vBusReaches_Step10 <= expValue_Step10_2)
                                                TestResult10.UpdateTestResult(TestResult.Pass);
                                            else
                                                TestResult10.UpdateTestResult(TestResult.Fail);
                                            TestResult10.UpdateTestDesc(string.Format("Measured Vbus Voltage value: {0}V ", Math.Round(vBusReaches_Step10, 3))
                                                                      + string.Format("at time: {0} s. ", objQC3Plus.objQC3Helper.GetValueFormat(DMinusPulseTrainD2_End.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, 6))
                                                                      + string.Format("Expected range({0}~{1})V", Math.Round(expValue_Step10_1, 3), Math.Round(expValue_Step10_2, 3)));
                                            ObjTestCaseDetails.TestResultObject.AddTest(TestResult10);
                                            TestResult10.MapPacketDetails(DMinusPulseTrainD2_End.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse);

                                            //ChgDetectQC3+AuthenticationHasBegun_44
                                            double vbusReaches6V_Step11 = 5.7;
                                            // Step 11 first looks for Vbus rising through 5.7 V,
                                            // searching a 0.25 s span (0.1 + 0.150) from the D-
                                            // train end plus the pulse offset.
                                            double vBusTimeReaches6V_stepNo_Step11 = 0.1;
                                            double tstarttoValidate_Step11 = DMinusPulseTrainD2_End.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse;

                                            double timeVbusReach6V = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue((int)LSADC_Channel.VUSB, tstarttoValidate_Step11, (vBusTimeReaches6V_stepNo_Step11 + 0.150), vbusReaches6V_Step11, true);
                                            double tDifftoVbusReach6V = Math.Abs(timeVbusReach6V - tstarttoValidate_Step11);
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("timeVbusReach6V : {0}, tStartTOValidate : {1} = timeDiffVbusReach6V : {2}", timeVbusReach6V, tstarttoValidate_Step11, tDifftoVbusReach6V));
                                            // The rise must come within 0.1 s of the search start;
                                            // for example, a crossing 0.06 s later passes and one
                                            // 0.12 s later fails. A difference of exactly zero
                                            // also fails.
                                            if (tDifftoVbusReach6V > 0.1 || tDifftoVbusReach6V == 0)
                                            {
                                                TestResult11.UpdateTestResult(TestResult.Fail);
                                                TestResult11.UpdateTestDesc(string.Format("[FAIL] :: UUT failed to set the Vbus range to 6V [Time measured from :{0}s]", tstarttoValidate_Step11));
                                            }
                                            else
                                            {
                                                TestResult11.UpdateTestResult(TestResult.Pass);
                                                TestResult11.UpdateTestDesc(string.Format("[PASS] : UUT set the Vbus range to 6V , Measured at {0}s", objQC3Plus.objQC3Helper.GetValueFormat(timeVbusReach6V, 6)));

                                                /*New Test perform to wait for 400ms*/
                                                double timeToWait = 0.400;
                                                double stepVal = 0.5;
                                                double Act_Vbus_Value = 6;
                                                // The hold band is 6 V ±5%, so 5.7 to 6.3 V. Both
                                                // searches start 10 ms after the rise and cover 0.4
                                                // s, one for a fall below 5.7 V and one for a rise
                                                // above 6.3 V.
                                                double lowerlimit = Act_Vbus_Value - (Act_Vbus_Value * 0.05);
                                                double UpperLimit = Act_Vbus_Value + (Act_Vbus_Value * 0.05);

                                                double timeatVbus_below6V_Range = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue((int)LSADC_Channel.VUSB, timeVbusReach6V + 0.01, timeToWait, lowerlimit,false);
                                                double timeatVbus_above6V_Range = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue((int)LSADC_Channel.VUSB, timeVbusReach6V + 0.01, timeToWait, UpperLimit, true);

                                                // These differences are only written to the debug
                                                // log; the verdict below uses the returned crossing
                                                // times themselves.
                                                double tDiffbelowVbusRange = Math.Abs(timeatVbus_below6V_Range - timeVbusReach6V);
                                                double tDiffAboveVbusRange = Math.Abs(timeatVbus_above6V_Range - timeVbusReach6V);
                                                // Dev debug log in console
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("tDiffBelow_Range : {0}, tDiffAbove_Range : {1}, ( timeVbusReach6V) : {2}", tDiffbelowVbusRange, tDiffAboveVbusRange, timeVbusReach6V));
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("t_below6V_Range : {0} ,t_above6V_Range : {1}", timeatVbus_below6V_Range, timeatVbus_above6V_Range));
                                                string PassOrFail = "[PASS] : ";
                                                // Both search results at zero or below count as no
                                                // crossing, meaning Vbus stayed in band for the
                                                // whole 0.4 s. A crossing in either direction turns
                                                // Step 11 to Fail even though the rise check passed.
                                                if (timeatVbus_below6V_Range <= 0 && timeatVbus_above6V_Range <= 0)
                                                {
                                                    /*Means the Vbus is holded for 400ms*/
                                                    TestResult11.UpdateTestResult(TestResult.Pass);
                                                }
                                                else
                                                {
                                                    /*Means Vbus is not sustained 400ms*/
                                                    TestResult11.UpdateTestResult(TestResult.Fail);
                                                    PassOrFail = "[FAIL] : ";
                                                }
                                                // The reported span is the rise time plus a fixed
                                                // 0.4 s, not a measured end of the hold.
                                                TestResult11.UpdateTestDesc(PassOrFail + string.Format(" UUT maintain 6V range for TAdetection_TA min(400ms),")
                                                                                            + string.Format(" Measured from {0} s to {1} s",
                                                                                            objQC3Plus.objQC3Helper.GetValueFormat(timeVbusReach6V, 6),
                                                                                            objQC3Plus.objQC3Helper.GetValueFormat(timeVbusReach6V + 0.400, 6)));
                                            }

                                            /*New Test Added check for 30 ms*/
                                            ObjTestCaseDetails.TestResultObject.AddTest(TestResult11);
                                            // Step 11 is added whatever its verdict. The next
                                            // stage needs the D+ first-eight-pulses start event
                                            // and the D- last-two-pulses end event; if either is
                                            // missing, the method returns at once with Step 13
                                            // Incomplete.
                                            PDMessage FirstPulse_8Times = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPLUSVOLT, ChanelOpermsg.FIRST_8PULSES_PULSESTART_LE30us, 0, 0);
                                            PDMessage LastPulse_2 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMINUSVOLT, ChanelOpermsg.LAST_2PULSES_PULSEEND_LE30us, 0, 0);
                                            if (FirstPulse_8Times == null || LastPulse_2 == null)
                                            {
                                                TestResult12.UpdateTestDesc("Tester failed to perform the pulse sequence, Check the D+ and D- pulses");
                                                TestResult12.UpdateTestResult(TestResult.Incomplete);
                                                ObjTestCaseDetails.TestResultObject.AddTest(TestResult12);
                                                return ObjTestCaseDetails.TestResultObject;
                                            }
                                            // Validate_30msPulseRange fills TestResult12 and
                                            // TestResult13 over a window from 0.1 s before the
                                            // first pulse to the last pulse end. Its return value
                                            // gates every later step, so false ends the sequence
                                            // with these two results as the last in the report.
                                            bool bRes30ms = objQC3Plus.objQC3Helper.Validate_30msPulseRange(TestResult12, TestResult13, FirstPulse_8Times.dStartTime - 0.1, LastPulse_2.dStopTime, true);
                                            ObjTestCaseDetails.TestResultObject.AddTest(TestResult12);
                                            ObjTestCaseDetails.TestResultObject.AddTest(TestResult13);
                                            if (bRes30ms)
                                            {
                                                double vSafe0V_LimitPlus5Persent_Step14 = 7;
                                                double vSafe0V_LimitMinus5Persent_Step14 = 7 * 0.95;
                                                double vSafe0V_LimitPlus5Persent_Step14Final = 7 * 1.05;

                                                // Holds 0.03 s, the Ttransition maximum named in the
                                                // step descriptions, and is reused as the limit for
                                                // Step 19.
                                                double wait60mS = 0.03;

                                                /*Function to get time starts*/
                                                double TimeSourceCapRequestVoltageStarts = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue((int)LSADC_Channel.VUSB, LastPulse_2.dStopTime, 0.23, 6.5,true);
                                                // Step 15 (TestResult14) measures how soon Vbus
                                                // rises through 6.5 V after the last D- pulse ends,
                                                // searching 0.23 s. Over 0.03 s or exactly zero
                                                // fails; for example, 0.018 s passes.
                                                double tTimeDiff_SrcCapVolt = Math.Abs(TimeSourceCapRequestVoltageStarts - LastPulse_2.dStopTime);
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("timeDiff_SrcCapVolt : {0},", tTimeDiff_SrcCapVolt) + String.Format(" Pluse_on_DMinus_3Times_2.dStopTime : {0}, t_SRCCapVolt : {1}", LastPulse_2.dStopTime, TimeSourceCapRequestVoltageStarts));
                                                TestResult14.UpdateTestDesc(String.Format(" Measured Ttransition time is {0} s, ", objQC3Plus.objQC3Helper.GetValueFormat(tTimeDiff_SrcCapVolt, 6)) + "Expected limit is within Ttransition max(30ms)");

                                                if (tTimeDiff_SrcCapVolt > wait60mS || tTimeDiff_SrcCapVolt == 0)
                                                {
                                                    TestResult14.UpdateTestResult(TestResult.Fail);
                                                }
                                                else
                                                {
                                                    TestResult14.UpdateTestResult(TestResult.Pass);
                                                    // Only after a timely rise does this search 0.3 s
                                                    // from the rise for Vbus falling below 6.3 V. The
                                                    // fall must come at least 0.2 s after the rise: 0.25
                                                    // s passes, 0.15 s fails, and a returned time of
                                                    // zero fails.
                                                    double t_TACAP_TA_min = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue((int)LSADC_Channel.VUSB, TimeSourceCapRequestVoltageStarts, 0.3,6.3,false);
                                                    double t_TACAP_TA_Min_Diff = Math.Abs(t_TACAP_TA_min - TimeSourceCapRequestVoltageStarts);
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, String.Format("t_TACAP_TA_min : {0} and t_SRCCapVolt : {1} ", t_TACAP_TA_min, TimeSourceCapRequestVoltageStarts));
                                                    TestResult14.UpdateTestDesc(String.Format("Measured TACAP_TA is {0} s,", Math.Round(t_TACAP_TA_Min_Diff, 6)) + " Expected range for at least TACAP_TA min(200ms)");
                                                    if (t_TACAP_TA_Min_Diff < 0.2 || t_TACAP_TA_min == 0)
                                                    {

                                                        TestResult14.UpdateTestResult(TestResult.Fail);
                                                    }
                                                    else
                                                    {
                                                        TestResult14.UpdateTestResult(TestResult.Pass);

                                                    }
                                                }
                                                // Step 15 is added after both checks, whichever
                                                // branch set its last verdict and description.
                                                ObjTestCaseDetails.TestResultObject.AddTest(TestResult14);
                                                //Verify 200ms

                                                PDMessage TransitionstartAt200ms = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPLUSVOLT, ChanelOpermsg.FIRST_2PULSES_PULSESTART_GE200ms, 0, 0);
                                                // The next stage needs the D+ first-two-pulses start
                                                // event and the D- last-three-pulses end event.
                                                // Without the start event, no further results are
                                                // added and the method returns normally.
                                                PDMessage EndAt200ms = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMINUSVOLT, ChanelOpermsg.LAST_3PULSES_PULSEEND_LE30us, 0, 0);
                                                if (TransitionstartAt200ms != null)
                                                {
                                                    // This is the gap from the last D- pulse end to the
                                                    // next D+ pulse start. Strictly between 0.195 and
                                                    // 0.205 s passes, so 0.2 s passes and 0.21 s does
                                                    // not; otherwise Step 16 is Incomplete as a tester
                                                    // timing fault.
                                                    double TimeDifference = TransitionstartAt200ms.dStartTime - LastPulse_2.dStopTime;

                                                    if (TimeDifference > 0.195 && TimeDifference < 0.205)
                                                    {
                                                        TestResult15.UpdateTestResult(TestResult.Pass);
                                                    }
                                                    else
                                                    {
                                                        TestResult15.UpdateTestResult(TestResult.Incomplete);
                                                        TestResult15.UpdateTestDesc(string.Format("Tester failed to waits for 200ms, Obtained is {0}ms ",TimeDifference));
                                                    }
                                                    ObjTestCaseDetails.TestResultObject.AddTest(TestResult15);
                                                    // When the closing D- event is missing, Step 17 is
                                                    // reported Incomplete and the method returns before
                                                    // any later step.
                                                    if (EndAt200ms == null)
                                                    {
                                                        TestResult16.UpdateTestDesc("Tester failed to perform the pulse sequence, Check the D- pulse stop");
                                                        TestResult16.UpdateTestResult(TestResult.Incomplete);
                                                        ObjTestCaseDetails.TestResultObject.AddTest(TestResult16);
                                                        return ObjTestCaseDetails.TestResultObject;
                                                    }

                                                    // The second pulse-range check runs
                                                    // Validate_20msPulseRange on TestResult16 and
                                                    // TestResult17 over a window from 0.1 s before the
                                                    // D+ start to the D- end. Only a true return leads
                                                    // on to Step 19.
                                                    bool bRes30ms_Second_Round = objQC3Plus.objQC3Helper.Validate_20msPulseRange(TestResult16, TestResult17, TransitionstartAt200ms.dStartTime - 0.1, EndAt200ms.dStopTime, true);
                                                    //Two Test Objects used for saving the TestResult
                                                    ObjTestCaseDetails.TestResultObject.AddTest(TestResult16);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(TestResult17);
                                                    
                                                    if (bRes30ms_Second_Round)
                                                    {
                                                        // getLastpulses fetches the last-three-pulses end
                                                        // event again for the final timing anchor; when it
                                                        // returns null, Step 19 is Incomplete.
                                                        PDMessage DminsPulsesStops = ObjQcLegacy.getLastpulses(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DMINUSVOLT, ChanelOpermsg.LAST_3PULSES_PULSEEND_LE30us, 0, 0);
                                                        if (DminsPulsesStops != null)
                                                        {
                                                            // Step 19 searches 0.1 s after the last D- pulse for
                                                            // Vbus falling below vSafe5V_Max. A difference over
                                                            // 0.03 s fails and 0.012 s passes; unlike Steps 11
                                                            // and 15, a zero difference is not treated as
                                                            // failure here.
                                                            double TimeVsafe5VRangeReaches = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue((int)LSADC_Channel.VUSB, DminsPulsesStops.dStopTime, 0.1, PDSpecLimits.vSafe5V_Max, false);
                                                            double TimeDiff_Vsafe5VRange = Math.Abs(TimeVsafe5VRangeReaches - DminsPulsesStops.dStopTime);
                                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("timeDiff_ReachVsafe5V : {0}, t_toReachVsafe5V: {1}", TimeDiff_Vsafe5VRange, TimeVsafe5VRangeReaches));
                                                            TestResult18.UpdateTestDesc(string.Format("Measured Ttransition is {0} s, Expected range is within Ttransition[max 30ms]", Math.Round(TimeDiff_Vsafe5VRange, 6)));
                                                            if (TimeDiff_Vsafe5VRange > wait60mS)
                                                            {
                                                                TestResult18.UpdateTestResult(TestResult.Fail);
                                                            }
                                                            else
                                                            {
                                                                TestResult18.UpdateTestResult(TestResult.Pass);
                                                            }
                                                            ObjTestCaseDetails.TestResultObject.AddTest(TestResult18);
                                                        }
                                                        else
                                                        {
                                                            TestResult18.UpdateTestResult(TestResult.Incomplete);
                                                            TestResult18.UpdateTestDesc("Check the D- pulse stop and confirm the failure");                                                            
                                                            ObjTestCaseDetails.TestResultObject.AddTest(TestResult18);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The D- train end is missing, so Step 9 is Incomplete
                                            // and nothing after it runs, although Step 8 has
                                            // already been added.
                                            TestResult9.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                            TestResult9.UpdateTestResult(TestResult.Incomplete);
                                            ObjTestCaseDetails.TestResultObject.AddTest(TestResult9);
                                        }
                                    }
                                    else
                                    {
                                        // The D- train start is missing, so Step 8 is never added
                                        // and Step 9 reports Incomplete in its place.
                                        TestResult9.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                        TestResult9.UpdateTestResult(TestResult.Incomplete);
                                        ObjTestCaseDetails.TestResultObject.AddTest(TestResult9);
                                    }
                                }
                                else
                                {
                                    // Step 6 is added only here, with Incomplete, since
                                    // GetEdgeList never ran.
                                    TestResult6.UpdateTestResult(TestResult.Incomplete);
                                    TestResult6.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                    ObjTestCaseDetails.TestResultObject.AddTest(TestResult6);
                                }
                            }
                            else
                            {
                                // The D- HIGH event is missing; Step 4 is Incomplete and Steps 5
                                // onward are not added.
                                TestResult4.UpdateTestDesc("Tester failed to apply 3.3V in D-");
                                TestResult4.UpdateTestResult(TestResult.Incomplete);
                                ObjTestCaseDetails.TestResultObject.AddTest(TestResult4);
                            }
                        }
                        else
                        {
                            // The D+ LOW event is missing; Step 3 is Incomplete and Steps 4 onward
                            // are not added.
                            TestResult3.UpdateTestDesc("Tester failed to apply 0.6V in D+");
                            TestResult3.UpdateTestResult(TestResult.Incomplete);
                            ObjTestCaseDetails.TestResultObject.AddTest(TestResult3);
                        }
                    }
                    else
                    {
                        // At least one float event is missing; Step 1 is Incomplete and no voltage
                        // is measured.
                        TestResult1.UpdateTestDesc("Tester failed to float D+ and D-");
                        TestResult1.UpdateTestResult(TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.AddTest(TestResult1);
                    }
                }
                else
                {
                    // The verdict goes on the overall result object, since no individual step was
                    // reached.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Verify the signal capture and confirm the failure");
                }


            }
            catch (Exception ex)
            {
                // Any exception is only logged; the results added up to the failing step are still
                // returned below.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Validate-->>" + ex.ToString());

            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
