/*
 * Sets both tester ports as sinks, attaches them, sends the same fixed request to each and then
 * switches on a load on both VBUS channels. The work happens only when GetConnectionStatus returns
 * 0 after Initialize. A capture of four channels starts before the mode changes and is stopped
 * right after the loads are switched on. Exceptions are shown in a message box.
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
    public class TesterSinkMode
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT1)
        {
            try
            {
                BrivatraC2Controller m_brivatraController = new IxneRio.BrivatraC2Controller(true);
                int ret = m_brivatraController.Initialize("192.168.255.1", 0, true);

                if (m_brivatraController.GetConnectionStatus() == 0)
                {
                    //Initial state setting.
                    m_brivatraController.Detach(ControllerPort.PORT1);
                    m_brivatraController.Detach(ControllerPort.PORT2);
                    // The loads are set to OFF here and switched ON only after both requests have
                    // been sent.
                    m_brivatraController.SetEloadCurrent(5, 0, SwitchState.OFF, EloadChannel.VBUS, ControllerPort.PORT1);
                    m_brivatraController.SetEloadCurrent(5, 0, SwitchState.OFF, EloadChannel.VBUS, ControllerPort.PORT2);
                    m_brivatraController.UseTypeCCable(ControllerPort.PORT1);
                    m_brivatraController.UseTypeCCable(ControllerPort.PORT2);
                    List<MeasurementChannel> lstMc = new List<MeasurementChannel>();
                    lstMc.Add(MeasurementChannel.VBUS);
                    lstMc.Add(MeasurementChannel.IBUS);
                    lstMc.Add(MeasurementChannel.VCONN);
                    lstMc.Add(MeasurementChannel.ICONN);
                    m_brivatraController.StartCapture(lstMc, 1000, false, true, true, 1, ControllerPort.PORT1, false);
                    // 100 sleeps of 2 ms put at least 200 ms between starting capture and the
                    // first detach.
                    for (int i = 0; i < 100; i++) 
                    {
                        Thread.Sleep(2);
                    }
                    m_brivatraController.Detach(ControllerPort.PORT1);
                    m_brivatraController.SetControllerMode( ControllerMode.SNK, ControllerPort.PORT1);
                    m_brivatraController.SetControllerMode( ControllerMode.SNK, ControllerPort.PORT2);
                    m_brivatraController.Attach(ControllerPort.PORT1);
                    m_brivatraController.Attach(ControllerPort.PORT2);
                    // The two attaches run back to back, and this 2 second pause comes before
                    // either port receives a request.
                    Thread.Sleep(2000);
                    
                    RequestMessage req = new RequestMessage(false);
                    // One request object is built and sent to both ports, so both ask for
                    // identical values; the third argument, 2, is the object position.
                    req.AddFixedVariableRequestDataObj(300, 300, 2, false, false, false, false, false, false);
                    m_brivatraController.SendPdoRequestMessage(req, ControllerPort.PORT1);
                    m_brivatraController.SendPdoRequestMessage(req, ControllerPort.PORT2);
                    // 1000 sleeps of 2 ms give at least 2 seconds between the requests and the
                    // loads being switched on.
                    for (int i = 0; i < 1000; i++) 
                    {
                        Thread.Sleep(2);
                    }
                    
                    m_brivatraController.SetEloadCurrent(5, 1, SwitchState.ON, EloadChannel.VBUS, ControllerPort.PORT1);
                    m_brivatraController.SetEloadCurrent(5, 1, SwitchState.ON, EloadChannel.VBUS, ControllerPort.PORT2);

                    // Capture stops right after the loads turn on, with no pause between.
                    m_brivatraController.StopCapture(5000);

                    // Waits for a key press before returning.
                    Console.ReadKey();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }//End of Catch
        }//End of Run_Script

        /// <summary>
        /// Busy-waits until DateTime.Now passes a target Delay milliseconds ahead; a zero or
        /// negative Delay returns at the first check.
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
}//End of Nameeplace
