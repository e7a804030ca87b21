/*
 * Runs three QC 3.0 legacy compliance cases, and each one follows the same sequence. It picks four
 * ADC channels and marks the case NOT_APPLICABLE on a QC 2.0 device. Otherwise it lowers the ADC
 * sub-sample value, starts the stream service, configures the tester and waits for QC assertion
 * messages. It then finds messages by data-channel and operation type and reads Vbus and D+ levels
 * and crossing times from RTDataManager relative to each message's dStartTime. Verdicts go into
 * the case's TestResultObject, and the shared fields dStartCaptime_Sec and dStopCaptime_Sec carry
 * the capture window to the waveform image taken in the cleanup.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule;
using BeltaRex;
using NorveVo;
using Flir.Atlas.Image;
using CalibLibrary;
using System.Security.Cryptography;
#endregion // Using Directives

namespace USB_PDModule
{
    public partial class QC_Legacy_Factory
    {
        #region QC_30_LG_TC_28
        /* TestID		: QC_30_LG_TC_28
         * Section No.	: 4.3.2.2.8
         * Release Ver	: QC3.0_Rev 1.0
         * TestName     : Tv_cont_change and Vbus_cont_step at Upper bound of Dplus_Tglitch_cont_change
        */
        public bool QC_LG_TC_28_Tv_cont_change_and_Vbus_cont_step_at_Upper_bound_of_Dplus_Tglitch_cont_change(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            // The same channel list goes to Start_Service and later to Capture_WaveformImg, so the
            // channels streamed and the channels drawn in the image are the same set.
            List<LSADC_Channel> smpleChannel = new List<LSADC_Channel>();
            smpleChannel.Add(LSADC_Channel.LSADC_CH_11); //Vbus
            smpleChannel.Add(LSADC_Channel.LSADC_CH_08); //Dminus
            smpleChannel.Add(LSADC_Channel.LSADC_CH_14); //DPlus
            smpleChannel.Add(LSADC_Channel.LSADC_CH_15); //CC

            // A QC 2.0 device skips the whole sequence, including Start_Service and Stop_Service,
            // and only gets a NOT_APPLICABLE verdict.
            if (ModuleHelper.QCDutType != QC_DevType.QC2_0)
            {
                try
                {
                    // Set before Start_Service so the stream starts with this sub-sample value; it
                    // is put back to 100 after the try block whether validation finished, returned
                    // early through a branch, or threw.
                    objtesterComm.LSADC_FPGA_SUB_SAMPLE = 50;
                    objtesterComm.Start_Service(ComplianceTestEnum.QC_30_LG_TC_28.DeclaredName(), smpleChannel, false, false, false);

                    // Configures the tester with the QC test ID mapped from this case's enum.
                    // WaitforQCMessages is then called with m_DatalineDelay, QC_35K,
                    // T_Glitch_Continuous_Change and a count of 1 before the collected assertion
                    // messages are read.
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_30_LG_TC_28));
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.QC_35K, ChanelOpermsg.T_Glitch_Continuous_Change, 1);

                    // An empty assertion list means nothing was captured, so the else branch marks
                    // the case inconclusive and ValidateVBUSDrop is skipped. This also keeps the
                    // [0] and [Count - 1] indexing below from running on an empty list.
                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        #region Validation
                        //Test case Validation

                        //check start voltage
                        if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.QC_20K, 0))
                        {
                            //check start voltage
                            if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.QC_35K, 0))
                            {
                                // The QC_35K message with operation None is the start point, and
                                // its data lines must validate before anything else is measured.
                                // If ValidateDatalines returns false, this method adds no further
                                // result of its own.
                                PDMessage pdMsgStart = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.QC_35K, ChanelOpermsg.None, 0, 0);
                                if (pdMsgStart != null)
                                {
                                    if (ValidateDatalines(testObj.TestResultObject, pdMsgStart, ChanelOpermsg.None, Datachannelmsg.QC_35K))
                                    {
                                        // The QC_20K message with operation Vbus_0 is the
                                        // reference time. The Vbus level half a second before it
                                        // becomes dStartVol, the baseline that the step check
                                        // after the D+ pulse subtracts from.
                                        PDMessage pdMsgEnd = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.QC_20K, ChanelOpermsg.Vbus_0, 0, 0);
                                        //get start time between voltage change
                                        PDTestResult tsVbus = new PDTestResult(testObj.DisplayName + " vbus before D- 3.3v", 0);
                                        // A missing Vbus_0 message marks the whole case
                                        // inconclusive, and neither the baseline sub-result nor
                                        // the pulse sub-result is added.
                                        if (pdMsgEnd != null)
                                        {
                                            if (ValidateDatalines(testObj.TestResultObject, pdMsgEnd, ChanelOpermsg.Vbus_0, Datachannelmsg.QC_20K))
                                            {
                                                double dMax, dMin;
                                                double dStartVol = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_CH_11, pdMsgEnd.dStartTime - 0.5, 0.01, out dMax, out dMin, true);
                                                // The baseline must lie within 4.75 V to 5.50 V; for
                                                // example, 5.10 V is accepted and 4.70 V fails. The
                                                // later step check still uses this baseline even
                                                // when it failed here.
                                                if (dStartVol < 4.75 || dStartVol > 5.50)
                                                {
                                                    tsVbus.UpdateTestResult(TestResult.TS_FAILED);
                                                    tsVbus.UpdateTestDesc("Vbus was not maintained 5V.", (int)testParamDisplayType.none, false);
                                                }
                                                else
                                                    tsVbus.UpdateTestResult(TestResult.TS_ACCEPTED);

                                                // Added before the pulse check, so the baseline
                                                // verdict stays in the report even if a later step
                                                // is inconclusive or throws.
                                                testObj.TestResultObject.AddTest(tsVbus);

                                                // ValidatePulses writes into this sub-result rather
                                                // than into the case result. ts is added at the end
                                                // whether or not the pulse check passed, so a failed
                                                // pulse check leaves ts holding only what
                                                // ValidatePulses recorded.
                                                PDTestResult ts = new PDTestResult(testObj.DisplayName + " vbus after D+ Pulse", 0);

                                                if (ValidatePulses(ts, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.QC_35K))
                                                {
                                                    // pdMsgEnd is reused for the QC_35K Vbus_1 message,
                                                    // which becomes the time origin for the D+ pulse
                                                    // search, the capture window and the Vbus rise
                                                    // measurements below.
                                                    pdMsgEnd = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.QC_35K, ChanelOpermsg.Vbus_1, 0, 0);
                                                    //get start time between voltage change
                                                    if (pdMsgEnd != null)
                                                    {
                                                        //get the Dplus Pulse between 0.6v -> 3.3v and aligned Vbus and print the time.

                                                        long tick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.LSADC_CH_14, pdMsgEnd.dStartTime, 2.0, 2.0, true);
                                                        double dPlusRSTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick);
                                                        // The second D+ search starts from the time the
                                                        // first search found, with the last argument false.
                                                        // The gap between the two times is reported as the
                                                        // D+ pulse width, but in this case it is only
                                                        // printed and never compared with a limit.
                                                        long tick1 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.LSADC_CH_14, dPlusRSTime, 2.0, 1.0, false);
                                                        double dPlusRFTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick1);

                                                        #region Capture Waveform
                                                        // The image window opens 50 ms before the Vbus_1
                                                        // message and lasts one second; for example, a
                                                        // message at 12.300 s gives a window from 12.250 s
                                                        // to 13.250 s.
                                                        dStartCaptime_Sec = pdMsgEnd.dStartTime - 0.05;
                                                        dStopCaptime_Sec = dStartCaptime_Sec + 1;
                                                        #endregion

                                                        // dVbus is the Vbus level 120 ms after the message,
                                                        // and dTsTime is the time found by searching the
                                                        // Vbus channel from the message time. They feed the
                                                        // level check, the step check against dStartVol and
                                                        // the timing check, in that order.
                                                        double dVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_CH_11, pdMsgEnd.dStartTime + 0.120, 0.01, out dMax, out dMin, true);
                                                        long tick2 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.LSADC_CH_11, pdMsgEnd.dStartTime, 5, 5.2, true);
                                                        double dTsTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick2);
                                                        //Check measured voltage
                                                        if (dVbus >= 5.0 && dVbus <= 5.4)
                                                        {
                                                            // This step check runs only when the absolute level
                                                            // is inside 5.0 V to 5.4 V. An out-of-range level
                                                            // fails without looking at the step or the
                                                            // timing. Example: start 5.00 V, measured 5.35 V
                                                            // gives a step of 0.35 V, which is above 0.3 V and
                                                            // fails. Start 5.10 V, measured 5.35 V gives 0.25 V,
                                                            // which falls through to the timing check.
                                                            if (Math.Abs(dVbus - dStartVol) < 0.1 || Math.Abs(dVbus - dStartVol) > 0.3)
                                                            {
                                                                ts.UpdateTestResult(TestResult.TS_FAILED);
                                                                ts.UpdateTestDesc("Vbus was not increased to 5.2V.", (int)testParamDisplayType.none, false);
                                                            }
                                                            else if (Math.Abs(dTsTime - pdMsgEnd.dStartTime) > 0.030)
                                                            {
                                                                // This branch is reached when the step lies within
                                                                // 0.1 V to 0.3 V but Vbus was found more than 30 ms
                                                                // from the message. For example, a message at 10.000
                                                                // s with Vbus found at 10.025 s passes, while 10.035
                                                                // s fails and the measured gap is written to the
                                                                // description.
                                                                ts.UpdateTestResult(TestResult.TS_FAILED);
                                                                ts.UpdateTestDesc("Vbus increased time is more then Tv_cont_change, {" + ModuleHelper.FormatTime(Math.Abs(dTsTime - pdMsgEnd.dStartTime), Units.SEC) + "} Limit : {<=30mS}.", (int)testParamDisplayType.none, false);
                                                            }
                                                            else
                                                            {
                                                                // Accepted only when the level, the step and the
                                                                // timing all pass; the description records the step
                                                                // and the D+ width measured earlier.
                                                                ts.UpdateTestResult(TestResult.TS_ACCEPTED);
                                                                ts.UpdateTestDesc("Measured VBUS step Increment: " + ModuleHelper.FormatVolt(Math.Abs(dVbus - dStartVol), Units.SEC) + " Limit:[0.150 ~ 0.250V]", (int)testParamDisplayType.none, false);
                                                                ts.UpdateTestDesc("D+ Pulse width from 0.6V to 3.3V is :" + ModuleHelper.FormatTime(Math.Abs(dPlusRFTime - dPlusRSTime), Units.SEC) + ".", (int)testParamDisplayType.none, false);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // An out-of-range absolute level fails, yet the step
                                                            // and the pulse width are still written so that the
                                                            // measured numbers appear in the report.
                                                            ts.UpdateTestResult(TestResult.TS_FAILED);
                                                            ts.UpdateTestDesc("Vbus was not increased to 5.2V.", (int)testParamDisplayType.none, false);
                                                            ts.UpdateTestDesc("Measured VBUS step Increment: " + ModuleHelper.FormatVolt(Math.Abs(dVbus - dStartVol), Units.SEC) + " Limit:[0.150 ~ 0.250V]", (int)testParamDisplayType.none, false);
                                                            ts.UpdateTestDesc("D+ Pulse width from 0.6V to 3.3V is :" + ModuleHelper.FormatTime(Math.Abs(dPlusRFTime - dPlusRSTime), Units.SEC) + ".", (int)testParamDisplayType.none, false);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // With no Vbus_1 message after a passing pulse
                                                        // check, only this sub-result is inconclusive; the
                                                        // baseline sub-result already added stays as it was.
                                                        ts.UpdateTestResult(TestResult.TS_INCONCLUSIVE);
                                                        ts.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", (int)testParamDisplayType.none, false);
                                                    }
                                                }
                                                testObj.TestResultObject.AddTest(ts);
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.TS_INCONCLUSIVE);
                                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", (int)testParamDisplayType.none, false);
                                        }
                                    }
                                }
                                else
                                {
                                    // A missing QC_35K start message is reported as the tester
                                    // failing to set D+, and the case is marked inconclusive.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.TS_INCONCLUSIVE);
                                    testObj.TestResultObject.UpdateTestDesc("Tester could not set D+ to 0.6v, verify capture and re-run if required.", (int)testParamDisplayType.none, false);
                                }
                            }
                        }
                        // Runs whenever the capture produced messages, whatever the outcome above.
                        // It covers the span from the first to the last assertion message's
                        // dStartTime.
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                        #endregion
                    }
                    else
                    {
                        #region Validation
                        //Test case Validation
                        testObj.TestResultObject.UpdateTestResult(TestResult.TS_INCONCLUSIVE);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", (int)testParamDisplayType.none, false);
                        #endregion
                    }
                }
                catch (Exception eLegacy)
                {
                    // The exception is logged and swallowed, so the cleanup after the try block
                    // still restores the sub-sample value, captures the image and stops the
                    // service.
                    bRetVal = false;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "QC_Legacy_Factory : QC_LG_TC_28_Tv_cont_change_and_Vbus_cont_step_at_Upper_bound_of_Dplus_Tglitch_cont_change() -> ", eLegacy);
                }

                objtesterComm.LSADC_FPGA_SUB_SAMPLE = 100;
                // Uses the shared capture fields. If this run threw, or took a branch that does
                // not assign them, they still hold the values last stored in them.
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 4, 6, smpleChannel); //Capture image
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            }
            else //Validate only for QC 3.0
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.TS_NOT_APPLICABLE);
                testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices", (int)testParamDisplayType.none, false);
            }

            return bRetVal;
        }
        #endregion

        #region QC_30_LG_TC_29
        /* TestID		: QC_30_LG_TC_29
         * Section No.	: 4.3.2.2.9 
         * Release Ver	: QC3.0_Rev 1.0
         * TestName     : Lower Bound of D_plus_Tglitch_cont_change
        */
        public bool QC_LG_TC_29_Lower_Bound_of_D_plus_Tglitch_cont_change(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            List<LSADC_Channel> smpleChannel = new List<LSADC_Channel>();
            smpleChannel.Add(LSADC_Channel.LSADC_CH_11); //Vbus
            smpleChannel.Add(LSADC_Channel.LSADC_CH_08); //Dminus
            smpleChannel.Add(LSADC_Channel.LSADC_CH_14); //DPlus
            smpleChannel.Add(LSADC_Channel.LSADC_CH_15); //CC

            // Same outer structure as the upper-bound case. Here, however, the pass rule is that
            // Vbus stays level across the D+ pulse rather than stepping up.
            if (ModuleHelper.QCDutType != QC_DevType.QC2_0)
            {
                try
                {
                    objtesterComm.LSADC_FPGA_SUB_SAMPLE = 50;
                    objtesterComm.Start_Service(ComplianceTestEnum.QC_30_LG_TC_29.DeclaredName(), smpleChannel, false, false, false);
                    // Unlike the other two cases, a WaitFor(600) pause sits between starting the
                    // stream service and configuring the tester.
                    objtesterComm.WaitFor(600);
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_30_LG_TC_29));
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.QC_35K, ChanelOpermsg.T_Glitch_Continuous_Change, 1);

                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        // Here ValidatePulses writes directly into the case result, so a failed
                        // pulse check leaves the case with that verdict and skips the Vbus
                        // comparison.
                        if (ValidatePulses(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.QC_35K))
                        {
                            PDMessage pdMsgStart = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.QC_35K, ChanelOpermsg.Vbus_1, 0, 0);
                            if (pdMsgStart != null)
                            {
                                #region Capture Waveform
                                // The window ends exactly at the message time because it starts 15
                                // ms earlier and lasts 15 ms; for example, a message at 8.000 s
                                // gives 7.985 s to 8.000 s.
                                dStartCaptime_Sec = pdMsgStart.dStartTime - 0.015;
                                dStopCaptime_Sec = dStartCaptime_Sec + 0.015;
                                #endregion

                                // The D+ search starts 300 ms before the message, and the second
                                // search begins at the time the first one found. Their gap is the
                                // pulse width printed on acceptance.
                                long tick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.LSADC_CH_14, pdMsgStart.dStartTime - 0.3, 1.0, 1.0, true);
                                double dPlusRSTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick);
                                long tick1 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.LSADC_CH_14, dPlusRSTime, 0.15, 1.0, false);
                                double dPlusRFTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick1);

                                double dMax, dMin;
                                // Vbus 500 ms before and 20 ms after the message are compared, and
                                // the case passes only if they differ by at most 30 mV. For
                                // example, 5.00 V and 5.02 V pass, while 5.00 V and 5.20 V fail.
                                double dVbus1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_CH_11, pdMsgStart.dStartTime - 0.5, 0.01, out dMax, out dMin, true);
                                double dVbus2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_CH_11, pdMsgStart.dStartTime + 0.02, 0.01, out dMax, out dMin, true);
                                //Check measured voltage
                                if (Math.Abs(dVbus1 - dVbus2) > 0.030)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.TS_FAILED);
                                    testObj.TestResultObject.UpdateTestDesc("Vbus was not remained constant for at least Tv_cont_change", (int)testParamDisplayType.none, false);
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.TS_ACCEPTED);
                                    testObj.TestResultObject.UpdateTestDesc("D+ Pulse width from 0.6V to 3.3V is :" + ModuleHelper.FormatTime(Math.Abs(dPlusRFTime - dPlusRSTime), Units.SEC) + ".", (int)testParamDisplayType.none, false);
                                }
                            }
                            else
                            {
                                // Without the Vbus_1 message the capture fields are not assigned
                                // in this run, and the case is inconclusive.
                                testObj.TestResultObject.UpdateTestResult(TestResult.TS_INCONCLUSIVE);
                                testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", (int)testParamDisplayType.none, false);
                            }
                        }
                        // Same VBUS drop check as in the other cases, over the span of all
                        // collected assertion messages, and it runs even when the pulse check
                        // failed.
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                    }
                    else
                    {
                        #region Validation
                        //Test case Validation
                        testObj.TestResultObject.UpdateTestResult(TestResult.TS_INCONCLUSIVE);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", (int)testParamDisplayType.none, false);
                        #endregion
                    }
                }
                catch (Exception eLegacy)
                {
                    bRetVal = false;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "QC_Legacy_Factory : QC_LG_TC_29_Lower_Bound_of_D_plus_Tglitch_cont_change() -> ", eLegacy);
                }

                objtesterComm.LSADC_FPGA_SUB_SAMPLE = 100;
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 4, 6, smpleChannel); //Capture image
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            }
            else //Validate only for QC 3.0
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.TS_NOT_APPLICABLE);
                testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices", (int)testParamDisplayType.none, false);
            }


            return bRetVal;
        }
        #endregion

        #region QC_30_LG_TC_30
        /* TestID		: QC_30_LG_TC_30
         * Section No.	: 4.3.2.2.10
         * Release Ver	: QC3.0_Rev 1.0
         * TestName     : Lower bound of DPlus Tinactive
        */
        public bool QC_LG_TC_30_Lower_Bound_of_DPlus_Tinactive(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            List<LSADC_Channel> smpleChannel = new List<LSADC_Channel>();
            smpleChannel.Add(LSADC_Channel.LSADC_CH_11); //Vbus
            smpleChannel.Add(LSADC_Channel.LSADC_CH_08); //Dminus
            smpleChannel.Add(LSADC_Channel.LSADC_CH_14); //DPlus
            smpleChannel.Add(LSADC_Channel.LSADC_CH_15); //CC

            // Checks that Vbus steps up after the D+ pulse. The start and end of the image window
            // come from two different messages.
            if (ModuleHelper.QCDutType != QC_DevType.QC2_0)
            {
                try
                {
                    // This case lowers the sub-sample value to 10 instead of 50 before starting
                    // the stream, then restores it to 100 afterwards like the others.
                    objtesterComm.LSADC_FPGA_SUB_SAMPLE = 10;
                    objtesterComm.Start_Service(ComplianceTestEnum.QC_30_LG_TC_30.DeclaredName(), smpleChannel, false, false, false);

                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_30_LG_TC_30));
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.QC_35K, ChanelOpermsg.T_Glitch_Continuous_Change, 1);

                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        // ValidatePulses writes into the case result; when it fails, the case
                        // keeps that verdict and only the VBUS drop check runs.
                        if (ValidatePulses(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.QC_35K))
                        {
                            PDMessage pdMsgStart = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.QC_35K, ChanelOpermsg.Vbus_1, 0, 0);
                            double dMax = 0, dMin = 0;
                            // dStarVbus is the Vbus level 20 ms before the Vbus_1 message, or 0
                            // when that message is missing. In that case the branch below reports
                            // inconclusive, so the 0 is never compared.
                            double dStarVbus = pdMsgStart != null ? FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_CH_11, pdMsgStart.dStartTime - 0.02, 0.01, out dMax, out dMin, true) : 0;
                            //Waveform capture
                            PDMessage pdMsgEnd = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.QC_35K, ChanelOpermsg.T_Glitch_Continuous_Change, 0, 0);
                            // The stop time is 20 ms after the T_Glitch_Continuous_Change message,
                            // and the start time is set only when the Vbus_1 message exists.
                            // Either field otherwise keeps its earlier value.
                            if (pdMsgEnd != null)
                                dStopCaptime_Sec = pdMsgEnd.dStartTime + 0.02;

                            if (pdMsgStart != null)
                            {
                                // The D+ pulse is found as in the other cases: a search starting
                                // 300 ms before the message, then a second search from the first
                                // found time. Here the gap is also checked against 30 ms below.
                                long tick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.LSADC_CH_14, pdMsgStart.dStartTime - 0.3, 2.0, 2.0, true);
                                double dPlusRSTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick);
                                long tick1 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.LSADC_CH_14, dPlusRSTime, 2.0, 1.0, false);
                                double dPlusRFTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick1);

                                #region Measure V-divider Rising and Falling Time
                                long tick1_1 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.LSADC_CH_14, pdMsgStart.dStartTime + 0.001, 1.0, 0.8, false);
                                double dPlusRfTime_1 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick1_1);

                                long tick1_2 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.LSADC_CH_14, pdMsgStart.dStartTime + 0.001, 1.0, 2.5, true);
                                double dPlusRfTime_2 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick1_2);

                                double dV_DivRiseFallDuration = dPlusRfTime_2 - dPlusRfTime_1;
                                #endregion

                                #region Capture Waveform
                                // The image starts 20 ms before the Vbus_1 message and, through
                                // dStopCaptime_Sec, ends 20 ms after the glitch message.
                                dStartCaptime_Sec = pdMsgStart.dStartTime - 0.02;
                                #endregion

                                // Vbus 20 ms after the message is compared with dStarVbus taken 20
                                // ms before it. The checks run in order: rise, step above 150 mV,
                                // pulse width under 30 ms, then level within 5.040 V to 6.160 V.
                                // The first check that fails sets the verdict.
                                double dVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_CH_11, pdMsgStart.dStartTime + 0.02, 0.01, out dMax, out dMin, true);
                                //Check measured voltage
                                if (dVbus > dStarVbus)
                                {
                                    // For example, 5.00 V before and 5.20 V after gives a 0.20 V
                                    // rise, which is above 0.15 V. With a 20 ms pulse width and
                                    // 5.20 V inside the range, the case is accepted. A change from
                                    // 5.00 V to 5.10 V fails here on the step.
                                    if (Math.Abs(dStarVbus - dVbus) > 0.15)
                                    {
                                        if (Math.Abs(dPlusRFTime - dPlusRSTime) < 0.03)
                                        {
                                            if (dVbus < 5.040 || dVbus > 6.160)
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.TS_FAILED);
                                                testObj.TestResultObject.UpdateTestDesc("Vbus was not increased to 5.6v within Tv_cont_change", (int)testParamDisplayType.none, false);
                                            }
                                            else
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.TS_ACCEPTED);
                                                testObj.TestResultObject.UpdateTestDesc("D+ Pulse width from 0.6V to 3.3V is :" + ModuleHelper.FormatTime(Math.Abs(dPlusRFTime - dPlusRSTime), Units.SEC) + ". Measured VBUS voltage : " + ModuleHelper.FormatVolt(dVbus, Units.VOLT) + "Measured Tv_cont_change is : " + ModuleHelper.FormatTime(dPlusRFTime - dPlusRSTime, Units.MILLI_SEC), (int)testParamDisplayType.none, false);
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.TS_FAILED);
                                            testObj.TestResultObject.UpdateTestDesc("DUT failed to maintain Tv_cont_change, verify capture and confirm failure.", (int)testParamDisplayType.none, false);
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.TS_FAILED);
                                        testObj.TestResultObject.UpdateTestDesc("Vbus was not increased V_const_Step [150mV ~ 250mV] Inc in Tv_cont_change", (int)testParamDisplayType.none, false);
                                    }
                                }
                                else
                                {
                                    // No rise at all, including two equal readings, fails with the
                                    // same message used for an out-of-range level.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.TS_FAILED);
                                    testObj.TestResultObject.UpdateTestDesc("Vbus was not increased to 5.6v within Tv_cont_change", (int)testParamDisplayType.none, false);
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.TS_INCONCLUSIVE);
                                testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", (int)testParamDisplayType.none, false);
                            }
                        }
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                    }
                    else
                    {
                        #region Validation
                        //Test case Validation
                        testObj.TestResultObject.UpdateTestResult(TestResult.TS_INCONCLUSIVE);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", (int)testParamDisplayType.none, false);
                        #endregion
                    }
                }
                catch (Exception eLegacy)
                {
                    bRetVal = false;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "QC_Legacy_Factory : QC_LG_TC_30_Lower_Bound_of_DPlus_Tinactive() -> ", eLegacy);
                }

                objtesterComm.LSADC_FPGA_SUB_SAMPLE = 100;
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 4, 6, smpleChannel); //Capture image
                // Unlike the other two cases, objQcStopService is passed to Stop_Service instead
                // of null.
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, objQcStopService);
            }
            else //Validate only for QC 3.0
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.TS_NOT_APPLICABLE);
                testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices", (int)testParamDisplayType.none, false);
            }


            return bRetVal;
        }
        #endregion
    }
}
