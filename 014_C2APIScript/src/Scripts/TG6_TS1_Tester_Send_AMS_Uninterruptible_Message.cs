/*
 * Checks an uninterruptible message sequence on port 2. The controller, as provider, is configured
 * through Configure_Message_To_AMS_Interupt with Soft_Reset as the expected message and
 * Source_Capabilities as the configured one, and the partner's reply to that Source_Capabilities
 * is graded. Setup, cable type, Attach, Detach and GetMessages all name ControllerPort.Port2, and
 * capture starts on that port before it attaches. From the captured list the tester's Soft_Reset
 * is found first, then the tester's Source_Capabilities after it, then the Not_Supported reply to
 * that. A missing Soft_Reset or Source_Capabilities gives INVALID, and any other reply, or none,
 * gives FAIL.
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
    class TG6_TS1_Tester_Send_AMS_Uninterruptible_Message : TestScript
    {
        public override string TestName {get;set;}
        public override string TestID {get;set;}
        public override string ReportPath {get;set;}
        public override ApiHelper ObjApiHelper {get;set;}
        public override BrivatraC2Controller ObjController {get;set;}

        public TG6_TS1_Tester_Send_AMS_Uninterruptible_Message() { }

        /// <summary>
        /// Stores the controller, helper and report path used by RunTest and fixes TestName and
        /// TestID for the HTML report call.
        /// </summary>
        public TG6_TS1_Tester_Send_AMS_Uninterruptible_Message(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            ObjController = objController;
            ObjApiHelper = objApiHelper;
            ReportPath = reportPath;

            TestName = "TG6_TS1_Tester_Send_AMS_Uninterruptible_Message" ;
            TestID = "TG6_TS1";
        }

        public override void RunTest()
        {
            Console.WriteLine("TG6_TS1_Tester_Send_AMS_Uninterruptible_Message_Test_Execution_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General_Popup_Info, "Test Name: " + GetType().Name);

            List<MeasurementChannel> measurementChannels = null;
            // measurementChannels takes each call's return value in turn, so StartCapture receives
            // what the last AddPlotDisplayList call returned.
            measurementChannels = ObjController.ClearPlotDisplayList();
            measurementChannels = ObjController.AddPlotDisplayList(MeasurementChannel.CH_CC1);
            measurementChannels = ObjController.AddPlotDisplayList(MeasurementChannel.CH_CURRENT);

            PDTestResult pdTestResult = new PDTestResult("TG6_TS1_Tester_Send_AMS_Uninterruptible_Message", "");

            ObjController.ResetController();
            // Capture starts on port 2 while it is detached, so the attach and the exchange after
            // it are recorded.
            ObjController.StartCapture(measurementChannels, 1000, controllerPort: ControllerPort.Port2);
            ObjController.Detach(ControllerPort.Port2);
            ObjController.SetControllerMode(ControllerMode.Provider, ControllerPort.Port2);
            ObjController.WaitFor(1000);
            

            // Send AMS Interruptble Message
            ObjController.GroupMessageClear();

            // The configuration names port 2 and runs before GroupMessageConfigure and Attach, so
            // it is in place when the port comes up.
            ObjController.Configure_Message_To_AMS_Interupt(setdefault: false, ExpectedMessage: MsgType.Soft_Reset,
                                                           ConfiguredMessage: MsgType.Source_Capabilities,
                                                           ExpectedMessageType: Type_of_Msg.not_retry,
                                                           ConfiguredMessageType: Type_of_Msg.Not_used,
                                                           sopType: SOP_TYPE.SOP,
                                                           interruptTxMsg: true,
                                                           port: ControllerPort.Port2);
            ObjController.GroupMessageConfigure(FwMsgCfgType.RepeatGroupDisable);

            // Here the cable type is set after the group is configured, but still before Attach.
            ObjController.SetCableType((int)ObjApiHelper.Cable_Type, ControllerPort.Port2);
            ObjController.Attach(ControllerPort.Port2);
            ObjController.WaitFor(10000);

            ObjController.Detach(ControllerPort.Port2);
            // Messages are read only after this Detach and wait, so the capture covers the whole
            // attached period.
            ObjController.WaitFor(5000);

            List<PDMessage> pdMessages = ObjController.GetMessages(ControllerPort.Port2);
            int occurrenceIndex = 0;
            int delayMsgNumber = 0;
            // The Soft_Reset search starts at the beginning of the list.
            PDMessage softResetMsg = ObjController.ApiHelper.GetInitiatePDMessage(pdMessages, MsgType.Soft_Reset, isTesterMsg: true, occurInd: occurrenceIndex, sopType: SelvaDex.SOP_TYPE.SOP, startInd: delayMsgNumber );
            if(softResetMsg != null && (softResetMsg.msgType == MsgType.Soft_Reset))
            {
                // The Source_Capabilities is looked up from after softResetMsg, so the one sent at
                // attach, before the Soft_Reset, does not match.
                PDMessage sourceCapMsg = ObjController.ApiHelper.GetInitiatePDMessage(pdMessages, MsgType.Source_Capabilities, isTesterMsg: true, occurInd: occurrenceIndex, sopType: SelvaDex.SOP_TYPE.SOP, startInd: softResetMsg.MsgInd + 1);

                if(sourceCapMsg != null && (sourceCapMsg.msgType == MsgType.Source_Capabilities))
                {
                    PDMessage reSendMsg = ObjController.ApiHelper.GetResponsePDMessage( pdMessages,
                                                               initPdMsg: sourceCapMsg,
                                                               initPdMsgType: MsgType.Source_Capabilities,
                                                               respPdMsgType: MsgType.Not_Supported,
                                                               isTesterMsg: true,
                                                               occurInd: occurrenceIndex,
                                                               sopType: SOP_TYPE.SOP);

                    // Only a Not_Supported reply passes; the failure text also names the
                    // Soft_Reset that came before the exchange.
                    if (reSendMsg != null && reSendMsg.msgType == MsgType.Not_Supported)
                    {
                        pdTestResult.UpdateTestResult(TestResult.PASS);
                        pdTestResult.UpdateTestDesc($"UUT initiated {reSendMsg.GetMessageName()} Message during VDM interruption #{reSendMsg.ActualGlobalIndex}");
                    }
                    else
                    {
                        pdTestResult.UpdateTestResult(TestResult.FAIL);
                        if (reSendMsg != null)
                        {
                            pdTestResult.UpdateTestDesc($"UUT responded with  Error message:{reSendMsg.GetMessageName()} #{reSendMsg.ActualGlobalIndex} for {softResetMsg.GetMessageName()}");
                        }
                        else
                        {
                            pdTestResult.UpdateTestDesc($"UUT fail to respond");
                        }
                    }
                }
                else
                {
                    // INVALID here means a Soft_Reset was found but no tester Source_Capabilities
                    // followed it.
                    pdTestResult.UpdateTestResult(TestResult.INVALID);
                    pdTestResult.UpdateTestDesc("Tester did not initiate the required message");
                }

            }
            else
            {
                pdTestResult.UpdateTestResult(TestResult.INVALID);
                pdTestResult.UpdateTestDesc("Tester did not initiate the required message");         
            }
            ObjController.WaitFor(2000);

            ObjController.UpdateVoltageToPDMessage();
            ObjController.SaveTestPDPacketInCSV(pdMessages, fileName:"TG6_TS1_Tester_Send_AMS_Uninterruptible_Message");
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
            // The result CSV is written after the packet CSV and HTML report, and before the group
            // is cleared.
            ObjController.SaveTestResultInCSV(pdTestResult);
            
            // Clear messages
            ObjController.GroupMessageClear();


            ObjController.WaitFor(5000);
            // Detach and StopCapture come after the group is cleared and the final wait has
            // passed.
            ObjController.Detach();
            ObjController.StopCapture();

            Console.WriteLine("TG6_TS1_Tester_Send_AMS_Uninterruptible_Message_Test_Execution_End");
        }
    }
}
