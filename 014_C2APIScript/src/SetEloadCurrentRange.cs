/*
 * Exercises the electronic-load current-range call on one port. It connects, starts a capture,
 * detaches, sets cable type 0 and DUT mode, creates a report folder, installs a sink request,
 * attaches, turns on load channel 1, sets a current and then calls SetEloadCurrentRange. After
 * Enter it detaches, saves the PD packets as CSV and HTML, stops capture and saves a trace, all
 * under the same name.
 */
using AppFrameWork;
using IxneRio;
using NorveVo;
using SelvaDex;
using System;
using System.Collections.Generic;

namespace C2APIScript
{

    public class SetEloadCurrentRange
    {
        public void RunScript(Boolean enStreamer = true, ControllerPort port = ControllerPort.USBPort1)
        {
            try
            {
                BrivatraC2Controller obj = new BrivatraC2Controller(true);
                LSADC_Configuration p = new LSADC_Configuration();
                int retVal = obj.Initialize("192.168.4.195", 0, true);

                SinkCapability sc = new SinkCapability();

                // The Initialize return value is only printed; the script continues whatever it
                // is.
                Console.WriteLine(retVal);

                // Start the capture
                List<MeasurementChannel> chList = new List<MeasurementChannel>();
                chList.Add(MeasurementChannel.CCTop_Current);
                chList.Add(MeasurementChannel.VBUS_Voltage);
                obj.StartCapture(chList);
                // To visualize the state
                obj.WaitFor(5000);

                // Detach controller from CC1 cable
                obj.Detach();
                // Step 1.0a: Set cableType to Tester Cable
                obj.WaitFor(2000);

                obj.SetCableType(0);

                //Setting the controller in DUT mode.
                obj.SetControllerMode(ControllerMode.DUT);
                obj.WaitFor(1000);

                // The folder must exist before GetReportFolderPath is read at the end, where the
                // HTML report is written into it.
                obj.CreateReportFolder();
                obj.WaitFor(2000);

                RequestMessage pdoMessage = new RequestMessage();
                pdoMessage.AddProgramRequestDataObj(60, 295, 2);
                // The sink request is set before the port is attached, so it is in place when the
                // port connects.
                obj.SetSinkRequestMessage(pdoMessage);

                // Allow the controller to send the source capabilities
                obj.WaitFor(5000);
                // Attach C2 to the connector
                obj.Attach(port);

                // Load channel 1 is switched on before its current is set, and the same channel
                // and port are passed to both load-current calls.
                obj.SetEloadState(EloadChannel.CH_1, SwitchState.ON);
                obj.WaitFor(5000);
                obj.SetEloadCurrent(5, 3, SwitchState.ON, EloadChannel.CH_1, port);
                // API Implementation
                obj.SetEloadCurrentRange(0.0, 1000.0, 100, 1000, 0, 1, EloadChannel.CH_1, port);

                obj.WaitFor(1000);
                Console.WriteLine("Attach done");

                Console.WriteLine("Press enter to detach");
                Console.ReadLine();
                Console.WriteLine("SetEloadCurrentRange");
                obj.WaitFor(5000);
                Console.WriteLine("Enter");
                obj.Detach();

                // Messages are collected after detach and saved before capture stops, while the
                // trace file is saved only after StopCapture.
                List<PDMessage> PDMessages = obj.GetMessages();
                string outPutFolder = obj.GetReportFolderPath();

                obj.SaveTestPDPacketInCSV(PDMessages, "SetEloadCurrentRange", false);
                obj.SaveHTMLForPDPackets(outPutFolder, "SetEloadCurrentRange", "",false);
               
                obj.WaitFor(5000);

                // Stop the capture
                obj.StopCapture(5000);
                Console.WriteLine("Capture stopped");

                //Save the C2 trace file for customer validation
                obj.SaveTraceFile("SetEloadCurrentRange");
                Console.WriteLine("Trace Saved");

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

          
        }
    }
}
