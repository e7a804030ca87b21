/*
 * Checks how the unit under test answers one unstructured vendor-defined message on Port1. No
 * message group is configured: RunTest attaches, sends the message directly with
 * SendVendorDefinedMessage, waits, detaches and then reads the capture. The message to grade comes
 * from a lookup with index 0 and preMsgIndex 0. A reply of Not_Supported or Vendor_Defined passes,
 * and a missing tester message gives NotApplicable. Afterwards UpdateVoltageToPDMessage runs and
 * the capture is read again. That list is saved to CSV and HTML, and the single result is written
 * to CSV.
 */
using System;
using SelvaDex;
using System.Collections.Generic;
using TestCaseHelper;
using AppFrameWork;
using IxneRio;
using NorveVo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BeltaRex;

namespace C2APIScript.Scripts
{
    class TG1_TS2_UnstructuredVDMMessge : TestScript
    {
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }

        public override ApiHelper ObjApiHelper { get; set; }
        public override BrivatraC2Controller ObjController { get; set; }

        public TG1_TS2_UnstructuredVDMMessge()
        {

        }

        /// <summary>
        /// Sets the shared controller, helper and report folder, plus the fixed name and ID that
        /// the HTML save at the end uses.
        /// </summary>
        public TG1_TS2_UnstructuredVDMMessge(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            this.ReportPath = reportPath;
            this.TestName = "TG1_TS2_UnstructuredVDMMessge";
            this.TestID = "TG1_TS2";

        }
        public override void RunTest()
        {
            Console.WriteLine("TG1_TS2_UnstructuredVDMMessge_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFile1, "Test Name: " + this.GetType().Name);

            PDTestResult objTest = new PDTestResult("TG1_TS2_UnstructuredVDMMessge", "");

            //*************Capture Config*********************   
            List<MeasurementChannel> plotChList = null;
            // plotChList keeps only the value returned by the last AddPlotDisplayList call, and
            // that list is what StartCapture receives.
            plotChList = ObjController.ClearPlotDisplayList();
            plotChList = ObjController.AddPlotDisplayList(MeasurementChannel.Channel_CC1);
            plotChList = ObjController.AddPlotDisplayList(MeasurementChannel.Channel_VBUS);
            ObjController.ResetController();
            ObjController.StartCapture(plotChList, 1000, false, true, true, 1, ControllerPort.Port1, false);
            // Here the cable type is set right after capture starts and before Detach and the mode
            // change.
            ObjController.SetCableType(ObjApiHelper.Cable_Type, ControllerPort.Port1);
            ObjController.Detach(ControllerPort.Port1);
            ObjController.SetControllerMode(ControllerMode.PD_Provider, ControllerPort.Port1);
            ObjController.WaitFor(1000);
            // The group is cleared before Attach, so no configured group entries are applied while
            // this script runs.
            ObjController.GroupMessageClear();
            ObjController.Attach(ControllerPort.Port1);
            ObjController.WaitFor(1000);
            VendorDefinedMessage vdmMessage = new VendorDefinedMessage();
            // AddUnstructuredVDM(1, 0, true) builds the message, and it is sent on SOP 1 second
            // after Attach. Detach follows 2 seconds after sending.
            vdmMessage.AddUnstructuredVDM(1, 0, true);
            ObjController.SendVendorDefinedMessage(vdmMessage, SOP_TYPE.SOP, ControllerPort.Port1);
            ObjController.WaitFor(2000);
            ObjController.Detach(ControllerPort.Port1);
            ObjController.WaitFor(2000);
            List<PDMessage> plist = ObjController.GetMessages(ControllerPort.Port1, true);
            int index = 0;
            // preMsgIndex is fixed at 0 here rather than looked up, unlike the structured-message
            // script, which searches for Source_Capabilities first.
            int preMsgIndex = 0;
            PDMessage mymsg = ObjController.ApiHelper.GetInitiatePDMessage(plist, MsgType.Vendor_Defined, true, index, SOP_TYPE.SOP, preMsgIndex);
            if (mymsg != null && mymsg.msgType == MsgType.Vendor_Defined)
            {
                // The expected response type passed in is Not_Supported, but the check below also
                // accepts a Vendor_Defined reply. Any other message fails with its name and global
                // index, and no reply fails with "UUT fail to respond".
                var acceptmsg = ObjController.ApiHelper.GetResponsePDMessage(plist, mymsg, MsgType.Vendor_Defined, MsgType.Not_Supported, true, index, SOP_TYPE.SOP,0,"");
                if (acceptmsg != null && (acceptmsg.msgType == MsgType.Not_Supported || acceptmsg.msgType == MsgType.Vendor_Defined))
                {
                    objTest.UpdateTestResult(TestResult.Pass);
                    objTest.UpdateTestDesc(string.Format("UUT responded with {0} #{1}", acceptmsg.GetMessageName(), acceptmsg.ActualGlobalIndex));
                }
                else
                {
                    objTest.UpdateTestResult(TestResult.Fail);
                    if (acceptmsg != null)
                    {
                        objTest.UpdateTestDesc(string.Format("UUT responded with invalid message:{0} #{1}", acceptmsg.GetMessageName(), acceptmsg.ActualGlobalIndex));
                    }
                    else
                    {
                        objTest.UpdateTestDesc("UUT fail to respond");
                    }
                }
            }
            else
            {
                objTest.UpdateTestResult(TestResult.NotApplicable);
                objTest.UpdateTestDesc("Tester did not initiate the required message");
            }


            // After grading, UpdateVoltageToPDMessage runs and the capture is read again. The
            // packet CSV gets this second list.
            ObjController.WaitFor(2000);
            ObjController.UpdateVoltageToPDMessage(ControllerPort.Port1);
            plist = null;
            plist = ObjController.GetMessages(ControllerPort.Port1, true);
            ObjController.SaveTestPDPacketInCSV(plist, "TG1_TS2_UnstructuredVDMMessge");
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
            // objTest is saved on its own as the single result, with no parent and sub-result
            // grouping.
            ObjController.SaveTestResultInCSV(objTest);
            ObjController.GroupMessageClear();
            ObjController.WaitFor(5000);
            ObjController.Detach(ControllerPort.Port1);
            ObjController.StopCapture(5000);
            Console.WriteLine("TG1_TS2_UnstructuredVDMMessge_End");
        }

    }
}
