/*
 * Sets up one controller unit as a source on CC1 and CC2 and arms two hourly timers, both aimed at
 * minute 24. One restarts capture and the other attaches both communication ports, and each timer
 * reschedules itself after it fires. Both timers are stored in the same field, so their handlers
 * stop the timer that raised the event rather than the field. A console menu meanwhile lets the
 * operator stop capture, start capture, attach both ports in parallel, quick-detach or attach CC1.
 * It ends with a detach of CC1 and StopCapture.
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
using System.Threading.Tasks;
using System.Timers;
using Newtonsoft.Json;

namespace C2APIScript
{
    class ControlleronePort1andPort2
    {
        /// <summary>
        /// Written by both schedulers; after setup it refers to the attach timer, and it holds
        /// whichever timer was scheduled most recently.
        /// </summary>
        public Timer startCaptureTimer;

        public ControlleronePort1andPort2()
        {
           
        }


        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.CC1_Port)
        {
            try
            {
                BrivatraC2Controller CtrlOneDevice = new BrivatraC2Controller(true);
                int controllerOneIndex = 0;

                string controllerOneIp = "192.168.255.1";

                int retVal = CtrlOneDevice.Initialize(controllerOneIp, controllerOneIndex,true);
                Console.WriteLine($"Controller One Status:{retVal}");


                List<MeasurementChannel> chList = new List<MeasurementChannel>();
                chList.Add(MeasurementChannel.CableCompOnPort1);
                chList.Add(MeasurementChannel.VBUS_Average);
                chList.Add(MeasurementChannel.CableCompOnPort2);
                chList.Add(MeasurementChannel.VBUS_Average_Port2);
                // The capture timer is armed right after Initialize, before the two-second wait
                // and the port setup.
                ScheduleStartCaptureTimer(CtrlOneDevice, chList);

                CtrlOneDevice.WaitFor(2000);

                // Index 0 is selected before the cable, detach and source calls that follow.
                CtrlOneDevice.SetControllerIndex(controllerOneIndex);

                CtrlOneDevice.UseTesterCable(null, ControllerPort.CC1_Port);
                CtrlOneDevice.UseTesterCable(null, ControllerPort.CC2_Port);

                // Both ports are detached and set as source before the attach timer or the menu
                // can attach them.
                CtrlOneDevice.Detach(ControllerPort.CC1_Port);
                CtrlOneDevice.Detach(ControllerPort.CC2_Port);

                   CtrlOneDevice.SetControllerMode(ControllerMode.AsSource, ControllerPort.CC1_Port);
                CtrlOneDevice.SetControllerMode(ControllerMode.AsSource, ControllerPort.CC2_Port);
                CtrlOneDevice.WaitFor(2000);

                //Schedule a timer to attach both port at specified time
                ScheduleAttachTimer(CtrlOneDevice, controllerOneIndex);

                bool continueLoop = true;
                while (continueLoop)
                {
                    Console.WriteLine("1.TimerReset 2.Start Read 3.Attach Both 4.Detach 5.Attach");
                    Console.WriteLine("Choose option:");
                    int optionSelected = 0;
                    string option = Console.ReadLine();
                    // Text that does not parse leaves optionSelected at 0, which leads to the
                    // invalid-option branch.
                    int.TryParse(option, out optionSelected);
                    if (optionSelected == 1)
                    {
                        // Option 1 detaches CC1 and stops capture; neither hourly timer is
                        // cancelled, so both still fire at minute 24.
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
                        // Each attach runs on the thread pool and the tasks are never awaited. The
                        // menu therefore returns at once, and the two port attaches may run at the
                        // same time.
                        var t1 = Task.Run(() => CtrlOneDevice.AttachController(controllerOneIndex, CommunicationPORT.PORT_0));
                        var t2 = Task.Run(() => CtrlOneDevice.AttachController(controllerOneIndex, CommunicationPORT.PORT_1));
                    }
                    else if (optionSelected == 4)
                    {
                        // Option 4 quick-detaches PORT_0 using the two-byte array as given, while
                        // option 5 attaches CC1 through Attach.
                        CtrlOneDevice.QuickDetachPort(CommunicationPORT.PORT_0, new byte[2] { 0x18, 0x00 });
                    }
                    else if (optionSelected == 5)
                    {
                        CtrlOneDevice.Attach(ControllerPort.CC1_Port);
                    }
                    else
                    {
                        Console.WriteLine("Invalid option choosed");
                    }

                    Console.WriteLine("Do you want continue? Y/N:");
                    string choice = Console.ReadLine();
                    // ToUpper lets "y" continue; anything other than Y ends the loop.
                    choice = choice.ToUpper();
                    if (choice != "Y")
                    {
                        continueLoop = false;
                    }
                }




                Console.WriteLine("Press Enter key for Detach mode");
                Console.ReadLine();

                // Once the loop ends, only CC1 is detached before capture stops.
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
            // Targets minute 24 of the current hour; once that has passed it moves an hour
            // ahead. Example: at 10:30 the next run is 11:24.
            DateTime scheduledTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, 24, 0, 0);
            if (now > scheduledTime)
            {
                scheduledTime = scheduledTime.AddHours(1);
            }


            // Now is read again, so the interval is a few ticks shorter than from the value above;
            // it stays positive because the time moved forward.
            double tickTime = (double)(scheduledTime - DateTime.Now).TotalMilliseconds;
            // Each call creates a new timer, so the stopped ones are never reused.
            startCaptureTimer = new Timer(tickTime);
            startCaptureTimer.Elapsed += (sender, e) => Capture_ReadTimerElapsed(sender, e, objController, chList);
            startCaptureTimer.Start();
        }

        public void Capture_ReadTimerElapsed(object sender, ElapsedEventArgs e, BrivatraC2Controller objController,List<MeasurementChannel> chList)
        {
            ((Timer)sender).Stop();
            // Capture restarts first and the next hourly run is scheduled afterwards.
            objController.StartCapture(chList, 1000);
            ScheduleStartCaptureTimer(objController, chList);
        }

        public void ScheduleAttachTimer(BrivatraC2Controller objController, int controllerIndex)
        {
            DateTime now = DateTime.Now;
            // Uses the same minute 24 as the capture timer, so capture start and the attach of
            // both ports fall due together each hour on separate threads with no fixed order. For
            // example, at 10:10 the next attach is 10:24, which is 840,000 ms away.
            DateTime scheduledTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, 24, 0, 0);
            if (now > scheduledTime)
            {
                // AddHours carries past midnight, so at 23:30 the target becomes 00:24 of the next
                // day.
                scheduledTime = scheduledTime.AddHours(1);
            }


            double tickTime = (double)(scheduledTime - DateTime.Now).TotalMilliseconds;
            // This overwrites the field that the capture scheduler set, which is why both handlers
            // stop the sender instead of the field.
            startCaptureTimer = new Timer(tickTime);
            startCaptureTimer.Elapsed += (sender, e) => Attach(sender, e, objController, controllerIndex);
            startCaptureTimer.Start();
        }

        public void Attach(object sender, ElapsedEventArgs e, BrivatraC2Controller objController, int controllerIndex)
        {
            // Stops the timer that raised this event.
            ((Timer)sender).Stop();
            // Here the two ports are attached one after the other on the timer thread, unlike menu
            // option 3, which runs them in parallel.
            objController.AttachController(controllerIndex, CommunicationPORT.PORT_0);
            objController.AttachController(controllerIndex, CommunicationPORT.PORT_1);
            // The next attach is armed for the following hour's minute 24.
            ScheduleAttachTimer(objController, controllerIndex);
        }
    }
}
