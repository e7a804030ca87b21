/*
 * Two console test scripts follow one pattern. Each connects, creates a report folder, starts a
 * six-channel capture on port one, then sets the tester cable and UFP mode and attaches. After the
 * test body, each waits for a key, detaches, saves an HTML packet report, waits for another key,
 * stops the capture and saves a trace named after the test. CableEmulationCC1_CC2 runs a second
 * attach cycle with cable emulation moved to CC_3. ELoadConfig checks the captured PD messages for
 * a Source Capabilities message; if one is found, it sends a fixed request and pulses each eload
 * in turn. Any exception prints only its stack trace.
 */
using AppFrameWork;
using IxneRio;
using NorveVo;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using USB_PDModule;

namespace C2APIScript.VDPWR_Scripts
{
    public class CableEmulationCC1_CC2
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.USB_PD_PORT1)
        {
            try
            {
                BrivatraC2Controller objController = new BrivatraC2Controller(true);

                int connect_success = objController.Initialize("192.168.5.4", 0, true);

                string strEventSummary = "CableEmulationCC1_CC2";

                string errorMsg = "";

                var ListToBeEnabled = new List<MeasurementChannel>();
                ListToBeEnabled.Add(MeasurementChannel.VBUS_APPLIED);
                ListToBeEnabled.Add(MeasurementChannel.CC1_CURRENT_WAVE);
                ListToBeEnabled.Add(MeasurementChannel.CC2_CURRENT_WAVE);
                ListToBeEnabled.Add(MeasurementChannel.VCONN_1);
                ListToBeEnabled.Add(MeasurementChannel.VCONN_2);
                ListToBeEnabled.Add(MeasurementChannel.VBUS_1);

                // The folder is created on this controller before capture; GetReportFolderPath
                // later reads it from the same instance to place the HTML report.
                objController.CreateReportFolder();

                objController.StartCapture(ListToBeEnabled, 1000, false, true, true, 1, ControllerPort.USB_PD_PORT1);

                objController.WaitFor(2000);

                // Detaching first means the cable and mode changes below are made with the port
                // disconnected, before the first attach.
                objController.Detach(ControllerPort.USB_PD_PORT1);

                objController.UseTesterCable();

                objController.SetControllerMode(ControllerMode.UFP);

                // This attach uses the port parameter, while the detach steps always use
                // USB_PD_PORT1.
                objController.Attach(port);

                objController.WaitFor(1000);

                objController.Detach(ControllerPort.USB_PD_PORT1);

                //Connect CC3 C2
                objController.UseTesterCable(null, ControllerPort.USB_PD_PORT1, EmulateCableOn.CC_3);

                // The port must be detached before the cable emulation is changed. Reattaching
                // then runs a fresh attach cycle with emulation on CC_3.
                objController.Attach(ControllerPort.USB_PD_PORT1);

                APIHelper.WaitFor(1000);

                objController.Detach(ControllerPort.USB_PD_PORT1);

                Console.WriteLine("Enter key to send Detach command");
                Console.ReadLine();
                // The port was already detached after the one-second wait above. This second
                // Detach is sent only after the user presses Enter.
                objController.Detach(ControllerPort.USB_PD_PORT1);

                string report_folder = objController.GetReportFolderPath();

                // The HTML report is written while the capture is still running. The trace file is
                // saved only after StopCapture.
                objController.SaveHTMLForPDPackets(report_folder, strEventSummary, errorMsg);

                Console.WriteLine("Enter key to stop the test execution");
                Console.ReadLine();

                objController.StopCapture(5000);

                objController.SaveTraceFile("CableEmulationCC1_CC2");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
    public class ELoadConfig
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.USB_PD_PORT1)
        {
            try
            {
                BrivatraC2Controller objController = new BrivatraC2Controller(true);

                int connect_success = objController.Initialize("192.168.5.4", 0, true);

                string strEventSummary = "ELoadConfig";

                string errorMsg = "";

                var ListToBeEnabled = new List<MeasurementChannel>();
                ListToBeEnabled.Add(MeasurementChannel.VBUS_APPLIED);
                ListToBeEnabled.Add(MeasurementChannel.CC1_CURRENT_WAVE);
                ListToBeEnabled.Add(MeasurementChannel.CC2_CURRENT_WAVE);
                ListToBeEnabled.Add(MeasurementChannel.VCONN_1);
                ListToBeEnabled.Add(MeasurementChannel.VCONN_2);
                ListToBeEnabled.Add(MeasurementChannel.VBUS_1);

                objController.CreateReportFolder();

                objController.StartCapture(ListToBeEnabled, 1000, false, true, true, 1, ControllerPort.USB_PD_PORT1);

                objController.WaitFor(2000);

                objController.Detach(ControllerPort.USB_PD_PORT1);

                objController.UseTesterCable();

                objController.SetControllerMode(ControllerMode.UFP);

                objController.Attach(port);

                objController.WaitFor(1000);

                // Messages are read one second after the attach. Find returns the first
                // SourceCapabilities message, or null, which takes the else branch and skips the
                // request and eload steps.
                List<PDMessage> msgList = objController.GetMessages();

                PDMessage srcCap = msgList.Find(X => X.msgType == MsgType.SourceCapabilities);
                if (srcCap != null)
                {
                    // The PDO count is only printed; the request below is built with fixed
                    // arguments whatever the count is.
                    int pdoCount = srcCap.PdoList.Count();
                    Console.WriteLine("SourceCap PDO Count : {0}", pdoCount);

                    var PDoptions = new RequestMessage();
                    // One fixed-variable request object with constant arguments is sent as the
                    // request. The half-second wait after it comes before any load is applied.
                    PDoptions.AddFixedVariableRequestDataObj(300, 300, 1, false, false, false, false, false, false);
                    objController.SendPdoRequestMessage(PDoptions);

                    objController.WaitFor(500);

                    // Each eload is switched on, held for five seconds, then switched off with 0
                    // and given two seconds. ELOAD_1 uses 3 and ELOAD_2 uses 0.2, and they run one
                    // after the other, so only one is on at a time.
                    objController.ConfigureEload(3, EloadChannel.ELOAD_1, SwitchState.ON);
                    objController.WaitFor(5000);
                    objController.ConfigureEload(0, EloadChannel.ELOAD_1, SwitchState.OFF);
                    objController.WaitFor(2000);


                    objController.ConfigureEload(0.2, EloadChannel.ELOAD_2, SwitchState.ON);
                    objController.WaitFor(5000);
                    objController.ConfigureEload(0, EloadChannel.ELOAD_2, SwitchState.OFF);
                    objController.WaitFor(2000);
                }
                else
                {
                    Console.WriteLine("SourceCap not received");
                }

                Console.WriteLine("Enter key to send Detach command");
                Console.ReadLine();
                objController.Detach(ControllerPort.USB_PD_PORT1);

                string report_folder = objController.GetReportFolderPath();

                objController.SaveHTMLForPDPackets(report_folder, strEventSummary, errorMsg);

                Console.WriteLine("Enter key to stop the test execution");
                Console.ReadLine();

                objController.StopCapture(5000);

                objController.SaveTraceFile("ELoadConfig");
            }
            catch (Exception ex)
            {
                // Only the stack trace is printed, not the exception message. Steps after the
                // failing one, such as saving the report or stopping the capture, do not run.
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
