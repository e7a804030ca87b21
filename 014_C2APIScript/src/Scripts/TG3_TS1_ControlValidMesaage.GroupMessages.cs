/*
 * Sends a group of seven control messages from the tester after Attach and checks the DUT's reply
 * to each one in a single capture. The expected pairs are Dr_Swap to Accept, Get_Source_Cap to
 * Not_Supported, Import_SRC_Cap to Accept, Get_Sink_Cap to Not_Supported, Export_Sink_Cap to
 * Sink_Capability, Vconn_Swap to Wait and Pr_Swap to Reject. The group is built and sent only once
 * the link is attached. Messages are read after Detach, then validated, saved to CSV and HTML, and
 * the trace file is written after capture stops.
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
    class TG3_TS1_ControlValidMesaage : TestScript
    {
        #region "Constructor"
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override BrivatraC2Controller ObjController { get; set; }
        public TG3_TS1_ControlValidMesaage()
        {

        }
        public TG3_TS1_ControlValidMesaage(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            ReportPath = reportPath;
            TestName = "TG3_TS1_ControlValidMesaage";
            TestID = "TG3_TS1";
        }
        public override void RunTest()
        {
            Console.WriteLine("TG3_TS1_ControlValidMesaage_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, "Test Name: " + this.GetType().Name);
            List<MeasurementChannel> lstMeasCH = null;
            // Clearing first keeps earlier channels out of the plot. Only the list from the last
            // AddPlotDisplayList call is passed to StartCapture.
            ObjController.ClearPlotDisplayList();
            lstMeasCH = ObjController.AddPlotDisplayList(MeasurementChannel.VBUSVoltage);
            lstMeasCH = ObjController.AddPlotDisplayList(MeasurementChannel.IBUSCurrent);
            //Sequence of operation
            ObjController.ResetController();
            ObjController.StartCapture(lstMeasCH, 1000, false, true, true, 1, UP);
            ObjController.Detach(UP);
            // Here the mode is set before the cable type. The group is built only after Attach and
            // a 5 s wait, so the messages go out while attached.
            ObjController.SetControllerMode(ControllerMode.SrcDfpTest, UP);
            ObjController.WaitFor(1000);
            ObjController.SetCableType((int)ObjApiHelper.Cable_Type, UP);
            ObjController.Attach(UP);
            ObjController.WaitFor(5000);
            ObjController.GroupMessageClear();
            // All seven messages use SpecRevision.Rev_2_0, and they are added in the same order in
            // which they are validated below.
            ObjController.GroupMessageAdd(MsgType.Dr_Swap, SpecRevision.Rev_2_0);
            ObjController.GroupMessageAdd(MsgType.Get_Source_Cap, SpecRevision.Rev_2_0);
            ObjController.GroupMessageAdd(MsgType.Import_SRC_Cap, SpecRevision.Rev_2_0);
            ObjController.GroupMessageAdd(MsgType.Get_Sink_Cap, SpecRevision.Rev_2_0);
            ObjController.GroupMessageAdd(MsgType.Export_Sink_Cap, SpecRevision.Rev_2_0);
            ObjController.GroupMessageAdd(MsgType.Vconn_Swap, SpecRevision.Rev_2_0);
            ObjController.GroupMessageAdd(MsgType.Pr_Swap, SpecRevision.Rev_2_0);
            // The OnlyTester configuration is applied after every message has been added. The 15 s
            // wait gives the exchanges time to run before Detach.
            ObjController.GroupMessageConfigure(FwMsgCfgType.OnlyTester);
            ObjController.WaitFor(15000);
            ObjController.Detach(UP);
            ObjController.WaitFor(2000);
            List<PDMessage> pdCapMsgLst = ObjController.GetMessages(UP, true);
            // Each call checks one request against its expected reply in the same captured list,
            // with SOP and both indexes at 0. result is reassigned on every call.
            string result = ObjController.ApiHelper.ValidatePDMessageResponse(pdCapMsgLst, MsgType.Dr_Swap, MsgType.Accept, true, UP, 0, SOP_TYPE.SOP, 0, "TG3_TS1_ControlValidMesaage");
            result = ObjController.ApiHelper.ValidatePDMessageResponse(pdCapMsgLst, MsgType.Get_Source_Cap, MsgType.Not_Supported, true, UP, 0, SOP_TYPE.SOP, 0, "TG3_TS1_ControlValidMesaage");
            result = ObjController.ApiHelper.ValidatePDMessageResponse(pdCapMsgLst, MsgType.Import_SRC_Cap, MsgType.Accept, true, UP, 0, SOP_TYPE.SOP, 0, "TG3_TS1_ControlValidMesaage");
            result = ObjController.ApiHelper.ValidatePDMessageResponse(pdCapMsgLst, MsgType.Get_Sink_Cap, MsgType.Not_Supported, true, UP, 0, SOP_TYPE.SOP, 0, "TG3_TS1_ControlValidMesaage");
            result = ObjController.ApiHelper.ValidatePDMessageResponse(pdCapMsgLst, MsgType.Export_Sink_Cap, MsgType.Sink_Capability, true, UP, 0, SOP_TYPE.SOP, 0, "TG3_TS1_ControlValidMesaage");
            result = ObjController.ApiHelper.ValidatePDMessageResponse(pdCapMsgLst, MsgType.Vconn_Swap, MsgType.Wait, true, UP, 0, SOP_TYPE.SOP, 0, "TG3_TS1_ControlValidMesaage");
            result = ObjController.ApiHelper.ValidatePDMessageResponse(pdCapMsgLst, MsgType.Pr_Swap, MsgType.Reject, true, UP, 0, SOP_TYPE.SOP, 0, "TG3_TS1_ControlValidMesaage");
            // This save takes the test name and UP rather than a result object, and it runs before
            // the HTML report.
            ObjController.SaveTestResultAndPDPacketInCSV("TG3_TS1_ControlValidMesaage", UP);
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
            ObjController.GroupMessageClear();
            ObjController.WaitFor(5000);
            ObjController.Detach(UP);
            ObjController.StopCapture(5000);
            // The trace file is written only after StopCapture, once capture has ended.
            ObjController.SaveTraceFile("TG3_TS1_ControlValidMesaage");


            Console.WriteLine("TG3_TS1_ControlValidMesaage_End");
        }
        #endregion
    }
}
