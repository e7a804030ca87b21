/*
 * Runs one scripted test on controller index 0. It starts capture and sets CC1 up as source with
 * the tester cable. It then configures AMS interruption, with Attention as the expected message
 * and GetSourceCapExtended as the configured message, both marked interruptable.
 * GetSourceCapExtended is added to the group messages, and these are sent on a timer. After
 * attaching, the script collects five seconds of CC1 traffic, saves it to CSV and detaches. Any
 * exception is written to the framework's debug logger instead of the console.
 */
using AppFrameWork;
using IxneRio;
using SelvaDex;
using BeltaRex;
using NorveVo;
using System;
using System.Collections.Generic;
using System.Reflection;
using TestCaseHelper;
using USB_PDModule;
using Brivatra.APIValidation;

namespace C2APIScript
{
    class TG6_TS2_Configure_AMS_Uninterruptible_Message
    {
        /// <summary>
        /// Assigned in RunScript and shared by every step of the run.
        /// </summary>
        BrivatraC2Controller objController = null;
        APIValidationHelper apiValHelper = null;
        public TG6_TS2_Configure_AMS_Uninterruptible_Message()
        {
            this.objController = null;
        }

        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.CC1_Port)
        {
            try
            {
                objController = new BrivatraC2Controller(true);
                int cIndex = 0;
                string sIP = "192.168.255.1";
                int retVal = objController.Initialize(sIP, cIndex, true);

                List<MeasurementChannel> chList = new List<MeasurementChannel>();
                chList.Add(MeasurementChannel.CableCompOnPort1);
                chList.Add(MeasurementChannel.VBUS_Average);
                // Capture is started with null as the channel list.
                objController.StartCapture(null, 1000);


                objController.WaitFor(2000);


                //*************** Step-1 completed for Controller initialize *************

                objController.WaitFor(3000);

                // The report folder is created before the CSV save that writes into it.
                objController.CreateReportFolder();

                objController.UseTesterCable(null, ControllerPort.CC1_Port);

                //Detach and set to source
                objController.Detach(ControllerPort.CC1_Port);
                objController.WaitFor(2000);

                objController.SetControllerMode(ControllerMode.AsSource, ControllerPort.CC1_Port);
                objController.WaitFor(1000);

                //Configure the messages to interrupt AMS and GroupMsgList execution
                objController.Configure_Message_To_AMS_Interupt(setdefault: false, ExpectedMessage: MsgType.Attention, ConfiguredMessage: MsgType.GetSourceCapExtended,
                                                            ExpectedMessageType: Type_of_Msg.Interruptable, ConfiguredMessageType: Type_of_Msg.Interruptable,
                                                            sopType: SOP_TYPE.SOP, false);

                //Configure the GetSourceCapExtended message for Group Messages
                objController.GroupMessageAdd(MsgType.GetSourceCapExtended, SpecRevision.USB_PD_R3_0, SOP_TYPE.SOP, false, 500);

                // This runs after the AMS interrupt setup and after GroupMessageAdd has queued
                // GetSourceCapExtended for SOP with spec revision 3.0. It selects timer-driven
                // sending for the group list.
                objController.GroupMessageConfigure(FwMsgCfgType.Send_On_Timer);

                // The tester cable is set for CC1 a second time, right before the attach that
                // begins transmission.
                objController.UseTesterCable(null, ControllerPort.CC1_Port);

                //Attach and starts the message transmission
                objController.Attach(ControllerPort.CC1_Port);

                //Wait for 5 seconds to send messages
                objController.WaitFor(5000);

                // The list holds whatever CC1 traffic was recorded during the five-second window.
                List<PDMessage> pdMsgList = objController.GetMessages(ControllerPort.CC1_Port);

                // The CSV uses a fixed file name rather than the class name.
                objController.SaveTestPDPacketInCSV(pdMsgList, "TG6_TS1_AMS_Uninterruptible_Test", false);

                // The script detaches CC1 and does not call StopCapture.
                objController.Detach(ControllerPort.CC1_Port);

            }
            catch (Exception ex)
            {
                // The message is the method name, "RunScript", joined directly to the exception
                // text and logged at Error level.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.None);
            }
        }


    }
}
