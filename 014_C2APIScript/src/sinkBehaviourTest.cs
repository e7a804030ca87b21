/*
 * Exercises sink-side group messages on port A, with the operator stepping through Enter prompts.
 * A fixed Request is queued before attach, followed by two Sink_Capabilities payloads. Group
 * messaging is configured for continuous and control messages, and then the port is attached.
 * After 5 s a second Request with a different third argument is queued, and at the RunTime prompt
 * group messaging is switched to disabled. Further prompts gate Detach and StopCapture, and
 * exceptions are logged to the framework debug logger.
 */
using System;
using System.Collections.Generic;
using BeltaRex;
using NorveVo;
using SelvaDex;
using AppFrameWork;
using IxneRio;

namespace C2APIScript
{
    class sinkBehaviourTest
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT_A)
        {
            try
            {
                string TestDescreption = "Validate sinkcap Messages";

                List<MeasurementChannel> captureChannel = new List<MeasurementChannel>();
                captureChannel.Add(MeasurementChannel.VBUS);
                captureChannel.Add(MeasurementChannel.CC1);

                BrivatraC2Controller C2TestHandler = new BrivatraC2Controller(true);
                int i = C2TestHandler.Initialize("192.168.255.1", 0, true);

                // To Start capturing PD packet in GUI.
                C2TestHandler.StartCapture(null, 1000, false, true, true, 1, ControllerPort.PORT_A);


                C2TestHandler.WaitFor(2000);
                C2TestHandler.WaitFor(3000);

                C2TestHandler.UseTesterCable(null, ControllerPort.PORT_A, EmulateCableOn.Tester);
                C2TestHandler.Detach(ControllerPort.PORT_A);
                C2TestHandler.WaitFor(2000);

                C2TestHandler.SetControllerMode(ControllerMode.MODE_DRP, ControllerPort.PORT_A);
                C2TestHandler.WaitFor(1000);
                // The request is turned into raw bytes and set as the payload, so the group entry
                // added next carries it.
                RequestMessage RqM = new RequestMessage(false);
                RqM.AddFixedVariableRequestDataObj(300,300,1,false,false,false,false,false,false);
                byte[] ReqMessage = RqM.GetRawData_InBytes();
                C2TestHandler.SetMessagePayload(ReqMessage);
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_REQUEST, SpecRevision.eRev_3_0, SOP_TYPE.SOP, false, 500);

                // Pauses before group messaging is configured, leaving the operator to choose the
                // moment.
                Console.WriteLine("Enter AfterPDC");
                Console.ReadLine();

                C2TestHandler.GroupMessageConfigure(FwMsgCfgType.ContinuousMessagAndControlMessage);

                C2TestHandler.WaitFor(2000);
                SinkCapability snkObject = new SinkCapability();
                // The first Sink_Capabilities payload lists two fixed supplies, 100 and 180, each
                // with 300. The second payload, built on its own object, lists only the first of
                // them.
                snkObject.AddFixedSupply(100, 300, 0, false, false, false, false, false);
                snkObject.AddFixedSupply(180, 300, 0, false, false, false, false, false);
                byte[] payload = snkObject.GetRawData_InBytes();
                C2TestHandler.SetMessagePayload(payload);
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_SINK_CAPABILITIES, SpecRevision.eRev_3_0, SOP_TYPE.SOP, false, 500);
                C2TestHandler.WaitFor(2000);

                SinkCapability snkObject1 = new SinkCapability();
                snkObject1.AddFixedSupply(100, 300, 0, false, false, false, false, false);
                byte[] payload1 = snkObject1.GetRawData_InBytes();
                C2TestHandler.SetMessagePayload(payload1);
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_SINK_CAPABILITIES, SpecRevision.eRev_3_0, SOP_TYPE.SOP, false, 500);
                C2TestHandler.WaitFor(2000);


                // Configured a second time, with the same setting, once both Sink_Capabilities
                // entries are in the group and just before Attach.
                C2TestHandler.GroupMessageConfigure(FwMsgCfgType.ContinuousMessagAndControlMessage);

                C2TestHandler.Attach(port);

                C2TestHandler.WaitFor(5000);

                RequestMessage RqM1 = new RequestMessage(false);
                // Same as the first request except that its third argument is 3 instead of 1; it
                // is added after attach, while group messaging is still configured on.
                RqM1.AddFixedVariableRequestDataObj(300, 300, 3, false, false, false, false, false, false);
                byte[] ReqMessage1 = RqM1.GetRawData_InBytes();
                C2TestHandler.SetMessagePayload(ReqMessage1);
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_REQUEST, SpecRevision.eRev_3_0, SOP_TYPE.SOP, false, 500);


                Console.WriteLine("Enter RunTime");
                Console.ReadLine();
                // Sets the group mode to disabled for both continuous and control messages, once
                // the operator has passed the RunTime prompt.
                C2TestHandler.GroupMessageConfigure(FwMsgCfgType.ContinuousMessageDisabledAndControlMessageDisabled);

                // The 2 s and 0.1 s waits run back to back, 2.1 s in total.
                C2TestHandler.WaitFor(2000);
                C2TestHandler.WaitFor(100);

                Console.WriteLine("Enter key");
                Console.ReadLine();
                Console.WriteLine("Enter Detach");
                Console.ReadLine();
                C2TestHandler.Detach(ControllerPort.PORT_A);

                // To Stop capturing PD packet in GUI.
                C2TestHandler.StopCapture();
            }
            catch (Exception e)
            {
                // Logs the method name plus the exception text as an error without rethrowing;
                // capture is not stopped on this path.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.USER);
            }
        }
    }
}
