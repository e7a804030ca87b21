/*
 * Runs four QC legacy charger test cases on the tester and grades VBUS voltage and timing against
 * fixed windows. Each case that runs starts a streaming service with a list of LSADC channels,
 * loads a QC test ID into the tester and waits. It then looks up captured data-line messages in
 * objtesterComm.m_StrmSrv.GetAssertionMsgs and samples VBUS through FWAppObj.FWHost.RTDataManager
 * at offsets from those messages' start times. Verdicts go into testObj.TestResultObject or into
 * named sub-results added to it. The shared fields dStartCaptime_Sec and dStopCaptime_Sec carry
 * the capture window from the checks to the closing Capture_WaveformImg call, which sits alongside
 * Stop_Service in each case's cleanup.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using BeltaRex;
using SelvaDex;
using AppFrameWork;
using System.Windows.Forms;

namespace USB_PDModule
{
    public partial class QC_Legacy_Factory
    {
        #region Test Cases

        /// <summary>
        /// Checks that a 20V-capable device keeps VBUS between Vbus20V_Min and Vbus20V_Max under
        /// rated 20V load. Devices without 20V support get NA and no service is started. The
        /// outcome is written to testObj.TestResultObject, and exceptions are logged and swallowed
        /// so the cleanup at the end still runs.
        /// </summary>
        public bool QC_LG_TC_12b_Tolerance_of_20_Volt_Output(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            // Guards the closing waveform capture and Stop_Service, so they run only if
            // Start_Service returned without throwing.
            bool bServiceStarted = false;
            // Default channel set. It is also passed to Capture_WaveformImg at the end, so
            // whichever list is chosen here is the one plotted.
            List<LSADC_Channel> LSADCList = new List<LSADC_Channel>() { LSADC_Channel.VBUS_INP, LSADC_Channel.CONFIG1,
                    LSADC_Channel.PMIC_TMP, LSADC_Channel.THM };


            try
            {
                if (ModuleHelper.IsUUTsupports20V)
                {
                    // Dual-port or larger devices capture six channels instead, adding CC2 and
                    // VCONN_CABLE. The list must be chosen before Start_Service, because the
                    // service is started with it.
                    if (ModuleHelper.QcLegPortCount >= LegacyPortCnt.Dual_Port)
                        LSADCList = new List<LSADC_Channel>() { LSADC_Channel.CONFIG1,LSADC_Channel.VBUS_INP, LSADC_Channel.PMIC_TMP,
                        LSADC_Channel.THM, LSADC_Channel.CC2, LSADC_Channel.VCONN_CABLE }; ;

                    // Start_Service runs before the rated current and load are set, so those steps
                    // happen while the service is running.
                    objtesterComm.Start_Service(ComplianceTestEnum.QC2p0_TC_12b_Tolerance_of_20_Volt_Output.DeclaredName(), LSADCList, false, false, false);

                    bServiceStarted = true;

                    //Rated Output Current at 20V
                    objTester.ConfigRatedCurrent(ModuleHelper.dQCratedCrnt20V, 20);

                    //Load at 20V
                    // we need to reconfigure the tester for full rated power
                    if (ModuleHelper.QcLegPortCount >= LegacyPortCnt.Dual_Port)
                    {
                        // The electronic load is disabled before the port and message settings
                        // below are changed and the second load is configured.
                        objTester.SetControllerConfiguration(ControllerConfigEnum.Eload_disable);
                        
                        double QCCurrentFor20V = 3;

                        // The second load's current is the rated power left after the 20V rated
                        // current, divided by 20V. Example: dQCratedPwr 100W and dQCratedCrnt20V
                        // 3A give (100 - 60) / 20 = 2A. This always overwrites the initial 3.
                        QCCurrentFor20V = (ModuleHelper.dQCratedPwr - 20 * ModuleHelper.dQCratedCrnt20V) / 20;

                        // Clamped to at most 3A, and a zero or negative remainder becomes 0.5A.
                        // Example: 130W with 2A gives 4.5A, clamped to 3A; 60W with 3A gives 0,
                        // which becomes 0.5A.
                        if (QCCurrentFor20V > 3) QCCurrentFor20V = 3;
                        else if (QCCurrentFor20V <= 0) QCCurrentFor20V = 0.5;

                        // The commands up to ConfigEload are sent with CommPORT set to EXTERNAL.
                        // CommPORT is set back to ONBOARD right after, before the VBUS register
                        // read and the test configuration.
                        PD_Controller.CommPORT = CommunicationPORT.EXTERNAL;
                        
                        // Ra is enabled only when ModuleHelper.Enable_Ra is set; otherwise no Ra
                        // command is sent.
                        if (ModuleHelper.Enable_Ra)
                            objTester.SetControllerConfiguration(ControllerConfigEnum.Ra_Enble);

                        objTester.SetControllerConfiguration(ControllerConfigEnum.EXT_Enable);
                        objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() {TesterDisableMessages.AttachCCReceived,
                            TesterDisableMessages.HardResetReceived, TesterDisableMessages.AttachCCTransmitted,
                            TesterDisableMessages.HardResetTransmitted}, false, true);

                        // The order is hvftc mode1 enable, then Eload_disable, then ConfigEload
                        // with the clamped current.
                        objTester.SetControllerConfiguration(ControllerConfigEnum.Eload_hvftc_mode1_enable);
                        objTester.SetControllerConfiguration(ControllerConfigEnum.Eload_disable);

                        // Only the second argument is computed (QCCurrentFor20V from above); all
                        // other arguments are fixed values.
                        objTester.ConfigEload(3, QCCurrentFor20V, true, 0, false, 100, VCONNLoading.NO_VCONN, true);

                        PD_Controller.CommPORT = CommunicationPORT.ONBOARD;
                    }

                    //Capture VBUS Value before Load Applied.
                    List<LSADC_DataRead> LsAdcPrevRead = objTester.ReadLSADCregisters(LSADCList);
                    // Takes the VBUS_INP reading from a register read made before
                    // QC_Legacy_Test_Configuration is applied, and reports it as the no-load value
                    // on a pass. If several VBUS_INP entries come back, the last one wins; if none
                    // do, the value stays 0.
                    double NOLoad_VBUS_Val = 0; for (int cnt = 0; cnt < LsAdcPrevRead.Count; cnt++) { if (LsAdcPrevRead[cnt].m_Channel == LSADC_Channel.VBUS_INP) NOLoad_VBUS_Val = LsAdcPrevRead[cnt].dValue; };

                    //Make the Configuration for the Test
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC2p0_TC_12b_Tolerance_of_20_Volt_Output));

                    //Wait for Comm Messages, so that Rated current increases, 
                    objtesterComm.WaitFor(15000);

                    //Capture Messages for the given Duration
                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        // The most recent assertion message is treated as the load-increase
                        // message, and all timing below is measured from its dStartTime. Whenever
                        // the list is non-empty, ValidateVBUSDrop is called afterwards with the
                        // first and last message start times, whatever the checks recorded.
                        PDMessage LastCurentMsg = objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1];
                        if (LastCurentMsg != null)
                        {
                            // ValidateCurrent checks that message against the rated 20V current.
                            // When it returns false, this method records nothing further except
                            // through ValidateVBUSDrop.
                            if (ValidateCurrent(testObj.TestResultObject, LastCurentMsg, ModuleHelper.dQCratedCrnt20V))
                            {
                                // The capture window starts m_PulseCapTol seconds before the
                                // message and spans 1.2 s. If this branch is not reached, the
                                // shared fields keep whatever values they already held.
                                dStartCaptime_Sec = LastCurentMsg.dStartTime - m_PulseCapTol;
                                dStopCaptime_Sec = dStartCaptime_Sec + 1.2;

                                //Compensate VBUS_INPUT by Cable Drop and Check
                                double p_min = 0, p_max = 0;
                                // Averages VBUS_INP over 10 ms, starting 10 ms after the message.
                                // p_min and p_max are filled but take no part in grading.
                                double VBUS_Stable = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.VBUS_INP,
                                                    LastCurentMsg.dStartTime + 0.01, 0.01, out p_min, out p_max);

                                // This first check uses the raw average without cable
                                // compensation, so a reading below Vbus20V_Min fails here even if
                                // compensation would have lifted it into range.
                                if (VBUS_Stable < Vbus20V_Min || VBUS_Stable > Vbus20V_Max)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    // The limit text is a fixed string; changing Vbus20V_Min or
                                    // Vbus20V_Max does not change it.
                                    testObj.TestResultObject.UpdateTestDesc("VBUS voltage was not in 20V range after applying Full Load, Measured VBUS voltage is" + ModuleHelper.FormatVolt(VBUS_Stable) + ", Limit [18V ~ 22V].");
                                }
                                else
                                {
                                    var messages = LastCurentMsg;
                                    if (messages != null)
                                    {
                                        // The same 10 ms average as VBUS_Stable, read again at the
                                        // same offset.
                                        double dCurrntVBUS_BeforeCompensation = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.VBUS_INP,
                                                                                    messages.dStartTime + 0.01, 0.01, out p_min, out p_max);
                                        // Adds the drop across CompensationRes at rated current.
                                        // Example: 19.6 V measured, 3 A rated and a
                                        // CompensationRes of 0.1 ohm give 19.6 + 0.3 = 19.9 V,
                                        // which is the value graded and reported.
                                        double dCurrntVBUS_AfterCompensation = dCurrntVBUS_BeforeCompensation + (ModuleHelper.dQCratedCrnt20V * CompensationRes);

                                        if (dCurrntVBUS_AfterCompensation < Vbus20V_Min || dCurrntVBUS_AfterCompensation > Vbus20V_Max)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("VBUS voltage was not in 20V range after applying Full Load, Measured VBUS voltage is" + ModuleHelper.FormatVolt(dCurrntVBUS_AfterCompensation) + ", Limit [18V ~ 22V].");
                                        }
                                        else
                                        {
                                            // On a pass, the description records both the no-load
                                            // reading taken before configuration and the
                                            // compensated full-load reading.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                            testObj.TestResultObject.UpdateTestDesc("Measured VBUS voltage at No-Load[0A] is :"
                                                + ModuleHelper.FormatVolt(NOLoad_VBUS_Val) + ", Limit [18V ~ 22V].");

                                            testObj.TestResultObject.UpdateTestDesc("Measured VBUS voltage at Full Load is :" + ModuleHelper.FormatVolt(dCurrntVBUS_AfterCompensation) + ", Limit [18V ~ 22V].");
                                        }
                                    }
                                    else
                                    {
                                        //If we could not able to capture the Load Increase Messages, then test case will go for Error
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testObj.TestResultObject.UpdateTestDesc("could not able to increase rated current messages, verify capture and re-run if required.");

                                    }
                                }
                            }
                        }
                        else
                        {
                            //If we could not able to capture the Messages, then test case will go for Error
                            testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                        }

                        //Validate Transition wait between Maximum VBUS Always
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);

                    }
                    else
                    {
                        //If we could not able to capture the Messages, then test case will go for Error
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }
                }
                else
                {
                    // NA path: no service was started, so bServiceStarted stays false and the
                    // cleanup block below is skipped.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Test case is only applicable for 20V supported DUT's.");
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                // The result object keeps whatever was written before the throw, and the cleanup
                // below still runs when the service had started.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "QC_Legacy_Factory : TC_12b_Tolerance_of_20_Volt_Output() -> ", ex);
            }

            //Disable QC Legacy
            if (bServiceStarted)
            {
                // The waveform image is taken before Stop_Service, using the shared capture window
                // and the same channel list the service was started with.
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 6, 20, LSADCList);
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);
            }

            return bRetVal;
        }
        /// <summary>
        /// Checks VBUS after the D+ REQUEST_CLOCK_MSB step (the 20V window if the device supports
        /// 20V, otherwise the 9V window), and again 500 ms after D- is floated (the 5V window).
        /// Each check is a named sub-result. This case always starts the service and has no started
        /// flag, so waveform capture and Stop_Service run on every path, including after a caught
        /// exception.
        /// </summary>
        public bool QC_LG_TC_13_Maintain_9V_or_20V_with_Continuous_Request(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            List<LSADC_Channel> LSADCList = new List<LSADC_Channel>() { LSADC_Channel.VBUS_INP, LSADC_Channel.CONFIG1,
                    LSADC_Channel.PMIC_TMP, LSADC_Channel.THM };

            try
            {
                objtesterComm.Start_Service(ComplianceTestEnum.QC2p0_TC_13_Maintain_9V_or_20V_with_Continious_Request.DeclaredName(), LSADCList, false, false, false);

                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC2p0_TC_13_Maintain_9V_or_20V_with_Continious_Request));

                // Called after Start_Service and QC_Legacy_Test_Configuration, with
                // m_DatalineDelay and the D- FLOAT step as the target. An empty message list
                // afterwards ends the case as Error.
                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.Dminus, ChanelOpermsg.FLOAT);

                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    #region Validations Aft DP 0.6 with Clock Msb
                    // If the D+ REQUEST_CLOCK_MSB message is missing, the whole case becomes
                    // Error; ValidateVBUSDrop still runs because the list is non-empty.
                    PDMessage msg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dplus, ChanelOpermsg.REQUEST_CLOCK_MSB);
                    if (msg != null)
                    {
                        // The capture window runs from 100 ms before that message to 1.9 s after
                        // it.
                        dStartCaptime_Sec = msg.dStartTime - 0.1;
                        dStopCaptime_Sec = dStartCaptime_Sec + 2;

                        // ValidateDatalines gates both VBUS checks. When it returns false, neither
                        // sub-result is added here.
                        if (ValidateDatalines(testObj.TestResultObject, msg, ChanelOpermsg.REQUEST_CLOCK_MSB, Datachannelmsg.Dplus))
                        {
                            double vbus_min = 0, vbus_max = 0;
                            // Averages over 10 ms, starting 18 ms after the D+ step.
                            double vbus_5V_Aft_Dplus = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.VBUS_INP,
                                msg.dStartTime + 0.018, 0.010, out vbus_min, out vbus_max);
                            // The sub-result is named from the display name plus "D+ _0.6V", and
                            // it is added to the parent whether it passes or fails.
                            TestCaseHelper.PDTestResult testresult = new TestCaseHelper.PDTestResult(testObj.DisplayName + "D+ _0.6V", 0);
                            // 20V-capable devices are graded between Vbus20V_Min and Vbus20V_Max,
                            // and all others between Vbus9V_Min and Vbus9V_Max; both bounds are
                            // inclusive pass values.
                            if (ModuleHelper.IsUUTsupports20V)
                            {
                                if (vbus_5V_Aft_Dplus < Vbus20V_Min || vbus_5V_Aft_Dplus > Vbus20V_Max)
                                {
                                    testresult.UpdateTestResult(TestResult.Fail);
                                    testresult.UpdateTestDesc("VBUS voltage  was not in 20V range, Measured voltage value is : " + ModuleHelper.FormatVolt(vbus_5V_Aft_Dplus, Units.VOLT) + ".");
                                }
                                else
                                {
                                    testresult.UpdateTestResult(TestResult.Pass);
                                    testresult.UpdateTestDesc("VBUS voltage after D+ 0.6V is:(" + ModuleHelper.FormatVolt(vbus_5V_Aft_Dplus) + "),  Limit[18 ~ 22]V.");
                                }
                            }
                            else
                            {
                                if (vbus_5V_Aft_Dplus < Vbus9V_Min || vbus_5V_Aft_Dplus > Vbus9V_Max)
                                {
                                    testresult.UpdateTestResult(TestResult.Fail);
                                    testresult.UpdateTestDesc("VBUS voltage  was not maintaining with 9V.");
                                }
                                else
                                {
                                    testresult.UpdateTestResult(TestResult.Pass);
                                    testresult.UpdateTestDesc("VBUS voltage after D+ 0.6V is:(" + ModuleHelper.FormatVolt(vbus_5V_Aft_Dplus) + "),  Limit[8.55~9.9V].");
                                }
                            }

                            testObj.TestResultObject.AddTest(testresult);
                            #endregion

                            #region Validations for Float and Capture Anylsis(if passed)
                            // Created before validateFloat runs, but added to the parent only when
                            // validateFloat on D- returns true.
                            TestCaseHelper.PDTestResult testresult1 = new TestCaseHelper.PDTestResult(testObj.DisplayName + "D- _Float", 0);
                            // msg now holds the D- FLOAT message; the D+ message is not used after
                            // this point.
                            msg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus, ChanelOpermsg.FLOAT);

                            if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus))
                            {
                                if (msg != null)
                                {
                                    // Samples 10 ms starting 500 ms after D- is floated, and
                                    // grades the result between Vbus5V_Min and Vbus5V_Max.
                                    vbus_5V_Aft_Dplus = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.VBUS_INP,
                                    msg.dStartTime + 0.500, 0.010, out vbus_min, out vbus_max);


                                    if (vbus_5V_Aft_Dplus < Vbus5V_Min || vbus_5V_Aft_Dplus > Vbus5V_Max)
                                    {
                                        testresult1.UpdateTestResult(TestResult.Fail);
                                        testresult1.UpdateTestDesc("VBUS voltage was not maintaining with 5V.");
                                    }
                                    else
                                    {
                                        testresult1.UpdateTestResult(TestResult.Pass);
                                        testresult1.UpdateTestDesc("VBUS voltage after D- Float is:(" + ModuleHelper.FormatVolt(vbus_5V_Aft_Dplus) + ") Limit[4.75~5.5V].");
                                    }

                                }
                                else
                                {
                                    // A missing FLOAT message marks only this sub-result as Error,
                                    // not the parent.
                                    testresult1.UpdateTestResult(TestResult.Error);
                                    testresult1.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                                }

                                testObj.TestResultObject.AddTest(testresult1);
                                #endregion
                            }
                        }
                    }
                    else
                    {
                        //If we could not able to capture the Messages, then test case will go for Error
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }

                    //Validate Transition wait between Maximum VBUS Always
                    ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime,
                        objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);

                }
                else
                {
                    //If we could not able to capture the Messages, then test case will go for Error
                    testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "QC_Legacy_Factory : Maintain_9V_with_Continuous_Request() -> ", ex);
            }

            // The capture window comes from the shared fields, so if no D+ message was found it
            // keeps the values set earlier.
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 0, 20, LSADCList);
            // This case passes false and objQcStopService to Stop_Service, which the other cases
            // here do not.
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, objQcStopService);
            return bRetVal;
        }

        /// <summary>
        /// For QC 2.0 devices only, checks that VBUS stays between Vbus5V_Min and Vbus5V_Max after
        /// both data lines float and continuous-mode pulses are injected on D+ and then D-. Other
        /// device types get NA, and no service is started.
        /// </summary>
        public bool QC_LG_TC_13a_Continuous_Mode_Test(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bRetVal = false;
            bool bServiceStarted = false;
            List<LSADC_Channel> LSADCList = new List<LSADC_Channel>() { LSADC_Channel.VBUS_INP, LSADC_Channel.CONFIG1, LSADC_Channel.PMIC_TMP,
                                                LSADC_Channel.THM };
            try
            {
                if (ModuleHelper.QCDutType == QCLegacy_DUT_Type.QC2p0)
                {
                    // Both D+ and D- are floated before Start_Service is called.
                    objTester.FloatBothDpDn();
                    objtesterComm.Start_Service(ComplianceTestEnum.QC2p0_TC13a_Continuous_Mode_Test.DeclaredName(), LSADCList, false, false, false);
                    bServiceStarted = true;

                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC2p0_TC13a_Continuous_Mode_Test));

                    // Waits with the D- ACCEPT_REQUEST_CLOCK_CONT step as the target message.
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.Dminus, ChanelOpermsg.ACCEPT_REQUEST_CLOCK_CONT);

                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        // The D- float check and then the D+ float check must both pass. If either
                        // returns false, nothing further is recorded here apart from what
                        // validateFloat writes itself.
                        if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus))
                        {
                            if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dplus))
                            {
                                // The D+ REQUEST_CLOCK_MSB message anchors the capture window,
                                // which runs for 1.5 s from its start.
                                PDMessage LastDpFloatMsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dplus, ChanelOpermsg.REQUEST_CLOCK_MSB);
                                if (LastDpFloatMsg != null)
                                {
                                    dStartCaptime_Sec = LastDpFloatMsg.dStartTime;
                                    dStopCaptime_Sec = dStartCaptime_Sec + 1.5;

                                    PDMessage LastDmAcceptReqClock = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus, ChanelOpermsg.ACCEPT_REQUEST_CLOCK_CONT);
                                    if (LastDmAcceptReqClock != null)
                                    {
                                        double p_minVal = 0, p_MaxVal = 0;
                                        // The 5V window must already hold 65 ms after the
                                        // continuous-mode accept. Outside it, the case fails
                                        // without any pulse being checked.
                                        double time_of_5V_Persistent = LastDmAcceptReqClock.dStartTime + 0.065;
                                        //After 65mS, Verify Vbus Output
                                        double vbus_5V_Aft_Dplus = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.VBUS_INP,
                                                        time_of_5V_Persistent, 0.010, out p_minVal, out p_MaxVal);

                                        if (vbus_5V_Aft_Dplus >= Vbus5V_Min && vbus_5V_Aft_Dplus <= Vbus5V_Max)
                                        {
                                            // ValidatePulses on D+ gates both the D+ check and the
                                            // D- pulse check below; the D- check runs only when
                                            // this returns true.
                                            if (ValidatePulses(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dplus))
                                            {
                                                // Takes the last INJECT_10_CLOCKS_1 and
                                                // INJECT_10_CLOCKS_2 messages on D+. Both must
                                                // exist, or the case becomes Error.
                                                PDMessage lastFirstPulseMsg = getLastpulses(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dplus, ChanelOpermsg.INJECT_10_CLOCKS_1);
                                                PDMessage lastSecondPulseMsg = getLastpulses(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dplus, ChanelOpermsg.INJECT_10_CLOCKS_2);
                                                if (lastFirstPulseMsg != null && lastSecondPulseMsg != null)
                                                {
                                                    // Averages VBUS over 10 ms, starting 10 ms after the
                                                    // second D+ pulse group.
                                                    double vbus_5V_Aft_Dplus1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.VBUS_INP,
                                                            lastSecondPulseMsg.dStartTime + 0.01, 0.010, out p_minVal, out p_MaxVal);
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QC_Legacy_Factory : vbus_5V_Aft_Dplus : " + vbus_5V_Aft_Dplus1 + " Vbus5V_Min : " + Vbus5V_Min + " Vbus5V_Max : " + Vbus5V_Max);
                                                    // Both bounds are inclusive, so a reading exactly at
                                                    // Vbus5V_Min or Vbus5V_Max passes.
                                                    if (vbus_5V_Aft_Dplus1 >= Vbus5V_Min && vbus_5V_Aft_Dplus1 <= Vbus5V_Max)
                                                    {
                                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                                        testObj.TestResultObject.UpdateTestDesc("[PASS]Vbus voltage was in 5V range[4.75V ~ 5.5V] after applying continious pulse in D+, Measured vbus voltage " + ModuleHelper.FormatVolt(vbus_5V_Aft_Dplus1, Units.VOLT));
                                                    }
                                                    else
                                                    {
                                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                        testObj.TestResultObject.UpdateTestDesc("[FAIL]Vbus voltage was increased after applying continious pulse in D+, Measured vbus voltage " + ModuleHelper.FormatVolt(vbus_5V_Aft_Dplus1, Units.VOLT));
                                                    }
                                                }
                                                else
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                                                }

                                                // The D- check writes into the same top-level result
                                                // after the D+ check, so both verdicts are sent to
                                                // one object in that order.
                                                if (ValidatePulses(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus))
                                                {
                                                    PDMessage lastFirstPulseMsgDm = getLastpulses(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus, ChanelOpermsg.INJECT_10_CLOCKS_1);
                                                    PDMessage lastSecondPulseMsgDm = getLastpulses(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus, ChanelOpermsg.INJECT_10_CLOCKS_2);

                                                    if (lastFirstPulseMsgDm != null && lastSecondPulseMsgDm != null)
                                                    {
                                                        // The same 10 ms average, taken 10 ms after the
                                                        // second D- pulse group.
                                                        double vbus_5V_Aft_Dminus = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.VBUS_INP,
                                                            lastSecondPulseMsgDm.dStartTime + 0.01, 0.010, out p_minVal, out p_MaxVal);
                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QC_Legacy_Factory : vbus_5V_Aft_Dminus : " + vbus_5V_Aft_Dminus + " Vbus5V_Min : " + Vbus5V_Min + " Vbus5V_Max : " + Vbus5V_Max);
                                                        if (vbus_5V_Aft_Dminus >= Vbus5V_Min && vbus_5V_Aft_Dminus <= Vbus5V_Max)
                                                        {
                                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                                            testObj.TestResultObject.UpdateTestDesc("[PASS]Vbus voltage was in 5V range[4.75V ~ 5.5V] after applying continuous pulse in D+, Measured vbus voltage " + ModuleHelper.FormatVolt(vbus_5V_Aft_Dminus, Units.VOLT));
                                                        }
                                                        else
                                                        {
                                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                            testObj.TestResultObject.UpdateTestDesc("[FAIL]Vbus voltage was decreased after applying continuous pulse in D-, Measured vbus voltage " + ModuleHelper.FormatVolt(vbus_5V_Aft_Dminus, Units.VOLT));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("[FAIL]Vbus voltage was not in 5V range[4.75V ~ 5.5V]");

                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                                }
                            }
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Test case only applicable for QC 2.0 DUT's");
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "QC_Legacy_Factory : QC_LG_TC_12a_Transition_from_9_V_to_20_V() -> ", ex);
            }


            if (bServiceStarted)
            {
                // Here Stop_Service runs before Capture_WaveformImg, the reverse of the other
                // cases in this file. Both are skipped for the NA path.
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 3, 5, LSADCList);
            }

            return bRetVal;
        }
        #endregion

        /// <summary>
        /// Grades a transition on D- in two sub-results. The first is the level and the 11 crossing
        /// time after the D- REQUEST_CLOCK_MSB step. The second is timing and level after D- is
        /// floated. Capture, Stop_Service and FloatBothDpDn run on every path, with no started
        /// flag.
        /// </summary>
        public bool Transition_from_12V_to_5V(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            List<LSADC_Channel> LSADCList = new List<LSADC_Channel>() { LSADC_Channel.VBUS_INP, LSADC_Channel.CONFIG1, LSADC_Channel.PMIC_TMP,
                                                LSADC_Channel.THM };

            try
            {
                objtesterComm.Start_Service(ComplianceTestEnum.QC3_TC_05_Transition_from_12V_to_5V.DeclaredName(), LSADCList, false, false, false);

                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC3_TC_05_Transition_from_12V_to_5V));

                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.Dminus, ChanelOpermsg.FLOAT);
                
                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    #region Validations for Datalines
                    PDMessage msg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus, ChanelOpermsg.REQUEST_CLOCK_MSB);
                    if (msg != null)
                    {
                        // The capture window runs from 50 ms before the D- REQUEST_CLOCK_MSB
                        // message to 1.2 s after it.
                        dStartCaptime_Sec = msg.dStartTime - 0.05;
                        dStopCaptime_Sec = msg.dStartTime +1.20;

                        if (ValidateDatalines(testObj.TestResultObject, msg, ChanelOpermsg.REQUEST_CLOCK_MSB, Datachannelmsg.Dminus))
                        {
                            // Fetches the same message again with the same arguments.
                            msg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus, ChanelOpermsg.REQUEST_CLOCK_MSB);
                            double vbus_min = 0, vbus_max = 0;
                            
                            // Finds the tick where VBUS_INP reaches 5.5 within 18 ms after the
                            // step, and turns it into a time offset from the step.
                            long crossingTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(LSADC_Channel.VBUS_INP, msg.dStartTime, 0.018, 5.5);
                            double TGlitch_change_of_V2 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(crossingTick);
                            double Time_before_after = TGlitch_change_of_V2 - msg.dStartTime;
                            // Runs the same search for 11 within 500 ms. Time_before_after2 is the
                            // delay from the step to that crossing, and it is what the check below
                            // grades.
                            long crossingTick11V = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(LSADC_Channel.VBUS_INP, msg.dStartTime, 0.5, 11);
                            double TGlitch_change_of_V3 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(crossingTick11V);
                            double Time_before_after2 = TGlitch_change_of_V3 - msg.dStartTime;
                            TestCaseHelper.PDTestResult TGlitch_Gap = new TestCaseHelper.PDTestResult(testObj.DisplayName + "_D-_0.6", 0);
                            double vbus_5_min = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.VBUS_INP, msg.dStartTime + 0.1, 0.010, out vbus_min, out vbus_max);
                            // If VBUS 100 ms after the step (10 ms average) is at or above 10.2,
                            // the sub-result passes outright with no description. Below 10.2, it
                            // fails when the 11 crossing came within 20 ms and passes otherwise.
                            // Example: 5.0 V at 100 ms with the crossing at 15 ms fails; with the
                            // crossing at 30 ms it passes.
                            if (vbus_5_min < 10.2)
                            {
                                if (Time_before_after2 <= 0.02)
                                {
                                    TGlitch_Gap.UpdateTestResult(TestResult.Fail);
                                    TGlitch_Gap.UpdateTestDesc("VBUS voltage  was not maintaining with (Vbus_hV)11.4V.");
                                }
                                else
                                {
                                    TGlitch_Gap.UpdateTestResult(TestResult.Pass);
                                    TGlitch_Gap.UpdateTestDesc("Measured Voltage after TGlitch_V_Change is:" + ModuleHelper.FormatVolt(vbus_5_min));
                                }
                            }
                            else
                            {
                                TGlitch_Gap.UpdateTestResult(TestResult.Pass);
                            }
                            testObj.TestResultObject.AddTest(TGlitch_Gap);
                            // The FLOAT part runs only when validateFloat on D- returns true. Its
                            // sub-result is added only when the FLOAT message is found; otherwise
                            // the parent becomes Error.
                            if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus))
                            {

                                #region Validations for Float and Capture Anylsis(if passed)
                                TestCaseHelper.PDTestResult vbus5V_Value = new TestCaseHelper.PDTestResult(testObj.DisplayName + "_D-_Float", 0);
                                msg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus, ChanelOpermsg.FLOAT);

                                if (msg != null)
                                {
                                    // Tglitch_mode_change 20 - 60 ms, Tv_new_request <= 200ms
                                    crossingTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(LSADC_Channel.VBUS_INP, msg.dStartTime, 2, 11.4, false);
                                    TGlitch_change_of_V2 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(crossingTick);
                                    double Tglitch_mode_change = TGlitch_change_of_V2 - msg.dStartTime;

                                    // TV_new_request is the time from the float until VBUS reaches
                                    // 5.5 within 500 ms, using the same search mode.
                                    long T2 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(LSADC_Channel.VBUS_INP, msg.dStartTime, 0.5, 5.5, false);
                                    TGlitch_change_of_V3 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(T2);
                                    double TV_new_request = TGlitch_change_of_V3 - msg.dStartTime;
                                    // VBUS is then averaged over 5 ms, starting at that 5.5
                                    // crossing time.
                                    double vbus_5 = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.VBUS_INP, TGlitch_change_of_V3,
                                                0.005, out vbus_min, out vbus_max);
                                    // The upper bound is 5.5 scaled by dtolerance; with a
                                    // dtolerance of 0.05 it is 5.775 V. Outside the window, a
                                    // level below 4.75 or a TV_new_request over 200 ms fails. A
                                    // level only above the upper bound, with TV_new_request within
                                    // 200 ms, passes. Example: 5.9 V at 150 ms passes.
                                    if (vbus_5 < 4.75 || vbus_5 > 5.5 + 5.5 * dtolerance)
                                    {
                                        if (TV_new_request > 0.2 || vbus_5 < 4.75)
                                        {
                                            vbus5V_Value.UpdateTestResult(TestResult.Fail);
                                            vbus5V_Value.UpdateTestDesc("VBUS voltage  was not maintaining with Tv_new_request .");
                                        }
                                        else
                                        {
                                            vbus5V_Value.UpdateTestResult(TestResult.Pass);
                                            vbus5V_Value.UpdateTestDesc("Measured Tglitch_mode_change is:" + ModuleHelper.FormatTime(Tglitch_mode_change) + ", Limit: [20mS~60mS]");
                                            vbus5V_Value.UpdateTestDesc("Measured Tv_new_request is:" + ModuleHelper.FormatTime(TV_new_request) + ", Limit: [<=200mS]");
                                        }
                                    }
                                    else
                                    {
                                        // Inside the window, Pass is recorded first, then
                                        // UpdateTestResult(Fail) is called if Tglitch_mode_change
                                        // is outside 20 to 60 ms. TV_new_request is only reported
                                        // here, not compared. Example: 5.0 V with a
                                        // Tglitch_mode_change of 70 ms records Fail after the
                                        // Pass.
                                        vbus5V_Value.UpdateTestResult(TestResult.Pass);
                                        vbus5V_Value.UpdateTestDesc("Measured Tv_new_request is:" + ModuleHelper.FormatTime(TV_new_request) + ", Limit: [<=200mS]");
                                        vbus5V_Value.UpdateTestDesc("VBUS voltage after D- 0.6V is:(" + ModuleHelper.FormatVolt(vbus_5) + ") .");
                                        if (Tglitch_mode_change > 0.06 || Tglitch_mode_change < 0.02)
                                        {
                                            vbus5V_Value.UpdateTestResult(TestResult.Fail);
                                            vbus5V_Value.UpdateTestDesc("Measured Tglitch_mode_change is: " + ModuleHelper.FormatTime(Tglitch_mode_change) + ", Limit: [20mS~60mS]");
                                        }
                                    }
                                    testObj.TestResultObject.AddTest(vbus5V_Value);
                                }
                                else
                                {
                                    //If we could not able to capture the Messages, then test case will go for Error
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                                }
                                #endregion
                            }
                        }
                    }
                    else
                    {
                        //If we could not able to capture the Messages, then test case will go for Error
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }

                    //Validate Transition wait between Maximum VBUS Always
                    ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime,
                        objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                }
                else
                {
                    //If we could not able to capture the Messages, then test case will go for Error
                    testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                }

            }
            catch (Exception ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "QC_Legacy_Factory : Transition_from_12V_to_5V() -> ", ex);
            }

            // Runs after success, failure or a caught exception, using the shared capture window.
            // Both data lines are floated last, after Stop_Service.
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 3, 15, LSADCList);
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);
            objTester.FloatBothDpDn();

            return bRetVal;
        }
       
        #endregion
    }  
}
