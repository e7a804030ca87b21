/*
 * Checks on controller port 2, with the tester set as sink, that a SoftReset comes back when the
 * device under test starts a VDM exchange with the DiscoverId command on SOP. It resets the
 * controller and starts a capture. It then sets up a soft-reset response for VDM messages together
 * with group FwMsgCfg_2 and runs one attach/detach cycle. The captured packets are searched for
 * the initiating message and its response, and a Pass, Warning, Fail or NotDone verdict is
 * recorded. Packets are saved to CSV and HTML and the verdict to CSV. The port is then detached
 * and capture stopped.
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
    /// Shares TestID TG1_TS3 with the all-VDM script, so both report under the same ID.
    /// </summary>
    class TG1_TS3_SoftReset_Response_for_VDM_DiscoverID_messages : TestScript
    {
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override BrivatraC2Controller ObjController { get; set; }

        /// <summary>
        /// Leaves every property unset; RunTest and the HTML report depend on values that only the
        /// three-argument constructor assigns.
        /// </summary>
        public TG1_TS3_SoftReset_Response_for_VDM_DiscoverID_messages()
        {

        }

        /// <summary>
        /// Stores the shared controller and helper, and the folder later passed to
        /// SaveHTMLForPDPackets along with the fixed name and ID.
        /// </summary>
        public TG1_TS3_SoftReset_Response_for_VDM_DiscoverID_messages(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            this.ReportPath = reportPath;

            this.TestName = "TG1_TS3_SoftReset_Response_for_VDM_DiscoverID_messages";
            this.TestID = "TG1_TS3";
        }

        /// <summary>
        /// Steps run in a fixed order: setup, configuration, one connection cycle, verdict, then
        /// saving and teardown.
        /// </summary>
        public override void RunTest()
        {

            Console.WriteLine("TG1_TS3_SoftReset_Response_for_VDM_DiscoverID_messages Execution started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Monitor, "Test Name: " + GetType().Name);
            PDTestResult TestResults = new PDTestResult("TG1_TS3_SoftReset_Response_for_VDM_DiscoverID_messages", "");
            List<MeasurementChannel> lstAvailablePlotDisplay = null;

            //Tester Specific
            this.ObjController.ClearPlotDisplayList();
            // Each AddPlotDisplayList call overwrites lstAvailablePlotDisplay, so StartCapture
            // receives the list returned by the Chan1 call.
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
            // This call sits after GroupMessageClear, so that clear does not wipe it, and before
            // GroupMessageConfigure. Of the scripts here, only this one makes this call. The
            // arguments 1 and 5 are passed as they stand.
            this.ObjController.ConfigureSoftResetResponseForVDMMsg(1, SOP_TYPE.SOP, 5);
            this.ObjController.GroupMessageConfigure(FwMsgCfgType.FwMsgCfg_2);

            // One connection held for about 2000 ms, plus the 2000 ms wait after detach, is all
            // the traffic the verdict is drawn from.
            this.ObjController.Attach(ControllerPort.Port_2);
            this.ObjController.WaitFor(2000);

            this.ObjController.Detach(ControllerPort.Port_2);
            this.ObjController.WaitFor(2000);

            //Collecting the messages from the Controller
            List<PDMessage> ObjMessages = this.ObjController.GetMessages(ControllerPort.Port_2, true);

            //Getting the Initiation Message CMD
            int iDataGroupId = 0;
            int actualMsgHeadGlobIndex = 0;
            // The message is looked up on SOP, the same type the soft reset response was
            // configured with.
            PDMessage objInitiateMsg = this.ObjController.ApiHelper.GetInitiatePDMessage(ObjMessages, MsgType.DataVenderDefined, false, 0, SOP_TYPE.SOP, 0);
            // First check: a vendor-defined message on SOP must be present; otherwise the result
            // is NotDone.
            if (objInitiateMsg != null && objInitiateMsg.msgType == MsgType.DataVenderDefined)
            {
                // Second check: the message must carry the DiscoverId command. Any other VDM
                // command gives Fail, without searching for a response.
                if (objInitiateMsg != null && objInitiateMsg.vdmCmd == VDM_CMD.DiscoverId)
                {
                    //Getting the Response message
                    PDMessage oGoodMsg = this.ObjController.ApiHelper.GetResponsePDMessage(ObjMessages, objInitiateMsg, MsgType.DataVenderDefined, MsgType.SoftReset, false, iDataGroupId, SOP_TYPE.SOP, actualMsgHeadGlobIndex, "");

                    // A SoftReset response is Pass. Any other response, or none, is recorded as
                    // Warning rather than Fail, with text naming the wrong message or saying the
                    // SoftReset was not injected.
                    if (oGoodMsg != null && oGoodMsg.msgType == MsgType.SoftReset)
                    {
                        TestResults.UpdateTestResult(TestResult.Pass);
                        TestResults.UpdateTestDesc(string.Format("Tester initiated {0} Message for VDM Discover_ID message #{1}", oGoodMsg.GetMessageName(), oGoodMsg.ActualGlobalIndex), -1, false);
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
                    TestResults.UpdateTestDesc(string.Format("DUT did not initiate the VDM Discover_ID message{0}", objInitiateMsg.GetMessageName(), objInitiateMsg.ActualGlobalIndex), -1, false);
                }
            }
            else
            {
                TestResults.UpdateTestResult(TestResult.NotDone);
                TestResults.UpdateTestDesc("DUT did not initiate SOP type VendorDefined message", -1, false);
            }

            // UpdateVoltageToPDMessage runs before the second GetMessages, so the list fetched
            // afterwards is the one written to CSV.
            this.ObjController.WaitFor(2000);
            //Update Current & Voltage in PDMessages
            this.ObjController.UpdateVoltageToPDMessage(ControllerPort.Port_2);
            ObjMessages = this.ObjController.GetMessages(ControllerPort.Port_2, true);
            //Save PD data packet in CSV file
            this.ObjController.SaveTestPDPacketInCSV(ObjMessages, "TG1_TS3_SoftReset_Response_for_VDM_DiscoverID_messages");

            //Save cap html report for the above data packet
            this.ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);

            //Save test result in CSV file
            this.ObjController.SaveTestResultInCSV(TestResults);

            // Teardown: group messages are cleared, the port is detached after a 5000 ms wait, and
            // capture is stopped with 5000 as its argument.
            this.ObjController.GroupMessageClear();

            this.ObjController.WaitFor(5000);
            this.ObjController.Detach(ControllerPort.Port_2);

            this.ObjController.StopCapture(5000);
            // Unlike the all-VDM script, this one leaves the controller link open at the end.
            Console.WriteLine("TG1_TS3_SoftReset_Response_for_VDM_DiscoverID_messages Execution End");

        }
    }
}
