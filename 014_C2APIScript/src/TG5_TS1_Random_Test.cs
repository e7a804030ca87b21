/*
 * Runs one sink-mode capture against the UUT with a DR_SWAP-to-PR_SWAP replacement and a
 * Get_Source_Cap_Extended group message queued before attach. After a 5000 ms wait it reads the
 * captured messages and saves them to CSV. No pass or fail result is recorded, and the controller
 * is created fresh on each run.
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
    public class TG5_TS1_Random_Test
    {
        private IxneRio.BrivatraC2Controller objController = null;
        private Brivatra.APIValidation.APIValidationHelper apiValHelper = null;
        /// <summary>
        /// Constructor
        /// Loads module class
        /// </summary>
        public TG5_TS1_Random_Test()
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

                objController.WaitFor(3000);
                objController.CreateReportFolder();
                objController.UseTesterCable(null);
                objController.Detach();
                objController.WaitFor(2000);

                // The tester is switched to sink mode while detached, before any message setup.
                objController.SetControllerMode(ControllerMode.SINK);
                objController.WaitFor(1000);


                // The replacement and its count are set before the group message is added and the
                // configuration applied.
                objController.ConfigReplaceMessage(false, MsgType.DR_SWAP,  MsgType.PR_SWAP, Type_of_Msg.HEADER, Type_of_Msg.PAYLOAD);
                objController.ConfigReplaceMessageCount(3);
                objController.GroupMessageAdd(MsgType.GET_SOURCE_CAP_EXT, SpecRevision.V2, SOP_TYPE.SOP_0, false, 500);
                // Applied after both the replacement and the group message are in place and before
                // Attach.
                objController.GroupMessageConfigure(FwMsgCfgType.NORMAL);
                objController.Attach();
                objController.WaitFor(5000);
                List<PDMessage> MsgColle = objController.GetMessages();

               


                //Save test data in csv
                objController.SaveTestPDPacketInCSV(MsgColle,"TG5_TS1_Random_Test");
                // Ends by detaching. Neither StopCapture nor DisposeBRIVATRAControllerLink is
                // called in this script.
                objController.Detach();
            }
            catch (Exception ex)
            {
                // Any exception skips the remaining steps and is logged with the method name.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.MAIN_CONSOLE);
            }
        }


    }
}
