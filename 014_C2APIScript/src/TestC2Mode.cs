/*
 * Puts the tester on PORT1 into source mode and prints the PD status read after attach and again
 * after detach. A capture of four channels runs across the whole sequence, and the operator paces
 * the detach and the stop. On failure the catch prints the message and still tries to stop the
 * capture.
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
    class TestC2Mode
    {
        public void RunScript(ControllerPort port = ControllerPort.PORT1)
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
                lstMC.Add(MeasurementChannel.VCC2);
                lstMC.Add(MeasurementChannel.ICC2);
                
                m_brivatraController.UseTesterCable(null, ControllerPort.PORT1, EmulateCableOn.CHARGINGPORT);
                // Capture starts before the detach and mode change, so both of those steps fall
                // inside the recorded window.
                m_brivatraController.StartCapture(lstMC, 1000, false, true, true, 1, ControllerPort.PORT1, false);
                Thread.Sleep(200);
                m_brivatraController.Detach(ControllerPort.PORT1);
                // The mode changes while the port is detached, and a 3 second pause separates the
                // change from the attach.
                m_brivatraController.SetControllerMode( ControllerMode.SRC, ControllerPort.PORT1);
                Thread.Sleep(3000);
                m_brivatraController.Attach(ControllerPort.PORT1);
                Thread.Sleep(7000);
                // The status is read after a 7 second pause following attach.
                int status = m_brivatraController.GetPdStatus(ControllerPort.PORT1);
                Console.WriteLine("Attach PD Status:" + status);
                Console.WriteLine("Enter Detach");
                Console.ReadLine();
                m_brivatraController.Detach(ControllerPort.PORT1);
                // This read follows the detach immediately, with no pause.
                status = m_brivatraController.GetPdStatus(ControllerPort.PORT1);
                Console.WriteLine("Detach PD Status:" + status);
                Console.WriteLine("Stop capture");
                Console.ReadLine();
                m_brivatraController.StopCapture(5000);
                // Keeps the console open until a key press; any exception is reported on the console.
                Console.ReadKey();
            }//End of Try
            catch (Exception ex)
            {
                Console.WriteLine("C2 script failed: " + ex.Message);
                if (m_brivatraController != null)
                {
                    // This is attempted only if the controller was constructed; a failure here is
                    // printed instead of escaping the catch.
                    try { m_brivatraController.StopCapture(5000); }
                    catch (Exception stopEx) { Console.WriteLine("Stop capture failed: " + stopEx.Message); }
                }
            }//End of catch
        }//End of Run_Script
    }//End of Class
}//End of NameSpace
