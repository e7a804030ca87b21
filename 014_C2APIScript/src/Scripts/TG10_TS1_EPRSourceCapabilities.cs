/*
 * Runs an EPR source-capability check on PORT1. The controller is reset and capture started, then
 * the port is detached and set to workflow mode with the helper's cable type. EPR mode is switched
 * on, and an eight-entry fixed-supply capability list plus a hard-reset EPR action are configured
 * before the port is attached for five seconds. After detaching, the PORT1 messages are checked
 * for an extended source capabilities message followed by a request, and trace, CSV and HTML
 * outputs are saved. ObjController and ObjApiHelper must be set, as the three-argument constructor
 * does, before RunTest is called.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;

using SelvaDex;

using NorveVo;
using BeltaRex;
using IxneRio;

namespace C2APIScript.Scripts
{
    class TG10_TS1_EPRSourceCapabilities:TestScript
    {
        #region Properties
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override BrivatraC2Controller ObjController { get; set; }
        #endregion

        #region Constructors
        public TG10_TS1_EPRSourceCapabilities() { }

        public TG10_TS1_EPRSourceCapabilities(BrivatraC2Controller ObjController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = ObjController;
            ObjApiHelper = objApiHelper;
            ReportPath = reportPath;

            this.TestName = "TG10_TS1_EPRSourceCapabilities";
            this.TestID = "TG10_TS1";
        }
        #endregion

        #region RunTest
        public override void RunTest()
        {
            Console.WriteLine("TG10_TS1_EPRSourceCapabilities_Started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FW_WRITE_API_INFO_LOG_ID, "Test Name: " + this.GetType().Name, DebLogIdentifier.DEB_LOG_ID_DEFAULT);
            List<MeasurementChannel> tempMeasChannel = null;



            ObjController.ClearPlotDisplayList();
            // Only the list returned by the second call is passed to StartCapture.
            tempMeasChannel = ObjController.AddPlotDisplayList(MeasurementChannel.CC1_CURRENT);
            tempMeasChannel = ObjController.AddPlotDisplayList(MeasurementChannel.CC1_VOLTAGE);


            ObjController.ResetController();
            ObjController.StartCapture(tempMeasChannel, 1000, false, true, true, 1, ControllerPort.PORT1, false);

               // The port stays detached while EPR mode, capabilities and the EPR action are
               // configured, so all of them are in place before Attach connects it.
               ObjController.Detach(ControllerPort.PORT1);
            
            ObjController.SetControllerMode(ControllerMode.WORKFLOWMODE, ControllerPort.PORT1);

            ObjController.WaitFor(1000);
            ObjController.SetCableType((int)ObjApiHelper.Cable_Type, ControllerPort.PORT1);//Set Cable type as Cable DRP for SRC

          //Source specific steps for EPR goes here
            ObjController.SetEPRMode(true, ControllerPort.PORT1);
            SourceCapability objSrcCap;
            objSrcCap = new SourceCapability(true);
            // Eight fixed-supply entries are added in order: four with non-zero values, three with
            // all-zero arguments in the fifth to seventh positions, and one more non-zero entry in
            // the eighth.
            objSrcCap.AddFixedSupply(100, 300, false, false, false, false, false, false,PeakCurrentCapability.PeakCurNone,true);
            objSrcCap.AddFixedSupply(180, 300, false, false, false, false, false, false, PeakCurrentCapability.PeakCurNone, true);
            objSrcCap.AddFixedSupply(300, 300, false, false, false, false, false, false, PeakCurrentCapability.PeakCurNone, true);
            objSrcCap.AddFixedSupply(400, 300, false, false, false, false, false, false, PeakCurrentCapability.PeakCurNone, true);
            objSrcCap.AddFixedSupply(0, 0, false, false, false, false, false, false, PeakCurrentCapability.PeakCurNone, true);
            objSrcCap.AddFixedSupply(0, 0, false, false, false, false, false, false, PeakCurrentCapability.PeakCurNone, true);
            objSrcCap.AddFixedSupply(0, 0, false, false, false, false, false, false, PeakCurrentCapability.PeakCurNone, true);
            objSrcCap.AddFixedSupply(560, 500, false, false, false, false, false, false, PeakCurrentCapability.PeakCurNone, true);
            // The capability list is handed to the controller only after all eight entries are
            // added; SEND_HARD_RESET is then set as the EPR action for PORT1.
            ObjController.Set_EPR_SourceCap_Configuration(objSrcCap, ControllerPort.PORT1);
            ObjController.SetEPRActionConfiguration(EPRConfig.SEND_HARD_RESET, ControllerPort.PORT1);
            ObjController.WaitFor(2000);

            ObjController.Attach(ControllerPort.PORT1);

            ObjController.WaitFor(5000);

            // The port stays attached for five seconds. Messages are read only after it is
            // detached and a further five seconds pass.
            ObjController.Detach(ControllerPort.PORT1);
            ObjController.WaitFor(5000);
            List<PDMessage> lstMessageRecv1= ObjController.GetMessages(ControllerPort.PORT1,true);
            ObjController.WaitFor(2000);
            // Checks the PORT1 messages for an EXTENDED_SOURCE_CAPABILITIES followed by a REQUEST
            // on SOP, revision 3, with both index arguments 0.
            ObjController.ApiHelper.ValidatePDMessageResponse(lstMessageRecv1, MsgType.EXTENDED_SOURCE_CAPABILITIES, MsgType.REQUEST, true, ControllerPort.PORT1, 0,SOP_TYPE.SOP, 0, "TG3_TS5_ExtendeValidMessage", SpecRevision.REV3);
            ObjController.UpdateVoltageToPDMessage(ControllerPort.PORT1);
            ObjController.GroupMessageClear();

            ObjController.WaitFor(5000);
            // Detach is called a second time after the group is cleared, before capture stops and
            // the trace is saved.
            ObjController.Detach(ControllerPort.PORT1);
            ObjController.WaitFor(5000);
            ObjController.StopCapture(5000);
            ObjController.SaveTraceFile("TG10_TS1_EPRSourceCapabilities");

            ObjController.WaitFor(5000);

            // The result and packet CSV are written for PORT1 after the trace is saved; the HTML
            // report then uses this test's ReportPath, TestName and TestID.
            ObjController.SaveTestResultAndPDPacketInCSV("TG10_TS1_EPRSourceCapabilities", ControllerPort.PORT1);
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
            Console.WriteLine("TG10_TS1_EPRSourceCapabilities_End");
        }

        #endregion

    }
}
