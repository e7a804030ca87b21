/*
 * Attaches the emulator as a sink on port A with the tester cable, waits eight seconds, then sends
 * one AVS request built from a RequestMessage. The operator presses Enter to detach and presses it
 * again to stop capture, after which the trace is saved. Capture covers VBUS, CC1 and the voltage
 * and current channels of both ports. The report folder is made before capture starts. Errors
 * print only their stack trace.
 */
using AppFrameWork;
using IxneRio;
using NorveVo;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;

namespace C2APIScript
{
    public class Tester_SPRAVSRequest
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
                objBrivatraC2Controller.SetControllerMode(ControllerMode.Sink, ControllerPort.PortA);
                objBrivatraC2Controller.Attach(port);
                objBrivatraC2Controller.WaitFor(8000);
                RequestMessage requestMessage = new RequestMessage();
                requestMessage.AddAVSRequestDataObj(60, 360, 5);
                // The request goes out while attached; the next steps block on console input, so
                // detach happens only when the operator presses Enter.
                objBrivatraC2Controller.SendPdoRequestMessage(requestMessage, ControllerPort.PortA); // send AVS request message
                Console.WriteLine("Enter key to send Detach command");
                Console.ReadLine();
                objBrivatraC2Controller.Detach(ControllerPort.PortA);
                Console.WriteLine("Enter key to stop the test execution");
                Console.ReadLine();
                // The trace is saved after capture stops, under the name SPRAVS_Request.
                objBrivatraC2Controller.StopCapture(5000);
                objBrivatraC2Controller.SaveTraceFile("SPRAVS_Request");
            }
            catch (Exception e)
            {


                // Only the stack trace is printed; the exception message and type are not shown.
                Console.WriteLine(e.StackTrace);
            }


        }
    }
}
