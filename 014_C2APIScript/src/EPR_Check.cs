/*
 * Runs an interactive console session that connects to the controller, starts a Vbus and Ibus
 * capture, detaches, lets the user pick Source or Sink mode, attaches, and then loops over a menu
 * of EPR configuration commands. Each pass reads one menu number, makes at most one controller
 * call, and asks whether to continue; any answer other than y or Y ends the loop. The session then
 * detaches the local port, pauses a second, stops capture and waits for a key. If any step throws,
 * the message is printed, and a detach and stop capture are tried on the chosen port with their
 * own errors ignored.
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
    public class EPR_Check
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.local)
        {
            // Declared outside the try so the catch can reach it for cleanup; it stays null if
            // construction throws, which is why the catch checks it.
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


                Console.WriteLine("Show plot and Start capture");
                //Start Capture
                controller.StartCapture(lLoc, 1000, false, true, true, 1, ControllerPort.local);

                controller.UseTesterCable();

                bool test_continue = true;

                Console.WriteLine("Initial Detach");
                // The port is detached here, the mode is set while it is detached, and Attach
                // below follows the mode change.
                controller.Detach(port);

                Console.WriteLine("1.Source 2.Sink");
                Console.WriteLine("Choose controller mode option:");
                int conname = 0;
                string option = Console.ReadLine();
                // TryParse leaves conname at 0 for non-numeric input. Any answer other than 1 or 2
                // therefore skips SetControllerMode, and the port attaches in whatever mode it
                // already had.
                int.TryParse(option, out conname);

                if (conname == 1)
                {
                    //Set controller mode
                    controller.SetControllerMode(ControllerMode.Source, port);
                }
                else if (conname == 2)
                {
                    //Set controller mode
                    controller.SetControllerMode(ControllerMode.Sink, port);
                }
                Console.WriteLine("Attach");
                controller.Attach(port);

                while (test_continue)
                {
                    Console.WriteLine("1.EPR Enable 2.EPR_SourceCap 3.EPR_Request 4.EPR_Unchunked_Request 5.EPR_Mode_Exit 6.SOP1 Discover ID");
                    Console.WriteLine("Choose option:");
                    int choice = 0;
                    option = Console.ReadLine();
                    // The same parse rule applies: unreadable input becomes 0 and falls to the
                    // default branch.
                    int.TryParse(option, out choice);

                    switch (choice)
                    {
                        case 1:

                            // This call targets the local port, not the port argument.
                            controller.SetEPRMode(true, ControllerPort.local);
                            break;

                        // Options 2 and 3 are listed in the menu but make no controller call, so
                        // the loop goes straight to the continue prompt.
                        case 2:
                            break;

                        case 3:
                            break;

                        case 4: Console.WriteLine("Do you want change unchunked bit in EPR_Request message ? Y/N:");
                                string unchunkedAnswer = Console.ReadLine();
                                // ReadLine returns null at end of input, so ToUpper would throw
                                // here and the catch would end the script with an error.
                                unchunkedAnswer = unchunkedAnswer.ToUpper();
                                // Only y or Y, after upper-casing, passes true; any other text,
                                // including an empty line, passes false.
                                if (unchunkedAnswer != "Y")
                                {
                                    controller.Set_EPR_Unchunked_Request_Configuration(false);
                                }
                                else
                                {
                                    controller.Set_EPR_Unchunked_Request_Configuration(true);
                                }
                                break;

                        case 5: controller.Set_EPR_Mode_Exit_Configuration();
                                break;

                        case 6: Console.WriteLine("Do you want send Discover ID in SOP' ? Y/N:");
                                string discoverIdAnswer = Console.ReadLine();
                                // This follows the same Y/N rule as option 4, and a null line
                                // throws into the catch.
                                discoverIdAnswer = discoverIdAnswer.ToUpper();
                                if (discoverIdAnswer != "Y")
                                {
                                    controller.Set_SOP_Prime_DiscovID_Configuration(false);
                                }
                                else
                                {
                                    controller.Set_SOP_Prime_DiscovID_Configuration(true);
                                }
                                break;
                        default: Console.WriteLine("Invalid option choosed"); break;
                    }

                    Console.WriteLine("Do you want continue? Y/N:");
                    string continueAnswer = Console.ReadLine();
                    continueAnswer = continueAnswer.ToUpper();
                    // Any answer but y or Y, including an empty line, stops the loop.
                    if (continueAnswer != "Y")
                        test_continue = false;
                }

                Console.WriteLine("End Detach");
                // This always detaches the local port, even when port held another value; the
                // initial detach and the catch cleanup use port.
                controller.Detach(ControllerPort.local);

                // The 1000 ms pause sits between the detach and StopCapture.
                Thread.Sleep(1000);
                //stop capture
                Console.WriteLine("Stop capture");
                controller.StopCapture();
                // Holds the console open until a key is pressed.
                Console.ReadKey();
            }
            catch (Exception e) 
            {
                Console.WriteLine("Error: " + e.Message);
                if (controller != null)
                {
                    try
                    {
                        // Cleanup follows the normal ending order, detach then stop capture. If
                        // Detach throws, StopCapture is skipped and the error is ignored.
                        controller.Detach(port);
                        controller.StopCapture();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
