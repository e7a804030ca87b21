/*
 * Checks how a port partner answers control messages sent out of sequence. GOTO_MIN, GIVE_SINK_CAP
 * and GET_STATUS are expected to draw REJECT, and SINK_TX_OK is expected to draw NOT_SUPPORTED.
 * The controller creates a report folder and starts a capture. It then sets an emulated source
 * cable, detaches the port, switches it to DFP, and queues each message as its own one-shot group
 * before the port is attached. After a seven-second wait, the captured messages are validated,
 * results and trace are saved, and the port is detached once Enter is pressed. Exceptions go to
 * the debug logger with the method name and are not rethrown.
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
    class SendGroup_Of_InvalidControlMessages
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.TEST_PORT)
        {
            try
            {
                BrivatraC2Controller ctrlobj = new BrivatraC2Controller(true);
                int ret = ctrlobj.Initialize("192.168.255.1", 0, true);

                List<MeasurementChannel> lstMeasurementChannels = new List<MeasurementChannel>();
                lstMeasurementChannels.Add(MeasurementChannel.VBUS_REAL_TIME);
                lstMeasurementChannels.Add(MeasurementChannel.CC1_USB_PD);
                
                // Create log files
                ctrlobj.CreateReportFolder();

                // Base name passed to SaveTestResultAndPDPacketInCSV; the trace file below uses a
                // separate fixed name.
                string CSVFileNameWoUSB = "Ctrl1_Port1_Capture";

                // Start capture
                ctrlobj.StartCapture(null, 1000, false, true, true, 1, ControllerPort.TEST_PORT, false);

                ctrlobj.WaitFor(2000);
                ctrlobj.WaitFor(3000);

                #region Test Setup
                // Here cable emulation is set before the detach, the reverse of the order used in
                // SendDataMessage.
                ctrlobj.UseTesterCable(null, ControllerPort.TEST_PORT, EmulateCableOn.SRC);
                ctrlobj.Detach(ControllerPort.TEST_PORT);
                ctrlobj.WaitFor(2000);
                ctrlobj.SetControllerMode(ControllerMode.DFP, ControllerPort.TEST_PORT);
                ctrlobj.WaitFor(1000);

                #endregion
                #region : Send Messages

                // Each message gets its own GroupMessageAdd and ONE_SHOT_TRANSMIT pair with a 2000
                // ms wait after it, and every add passes the same false and 500 arguments.
                ctrlobj.GroupMessageAdd(MsgType.GOTO_MIN, SpecRevision.REV_3_0, SOP_TYPE.SOP, false, 500);
                ctrlobj.GroupMessageConfigure(FwMsgCfgType.ONE_SHOT_TRANSMIT);
                ctrlobj.WaitFor(2000);

                ctrlobj.GroupMessageAdd(MsgType.GIVE_SINK_CAP, SpecRevision.REV_3_0, SOP_TYPE.SOP, false, 500);
                ctrlobj.GroupMessageConfigure(FwMsgCfgType.ONE_SHOT_TRANSMIT);
                ctrlobj.WaitFor(2000);

                ctrlobj.GroupMessageAdd(MsgType.GET_STATUS, SpecRevision.REV_3_0, SOP_TYPE.SOP, false, 500);
                ctrlobj.GroupMessageConfigure(FwMsgCfgType.ONE_SHOT_TRANSMIT);
                ctrlobj.WaitFor(2000);

                ctrlobj.GroupMessageAdd(MsgType.SINK_TX_OK, SpecRevision.REV_3_0, SOP_TYPE.SOP, false, 500);
                ctrlobj.GroupMessageConfigure(FwMsgCfgType.ONE_SHOT_TRANSMIT);
                ctrlobj.WaitFor(2000);

                #endregion

                #region : Attach and validate response

                ctrlobj.Attach(port);
                // The 7000 ms wait gives the four configured messages and their replies time to
                // complete before the capture is read.
                ctrlobj.WaitFor(7000);

                // Unlike the setup steps, reading and validation here use the caller's port
                // argument.
                List<PDMessage> lstPDMessages = ctrlobj.GetMessages(port, true);

                // Validate received PDMessage with expected
                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.GOTO_MIN, MsgType.REJECT, true, port, 0, SOP_TYPE.SOP,
                                                                0, "Validate invalid Control Message sequence", SpecRevision.REV_3_0);

                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.GIVE_SINK_CAP, MsgType.REJECT, true, port, 0, SOP_TYPE.SOP,
                                                                   0, "Validate invalid Control Message sequence", SpecRevision.REV_3_0);

                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.GET_STATUS, MsgType.REJECT, true, port, 0, SOP_TYPE.SOP,
                                                                0, "Validate invalid Control Message sequence", SpecRevision.REV_3_0);

                // SINK_TX_OK is the one case expected to draw NOT_SUPPORTED instead of REJECT.
                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.SINK_TX_OK, MsgType.NOT_SUPPORTED, true, port, 0, SOP_TYPE.SOP,
                                                                   0, "Validate invalid Control Message sequence", SpecRevision.REV_3_0);

                #endregion

                #region : Save logs

                // Results and packets are saved before the Enter prompt, so the saved files do not
                // wait on the operator.
                ctrlobj.SaveTestResultAndPDPacketInCSV(CSVFileNameWoUSB, ControllerPort.TEST_PORT);

                ctrlobj.SaveTraceFile("Valid Control Trace");
                #endregion
                Console.WriteLine("Enter key");
                Console.ReadLine();
                // The detach happens only after Enter, so the port stays attached while the script
                // waits.
                ctrlobj.Detach(ControllerPort.TEST_PORT);
                ctrlobj.StopCapture(5000);

            }
            catch (Exception ex)
            {
                // The error is logged with the current method name and swallowed, so the caller
                // sees the script return normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ENABLED, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }
    }
}
