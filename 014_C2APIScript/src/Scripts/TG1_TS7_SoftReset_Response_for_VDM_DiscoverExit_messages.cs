/*
 * Runs one PD test in which the tester, in SrcDfpTest mode, expects a Vendor_Defined Exit_Mode
 * message from the DUT and replies to it with Soft_Reset, then grades the captured exchange.
 * Capture starts first. Cable type, controller mode and the Tester group-message setup are all in
 * place before Attach. After a detach, the captured messages are searched for the first SOP
 * Vendor_Defined message and for a Soft_Reset reply to it. The outcome is one of Pass,
 * NotExecuted, Fail or Inconclusive. Messages, HTML and the result are then saved, and the group
 * is cleared before the final detach and StopCapture.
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
    class TG1_TS7_SoftReset_Response_for_VDM_DiscoverExit_messages : TestScript
    {
        #region "Constructor"
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override BrivatraC2Controller ObjController { get; set; }
        public TG1_TS7_SoftReset_Response_for_VDM_DiscoverExit_messages()
        {

        }
        public TG1_TS7_SoftReset_Response_for_VDM_DiscoverExit_messages(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            ReportPath = reportPath;
            TestName = "TG1_TS7_SoftReset_Response_for_VDM_DiscoverExit_messages";
            TestID = "TG1_TS7";
        }
        #endregion

        #region "RunTest"
        public override void RunTest()
        {
            Console.WriteLine("TG1_TS7_SoftReset_Response_for_VDM_DiscoverExit_messages Execution started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All,"Test Name: " + this.GetType().Name);

            // The result starts with an empty description. Every branch below sets both a
            // TestResult and a description, and SaveTestResultInCSV writes it out near the end.
            PDTestResult objPDTestResult = new PDTestResult("TG1_TS7_SoftReset_Response_for_VDM_DiscoverExit_messages", "");

            //Add Channels to plot
            List<MeasurementChannel> lstMeasCH = null;
            // Clearing first keeps channels from an earlier script out of the plot. Only the list
            // returned by the last AddPlotDisplayList call is passed to StartCapture.
            ObjController.ClearPlotDisplayList();
            lstMeasCH = ObjController.AddPlotDisplayList(MeasurementChannel.VBUSVoltage);
            lstMeasCH = ObjController.AddPlotDisplayList(MeasurementChannel.IBUSCurrent);

            //Sequence of operation
            ObjController.ResetController();
            ObjController.StartCapture(lstMeasCH, 1000, false, true, true, 1, UP);
            ObjController.Detach(UP);
            ObjController.WaitFor(1000);
            ObjController.SetCableType((int)ObjApiHelper.Cable_Type, UP);
            ObjController.SetControllerMode(ControllerMode.SrcDfpTest, UP);
            ObjController.WaitFor(1000);
            // The group is cleared and configured with FwMsgCfgType.Tester before Attach, so the
            // setup is already in place when traffic starts.
            ObjController.GroupMessageClear();
            ObjController.GroupMessageConfigure(FwMsgCfgType.Tester);
            ObjController.Attach(UP);
            ObjController.WaitFor(1000);
            // Messages are read only after Detach and a 2 s wait, so the list covers the whole
            // attached session.
            ObjController.Detach(UP);
            ObjController.WaitFor(2000);
            List<PDMessage> capMsg = ObjController.GetMessages(UP, true);
            int globalIndex = 0;
            int sopHeaderPacketIndex = 0;
            // Both indexes start at 0, so the search starts at the beginning of the capture for an
            // SOP Vendor_Defined message. A null result means none was found.
            PDMessage VDMessage = ObjController.ApiHelper.GetInitiatePDMessage(capMsg, MsgType.Vendor_Defined, false, globalIndex, SOP_TYPE.SOP, sopHeaderPacketIndex);
            if (VDMessage != null && VDMessage.msgType == MsgType.Vendor_Defined)
            {                
                // Only an Exit_Mode command goes on to the reply check; any other VDM command is
                // graded Fail against the DUT.
                if (VDMessage != null && VDMessage.vdmCmd == VDM_CMD.Exit_Mode)
                {
                    // Pass requires a reply of exactly Soft_Reset. A different reply, or none at
                    // all, gives NotExecuted with a description that puts the outcome on the
                    // tester side.
                    PDMessage responseMessage = ObjController.ApiHelper.GetResponsePDMessage(capMsg, VDMessage, MsgType.Vendor_Defined, MsgType.Soft_Reset, false, 0, SOP_TYPE.SOP, 0, "");
                    if (responseMessage != null && responseMessage.msgType == MsgType.Soft_Reset)
                    {
                        objPDTestResult.UpdateTestResult(TestResult.Pass);
                        objPDTestResult.UpdateTestDesc(string.Format("Tester initiated {0} Message for VDM Exit_Mode message #{1}", responseMessage.GetMessageName(), responseMessage.ActualGlobalIndex));
                    }
                    else
                    {
                        objPDTestResult.UpdateTestResult(TestResult.NotExecuted);
                        if (responseMessage != null)
                        {
                            objPDTestResult.UpdateTestDesc(string.Format("Tester responded with for Invalid message:{0} #{1}", responseMessage.GetMessageName(), responseMessage.ActualGlobalIndex));
                        }
                        else
                        {
                            objPDTestResult.UpdateTestDesc(string.Format("Tester failed to inject the Error Message(SoftReset) for {0}", VDMessage.GetMessageName(), VDMessage.ActualGlobalIndex));
                        }
                    }
                }
                else
                {
                    objPDTestResult.UpdateTestResult(TestResult.Fail);
                    objPDTestResult.UpdateTestDesc(string.Format("DUT did not initiate the VDM Exit_Mode message{0}",VDMessage.GetMessageName(),VDMessage.ActualGlobalIndex));
                }
            }
            else
            {
                // With no Vendor_Defined message at all, the case under test never arose, so the
                // grade is Inconclusive rather than Fail.
                objPDTestResult.UpdateTestResult(TestResult.Inconclusive);
                objPDTestResult.UpdateTestDesc("DUT did not initiate SOP type VendorDefined message");
            }
            // The messages are fetched again after UpdateVoltageToPDMessage, so the CSV gets the
            // refreshed list. The grading above used the first read.
            ObjController.WaitFor(2000);
            ObjController.UpdateVoltageToPDMessage(UP);
            capMsg = ObjController.GetMessages(UP, true);
            ObjController.SaveTestPDPacketInCSV(capMsg, "TG1_TS7_SoftReset_Response_for_VDM_DiscoverExit_messages");
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
            ObjController.SaveTestResultInCSV(objPDTestResult);
            // The group is cleared before the final Detach and StopCapture, so no configured
            // messages stay behind for the next script.
            ObjController.GroupMessageClear();
            ObjController.WaitFor(5000);
            ObjController.Detach(UP);
            ObjController.StopCapture(5000);
            Console.WriteLine("TG1_TS7_SoftReset_Response_for_VDM_DiscoverExit_messages Execution End");
        }
        #endregion
    }
}
