/*
 * Runs an interactive console loop that starts a six-channel capture and applies one of five EPR
 * PPS and E-Load settings chosen by number. It never detaches, attaches or sets a controller mode;
 * it only configures, then stops capture once the user declines to continue. On any exception, the
 * full exception text is printed and StopCapture is tried, with its own failure message printed if
 * it throws too.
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
    public class EPR_PPS_ELoad_Check
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.local)
        {
            // Kept outside the try so the catch can stop capture; null there means construction
            // failed before capture started.
            BrivatraC2Controller controller = null;
            try
            {
                string ip = "192.168.255.1";

                controller = new BrivatraC2Controller(true);

                Console.WriteLine("Initialize IP address");
                //Initialize
                controller.Initialize(ip, 0, true);

                //list of analog signals
                List<MeasurementChannel> lLoc = new List<MeasurementChannel>();
                lLoc.Add(MeasurementChannel.Vbus);
                lLoc.Add(MeasurementChannel.Ibus);
                lLoc.Add(MeasurementChannel.Vcc);
                lLoc.Add(MeasurementChannel.CC1);
                lLoc.Add(MeasurementChannel.D_N);
                lLoc.Add(MeasurementChannel.CC2);

                Console.WriteLine("Show plot and Start capture");
                //Start Capture
                controller.StartCapture(lLoc, 1000, false, true, true, 1, ControllerPort.local);


                bool test_continue = true;
                while (test_continue)
                {
                    Console.WriteLine("0.Disable EPR\n1.EPR PPS OFF,E-Load OFF\n2.EPR PPS ON,E-Load OFF\n3.EPR PPS OFF,E-Load ON\n4.EPR PPS ON,E-Load ON");
                    Console.WriteLine("Choose option:");
                    int choice = 0;
                    string option = Console.ReadLine();
                    // Non-numeric input parses to 0, which selects option 0 (Disable EPR) rather
                    // than the default branch.
                    int.TryParse(option, out choice);

                    switch (choice)
                    {
                        // Each case passes its menu number straight through, so 0 to 4 map to the
                        // settings named in the menu text.
                        case 0: controller.Set_EPR_PPS_Eload_Configuration(0);
                            break;

                        case 1: controller.Set_EPR_PPS_Eload_Configuration(1);
                            break;

                        case 2: controller.Set_EPR_PPS_Eload_Configuration(2);
                            break;

                        case 3: controller.Set_EPR_PPS_Eload_Configuration(3);
                            break;

                        case 4: controller.Set_EPR_PPS_Eload_Configuration(4);
                            break;

                        // Only numbers outside 0 to 4 land here.
                        default: Console.WriteLine("Invalid option choosed"); break;
                    }

                    Console.WriteLine("Do you want continue? Y/N:");
                    string continueAnswer = Console.ReadLine();
                    // A null from ReadLine throws here and is reported by the catch below.
                    continueAnswer = continueAnswer.ToUpper();
                    // Any answer but y or Y ends the loop.
                    if (continueAnswer != "Y")
                        test_continue = false;
                }

                // One-second pause before stopping capture.
                Thread.Sleep(1000);
                //stop capture
                Console.WriteLine("Stop capture");
                controller.StopCapture();
                // Keeps the console open until a key is pressed.
                Console.ReadKey();
            }
            catch (Exception e)
            {
                // Prints the whole exception, including its type and stack trace, not only the
                // message.
                Console.WriteLine("Script failed: " + e);
                if (controller != null)
                {
                    try
                    {
                        controller.StopCapture();
                    }
                    catch (Exception stopEx)
                    {
                        Console.WriteLine("Stop capture failed: " + stopEx.Message);
                    }
                }
            }
        }
    }
}
