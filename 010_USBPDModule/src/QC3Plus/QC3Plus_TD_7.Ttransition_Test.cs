/*
 * Checks a QC3+ Ttransition test run by walking the tester's captured assertion messages in a
 * fixed order and measuring VBUS and the D+/D- lines at times taken from those messages. Configure
 * first selects the tester's QC3+ configuration from the test-case enum. Validate then looks up
 * each expected tester state message through the legacy factory, samples VBUS averages, edge lists
 * or voltage-crossing times at offsets from the messages' start and stop timestamps, and records a
 * PDTestResult per step. Most steps run only when the messages for the earlier steps were found,
 * so a missing message usually ends validation with that step marked INCOMPLETE. Results
 * accumulate in ObjTestCaseDetails.TestResultObject, which Validate returns even after an
 * exception.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using Newtonsoft.Json;
using NorveVo;


namespace USB_PDModule.QC3Plus
{
    /// <summary>
    /// Test case for the QC3+ Ttransition sequence; all the checking happens in Validate against
    /// data captured after Configure has set up the tester.
    /// </summary>
    class QC3Plus_TD_7_Ttransition_Test : TestCase
    {
        /// <summary>
        /// Supplies objQC3Helper, which Validate uses for timestamp formatting, edge-list checks,
        /// the pulse-range validators and the timeOffsetForPulse sampling offset.
        /// </summary>
        private QC3Plus_Factory objQC3Plus = null;
        /// <summary>
        /// Finds tester assertion messages by data channel and operation state; every step boundary
        /// in Validate comes from a lookup through this factory.
        /// </summary>
        private QC_Legacy_Factory ObjQcLegacy = null;
        /// <summary>
        /// Field initializers run before the constructor body, so the legacy factory is always
        /// built with _NONE here.
        /// </summary>
        private USBPDDeviceType usbdevice = USBPDDeviceType._NONE;

        public QC3Plus_TD_7_Ttransition_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {           
            // ObjCommonConfi is the base-class copy of the configuration passed to the base
            // constructor, which has already run at this point.
            objQC3Plus = new QC3Plus_Factory(ObjCommonConfi);          
            ObjQcLegacy = new QC_Legacy_Factory(usbdevice, objCommonConfi);
        }

        public override bool Configure()
        {
            bool bRetVal = true;
            try
            {
                // The test case enum value, offset by START_QC3Plus, selects the tester configuration index.
                // Configure reports success even when this call throws; the exception is only
                // logged.
                ObjCommonConfi.objTester.QC3_Plus_Test_Configuration((int)(ObjTestCaseDetails.TestCaseEnum) - (int)ComplianceTestEnum.START_QC3Plus);
            }
            catch (Exception ex)
            {
                // The exception is logged with a "Configure" prefix so it can be told apart from
                // Validate failures in the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Configure-->>" + ex, DebLogIdentifier.None);
            }
            return bRetVal;
        }


        /// <summary>
        /// Builds the step results in order, nesting each step inside the success branch of the one
        /// before, and returns the accumulated result object whether or not an exception occurred.
        /// </summary>
        public override PDTestResult Validate()
        {

            try

            {

                // This snapshot is used only for the emptiness check below; every later lookup
                // reads GetAssertionMsgs again.
                List<SelvaDex.PDMessage> lstReceivedMsg = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs;

                // All step results are created up front, but a step appears in the report only
                // once it is passed to AddTest, so steps on branches that are never reached stay
                // out of the output.
                PDTestResult objPDTestResult = new PDTestResult("Step1 - Float D+ and Float D-", "");
                PDTestResult objPDTestResultStep2 = new PDTestResult("Step2 - Check the Vbus is 5V", "");
                PDTestResult objPDTestResultStep3 = new PDTestResult("Step3  ", "");
                PDTestResult objPDTestResultStep4 = new PDTestResult("Step4 ", "");
                PDTestResult objPDTestResultStep5 = new PDTestResult("Step5 - Measure the Vbus Value", "");
                PDTestResult objPDTestResultStep6 = new PDTestResult("Step6 - QC3 Authentication - D+ Pulse Train", "");
                PDTestResult objPDTestResultStep7 = new PDTestResult("Step7 - Check the Vbus Range", "");
                PDTestResult objPDTestResultStep8 = new PDTestResult("Step8 ", "");
                PDTestResult objPDTestResultStep9 = new PDTestResult("Step9 - QC3 Authentication - D- Pulse Train", "");
                PDTestResult objPDTestResultStep10 = new PDTestResult("Step10 - Check the Vbus Range", "");
                PDTestResult objPDTestResultStep11 = new PDTestResult("Step11 ", "");
                PDTestResult objPDTestResultStep12 = new PDTestResult("Step12 - Check vbus voltage is in 5.7V ~ 6.3V", "");
                PDTestResult objPDTestResultStep14 = new PDTestResult("Step14 ", "");
                PDTestResult objPDTestResultStep15 = new PDTestResult("Step15", "");               
                PDTestResult objPDTestResultStep16 = new PDTestResult("Step16", "");
                PDTestResult objPDTestResultStep17 = new PDTestResult("Step17 - Ensure Src Cap set it on Vbus ", "");
                PDTestResult objPDTestResultStep18 = new PDTestResult("Step18 - Check Ttransition", "");

                PDTestResult objPDTestResultStep19 = new PDTestResult("Step19 ", "");
                PDTestResult objPDTestResultStep20 = new PDTestResult("Step20 ", "");
                PDTestResult objPDTestResultStep21 = new PDTestResult("Step21 ", "");
                // One result object covers both Step22 and Step23: the return to the 5V range and
                // its Ttransition delay are judged by a single crossing-time measurement.
                PDTestResult objPDTestResultStep22 = new PDTestResult("Step22 & Step23" +
                    "- Check Vbus is in 5V range" + " & Check Ttransition delay", "");

                // With no captured assertion messages, no step is reported and the whole test is
                // marked INCOMPLETE in the else branch at the end.
                if (lstReceivedMsg.Count > 0)
                {
                    
                    // One edge definition is shared by the D+ pulse-train check in step 6 and the
                    // D- pulse-train check in step 9, so changing it affects both.
                    Edge objEdge = new Edge(1.5, 0.1, EdgeType.EitherEdge);


                    // The ATTACH INSERT and CCSTAT INSERT messages both have to be found before
                    // Step1 can pass; the CCSTAT one also fixes the Step2 sampling time.
                    PDMessage DataATTmsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs
                     , Datachannelmsg.ATTACH, ChanelOpermsg.INSERT);

                    PDMessage CChnlMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs
                    , Datachannelmsg.CCSTAT, ChanelOpermsg.INSERT);

                    // If either insertion message is missing, Step1 is reported INCOMPLETE and no
                    // other step runs.
                    if (CChnlMsg != null && DataATTmsg != null)
                    {
                        objPDTestResult.UpdateTestResult(TestResult.PASSED);
                        objPDTestResult.MapPacketDetails(DataATTmsg, null, null, false);

                        ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResult);



                        //Step2

                        double dStep2MinVal = PDSpecLimits.vSafe5V_Min;
                        double dStep2MaxVal = PDSpecLimits.vSafe5V_Max;
                        // Averages VBUS at the CC status stop time and checks it against the spec
                        // vSafe5V minimum and maximum, both inclusive.
                        double dStep2VBusAvgVal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CH4_VBUS, CChnlMsg.dStopTime);
                        if (dStep2VBusAvgVal >= dStep2MinVal && dStep2VBusAvgVal <= dStep2MaxVal)
                            objPDTestResultStep2.UpdateTestResult(TestResult.PASSED);
                        else
                            objPDTestResultStep2.UpdateTestResult(TestResult.FAILED);
                        // Reports the voltage rounded to 3 decimals, the time formatted by the
                        // helper with 6 digits and the limits rounded to 4 decimals.
                        objPDTestResultStep2.UpdateTestDesc(string.Format("Measured Vbus Voltage value: {0}V ", Math.Round(dStep2VBusAvgVal, 3))
                              + string.Format("at time: {0}s. Expected range({1}~{2})V", objQC3Plus.objQC3Helper.GetValueFormat(CChnlMsg.dStopTime, 6), Math.Round(dStep2MinVal, 4), Math.Round(dStep2MaxVal, 4)), -1, false);
                        objPDTestResultStep2.MapPacketDetails(CChnlMsg.dStopTime);
                        ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep2);


                        //step3,&step4

                        PDMessage objPDMessage = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs
                                                           , Datachannelmsg.ATTACH, ChanelOpermsg.STATE5);

                        // Step3 needs the ATTACH STATE5 message; when it is missing, the report
                        // says the tester failed to apply 0.6V on D+.
                        if (objPDMessage != null)
                        {

                            objPDTestResultStep3.UpdateTestResult(TestResult.PASSED);
                            objPDTestResultStep3.MapPacketDetails(objPDMessage, null, null, false);
                            ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep3);
                            // Step4 needs the CCSTAT STATE11 message; when it is missing, the
                            // report says the tester failed to apply 3.3V on D-.
                            PDMessage objPDMessage1 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs
                                                           , Datachannelmsg.CCSTAT, ChanelOpermsg.STATE11);
                            if (objPDMessage1 != null)
                            {
                                objPDTestResultStep4.UpdateTestResult(TestResult.PASSED);
                                objPDTestResultStep4.MapPacketDetails(objPDMessage1, null, null, false);
                                ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep4);


                                // VBUS is sampled 10 ms after the STATE11 stop time; this value
                                // becomes the reference for the Step10 ±0.1V window.
                                double dStep5VBusAvgVal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CH4_VBUS, objPDMessage1.dStopTime + 0.01);

                                // Step5 only records the measurement and has no limits, so it is
                                // always PASSED.
                                objPDTestResultStep5.UpdateTestResult(TestResult.PASSED);
                            
                                objPDTestResultStep5.UpdateTestDesc(string.Format("Measured Vbus Voltage value: {0}V", Math.Round(dStep5VBusAvgVal, 3)) + string.Format(" at time: {0}s",
                             objQC3Plus.objQC3Helper.GetValueFormat(objPDMessage1.dStopTime + 0.01, 6)), -1, false);
                             
                            objPDTestResultStep5.MapPacketDetails(objPDMessage1.dStopTime + 0.01);
                                ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep5);

                                
                                //Step 6



                                PDMessage objPDMessage2 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs
                                                               , Datachannelmsg.ATTACH, ChanelOpermsg.STATE19);
                                // ATTACH STATE19 and STATE20 mark the start and end of the D+
                                // pulse train; both are needed before Step6 and the rest of the
                                // sequence run.
                                PDMessage objPDMessage3 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs
                                                              , Datachannelmsg.ATTACH, ChanelOpermsg.STATE20);



                                if (objPDMessage3 != null && objPDMessage2 != null)
                                {



                                    double dStartTime = objPDMessage2.dStartTime;
                                    double dStopTime = objPDMessage3.dStopTime;
                                    bool Ispulsefound_1 = false;
                                    double Time_for_Total_pulse_1 = 0.0;
                                    // The edge search window starts 0.1 s before the STATE19 start
                                    // and ends at the STATE20 stop; the helper writes its verdict
                                    // into the Step6 result, and both out values are ignored here.
                                    objQC3Plus.objQC3Helper.GetEdgeList(objPDTestResultStep6, LSADC_Channel.CH7_SPARE_ADC7, dStartTime - 0.1,
                                                        dStopTime, objEdge, 0.0025, 0.0025, 16, out Ispulsefound_1, out Time_for_Total_pulse_1);
                                    ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep6);

                                    //step 7
                                    double dS7MinVal = 7.4;
                                    // Steps 7 and 12 use fixed numeric limits; Step2 takes its
                                    // limits from PDSpecLimits.
                                    double dS7MaxVal = 9.0;
                                    // VBUS is averaged at the STATE20 stop plus the helper's
                                    // timeOffsetForPulse, with 0.05 as the third argument; the
                                    // same time is reported and mapped below.
                                    double dStep7VBusAvgVal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CH4_VBUS
                                                        , objPDMessage3.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, 0.05);
                                    if (dStep7VBusAvgVal >= dS7MinVal && dStep7VBusAvgVal <= dS7MaxVal)
                                        objPDTestResultStep7.UpdateTestResult(TestResult.PASSED);
                                    else
                                        objPDTestResultStep7.UpdateTestResult(TestResult.FAILED);
                                    objPDTestResultStep7.UpdateTestDesc(string.Format("Measured Vbus Voltage value: {0}V ", Math.Round(dStep7VBusAvgVal, 3))
                                          + string.Format("at time: {0}s. ", objQC3Plus.objQC3Helper.GetValueFormat(objPDMessage3.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, 6))
                                          + string.Format("Expected range({0}~{1})V", dS7MinVal, dS7MaxVal), -1, false);
                                    objPDTestResultStep7.MapPacketDetails(objPDMessage3.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse);
                                    ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep7);


                                    //Step 8,9
                                    PDMessage objPDMessage4 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs
                                                               , Datachannelmsg.CCSTAT, ChanelOpermsg.STATE19);
                                    // CCSTAT STATE19 and STATE20 bracket the D- pulse train, just
                                    // as the ATTACH states bracket the D+ train.
                                    PDMessage objPDMessage5 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs
                                                              , Datachannelmsg.CCSTAT, ChanelOpermsg.STATE20);

                                    // When CCSTAT STATE19 is missing, only Step9 is reported, as
                                    // INCOMPLETE, through the else branch further down.
                                    if (objPDMessage4 != null)
                                    {

                                        objPDTestResultStep8.MapPacketDetails(objPDMessage3.dStopTime, objPDMessage4.dStartTime);

                                        // Gap between the end of the D+ train and the start of the
                                        // D- train. For example, 10.000 s to 10.096 s gives 0.096
                                        // and passes, while 0.100 falls outside the 0.095–0.097
                                        // band.
                                        double timedif_for_step8 = Math.Abs(objPDMessage3.dStopTime - objPDMessage4.dStartTime);
                                        // A gap outside the band is reported as a tester timing
                                        // problem (INCOMPLETE), not as a failure of the device
                                        // under test.
                                        if (timedif_for_step8 < 0.095 || timedif_for_step8 > 0.097)
                                        {
                                            objPDTestResultStep8.UpdateTestDesc("Tester failed to waitFor 100ms", -1, false);
                                            objPDTestResultStep8.UpdateTestResult(TestResult.INCOMPLETE);
                                        }
                                        else
                                        {
                                            objPDTestResultStep8.UpdateTestResult(TestResult.PASSED);
                                        }
                                        ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep8);

                                        // When CCSTAT STATE20 is missing, Step9 is reported
                                        // INCOMPLETE and no later step runs.
                                        if (objPDMessage5 != null)
                                        {
                                            double dStartTime_5 = objPDMessage4.dStartTime;
                                            double dStopTime_5 = objPDMessage5.dStopTime;
                                            bool Ispulsefound_2 = false;
                                            double Time_for_Total_pulse_2 = 0.0;
                                            // Same edge parameters as Step6, but on the CH8
                                            // channel, with the window again opened 0.1 s before
                                            // the train starts.
                                            objQC3Plus.objQC3Helper.GetEdgeList(objPDTestResultStep9, LSADC_Channel.CH8_SPARE2_ADC8, dStartTime_5 - 0.1,
                                                                dStopTime_5, objEdge, 0.0025, 0.0025, 16, out Ispulsefound_2, out Time_for_Total_pulse_2);
                                            ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep9);
                                            // The Step9 packet mapping runs from the STATE19 start
                                            // to 20 ms past the STATE20 stop.
                                            objPDTestResultStep9.MapPacketDetails(objPDMessage4.dStartTime, objPDMessage5.dStopTime + 0.02);



                                            //Step 10
                                            double dStep10VBusMinVal = dStep5VBusAvgVal - 0.1;
                                            double dStep10VBusMaxVal = dStep5VBusAvgVal + 0.1;

                                            // VBUS is sampled 45 ms after the end of the D- pulse
                                            // train.
                                            double dStep10VBusAvgVal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CH4_VBUS
                                                     , objPDMessage5.dStopTime + 0.045);
                                            if (dStep10VBusAvgVal >= dStep10VBusMinVal && dStep10VBusAvgVal <= dStep10VBusMaxVal)
                                                objPDTestResultStep10.UpdateTestResult(TestResult.PASSED);
                                            else
                                                objPDTestResultStep10.UpdateTestResult(TestResult.FAILED);

                                            objPDTestResultStep10.UpdateTestDesc(string.Format("Measured Vbus Voltage value: {0}V", Math.Round(dStep10VBusAvgVal, 3))
                                                + string.Format(" at time: {0}s.", objQC3Plus.objQC3Helper.GetValueFormat(objPDMessage5.dStopTime + 0.045, 6))
                                                + string.Format(" Expected range({0}~{1})V", Math.Round(dStep10VBusMinVal, 3), Math.Round(dStep10VBusMaxVal, 3)), -1, false);


                                            ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep10);



                                            // Averaged 100 ms after the D- train ends, with 0.02
                                            // as the third argument, and checked against the
                                            // inclusive 5.7V–6.3V band.
                                            double dStep12VBusAvgVal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CH4_VBUS
                                                       , objPDMessage5.dStopTime + 0.1, 0.02);

                                            if (dStep12VBusAvgVal >= 5.7 && dStep12VBusAvgVal <= 6.3)
                                            {
                                                objPDTestResultStep12.UpdateTestResult(TestResult.PASSED);
                                                objPDTestResultStep12.MapPacketDetails(objPDMessage5.dStopTime + 0.1);
                                            }
                                            else
                                            {
                                                objPDTestResultStep12.UpdateTestResult(TestResult.FAILED);
                                                objPDTestResultStep12.MapPacketDetails(objPDMessage5.dStopTime + 0.1);
                                            }

                                            // Rounded to 4 decimals before ModuleHelper formats it
                                            // as a voltage.
                                            objPDTestResultStep12.UpdateTestDesc("Measured vbus voltage value is : "
                                                       + ModuleHelper.FormatVolt(Math.Round(dStep12VBusAvgVal, 4)) +
                                                       ". Expected range[5.7V ~ 6.3V]", -1, false);
                                            ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep12);




                                            // Validation for Step 14,15 & step 16
                                            PDMessage objPDMessage6 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs
                                                                          , Datachannelmsg.ATTACH, ChanelOpermsg.STATE33);
                                            // ATTACH STATE33 and CCSTAT STATE34 bracket the pulses
                                            // used by steps 15 and 16, and STATE34's stop time is
                                            // the reference for the Ttransition measurement in
                                            // steps 17 and 18.
                                            PDMessage objPDMessage7 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs
                                                                         , Datachannelmsg.CCSTAT, ChanelOpermsg.STATE34);
                                            // Stays false when either message is missing, which
                                            // skips Step14 and every step after Step16.
                                            bool ISValidatepulseRange = false;
                                            // The 30 ms pulse validator fills in both Step15 and
                                            // Step16 over a window that starts 0.1 s before
                                            // STATE33, with true as its last argument.
                                            if (objPDMessage6 != null && objPDMessage7 != null)
                                                ISValidatepulseRange = objQC3Plus.objQC3Helper.Validate_30msPulseRange(objPDTestResultStep15, objPDTestResultStep16, 
                                                    objPDMessage6.dStartTime-0.1, objPDMessage7.dStopTime, true);
                                            else
                                            {
                                                // Only Step15 gets a description; both results are
                                                // marked INCOMPLETE and are added by the else branch
                                                // at the end.
                                                objPDTestResultStep15.UpdateTestDesc("Tester failed to apply the pulses on D+ and D-", -1, false);
                                                objPDTestResultStep15.UpdateTestResult(TestResult.INCOMPLETE);
                                                objPDTestResultStep16.UpdateTestResult(TestResult.INCOMPLETE);
                                            }

                                            // The flag can only be true when the branch above ran,
                                            // so objPDMessage6 and objPDMessage7 are non-null
                                            // inside this block.
                                            if (ISValidatepulseRange)
                                            {
                                                // Delay from the end of the D- train to the start of
                                                // STATE33, in seconds. For example, 0.46 falls
                                                // within 0.45–0.48 and passes.
                                                double diffmsgStateandPulseState = objPDMessage6.dStartTime - objPDMessage5.dStopTime;
                                                if (diffmsgStateandPulseState >= 0.45 && diffmsgStateandPulseState <= 0.48)
                                                {
                                                    objPDTestResultStep14.UpdateTestResult(TestResult.PASSED);
                                                    objPDTestResultStep14.MapPacketDetails(objPDMessage6.dStartTime);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep14);
                                                }
                                                else
                                                {

                                                    // An out-of-range delay is treated as a tester
                                                    // timing issue (INCOMPLETE), and the message shows
                                                    // both endpoints.
                                                    objPDTestResultStep14.UpdateTestResult(TestResult.INCOMPLETE);
                                                    objPDTestResultStep14.UpdateTestDesc(string.Format("Tester not waited for 370ms after applying D- pulse. Measured time delay {0}ms, Time from {1}sec to {2}sec", diffmsgStateandPulseState, objPDMessage5.dStopTime, objPDMessage6.dStartTime), -1, false);
                                                    objPDTestResultStep14.MapPacketDetails(objPDMessage6.dStartTime);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep14);
                                                }

                                                // Steps 15 and 16 are added after Step14 so the
                                                // report keeps step order.
                                                ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep15);
                                                ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep16);

                                                double SrcCapVoltMinVal = 7.0;
                                                // A 5% band around 7.0V; the lower bound, 7.0 − 0.35
                                                // = 6.65V, is the threshold used for the crossing
                                                // search.
                                                double SrcCapVoltMinVal_POC = SrcCapVoltMinVal - (SrcCapVoltMinVal * 0.05);
                                                double SrcCapVoltMaxVal_POC = SrcCapVoltMinVal + (SrcCapVoltMinVal * 0.05);
                                                // The maximum Ttransition of 30 ms, expressed in
                                                // seconds.
                                                double ExpTtransitionDelay = 0.03;

                                                // Finds when VBUS reaches 6.65V, searching from the
                                                // STATE34 stop time with 0.23 as the third argument.
                                                double t_SRCCapVolt = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue((int)LSADC_Channel.CH4_VBUS, objPDMessage7.dStopTime, 0.23, SrcCapVoltMinVal_POC);

                                                // Ttransition is the absolute distance from the
                                                // STATE34 stop to that crossing.
                                                double timeDiff_SrcCapVolt = Math.Abs(t_SRCCapVolt - objPDMessage7.dStopTime);
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("timeDiff_SrcCapVolt : {0},", timeDiff_SrcCapVolt)
                                               + string.Format(" Pluse_on_DMinus_3Times_2.dStopTime : {0}, t_SRCCapVolt : {1}", objPDMessage7.dStopTime, t_SRCCapVolt), DebLogIdentifier.None);


                                                objPDTestResultStep17.UpdateTestDesc(string.Format(" Src Cap measured time is {0} s,", Math.Round(t_SRCCapVolt,6)), -1, false);
                                                    objPDTestResultStep18.UpdateTestDesc(string.Format(" Measured Ttransition is {0} s, Expected range is within Ttransition max(30ms)"  , Math.Round(timeDiff_SrcCapVolt,8)), -1, false);

                                                // A difference of exactly zero counts as a failure,
                                                // just like anything above 30 ms. For example, 0.012
                                                // s passes and 0.045 s fails, and steps 17 and 18
                                                // always share the same verdict.
                                                if ((timeDiff_SrcCapVolt > ExpTtransitionDelay) || (timeDiff_SrcCapVolt == 0))
                                                {
                                                    objPDTestResultStep17.UpdateTestResult(TestResult.FAILED);
                                                    objPDTestResultStep18.UpdateTestResult(TestResult.FAILED);
                                                }
                                                else
                                                {

                                                    objPDTestResultStep17.UpdateTestResult(TestResult.PASSED);
                                                    objPDTestResultStep18.UpdateTestResult(TestResult.PASSED);
                                                }

                                                ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep17);
                                                ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep18);



                                                // ATTACH STATE35 and CCSTAT STATE36 bracket the
                                                // pulses checked by the 20 ms validator in steps 20
                                                // and 21.
                                                PDMessage objPDMessage8 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs
                                                                              , Datachannelmsg.ATTACH, ChanelOpermsg.STATE35);
                                                PDMessage objPDMessage9 = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs
                                                                              , Datachannelmsg.CCSTAT, ChanelOpermsg.STATE36);
                                                bool ISValidatepulseRange_2 = false;
                                                // Unlike the 30 ms check, the last argument here is
                                                // false; the window again starts 0.1 s before the
                                                // first state.
                                                if (objPDMessage8 != null && objPDMessage9 != null)
                                                    ISValidatepulseRange_2 = objQC3Plus.objQC3Helper.Validate_20msPulseRange(objPDTestResultStep20, objPDTestResultStep21,
                                                        objPDMessage8.dStartTime - 0.1, objPDMessage9.dStopTime, false);
                                                else
                                                {
                                                    objPDTestResultStep20.UpdateTestDesc("Tester failed to apply the pulses on D+ and D-", -1, false);
                                                    objPDTestResultStep20.UpdateTestResult(TestResult.INCOMPLETE);
                                                    objPDTestResultStep21.UpdateTestResult(TestResult.INCOMPLETE);
                                                }


                                                // Steps 20 and 21 are reported whether they were
                                                // validated or marked INCOMPLETE.
                                                ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep20);

                                                ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep21);

                                                // Step22 runs only when the 20 ms pulse validation
                                                // succeeded.
                                                if (ISValidatepulseRange_2)

                                                { 
                                                    // The STATE36 message is looked up again through
                                                    // getLastpulses, and its stop time becomes the
                                                    // reference for the return to 5V.
                                                    PDMessage objPDMessage10 = ObjQcLegacy.getLastpulses(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs
                                                                                  , Datachannelmsg.CCSTAT, ChanelOpermsg.STATE36);
                                                    // If no message is found, Step22 is silently left
                                                    // out of the report.
                                                    if (objPDMessage10 != null)
                                                    {

                                                        // Searches from that stop time with 0.1 as the
                                                        // window argument for the vSafe5V maximum, passing
                                                        // false as the last argument; a return of 0 is taken
                                                        // to mean no crossing was found.
                                                        double t_toReachVsafe5V = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue((int)LSADC_Channel.CH4_VBUS, objPDMessage10.dStopTime, 0.1, PDSpecLimits.vSafe5V_Max, false);
                                                        if (t_toReachVsafe5V == 0)
                                                        {
                                                            objPDTestResultStep22.UpdateTestResult(TestResult.FAILED);
                                                            objPDTestResultStep22.UpdateTestDesc(string.Format("DUT failed to enter into QC3+ Mode"),-1,false);
                                                        }
                                                        else
                                                        {
                                                            // For example, a crossing at 20.018 s after a stop
                                                            // at 20.000 s gives 0.018 s, which is within the 30
                                                            // ms limit and passes.
                                                            double timeDiff_ReachVsafe5V = Math.Abs(t_toReachVsafe5V - objPDMessage10.dStopTime);
                                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("timeDiff_ReachVsafe5V : {0}, t_toReachVsafe5V: {1}", timeDiff_ReachVsafe5V, t_toReachVsafe5V), DebLogIdentifier.None);

                                                            objPDTestResultStep22.UpdateTestDesc(string.Format("Measured Ttransition is {0} s, Expected range is within Ttransition[max 30ms]", Math.Round(timeDiff_ReachVsafe5V,6)), -1, false);
                                                            if (timeDiff_ReachVsafe5V > 0.03)
                                                            {
                                                                objPDTestResultStep22.UpdateTestResult(TestResult.FAILED);
                                                            }
                                                            else
                                                            {
                                                                objPDTestResultStep22.UpdateTestResult(TestResult.PASSED);
                                                            }

                                                           
                                                        }

                                                        // Step22 is added on both the no-crossing and
                                                        // measured paths.
                                                        ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep22);
                                                    }


                                                }
                                                else
                                                {

                                                    ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep15);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep16);
                                                }
                                            }
                                            else
                                            {
                                                // When the 30 ms validation fails, only steps 15 and
                                                // 16 are reported, with whatever verdict the
                                                // validator or the INCOMPLETE branch gave them, and
                                                // steps 14 and 17 onwards are not reported.
                                                ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep15);
                                                ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep16);
                                            }



                                        }
                                        else
                                        {
                                            // Reached when CCSTAT STATE19 was found but CCSTAT
                                            // STATE20 was not.
                                            objPDTestResultStep9.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion", -1, false);
                                            objPDTestResultStep9.UpdateTestResult(TestResult.INCOMPLETE);
                                            ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep9);
                                        }

                                    }
                                    else
                                    {
                                        // Reached when CCSTAT STATE19 was not found; Step8 and the
                                        // steps after it are not reported.
                                        objPDTestResultStep9.UpdateTestResult(TestResult.INCOMPLETE);
                                        objPDTestResultStep9.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D- transtion", -1, false);
                                        ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep9);
                                    }
                                }
                                else
                                {

                                    // Reached when ATTACH STATE5 was found but CCSTAT STATE11 was
                                    // not; Step3 has already been reported as PASSED.
                                    objPDTestResultStep4.UpdateTestDesc("Tester failed to apply 3.3V in D-", -1, false);
                                    objPDTestResultStep4.UpdateTestResult(TestResult.INCOMPLETE);
                                    ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep4);
                                }
                            }

                            else
                            {

                                // Reached when ATTACH STATE5 is missing; only steps 1 and 2 are
                                // reported before it.
                                objPDTestResultStep3.UpdateTestDesc("Tester failed to apply 0.6V in D+", -1, false);
                                objPDTestResultStep3.UpdateTestResult(TestResult.INCOMPLETE);
                                ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResultStep3);
                            }
                        }
                        else
                        {
                            // Step1 is marked INCOMPLETE here instead of PASSED, and Step2 onwards
                            // are not evaluated.
                            objPDTestResult.UpdateTestDesc("Tester failed to float D+ and D-", -1, false);
                            objPDTestResult.UpdateTestResult(TestResult.INCOMPLETE);
                            ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResult);
                        }


                    }
                    else
                    {
                        // This marks the overall test result object, not a single step, because
                        // nothing was captured to check.
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Verify the signal capture and confirm the failure", -1, false);
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception ends validation early; the steps added before it stay in the
                // returned result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Validate-->>" + ex, DebLogIdentifier.None);
            }
            // Returns the shared result object that the steps were appended to, after success, an
            // early exit or an exception alike.
            return ObjTestCaseDetails.TestResultObject;
        }


    }
}
