/*
 * Runs two capture passes on one controller, one after the other. The ConfigureChannel(0) pass
 * runs first and the ConfigureChannel(1) pass second. Each pass initializes, creates a report
 * folder, starts a capture, then detaches and sets the tester cable and UFP mode. It then
 * attaches, waits ten seconds, reports the PD message count, detaches, saves the HTML report,
 * stops the capture and saves a trace. Each pass catches its own exceptions and sends them to the
 * debug logger, so a failure in the first pass does not stop the second.
 */
using AppFrameWork;
using IxneRio;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Reflection;
using TestCaseHelper;
using USB_PDModule;

namespace C2APIScript.VbsuSenseConfig
{
    public class VbusSenseConfigAndValidate
    {
        /// <summary>
        /// One controller instance serves both passes, and each pass calls Initialize on it again
        /// with port number 0.
        /// </summary>
        public void VbusSenseConfig()
        {
            BrivatraC2Controller objController = new BrivatraC2Controller(true);
            string ipAddress = "192.168.100.74";
            // The pass using channel set 0, which includes VBUS_APPLIED, runs first.
            CheckVbusVoltageWithoutVBUSSense(objController, ipAddress);
            CheckVbusSenseVoltage(objController, ipAddress);
        }

        public void CheckVbusSenseVoltage(BrivatraC2Controller objController, string IpAddress)
        {
            try
            {
                Console.WriteLine(MethodBase.GetCurrentMethod().Name + "->Started");

                int port_num = 0;
                int connect_success = objController.Initialize(IpAddress, port_num);
                // Only a return value of 0 counts as connected. Any other value just prints a
                // message, and the pass goes on with the remaining steps.
                if (connect_success == 0)
                    Console.WriteLine("Controller connected");
                else
                    Console.WriteLine("Controller not connected");

                objController.CreateReportFolder();

                // Channel set 1 leaves out VBUS_APPLIED; the other pass captures VBUS_APPLIED as
                // well.
                List<MeasurementChannel> ListToBeEnabled = ConfigureChannel(1);

                objController.StartCapture(ListToBeEnabled, 1000, false, true, true, 1, ControllerPort.USB_PD_PORT1, false);

                objController.WaitFor(5000);

                objController.Detach(ControllerPort.USB_PD_PORT1);

                objController.WaitFor(2000);

                objController.UseTesterCable();

                objController.SetControllerMode(ControllerMode.UFP);

                objController.WaitFor(1000);

                objController.Attach(ControllerPort.USB_PD_PORT1);

                // The ten-second wait after the attach comes before the message read, so the count
                // covers that whole period.
                objController.WaitFor(10000);

                List<PDMessage> gr = objController.GetMessages(ControllerPort.USB_PD_PORT1);

                // The null check protects the Count access. Nothing is printed when no messages
                // were captured.
                if (gr != null && gr.Count > 0)
                {
                    Console.WriteLine("PD Message: " + gr.Count.ToString());
                }

                // HsadcData is read from the framework host's RTDataManager while the capture is
                // still running, before the detach.
                RTDataChunk at = FWAppObj.FWHost.RTDataManager.HsadcData;

                objController.Detach(ControllerPort.USB_PD_PORT1);

                objController.WaitFor(1000);

                string report_folder = objController.GetReportFolderPath();

                // This pass uses the fixed name "VbusSense" for the report and trace. The other
                // pass uses its own method name.
                objController.SaveHTMLForPDPackets(report_folder, "VbusSense", "VbusSensePinCheck");

                objController.WaitFor(1000);

                objController.StopCapture(5000);

                objController.SaveTraceFile("VbusSense");

                Console.WriteLine(MethodBase.GetCurrentMethod().Name + "->stopped.");
            }
            catch (Exception ex)
            {
                // The method name is prefixed to ex.ToString() and logged under I2CDebugMode. The
                // method then returns normally, so VbusSenseConfig still runs the next pass.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.I2CDebugMode, MethodBase.GetCurrentMethod().Name + ex.ToString(), DebLogIdentifier.Application);
            }
        }

        public void CheckVbusVoltageWithoutVBUSSense(BrivatraC2Controller objController, string IpAddress)
        {
            try
            {
                Console.WriteLine(MethodBase.GetCurrentMethod().Name + "->Started");

                int port_num = 0;
                int connect_success = objController.Initialize(IpAddress, port_num);
                if (connect_success == 0)
                    Console.WriteLine("Controller connected");
                else
                    Console.WriteLine("Controller not connected");

                objController.CreateReportFolder();

                List<MeasurementChannel> ListToBeEnabled = ConfigureChannel(0);


                objController.StartCapture(ListToBeEnabled, 1000, false, true, true, 1, ControllerPort.USB_PD_PORT1, false);

                objController.WaitFor(5000);

                objController.Detach(ControllerPort.USB_PD_PORT1);

                objController.WaitFor(2000);

                objController.UseTesterCable();

                objController.SetControllerMode(ControllerMode.UFP);

                objController.WaitFor(1000);

                objController.Attach(ControllerPort.USB_PD_PORT1);

                objController.WaitFor(10000);

                List<PDMessage> gr = objController.GetMessages(ControllerPort.USB_PD_PORT1);

                if (gr != null && gr.Count > 0)
                {
                    Console.WriteLine("PD Message: " + gr.Count.ToString());
                }

                RTDataChunk at = FWAppObj.FWHost.RTDataManager.HsadcData;

                objController.Detach(ControllerPort.USB_PD_PORT1);

                objController.WaitFor(1000);

                string report_folder = objController.GetReportFolderPath();

                // GetCurrentMethod().Name gives "CheckVbusVoltageWithoutVBUSSense", which is used
                // here as the event summary, the error text and, below, the trace name.
                objController.SaveHTMLForPDPackets(report_folder, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().Name);

                objController.WaitFor(1000);

                objController.StopCapture(5000);

                objController.SaveTraceFile(MethodBase.GetCurrentMethod().Name);

                Console.WriteLine(MethodBase.GetCurrentMethod().Name + "->Stopped.");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.I2CDebugMode, MethodBase.GetCurrentMethod().Name + ex.ToString(), DebLogIdentifier.Application);
            }
        }

        /// <summary>
        /// Returns a new list on each call. An argument of 1 gives five channels: CC1 current,
        /// VCONN_1, CC2 current, VBUS_1 and VCONN_2. Any other value, such as 0 or 2, gives six
        /// channels, the same five with VBUS_APPLIED first.
        /// </summary>
        private List<MeasurementChannel> ConfigureChannel(int i)
        {
            List<MeasurementChannel> ListToBeEnabled = new List<MeasurementChannel>();

            if (i == 1)
            {
                ListToBeEnabled.Add(MeasurementChannel.CC1_CURRENT_WAVE);
                ListToBeEnabled.Add(MeasurementChannel.VCONN_1);
                ListToBeEnabled.Add(MeasurementChannel.CC2_CURRENT_WAVE);

                ListToBeEnabled.Add(MeasurementChannel.VBUS_1);
                ListToBeEnabled.Add(MeasurementChannel.VCONN_2);
            }

            else
            {
                ListToBeEnabled.Add(MeasurementChannel.VBUS_APPLIED);
                ListToBeEnabled.Add(MeasurementChannel.CC1_CURRENT_WAVE);
                ListToBeEnabled.Add(MeasurementChannel.VCONN_1);
                ListToBeEnabled.Add(MeasurementChannel.CC2_CURRENT_WAVE);

                ListToBeEnabled.Add(MeasurementChannel.VBUS_1);
                ListToBeEnabled.Add(MeasurementChannel.VCONN_2);
            }

            return ListToBeEnabled;
        }
    }
}
