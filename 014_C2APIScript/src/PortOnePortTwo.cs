/*
 * Drives both USB ports of one controller from a console menu. After connecting, it selects twelve
 * measurement channels and sets the tester cable, a detach and DUT mode on both ports, then loops:
 * option 1 starts a capture, option 2 attaches both ports, option 3 detaches both and stops
 * capture. After the loop ends it waits for Enter and again detaches both ports and stops capture.
 */
using AppFrameWork;
using IxneRio;
using NorveVo;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

namespace C2APIScript
{
    class PortOnePortTwo
    {
        public PortOnePortTwo()
        {


        }

        public async Task RunScript(Boolean enStreamer = true, ControllerPort port = ControllerPort.USBPort1)
        {

            try
            {
                IxneRio.BrivatraC2Controller objController = new IxneRio.BrivatraC2Controller(true);

                int controllerOneIndex = 0;
                string ctrlOneIpAddress = "192.168.4.14";
                int retVal = objController.Initialize(ctrlOneIpAddress, controllerOneIndex, true);
                Console.WriteLine(string.Format("Controller One Status:{0}", retVal));

                // The twelve channels cover current, voltage and power for each of CCTop,
                // CCBottom, VBUS and VCONN, and are used only by option 1.
                List<MeasurementChannel> chList = new List<MeasurementChannel>();
                chList.Add(MeasurementChannel.CCTop_Current);
                chList.Add(MeasurementChannel.CCTop_Voltage);
                chList.Add(MeasurementChannel.CCTop_Power);
                chList.Add(MeasurementChannel.CCBottom_Current);
                chList.Add(MeasurementChannel.CCBottom_Voltage);
                chList.Add(MeasurementChannel.CCBottom_Power);
                chList.Add(MeasurementChannel.VBUS_Current);
                chList.Add(MeasurementChannel.VBUS_Voltage);
                chList.Add(MeasurementChannel.VBUS_Power);
                chList.Add(MeasurementChannel.VCONN_Current);
                chList.Add(MeasurementChannel.VCONN_Voltage);
                chList.Add(MeasurementChannel.VCONN_Power);

                objController.UseTesterCable(null);
                objController.UseTesterCable(null, ControllerPort.USBPort2);
                objController.Detach(ControllerPort.USBPort1);
                objController.Detach(ControllerPort.USBPort2);
                objController.SetControllerMode(ControllerMode.DUT);
                objController.SetControllerMode(ControllerMode.DUT, ControllerPort.USBPort2);

                Boolean isLoopCnt = true;
                while (isLoopCnt)
                {
                    Console.WriteLine("1.Start Read 2.Attach Both 3.Detach Both");
                    Console.WriteLine("Choose option:");
                    int option = 0;
                    string inputLine;

                    inputLine = Console.ReadLine();
                    // Input that is not a number leaves option at 0, which falls to the
                    // invalid-option branch.
                    int.TryParse(inputLine, out option);
                    if (option == 1)
                    {
                        objController.StartCapture(chList);
                        Console.WriteLine("Read started");
                    }
                    else if (option == 2)
                    {
                        // Both attaches run on thread-pool tasks with the same controller index
                        // and different communication ports; the tasks are not awaited, so the
                        // menu continues at once.
                        Task ctrlOne = Task.Run(() => objController.AttachController(controllerOneIndex, CommunicationPORT.First_USB_PORT));
                        Task ctrlTwo = Task.Run(() => objController.AttachController(controllerOneIndex, CommunicationPORT.Second_USB_PORT));
                    }
                    else if (option == 3)
                    {
                        // Option 3 detaches both ports before stopping capture, so the detach is
                        // still inside the capture.
                        objController.Detach(ControllerPort.USBPort1);
                        objController.Detach(ControllerPort.USBPort2);
                        objController.StopCapture(5000);
                        Console.WriteLine("Read stopped");
                    }
                    else
                    {
                        Console.WriteLine("Invalid option choosed");
                    }

                    Console.WriteLine("Do you want continue? Y/N:");
                    string input = Console.ReadLine();
                    // The answer is upper-cased, so y and Y both continue and any other text ends
                    // the loop.
                    input = input.ToUpper();
                    if (input != "Y")
                    {
                        isLoopCnt = false;
                    }
                }

                // This final cleanup runs whichever options were chosen, repeating option 3's
                // steps.
                Console.WriteLine("Press Enter key for Detach mode");
                Console.ReadLine();
                objController.Detach(ControllerPort.USBPort1);
                objController.Detach(ControllerPort.USBPort2);
                objController.StopCapture(5000);


            }

            catch (Exception ex)
            {
                // Exceptions from any step, including the menu loop, are printed to the console
                // and end the script.
                Console.WriteLine(ex);
            }
        }

    }
}
