/*
 * Acts as a source with the tester cable. If the sink under test has sent a Request within a
 * second of attach, it prints one power reading from average VBUS voltage and current. Capture, an
 * HTML report and a trace surround the run, with console prompts before the detach and the stop.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using IxneRio;
using System.Runtime.Serialization.Formatters.Binary;
using NorveVo;
using BeltaRex;

namespace C2APIScript.VDPWR_Scripts.Apple_Measurment
{
    class PowerMeasurment_src
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT_ONE)
        {
            // The catch is empty, so any exception ends the run with no output and skips
            // StopCapture and trace saving.
            try
            {
                BrivatraC2Controller c2 = new BrivatraC2Controller(true);
                int ConnectionStatus = c2.Initialize("192.168.5.14", 0, true);
                string TestIntroduction = "PowerMeasurmentSRC";
                string TestName = "";
                List<MeasurementChannel> MeasurementChanelList = new List<MeasurementChannel>();
                MeasurementChanelList.Add(MeasurementChannel.ESTIMATED_DELIVERED_POWER);
                MeasurementChanelList.Add(MeasurementChannel.VBUS_AVG_CURRENT);
                MeasurementChanelList.Add(MeasurementChannel.PDM_CCLINE_VOLTAGE);
                MeasurementChanelList.Add(MeasurementChannel.VBUS_PEAK_CURRENT);
                MeasurementChanelList.Add(MeasurementChannel.PLUG_AVG_VOLTAGE);
                MeasurementChanelList.Add(MeasurementChannel.VBUS_AVG_VOLTAGE);
                c2.CreateReportFolder();
                c2.StartCapture(MeasurementChanelList, 1000, false, true, true, 1, ControllerPort.PORT_ONE, false);
                c2.WaitFor(2000);

                c2.Detach(ControllerPort.PORT_ONE);
                c2.UseTesterCable(null, ControllerPort.PORT_ONE);
                c2.SetControllerMode(ControllerMode.SOURCE, ControllerPort.PORT_ONE);
                c2.Attach(port);

                c2.WaitFor(1000);
                List<PDMessage> x = c2.GetMessages(ControllerPort.PORT_ONE, true);
                // fixedSourcecap holds the first REQUEST message, not a Source Capabilities. If
                // none arrived in that second, no reading is taken and the script goes straight to
                // the detach prompt.
                PDMessage fixedSourcecap = x.Find(X => X.msgType == MsgType.REQUEST);
                if (fixedSourcecap != null)
                {
                    double voltage = c2.GetPresentMeasurementValue(MeasurementChannel.VBUS_AVG_VOLTAGE);
                    double current = c2.GetPresentMeasurementValue(MeasurementChannel.VBUS_AVG_CURRENT);
                    // Example: readings of 20 and 3 print power:60.
                    double power = voltage * current;
                    Console.WriteLine(String.Format("power:{0}", power));

                    // This five-second hold happens only when a Request was found.
                    c2.WaitFor(5000);
                }

                Console.WriteLine("Enter key to send Detach command");
                Console.ReadLine();
                c2.Detach(ControllerPort.PORT_ONE);

                string ReportPath = c2.GetReportFolderPath();
                // The report is saved after the detach and before StopCapture, in the same order
                // as the sink script.
                c2.SaveHTMLForPDPackets(ReportPath, TestIntroduction, TestName, false);

                Console.WriteLine("Enter key to stop the test execution");
                Console.ReadLine();
                c2.StopCapture(5000);
                c2.SaveTraceFile("PowerMeasurmentSRC");
            }
            catch
            {

            }
        }
    }
}
