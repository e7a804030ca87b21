/*
 * Drives a fixed fast role swap sequence with the tester as source. It captures Vbus, CC1 and CC2,
 * detaches, sets source mode, attaches, waits five seconds, sends the FR_Swap signal, and allows
 * fifteen seconds before detaching and stopping capture. Any exception is swallowed with no output
 * or cleanup.
 */
using System;
using System.Collections.Generic;
using IxneRio;
using NorveVo;
using System.Windows.Forms;
using SelvaDex;
using AppFrameWork;
using System.Threading;
using SysLib = System.IO.Ports;


namespace C2APIScript
{
    public class FR_Swap_Sink_Test
    {
        public void RunScript(ControllerPort port = ControllerPort.local)
        {
            try
            {
                BrivatraC2Controller controller = new BrivatraC2Controller(true);

                int port_value = controller.Initialize("192.168.255.1", 0, true);

                //list of analog signals
                List<MeasurementChannel> lLoc = new List<MeasurementChannel>();
                lLoc.Add(MeasurementChannel.Vbus);
                lLoc.Add(MeasurementChannel.CC1);
                lLoc.Add(MeasurementChannel.CC2);

                // This capture passes 10 and 8 for the two numeric arguments, where the EPR
                // scripts pass 1000 and 1.
                controller.StartCapture(lLoc, 10, false, true, true, 8, ControllerPort.local);

                // Uses the Type-C cable, where the EPR scripts use the tester cable.
                controller.UseTypeCCable();

                Console.WriteLine("Initial Detach");
                controller.Detach(port);

                Console.WriteLine("Set controller mode as Source");
                controller.SetControllerMode(ControllerMode.Source, port);

                Console.WriteLine("Attach");
                controller.Attach(port);
                // Five seconds after attach before the signal is sent.
                Thread.Sleep(5000);

                controller.SendFRSwapSignal();
                Console.WriteLine("Send FRSwap signal");

                // A fifteen-second window lets the swap play out in the capture before the detach.
                Thread.Sleep(15000);

                Console.WriteLine("Detach");
                controller.Detach(port);
                Thread.Sleep(1000);
                controller.StopCapture();
                Console.ReadKey();

            }
            catch (Exception e)
            { }
        }

    }
}
