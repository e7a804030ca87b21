/*
 * Checks a device's responses to two valid PD 2.0 control messages with the controller acting as
 * sink on PORT1. RunTest sets the PD revision, mode and cable type, attaches, and then queues
 * Get_Source_Cap and DR_Swap in the controller's group message list. It sends them in one
 * configure call and waits for the exchange, then detaches. The captured messages are checked for
 * a Source_Capabilities reply to the first and a Reject to the second, and the results and packets
 * are saved before teardown. All state lives in the controller between calls, so the calls must
 * keep this order.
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
    using NorveVo;

    internal class TG3_TS7_ControlValidMesaage_PD_2_0 : TestScript
    {
        public override string TestName { get; set; }

        public override string TestID { get; set; }

        public override string ReportPath { get; set; }

        public override ApiHelper ObjApiHelper { get; set; }

        public override BrivatraC2Controller ObjController { get; set; }

        /// <summary>
        /// Leaves the controller and helper unset. RunTest has no exception handling, so calling it
        /// without them throws to the caller.
        /// </summary>
        public TG3_TS7_ControlValidMesaage_PD_2_0() { }

        public TG3_TS7_ControlValidMesaage_PD_2_0(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            this.ReportPath = reportPath;
            this.TestName = "TG3_TS7_ControlValidMesaage_PD_2_0";
            this.TestID = "TG3_TS7";
        }
        public override void RunTest()
        {
            System.Console.WriteLine("TG3_TS7_ControlValidMesaage_PD_2_0_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Test Name: " + this.GetType().Name, DebLogIdentifier.DEBUGWINDOW);

            List<MeasurementChannel> measCHList = null;

            //Clear the current plot display list and add required channels
            this.ObjController.ClearPlotDisplayList();
            // measCHList keeps the list returned by the second AddPlotDisplayList call, and that
            // list is what StartCapture records.
            measCHList = this.ObjController.AddPlotDisplayList(MeasurementChannel.VBUS_P);
            measCHList = this.ObjController.AddPlotDisplayList(MeasurementChannel.CC1);

            this.ObjController.ResetController();

            //Start capture
            this.ObjController.StartCapture(measCHList, 1000);

            this.ObjController.Detach(ControllerPort.PORT1);
            // The revision is set while detached, before attach, so the contract after attach runs
            // under PD 2.0. The group messages below are also tagged PD_SPEC_VER_2_0.
            this.ObjController.SetPdSpecificationRevision(SpecRevision.PD_SPEC_VER_2_0, ControllerPort.PORT1);

            // configure controller to sink mode using controller API
            this.ObjController.SetControllerMode(ControllerMode.SINK, ControllerPort.PORT1);
            this.ObjController.WaitFor(1000);

            //set the cable type before attach
            this.ObjController.SetCableType((int)this.ObjApiHelper.Cable_Type, ControllerPort.PORT1);

            //Attach src and wait for some time
            this.ObjController.Attach(ControllerPort.PORT1);
            // The wait gives the attach and contract time to complete before the group messages
            // are queued.
            this.ObjController.WaitFor(5000);

            // clear the previous group messages
            this.ObjController.GroupMessageClear();

            //Add Get_Source_Cap message to group
            this.ObjController.GroupMessageAdd(MsgType.GET_SOURCE_CAP, SpecRevision.PD_SPEC_VER_2_0, SOP_TYPE.SOP, false, 500);

            //Add DR_Swap message to group
            this.ObjController.GroupMessageAdd(MsgType.DR_SWAP, SpecRevision.PD_SPEC_VER_2_0, SOP_TYPE.SOP, false, 500);

            //Send group message
            this.ObjController.GroupMessageConfigure(FwMsgCfgType.IMMEDIATE_START_OR_PRIOR_TO_CAPTURE);

            //Wait till PD Capture
            this.ObjController.WaitFor(15000);

            // Detaching after the 15000 wait ends the exchange, and the further wait comes before
            // the message list is read.
            this.ObjController.Detach(ControllerPort.PORT1);
            this.ObjController.WaitFor(2000);

            //Validate
            List<PDMessage> pdMessages = this.ObjController.GetMessages(ControllerPort.PORT1);
            // Each check pairs a sent message type with its expected reply on SOP. Get_Source_Cap
            // must be answered with Source_Capabilities, and DR_Swap with Reject.
            string passFail = this.ObjController.ApiHelper.ValidatePDMessageResponse(pdMessages, MsgType.GET_SOURCE_CAP, MsgType.SOURCE_CAPS, true, ControllerPort.PORT1, 0, SOP_TYPE.SOP, 0, "TG3_TS7_ControlValidMesaage_PD_2_0", SpecRevision.PD_SPEC_VER_2_0);
            passFail = this.ObjController.ApiHelper.ValidatePDMessageResponse(pdMessages, MsgType.DR_SWAP, MsgType.REJECT_MSG, true, ControllerPort.PORT1, 0, SOP_TYPE.SOP, 0, "TG3_TS7_ControlValidMesaage_PD_2_0", SpecRevision.PD_SPEC_VER_2_0);

            //Update the VBUS voltage to PD Message list
            this.ObjController.UpdateVoltageToPDMessage(ControllerPort.PORT1);

            //Save test result and PD packets to CSV format
            this.ObjController.SaveTestResultAndPDPacketInCSV("TG3_TS7_ControlValidMesaage_PD_2_0");

            //Save the PD tracefile
            this.ObjController.SaveHTMLForPDPackets(this.ReportPath, this.TestName, this.TestID, false);

            //clear the groupmessage list
            this.ObjController.GroupMessageClear();

            // The group list is cleared before this pause and the final detach, so no queued
            // message carries into the next test.
            this.ObjController.WaitFor(5000);

            //Detach and stop capture
            this.ObjController.Detach(ControllerPort.PORT1);
            // Only the detach is done before StopCapture here, with no wait in between.
            this.ObjController.StopCapture(5000);

            System.Console.WriteLine("TG3_TS7_ControlValidMesaage_PD_2_0_End");
        }
    }
}
