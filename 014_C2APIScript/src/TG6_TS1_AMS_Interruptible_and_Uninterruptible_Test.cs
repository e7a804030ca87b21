/*
 * Runs one sink-mode capture in which Interruption_by_PD_Message is called while detached, before
 * the group configuration and attach. A one-message FwMsgGrp is built locally with a header,
 * transmit timer and payload. After attach and a 5000 ms wait, the captured messages are saved to
 * CSV with no pass or fail evaluation.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SelvaDex;
using AppFrameWork;
using IxneRio;
using NorveVo;
using BeltaRex;

namespace C2APIScript
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class TG6_TS1_AMS_Interruptible_and_Uninterruptible_Test
    {
        private IxneRio.BrivatraC2Controller objController = null;
        private Brivatra.APIValidation.APIValidationHelper apiValHelper = null;
        /// <summary>
        /// Constructor
        /// Loads module class
        /// </summary>
        public TG6_TS1_AMS_Interruptible_and_Uninterruptible_Test()
        {
            objController = null;
        }

        /// <summary>
        /// Runscript
        /// </summary>

        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT0)
        {
            try
            {
                objController = new IxneRio.BrivatraC2Controller(true);

                int UUTType = 0; //0 for Hub; 1 for Protection board
                int err = objController.Initialize("192.168.255.1", UUTType);

                List<MeasurementChannel> MeasurementChannelList = new List<MeasurementChannel>();
                MeasurementChannelList.Add(MeasurementChannel.C1);
                MeasurementChannelList.Add(MeasurementChannel.C1_PD);
                objController.StartCapture(null, 1000);

                objController.WaitFor(2000);

                // Together with the previous wait, this pauses 5000 ms after capture starts.
                objController.WaitFor(3000);

                objController.UseTesterCable(null);
                objController.Detach();
                objController.WaitFor(2000);

                objController.SetControllerMode(ControllerMode.SINK);
                objController.WaitFor(1000);

                // Called after the switch to sink mode and ahead of GroupMessageConfigure and
                // Attach.
                objController.Interruption_by_PD_Message();


                // The message is built with both constructor flags set, its header set through
                // UpdateHeader and a TxTimer of 500. All values are passed as given.
                FwMsgGrp fwDummyMsgGrp = new FwMsgGrp();
                FwMsgCfg fwDummymsg = new FwMsgCfg(true, true);
                fwDummymsg.UpdateHeader(0x104F, 1, 1);
                fwDummymsg.TxTimer = 500;
                //AMS the above is supplied in DECODED_KEYING_SYM for D2, therefore replaced the value below which is supplied in PRE_KEYING_SYM for C2 .
                List<uint> fwDummyPayload = new List<uint> { 0xff010e01 };
                fwDummymsg.UpdatePayload(fwDummyPayload);

                fwDummyMsgGrp.msgList.Add(fwDummymsg);

                // update firmware groupmessage configuration and fetch memory map before we proceed
                objController.GroupMessageConfigure(FwMsgCfgType.NORMAL);

                // UseTesterCable is called again right before Attach, as it was before the earlier
                // Detach.
                objController.UseTesterCable(null);
                objController.Attach();
                objController.WaitFor(5000);
                List<PDMessage> MsgColle = objController.GetMessages();




                //Save test data in csv
                objController.SaveTestPDPacketInCSV(MsgColle, "TG6_TS1_AMS_Interruptible_and_Uninterruptible_Test");
                // Ends by detaching only. Capture is not stopped and the link is not disposed
                // here.
                objController.Detach();
            }
            catch (Exception ex)
            {
                // An exception skips all later steps, including the CSV save.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.MAIN_CONSOLE);
            }
        }


    }
}
