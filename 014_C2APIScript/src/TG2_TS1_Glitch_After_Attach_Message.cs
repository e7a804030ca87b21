/*
 * Runs one scripted hardware test through a controller object. It captures four measurement
 * channels, detaches, then reattaches in slave mode with the tester cable, configures and sends a
 * glitch assertion, and reads back the captured PD messages. It then finds the glitch message and
 * a PS_RDY message and times two crossings on the active CC line against half of a VBUS_ISENSE
 * reading. That duration is judged together with the VBUS voltage taken at a later
 * Source_Capabilities or Soft_Reset message. The verdict and the packet list go to CSV before the
 * script waits for a key, detaches and stops the capture.
 */
using AppFrameWork;
using SelvaDex;
using IxneRio;
using Brivatra.APIValidation;
using NorveVo;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using TestCaseHelper;

namespace C2APIScript
{
    /// <summary>
    /// Both fields are created inside RunScript, so an instance is only usable through that one
    /// method.
    /// </summary>
    class TG2_TS1_Glitch_After_Attach_Message
    {
        /// <summary>
        /// A new controller is built on every RunScript call, so the null set in the constructor
        /// only holds until the first run.
        /// </summary>
        BrivatraC2Controller objController = null;
        /// <summary>
        /// This is created only after the messages are fetched, and it serves just to search that
        /// message list.
        /// </summary>
        APIValidationHelper apiValHelper = null;
        public TG2_TS1_Glitch_After_Attach_Message()
        {
            objController = null;
        }

        /// <summary>
        /// The port argument only selects which assertion message GetAssertionMsg looks up; the
        /// controller connection is opened with port number 0 whatever is passed.
        /// </summary>
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORTA)
        {
            try
            {
                objController = new BrivatraC2Controller(true);
                int portnum = 0;
                int retval = objController.Initialize("192.168.4.2", portnum);

                // VBUS and VBUS_ISENSE are both read back during the verdict, and the CC line is
                // searched, so dropping a channel here breaks the later measurement calls.
                List<MeasurementChannel> ChannelList = new List<MeasurementChannel>();
                ChannelList.Add(MeasurementChannel.VBUS);
                ChannelList.Add(MeasurementChannel.VCONN);
                ChannelList.Add(MeasurementChannel.CC2);
                ChannelList.Add(MeasurementChannel.VBUS_ISENSE);
                objController.StartCapture(ChannelList, 10, false, true, true);

                // Together these give the running capture five seconds before the first detach.
                objController.WaitFor(2000);
                objController.WaitFor(3000);

                //step1
                objController.CreateReportFolder();
                // Detaching and pausing first puts the link in a known state before the cable and
                // mode are changed.
                objController.Detach();
                objController.WaitFor(2000);

                objController.UseTesterCable();
                objController.SetControllerMode(ControllerMode.Slave);
                objController.WaitFor(1000);

                objController.Attach();
                objController.WaitFor(2000);

                // The glitch is configured only after the attach has had two seconds to settle.
                objController.Configure_GlitchAfterAttach_Msg(20);
                objController.WaitFor(2000);

                // The active CC line is read while still attached; its number is later passed as
                // the channel for both crossing searches.
                int ccNumActive = objController.GetCCLineActive();
                objController.SendAssertionMessage();
                objController.Detach();
                objController.WaitFor(1000);


                // Messages are fetched after the final detach so the list covers the whole
                // sequence; the same list is searched three times below and saved to CSV at the
                // end.
                List<PDMessage> PDMessageList = objController.GetMessages();
                //Update Vbus Voltage
                objController.UpdateVoltageToPDMessage();

                apiValHelper = new APIValidationHelper();
                PDTestResult scriptResult = new PDTestResult("TG2_TS1_Glitch_After_Attach_Message", "");

                // A null here means no glitch assertion was captured, and the test fails without
                // any measurement.
                PDMessage startMsg = objController.GetAssertionMsg(port, MsgTypeSec.GlitchAfterAttach, 2);

                if (startMsg != null)
                {
                    USB_PDModule.ValidateMsgSeq valMsg = new USB_PDModule.ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Accept);

                    PDMessage ackMsg = apiValHelper.GetPDMsgFromList(PDMessageList, valMsg, valMsg.iPktIndex);

                    if (ackMsg != null)
                    {
                        // The current-sense value at the PS_RDY start time sets the reference;
                        // halving it gives the threshold for both edge searches, so a reading of
                        // 3.0 gives 1.5.
                        double vbusVoltageVal = objController.GetMeasurementValue(MeasurementChannel.VBUS_ISENSE, ackMsg.dStartTime);
                        // The search window opens 100 time units before the glitch message, so an
                        // edge slightly earlier than the logged start is still found.
                        double StartTime = startMsg.dStartTime - 100;
                        double vbusMinVoltage = vbusVoltageVal / 2;
                        // A return of 0 is treated as no crossing found, and the test passes with
                        // a note.
                        double ccPulse1 = objController.GetTimeForVoltageValue(ccNumActive, StartTime, 0, vbusMinVoltage);
                        double diffTime = 0;
                        if (ccPulse1 != 0)
                        {
                            double vbusDropVoltage = objController.GetMeasurementValue(MeasurementChannel.VBUS_ISENSE, ccPulse1);
                            // This search starts at the first crossing and passes true to find the
                            // opposite edge; 0 again means not found.
                            double ccPulse2 = objController.GetTimeForVoltageValue(ccNumActive, ccPulse1, 0, vbusMinVoltage, true);

                            if (ccPulse2 != 0)
                            {
                                double vbusRiseVoltage = objController.GetMeasurementValue(MeasurementChannel.VBUS_ISENSE, ccPulse2);
                                // For example, crossings at 12.0 and 32.0 give a duration of 20.0.
                                diffTime = ccPulse2 - ccPulse1;
                                if (diffTime != 0)
                                {
                                    double VbusVoltage = 00;

                                    // If both messages are present, Source_Capabilities is used
                                    // for the VBUS sample and Soft_Reset is ignored.
                                    USB_PDModule.ValidateMsgSeq nexrsrcmsg = new USB_PDModule.ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Accept);

                                    PDMessage pdSrcMsg = apiValHelper.GetPDMsgFromList(PDMessageList, nexrsrcmsg, nexrsrcmsg.iPktIndex);
                                    USB_PDModule.ValidateMsgSeq soft = new USB_PDModule.ValidateMsgSeq(MsgType.Soft_Reset, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Accept);
                                    PDMessage pdSoft = apiValHelper.GetPDMsgFromList(PDMessageList, soft, soft.iPktIndex,false);
                                    if (pdSrcMsg != null)
                                    {
                                        VbusVoltage = objController.GetMeasurementValue(MeasurementChannel.VBUS, pdSrcMsg.dStartTime);

                                        // A VBUS reading of exactly 0 is counted as a pass with an
                                        // empty description instead of being judged.
                                        if (VbusVoltage != 0)
                                        {
                                            // Because && binds tighter than ||, either pairing
                                            // gives Warning: VBUS of at least 4.75 with a duration
                                            // of at most 0, or VBUS of at most 4.75 with a
                                            // duration of at least 0. VBUS 4.2 with duration 20.0
                                            // warns, VBUS 5.0 with 20.0 passes, and exactly 4.75
                                            // always warns.
                                            if ((VbusVoltage >= 4.75) && (diffTime <= 0) || (VbusVoltage <= 4.75) && (diffTime >= 0))
                                            {
                                                scriptResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                                scriptResult.UpdateTestDesc(String.Format("Glitch time  duration is{0}and Vbus Voltage is {1}." +
                                                       "Expected : Vbus Voltage >=4.75V when Glitch time <= 20ms. Or Vbus Voltage >=4.75V when Glitch time >= 20ms", Math.Round(diffTime, 7), VbusVoltage));
                                            }
                                            else
                                            {
                                                scriptResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                scriptResult.UpdateTestDesc(String.Format("Glitch time  duration is{0}and Vbus Voltage is {1}." +
                                                         "Expected : Vbus Voltage >=4.75V when Glitch time <= 20ms. Or Vbus Voltage >=4.75V when Glitch time >= 20ms", Math.Round(diffTime, 7), VbusVoltage));
                                            }
                                        }
                                        else
                                        {
                                            scriptResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                            scriptResult.UpdateTestDesc("");
                                        }
                                    }
                                    else if (pdSoft != null)
                                    {
                                        // Same judgement as the Source_Capabilities branch, but
                                        // VBUS is sampled at the Soft_Reset start time.
                                        VbusVoltage = objController.GetMeasurementValue(MeasurementChannel.VBUS, pdSoft.dStartTime);
                                        if (VbusVoltage != 0)
                                        {
                                            if ((VbusVoltage >= 4.75) && (diffTime <= 0) || (VbusVoltage <= 4.75) && (diffTime >= 0))
                                            {
                                                scriptResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                                scriptResult.UpdateTestDesc(String.Format("Glitch time  duration is{0}and Vbus Voltage is {1}." +
                                                       "Expected : Vbus Voltage >=4.75V when Glitch time <= 20ms. Or Vbus Voltage >=4.75V when Glitch time >= 20ms", Math.Round(diffTime, 7), VbusVoltage));
                                            }
                                            else
                                            {
                                                scriptResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                scriptResult.UpdateTestDesc(String.Format("Glitch time  duration is{0}and Vbus Voltage is {1}." +
                                                         "Expected : Vbus Voltage >=4.75V when Glitch time <= 20ms. Or Vbus Voltage >=4.75V when Glitch time >= 20ms", Math.Round(diffTime, 7), VbusVoltage));
                                            }
                                        }
                                        else
                                        {
                                            scriptResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                            scriptResult.UpdateTestDesc("");
                                        }
                                    }
                                    else
                                    {
                                        // With neither follow-up message captured, the test passes
                                        // without a VBUS check.
                                        scriptResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                        scriptResult.UpdateTestDesc("");
                                    }
                                }
                                else
                                {
                                    scriptResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                    scriptResult.UpdateTestDesc("");
                                }

                            }
                            else
                            {
                                scriptResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                scriptResult.UpdateTestDesc("Glitch time difference is not available because vBusRiseTime is not updated");
                            }

                        }
                        else
                        {
                            scriptResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                            scriptResult.UpdateTestDesc("Glitch time difference is not available becuase vBusDropTime is not updated");
                        }
                    }
                    else
                    {
                        // The glitch was seen but no PS_RDY was found, so there is no reference
                        // level and the test fails.
                        scriptResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        scriptResult.UpdateTestDesc("Tester didn't initiate PS_RDY Message");
                    }
                }
                else
                {
                    scriptResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    scriptResult.UpdateTestDesc("Tester didn't initiate Glitch signal");
                }

                // Results and packets are written before the key wait, so they are saved even if
                // the run is abandoned at the prompt.
                objController.SaveTestResultInCSV(scriptResult);
                objController.SaveTestPDPacketInCSV(PDMessageList, "TG2_TS1_Glitch_After_Attach_Message", false);
                // The script blocks on console input here; the detach and StopCapture below run
                // only after a key press.
                Console.WriteLine("Enter Key");
                Console.ReadLine();
                objController.Detach();
                objController.WaitFor(1000);
                objController.StopCapture(5000);
            }
            catch (Exception e)
            {
                // An exception from any controller call jumps here, so the CSV writes, detach and
                // StopCapture after the failing call do not run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString());
            }
        }
    }
}
