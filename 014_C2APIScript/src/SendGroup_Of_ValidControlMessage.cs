using AppFrameWork;
using IxneRio;
using NorveVo;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace C2APIScript
{
    /// <summary>
    /// Queues Reject and GoodCRC as a periodic group, attaches as a sink, then checks each against
    /// the expected response.
    /// </summary>
    public class SendGroup_Of_ValidControlMessage
    {
        public SendGroup_Of_ValidControlMessage()
        {

        }

        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PortA)
        {
            try
            {
                BrivatraC2Controller objBrivatraC2Controller = new BrivatraC2Controller(enableFastCapture: true);
                int result = objBrivatraC2Controller.Initialize("192.168.255.1");
                string traceFileName = "Valid Control Trace";
                List<MeasurementChannel> plotDisplayChannels = new List<MeasurementChannel>();
                plotDisplayChannels.Add(MeasurementChannel.VBUS); //  plot add
                plotDisplayChannels.Add(MeasurementChannel.CC1); //  plot add
                // plotDisplayChannels is built above but not passed to StartCapture.
                objBrivatraC2Controller.StartCapture(sampleRate: 1000, enableSPLMonitor: false, enableUsbPd: true, enablecheckcapsmarker: true, busvoltage: 1, port: ControllerPort.PortA);

                objBrivatraC2Controller.WaitFor(2000);//controller waiting period
                objBrivatraC2Controller.WaitFor(3000);//emulator waiting period
                objBrivatraC2Controller.UseTesterCable();//emulator tester cable configuration
                objBrivatraC2Controller.Detach();//emulator detach
                objBrivatraC2Controller.WaitFor(2000);//wait for few seconds
                objBrivatraC2Controller.SetControllerMode(ControllerMode.Sink);//emulator set as Sink
                objBrivatraC2Controller.WaitFor(1000);//wait for few seconds
                // The WaitFor calls between GroupMessageAdd calls only pause the script; message
                // spacing comes from txTimerInMilliSec.
                objBrivatraC2Controller.GroupMessageAdd(MsgType.Reject, SpecRevision.Rev20, SOP_TYPE.SOP, txTimerInMilliSec: 500, extHeaderPayload: null);
                objBrivatraC2Controller.WaitFor(5000);//wait for few seconds
                objBrivatraC2Controller.GroupMessageAdd(MsgType.GoodCRC, SpecRevision.Rev20, SOP_TYPE.SOP, txTimerInMilliSec: 500, extHeaderPayload: null);
                objBrivatraC2Controller.WaitFor(2000);//wait for few seconds
                // The group is configured as periodic after all messages are added and before
                // attach, which starts sending.
                objBrivatraC2Controller.GroupMessageConfigure(FwMsgCfgType.Periodic_Periodic);
                objBrivatraC2Controller.Attach(port);//emulator attach
                objBrivatraC2Controller.WaitFor(10000);//wait for few seconds

                List<PDMessage> messages = objBrivatraC2Controller.GetMessages(port);
                // Uses MsgType.Good_CRC here, while GoodCRC is used elsewhere.
                objBrivatraC2Controller.ApiHelper.ValidatePDMessageResponse(messages, MsgType.Reject, MsgType.Good_CRC, true, port,
                     0, SOP_TYPE.SOP, 0, "Validate Control Message", SpecRevision.Rev20);
                objBrivatraC2Controller.ApiHelper.ValidatePDMessageResponse(messages, MsgType.GoodCRC, MsgType.SourceCapabilities, true, port,
                     0, SOP_TYPE.SOP, 0, "Validate Control Message", SpecRevision.Rev20);
                objBrivatraC2Controller.SaveTestResultAndPDPacketInCSV(traceFileName, ControllerPort.PortA);
                objBrivatraC2Controller.WaitFor(5000);//wait for few seconds

                // The trace is saved before detach and StopCapture, so later traffic is not in it.
                objBrivatraC2Controller.SaveTraceFile(traceFileName);//saving trace after test completion configuring significant name in user defined format
                objBrivatraC2Controller.Detach();
                Console.WriteLine("Enter key");
                Console.ReadLine();
                objBrivatraC2Controller.StopCapture();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + e, filter: DebLogIdentifier.None);
            }
        }

    }
}
