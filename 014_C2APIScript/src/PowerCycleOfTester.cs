/*
 * Connects to the tester, prints the connection status, asks the tester to power cycle, then waits
 * for a key and ends the process.
 */
using IxneRio;
using SelvaDex;
using System;
using System.Reflection;
using AppFrameWork;

namespace C2APIScript
{
    class PowerCycleOfTester
    {
        public void RunScript(ControllerPort port = ControllerPort.PortA)
        {
            try
            {
                BrivatraC2Controller g6b = new BrivatraC2Controller(true);
                int ret = g6b.Initialize("192.168.4.15");
                Console.WriteLine("C2 Connection Status :" + ret.ToString());

                g6b.PowerCycleTheTester();
                Console.WriteLine("Enter key to close Application");
                Console.ReadKey();
                // Exit(0) ends the whole process, not just this script.
                Environment.Exit(0);

            }
            catch (Exception e)
            {

                // Failures go to the debug logger as the method name followed by the exception
                // text, not to the console.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + e, filter: DebLogIdentifier.None);
            }

        }

    }
}
