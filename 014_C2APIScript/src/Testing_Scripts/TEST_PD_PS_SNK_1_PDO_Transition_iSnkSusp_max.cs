/*
 * Runs a tester port as a sink against a source under test, capturing PD traffic and measurements,
 * and steps through one request per offered PDO. At each step the user types a load value. The
 * test runs only when initialization returns 0 and both cable setup and attach succeed. It takes
 * the PDO count from the latest Source Capabilities message and sends requests with a rising
 * operating current. Afterwards it switches the load off, detaches, stops capture, saves the trace
 * and writes an HTML report. Console prompts pace the detach and the stop.
 */
using SelvaDex;
using IxneRio;
using NorveVo;
using System;
using System.Collections.Generic;

namespace C2APIScript.Testing_Scripts
{
    class TEST_PD_PS_SNK_1_PDO_Transition_iSnkSusp_max
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT_ONE)
        {
            try
            {
                BrivatraC2Controller c2Lib = new BrivatraC2Controller(true);
                string strRptIntroduction = "TEST_PD_PS_SNK_1_PDO_Transition_iSnkSusp_max";
                string strRunstepName = "";

                int connectionstatus = 0;
                // Any status other than 0 is treated as not connected, and nothing else runs.
                connectionstatus = c2Lib.Initialize("192.168.5.90", 0,true);

                if (connectionstatus == 0)
                {
                    Console.WriteLine("Connected-->" + connectionstatus.ToString());

                    List<MeasurementChannel> MeasurementChanelList = new List<MeasurementChannel>();
                    MeasurementChanelList.Add(MeasurementChannel.ESTIMATED_DELIVERED_POWER);
                    MeasurementChanelList.Add(MeasurementChannel.VBUS_AVG_CURRENT);
                    MeasurementChanelList.Add(MeasurementChannel.PDM_CCLINE_VOLTAGE);
                    MeasurementChanelList.Add(MeasurementChannel.VBUS_PEAK_CURRENT);
                    MeasurementChanelList.Add(MeasurementChannel.PLUG_AVG_VOLTAGE);
                    MeasurementChanelList.Add(MeasurementChannel.VBUS_AVG_VOLTAGE);
                    c2Lib.CreateReportFolder();
                    // Capture starts before the detach, cable and mode changes, so the trace
                    // covers the whole attach sequence.
                    c2Lib.StartCapture(MeasurementChanelList, 1000, false, true, true, 1, ControllerPort.PORT_ONE, false);
                    c2Lib.WaitFor(2000);
                    c2Lib.Detach(ControllerPort.PORT_ONE);

                    bool x = c2Lib.SetCableType(0,ControllerPort.PORT_ONE);
                    c2Lib.SetControllerMode(ControllerMode.SINK, ControllerPort.PORT_ONE);

                    RequestMessage PdoRequest = new RequestMessage(false);
                    PdoRequest.AddFixedVariableRequestDataObj(300, 300, 1, false, false, false, false, false, false);
                    // The initial request is configured before Attach, so it is already set when
                    // the port attaches.
                    c2Lib.SetSinkRequestMessage(PdoRequest, ControllerPort.PORT_ONE);

                    int AttachStatus = c2Lib.Attach(port);
                    // The message list is read once after this 8-second wait, so the search below
                    // sees only messages received by then.
                    c2Lib.WaitFor(8000);

                    // x holds the SetCableType result. A false value or a nonzero attach status
                    // skips the whole test and its report.
                    if (x && AttachStatus == 0)
                    {
                        Console.WriteLine("Attached " + AttachStatus.ToString());

                        int sourceCapPdosAvailable = 0;

                        List<PDMessage> messages = c2Lib.GetMessages(ControllerPort.PORT_ONE, true);
                        SourceCapability srcCap = null;
                        // Scanning from the end picks the most recent Source Capabilities that
                        // converts to a non-null object. If none is found, the count stays 0 and
                        // the request loop does not run.
                        for (int i = messages.Count - 1; i >= 0; i--)
                        {
                            if (messages[i].msgType == MsgType.SOURCE_CAPABILITIES)
                            {
                                srcCap = c2Lib.GetSourceCapabilityFromPDMessageObject(messages[i], ControllerPort.PORT_ONE);
                                if (srcCap != null)
                                {
                                    sourceCapPdosAvailable = srcCap.GetPDOCount();
                                    Console.WriteLine("SourceCap PDO Count : {0}", sourceCapPdosAvailable);
                                    break;
                                }
                            }
                        }

                        uint operatingCurrent = 100;
                        // operatingCurrent only grows while the sum stays at or below 300.
                        // Example: with five PDOs the requests use 100, 200, 300, 300 and 300.
                        for (int x1 = 1; x1 <= sourceCapPdosAvailable; x1++)
                        {
                            PdoRequest.AddFixedVariableRequestDataObj(300, operatingCurrent, 1, false, false, false, false, false, false);
                            c2Lib.SendPdoRequestMessage(PdoRequest, ControllerPort.PORT_ONE);
                            c2Lib.WaitFor(1000);

                            Console.WriteLine("Enter elod Value");
                            // The typed value goes straight to ConfigureEload. Text that does not
                            // parse as a double throws, and the outer catch prints the stack trace
                            // and skips every later step, including StopCapture.
                            double eloadValue = double.Parse(Console.ReadLine());
                            c2Lib.ConfigureEload(eloadValue, EloadChannel.EloadChannel_1, SwitchState.ON, VCONNLoading.None,ControllerPort.PORT_ONE);
                                                        
                            if (operatingCurrent + 100 <= 300)
                                operatingCurrent += 100;
                        }

                        c2Lib.WaitFor(1000);
                        // The load is set to 0 and switched off after the last step, before the
                        // detach prompt.
                        c2Lib.ConfigureEload(0, EloadChannel.EloadChannel_1, SwitchState.OFF, VCONNLoading.None, ControllerPort.PORT_ONE);

                        Console.WriteLine("Enter key to send Detach command");
                        Console.ReadLine();
                        c2Lib.Detach(ControllerPort.PORT_ONE);

                        Console.WriteLine("Enter key to stop the test execution");
                        Console.ReadLine();
                        c2Lib.StopCapture(5000);
                        c2Lib.SaveTraceFile("TEST_PD_PS_SNK_1_PDO_Transition_iSnkSusp_max");

                        //->Generate report
                        string fullpathName = c2Lib.GetReportFolderPath();
                        c2Lib.SaveHTMLForPDPackets(fullpathName, strRptIntroduction, strRunstepName, false);
                    }
                    else
                    {
                        Console.WriteLine("Attach not established");
                    }
                }
                else
                {
                    Console.WriteLine("Tester not connected");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }
    }
}
