/*
 * Runs a sink-mode test on controller port 0. The tester sends one Soft_Reset with message
 * replacement configured, and the test passes only when the capture holds a Hard_Reset from the
 * UUT. Setup runs in this order: reset, start capture, cable type, detach, sink mode, replacement
 * setup, then group message setup. The port then attaches for 5000 ms and detaches for 5000 ms
 * before the capture is read. One PDTestResult is graded and saved with the packets and an HTML
 * report.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using TestCaseHelper;
using IxneRio;

namespace C2APIScript.Scripts
{
    class TG5_TS2_Config_Replace_Message_RandomTest : TestScript
    {

        #region Constructors

        public override String TestName { get; set; }

        public override String TestID { get; set; }

        public override String ReportPath { get; set; }

        public override ApiHelper ObjApiHelper { get; set; }

        public override BrivatraC2Controller ObjController { get; set; }

        public TG5_TS2_Config_Replace_Message_RandomTest()
        {
        }

        /// <summary>
        /// TestName and TestID set here are passed to SaveHTMLForPDPackets at the end of RunTest.
        /// </summary>
        public TG5_TS2_Config_Replace_Message_RandomTest(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            this.ReportPath = reportPath;
            this.TestName = "TG5_TS2_Config_Replace_Message_RandomTest";
            this.TestID = "TG5_TS2";
        }
        #endregion

        public override void RunTest()
        {
            Console.WriteLine("TG5_TS2_Config_Replace_Message_RandomTest_Test_Execution_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode_Info, "Test Name: " + GetType().Name);
            //Step 1: - This is the similar to PD3.0 TLC Test Case TC.DFP.12
            this.ObjController.ClearPlotDisplayList();
            List<MeasurementChannel> measChannels = null;
            measChannels = this.ObjController.AddPlotDisplayList(MeasurementChannel.vbus);
            // measChannels is overwritten, so only the list returned by the second
            // AddPlotDisplayList call reaches StartCapture.
            measChannels = this.ObjController.AddPlotDisplayList(MeasurementChannel.ild);
            PDTestResult pDTestResult1 = new PDTestResult("TG5_TS2_Config_Replace_Message_RandomTest", "");
            this.ObjController.ResetController();
            this.ObjController.StartCapture(measChannels, 1000, false, true, true, 1, ControllerPort.CONTROLLER_PORT_0,false);

            this.ObjController.SetCableType((int)ObjApiHelper.Cable_Type, ControllerPort.CONTROLLER_PORT_0);
            this.ObjController.Detach(ControllerPort.CONTROLLER_PORT_0);
            this.ObjController.SetControllerMode(ControllerMode.Mode_Sink, ControllerPort.CONTROLLER_PORT_0);
            this.ObjController.WaitFor(1000);

            this.ObjController.GroupMessageClear();

            // Replacement is given GoodCRC, Hard_Reset, TYPE_CTRL_MSG and TYPE_DATA_MSG, with a
            // count of 3. The result never inspects the replacement itself; only the UUT's
            // Hard_Reset decides it.
            this.ObjController.ConfigReplaceMessage(false, MsgType.GoodCRC, MsgType.Hard_Reset,
                BeltaRex.Type_of_Msg.TYPE_CTRL_MSG, BeltaRex.Type_of_Msg.TYPE_DATA_MSG);
            this.ObjController.ConfigReplaceMessageCount(3);

            // Configuring for a single Test
            this.ObjController.GroupMessageAdd(MsgType.Soft_Reset, SpecRevision.Rev2, SOP_TYPE.SOP, false, 500, null);
            this.ObjController.GroupMessageConfigure(BeltaRex.FwMsgCfgType.NONE_FwMsgCfgType);

            this.ObjController.Attach(ControllerPort.CONTROLLER_PORT_0);
            this.ObjController.WaitFor(5000);
            // Detaching after 5000 ms ends the session before the list is read, so the whole
            // attach exchange is in m_messages.
            ObjController.Detach(ControllerPort.CONTROLLER_PORT_0);
            this.ObjController.WaitFor(5000);

            List<PDMessage> m_messages = ObjController.GetMessages(ControllerPort.CONTROLLER_PORT_0, true);

            // Both indices are 0, so the tester and UUT lookups search from the start of the
            // capture.
            int lastMessageIndx = 0;
            int globalIndexMin = 0;
            PDMessage testerSoftRstMessage = ObjController.ApiHelper.GetInitiatePDMessage(m_messages, MsgType.Soft_Reset, true, lastMessageIndx, SOP_TYPE.SOP, globalIndexMin);

            if ((testerSoftRstMessage != null) && (testerSoftRstMessage.msgType == MsgType.Soft_Reset))
            {
                // The flag is false and SOP_TYPE is Hard_Reset for the UUT lookup, against true
                // and SOP for the tester's Soft_Reset.
                PDMessage deviceResponseMessage = ObjController.ApiHelper.GetInitiatePDMessage(m_messages, MsgType.Hard_Reset, false, lastMessageIndx, SOP_TYPE.Hard_Reset, globalIndexMin);

                // Only a UUT Hard_Reset passes. Any other message gives Fail with its name and
                // index, no message gives the "failed to respond" text, and a missing tester
                // Soft_Reset gives NotExecuted.
                if (deviceResponseMessage != null && deviceResponseMessage.msgType == MsgType.Hard_Reset)
                {
                    pDTestResult1.UpdateTestResult(TestResult.Pass);
                    pDTestResult1.UpdateTestDesc(String.Format(("UUT responded with {0} #{1}"), deviceResponseMessage.GetMessageName(), deviceResponseMessage.ActualGlobalIndex));
                }
                else
                {
                    pDTestResult1.UpdateTestResult(TestResult.Fail);

                    if (deviceResponseMessage != null)
                    {
                        pDTestResult1.UpdateTestDesc(String.Format("UUT responded with invalid message:{0} #{1}", deviceResponseMessage.GetMessageName(), deviceResponseMessage.ActualGlobalIndex));
                    }
                    else
                    {
                        pDTestResult1.UpdateTestDesc("UUT failed to respond Hard_Reset");
                    }
                }
            }
            else
            {
                pDTestResult1.UpdateTestResult(TestResult.NotExecuted);
                pDTestResult1.UpdateTestDesc("Tester did not initiate the required message");
            }

            // Packets and results are written only after this 2000 ms wait and the voltage update.
            this.ObjController.WaitFor(2000);
            this.ObjController.UpdateVoltageToPDMessage(ControllerPort.CONTROLLER_PORT_0);
            this.ObjController.SaveTestPDPacketInCSV(m_messages, "TG5_TS2_Config_Replace_Message_RandomTest", false);
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
            ObjController.SaveTestResultInCSV(pDTestResult1);

            // Teardown clears the queued group message, waits 5000 ms, detaches port 0 again and
            // stops capture with a 5000 argument.
            ObjController.GroupMessageClear();

            this.ObjController.WaitFor(5000);
            ObjController.Detach(ControllerPort.CONTROLLER_PORT_0);
            ObjController.StopCapture(5000);
            Console.WriteLine("TG5_TS2_Config_Replace_Message_RandomTest_Test_Execution_End");
        }
    }
}
