/*
 * Sends five control messages that a PD 2.0 device should not accept in this state, and checks
 * each reply. The controller acts as sink on PORT1. After attach, RunTest queues Get_Sink_Cap,
 * Accept, PS_RDY, GotoMin and Wait in the group message list and sends them in one configure call.
 * It waits, detaches, then checks the captured list: Accept and GotoMin expect Soft_Reset, and the
 * other three expect Reject. Results and packets are saved through the controller, which holds all
 * capture and group state, so the call order matters.
 */
namespace C2APIScript.Scripts
{
    using AppFrameWork;
    using SelvaDex;
    using IxneRio;
    using USB_PDModule;
    using System;
    using System.Collections.Generic;
    using TestCaseHelper;
    using BeltaRex;

    internal class TG3_TS8_ControlInvalidMessage_PD_2_0 : TestScript
    {
        public override string TestName { get; set; }

        public override string TestID { get; set; }

        public override string ReportPath { get; set; }

        public override ApiHelper ObjApiHelper { get; set; }

        public override BrivatraC2Controller ObjController { get; set; }

        /// <summary>
        /// Leaves the controller and helper unset. RunTest does not catch exceptions, so a run
        /// without them throws to the caller.
        /// </summary>
        public TG3_TS8_ControlInvalidMessage_PD_2_0() { }

        public TG3_TS8_ControlInvalidMessage_PD_2_0(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            this.ReportPath = reportPath;
            this.TestName = "TG3_TS8_ControlInvalidMessage_PD_2_0";
            this.TestID = "TG3_TS8";
        }
        public override void RunTest()
        {
            System.Console.WriteLine("TG3_TS8_ControlInvalidMessage_PD_2_0_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Test Name: " + this.GetType().Name, DebLogIdentifier.DEBUGWINDOW);

            List<MeasurementChannel> measCHList = null;

            //Clear the current plot display list and add required channels
            measCHList = this.ObjController.ClearPlotDisplayList();
            // StartCapture records the list returned by the last AddPlotDisplayList call, here
            // after VBUS_P and CC1 are added.
            measCHList = this.ObjController.AddPlotDisplayList(MeasurementChannel.VBUS_P);
            measCHList = this.ObjController.AddPlotDisplayList(MeasurementChannel.CC1);

            this.ObjController.ResetController();

            //Start capture
            this.ObjController.StartCapture(measCHList, 1000);

            // detach and configure controller to sink mode using controller API
            this.ObjController.Detach(ControllerPort.PORT1);
            // Mode and cable type are set while detached, so the attach below comes up as a sink
            // with the configured cable. No revision is set on the port, but each queued message
            // is tagged PD_SPEC_VER_2_0.
            this.ObjController.SetControllerMode(ControllerMode.SINK, ControllerPort.PORT1);
            this.ObjController.WaitFor(1000);

            //set the cable type before attach
            this.ObjController.SetCableType((int)this.ObjApiHelper.Cable_Type, ControllerPort.PORT1);

            //Attach src and wait for some time
            this.ObjController.Attach(ControllerPort.PORT1);
            // The wait lets attach and contract finish before the group list is cleared and
            // refilled, so leftovers from earlier runs are not sent.
            this.ObjController.WaitFor(5000);

            // clear the previous group messages
            this.ObjController.GroupMessageClear();

            //Add Get_Sink_Cap message to group
            this.ObjController.GroupMessageAdd(MsgType.GET_SINK_CAP, SpecRevision.PD_SPEC_VER_2_0, SOP_TYPE.SOP, false, 500);

            //Add Accept Message to group
            this.ObjController.GroupMessageAdd(MsgType.ACCEPT_MSG, SpecRevision.PD_SPEC_VER_2_0, SOP_TYPE.SOP, false, 500);

            // Add PS_RDY Message to group
            this.ObjController.GroupMessageAdd(MsgType.PS_RDY_MSG, SpecRevision.PD_SPEC_VER_2_0, SOP_TYPE.SOP, false, 500);

            // Add GotoMin Message to group
            this.ObjController.GroupMessageAdd(MsgType.GOTOMIN_MSG, SpecRevision.PD_SPEC_VER_2_0, SOP_TYPE.SOP, false, 500);

            //Add Wait Message to group
            this.ObjController.GroupMessageAdd(MsgType.WAIT_MSG, SpecRevision.PD_SPEC_VER_2_0, SOP_TYPE.SOP, false, 500);

            //Send group message
            this.ObjController.GroupMessageConfigure(FwMsgCfgType.IMMEDIATE_START_OR_PRIOR_TO_CAPTURE);

            //Wait till PD Capture
            this.ObjController.WaitFor(15000);

            // The detach closes the exchange, and the pause follows before the captured messages
            // are read.
            this.ObjController.Detach(ControllerPort.PORT1);
            this.ObjController.WaitFor(2000);

            //Validate
            List<PDMessage> pdMessages = this.ObjController.GetMessages(ControllerPort.PORT1);
            // Each call looks up one sent type on SOP in the same captured list and checks for its
            // expected reply. Get_Sink_Cap, PS_RDY and Wait expect Reject.
            string passFail = this.ObjController.ApiHelper.ValidatePDMessageResponse(pdMessages, MsgType.GET_SINK_CAP, MsgType.REJECT_MSG, true, ControllerPort.PORT1, 0, SOP_TYPE.SOP, 0, "TG3_TS8_ControlInvalidMessage_PD_2_0", SpecRevision.PD_SPEC_VER_2_0);
            // Accept and GotoMin expect Soft_Reset instead of Reject.
            passFail = this.ObjController.ApiHelper.ValidatePDMessageResponse(pdMessages, MsgType.ACCEPT_MSG, MsgType.SOFT_RESET, true, ControllerPort.PORT1, 0, SOP_TYPE.SOP, 0, "TG3_TS8_ControlInvalidMessage_PD_2_0", SpecRevision.PD_SPEC_VER_2_0);
            passFail = this.ObjController.ApiHelper.ValidatePDMessageResponse(pdMessages, MsgType.PS_RDY_MSG, MsgType.REJECT_MSG, true, ControllerPort.PORT1, 0, SOP_TYPE.SOP, 0, "TG3_TS8_ControlInvalidMessage_PD_2_0", SpecRevision.PD_SPEC_VER_2_0);
            passFail = this.ObjController.ApiHelper.ValidatePDMessageResponse(pdMessages, MsgType.GOTOMIN_MSG, MsgType.SOFT_RESET, true, ControllerPort.PORT1, 0, SOP_TYPE.SOP, 0, "TG3_TS8_ControlInvalidMessage_PD_2_0", SpecRevision.PD_SPEC_VER_2_0);
            passFail = this.ObjController.ApiHelper.ValidatePDMessageResponse(pdMessages, MsgType.WAIT_MSG, MsgType.REJECT_MSG, true, ControllerPort.PORT1, 0, SOP_TYPE.SOP, 0, "TG3_TS8_ControlInvalidMessage_PD_2_0", SpecRevision.PD_SPEC_VER_2_0);

            //Update the VBUS voltage to PD Message list
            this.ObjController.UpdateVoltageToPDMessage(ControllerPort.PORT1);

            //Save test result and PD packets to CSV format
            this.ObjController.SaveTestResultAndPDPacketInCSV("TG3_TS8_ControlInvalidMessage_PD_2_0");

            //Save the PD tracefile
            this.ObjController.SaveHTMLForPDPackets(this.ReportPath, this.TestName, this.TestID, false);

            //clear the groupmessage list
            this.ObjController.GroupMessageClear();

            // The group list has already been cleared at this point, so nothing queued survives
            // into a later test.
            this.ObjController.WaitFor(5000);

            //Detach and stop capture
            this.ObjController.Detach(ControllerPort.PORT1);
            // StopCapture comes right after the detach, so the detach is the last recorded event.
            this.ObjController.StopCapture(5000);

            // The end marker is written only if every step above completed without throwing.
            System.Console.WriteLine("TG3_TS8_ControlInvalidMessage_PD_2_0_End");
        }
    }
}
