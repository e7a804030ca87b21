/*
 * Runs the emulator as a source on port A with a custom source capability list: four fixed
 * supplies, one SPR AVS entry and two PPS APDOs. The list is applied with SetSourceCapability and
 * also sent with SendSourceCapsMessage, both while detached, and Attach then starts the session.
 * The operator presses Enter to detach and presses it again to stop capture, after which the trace
 * is saved. Any exception prints only its stack trace.
 */
using AppFrameWork;
using IxneRio;
using NorveVo;
using SelvaDex;
using System;
using System.Collections.Generic;

namespace C2APIScript
{
    class Tester_SPRAVSSource_Cap
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PortA)
        {
            try
            {
                BrivatraC2Controller objBrivatraC2Controller = new BrivatraC2Controller(enableFastCapture: true);
                int result = objBrivatraC2Controller.Initialize("192.168.255.1");
                List<MeasurementChannel> plotDisplayChannels = new List<MeasurementChannel>();
                plotDisplayChannels.Add(MeasurementChannel.VBUS);
                plotDisplayChannels.Add(MeasurementChannel.CC1);
                plotDisplayChannels.Add(MeasurementChannel.VA);
                plotDisplayChannels.Add(MeasurementChannel.VB);
                plotDisplayChannels.Add(MeasurementChannel.IA);
                plotDisplayChannels.Add(MeasurementChannel.IB);
                objBrivatraC2Controller.CreateReportFolder();
                objBrivatraC2Controller.StartCapture(
                         plotDisplayChannels,
                         sampleRate: 1000,
                         enableSPLMonitor: false,
                         enableUsbPd: true,
                         enablecheckcapsmarker: true,
                         busvoltage: 1,
                         port: ControllerPort.PortA,
                         enableBistRxMonitor: false); //Controller  Commands( VI., dircet C2APIs)
                objBrivatraC2Controller.WaitFor(2000);
                //EMULATION Commands
                objBrivatraC2Controller.Detach(ControllerPort.PortA);
                objBrivatraC2Controller.UseTesterCable();
                objBrivatraC2Controller.SetControllerMode(ControllerMode.Source, ControllerPort.PortA);
                //source cap Message update
                SourceCapability customSourceCap = new SourceCapability();
                customSourceCap.AddFixedSupply(100, 300); // pdo1 Fixed 5V
                customSourceCap.AddFixedSupply(180, 300); // pdo2 Fixed 9v
                customSourceCap.AddFixedSupply(300, 300); // pdo3 Fixed 15v
                customSourceCap.AddFixedSupply(400, 325); // pdo4 Fixed 20v
                customSourceCap.AddSPRAVSAPdo(300, 325, 1);// pdo5 SPR (AVS)
                //Testing PPS APDO IN AVS MODE
                customSourceCap.AddPpsApdo(59, 33, 60); // APDO ADD PPS CONFIGURATION
                customSourceCap.AddPpsApdo(110, 33, 55); // APDO ADD PPS CONFIGURATION

                // Both this call and SendSourceCapsMessage come before Attach, so the capability
                // is configured while the port is detached.
                objBrivatraC2Controller.SetSourceCapability(customSourceCap, port); // c2 command
                                                                               // Message simulation( Original Message)
                objBrivatraC2Controller.SendSourceCapsMessage(customSourceCap, ControllerPort.PortA);
                objBrivatraC2Controller.Attach(port);
                // Ten seconds pass after attach before the script waits for the operator.
                objBrivatraC2Controller.WaitFor(10000);
                Console.WriteLine("Enter key to send Detach command");
                Console.ReadLine();
                objBrivatraC2Controller.Detach(ControllerPort.PortA);
                Console.WriteLine("Enter key to stop the test execution");
                Console.ReadLine();
                objBrivatraC2Controller.StopCapture(5000);
                // The trace is saved after StopCapture, under the name SPRAVS_SourceCap.
                objBrivatraC2Controller.SaveTraceFile("SPRAVS_SourceCap");
            }
            catch (Exception e)
            {

                Console.WriteLine(e.StackTrace);
            }

        }
    }
}
