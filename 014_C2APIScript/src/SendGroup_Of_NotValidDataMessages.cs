/*
 * Checks that a port partner answers two data messages, SEND_CAP and GET_SRC_CAP_EXT, with
 * NOT_SUPPORTED. After capture starts, the port gets an emulated source cable, is detached and is
 * switched to DFP. Each message is then queued with its own four-byte payload and configured as a
 * one-shot group, both before the port is attached. After the port has been attached for five
 * seconds, the captured messages are validated, and the results and trace are saved under one
 * shared name. Capture stops after Enter, and exceptions go to the debug logger without being
 * rethrown.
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
    class SendGroup_Of_NotValidDataMessages
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.TEST_PORT)
        {
            try
            {
                BrivatraC2Controller ctrlobj = new BrivatraC2Controller(true);
                int ret = ctrlobj.Initialize("192.168.255.1", 0, true);

                #region : Local Variables

                // One name is reused for both the CSV results and the trace file.
                string CSVFileNameWoUSB = "Validate Invalid Data Messages";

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

                // Each payload is set immediately before the GroupMessageAdd it belongs to, so the
                // two messages carry different bytes.
                ctrlobj.SetMessagePayload(new byte[] { 0x21, 0x01, 0x91, 0x2C });
                ctrlobj.GroupMessageAdd(MsgType.SEND_CAP, SpecRevision.REV_3_0, SOP_TYPE.SOP, false, 500);
                ctrlobj.GroupMessageConfigure(FwMsgCfgType.ONE_SHOT_TRANSMIT);              
                ctrlobj.WaitFor(2000);

                ctrlobj.SetMessagePayload(new byte[] { 0xff, 0xff, 0x0E, 0x00});
                ctrlobj.GroupMessageAdd(MsgType.GET_SRC_CAP_EXT, SpecRevision.REV_3_0, SOP_TYPE.SOP, false, 500);
                ctrlobj.GroupMessageConfigure(FwMsgCfgType.ONE_SHOT_TRANSMIT);
                ctrlobj.WaitFor(2000);
                #endregion

                #region : Attach and validate response
               
                ctrlobj.Attach(port);
                ctrlobj.WaitFor(5000);
                // Messages are read from TEST_PORT while validation uses the port argument; with
                // the default arguments these are the same port.
                List<PDMessage> lstPDMessages = ctrlobj.GetMessages(ControllerPort.TEST_PORT, true);

                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.SEND_CAP, MsgType.NOT_SUPPORTED, true,port, 0, SOP_TYPE.SOP,
                                                                0, "Validate invalid Data Message response", SpecRevision.REV_3_0);
                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.GET_SRC_CAP_EXT, MsgType.NOT_SUPPORTED, true, port, 0, SOP_TYPE.SOP,
                                                                  0, "Validate invalid Data Message sequence", SpecRevision.REV_3_0);
                #endregion

                #region : Save logs

                ctrlobj.SaveTestResultAndPDPacketInCSV(CSVFileNameWoUSB, ControllerPort.TEST_PORT);
                ctrlobj.SaveTraceFile(CSVFileNameWoUSB);

                #endregion
                // Here the port is detached before the Enter prompt, so only capture waits on the
                // operator.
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
