/*
 * Connects to a tester, sets the port to sink mode with a Type-C cable, and attaches it. It then
 * queues a single request message, built from one fixed request data object, through the
 * group-message calls. After a fifteen-second wait, the exchanged PD messages are read back and
 * saved as CSV and as an HTML report in the report folder created at the start. The console then
 * waits for Enter before capture stops, and exceptions are written to the framework debug log.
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
    class Multiple_PDO_request
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.un_Port)
        {
            try
            {

                BrivatraC2Controller api;

                api = new BrivatraC2Controller(true);

                int x = api.Initialize("192.168.4.15", 0, true);
                string test_Name = "Validate Request Messages";

                List<MeasurementChannel> listMChannel = new List<MeasurementChannel>();
                listMChannel.Add(MeasurementChannel.eload_Port1_Volts);
                listMChannel.Add(MeasurementChannel.eload_Port1_Current);
                // The report folder is created before capture starts; its path is read further
                // down for the HTML report.
                api.CreateReportFolder();
                api.StartCapture();

                api.WaitFor(2000);

                //use Type C cable
                api.WaitFor(3000);
                api.UseTesterCable(null, ControllerPort.un_Port, EmulateCableOn.TYPE_C);
                api.Detach(ControllerPort.un_Port);
                api.WaitFor(2000);

                api.SetControllerMode(ControllerMode.SINK, ControllerPort.un_Port);
                api.WaitFor(1000);
                // Attach uses the port argument, while the mode and cable were set on un_Port.
                // With the default argument, both refer to the same port.
                api.Attach(port);
                api.WaitFor(5000);


                RequestMessage requestMsg = new RequestMessage(false);
                requestMsg.AddFixedVariableRequestDataObj(300, 300);

                // The request's raw bytes are set as the message payload before the group message
                // is added and configured, so the payload is in place when configuration runs.
                byte[] payload = requestMsg.GetRawData_InBytes();
                api.SetMessagePayload(payload);

                api.GroupMessageAdd(MsgType.REQUEST, SpecRevision.REV3_1, SOP_TYPE.SOP, false, 500);
                api.GroupMessageConfigure(FwMsgCfgType.FW_DEF);

                // The fifteen-second wait leaves time for messages to be exchanged before
                // GetPDMessages reads them.
                api.WaitFor(15000);


                List<PDMessage> messages = api.GetPDMessages(ControllerPort.un_Port);

                api.SaveTestPDPacketInCSV(messages, test_Name);

                string reportFolderPath = api.GetReportFolderPath();

                api.SaveHTMLForPDPackets(reportFolderPath, "ab", "cd");

                api.Detach(ControllerPort.un_Port);

                Console.WriteLine("Enter key");
                Console.ReadLine();

                api.StopCapture(5000);
            }
            catch (Exception ex)
            {
                // The method name is joined to the exception text with no separator, so each log
                // entry starts with RunScript followed directly by the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, System.Reflection.MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
        }
    }
}
