/*
 * Runs four QC legacy factory checks that measure VBUS around a voltage-change request from the
 * device under test, and on Type-C connectors also CC1 and CC2. Each method starts the stream
 * service on a list of ADC channels and loads the tester configuration for its test ID. It then
 * waits for QC messages, finds one assertion message, and samples the captured channels through
 * RTDataManager at fixed offsets from that message's start time. Verdicts and text go into
 * testObj.TestResultObject, and the returned bool is never set to true. The fields
 * dStartCaptime_Sec and dStopCaptime_Sec carry the window found during the message search to the
 * waveform capture, which runs after the try block and before Stop_Service ends the session.
 */
using System;
using System.Reflection;
using TestCaseHelper;
using BeltaRex;
using SelvaDex;
using System.Collections.Generic;
using AppFrameWork;
using static System.Math;

namespace USB_PDModule
{
    public partial class QC_Legacy_Factory
    {
        /// <summary>
        /// Checks a decrease request on a connector that is not Type-A. VBUS must read 9 V to 11 V
        /// at 60 ms after the decrease message, and on Type-C both CC lines must be at most 5.5 V
        /// at that same point.
        /// </summary>
        public bool QC_LG_TC_33_Verify_CC1_and_CC2_During_Dec_Requests(TestCaseDetails testObj)
        {
            bool status = false;
            // Only this method adds CC1 and CC2, which the Type-C branch averages. The same list
            // goes to Start_Service and to Capture_WaveformImg.
            List<LSADC_Channel> ActiveChannel = new List<LSADC_Channel>() { LSADC_Channel.Vbus_Mon, LSADC_Channel.Cur_Mon, LSADC_Channel.CC1, LSADC_Channel.CC2, LSADC_Channel.DM, LSADC_Channel.DP };
            try
            {
                // Set to 50 before the service starts and set to 50 again after the try block, so
                // the value holds at capture time even when the try body throws partway.
                objtesterComm.LSADC_FPGA_SUB_SAMPLE = 50;
                objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_33_Verify_CC1_and_CC2_During_Dec_Requests.DeclaredName(), ActiveChannel);
                #region Configuring and receiving 
                // Type-A connectors get NotApplicable, but the service has already started, so the
                // capture and Stop_Service after the try still run. The capture window fields keep
                // their earlier values because nothing on this path sets them.
                if (ModuleHelper.QCconnector == QCconnectorType.TypeA)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testObj.TestResultObject.UpdateTestDesc($"Test case is not applicable for {ModuleHelper.QCconnector.DeclaredName()}");
                }
                else
                {
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_33_Verify_CC1_and_CC2_During_Dec_Requests));
                    // Waits for voltage messages of any operation, with a count argument of 1. The
                    // collected messages are then read from GetAssertionMsgs.
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.Voltage, ChanelOpermsg.Any, 1);
                    // With no messages, the result is Unknown and ValidateVBUSDrop is skipped.
                    // With at least one message, index 0 and Count - 1 used below are valid.
                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        // If the pulse check fails, the decrease measurement is skipped, but
                        // ValidateVBUSDrop below still runs.
                        if (ValidatePulses(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Voltage))
                        {
                            PDMessage objeNewVoltMsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Voltage, ChanelOpermsg.Decrease, 0, 0);
                            if (objeNewVoltMsg != null)
                            {
                                // The capture window runs from 100 ms before the decrease message
                                // to 400 ms after it. For a message at 2.000 s, the image spans
                                // 1.900 s to 2.400 s.
                                dStartCaptime_Sec = objeNewVoltMsg.dStartTime - 0.1;
                                dStopCaptime_Sec = dStartCaptime_Sec + 0.5;

                                // Searches the D+ channel starting 0.3 s before the decrease
                                // message. The resulting tick is turned into a time that seeds the
                                // next search.
                                long Tick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.DP, objeNewVoltMsg.dStartTime - 0.3, 2, 2, false);
                                double dTmatDPRised = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(Tick);

                                // The second D+ search starts at the first result, with threshold
                                // argument 2.75 and the boolean flag set to true. The absolute gap
                                // between the two times is reported later; for example, 1.700 s
                                // and 1.712 s give 12 ms.
                                Tick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.DP, dTmatDPRised, 2, 2.75, true);
                                double dTmatDPfell = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(Tick);

                                // Re-reads the decrease voltage message found above. The VBUS and
                                // CC samples below are taken relative to this decrease message.
                                objeNewVoltMsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Voltage, ChanelOpermsg.Decrease, 0, 0);


                                if (objeNewVoltMsg != null)
                                {
                                    double minValue = 0;
                                    double maxValue = 0;
                                    // VBUS is averaged at 60 ms after the decrease message, with
                                    // window argument 0.01.
                                    double dVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus_Mon, objeNewVoltMsg.dStartTime + 0.06, 0.01, out minValue, out maxValue);

                                    // The pass band is 9 V to 11 V inclusive: 10.2 V passes, while
                                    // 8.8 V or 11.3 V fails.
                                    if (dVbus < 9 || dVbus > 11)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc($"Vbus was not decremented to 10V");
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        testObj.TestResultObject.UpdateTestDesc("Measured VBUS voltage is: " + ModuleHelper.FormatVolt(dVbus));
                                    }

                                    // CC lines are checked only on Type-C. Any other connector
                                    // type that is not Type-A ends after the VBUS check.
                                    if (ModuleHelper.QCconnector == QCconnectorType.TypeC)
                                    {
                                        // CC1 is sampled at the same 60 ms point as VBUS.
                                        double dCC1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC1, objeNewVoltMsg.dStartTime + 0.06, 0.01, out minValue, out maxValue);
                                        // Only an upper limit applies: exactly 5.5 V passes, and
                                        // 5.6 V fails.
                                        if (dCC1 > 5.5)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("CCline is  was not valid range");
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                            testObj.TestResultObject.UpdateTestDesc("Measured CC1 voltage is: " + ModuleHelper.FormatVolt(dCC1) + " Limit :[<=5.5V]");
                                        }

                                        // CC2 uses the same instant and the same 5.5 V ceiling as
                                        // CC1, and it is checked whatever CC1's verdict was.
                                        double dCC2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC2, objeNewVoltMsg.dStartTime + 0.06, 0.01, out minValue, out maxValue);
                                        if (dCC2 > 5.5)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("CC2line is  was not valid range");
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                            testObj.TestResultObject.UpdateTestDesc("Measured CC2 voltage is: " + ModuleHelper.FormatVolt(dCC2) + " Limit :[Either 0V or 3~5.5V]");

                                            // The pulse width from the two D+ searches is reported
                                            // only in this branch. It is therefore absent when CC2
                                            // fails or the connector is not Type-C.
                                            testObj.TestResultObject.UpdateTestDesc("D- Pulse width from 3.3V to 0.6V is :" + ModuleHelper.FormatTime(Abs(dTmatDPfell - dTmatDPRised)) + ".");
                                        }
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Unknown);
                                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                                }

                            }
                            else
                            {
                                // Reached when no decrease voltage message is among the collected
                                // messages. The capture window then keeps its earlier values.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Unknown);
                                testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                            }
                        }


                        // Runs whenever at least one message arrived, whatever the earlier
                        // verdicts. It covers the span from the first message's start time to the
                        // last one's; with a single message, both bounds are equal.
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime,
                                                objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Unknown);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }
                }
                #endregion Configuring and receiving
            }
            catch (Exception ex)
            {
                // Any exception in the body is logged with this method's name, and the capture and
                // Stop_Service below still run.
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : " +
                        MethodInfo.GetCurrentMethod().Name.ToString() + "() -> ", ex);
            }
            objtesterComm.LSADC_FPGA_SUB_SAMPLE = 50;
            // Uses the window fields as they stand here, which may hold values from an earlier
            // test if this run never set them.
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 8, 12, ActiveChannel);
            // Ends the session started above. This is the only method here that passes
            // objQcStopService and the extra flag.
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, objQcStopService);
            // Always false; the verdict is carried by TestResultObject.
            return status;
        }

        /// <summary>
        /// Checks a step down to 5 V on devices other than QC 2.x. It runs a data-line increase
        /// check and a float check, then times VBUS through 9.4 V and 5.5 V after the
        /// decrease_tovalue voltage message.
        /// </summary>
        public bool QC_LG_TC_34_Transition_from_10V_to_5V(TestCaseHelper.TestCaseDetails testObj)
        {
            bool status = false;
            List<LSADC_Channel> ActiveChannel = new List<LSADC_Channel>() { LSADC_Channel.Vbus_Mon, LSADC_Channel.Cur_Mon, LSADC_Channel.DM, LSADC_Channel.DP };
            if (ModuleHelper.QCDutType != QualcommType.QC2_x)
            {
                try
                {
                    objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_34_Transition_from_10V_to_5V.DeclaredName(), ActiveChannel);

                    #region Configuring and receiving
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_34_Transition_from_10V_to_5V));

                    // Waits for a voltage decrease_tovalue message, which is the time reference
                    // for both timing checks.
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.Voltage, ChanelOpermsg.decrease_tovalue, 1);

                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        PDMessage objMsg;
                        // The data-line increase message must be found and validated before any
                        // voltage timing is measured.
                        objMsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DataLines, ChanelOpermsg.increase, 0, 0);
                        if (objMsg != null)
                        {
                            if (ValidateDatalines(testObj.TestResultObject, objMsg, ChanelOpermsg.increase, Datachannelmsg.DataLines))
                            {
                                // If either the data-line check or the float check fails, nothing
                                // more is measured or recorded in this method, though
                                // ValidateVBUSDrop still runs.
                                if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Voltage, 0))
                                {
                                    // If no decrease_tovalue message is found, the next line
                                    // throws. The catch logs it, and the capture uses the window
                                    // values already in the fields.
                                    PDMessage objeNewVoltMsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Voltage, ChanelOpermsg.decrease_tovalue, 0, 0);
                                    dStartCaptime_Sec = objeNewVoltMsg.dStartTime - 0.1;
                                    // The window runs from 100 ms before the voltage message to
                                    // 400 ms after it.
                                    dStopCaptime_Sec = dStartCaptime_Sec + 0.5;

                                    #region Tglitch_mode_change (20ms -60ms)
                                    double minValue = 0;
                                    double maxValue = 0;
                                    // Averages VBUS right at the message start, with window
                                    // argument 0.001, then searches for the 9.4 V crossing from
                                    // that same time.
                                    double dVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus_Mon, objeNewVoltMsg.dStartTime, 0.001, out minValue, out maxValue);
                                    long Tick1 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.Vbus_Mon, objeNewVoltMsg.dStartTime, 1, 9.4, false);
                                    double dTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(Tick1);

                                    // Absolute gap between the crossing and the message; for
                                    // example, a crossing at 3.045 s and a message at 3.000 s give
                                    // 45 ms.
                                    double dTglitchTime = Abs(dTime - objeNewVoltMsg.dStartTime);
                                    // A reading of 9 V to 11 V at the message start passes
                                    // outright. Outside that band, under 9 V fails, and over 11 V
                                    // fails only when the crossing took more than 65 ms; so 11.3 V
                                    // with 50 ms passes. Only the 65 ms upper time bound is
                                    // tested.
                                    if (dVbus < 9 || dVbus > 11)
                                    {
                                        if (dTglitchTime > 0.065 || dVbus < 9)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc($"Vbus transition was not through 9.6v within Tglitch_mode_change[20~60ms].");
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                            testObj.TestResultObject.UpdateTestDesc("Measured Tglitch_mode_change is: " + ModuleHelper.FormatTime(dTglitchTime) + ", Limit: [20mS~60mS]");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        testObj.TestResultObject.UpdateTestDesc("Measured Tglitch_mode_change is: " + ModuleHelper.FormatTime(dTglitchTime) + ", Limit: [20mS~60mS]");
                                    }
                                    #endregion Tglitch_mode_change

                                    #region Tv_new_request (<= 200ms)
                                    // Reuses dVbus for the reading 250 ms after the message. The
                                    // final description reports this value, not the earlier one.
                                    dVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus_Mon, objeNewVoltMsg.dStartTime + 0.25, 0.01, out minValue, out maxValue);
                                    // Looks for the 5.5 V crossing within window argument 0.5 from
                                    // the message start.
                                    Tick1 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.Vbus_Mon, objeNewVoltMsg.dStartTime, 0.5, 5.5, false);
                                    double dTime1 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(Tick1);

                                    double tTv_new_request = Abs(dTime1 - objeNewVoltMsg.dStartTime);

                                    // A reading of 5 V to 5.8 V passes outright. Otherwise, under
                                    // 4.8 V or over 220 ms fails: 4.9 V with a 150 ms crossing
                                    // passes, and 6.0 V with 250 ms fails.
                                    if (dVbus < 5 || dVbus > 5.8)
                                    {
                                        if (tTv_new_request > 0.22 || dVbus < 4.8)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc($"Vbus transition was not through 5.5v within Tv_new_request Max[<=200ms].");
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                            testObj.TestResultObject.UpdateTestDesc("Measured Tv_new_request is: " + ModuleHelper.FormatTime(tTv_new_request) + ", Limit: [<=200mS]");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        testObj.TestResultObject.UpdateTestDesc("Measured Tv_new_request is: " + ModuleHelper.FormatTime(tTv_new_request) + ", Limit: [<=200mS]");
                                    }
                                    #endregion Tv_new_request
                                    testObj.TestResultObject.UpdateTestDesc("Measured VBUS voltage is: (" + ModuleHelper.FormatVolt(dVbus) + ").");
                                }
                            }
                        }
                        else
                        {
                            // Reached when the data-line increase message is missing.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Unknown);
                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                        }


                        // As in the other tests, runs for any non-empty message list, from the
                        // first start time to the last.
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime,
                                                objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Unknown);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }
                    #endregion Configuring and receiving
                }
                catch (Exception ex)
                {
                    status = false;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : " +
                            MethodInfo.GetCurrentMethod().Name.ToString() + "() -> ", ex);
                }

                // Runs after the try even when it threw, using the window fields as they stand.
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 0, 15, ActiveChannel);

                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);
            }
            else
            {
                // QC 2.x devices skip the service entirely, so no capture is taken and
                // Stop_Service is not called.
                testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices");
            }
            return status;
        }

        /// <summary>
        /// Checks a step up from 5 V on devices other than QC 2.x. It times the VBUS rise through
        /// 5.5 V and 11.4 V from the increase voltage message.
        /// </summary>
        public bool QC_LG_TC_35_Transition_from_5V_to_12V(TestCaseHelper.TestCaseDetails testObj)
        {
            bool status = false;
            if (ModuleHelper.QCDutType != QualcommType.QC2_x)
            {
                List<LSADC_Channel> ActiveChannel = new List<LSADC_Channel>() { LSADC_Channel.Vbus_Mon, LSADC_Channel.Cur_Mon, LSADC_Channel.DM, LSADC_Channel.DP };
                try
                {
                    objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_35_Transition_from_5V_to_12V.DeclaredName(), ActiveChannel);

                    #region Configuring and receiving
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_35_Transition_from_5V_to_12V));

                    // Waits for a voltage increase message, which serves both as the timing
                    // reference and as the capture anchor.
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.Voltage, ChanelOpermsg.increase, 1);

                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        PDMessage objMsg;
                        // The capture window is set before validation, so it is in place even if
                        // ValidateDatalines fails.
                        objMsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Voltage, ChanelOpermsg.increase, 0, 0);
                        if (objMsg != null)
                        {
                            dStartCaptime_Sec = objMsg.dStartTime - 0.1;
                            // The window runs from 100 ms before the request to 1.9 s after it; a
                            // request at 4.000 s gives 3.900 s to 5.900 s.
                            dStopCaptime_Sec = dStartCaptime_Sec + 2;

                            // Validation receives the voltage message with Datachannelmsg.Voltage,
                            // and a failure skips both timing checks.
                            if (ValidateDatalines(testObj.TestResultObject, objMsg, ChanelOpermsg.increase, Datachannelmsg.Voltage))
                            {
                                #region Tglitch_mode_change (20ms -60ms)
                                double minValue = 0;
                                double maxValue = 0;
                                // Samples VBUS 65 ms after the request and searches for the 5.5 V
                                // crossing, with window argument 0.06 and the flag set to true.
                                double dVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus_Mon, objMsg.dStartTime + 0.065, 0.01, out minValue, out maxValue);
                                long Tick1 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.Vbus_Mon, objMsg.dStartTime, 0.06, 5.5, true);
                                double dTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(Tick1);

                                // This gap is signed, unlike the Abs used in the step down to 5 V:
                                // a crossing at 4.030 s after a 4.000 s request gives 30 ms.
                                double dTglitchTime = dTime - objMsg.dStartTime;
                                // A reading of 5 V to 5.8 V at 65 ms passes outright. Otherwise,
                                // under 4.8 V or over 65 ms fails, so 6.5 V with 30 ms passes.
                                if (dVbus < 5 || dVbus > 5.8)
                                {
                                    if (dTglitchTime > 0.065 || dVbus < 4.8)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc($"Vbus transition was not through 5.5v within Tglitch_mode_change[20~60ms].");
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        testObj.TestResultObject.UpdateTestDesc("Measured Tglitch_mode_change is: " + ModuleHelper.FormatTime(dTglitchTime) + ", Limit: [20mS~60mS]");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                    testObj.TestResultObject.UpdateTestDesc("Measured Tglitch_mode_change is: " + ModuleHelper.FormatTime(dTglitchTime) + ", Limit: [20mS~60mS]");
                                }
                                #endregion Tglitch_mode_change

                                #region Tv_new_request (<= 200ms)
                                // Samples VBUS at 250 ms and times the 11.4 V crossing within
                                // window argument 0.5, with the flag set to true.
                                dVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus_Mon, objMsg.dStartTime + 0.25, 0.01, out minValue, out maxValue);
                                Tick1 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.Vbus_Mon, objMsg.dStartTime, 0.5, 11.4, true);
                                double dTime1 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(Tick1);

                                double tTv_new_request = dTime1 - objMsg.dStartTime;

                                // A reading of 10.8 V to 11.8 V passes outright. Otherwise, under
                                // 10.5 V or over 220 ms fails: 12.0 V with a 180 ms crossing
                                // passes, and 10.4 V fails whatever the time.
                                if (dVbus < 10.8 || dVbus > 11.8)
                                {
                                    if (tTv_new_request > 0.22 || dVbus < 10.5)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc($"Vbus transition was not through 11.4v within Tv_new_request Max[<=200ms].");
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        testObj.TestResultObject.UpdateTestDesc("Measured Tv_new_request is: " + ModuleHelper.FormatTime(tTv_new_request) + ", Limit: [<=200mS]");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                    testObj.TestResultObject.UpdateTestDesc("Measured Tv_new_request is: " + ModuleHelper.FormatTime(tTv_new_request) + ", Limit: [<=200mS]");
                                }
                                #endregion Tv_new_request
                                // Reports the 250 ms reading, since dVbus was reassigned above.
                                testObj.TestResultObject.UpdateTestDesc("Measured VBUS voltage is:(" + ModuleHelper.FormatVolt(dVbus) + ").");
                            }
                        }
                        else
                        {
                            // Reached when no increase voltage message is among the collected
                            // messages.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Unknown);
                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                        }

                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime,
                                                objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Unknown);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }
                    #endregion Configuring and receiving

                }
                catch (Exception ex)
                {
                    status = false;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : " +
                            MethodInfo.GetCurrentMethod().Name.ToString() + "() -> ", ex);
                }
                // The window covers 2 s when the increase message was found; otherwise the fields
                // hold earlier values.
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 0, 15, ActiveChannel);
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices");
            }
            return status;
        }

        /// <summary>
        /// Checks a 12 V to 9 V step: the glitch at 11.4 V and the new-request time at 9.9 V. Its
        /// glitch fail condition uses "and", so it is looser than in the other tests. It always returns
        /// false.
        /// </summary>
        public bool QC_LG_TC_36_Transition_from_12V_to_9V(TestCaseHelper.TestCaseDetails testObj)
        {
            bool status = false;
            List<LSADC_Channel> ActiveChannel = new List<LSADC_Channel>() { LSADC_Channel.Vbus_Mon, LSADC_Channel.Cur_Mon, LSADC_Channel.DM, LSADC_Channel.DP };
            if (ModuleHelper.QCDutType != QualcommType.QC2_x)
            {
                try
                {
                    objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_36_Transition_from_12V_to_9V.DeclaredName(), ActiveChannel);

                    #region Configuring and receiving
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_36_Transition_from_12V_to_9V));

                    // Waits for a data-line decrease message, which serves both as the timing
                    // reference and as the capture anchor.
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.DataLines, ChanelOpermsg.decrease, 1);

                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        PDMessage objMsg;
                        objMsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DataLines, ChanelOpermsg.decrease, 0, 0);
                        if (objMsg != null)
                        {
                            dStartCaptime_Sec = objMsg.dStartTime - 0.1;
                            // Capture spans 1 s from 100 ms before the request.
                            dStopCaptime_Sec = dStartCaptime_Sec + 1;
                            // A failed data-line check skips both timing checks and the VBUS
                            // report.
                            if (ValidateDatalines(testObj.TestResultObject, objMsg, ChanelOpermsg.decrease, Datachannelmsg.DataLines))
                            {
                                double minValue = 0;
                                double maxValue = 0;

                                #region Tglitch_mode_change (20ms -60ms)
                                // VBUS is sampled 45 ms after the request, earlier than the 65 ms
                                // used in the step up to 12 V. The 11.4 V crossing is searched
                                // within window argument 0.06, with the flag set to false.
                                double dVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus_Mon, objMsg.dStartTime + 0.045, 0.01, out minValue, out maxValue);
                                long Tick1 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.Vbus_Mon, objMsg.dStartTime, 0.06, 11.4, false);
                                double dTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(Tick1);

                                // Signed gap: a crossing at 2.040 s after a 2.000 s request gives
                                // 40 ms.
                                double dTglitchTime = dTime - objMsg.dStartTime;

                                // A reading at or above 11.4 V at 45 ms passes outright. Below it,
                                // a fail needs both more than 65 ms and under 10.6 V: 10.5 V with
                                // 50 ms passes, and 10.5 V with 70 ms fails.
                                if (dVbus < 11.4)
                                {
                                    if (dTglitchTime > 0.065 && dVbus < 10.6)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc($"Vbus transition was not through 11.4v within Tglitch_mode_change[20~60ms].");
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        testObj.TestResultObject.UpdateTestDesc("Measured Tglitch_mode_change is: " + ModuleHelper.FormatTime(dTglitchTime) + ", Limit: [20mS~60mS]");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                    testObj.TestResultObject.UpdateTestDesc("Measured Tglitch_mode_change is: " + ModuleHelper.FormatTime(dTglitchTime) + ", Limit: [20mS~60mS]");
                                }
                                #endregion Tglitch_mode_change

                                #region Tv_new_request (<= 200ms)
                                // Reuses dVbus for the 250 ms reading, which the final description
                                // reports, and times the 9.9 V crossing with the flag set to
                                // false.
                                dVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus_Mon, objMsg.dStartTime + 0.25, 0.01, out minValue, out maxValue);
                                Tick1 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.Vbus_Mon, objMsg.dStartTime, 0.5, 9.9, false);
                                double dTime1 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(Tick1);

                                double tTv_new_request = dTime1 - objMsg.dStartTime;

                                // 9.5 V to 10.2 V at 250 ms passes outright. Outside it, a
                                // reading under 9.2 V or a time over 220 ms fails.
                                if (dVbus < 9.5 || dVbus > 10.2)
                                {
                                    // For example, 9.3 V with a 180 ms crossing passes, while 9.1
                                    // V fails at any time.
                                    if (tTv_new_request > 0.22 || dVbus < 9.2)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc($"Vbus transition was not through 9.9v within Tv_new_request Max[<=200ms].");
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        testObj.TestResultObject.UpdateTestDesc("Measured Tv_new_request is:" + ModuleHelper.FormatTime(tTv_new_request) + ", Limit: [<=200mS]");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                    testObj.TestResultObject.UpdateTestDesc("Measured Tv_new_request is: " + ModuleHelper.FormatTime(tTv_new_request) + ", Limit: [<=200mS]");
                                }
                                #endregion Tv_new_request
                                testObj.TestResultObject.UpdateTestDesc("Measured VBUS voltage is: (" + ModuleHelper.FormatVolt(dVbus) + ").");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Unknown);
                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                        }
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime,
                                                objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                    }
                    else
                    {
                        // No messages were collected, so the result is Unknown and
                        // ValidateVBUSDrop is skipped.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Unknown);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }
                    #endregion Configuring and receiving
                }
                catch (Exception ex)
                {
                    status = false;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : " +
                        MethodInfo.GetCurrentMethod().Name.ToString() + "() -> ", ex);
                }
                // Runs after the try even when it threw; without a data-line decrease message, the
                // window fields keep their earlier values.
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 5, 15, ActiveChannel);
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);
            }
            else
            {
                // QC 2.x devices skip the service entirely, so no capture is taken and
                // Stop_Service is not called.
                testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices");
            }
            return status;
        }
    }
}
