/*
 * Checks how the unit under test handles a Soft_Reset on Port1, with the controller as PD
 * provider. After one attach and detach with no group, the group is set to replace messages and
 * given a soft-reset response, then the port is attached for 15 seconds. Grading follows a chain:
 * Soft_Reset answered by Reject, Wait acknowledged by GoodCRC, Hard_Reset after that GoodCRC, then
 * a second Soft_Reset answered by Accept. The first broken link sets Fail, NotSupported or
 * NotApplicable and ends grading. The single result, packet CSV and HTML all come from one capture
 * read.
 */
using System;
using SelvaDex;
using System.Collections.Generic;
using TestCaseHelper;
using AppFrameWork;
using IxneRio;
using BeltaRex;



namespace C2APIScript.Scripts
{
    class TG4_TS2_Reject_On_SoftReset : TestScript
    {
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }

        public override ApiHelper ObjApiHelper { get; set; }
        public override BrivatraC2Controller ObjController { get; set; }

        public TG4_TS2_Reject_On_SoftReset()
        {

        }

        /// <summary>
        /// Sets the shared controller, helper and report folder, plus the fixed name and ID that
        /// the HTML save uses.
        /// </summary>
        public TG4_TS2_Reject_On_SoftReset(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            this.ReportPath = reportPath;
            this.TestName = "TG4_TS2_Reject_On_SoftReset";
            this.TestID = "TG4_TS2";

        }
        /// <summary>
        /// Capture starts once and stays on through both attach periods, so the list read after the
        /// second detach covers the whole run.
        /// </summary>
        public override void RunTest()
        {
            Console.WriteLine("TG4_TS2_Reject_On_SoftReset_Execution_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFile1, "Test Name: " + this.GetType().Name);

            PDTestResult objTest = new PDTestResult("Test.TG4.TS2.Reject On SoftReset", "");

            //*************Capture Config*********************   
            List<MeasurementChannel> plotChList = null;
            ObjController.ClearPlotDisplayList();
            plotChList = ObjController.AddPlotDisplayList(MeasurementChannel.Channel_CC1);
            plotChList = ObjController.AddPlotDisplayList(MeasurementChannel.Channel_VBUS);
            ObjController.ResetController();
            ObjController.StartCapture(plotChList, 1000, false, true, true, 1, ControllerPort.Port1, false);
            ObjController.Detach(ControllerPort.Port1);
            ObjController.SetControllerMode(ControllerMode.PD_Provider, ControllerPort.Port1);

            ObjController.WaitFor(1000);
            ObjController.SetCableType(ObjApiHelper.Cable_Type, ControllerPort.Port1);
            // This first attach runs for 5 seconds with no group configured, and the port is then
            // detached for 5 seconds.
            ObjController.Attach(ControllerPort.Port1);
            ObjController.WaitFor(5000);
            ObjController.Detach(ControllerPort.Port1);
            ObjController.WaitFor(5000);
            // SetControllerMode is called a second time after the first detach, before the group
            // is cleared and set up for the graded run.
            ObjController.SetControllerMode(ControllerMode.PD_Provider, ControllerPort.Port1);
            ObjController.WaitFor(1000);
            ObjController.GroupMessageClear();

            // Both configuration calls come before GroupMessageConfigure with
            // ConfigureReplaceMessage and before the second Attach. Keep that order when changing
            // the setup.
            ObjController.ConfigureReplacePDMessageInGroup(false, MsgType.Accept, MsgType.Reject, Type_of_Msg.HardReset_Msg, Type_of_Msg.Accept_Msg, 3);
            ObjController.ConfigureSoftResetResponse(1, 3);

            ObjController.GroupMessageConfigure(FwMsgCfgType.ConfigureReplaceMessage);

            ObjController.Attach(ControllerPort.Port1);
            ObjController.WaitFor(15000);
            ObjController.Detach(ControllerPort.Port1);
            ObjController.WaitFor(2000);
            // Only this one read is taken. Grading and the packet CSV both use listMsg.
            List<PDMessage> listMsg = ObjController.GetMessages(ControllerPort.Port1, true);
            // The Soft_Reset lookup uses the overload with no preMsgIndex, index 1 and flag false.
            // The second Soft_Reset later uses index 2.
            PDMessage softResetMsg = ObjController.ApiHelper.GetInitiatePDMessage(listMsg, MsgType.Soft_Reset, false, 1, SOP_TYPE.SOP);
            if (softResetMsg != null && softResetMsg.msgType == MsgType.Soft_Reset)
            {
                // Only a Reject reply goes on to the Wait check. Anything else fails here with the
                // reply's name and index, or with "UUT failed to respond".
                PDMessage softResetReply = ObjController.ApiHelper.GetResponsePDMessage(listMsg, softResetMsg, MsgType.Soft_Reset, MsgType.Reject, false, 1, SOP_TYPE.SOP, 0, "");
                if (softResetReply != null && softResetReply.msgType == MsgType.Reject)
                {
                    // The Wait lookup uses nothing from the Soft_Reset found above. It passes
                    // index 0 and preMsgIndex 0.
                    PDMessage initPdMessage = ObjController.ApiHelper.GetInitiatePDMessage(listMsg, MsgType.Wait, false, 0, SOP_TYPE.SOP, 0);
                    if (initPdMessage != null && initPdMessage.msgType == MsgType.Wait)
                    {
                        PDMessage GoodCrcPDMessage = ObjController.ApiHelper.GetResponsePDMessage(listMsg, initPdMessage, MsgType.Wait, MsgType.GoodCrc, false, 0, SOP_TYPE.SOP, 0, "");
                        if (GoodCrcPDMessage != null && GoodCrcPDMessage.msgType == MsgType.GoodCrc)
                        {
                            //Hard Reset should receive after Good Crc
                            PDMessage replyAfterWait = ObjController.ApiHelper.GetResponsePDMessage(listMsg, GoodCrcPDMessage, MsgType.GoodCrc, MsgType.Hard_Reset, true, 0, SOP_TYPE.SOP, 0, "");
                            // A Not_Supported in place of the Hard_Reset gives NotSupported rather
                            // than Fail. Any other message, or none, fails and names what arrived
                            // or "no message".
                            if (replyAfterWait != null && replyAfterWait.msgType == MsgType.Hard_Reset)
                            {
                                PDMessage secondSoftResetMsg = ObjController.ApiHelper.GetInitiatePDMessage(listMsg, MsgType.Soft_Reset, false, 2, SOP_TYPE.SOP);
                                if (secondSoftResetMsg != null && secondSoftResetMsg.msgType == MsgType.Soft_Reset)
                                {
                                    // Only an Accept reply to the second Soft_Reset gives Pass.
                                    // The pass description names the Wait's GoodCRC message, not
                                    // the Accept.
                                    PDMessage secondSoftResetReply = ObjController.ApiHelper.GetResponsePDMessage(listMsg, secondSoftResetMsg, MsgType.Soft_Reset, MsgType.Accept, false, 1, SOP_TYPE.SOP, 0, "");
                                    if (secondSoftResetReply != null && secondSoftResetReply.msgType == MsgType.Accept)
                                    {
                                        objTest.UpdateTestResult(TestResult.Pass);
                                        objTest.UpdateTestDesc(string.Format("UUT responded with {0} #{1}", GoodCrcPDMessage.GetMessageName(), GoodCrcPDMessage.ActualGlobalIndex));
                                    }
                                    else
                                    {
                                        objTest.UpdateTestResult(TestResult.Fail);
                                        if (secondSoftResetReply != null)
                                        {
                                            objTest.UpdateTestDesc(string.Format("UUT responded with invalid message:{0} #{1}", secondSoftResetReply.GetMessageName(), secondSoftResetReply.ActualGlobalIndex));
                                        }
                                        else
                                        {
                                            objTest.UpdateTestDesc("UUT failed to respond");
                                        }

                                    }
                                }
                                else
                                {
                                    // NotApplicable here means no second Soft_Reset was found at
                                    // index 2.
                                    objTest.UpdateTestResult(TestResult.NotApplicable);
                                    objTest.UpdateTestDesc("Tester did not initiate the required message");

                                }
                            }
                            else if (replyAfterWait != null && replyAfterWait.msgType == MsgType.Not_Supported)
                            {
                                objTest.UpdateTestResult(TestResult.NotSupported);
                                if (GoodCrcPDMessage != null)
                                {
                                    objTest.UpdateTestDesc(string.Format("UUT responded with {0} #{1}", GoodCrcPDMessage.GetMessageName(), GoodCrcPDMessage.ActualGlobalIndex));
                                }
                                else
                                {
                                    objTest.UpdateTestDesc("UUT failed to respond");
                                }
                            }
                            else
                            {
                                objTest.UpdateTestResult(TestResult.Fail);
                                objTest.UpdateTestDesc(string.Format("UUT responded for {0} #{1}: is {2}; Expected: Hard_Reset ",
                                    GoodCrcPDMessage.GetMessageName(), GoodCrcPDMessage.ActualGlobalIndex, replyAfterWait != null ? replyAfterWait.GetMessageName() : "no message"));
                            }

                        }
                        else
                        {
                            objTest.UpdateTestResult(TestResult.Fail);
                            if (GoodCrcPDMessage != null)
                            {
                                objTest.UpdateTestDesc(string.Format("UUT responded with invalid message:{0} #{1}", GoodCrcPDMessage.GetMessageName(), GoodCrcPDMessage.ActualGlobalIndex));
                            }
                            else
                            {
                                objTest.UpdateTestDesc("UUT failed to respond");
                            }
                        }
                    }
                    else
                    {
                        objTest.UpdateTestResult(TestResult.NotApplicable);
                        objTest.UpdateTestDesc("Tester did not initiate the required message");
                    }
                }
                else
                {
                    // A Soft_Reset answered by anything other than Reject fails here, before any
                    // Wait is looked for.
                    objTest.UpdateTestResult(TestResult.Fail);
                    if (softResetReply != null)
                    {
                        objTest.UpdateTestDesc(string.Format("UUT responded with invalid message:{0} #{1}", softResetReply.GetMessageName(), softResetReply.ActualGlobalIndex));
                    }
                    else
                    {
                        objTest.UpdateTestDesc("UUT failed to respond");
                    }
                }
            }
            // UpdateVoltageToPDMessage runs before the result and packets are saved. The packet
            // CSV uses listMsg as read before grading.
            ObjController.UpdateVoltageToPDMessage(ControllerPort.Port1);
            ObjController.SaveTestResultInCSV(objTest);
            //Save LPD Packet Test Result in CSV and HTML
            ObjController.SaveTestPDPacketInCSV(listMsg, "TG4_TS2_Reject_On_SoftReset");
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);

            // Teardown detaches, stops capture and only then clears the group, followed by a
            // 5-second wait.
            ObjController.Detach(ControllerPort.Port1);
            ObjController.StopCapture(5000);
            ObjController.GroupMessageClear();
            ObjController.WaitFor(5000);
            Console.WriteLine("TG4_TS2_Reject_On_SoftReset_Execution_End");
        }

    }
}
