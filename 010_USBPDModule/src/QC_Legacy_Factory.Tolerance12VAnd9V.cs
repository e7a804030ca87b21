/*
 * Runs five QC legacy voltage tests: 12 V and 9 V tolerance under load, the 12 V to 9 V
 * transition, holding 9 V on a reserved request, and the 9 V to 20 V transition. Each method
 * follows the same path. It opens a capture service on a list of LSADC channels and sends the
 * tester the test ID. It waits for assertion messages, then picks one message and averages VBUS at
 * fixed offsets from that message's dStartTime, in seconds. It compares the averages with the
 * class's voltage limit fields and writes the verdict and text into testObj.TestResultObject.
 * Finally it saves a waveform image using the shared dStartCaptime_Sec/dStopCaptime_Sec fields and
 * stops the service. The verdict lives only in the result object; every path leaves the returned
 * bool false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Flir.Atlas.Image;
using Flir.Atlas.Live.Device;
using Flir.Atlas.Live;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using TestCaseHelper;
using System.Management;
using System.Linq.Expressions;

namespace USB_PDModule
{
    public partial class QC_Legacy_Factory
    {
        /// <summary>
        /// Checks 12 V output under the rated 12 V current. It sets the rated current and, on
        /// multi-port units, puts a second load on port 2. It records a pre-test CH4 reading, runs
        /// the tester sequence and takes the last assertion message. It then requires both a raw
        /// VBUS average 120 ms after that message and a resistance-compensated average 10 ms after
        /// it to fall within Vbus12V_Min..Vbus12V_Max.
        /// </summary>
        public bool Tolerance_of_12V_output(TestCaseDetails testObj)
        {
            bool retVal = false;
            // Default four-channel capture list. Multi-port units replace it with a six-channel
            // list that adds CH13 and CH10. The same list is passed to Start_Service,
            // ReadLSADCregisters and the waveform capture, so all three see the same channels.
            List<LSADC_Channel> objLSADCchannelMaster = new List<LSADC_Channel>() { LSADC_Channel.CH1, LSADC_Channel.CH4, LSADC_Channel.CH7, LSADC_Channel.CH8 };
            try
            {
                if ((int)ModuleHelper.QcLegPortCount >= 2)
                    objLSADCchannelMaster = new List<LSADC_Channel>() { LSADC_Channel.CH1, LSADC_Channel.CH4, LSADC_Channel.CH7, LSADC_Channel.CH8 ,LSADC_Channel.CH13,LSADC_Channel.CH10};
                // Opens the capture session named after the test enum. The matching Stop_Service
                // call sits after the try/catch, so it runs even when a later step throws.
                objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_12_Tolerance_of_12V_output.DeclaredName(), objLSADCchannelMaster);
                objTester.ConfigRatedCurrent(ModuleHelper.dQCratedCrnt12V, 12);

                List<LSADC_DataRead> objLSADCDataRead;
                if ((int)ModuleHelper.QcLegPortCount >= 2)
                {
                    objTester.SetControllerConfiguration(ControllerConfigEnum.CY_0_NO_ELOAD);
                    BeltaRex.PD_Controller.CommPORT = CommunicationPORT.PORT2;

                    double dEloadAmp = 3.0;
                    // The port 2 load is the power budget left after port 1 draws its rated 12 V
                    // current, divided by 12 V. For example, 36 W rated with 2 A at 12 V gives (36
                    // - 24) / 12 = 1 A. The two checks below keep the value within (0, 3] A: above
                    // 3 A it becomes 3 A, and zero or negative (for example 24 W with 2 A) becomes
                    // 0.5 A.
                    dEloadAmp = (ModuleHelper.dQCratedPwr - (12 * ModuleHelper.dQCratedCrnt12V)) / 12; // du to some reason if set to peak 3A, code is telling to reduce  resistor by 0.5A..seems work with below estimation for Power n current.
                    if (dEloadAmp > 3.0)
                        dEloadAmp = 3.0;
                    else if (dEloadAmp <= 0)
                        dEloadAmp = 0.5;

                    // The Ra controller setting is applied only when ModuleHelper.Enable_Ra is
                    // set. It is sent before the port 2 open/mode configuration.
                    if (ModuleHelper.Enable_Ra)
                        objTester.SetControllerConfiguration(ControllerConfigEnum.CY_PROCEED_WITH_RA);

                    objTester.SetControllerConfiguration(ControllerConfigEnum.CY_PORT2_CONFIG_OPEN);
                    // Before port 2 is put into MODE4 and loaded, this turns off the four listed
                    // tester messages for port 2.
                    objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages> {   TesterDisableMessages.SRC_CAP,
                                                                                                 TesterDisableMessages.Set_Sink_Operating_Current,
                                                                                                 TesterDisableMessages.GOTO_MIN,
                                                                                                 TesterDisableMessages.REQUEST},
                                                                 false, true);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.CY_PORT2_MODE4); 
                    objTester.SetControllerConfiguration(ControllerConfigEnum.CY_0_NO_ELOAD);
                    // Applies the computed dEloadAmp as a continuous resistor load on CH4 of port
                    // 2. The cleanup block later sets this load back to 0 through the same call
                    // with the enable flag false.
                    objTester.ConfigEload(LSADC_Channel.CH4, dEloadAmp, true, E_Loadoperations.CONTINUOUS, false, 100, VCONNLoading.Resistor, true);
                    // Switches communication back to port 1, so the test configuration and all
                    // readings below address the port under test.
                    BeltaRex.PD_Controller.CommPORT = CommunicationPORT.PORT1;
                }

                #region Capture NoLoad voltage
                // Reads the channels before the test configuration is sent, so the value reported
                // as "No-Load" is VBUS before the tester requests its current. Only the CH4 entry
                // is kept; if CH4 is missing the value stays 0 and is reported as 0, and if CH4
                // appears more than once the last entry wins.
                objLSADCDataRead = objTester.ReadLSADCregisters(objLSADCchannelMaster);
                double dNoLoad12V = 0;
                for (int i = 0; i < objLSADCDataRead.Count; i++)
                {
                    if (objLSADCDataRead[i].m_Channel == LSADC_Channel.CH4)
                        dNoLoad12V = objLSADCDataRead[i].dValue;
                }
                #endregion

                // Starts the tester's sequence for this test ID. The fixed WaitFor(15000) follows
                // instead of waiting for a specific message, so every message the sequence
                // produces must arrive within that wait.
                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_12_Tolerance_of_12V_output));
                objtesterComm.WaitFor(15000);

                // If at least one assertion message was captured, ValidateVBUSDrop runs after the
                // branches below, whatever they decided, over the span from the first to the last
                // message's start time. With no messages at all, the test is marked
                // OperatorIntervene and the drop check is skipped.
                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    // The last captured message is taken as the reference point. Every timing
                    // offset below is added to its dStartTime.
                    PDMessage objTempPDMsg = objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1];
                    if (objTempPDMsg != null)
                    {
                        // When ValidateCurrent returns false, this method writes no voltage
                        // verdict and goes straight on to the VBUS drop check.
                        if (this.ValidateCurrent(testObj.TestResultObject, objTempPDMsg, ModuleHelper.dQCratedCrnt12V))
                        {
                            #region Capture time variables

                            // The capture window starts m_PulseCapTol before the reference message
                            // and lasts 1.8 s. These are class fields read by Capture_WaveformImg
                            // after the try, so if this line is never reached, the waveform uses
                            // whatever values the fields already held.
                            dStartCaptime_Sec = objTempPDMsg.dStartTime - m_PulseCapTol;
                            dStopCaptime_Sec = dStartCaptime_Sec + 1.8;

                            #endregion

                            #region capture 12V value and compare with Munimum/Maximum

                            double dVarianceMs = 0;
                            double dSDMs = 0;
                            // First check: a raw VBUS average with a 0.010 window argument,
                            // starting 120 ms after the message. For example, a message at 2.000 s
                            // samples from 2.120 s. No compensation is added to this reading.
                            double dCommVBUS12V = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)Measurands.VBUS, objTempPDMsg.dStartTime + 0.120, 0.010, out dVarianceMs, out dSDMs, true); // 120ms once we have request message. it is minimum time for VBus settling.
                            // The limits come from the Vbus12V_Min/Max fields, but the description
                            // text hard-codes 11.4 V to 13.2 V. Changing the fields without the
                            // strings would make the report disagree with the check.
                            if ((dCommVBUS12V < Vbus12V_Min) || (dCommVBUS12V > Vbus12V_Max))
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.TestError);
                                testObj.TestResultObject.UpdateTestDesc("VBUS voltage was not in 12V range after applying Full Load, Measured VBUS voltage is" + ModuleHelper.FormatVolt(dCommVBUS12V) + ", Limit [11.4V ~ 13.2V].");
                            }
                            else
                            {
                                PDMessage objQCmsg = objTempPDMsg;
                                if (objQCmsg != null)
                                {
                                    // Second check: a VBUS average starting only 10 ms after the
                                    // same message. The next line then adds the drop across
                                    // CompensationRes at the rated current. For example, 2 A
                                    // through 0.1 Ω adds 0.2 V, so a raw 11.3 V becomes 11.5 V and
                                    // passes a lower limit of 11.4 V.
                                    double dComp12V = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)Measurands.VBUS, objQCmsg.dStartTime + 0.01, 0.010, out dVarianceMs, out dSDMs, true);
                                    dComp12V = dComp12V + (ModuleHelper.dQCratedCrnt12V * CompensationRes); // Amps * resistance.
                                    if ((dComp12V < Vbus12V_Min) || (dComp12V > Vbus12V_Max))
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.TestError);
                                        testObj.TestResultObject.UpdateTestDesc("VBUS voltage was not in 12V range after applying Full Load, Measured VBUS voltage is" + ModuleHelper.FormatVolt(dComp12V) + ", Limit [11.4V ~ 13.2V].");
                                    }
                                    else
                                    {
                                        // On a pass, the description reports the pre-test CH4
                                        // value and the compensated value. The raw 120 ms reading
                                        // checked earlier is not included in the text.
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                        testObj.TestResultObject.UpdateTestDesc("Measured VBUS voltage at No-Load[0A] is :" + ModuleHelper.FormatVolt(dNoLoad12V) + ", Limit [11.4V ~ 13.2V].");
                                        testObj.TestResultObject.UpdateTestDesc("Measured VBUS voltage at Full Load is :" + ModuleHelper.FormatVolt(dComp12V) + ", Limit [11.4V ~ 13.2V].");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.OperatorIntervene);
                                    testObj.TestResultObject.UpdateTestDesc("could not able to increase rated current messages, verify capture and re-run if required.");
                                }
                            }

                            #endregion
                        }
                    }
                    else
                    {
                        // Reached only when the last message in the list is null.
                        testObj.TestResultObject.UpdateTestResult(TestResult.OperatorIntervene);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }

                    // Capture Vbus_Drop_Voltage_1
                    ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                }
                else
                {
                    // No assertion messages arrived during the 15000 wait, so nothing can be
                    // measured.
                    testObj.TestResultObject.UpdateTestResult(TestResult.OperatorIntervene);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. Any result already written stays, and the
                // cleanup, waveform capture and Stop_Service below still run.
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : Tolerance_of_12V_output() -> ", ex);
            }

            // Cleanup sits outside the try, so it runs even after an exception, including one
            // thrown while CommPORT was still PORT2. It re-enables the e-load controller setting,
            // sets port 2's CH4 load to 0 A with the enable flag false, and always ends with
            // CommPORT on PORT1.
            if ((int)ModuleHelper.QcLegPortCount >= 2)
            {
                objTester.SetControllerConfiguration(ControllerConfigEnum.CY_1_ENABLE_ELOAD);
                BeltaRex.PD_Controller.CommPORT = CommunicationPORT.PORT2;
                objTester.ConfigEload(LSADC_Channel.CH4, 0, false, E_Loadoperations.CONTINUOUS, false, 100, VCONNLoading.Resistor, true);
                BeltaRex.PD_Controller.CommPORT = CommunicationPORT.PORT1;
            }

            #region Capture waveform files

            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 00, 15, objLSADCchannelMaster);
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);

            #endregion

            return retVal;
        }


        /// <summary>
        /// Checks the 12 V to 9 V step. It waits for the message where the data lines are set to
        /// NO_DATALINES with SET_DP_0 and validates that line state. It then measures how long VBUS
        /// takes to fall below 11.4 V (reported as Tglitch) and to reach 9.9 V (reported as
        /// Tv_new_request), and checks VBUS before and after the step against the 12 V and 9 V
        /// bands.
        /// </summary>
        public bool Transition_from_12v_to_9V(TestCaseHelper.TestCaseDetails testObj)
        {
            bool retVal = false;
            // CH4 comes first in this list, unlike the tolerance tests. The list is only passed
            // through to the service, with no per-channel reads here.
            List<LSADC_Channel> objLSADCchannelMaster = new List<LSADC_Channel>() { LSADC_Channel.CH4, LSADC_Channel.CH1, LSADC_Channel.CH7, LSADC_Channel.CH8 };

            try
            {
                objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_14_Transition_from_12v_to_9V.DeclaredName(), objLSADCchannelMaster);
                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_14_Transition_from_12v_to_9V));
                // Waits for the QC message matching this data-line state and operation, instead of
                // the fixed wait used by the tolerance tests.
                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.NO_DATALINES, ChanelOpermsg.SET_DP_0, 1);

                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    PDMessage objQCmsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.NO_DATALINES, ChanelOpermsg.SET_DP_0, 0, 0); 
                    if (objQCmsg != null)
                    {
                        #region Capture time variables

                        dStartCaptime_Sec = objQCmsg.dStartTime - m_PulseCapTol;
                        // The window starts m_PulseCapTol before the data-line message and lasts
                        // 1.20 s, which covers both the 80 ms and the 500 ms searches below.
                        dStopCaptime_Sec = dStartCaptime_Sec + 1.20;

                        #endregion

                        // When ValidateDatalines returns false, no voltage verdict is written
                        // here, but the VBUS drop check still runs.
                        if (ValidateDatalines(testObj.TestResultObject, objQCmsg, ChanelOpermsg.SET_DP_0, Datachannelmsg.NO_DATALINES))
                        {
                            # region Capture Offset
                            double dVarianceMs = 0;
                            double dSDMs = 0;

                            #region Time to calculate 11.4v
                            // Searches VBUS for 11.4 V within 0.08 s after the data-line message
                            // and converts the tick to a time. The difference from the message
                            // start is Tglitch. For example, a message at 3.000 s and a crossing
                            // at 3.035 s give 35 ms. The 20–60 ms limit appears only in the
                            // description text; the verdict depends on the voltages alone.
                            long lTicks = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)Measurands.VBUS, objQCmsg.dStartTime, 0.08, 11.4, false); // Duration : 0.08 sec, we are start searching our trigger right after data line is made high or low.
                            double dTimetempCaptime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(lTicks);
                            double dDelaytoTglitch = dTimetempCaptime - objQCmsg.dStartTime;
                            long lTicks1 = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)Measurands.VBUS, objQCmsg.dStartTime, 0.5, 9.9, false); 
                            double dTimetempCaptime1 = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(lTicks1);
                            double dDelaytoApplyVbus = dTimetempCaptime1 - objQCmsg.dStartTime;
                            #endregion

                            // The 12 V level is averaged from the message start, before the step.
                            // The 9 V level is averaged from the moment VBUS reached 9.9 V.
                            double dCommVBUS12V = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)Measurands.VBUS, objQCmsg.dStartTime, 0.010, out dVarianceMs, out dSDMs, true);
                            double dCommVBUS9V = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)Measurands.VBUS, objQCmsg.dStartTime + dDelaytoApplyVbus, 0.010, out dVarianceMs, out dSDMs, true);

                            // This check and the 9 V check below are independent ifs. After a 12 V
                            // failure, the next block still calls UpdateTestResult with Passed
                            // when 9 V is in range; how the two calls combine is decided inside
                            // UpdateTestResult.
                            if ((dCommVBUS12V < Vbus12V_Min) || (dCommVBUS12V > Vbus12V_Max))
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.TestError);
                                testObj.TestResultObject.UpdateTestDesc("VBUS voltage 12V to 9V trasistion was not in allowable range.");
                            }

                            if ((dCommVBUS9V < Vbus9V_Min) || (dCommVBUS9V > Vbus9V_Max))
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.TestError);
                                testObj.TestResultObject.UpdateTestDesc("VBUS voltage 9V trasistion was not in allowable range.");
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                testObj.TestResultObject.UpdateTestDesc("Measured Tglitch_mode_change is: " + ModuleHelper.FormatTime(dDelaytoTglitch) + ", Limit: [20mS~60mS]");
                                testObj.TestResultObject.UpdateTestDesc("Measured Tv_new_request is: " + ModuleHelper.FormatTime(dDelaytoApplyVbus) + ", Limit: [<=200mS]");
                                testObj.TestResultObject.UpdateTestDesc("VBUS voltage after Tv_new_request is: (" + ModuleHelper.FormatVolt(dCommVBUS9V) + ") .");
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        // Reached when no message matches the expected data-line state.
                        testObj.TestResultObject.UpdateTestResult(TestResult.OperatorIntervene);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }

                    // Capture Vbus_Drop_Voltage_1
                    ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.OperatorIntervene);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                }

            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : Transition_from_12v_to_9V() -> ", ex);
            }

            #region Capture waveform files
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 00, 15, objLSADCchannelMaster);
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);

            #endregion

            return retVal;
        }

        /// <summary>
        /// Same flow as the 12 V tolerance test, using 9 V and dQCratedCrnt9V. Here both the raw
        /// and the compensated checks sample VBUS 10 ms after the last assertion message, so the
        /// raw value must be in the 9 V band on its own before compensation is added. The capture
        /// window end is computed after cleanup, and the service is stopped with extra arguments.
        /// </summary>
        public bool Tolerance_of_9V_output(TestCaseDetails testObj)
        {
            bool retVal = false;
            List<LSADC_Channel> objLSADCchannelMaster = new List<LSADC_Channel>() { LSADC_Channel.CH1, LSADC_Channel.CH4, LSADC_Channel.CH7, LSADC_Channel.CH8 };
            try
            {
                if ((int)ModuleHelper.QcLegPortCount >= 2)
                    objLSADCchannelMaster = new List<LSADC_Channel>() { LSADC_Channel.CH1, LSADC_Channel.CH4, LSADC_Channel.CH7, LSADC_Channel.CH8, LSADC_Channel.CH13, LSADC_Channel.CH10 };

                objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_13_Tolerance_of_9V_output.DeclaredName(), objLSADCchannelMaster);
                objTester.ConfigRatedCurrent(ModuleHelper.dQCratedCrnt9V, 9);
                
                List<LSADC_DataRead> objLSADCDataRead;
                if ((int)ModuleHelper.QcLegPortCount >= 2)
                {
                    objTester.SetControllerConfiguration(ControllerConfigEnum.CY_0_NO_ELOAD);
                    BeltaRex.PD_Controller.CommPORT = CommunicationPORT.PORT2;

                    double dEloadAmp = 3.0;
                    // The remaining power is divided by 9 V. For example, 27 W rated with 2 A at 9
                    // V gives (27 - 18) / 9 = 1 A. It is clamped the same way: above 3 A becomes 3
                    // A, and zero or negative becomes 0.5 A.
                    dEloadAmp = (ModuleHelper.dQCratedPwr - (9 * ModuleHelper.dQCratedCrnt9V)) / 9; // du to some reason if set to peak 3A, code is telling to reduce  resistor by 0.5A..seems work with below estimation for Power n current.
                    if (dEloadAmp > 3.0)
                        dEloadAmp = 3.0;
                    else if (dEloadAmp <= 0)
                        dEloadAmp = 0.5;

                    if (ModuleHelper.Enable_Ra)
                        objTester.SetControllerConfiguration(ControllerConfigEnum.CY_PROCEED_WITH_RA);

                    objTester.SetControllerConfiguration(ControllerConfigEnum.CY_PORT2_CONFIG_OPEN);
                    objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages> {   TesterDisableMessages.SRC_CAP,
                                                                                                 TesterDisableMessages.Set_Sink_Operating_Current,
                                                                                                 TesterDisableMessages.GOTO_MIN,
                                                                                                 TesterDisableMessages.REQUEST},
                                                                 false, true);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.CY_PORT2_MODE4); 
                    objTester.SetControllerConfiguration(ControllerConfigEnum.CY_0_NO_ELOAD);
                    objTester.ConfigEload(LSADC_Channel.CH4, dEloadAmp, true, E_Loadoperations.CONTINUOUS, false, 100, VCONNLoading.Resistor, true);
                    BeltaRex.PD_Controller.CommPORT = CommunicationPORT.PORT1;
                }

                #region Capture NoLoad voltage
                // A pre-test CH4 read as in the 12 V test: only the last CH4 entry counts, and it
                // defaults to 0 if CH4 is absent.
                objLSADCDataRead = objTester.ReadLSADCregisters(objLSADCchannelMaster);
                double dNoLoad9V = 0;
                for (int i = 0; i < objLSADCDataRead.Count; i++)
                {
                    if (objLSADCDataRead[i].m_Channel == LSADC_Channel.CH4)
                        dNoLoad9V = objLSADCDataRead[i].dValue;
                }
                #endregion

                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_13_Tolerance_of_9V_output));
                // Fixed wait, so all messages must arrive within this interval.
                objtesterComm.WaitFor(15000);

                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    // The last assertion message is the reference for all the offsets below.
                    PDMessage objTempPDMsg = objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1];
                    if (objTempPDMsg != null)
                    {
                        if (this.ValidateCurrent(testObj.TestResultObject, objTempPDMsg, ModuleHelper.dQCratedCrnt9V))
                        {
                            #region Capture time variables

                            dStartCaptime_Sec = objTempPDMsg.dStartTime - m_PulseCapTol;

                            #endregion

                            #region capture 9V value and compare with Munimum/Maximum

                            double dVarianceMs = 0;
                            double dSDMs = 0;
                            double dCommVBUS9V = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)Measurands.VBUS, objTempPDMsg.dStartTime + 0.0100, 0.010, out dVarianceMs, out dSDMs, true);
                            if ((dCommVBUS9V < Vbus9V_Min) || (dCommVBUS9V > Vbus9V_Max))
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.TestError);
                                // The text hard-codes 8.55 V to 9.9 V, while the check reads the
                                // Vbus9V_Min/Max fields.
                                testObj.TestResultObject.UpdateTestDesc("VBUS voltage was not in 9V range after applying Full Load, Measured VBUS voltage is" + ModuleHelper.FormatVolt(dCommVBUS9V) + ", Limit [8.55V ~ 9.9V].");
                            }
                            else
                            {
                                PDMessage objQCmsg = objTempPDMsg;
                                if (objQCmsg != null)
                                {
                                    double dComp9V = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)Measurands.VBUS, objQCmsg.dStartTime + 0.01, 0.010, out dVarianceMs, out dSDMs, true);
                                    // Adds the rated 9 V current times CompensationRes to the same
                                    // 10 ms sample before checking it against the same band.
                                    dComp9V = dComp9V + (ModuleHelper.dQCratedCrnt9V * CompensationRes); // Amps * resistance.
                                    if ((dComp9V < Vbus9V_Min) || (dComp9V > Vbus9V_Max))
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.TestError);
                                        testObj.TestResultObject.UpdateTestDesc("VBUS voltage was not in 9V range after applying Full Load, Measured VBUS voltage is" + ModuleHelper.FormatVolt(dComp9V) + ", Limit [8.55V ~ 9.9V].");
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                        testObj.TestResultObject.UpdateTestDesc("Measured VBUS voltage at No-Load[0A] is :" + ModuleHelper.FormatVolt(dNoLoad9V) + ", Limit [8.55V ~ 9.9V].");
                                        testObj.TestResultObject.UpdateTestDesc("Measured VBUS voltage at Full Load is :" + ModuleHelper.FormatVolt(dComp9V) + ", Limit [8.55V ~ 9.9V].");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.OperatorIntervene);
                                    testObj.TestResultObject.UpdateTestDesc("could not able to increase rated current messages, verify capture and re-run if required.");
                                }
                            }

                            #endregion
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.OperatorIntervene);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }

                    // Capture Vbus_Drop_Voltage_1
                    ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.OperatorIntervene);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : Tolerance_of_9V_output() -> ", ex);
            }

            // Same cleanup as the 12 V test: port 2's load is set back to 0 and communication
            // always returns to PORT1, even after an exception.
            if ((int)ModuleHelper.QcLegPortCount >= 2)
            {
                objTester.SetControllerConfiguration(ControllerConfigEnum.CY_1_ENABLE_ELOAD);
                BeltaRex.PD_Controller.CommPORT = CommunicationPORT.PORT2;
                objTester.ConfigEload(LSADC_Channel.CH4, 0, false, E_Loadoperations.CONTINUOUS, false, 100, VCONNLoading.Resistor, true);
                BeltaRex.PD_Controller.CommPORT = CommunicationPORT.PORT1;
            }

            #region Capture waveform files
            dStopCaptime_Sec = dStartCaptime_Sec + 1.2;
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 06, 11, objLSADCchannelMaster);
            // Unlike the other tests, this Stop_Service call passes false and objQcStopService as
            // extra arguments.
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, objQcStopService);

            #endregion

            return retVal;
        }

        /// <summary>
        /// Runs only for units without 20 V support; others get NotApplicable without any capture
        /// being started. It waits for the message with D- at 3.3 V and SET_DP_0, validates the
        /// data lines, and then requires VBUS 220 ms later to still be in the 9 V band.
        /// </summary>
        public bool Maintain_9V_with_Reserved_Request(TestCaseDetails testObj)
        {
            bool retVal = false;
            // Set only after Start_Service returns. The waveform capture and Stop_Service at the
            // end run only when it is true, so the NotApplicable path, or a throw from
            // Start_Service, never touches the capture session.
            bool bServiceStarted = false;
            List<LSADC_Channel> objLSADCchannelMaster = new List<LSADC_Channel>() { LSADC_Channel.CH4, LSADC_Channel.CH1, LSADC_Channel.CH7, LSADC_Channel.CH8 };

            try
            {
                if (!ModuleHelper.IsUUTsupports20V) // not applicable for 20V UUT
                {
                    objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_15_Maintain_9V_with_Reserved_Request.DeclaredName(), objLSADCchannelMaster);
                    bServiceStarted = true;
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_15_Maintain_9V_with_Reserved_Request));
                    // Waits for the D- 3.3 V data-line state that this test sends.
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.DP3_3V, ChanelOpermsg.SET_DP_0, 1);

                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        PDMessage objQCmsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP3_3V, ChanelOpermsg.SET_DP_0, 0, 0); //Datachannelmsg.DP3_3V - D-3.3V datachannel detected
                        if (objQCmsg != null)
                        {
                            #region Capture time variables

                            // A fixed window from 50 ms before to 450 ms after the message,
                            // independent of m_PulseCapTol.
                            dStartCaptime_Sec = objQCmsg.dStartTime - 0.05;        // Duration to capture the 3.3V signal on VBUS line.
                            dStopCaptime_Sec = dStartCaptime_Sec + 0.5;

                            #endregion

                            if (ValidateDatalines(testObj.TestResultObject, objQCmsg, ChanelOpermsg.SET_DP_0, Datachannelmsg.DP3_3V))
                            {
                                #region check for 9V
                                double dVarianceMs = 0;
                                double dSDMs = 0;
                                // For example, a message at 1.000 s samples from 1.220 s. The unit
                                // must still be at 9 V at that point.
                                double dCommVBUS9V = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)Measurands.VBUS, objQCmsg.dStartTime + 0.22, 0.010, out dVarianceMs, out dSDMs, true);
                                if ((dCommVBUS9V < Vbus9V_Min) || (dCommVBUS9V > Vbus9V_Max))
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.TestError);
                                    testObj.TestResultObject.UpdateTestDesc("VBUS voltage  was not maintaining with 9V.");
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                    testObj.TestResultObject.UpdateTestDesc("VBUS voltage after D- 3.3V is: (" + ModuleHelper.FormatVolt(dCommVBUS9V) + ") Limit: [8.55v~9.9v].");
                                }
                                #endregion
                            }
                        }
                        else
                        {
                            // No message matches the D- 3.3 V state.
                            testObj.TestResultObject.UpdateTestResult(TestResult.OperatorIntervene);
                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                        }

                        // Capture Vbus_Drop_Voltage_1
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                    }
                    else
                    {
                        // No assertion messages arrived at all.
                        testObj.TestResultObject.UpdateTestResult(TestResult.OperatorIntervene);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }
                }
                else
                {
                    // The 20 V capability flag excludes this test. No service is started, so
                    // nothing is stopped at the end.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for 20V UUT's.");
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : Maintain_9V_with_Reserved_Request() -> ", ex);
            }

            if (bServiceStarted)
            {
                #region Capture waveform files
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 06, 12, objLSADCchannelMaster);
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);
                #endregion
            }

            return retVal;
        }

        /// <summary>
        /// Runs only for units with 20 V support. After the D- 3.3 V message, it checks that VBUS
        /// is at least 9.45 V at 65 ms and within the 20 V band at 205 ms. Each check writes its
        /// own Passed or TestError, and the message list is not passed to ValidateVBUSDrop in this
        /// test.
        /// </summary>
        public bool QC_LG_TC_12a_Transition_from_9_V_to_20_V(TestCaseDetails testObj)
        {
            bool retVal = false;
            // Gates the waveform capture and Stop_Service in the same way as in the 9 V
            // reserved-request test.
            bool bServiceStarted = false;
            List<LSADC_Channel> objLSADCchannelMaster = new List<LSADC_Channel>() { LSADC_Channel.CH4, LSADC_Channel.CH1, LSADC_Channel.CH7, LSADC_Channel.CH8 };

            try
            {
                if (ModuleHelper.IsUUTsupports20V) // applicable only for 20V UUT
                {
                    objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_12_a_Transition_from_9_V_to_20_V.DeclaredName(), objLSADCchannelMaster);
                    bServiceStarted = true;
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_12_a_Transition_from_9_V_to_20_V));
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.DP3_3V, ChanelOpermsg.SET_DP_0, 1);

                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        PDMessage objQCmsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP3_3V, ChanelOpermsg.SET_DP_0, 0, 0); //Datachannelmsg.DP3_3V - D-3.3V datachannel detected
                        if (objQCmsg != null)
                        {
                            #region Capture time variables

                            // The window runs from 50 ms before to 450 ms after the message, so it
                            // includes both sample points at 65 ms and 205 ms.
                            dStartCaptime_Sec = objQCmsg.dStartTime - 0.05;   // Duration to capture the 3.3V signal on VBUS line.
                            dStopCaptime_Sec = dStartCaptime_Sec + 0.5;

                            #endregion

                            if (ValidateDatalines(testObj.TestResultObject, objQCmsg, ChanelOpermsg.SET_DP_0, Datachannelmsg.DP3_3V))
                            {
                                #region check for voltage at 60ms for 12v

                                double dVarianceMs = 0;
                                double dSDMs = 0;
                                // The 60 ms timing plus 5 ms margin. For example, a message at
                                // 1.000 s samples from 1.065 s, with a 0.010 window argument.
                                double dTgltichTime = objQCmsg.dStartTime + 0.060 + 0.005;      // 60ms spec timing.
                                double dCommVBUS12V = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)Measurands.VBUS, dTgltichTime, 0.010, out dVarianceMs, out dSDMs, true);

                                #region check for voltage at dTv_newTime for 20V

                                // The 200 ms timing plus 5 ms margin, averaged with a wider 0.050
                                // window argument. For example, a message at 1.000 s samples from
                                // 1.205 s.
                                double dTv_newTime = objQCmsg.dStartTime + 0.200 + 0.005;      // 200ms spec timing.
                                double dCommVBUS20V = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)Measurands.VBUS, dTv_newTime, 0.050, out dVarianceMs, out dSDMs, true);
                                #endregion

                                #endregion

                                // A fixed 9.45 V floor that is not tied to any limit field. The
                                // value is reported under the 12V variable name and only needs to
                                // reach the floor; there is no upper bound.
                                if (dCommVBUS12V >= 9.45)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                    // The timestamp printed is the absolute sample time
                                    // dTgltichTime, not the 65 ms offset.
                                    testObj.TestResultObject.UpdateTestDesc("VBUS voltage after Tglitch_mode_change[60ms] is " + ModuleHelper.FormatVolt(dCommVBUS12V, Units.Micro) + ", Timestamp : " + ModuleHelper.FormatTime(dTgltichTime, Units.Milli));
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.TestError);
                                    testObj.TestResultObject.UpdateTestDesc("VBUS voltage after Tglitch_mode_change[60ms] is not within limit, Measured voltage " + ModuleHelper.FormatVolt(dCommVBUS12V, Units.Micro) + ", Timestamp : " + ModuleHelper.FormatTime(dTgltichTime, Units.Milli));
                                }

                                // Checked independently of the 60 ms result, so both
                                // UpdateTestResult calls are made. The final state depends on how
                                // UpdateTestResult combines them.
                                if ((dCommVBUS20V >= Vbus20V_Min) && (dCommVBUS20V <= Vbus20V_Max))
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                    testObj.TestResultObject.UpdateTestDesc("VBUS voltage after Tv_new_request[200ms] is " + ModuleHelper.FormatVolt(dCommVBUS20V, Units.Micro) + ", Timestamp : " + ModuleHelper.FormatTime(dTv_newTime, Units.Milli));
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.TestError);
                                    testObj.TestResultObject.UpdateTestDesc("VBUS voltage after Tv_new_request[200ms] is not within limit, Measured value is " + ModuleHelper.FormatVolt(dCommVBUS20V, Units.Micro));
                                }
                            }
                        }
                        else
                        {
                            // No message matches the D- 3.3 V state, so neither voltage is
                            // measured.
                            testObj.TestResultObject.UpdateTestResult(TestResult.OperatorIntervene);
                            testObj.TestResultObject.UpdateTestDesc("Could not able to capture the test data, verify this signal capture and re-run the test sequence.");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.OperatorIntervene);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }
                }
                else
                {
                    // The unit does not report 20 V support, so the test is skipped without
                    // starting the service.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testObj.TestResultObject.UpdateTestDesc("Test case is only applicable for 20V supported DUT's.");
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : QC_LG_TC_12a_Transition_from_9_V_to_20_V() -> ", ex);
            }

            if (bServiceStarted)
            {
                #region Capture waveform files
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 03, 20, objLSADCchannelMaster);
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);

                #endregion
            }

            return retVal;
        }
    }
}
