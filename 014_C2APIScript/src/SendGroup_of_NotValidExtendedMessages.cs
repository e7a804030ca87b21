/*
 * Checks that a port partner answers a set of extended messages with NOT_SUPPORTED. Unlike the
 * other group scripts, it clears the message group first and then adds ten messages to a single
 * group. Each message follows its own payload call and is added with the fourth argument true. One
 * ONE_SHOT_TRANSMIT at the end configures the whole group. The port is attached afterwards, and
 * after five seconds the capture is read and checked for NOT_SUPPORTED replies. Results and trace
 * are saved under one name, capture stops after Enter, and exceptions are logged without a
 * rethrow.
 */
using System;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using IxneRio;
using System.Collections.Generic;
using BeltaRex;

namespace C2APIScript
{
    class SendGroup_of_NotValidExtendedMessages
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.TEST_PORT)
        {
            try
            {
                BrivatraC2Controller ctrlobj = new BrivatraC2Controller(true);
                int ret = ctrlobj.Initialize("192.168.255.1", 0, true);

                #region : Local Variables

                // One name is reused for the CSV results and the trace file.
                string CSVFileNameWoUSB = "Invalid Extended Messages";

                #endregion

                #region : Start Capture Settings

                List<MeasurementChannel> lstMeasurementChannels = new List<MeasurementChannel>();
                lstMeasurementChannels.Add(MeasurementChannel.VBUS_REAL_TIME);
                lstMeasurementChannels.Add(MeasurementChannel.CC1_USB_PD);

                ctrlobj.StartCapture(null, 1000, false, true, true, 1, ControllerPort.TEST_PORT, false);

                ctrlobj.WaitFor(2000);
            #endregion

                ctrlobj.WaitFor(3000);
                #region Test Setup

                ctrlobj.UseTesterCable(null, ControllerPort.TEST_PORT, EmulateCableOn.SRC);
                ctrlobj.Detach(ControllerPort.TEST_PORT);
                ctrlobj.WaitFor(2000);
                ctrlobj.SetControllerMode(ControllerMode.DFP, ControllerPort.TEST_PORT);
                ctrlobj.WaitFor(1000);

                #endregion
                #region : Send Messages

                // CLEAR runs before any add, so the group built below starts empty instead of
                // inheriting messages queued earlier.
                ctrlobj.GroupMessageConfigure(FwMsgCfgType.CLEAR);
                ctrlobj.SetMessagePayload(new byte[] { 0xff, 0xff, 0x0, 0x0 });                
                // Every add in this script passes true as the fourth argument, where the data and
                // control scripts pass false.
                ctrlobj.GroupMessageAdd(MsgType.SOURCE_INFO, SpecRevision.REV_3_0, SOP_TYPE.SOP, true, 500);                
                                
                // Unlike the other group scripts, no transmit is configured between adds; the
                // waits only space out the setup calls until the single ONE_SHOT_TRANSMIT after
                // the last add.
                ctrlobj.WaitFor(2000);
                ctrlobj.SetMessagePayload(new byte[] { 0xff, 0xff, 0xf0, 0x02 });
                ctrlobj.GroupMessageAdd(MsgType.GET_PORT_PARTNER_INFO, SpecRevision.REV_3_0, SOP_TYPE.SOP, true, 500);

                ctrlobj.WaitFor(2000);
                // Eight of the ten messages share one payload, and only the first and last get
                // their own bytes; each payload is still set immediately before its add.
                ctrlobj.SetMessagePayload(new byte[] { 0xff, 0xff, 0xf0, 0x02 });
                ctrlobj.GroupMessageAdd(MsgType.SINK_PORT_PARTNER_INFO, SpecRevision.REV_3_0, SOP_TYPE.SOP, true, 500);

                ctrlobj.WaitFor(2000);
                ctrlobj.SetMessagePayload(new byte[] { 0xff, 0xff, 0xf0, 0x02 });
                ctrlobj.GroupMessageAdd(MsgType.GET_BATTERY_STATUS, SpecRevision.REV_3_0, SOP_TYPE.SOP, true, 500);

                ctrlobj.WaitFor(2000);
                ctrlobj.SetMessagePayload(new byte[] { 0xff, 0xff, 0xf0, 0x02 });
                ctrlobj.GroupMessageAdd(MsgType.MANUFACTURER_INFO, SpecRevision.REV_3_0, SOP_TYPE.SOP, true, 500);

                ctrlobj.WaitFor(2000);
                ctrlobj.SetMessagePayload(new byte[] { 0xff, 0xff, 0xf0, 0x02 });
                ctrlobj.GroupMessageAdd(MsgType.SINK_SRC_INFO, SpecRevision.REV_3_0, SOP_TYPE.SOP, true, 500);

                ctrlobj.WaitFor(2000);
                ctrlobj.SetMessagePayload(new byte[] { 0xff, 0xff, 0xf0, 0x02 });
                ctrlobj.GroupMessageAdd(MsgType.GET_STATUS_EXT, SpecRevision.REV_3_0, SOP_TYPE.SOP, true, 500);

                ctrlobj.WaitFor(2000);
                ctrlobj.SetMessagePayload(new byte[] { 0xff, 0xff, 0xf0, 0x02 });
                ctrlobj.GroupMessageAdd(MsgType.GET_STATUS_SNK, SpecRevision.REV_3_0, SOP_TYPE.SOP, true, 500);

                ctrlobj.WaitFor(2000);
                ctrlobj.SetMessagePayload(new byte[] { 0xff, 0xff, 0xf0, 0x02 });
                ctrlobj.GroupMessageAdd(MsgType.SECURITY_REQUEST, SpecRevision.REV_3_0, SOP_TYPE.SOP, true, 500);

                ctrlobj.WaitFor(2000);
                ctrlobj.SetMessagePayload(new byte[] { 0xff, 0xff, 0x40, 0xA0 });
                ctrlobj.GroupMessageAdd(MsgType.EXTENDED_CONTROL, SpecRevision.REV_3_0, SOP_TYPE.SOP, true, 500);

                ctrlobj.WaitFor(2000);
                // This single ONE_SHOT_TRANSMIT covers all ten queued messages, unlike the
                // per-message transmits in the data and control scripts.
                ctrlobj.GroupMessageConfigure(FwMsgCfgType.ONE_SHOT_TRANSMIT);
                #endregion

                #region : Attach and validate response 

                // Attach follows the transmit configuration, matching the order in the other group
                // scripts.
                ctrlobj.Attach(port);
                ctrlobj.WaitFor(5000);


                // Messages are read from TEST_PORT while validation uses the port argument; with
                // the default arguments they match.
                List<PDMessage> lstPDMessages = ctrlobj.GetMessages(ControllerPort.TEST_PORT, true);

                // Validate received PDMessage with expected

                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.SOURCE_INFO, MsgType.NOT_SUPPORTED, true, port, 0, SOP_TYPE.SOP,
                                                                0, "Invalid Extended Message", SpecRevision.REV_3_0);
                // Each validation receives the whole captured list and one sent type paired with
                // NOT_SUPPORTED, and every call passes the same description text.
                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.GET_PORT_PARTNER_INFO, MsgType.NOT_SUPPORTED, true, port, 0, SOP_TYPE.SOP,
                                                                0, "Invalid Extended Message", SpecRevision.REV_3_0);
                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.SINK_PORT_PARTNER_INFO, MsgType.NOT_SUPPORTED, true, port, 0, SOP_TYPE.SOP,
                                                                0, "Invalid Extended Message", SpecRevision.REV_3_0);
                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.GET_BATTERY_STATUS, MsgType.NOT_SUPPORTED, true, port, 0, SOP_TYPE.SOP,
                                                                0, "Invalid Extended Message", SpecRevision.REV_3_0);
                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.MANUFACTURER_INFO, MsgType.NOT_SUPPORTED, true, port, 0, SOP_TYPE.SOP,
                                                                0, "Invalid Extended Message", SpecRevision.REV_3_0);
                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.SINK_SRC_INFO, MsgType.NOT_SUPPORTED, true, port, 0, SOP_TYPE.SOP,
                                                                0, "Invalid Extended Message", SpecRevision.REV_3_0);
                #endregion

                #region : Save logs

                // Results and trace are saved under the same name before the port is detached.
                ctrlobj.SaveTestResultAndPDPacketInCSV(CSVFileNameWoUSB, ControllerPort.TEST_PORT);
                ctrlobj.SaveTraceFile(CSVFileNameWoUSB);

                #endregion
                // The port is detached before the Enter prompt, and capture stops only after the
                // key press.
                ctrlobj.Detach(ControllerPort.TEST_PORT);
                Console.WriteLine("Enter key");
                Console.ReadLine();
                ctrlobj.StopCapture(5000);
            }
            catch (Exception ex)
            {
                // The error is logged with the method name and swallowed, so a failed run returns
                // to the caller like a passing one.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ENABLED, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }
    }
}
