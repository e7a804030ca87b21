/*
 * Brings port A up in dual-role mode with a Type-C cable setting, then leaves the operator to
 * decide when to detach and stop capture. After Initialize the connection status is printed and
 * capture of four channels starts. The port is then detached, switched to DRP and attached again
 * after 3 s. Two Enter presses gate Detach and StopCapture in turn, and an empty catch swallows
 * any exception.
 */
namespace C2APIScript
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using IxneRio;
    using SelvaDex;

    class Soft_Reset_Test
    {
        public void RunScript(ControllerPort port = ControllerPort.PORT_A)
        {
            try
            {
                BrivatraC2Controller C2TestHandler = new BrivatraC2Controller(true);
                int i = C2TestHandler.Initialize("192.168.255.1", 0, true);
                Console.WriteLine("C2 Connection Status :" + i);
                List<MeasurementChannel> captureChannel = new List<MeasurementChannel>();
                captureChannel.Add(MeasurementChannel.VBUS);
                captureChannel.Add(MeasurementChannel.CC1);
                captureChannel.Add(MeasurementChannel.V_CONN1);
                captureChannel.Add(MeasurementChannel.V_SRC1);
                C2TestHandler.UseTypeCCable(ControllerPort.PORT_A);
                C2TestHandler.StartCapture(captureChannel, 1000, false, true, true, 1, ControllerPort.PORT_A);
                Thread.Sleep(200);             
                C2TestHandler.Detach(ControllerPort.PORT_A);
                C2TestHandler.SetControllerMode(ControllerMode.MODE_DRP, ControllerPort.PORT_A);

                Thread.Sleep(3000);
                C2TestHandler.Attach(ControllerPort.PORT_A);
                // The 7 s and 2 s sleeps run back to back, 9 s in total after attach before the
                // first prompt.
                Thread.Sleep(7000);

                Thread.Sleep(2000);
                Console.WriteLine("Enter Detach");
                Console.ReadLine();

                C2TestHandler.Detach(ControllerPort.PORT_A);
                Console.WriteLine("Stop capture");
                Console.ReadLine();
                C2TestHandler.StopCapture();

                Console.ReadKey();
            }
            catch (Exception exp)
            {
            }
        }
    }
}
