/*
 * Checks the partner's reply when the controller, as provider on port 1, is configured through
 * Configure_Message_To_AMS_Interupt with Request as the expected message and Source_Capabilities
 * as the configured one. Setup keeps the same order as the other scripts: reset, start capture,
 * detach, provider mode, load the group, set the cable type, attach. After the port is detached
 * and the capture read, the partner's Request is found first, then the tester's
 * Source_Capabilities after it, then a Wait reply to that. A Wait gives PASS, and any other reply
 * or none gives FAIL. A missing Source_Capabilities gives INVALID, while a missing Request gives
 * FAIL.
 */
using System;

using System.Collections.Generic;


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
    /// Test script that uses a single result; its properties are set only by the three-argument
    /// constructor.
    /// </summary>
    class TG6_TS2_Tester_Send_AMS_Uninterruptible_Message_for_DUT_Message : TestScript
    {
        public override string TestName {get;set;}
        public override string TestID {get;set;}
        public override string ReportPath {get;set;}
        public override ApiHelper ObjApiHelper {get;set;}
        public override BrivatraC2Controller ObjController {get;set;}

        public TG6_TS2_Tester_Send_AMS_Uninterruptible_Message_for_DUT_Message() { }

        /// <summary>
        /// Stores the controller, helper and report path used by RunTest and fixes TestName and
        /// TestID for the HTML report call.
        /// </summary>
        public TG6_TS2_Tester_Send_AMS_Uninterruptible_Message_for_DUT_Message(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            ObjController = objController;
            ObjApiHelper = objApiHelper;
            ReportPath = reportPath;

            TestName = "TG6_TS2_Tester_Send_AMS_Uninterruptible_Message_for_DUT_Message" ;
            TestID = "TG6_TS2";
        }

        public override void RunTest()
        {
            Console.WriteLine("TG6_TS2_Tester_Send_AMS_Uninterruptible_Message_for_DUT_Message_Test_Execution_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General_Popup_Info, "Test Name: " + GetType().Name);

            List<MeasurementChannel> measurementChannels = null;
            // measurementChannels takes each call's return value in turn, so StartCapture receives
            // what the last AddPlotDisplayList call returned.
            measurementChannels = ObjController.ClearPlotDisplayList();
            measurementChannels = ObjController.AddPlotDisplayList(MeasurementChannel.CH_CC1);
            measurementChannels = ObjController.AddPlotDisplayList(MeasurementChannel.CH_CURRENT);

            PDTestResult pdTestResult = new PDTestResult("TG6_TS2_Tester_Send_AMS_Uninterruptible_Message_for_DUT_Message", "");

            ObjController.ResetController();
            // Capture starts on port 1 while it is detached, so the attach and the exchange after
            // it are recorded.
            ObjController.StartCapture(measurementChannels, 1000, controllerPort: ControllerPort.Port1);
            ObjController.Detach();
            ObjController.SetControllerMode(ControllerMode.Provider);
            ObjController.WaitFor(1000);

            //Group Add
            ObjController.GroupMessageClear();

            // Unlike the port 2 script, no port and no interruptTxMsg are passed here, and both
            // message types are Not_used.
            ObjController.Configure_Message_To_AMS_Interupt(setdefault: false, ExpectedMessage: MsgType.Request,
                                                           ConfiguredMessage: MsgType.Source_Capabilities,
                                                           ExpectedMessageType: Type_of_Msg.Not_used,
                                                           ConfiguredMessageType: Type_of_Msg.Not_used,
                                                           sopType: SOP_TYPE.SOP);
            ObjController.GroupMessageConfigure(FwMsgCfgType.RepeatGroupDisable);
            ObjController.SetCableType((int)ObjApiHelper.Cable_Type);
            ObjController.Attach();
            // This wait covers the attached period; GetMessages is called only after the following
            // Detach and wait.
            ObjController.WaitFor(10000);

            ObjController.Detach();
            ObjController.WaitFor(5000);

            List<PDMessage> pdMessages = ObjController.GetMessages();
            int occurrenceIndex = 0;
            // Both lookups begin with occurrence 0, and the Request search starts at the beginning
            // of the list.
            int delayMsgNumber = 0;
            // isTesterMsg is false here, unlike TG6_TS1, so the Request is looked up on the
            // partner side of port 1.
            PDMessage requestMsg = ObjController.ApiHelper.GetInitiatePDMessage(pdMessages, MsgType.Request, isTesterMsg: false, occurInd: occurrenceIndex, sopType: SelvaDex.SOP_TYPE.SOP, startInd: delayMsgNumber );
            if(requestMsg != null && (requestMsg.msgType == MsgType.Request))
            {
                // Looked up from after requestMsg, so the Source_Capabilities sent at attach, before
                // the Request, does not match.
                PDMessage sourceCapMsg = ObjController.ApiHelper.GetInitiatePDMessage(pdMessages, MsgType.Source_Capabilities, isTesterMsg: true, occurInd: occurrenceIndex, sopType: SelvaDex.SOP_TYPE.SOP, startInd: requestMsg.MsgInd + 1);

                if(sourceCapMsg != null && (sourceCapMsg.msgType == MsgType.Source_Capabilities))
                {
                    // respPdMsgType asks for Wait, and the verdict below passes only on Wait.
                    PDMessage reSendMsg = ObjController.ApiHelper.GetResponsePDMessage( pdMessages,
                                                               initPdMsg: sourceCapMsg,
                                                               initPdMsgType: MsgType.Source_Capabilities,
                                                               respPdMsgType: MsgType.Wait,
                                                               isTesterMsg: true,
                                                               occurInd: occurrenceIndex,
                                                               sopType: SOP_TYPE.SOP);

                    if (reSendMsg != null && reSendMsg.msgType == MsgType.Wait)
                    {
                        pdTestResult.UpdateTestResult(TestResult.PASS);
                        pdTestResult.UpdateTestDesc($"UUT initiated {reSendMsg.GetMessageName()} Message during VDM interruption #{reSendMsg.ActualGlobalIndex}");
                    } 
                    else
                    {
                        pdTestResult.UpdateTestResult(TestResult.FAIL);
                        if (reSendMsg != null)
                        {
                            // This branch can only be reached when requestMsg is non-null, so requestMsg can
                            // be dereferenced here.
                            pdTestResult.UpdateTestDesc($"UUT responded with  Error message:{reSendMsg.GetMessageName()} #{reSendMsg.ActualGlobalIndex} for {requestMsg.GetMessageName()}");
                        }
                        else
                        {
                            // A missing reply gives FAIL with a generic text, whereas a wrong
                            // reply's text names both messages.
                            pdTestResult.UpdateTestDesc($"UUT fail to respond");
                        }
                    }
                }
                else
                {
                    pdTestResult.UpdateTestResult(TestResult.INVALID);
                    pdTestResult.UpdateTestDesc("Tester did not initiate the required message");
                }
            }
            else
            {
                // A missing Request is scored FAIL here, not INVALID as the missing tester
                // messages are.
                pdTestResult.UpdateTestResult(TestResult.FAIL);
                pdTestResult.UpdateTestDesc("DUT did not initiate the required message Accept message");        
            }
            ObjController.WaitFor(2000);

            // Reporting uses the pdMessages list read after Detach; the result CSV is written
            // last, before the group is cleared.
            ObjController.UpdateVoltageToPDMessage();
            ObjController.SaveTestPDPacketInCSV(pdMessages, fileName:"TG6_TS2_Tester_Send_AMS_Uninterruptible_Message_for_DUT_Message");
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
            ObjController.SaveTestResultInCSV(pdTestResult);
            
            // Clear messages
            ObjController.GroupMessageClear();

            ObjController.WaitFor(5000);
            // Detach and StopCapture come after the group is cleared and the final wait has
            // passed.
            ObjController.Detach();
            ObjController.StopCapture();

            Console.WriteLine("TG6_TS2_Tester_Send_AMS_Uninterruptible_Message_for_DUT_Message_Test_Execution_End");
        }
    }
}
