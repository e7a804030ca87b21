/*
 * Sends five data messages, REQUEST, GET_BATT_CAP, BATTERY_STATUS, GET_MANUFACTURE_INFO and
 * GET_COUNTRY_CODES, each with its own four-byte payload and as a separate one-shot group. It then
 * attaches the port and validates the replies found in the capture. The expected replies are
 * ACCEPT for REQUEST, REQUEST for BATTERY_STATUS, NOT_SUPPORTED for GET_BATT_CAP and COUNTRY_CODES
 * for GET_COUNTRY_CODES. Setup matches the other group scripts: capture on the test port, emulated
 * source cable, detach, then DFP mode. Results and trace are saved under one name, and exceptions
 * are logged and swallowed.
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
    class SendGroup_Of_ValidDataMessages
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.TEST_PORT)
        {
            try
            {
                BrivatraC2Controller ctrlobj = new BrivatraC2Controller(true);
                int ret = ctrlobj.Initialize("192.168.255.1", 0, true);

                #region : Local Variables

                // One name is reused for the CSV results and the trace file.
                string CSVFileNameWoUSB = "Validate Data Messages";

                #endregion

                #region : Start Capture Settings

                List<MeasurementChannel> lstMeasurementChannels = new List<MeasurementChannel>();
                lstMeasurementChannels.Add(MeasurementChannel.VBUS_REAL_TIME);
                lstMeasurementChannels.Add(MeasurementChannel.CC1_USB_PD);
                ctrlobj.StartCapture(null, 1000,false, true, true, 1, ControllerPort.TEST_PORT, false);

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

               
                ctrlobj.SetMessagePayload(new byte[] { 0x0A, 0x01, 0x91, 0x2C });
                List<uint> checksum = new List<uint>();
                ctrlobj.SetMessagePayload(new byte[] { 0x0A, 0x01, 0x91, 0x2C });
                // The REQUEST is queued with the payload set just before it, and every later
                // message follows the same order: set payload, add, transmit, wait.
                ctrlobj.GroupMessageAdd(MsgType.REQUEST, SpecRevision.REV_3_0, SOP_TYPE.SOP, false, 500);

                // ONE_SHOT_TRANSMIT is configured after every add, so each message goes out in its
                // own group rather than in one batch.
                ctrlobj.GroupMessageConfigure(FwMsgCfgType.ONE_SHOT_TRANSMIT);

                ctrlobj.WaitFor(2000);

                ctrlobj.SetMessagePayload(new byte[] { 0x08, 0x00, 0x00, 0x00 });

                ctrlobj.GroupMessageAdd(MsgType.GET_BATT_CAP, SpecRevision.REV_3_0, SOP_TYPE.SOP, false, 500);
                
                ctrlobj.GroupMessageConfigure(FwMsgCfgType.ONE_SHOT_TRANSMIT);

                ctrlobj.WaitFor(2000);

                // BATTERY_STATUS is queued with the same payload bytes as the REQUEST.
                ctrlobj.SetMessagePayload(new byte[] { 0x0A, 0x01, 0x91, 0x2C });

                ctrlobj.GroupMessageAdd(MsgType.BATTERY_STATUS, SpecRevision.REV_3_0, SOP_TYPE.SOP, false, 500);
                
                ctrlobj.GroupMessageConfigure(FwMsgCfgType.ONE_SHOT_TRANSMIT);

                ctrlobj.WaitFor(2000);

                ctrlobj.SetMessagePayload(new byte[] { 0x03, 0x05, 0x00, 0x00 });

                ctrlobj.GroupMessageAdd(MsgType.GET_MANUFACTURE_INFO, SpecRevision.REV_3_0, SOP_TYPE.SOP, false, 500);

                ctrlobj.GroupMessageConfigure(FwMsgCfgType.ONE_SHOT_TRANSMIT);

                ctrlobj.WaitFor(2000);

                ctrlobj.SetMessagePayload(new byte[] { 0x80, 0x00, 0x00, 0x00 });

                ctrlobj.GroupMessageAdd(MsgType.GET_COUNTRY_CODES, SpecRevision.REV_3_0, SOP_TYPE.SOP, false, 500);
               
                ctrlobj.GroupMessageConfigure(FwMsgCfgType.ONE_SHOT_TRANSMIT);

                ctrlobj.WaitFor(2000);
                

                #endregion

                #region : Attach and validate response

                // Attach comes only after all five transmissions are configured, and the 5000 ms
                // wait lets the exchange finish before the capture is read.
                ctrlobj.Attach(port);
                ctrlobj.WaitFor(5000);

                List<PDMessage> lstPDMessages = ctrlobj.GetMessages(ControllerPort.TEST_PORT, true);

                // Validate received PDMessage with expected
                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.REQUEST, MsgType.ACCEPT, true, port, 0, SOP_TYPE.SOP,
                                                                 0, "Validate Data Messages", SpecRevision.REV_3_0);

                // Each validation gets the whole captured list plus one sent type and its expected
                // reply, so the order of the calls need not match the send order.
                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.BATTERY_STATUS, MsgType.REQUEST, true, port, 0, SOP_TYPE.SOP,
                                                                 0, "Validate Data Messages", SpecRevision.REV_3_0);

                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.GET_BATT_CAP, MsgType.NOT_SUPPORTED, true, port, 0, SOP_TYPE.SOP,
                                                                 0, "Validate Data Messages", SpecRevision.REV_3_0);

                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.GET_COUNTRY_CODES, MsgType.COUNTRY_CODES, true, port, 0, SOP_TYPE.SOP,
                                                                 0, "Validate Data Messages", SpecRevision.REV_3_0);

                #endregion

                #region : Save logs

                ctrlobj.SaveTestResultAndPDPacketInCSV(CSVFileNameWoUSB, ControllerPort.TEST_PORT);
                ctrlobj.WaitFor(5000);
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
                // The error is logged with the method name and swallowed, so the caller never sees
                // the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ENABLED, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }
    }
}
