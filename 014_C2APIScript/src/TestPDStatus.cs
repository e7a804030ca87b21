/*
 * Attaches the tester on PORT1 in sink mode and lets the operator poll the PD status repeatedly,
 * first while attached and then after a detach. Each loop pass reads and prints the status and
 * then waits for a console line. The loop ends only when that line parses as an integer of 10 or
 * more. A capture of VBUS and IBUS spans both loops and is stopped at the end, or from the catch
 * after a failure.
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
    class TestPDStatus
    {
        public void RunScript(ControllerPort port = ControllerPort.PORT1 )
        {
            BrivatraC2Controller m_brivatraController = null;
            try
            {
                m_brivatraController = new IxneRio.BrivatraC2Controller(true);
                int ret = m_brivatraController.Initialize("192.168.255.1", 0, true);
                Console.WriteLine("C2 Connection Status :" + ret);
                List<MeasurementChannel> lstMC = new List<MeasurementChannel>();
                lstMC.Add(MeasurementChannel.VBUS);
                lstMC.Add(MeasurementChannel.IBUS);
                
                m_brivatraController.UseTesterCable(null, ControllerPort.PORT1, EmulateCableOn.CHARGINGPORT);
                m_brivatraController.StartCapture(lstMC, 1000, false, true, true, 1, ControllerPort.PORT1, false);
                Thread.Sleep(200);
                
                m_brivatraController.Detach(ControllerPort.PORT1);
                m_brivatraController.SetControllerMode( ControllerMode.SNK, ControllerPort.PORT1);
                m_brivatraController.Attach(ControllerPort.PORT1);
                Thread.Sleep(7000);
                int expected = 0;
                // Example: entering 3 keeps polling with expected at 3, and text or an empty line
                // makes int.TryParse set expected to 0, so polling also continues; entering 10 or
                // 42 ends the loop.
                while (expected < 10)
                {
                    int status = m_brivatraController.GetPdStatus(ControllerPort.PORT1);
                    Console.WriteLine("Attach PD Status :" + status);
                    string even = Console.ReadLine();
                    int.TryParse(even, out expected);
                }
                Console.WriteLine("Enter Detach");
                Console.ReadLine();
                m_brivatraController.Detach(ControllerPort.PORT1);
                int status1 = 0;
                // expected1 starts at 0, so the detach loop always runs at least once, however the
                // first loop ended.
                int expected1 = 0;
                while (expected1 < 10)
                {
                    status1 = m_brivatraController.GetPdStatus(ControllerPort.PORT1);
                    Console.WriteLine("Detach PD Status :" + status1);
                    string even = Console.ReadLine();
                    int.TryParse(even, out expected1);
                }
                
                m_brivatraController.StopCapture(5000);
                // Keeps the console open until a key is pressed.
                Console.ReadKey();
            }//End of Try
            catch (Exception ex)
            {
                Console.WriteLine("Script error: " + ex.Message);
                if (m_brivatraController != null)
                {
                    try
                    {
                        // This is attempted only when the controller object exists; its own
                        // failure is printed rather than rethrown.
                        m_brivatraController.StopCapture(5000);
                    }
                    catch (Exception stopEx)
                    {
                        Console.WriteLine("StopCapture error: " + stopEx.Message);
                    }
                }
                
            }
        }//End of Run_Script
    }
}
