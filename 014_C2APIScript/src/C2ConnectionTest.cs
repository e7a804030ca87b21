/*
 * Repeatedly connects to a controller and prints its connection status, serial number and firmware
 * version, pausing for Enter before and after each pass. Each pass creates a new controller
 * object. The loop has no exit, so it ends only through an exception, which is swallowed.
 */
using SelvaDex;
using IxneRio;
using System;
using System.Windows.Forms;
using USB_PDModule;
using NorveVo;

namespace C2APIScript
{
    public class C2ConnectionTest
    {
        public void RunScript(SelvaDex.ControllerPort port = ControllerPort.PORT_A)
        {
            try
            {
                while (true)
                {
                    Console.WriteLine("Start");
                    Console.ReadLine();
                    BrivatraC2Controller c2 = new BrivatraC2Controller(true);
                    int ret = c2.Initialize("192.168.255.1", 0, true);
                    Console.WriteLine("Connection status : " + ret);
                    Console.WriteLine("Serial Number : " + c2.GetSerialNumber());
                    Console.WriteLine("Firmware Version : " + c2.GetFirmwareVersion());
                    Console.WriteLine("Stop");
                    Console.ReadLine();
                }

            }
            catch (Exception)
            {

            }
        }
    }
}
