/*
 * Puts the emulator on one port in sink mode and then loops forever, switching an electronic load
 * on and off on each pass and checking the measured voltage and current against fixed windows.
 * Plot channels are picked by port before capture starts: VBUS and IBUS1 for port A, VB1 and IB1
 * for port B. Each pass writes a comma-separated line to the debug logger with the time, the pass
 * or fail status and both readings. The loop has no exit; only an exception leaves it, and the
 * exception is shown in a message box.
 */
using AppFrameWork;
using IxneRio;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace C2APIScript
{
    class ReadVolt_Current_Continously
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PortB)
        {
            try
            {
                BrivatraC2Controller objBrivatraC2Controller = new BrivatraC2Controller(enableFastCapture: true);
                int result = objBrivatraC2Controller.Initialize("192.168.4.40");
                // Clearing first keeps channels from earlier lists out of this capture; for a port
                // other than A or B the list stays empty.
                objBrivatraC2Controller.ClearPlotDisplayList();
                if (port == ControllerPort.PortA)
                {
                    objBrivatraC2Controller.AddPlotDisplayList(MeasurementChannel.VBUS);
                    objBrivatraC2Controller.AddPlotDisplayList(MeasurementChannel.IBUS1);
                }
                else if (port == ControllerPort.PortB)
                {
                    objBrivatraC2Controller.AddPlotDisplayList(MeasurementChannel.VB1);
                    objBrivatraC2Controller.AddPlotDisplayList(MeasurementChannel.IB1);

                }

                objBrivatraC2Controller.StartCapture(
                         sampleRate: 1000,
                         enablecheckcapsmarker: true, port: port);

                objBrivatraC2Controller.UseTesterCable(null, port);

                objBrivatraC2Controller.Detach(port);
                objBrivatraC2Controller.SetControllerMode(ControllerMode.Sink, port);
                objBrivatraC2Controller.Attach(port);
                Thread.Sleep(1000);
                bool toggle = true;
                while(true)
                {
                    if (toggle)
                    {
                        objBrivatraC2Controller.SetEloadCurrent(5, 3, SwitchState.ON, EloadChannel.ELOAD_1, port);
                        // toggle flips on each pass, so the load is turned on and off in turn.
                        toggle = false;
                    }
                    else
                    {
                        objBrivatraC2Controller.SetEloadCurrent(5, 0, SwitchState.OFF, EloadChannel.ELOAD_1, port);
                        toggle = true;
                    }
                    Thread.Sleep(1000);
                    double volt=0;
                    double current=0;
                    // The cast throws InvalidCastException if the returned object is not a
                    // List<double>, which lands in the catch and ends the loop.
                    List<double> measurements = (List<double>)objBrivatraC2Controller.GetPresentMeasurementValue();
                    // Only the first two values are read, voltage then current; with fewer values
                    // the missing ones stay 0, and a voltage of 0 fails the check below.
                    for (int index = 0; index < measurements.Count; index++)
                    {
                        if (index == 0)
                        {
                            volt = measurements[index];

                        }
                        else if (index == 1)
                        {
                            current = measurements[index];
                            break; 
                        }

                    }

                    bool readingstatus = false;
                    string voltCurrent;
                    // Both bounds are exclusive: 5.0 passes, while 4.0 and 6.0 fail, and a failed
                    // voltage skips the current check entirely.
                    if (volt>4 && 6> volt)
                    {
                        readingstatus = true;

                    }
                    else
                    {

                        readingstatus = false;
                    }
                    if (readingstatus)
                    {
                        // toggle was already flipped above, so false means the load was just
                        // turned on (2 to 4 A) and true that it was turned off (-1 to 1 A).
                        if (!toggle)
                        {
                            // Example: load just turned on, volt 5.1 and current 3.0 give true;
                            // current 1.5 gives false.
                            if (current > 2 && 4 > current)
                            {
                                readingstatus = true;
                            }
                            else 
                                readingstatus = false;
                        }
                        else
                        {
                            if (current > -1 && 1 > current)
                            {
                                readingstatus = true;
                            }
                            else
                                readingstatus = false;


                        }

                    }

                    // The fields are the timestamp, a fixed label, the status, the voltage and the
                    // current, in that order.
                    voltCurrent = DateTime.Now.ToString() + ", PortB eload status ," + readingstatus.ToString() + ","
                           + volt.ToString() + "," + current.ToString();
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, voltCurrent, filter: DebLogIdentifier.None);
                }
            }
            catch (Exception e)
            {

                MessageBox.Show(e.ToString());
            
            }

        }
    }
}
