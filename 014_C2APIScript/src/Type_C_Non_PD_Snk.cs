/*
 * Runs one fixed sink test on port one of the controller. It connects, starts a two-channel
 * capture, selects the Type-C cable and Type_C_Only_UFP mode, attaches, turns on ELOAD_1, then
 * detaches and stops the capture. A fixed WaitFor pause separates the steps, and any exception
 * ends the run without output.
 */
using System;
using System.Collections.Generic;
using IxneRio;
using SelvaDex;


namespace C2APIScript
{
	public class Type_C_Non_PD_Snk
	{
		public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.USB_PD_PORT1)
		{
			try
			{

                string strip = "192.168.255.1";
                double testcur = 500;
                BrivatraC2Controller objController = new BrivatraC2Controller(true);
                Console.WriteLine("Initialize IP address");
                objController.Initialize(strip, 0, true);

                List<MeasurementChannel> ListToBeEnabled = new List<MeasurementChannel>();
                ListToBeEnabled.Add(MeasurementChannel.VBUS_APPLIED);
                ListToBeEnabled.Add(MeasurementChannel.CC1_CURRENT_WAVE);

                Console.WriteLine("Show plot and Start capture");
                objController.WaitFor(2000);
                // The capture starts before the cable, mode and attach steps, so the attach and
                // the eload period happen while it is recording.
                objController.StartCapture(ListToBeEnabled, 1000, false, true, true, 1, ControllerPort.USB_PD_PORT1, false);

                objController.WaitFor(2000);
                objController.UseTypeCCable();
                // The mode is set before Attach, so the attach cycle runs in Type_C_Only_UFP.
                objController.SetControllerMode(ControllerMode.Type_C_Only_UFP, ControllerPort.USB_PD_PORT1);
                objController.WaitFor(1000);
                Console.WriteLine("Attach");
                objController.Attach(ControllerPort.USB_PD_PORT1);

                objController.WaitFor(7000);
                int cc1 = objController.GetPdStatus(ControllerPort.USB_PD_PORT1);

                // testcur 500 is divided by 1000, so the eload receives 0.5 as its current
                // argument. It stays on for the seven-second wait that follows.
                objController.SetEloadCurrent(5, testcur / 1000, SwitchState.ON, EloadChannel.ELOAD_1, ControllerPort.USB_PD_PORT1);
                objController.WaitFor(7000);

                Console.WriteLine("End Detach");
                objController.Detach(ControllerPort.USB_PD_PORT1);

                objController.WaitFor(1000);
                Console.WriteLine("Stop capture");
                objController.StopCapture(5000);

                // Waits for a key press before returning. If an earlier step throws, this line is
                // skipped and the method returns silently.
                Console.ReadKey();
            }
			catch (Exception ex)
			{
				
			}
		}
	}
}
