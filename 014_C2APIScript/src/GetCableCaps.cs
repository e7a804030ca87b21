/*
 * Connects, starts a Vbus and Ibus capture, and prints the cable capability returned for the local
 * port as key : value lines, one for each entry of each data object. Exceptions are shown in a
 * message box rather than on the console. Capture is not stopped and the port is not detached.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using System.Threading;
using SysLib = System.IO.Ports;
using SelvaDex;

using IxneRio;
using NorveVo;


namespace C2APIScript
{
    public class GetCableCaps
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.local)
        {

            try
            {
                BrivatraC2Controller controller = new BrivatraC2Controller(true);

                int port_value = controller.Initialize("192.168.255.1", 0, true);

                //list of analog signals
                List<MeasurementChannel> lLoc = new List<MeasurementChannel>();
                lLoc.Add(MeasurementChannel.Vbus);
                lLoc.Add(MeasurementChannel.Ibus);

                //Start Capture
                controller.StartCapture(lLoc, 1000, false, true, true, 1, ControllerPort.local);

                VendorDefinedMessage cableCap = controller.GetCableCapability(ControllerPort.local);
                // Each PDO entry is a collection of string pairs printed in enumeration order; an
                // empty PDO list prints nothing.
                for (int i = 0; i < cableCap.PDO.Count; i++)
                {
                    foreach (KeyValuePair<string, string> dataObj in cableCap.PDO[i])
                    {
                        Console.WriteLine(dataObj.Key + " : " + dataObj.Value);
                    }
                }

            }
            catch(Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// Busy-waits by polling the time of day until Delay milliseconds have passed, keeping the
        /// thread spinning the whole time.
        /// </summary>
        private static void Timer(int Delay)
        {
            TimeSpan t1 = DateTime.Now.TimeOfDay;
            TimeSpan t2 = t1.Add(new TimeSpan(0, 0, 0, 0, Delay));
            while (true)
            {
                if (DateTime.Now.TimeOfDay > t2) return;

            }
        }
    }
}
