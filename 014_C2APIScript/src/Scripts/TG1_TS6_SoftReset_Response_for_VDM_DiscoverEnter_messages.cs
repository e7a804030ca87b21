/*
 * Checks on controller port 2, with the tester set as sink, that a SoftReset comes back when the
 * device under test starts a VDM exchange with the DiscoverEnter command on SOP; the report texts
 * call this exchange Enter_Mode. It resets the controller, starts a capture, configures group
 * FwMsgCfg_2 and runs one attach/detach cycle. The captured packets are then searched for the
 * initiating vendor-defined message and its response. A Pass, Warning, Fail or NotDone verdict is
 * recorded, packets go to CSV and HTML, and the verdict goes to CSV before teardown.
 */
using AppFrameWork;
using IxneRio;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using System.Runtime;
using System.Threading;

namespace C2APIScript.Scripts
{
    /// <summary>
    /// Reports under TestID TG1_TS6 and uses port 2 only.
    /// </summary>
    class TG1_TS6_SoftReset_Response_for_VDM_DiscoverEnter_messages : TestScript
    {
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override BrivatraC2Controller ObjController { get; set; }

        /// <summary>
        /// Leaves every property unset; RunTest and the HTML report need the values that the
        /// three-argument constructor assigns.
        /// </summary>
        public TG1_TS6_SoftReset_Response_for_VDM_DiscoverEnter_messages()
        {

        }

        /// <summary>
        /// Stores the shared controller, helper and report folder, and fixes the name and ID passed
        /// to the CSV and HTML output.
        /// </summary>
        public TG1_TS6_SoftReset_Response_for_VDM_DiscoverEnter_messages(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            this.ReportPath = reportPath;

            this.TestName = "TG1_TS6_SoftReset_Response_for_VDM_DiscoverEnter_messages";
            this.TestID = "TG1_TS6";
        }

        /// <summary>
        /// Follows the same order as the SVID and DiscoverMode scripts; only the required VDM
        /// command and the report texts differ.
        /// </summary>
        public override void RunTest()
        {

            Console.WriteLine("TG1_TS6_SoftReset_Response_for_VDM_DiscoverEnter_messages Execution started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Monitor, "Test Name: " + GetType().Name);
            PDTestResult TestResults = new PDTestResult("TG1_TS6_SoftReset_Response_for_VDM_DiscoverEnter_messages", "");
            List<MeasurementChannel> lstAvailablePlotDisplay = null;

            //Tester Specific
            this.ObjController.ClearPlotDisplayList();
            // Each call overwrites lstAvailablePlotDisplay, so StartCapture receives the list
            // returned by the Chan1 call.
            lstAvailablePlotDisplay = ObjController.AddPlotDisplayList(MeasurementChannel.Cc2);
            lstAvailablePlotDisplay = ObjController.AddPlotDisplayList(MeasurementChannel.Chan1);
            // The controller is reset before the capture starts, and the port is detached before
            // the cable type and sink mode are set.
            this.ObjController.ResetController();
            this.ObjController.StartCapture(lstAvailablePlotDisplay, 1000, false, true, true, 1, ControllerPort.Port_2, false);
            this.ObjController.Detach(ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);
            ObjController.SetCableType((int)ObjApiHelper.Cable_Type, ControllerPort.Port_2);
            // Controller Mode as Sink
            this.ObjController.SetControllerMode(ControllerMode.ModeSink, ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);

            //Initiator Message configuration:-------
            this.ObjController.GroupMessageClear();
            // Group messages are cleared and FwMsgCfg_2 is applied before Attach, so the
            // configuration is in place for the single connection.
            this.ObjController.GroupMessageConfigure(FwMsgCfgType.FwMsgCfg_2);

            // One connection of about 1000 ms, followed by 2000 ms after detach, is all the
            // traffic the verdict is drawn from.
            this.ObjController.Attach(ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);

            this.ObjController.Detach(ControllerPort.Port_2);
            this.ObjController.WaitFor(2000);

            //Collecting the messages from the Controller
            List<PDMessage> ObjMessages = this.ObjController.GetMessages(ControllerPort.Port_2, true);

            //Getting the Initiation Message CMD
            int iDataGroupId = 0;
            int actualMsgHeadGlobIndex = 0;
            PDMessage objInitiateMsg = this.ObjController.ApiHelper.GetInitiatePDMessage(ObjMessages, MsgType.DataVenderDefined, false, 0, SOP_TYPE.SOP, 0);
            // First check: without a vendor-defined message on SOP, the result is NotDone.
            if (objInitiateMsg != null && objInitiateMsg.msgType == MsgType.DataVenderDefined)
            {
                // Second check: the message must carry DiscoverEnter. Any other VDM command gives
                // Fail, reported as a missing Enter_Mode message.
                if (objInitiateMsg != null && objInitiateMsg.vdmCmd == VDM_CMD.DiscoverEnter)
                {
                    //Getting the Response message
                    PDMessage oGoodMsg = this.ObjController.ApiHelper.GetResponsePDMessage(ObjMessages, objInitiateMsg, MsgType.DataVenderDefined, MsgType.SoftReset, false, iDataGroupId, SOP_TYPE.SOP, actualMsgHeadGlobIndex, "");

                    // A SoftReset response is Pass; any other response, or none, is Warning, with
                    // text naming the wrong message or saying the SoftReset was not injected.
                    if (oGoodMsg != null && oGoodMsg.msgType == MsgType.SoftReset)
                    {
                        TestResults.UpdateTestResult(TestResult.Pass);
                        TestResults.UpdateTestDesc(string.Format("Tester initiated {0} Message for VDM Enter_Mode message #{1}", oGoodMsg.GetMessageName(), oGoodMsg.ActualGlobalIndex), -1, false);
                    }
                    else
                    {
                        TestResults.UpdateTestResult(TestResult.Warning);
                        if (oGoodMsg != null)
                        {
                            TestResults.UpdateTestDesc(string.Format("Tester responded with for Invalid message:{0} #{1}", oGoodMsg.GetMessageName(), oGoodMsg.ActualGlobalIndex), -1, false);
                        }
                        else
                        {
                            TestResults.UpdateTestDesc(string.Format("Tester failed to inject the Error Message(SoftReset) for {0}", objInitiateMsg.GetMessageName(), objInitiateMsg.ActualGlobalIndex), -1, false);
                        }
                    }
                }
                else
                {
                    TestResults.UpdateTestResult(TestResult.Fail);
                    TestResults.UpdateTestDesc(string.Format("DUT did not initiate the VDM Enter_Mode message{0}", objInitiateMsg.GetMessageName(), objInitiateMsg.ActualGlobalIndex), -1, false);
                }
            }
            else
            {
                TestResults.UpdateTestResult(TestResult.NotDone);
                TestResults.UpdateTestDesc("DUT did not initiate SOP type VendorDefined message", -1, false);
            }

            // UpdateVoltageToPDMessage runs before the second GetMessages, so the list written to
            // CSV is fetched after that update.
            this.ObjController.WaitFor(2000);
            //Update Current & Voltage in PDMessages
            this.ObjController.UpdateVoltageToPDMessage(ControllerPort.Port_2);
            ObjMessages = this.ObjController.GetMessages(ControllerPort.Port_2, true);
            //Save PD data packet in CSV file
            this.ObjController.SaveTestPDPacketInCSV(ObjMessages, "TG1_TS6_SoftReset_Response_for_VDM_DiscoverEnter_messages");

            //Save cap html report for the above data packet
            this.ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);

            //Save test result in CSV file
            this.ObjController.SaveTestResultInCSV(TestResults);

            // Teardown: group messages are cleared, the port is detached after a 5000 ms wait, and
            // capture stops with 5000 as its argument; the controller link stays open.
            this.ObjController.GroupMessageClear();

            this.ObjController.WaitFor(5000);
            this.ObjController.Detach(ControllerPort.Port_2);

            this.ObjController.StopCapture(5000);
            Console.WriteLine("TG1_TS6_SoftReset_Response_for_VDM_DiscoverEnter_messages Execution End");

        }
    }
}
