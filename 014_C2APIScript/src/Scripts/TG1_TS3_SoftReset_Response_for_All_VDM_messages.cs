/*
 * Runs one check on controller port 2 with the tester set as sink. It starts a capture and then
 * runs five rounds of the same steps: clear the group messages, configure FwMsgCfg_2, attach, then
 * detach. It then looks in the capture for a vendor-defined message sent on SOP and for a
 * SoftReset sent back in reply. The verdict is stored in one result object, which is then nested
 * inside a second log. The captured packets and that log are written to CSV, and the run ends by
 * disposing the controller link.
 */
using System;
using System.Collections.Generic;
using IxneRio;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;
using Newtonsoft.Json;
using BeltaRex;

namespace C2APIScript.Scripts
{
    /// <summary>
    /// Every run uses port 2 only and reports under TestID TG1_TS3, the same ID the DiscoverID
    /// script uses.
    /// </summary>
    class TG1_TS3_SoftReset_Response_for_All_VDM_messages : TestScript
    {
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override BrivatraC2Controller ObjController { get; set; }

        /// <summary>
        /// Leaves every property unset, so the controller and helper must be assigned before
        /// RunTest, which reads both.
        /// </summary>
        public TG1_TS3_SoftReset_Response_for_All_VDM_messages()
        {

        }

        /// <summary>
        /// Stores the shared controller, helper and report path, and fixes the name under which
        /// results and packet CSV files are saved.
        /// </summary>
        public TG1_TS3_SoftReset_Response_for_All_VDM_messages(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            this.ReportPath = reportPath;

            this.TestName = "TG1_TS3_SoftReset_Response_for_All_VDM_messages";
            this.TestID = "TG1_TS3";
        }

        /// <summary>
        /// Steps run in a fixed order: setup, five connection cycles, verdict, saving, teardown.
        /// The capture is started first so that traffic from every cycle can be read back by
        /// GetMessages.
        /// </summary>
        public override void RunTest()
        {
            Console.WriteLine("TG1_TS3_SoftReset_Response_for_All_VDM_messages Execution started");
            // soloVDMTestLog is the outer log that is written to CSV; vdmTestResults holds the
            // verdict and is added to it only after the verdict is set.
            PDTestResult soloVDMTestLog = new PDTestResult("TG1_TS3_SoftReset_Response_for_All_VDM_messages", "");
            PDTestResult vdmTestResults = new PDTestResult("TG1_TS3_SoftReset_Response_for_All_VDM_messages", "");

            //Tester Specific
            this.ObjController.ClearPlotDisplayList();
            // Selects the CC2 and Chan1 traces for display, but the capture below is started with
            // null rather than with the lists these calls return.
            this.ObjController.AddPlotDisplayList(MeasurementChannel.Cc2);
            this.ObjController.AddPlotDisplayList(MeasurementChannel.Chan1);

            // The capture starts before any Detach or Attach on port 2, so the later connection
            // cycles fall inside it.
            ObjController.StartCapture(null, 1000, false, true, true, 1, ControllerPort.Port_2, false);
            // Detaching and waiting 1000 ms leaves the port disconnected before the cable type and
            // sink mode are set.
            ObjController.Detach(ControllerPort.Port_2);
            ObjController.WaitFor(1000);
            ObjController.SetCableType((int)ObjApiHelper.Cable_Type, ControllerPort.Port_2);
            // Controller Mode as Sink
            this.ObjController.SetControllerMode(ControllerMode.ModeSink, ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);

            //Initiator Message configuration:-------
            this.ObjController.GroupMessageClear();
            // Each cycle clears the group messages and configures FwMsgCfg_2 again before
            // attaching, so every attach starts from the same message setup.
            this.ObjController.GroupMessageConfigure(FwMsgCfgType.FwMsgCfg_2);

            // First of five attach/detach cycles, each holding the connection for about 1000 ms;
            // the captured list therefore spans five separate connections.
            this.ObjController.Attach(ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);
            this.ObjController.Detach(ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);


 
            //Tester specific
            this.ObjController.SetControllerMode(ControllerMode.ModeSink, ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);
            this.ObjController.SetCableType((int)ObjApiHelper.Cable_Type, ControllerPort.Port_2);


            //Initiator Message configuration:-------
            this.ObjController.GroupMessageClear();
            this.ObjController.GroupMessageConfigure(FwMsgCfgType.FwMsgCfg_2);

            this.ObjController.Attach(ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);
            this.ObjController.Detach(ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);

            this.ObjController.SetControllerMode(ControllerMode.ModeSink, ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);
            this.ObjController.SetCableType((int)ObjApiHelper.Cable_Type, ControllerPort.Port_2);


            //Initiator Message configuration:-------
            this.ObjController.GroupMessageClear();
            this.ObjController.GroupMessageConfigure(FwMsgCfgType.FwMsgCfg_2);

            this.ObjController.Attach(ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);
            this.ObjController.Detach(ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);

            this.ObjController.SetControllerMode(ControllerMode.ModeSink, ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);
            this.ObjController.SetCableType((int)ObjApiHelper.Cable_Type, ControllerPort.Port_2);


            //Initiator Message configuration:-------
            this.ObjController.GroupMessageClear();
            this.ObjController.GroupMessageConfigure(FwMsgCfgType.FwMsgCfg_2);

            this.ObjController.Attach(ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);
            this.ObjController.Detach(ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);

            this.ObjController.SetControllerMode(ControllerMode.ModeSink, ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);
            this.ObjController.SetCableType((int)ObjApiHelper.Cable_Type, ControllerPort.Port_2);


            //Initiator Message configuration:-------
            this.ObjController.GroupMessageClear();
            this.ObjController.GroupMessageConfigure(FwMsgCfgType.FwMsgCfg_2);

            this.ObjController.Attach(ControllerPort.Port_2);
            this.ObjController.WaitFor(1000);
            this.ObjController.Detach(ControllerPort.Port_2);

            // After the fifth detach the wait is 2000 ms instead of 1000 ms before the capture is
            // read.
            this.ObjController.WaitFor(2000);


            //Collecting the messages from the Controller
            List<PDMessage> ObjMessages = this.ObjController.GetMessages(ControllerPort.Port_2, true);

            //Getting the Initiation Message CMD
            int iDataGroupId = 0;
            int actualMsgHeadGlobIndex = 0;
            // Searches the capture for a vendor-defined message on SOP. A null result and a
            // message of another type both lead to NotDone.
            PDMessage objInitiateMsg = this.ObjController.ApiHelper.GetInitiatePDMessage(ObjMessages, MsgType.DataVenderDefined, false, 0, SOP_TYPE.SOP, 0);
            if (objInitiateMsg != null && objInitiateMsg.msgType == MsgType.DataVenderDefined)
            {
                //Getting the Response message
                PDMessage oGoodMsg = this.ObjController.ApiHelper.GetResponsePDMessage(ObjMessages, objInitiateMsg, MsgType.DataVenderDefined, MsgType.SoftReset, false, iDataGroupId, SOP_TYPE.SOP, actualMsgHeadGlobIndex, "");
                
                // The response is searched relative to objInitiateMsg, with group id and head
                // index both 0. Only a SoftReset counts as Pass. Any other message found gives
                // Fail, with that message's name and global index in the text. No response at all
                // gives Fail with a fixed text.
                if (oGoodMsg != null && oGoodMsg.msgType == MsgType.SoftReset)
                {
                    vdmTestResults.UpdateTestResult(TestResult.Pass);
                    vdmTestResults.UpdateTestDesc(string.Format("Tester responded with {0} #{1}", oGoodMsg.GetMessageName(), oGoodMsg.ActualGlobalIndex), -1, false);
                }
                else
                {
                    vdmTestResults.UpdateTestResult(TestResult.Fail);
                    if (oGoodMsg != null)
                        vdmTestResults.UpdateTestDesc(string.Format("Tester responded with invalid message:{0} #{1}", oGoodMsg.GetMessageName(), oGoodMsg.ActualGlobalIndex), -1, false);
                    else
                        vdmTestResults.UpdateTestDesc("UUT fail to respond", -1, false);
                }
            }
            else
            {
                // NotDone rather than Fail: no initiating vendor-defined message was found, so
                // there was no exchange to judge.
                vdmTestResults.UpdateTestResult(TestResult.NotDone);
                vdmTestResults.UpdateTestDesc("DUT did not initiate the required message", -1, false);
            }

            this.ObjController.WaitFor(2000);
            // Added after the verdict, so the outer log carries the final result and description.
            soloVDMTestLog.AddTest(vdmTestResults);
            //Save PD data packet in CSV file
            ObjMessages = this.ObjController.GetMessages(ControllerPort.Port_2, true);
            // Packets are fetched again after the 2000 ms wait, so the CSV holds the capture at
            // this later point, not the list used for the verdict.
            this.ObjController.SaveTestPDPacketInCSV(ObjMessages, "TG1_TS3_SoftReset_Response_for_All_VDM_messages", false);
            //Save test result in CSV file
            this.ObjController.SaveTestResultInCSV(soloVDMTestLog);

            // Teardown: group messages are cleared, the port is detached after a 5000 ms wait, and
            // capture is stopped with 5000 as its argument.
            this.ObjController.GroupMessageClear();

            //tester specific
            this.ObjController.WaitFor(5000);
            this.ObjController.Detach(ControllerPort.Port_2);

            //tester specific
            this.ObjController.StopCapture(5000);

            Console.WriteLine("TG1_TS3_SoftReset_Response_for_All_VDM_messages Execution End");

            // Disposes controller link 0 last; this script makes no further use of ObjController
            // after this call.
            ObjController.DisposeBRIVATRAControllerLink(0);

        }
    }
}
