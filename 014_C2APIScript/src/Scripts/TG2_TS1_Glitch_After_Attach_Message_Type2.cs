/*
 * Runs one test that puts the controller in sink mode on the configured port, attaches, lets the
 * contract form, then has the controller inject a glitch after attach and measures that glitch
 * from the recorded waveforms. RunTest does everything in one pass. It starts capture, then drives
 * detach, cable type, mode and attach. It triggers the glitch and saves the trace, then reads the
 * captured PD messages to find an assertion message and a PS_RDY. Those two message times anchor
 * threshold searches on the VCONN channel that matches the active CC line, and the measured glitch
 * width decides the result, which is saved with the packets, HTML report and trace.
 */
namespace C2APIScript.Scripts
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using SelvaDex;
    using IxneRio;
    using NorveVo;
    using AppFrameWork;
    using BeltaRex;
    using TestCaseHelper;
    using USB_PDModule;

    internal class TG2_TS1_Glitch_After_Attach_Message_Type2 : TestScript
    {
        public override string TestName { get; set; }

        public override string TestID { get; set; }

        public override string ReportPath { get; set; }

        public override ApiHelper ObjApiHelper { get; set; }

        public override BrivatraC2Controller ObjController { get; set; }

        /// <summary>
        /// Leaves every property unset, so ObjController and ObjApiHelper must be assigned before
        /// RunTest; otherwise the first controller access throws, and the catch at the end only
        /// logs it.
        /// </summary>
        public TG2_TS1_Glitch_After_Attach_Message_Type2() { }

        /// <summary>
        /// TestName and TestID are fixed here and label the CSV, HTML and trace outputs written at
        /// the end of RunTest.
        /// </summary>
        public TG2_TS1_Glitch_After_Attach_Message_Type2(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            this.ReportPath = reportPath;
            this.TestName = "TG2_TS1_Glitch_After_Attach_Message_Type2";
            this.TestID = "TG2_TS1";
        }


        public override void RunTest()
        {
            try
            {
                System.Console.WriteLine("TG2_TS1_Glitch_After_Attach_Message_Type2 Execution started");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Test Name: " + this.GetType().Name, DebLogIdentifier.DEBUGWINDOW);
                PDTestResult final_PassFail = new PDTestResult("TG2_TS1_Glitch_After_Attach_Message_Type2", "");


                //setup Measuremnt channels as per port selected
                List<MeasurementChannel> measurementChannels = new List<MeasurementChannel>();
                // PORT2 records the channels with the _C suffix, and any other port records the
                // base set, in the same order: VBUS, CC1, current, VCONN1, CC2, VCONN2. Both VCONN
                // channels are always included because the one analysed is chosen only after
                // attach.
                if (this.ObjApiHelper.Controller_Port == ControllerPort.PORT2)
                {
                    measurementChannels.Add(MeasurementChannel.VBUS_C);
                    measurementChannels.Add(MeasurementChannel.CC1_C);
                    measurementChannels.Add(MeasurementChannel.I_C);
                    measurementChannels.Add(MeasurementChannel.VCONN1_C);
                    measurementChannels.Add(MeasurementChannel.CC2_C);
                    measurementChannels.Add(MeasurementChannel.VCONN2_C);
                }
                else
                {
                    measurementChannels.Add(MeasurementChannel.VBUS_P);
                    measurementChannels.Add(MeasurementChannel.CC1);
                    measurementChannels.Add(MeasurementChannel.I);
                    measurementChannels.Add(MeasurementChannel.VCONN1);
                    measurementChannels.Add(MeasurementChannel.CC2);
                    measurementChannels.Add(MeasurementChannel.VCONN2);
                }


                // Capture starts before the detach and attach, so the recording spans the whole
                // sequence that the later time-based measurements search through.
                this.ObjController.ResetController();
                this.ObjController.StartCapture(measurementChannels, 100, false, true, true, 1, this.ObjApiHelper.Controller_Port, false);

                this.ObjController.WaitFor(2000);

                // detach and configure controller to sink mode using controller API
                this.ObjController.Detach(this.ObjApiHelper.Controller_Port);

                //set cable type
                this.ObjController.SetCableType((int)this.ObjApiHelper.Cable_Type, this.ObjApiHelper.Controller_Port);

                //configure controller to sink mode
                this.ObjController.SetControllerMode(ControllerMode.SINK, this.ObjApiHelper.Controller_Port);

                //attach device
                this.ObjController.Attach(this.ObjApiHelper.Controller_Port);

                //Wait till attach and contract happen automatically
                this.ObjController.WaitFor(20000);

                // This one value sets both the width passed to the controller and the expected
                // duration used in grading below. Changing it moves the pass window with it.
                double Measured_glitchWidth = 10;

                this.ObjController.Configure_GlitchAfterAttach_Msg((int)Measured_glitchWidth, this.ObjApiHelper.Controller_Port);
                this.ObjController.WaitFor(10000);

                int CCLineUsed = this.ObjController.GetCCLineActive();

                if (this.ObjApiHelper.Controller_Port == ControllerPort.PORT2)
                {
                    if (CCLineUsed == 1)
                    {
                        CCLineUsed = (int)MeasurementChannel.VCONN1_C;
                    }
                    else if (CCLineUsed == 2)
                    {
                        CCLineUsed = (int)MeasurementChannel.VCONN2_C;
                    }
                }
                else
                {
                    if (CCLineUsed == 1)
                    {
                        CCLineUsed = (int)MeasurementChannel.VCONN1;
                    }
                    else if (CCLineUsed == 2)
                    {
                        CCLineUsed = (int)MeasurementChannel.VCONN2;
                    }
                }
                // The trace is saved once before the detach that ends the exchange and again after
                // the results are written.
                this.ObjController.SaveTraceFile(this.TestName);

                // detach
                this.ObjController.Detach(this.ObjApiHelper.Controller_Port);
                this.ObjController.WaitFor(10000);

                // Voltages are attached to the PD message list before GetMessages reads it, so the
                // retrieved messages carry them.
                this.ObjController.UpdateVoltageToPDMessage(this.ObjApiHelper.Controller_Port);

                // Validate Capture    		
                List<PDMessage> pdMsgList = this.ObjController.GetMessages(this.ObjApiHelper.Controller_Port, true);
                PDTestResult passFail = new PDTestResult("TG2_TS1_Glitch_After_Attach_Message_Type2", "");
                PDMessage assertionMsg;
                // The assertion reference differs by port. PORT2 searches the captured list for a
                // CDG2 response on SOP_PORT2, and other ports ask the controller for the first
                // CDG_ASSERTION message.
                if (this.ObjApiHelper.Controller_Port == ControllerPort.PORT2)
                {
                    ValidateMsgSeq responseSeq = new ValidateMsgSeq(MsgType.CDG2_RESPONSE_MESSAGE, false, 0, SOP_TYPE.SOP_PORT2, 0, MsgTypeSec.CDG2);
                    assertionMsg = this.ObjController.ApiHelper.GetPDMsgFromList(pdMsgList, responseSeq, responseSeq.iPktIndex, false);
                }
                else
                {
                    assertionMsg = this.ObjController.GetAssertionMsg(this.ObjApiHelper.Controller_Port, MsgTypeSec.CDG_ASSERTION, 1);
                }
                // With no assertion message there is no time anchor for the search, so the run is
                // graded INCONCLUSIVE as a tester-side failure rather than a device failure.
                if (assertionMsg != null)
                {
                    ValidateMsgSeq psRdySeq = new ValidateMsgSeq(MsgType.PS_RDY_MSG, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.CDG2);
                    PDMessage PSRdyMsg = this.ObjController.ApiHelper.GetPDMsgFromList(pdMsgList, psRdySeq, psRdySeq.iPktIndex, true);
                    //Read the Controller voltage when PD_PS_READY message is initiated
                    if (PSRdyMsg != null)
                    {
                        // The reference level is sampled on the chosen VCONN channel 0.004 s
                        // before PS_RDY starts, while the contract is settled.
                        double SupplyVoltage = this.ObjController.GetMeasurementValue((MeasurementChannel)CCLineUsed, (PSRdyMsg.dStartTime - 0.004));
                        double Assertion = (assertionMsg.dStartTime - 0.100);
                        // The threshold is a quarter of that level. For example, a 5.0 V reading
                        // gives 1.25 V.
                        double VoltageLevelPD = (SupplyVoltage / 4f);
                        // The start search begins 0.100 s before the assertion message. A return
                        // of 0 is treated as no crossing found, which leads to INCONCLUSIVE.
                        double GlitchTime = this.ObjController.GetTimeForVoltageValue(CCLineUsed, Assertion, 0.25, VoltageLevelPD, false);
                        double glitchDuration = 0;

                        if (GlitchTime != 0)
                        {
                            double Voltage = this.ObjController.GetMeasurementValue((MeasurementChannel)CCLineUsed, GlitchTime);

                            // The end is searched from the glitch start with the last flag set to
                            // true. The duration is stop minus start, and a stop of 0 is again
                            // treated as not found.
                            double GlitchStop = this.ObjController.GetTimeForVoltageValue(CCLineUsed, GlitchTime, 0.25, VoltageLevelPD, true);
                            if (GlitchStop != 0)
                            {
                                glitchDuration = GlitchStop - GlitchTime;

                                if (glitchDuration > 0)
                                {
                                    double MeasuredVBUS_Voltage = 0;
                                    // 10 / 1000 gives 0.01 s, so the window below is 0.0095 to
                                    // 0.0105 s. A duration of 0.0102 passes, and 0.0107 fails.
                                    double ExpectedGlichTime = (Measured_glitchWidth / 1000f);

                                    // VBUS is read at the glitch end time on the port's own VBUS
                                    // channel.
                                    if (this.ObjApiHelper.Controller_Port == ControllerPort.PORT2)
                                    {
                                        MeasuredVBUS_Voltage = this.ObjController.GetMeasurementValue(MeasurementChannel.VBUS_C, GlitchStop);
                                    }
                                    else
                                    {
                                        MeasuredVBUS_Voltage = this.ObjController.GetMeasurementValue(MeasurementChannel.VBUS_P, GlitchStop);
                                    }

                                    // Only the glitch duration decides pass or fail. The VBUS
                                    // reading and the 4.75 V and 20 ms figures appear only in the
                                    // description text.
                                    if (glitchDuration >= (ExpectedGlichTime - 0.00050) && glitchDuration <= (ExpectedGlichTime + 0.00050))
                                    {
                                        passFail.UpdateTestResult(TestResult.TEST_PASSED);
                                        passFail.UpdateTestDesc($"Measured glitch duration is {Math.Round(glitchDuration, 7)}s.\nMeasured VBUSVoltage is {MeasuredVBUS_Voltage}V. Expected VBUS Voltage >= vSafe5V_Min(4.75V) when glitch time <= tPDDebounce(20ms)", -1, false);
                                    }
                                    else
                                    {
                                        passFail.UpdateTestResult(TestResult.TEST_FAILED);
                                        passFail.UpdateTestDesc($"Measured glitch duration is {Math.Round(glitchDuration, 7)}s.\nMeasured VBUSVoltage is {MeasuredVBUS_Voltage}V. Expected VBUS Voltage >= vSafe5V_Min(4.75V) when glitch time <= tPDDebounce(20ms)", -1, false);
                                    }
                                }
                                else
                                {
                                    // A zero or negative duration means the stop was not after the
                                    // start, so the capture is treated as unusable rather than as
                                    // a device failure.
                                    passFail.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    passFail.UpdateTestDesc("Incomplete run. Please check capture", -1, false);
                                }
                            }
                            else
                            {
                                passFail.UpdateTestResult(TestResult.INCONCLUSIVE);
                                passFail.UpdateTestDesc("Incomplete run. Please check PD Contract in capture", -1, false);
                            }
                        }
                        else
                        {
                            passFail.UpdateTestResult(TestResult.INCONCLUSIVE);
                            passFail.UpdateTestDesc("Incomplete run. Please check PD Contract in capture", -1, false);
                        }
                    }
                    else
                    {
                        // A missing PS_RDY is the one case blamed on the device, so it is graded
                        // TEST_FAILED instead of INCONCLUSIVE.
                        passFail.UpdateTestResult(TestResult.TEST_FAILED);
                        passFail.UpdateTestDesc("UUT failed to initiate PS_RDY message in PD Contract", -1, false);
                    }
                }
                else
                {
                    passFail.UpdateTestResult(TestResult.INCONCLUSIVE);
                    passFail.UpdateTestDesc("Tester failed to generate glitch", -1, false);
                }

                // Every branch above sets passFail, so one saved result always exists, followed by
                // the packet CSV, the HTML report and a second trace save.
                this.ObjController.SaveTestResultInCSV(passFail);
                this.ObjController.SaveTestPDPacketInCSV(pdMsgList, "TG2_TS1_Glitch_After_Attach_Message_Type2", false);
                this.ObjController.SaveHTMLForPDPackets(this.ReportPath, this.TestName, this.TestID, false);
                this.ObjController.SaveTraceFile(TestName);

                //Detach and stop capture
                this.ObjController.Detach(ControllerPort.PORT1);
                // The wait between detach and StopCapture lets the detach be recorded before
                // capture ends.
                this.ObjController.WaitFor(1000);
                this.ObjController.StopCapture(5000);

                System.Console.WriteLine("TG2_TS1_Glitch_After_Attach_Message_Type2 Execution End");
            }
            catch (Exception ex)
            {
                // Any exception skips the rest of the try block, including result saving and
                // StopCapture, and is only logged with the method name.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.DEBUGWINDOW);
            }
        }

    }
}
