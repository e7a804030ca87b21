/*
 * Checks how the partner handles two vendor defined messages that the controller, as provider,
 * sends as interruptions, and grades each in its own sub-result. Setup resets the controller,
 * starts capture, detaches and selects provider mode. Two VDMs are then queued, each preceded by
 * Interruption_by_PD_Message and carrying a payload built from a structured VDM header. After
 * attaching and waiting, the captured list is searched twice with the same steps, once at
 * occurrence 0 and once at occurrence 1. Each search finds the tester's VDM, checks its vdmCmd,
 * then finds the tester's Source_Capabilities and the reply to it. pdTestResult_1 and
 * pdTestResult_2 are then added under pdTestResult, the only result written to CSV.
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
    /// Test script with two graded sub-tests; its properties are set only by the three-argument
    /// constructor.
    /// </summary>
    class TG6_TS1_AMS_Interruptble_and_Uninterptible : TestScript
    {
        public override string TestName {get;set;}
        public override string TestID {get;set;}
        public override string ReportPath {get;set;}
        public override ApiHelper ObjApiHelper {get;set;}
        public override BrivatraC2Controller ObjController {get;set;}

        public TG6_TS1_AMS_Interruptble_and_Uninterptible() { }

        /// <summary>
        /// Stores the controller, helper and report path used by RunTest and fixes TestName and
        /// TestID for the HTML report call.
        /// </summary>
        public TG6_TS1_AMS_Interruptble_and_Uninterptible(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            ObjController = objController;
            ObjApiHelper = objApiHelper;
            ReportPath = reportPath;

            TestName = "TG6_TS1_AMS_Interruptble_and_Uninterptible" ;
            TestID = "TG6_TS1";
        }

        public override void RunTest()
        {
            Console.WriteLine("TG6_TS1_AMS_Interruptble_and_Uninterptible_Test_Execution_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General_Popup_Info, "Test Name: " + GetType().Name);

            List<MeasurementChannel> measurementChannels = null;



            ObjController.ClearPlotDisplayList();
            ObjController.AddPlotDisplayList(MeasurementChannel.CH_CC1);
            ObjController.AddPlotDisplayList(MeasurementChannel.CH_CURRENT);

            // The three results share one name. The first is the parent that collects the other
            // two after both sub-tests have run.
            PDTestResult pdTestResult = new PDTestResult("TG6_TS1_AMS_Interruptble_and_Uninterptible", "");
            PDTestResult pdTestResult_1 = new PDTestResult("TG6_TS1_AMS_Interruptble_and_Uninterptible", "");
            PDTestResult pdTestResult_2 = new PDTestResult("TG6_TS1_AMS_Interruptble_and_Uninterptible", "");

            // Capture starts before the port attaches, so the VDM exchange and the messages around
            // it are recorded.
            ObjController.ResetController();
            ObjController.StartCapture();
            ObjController.Detach();
            ObjController.SetControllerMode(ControllerMode.Provider);
            ObjController.WaitFor(1000);


            ObjController.GroupMessageClear();
            // The cable type is set while the port is detached, after the group is cleared and
            // before the VDMs are loaded.
            ObjController.SetCableType((int)ObjApiHelper.Cable_Type);

            // Add AMS INT
            // Interruption 1: Invalid VDM message.
            ObjController.Interruption_by_PD_Message();
            VendorDefinedMessage vdm = new VendorDefinedMessage();
            // The two headers differ only in VDM_Version, 0x01 here and 0x02 for the second; SVID,
            // Object_Position and the zero command fields are the same.
            vdm.AddStructuredVDMHeader(VDM_Version: 0x01,
                                        Command_Type: 0,
                                 Command: 0,
                                 VDM_Type: 0,
                                 SVID: 0xFF00,
                                 Object_Position: 0x01);
            // The header is turned into bytes and set as the payload just before the
            // Vendor_Defined_Message is added to the group; the second VDM repeats the same order.
            byte[] msg_payload = vdm.GetRawData_InBytes();
            ObjController.SetMessagePayload(msg_payload);                                           
            ObjController.GroupMessageAdd(MsgType.Vendor_Defined_Message);

            // Interruption 2: Error VDM message.
            ObjController.Interruption_by_PD_Message();
            VendorDefinedMessage vdm1 = new VendorDefinedMessage();
            vdm1.AddStructuredVDMHeader(VDM_Version: 0x02,
                                        Command_Type: 0,
                                 Command: 0,
                                 VDM_Type: 0,
                                 SVID: 0xFF00,
                                 Object_Position: 0x01);
            msg_payload = vdm1.GetRawData_InBytes();
            ObjController.SetMessagePayload(msg_payload);                                           
            ObjController.GroupMessageAdd(MsgType.Vendor_Defined_Message);
            // Repeating is configured once, after both VDMs are in the group.
            ObjController.GroupMessageConfigure(FwMsgCfgType.RepeatGroupDisable);

            ObjController.Attach();
            // Messages are read while the port is still attached; Detach comes only at the end of
            // the test.
            ObjController.WaitFor(10000);

            List<PDMessage> pdMessages = ObjController.GetMessages();

            // occurrenceIndex is passed to every lookup of a sub-test, 0 here and 1 in the second,
            // so the two sub-tests are graded on different matches of the same message types.
            int occurrenceIndex = 0;
            int delayMsgNumber = 0;
            PDMessage vdmMsg = ObjController.ApiHelper.GetInitiatePDMessage(pdMessages, MsgType.Vendor_Defined_Message, isTesterMsg: true, occurInd: occurrenceIndex, sopType: SelvaDex.SOP_TYPE.SOP, startInd: delayMsgNumber );
            if(vdmMsg != null && (vdmMsg.msgType == MsgType.Vendor_Defined_Message))
            {
                // The VDM is graded further only when its vdmCmd is BUSY; otherwise the sub-test
                // is INVALID with the same text used when no VDM was found.
                if(vdmMsg != null && (vdmMsg.vdmCmd == VDM_CMD.BUSY))
                {

                    // startInd stays 0, so this search is not tied to the VDM's position in the
                    // list and depends only on occurrenceIndex.
                    PDMessage sourceCapMsg = ObjController.ApiHelper.GetInitiatePDMessage(pdMessages, MsgType.Source_Capabilities, isTesterMsg: true, occurInd: occurrenceIndex, sopType: SelvaDex.SOP_TYPE.SOP, startInd: delayMsgNumber);
                    if (sourceCapMsg != null && (sourceCapMsg.msgType == MsgType.Source_Capabilities))
                    {
                        PDMessage reSendMsg = ObjController.ApiHelper.GetResponsePDMessage( pdMessages,
                                                                   initPdMsg: sourceCapMsg,
                                                                   initPdMsgType: MsgType.Source_Capabilities,
                                                                   respPdMsgType: MsgType.Not_Supported,
                                                                   isTesterMsg: true,
                                                                   occurInd: occurrenceIndex,
                                                                   sopType: SOP_TYPE.SOP);

                        // PASS on a Not_Supported reply, or on any reply whose vdmCmdType is REQ
                        // or ACK, whatever its msgType.
                        if ((reSendMsg != null && reSendMsg.msgType == MsgType.Not_Supported) ||
                           (reSendMsg != null && reSendMsg.vdmCmdType == VDM_CMD_Type.REQ) ||
                           (reSendMsg != null && reSendMsg.vdmCmdType == VDM_CMD_Type.ACK))
                        {
                            pdTestResult_1.UpdateTestResult(TestResult.PASS);
                            pdTestResult_1.UpdateTestDesc($"UUT initiated {reSendMsg.GetMessageName()} Message during VDM interruption #{reSendMsg.ActualGlobalIndex}");
                        }
                        else
                        {
                            pdTestResult_1.UpdateTestResult(TestResult.FAIL);
                            if (reSendMsg != null)
                            {
                                pdTestResult_1.UpdateTestDesc($"UUT responded with for Invalid message:{reSendMsg.GetMessageName()} #{reSendMsg.ActualGlobalIndex}");
                            }
                            else
                            {
                                // All three INVALID branches of this sub-test use the same text,
                                // so the report does not say which lookup missed.
                                pdTestResult_1.UpdateTestDesc($"UUT failed to respond");
                            }
                        }
                    }
                    else
                    {
                        pdTestResult_1.UpdateTestResult(TestResult.INVALID);
                        pdTestResult_1.UpdateTestDesc("Tester did not initiate the required message");
                    }
                }
                else
                {
                    pdTestResult_1.UpdateTestResult(TestResult.INVALID);
                    pdTestResult_1.UpdateTestDesc("Tester did not initiate the required message");            
                }
            }
            else
            {
                pdTestResult_1.UpdateTestResult(TestResult.INVALID);
                pdTestResult_1.UpdateTestDesc("Tester did not initiate the required message");
            }

            // Get Error message
            occurrenceIndex = 1;
            delayMsgNumber = 0;
            // Repeats the first sub-test's steps at occurrence 1; delayMsgNumber is reset to 0 so
            // the search again starts at the beginning of the list.
            vdmMsg = ObjController.ApiHelper.GetInitiatePDMessage(pdMessages, MsgType.Vendor_Defined_Message, isTesterMsg: true, occurInd: occurrenceIndex, sopType: SelvaDex.SOP_TYPE.SOP, startInd: delayMsgNumber );
            if(vdmMsg != null && (vdmMsg.msgType == MsgType.Vendor_Defined_Message))
            {
                // Here the VDM must carry vdmCmd NOT_SUPPORTED instead of BUSY.
                if(vdmMsg != null && (vdmMsg.vdmCmd == VDM_CMD.NOT_SUPPORTED))
                {

                    // With occurrenceIndex at 1 this picks a later Source_Capabilities match than
                    // the first sub-test did.
                    PDMessage sourceCapMsg = ObjController.ApiHelper.GetInitiatePDMessage(pdMessages, MsgType.Source_Capabilities, isTesterMsg: true, occurInd: occurrenceIndex, sopType: SelvaDex.SOP_TYPE.SOP, startInd: delayMsgNumber);
                    if (sourceCapMsg != null && (sourceCapMsg.msgType == MsgType.Source_Capabilities))
                    {
                        PDMessage reSendMsg = ObjController.ApiHelper.GetResponsePDMessage( pdMessages,
                                                                   initPdMsg: sourceCapMsg,
                                                                   initPdMsgType: MsgType.Source_Capabilities,
                                                                   respPdMsgType: MsgType.Not_Supported,
                                                                   isTesterMsg: true,
                                                                   occurInd: occurrenceIndex,
                                                                   sopType: SOP_TYPE.SOP);

                        // Same pass rule as the first sub-test: Not_Supported, or a vdmCmdType of
                        // REQ or ACK.
                        if ((reSendMsg != null && reSendMsg.msgType == MsgType.Not_Supported) ||
                            (reSendMsg != null && reSendMsg.vdmCmdType == VDM_CMD_Type.REQ) ||
                            (reSendMsg != null && reSendMsg.vdmCmdType == VDM_CMD_Type.ACK))
                        {
                            pdTestResult_2.UpdateTestResult(TestResult.PASS);
                            pdTestResult_2.UpdateTestDesc($"UUT initiated {reSendMsg.GetMessageName()} Message during VDM interruption #{reSendMsg.ActualGlobalIndex}");
                        }
                        else
                        {
                            pdTestResult_2.UpdateTestResult(TestResult.FAIL);
                            if (reSendMsg != null)
                            {
                                // This description names vdmMsg, the VDM, and not the reply, unlike
                                // the matching message in the first sub-test.
                                pdTestResult_2.UpdateTestDesc($"UUT responded with for Error message:{vdmMsg.GetMessageName()} #{vdmMsg.ActualGlobalIndex}");
                            }
                            else
                            {
                                pdTestResult_2.UpdateTestDesc($"UUT fail to respond");
                            }
                        }
                    }
                    else
                    {
                        pdTestResult_2.UpdateTestResult(TestResult.INVALID);
                        pdTestResult_2.UpdateTestDesc("Tester did not initiate the required message");
                    }
                }
                else
                {
                    pdTestResult_2.UpdateTestResult(TestResult.INVALID);
                    pdTestResult_2.UpdateTestDesc("Tester did not initiate the required message");            
                }
            }
            else
            {
                pdTestResult_2.UpdateTestResult(TestResult.INVALID);
                pdTestResult_2.UpdateTestDesc("Tester did not initiate the required message");
            }


            ObjController.WaitFor(2000);
            // Both sub-results are added to pdTestResult in order, sub-test one first.
            pdTestResult.AddTest(pdTestResult_1);
            pdTestResult.AddTest(pdTestResult_2);
            ObjController.UpdateVoltageToPDMessage();

            // The packet CSV and HTML report are written before the result CSV, and all of them
            // before Detach and StopCapture.
            ObjController.SaveTestPDPacketInCSV(pdMessages, fileName:"TG6_TS1_AMS_Interruptble_and_Uninterptible");
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
            ObjController.SaveTestResultInCSV(pdTestResult);
            
            // Clear messages
            ObjController.GroupMessageClear();

            // The group is cleared and the wait done while the port is still attached; Detach and
            // StopCapture come last.
            ObjController.WaitFor(5000);
            ObjController.Detach();
            ObjController.StopCapture();

            Console.WriteLine("TG6_TS1_AMS_Interruptble_and_Uninterptible_Test_Execution_End");
        }
    }
}
