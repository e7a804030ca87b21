/*
 * Measures a CC-line glitch that the tester injects after an attach and PD contract, and passes
 * the test only if the glitch duration matches the configured value. Six channels are captured.
 * After Attach and a 20 s wait, the glitch is configured, the active CC line is picked, and the
 * port is detached before messages are read. The glitch assertion message and the contract's
 * PS_RDY anchor the search. Half the CC level just before PS_RDY becomes a threshold, and the
 * first crossing below it and the return above it bound the glitch. The whole run is inside a try,
 * so an exception is logged and every step after it is skipped.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;
using USB_PDModule;
using IxneRio;
using BeltaRex;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System.Linq;
using System.Reflection;

namespace C2APIScript.Scripts
{
    class TG2_TS1_Glitch_After_Attach_Message : TestScript
    {
        #region "Constructor"
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override BrivatraC2Controller ObjController { get; set; }
        public TG2_TS1_Glitch_After_Attach_Message()
        {

        }
        public TG2_TS1_Glitch_After_Attach_Message(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            ReportPath = reportPath;
            TestName = "TG2_TS1_Glitch_After_Attach_Message";
            TestID = "TG2_TS1";
        }
        #endregion
        #region "RunTest"
        public override void RunTest()
        {
            try
            {
                Console.WriteLine("TG2_TS1_Glitch_After_Attach_Message Execution started");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, "Test Name: " + this.GetType().Name);

                PDTestResult objPDTestResult = new PDTestResult("TG2_TS1_Glitch_After_Attach_Message", "");

                //Add Channels to plot
                List<MeasurementChannel> lstMeasCH = new List<MeasurementChannel>() { MeasurementChannel.VBUSVoltage, MeasurementChannel.IBUSCurrent, MeasurementChannel.VCONNVoltage, MeasurementChannel.VCCCC1, MeasurementChannel.VCONNOCP, MeasurementChannel.VCCCC2 };

                //Sequence of operation
                ObjController.ResetController();
                ObjController.StartCapture(lstMeasCH, 100, false, true, true, 1, UP);
                ObjController.WaitFor(2000);
                ObjController.Detach(UP);
                ObjController.SetCableType((int)ObjApiHelper.Cable_Type, UP);
                ObjController.SetControllerMode(ControllerMode.SrcDfpTest, UP);
                ObjController.Attach(UP);
                // The 20 s wait lets the PD contract finish before the glitch is configured. The
                // PS_RDY of that contract is looked up later as a reference point.
                ObjController.WaitFor(20000);
                // voltDrop goes to Configure_GlitchAfterAttach_Msg as an int. The same value
                // divided by 1000 is the expected duration in seconds, so 10.0 means 10 ms.
                double voltDrop = 10.0;
                ObjController.Configure_GlitchAfterAttach_Msg((int)voltDrop, UP);
                ObjController.WaitFor(10000);

                // An active line of 1 maps to VCCCC1 and 2 maps to VCCCC2. Any other value is kept
                // as is and later cast straight to MeasurementChannel.
                int ccLineType = ObjController.GetCCLineActive();
                if (ccLineType == 1)
                {
                    ccLineType = (int)MeasurementChannel.VCCCC1;
                }
                else if (ccLineType == 2)
                {
                    ccLineType = (int)MeasurementChannel.VCCCC2;
                }
                ObjController.Detach(UP);
                ObjController.WaitFor(10000);
                ObjController.UpdateVoltageToPDMessage(UP);
                List<PDMessage> capMsg = ObjController.GetMessages(UP, true);

                PDTestResult privateTestResult = new PDTestResult("TG2_TS1_Glitch_After_Attach_Message", "");
                // A null glitch assertion means the tester produced no glitch. That case is graded
                // NotExecuted rather than Fail.
                PDMessage glitchMessage = ObjController.GetAssertionMsg(UP, MsgTypeSec.Glitch_Message, 1);
                if (glitchMessage != null)
                {
                    // Looks for the PS_RDY tagged as part of the PD contract. Its absence is the
                    // only branch that gives Fail against the UUT.
                    ValidateMsgSeq validateMsgSeqObj = new ValidateMsgSeq(MsgType.Psy_Ready, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PD_Contract);
                    var psr = ObjController.ApiHelper.GetPDMsgFromList(capMsg, validateMsgSeqObj, validateMsgSeqObj.iPktIndex, true);
                    if (psr != null)
                    {
                        // The CC level is sampled 5 ms before PS_RDY, inside the settled contract,
                        // and half of it is the threshold. For example, a reading of 1.6 gives
                        // 0.8.
                        double cc1CurrentPS_RDY = ObjController.GetMeasurementValue((MeasurementChannel)ccLineType, psr.dStartTime - 0.005);
                        double glitchStartTime = glitchMessage.dStartTime - 0.1;
                        double minCCCurr = cc1CurrentPS_RDY / 2.0;
                        // The search starts 100 ms before the glitch message. As the code uses it,
                        // the false call finds the drop below the threshold, and the true call,
                        // started at that drop, finds the recovery. A return of 0 means not found.
                        double timeGlitchStart = ObjController.GetTimeForVoltageValue(ccLineType, glitchStartTime, 0.25, minCCCurr, false);
                        double glitchDuration = 0.0;
                        if (timeGlitchStart != 0)
                        {
                            double volt_TimeGlitchStart = ObjController.GetMeasurementValue((MeasurementChannel)ccLineType, timeGlitchStart);                            
                            double timeGlitchEnd = ObjController.GetTimeForVoltageValue(ccLineType, timeGlitchStart, 0.25, minCCCurr, true);
                            if (timeGlitchEnd != 0)
                            {
                                glitchDuration = timeGlitchEnd - timeGlitchStart;
                                if (glitchDuration > 0)
                                {
                                    double vbusVoltage = 0;
                                    // With voltDrop 10, expGlitchDur is 0.01 s and Pass needs a
                                    // duration from 0.0095 s to 0.0105 s. A duration of 0.0102
                                    // passes and 0.0112 fails.
                                    double expGlitchDur = voltDrop / 1000.0;
                                    // VBUS is sampled at the glitch end only for the description;
                                    // it has no effect on Pass or Fail.
                                    vbusVoltage = ObjController.GetMeasurementValue(MeasurementChannel.VBUSVoltage, timeGlitchEnd);                                    
                                    if (glitchDuration >= expGlitchDur - 0.0005 && glitchDuration <= expGlitchDur + 0.0005)
                                    {
                                        privateTestResult.UpdateTestResult(TestResult.Pass);
                                        privateTestResult.UpdateTestDesc(string.Format("Measured glitch duration is {0}s.\nMeasured VBUSVoltage is {1}V. Expected VBUS Voltage >= vSafe5V_Min(4.75V) when glitch time <= tPDDebounce(20ms)", Math.Round(glitchDuration, 7), vbusVoltage));
                                    }
                                    else
                                    {
                                        privateTestResult.UpdateTestResult(TestResult.Fail);
                                        privateTestResult.UpdateTestDesc(string.Format("Measured glitch duration is {0}s.\nMeasured VBUSVoltage is {1}V. Expected VBUS Voltage >= vSafe5V_Min(4.75V) when glitch time <= tPDDebounce(20ms)", Math.Round(glitchDuration, 7), vbusVoltage));
                                    }
                                }
                                else
                                {
                                    // A zero or negative duration, a missing end or a missing
                                    // start all give NotExecuted, because the capture cannot
                                    // support a measurement.
                                    privateTestResult.UpdateTestResult(TestResult.NotExecuted);
                                    privateTestResult.UpdateTestDesc("Incomplete run. Please check capture");
                                }
                            }
                            else
                            {
                                privateTestResult.UpdateTestResult(TestResult.NotExecuted);
                                privateTestResult.UpdateTestDesc("Incomplete run. Please check PD Contract in capture");
                            }
                        }
                        else
                        {
                            privateTestResult.UpdateTestResult(TestResult.NotExecuted);
                            privateTestResult.UpdateTestDesc("Incomplete run. Please check PD Contract in capture");
                        }
                    }
                    else
                    {
                        privateTestResult.UpdateTestResult(TestResult.Fail);
                        privateTestResult.UpdateTestDesc("UUT failed to initiate PS_RDY message in PD Contract");
                    }
                }
                else
                {
                    privateTestResult.UpdateTestResult(TestResult.NotExecuted);
                    privateTestResult.UpdateTestDesc("Tester failed to generate glitch");
                }
                ObjController.UpdateVoltageToPDMessage(UP);
                // The result and packets are saved before Detach and StopCapture, so an exception
                // earlier in the try leaves nothing saved.
                ObjController.SaveTestResultInCSV(privateTestResult);
                ObjController.SaveTestPDPacketInCSV(capMsg, "TG2_TS1_Glitch_After_Attach_Message");

                ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
                ObjController.Detach(UP);
                ObjController.WaitFor(1000);
                ObjController.StopCapture(5000);
                Console.WriteLine("TG2_TS1_Glitch_After_Attach_Message Execution End");

            }
            catch (Exception ex)
            {
                // The log line joins the method name with the exception text. After this catch,
                // nothing else in RunTest runs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        #endregion
    }
}
