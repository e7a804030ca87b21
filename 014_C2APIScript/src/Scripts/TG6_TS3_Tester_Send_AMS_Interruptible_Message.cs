/*
 * Drives a sink-mode controller on Port1 through one captured session. It arms an AMS interruption
 * rule that pairs a VendorDefined message with a HardReset, queues a structured VDM payload,
 * attaches for a timed window and then reads back the captured PD messages. RunTest walks that
 * list in stages: a VendorDefined Discover_ID, then a HardReset, then the reply to the HardReset.
 * It maps the outcome to Pass, Fail or Inconclusive. Packets and verdict are saved before
 * teardown, and because every step shares state only through ObjController, the call order is what
 * links setup, traffic and analysis.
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
    /// Only the three-argument constructor fills the properties RunTest reads; with the
    /// parameterless one ObjController stays null and RunTest throws at its first controller call.
    /// </summary>
    internal class TG6_TS3_Tester_Send_AMS_Interruptible_Message : TestScript
    {
        #region Initialize
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override IxneRio.BrivatraC2Controller ObjController { get; set; }

        public TG6_TS3_Tester_Send_AMS_Interruptible_Message()
        { }

        public TG6_TS3_Tester_Send_AMS_Interruptible_Message(BrivatraC2Controller objController,
            ApiHelper objApiHelper, string reportPath)
        {
            ObjController = objController;
            ObjApiHelper = objApiHelper;
            ReportPath = reportPath;
            TestName = "TG6_TS3_Tester_Send_AMS_Interruptible_Message";
            TestID = "TG6_TS3";
        }

        #endregion

        /// <summary>
        /// This method add Vendor Define Message to the Transmission message list
        /// We set from C2 to Tester to Dut VDM during Tester sends VDM "TestCaseHelper.PDTestResult tr_PD" = pass else fail
        /// <see cref="Interruptible AMS Sequences"/> Specifications for detailed information
        /// </summary>
        public override void RunTest()
        {
            Console.WriteLine("TG6_TS3_Tester_Send_AMS_Interruptible_Message_Test_Execution_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GeneralLogMsg, "Test Name: " + GetType().Name);

            // create variables
            List<MeasurementChannel> measChannels = null;
            // measChannels ends up holding only the list returned by the last AddPlotDisplayList
            // call, and that list is what StartCapture receives.
            measChannels = ObjController.ClearPlotDisplayList();
            measChannels = ObjController.AddPlotDisplayList(MeasurementChannel.CC1);
            measChannels = ObjController.AddPlotDisplayList(MeasurementChannel.Vbus);
            PDTestResult tr_PD = new PDTestResult(TestName, "");

            // Capture starts before Attach, so the recorded messages cover the connection from its
            // beginning rather than joining mid-exchange.
            ObjController.ResetController();
            ObjController.StartCapture(measChannels);
            ObjController.Detach();
            ObjController.SetControllerMode(ControllerMode.OperatingModeSink, ControllerPort.Port1);
            ObjController.WaitFor(1000);

            #region Tester Queries Vendor Define Message
            ObjController.GroupMessageClear();
            // true here differs from TG6_TS4's false; it selects the tester-side AMS being
            // interrupted.
            ObjController.Configure_Message_To_AMS_Interupt(false, MsgType.VendorDefined, MsgType.HardReset,
                               Type_of_Msg.DUT_Msg, Type_of_Msg.AMS_Tx_Msg, SOP_TYPE.SOP0, true,
                                ControllerPort.Port1);
            // Set VDM Data
            NorveVo.VendorDefinedMessage vendorDefinedMessage = new NorveVo.VendorDefinedMessage();
            vendorDefinedMessage.AddStructuredVDMHeader(1, 0, 0, 0, 65280, 1);
            byte[] vdm_ResponsePCPayload = vendorDefinedMessage.GetRawData_InBytes();

            // The payload is set before GroupMessageAdd, so the VendorDefined entry queued next
            // goes in after the header bytes built above are in place.
            ObjController.SetMessagePayload(vdm_ResponsePCPayload);
            ObjController.GroupMessageAdd(MsgType.VendorDefined, SpecRevision.Rev30, SOP_TYPE.SOP0,
                                                false, 500, null);

            // Cycle configuration and cable type are applied while still detached, so both are in
            // place before Attach opens the exchange.
            ObjController.GroupMessageConfigure(FwMsgCfgType.CycleConfig_1);
            ObjController.SetCableType((Int32)ObjApiHelper.Cable_Type, ControllerPort.Port1);
            ObjController.Attach();
            // Traffic is captured for 10000 ms attached plus 5000 ms after Detach, about 15 s in
            // all, before GetMessages reads the list.
            ObjController.WaitFor(10000);
            ObjController.Detach();
            ObjController.WaitFor(5000);
            List<PDMessage> PDMsgList = ObjController.GetMessages();

            // The third argument is true here and false in TG6_TS4, and the miss texts follow
            // suit: this script reports the tester as not initiating, while TG6_TS4 reports the
            // DUT.
            var InitiatePDMsg = ObjController.ApiHelper.GetInitiatePDMessage(PDMsgList, MsgType.VendorDefined, true,
                0, SOP_TYPE.SOP0, 0);
            if (InitiatePDMsg != null && InitiatePDMsg.msgType == MsgType.VendorDefined)
            {
                if (InitiatePDMsg != null && InitiatePDMsg.vdmCmd == VDM_CMD.Discover_ID)
                {
                    var HardReset = ObjController.ApiHelper.GetInitiatePDMessage(
                        PDMsgList, MsgType.HardReset, true, 0, SOP_TYPE.SOP0, 0);

                    if (HardReset != null && HardReset.msgType == MsgType.HardReset)
                    {
                        var VDM_Req = ObjController.ApiHelper.GetResponsePDMessage(PDMsgList, HardReset,
                                    MsgType.HardReset, MsgType.Reject, true, 0, SOP_TYPE.SOP0, 0, "");

                        // Fail covers a Reject or a VDM command type of Initiator or ResponderACK;
                        // any other returned message and a null result both give Pass, told apart
                        // only by the description.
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
                        // All three Inconclusive branches write the same text, so the description
                        // alone does not show which stage of the search found nothing.
                        tr_PD.UpdateTestResult(TestResult.Inconclusive);
                        tr_PD.UpdateTestDesc("Tester did not initiate the required message", -1, false);
                    }
                }
                else
                {
                    tr_PD.UpdateTestResult(TestResult.Inconclusive);
                    tr_PD.UpdateTestDesc("Tester did not initiate the required message", -1, false);
                }
            }
            else
            {
                tr_PD.UpdateTestResult(TestResult.Inconclusive);
                tr_PD.UpdateTestDesc("Tester did not initiate the required message", -1, false);
            }

            // Reporting runs on every branch after the verdict is set; tr_PD is saved after the
            // packet CSV and HTML, once its result and description are final.
            ObjController.UpdateVoltageToPDMessage(ControllerPort.Port1);
            ObjController.SaveTestPDPacketInCSV(PDMsgList, TestName);
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
            ObjController.SaveTestResultInCSV(tr_PD);

            // Teardown repeats the clear and Detach from setup after a 5000 ms pause, leaving the
            // group list empty and the port unattached before capture stops.
            ObjController.GroupMessageClear();
            ObjController.WaitFor(5000);
            ObjController.Detach();
            ObjController.StopCapture(5000);

            Console.WriteLine("TG6_TS3_Tester_Send_AMS_Interruptible_Message_Test_Execution_End");

            #endregion
        }
    }
}
