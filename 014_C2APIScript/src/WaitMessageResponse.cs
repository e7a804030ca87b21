/*
 * Connects to a tester at an address typed by the operator, asks for the cable type and controller
 * mode, and sets the emulator to answer Accept with a Wait reply on the given port. It then
 * attaches and lets the exchange run until the operator presses Enter. After that it detaches,
 * saves an HTML report of the PD packets, stops capture and saves a trace.
 */
using AppFrameWork;
using IxneRio;
using NorveVo;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;

namespace C2APIScript
{
    public class WaitMessageResponse
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PortA)
        {
            try
            {
                BrivatraC2Controller g6b = new BrivatraC2Controller(true);
                Console.WriteLine("Enter Tester IP address and Press Enter Key");
                string ipaddress = Console.ReadLine();
                int ret = g6b.Initialize(ipaddress);
                Console.WriteLine(ret);
                // Status 0 counts as connected and 1 ends the script; any other value prints an
                // error, but the script goes on.
                if (ret == 0)
                {
                    Console.WriteLine("Connected succesfully");
                }
                else if (ret == 1)
                {
                    Console.WriteLine("Error occured in connection please check again ");
                    return;
                }
                else
                {
                    Console.WriteLine("Error occured please check again");
                }
                List<MeasurementChannel> plotDisplayChannels = new List<MeasurementChannel>();
                plotDisplayChannels.Add(MeasurementChannel.VBUS);
                plotDisplayChannels.Add(MeasurementChannel.CC1);
                g6b.StartCapture(plotDisplayChannels, 1000, false, true);
                g6b.WaitFor(5000);
                g6b.Detach();
                g6b.WaitFor(2000);
                Console.WriteLine("Set cable type 0- for BRIVATRA_SPL_Cable, 1 for Type-C cable");
                string cabletype = Console.ReadLine();
                // Convert.ToInt32 returns 0 for a null line and throws FormatException for input
                // such as "a", which ends in the catch; the number is passed to SetCableType
                // without a range check.
                int cabletype_int = Convert.ToInt32(cabletype);

                g6b.SetCableType(cabletype_int);
                Console.WriteLine("set Controller mode 0- for Source, 1 sink");
                string contrl = Console.ReadLine();
                int modeSelection = Convert.ToInt32(contrl);
                // Only 0 picks source; any other number, such as 2, picks sink.
                if (modeSelection == 0) { g6b.SetControllerMode(ControllerMode.Source); }
                else { g6b.SetControllerMode(ControllerMode.Sink); }
                g6b.WaitFor(1000);
                g6b.CreateReportFolder();
                // This is set before Attach, so the Wait reply rule is in force from the start of
                // the session.
                g6b.ConfigureControlMessageResponse(MsgType.Accept, ResponderMessageType.WAIT, port);

                g6b.WaitFor(1000);
                g6b.Attach(port);
                g6b.WaitFor(5000);
                Console.WriteLine("Attach done");

                Console.WriteLine("Press enter to detach");
                Console.ReadLine();
                Console.WriteLine("Wait Message Sent");
                g6b.Detach();
                g6b.WaitFor(5000);
                Console.WriteLine("Report is genarating please wait");
                string printing1 = g6b.GetReportFolderPath();

                List<PDMessage> Record1 = g6b.GetMessages(ControllerPort.PortA, true);

                g6b.SaveHTMLForPDPackets(printing1, "wait message");

                g6b.WaitFor(5000);
                // Capture is stopped before SaveTraceFile, so the trace is saved after capture
                // ends.
                g6b.StopCapture(5000);
                Console.WriteLine("Capture stopped");
                g6b.SaveTraceFile("wait Message");
                Console.WriteLine("Trace Saved");
                Console.WriteLine("Test end");
            }
            catch (Exception e)
            {

                Console.WriteLine(e.ToString());
            }
        }
    }
}
