/*
 * Configures both tester ports as sinks and steps a Quick Charge voltage request to 12, then 9,
 * then back to 5, showing a message box between steps. Everything runs only when
 * GetConnectionStatus returns 0 after Initialize; otherwise the method returns with no output.
 * Each request is followed by a pause of at least 5 seconds, and the message box then blocks until
 * dismissed, so the operator controls when the next request goes out. Any exception is shown in a
 * message box.
 */
using AppFrameWork;
using IxneRio;
using NorveVo;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace C2APIScript
{
    public class TesterQCMode
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT1)
        {
            try
            {
                BrivatraC2Controller m_brivatraController = new IxneRio.BrivatraC2Controller(true);
                int ret = m_brivatraController.Initialize("192.168.255.1", 0, true);
                if (m_brivatraController.GetConnectionStatus() == 0)
                {
                    // Both ports are detached, given a load in the OFF state and set to a Type-C
                    // cable before capture starts, so each run begins from the same port setup.
                    m_brivatraController.Detach(ControllerPort.PORT1);
                    m_brivatraController.Detach(ControllerPort.PORT2);
                    m_brivatraController.SetEloadCurrent(5, 0, SwitchState.OFF, EloadChannel.VBUS, ControllerPort.PORT1);
                    m_brivatraController.SetEloadCurrent(5, 0, SwitchState.OFF, EloadChannel.VBUS, ControllerPort.PORT2);
                    m_brivatraController.UseTypeCCable(ControllerPort.PORT1);
                    m_brivatraController.UseTypeCCable(ControllerPort.PORT2);
                    List<MeasurementChannel> lstMc = new List<MeasurementChannel>();
                    lstMc.Add(MeasurementChannel.VBUS);
                    lstMc.Add(MeasurementChannel.IBUS);
                    lstMc.Add(MeasurementChannel.VCONN);
                    lstMc.Add(MeasurementChannel.ICONN);
                    lstMc.Add(MeasurementChannel.EXT_V1);
                    lstMc.Add(MeasurementChannel.EXT_V2);
                    m_brivatraController.StartCapture(lstMc, 1000, false, true, true, 1, ControllerPort.PORT1, false);
                    // 100 sleeps of 2 ms give at least 200 ms, and often more because Sleep rounds
                    // up to the system timer tick.
                    for (int i = 0; i < 100; i++) 
                    {
                        Thread.Sleep(2);
                    }
                    m_brivatraController.Detach(ControllerPort.PORT1);
                    m_brivatraController.SetControllerMode( ControllerMode.SNK, ControllerPort.PORT1);
                    m_brivatraController.SetControllerMode( ControllerMode.SNK, ControllerPort.PORT2);
                    m_brivatraController.SetTesterAsQuickChargeSink(true, true);

                    // 1000 sleeps of 5 ms give at least 5 seconds before the box appears.
                    for (int i = 0; i < 1000; i++)
                        Thread.Sleep(5);
                    MessageBox.Show("5V");
                    // Each box names the level requested in the previous step: "5V" shows before
                    // 12 is requested and "12V" before 9.
                    m_brivatraController.SetQCVoltageChangeRequest(12);

                    for (int i = 0; i < 1000; i++)
                        Thread.Sleep(5);
                    MessageBox.Show("12V");
                    m_brivatraController.SetQCVoltageChangeRequest(9);

                    for (int i = 0; i < 1000; i++)
                        Thread.Sleep(5);
                    MessageBox.Show("9V");
                    m_brivatraController.SetQCVoltageChangeRequest(5);

                    for (int i = 0; i < 1000; i++)
                        Thread.Sleep(5);

                    // Called with both flags false after the return request to 5 and its pause,
                    // mirroring the true, true call that began the sequence.
                    m_brivatraController.SetTesterAsQuickChargeSink(false, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }//End of Catch
        }//End of Run_Script

        /// <summary>
        /// Busy-waits by comparing DateTime.Now with a target Delay milliseconds ahead and
        /// returning once the clock passes it; a zero or negative Delay returns at the first check.
        /// </summary>
        static void Timer(int Delay)
        {
            // Wait for requested time period
            DateTime now = DateTime.Now;

            DateTime target = now.AddMilliseconds(Delay);

            while (true)
            {
                if (DateTime.Now > target)
                {
                    break;
                }
            }
        }//End of Timer Function

    }//End of Class
}//End of Namespace
