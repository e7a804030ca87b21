/*
 * Sends six control messages from the tester after Attach and checks that the DUT rejects each in
 * the expected way, all in one capture. Get_Source_Cap_Extended, Alert, Psy_Ready, GotoMin and
 * Src_Info are each expected to get Not_Supported, and Ping is expected to get Soft_Reset. Setup
 * follows a fixed order: capture, detach, mode, cable type, attach, then the group. After Detach,
 * the messages are read and validated, voltages are attached, and results are saved before
 * cleanup.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;
using USB_PDModule;
using IxneRio;
using BeltaRex;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System.Linq;

namespace C2APIScript.Scripts
{
    class TG3_TS2_ControlInvalidMessage : TestScript
    {
        #region "Constructor"
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override BrivatraC2Controller ObjController { get; set; }
        public TG3_TS2_ControlInvalidMessage()
        {

        }
        public TG3_TS2_ControlInvalidMessage(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            ReportPath = reportPath;
            TestName = "TG3_TS2_ControlInvalidMessage";
            TestID = "TG3_TS2";
        }
        public override void RunTest()
        {
            Console.WriteLine("TG3_TS2_ControlInvalidMessage_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, "Test Name: " + this.GetType().Name);

            List<MeasurementChannel> lstMeasCH = null;
            // The return value of ClearPlotDisplayList is assigned as well, but only the last
            // AddPlotDisplayList result reaches StartCapture.
            lstMeasCH = ObjController.ClearPlotDisplayList();
            lstMeasCH = ObjController.AddPlotDisplayList(MeasurementChannel.VBUSVoltage);
            lstMeasCH = ObjController.AddPlotDisplayList(MeasurementChannel.IBUSCurrent);
            //Sequence of operation
            ObjController.ResetController();
            ObjController.StartCapture(lstMeasCH, 1000, false,true,true,1,UP);
            ObjController.Detach(UP);
            ObjController.SetControllerMode(ControllerMode.SrcDfpTest, UP);
            ObjController.WaitFor(1000);
            ObjController.SetCableType((int)ObjApiHelper.Cable_Type, UP);
            ObjController.Attach(UP);
            ObjController.WaitFor(5000);
            // Clearing the group before adding messages keeps any earlier group out of this run.
            ObjController.GroupMessageClear();
            //Add all the message to the Group message
            ObjController.GroupMessageAdd(MsgType.Get_Source_Cap_Extended, SpecRevision.Rev_2_0);
            ObjController.GroupMessageAdd(MsgType.Alert, SpecRevision.Rev_2_0);
            ObjController.GroupMessageAdd(MsgType.Ping, SpecRevision.Rev_2_0);    //Send ping
            ObjController.GroupMessageAdd(MsgType.Psy_Ready, SpecRevision.Rev_2_0);    //send Ready
            ObjController.GroupMessageAdd(MsgType.GotoMin, SpecRevision.Rev_2_0); //Send GotoMin
            ObjController.GroupMessageAdd(MsgType.Src_Info, SpecRevision.Rev_2_0);  
            //Configure the message and send (OnlyTester):
            ObjController.GroupMessageConfigure(FwMsgCfgType.OnlyTester);
            // The 15 s wait gives the tester time to send the whole group and collect replies
            // before Detach.
            ObjController.WaitFor(15000);
            //Validate the result
            ObjController.Detach(UP);
            ObjController.WaitFor(2000);
            // Messages are read after Detach and a 2 s wait, so the list covers the whole session.
            List<PDMessage> pdCapMsgLst = ObjController.GetMessages(UP, true);
            string result = ObjController.ApiHelper.ValidatePDMessageResponse(pdCapMsgLst, MsgType.Get_Source_Cap_Extended, MsgType.Not_Supported, true, UP, 0, SOP_TYPE.SOP, 0, "TG3_TS2_ControlInvalidMessage");
            result = ObjController.ApiHelper.ValidatePDMessageResponse(pdCapMsgLst, MsgType.Alert, MsgType.Not_Supported, true, UP, 0, SOP_TYPE.SOP, 0, "TG3_TS2_ControlInvalidMessage");
            // Ping is the only request here whose expected reply is Soft_Reset rather than
            // Not_Supported.
            result = ObjController.ApiHelper.ValidatePDMessageResponse(pdCapMsgLst, MsgType.Ping, MsgType.Soft_Reset, true, UP, 0, SOP_TYPE.SOP, 0, "TG3_TS2_ControlInvalidMessage");
            result = ObjController.ApiHelper.ValidatePDMessageResponse(pdCapMsgLst, MsgType.Psy_Ready, MsgType.Not_Supported, true, UP, 0, SOP_TYPE.SOP, 0, "TG3_TS2_ControlInvalidMessage");
            result = ObjController.ApiHelper.ValidatePDMessageResponse(pdCapMsgLst, MsgType.GotoMin, MsgType.Not_Supported, true, UP, 0, SOP_TYPE.SOP, 0, "TG3_TS2_ControlInvalidMessage");
            result = ObjController.ApiHelper.ValidatePDMessageResponse(pdCapMsgLst, MsgType.Src_Info, MsgType.Not_Supported, true, UP, 0, SOP_TYPE.SOP, 0, "TG3_TS2_ControlInvalidMessage");
            // Voltages are attached to the messages before the CSV and HTML outputs are saved from
            // them.
            ObjController.UpdateVoltageToPDMessage(UP);
            ObjController.SaveTestResultAndPDPacketInCSV("TG3_TS2_ControlInvalidMessage", UP);

            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
            // The group is cleared before the final Detach and StopCapture, so no configured
            // messages stay behind for the next script.
            ObjController.GroupMessageClear();
            ObjController.WaitFor(5000);
            ObjController.Detach(UP);
            ObjController.StopCapture(5000);
            Console.WriteLine("TG3_TS2_ControlInvalidMessage_End");
        }
        #endregion
    }
}
