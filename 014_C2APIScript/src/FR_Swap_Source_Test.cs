/*
 * Checks fast role swap timing with the tester as sink. It captures Vbus, Ibus, CC1 and CC2, sets
 * the tester to reject FR_Swap messages, attaches in sink mode, enables FR_Swap detection and
 * detaches. After stopping capture it looks up the first event assertion and the first hard reset
 * assertion; for each one found, it measures the time from a start point to a Vbus crossing and
 * prints it. Any exception is swallowed.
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
    public class FR_Swap_Source_Test
    {
        public void RunScript(ControllerPort port = ControllerPort.local)
        {
            try
            {
                BrivatraC2Controller controller = new BrivatraC2Controller(true);

                int port_value = controller.Initialize("192.168.255.1", 0, true);

                //list of analog signals
                List<MeasurementChannel> lLoc = new List<MeasurementChannel>();
                lLoc.Add(MeasurementChannel.Vbus);
                lLoc.Add(MeasurementChannel.Ibus);
                lLoc.Add(MeasurementChannel.CC1);
                lLoc.Add(MeasurementChannel.CC2);

                controller.StartCapture(lLoc, 10, false, true, true, 8, ControllerPort.local);
                controller.UseTypeCCable();

                // Configured before attach, so the reject reply is in place for the whole session.
                controller.ConfigureControlMessageResponse(MsgType.FR_Swap, ResponderMessageType.Reject, port);

                Console.WriteLine("Initial Detach");
                controller.Detach(port);

                Console.WriteLine("Set controller mode as Sink");
                controller.SetControllerMode(ControllerMode.Sink, port);

                Console.WriteLine("Attach");
                controller.Attach(port);
                Thread.Sleep(5000);

                // Detection is turned on only after the five-second wait, and the port is detached
                // right after with no further wait.
                controller.SetFRSwapDetection(true);

                Console.WriteLine("Detach");
                controller.Detach(port);

                Thread.Sleep(1000);
                // Capture is stopped before the assertion lookups and voltage timing calls read
                // it.
                controller.StopCapture();

                PDMessage pdAssertionMsg = controller.GetAssertionMsg(port, MsgTypeSec.EventAssertionMsgType, 1);

                if (pdAssertionMsg != null)
                {
                    // Starting from the assertion's start time, this lookup gives the point the
                    // discharge measurement starts from. A result of 0 or less leaves the printed
                    // time at 0.
                    double FRSwejtValue = controller.GetTimeForVoltageValue(3, pdAssertionMsg.dStartTime, 5.0, 4.7, false);

                    double timeForDropToVsafe0V = 0.0;

                    if (FRSwejtValue > 0)
                    {
                        double crossingTime = controller.GetTimeForVoltageValue(3, FRSwejtValue, 5.0, 4.8, true);
                        // The printed time is the second crossing minus the first; for example,
                        // 0.0123 - 0.0100 prints 0.0023.
                        timeForDropToVsafe0V = crossingTime - FRSwejtValue;
                       
                    }
                    Console.WriteLine(("FRSwap time(Vbus slow discharge): " + timeForDropToVsafe0V));
                }
                else
                {
                    Console.WriteLine("DUT didn't initiate FR_Swap signal");
                }

                pdAssertionMsg = controller.GetAssertionMsg(port, MsgTypeSec.HardResetMsgType, 1);

                if (pdAssertionMsg != null)
                {
                    // In the hard reset case, the assertion start time itself is the starting
                    // point, with no first crossing lookup.
                    double FRSwejtValue = pdAssertionMsg.dStartTime;
                    double timeForDropToVsafe0V = 0.0;

                    if (FRSwejtValue > 0)
                    {
                        double crossingTime = controller.GetTimeForVoltageValue(3, FRSwejtValue, 5.0, 4.8, true);
                        timeForDropToVsafe0V = crossingTime - FRSwejtValue;                      
                    }
                    Console.WriteLine(("FRSwap time(Vbus fast discharge): " + timeForDropToVsafe0V));
                }
                else
                {
                    // Both missing cases print the same message, so the output alone does not show
                    // which lookup found nothing.
                    Console.WriteLine("DUT didn't initiate FR_Swap signal");
                }

                Console.ReadKey();
            }
            catch (Exception e)
            { }
        }

    }
}
