/*
 * Starts capture on port A with six channels: VBUS, CC1, and the VCONN and source voltage and
 * current pairs. It then brings the port up in dual-role mode and attaches it. A local
 * VCONN_CurrentLimit is stepped through 0.3, 0.5 and 0 one second apart before the script waits
 * for a key, and exceptions are shown in a message box.
 */
namespace C2APIScript
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using IxneRio;
    using SelvaDex;
    using System.Threading;

    class SetVCONN_Load_Current
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT_A)
        {
            try
            {
                BrivatraC2Controller C2TestHandler = new BrivatraC2Controller(true);
                int i = C2TestHandler.Initialize("192.168.255.1", 0, true);
                List<MeasurementChannel> captureChannel = new List<MeasurementChannel>();
                // The plot list is cleared, while the channels to record reach the controller
                // through captureChannel passed to StartCapture.
                C2TestHandler.ClearPlotDisplayList();
                captureChannel.Add(MeasurementChannel.VBUS);
                captureChannel.Add(MeasurementChannel.CC1);
                captureChannel.Add(MeasurementChannel.V_CONN1);
                captureChannel.Add(MeasurementChannel.I_CONN1);
                captureChannel.Add(MeasurementChannel.V_SRC1);
                captureChannel.Add(MeasurementChannel.I_SRC1);

                C2TestHandler.StartCapture(captureChannel, 1000, false, true, true, 1, ControllerPort.PORT_A);

                C2TestHandler.UseTesterCable(null, ControllerPort.PORT_A, EmulateCableOn.Tester);
                C2TestHandler.Detach(ControllerPort.PORT_A);
                C2TestHandler.SetControllerMode(ControllerMode.MODE_DRP, ControllerPort.PORT_A);

                C2TestHandler.Attach(ControllerPort.PORT_A);
                // Thread.Sleep blocks this thread directly rather than going through the handler's
                // WaitFor.
                Thread.Sleep(2000);
                ControllerPort Port = ControllerPort.PORT_A;
                double VCONN_CurrentLimit=0.3;
                Thread.Sleep(1000);
                VCONN_CurrentLimit = 0.5;
                Thread.Sleep(1000);
                VCONN_CurrentLimit = 0;
                Console.ReadKey();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }
    }
}
