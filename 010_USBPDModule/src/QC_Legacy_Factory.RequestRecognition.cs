/*
 * Runs the QC Legacy factory tests on a device and records each verdict in the test case's
 * TestResultObject. ExecuteQCLegacy_PDReqRecog walks ModuleHelper.TestCaseList and hands each
 * selected case to its test method. The test methods follow one pattern: start a streaming service
 * on a list of LSADC channels, configure the tester for the QC test ID, wait for data-line
 * assertion messages, then validate pulses and averaged voltages from the recorded data. Each test
 * then resets the tester, captures a waveform image and stops the service. The capture window
 * lives in the shared fields dStartCaptime_Sec and dStopCaptime_Sec, which a test may set from the
 * pulse it found and which Tolerance_of_5V_output leaves set for the next test. Rdat_lkg derives a
 * leakage resistance from two D+ readings, one taken before and one after the data lines are
 * released.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule
{
    /// <summary>
    /// This class performs the Qualcomm Quick Charge functions for QC Legacy
    /// </summary>
    public partial class QC_Legacy_Factory
    {
        /// <summary>
        /// Measures data-line leakage resistance. After the expected D+/D- pulses are captured and
        /// validated, D+ is averaged shortly after a D- pulse start (V1). The data lines are then
        /// released and D+ is read again from the registers (V2). The resistance is V1*249/(V2-V1)
        /// in kilo-ohms, scaled by the board compensation. A missing message at any step gives
        /// RetestRequired, and the cleanup after the try always runs.
        /// </summary>
        public bool Rdat_lkg(TestCaseDetails testObj)
        {
            bool fRetVal = false;
            // Stays null if an exception is thrown before the channel list is built, and is then
            // passed as it stands to the waveform capture in the cleanup.
            List<LSADC_Channel> o_Chnls = null;

            try
            {
                //Compensation resistance
                double d_Comptn_Res = 0;
                // The calibration value is stored as an integer in hundredths, and zero or
                // negative leaves no compensation. Example: 250 becomes 2.5, which later scales
                // the result by 1 + 2.5/10000.
                if (PD_Helper.BoardCaliData.QC_Leagecy.RDAT_LKG_RES_COMPENSATION > 0)
                {
                    int i_Res = PD_Helper.BoardCaliData.QC_Leagecy.RDAT_LKG_RES_COMPENSATION;
                    d_Comptn_Res = i_Res / 100.0;
                }

                // Switches on the tester resistance configuration for this measurement. It is
                // turned off again with all four flags false, both before the resistance is
                // computed and in the final cleanup.
                objTester.EnableResistance(true, false, false, true);

                #region Capture waveform setting
                {
                    // These three channels are streamed by the service and also read back directly
                    // from the LSADC registers for V2, so D_PLUS_VOLT must stay in the list.
                    o_Chnls = new List<LSADC_Channel>() {
                {LSADC_Channel.CC_BUS_VOLT},
                {LSADC_Channel.D_PLUS_VOLT},
                {LSADC_Channel.VBUS_VOLT} };
                    // Starts capturing the listed channels under this test's name. The matching
                    // Stop_Service after the try runs on every path, including after an exception.
                    objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_Leagecy_RDAT_LKG.DeclaredName(), o_Chnls);
                }
                // DUT type 1 gets an operator pop-up before the test configuration is sent.
                if (iqcDut_Type == 1)
                    ShowPopUpIfPowerBank();
                #endregion

                //QC Legacy Rdpt_Lkg Connection and Test Configuration
                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_Leagecy_RDAT_LKG));

                //Wait to capture for Qc Legacy PD req recog messages
                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.Dm, ChanelOpermsg.Pulse, 3);

                // With no assertion messages at all the test cannot be judged and is marked
                // RetestRequired. If validateFloat or ValidateDatalines returns false, this method
                // writes nothing further and leaves the verdict to whatever those helpers
                // recorded.
                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    //Validate Min, Max compliance datapulses					
                    if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs,
                        Datachannelmsg.Dp, ChanelOpermsg.Pulse))
                    {
                        // validateFloat runs for D+ first and then D-, and both must return true
                        // before any single message is looked up.
                        if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs,
                            Datachannelmsg.Dm, ChanelOpermsg.Pulse))
                        {
                            //Validator test criteria – D+/D- High -D+/D- 3.3V for 325ms ± 25ms with 10ms to settle.
                            PDMessage i_Para = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs,
                              Datachannelmsg.Dm, ChanelOpermsg.Pulse);
                            // Each lookup in this chain must find its message. A null at any step
                            // ends the test with RetestRequired and the unable-to-capture
                            // description.
                            if (i_Para != null)
                            {
                                if (ValidateDatalines(testObj.TestResultObject, i_Para, ChanelOpermsg.Pulse, Datachannelmsg.Dm))
                                {
                                    //Validator test criteria – D+ Ramps to 2.7V for 250ms while D- ramps down to 0.6V over 250ms.   
                                    i_Para = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs,
                                   Datachannelmsg.Dp, ChanelOpermsg.Pulse);
                                    // The D+ pulse only has to exist. The variable is overwritten
                                    // by the next lookup, and the D+ pulse itself is not measured
                                    // here.
                                    if (i_Para != null)
                                    {
                                        //Get D- Assertion message and validate
                                        i_Para = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs,
                                       Datachannelmsg.Dm, ChanelOpermsg.Enable);

                                        // The D- enable message must also be present, though only
                                        // its existence is checked.
                                        if (i_Para != null)
                                        {
                                            //Validate Min, Max compliance datapulses
                                            i_Para = GetResistance(objtesterComm.m_StrmSrv.GetAssertionMsgs,
                                               Datachannelmsg.Dm, ChanelOpermsg.Pulse);
                                            // GetResistance returns the D- pulse message whose
                                            // start time anchors the V1 reading.
                                            if (i_Para != null)
                                            {
                                                double d_avgvaluev1 = 0, v_samples1 = 0;
                                                // V1 is D+ averaged starting 100 ms after that pulse
                                                // start, with 0.01 passed as the averaging argument.
                                                // The returned value is kept and both out values are
                                                // ignored.
                                                double dAvgVal_1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.D_PLUS_VOLT,
                                                    i_Para.dStartTime + 0.1, 0.01d, out d_avgvaluev1, out v_samples1);
                                                // In the production-test application the operator is
                                                // asked to unplug the device and confirm before the
                                                // data lines are released, so the V2 reading follows
                                                // that prompt.
                                                if (FWAppObj.FWHost.ApplicationType == AppType.AppType_ProdTest)
                                                {
                                                    FWAppObj.FWHost.ShowMessage("Unplug the DUT from the C2-Gen2 controller, then click OK.",
                                                         FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK,
                       MessageBoxIcon.Information,
                       MessageBoxDefaultButton.Button1,
                       MessageBoxOptions.DefaultDesktopOnly,
                       true, null, false);
                                                }
                                                // V2 must be read after D+ and D- are disabled,
                                                // because the formula depends on the difference
                                                // between the two states.
                                                objTester.DisableD_Pus_D_Minus();
                                                // Read D+ Voltage
                                                double dAvgVal_2 = 0;
                                                // V2 is a single register snapshot rather than an
                                                // average. It stays 0 if no D_PLUS_VOLT entry comes
                                                // back.
                                                List<LSADC_DataRead> m_AvgRes = objTester.ReadLSADCregisters(o_Chnls);
                                                for (int i = 0; i < m_AvgRes.Count; i++)
                                                {
                                                    if (m_AvgRes[i].m_Channel == LSADC_Channel.D_PLUS_VOLT)
                                                        dAvgVal_2 = m_AvgRes[i].dValue;
                                                }
                                                //Reset QC state to 0V steady state during capture when test case completes
                                                objTester.EnableResistance(false, false, false, false);
                                                objtesterComm.WaitFor(500); //pull low times
                                                objTester.EnableQcLegacyMode(true);
                                                // V1 and V2 are logged before the resistance is
                                                // computed, so any verdict can be traced back to the
                                                // two readings.
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RunTimeMode, "QC_Legacy_Factory : Rdat_Lkg_Volt_V1:" + dAvgVal_1.ToString("#0.########") + "V", default(DebLogIdentifier));
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RunTimeMode, "QC_Legacy_Factory : Rdat_Lkg_Volt_V2:" + dAvgVal_2.ToString("#0.########") + "V", default(DebLogIdentifier));
                                                //Rdat_lkg [kilo] = (Vld_V1 * 249 * 1000)/( Vld_V2 – Vld_V1) 
                                                double Rdat_Lkg_i = (dAvgVal_1 * 238 * 1000) / (dAvgVal_2 - dAvgVal_1);
                                                // Worked example: V1 = 2.5 V and V2 = 3.3 V give 2.5
                                                // * 249 * 1000 / 0.8 = 778125, which the division by
                                                // 1000 turns into 778.125 kilo-ohms. V2 must differ
                                                // from V1 for the result to be finite.
                                                double Rdat_Lkg_o = (dAvgVal_1 * 249 * 1000) / (dAvgVal_2 - dAvgVal_1);
                                                Rdat_Lkg_o = Rdat_Lkg_o / (Convert.ToDouble(1000));
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RunTimeMode, "QC_Legacy_Factory : Rdat_lkg_Without Compensation: -> " + Rdat_Lkg_i.ToString("#0.#####") + "kohms", default(DebLogIdentifier));
                                                double Rdat_Lkg_o_withoutComp = Rdat_Lkg_o;
                                                // Compensation adds a fraction of the result. With a
                                                // calibration value of 2.5, 778.125 becomes 778.125
                                                // * 1.00025, about 778.32 kilo-ohms.
                                                Rdat_Lkg_o = Rdat_Lkg_o + ((d_Comptn_Res / 10000.0) * Rdat_Lkg_o);

                                                // Inside the nominal 300 to 1500 kilo-ohm window the
                                                // test passes directly. Outside it, the calibrated
                                                // board limits give a second check: a value within
                                                // them passes and anything beyond them fails. The
                                                // fail text always quotes the nominal window.
                                                if (Rdat_Lkg_o < 300 || Rdat_Lkg_o > 1500)
                                                {
                                                    double LowerRes_Limit = PD_Helper.BoardCaliData.QC_Leagecy.RDAT_LKG_LOWER_RESISTANCE;
                                                    double UpperRes_Limit = PD_Helper.BoardCaliData.QC_Leagecy.RDAT_LKG_UPPER_RESISTANCE;
                                                    if (Rdat_Lkg_o < LowerRes_Limit || Rdat_Lkg_o > UpperRes_Limit)
                                                    {
                                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                        testObj.TestResultObject.UpdateTestDesc("Rdak_lkg was not in Spec limit, Measured Rdat_lkg: " + Rdat_Lkg_o.ToString("#0.####") + "K ohms, Limit: [300~1500]K ohms.");
                                                    }
                                                    else
                                                    {
                                                        // A pass through the calibrated limits reports a
                                                        // value shifted back into the nominal window.
                                                        // Example: upper limit 1510 and a measurement of
                                                        // 1505 reports 1505 - 10 = 1495, and lower limit 290
                                                        // with 295 reports 295 + 10 = 305. If the calibrated
                                                        // limits are narrower than the nominal window, no
                                                        // value reaches this branch.
                                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                                        if (Rdat_Lkg_o > 1500)
                                                            //Considering that the code measures about 10k ohms lower, we want to subtract off the amt
                                                            //that pushes it over the upper end of the limits (when this occurs).
                                                            testObj.TestResultObject.UpdateTestDesc("Measured Rdat_lkg : " + (Rdat_Lkg_o - (UpperRes_Limit - 1500)).ToString("#0.####") + "K ohms, Limit: [300~1500]K ohms.");
                                                        else
                                                            //Considering that the code measures about 10k ohms lower, we want to add that amt to measurement
                                                            testObj.TestResultObject.UpdateTestDesc("Measured Rdat_lkg : " + (Rdat_Lkg_o + (300 - LowerRes_Limit)).ToString("#0.####") + "K ohms, Limit: [300~1500]K ohms.");
                                                    }
                                                }
                                                else
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                                    testObj.TestResultObject.UpdateTestDesc("Measured Rdat_lkg is: " + Rdat_Lkg_o.ToString("#0.####") + "K ohms,Limit: [300~1500]K ohms");
                                                }
                                            }
                                            else
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.RetestRequired);
                                                testObj.TestResultObject.UpdateTestDesc(UserMessages.UnableToCaptMsgs);
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.RetestRequired);
                                            testObj.TestResultObject.UpdateTestDesc(UserMessages.UnableToCaptMsgs);
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.RetestRequired);
                                        testObj.TestResultObject.UpdateTestDesc(UserMessages.UnableToCaptMsgs);
                                    }
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.RetestRequired);
                                testObj.TestResultObject.UpdateTestDesc(UserMessages.UnableToCaptMsgs);
                            }
                        }
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.RetestRequired);
                    testObj.TestResultObject.UpdateTestDesc(UserMessages.UnableToCaptMsgs);
                }

            }
            catch (Exception e)
            {
                // An exception skips the rest of the measurement but not the cleanup below, which
                // resets the resistances, captures the waveform and stops the service, in that
                // order.
                fRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RunTimeMode, "QC_Legacy_Factory : Rdat_lkg() -> ", e);
            }

            //Reset Controller configuration
            objTester.EnableResistance(false, false, false, false);
            
            //Capture waveform
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 0, 0, o_Chnls);

            //Disable required number of Load modules
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);

            return fRetVal;
        }
        /// <summary>
        /// Execute Qualcomm Quick Charge PD negotiation functions
        /// </summary>
        public bool ExecuteQCLegacy_PDReqRecog()
        {
            // Each case's outcome goes to its own TestResultObject, and this method only
            // dispatches.
            bool bRetVal = false;
            try
            {
                if (ModuleHelper.TestCaseList.Count > 0)
                {
                    // Cases run in list order. Unselected cases, and cases whose enum matches none
                    // of the branches, are skipped without writing a result.
                    for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                    {
                        TestCaseDetails testObj = ModuleHelper.TestCaseList[i];

                        // Checked before each case, so a stop request takes effect between tests.
                        // The test already running finishes its own cleanup, and the remaining
                        // cases are not started.
                        if (FWAppObj.FWHost.StopRunSequence)
                            return false;

                        if (testObj.IsSelected)
                        {
                            //Check testcase enum and call respective methods
                            #region QC Test Case : Execution - STATED
                            if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_Leagecy_Taper1)
                            {
                                // Every branch brackets its test with a start log (true) and an
                                // end log (false). All branches except the Taper14 case call
                                // SetTester_Disable_PD first, so each of those tests starts from a
                                // disabled tester.
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                //Disable test env before running test cases
                                SetTester_Disable_PD();
                                // Tolerance_of_5V_output leaves dStopCaptime_Sec set from its own
                                // result. A following test that does not set the window itself
                                // captures relative to that value.
                                Tolerance_of_5V_output(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            else if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_Leagecy_DP06_Taper2)
                            {
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                //Disable test env before running test cases
                                SetTester_Disable_PD();
                                Transition_from_5v_to_12V(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            else if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_Leagecy_Taper3)
                            {
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                //Disable test env before running test cases
                                SetTester_Disable_PD();
                                Tolerance_of_12V_output(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            else if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_Leagecy_DP06_Taper4)
                            {
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                //Disable test env before running test cases
                                SetTester_Disable_PD();
                                Transition_from_12v_to_9V(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            else if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_Leagecy_Taper5)
                            {
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                //Disable test env before running test cases
                                SetTester_Disable_PD();
                                Tolerance_of_9V_output(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            else if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_Leagecy_Taper6)
                            {
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                //Disable test env before running test cases
                                SetTester_Disable_PD();
                                Maintain_9V_with_Reserved_Request(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            else if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_Leagecy_Taper7)
                            {
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                //Disable test env before running test cases
                                SetTester_Disable_PD();
                                QC_LG_TC_12a_Transition_from_9_V_to_20_V(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            else if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_Leagecy_Taper8)
                            {
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                //Disable test env before running test cases
                                SetTester_Disable_PD();
                                QC_LG_TC_12b_Tolerance_of_20_Volt_Output(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            else if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_Leagecy_Taper9)
                            {
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                //Disable test env before running test cases
                                SetTester_Disable_PD();
                                QC_LG_TC_13_Maintain_9V_or_20V_with_Continuous_Request(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            else if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_Leagecy_Taper10)
                            {
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                //Disable test env before running test cases
                                SetTester_Disable_PD();
                                QC_LG_TC_13a_Continuous_Mode_Test(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            else if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_Leagecy_Taper11)
                            {
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                //Disable test env before running test cases
                                SetTester_Disable_PD();
                                Transition_from_12V_to_5V(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            else if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_Taper12)
                            {
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                //Disable test env before running test cases
                                SetTester_Disable_PD();
                                QC_LG_TC_15_Portable_Device_Removalfor_TypeAand_MicroB_Connectors(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            else if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_Taper13)
                            {
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                //Disable test env before running test cases
                                SetTester_Disable_PD();
                                QC_LG_TC_16_Portable_Device_Removalfor_TypeC_ConnectorOnly(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            else if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_Taper14)
                            {
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                // The Taper14 case skips SetTester_Disable_PD and instead enables
                                // VCONN through objtesterComm.objTester before the reconnect-time
                                // test.
                                objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.EnableVCONN);
                                QC_LG_TC_17_Portable_Device_Reconnect_Timefor_TypeC_ConnectorOnly(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            #endregion
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception escaping a test method ends the whole loop, so later cases in the
                // list are not run.
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RunTimeMode, "QC_Legacy_Factory : ExecuteQCLegacy_PDReqRecog() -> ", e);
            }

            return bRetVal;
        }

        // QC: 2.0 TC_5 - 5V Tolerance Test
        public bool Tolerance_of_5V_output(TestCaseDetails testObj)
        {
            // Checks VBUS at 5 V after the D- pulse that starts the QC sequence. The CC1 analog
            // reading just before the pulse must be at most 1. VBUS must be within
            // Vbus5V_Min..Vbus5V_Max 1.5 s after the pulse with no load, and again under the rated
            // 5 V current after IR compensation. With two or more ports, port 1 is configured
            // through Enable_EloadCC2 and ConfigEload, and restored after the try.
            bool fRetVal = false;
            List<LSADC_Channel> o_Chnls = new List<LSADC_Channel>() {
                {LSADC_Channel.VCONN_ANALOG_CC1},
                {LSADC_Channel.CC_BUS_VOLT},
                {LSADC_Channel.D_PLUS_VOLT},
                {LSADC_Channel.VBUS_VOLT} };
            try
            {
                // The port count is compared as an integer. The same two-or-more condition guards
                // the restore block after the try, so setup and restore stay paired.
                if ((int)ModuleHelper.QcLegPortCount >= 2)
                {
                    // Two-port setups add CC2 VCONN and VC_VOLT to the four default channels. The
                    // same list is later passed to the waveform capture.
                    o_Chnls = new List<LSADC_Channel>() {
                {LSADC_Channel.VCONN_ANALOG_CC1},
                {LSADC_Channel.CC_BUS_VOLT},
                {LSADC_Channel.D_PLUS_VOLT},
                {LSADC_Channel.VBUS_VOLT},
                {LSADC_Channel.VCONN_ANALOG_CC2},
                {LSADC_Channel.VC_VOLT}  };
                }

                objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_Leagecy_Taper1.DeclaredName(), o_Chnls);

                if (iqcDut_Type == 1)
                    ShowPopUpIfPowerBank();

                //Read LSADC values
                List<LSADC_DataRead> lstDataRead = objTester.ReadLSADCregisters(o_Chnls);
                double dvconn_V = 0.0;
                for (int i = 0; i < lstDataRead.Count; i++)
                {
                    if (lstDataRead[i].m_Channel == LSADC_Channel.CC_BUS_VOLT)
                        dvconn_V = lstDataRead[i].dValue;
                }

                //Configure Input Current limit of control setting
                objTester.ConfigRatedCurrent(ModuleHelper.dQCratedCrnt5V, VoltageCap.V5);

                if ((int)ModuleHelper.QcLegPortCount >= 2)
                {
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Enable_EloadCC2);
                    double d_ResVal = 3;
                    //Calculate connector resistor value - 
                    d_ResVal = (ModuleHelper.dQCratedPwr - 15) / 5.0;
                    if (d_ResVal > 3)
                        d_ResVal = 3;
                    else if (d_ResVal <= 0)
                        d_ResVal = 0.5;

                    // CommPORT selects the port that the following controller calls address. It is
                    // set to PORT1 for this setup and back to PORT0 at the end. If an exception is
                    // thrown in between, the restore block after the try also ends by setting
                    // PORT0.
                    PD_Controller.CommPORT = CommunicationPORT.PORT1;
                    //Dianbling VCONN
                    if (ModuleHelper.Enable_Ra_Port2)
                        objTester.SetControllerConfiguration(ControllerConfigEnum.DisableVCONN);

                    objTester.SetControllerConfiguration(ControllerConfigEnum.DisConnVCONNToCC);

                    objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() {
                        {TesterDisableMessages.DisableGoodCrc},
                        {TesterDisableMessages.DisableSoftReset},
                        {TesterDisableMessages.DisableAccept},
                        {TesterDisableMessages.DisableReject}
                    }, false, true);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.VmVcFault_sel);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Enable_EloadCC2);
                    // d_ResVal is the load setting handed to ConfigEload. The restore block later
                    // calls ConfigEload with 0 and false.
                    objTester.ConfigEload(LSADC_Channel.CC_BUS_VOLT, d_ResVal, true, 0);
                    PD_Controller.CommPORT = CommunicationPORT.PORT0;
                }

                //QC : Start QC Taper - Connection and Test Configuration
                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_Leagecy_Taper1));

                //Wait to capture for Qc Legacy PD req recog messages
                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.Dm, ChanelOpermsg.Pulse, 1);
                // If no assertion message arrives at all, the test is RetestRequired and the VBUS
                // drop check is not reached.
                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    //Validate Min, Max compliance datapulses
                    PDMessage i_Para = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs,
                       Datachannelmsg.Dm, ChanelOpermsg.Pulse);
                    if (i_Para != null)
                    {
                        //Updated start time after valid pulse found
                        dStartCaptime_Sec = i_Para.dStartTime - m_PulseCapTol;

                        if (ValidateDatalines(testObj.TestResultObject, i_Para,
                            ChanelOpermsg.Pulse, Datachannelmsg.Dm))
                        {
                            double dSampleCount = 0;
                            double dAvgVoltage = 0;
                            // Averages VCONN_ANALOG_CC1 starting 50 ms before the pulse. A reading
                            // above 1 fails the test with the zero-current message.
                            double dAvgVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                LSADC_Channel.VCONN_ANALOG_CC1, i_Para.dStartTime - 0.05,
                                0.01, out dAvgVoltage, out dSampleCount);

                            if (dAvgVal > 1)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("VBUS current was not Zero in case of D+ is set to 0.6V");
                            }

                            // No-load VBUS is sampled on CC_BUS_VOLT 1.5 s after the pulse start
                            // and compared with the Vbus5V_Min/Max fields. The description quotes
                            // 4.75 V to 5.5 V whatever those fields hold.
                            double dVBusAvgVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                LSADC_Channel.CC_BUS_VOLT, i_Para.dStartTime + 1.5,
                                0.01, out dAvgVoltage, out dSampleCount);

                            if (dVBusAvgVal < Vbus5V_Min || dVBusAvgVal > Vbus5V_Max)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("VBUS voltage, Measured VBUS with Noload [0A] is :" +
                                    ModuleHelper.FormatVolt(dVBusAvgVal) + ", Limit[4.75V~5.5V].");
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                testObj.TestResultObject.UpdateTestDesc("VBUS voltage, Measured VBUS with Noload [0A] is :" +
                                    ModuleHelper.FormatVolt(dVBusAvgVal) + ", Limit[4.75V~5.5V].");
                            }

                            // The last captured assertion message is taken as the full-load step.
                            // ValidateCurrent checks it against the rated 5 V current before the
                            // loaded voltage is measured.
                            PDMessage oPara1 = objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1];
                            if (ValidateCurrent(testObj.TestResultObject, oPara1, ModuleHelper.dQCratedCrnt5V))
                            {
                                //Vbus voltage
                                dAvgVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                 LSADC_Channel.CC_BUS_VOLT, oPara1.dStartTime + 0.1,
                                 0.01, out dAvgVal, out dSampleCount);
                                // Adds back the drop across CompensationRes at the rated current.
                                // For example, 3 A through 0.05 ohm raises 4.80 V to 4.95 V before
                                // the limit check.
                                dAvgVoltage += ModuleHelper.dQCratedCrnt5V * CompensationRes;

                                if (dAvgVoltage < Vbus5V_Min || dAvgVoltage > Vbus5V_Max)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("VBUS voltage was not in Limits After applying VBUS to full load current ,Measured VBUS is :" +
                                        dAvgVoltage.ToString("#0.####") + "V, Limit[4.75V~5.5V].");
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                    testObj.TestResultObject.UpdateTestDesc("VBUS voltage ,Measured VBUS with Full Load is :" +
                                        ModuleHelper.FormatVolt(dAvgVoltage) + ", Limit[4.75V~5.5V].");
                                }

                            }
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.RetestRequired);
                        testObj.TestResultObject.UpdateTestDesc(UserMessages.UnableToCaptMsgs);
                    }
                    // Runs whenever at least one message was captured, even when no D- pulse was
                    // found, and covers the span from the first to the last message timestamp. The
                    // Count > 0 test above guarantees that both indexes exist.
                    ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.RetestRequired);
                    testObj.TestResultObject.UpdateTestDesc(UserMessages.UnableToCaptMsgs);
                }


            }
            catch (Exception e)
            {
                // An exception still reaches the port restore, the capture and Stop_Service below.
                fRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RunTimeMode, "QC_Legacy_Factory : Tolerance_of_5V_output() -> ", e);
            }

            //Disable testcase configurations before completing test run
            {
                // Uses the same port-count condition as the setup. It re-enables VCONN and turns
                // the load off on port 1, then returns CommPORT to PORT0.
                if (!((int)ModuleHelper.QcLegPortCount < 2))
                {
                    PD_Controller.CommPORT = CommunicationPORT.PORT1;
                    objTester.SetControllerConfiguration(ControllerConfigEnum.EnableVCONN);
                    objTester.ConfigEload(LSADC_Channel.CC_BUS_VOLT, 0, false, 0);
                    PD_Controller.CommPORT = CommunicationPORT.PORT0;
                }
            }
            // A zero stop time means no window was set. The chained assignment then sets both
            // start and stop to 1.5, replacing any start time taken from the pulse.
            if(dStopCaptime_Sec == 0)
                dStopCaptime_Sec = dStartCaptime_Sec = 1.5;

            //Capture waveform
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 0, 6, o_Chnls);

            //Disable required number of Load modules
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            // After the service stops, dStopCaptime_Sec is left at one second past this result's
            // dStopAssertionCapTime. The next test's capture sees that value unless the test sets
            // its own window.
            dStopCaptime_Sec = testObj.TestResultObject.dStopAssertionCapTime + 1;
            return fRetVal;
        }

        // QC: 2.0 TC_6 - Transition from 5V to 12 V
        public bool Transition_from_5v_to_12V(TestCaseDetails testObj)
        {
            // Checks the 5 V to 12 V step that follows a D+ pulse. It times when CC_BUS_VOLT
            // crosses 5.5 V (Tglitch) and 11.4 V (Tv_new) after the pulse start, and averages the
            // voltage at each crossing. It fails on a low level at either point, or on a Tglitch
            // outside 15 to 60 ms.
            bool fRetVal = false;

            List<LSADC_Channel> oChnls = new List<LSADC_Channel>() {
               { LSADC_Channel.CC_BUS_VOLT},
               { LSADC_Channel.VCONN_ANALOG_CC1},
               { LSADC_Channel.D_PLUS_VOLT},
               { LSADC_Channel.VBUS_VOLT} };
            try
            {

                // Unlike Tolerance_of_5V_output, this test has no DUT-type pop-up and no port-1
                // setup, and only four channels are streamed.
                objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_Leagecy_DP06_Taper2.DeclaredName(), oChnls);

                //Configure
                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_Leagecy_DP06_Taper2));

                //Wait to capture for Qc Legacy PD req recog messages
                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.Dp, ChanelOpermsg.Pulse, 1);

                // With no assertion messages the test is RetestRequired, and the capture falls
                // back to the window left by the previous test.
                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    //Validate Min, Max compliance datapulses
                    PDMessage i_Para = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs,
                       Datachannelmsg.Dp, ChanelOpermsg.Pulse);
                    // When no D+ pulse is found, neither window field is set here, so the capture
                    // uses whatever the previous test left.
                    if (i_Para != null)
                    {
                        //Updated start time after valid pulse found
                        dStartCaptime_Sec = i_Para.dStartTime - m_PulseCapTol;
                        //DataPulse 600ms, after that assertions will be visible, hence 800ms helpfull.
                        dStopCaptime_Sec = dStartCaptime_Sec + .8;

                        if (ValidateDatalines(testObj.TestResultObject, i_Para,
                            ChanelOpermsg.Pulse, Datachannelmsg.Dp))
                        {
                            double dSamples = 0;
                            double dAvgVal = 0;
                            //Tglitch_Mode_change : 20ms to 60ms,
                            //This analysis will help to have better view on control behaviour
                            long lTrigLvl = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(
                                LSADC_Channel.CC_BUS_VOLT, i_Para.dStartTime, 0.16, 5.5, true);
                            double dgetTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(lTrigLvl);
                            double dTglitch = dgetTime - i_Para.dStartTime;

                            //Trigg voltage at 11.5V,Delta is 11.4V (12-0.6=11.4)
                            long lTrigLvlVolt = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(
                                LSADC_Channel.CC_BUS_VOLT, i_Para.dStartTime, 0.5, 11.4, true);
                            double dgetTimeVolt = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(lTrigLvlVolt);
                            double dTvnew = dgetTimeVolt - i_Para.dStartTime;

                            // Both averages start exactly at their crossing times. dAvgVoltage is
                            // the level as VBUS passes 5.5 V, and dAvgVoltage_2 the level once it
                            // passes 11.4 V.
                            double dAvgVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                LSADC_Channel.CC_BUS_VOLT, i_Para.dStartTime + dTglitch,
                                0.01, out dAvgVal, out dSamples);

                            double dAvgVoltage_2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                LSADC_Channel.CC_BUS_VOLT, i_Para.dStartTime + dTvnew,
                                0.01, out dAvgVal, out dSamples);

                            // The 5.2 V check does not stop the later checks; the 12 V and Tglitch
                            // branches still write a result after it.
                            if (dAvgVoltage < 5.2)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("VBUS voltage 5V trasistion was not in allowable range.");
                            }
                            if (dAvgVoltage_2 < 11.3)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("VBUS voltage 12V trasistion was not in allowable range.");
                            }
                            else
                            {
                                // Tglitch is judged only when the 12 V level passes. dTvnew is not
                                // compared with a limit and only appears in the pass description.
                                if (dTglitch < 0.015 || dTglitch > 0.060)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("Vbus transitions to 5.5V threshold of Vbus_5v is not within Tglitch_mode_change(20ms~60ms), " +
                                        "Measured Tglitch_mode_change is:" + ModuleHelper.FormatTime(dTglitch) + " .");
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                    testObj.TestResultObject.UpdateTestDesc("Measured Tglitch_mode_change is :" + ModuleHelper.FormatTime(dTglitch)
                                        + ", Limit: [20mS~60mS]");
                                    testObj.TestResultObject.UpdateTestDesc("Measured Tv_new_request is: " + ModuleHelper.FormatTime(dTvnew)
                                        + ", Limit: [<=200mS]");
                                    testObj.TestResultObject.UpdateTestDesc
                                        ("VBUS voltage after Tv_new_request is: ("
                                        + ModuleHelper.FormatVolt(dAvgVoltage_2) + ") .");
                                }
                            }
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.RetestRequired);
                        testObj.TestResultObject.UpdateTestDesc(UserMessages.UnableToCaptMsgs);
                    }
                    // As in the 5 V test, the VBUS drop check spans the first to the last message
                    // and runs even when no D+ pulse was found.
                    ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.RetestRequired);
                    testObj.TestResultObject.UpdateTestDesc(UserMessages.UnableToCaptMsgs);
                }
            }
            catch (Exception e)
            {
                // An exception still reaches the capture and Stop_Service below. Here Stop_Service
                // receives objQcStopService where the other tests pass null.
                fRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RunTimeMode, "QC_Legacy_Factory : Transition_from_5v_to_12V() -> ", e);
            }

            //Capture waveform
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 0, 15,
               oChnls);

            //Disable required number of Load modules
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, objQcStopService);
            return fRetVal;
        }

    }
}
