/*
 * Connects to one controller, sets both USB ports to DUT mode with the tester cable, and arms
 * System.Timers timers that start a capture and attach each port at minute 47 of the hour. Every
 * handler stops the timer that fired, does its one action, then calls its scheduling method again,
 * so each action repeats once an hour on a thread-pool thread. The main thread meanwhile blocks on
 * Enter, then detaches port 1 and stops the capture.
 */
using AppFrameWork;
using IxneRio;
using NorveVo;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace C2APIScript
{
    class Controller_Two_Port1_and_Port2
    {

        /// <summary>
        /// Both scheduling methods assign this field, so it refers only to the timer created last;
        /// each handler stops its own timer through the sender argument instead.
        /// </summary>
        public System.Timers.Timer startCaptureTimer;
        public void RunScript(Boolean enStreamer = true, ControllerPort port = ControllerPort.USBPort1)
        {

            try
            {
                IxneRio.BrivatraC2Controller objController = new IxneRio.BrivatraC2Controller(true);

                int controllerOneIndex = 0;
                objController.SetControllerIndex(controllerOneIndex);
                string ctrlOneIpAddress = "192.168.4.24";
                int retVal = objController.Initialize(ctrlOneIpAddress, controllerOneIndex, true);
                Console.WriteLine(string.Format("Controller Two Status:{0}", retVal));

                List<MeasurementChannel> chList = new List<MeasurementChannel>();
                chList.Add(MeasurementChannel.CCTop_Current);
                chList.Add(MeasurementChannel.VBUS_Voltage);
                chList.Add(MeasurementChannel.CCBottom_Current);
                chList.Add(MeasurementChannel.CC1Voltage);

                ScheduleStartCaptureTimer(objController, chList);
                objController.UseTesterCable(null);
                objController.UseTesterCable(null, ControllerPort.USBPort2);
                objController.Detach(ControllerPort.USBPort1);
                objController.Detach(ControllerPort.USBPort2);
                // Both ports get the tester cable, a detach and DUT mode before the attach timers
                // are armed, so an attach at minute 47 starts from a detached port.
                objController.SetControllerMode(ControllerMode.DUT);
                objController.SetControllerMode(ControllerMode.DUT, ControllerPort.USBPort2);


                // Two independent attach timers are armed for the same minute: one for the port
                // passed in and one always for USBPort2.
                ScheduleAttachTimer(objController, port);
                ScheduleAttachTimer(objController, ControllerPort.USBPort2);

                // Blocking on Enter keeps RunScript from returning while the timers fire; after
                // Enter only USBPort1 is detached before capture stops.
                Console.WriteLine("Press Enter key for Detach mode");
                Console.ReadLine();
                objController.Detach(ControllerPort.USBPort1);

                objController.StopCapture(5000);

            }

            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public void ScheduleStartCaptureTimer(BrivatraC2Controller objController, List<MeasurementChannel> chList)
        {
            DateTime now = DateTime.Now;
            // The target is minute 47 of the current hour, so a run at 10:20 fires at 10:47 and a
            // run at 10:50 gets a target of 11:47.
            DateTime scheduledTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, 47, 0, 0);
            if (now > scheduledTime)
            {
                // Only a target already passed this hour is moved, and it moves to the next hour.
                scheduledTime = scheduledTime.AddHours(1);
            }

            // The interval is measured from a fresh clock read, so it ends at the target minute;
            // for example, at 10:20:00 it is 27 minutes, or 1,620,000 ms.
            double tickTime = (double)(scheduledTime - DateTime.Now).TotalMilliseconds;
            // AutoReset keeps its default, so each handler stops this timer itself before
            // rescheduling, which keeps the next run aligned to minute 47 instead of repeating
            // after the same interval.
            startCaptureTimer = new System.Timers.Timer(tickTime);
            startCaptureTimer.Elapsed += (sender, e) => Capture_ReadTimerElapsed(sender, e, objController, chList);

            startCaptureTimer.Start();
        }

        public void ScheduleAttachTimer(BrivatraC2Controller objController, ControllerPort port = ControllerPort.USBPort1)
        {
            // Same minute-47 targeting as ScheduleStartCaptureTimer, but the elapsed handler
            // attaches the given port instead of starting a capture.
            DateTime now = DateTime.Now;
            DateTime scheduledTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, 47, 0, 0);
            if (now > scheduledTime)
            {
                scheduledTime = scheduledTime.AddHours(1);
            }

            double tickTime = (double)(scheduledTime - DateTime.Now).TotalMilliseconds;
            startCaptureTimer = new System.Timers.Timer(tickTime);
            startCaptureTimer.Elapsed += (sender, e) => Attach(sender, e, objController, port);

            startCaptureTimer.Start();
        }
        /// <summary>
        /// Runs on a thread-pool thread at the scheduled minute; the capture always targets
        /// USBPort1 with the channel list captured when the timer was armed.
        /// </summary>
        public void Capture_ReadTimerElapsed(object sender, ElapsedEventArgs e, BrivatraC2Controller objController,
                                    List<MeasurementChannel> chList)
        {
            (sender as System.Timers.Timer)?.Stop();
            objController.StartCapture(chList, 1000, false, true, true, 1, ControllerPort.USBPort1, false);
            // Each tick re-arms itself. Because the current time is then past minute 47, the next
            // start falls in the following hour.
            ScheduleStartCaptureTimer(objController, chList);
        }

        /// <summary>
        /// Stops the timer that fired, attaches the port captured by the lambda, and arms a fresh
        /// timer for the same port an hour later.
        /// </summary>
        public void Attach(object sender, ElapsedEventArgs e, BrivatraC2Controller objController, ControllerPort port = ControllerPort.USBPort1)
        {
            (sender as System.Timers.Timer)?.Stop();
            objController.Attach(port);
            ScheduleAttachTimer(objController, port);
        }

    }
}
