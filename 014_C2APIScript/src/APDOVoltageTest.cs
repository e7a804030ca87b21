/*
 * Drives one controller through a programmable-supply request test on the chosen port. After
 * connecting, it clears both ports by detaching them and switching their loads off. It then starts
 * a PD_TRAFFIC and CC1 capture on PORT_A, puts both ports in sink mode and attaches the chosen
 * port. Finally it sends one request built from a programmable request data object and switches
 * the load on, leaving the capture running until a key is pressed. Any exception is shown in a
 * message box.
 */
using SelvaDex;
using IxneRio;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using USB_PDModule;
using NorveVo;

namespace C2APIScript
{
    class APDOVoltageTest
    {
        public APDOVoltageTest()
        {

        }
        public void RunScript(bool enStreamer = true, SelvaDex.ControllerPort port = ControllerPort.PORT_A)
        {

            try
            {
                BrivatraC2Controller objController = new BrivatraC2Controller(true);

                // The return value is not checked. Whether to go on is decided by
                // GetConnectionStatus: 0 runs the steps below, and any other value ends the method
                // with nothing done.
                int ret = objController.Initialize("192.168.255.1", 0, true);
                if (objController.GetConnectionStatus() == 0)
                {
                    // Both ports are detached and both loads are set to 0.0 A and off, so no
                    // earlier attach or load carries into the test.
                    objController.Detach(ControllerPort.PORT_A);
                    objController.Detach(ControllerPort.PORT_B);
                    objController.SetEloadCurrent(5.0, 0.0, SwitchState.EL_STATE_OFF, EloadChannel.ELOAD_CH1, ControllerPort.PORT_A);
                    objController.SetEloadCurrent(5.0, 0.0, SwitchState.EL_STATE_OFF, EloadChannel.ELOAD_CH1, ControllerPort.PORT_B);
                    objController.UseTesterCable(null, port, EmulateCableOn.TestBoard_SICA);

                    List<MeasurementChannel> channels = new List<MeasurementChannel>();
                    channels.Add(MeasurementChannel.PD_TRAFFIC);
                    channels.Add(MeasurementChannel.CC1);

                    // Capture is always started on PORT_A, whatever port was passed in.
                    objController.StartCapture(channels, 1000, false, true, true, 1, ControllerPort.PORT_A,false);
                    // 100 sleeps of 2 ms give the capture about 200 ms before PORT_A is detached.
                    for (int i = 0; i < 100; i++)
                    {
                        Thread.Sleep(2);
                    }

                    objController.Detach(ControllerPort.PORT_A);
                    objController.SetControllerMode(ControllerMode.Sink, ControllerPort.PORT_A);
                    objController.SetControllerMode(ControllerMode.Sink, ControllerPort.PORT_B);
                    // Both ports are already in sink mode, so the chosen port attaches as a sink.
                    // The 2 s sleep comes before the message list is read.
                    objController.Attach(port);
                    Thread.Sleep(2000);
                    var msgsfromtester = objController.GetMessages(port, true);

                    RequestMessage objreqmsg = new RequestMessage(false);
                    // The request goes out on the attached port, so it reaches the attached partner.
                    objreqmsg.AddProgramRequestDataObj(300, 250, 3);
                    objController.SendPdoRequestMessage(objreqmsg, port);
                    // The load is switched on only after the request is sent, drawing 1.0 A on
                    // channel 1 of the attached port.
                    objController.SetEloadCurrent(5.0, 1.0, SwitchState.EL_STATE_ON, EloadChannel.ELOAD_CH1, port);

                    // Blocks until a key is pressed, then the method returns with capture still
                    // running.
                    System.Console.ReadKey();
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Spins on the clock instead of sleeping, so the calling thread stays busy for the whole
        /// delay. For example, Delay 2000 sets the target 2 s past the current time of day, and the
        /// loop runs until that time passes.
        /// </summary>
        private static void Timer(int Delay)
        {
            TimeSpan now = DateTime.Now.TimeOfDay;
            TimeSpan future = now.Add(new TimeSpan(0, 0, 0, 0, Delay));

            while (true)
                if (DateTime.Now.TimeOfDay > future)
                    break;
        }
    }
}
