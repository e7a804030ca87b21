/*
 * Connects to the tester and brings port A up in dual-role mode through a detach and an attach. It
 * then sends one request by index and leaves capture running until the operator presses Enter. The
 * handler is declared before the try so the catch can still stop capture after a failure, and that
 * stop is itself wrapped so a second error is only printed.
 */
namespace C2APIScript
{
    using System;
    using System.Collections.Generic;
    using NorveVo;
    using SelvaDex;
    using AppFrameWork;
    using IxneRio;

    class SendRequestmessagebyindex
    {
        public void RunScript( bool enStreamer = true, ControllerPort port = ControllerPort.PORT_A)
        {
            BrivatraC2Controller C2TestHandler = null;
            try
            {
                C2TestHandler = new BrivatraC2Controller(true);
                int i = C2TestHandler.Initialize("192.168.4.56", 0, true);

                List<MeasurementChannel> captureChannel = new List<MeasurementChannel>();
                captureChannel.Add(MeasurementChannel.VBUS);
                captureChannel.Add(MeasurementChannel.CC1);

                // To Start capturing PD packet in GUI.
                C2TestHandler.StartCapture(null, 1000, false, true, true, 1, ControllerPort.PORT_A);


                C2TestHandler.WaitFor(2000);
                C2TestHandler.WaitFor(3000);

                C2TestHandler.UseTesterCable(null, ControllerPort.PORT_A, EmulateCableOn.Tester);
                C2TestHandler.Detach(ControllerPort.PORT_A);
                C2TestHandler.WaitFor(2000);

                C2TestHandler.SetControllerMode(ControllerMode.MODE_DRP, ControllerPort.PORT_A);
                C2TestHandler.WaitFor(1000);
                // Attach uses the port parameter while the setup calls name PORT_A; the 7 s wait
                // runs before the request is sent.
                C2TestHandler.Attach(port);
                C2TestHandler.WaitFor(7000);

                // What index 2 selects is decided inside the controller; the call names PORT_A
                // regardless of port.
                C2TestHandler.SendRequestmessage_By_Index(2, ControllerPort.PORT_A);
                Console.WriteLine("Enter key");
                Console.ReadLine();
                C2TestHandler.StopCapture();
                Console.WriteLine("Enter key");
                Console.ReadLine();
            }
            catch (Exception e)
            {
                Console.WriteLine("Script failed: " + e);
                if (C2TestHandler != null)
                {
                    try
                    {
                        C2TestHandler.StopCapture();
                    }
                    catch (Exception stopError)
                    {
                        Console.WriteLine("StopCapture failed: " + stopError.Message);
                    }
                }
            }
        }
      }

}
