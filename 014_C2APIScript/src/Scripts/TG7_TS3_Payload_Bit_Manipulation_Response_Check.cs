/*
 * Runs one USB Power Delivery response check on controller port 1. The port is set as a sink and
 * attached, then a Request message is built, serialized and handed to the controller as the
 * payload for a bit manipulation response check. After the exchange the captured messages are
 * searched in order for the Request, its GoodCRC and any later Source_Capabilities, and that chain
 * decides the result. The result is saved with the packet CSV and HTML reports, and then the port
 * is detached and capture stopped.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Windows;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using TestCaseHelper;
using USB_PDModule;


namespace C2APIScript.Scripts
{
    class TG7_TS3_Payload_Bit_Manipulation_Response_Check : TestScript
    {
        public override string TestName { get; set; }
        public override string TestID { get; set; }


        public override string ReportPath { get; set; }

        public override ApiHelper ObjApiHelper { get; set; }

        public override IxneRio.BrivatraC2Controller ObjController { get; set; }

        public TG7_TS3_Payload_Bit_Manipulation_Response_Check()
        {

        }

        /// <summary>
        /// Stores the shared controller, helper and report folder, plus the fixed name and ID that
        /// the CSV and HTML saves in RunTest use to label their output.
        /// </summary>
        public TG7_TS3_Payload_Bit_Manipulation_Response_Check(IxneRio.BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            ObjController = objController;
            ObjApiHelper = objApiHelper;
            ReportPath = reportPath;
            TestName = "TG7_TS3_Payload_Bit_Manipulation_Response_Check";
            TestID = "TG7_TS3";
        }

        /// <summary>
        /// The steps run in a fixed order: set up and start capture, configure and trigger the
        /// payload, wait, detach and collect, judge, save, tear down.
        /// </summary>
        public override void RunTest()
        {

            Console.WriteLine("TG7_TS3_Payload_Bit_Manipulation_Response_Check_Started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, "Test Name: " + GetType().Name);

            PDTestResult PDTest = new PDTestResult("TG7_TS3_Payload_Bit_Manipulation_Response_Check","");

            List<MeasurementChannel> measure = null;

            measure = ObjController.ClearPlotDisplayList();

            measure = ObjController.AddPlotDisplayList(MeasurementChannel.VBus);
            measure = ObjController.AddPlotDisplayList(MeasurementChannel.CC1);

            ObjController.ResetController();

            // Capture starts before the detach/attach cycle, so traffic from the attach onward is
            // recorded for the GetMessages call later.
            ObjController.StartCapture(null, 1000, false, true, true, 1, ControllerPort.Port1, false);

            ObjController.Detach(ControllerPort.Port1);

            ObjController.SetControllerMode(ControllerMode.Sink, ControllerPort.Port1);

            ObjController.WaitFor(1000);

            // The cable type comes from the helper's configuration and is applied while the port
            // is detached, before Attach.
            ObjController.SetCableType((int)ObjApiHelper.Cable_Type, ControllerPort.Port1);

            ObjController.Attach(ControllerPort.Port1);

            ObjController.WaitFor(5000);

            // Group message state is cleared before the payload and check are configured, and
            // cleared again during teardown.
            ObjController.GroupMessageClear();

            NorveVo.RequestMessage objPDO = new NorveVo.RequestMessage(false);

            objPDO.AddFixedVariableRequestDataObj(300, 300, 1, false, false, false, false, false, false);

            // The controller takes the payload as raw bytes, so the RequestMessage is serialized
            // first.
            byte[] InBytesSourceBit = objPDO.GetRawData_InBytes();

            ObjController.SetMessagePayload(InBytesSourceBit);

            // The payload is set first, then this check is configured, then GroupMessageConfigure
            // with Trigger follows. The 10 s wait after that lets the exchange run before the port
            // is detached.
            ObjController.Bit_Manipulation_Response_Check(MsgType.Request, SpecRevision.Rev_3_x, SOP_TYPE.Sop, 3, false, 500);

            ObjController.GroupMessageConfigure(BeltaRex.FwMsgCfgType.Trigger);

            ObjController.WaitFor(10000);

            ObjController.Detach(ControllerPort.Port1);
            
            ObjController.WaitFor(5000);

            // Messages are read only after the detach and a 5 s wait, so the list covers the whole
            // exchange.
            List<PDMessage> MessagesList = ObjController.GetMessages(ControllerPort.Port1);

            // Only the first lookup uses index 2 from global index 0. Each later lookup uses index
            // 0 and starts at the ActualGlobalIndex of the message found before it, so the three
            // messages must appear in capture order.
            int InitiateMsgIndex = 2;

            int GlobalIndex = 0;

            PDMessage pdMessageErrorAmsMsg0 = ObjController.ApiHelper.GetInitiatePDMessage(MessagesList, MsgType.Request, true, InitiateMsgIndex, SOP_TYPE.Sop, GlobalIndex);

            if (pdMessageErrorAmsMsg0 != null && pdMessageErrorAmsMsg0.msgType == MsgType.Request)
            {
                // If no GoodCRC follows the Request, the test fails with the same text as a
                // missing Request.
                PDMessage pdMessageGoodCRCAmsMsg1 = ObjController.ApiHelper.GetInitiatePDMessage(MessagesList, MsgType.GoodCrC, true, 0, SOP_TYPE.Sop, pdMessageErrorAmsMsg0.ActualGlobalIndex);
                if (pdMessageGoodCRCAmsMsg1 != null && pdMessageGoodCRCAmsMsg1.msgType == MsgType.GoodCrC)
                {
                    PDMessage pdMessageGetSourceCaplAmsMsg2 = ObjController.ApiHelper.GetInitiatePDMessage(MessagesList, MsgType.SourceCap, false, 0, SOP_TYPE.Sop, pdMessageGoodCRCAmsMsg1.ActualGlobalIndex);
                    // A Source_Capabilities after the GoodCRC gives Warning. Otherwise the test
                    // passes: a non-null result of another type gets the "responded" text, and
                    // null gets "fail to respond".
                    if (pdMessageGetSourceCaplAmsMsg2 != null && pdMessageGetSourceCaplAmsMsg2.msgType == MsgType.SourceCap)
                    {
                        PDTest.UpdateTestResult(TestResult.Warning);
                        PDTest.UpdateTestDesc(string.Format("UUT Not responded any Message for Error {0} #{1}", pdMessageErrorAmsMsg0.GetMessageName(), pdMessageErrorAmsMsg0.ActualGlobalIndex));
                    }
                    else
                    {
                        PDTest.UpdateTestResult(TestResult.Passed);
                        if (pdMessageGetSourceCaplAmsMsg2 != null)
                        {
                            PDTest.UpdateTestDesc(string.Format("UUT responded with for Error message:{0} #{1}", pdMessageErrorAmsMsg0.GetMessageName(), pdMessageErrorAmsMsg0.ActualGlobalIndex));
                        }
                        else
                        {
                            PDTest.UpdateTestDesc("UUT fail to respond");
                        }
                    }
                }
                else
                {
                    PDTest.UpdateTestResult(TestResult.Failed);
                    PDTest.UpdateTestDesc("Tester did not initiate the required message");
                }
            }
            else
            {
                PDTest.UpdateTestResult(TestResult.Failed);
                PDTest.UpdateTestDesc("Tester did not initiate the required message");
            }

            // Called before the saves below, so the CSV and HTML output reflects its update of the
            // message list.
            ObjController.UpdateVoltageToPDMessage(ControllerPort.Port1);

            ObjController.SaveTestPDPacketInCSV(MessagesList, "TG7_TS3_Payload_Bit_Manipulation_Response_Check");

            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);

            ObjController.SaveTestResultInCSV(PDTest);
            

            // Teardown clears group messages, waits, detaches, and stops capture last.
            ObjController.GroupMessageClear();

            ObjController.WaitFor(5000);

            ObjController.Detach(ControllerPort.Port1);

            ObjController.StopCapture(5000);

            Console.WriteLine("TG7_TS3_Payload_Bit_Manipulation_Response_Check_End");
        }
    }
}
