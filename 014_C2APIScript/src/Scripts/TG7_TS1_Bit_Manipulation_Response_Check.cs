/*
 * Checks how the partner reacts to manipulated GoodCRC traffic on a sink-mode Port1 controller.
 * Two Bit_Manipulation_Response_Check entries are queued before Attach, the link runs for 5000 ms,
 * and the capture is searched for a GoodCRC, then a SoftReset, then an Accept after that
 * SoftReset. An Accept there is Fail, any other result passes, and a missing GoodCRC or SoftReset
 * is Inconclusive. The verdict lives in GCRCTestResult, which is nested into tr_PD, and the
 * captured packets are saved as CSV and HTML.
 */
using AppFrameWork;
using SelvaDex;
using IxneRio;
using NorveVo;
using BeltaRex;
using System;
using System.Collections.Generic;
using TestCaseHelper;

namespace C2APIScript.Scripts
{
    /// <summary>
    /// The three-argument constructor must be used; the parameterless one leaves ObjController
    /// null, and RunTest throws at the first controller call.
    /// </summary>
    class TG7_TS1_Bit_Manipulation_Response_Check : TestScript
    {
        #region Initialize
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override BrivatraC2Controller ObjController { get; set; }

        public TG7_TS1_Bit_Manipulation_Response_Check()
        { }

        public TG7_TS1_Bit_Manipulation_Response_Check(BrivatraC2Controller objController,
            ApiHelper objApiHelper, string reportPath)
        {
            ObjController = objController;
            ObjApiHelper = objApiHelper;
            ReportPath = reportPath;
            TestName = "TG7_TS1_Bit_Manipulation_Response_Check";
            TestID = "TG7_TS1";
        }

        #endregion

        public override void RunTest()
        {
            Console.WriteLine("TG7_TS1_Bit_Manipulation_Response_Check_Started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GeneralLogMsg, "Test Name: " + GetType().Name);
            // create variables
            PDTestResult tr_PD = new PDTestResult(TestName, "");
            PDTestResult headerTestResult = new PDTestResult(TestName, "");
            // GCRCTestResult holds the GoodCRC check's verdict and description, and is added to
            // tr_PD once the check is done.
            PDTestResult GCRCTestResult = new PDTestResult(TestName, "");
            List<MeasurementChannel> measChannels = null;

            measChannels = ObjController.ClearPlotDisplayList();
            ObjController.AddPlotDisplayList(MeasurementChannel.CC1);
            ObjController.AddPlotDisplayList(MeasurementChannel.Vbus);
            ObjController.ResetController();
            ObjController.StartCapture();
            ObjController.Detach();
            ObjController.SetControllerMode(ControllerMode.OperatingModeSink, ControllerPort.Port1);
            ObjController.WaitFor(1000);
            ObjController.GroupMessageClear();
            // Both entries share message type, revision and SOP and differ only in the fourth
            // argument, 1 and 5; both are queued before GroupMessageConfigure and Attach.
            ObjController.Bit_Manipulation_Response_Check
                (MsgType.GoodCRC, SpecRevision.Rev30, SOP_TYPE.SOP0, 1, false);
            ObjController.Bit_Manipulation_Response_Check
                (MsgType.GoodCRC, SpecRevision.Rev30, SOP_TYPE.SOP0, 5, false);
            ObjController.GroupMessageConfigure(FwMsgCfgType.CycleConfig_1);
            ObjController.SetCableType((Int32)ObjApiHelper.Cable_Type, ControllerPort.Port1);
            ObjController.Attach();
            // GetMessages is called after 5000 ms while still attached; Detach happens only in
            // teardown.
            ObjController.WaitFor(5000);

            List<PDMessage> PDMsgList = ObjController.GetMessages();

            #region Check GCRC Bit Manipulation
            // The GoodCRC is searched with msgIndex 1 and a start index of 0, while the later
            // searches pass 0 as the message index.
            int msgIndex = 1;
            int prevMessageActualIndex = 0;
            var InitiatePDMsg = ObjController.ApiHelper.GetInitiatePDMessage(PDMsgList, MsgType.GoodCRC, true,
                msgIndex, SOP_TYPE.SOP0, prevMessageActualIndex);

            if (InitiatePDMsg != null && InitiatePDMsg.msgType == MsgType.GoodCRC)
            {
                // The SoftReset search reuses prevMessageActualIndex, which stays 0,
                // so it is anchored at the start of the capture rather than at the GoodCRC.
                var Soft_ResetMsg = ObjController.ApiHelper.GetInitiatePDMessage(
                    PDMsgList, MsgType.SoftReset, true, 0, SOP_TYPE.None, prevMessageActualIndex);

                if (Soft_ResetMsg != null && Soft_ResetMsg.msgType == MsgType.SoftReset)
                {
                    // The first Accept after the SoftReset is its reply.
                    var responseMsg = ObjController.ApiHelper.GetInitiatePDMessage(PDMsgList, MsgType.Accept, false,
                        0, SOP_TYPE.SOP0, Soft_ResetMsg.ActualGlobalIndex);

                    // Fail when an Accept follows the SoftReset; a null or non-Accept result
                    // passes, and the description tells those two apart.
                    if (responseMsg != null && responseMsg.msgType == MsgType.Accept)
                    {
                        GCRCTestResult.UpdateTestResult(TestResult.Fail);
                        GCRCTestResult.UpdateTestDesc($"UUT Not responded any Message for Error {InitiatePDMsg.GetMessageName()} #{InitiatePDMsg.ActualGlobalIndex}", -1, false);
                    }
                    else
                    {
                        GCRCTestResult.UpdateTestResult(TestResult.Pass);
                        if (responseMsg != null)
                        {
                            GCRCTestResult.UpdateTestDesc($"UUT responded with for Error message:{InitiatePDMsg.GetMessageName()} #{InitiatePDMsg.ActualGlobalIndex}", -1, false);
                        }
                        else
                        {
                            GCRCTestResult.UpdateTestDesc("UUT fail to respond", -1, false);
                        }
                    }
                } 
                else
                {
                    // Both Inconclusive branches share one text, so a missing GoodCRC and a
                    // missing SoftReset look the same in the report.
                    GCRCTestResult.UpdateTestResult(TestResult.Inconclusive);
                    GCRCTestResult.UpdateTestDesc("Tester did not initiate the required message", -1, false);
                }
            } 
            else
            {
                GCRCTestResult.UpdateTestResult(TestResult.Inconclusive);
                GCRCTestResult.UpdateTestDesc("Tester did not initiate the required message", -1, false);
            }

            tr_PD.AddTest(GCRCTestResult);
            #endregion
            
            // Voltage update and packet saves run on every branch after the verdict is set and
            // before teardown.
            ObjController.UpdateVoltageToPDMessage(ControllerPort.Port1);
            ObjController.SaveTestPDPacketInCSV(PDMsgList, TestName);
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);

            // Teardown clears the queued entries, pauses 5000 ms, detaches and stops capture with
            // a 5000 argument.
            ObjController.GroupMessageClear();
            ObjController.WaitFor(5000);
            ObjController.Detach();
            ObjController.StopCapture(5000);

            Console.WriteLine("TG7_TS1_Bit_Manipulation_Response_Check_End");
        }
    }
}
