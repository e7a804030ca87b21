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

    /// <summary>
    /// Sends one Request built with RequestMessage and expects it to be accepted.
    /// </summary>
    internal class TG3_TS9_DataValidMessage_PD_2_0 : TestScript
    {
        public override string TestName { get; set; }

        public override string TestID { get; set; }

        public override string ReportPath { get; set; }

        public override ApiHelper ObjApiHelper { get; set; }

        public override BrivatraC2Controller ObjController { get; set; }

        public TG3_TS9_DataValidMessage_PD_2_0() { }

        public TG3_TS9_DataValidMessage_PD_2_0(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            this.ReportPath = reportPath;
            this.TestName = "TG3_TS9_DataValidMessage_PD_2_0";
            this.TestID = "TG3_TS9";
        }
        public override void RunTest()
        {
            System.Console.WriteLine("TG3_TS9_DataValidMessage_PD_2_0_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Test Name: " + this.GetType().Name, DebLogIdentifier.DEBUGWINDOW);

            List<MeasurementChannel> measCHList = null;

            //Clear the current plot display list and add required channels
            this.ObjController.ClearPlotDisplayList();
            measCHList = this.ObjController.AddPlotDisplayList(MeasurementChannel.VBUS_P);
            measCHList = this.ObjController.AddPlotDisplayList(MeasurementChannel.CC1);

            this.ObjController.ResetController();

            //Start capture
            this.ObjController.StartCapture(measCHList, 1000);

            // detach and configure controller to sink mode using controller API
            this.ObjController.Detach(ControllerPort.PORT1);

            // clear the previous group messages
            this.ObjController.GroupMessageClear();

            // configure controller to sink mode using controller API
            this.ObjController.SetControllerMode(ControllerMode.SINK, ControllerPort.PORT1);
            this.ObjController.WaitFor(1000);

            //set the cable type before attach
            this.ObjController.SetCableType((int)this.ObjApiHelper.Cable_Type, ControllerPort.PORT1);

            //Attach src and wait for some time
            this.ObjController.Attach(ControllerPort.PORT1);
            // The source must have sent its capabilities before the Request goes out, which is
            // what this wait allows for.
            this.ObjController.WaitFor(5000);


            RequestMessage obj_request = new RequestMessage(false);
            // This builds one fixed or variable request object, and its raw bytes become the
            // payload of the next message added.
            obj_request.AddFixedVariableRequestDataObj(300, 300, 1, false, false, false, false, false, false);
            byte[] request_payload = obj_request.GetRawData_InBytes();

            // The payload must be set before GroupMessageAdd so that it attaches to the Request.
            this.ObjController.SetMessagePayload(request_payload);

            //Add request message to group
            this.ObjController.GroupMessageAdd(MsgType.REQUEST, SpecRevision.PD_SPEC_VER_2_0, SOP_TYPE.SOP, false, 500);

            //Send group message
            this.ObjController.GroupMessageConfigure(FwMsgCfgType.IMMEDIATE_START_OR_PRIOR_TO_CAPTURE);

            //Wait till PD Capture
            this.ObjController.WaitFor(15000);

            this.ObjController.Detach(ControllerPort.PORT1);
            this.ObjController.WaitFor(2000);

            //Validate
            List<PDMessage> pdMessages = this.ObjController.GetMessages(ControllerPort.PORT1);

            // The Request is expected to bring Accept. Here the argument after the port is 1,
            // while the other scripts pass 0.
            string passFail = this.ObjController.ApiHelper.ValidatePDMessageResponse(pdMessages, MsgType.REQUEST, MsgType.ACCEPT_MSG, true, ControllerPort.PORT1, 1, SOP_TYPE.SOP, 0, "TG3_TS9_DataValidMessage_PD_2_0", SpecRevision.PD_SPEC_VER_2_0);

            //Update the VBUS voltage to PD Message list
            this.ObjController.UpdateVoltageToPDMessage(ControllerPort.PORT1);

            //Save test result and PD packets to CSV format
            this.ObjController.SaveTestResultAndPDPacketInCSV("TG3_TS9_DataValidMessage_PD_2_0");

            //Save the PD tracefile
            this.ObjController.SaveHTMLForPDPackets(this.ReportPath, this.TestName, this.TestID, false);

            this.ObjController.GroupMessageClear();
            this.ObjController.WaitFor(5000);

            //Detach and stop capture
            this.ObjController.Detach(ControllerPort.PORT1);
            this.ObjController.StopCapture(5000);

            System.Console.WriteLine("TG3_TS9_DataValidMessage_PD_2_0_End");
        }
    }
}
