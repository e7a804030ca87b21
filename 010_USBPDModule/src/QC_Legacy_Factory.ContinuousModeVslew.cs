/*
 * Runs QC legacy charger compliance checks against a device under test: one for a 9 V to 20 V
 * transition (36a), two for single-step VBUS rises and falls with slew-rate limits (37, 38), and
 * one for the minimum VBUS of the continuous range (39). It also has two dispatchers that walk the
 * selected test cases and call the matching test methods. Each test method follows the same order:
 * start the stream service on a fixed ADC channel list, send the tester its QC test ID, wait for
 * D+/D- assertion messages, average VBUS at times measured from those messages, record results on
 * the test's TestResultObject, then capture a waveform image and stop the service. The capture
 * window lives in the shared fields dStartCaptime_Sec and dStopCaptime_Sec, which each test sets
 * once it finds its reference message. The bool each method returns is false on every path shown;
 * outcomes are read from TestResultObject.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class QC_Legacy_Factory
    {
        /// <summary>
        /// Checks VBUS 65 ms and 205 ms after the D+ ApplyVbus request. The first reading must be
        /// at least 9.45 V and the second must lie within Vbus20V_Min..Vbus20V_Max. The test runs
        /// only for devices that support 20 V and whose QCDutType is not eNoneQC; other devices are
        /// marked NotApplicable without starting the stream.
        /// </summary>
        public bool QC_LG_TC_36a_Transition_from_9_V_to_20_V(TestCaseDetails testObj)
        {
            bool iResult = false;
            // Set only after Start_Service returns, so the waveform capture and Stop_Service at
            // the end run only when a stream was actually started, even after an exception.
            bool blPCMOpen = false;
            // The same list goes to Start_Service and Capture_WaveformImg, so the image shows the
            // channels that were streamed.
            List<LSADC_Channel> _channelsoflist = new List<LSADC_Channel>()
            {
                LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL,
                LSADC_Channel.CHANNEL_DATA_PLUS,
                LSADC_Channel.CHANNEL_DATA_MINUS,
                LSADC_Channel.CHANNEL_VBUS_CDP_SUPPLIED
            };

            try
            {
                if (ModuleHelper.IsUUTsupports20V)
                {
                    if (ModuleHelper.QCDutType != QCLegacy_DUT_Type.eNoneQC)
                    {
                        // The stream must be running before the tester is configured, or the
                        // assertion messages produced by the configuration would not be collected.
                        objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_36a_Transition_from_9_V_to_20_V.DeclaredName(), _channelsoflist);
                        blPCMOpen = true;

                        objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_36a_Transition_from_9_V_to_20_V));

                        // Blocks until the expected D- ApplyVbus message arrives or
                        // m_DatalineDelay passes; the collected messages are read from
                        // GetAssertionMsgs afterwards.
                        WaitforQCMessages(m_DatalineDelay, Datachannelmsg.D_minus, ChanelOpermsg.ApplyVbus, 1);

                        // This count check also guards ValidateVBUSDrop below, which indexes the
                        // first element and the element at Count - 1.
                        if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                        {
                            // Looks up the D+ ApplyVbus message, passing 0 as the last argument; a
                            // null result is reported as Inconclusive.
                            PDMessage objMsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_plus, ChanelOpermsg.ApplyVbus, 0);
                            if (objMsg != null)
                            {
                                // Provisional capture start 100 ms before the request. It stays in
                                // effect for the final waveform capture if the data-line check
                                // below fails.
                                dStartCaptime_Sec = objMsg.dStartTime - 0.1;
                                dStopCaptime_Sec += 1;

                                if (ValidateDatalines(testObj.TestResultObject, objMsg, ChanelOpermsg.ApplyVbus, Datachannelmsg.D_plus))
                                {
                                    // Once the data lines are valid, the capture runs from 50 ms
                                    // before the VBUS request to 450 ms after it. For a message at
                                    // 2.000 s the window is 1.950 to 2.450 s.
                                    dStartCaptime_Sec = objMsg.dStartTime - 0.05;
                                    dStopCaptime_Sec = dStartCaptime_Sec + 0.5;

                                    if (ValidateDatalines(testObj.TestResultObject, objMsg, ChanelOpermsg.ApplyVbus, Datachannelmsg.D_plus))
                                    {
                                        double dvoltage60ms;
                                        double dvolage200ms;

                                        // ab and cd only take the extra out values from
                                        // GetAverageValue and are never read.
                                        double ab = 0;
                                        double cd = 0;

                                        // Sample points sit 5 ms past the 60 ms and 200 ms marks.
                                        // For a request at 2.000 s they are 2.065 s and 2.205 s,
                                        // averaged over spans of 0.010 s and 0.05 s.
                                        double stime60ms = objMsg.dStartTime + 0.060 + 0.005;
                                        double stime200ms = objMsg.dStartTime + 0.200 + 0.005;

                                        dvoltage60ms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL, stime60ms, 0.010, out ab, out cd);
                                        dvolage200ms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL, stime200ms, 0.05, out ab, out cd);

                                        // A fixed lower bound with no upper bound; a reading of
                                        // 9.40 V fails and 9.60 V passes.
                                        if (dvoltage60ms >= 9.45)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                            testObj.TestResultObject.UpdateTestDesc("VBUS voltage after Tglitch_mode_change[60ms] is " +
                                                ModuleHelper.FormatVolt(dvoltage60ms, Units.V) + ", Timestamp : " + ModuleHelper.FormatTime(stime60ms, Units.ms));
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("VBUS voltage after Tglitch_mode_change[60ms] is not within limit, Measured voltage " +
                                                ModuleHelper.FormatVolt(dvoltage60ms, Units.V) + ", Timestamp : " + ModuleHelper.FormatTime(stime60ms, Units.ms));
                                        }

                                        // Checked independently of the 60 ms result, and
                                        // UpdateTestResult is called again in order. Both reports
                                        // follow each other on the same result object.
                                        if (dvolage200ms >= Vbus20V_Min && dvolage200ms <= Vbus20V_Max)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                            testObj.TestResultObject.UpdateTestDesc("VBUS voltage after Tv_new_request[200ms] is " +
                                                ModuleHelper.FormatVolt(dvolage200ms, Units.V) + ", Timestamp : " + ModuleHelper.FormatTime(stime200ms, Units.ms));
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("VBUS voltage after Tv_new_request[200ms] is not within limit, Measured value is " + ModuleHelper.FormatVolt(dvolage200ms, Units.V));
                                        }
                                    }
                                    else
                                    {
                                        // Reached when the repeated data-line validation fails
                                        // after the window has been narrowed.
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                                    }

                                    // Checks VBUS drop across the whole span from the first to the
                                    // last collected assertion message. It runs whenever the first
                                    // data-line validation passed, whatever the voltage results
                                    // were.
                                    ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime,
                                        objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                                }

                            }
                            else
                            {
                                // No D+ ApplyVbus message was found among the collected messages.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                                testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                            }
                        }
                    }
                    else
                    {
                        // QCDutType eNoneQC takes this branch and the stream is never started.
                        testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                        testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices");
                    }
                }
                else
                {
                    // Devices without 20 V support end here and the stream is never started.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testObj.TestResultObject.UpdateTestDesc("Test case is only applicable for 20V supported DUT's.");
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and execution continues to the cleanup below, so a
                // started stream is still captured and stopped.
                iResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : TC_36a_Transition_from_9_V_to_20_V() -> ", ex);
            }

            if (blPCMOpen)
            {
                // Uses whatever window the shared capture fields hold at this point, including a
                // window left by earlier code if the reference message was never found.
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 3, 20, _channelsoflist);
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);
            }
            return iResult;
        }

        /// <summary>
        /// Runs the continuous-mode tests (37, 38, 39) for each selected entry of
        /// ModuleHelper.TestCaseList, in list order. Selected entries with other TestCaseEnum
        /// values are passed over.
        /// </summary>
        public bool ExecuteQCLegacy_PD_Continuous_mode()
        {
            bool iResult = false;
            try

            {
                if (ModuleHelper.TestCaseList.Count > 0)
                {
                    for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                    {
                        TestCaseDetails objTestCase = ModuleHelper.TestCaseList[i];
                        // Checked before each entry, so a stop request returns false at once and
                        // leaves all later entries unrun.
                        if (
                        FWAppObj.FWHost.StopRunSequence)
                        {
                            return false;
                        }
                        if (objTestCase.IsSelected)
                        {
                            // Compares enum values by range, so it depends on declaration order
                            // and covers 37, 38 and any value declared between them. Matching
                            // cases get NotApplicable without touching the tester.
                            if (ModuleHelper.QCDutType == QCLegacy_DUT_Type.eNoneQC && objTestCase.TestCaseEnum >= ComplianceTestEnum.QC_LG_TC_37_Incrementing_Vslew_max && objTestCase.TestCaseEnum <= ComplianceTestEnum.QC_LG_TC_38_Decremeting_Vslew_max)
                            {
                                objTestCase.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                                objTestCase.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices");
                            }
                            else
                            {
                                // Each dispatched test is bracketed by start and end DebugLogging
                                // calls, and PD is disabled on the tester first so that only the
                                // QC legacy signalling drives VBUS.
                                if (objTestCase.TestCaseEnum == ComplianceTestEnum.QC_LG_TC_37_Incrementing_Vslew_max)
                                {
                                    objtesterComm.DebugLogging(objTestCase.DisplayName, true, DateTime.Now.ToLongTimeString(), objTestCase);
                                    SetTester_Disable_PD();
                                    QC_LG_TC_37_Incrementing_Vslew_max(objTestCase);
                                    objtesterComm.DebugLogging(objTestCase.DisplayName, false, DateTime.Now.ToLongTimeString(), objTestCase);
                                }
                                if (objTestCase.TestCaseEnum == ComplianceTestEnum.QC_LG_TC_38_Decremeting_Vslew_max)
                                {
                                    objtesterComm.DebugLogging(objTestCase.DisplayName, true, DateTime.Now.ToLongTimeString(), objTestCase);
                                    SetTester_Disable_PD();
                                    QC_LG_TC_38_Decremeting_Vslew_max(objTestCase);
                                    objtesterComm.DebugLogging(objTestCase.DisplayName, false, DateTime.Now.ToLongTimeString(), objTestCase);

                                }
                                // TC 39 lies outside the range checked above, so it is also
                                // dispatched for eNoneQC devices and marks itself NotApplicable.
                                if (objTestCase.TestCaseEnum == ComplianceTestEnum.QC_LG_TC_39_Minimum_Vbus_cont_range)
                                {
                                    objtesterComm.DebugLogging(objTestCase.DisplayName, true, DateTime.Now.ToLongTimeString(), objTestCase);
                                    SetTester_Disable_PD();
                                    QC_LG_TC_39_Minimum_Vbus_cont_range(objTestCase);
                                    objtesterComm.DebugLogging(objTestCase.DisplayName, false, DateTime.Now.ToLongTimeString(), objTestCase);

                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                iResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : ExecuteQCLegacy_PD_Continuous_mode() -> ", ex);
            }
            return iResult;
        }

        /// <summary>
        /// Checks one VBUS increment step triggered by the D- Dm_Changeof_02 message. The rise,
        /// measured from an average taken before the step to one taken 50 ms after it, must lie
        /// between 0.15 V and 0.25 V, and the maximum slew rate is reported against a 30 mV/μs
        /// limit.
        /// </summary>
        public bool QC_LG_TC_37_Incrementing_Vslew_max(TestCaseDetails testObj)
        {
            bool iResult = false;

            List<LSADC_Channel> _channelsoflist = new List<LSADC_Channel>()
            {
                LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL,
                LSADC_Channel.CHANNEL_DATA_PLUS,
                LSADC_Channel.CHANNEL_DATA_MINUS,
                LSADC_Channel.CHANNEL_VBUS_CDP_SUPPLIED
            };

            try
            {
                // The QD configuration for the VBUS channel is added before Start_Service so that
                // it is in place when streaming starts.
                objtesterComm.m_StrmSrv.AddQDConfiguation(new Qd_Channels_Config(LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL, 0.01));

                // Unlike TC 36a, no flag tracks this call, so the waveform capture and
                // Stop_Service at the end always run.
                objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_37_Incrementing_Vslew_max.DeclaredName(), _channelsoflist);

                // Shows the power-bank pop-up only when iqcDut_Type is 1; it runs before the
                // tester starts the QC sequence.
                if (iqcDut_Type == 1)
                    ShowPopUpIfPowerBank();

                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_37_Incrementing_Vslew_max));

                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.D_minus, ChanelOpermsg.Dp_Changeof_02, 1);

                // A fixed extra wait after the message wait, so the stream keeps collecting
                // messages and samples for the rest of the sequence.
                objtesterComm.WaitFor(10000);

                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {

                    // Both data lines are checked with validateFloat at index 0 before the step
                    // message is located; if either check fails, no voltage check is done.
                    if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_plus, 0))
                    {

                        if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_minus, 0))
                        {

                            // The D- Dm_change0v message must exist. If it is null, the test is
                            // Inconclusive with the D+ 0.6 V message.
                            PDMessage objMsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_minus, ChanelOpermsg.Dm_change0v);
                            if (objMsg != null)
                            {

                                if (ValidateDatalines(testObj.TestResultObject, objMsg, ChanelOpermsg.Dm_change0v, Datachannelmsg.D_minus))
                                {
                                    // The D- Dm_Changeof_02 message marks the increment step, and
                                    // all voltage timing below is measured from its dStartTime.
                                    PDMessage stepIncMsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_minus, ChanelOpermsg.Dm_Changeof_02);
                                    if (stepIncMsg != null)
                                    {
                                        // The capture window is ±100 ms around the step; a step at
                                        // 3.000 s gives 2.900 s to 3.100 s.
                                        dStartCaptime_Sec = stepIncMsg.dStartTime - 0.1;
                                        dStopCaptime_Sec = stepIncMsg.dStartTime + 0.1;

                                        if (ValidateDatalines(testObj.TestResultObject, stepIncMsg, ChanelOpermsg.ApplyVbus, Datachannelmsg.D_plus))
                                        {
                                            if (ValidatePulses(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_minus))
                                            {
                                                // These only receive the extra out values of
                                                // GetAverageValue and are not read afterwards.
                                                double dCluster1A = 0;
                                                double dClustr1B = 0;

                                                // The before reading starts 10 ms ahead of the step,
                                                // and the after reading starts 50 ms past it, each
                                                // with a 0.010 s span.
                                                double dCluster1_Start_Scrn1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL, stepIncMsg.dStartTime - 0.010, 0.010, out dCluster1A, out dClustr1B);
                                                double dCluster1_Start_Scrn2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL, stepIncMsg.dStartTime + 0.050, 0.010, out dCluster1A, out dClustr1B);

                                                double dAveragevbus = 0;
                                                double DmaxSlewRate = 0;
                                                double sldewIndex = 0;

                                                // Only DmaxSlewRate, returned through ref, is used
                                                // later. The returned value and sldewIndex are not
                                                // read, and dAveragevbus is passed by value.
                                                double dChange_In_Time = ModuleHelper.Get_Avg_SlewRate(LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL, stepIncMsg.dStartTime, 0.20, dAveragevbus, ref sldewIndex, ref DmaxSlewRate);

                                                // Positive for a rise. With averages of 5.02 V
                                                // before and 5.21 V after, the step is 0.19 V.
                                                double vstepincrement = dCluster1_Start_Scrn2 - dCluster1_Start_Scrn1;

                                                // Both averages and their difference are written at
                                                // Error level, so the raw readings behind any
                                                // verdict can be found in the log.
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"VBUScrntMin1 {dCluster1_Start_Scrn2} - VBUScrntMin {dCluster1_Start_Scrn1} = v_stepincrement :{vstepincrement} ");

                                                // The acceptance window is 0.15 V to 0.25 V
                                                // inclusive; the 0.19 V example enters and 0.30 V
                                                // goes to the Fail branch below.
                                                if (vstepincrement >= 0.15 && vstepincrement <= 0.25)
                                                {
                                                    // An after-step voltage outside 5 V to 5.5 V takes
                                                    // the stricter path, where both the slew rate and a
                                                    // 0.2 V minimum rise are enforced.
                                                    if (dCluster1_Start_Scrn2 < 5 || dCluster1_Start_Scrn2 > 5.5)
                                                    {
                                                        // A slew-rate failure does not end the checks; the
                                                        // block that follows always writes another result
                                                        // and description.
                                                        if (DmaxSlewRate > 30)
                                                        {
                                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                            testObj.TestResultObject.UpdateTestDesc("Vbus max measured slew rate is :" + DmaxSlewRate.ToString("##.##") + "mv/μs expected to be < 30 mv/μs");
                                                        }
                                                        // Here the step is already at least 0.15 V, so this
                                                        // fails steps from 0.15 V up to just under 0.2 V.
                                                        // With the after voltage at 5.6 V, a 0.19 V step
                                                        // fails and a 0.21 V step passes.
                                                        if (Math.Abs(vstepincrement) < 0.2)
                                                        {
                                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                            testObj.TestResultObject.UpdateTestDesc("Vbus was not increased to 5.2V. Measured voltage difference is " + ModuleHelper.FormatVolt(vstepincrement, Units.V) +
                                                                   $". Voltage measured Before D+ pulse at : {stepIncMsg.dStartTime - 0.01}s and after pulse : {stepIncMsg.dStartTime + 0.01}s");


                                                        }
                                                        else
                                                        {
                                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                                            testObj.TestResultObject.UpdateTestDesc("Vbus increased to 5.2V with a slew rate of " + DmaxSlewRate.ToString("#0.##") + "mv/μs Limit[ < 30 mv/μs]");
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // Fallback used when the slew helper reports nothing
                                                        // positive: the voltage difference times 1000,
                                                        // divided by 50000. A 0.2 V step gives 0.004.
                                                        if (DmaxSlewRate <= 0)
                                                        {
                                                            DmaxSlewRate = Math.Abs(dCluster1_Start_Scrn1 - dCluster1_Start_Scrn2) * 1000 / 50000;
                                                        }

                                                        // With the after voltage between 5 V and 5.5 V, the
                                                        // test passes whatever slew rate was measured.
                                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                                        testObj.TestResultObject.UpdateTestDesc("Vbus increased to 5.2V with a slew rate of " + DmaxSlewRate.ToString("#0.######") + "mv/μs Limit [ < 30 mv/μs]");

                                                    }
                                                }
                                                else
                                                {
                                                    // The description reports the magnitude of the step,
                                                    // so a drop appears as a positive voltage.
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                    testObj.TestResultObject.UpdateTestDesc("Measured voltage difference is " + ModuleHelper.FormatVolt(Math.Abs(vstepincrement), Units.V) + "." +
                                                        $" Voltage measured at Before D+ pulse timing : {stepIncMsg.dStartTime - 0.01}s "
                                                        + $"and after pulse : {stepIncMsg.dStartTime + 0.050}s, Expected limit [150 ~ 250]mV");
                                                }

                                            }

                                        }
                                    }
                                    else
                                    {
                                        // No Dm_Changeof_02 message on D- was collected, so there
                                        // is no step to measure.
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                                    }

                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                                testObj.TestResultObject.UpdateTestDesc("Tester could not set D+ to 0.6v, verify capture and re-run if required.");
                            }

                        }
                    }
                    // Runs whenever any assertion messages exist, even if an earlier validation
                    // stopped the voltage checks; the Count check above keeps both indexes valid.
                    ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime,
                                        objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                }
            }
            catch (Exception ex)
            {
                iResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : QC_LG_TC_37_Incrementing_Vslew_max() -> ", ex);
            }

            // Runs after success, failure or an exception, with the window from the shared fields;
            // those keep earlier values if the step message was never found.
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 3, 6, _channelsoflist);

            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, objQcStopService);

            return iResult;
        }

        /// <summary>
        /// Checks one VBUS decrement step marked by the D+ Dm_Changeof_02 message. VBUS is averaged
        /// 10 ms before and 10 ms after the message, and the maximum slew rate is reported against
        /// a 30 mV/μs limit.
        /// </summary>
        public bool QC_LG_TC_38_Decremeting_Vslew_max(TestCaseDetails testObj)
        {
            bool iResult = false;

            List<LSADC_Channel> _channelsoflist = new List<LSADC_Channel>()
            {
                LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL,
                LSADC_Channel.CHANNEL_DATA_PLUS,
                LSADC_Channel.CHANNEL_DATA_MINUS,
                LSADC_Channel.CHANNEL_VBUS_CDP_SUPPLIED
            };

            try
            {
                objtesterComm.m_StrmSrv.AddQDConfiguation(new Qd_Channels_Config(LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL, 0.01));

                objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_38_Decremeting_Vslew_max.DeclaredName(), _channelsoflist);

                // The rated current is configured on the tester before the QC test configuration;
                // TC 39 makes the same call in the same order.
                objTester.ConfigRatedCurrent(3, 5);

                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_38_Decremeting_Vslew_max));

                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.D_plus, ChanelOpermsg.Dp_Changeof_02, 1);

                // This fixed wait is longer than in TC 37 and 39, giving the decrement sequence
                // more time to finish before messages are read.
                objtesterComm.WaitFor(15000);

                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    // Pulses on D+ must validate before the step message is looked up; otherwise
                    // only the VBUS drop check below runs.
                    if (ValidatePulses(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_plus))
                    {
                        PDMessage objMsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_plus, ChanelOpermsg.Dm_Changeof_02);
                        if (objMsg != null)
                        {

                            // The capture window is ±100 ms around the step message.
                            dStartCaptime_Sec = objMsg.dStartTime - 0.1;
                            dStopCaptime_Sec = objMsg.dStartTime + 0.1;

                            double Scrn_Max_Vbusvg1 = 0;
                            double Scrn_Max_Vbusvg2 = 0;

                            // The first average starts 10 ms before the step and the second 10 ms
                            // after it, each with a 0.01 s span; the max values returned through
                            // out are not used.
                            double dVbusScrnAv1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL, objMsg.dStartTime - 0.01, 0.01, out Scrn_Max_Vbusvg1, out Scrn_Max_Vbusvg2);
                            double dVbusScrnAv2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL, objMsg.dStartTime + 0.01, 0.01, out Scrn_Max_Vbusvg1, out Scrn_Max_Vbusvg2);

                            double dAveragevbus = 0;
                            double DmaxSlewRate = 0;
                            double sldewIndex = 0;

                            // The returned value is discarded. The slew rate is taken over a 0.050
                            // s span and read back through the ref DmaxSlewRate.
                            ModuleHelper.Get_Avg_SlewRate(LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL, objMsg.dStartTime, 0.050, dAveragevbus, ref sldewIndex, ref DmaxSlewRate);

                            // An after-step voltage outside 4.8 V to 5.2 V takes the strict path,
                            // where both slew rate and size of drop are checked.
                            if (dVbusScrnAv2 < 4.8 || dVbusScrnAv2 > 5.2)
                            {
                                // The fallback divides by 100000, not by 50000 as in TC 37, and
                                // rounds to 10 decimals. A 0.2 V drop gives 0.002.
                                if (DmaxSlewRate <= 0)
                                {
                                    DmaxSlewRate = Math.Abs(dVbusScrnAv1 - dVbusScrnAv2) * 1000 / 100000;
                                    DmaxSlewRate = Math.Round(DmaxSlewRate, 10);
                                }


                                // A slew failure is written first, and the drop check below writes
                                // another result after it.
                                if (DmaxSlewRate > 30)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("Vbus max measured slew rate is " + DmaxSlewRate.ToString() +
                                                                            "mv/μs expected to be < 30 mv/μs");
                                }

                                // A drop under 100 mV between the two averages, or any rise,
                                // counts as no decrease, whatever the slew rate.
                                if ((dVbusScrnAv1 - dVbusScrnAv2) < 0.1)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("Vbus was not decreased to 5V.");
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                    testObj.TestResultObject.UpdateTestDesc("Vbus decreased to 5V with a slew rate of " + DmaxSlewRate.ToString() + "mv/μs, "
                                                                            + "Limit [ < 30 mv/μs]");
                                }
                            }
                            else
                            {
                                // Inside 4.8 V to 5.2 V the test passes; no slew-rate limit is
                                // checked on this path.
                                if (DmaxSlewRate <= 0)
                                {
                                    DmaxSlewRate = Math.Abs(dVbusScrnAv1 - dVbusScrnAv2) * 1000 / 100000;
                                    DmaxSlewRate = Math.Round(DmaxSlewRate, 10);
                                }

                                testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                testObj.TestResultObject.UpdateTestDesc("Vbus decreased to 5V with a slew rate of " + DmaxSlewRate.ToString() + "mv/μs, "
                                                                            + "Limit [ < 30 mv/μs]");
                            }
                        }
                        else
                        {
                            // The D+ Dm_Changeof_02 message was not among the collected messages.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                        }

                    }
                    // Runs whenever messages were collected, including when pulse validation
                    // failed.
                    ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime,
                                        objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                }
            }
            catch (Exception ex)
            {
                iResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : QC_LG_TC_38_Decremeting_Vslew_max() -> ", ex);
            }

            // Always runs after the try block, with the window left in the shared capture fields.
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 0, 6, _channelsoflist);

            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);

            return iResult;
        }

        /// <summary>
        /// Checks that VBUS does not collapse after the last D+ Dp_Changeof_02 pulse, then measures
        /// VBUS after the last D+ Dm_Changeof_02 message. The limits depend on QCDeviceType.
        /// </summary>
        public bool QC_LG_TC_39_Minimum_Vbus_cont_range(TestCaseDetails testObj)
        {
            var iResult = false;

            List<LSADC_Channel> _channelsoflist = new List<LSADC_Channel>()
            {
                LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL,
                LSADC_Channel.CHANNEL_DATA_PLUS,
                LSADC_Channel.CHANNEL_DATA_MINUS,
                LSADC_Channel.CHANNEL_VBUS_CDP_SUPPLIED
            };

            // eNoneQC devices are marked NotApplicable before the stream starts, so neither a
            // waveform capture nor Stop_Service happens for them.
            if (ModuleHelper.QCDutType == QCLegacy_DUT_Type.eNoneQC)
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices");
            }
            else
            {

                try
                {
                    objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_39_Minimum_Vbus_cont_range.DeclaredName(), _channelsoflist);

                    objTester.ConfigRatedCurrent(3, 5);

                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_39_Minimum_Vbus_cont_range));

                    // Waits for three D+ Dp_Changeof_02 messages here, where TC 37 and TC 38 wait
                    // for one.
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.D_plus, ChanelOpermsg.Dp_Changeof_02, 3);
                    objtesterComm.WaitFor(10000);
                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        // Pulse validation gates the whole measurement; if it fails, only the VBUS
                        // drop check runs.
                        if (ValidatePulses(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_plus))
                        {

                            // FindLast picks the most recent matching message, so the reading
                            // follows the last pulse of the series.
                            var objMsg = objtesterComm.m_StrmSrv.GetAssertionMsgs.FindLast(x => x.QCField.D_plusor_minus == Datachannelmsg.D_plus && x.QCField.Channel_oper == ChanelOpermsg.Dp_Changeof_02);
                            if (objMsg != null)
                            {
                                // The window runs from 100 ms before to 900 ms after the message;
                                // a message at 4.000 s gives 3.900 s to 4.900 s.
                                dStartCaptime_Sec = objMsg.dStartTime - 0.1;
                                dStopCaptime_Sec = dStartCaptime_Sec + 1;

                                double Scrnmaxvbusv1 = 0;
                                double Scrnmaxvbusv2 = 0;

                                // Averaged from the message time over 0.010 s. Anything under 2 V
                                // counts as a collapse; the Pass written otherwise carries no
                                // description.
                                double dVbusScrnAv1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL, objMsg.dStartTime, 0.010, out Scrnmaxvbusv1, out Scrnmaxvbusv2);
                                if (dVbusScrnAv1 < 2)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("[" + TestResult.Fail.DeclaredName() + "] VBUS Collapsed all the way after D- pulse.");
                                }
                                else
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);

                                // Cleared so that a failed backward search below is seen as null
                                // and reported as Inconclusive.
                                objMsg = null;
                                // Walks the list from the end to find the most recent D+ message
                                // whose operation is Dm_Changeof_02.
                                for (int i = objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1; i > 0; i--)
                                {
                                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs[i].QCField.D_plusor_minus == Datachannelmsg.D_plus)
                                    {
                                        if (objtesterComm.m_StrmSrv.GetAssertionMsgs[i].QCField.Channel_oper == ChanelOpermsg.Dm_Changeof_02)
                                        {
                                            objMsg = objtesterComm.m_StrmSrv.GetAssertionMsgs[i];
                                            break;
                                        }
                                    }
                                }

                                if (objMsg != null)
                                {
                                    // The second reading starts 5 ms after that message and
                                    // overwrites the first average.
                                    dVbusScrnAv1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CHANNEL_FOR_VBUS_ACTUAL,
                                        objMsg.dStartTime + 0.005, 0.01, out Scrnmaxvbusv1, out Scrnmaxvbusv2);

                                    // MTK_Tianma devices have only an upper bound: below 5.5 V
                                    // passes and 5.5 V or more fails.
                                    if (ModuleHelper.QCDeviceType == QCDUTtype.MTK_Tianma)
                                    {
                                        if (dVbusScrnAv1 >= 5.5)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("[" + TestResult.Fail.DeclaredName() + "] Measured Vbus Voltage: " +
                                                ModuleHelper.FormatVolt(dVbusScrnAv1, Units.mV) + ", but expected should not be greater than 5.5V");
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                            testObj.TestResultObject.UpdateTestDesc("[" + TestResult.Pass.DeclaredName() + "] Measured VBUS voltage at current 0.2A is :" +
                                                ModuleHelper.FormatVolt(dVbusScrnAv1, Units.mV));
                                        }
                                    }
                                    else
                                    {
                                        // Other devices pass from 2 V to 3.8 V inclusive; 3.3 V
                                        // passes, 3.9 V fails as out of limits and 1.8 V fails as
                                        // a collapse.
                                        if (dVbusScrnAv1 > 3.8)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("[" + TestResult.Fail.DeclaredName() + "] VBUS was out of limits" + ModuleHelper.FormatVolt(dVbusScrnAv1, Units.mV) + " [Limit <=3.8v]");
                                        }
                                        else if (dVbusScrnAv1 < 2 )
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("[" + TestResult.Fail.DeclaredName() + "] VBUS Collapsed all the time, Vbus Voltage:  " + ModuleHelper.FormatVolt(dVbusScrnAv1, Units.mV));
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                            testObj.TestResultObject.UpdateTestDesc("[" + TestResult.Pass.DeclaredName() + "] Measured VBUS voltage at current 0.2A is :" +
                                                ModuleHelper.FormatVolt(dVbusScrnAv1, Units.mV) + ", Limit:[<=3.8V]");
                                        }
                                    }
                                }
                                else
                                {
                                    // The Dm_Changeof_02 message on D+ was not found in the
                                    // backward search.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                                testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                            }
                        }
                        // Runs whenever messages exist, even if pulse validation failed; the Count
                        // check above keeps both indexes valid.
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime,
                                        objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }
                }
                catch (Exception ex)
                {
                    iResult = false;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : QC_LG_TC_39_Minimum_Vbus_cont_range() -> ", ex);
                }

                // Runs after success, failure or an exception inside this branch, with the window
                // from the shared fields.
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 2, 6, _channelsoflist);

                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, objQcStopService);
            }
            return iResult;
        }

        /// <summary>
        /// Runs the power-profile tests 40 and 42 for selected entries of
        /// ModuleHelper.TestCaseList, in list order. Unlike the continuous-mode dispatcher, it does
        /// not disable PD on the tester first and does no DUT type check.
        /// </summary>
        public bool ExecuteQCLegacy_Power_profile()
        {
            bool iResult = false;
            try
            {
                if (ModuleHelper.TestCaseList.Count > 0)
                {
                    for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                    {
                        TestCaseDetails objTestCase = ModuleHelper.TestCaseList[i];
                        // A stop request returns false before the next entry, leaving the
                        // remaining entries unrun.
                        if (
                        FWAppObj.FWHost.StopRunSequence)
                        {
                            return false;
                        }
                        if (objTestCase.IsSelected)
                        {
                            // Each matching test is bracketed by start and end DebugLogging calls;
                            // selected entries with other enum values are skipped.
                            if (objTestCase.TestCaseEnum == ComplianceTestEnum.QC_LG_TC_40_Load_Point_A_and_Minimum_Pmax)
                            {
                                objtesterComm.DebugLogging(objTestCase.DisplayName, true, DateTime.Now.ToLongTimeString(), objTestCase);
                                QC_LG_TC_40_Load_Point_A_and_Minimum_Pmax(objTestCase);
                                objtesterComm.DebugLogging(objTestCase.DisplayName, false, DateTime.Now.ToLongTimeString(), objTestCase);
                            }

                            if (objTestCase.TestCaseEnum == ComplianceTestEnum.QC_LG_TC_42_Transition_from_Load_Point_B_to_Load_Point_A)
                            {
                                objtesterComm.DebugLogging(objTestCase.DisplayName, true, DateTime.Now.ToLongTimeString(), objTestCase);
                                QC_LG_TC_42_Transition_from_Load_Point_B_to_Load_Point_A(objTestCase);
                                objtesterComm.DebugLogging(objTestCase.DisplayName, false, DateTime.Now.ToLongTimeString(), objTestCase);

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                iResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : ExecuteQCLegacy_Power_profile() -> ", ex);
            }
            return iResult;
        }

    }
}
