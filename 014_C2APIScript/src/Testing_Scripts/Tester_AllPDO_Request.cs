/*
 * Runs a tester port as a sink with the tester cable and reads how many PDOs the source offers. It
 * then requests each PDO in turn by index, one second apart, while capturing the traffic. After
 * two Enter presses it detaches, stops the capture and saves the trace. No HTML report is written.
 */
using System;
using SelvaDex;
using IxneRio;
using System.Collections.Generic;
using NorveVo;

namespace C2APIScript.Testing_Scripts
{
    public class Tester_AllPDO_Request
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT_ONE)
        {
            try
            {
                BrivatraC2Controller c2Lib = new BrivatraC2Controller(true);
                // The status is not checked, so the steps below run even when initialization
                // fails.
                int status = c2Lib.Initialize("192.168.255.1", 0, true);

                List<MeasurementChannel> MeasurementChanelList = new List<MeasurementChannel>();
                MeasurementChanelList.Add(MeasurementChannel.ESTIMATED_DELIVERED_POWER);
                MeasurementChanelList.Add(MeasurementChannel.VBUS_AVG_CURRENT);
                MeasurementChanelList.Add(MeasurementChannel.PDM_CCLINE_VOLTAGE);
                MeasurementChanelList.Add(MeasurementChannel.VBUS_PEAK_CURRENT);
                MeasurementChanelList.Add(MeasurementChannel.PLUG_AVG_VOLTAGE);
                MeasurementChanelList.Add(MeasurementChannel.VBUS_AVG_VOLTAGE);
                c2Lib.CreateReportFolder();
                c2Lib.StartCapture(MeasurementChanelList, 1000, false, true, true, 1, ControllerPort.PORT_ONE, false);
                c2Lib.WaitFor(2000);

                c2Lib.Detach(ControllerPort.PORT_ONE);
                c2Lib.UseTesterCable(null, ControllerPort.PORT_ONE);
                c2Lib.SetControllerMode(ControllerMode.SINK, ControllerPort.PORT_ONE);
                c2Lib.Attach(port);
                c2Lib.WaitFor(8000);

                int sourceCapPdosAvailable = 0;

                // GetMessages is read once, eight seconds after attach, so only messages received
                // by then are searched.
                List<PDMessage> messages = c2Lib.GetMessages(ControllerPort.PORT_ONE, true);
                SourceCapability srcCap = null;
                // Searches newest first: the last Source Capabilities that converts to a non-null
                // object sets the count. If there is none, the count is 0 and no request is sent.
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
                //Pdo request                

                for (int i = 1; i <= sourceCapPdosAvailable; i++)
                {                                           
                    // Indexes run from 1 to the PDO count. Example: a source with three PDOs gets
                    // requests for 1, 2 and 3, one second apart.
                    c2Lib.SendRequestmessage_By_Index(i, ControllerPort.PORT_ONE);
                    c2Lib.WaitFor(1000);
                }

                Console.WriteLine("Enter key to send Detach command");
                Console.ReadLine();
                c2Lib.Detach(ControllerPort.PORT_ONE);

                Console.WriteLine("Enter key to stop the test execution");
                Console.ReadLine();
                // Capture stops only after the second Enter, so the trace also holds the detach.
                c2Lib.StopCapture(5000);
                c2Lib.SaveTraceFile("Tester_AllPDO_Request");
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }
    }
}
