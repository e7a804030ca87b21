/*
 * Three QC legacy factory-mode test cases drive the device with D- pulses and judge how VBUS
 * responds, using a real-time capture of VBUS and three other channels. Each test runs in the same
 * order: QC 2.0 devices are Aborted at once; otherwise the FPGA sub-sample is set, Start_Service
 * begins the capture, a 600 ms wait comes before the test configuration, and WaitforQCMessages
 * collects the assertion messages. When the pulses validate and the DL_1/OP_3 message is found,
 * its start time anchors every measurement: VBUS averages before and after it, edge times on
 * CHANNEL_I3_A for the D- pulse width, and threshold crossings on VBUS. ValidateVBUSDrop then
 * checks the span from the first captured message to the last. Every path that starts a capture
 * ends by restoring sub-sample 100, saving a waveform image between the shared dStartCaptime_Sec
 * and dStopCaptime_Sec fields, and calling Stop_Service.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TestCaseHelper;


namespace USB_PDModule
{
    public partial class QC_Legacy_Factory
    {
        ///<summary>
        ///Legacy Switch Factory Mode.
        ///Polling of CC Terminations
        ///</summary>
        public bool QC_LG_TC_25_Tv_cont_change_and_Vbus_cont_step_at_Upper_Boundof_Dminus_Tglitch_cont_change(TestCaseDetails testObj)
        {
            bool ret = false;
            // channels to capture 
            List<LSADC_Channel> channelList = new List<LSADC_Channel>() { LSADC_Channel.VBUS_I0_A, LSADC_Channel.CHANNEL_I1_A, LSADC_Channel.CHANNEL_I2_A, LSADC_Channel.CHANNEL_I3_A };
            // QC 2.0 devices skip the capture entirely: no service is started, the result is set
            // to Aborted, and false is returned.
            if (ModuleHelper.QCDutType != QCDeviceType.QC_2_0)
            {
                try
                {
                    // The sub-sample must be set before Start_Service so this capture uses it. It
                    // is restored to 100 after the try block, which still runs when an exception
                    // was caught and logged.
                    objtesterComm.LSADC_FPGA_SUB_SAMPLE = 10;
                    // Start_Service receives the enum's declared name and the four channels above.
                    // The test configuration is sent only after the capture has started and the
                    // wait below has passed, so the pulses fall inside the recording.
                    objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_25_Tv_cont_change_and_Vbus_cont_step_at_Upper_Boundof_Dminus_Tglitch_cont_change.DeclaredName(), channelList);


                    objtesterComm.WaitFor(600);// min 600ms to stabilze dut VDM

                    //start test , for band-gap method

                    //set QC related PD test ID
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_25_Tv_cont_change_and_Vbus_cont_step_at_Upper_Boundof_Dminus_Tglitch_cont_change));
                    // wait for capture maximum of 2s
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.DL_1, ChanelOpermsg.OP_4, 1);//waiting for 150ms - 900ms
                    // The count check guards the [0] and [Count - 1] indexing in the
                    // ValidateVBUSDrop call further down. With no messages the result is
                    // Inconclusive and nothing is measured.
                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        // When ValidatePulses returns false, the detailed VBUS measurements are
                        // skipped, but ValidateVBUSDrop still runs on the captured messages.
                        if (ValidatePulses(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DL_1))
                        {
                            //verify second Burst message, DUT successfully entered Step Decrement mode
                            PDMessage pdMsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DL_1, ChanelOpermsg.OP_3);
                            // get time for vbus 3.3V transitions
                            //verify L_data not ramping to 0.3V - PD-56-R05-V15 , PD-56-S06-V10-P1
                            TestCaseHelper.PDTestResult vbusBeforePulseRes = new TestCaseHelper.PDTestResult(testObj.DisplayName + " vbus before D- Pulse", 0);
                            // A null message leads to Inconclusive on the parent result, and the
                            // before-pulse sub-result created above is then never added.
                            if (pdMsg != null)
                            {
                                // The waveform window is 15 ms either side of the message start; a
                                // start of 2.000 s gives 1.985 s to 2.015 s. These are fields,
                                // read again by Capture_WaveformImg after the try block, and they
                                // keep their earlier values when no message is found.
                                dStartCaptime_Sec = pdMsg.dStartTime - 0.015;
                                dStopCaptime_Sec = pdMsg.dStartTime + 0.015;
                                // Both window bounds are logged at Error level, with at most six
                                // decimal places.
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testObj.TestCaseEnum.DeclaredName() + "_StartTime: " + dStartCaptime_Sec.ToString("#0.######"));
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testObj.TestCaseEnum.DeclaredName() + "_StopTime: " + dStopCaptime_Sec.ToString("#0.######"));
                                // Two edge searches run on CHANNEL_I3_A. The first starts 0.3 s
                                // before the message with arguments 0.5 and 3.2 and flag false;
                                // the second starts at the time the first returned, with the flag
                                // true. The absolute gap between them is reported as the D- pulse
                                // width.
                                long clockTicks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.CHANNEL_I3_A, pdMsg.dStartTime - 0.3, 0.5, 3.2, false);
                                double rtrnTxt1 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTicks);
                                clockTicks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.CHANNEL_I3_A, rtrnTxt1, 0.5, 3.2, true);
                                double VbusDTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTicks);
                                // valMax1 and valAvg1 only receive the out values of
                                // GetAverageValue; every later call overwrites them, and the
                                // checks use the return values instead.
                                double valAvg1 = 0;
                                double valMax1 = 0;
                                // The baseline VBUS is the average over a 0.01 s span taken 0.5 s
                                // before the message, so it reflects the level before the pulse.
                                double valAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_I0_A, pdMsg.dStartTime - 0.5, 0.01, out valMax1, out valAvg1);
                                clockTicks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS_I0_A, pdMsg.dStartTime, 0.5, 11.8, false);
                                double VbusAfterDTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTicks);

                                // The baseline must lie between 10.62 V and 12.92 V. For example,
                                // 11.75 V passes and writes both the voltage and the pulse width
                                // into the description, while 10.50 V fails.
                                if (valAvg < 10.62 || valAvg > 12.92)//spec-18.8
                                {
                                    vbusBeforePulseRes.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                    vbusBeforePulseRes.UpdateTestDesc("Vbus was not maintained 11.8V.");
                                }
                                else
                                {
                                    vbusBeforePulseRes.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                    vbusBeforePulseRes.UpdateTestDesc("Measured VBUS Voltage is: " + ModuleHelper.FormatVolt(valAvg, AppFrameWork.Units.Base) + ".");
                                    vbusBeforePulseRes.UpdateTestDesc("D- Pulse width from 3.3V to 0.6V is :" + ModuleHelper.FormatTime(Math.Abs(VbusDTime - rtrnTxt1), AppFrameWork.Units.Base) + ".");

                                }
                                // The before-pulse sub-result is attached to the parent whether it
                                // passed or failed.
                                testObj.TestResultObject.AddTest(vbusBeforePulseRes);
                                //verify L_Data 0V - after D- pulse
                                TestCaseHelper.PDTestResult vbusAfterPulseRes = new TestCaseHelper.PDTestResult(testObj.DisplayName + " vbus after D- Pulse", 0);
                                // The after-pulse level is averaged 0.1 s after the message and
                                // compared against the baseline taken 0.5 s before it.
                                double valAvg2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_I0_A, pdMsg.dStartTime + 0.1, 0.01, out valMax1, out valAvg1);
                                //added check for incremental 11.6V
                                clockTicks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS_I0_A, VbusAfterDTime, 0.5, 11.6, false);
                                double VbusStartTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTicks);

                                // Two rules apply, chosen by the after-pulse level. Below 11.6 V,
                                // any drop of 0.10 V or more from the baseline passes. At 11.6 V
                                // or above, the drop must reach 0.15 V.
                                if (valAvg2 < 11.6)
                                {
                                    // Baseline 11.62 V and after-pulse 11.55 V differ by 0.07 V,
                                    // which is under 0.10 V, so the result is Failed.
                                    if (Math.Abs(valAvg - valAvg2) < 0.10)
                                    {
                                        vbusAfterPulseRes.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                        vbusAfterPulseRes.UpdateTestDesc("Vbus was not maintained 11.6V.");
                                    }
                                    else
                                    {
                                        vbusAfterPulseRes.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                        vbusAfterPulseRes.UpdateTestDesc("Measured VBUS Voltage is: " + ModuleHelper.FormatVolt(valAvg2, AppFrameWork.Units.Base) + ".");
                                    }
                                }
                                else
                                {
                                    // Baseline 11.80 V and after-pulse 11.64 V differ by 0.16 V
                                    // and pass; an after-pulse level of 11.70 V gives 0.10 V and
                                    // fails with the Step Decrement message.
                                    double sDiff = Math.Abs(valAvg - valAvg2);
                                    if (sDiff >= 0.15)//should be greater
                                    {
                                        vbusAfterPulseRes.UpdateTestResult(AppFrameWork.TestResult.Passed);

                                        vbusAfterPulseRes.UpdateTestDesc("Measured VBUS Voltage is: " + ModuleHelper.FormatVolt(valAvg2, AppFrameWork.Units.Base) + ".");
                                    }
                                    else
                                    {
                                        vbusAfterPulseRes.UpdateTestResult(AppFrameWork.TestResult.Failed);

                                        vbusAfterPulseRes.UpdateTestDesc("Measured VBUS Voltage is: " + ModuleHelper.FormatVolt(valAvg2, AppFrameWork.Units.Base) + ", DUT could not initiate Step Decrement, for more accurate results measure manually and confirm Failure.");
                                    }

                                }

                                // For the step time, the 11.75 V crossing is searched from 5 ms
                                // before the message and the 11.7 V crossing from 5 ms after it.
                                // The absolute gap between the two times is the first estimate of
                                // the step duration.
                                clockTicks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS_I0_A, pdMsg.dStartTime - 0.005, 0.5, 11.75, false);
                                double StepDec11_75VTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTicks);

                                clockTicks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS_I0_A, pdMsg.dStartTime + 0.005, 0.5, 11.7, false);
                                double StepDec11_7VTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTicks);

                                double stepDecTime1 = Math.Abs(StepDec11_7VTime - StepDec11_75VTime);

                                // Only an estimate above 30 ms triggers the finer scan below. An
                                // estimate of 30 ms or less passes directly and reports that
                                // estimate.
                                if (stepDecTime1 > 0.03)//30ms
                                {

                                    // i is declared outside the loop so that its final value
                                    // survives for the limit check. That value is the half-width,
                                    // in ms, at which the step was found.
                                    int i = 0;
                                    // Each pass compares 1 ms averages taken i ms before and i ms
                                    // after the message, and stops at the first difference above
                                    // 0.15 V. If that happens at i = 12, the step is 12 ms and
                                    // passes. If it never happens, the loop ends with i = 50 and
                                    // the test fails.
                                    for (i = 0; i < 50; i++)//50ms
                                    {
                                        double VbusValue1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_I0_A, pdMsg.dStartTime - (i / 1000.0), 0.001, out valMax1, out valAvg1);
                                        double VbusValue2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_I0_A, pdMsg.dStartTime + (i / 1000.0), 0.001, out valMax1, out valAvg1);
                                        double stpDecTime = Math.Abs(VbusValue1 - VbusValue2);
                                        // as per USB PD Simple Test Procedure 2.5.1, 
                                        // step decrement capture time will be ( dstartName  + 50ms) delay ,  noticed 20ms extra dealy
                                        //The captured time to evaluate Vbus step time, design team must subtract 50ms to result to get the actual step evaluated time.
                                        if (stpDecTime > 0.15)
                                        {
                                            break;
                                        }
                                    }
                                    // i above 30 fails; i equal to 30 still passes because the
                                    // limit is inclusive. Both branches report i/1000 seconds
                                    // against the same limit text.
                                    if (i > 30)// spec shows 30ms max
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc("Measured Tv_cont_change Step is : " + ModuleHelper.FormatTime(Math.Abs(i / 1000.0), AppFrameWork.Units.Base) + ", Limit[<=30ms].");
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                        testObj.TestResultObject.UpdateTestDesc("Measured Tv_cont_change Step is : " + ModuleHelper.FormatTime(Math.Abs(i / 1000.0), AppFrameWork.Units.Base) + ", Limit[<=30ms].");
                                    }
                                }
                                else
                                {
                                    // as per spec min time is 30ms                                    
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                    // Here the edge-search estimate itself is reported, not a scan
                                    // count.
                                    testObj.TestResultObject.UpdateTestDesc("Measured Tv_cont_change Step is : " + ModuleHelper.FormatTime(Math.Abs(stepDecTime1), AppFrameWork.Units.Base) + ", Limit[<=30ms].");
                                }
                                // This reports the measured voltage drop against the 0.150 V to
                                // 0.250 V window. It is text only; the pass or fail for the drop
                                // was already set on vbusAfterPulseRes.
                                testObj.TestResultObject.UpdateTestDesc("Measured Voltage Step decrement: " + ModuleHelper.FormatVolt(Math.Abs(valAvg2 - valAvg), AppFrameWork.Units.Base) + ", Limit[0.150 ~ 0.250V].");
                                // The after-pulse sub-result is attached last, after the step-time
                                // outcome and the drop text have been written to the parent
                                // result.
                                testObj.TestResultObject.AddTest(vbusAfterPulseRes);
                            }
                            else
                            {
                                // This Inconclusive result covers the case where the pulses
                                // validated but no OP_3 message on DL_1 could be found.
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Inconclusive);
                                testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");

                            }

                        }
                        // always validate pulse messages and VBUS drop to report failure of DUT if any non-conforming message is found
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);

                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Inconclusive);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }

                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed, so the sub-sample reset, the waveform
                    // capture and Stop_Service below still run.
                    ret = false;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : QC_LG_TC_25_Tv_cont_change_and_Vbus_cont_step_at_Upper_Boundof_Dminus_Tglitch_cont_change() -> ", ex);
                }
                // The sub-sample is restored to 100 before the image is saved over the window
                // fields, using the same four channels.
                objtesterComm.LSADC_FPGA_SUB_SAMPLE = 100;
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 10, 13, channelList);
                // stop capture
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);

            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices");
            }
            return ret;
        }


        /// <summary>
        /// Legacy Switch Factory Mode.
        /// </summary>
        public bool QC_LG_TC_26_Lower_Bound_of_Dminus_Tglitch_Cont_change(TestCaseDetails testObj)
        {
            bool ret = false;
            // channels to capture 
            List<LSADC_Channel> channelList = new List<LSADC_Channel>() { LSADC_Channel.VBUS_I0_A, LSADC_Channel.CHANNEL_I1_A, LSADC_Channel.CHANNEL_I2_A, LSADC_Channel.CHANNEL_I3_A };
            // This uses the same QC 2.0 exclusion as the upper-bound test; for QC 2.0 devices no
            // capture is started.
            if (ModuleHelper.QCDutType != QCDeviceType.QC_2_0)
            {
                try
                {
                    //start capture
                    objtesterComm.LSADC_FPGA_SUB_SAMPLE = 50;
                    // This test uses sub-sample 50, against 10 in the upper-bound test. It applies
                    // to this capture only and is reset to 100 after the try block.
                    objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_26_Lower_Bound_of_Dminus_Tglitch_Cont_change.DeclaredName(), channelList);
                    objtesterComm.WaitFor(600);// min 600ms to stabilze dut VDM
                    // start test
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_26_Lower_Bound_of_Dminus_Tglitch_Cont_change));
                    // wait for capture maximum of 2s
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.DL_1, ChanelOpermsg.OP_4, 1);
                    // The count check again guards the first-and-last message indexing in
                    // ValidateVBUSDrop.
                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        if (ValidatePulses(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DL_1))
                        {
                            PDMessage pdMsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DL_1, ChanelOpermsg.OP_3);
                            if (pdMsg != null)
                            {
                                // The window is narrowed to 10 ms either side of the message
                                // start; 2.000 s gives 1.990 s to 2.010 s.
                                dStartCaptime_Sec = pdMsg.dStartTime - 0.01;
                                dStopCaptime_Sec = pdMsg.dStartTime + 0.01;
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testObj.TestCaseEnum.DeclaredName() + "_StartTime: " + dStartCaptime_Sec.ToString("#0.######"));
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testObj.TestCaseEnum.DeclaredName() + "_StopTime: " + dStopCaptime_Sec.ToString("#0.######"));

                                //verify L_data not ramping to 0.3V - PD-56-R14-V10
                                long clockTicks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.CHANNEL_I3_A, pdMsg.dStartTime - 0.3, 2, 2, false);
                                double rtrnTxt1 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTicks);
                                // The second edge search starts where the first one returned,
                                // using arguments 2.75 and 2 instead of the first search's 2 and
                                // 2. The width is computed the same way as in the upper-bound
                                // test.
                                clockTicks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.CHANNEL_I3_A, rtrnTxt1, 2.75, 2, true);
                                double VbusDTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTicks);

                                double valMax1 = 0;
                                double valAvg1 = 0;
                                // The baseline is averaged over 0.01 s, taken 0.5 s before the
                                // message.
                                double valAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_I0_A, pdMsg.dStartTime - 0.5, 0.01, out valMax1, out valAvg1);

                                // Unlike the other two tests, results here go straight onto the
                                // parent result with no sub-results. A baseline outside 10.62 V to
                                // 12.92 V is marked Failed, but the constancy check below still
                                // runs and updates the result again.
                                if (valAvg < 10.62 || valAvg > 12.92)//maintained max 700mv - spec 18.8
                                {
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                    testObj.TestResultObject.UpdateTestDesc("Vbus was not maintained 11.6V.");
                                }

                                // The comparison level is averaged 15 ms after the message. The
                                // failure text treats VBUS as required to stay constant up to 30
                                // ms.
                                double valAvg2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_I0_A, pdMsg.dStartTime + 0.015, 0.01, out valMax1, out valAvg1);
                                // A difference above 0.03 V fails. For example, 11.80 V and 11.78
                                // V differ by 0.02 V and pass, while 11.80 V and 11.75 V differ by
                                // 0.05 V and fail.
                                if (Math.Abs(valAvg - valAvg2) > 0.03)//spec - 18.9 - 30mv
                                {
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                    testObj.TestResultObject.UpdateTestDesc("Vbus not remained constant voltage upto Tv_cont_change(30ms).");
                                }
                                else
                                {
                                    // On a pass, the description carries the D- pulse width
                                    // measured from the two CHANNEL_I3_A edges.
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                    testObj.TestResultObject.UpdateTestDesc("D- Pulse width from 3.3V to 0.6V is :" + ModuleHelper.FormatTime(Math.Abs(VbusDTime - rtrnTxt1), AppFrameWork.Units.Base) + ".");
                                }
                            }
                            else
                            {
                                // Inconclusive is used when the OP_3 message is missing even
                                // though the pulses validated.
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Inconclusive);
                                testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                            }

                        }
                        // always validate pulse messages and VBUS drop to report failure of DUT if any non-conforming message is found
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);


                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Inconclusive);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");

                    }
                }

                catch (Exception ex)
                {
                    // Logging and swallowing the exception lets the cleanup steps below run on
                    // every path.
                    ret = false;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : QC_LG_TC_26_Lower_Bound_of_Dminus_Tglitch_Cont_change() -> ", ex);
                }
                // Sub-sample 100 is restored before the waveform image is saved and the service is
                // stopped.
                objtesterComm.LSADC_FPGA_SUB_SAMPLE = 100;
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 10, 13, channelList);
                // stop capture
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);

            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices");
            }
            return ret;
        }

        /// <summary>
        /// Legacy Switch Factory Mode - Tv_cont_change
        /// </summary>
        public bool QC_LG_TC_27_Lower_bound_of_D_Minus_T_inactive(TestCaseDetails testObj)
        {
            bool ret = false;
           // channels to capture 
           List<LSADC_Channel> channelList = new List<LSADC_Channel>() { LSADC_Channel.VBUS_I0_A, LSADC_Channel.CHANNEL_I1_A, LSADC_Channel.CHANNEL_I2_A, LSADC_Channel.CHANNEL_I3_A };
            // QC 2.0 devices are excluded here too and never reach the capture.
            if (ModuleHelper.QCDutType != QCDeviceType.QC_2_0)
            {

                try
                {
                    //start capture 
                    //LSADC_FPGA_RESOLUTION 20KHz , halves delay //  10KHz,1time//5KHz,2times//2.5KHz, 4times//1.25KHz, 8times
                    objtesterComm.LSADC_FPGA_SUB_SAMPLE = 5;
                    // PHY_CONTINUE is set only in this test, and before Start_Service, so it is in
                    // effect for the whole capture.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.PHY_CONTINUE);
                    objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_27_Lower_bound_of_D_Minus_T_inactive.DeclaredName(), channelList);
                    // min 600ms to stabilze dut VDM
                    objtesterComm.WaitFor(600);

                    //start test 
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_27_Lower_bound_of_D_Minus_T_inactive));
                    // wait for capture maximum of 2s
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.DL_1, ChanelOpermsg.OP_4, 1);
                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        // A failed pulse validation skips the step-decrement checks, but
                        // ValidateVBUSDrop below still runs.
                        if (ValidatePulses(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DL_1))
                        {
                            //verify second Burst message, DUT successfully entered Step Decrement mode
                            PDMessage pdMsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DL_1, ChanelOpermsg.OP_3);

                            //verify Step decrement Time if DUT is the source.
                            TestCaseHelper.PDTestResult vbusBeforePulseRes = new TestCaseHelper.PDTestResult(testObj.DisplayName + " vbus before D- Pulse", 0);
                            // With no OP_3 message the parent is set to Inconclusive, and the
                            // before-pulse sub-result is never attached.
                            if (pdMsg != null)
                            {
                                // The window is 15 ms either side of the message start, stored in
                                // the shared fields that the waveform capture reads later.
                                dStartCaptime_Sec = pdMsg.dStartTime - 0.015;
                                dStopCaptime_Sec = pdMsg.dStartTime + 0.015;
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testObj.TestCaseEnum.DeclaredName() + "_StartTime: " + dStartCaptime_Sec.ToString("#0.######"));
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testObj.TestCaseEnum.DeclaredName() + "_StopTime: " + dStopCaptime_Sec.ToString("#0.######"));
                                // get time for vbus 3.3V transitions
                                //verify L_data not ramping to 0.3V - PD-56-R05-V15 , PD-56-S06-V10-P1
                                long clockTicks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.CHANNEL_I3_A, pdMsg.dStartTime - 0.3, 2, 1, false);
                                double rtrnTxt1 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTicks);
                                // The second edge search starts at the time the first one
                                // returned; the arguments are 2 and 1 for the first search, then 2
                                // and 2.
                                clockTicks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.CHANNEL_I3_A, rtrnTxt1, 2, 2, true);
                                double VbusDTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTicks);

                                // These are out receivers only; each GetAverageValue call
                                // overwrites them.
                                double valMax1 = 0;
                                double valAvg1 = 0;
                                //verify initial voltage 11.6V
                                double valAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_I0_A, pdMsg.dStartTime - 0.5, 0.01, out valMax1, out valAvg1);
                                // verify from initial 11.6V
                                if (valAvg < 11.6 - 11.6 * dtolerance || valAvg > 11.6 + 11.6 * dtolerance)//spec - 18.4,100mv
                                {
                                    // Failing here means the baseline taken 0.5 s before the
                                    // message fell outside 11.6 V ± 11.6 × dtolerance. With
                                    // dtolerance 0.05, that window is 11.02 V to 12.18 V.
                                    vbusBeforePulseRes.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                    vbusBeforePulseRes.UpdateTestDesc("Vbus was not maintained 11.6V.");
                                }
                                else
                                {
                                    // On a pass, the before-pulse sub-result records the D- pulse
                                    // width from the CHANNEL_I3_A edges.
                                    vbusBeforePulseRes.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                    vbusBeforePulseRes.UpdateTestDesc("D- Pulse width from 3.3V to 0.6V is :" + ModuleHelper.FormatTime(Math.Abs(VbusDTime - rtrnTxt1), AppFrameWork.Units.Base) + ".");
                                }
                                // The before-pulse sub-result is attached regardless of its
                                // outcome.
                                testObj.TestResultObject.AddTest(vbusBeforePulseRes);
                                //verify L_Data 0V - after D- pulse
                                TestCaseHelper.PDTestResult vbusAfterPulseRes = new TestCaseHelper.PDTestResult(testObj.DisplayName + " vbus after D- Pulse", 0);
                                //wait for 200ms to measure step decrement voltage
                                double valAvg2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_I0_A, pdMsg.dStartTime + 0.2, 0.01, out valMax1, out valAvg1);
                                //check voltage is 11.2V
                                if (valAvg2 < 11.2 - 11.2 * dtolerance || valAvg2 > 11.2 + 11.2 * dtolerance)//spec - 18.7,100mv
                                {
                                    // The level averaged 200 ms after the message must fall within
                                    // 11.2 V ± 11.2 × dtolerance. With dtolerance 0.05, that
                                    // window is 10.64 V to 11.76 V.
                                    vbusAfterPulseRes.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                    vbusAfterPulseRes.UpdateTestDesc("Vbus was not maintained 11.2V.");
                                }
                                else
                                    vbusAfterPulseRes.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                // validate decremnet voltage
                                double vDecTest = Math.Abs(valAvg2 - valAvg);
                                // The drop must be at least 0.3 V, whatever the 11.2 V window
                                // check above decided. A failure here overrides a Passed result on
                                // vbusAfterPulseRes.
                                if (vDecTest < 0.3)//spec-18.7 - 300mv
                                {
                                    // For example, 11.60 V down to 11.40 V is a 0.20 V drop and
                                    // fails here even though 11.40 V sits inside the 11.2 V
                                    // window.
                                    vbusAfterPulseRes.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                    vbusAfterPulseRes.UpdateTestDesc("DUT failed to set Vbus Step decrement.");
                                }
                                // The after-pulse sub-result is attached only after both the
                                // window check and the minimum-drop check have run.
                                testObj.TestResultObject.AddTest(vbusAfterPulseRes);

                                // The drop text is written to the parent result whenever the
                                // message was found, whether the test passed or not.
                                testObj.TestResultObject.UpdateTestDesc("VBUS step decrement voltage is: " + ModuleHelper.FormatVolt(vDecTest, AppFrameWork.Units.Base));

                            }
                            else
                            {
                                // Inconclusive here means the pulses validated but the OP_3
                                // message on DL_1 was not found.
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Inconclusive);
                                testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                            }

                        }
                        // always validate pulse messages and VBUS drop to report failure of DUT if any non-conforming message is found
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);


                    }
                    else
                    {
                        // Without any assertion messages there is nothing to anchor the
                        // measurements on, so the result is Inconclusive.
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Inconclusive);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");

                    }
                }

                catch (Exception ex)
                {
                    // The exception is logged and swallowed, so the reset, image capture and
                    // Stop_Service still follow.
                    ret = false;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : QC_LG_TC_27_Lower_bound_of_D_plus_T_inactive() -> ", ex);
                }
                // The sub-sample is returned to 100, undoing the value of 5 set for this capture.
                objtesterComm.LSADC_FPGA_SUB_SAMPLE = 100;
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 10, 13, channelList);
                // stop capture
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);

            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices");
            }
            return ret;
        }
    }
}
