/*
 * Tests how the unit under test answers four structured vendor-defined messages on Port1, with the
 * controller acting as PD provider. RunTest builds each message, hands its raw bytes to
 * SetMessagePayload and then adds a group entry. Once the group is configured, the port is
 * attached for 10 seconds and the captured list is read. Each of the four checks looks up the
 * tester's message and confirms its command, then grades the reply found for it. The four
 * sub-results go under one parent result, which is saved to CSV along with the packet CSV and
 * HTML.
 */
using System;
using SelvaDex;
using System.Collections.Generic;
using TestCaseHelper;
using AppFrameWork;
using IxneRio;
using NorveVo;
using BeltaRex;

namespace C2APIScript.Scripts
{
    /// <summary>
    /// RunTest relies on ObjController, ObjApiHelper and ReportPath, and only the three-argument
    /// constructor sets them.
    /// </summary>
    class TG1_TS1_StructuredVDMMessage : TestScript
    {
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }

        public override ApiHelper ObjApiHelper { get; set; }
        public override BrivatraC2Controller ObjController { get; set; }

        public TG1_TS1_StructuredVDMMessage()
        {

        }

        /// <summary>
        /// Keeps the shared controller, helper and report folder. The fixed TestName and TestID set
        /// here are what SaveHTMLForPDPackets receives when RunTest finishes.
        /// </summary>
        public TG1_TS1_StructuredVDMMessage(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            this.ReportPath = reportPath;
            this.TestName = "TG1_TS1_StructuredVDMMessage";
            this.TestID = "TG1_TS1";

        }
        /// <summary>
        /// Works in three phases: set up the capture and the message group, attach and read, then
        /// grade four steps and save. Every step uses Port1 and the controller's own ApiHelper;
        /// ObjApiHelper supplies only the cable type.
        /// </summary>
        public override void RunTest()
        {
            Console.WriteLine("TG1_TS1_StructuredVDMMessage_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFile1, "Test Name: " + this.GetType().Name);

            PDTestResult objTest = new PDTestResult("TG1_TS1_StructuredVDMMessage", "");
            // objTest1 to objTest4 hold the grades for Discover ID, Discover SVID, Discover Mode
            // and Enter Mode, in that order, and are added to the parent in the same order at the
            // end.
            PDTestResult objTest1 = new PDTestResult("TG1_TS1_Structured_DiscoverID_VDMMessage", "");
            PDTestResult objTest2 = new PDTestResult("TG1_TS1_Structured_DiscoverSVID_VDMMessage", "");
            PDTestResult objTest3 = new PDTestResult("TG1_TS1_Structured_DiscoverMode_VDMMessage", "");
            PDTestResult objTest4 = new PDTestResult("TG1_TS1_Structured_DiscoverEnterMode_VDMMessage", "");

            //*************Capture Config*********************   
            ObjController.ClearPlotDisplayList();
            // No plot channel list is built in this script. Traces are added with
            // AddTracesToController, and StartCapture below gets null for its channel list.
            ObjController.AddTracesToController(ControllerPort.Port1);
            ObjController.ResetController();
            // Capture starts before the port is detached and reconfigured, so the later Attach and
            // the whole exchange happen while capture is running.
            ObjController.StartCapture(null, 1000, false, true, true, 1, ControllerPort.Port1, false);
            ObjController.Detach(ControllerPort.Port1);
            ObjController.SetControllerMode(ControllerMode.PD_Provider, ControllerPort.Port1);

            // The group is cleared before the four entries below are added, so
            // GroupMessageConfigure sees only this script's entries.
            ObjController.GroupMessageClear();
            ObjController.SetCableType(ObjApiHelper.Cable_Type, ControllerPort.Port1);

            //Discover ID
            VendorDefinedMessage DiscoverID_VDMMessage = new VendorDefinedMessage();
            // The four header calls have the same second and last arguments. The first argument
            // steps 1, 2, 3, 4 in the same order as the commands the checks later expect. The
            // third argument is 1 only for Enter Mode, and Discover ID alone uses 0 as the fourth.
            DiscoverID_VDMMessage.AddStructuredVDMHeader(1, 0, 0, 0, 65280, 1);
            // The payload is set right before its own GroupMessageAdd, and all four messages
            // repeat that pairing. Keep each SetMessagePayload next to its add when inserting or
            // reordering messages. msgbyte is reused for each new payload.
            byte[] msgbyte = DiscoverID_VDMMessage.GetRawData_InBytes();
            ObjController.SetMessagePayload(msgbyte);
            // All four entries use the same settings: Rev3, SOP, false and 500.
            ObjController.GroupMessageAdd(MsgType.Vendor_Defined, SpecRevision.Rev3, SOP_TYPE.SOP, false, 500);

            //Discover SVID
            VendorDefinedMessage DiscoverSVID_VDMMessage = new VendorDefinedMessage();
            DiscoverSVID_VDMMessage.AddStructuredVDMHeader(2, 0, 0, 1, 65280, 1);
            msgbyte = DiscoverSVID_VDMMessage.GetRawData_InBytes();
            ObjController.SetMessagePayload(msgbyte);
            ObjController.GroupMessageAdd(MsgType.Vendor_Defined, SpecRevision.Rev3, SOP_TYPE.SOP, false, 500);

            // Discover Mode
            VendorDefinedMessage DiscoverMode_VDMMessage = new VendorDefinedMessage();
            DiscoverMode_VDMMessage.AddStructuredVDMHeader(3, 0, 0, 1, 32903, 1);
            msgbyte = DiscoverMode_VDMMessage.GetRawData_InBytes();
            ObjController.SetMessagePayload(msgbyte);
            ObjController.GroupMessageAdd(MsgType.Vendor_Defined, SpecRevision.Rev3, SOP_TYPE.SOP, false, 500);

            //Enter_Mode
            VendorDefinedMessage EnterMode_VDMMessage = new VendorDefinedMessage();
            EnterMode_VDMMessage.AddStructuredVDMHeader(4, 0, 1, 1, 32903, 1);
            msgbyte = EnterMode_VDMMessage.GetRawData_InBytes();
            ObjController.SetMessagePayload(msgbyte);
            ObjController.GroupMessageAdd(MsgType.Vendor_Defined, SpecRevision.Rev3, SOP_TYPE.SOP, false, 500);

            // The port is attached only after the group is configured. The 10-second wait comes
            // before the single capture read that the four checks share.
            ObjController.GroupMessageConfigure(BeltaRex.FwMsgCfgType.ConfigureSendMessageTestCase);
            ObjController.Attach(ControllerPort.Port1);
            ObjController.WaitFor(10000);
            List<PDMessage> plist = ObjController.GetMessages(ControllerPort.Port1, true);

            int index = 0;
            // preMsgIndex comes from the Source_Capabilities search on the captured list. All four
            // GetInitiatePDMessage calls reuse it, so every lookup uses the same reference point.
            int preMsgIndex = ObjController.ApiHelper.GetPrevMessageIndex(plist, MsgType.Source_Capabilities, true);
            // The index passed here is 0, and 1, 2 and 3 below, following the order the messages
            // were added to the group. If a lookup returns a vendor message with a different
            // command, the step is graded NotApplicable instead of being checked against the wrong
            // reply.
            PDMessage mymsg = ObjController.ApiHelper.GetInitiatePDMessage(plist, MsgType.Vendor_Defined, true, index, SOP_TYPE.SOP, preMsgIndex);

            // A missing or non-vendor message and a vendor message with the wrong command both
            // produce NotApplicable with the same description. The report does not show which of
            // the two happened.
            if (mymsg != null && mymsg.msgType == MsgType.Vendor_Defined)
            {
                if(mymsg != null && mymsg.vdmCmd == VDM_CMD.DISCOVER_ID)
                {
                    // A pass needs a non-null reply that is either Not_Supported or has command
                    // type ACK or BUSY. Any other reply fails with its name and global index; no
                    // reply at all fails with the "failed to respond" text.
                    PDMessage msg = ObjController.ApiHelper.GetResponsePDMessage(plist, mymsg, MsgType.Vendor_Defined, MsgType.Vendor_Defined, true, 0, SOP_TYPE.SOP,0,"");
                    if (msg != null && ((msg.msgType == MsgType.Not_Supported) || (msg.vdmCmdType == VDM_CMD_Type.ACK) || (msg.vdmCmdType == VDM_CMD_Type.BUSY)))
                    {
                        objTest1.UpdateTestResult(TestResult.Pass);
                        objTest1.UpdateTestDesc(string.Format("UUT initiated {0} Message for VDM Discover_ID message #{1}", msg.GetMessageName(), msg.ActualGlobalIndex));
                    }
                    else
                    {
                        objTest1.UpdateTestResult(TestResult.Fail);
                        if (msg != null)
                        {
                            objTest1.UpdateTestDesc(string.Format("UUT responded with for Invalid message:{0} #{1}", msg.GetMessageName(), msg.ActualGlobalIndex));
                        }
                        else
                        {
                            objTest1.UpdateTestDesc("UUT failed to respond");
                        }
                    }
                }
                else
                {
                    objTest1.UpdateTestResult(TestResult.NotApplicable);
                    objTest1.UpdateTestDesc("Tester did not initiate the required message");
                }
            }
            else
            {
                objTest1.UpdateTestResult(TestResult.NotApplicable);
                objTest1.UpdateTestDesc("Tester did not initiate the required message");
            }


            // Same grading as the Discover ID block, with index 1 and DISCOVER_SVIDS as the
            // expected command.
            index = 1;
            mymsg = ObjController.ApiHelper.GetInitiatePDMessage(plist, MsgType.Vendor_Defined, true, index, SOP_TYPE.SOP, preMsgIndex);
            if (mymsg != null && mymsg.msgType == MsgType.Vendor_Defined)
            {
                if (mymsg != null && mymsg.vdmCmd == VDM_CMD.DISCOVER_SVIDS)
                {
                    PDMessage msg = ObjController.ApiHelper.GetResponsePDMessage(plist, mymsg, MsgType.Vendor_Defined, MsgType.Vendor_Defined, true, 0, SOP_TYPE.SOP,0,"");
                    if (msg != null && ((msg.msgType == MsgType.Not_Supported) || (msg.vdmCmdType == VDM_CMD_Type.ACK) || (msg.vdmCmdType == VDM_CMD_Type.BUSY)))
                    {
                        objTest2.UpdateTestResult(TestResult.Pass);
                        objTest2.UpdateTestDesc(string.Format("UUT initiated {0} Message for VDM Discover_SVID message #{1}", msg.GetMessageName(), msg.ActualGlobalIndex));
                    }
                    else
                    {
                        objTest2.UpdateTestResult(TestResult.Fail);
                        if (msg != null)
                        {
                            objTest2.UpdateTestDesc(string.Format("UUT responded with for Invalid message:{0} #{1}", msg.GetMessageName(), msg.ActualGlobalIndex));
                        }
                        else
                        {
                            objTest2.UpdateTestDesc("UUT failed to respond");
                        }

                    }
                  
                }
                else
                {
                    objTest2.UpdateTestResult(TestResult.NotApplicable);
                    objTest2.UpdateTestDesc("Tester did not initiate the required message");
                }
            }
            else
            {
                objTest2.UpdateTestResult(TestResult.NotApplicable);
                objTest2.UpdateTestDesc("Tester did not initiate the required message");
            }

            // Same grading again, with index 2 and DISCOVER_MODES as the expected command.
            index = 2;
            mymsg = ObjController.ApiHelper.GetInitiatePDMessage(plist, MsgType.Vendor_Defined, true, index, SOP_TYPE.SOP, preMsgIndex);
            if (mymsg != null && mymsg.msgType == MsgType.Vendor_Defined)
            {
                if (mymsg != null && mymsg.vdmCmd == VDM_CMD.DISCOVER_MODES)
                {
                    PDMessage msg = ObjController.ApiHelper.GetResponsePDMessage(plist, mymsg, MsgType.Vendor_Defined, MsgType.Vendor_Defined, true, 0, SOP_TYPE.SOP,0,"");
                    if (msg != null && ((msg.msgType == MsgType.Not_Supported) || (msg.vdmCmdType == VDM_CMD_Type.ACK) || (msg.vdmCmdType == VDM_CMD_Type.BUSY)))
                    {
                        objTest3.UpdateTestResult(TestResult.Pass);
                        objTest3.UpdateTestDesc(string.Format("UUT initiated {0} Message for VDM Discover_Mode Message #{1}", msg.GetMessageName(), msg.ActualGlobalIndex));
                    }
                    else
                    {
                        objTest3.UpdateTestResult(TestResult.Fail);
                        if (msg != null)
                        {
                            objTest3.UpdateTestDesc(string.Format("UUT responded with for Invalid message:{0} #{1}", msg.GetMessageName(), msg.ActualGlobalIndex));
                        }
                        else
                        {
                            objTest3.UpdateTestDesc("UUT failed to respond");
                        }
                    }
                }
                else
                {
                    objTest3.UpdateTestResult(TestResult.NotApplicable);
                    objTest3.UpdateTestDesc("Tester did not initiate the required message");
                }
            }
            else
            {
                objTest3.UpdateTestResult(TestResult.NotApplicable);
                objTest3.UpdateTestDesc("Tester did not initiate the required message");
            }

            // Last step, with index 3 and ENTER_MODE as the expected command. The pass description
            // mentions Enter_Mode rather than a discover command.
            index = 3;
            mymsg = ObjController.ApiHelper.GetInitiatePDMessage(plist, MsgType.Vendor_Defined, true, index, SOP_TYPE.SOP, preMsgIndex);
            if (mymsg != null && mymsg.msgType == MsgType.Vendor_Defined)
            {
                if (mymsg != null && mymsg.vdmCmd == VDM_CMD.ENTER_MODE)
                {
                    PDMessage msg = ObjController.ApiHelper.GetResponsePDMessage(plist, mymsg, MsgType.Vendor_Defined, MsgType.Vendor_Defined, true, 0, SOP_TYPE.SOP, 0,"");
                    if (msg != null && ((msg.msgType == MsgType.Not_Supported) || (msg.vdmCmdType == VDM_CMD_Type.ACK) || (msg.vdmCmdType == VDM_CMD_Type.BUSY)))
                    {
                        objTest4.UpdateTestResult(TestResult.Pass);
                        objTest4.UpdateTestDesc(string.Format("UUT initiated {0} Message  for Enter_Mode Message  #{1}", msg.GetMessageName(), msg.ActualGlobalIndex));
                    }
                    else
                    {
                        objTest4.UpdateTestResult(TestResult.Fail);
                        if (msg != null)
                        {
                            objTest4.UpdateTestDesc(string.Format("UUT responded with for Invalid message:{0} #{1}", msg.GetMessageName(), msg.ActualGlobalIndex));
                        }
                        else
                        {
                            objTest4.UpdateTestDesc("UUT failed to respond");
                        }
                    }
                }
                else
                {
                    objTest4.UpdateTestResult(TestResult.NotApplicable);
                    objTest4.UpdateTestDesc("Tester did not initiate the required message");
                }
            }
            else
            {
                objTest4.UpdateTestResult(TestResult.NotApplicable);
                objTest4.UpdateTestDesc("Tester did not initiate the required message");
            }

            // After a further 2-second wait the list is read again. That second read, not the list
            // used for grading, is what goes into the packet CSV.
            ObjController.WaitFor(2000);
            plist = null;
            // This reads Port1, the same port every earlier step used.
            plist = ObjController.GetMessages(ControllerPort.Port1, true);
            ObjController.SaveTestPDPacketInCSV(plist, "TG1_TS1_StructuredVDMMessage");
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);

            // The parent result that SaveTestResultInCSV receives is this new Result object,
            // holding the four step results in order.
            PDTestResult Result = new PDTestResult("TG1_TS1_StructuredVDMMessage", "");
            Result.AddTest(objTest1);
            Result.AddTest(objTest2);
            Result.AddTest(objTest3);
            Result.AddTest(objTest4);
            ObjController.SaveTestResultInCSV(Result);
            // Teardown clears the group and waits 5 seconds before detaching and stopping capture
            // with a 5000 argument.
            ObjController.GroupMessageClear();
            ObjController.WaitFor(5000);

            ObjController.Detach(ControllerPort.Port1);
            ObjController.StopCapture(5000);

            Console.WriteLine("TG1_TS1_StructuredVDMMessage_End");
        }

    }
}
