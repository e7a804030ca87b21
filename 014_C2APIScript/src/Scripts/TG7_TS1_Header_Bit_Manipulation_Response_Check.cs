/*
 * Attaches a sink-mode controller on Port1 first, then queues one GoodCRC
 * Bit_Manipulation_Response_Check entry and configures it with CycleConfig_0 while the partner is
 * connected. After a 10000 ms window and Detach, the captured messages are searched for a GoodCRC,
 * then a SourceCapPPS located from an index returned by GetPrevMessageIndex, then a Reject in
 * reply to that SourceCapPPS. A Reject is Fail, any other reply or none passes, and a missing
 * GoodCRC or SourceCapPPS is Inconclusive. The result, packets and a trace file are saved at the
 * end.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using SelvaDex;
using AppFrameWork;
using NorveVo;
using BeltaRex;

namespace C2APIScript.Scripts
{
    /// <summary>
    /// RunTest needs the three-argument constructor; after the parameterless one, ObjController is
    /// null and the first controller call throws.
    /// </summary>
    internal class TG7_TS1_Header_Bit_Manipulation_Response_Check : TestScript
    {
        #region Initialize
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override IxneRio.BrivatraC2Controller ObjController { get; set; }

        public TG7_TS1_Header_Bit_Manipulation_Response_Check()
        { }

        public TG7_TS1_Header_Bit_Manipulation_Response_Check(IxneRio.BrivatraC2Controller objController,
            ApiHelper objApiHelper, string reportPath)
        {
            ObjController = objController;
            ObjApiHelper = objApiHelper;
            ReportPath = reportPath;
            TestName = "TG7_TS1_Header_Bit_Manipulation_Response_Check";
            TestID = "TG7_TS1";
        }

        #endregion

        public override void RunTest()
        {
            Console.WriteLine("TG7_TS1_Header_Bit_Manipulation_Response_Check_Started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GeneralLogMsg, "Test Name: " + GetType().Name);
            PDTestResult tr_PD = new PDTestResult(TestName, "");
            List<MeasurementChannel> measChannels = null;

            ObjController.ClearPlotDisplayList();
            measChannels = ObjController.AddPlotDisplayList(MeasurementChannel.CC1);
            measChannels = ObjController.AddPlotDisplayList(MeasurementChannel.Vbus);
            ObjController.ResetController();
            ObjController.StartCapture();
            ObjController.Detach();
            ObjController.SetControllerMode(ControllerMode.OperatingModeSink, ControllerPort.Port1);
            ObjController.WaitFor(1000);
            // Cable type and Attach come before the group list is cleared and filled, so the
            // manipulation entry is configured after a 5000 ms settle on a live connection.
            ObjController.SetCableType((Int32)ObjApiHelper.Cable_Type, ControllerPort.Port1);
            ObjController.Attach();
            ObjController.WaitFor(5000);

            ObjController.GroupMessageClear();
            ObjController.Bit_Manipulation_Response_Check(MsgType.GoodCRC, SpecRevision.Rev30,
                SOP_TYPE.SOP0, 5, false);

            ObjController.GroupMessageConfigure(FwMsgCfgType.CycleConfig_0);
            // The link stays up 10000 ms after configuration, then 5000 ms more after Detach,
            // before GetMessages reads the capture.
            ObjController.WaitFor(10000);
            ObjController.Detach();
            ObjController.WaitFor(5000);
            List<PDMessage> PDMsgList = ObjController.GetMessages();

            int msgIndex = 0;
            int prevMessageActualIndex = 0;
            // This GoodCRC search, with index 0 from start 0, only gates the rest of the check;
            // the verdict texts name the SourceCapPPS, not the GoodCRC.
            var InitiatePDMsg = ObjController.ApiHelper.GetInitiatePDMessage(PDMsgList, MsgType.GoodCRC, true,
                msgIndex, SOP_TYPE.SOP0, prevMessageActualIndex);

            if (InitiatePDMsg != null && InitiatePDMsg.msgType == MsgType.GoodCRC)
            {
                // prevMessageActualIndex is overwritten with GetPrevMessageIndex's result, called
                // with false as its last argument, and becomes the start index of the SourceCapPPS
                // search.
                prevMessageActualIndex = ObjController.ApiHelper.GetPrevMessageIndex
                                         (PDMsgList, MsgType.SourceCapPPS, false);

                var PPSSourceCap = ObjController.ApiHelper.GetInitiatePDMessage(
                    PDMsgList, MsgType.SourceCapPPS, true, 0, SOP_TYPE.SOP0, prevMessageActualIndex);

                if (PPSSourceCap != null && PPSSourceCap.msgType == MsgType.SourceCapPPS)
                {
                    // The Reject search passes the SourceCapPPS message itself and its
                    // ActualGlobalIndex, tying the reply to that SourceCapPPS.
                    var RejectMsgDUT = ObjController.ApiHelper.GetResponsePDMessage
                                        (PDMsgList, PPSSourceCap, MsgType.SourceCapPPS, MsgType.Reject, 
                                        true, 0, SOP_TYPE.SOP0, PPSSourceCap.ActualGlobalIndex, "");

                    // Fail when the reply is a Reject; a non-null non-Reject reply passes with the
                    // same description text, and a null reply passes as a failure to respond.
                    if (RejectMsgDUT != null && RejectMsgDUT.msgType == MsgType.Reject)
                    {
                        tr_PD.UpdateTestResult(TestResult.Fail);
                        tr_PD.UpdateTestDesc($"UUT responded {RejectMsgDUT.msgType.DeclaredName()} Message for " +
                            $"Error message: {PPSSourceCap.msgType.DeclaredName()} #{PPSSourceCap.ActualGlobalIndex}", -1, false);
                    }
                    else
                    {
                        tr_PD.UpdateTestResult(TestResult.Pass);
                        if (RejectMsgDUT != null)
                        {
                            tr_PD.UpdateTestDesc($"UUT responded {RejectMsgDUT.msgType.DeclaredName()} Message for " +
                                $"Error message: {PPSSourceCap.msgType.DeclaredName()} #{PPSSourceCap.ActualGlobalIndex}", -1, false);
                        }
                        else
                        {
                            tr_PD.UpdateTestDesc($"UUT fail to respond", -1, false);
                        }
                    }
                }
                else
                {
                    // Both Inconclusive branches share one text, so the report does not show
                    // whether the GoodCRC or the SourceCapPPS was missing.
                    tr_PD.UpdateTestResult(TestResult.Inconclusive);
                    tr_PD.UpdateTestDesc("Tester did not initiate the required message", -1, false);
                }
            }
            else
            {
                tr_PD.UpdateTestResult(TestResult.Inconclusive);
                tr_PD.UpdateTestDesc("Tester did not initiate the required message", -1, false);
            }

            ObjController.UpdateVoltageToPDMessage(ControllerPort.Port1);
            ObjController.SaveTestPDPacketInCSV(PDMsgList, TestName);
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
            // tr_PD is written after the packet CSV and HTML, once its verdict is final on every
            // branch.
            ObjController.SaveTestResultInCSV(tr_PD);

            ObjController.GroupMessageClear();
            ObjController.WaitFor(5000);
            ObjController.Detach();
            ObjController.StopCapture(5000);
            // SaveTraceFile runs after StopCapture, so the trace is written once capture has
            // ended.
            ObjController.SaveTraceFile(TestName);
            
            Console.WriteLine("TG7_TS1_Header_Bit_Manipulation_Response_Check_End");
        }
    }
}
