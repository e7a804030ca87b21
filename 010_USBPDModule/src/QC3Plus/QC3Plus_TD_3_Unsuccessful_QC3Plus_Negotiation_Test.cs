/*
 * Validate checks a QC3+ negotiation sequence from a finished capture, walking the assertion
 * messages the tester produced and recording numbered steps into the shared result object. It
 * first confirms that D+ and D- were floated and that VBUS sat in the vSafe5V range. It then finds
 * the d_03v D+ and d_33v D- messages and records VBUS just after them as a baseline. Next it
 * checks that a D+ pulse train lifts VBUS into 7.4 to 9 V and that a D- pulse train returns it to
 * within 0.1 V of the baseline. Finally it checks the timing and voltage around a further D+ and
 * D- pulse pair, ending with VBUS in 4.75 to 5.5 V and a 150 to 200 mV change across that D+
 * pulse. Each step is nested in the checks before it, so a missing message adds one Incomplete
 * step and skips every later one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.QC3Plus
{
    /// <summary>
    /// The step results built here go into ObjTestCaseDetails.TestResultObject, which Validate
    /// returns.
    /// </summary>
    class QC3Plus_TD_3_Unsuccessful_QC3Plus_Negotiation_Test : TestCase
    {
        /// <summary>
        /// Supplies objQC3Helper for the edge searches, time formatting and timeOffsetForPulse, the
        /// delay after a pulse stop at which VBUS is sampled.
        /// </summary>
        QC3Plus_Factory objQC3Plus = null;
        /// <summary>
        /// Finds float, d_03v, d_33v and pulse start and stop messages by channel and operation.
        /// Some lookups also take an index argument.
        /// </summary>
        QC_Legacy_Factory ObjQcLegacy = null;
        /// <summary>
        /// Field initializers run before the constructor body, so this value is already set when it
        /// is passed to the legacy factory.
        /// </summary>
        USBPDDeviceType usbdevice = USBPDDeviceType.PDModule_B;

        public QC3Plus_TD_3_Unsuccessful_QC3Plus_Negotiation_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            // Both factories exist before Configure or Validate can run.
            objQC3Plus = new QC3Plus_Factory(ObjCommonConfi);
            ObjQcLegacy = new QC_Legacy_Factory(usbdevice, objCommonConfi);
        }


        /// <summary>
        /// Unlike the step-size test, there is no 600 ms wait before configuring the tester. The
        /// same START_QC3Plus offset maps the enum to the tester scenario.
        /// </summary>
        public override bool Configure()
        {
            // Nothing sets this to false, so Configure returns true even when the tester call
            // throws; the exception is only logged.
            bool blFlag = true;
            try
            {
                //Configure the tester based on the scenario
                ObjCommonConfi.objTester.QC3_Plus_Test_Configuration((int)ObjTestCaseDetails.TestCaseEnum - (int)ComplianceTestEnum.START_QC3Plus);
            
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Advanced, "Configure-->>" + e, DebLogIdentifier.Data);
            }
            return blFlag;
        }//end of function Configure


        /// <summary>
        /// Returns the shared result object on every path, including after a caught exception,
        /// holding whichever steps were added before processing stopped.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                //  fetch the results proceed with validation
                List<PDMessage> listQCRightPackets = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs;

                PDTestResult objStep1 = new PDTestResult("Step1 - Float D+ and Float D-", "");
                PDTestResult objStep2 = new PDTestResult("Step2 - Check the Vbus is in 5V", "");
                // Steps 3, 4, 8 and 11 to 14 carry bare labels. The packet details mapped onto
                // them show what they cover.
                PDTestResult objStep3 = new PDTestResult("Step3 ", "");
                PDTestResult objStep4 = new PDTestResult("Step4 ", "");
                PDTestResult objStep5 = new PDTestResult("Step5 - Measure the Vbus Value", "");
                PDTestResult objStep6 = new PDTestResult("Step6 - QC3 Authentication - D+ Pulse Train", "");    //D+ 1s pulse and measure the vbus
                PDTestResult objStep7 = new PDTestResult("Step7 - Check the Vbus Range", "");
                PDTestResult objStep8 = new PDTestResult("Step8  ", "");
                PDTestResult objStep9 = new PDTestResult("Step9 - QC3 Authentication - D- Pulse Train", "");  //D- 1s pulse and measure the vbus
                PDTestResult objStep10 = new PDTestResult("Step10 - Check the Vbus Range", "");
                PDTestResult objStep11 = new PDTestResult("Step11 ", "");
                PDTestResult objStep12 = new PDTestResult("Step12 ", "");
                PDTestResult objStep13 = new PDTestResult("Step13 ", "");
                PDTestResult objStep14 = new PDTestResult("Step14 ", "");
                PDTestResult objStep15 = new PDTestResult("Step15 - Validate Vbus is in 5V", "");
                PDTestResult objStep16 = new PDTestResult("Step16 - Check Vbus Voltage difference before and after pulse", "");

                // An empty message list means nothing was captured. The else branch then marks the
                // whole result Incomplete, and no step is added.
                if (listQCRightPackets.Count > 0)
                {
                    // These rising-edge criteria are shared by the D+ edge search for step 6 and
                    // the D- edge search for step 9.
                    Edge vSafe5VEdge = new Edge(1.5, 0.1, EdgeType.Rising);

                    //1 - Assert the Dp and Dm lvls
                    // to get the messages with spec index
                    PDMessage dpmsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Chd_p, ChanelOpermsg.d_flt);
                    // The D- float message's stop time is also the instant at which step 2 samples
                    // VBUS.
                    PDMessage dmmsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Chd_m, ChanelOpermsg.d_flt);

                    // check if the dp and dm msgs are present or not
                    if ((dmmsg != null) && (dpmsg != null))
                    {
                        objStep1.UpdateTestResult(TestResult.Pass);
                        //mapping the details for the float marker
                        objStep1.MapPacketDetails(dpmsg, null, null);
                        //adding to the test container
                        ObjTestCaseDetails.TestResultObject.AddTest(objStep1);

                        // Step 2 checks these spec limits with inclusive bounds against VBUS
                        // averaged over 0.01 s at the D- float stop.
                        double dVbusMinmmRangeStep2 = PDSpecLimits.vSafe5V_Min;
                        double dVbusMaxmmRangeStep2 = PDSpecLimits.vSafe5V_Max;

                        double dVbusMeasureValueStep2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)SignalPath.VBUS, dmmsg.dStopTime, 0.01, true);
                        if (dVbusMeasureValueStep2 >= dVbusMinmmRangeStep2 && dVbusMeasureValueStep2 <= dVbusMaxmmRangeStep2)
                            objStep2.UpdateTestResult(TestResult.Pass);
                        else
                            objStep2.UpdateTestResult(TestResult.Fail);

                        objStep2.UpdateTestDesc($"Measured Vbus voltage value: {Math.Round(dVbusMeasureValueStep2, 3)}V" + $" at time: {objQC3Plus.objQC3Helper.GetValueFormat(dmmsg.dStopTime)} s. Expected range({dVbusMinmmRangeStep2}~{dVbusMaxmmRangeStep2})V", -1, false);
                        objStep2.MapPacketDetails(dmmsg.dStopTime);
                        ObjTestCaseDetails.TestResultObject.AddTest(objStep2);

                        //2.0 - Apply 600 mV on D+
                        PDMessage dp600msg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Chd_p, ChanelOpermsg.d_03v);
                        // check if the dp msg is apply or not

                        if (dp600msg != null)
                        {
                            // Step 3 passes on the presence of the d_03v message alone; no D+
                            // voltage is measured.
                            objStep3.UpdateTestResult(TestResult.Pass);
                            objStep3.MapPacketDetails(dp600msg, null, null);
                            ObjTestCaseDetails.TestResultObject.AddTest(objStep3);

                            //3.0 - Apply 3.3 V on Dm
                            PDMessage dm3PointVmsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Chd_m, ChanelOpermsg.d_33v);
                            // A missing d_33v message on D- leaves step 4 Incomplete and stops the
                            // chain.
                            if (dm3PointVmsg != null)
                            {
                                objStep4.UpdateTestResult(TestResult.Pass);
                                objStep4.MapPacketDetails(dm3PointVmsg, null, null);
                                ObjTestCaseDetails.TestResultObject.AddTest(objStep4);

                                //4.0 - Measure the Vbus
                                double dVbusValueStep5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)SignalPath.VBUS, dm3PointVmsg.dStopTime + 0.010, 0.010, true);
                                // Step 5 passes unconditionally. It records VBUS 10 ms after the
                                // d_33v stop, averaged over 10 ms, and that reading is the
                                // baseline step 10 compares against.
                                objStep5.UpdateTestResult(TestResult.Pass);
                                objStep5.UpdateTestDesc($"Measured Vbus Voltage value: {Math.Round(dVbusValueStep5, 3)}V " + $"at time: {objQC3Plus.objQC3Helper.GetValueFormat(dm3PointVmsg.dStopTime + 0.010)}s", -1, false);
                                objStep5.MapPacketDetails(dm3PointVmsg.dStopTime + 0.010);
                                ObjTestCaseDetails.TestResultObject.AddTest(objStep5);

                                //to get the Dp start and stop time message with spec index
                                PDMessage dpstartmsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Chd_p, ChanelOpermsg.d_pulse_start);
                                PDMessage dpstopmsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Chd_p, ChanelOpermsg.d_pulse_stop);
                                // The D+ pulse start and stop must both exist; otherwise step 6 is
                                // Incomplete and steps 7 and later are skipped.
                                if (dpstartmsg != null && dpstopmsg != null)
                                {
                                    //Get the particular start,stop and calculate the diff
                                    double dDpStartTime = dpstartmsg.dStartTime;
                                    double dDpStopTime = dpstopmsg.dStopTime;
                                    double dDptimeDff = dDpStopTime - dDpStartTime;

                                    //2 - Step 6:measure the edge
                                    // filter and colect the Edge list of Dp
                                    bool blStatus = false;
                                    double dEdgeTimestamp;
                                    // The last three limits are 0.0025, 0.0025 and 16, unlike the
                                    // 0.0025, 0.20 and 20 used in the step-size test. blStatus is
                                    // not consulted, so step 6 is added in whatever state
                                    // GetEdgeList leaves it.
                                    objQC3Plus.objQC3Helper.GetEdgeList(objStep6, LSADC_Channel.Cc2, dDpStartTime - 0.1, dDpStopTime, vSafe5VEdge, 0.0025, 0.0025, 16, out blStatus, out dEdgeTimestamp);
                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep6);

                                    //5.0
                                    double d32stepminVn = 7.4;  //For 8V
                                    double d32stepmaxVn = 9;    //For 8V
                                    // VBUS is sampled timeOffsetForPulse after the D+ pulse train
                                    // stops and averaged over 0.05 s. The same instant is shown in
                                    // the description and mapped on step 7.
                                    double dVbusValueStep7 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)SignalPath.VBUS, dpstopmsg.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, 0.05, true);
                                    if (dVbusValueStep7 >= d32stepminVn && dVbusValueStep7 <= d32stepmaxVn)
                                        objStep7.UpdateTestResult(TestResult.Pass);
                                    else
                                        objStep7.UpdateTestResult(TestResult.Fail);

                                    objStep7.UpdateTestDesc($"Measured Vbus Voltage value: {Math.Round(dVbusValueStep7, 3)}V " + $"at time: {objQC3Plus.objQC3Helper.GetValueFormat(dpstopmsg.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse)} s. " + $"Expected range({d32stepminVn} ~ {d32stepmaxVn})V", -1, false);
                                    objStep7.MapPacketDetails(dpstopmsg.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse);
                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep7);

                                    //6.0 - measure the dm network msgs
                                    PDMessage dmstartmsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Chd_m, ChanelOpermsg.d_pulse_start);
                                    PDMessage dmstopmsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Chd_m, ChanelOpermsg.d_pulse_stop);
                                    // Without a D- pulse start, step 9 is marked Incomplete and
                                    // step 8 is never added.
                                    if (dmstartmsg != null)
                                    {
                                        // Maps the gap between the end of the D+ train and the
                                        // start of the D- train.
                                        objStep8.MapPacketDetails(dpstopmsg.dStopTime, dmstartmsg.dStartTime);
                                        // check the diff
                                        double dPulseDiffTime1 = Math.Abs(dpstopmsg.dStopTime - dmstartmsg.dStartTime);

                                        // The gap must be 95 to 97 ms inclusive. For example,
                                        // 0.096 s passes, while 0.100 s gives Incomplete rather
                                        // than Fail, with a description that names the tester.
                                        if ((dPulseDiffTime1 < 0.095) || (dPulseDiffTime1 > 0.097))
                                        {
                                            objStep8.UpdateTestDesc($"Tester failed to waitFor 100ms", -1, false);
                                            objStep8.UpdateTestResult(TestResult.Incomplete);
                                        }
                                        else
                                        {
                                            objStep8.UpdateTestResult(TestResult.Pass);
                                        }

                                        // Step 8 is added before the D- stop is checked, so it
                                        // stays in the result even when step 9 then ends
                                        // Incomplete.
                                        ObjTestCaseDetails.TestResultObject.AddTest(objStep8);
                                        //7.0 - applly the dm pulse
                                        if (dmstopmsg != null)
                                        {
                                            double dMstSMPTimestamp = dmstartmsg.dStartTime;
                                            double dMsSPTimestamp = dmstopmsg.dStopTime;
                                            double dMsStepStpDff = dmstopmsg.dStopTime - dmstartmsg.dStartTime;


                                            // filter and colect the Edge list of Dm
                                            bool blStepSMPsatus = false;
                                            double dSMPEdgeTimestamp;
                                            // Searches Cc1 from 100 ms before the D- start to the
                                            // D- stop with the same limits as step 6.
                                            // blStepSMPsatus is not consulted here either.
                                            objQC3Plus.objQC3Helper.GetEdgeList(objStep9, LSADC_Channel.Cc1, dMstSMPTimestamp - 0.1, dMsSPTimestamp, vSafe5VEdge, 0.0025, 0.0025, 16, out blStepSMPsatus, out dSMPEdgeTimestamp);
                                            ObjTestCaseDetails.TestResultObject.AddTest(objStep9);
                                            // The mapped window for step 9 extends 20 ms past the
                                            // D- stop.
                                            objStep9.MapPacketDetails(dmstartmsg.dStartTime, dmstopmsg.dStopTime + 0.02);

                                            // VBUS after the D- train is averaged over 0.01 s, a
                                            // shorter window than the 0.05 s used for step 7.
                                            double dCaptureVol9 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)SignalPath.VBUS, dmstopmsg.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, 0.01, true);
                                            // Step 10 expects VBUS within ±0.1 V of the step 5
                                            // baseline, bounds inclusive. For example, a baseline
                                            // of 5.05 V gives 4.95 to 5.15 V, so the D- train must
                                            // bring VBUS back near its level before the D+ train.
                                            double dExpMinValStep = dVbusValueStep5 - 0.1;
                                            double dExpMaxValStep = dVbusValueStep5 + 0.1;


                                            if (dCaptureVol9 >= dExpMinValStep && dCaptureVol9 <= dExpMaxValStep)
                                                objStep10.UpdateTestResult(TestResult.Pass);
                                            else
                                                objStep10.UpdateTestResult(TestResult.Fail);

                                            objStep10.UpdateTestDesc($"Measured Vbus Voltage value: {Math.Round(dCaptureVol9, 3)}V" + $" at time: {objQC3Plus.objQC3Helper.GetValueFormat(dmstopmsg.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse)} s." + $" Expected range({Math.Round(dExpMinValStep, 3)}~{Math.Round(dExpMaxValStep, 3)})V", -1, false);
                                            ObjTestCaseDetails.TestResultObject.AddTest(objStep10);
                                            objStep10.MapPacketDetails(dmstopmsg.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse);

                                            // Unlike the earlier lookups, these pass the D- stop's
                                            // ActualGlobalIndex as a fourth argument. Their
                                            // results drive steps 11 to 16.
                                            PDMessage dpSTstartmsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Chd_p, ChanelOpermsg.d_pulse_start, dmstopmsg.ActualGlobalIndex);
                                            PDMessage dpSTstopmsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Chd_p, ChanelOpermsg.d_pulse_stop, dmstopmsg.ActualGlobalIndex);
                                            //8.0 - 8.6.2.7.3, Step-By-Step To Present High Voltage If 5v Is Selected

                                            if (dpSTstartmsg != null)
                                            {

                                                // Measures the gap from the end of the D- train to
                                                // this D+ pulse start. A gap of 47 to 53 ms
                                                // inclusive passes, for example 0.050 s, and
                                                // anything else is Fail. Both outcomes map the same
                                                // interval.
                                                double dStepdiffTime = Math.Abs(dpSTstartmsg.dStartTime - dMsSPTimestamp);

                                                if ((dStepdiffTime >= 0.047) && (dStepdiffTime <= 0.053))
                                                {
                                                    objStep11.UpdateTestResult(TestResult.Pass);
                                                    objStep11.MapPacketDetails(dMsSPTimestamp, dpSTstartmsg.dStartTime);
                                                }
                                                else
                                                {
                                                    objStep11.UpdateTestResult(TestResult.Fail);
                                                    objStep11.MapPacketDetails(dMsSPTimestamp, dpSTstartmsg.dStartTime);
                                                }
                                                ObjTestCaseDetails.TestResultObject.AddTest(objStep11);

                                                // Step 12 passes whenever this D+ pulse start
                                                // message was found, and it maps that message's own
                                                // start and stop.
                                                objStep12.UpdateTestResult(TestResult.Pass);
                                                objStep12.MapPacketDetails(dpSTstartmsg.dStartTime, dpSTstartmsg.dStopTime);
                                                ObjTestCaseDetails.TestResultObject.AddTest(objStep12);

                                                //9.0 - step 13
                                                PDMessage dmSTStartmsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Chd_m, ChanelOpermsg.d_pulse_start, dpSTstartmsg.ActualGlobalIndex);
                                                // This D- start is looked up with the D+ pulse's
                                                // ActualGlobalIndex. If it is missing, step 14 is
                                                // Incomplete and steps 15 and 16 are skipped.
                                                if (dmSTStartmsg != null)
                                                {
                                                    // These variables are filled through the out
                                                    // parameters of the GetAverageValue overload used
                                                    // for steps 15 and 16. Only the values from the step
                                                    // 15 call are read back.
                                                    double dProp1 = 0.0;
                                                    double dProp2 = 0.0;
                                                    // check the diff
                                                    if (dpSTstopmsg != null)
                                                    {
                                                        double dPlselstatus = Math.Abs(dpSTstopmsg.dStopTime - dmSTStartmsg.dStartTime);
                                                        if (dPlselstatus >= 0.9 && dPlselstatus <= 0.117)
                                                        {
                                                            objStep13.UpdateTestResult(TestResult.Pass);
                                                            ObjTestCaseDetails.TestResultObject.AddTest(objStep13);
                                                        }
                                                    }

                                                    //Added this msg to check for the packet
                                                    objStep14.UpdateTestResult(TestResult.Pass);
                                                    // Step 14 passes whenever dmSTStartmsg exists, and
                                                    // it maps that message's own start and stop.
                                                    objStep14.MapPacketDetails(dmSTStartmsg.dStartTime, dmSTStartmsg.dStopTime);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep14);

                                                    //10.0 - Validte the vbus value in 5V
                                                    double dVbusFinalValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)SignalPath.VBUS, dmSTStartmsg.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, 0.2, out dProp1, out dProp2, true);

                                                    // Pass or fail is decided on VBUS averaged over 0.2
                                                    // s, starting timeOffsetForPulse after this D- pulse
                                                    // stops, with 4.75 to 5.50 V inclusive, so 5.1 V
                                                    // passes. Both branches map the instant 200 ms after
                                                    // the D- pulse start.
                                                    if (dVbusFinalValue >= 4.75 && dVbusFinalValue <= 5.50)
                                                    {
                                                        objStep15.UpdateTestResult(TestResult.Pass);
                                                        objStep15.MapPacketDetails(dmSTStartmsg.dStartTime + 0.200, dmSTStartmsg.dStartTime + 0.200);
                                                    }
                                                    else
                                                    {
                                                        objStep15.UpdateTestResult(TestResult.Fail);
                                                        objStep15.MapPacketDetails(dmSTStartmsg.dStartTime + 0.200, dmSTStartmsg.dStartTime + 0.200);
                                                    }

                                                    // find out the vbus value 
                                                    double dActualVbusValue = 0;

                                                    // The voltage shown in the description is dProp2
                                                    // when nonzero, otherwise dProp1, otherwise 0. For
                                                    // example, dProp2 = 0 and dProp1 = 5.02 reports 5.02
                                                    // V, while pass or fail above used dVbusFinalValue.
                                                    if (dProp2 != 0)
                                                        dActualVbusValue = dProp2;
                                                    else
                                                        if (dProp1 != 0)
                                                        dActualVbusValue = dProp1;

                                                    objStep15.UpdateTestDesc($"Measured Vbus voltage value: " + ModuleHelper.FormatVolt(Math.Round(dActualVbusValue, 4)) + $"," + $"Expected range [4.75V ~ 5.5V] at time {(objQC3Plus.objQC3Helper.GetValueFormat(dmSTStartmsg.dStopTime + 0.03))} s", -1, false);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep15);

                                                    //11.0 - validate the vbus voltage drop
                                                    double dVoltbefore = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)SignalPath.VBUS, dpSTstartmsg.dStartTime - 0.015, 0.001, out dProp1, out dProp2, true);
                                                    double dVoltAfter = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)SignalPath.VBUS, dpSTstartmsg.dStopTime + 0.015, 0.001, out dProp1, out dProp2, true);
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Advanced, $"vbusVolt1  {dVoltbefore} and vbusVolt2 {dVoltAfter}", DebLogIdentifier.Data);
                                                    // Compares 1 ms averages taken 15 ms before the D+
                                                    // pulse starts and 15 ms after it stops. These calls
                                                    // overwrite dProp1 and dProp2, but the new values
                                                    // are not read.
                                                    double dDifference = Math.Abs(dVoltbefore - dVoltAfter);

                                                    // The absolute change must be 150 to 200 mV
                                                    // inclusive, in either direction. For example, 5.00
                                                    // V before and 5.18 V after gives 0.18 V, which
                                                    // passes. The mapped window pads the pulse by 5 ms
                                                    // on each side.
                                                    if (dDifference >= 0.150 && dDifference <= 0.200)
                                                    {
                                                        objStep16.UpdateTestResult(TestResult.Pass);
                                                        objStep16.MapPacketDetails(dpSTstartmsg.dStartTime - 0.005, dpSTstartmsg.dStopTime + 0.005);
                                                    }
                                                    else
                                                    {
                                                        objStep16.UpdateTestResult(TestResult.Fail);
                                                        objStep16.MapPacketDetails(dpSTstartmsg.dStartTime - 0.005, dpSTstartmsg.dStopTime + 0.005);
                                                    }
                                                    objStep16.UpdateTestDesc($"Measured voltage difference before D+ and after D+ pulse is {ModuleHelper.FormatVolt(dDifference)}, time from {dpSTstartmsg.dStartTime} to {dpSTstartmsg.dStopTime}s", -1, false);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep16);

                                                }
                                                else
                                                {
                                                    // With no D- start after the later D+ pulse, step 14
                                                    // is Incomplete and steps 15 and 16 are not added.
                                                    objStep14.UpdateTestDesc($"Tester failed to apply 0.6V on D-", -1, false);
                                                    objStep14.UpdateTestResult(TestResult.Incomplete);
                                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep14);
                                                }

                                            }
                                            else
                                            {
                                                // With no D+ pulse start after the D- train, step 12
                                                // is Incomplete and steps 11 to 16 are otherwise
                                                // absent.
                                                objStep12.UpdateTestDesc($"Tester failed to apply 3.3V on D+", -1, false);
                                                objStep12.UpdateTestResult(TestResult.Incomplete);
                                                ObjTestCaseDetails.TestResultObject.AddTest(objStep12);
                                            }

                                        }

                                        else
                                        {
                                            // The D- stop is missing: step 9 is Incomplete, after
                                            // step 8 has already been recorded.
                                            objStep9.UpdateTestDesc($"Tester failed to perform the QC3 Authentication, Check the D+ transtion", -1, false);
                                            objStep9.UpdateTestResult(TestResult.Incomplete);
                                            ObjTestCaseDetails.TestResultObject.AddTest(objStep9);
                                        }

                                    }
                                    else
                                    {
                                        // The D- start is missing: step 9 is Incomplete, and step
                                        // 8 is never recorded.
                                        objStep9.UpdateTestDesc($"Tester failed to perform the QC3 Authentication, Check the D+ transtion", -1, false);
                                        objStep9.UpdateTestResult(TestResult.Incomplete);
                                        ObjTestCaseDetails.TestResultObject.AddTest(objStep9);
                                    }

                                }
                                else
                                {
                                    // Either D+ pulse message is missing: step 6 is Incomplete,
                                    // and steps 7 and later are skipped.
                                    objStep6.UpdateTestResult(TestResult.Incomplete);
                                    objStep6.UpdateTestDesc($"Tester failed to perform the QC3 Authentication, Check the D+ transtion", -1, false);
                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep6);
                                }

                            }
                            else
                            {
                                // The d_33v message on D- is missing, so step 4 is Incomplete and
                                // no VBUS baseline is taken.
                                objStep4.UpdateTestDesc($"Tester failed to apply 3.3V in D-", -1, false);
                                objStep4.UpdateTestResult(TestResult.Incomplete);
                                ObjTestCaseDetails.TestResultObject.AddTest(objStep4);
                            }

                        }
                        else
                        {
                            // The d_03v message on D+ is missing, so step 3 is Incomplete after
                            // steps 1 and 2 were recorded.
                            objStep3.UpdateTestDesc($"Tester failed to apply 0.6V in D+", -1, false);
                            objStep3.UpdateTestResult(TestResult.Incomplete);
                            ObjTestCaseDetails.TestResultObject.AddTest(objStep3);
                        }
                    }
                    else
                    {
                        // One or both float messages are missing, so step 1 is Incomplete and is
                        // the only step added.
                        objStep1.UpdateTestDesc($"Tester failed to float D+ and D-", -1, false);
                        objStep1.UpdateTestResult(TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.AddTest(objStep1);
                    }
                }
                else
                {
                    // The state is set on the whole result rather than on any step.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc($"Verify the signal capture and confirm the failure", -1, false);
                }

            }
            catch (Exception e)
            {
                // After a throw, the steps added so far remain, later ones are absent, and the
                // result object below is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Advanced, "Validate-->>" + e, DebLogIdentifier.Data);
            }
            return ObjTestCaseDetails.TestResultObject;
        }//end of function Validate

    }
}
