/*
 * Attaches both controller ports, with port 1 set as a sink, and reads each port's captured
 * messages a couple of seconds apart. Each list is written to its own CSV file named for
 * controller 1 and the port. The script then prints the report folder and waits for console input
 * before detaching port 1 and stopping capture.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using TestCaseHelper;
using USB_PDModule;


namespace C2APIScript.Scripts
{
    class TG8_TS1_TwoPortStressTest : TestScript
    {
        public override string TestName { get; set; }
        public override string TestID { get; set; }

        public override string ReportPath { get; set; }

        public override ApiHelper ObjApiHelper { get; set; }

        public override IxneRio.BrivatraC2Controller ObjController { get; set; }

        public TG8_TS1_TwoPortStressTest()
        {

        }

        public TG8_TS1_TwoPortStressTest(IxneRio.BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            ObjController = objController;
            ObjApiHelper = objApiHelper;
            ReportPath = reportPath;

            TestName = "TG8_TS1_TwoPortStressTest";
            TestID = "TG8_TS1";
        }

        public override void RunTest()
        {
            Console.WriteLine("TG7_TS3_Payload_Bit_Manipulation_Response_Check_Started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, "Test Name: " + GetType().Name);

            PDTestResult PDTest = new PDTestResult("TG7_TS3_Payload_Bit_Manipulation_Response_Check", "");
            string fileName = "Ctrl1_Port1_Capture";
            string fileName2 = "Ctrl1_Port2_Capture";
            List<MeasurementChannel> measure = null;

            measure = ObjController.ClearPlotDisplayList();

            measure = ObjController.AddPlotDisplayList(MeasurementChannel.VBus);
            measure = ObjController.AddPlotDisplayList(MeasurementChannel.CC1);

            ObjController.ResetController();

            ObjController.StartCapture(null, 1000, false, true, true, 1, ControllerPort.Port1, false);

            ObjController.Detach(ControllerPort.Port1);

            ObjController.SetControllerMode(ControllerMode.Sink, ControllerPort.Port1);

            ObjController.WaitFor(1000);

            ObjController.SetCableType((int)ObjApiHelper.Cable_Type, ControllerPort.Port1);

            ObjController.Attach(ControllerPort.Port1);

            // Port 2 is attached without the sink mode and cable type setup done for port 1 above.
            ObjController.Attach(ControllerPort.Port2);

            // Port1 messages are read after a wait, so the negotiation has time to complete.
            ObjController.WaitFor(2000);

            List<PDMessage> MessagesPort1 = ObjController.GetMessages(ControllerPort.Port1);

            ObjController.WaitFor(2000);

            // Port 2 is read 2 s after port 1, so the two lists are snapshots taken at different
            // moments.
            List<PDMessage> MessagesPort2 = ObjController.GetMessages(ControllerPort.Port2);

            ObjController.WaitFor(2000);

            // The two file names keep the port 1 and port 2 captures in separate CSV files.
            ObjController.SaveTestPDPacketInCSV(MessagesPort1, fileName);
            ObjController.SaveTestPDPacketInCSV(MessagesPort2, fileName2);

            ObjController.WaitFor(2000);

            var path = ObjController.GetReportFolderPath();

            Console.WriteLine("Test capture files are saved at " + path);

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, "End of Test case");
            // Blocks until a line is entered on the console. Until then port 1 stays attached and
            // capture keeps running.
            Console.ReadLine();

            // Only port 1 is detached before capture stops.
            ObjController.Detach(ControllerPort.Port1);


            ObjController.StopCapture(5000);
        }
    }
}
