/*
 * Connects to a tester, starts a capture, and sets the port to emulate a Type-C cable. It then
 * detaches the port, switches it to source mode, configures the group with test data, and attaches
 * the port again. The console waits for Enter before capture stops, so the port stays attached and
 * captured for as long as the user leaves it. Exceptions are written to the framework debug log.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Reflection.Emit;
using IxneRio;
using BeltaRex;
using SelvaDex;
using NorveVo;
using AppFrameWork;
using System.Security.Cryptography.X509Certificates;


namespace C2APIScript
{
    public class ObjectBitManipulationResponseCheck
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.un_Port)
        {
            try
            {

                BrivatraC2Controller api;

                api = new BrivatraC2Controller(true);

                int x = api.Initialize("192.168.255.1", 0, true);

                #region capturestart
                List<MeasurementChannel> listMChannel = new List<MeasurementChannel>();
                listMChannel.Add(MeasurementChannel.eload_Port1_Volts);
                listMChannel.Add(MeasurementChannel.eload_Port1_Current);
                api.StartCapture();

                #endregion
                api.WaitFor(2000);
                // The two waits give five seconds after capture starts before the cable and port
                // are changed.
                api.WaitFor(3000);
                #region attach_detach

                #endregion
                api.UseTesterCable(null, ControllerPort.un_Port, EmulateCableOn.TYPE_C);
                api.Detach(ControllerPort.un_Port);
                api.WaitFor(2000);

                // Source mode is set while the port is detached, after a two-second pause, and a
                // further second passes before configuration.
                api.SetControllerMode(ControllerMode.SOURCE, ControllerPort.un_Port);
                api.WaitFor(1000);

                api.GroupMessageConfigure(FwMsgCfgType.TEST_DATA);
                api.GroupMessageConfigure(FwMsgCfgType.TEST_DATA);
                api.Attach(ControllerPort.un_Port);
                api.WaitFor(2000);

                Console.WriteLine("Enter key for next iteration");
                // ReadLine blocks until Enter is pressed, so StopCapture runs only after the user
                // responds.
                Console.ReadLine();

                api.StopCapture(5000);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, System.Reflection.MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
        }
    }
}
