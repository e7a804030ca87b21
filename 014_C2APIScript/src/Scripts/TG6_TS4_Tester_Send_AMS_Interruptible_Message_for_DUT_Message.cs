/*
 * Runs the same captured sink-mode session as TG6_TS3, with the same AMS interruption rule pairing
 * VendorDefined and HardReset, the same structured VDM payload and the same 10000 ms attached
 * window. The analysis differs at the first search. The VendorDefined lookup passes false where
 * TG6_TS3 passes true, and its texts speak of the DUT initiating. A capture with no VendorDefined
 * message, or one whose command is not Discover_ID, passes instead of being Inconclusive. Once a
 * Discover_ID is found, the HardReset and reply checks and the saved outputs match TG6_TS3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using IxneRio;
using SelvaDex;
using AppFrameWork;
using NorveVo;
using BeltaRex;

namespace C2APIScript.Scripts
{
    /// <summary>
    /// RunTest depends on the three-argument constructor; after the parameterless one every
    /// property is null and the first ObjController call throws.
    /// </summary>
    internal class TG6_TS4_Tester_Send_AMS_Interruptible_Message_for_DUT_Message : TestScript
    {
        #region Initialize
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override IxneRio.BrivatraC2Controller ObjController { get; set; }

        public TG6_TS4_Tester_Send_AMS_Interruptible_Message_for_DUT_Message()
        { }

        public TG6_TS4_Tester_Send_AMS_Interruptible_Message_for_DUT_Message(BrivatraC2Controller objController,
            ApiHelper objApiHelper, string reportPath)
        {
            ObjController = objController;
            ObjApiHelper = objApiHelper;
            ReportPath = reportPath;
            TestName = "TG6_TS4_Tester_Send_AMS_Interruptible_Message_for_DUT_Message";
            TestID = "TG6_TS4";
        }

        #endregion

        /// <summary>
        /// This method add Vendor Define Message to the Transmission message list
        /// We set from C2 to Dut VDM during DUT sends VDM  "TestCaseHelper.PDTestResult tr_PD" = pass else fail
        /// <see cref="Interruptible AMS Sequences"/> Specifications for detailed information
        /// </summary>
        public override void RunTest()
        {
            Console.WriteLine("TG6_TS4_Tester_Send_AMS_Interruptible_Message_for_DUT_Message_Test_Execution_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GeneralLogMsg, "Test Name: " + GetType().Name);

            // create variables
            List<MeasurementChannel> measChannels = null;
            // Only the list returned by the final AddPlotDisplayList call survives in
            // measChannels, and StartCapture records that list.
            measChannels = ObjController.ClearPlotDisplayList();
            measChannels = ObjController.AddPlotDisplayList(MeasurementChannel.CC1);
            measChannels = ObjController.AddPlotDisplayList(MeasurementChannel.Vbus);
            PDTestResult tr_PD = new PDTestResult(TestName, "");

            // Reset, capture and Detach run before the sink mode is set, so capture is live before
            // Attach and sees the whole connection.
            ObjController.ResetController();
            ObjController.StartCapture(measChannels);
            ObjController.Detach();
            ObjController.SetControllerMode(ControllerMode.OperatingModeSink, ControllerPort.Port1);
            ObjController.WaitFor(1000);

            #region Tester Queries Vendor Define Message
            ObjController.GroupMessageClear();
            // false is passed here, whereas TG6_TS3 passes true; this argument is the
            // only setup difference between the two scripts.
            ObjController.Configure_Message_To_AMS_Interupt(false, MsgType.VendorDefined, MsgType.HardReset,
                               Type_of_Msg.DUT_Msg, Type_of_Msg.AMS_Tx_Msg, SOP_TYPE.SOP0, false,
                                ControllerPort.Port1);
            // Set VDM Data
            NorveVo.VendorDefinedMessage vendorDefinedMessage = new NorveVo.VendorDefinedMessage();
            vendorDefinedMessage.AddStructuredVDMHeader(1, 0, 0, 0, 65280, 1);
            byte[] vdm_ResponsePCPayload = vendorDefinedMessage.GetRawData_InBytes();

            // SetMessagePayload precedes GroupMessageAdd, so the queued Rev30 SOP0 VendorDefined
            // entry is added after the serialized header is set.
            ObjController.SetMessagePayload(vdm_ResponsePCPayload);
            ObjController.GroupMessageAdd(MsgType.VendorDefined, SpecRevision.Rev30, SOP_TYPE.SOP0,
                                                false, 500, null);

            ObjController.GroupMessageConfigure(FwMsgCfgType.CycleConfig_1);
            ObjController.SetCableType((Int32)ObjApiHelper.Cable_Type, ControllerPort.Port1);
            ObjController.Attach();
            // The link stays up for 10000 ms, then 5000 ms more pass after Detach before
            // GetMessages reads the capture.
            ObjController.WaitFor(10000);
            ObjController.Detach();
            ObjController.WaitFor(5000);
            List<PDMessage> PDMsgList = ObjController.GetMessages();

            // msgIndex is passed only to the VendorDefined search; the HardReset and reply
            // searches below use a literal 0 in that position.
            int msgIndex = 0;

            var InitiatePDMsg = ObjController.ApiHelper.GetInitiatePDMessage(PDMsgList, MsgType.VendorDefined, false,
                msgIndex, SOP_TYPE.SOP0, 0);

            if (InitiatePDMsg != null && InitiatePDMsg.msgType == MsgType.VendorDefined)
            {
                if (InitiatePDMsg != null && InitiatePDMsg.vdmCmd == VDM_CMD.Discover_ID)
                {
                    // The HardReset search still passes true, and a miss is still reported as the
                    // tester not initiating, so only the VDM search switched side.
                    var HardReset = ObjController.ApiHelper.GetInitiatePDMessage(
                        PDMsgList, MsgType.HardReset, true, 0, SOP_TYPE.SOP0, 0);

                    if (HardReset != null && HardReset.msgType == MsgType.HardReset)
                    {
                        var VDM_Req = ObjController.ApiHelper.GetResponsePDMessage(PDMsgList, HardReset,
                                    MsgType.HardReset, MsgType.Reject, true, 0, SOP_TYPE.SOP0, 0, "");

                        // Same verdict rule as TG6_TS3: a Reject, or a VDM command type of
                        // Initiator or ResponderACK, fails; any other message or null passes.
                        if ((VDM_Req != null && VDM_Req.msgType == MsgType.Reject) ||
                            (VDM_Req != null && VDM_Req.vdmCmdType == VDM_CMD_Type.Initiator) ||
                            (VDM_Req != null && VDM_Req.vdmCmdType == VDM_CMD_Type.ResponderACK))
                        {
                            tr_PD.UpdateTestResult(TestResult.Fail);
                            tr_PD.UpdateTestDesc($"UUT initiated {VDM_Req.GetMessageName()} Message during VDM interruption " +
                                $"#{VDM_Req.ActualGlobalIndex}", -1, false);
                        }
                        else
                        {
                            tr_PD.UpdateTestResult(TestResult.Pass);
                            if (VDM_Req != null)
                            {
                                tr_PD.UpdateTestDesc($"UUT responded with  Error message:{VDM_Req.GetMessageName()} " +
                                    $"#{VDM_Req.ActualGlobalIndex} for {InitiatePDMsg.GetMessageName()}", -1, false);
                            }
                            else
                            {
                                tr_PD.UpdateTestDesc($"UUT failed to respond", -1, false);
                            }
                        }
                    }
                    else
                    {
                        // This is the only Inconclusive outcome left, reached when a Discover_ID
                        // is found but no HardReset follows it in the capture.
                        tr_PD.UpdateTestResult(TestResult.Inconclusive);
                        tr_PD.UpdateTestDesc("Tester did not initiate the required message", -1, false);
                    }
                }
                else
                {
                    // Unlike TG6_TS3, a VDM that is not Discover_ID counts as Pass rather than
                    // Inconclusive, and so does a capture with no VDM at all.
                    tr_PD.UpdateTestResult(TestResult.Pass);
                    tr_PD.UpdateTestDesc("DUT did not initiate the VendorDefined Discover_ID message", -1, false);
                }
            }
            else
            {
                tr_PD.UpdateTestResult(TestResult.Pass);
                tr_PD.UpdateTestDesc("DUT did not initiate the VendorDefined message", -1, false);
            }

            // Reporting happens on every branch and before teardown, so the saved packets are the
            // same list the verdict was drawn from.
            ObjController.UpdateVoltageToPDMessage(ControllerPort.Port1);
            ObjController.SaveTestPDPacketInCSV(PDMsgList, TestName);
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
            ObjController.SaveTestResultInCSV(tr_PD);

            // Teardown clears the group list, pauses 5000 ms, detaches and stops capture, leaving
            // the port as setup found it.
            ObjController.GroupMessageClear();
            ObjController.WaitFor(5000);
            ObjController.Detach();
            ObjController.StopCapture(5000);

            Console.WriteLine("TG6_TS4_Tester_Send_AMS_Interruptible_Message_for_DUT_Message_Test_Execution_End");

            #endregion
        }
    }
}
