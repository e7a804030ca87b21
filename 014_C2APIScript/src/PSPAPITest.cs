/*
 * Drives the tester from a console menu. After connecting and selecting the tester cable, it
 * loops: each pass reads an option number and runs one action, which is start capture with
 * optional LSADC, re-attach the emulator as a sink, read present measurements, or stop capture.
 * The loop repeats while the user answers Y, and then the port is detached and capture is stopped.
 * The six plot channels are built once and shared by the capture start and the measurement read.
 * SetAPI is a separate helper that sends the BIST shared test entry.
 */
using AppFrameWork;
using IxneRio;
using NorveVo;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Threading;
namespace C2APIScript
{
    public class PSPAPITest
    {

        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PortA)
        {
            try
            {
                string ip ="192.168.255.1";
                BrivatraC2Controller objBrivatraC2Controller = new BrivatraC2Controller(enableFastCapture: true);
                Console.WriteLine("Initialize IP address");
                objBrivatraC2Controller.Initialize(ip);
                List<MeasurementChannel> plotDisplayChannels = new List<MeasurementChannel>();
                //measurement data channel BCU
                plotDisplayChannels.Add(MeasurementChannel.VBUS);
                plotDisplayChannels.Add(MeasurementChannel.CC1);
                plotDisplayChannels.Add(MeasurementChannel.VA);
                plotDisplayChannels.Add(MeasurementChannel.VB);
                plotDisplayChannels.Add(MeasurementChannel.VCMV1);
                plotDisplayChannels.Add(MeasurementChannel.VCMV);
                Console.WriteLine("Show plot and Start capture");
                //. Prerequisite
                objBrivatraC2Controller.UseTesterCable();
                bool runisContinue = true;
                while (runisContinue)
                {
                    Console.WriteLine("1.Start Capture 2.Send packets 3.PSP API 4.Stop Capture");
                    Console.WriteLine("Choose option:");
                    int num = 0;
                    string no = Console.ReadLine();
                    // TryParse leaves num at 0 for input such as "a" or an empty line, so such
                    // input ends in the invalid-option branch.
                    int.TryParse(no, out num);
                    if (num==1)
                    {
                        Console.WriteLine("Enable LSADC? True/False");
                        no = Console.ReadLine();
                        bool islsadc = false;
                        // Anything other than true or false (in any letter case) leaves islsadc
                        // false, so LSADC stays off.
                        bool.TryParse(no, out islsadc);
                        //. Start capture packets
                        objBrivatraC2Controller.StartCapture(plotDisplayChannels, 1000, false, islsadc, true, port: ControllerPort.PortA);

                    }
                    else if (num ==2)// toggling mode controller depedent
                    {
                        //. Toggle sink controller mode
                        objBrivatraC2Controller.Detach(port);
                        // Detach, mode change and attach each get a half-second pause, in that
                        // order, so the sink mode is set while the port is detached.
                        Thread.Sleep(500);
                        objBrivatraC2Controller.SetControllerMode(ControllerMode.Sink, port);
                        Thread.Sleep(500);
                        objBrivatraC2Controller.Attach(port);
                        Thread.Sleep(500);
                    }
                    else if (num == 3)
                    {
                        //. Get present Measurements
                        // single node psp
                        objBrivatraC2Controller.GetPresentMeasurementValue(plotDisplayChannels);    // C2  command

                    }
                    else if (num == 4)
                    {

                        //. Stop capture
                        objBrivatraC2Controller.StopCapture();
                    }
                    else
                    {
                        Console.WriteLine("Invalid option choosed");
                    }
                    Console.WriteLine("Do you want continue? Y/N:");
                    string ritValue = Console.ReadLine();
                    // ReadLine returns null at end of input, which ends the loop like any answer but Y.
                    ritValue = (ritValue ?? string.Empty).ToUpper();
                    // A lower-case "y" also continues, because the answer is upper-cased first.
                    if (ritValue != "Y")
                    {
                        runisContinue = false;
                    }
                }
                Console.WriteLine("End Detach");
                // After the loop, detach and stop capture run whichever options were chosen during
                // the session.
                objBrivatraC2Controller.Detach(ControllerPort.PortA); // command Detach
                Thread.Sleep(1000);
                //. Stop capture
                Console.WriteLine("Stop capture");
                objBrivatraC2Controller.StopCapture();
                Console.ReadKey();
                


            }

            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);


            }

        }
        /// <summary>
        /// Sends the BIST shared test entry only for SharedTestMode; any other type does nothing,
        /// but the two-second sleep runs in every case.
        /// </summary>
        void SetAPI(BIST_TYPE bistType, SOP_TYPE sopType, BrivatraC2Controller objCtrler)
        {
            if (bistType == BIST_TYPE.SharedTestMode)
            {
                objCtrler.SetBISTSharedTestEntryMode(
                    bistType,                // BIST Type
                sopType: sopType);          // SOP Type
            }

            Thread.Sleep(2000);
        }
    }
}
