/*
 * Runs one scripted test on controller index 0. It captures four CC1-side channels and sets CC1 up
 * as source with the tester cable. It configures AMS interruption, with Vconn_Swap expected as
 * uninterruptable and Attention configured as interruptable. A structured Attention VDM header is
 * built and set as the message payload. Vconn_Swap is added to the group messages and sent on a
 * timer. After five seconds attached, the script detaches, updates voltages on the recorded
 * messages and saves them to CSV. Errors are logged through the framework's debug logger.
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
    class TG6_TS3_Configure_AMS_Interruptible_Message
    {
        BrivatraC2Controller objController = null;
        APIValidationHelper apiValHelper = null;
        public TG6_TS3_Configure_AMS_Interruptible_Message()
        {
            this.objController = null;
        }

        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.CC1_Port)
        {
            try
            {
                objController = new BrivatraC2Controller(true);
                int cIndex = 0;
                string sIP = "192.168.4.2";
                int retVal = objController.Initialize(sIP, cIndex, true);

                List<MeasurementChannel> chList = new List<MeasurementChannel>();
                chList.Add(MeasurementChannel.CableCompOnPort1);
                chList.Add(MeasurementChannel.VBUS_Average);
                chList.Add(MeasurementChannel.CC1LineVoltage_Port1);
                chList.Add(MeasurementChannel.SenseResistorVoltage_Port1);
                // Besides cable compensation and VBUS average, capture includes CC1 line voltage
                // and sense resistor voltage for port 1.
                objController.StartCapture(chList, 1000);


                objController.WaitFor(2000);


                //*************** Step-1 completed for Controller initialize *************

                objController.WaitFor(3000);

                // The folder must exist before the CSV save at the end.
                objController.CreateReportFolder();

                //Detach and set to source
                objController.Detach(ControllerPort.CC1_Port);
                objController.WaitFor(2000);

                objController.SetControllerMode(ControllerMode.AsSource, ControllerPort.CC1_Port);
                objController.WaitFor(1000);

                // The tester cable is set after the port is made a source and before the AMS
                // configuration.
                objController.UseTesterCable(null, ControllerPort.CC1_Port);

                //Configure the messages to interrupt AMS and GroupMsgList execution
                objController.Configure_Message_To_AMS_Interupt(setdefault: false, ExpectedMessage: MsgType.Vconn_Swap, ConfiguredMessage: MsgType.Attention,
                                                            ExpectedMessageType: Type_of_Msg.Uninterruptable, ConfiguredMessageType: Type_of_Msg.Interruptable,
                                                            sopType: SOP_TYPE.SOP, true);

                //Configure the Attention payload for Group Messages
                VendorDefinedMessage vdm = new VendorDefinedMessage();
                // The header uses the standard USB PD SID, object position 0, command type 0, the
                // Attention command and VDM version 1.
                vdm.AddStructuredVDMHeader(SVID: VendorDefinedMessage.USB_PD_SID, Object_Position: 0,
                                            Command_Type: 0, Command: (uint)VDM_CMD.Attention, VDM_Version: 1);
                byte[] vdoList = vdm.GetRawData_InBytes();

                // The header's raw bytes become the payload that the controller sends.
                objController.SetMessagePayload(vdoList);

                // Vconn_Swap is queued for SOP at spec revision 3.0, and the group list is then
                // set to send on a timer.
                objController.GroupMessageAdd(MsgType.Vconn_Swap, SpecRevision.USB_PD_R3_0, SOP_TYPE.SOP, false, 500);
                objController.GroupMessageConfigure(FwMsgCfgType.Send_On_Timer);

                //Attach and starts the message transmission
                objController.Attach(ControllerPort.CC1_Port);

                //Wait for 5 seconds to send messages
                objController.WaitFor(5000);

                //Detach to stop the message transmission
                objController.Detach(ControllerPort.CC1_Port);

                //Update Voltage to receive and Transmit messages - Only Below is API calls Required
                objController.UpdateVoltageToPDMessage(ControllerPort.CC1_Port);
                // The voltage update runs after transmission has stopped and before the messages
                // are read, so the list is read after that update.
                List<PDMessage> pdMsgList = objController.GetMessages(ControllerPort.CC1_Port);

                // The CSV name comes from the runtime type, here
                // TG6_TS3_Configure_AMS_Interruptible_Message.
                objController.SaveTestPDPacketInCSV(pdMsgList, this.GetType().Name, false);

                // CC1 is detached a second time after saving, and capture is never stopped.
                objController.Detach(ControllerPort.CC1_Port);

            }
            catch (Exception ex)
            {
                // Logs "RunScript" joined to the exception text at Error level.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.None);
            }
        }


    }
}
