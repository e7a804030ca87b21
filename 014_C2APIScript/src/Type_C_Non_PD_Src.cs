/*
 * Interactive console test that starts a two-channel capture and selects the tester cable. It then
 * loops on a menu in which each choice reconfigures port one through SetAPIToSourceSpecific.
 * Options 1 to 4 pass DFP, UFP, Type_C_Only_DRP and Type_C_Only_UFP. The loop ends when the
 * continue answer is not Y, and then the port is detached and the capture stopped. Thread.Sleep is
 * used for pauses instead of the controller's WaitFor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IxneRio;
using SelvaDex;
using AppFrameWork;



namespace C2APIScript
{
    public class Type_C_Non_PD_Src
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.USB_PD_PORT1)
        {
            try
            {

                string strip = "192.168.255.1";
                double testcur = 1000;
                BrivatraC2Controller objController = new BrivatraC2Controller(true);
                Console.WriteLine("Initialize IP address");
                objController.Initialize(strip, 0, true);

                List<MeasurementChannel> ListToBeEnabled = new List<MeasurementChannel>();
                ListToBeEnabled.Add(MeasurementChannel.VBUS_APPLIED);
                ListToBeEnabled.Add(MeasurementChannel.CC1_CURRENT_WAVE);

                Console.WriteLine("Show plot and Start capture");
                objController.StartCapture(ListToBeEnabled, 1000, false, true, true, 1, ControllerPort.USB_PD_PORT1, false);

                objController.UseTesterCable();

                bool Loop = true;

                // Each pass handles one menu choice. The continue prompt is shown even after an
                // invalid choice, so a typo does not end the run.
                while (Loop)
                {
                    Console.WriteLine("1.Source 2.Sink 3.Type_C_Only_SRC 4.Type_C_Only_SNK");
                    Console.WriteLine("Choose option:");
                    int option = 0;
                    string choice = Console.ReadLine();
                    // If the input is not a number, TryParse leaves option at 0, which falls
                    // through to the invalid branch. For example, "3" selects Type_C_Only_DRP and
                    // "abc" prints the invalid message.
                    int.TryParse(choice, out option);

                    if (option == 1)
                    {
                        SetAPIToSourceSpecific(testcur, port, ControllerMode.DFP, objController);
                    }
                    else if (option == 2)
                    {
                        SetAPIToSourceSpecific(testcur, port, ControllerMode.UFP, objController);
                    }
                    else if (option == 3)
                    {
                        SetAPIToSourceSpecific(testcur, port, ControllerMode.Type_C_Only_DRP, objController);
                    }
                    else if (option == 4)
                    {
                        SetAPIToSourceSpecific(testcur, port, ControllerMode.Type_C_Only_UFP, objController);
                    }
                    else
                    {
                        Console.WriteLine("Invalid option choosed");
                    }

                    Console.WriteLine("Do you want continue? Y/N:");
                    string conti = Console.ReadLine();
                    // Upper-casing makes "y" and "Y" both continue. Any other text, including an
                    // empty line, sets Loop to false.
                    conti = conti.ToUpper();
                    if (conti != "Y")
                    {
                        Loop = false;
                    }
                }

                Console.WriteLine("End Detach");
                objController.Detach(ControllerPort.USB_PD_PORT1);

                // The one-second pause after Detach comes before the capture is stopped with a
                // 5000 argument.
                Thread.Sleep(1000);
                Console.WriteLine("Stop capture");
                objController.StopCapture(5000);

                Console.ReadKey();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Moves port one to a new mode in a set order: detach, pause one second, set the mode,
        /// pause again, then attach. The mode is changed only while the port is detached. For
        /// Type_C_Only_DRP alone, a Type-C-only current limit of 500 is applied on the given port
        /// before the attach.
        /// </summary>
        private void SetAPIToSourceSpecific(double cur_mA, ControllerPort port, ControllerMode controllerMode, BrivatraC2Controller objCtrler)
        {

            Console.WriteLine("Detach");
            objCtrler.Detach(ControllerPort.USB_PD_PORT1);

            Thread.Sleep(1000);
            Console.WriteLine("Set controller mode as " + controllerMode.DeclaredName());
            objCtrler.SetControllerMode(controllerMode, ControllerPort.USB_PD_PORT1);

            Thread.Sleep(1000);

            if (controllerMode == ControllerMode.Type_C_Only_DRP)
            {
                Console.WriteLine("Configure Type-C Non PD");
                objCtrler.SetControllerCurrentLimit_Type_C_Only_Mode(500, port);
            }
            Console.WriteLine("Attach");
            objCtrler.Attach(ControllerPort.USB_PD_PORT1);
            // After the attach, waits for Enter and then sleeps seven seconds before control
            // returns to the menu loop.
            Console.ReadLine();
            Thread.Sleep(7000);


        }


    }
}
