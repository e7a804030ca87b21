/*
 * Queues thirteen USB PD revision 3.0 SOP data messages as a tester group while the port is
 * detached, then attaches and checks the captured traffic for five expected message pairs. All
 * state lives in one controller object. Capture starts, the tester cable is selected, and the port
 * is detached and set to dual-role mode. Each message is then queued as a payload followed by a
 * group add. After a fixed wait the captured messages are read back, validated and saved to CSV
 * and a trace file, and capture stops once the operator presses Enter.
 */
namespace C2APIScript
{
    using System;
    using System.Collections.Generic;
    using BeltaRex;
    using NorveVo;
    using SelvaDex;
    using AppFrameWork;
    using IxneRio;
    class SendGroup_of_ValidExtendedMessages
    {
        /// <summary>
        /// port reaches only Attach and the validation calls; every other call names PORT_A, so
        /// both refer to the same port only while the default is kept.
        /// </summary>
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT_A)
        {
            try
            {
                string TestDescreption = "valid EXtended Messages";

                List<MeasurementChannel> captureChannel = new List<MeasurementChannel>();
                captureChannel.Add(MeasurementChannel.VBUS);
                captureChannel.Add(MeasurementChannel.CC1);

                // Every later step goes through this one handler, which carries capture, port and
                // group-message state for the whole script.
                BrivatraC2Controller C2TestHandler = new BrivatraC2Controller(true);
                int i = C2TestHandler.Initialize("192.168.255.1", 0, true);

                // To Start capturing PD packet in GUI.
                C2TestHandler.StartCapture(null, 1000, false, true, true, 1, ControllerPort.PORT_A);


                // The two waits run back to back, giving 5 s after capture starts before the cable
                // or port is touched.
                C2TestHandler.WaitFor(2000);
                C2TestHandler.WaitFor(3000);

                // Detaching first means the mode change and the whole message group are set up
                // while nothing is attached.
                C2TestHandler.UseTesterCable(null, ControllerPort.PORT_A, EmulateCableOn.Tester);
                C2TestHandler.Detach(ControllerPort.PORT_A);
                C2TestHandler.WaitFor(2000);

                C2TestHandler.SetControllerMode(ControllerMode.MODE_DRP, ControllerPort.PORT_A);
                C2TestHandler.WaitFor(1000);

                // Group mode is set before any message is added, and set again with the same value
                // after the last add.
                C2TestHandler.GroupMessageConfigure(FwMsgCfgType.ContinuousMessagAndControlMessage);

                // Each block below follows one pattern: a 4-byte payload, one group add with SOP,
                // revision 3.0, flag true and 500, then a 2 s wait. Only this first message and
                // the last one use payload bytes that differ from the rest.
                C2TestHandler.SetMessagePayload(new byte[] { 0xFF, 0xFF, 0x00, 0x00 });
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_SECURITY_REQUEST, SpecRevision.eRev_3_0, SOP_TYPE.SOP, true, 500);
                C2TestHandler.WaitFor(2000);

                C2TestHandler.SetMessagePayload(new byte[] { 0xFF, 0xFF, 0xF0, 0x02 });
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_GET_STATUS, SpecRevision.eRev_3_0, SOP_TYPE.SOP, true, 500);
                C2TestHandler.WaitFor(2000);

                C2TestHandler.SetMessagePayload(new byte[] { 0xFF, 0xFF, 0xF0, 0x02 });
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_FIRMWARE_UPDATE_RESPONSE, SpecRevision.eRev_3_0, SOP_TYPE.SOP, true, 500);
                C2TestHandler.WaitFor(2000);

                C2TestHandler.SetMessagePayload(new byte[] { 0xFF, 0xFF, 0xF0, 0x02 });
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_PPS_STATUS, SpecRevision.eRev_3_0, SOP_TYPE.SOP, true, 500);
                C2TestHandler.WaitFor(2000);

                C2TestHandler.SetMessagePayload(new byte[] { 0xFF, 0xFF, 0xF0, 0x02 });
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_COUNTRY_INFO, SpecRevision.eRev_3_0, SOP_TYPE.SOP, true, 500);
                C2TestHandler.WaitFor(2000);


                C2TestHandler.SetMessagePayload(new byte[] { 0xFF, 0xFF, 0xF0, 0x02 });
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_BATTERY_CAPABILITY, SpecRevision.eRev_3_0, SOP_TYPE.SOP, true, 500);
                C2TestHandler.WaitFor(2000);


                C2TestHandler.SetMessagePayload(new byte[] { 0xFF, 0xFF, 0xF0, 0x02 });
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_BATTERY_STATUS, SpecRevision.eRev_3_0, SOP_TYPE.SOP, true, 500);
                C2TestHandler.WaitFor(2000);


                C2TestHandler.SetMessagePayload(new byte[] { 0xFF, 0xFF, 0xF0, 0x02 });
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_ALERT, SpecRevision.eRev_3_0, SOP_TYPE.SOP, true, 500);
                C2TestHandler.WaitFor(2000);

                C2TestHandler.SetMessagePayload(new byte[] { 0xFF, 0xFF, 0xF0, 0x02 });
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_GET_COUNTRY_CODES, SpecRevision.eRev_3_0, SOP_TYPE.SOP, true, 500);
                C2TestHandler.WaitFor(2000);


                C2TestHandler.SetMessagePayload(new byte[] { 0xFF, 0xFF, 0xF0, 0x02 });
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_ENTER_USB, SpecRevision.eRev_3_0, SOP_TYPE.SOP, true, 500);
                C2TestHandler.WaitFor(2000);

                C2TestHandler.SetMessagePayload(new byte[] { 0xFF, 0xFF, 0xF0, 0x02 });
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_EPR_REQUEST, SpecRevision.eRev_3_0, SOP_TYPE.SOP, true, 500);
                C2TestHandler.WaitFor(2000);

                C2TestHandler.SetMessagePayload(new byte[] { 0xFF, 0xFF, 0xF0, 0x02 });
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_EPR_MODE, SpecRevision.eRev_3_0, SOP_TYPE.SOP, true, 500);
                C2TestHandler.WaitFor(2000);


                C2TestHandler.SetMessagePayload(new byte[] { 0xFF, 0xFF, 0x40, 0xA0 });
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_EXTD_CTR_MESSAGE, SpecRevision.eRev_3_0, SOP_TYPE.SOP, true, 500);
                C2TestHandler.GroupMessageConfigure(FwMsgCfgType.ContinuousMessagAndControlMessage);
                C2TestHandler.WaitFor(2000);

                // Attach happens only after all thirteen adds, and the 5 s wait runs before the
                // captured list is read.
                C2TestHandler.Attach(port);
                C2TestHandler.WaitFor(5000);

                // This one list feeds all five ValidatePDMessageResponse calls below. Each call
                // names a sent type and the type expected in reply, on SOP with revision 3.0; the
                // other eight queued types are not checked.
                List<PDMessage> lstPdMessages = C2TestHandler.GetMessages(ControllerPort.PORT_A, true);//Get the message during complete capture

                //Validate Security_Request response
                C2TestHandler.ApiHelper.ValidatePDMessageResponse(lstPdMessages, MsgType.PD_DATA_SECURITY_REQUEST, MsgType.PD_DATA_SECURITY_RESPONSE, true, port, 0, SOP_TYPE.SOP, 0, "Validate Extended Messages", SpecRevision.eRev_3_0);

                //Validate Get_Status response
                C2TestHandler.ApiHelper.ValidatePDMessageResponse(lstPdMessages, MsgType.PD_DATA_GET_STATUS, MsgType.PD_DATA_STATUS, true, port, 0, SOP_TYPE.SOP, 0, "Validate Extended Messages", SpecRevision.eRev_3_0);

                //Validate Status message
                C2TestHandler.ApiHelper.ValidatePDMessageResponse(lstPdMessages, MsgType.PD_DATA_STATUS, MsgType.PD_CTRL_GET_STATUS, true, port, 0, SOP_TYPE.SOP, 0, "Validate Extended Messages", SpecRevision.eRev_3_0);

                //Validate Firmware_Update_Response message
                C2TestHandler.ApiHelper.ValidatePDMessageResponse(lstPdMessages, MsgType.PD_DATA_FIRMWARE_UPDATE_RESPONSE, MsgType.PD_DATA_FIRMWARE_UPDATE_REQUEST, true, port, 0, SOP_TYPE.SOP, 0, "Validate Extended Messages", SpecRevision.eRev_3_0);

                //Validate PPS_Status message
                C2TestHandler.ApiHelper.ValidatePDMessageResponse(lstPdMessages, MsgType.PD_DATA_PPS_STATUS, MsgType.PD_CTRL_GET_PPS_STATUS, true, port, 0, SOP_TYPE.SOP, 0, "Validate Extended Messages", SpecRevision.eRev_3_0);

                C2TestHandler.SaveTestResultAndPDPacketInCSV(TestDescreption, ControllerPort.PORT_A);
                C2TestHandler.SaveTraceFile(TestDescreption);
                C2TestHandler.Detach(ControllerPort.PORT_A);

                // To Stop capturing PD packet in GUI.
                Console.WriteLine("Enter key" );
                // Blocks until Enter, keeping capture open; if an earlier step throws, control
                // jumps to the catch and StopCapture never runs.
                Console.ReadLine();
                C2TestHandler.StopCapture();
            }
            catch (Exception e)
            {
                // Logs the method name followed by the exception text as an error; nothing is
                // rethrown, so the caller sees a normal return.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.USER);
            }
        }

    }
}
