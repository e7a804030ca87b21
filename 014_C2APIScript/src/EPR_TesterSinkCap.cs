/*
 * Runs an automated EPR sink capabilities test. It connects, starts a Vbus and Ibus capture,
 * detaches, switches to sink mode with EPR enabled and set to enter EPR on attach, and loads an
 * EPR sink capability holding one fixed supply before attaching. After fixed waits it pauses for
 * Enter, then detaches, reads the captured messages, writes HTML and CSV reports, stops capture
 * and saves the trace. Failures are printed with no cleanup.
 */
using System;
using System.Collections.Generic;
using IxneRio;
using System.Diagnostics;
using NorveVo;
using System.Windows.Forms;
using SelvaDex;
using AppFrameWork;
using SysLib = System.IO.Ports;

using BeltaRex;

namespace C2APIScript
{
    public class EPR_TesterSinkCap
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.local)
        {

            try
            {
                BrivatraC2Controller controller = new BrivatraC2Controller(true);
                LSADC_Configuration lsadc_config = new LSADC_Configuration();

                int port_value = controller.Initialize("192.168.4.200", 0, true);

                Console.WriteLine(port_value);

                //list of analog signals
                List<MeasurementChannel> lLoc = new List<MeasurementChannel>();
                lLoc.Add(MeasurementChannel.Vbus);
                lLoc.Add(MeasurementChannel.Ibus);

                //Start Capture
                controller.StartCapture(lLoc, 1000, false, true, true, 1, ControllerPort.local);

                controller.WaitFor(5000);

                controller.Detach(ControllerPort.local);

                controller.WaitFor(2000);

                controller.UseTesterCable();

                controller.SetControllerMode(ControllerMode.Sink);

                controller.WaitFor(1000);

                controller.CreateReportFolder();

                //SetEPRMode
                controller.SetEPRMode(true, ControllerPort.local);

                //Verify
                controller.SetEPRActionConfiguration(EPRConfig.enterEPRToPlugIn);

                //SinkCap
                SinkCapability sinkobj = new SinkCapability(true);

                // A single fixed supply entry is added. The sink capability is configured before
                // Attach, so it is in place when the port connects.
                sinkobj.AddFixedSupply(100, 300, 0, false);

                controller.Set_EPR_SinkCap_Configuration(sinkobj);

                //Attach
                controller.Attach(port);

                controller.WaitFor(5000);

                Console.WriteLine("EPR SinkCap Sent");

                controller.WaitFor(5000);
                Console.WriteLine("Enter");
                // Blocks until Enter is pressed, keeping the port attached for as long as the user
                // waits.
                Console.ReadLine();

                controller.Detach(ControllerPort.local);

                // Messages are read once, after the detach.
                List<PDMessage> packets = controller.GetMessages(ControllerPort.local, true);

                //Generating Report     

                controller.SaveHTMLForPDPackets("","");
                controller.SaveTestPDPacketInCSV(packets, "EPR_SourceDUT_Testing EPR_messages");

                controller.WaitFor(5000);

                //stop capture
                controller.StopCapture();
                Console.WriteLine("Capture stopped");

                // The trace is saved after capture has stopped.
                controller.SaveTraceFile("EPR_SourceDUT_Testing");

                Console.WriteLine("Trace Saved");

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

        }


    }
}
