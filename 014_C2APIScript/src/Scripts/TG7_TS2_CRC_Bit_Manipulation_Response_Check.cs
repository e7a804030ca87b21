/*
 * Follows the same live-connection pattern as the header check: the sink-mode controller on Port1
 * is attached for 5000 ms, one GoodCRC Bit_Manipulation_Response_Check entry is queued with
 * CycleConfig_0, and the link is kept up for 10000 ms before Detach and a message read. Each
 * attach, detach and message read names Port1 explicitly. The analysis finds a GoodCRC, then a
 * SoftReset searched from that GoodCRC, then an Accept after the SoftReset. An Accept gives Fail,
 * anything else Pass, and a missing GoodCRC or SoftReset Inconclusive.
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
    /// Only the three-argument constructor sets ObjController; after the parameterless one, RunTest
    /// throws at its first controller call.
    /// </summary>
    internal class TG7_TS2_CRC_Bit_Manipulation_Response_Check : TestScript
    {
        #region Initialize
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override IxneRio.BrivatraC2Controller ObjController { get; set; }

        public TG7_TS2_CRC_Bit_Manipulation_Response_Check()
        { }

        public TG7_TS2_CRC_Bit_Manipulation_Response_Check(IxneRio.BrivatraC2Controller objController,
            ApiHelper objApiHelper, string reportPath)
        {
            ObjController = objController;
            ObjApiHelper = objApiHelper;
            ReportPath = reportPath;
            TestName = "TG7_TS2_CRC_Bit_Manipulation_Response_Check";
            TestID = "TG7_TS2";
        }

        #endregion

        public override void RunTest()
        {
            Console.WriteLine("TG7_TS2_CRC_Bit_Manipulation_Response_Check_Started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GeneralLogMsg, "Test Name: " + GetType().Name);
            PDTestResult tr_PD = new PDTestResult(TestName, "");
            // The new list is replaced at once by ClearPlotDisplayList's return, and measChannels
            // ends up holding what the last AddPlotDisplayList call returned, which StartCapture
            // records.
            List<MeasurementChannel> measChannels = new List<MeasurementChannel>();

            measChannels = ObjController.ClearPlotDisplayList();
            measChannels = ObjController.AddPlotDisplayList(MeasurementChannel.CC1);
            measChannels = ObjController.AddPlotDisplayList(MeasurementChannel.Vbus);
            ObjController.ResetController();
            ObjController.StartCapture(measChannels);
            ObjController.Detach();
            ObjController.SetControllerMode(ControllerMode.OperatingModeSink, ControllerPort.Port1);
            ObjController.WaitFor(1000);
            ObjController.SetCableType((Int32)ObjApiHelper.Cable_Type, ControllerPort.Port1);
            // Attach, both Detach calls and GetMessages name Port1, matching the port given to
            // SetControllerMode and SetCableType.
            ObjController.Attach(ControllerPort.Port1);
            ObjController.WaitFor(5000);

            ObjController.GroupMessageClear();
            // The fourth argument here is 2, where the two TG7_TS1 scripts pass 1 and 5.
            ObjController.Bit_Manipulation_Response_Check(MsgType.GoodCRC, SpecRevision.Rev30, 
                SOP_TYPE.SOP0, 2, false);

            ObjController.GroupMessageConfigure(FwMsgCfgType.CycleConfig_0);
            ObjController.WaitFor(10000);
            ObjController.Detach(ControllerPort.Port1);
            ObjController.WaitFor(5000);
            // GetMessages reads Port1 with true as its second argument, and the whole analysis
            // below works on this one list.
            List<PDMessage> PDMsgList = ObjController.GetMessages(ControllerPort.Port1, true);

            int msgIndex = 1;
            int prevMessageActualIndex = 0;
            var InitiatePDMsg = ObjController.ApiHelper.GetInitiatePDMessage(PDMsgList, MsgType.GoodCRC, true,
                msgIndex, SOP_TYPE.SOP0, prevMessageActualIndex);

            if (InitiatePDMsg != null && InitiatePDMsg.msgType == MsgType.GoodCRC)
            {
                // The SoftReset search starts from the GoodCRC's ActualGlobalIndex rather than
                // from 0, so it is tied to the GoodCRC just found, and it passes SOP_TYPE.None
                // instead of SOP0.
                var SoftResetMsg = ObjController.ApiHelper.GetInitiatePDMessage(PDMsgList, MsgType.SoftReset, true,
                    0, SOP_TYPE.None, InitiatePDMsg.ActualGlobalIndex);

                if (SoftResetMsg != null && SoftResetMsg.msgType == MsgType.SoftReset)
                {
                    var responseMsg = ObjController.ApiHelper.GetInitiatePDMessage(PDMsgList, MsgType.Accept, false,
                        0, SOP_TYPE.SOP0, SoftResetMsg.ActualGlobalIndex);

                    // Fail when an Accept follows the SoftReset; a null result or any non-Accept
                    // message passes, and the description separates those cases.
                    if (responseMsg != null && responseMsg.msgType == MsgType.Accept)
                    {
                        tr_PD.UpdateTestResult(TestResult.Fail);
                        tr_PD.UpdateTestDesc($"UUT Not responded any Message for Error {InitiatePDMsg.GetMessageName()} " +
                            $"#{InitiatePDMsg.ActualGlobalIndex}", -1, false);
                    }
                    else
                    {
                        tr_PD.UpdateTestResult(TestResult.Pass);
                        if (responseMsg != null)
                        {
                            tr_PD.UpdateTestDesc($"UUT responded with for Error message:{InitiatePDMsg.GetMessageName()} " +
                                $"#{InitiatePDMsg.ActualGlobalIndex}", -1, false);
                        }
                        else
                        {
                            tr_PD.UpdateTestDesc("UUT fail to respond", -1, false);
                        }
                    }
                }
                else
                {
                    // Both Inconclusive branches use the same text, whether the GoodCRC or the
                    // SoftReset was missing.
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
            ObjController.SaveTestResultInCSV(tr_PD);

            ObjController.GroupMessageClear();
            ObjController.WaitFor(5000);
            ObjController.Detach(ControllerPort.Port1);
            ObjController.StopCapture(5000);
            // The trace file is saved after StopCapture, once capture has ended and the result CSV
            // is already written.
            ObjController.SaveTraceFile(TestName);

            Console.WriteLine("TG7_TS2_CRC_Bit_Manipulation_Response_Check_End");
        }
    }
}
