/*
 * Runs one exchange in which the controller, as provider on port 1, queues a single
 * Source_Capabilities, attaches, captures the traffic and then grades the partner's reply. RunTest
 * does everything in a fixed order. First the plot channels and capture are set up. Then the
 * controller is reset, detached and put in provider mode, and the message group is loaded. Only
 * then is the port attached, so the capture holds the whole exchange. After detaching, ApiHelper
 * searches the captured list for the tester's Source_Capabilities and the reply to it. The verdict
 * comes from the reply's message type together with its CurrentRp value, and the result, the
 * packet list and an HTML report are saved before capture stops.
 */
using System;

using System.Collections.Generic;
using System.Linq;


using SelvaDex;
using BeltaRex;
using AppFrameWork;
using NorveVo;
using IxneRio;
using TestCaseHelper;
using C2APIScript;

namespace C2APIScript.Scripts
{
    /// <summary>
    /// Test script whose properties are set only by the three-argument constructor; the
    /// parameterless constructor assigns none of them.
    /// </summary>
    class TG4_TS3_TimeError_CollisionErr : TestScript
    {
        public override string TestName {get;set;}
        public override string TestID {get;set;}
        public override string ReportPath {get;set;}
        public override ApiHelper ObjApiHelper {get;set;}
        public override BrivatraC2Controller ObjController {get;set;}

        public TG4_TS3_TimeError_CollisionErr() { }

        /// <summary>
        /// Stores the controller, helper and report path used by RunTest, and fixes TestName and
        /// TestID, which are later passed to SaveHTMLForPDPackets.
        /// </summary>
        public TG4_TS3_TimeError_CollisionErr(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            ObjController = objController;
            ObjApiHelper = objApiHelper;
            ReportPath = reportPath;

            TestName = "TG4_TS3_TimeError_CollisionErr" ;
            TestID = "TG4_TS3";
        }

        public override void RunTest()
        {
            Console.WriteLine("TG4_TS3_TimeError_CollisionErr_Execution_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General_Popup_Info, "Test Name: " + GetType().Name);

            PDTestResult pdTestResult = new PDTestResult("Test.TG4_TS3_TimeError_CollisionErr", "");
            PDTestResult pdTestResult_1 = new PDTestResult("Test.TG4_TS3_TimeError_CollisionErr", "");

            List<MeasurementChannel> measurementChannels = null;
            ObjController.ClearPlotDisplayList();
            // measurementChannels ends up holding what the second AddPlotDisplayList call returns,
            // and that value is what StartCapture receives.
            measurementChannels = ObjController.AddPlotDisplayList(MeasurementChannel.CH_CC1);
            measurementChannels = ObjController.AddPlotDisplayList(MeasurementChannel.CH_CURRENT);
            ObjController.ResetController();
            // Capture starts while the port is still detached, so the attach and the negotiation
            // after it are recorded.
            ObjController.StartCapture(measurementChannels, 1000, controllerPort: ControllerPort.Port1);
            ObjController.SetCableType((int)ObjApiHelper.Cable_Type);
            ObjController.Detach();
            ObjController.SetControllerMode(ControllerMode.Provider);
            ObjController.WaitFor(1000);

            /// Schedule message to send
            ObjController.GroupMessageClear();
            // The group holds just this one message and is configured before Attach, so it is in
            // place when the port comes up.
            ObjController.GroupMessageAdd(MsgType.Source_Capabilities);
            ObjController.GroupMessageConfigure(FwMsgCfgType.RepeatGroupDisable);
            ObjController.Attach();
            // This wait covers the whole attached period; messages are read only after the Detach
            // and the short wait that follow.
            ObjController.WaitFor(25000);
            ObjController.Detach();
            ObjController.WaitFor(2000);

            List<PDMessage> pdMessages = ObjController.GetMessages(ControllerPort.Port1, false);
            int delayMsgNumber = 0;
            Console.WriteLine(pdMessages.Count);

            // A startInd of zero makes the search begin at the start of the captured list.
            PDMessage sourceCapMsg = ObjController.ApiHelper.GetInitiatePDMessage(pdMessages, MsgType.Source_Capabilities, isTesterMsg: true, startInd: delayMsgNumber );
            if(sourceCapMsg != null && sourceCapMsg.msgType == MsgType.Source_Capabilities)
            {
                PDMessage sourceCapReply = ObjController.ApiHelper.GetResponsePDMessage( pdMessages,
                                                           initPdMsg: sourceCapMsg,
                                                           initPdMsgType: MsgType.Source_Capabilities,
                                                           respPdMsgType: MsgType.Reject, isTesterMsg: true);

                // A Reject, Not_Supported or Hard_Reset seen at Rp_3A0 passes at once. At Rp_1A5
                // or Rp_DEF only Wait or Accept pass. For example, a Wait at Rp_1A5 passes in the
                // inner check, but the same Wait at Rp_3A0 matches neither condition and ends in
                // the final else as FAIL.
                if ((sourceCapReply != null && sourceCapReply.msgType == MsgType.Reject && sourceCapReply.CurrentRp == RpValue.Rp_3A0) ||
                    (sourceCapReply != null && sourceCapReply.msgType == MsgType.Not_Supported && sourceCapReply.CurrentRp == RpValue.Rp_3A0) ||
                    (sourceCapReply != null && sourceCapReply.msgType == MsgType.Hard_Reset && sourceCapReply.CurrentRp == RpValue.Rp_3A0))
                {
                     pdTestResult.UpdateTestResult(TestResult.PASS);
                     pdTestResult.UpdateTestDesc($"UUT responded with {sourceCapReply.GetMessageName()} #{sourceCapReply.ActualGlobalIndex}");
                }
                else if(sourceCapReply == null || sourceCapReply.CurrentRp == RpValue.Rp_1A5 || sourceCapReply.CurrentRp == RpValue.Rp_DEF)
                {
                    if(sourceCapReply != null && (sourceCapReply.msgType == MsgType.Wait || sourceCapReply.GetMessageName() == MsgType.Accept.DeclaredName()))
                    {
                        pdTestResult.UpdateTestResult(TestResult.PASS);
                        pdTestResult.UpdateTestDesc($"UUT responded with {sourceCapReply.GetMessageName()} #{sourceCapReply.ActualGlobalIndex}");
                    }
                    else
                    {
                        pdTestResult.UpdateTestResult(TestResult.FAIL);
                        if(sourceCapReply != null)
                        {
                           pdTestResult.UpdateTestDesc($"UUT responded with invalid message:{sourceCapReply.GetMessageName()} #{sourceCapReply.ActualGlobalIndex}");
                        }
                        else
                        {
                            pdTestResult.UpdateTestDesc($"UUT responded with invalid message");
                        }
                        
                    }
                }
                else
                {
                    // Here sourceCapReply is non-null, because the null case was caught by the branch above.
                    pdTestResult.UpdateTestResult(TestResult.FAIL);
                    pdTestResult.UpdateTestDesc($"UUT responded with invalid message:{sourceCapReply.GetMessageName()} #{sourceCapReply.ActualGlobalIndex}");                
                }
            }
            else
            {
                // INVALID marks a capture with no tester Source_Capabilities, so the partner is
                // not graded at all.
                pdTestResult.UpdateTestResult(TestResult.INVALID);
                pdTestResult.UpdateTestDesc("Tester did not initiate the required message"); 
            }

            // Reporting runs on the pdMessages list read earlier and comes before the final Detach
            // and StopCapture; only pdTestResult is saved.
            ObjController.UpdateVoltageToPDMessage();
            ObjController.SaveTestResultInCSV(pdTestResult);
            ObjController.SaveTestPDPacketInCSV(pdMessages, fileName:"TG4_TS3_TimeError_CollisionErr");
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
            ObjController.Detach();
            ObjController.StopCapture();
            // Clear messages
            ObjController.GroupMessageClear();
            ObjController.WaitFor(5000);

            Console.WriteLine("TG4_TS3_TimeError_CollisionErr_Execution_End");
        }
    }
}
