/*
 * Prepares one controller unit as a source on CC1 and CC2 and arms an hourly timer that starts
 * capture at minute 35. It then hands control to a console menu. The timer handler stops the timer
 * that fired, starts capture and schedules a fresh timer, so capture restarts every hour while the
 * process lives. The menu attaches, detaches, starts or stops capture on the same object from the
 * console thread. After the operator leaves the menu and presses Enter, the script detaches CC1
 * and stops capture.
 */
using AppFrameWork;
using IxneRio;
using SelvaDex;
using BeltaRex;
using NorveVo;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using USB_PDModule;
using Brivatra.APIValidation;
using System.Timers;

namespace C2APIScript
{
    class ControllerTwo
    {
        /// <summary>
        /// Holds only the most recent timer; each reschedule replaces it with a new instance.
        /// </summary>
        public Timer startCaptureTimer;
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.CC1_Port)
        {
            try
            {
                BrivatraC2Controller CtrlOneDevice = new BrivatraC2Controller(true);
                int controllerTwoIndex = 0;
                CtrlOneDevice.SetControllerIndex(controllerTwoIndex);

                string controllerTwoIP = "192.168.4.11";

                int retVal = CtrlOneDevice.Initialize(controllerTwoIP, controllerTwoIndex, true);
                Console.WriteLine($"Controller Two Status:{retVal}");

                List<MeasurementChannel> chList = new List<MeasurementChannel>();
                chList.Add(MeasurementChannel.CableCompOnPort1);
                chList.Add(MeasurementChannel.VBUS_Average);
                chList.Add(MeasurementChannel.CableCompOnPort2);
                chList.Add(MeasurementChannel.VBUS_Average_Port2);

                // The timer is armed before the ports are set up, so the first hourly capture
                // start does not wait for any menu choice.
                ScheduleStartCaptureTimer(CtrlOneDevice, chList);

                // Both ports are detached and set as source before the menu offers attach.
                CtrlOneDevice.UseTesterCable(null, ControllerPort.CC1_Port);
                CtrlOneDevice.UseTesterCable(null, ControllerPort.CC2_Port);

                //Detach and set to source
                CtrlOneDevice.Detach(ControllerPort.CC1_Port);
                CtrlOneDevice.Detach(ControllerPort.CC2_Port);

                
                CtrlOneDevice.SetControllerMode(ControllerMode.AsSource, ControllerPort.CC1_Port);
                CtrlOneDevice.SetControllerMode(ControllerMode.AsSource, ControllerPort.CC2_Port);

                bool continueLoop = true;
                while (continueLoop)
                {
                    Console.WriteLine("1.TimerReset 2.Start Read 3.Attach 4.Detach");
                    Console.WriteLine("Choose option:");
                    int optionSelected = 0;
                    string option = Console.ReadLine();
                    // Input that is not a number leaves optionSelected at 0, which falls through
                    // to the invalid-option branch.
                    int.TryParse(option, out optionSelected);
                    if (optionSelected == 1)
                    {
                        // Option 1 detaches CC1 and stops capture, but it does not touch the
                        // scheduled timer, so capture starts again at the next minute 35.
                        CtrlOneDevice.Detach(ControllerPort.CC1_Port);
                        CtrlOneDevice.StopCapture(5000);
                        Console.WriteLine("Timer resetted");
                    }
                    else if (optionSelected == 2)
                    {
                        //Starts Batch Read Timer
                        CtrlOneDevice.StartCapture(chList, 1000);
                        Console.WriteLine("Read started");
                    }
                    else if (optionSelected == 3)
                    {
                        // Option 3 attaches the port given to RunScript (CC1 by default) plus CC2,
                        // while option 4 detaches CC1 only.
                        CtrlOneDevice.Attach(port);
                        CtrlOneDevice.Attach(ControllerPort.CC2_Port);
                    }
                    else if (optionSelected == 4)
                    {
                        CtrlOneDevice.Detach(ControllerPort.CC1_Port);
                    }
                    else
                    {
                        Console.WriteLine("Invalid option choosed");
                    }

                    Console.WriteLine("Do you want continue? Y/N:");
                    string choice = Console.ReadLine();
                    // Upper-casing means "y" also continues; any other answer ends the loop.
                    choice = choice.ToUpper();
                    if (choice != "Y")
                    {
                        continueLoop = false;
                    }
                }




                Console.WriteLine("Press Enter key for Detach mode");
                Console.ReadLine();

                CtrlOneDevice.Detach(ControllerPort.CC1_Port);

                CtrlOneDevice.StopCapture(5000);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
        
        public void ScheduleStartCaptureTimer(BrivatraC2Controller objController, List<MeasurementChannel> chList)
        {
            DateTime now = DateTime.Now;
            // Minute 35 of the current hour; once past, it moves to the next hour. Example: at
            // 14:40 the next run is 15:35.
            DateTime scheduledTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, 35, 0, 0);
            if (now > scheduledTime)
            {
                scheduledTime = scheduledTime.AddHours(1);
            }


            // The interval is in milliseconds. For example, at 14:40:00 the target is 15:35:00,
            // which gives 55 minutes, or 3,300,000 ms.
            double tickTime = (double)(scheduledTime - DateTime.Now).TotalMilliseconds;
            startCaptureTimer = new Timer(tickTime);
            // The lambda captures the controller and channel list for the handler. Elapsed is
            // raised on a thread-pool thread, so StartCapture can run while the menu is calling
            // the same object.
            startCaptureTimer.Elapsed += (sender, e) => Capture_ReadTimerElapsed(sender, e, objController, chList);
            startCaptureTimer.Start();
        }

        public void Capture_ReadTimerElapsed(object sender, ElapsedEventArgs e, BrivatraC2Controller objController, List<MeasurementChannel> chList)
        {
            // System.Timers.Timer repeats by default, so stopping it keeps it from firing again
            // after the same interval. The field still refers to this timer, because only the
            // scheduler assigns it.
            startCaptureTimer.Stop();
            objController.StartCapture(chList, 1000);
            // A new timer is armed for the next hour's minute 35, which makes the capture start
            // repeat hourly.
            ScheduleStartCaptureTimer(objController, chList);
        }
    }
}
