namespace C2APIScript.Scripts
{
    using AppFrameWork;
    using SelvaDex;
    using IxneRio;
    using USB_PDModule;
    using System;
    using System.Collections.Generic;
    using BeltaRex;
    using NorveVo;
    using TestCaseHelper;

    /// <summary>
    /// Sends two data messages built from fixed payloads and expects each to be rejected.
    /// </summary>
    internal class TG3_TS10_DataInvalidMessage_PD_2_0 : TestScript
    {
        public override string TestName { get; set; }

        public override string TestID { get; set; }

        public override string ReportPath { get; set; }

        public override ApiHelper ObjApiHelper { get; set; }

        public override BrivatraC2Controller ObjController { get; set; }

        public TG3_TS10_DataInvalidMessage_PD_2_0() { }

        public TG3_TS10_DataInvalidMessage_PD_2_0(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            this.ReportPath = reportPath;
            this.TestName = "TG3_TS10_DataInvalidMessage_PD_2_0";
            this.TestID = "TG3_TS10";
        }
        public override void RunTest()
        {
            System.Console.WriteLine("TG3_TS10_DataInvalidMessage_PD_2_0_Started");

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Test Name: " + this.GetType().Name, DebLogIdentifier.DEBUGWINDOW);

            List<MeasurementChannel> measCHList = null;

            //Clear the current plot display list and add required channels
            this.ObjController.ClearPlotDisplayList();
            // Only the list returned by the last AddPlotDisplayList call is passed to
            // StartCapture.
            measCHList = this.ObjController.AddPlotDisplayList(MeasurementChannel.VBUS_P);
            measCHList = this.ObjController.AddPlotDisplayList(MeasurementChannel.CC1);

            this.ObjController.ResetController();

            //Start capture
            this.ObjController.StartCapture(measCHList, 1000);

            // detach and configure controller to sink mode using controller API
            this.ObjController.Detach(ControllerPort.PORT1);
            this.ObjController.SetControllerMode(ControllerMode.SINK, ControllerPort.PORT1);
            // The controller is put in sink mode while detached, then given a settling delay
            // before the cable type is set and attach happens.
            this.ObjController.WaitFor(1000);

            //set the cable type before attach
            this.ObjController.SetCableType((int)this.ObjApiHelper.Cable_Type, ControllerPort.PORT1);

            //Attach src and wait for some time
            this.ObjController.Attach(ControllerPort.PORT1);
            this.ObjController.WaitFor(5000);

            // clear the previous group messages
            this.ObjController.GroupMessageClear();

            //Expiect Invalid Message
            byte[] request_payload = { 0x21, 0x01, 0x91, 0x2c };
            // SetMessagePayload must come before GroupMessageAdd, because each payload goes with
            // the next message added.
            this.ObjController.SetMessagePayload(request_payload);
            //Add Sink_Capabilities message to group
            this.ObjController.GroupMessageAdd(MsgType.SINK_CAPS, SpecRevision.PD_SPEC_VER_2_0, SOP_TYPE.SOP, false, 500);

            request_payload = new byte[] { 0x0A, 0x01, 0x91, 0x2c };
            this.ObjController.SetMessagePayload(request_payload);
            //Add Source_Capabilities message to group
            this.ObjController.GroupMessageAdd(MsgType.SOURCE_CAPS, SpecRevision.PD_SPEC_VER_2_0, SOP_TYPE.SOP, false, 500);

            //Send group message
            this.ObjController.GroupMessageConfigure(FwMsgCfgType.IMMEDIATE_START_OR_PRIOR_TO_CAPTURE);

            //Wait till PD Capture
            this.ObjController.WaitFor(15000);


            this.ObjController.Detach(ControllerPort.PORT1);
            this.ObjController.WaitFor(2000);

            //Validate
            List<PDMessage> pdMessages = this.ObjController.GetMessages(ControllerPort.PORT1);
            // Both calls expect Reject. passFail holds only the second call's return value.
            string passFail = this.ObjController.ApiHelper.ValidatePDMessageResponse(pdMessages, MsgType.SINK_CAPS, MsgType.REJECT_MSG, true, ControllerPort.PORT1, 0, SOP_TYPE.SOP, 0, "TG3_TS10_DataInvalidMessage_PD_2_0", SpecRevision.PD_SPEC_VER_2_0);
            passFail = this.ObjController.ApiHelper.ValidatePDMessageResponse(pdMessages, MsgType.SOURCE_CAPS, MsgType.REJECT_MSG, true, ControllerPort.PORT1, 0, SOP_TYPE.SOP, 0, "TG3_TS10_DataInvalidMessage_PD_2_0", SpecRevision.PD_SPEC_VER_2_0);

            //Update the VBUS voltage to PD Message list
            this.ObjController.UpdateVoltageToPDMessage(ControllerPort.PORT1);

            //Save test result and PD packets to CSV format
            this.ObjController.SaveTestResultAndPDPacketInCSV("TG3_TS10_DataInvalidMessage_PD_2_0");

            //Save the PD tracefile
            this.ObjController.SaveHTMLForPDPackets(this.ReportPath, this.TestName, this.TestID, false);

            //clear the groupmessage list
            this.ObjController.GroupMessageClear();

            this.ObjController.WaitFor(5000);

            //Detach and stop capture
            this.ObjController.Detach(ControllerPort.PORT1);
            this.ObjController.StopCapture(5000);

            System.Console.WriteLine("TG3_TS10_DataInvalidMessage_PD_2_0_End");
        }
    }
}
