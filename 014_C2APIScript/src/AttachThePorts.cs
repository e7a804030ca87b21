/*
 * Runs a single source-mode attach cycle against a controller and records it. The controller is
 * reset and the port detached before the cable and mode are set, so the attach starts from a known
 * state. Messages are read while the port is attached, and the port is detached before the logs
 * are written. Capture stops only after the user presses Enter, and any exception is swallowed
 * silently.
 */
using SelvaDex;
using IxneRio;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using USB_PDModule;
using NorveVo;


namespace C2APIScript
{
    /// <summary>
    /// Brings the given port (PORT_A by default) up as a source, attaches, captures traffic, and
    /// saves it as CSV, HTML and a trace.
    /// </summary>
    class AttachThePorts
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT_A)
        {
            try
            {
                BrivatraC2Controller objController = new BrivatraC2Controller(true);
                int ret = objController.Initialize("192.168.5.23", 0, true);

                objController.CreateReportFolder();

                List<MeasurementChannel> listC2Ch = new List<MeasurementChannel>();
                listC2Ch.Add(MeasurementChannel.PD_TRAFFIC);
                listC2Ch.Add(MeasurementChannel.CC1);

                // Capture is started first, ahead of the reset and the attach cycle.
                objController.StartCapture(null, 1000, false, true, true, 1, port);

                objController.WaitFor(2000);

                // The reset is followed by 5 s of waiting in total (2 s, then 3 s) before the
                // detach.
                objController.ResetController();

                objController.WaitFor(2000);

                objController.WaitFor(3000);

                objController.Detach(port);

                objController.WaitFor(2000);

                objController.UseTesterCable(null, port, EmulateCableOn.TestBoard_SICA);

                objController.CreateReportFolder();

                // The mode is set while the port is detached, 1 s before the attach, so the port
                // comes up as a source.
                objController.SetControllerMode(ControllerMode.Source, port);

                objController.WaitFor(1000);

                objController.Attach(port);

                objController.WaitFor(2000);

                objController.ConfigureControlMessageResponse(MsgType.PR_Swap_Msg, ResponderMessageType.FIXED_AUTO, port);

                List<PDMessage> msgs = objController.GetMessages(port, true);
                objController.WaitFor(2000);
                objController.Detach(port);
                //capture logs
                string sReportfolderpath = objController.GetReportFolderPath();
                // The CSV is written from msgs, the list read before the final detach.
                objController.SaveTestPDPacketInCSV(msgs, "attach", false);
                objController.SaveHTMLForPDPackets(sReportfolderpath, "Attach", "1", false);
                Console.WriteLine("Port Attached");
                Console.WriteLine("Enter key");
                Console.ReadLine();

                objController.StopCapture(5000);
                Console.WriteLine("Capture stopped");
                // The trace is saved only after capture has stopped.
                objController.SaveTraceFile("AttachThePorts");
                Console.WriteLine("Trace Saved");
            }
            catch (Exception)
            {

            }
        }
    }
}
