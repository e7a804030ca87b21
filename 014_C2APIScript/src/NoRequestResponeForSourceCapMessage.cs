/*
 * Connects to a tester, detaches its port and prepares it again as a Type-C source. It queues a
 * Source Capabilities message and a GoodCRC message, and sets the port not to send a response for
 * HardReset before the group is configured with test data. The port is then attached and, after
 * ten seconds, its messages are read and saved to CSV and HTML. After detaching, the console waits
 * for Enter before capture stops; exceptions are written to the framework debug log.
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

namespace C2APIScript
{
    class NoRequestResponeForSourceCapMessage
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
                // The two back-to-back waits give five seconds after capture starts before the
                // port is detached.
                api.WaitFor(3000);
                #region attach_detach
                api.Detach(ControllerPort.un_Port);
                api.WaitFor(2000);

                #endregion

                api.UseTesterCable(null, ControllerPort.un_Port, EmulateCableOn.TYPE_C);
                api.SetControllerMode(ControllerMode.SOURCE, ControllerPort.un_Port);
                api.WaitFor(1000);

                api.CreateReportFolder();

                // Both group messages and the HardReset setting are applied before
                // GroupMessageConfigure, and all of that happens before Attach, so the
                // configuration is in place when the port connects.
                api.GroupMessageAdd(MsgType.SourceCapabilities, SpecRevision.REV3_1, SOP_TYPE.SOP, false, 500);
                api.WaitFor(2000);
                api.GroupMessageAdd(MsgType.GoodCRC, SpecRevision.REV3_1, SOP_TYPE.SOP, false, 500);
                api.SetNotToSendRequestMessageResponse(MsgType.HardReset, true, ControllerPort.un_Port);
                api.GroupMessageConfigure(FwMsgCfgType.TEST_DATA);

                api.Attach(port);
                api.WaitFor(10000);
                // Reading after a ten-second wait leaves time for the exchange that follows attach
                // to be recorded.
                List<PDMessage> messages = api.GetMessages(ControllerPort.un_Port, true);
                api.WaitFor(2000);
                api.SaveTestPDPacketInCSV(messages, "NoRequestResponeForSourceCapMessage");
                api.SaveHTMLForPDPackets("1", "NoRequestResponeForSourceCapMessage", "1");
                api.WaitFor(5000);
                api.Detach(ControllerPort.un_Port);
                
                
                Console.WriteLine("Enter key");
                // ReadLine blocks until Enter is pressed; capture keeps running until then and
                // stops only afterwards.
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
