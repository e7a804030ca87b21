/*
 * Runs a group of QC legacy charger test cases, grading voltage and timing on the VBUS and CC
 * lines into each test case's result object. ExecuteQCLegacy_PD_Req_Reg walks the selected entries
 * of ModuleHelper.TestCaseList and dispatches TC 21 to TC 31. Each test method follows the same
 * sequence: start the stream service with a channel list, send the tester configuration for that
 * case, and wait for the expected data-line message. It then measures the RTDataManager sample
 * buffer at offsets from that message's start time, saves a waveform image and stops the service.
 * The image window comes from the shared fields dStartCaptime_Sec and dStopCaptime_Sec, which each
 * test sets from its trigger message. The bool each method returns stays false on every path, so
 * callers get outcomes only through TestResultObject.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using System.Windows;

namespace USB_PDModule
{
    public partial class QC_Legacy_Factory
    {
        #region Execute Test Cases

        /// <summary>
        /// Times how VBUS behaves after the VBUS10 data-line message and records two child results.
        /// Tglitch_mode_change is taken from the point where VBUS_5V reaches 5.6, and
        /// Tv_new_request from the point where it reaches 11.4, both measured from the message
        /// start. Unlike TC 21 and TC 22, Start_Service runs inside the try with no startCapture
        /// flag. The sub-sample restore, the waveform save and Stop_Service therefore run on every
        /// path, including after an exception.
        /// </summary>
        public bool QC_LG_TC_20_Recovery_from_External_Short(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bRetu = false;

            // The same channel list feeds Start_Service and Capture_WaveformImg, so the saved
            // image shows exactly the channels that were streamed.
            List<LSADC_Channel> captureList = new List<LSADC_Channel>() { LSADC_Channel.VBUS, LSADC_Channel.CC1, LSADC_Channel.CC2, LSADC_Channel.VINOUT };
            try
            {
                // Lowered to 10 for this capture only. The value 100 is written back after the
                // try/catch, so it is restored even when a step throws.
                objtesterComm.LSADC_FPGA_SUB_SAMPLE = 10;

                // The stream is started before the tester is configured, so messages produced by
                // the configuration land in GetAssertionMsgs.
                objtesterComm.Start_Service(TestCaseHelper.ComplianceTestEnum.QC_LG_TC_20_Recovery_from_External_Short.DeclaredName(), captureList, false);

                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(TestCaseHelper.ComplianceTestEnum.QC_LG_TC_20_Recovery_from_External_Short));

                // Waits, bounded by m_DatalineDelay, for a VBUS10 data-line message before the
                // assertion list is read.
                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.VBUS10, ChanelOpermsg.NONE, 1);

                // This Count check also guards the [0] and [Count - 1] indexing passed to
                // ValidateVBUSDrop further down.
                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {

                    // When validateFloat returns false, neither child result nor NOT_EXECUTED is
                    // recorded here. ValidateVBUSDrop below still runs.
                    if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.VBUS10, 0))
                    {
                        PDMessage varmesg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.VBUS10, ChanelOpermsg.NONE, 0, 0);

                        if (varmesg != null)
                        {
                            // Writing 1000.0 keeps the division in floating point, so 50 / 1000.0
                            // is 0.05 s rather than integer zero. Example: with dStartTime 1.200 s
                            // the window runs from 1.150 s to 1.650 s, that is 50 ms before to 450
                            // ms after the message.
                            dStartCaptime_Sec = varmesg.dStartTime - 50 / 1000.0;
                            dStopCaptime_Sec = dStartCaptime_Sec + 500 / 1000.0;

                            if (ValidateDatalines(testObj.TestResultObject, varmesg, ChanelOpermsg.NONE, Datachannelmsg.VBUS10))
                            {
                                // Asks RTDataManager for the clock tick at which VBUS_5V reaches
                                // 5.6, searching from the message start with 0.150 as the span
                                // argument. GetTimeForTicks then converts that tick to the same
                                // time base as dStartTime.
                                long retClockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_CH.VBUS_5V, varmesg.dStartTime, 0.150, 5.6, true);
                                double dTime_from_FpgaStamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(retClockTick);
                                // A zero time means no usable tick was found. Falling back to the
                                // message start makes dresTime exactly 0, which lies outside the
                                // 15 to 60 ms band below.
                                if (dTime_from_FpgaStamp == 0)
                                    dTime_from_FpgaStamp = varmesg.dStartTime;

                                // This is the delay in seconds from the message to the 5.6
                                // crossing. Example: a crossing at 1.235 s with a message at 1.200
                                // s gives 0.035 s, shown as 35 ms.
                                double dresTime = dTime_from_FpgaStamp - varmesg.dStartTime;


                                // Same lookup as above with a 0.5 span and a target of 11.4. It
                                // produces dresTime1 for the Tv_new_request check, with the same
                                // zero fallback.
                                long retClockTick1 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_CH.VBUS_5V, varmesg.dStartTime, 0.5, 11.4, true);
                                double dTime_from_FpgaStamp1 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(retClockTick1);
                                if (dTime_from_FpgaStamp1 == 0)
                                    dTime_from_FpgaStamp1 = varmesg.dStartTime;

                                double dresTime1 = dTime_from_FpgaStamp1 - varmesg.dStartTime;

                                double stdDev = 0;
                                double retStatus = 0;
                                // Averages VBUS_5V over a 10 ms window starting 60 ms after the
                                // message. retStatus and stdDev are filled by the call but are not
                                // used for grading.
                                double retValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_CH.VBUS_5V, varmesg.dStartTime + (60 / 1000.0), 0.010, out retStatus, out stdDev);

                                TestCaseHelper.PDTestResult testcaseresult = new TestCaseHelper.PDTestResult(testObj.DisplayName + " D- Tglitch_mode_change", 0);
                                // The Tglitch_mode_change timing is graded only while VBUS
                                // averages under 5.1 at that point. Otherwise the delay is
                                // recorded as INFORMATION with no limit text.
                                if (retValue < 5.1)
                                {

                                    // The accepted band is 15 ms to 60 ms inclusive. Example: 35
                                    // ms gives INFORMATION, while 10 ms or 70 ms gives FAIL.
                                    if (dresTime < 15 / 1000.0 || dresTime > 60 / 1000.0)
                                    {
                                        testcaseresult.UpdateTestResult(TestResult.FAIL);
                                        testcaseresult.UpdateTestDesc("Vbus transitions to 5.5V threshold of Vbus_5v is not within Tglitch_mode_change(20ms~60ms), Measured Tglitch_mode_change is:" + ModuleHelper.FormatTime(dresTime, Units.Milli) + " .", -1);

                                    }
                                    else
                                    {
                                        testcaseresult.UpdateTestResult(TestResult.INFORMATION);
                                        testcaseresult.UpdateTestDesc(
                                            "Measured Tglitch_mode_change is:" + ModuleHelper.FormatTime(dresTime, Units.Milli) + ", Limit: [20mS~60mS]", -1);

                                    }
                                }
                                else
                                {
                                    testcaseresult.UpdateTestResult(TestResult.INFORMATION);
                                    testcaseresult.UpdateTestDesc(
                                        "Measured Tglitch_mode_change is:" + ModuleHelper.FormatTime(dresTime, Units.Milli), -1);

                                }
                                // Each measurement is attached as its own child result of the test
                                // case's result object rather than overwriting the parent result.
                                testObj.TestResultObject.AddTest(testcaseresult);

                                TestCaseHelper.PDTestResult testcaseresult11 = new TestCaseHelper.PDTestResult(testObj.DisplayName + " D- Tv_new_request", 0);
                                // retValue is reused for a second 10 ms average of VBUS_5V, this
                                // time 250 ms after the message.
                                retValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_CH.VBUS_5V, varmesg.dStartTime + (250 / 1000.0), 0.010, out retStatus, out stdDev);
                                // The Tv_new_request timing is graded only when VBUS averages
                                // below 11.4 at 250 ms. Otherwise it is recorded as INFORMATION.
                                if (retValue < 11.4)
                                {
                                    // A crossing delay under 250 ms is marked FAIL. Example:
                                    // dresTime1 = 0.180 s fails, while 0.300 s is recorded as
                                    // INFORMATION.
                                    if (dresTime1 < 250 / 1000.0)
                                    {
                                        testcaseresult11.UpdateTestResult(TestResult.FAIL);
                                        testcaseresult11.UpdateTestDesc("Vbus transitions to 11.4 V threshold of Vbus_hv is not within Tv_new_request(200ms).", -1);

                                    }
                                    else
                                    {
                                        testcaseresult11.UpdateTestResult(TestResult.INFORMATION);
                                        testcaseresult11.UpdateTestDesc(
                                            "Measured Tv_new_request is:" + ModuleHelper.FormatTime(dresTime1, Units.Milli) + ", Limit: [<=200mS]", -1);

                                    }
                                }
                                else
                                {
                                    // Both the graded branch and this branch write the same
                                    // INFORMATION text, so the description alone does not show
                                    // which branch ran.
                                    testcaseresult11.UpdateTestResult(TestResult.INFORMATION);
                                    testcaseresult11.UpdateTestDesc(
                                        "Measured Tv_new_request is:" + ModuleHelper.FormatTime(dresTime1, Units.Milli) + ", Limit: [<=200mS]", -1);
                                }
                                testObj.TestResultObject.AddTest(testcaseresult11);
                            }
                        }
                        else
                        {
                            // This is reached when validateFloat accepted VBUS10 but
                            // getQCLegacyMsg returned no matching message.
                            testObj.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1);

                        }
                    }

                    // Checks VBUS over the whole span of captured messages, from the first
                    // message's start time to the last one's.
                    ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime,
                    objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);


                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1);
                }
            }
            catch (Exception exp)
            {
                // The exception is only logged. The cleanup after this block still restores
                // sub-sampling, saves the waveform and stops the service.
                bRetu = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_ERROR, "QC_Legacy_Factory : QC_LG_TC_20_Recovery_from_External_Short() -> ",
                    exp);
            }
            objtesterComm.LSADC_FPGA_SUB_SAMPLE = 100;

            // Uses the shared capture-window fields. If no VBUS10 message was found in this run,
            // they keep whatever values were last assigned.
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 3.0, 15.0, captureList);

            // This Stop_Service call also receives objQcStopService, which the TC 21 and TC 22
            // calls below do not pass.
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, objQcStopService);
            return bRetu;
        }

        /// <summary>
        /// Runs every selected test case in ModuleHelper.TestCaseList in list order, dispatching by
        /// TestCaseEnum to the TC 21 to TC 31 methods. Entries with no matching branch, TC 20
        /// included, are skipped. It always returns false, whether it finishes, is stopped or
        /// throws.
        /// </summary>
        public bool ExecuteQCLegacy_PD_Req_Reg()
        {
            bool bRetu = false;
            try
            {
                // An empty list runs nothing and falls through to return false.
                if (ModuleHelper.TestCaseList.Count > 0)
                {
                    for (int idx = 0; idx < ModuleHelper.TestCaseList.Count; idx++)
                    {
                        TestCaseHelper.TestCaseDetails objtestcase = ModuleHelper.TestCaseList[idx];
                        // The stop request is checked before each entry, not during a running
                        // test. Once it is set, the method returns at once and later entries keep
                        // their current results.
                        if (FWAppObj.FWHost.StopRunSequence == true)
                            return false;
                        // Unselected entries are skipped without any change to their result
                        // objects.
                        if (objtestcase.IsSelected == true)
                        {   
                            // This range check compares the enum's integer values, inclusive at
                            // both ends. It relies on TC 23 through TC 24 being declared in order,
                            // and marks any enum value between them NOT_APPLICABLE for QC 2.0
                            // devices.
                            if(ModuleHelper.QCDutType == QCLegacy_DUT_Type.QC_20_DEVICE
                               && ((int)objtestcase.TestCaseEnum >= (int)TestCaseHelper.ComplianceTestEnum.QC_LG_TC_23_Upper_Bound_of_Dplus_TglitchModeChange
                               && (int)objtestcase.TestCaseEnum <= (int)TestCaseHelper.ComplianceTestEnum.QC_LG_TC_24_Upper_Bound_of_Dminus_TglitchModeChange))
                            {
                                objtestcase.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                                objtestcase.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices", -1);
                            }
                            else if (objtestcase.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC_LG_TC_21_Verify_CC1_CC2_during_Transition_5V_to_12V)
                            {
                                // The DebugLogging calls with true and false mark the start and
                                // end of the test in the debug log. SetTester_Disable_PD runs
                                // before every dispatched test.
                                objtesterComm.DebugLogging(objtestcase.DisplayName, true, DateTime.Now.ToLongTimeString(), objtestcase);
                                SetTester_Disable_PD();
                                // TC 21 is the only branch that floats both D+ and D- before the
                                // test method runs.
                                objTester.FloatBothDpDn();
                                QC_LG_TC_21_Verify_CC1_CC2_during_Transition_5V_to_12V(objtestcase);
                                objtesterComm.DebugLogging(objtestcase.DisplayName, false, DateTime.Now.ToLongTimeString(), objtestcase);

                            }
                            else if (objtestcase.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC_LG_TC_22_Verify_CC1_CC2_during_Transition_12V_to_9V)
                            {
                                objtesterComm.DebugLogging(objtestcase.DisplayName, true, DateTime.Now.ToLongTimeString(), objtestcase);
                                SetTester_Disable_PD();
                                QC_LG_TC_22_Verify_CC1_CC2_during_Transition_12V_to_9V(objtestcase);
                                objtesterComm.DebugLogging(objtestcase.DisplayName, false, DateTime.Now.ToLongTimeString(), objtestcase);

                            }
                            else if (objtestcase.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC_LG_TC_23_Upper_Bound_of_Dplus_TglitchModeChange)
                            {
                                // The subsampling ratio is set to 100 before TC 23 logs its start.
                                // No end-of-test DebugLogging call follows in this branch.
                                objtesterComm.ConfigureSubsamplingRatio(100);
                                objtesterComm.DebugLogging(objtestcase.DisplayName, true, DateTime.Now.ToLongTimeString(), objtestcase);
                                SetTester_Disable_PD();
                                QC_LG_TC_23_Upper_Bound_of_Dplus_TglitchModeChange(objtestcase);

                            }
                            else if (objtestcase.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC_LG_TC_24_Upper_Bound_of_Dminus_TglitchModeChange)
                            {
                                // As with TC 23 and TC 31, only the start of this test is logged.
                                objtesterComm.DebugLogging(objtestcase.DisplayName, true, DateTime.Now.ToLongTimeString(), objtestcase);
                                SetTester_Disable_PD();
                                QC_LG_TC_24_Upper_Bound_of_Dminus_TglitchModeChange(objtestcase);
                               

                            }

                          else  if (objtestcase.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC_LG_TC_25_Tv_cont_change_and_Vbus_cont_step_at_Upper_Boundof_Dminus_Tglitch_cont_change)
                            {
                                objtesterComm.DebugLogging(objtestcase.DisplayName, true, DateTime.Now.ToLongTimeString(), objtestcase);
                                SetTester_Disable_PD();
                                QC_LG_TC_25_Tv_cont_change_and_Vbus_cont_step_at_Upper_Boundof_Dminus_Tglitch_cont_change(objtestcase);
                                objtesterComm.DebugLogging(objtestcase.DisplayName, false, DateTime.Now.ToLongTimeString(), objtestcase);

                            }
                            else if(objtestcase.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC_LG_TC_26_Lower_Bound_of_Dminus_Tglitch_Cont_change)
                             {
                                objtesterComm.DebugLogging(objtestcase.DisplayName, true, DateTime.Now.ToLongTimeString(), objtestcase);
                                SetTester_Disable_PD();
                                QC_LG_TC_26_Lower_Bound_of_Dminus_Tglitch_Cont_change(objtestcase);
                                objtesterComm.DebugLogging(objtestcase.DisplayName, false, DateTime.Now.ToLongTimeString(), objtestcase);

                            }
                             else if(objtestcase.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC_LG_TC_27_Lower_bound_of_D_Minus_T_inactive)
                             {

                                objtesterComm.DebugLogging(objtestcase.DisplayName, true, DateTime.Now.ToLongTimeString(), objtestcase);
                                SetTester_Disable_PD();
                                QC_LG_TC_27_Lower_bound_of_D_Minus_T_inactive(objtestcase);
                                objtesterComm.DebugLogging(objtestcase.DisplayName, false, DateTime.Now.ToLongTimeString(), objtestcase);



                            }
                             else if(objtestcase.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC_LG_TC_28_Tv_cont_change_and_Vbus_cont_step_at_Upper_bound_of_Dplus_Tglitch_cont_change)
                             {
                                objtesterComm.DebugLogging(objtestcase.DisplayName, true, DateTime.Now.ToLongTimeString(), objtestcase);
                                SetTester_Disable_PD();
                                QC_LG_TC_28_Tv_cont_change_and_Vbus_cont_step_at_Upper_bound_of_Dplus_Tglitch_cont_change(objtestcase);
                                objtesterComm.DebugLogging(objtestcase.DisplayName, false, DateTime.Now.ToLongTimeString(), objtestcase);

                            
                            }
                            else if(objtestcase.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC_LG_TC_29_Lower_Bound_of_D_plus_Tglitch_cont_change)
                            {
                                objtesterComm.DebugLogging(objtestcase.DisplayName, true, DateTime.Now.ToLongTimeString(), objtestcase);
                                SetTester_Disable_PD();
                                QC_LG_TC_29_Lower_Bound_of_D_plus_Tglitch_cont_change(objtestcase);
                                objtesterComm.DebugLogging(objtestcase.DisplayName, false, DateTime.Now.ToLongTimeString(), objtestcase);

                            }
                         else   if(objtestcase.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC_LG_TC_30_Lower_Bound_of_DPlus_Tinactive)
                            {

                                objtesterComm.DebugLogging(objtestcase.DisplayName, true, DateTime.Now.ToLongTimeString(), objtestcase);
                                SetTester_Disable_PD();
                                QC_LG_TC_30_Lower_Bound_of_DPlus_Tinactive(objtestcase);
                                objtesterComm.DebugLogging(objtestcase.DisplayName, false, DateTime.Now.ToLongTimeString(), objtestcase);

                                // The ratio is raised to 500 after TC 30 has finished. Entries
                                // that run later in the loop use it unless they set their own.
                                objtesterComm.ConfigureSubsamplingRatio(500);

                            }
                            else if(objtestcase.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC_LG_TC_31_Cumulative_tolerance_of_Vbus_cont_step)
                            {

                                // Only the start of this test is logged, with no closing
                                // DebugLogging call after it.
                                objtesterComm.DebugLogging(objtestcase.DisplayName, true, DateTime.Now.ToLongTimeString(), objtestcase);
                                SetTester_Disable_PD();
                                QC_LG_TC_31_Cumulative_tolerance_of_Vbus_cont_step(objtestcase);

                            }

                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // An exception stops the whole loop, so the remaining entries are not run. The
                // exception is logged and false is returned.
                bRetu = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_ERROR, "QC_Legacy_Factory : ExecuteQCLegacy_PD_Req_Reg() -> ",
                    exp);
            }
            return bRetu;

        }
       /// <summary>
       /// Applies only to Type-C DUTs. It checks that VBUS reaches a level between 10.4 and 13 and
       /// that CC1_5v and CC2_5v stay at or below 5.5 around the VBUS10 transition. The IDP
       /// data-line message has to be found and validated before the VBUS10 message is examined.
       /// </summary>
       public bool QC_LG_TC_21_Verify_CC1_CC2_during_Transition_5V_to_12V(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bRetu = false;
            bool startCapture = false;
            List<LSADC_Channel> captureList = new List<LSADC_Channel>() { LSADC_Channel.VBUS, LSADC_Channel.CC1, LSADC_Channel.CC1_5v, LSADC_Channel.CC2_5v, LSADC_Channel.CC2, LSADC_Channel.VINOUT };
            try
            {
                // Non-Type-C DUTs skip the capture entirely and are marked NOT_APPLICABLE.
                if (ModuleHelper.QCconnector == QCconnectorType.TYPE_C)
                {
                    //start capture service
                    objtesterComm.Start_Service(TestCaseHelper.ComplianceTestEnum.QC_LG_TC_21_Verify_CC1_CC2_during_Transition_5V_to_12V.DeclaredName(), captureList, false);

                    // The flag is set only after Start_Service returns. This way the cleanup at
                    // the end never saves or stops a service that was not started.
                    startCapture = true;
                    // The power-bank prompt is shown only when iqcDut_Type equals the QC 3.0
                    // device value.
                    if (iqcDut_Type == (int)QCLegacy_DUT_Type.QC_30_DEVICE)
                        ShowPopUpIfPowerBank();

                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(TestCaseHelper.ComplianceTestEnum.QC_LG_TC_21_Verify_CC1_CC2_during_Transition_5V_to_12V));

                    // The wait targets VBUS10, but the first message read afterwards is IDP. Both
                    // must be present for the VBUS checks to run.
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.VBUS10, ChanelOpermsg.NONE, 1);

                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {

                        // If no IDP message is found, the test is marked NOT_EXECUTED in the else
                        // branch below.
                        PDMessage varmesg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.IDP, ChanelOpermsg.NONE, 0, 0);

                        if (varmesg != null)
                        {
                            if (ValidateDatalines(testObj.TestResultObject, varmesg, ChanelOpermsg.NONE, Datachannelmsg.IDP))
                            {
                                // If validateFloat rejects VBUS10, no voltages are measured, but
                                // ValidateVBUSDrop still runs.
                                if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.VBUS10, 0))
                                {
                                    PDMessage varmesg1 = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.VBUS10, ChanelOpermsg.NONE, 0, 0);

                                    if (varmesg1 != null)
                                    {
                                        // Example: with dStartTime 2.000 s the window is 1.900 s
                                        // to 2.250 s, that is 100 ms before to 250 ms after the
                                        // VBUS10 message.
                                        dStartCaptime_Sec = varmesg1.dStartTime - 100 / 1000.0;
                                        dStopCaptime_Sec = varmesg1.dStartTime + 250 / 1000.0;

                                        if (ValidateDatalines(testObj.TestResultObject, varmesg1, ChanelOpermsg.NONE, Datachannelmsg.VBUS10))
                                        {

                                            double retStatus = 0;
                                            double stddiv = 0;
                                            double retValue;

                                            // The VBUS level is graded only when the ADC data has
                                            // been read up to 2 s after the message. Otherwise no
                                            // VBUS result is written, and only the CC checks run.
                                            if (FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(varmesg1.dStartTime + 2))
                                            {
                                                // Finds the tick at which VBUS_5V reaches 11, using
                                                // 2 as the span argument. It then averages over just
                                                // 1 ms starting at that instant.
                                                long clkinterval = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_CH.VBUS_5V, varmesg1.dStartTime, 2, 11, true);
                                                double dtimeint = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clkinterval);

                                                retValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_CH.VBUS_5V, dtimeint, 0.001, out retStatus, out stddiv);

                                                // The pass band is 10.4 to 13 inclusive. Example:
                                                // 12.1 gives INFORMATION, while 10.3 or 13.2 gives
                                                // FAIL.
                                                if (retValue < 10.4 || retValue > 13)
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                    testObj.TestResultObject.UpdateTestDesc("DUT could not set VBUS voltage to 12V while D- set to 0.6", -1);

                                                }
                                                else
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.INFORMATION);
                                                    testObj.TestResultObject.UpdateTestDesc(
                                                        "Measured VBUS voltage is: " + ModuleHelper.FormatVolt(retValue, Units.Milli), -1);
                                                }
                                            }

                                            // CC1_5v is averaged over 10 ms, starting 60 ms after
                                            // the VBUS10 message. Any value above 5.5 fails, and
                                            // exactly 5.5 passes.
                                            retValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_CH.CC1_5v, varmesg1.dStartTime + (60 / 1000.0), 0.010, out retStatus, out stddiv);
                                            if (retValue > 5.5)
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                testObj.TestResultObject.UpdateTestDesc("CCline is  was not valid range", -1);
                                                testObj.TestResultObject.UpdateTestDesc("Measured CC1 voltage is: " + ModuleHelper.FormatVolt(retValue, Units.Milli)
                                                            + " Limit :[<=5.5V]", -1);
                                            }
                                            else
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.INFORMATION);
                                                testObj.TestResultObject.UpdateTestDesc("Measured CC1 voltage is: " + ModuleHelper.FormatVolt(retValue, Units.Milli)
                                                        + " Limit :[<=5.5V]", -1);
                                            }

                                            // The same 5.5 upper bound is applied to CC2_5v over
                                            // the same window.
                                            double retValue1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_CH.CC2_5v, varmesg1.dStartTime + (60 / 1000.0), 0.010, out retStatus, out stddiv);
                                            if (retValue1 > 5.5)
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                testObj.TestResultObject.UpdateTestDesc("CC2line is  was not valid range", -1);
                                            }
                                            else
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.INFORMATION);
                                                testObj.TestResultObject.UpdateTestDesc("Measured CC2 voltage is: " + ModuleHelper.FormatVolt(retValue1, Units.Milli)
                                                            + " Limit :[Either 0V or 3~5.5V]", -1);
                                            }

                                        }
                                    }
                                    else
                                    {
                                        // This is reached when VBUS10 passed validateFloat but no
                                        // matching message was returned.
                                        testObj.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1);

                                    }
                                }
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1);

                        }

                        // This check runs whenever any assertion messages exist, even when an
                        // earlier lookup failed.
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime,
                        objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1);
                    }
                }
                else
                {// not applicable for non typec
                    // No service was started on this path, so startCapture stays false and the
                    // cleanup below is skipped.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    testObj.TestResultObject.UpdateTestDesc("Test case is applicable only to Type-C connector DUT's.", -1);
                }
            }
            catch (Exception exp)
            {
                bRetu = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_ERROR, "QC_Legacy_Factory : QC_LG_TC_21_Verify_CC1_CC2_during_Transition_5V_to_12V() -> ",
                    exp);
            }

            // Cleanup runs only if Start_Service succeeded, including after an exception in the
            // measurement steps.
            if (startCapture)
            {
                //waveformfile saving
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 3.0, 15.0, captureList);
                // Stops the stream started above. This call does not pass objQcStopService.
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false);
            }

            return bRetu;
        }

        /// <summary>
        /// Applies only to Type-C DUTs. It waits for an IDP message tagged TRNSTE_VBUS, then checks
        /// that VBUS settles between 8.1 and 9.9 after 200 ms and that CC1_5v and CC2_5v stay at or
        /// below 5.5. The waveform image is saved with 5.0 where TC 20 and TC 21 pass 3.0.
        /// </summary>
        public bool QC_LG_TC_22_Verify_CC1_CC2_during_Transition_12V_to_9V(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bRetu = false;
            bool startCapture = false;
            List<LSADC_Channel> captureList = new List<LSADC_Channel>() { LSADC_Channel.VBUS, LSADC_Channel.CC1, LSADC_Channel.CC1_5v, LSADC_Channel.CC2_5v, LSADC_Channel.CC2, LSADC_Channel.VINOUT };
            try
            {
                if (ModuleHelper.QCconnector == QCconnectorType.TYPE_C)
                {
                    //start capture service
                    objtesterComm.Start_Service(TestCaseHelper.ComplianceTestEnum.QC_LG_TC_22_Verify_CC1_CC2_during_Transition_12V_to_9V.DeclaredName(), captureList, false);

                    // The flag is set after Start_Service, so the cleanup below only stops a
                    // service that actually started.
                    startCapture = true;
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(TestCaseHelper.ComplianceTestEnum.QC_LG_TC_22_Verify_CC1_CC2_during_Transition_12V_to_9V));

                    // Unlike TC 21, the trigger here is the IDP message with the TRNSTE_VBUS
                    // operation, and the same pair is used for the lookup and validation.
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.IDP, ChanelOpermsg.TRNSTE_VBUS, 1);



                    // This Count check guards the [0] and [Count - 1] indexing in the
                    // ValidateVBUSDrop call below.
                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        PDMessage varmesg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.IDP, ChanelOpermsg.TRNSTE_VBUS, 0, 0);

                        if (varmesg != null)
                        {
                            // The stop time is derived from the start time. Example: dStartTime
                            // 3.000 s gives 2.900 s to 3.200 s, that is 100 ms before to 200 ms
                            // after the message.
                            dStartCaptime_Sec = varmesg.dStartTime - 100 / 1000.0;
                            dStopCaptime_Sec = dStartCaptime_Sec + 300 / 1000.0;

                            if (ValidateDatalines(testObj.TestResultObject, varmesg, ChanelOpermsg.TRNSTE_VBUS, Datachannelmsg.IDP))
                            {


                                double retStatus = 0;
                                double stdDev = 0;

                                // VBUS_5V is averaged over 10 ms starting 200 ms after the
                                // message. The pass band is 8.1 to 9.9 inclusive, so 9.0 passes
                                // and 7.9 fails.
                                double retValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_CH.VBUS_5V, varmesg.dStartTime + (200 / 1000.0), 0.010, out retStatus, out stdDev);
                                if (retValue < 8.1 || retValue > 9.9)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                    testObj.TestResultObject.UpdateTestDesc("Vbus was not fall to 9V", -1);

                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.INFORMATION);
                                    testObj.TestResultObject.UpdateTestDesc(
                                        "Measured VBUS voltage is: " + ModuleHelper.FormatVolt(retValue, Units.Milli), -1);
                                }

                                // CC1_5v is sampled 60 ms after the message, earlier than the VBUS
                                // sample. Only the 5.5 upper bound is enforced.
                                retValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_CH.CC1_5v, varmesg.dStartTime + (60 / 1000.0), 0.010, out retStatus, out stdDev);
                                if (retValue > 5.5)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                    testObj.TestResultObject.UpdateTestDesc("CCline is  was not valid range", -1);
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.INFORMATION);
                                    testObj.TestResultObject.UpdateTestDesc("Measured CC1 voltage is: " + ModuleHelper.FormatVolt(retValue, Units.Milli)
                                                + " Limit :[<=5.5V]", -1);
                                }

                                // CC2_5v uses the same 60 ms offset, 10 ms window and 5.5 upper
                                // bound as CC1.
                                double retValue1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_CH.CC2_5v, varmesg.dStartTime + (60 / 1000.0), 0.010, out retStatus, out stdDev);
                                if (retValue1 > 5.5)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                    testObj.TestResultObject.UpdateTestDesc("CC2line is  was not valid range", -1);

                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.INFORMATION);
                                    testObj.TestResultObject.UpdateTestDesc("Measured CC2 voltage is: " + ModuleHelper.FormatVolt(retValue1, Units.Milli)
                                                + " Limit :[Either 0V or 3~5.5V]", -1);
                                }


                            }
                        }
                        else
                        {
                            // This is reached when assertion messages exist but none is an IDP
                            // message with TRNSTE_VBUS.
                            testObj.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1);

                        }

                        // This runs whether or not the IDP message was found, covering the span
                        // from the first captured message to the last.
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime,
                        objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);


                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1);


                    }
                }
                else
                {// not applicable for non typec
                    testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    testObj.TestResultObject.UpdateTestDesc("Test case is applicable only to Type-C connector DUT's.", -1);
                }
            }
            catch (Exception exp)
            {
                // The exception is only logged. The capture cleanup below still runs when
                // startCapture is true.
                bRetu = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_ERROR, "QC_Legacy_Factory : QC_LG_TC_22_Verify_CC1_CC2_during_Transition_12V_to_9V() -> ",
                    exp);
            }

            // Skipped on the non-Type-C path, where no service was started.
            if (startCapture)
            {
                //waveformfile saving
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 5.0, 15.0, captureList);
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false);
            }

            return bRetu;
        }


        #endregion
    }
}
