/*
 * Sends four messages on Port1 as one configured group: a vendor-defined message, then Accept,
 * Reject and Wait. It checks that the unit under test acknowledges each one with GoodCRC. RunTest
 * plots CC1 and VBUS, attaches for 15 seconds and detaches, then grades each step from the
 * captured list. A step passes only when a GoodCRC is found and the tester's own message has
 * status Passed. After the packets are saved, BIST_Validation overwrites the vendor-defined step's
 * grade, and the four sub-results are written under one parent.
 */
using System;
using SelvaDex;
using System.Collections.Generic;
using TestCaseHelper;
using AppFrameWork;
using IxneRio;
using SourcePdTestCasesDLL.Common;
using BeltaRex;

namespace C2APIScript.Scripts
{
    /// <summary>
    /// commonCompliance is created with each instance and used only after the capture is saved:
    /// once for BIST_Validation and once for SendMessageTestCase_Validation.
    /// </summary>
    class TG3_TS1_ControlValidMesaage : TestScript
    {
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override BrivatraC2Controller ObjController { get; set; }

        CommonCompliance commonCompliance = new CommonCompliance();
        public TG3_TS1_ControlValidMesaage()
        {

        }

        /// <summary>
        /// Sets the shared controller, helper and report folder, plus the fixed name and ID used
        /// for the HTML and for SendMessageTestCase_Validation.
        /// </summary>
        public TG3_TS1_ControlValidMesaage(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            this.ReportPath = reportPath;
            this.TestName = "TG3_TS1_ControlValidMesaage";
            this.TestID = "TG3_TS1";
        }
        public override void RunTest()
        {

            Console.WriteLine("TG3_TS1_ControlValidMesaage_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFile1, "Test Name: " + this.GetType().Name);

            PDTestResult objTest = new PDTestResult("TG3_TS1_ControlValidMesaage", "");
            // objBistTest is graded on the vendor-defined step and later takes the BIST_Validation
            // result. objTest1 to objTest3 cover Accept, Reject and Wait.
            PDTestResult objBistTest = new PDTestResult("Test.Control.GoodCRC", "");
            PDTestResult objTest1 = new PDTestResult("Test.Control.Accept", "");
            PDTestResult objTest2 = new PDTestResult("Test.Control.Reject", "");
            PDTestResult objTest3 = new PDTestResult("Test.Control.Wait", "");

            //*************Capture Config*********************   
            List<MeasurementChannel> plotChList = null;
            ObjController.ClearPlotDisplayList();
            plotChList = ObjController.AddPlotDisplayList(MeasurementChannel.Channel_CC1);
            plotChList = ObjController.AddPlotDisplayList(MeasurementChannel.Channel_VBUS);

            ObjController.ResetController();
            // This script passes 0 as StartCapture's sixth argument, where the other scripts pass
            // 1.
            ObjController.StartCapture(plotChList, 1000, false, true, true, 0, ControllerPort.Port1, false);
            ObjController.Detach(ControllerPort.Port1);
            ObjController.SetControllerMode(ControllerMode.PD_Provider, ControllerPort.Port1);

            {

                // SetCableType runs only when TestContext.PORT names Port1, compared
                // case-insensitively. For any other value this script does not call it.
                if (TestContext.PORT.ToUpper() == SelvaDex.ControllerPort.Port1.ToString().ToUpper())
                {
                    this.ObjController.SetCableType(ObjApiHelper.Cable_Type, ControllerPort.Port1);
                }


                ObjController.WaitFor(2000);
                // The group is cleared first and then filled in the order Vendor_Defined, Accept,
                // Reject, Wait. The grading indices 0 to 3 follow that order, and every entry uses
                // Rev3, SOP, false and 350.
                ObjController.GroupMessageClear();
                //GoodCRC
                ObjController.GroupMessageAdd(MsgType.Vendor_Defined, SpecRevision.Rev3, SOP_TYPE.SOP, false, 350);
                //Accept
                ObjController.GroupMessageAdd(MsgType.Accept, SpecRevision.Rev3, SOP_TYPE.SOP, false, 350);
                ObjController.GroupMessageAdd(MsgType.Reject, SpecRevision.Rev3, SOP_TYPE.SOP, false, 350);
                ObjController.GroupMessageAdd(MsgType.Wait, SpecRevision.Rev3, SOP_TYPE.SOP, false, 350);

                // After configuring, the port is attached for 15 seconds and detached, and a
                // further 2-second wait comes before the first capture read.
                ObjController.GroupMessageConfigure(FwMsgCfgType.ConfigureSendMessageTestCase);
                ObjController.Attach(ControllerPort.Port1);
                ObjController.WaitFor(15000);
                ObjController.Detach(ControllerPort.Port1);

                ObjController.WaitFor(2000);


                //Validate PD Packet & RDO for GoodCRC
                List<PDMessage> plist = null;
                plist = ObjController.GetMessages(ControllerPort.Port1, true);
                {                  
                    int index = 0;
                    PDMessage initPdMessage = null;
                    PDMessage responsePdMsg = null;

                    //VDM: Discover_ID 
                    int preMsgIndex = ObjController.ApiHelper.GetPrevMessageIndex(plist, MsgType.Hard_Reset, true);
                    // preMsgIndex comes from a Hard_Reset search and is reused by all four
                    // lookups. The structured-message script uses Source_Capabilities instead.
                    initPdMessage = ObjController.ApiHelper.GetInitiatePDMessage(plist, MsgType.Vendor_Defined, true, index, SOP_TYPE.SOP, preMsgIndex);
                    if (initPdMessage != null && initPdMessage.msgType == MsgType.Vendor_Defined)
                    {
                        // The GoodCrc response is searched with false and 1, where the
                        // structured-message script passes true and 0. Passing also needs
                        // initPdMessage.status to be Passed, so a message that was acknowledged
                        // but failed its own validation is graded Fail.
                        responsePdMsg = ObjController.ApiHelper.GetResponsePDMessage(plist, initPdMessage, MsgType.Vendor_Defined, MsgType.GoodCrc, false, 1, SOP_TYPE.SOP, 0, "");
                        if (responsePdMsg != null && responsePdMsg.msgType == MsgType.GoodCrc && initPdMessage.status == ValidationStatus.Passed)
                        {
                        objBistTest.UpdateTestResult(TestResult.Pass);
                        objBistTest.UpdateTestDesc(string.Format("Vendor_Defined:{0} #{1} was successful", initPdMessage.GetMessageName(), initPdMessage.ActualGlobalIndex));
                    }
                        else
                        {
                        objBistTest.UpdateTestResult(TestResult.Fail);
                        objBistTest.UpdateTestDesc(string.Format("Vendor_Defined:{0} #{1} Failed", initPdMessage.GetMessageName(), initPdMessage.ActualGlobalIndex));
                    }
                    }
                    else
                    {
                    // NotApplicable covers both no message found and a message of the wrong type.
                    // The description depends only on whether initPdMessage is null.
                    objBistTest.UpdateTestResult(TestResult.NotApplicable);
                    if(initPdMessage != null)
                    {
                        objBistTest.UpdateTestDesc(string.Format("UUT Failed to responded with GoodCRC for {0} #{1}", initPdMessage.GetMessageName(), initPdMessage.ActualGlobalIndex));
                    }
                    else
                    {
                        objBistTest.UpdateTestDesc(string.Format("Tester did not initiated the required message"));
                    }
                        
                    }
                    
                    // Accept
                    index = 1;
                    // Accept, Reject and Wait repeat the same grading with index 1, 2 and 3. Each
                    // uses its own message type in the lookup, the type check and the response
                    // call.
                    initPdMessage = ObjController.ApiHelper.GetInitiatePDMessage(plist, MsgType.Accept, true, index, SOP_TYPE.SOP, preMsgIndex);
                    if (initPdMessage != null && initPdMessage.msgType == MsgType.Accept)
                    {
                        responsePdMsg = ObjController.ApiHelper.GetResponsePDMessage(plist, initPdMessage, MsgType.Accept, MsgType.GoodCrc, false, 1, SOP_TYPE.SOP, 0, "");

                        if (responsePdMsg != null && responsePdMsg.msgType == MsgType.GoodCrc && initPdMessage.status == ValidationStatus.Passed)
                    {
                        objTest1.UpdateTestResult(TestResult.Pass);
                            objTest1.UpdateTestDesc(string.Format("Accept:{0} #{1} was successful", initPdMessage.GetMessageName(), initPdMessage.ActualGlobalIndex));

                        }
                        else
                        {
                        objTest1.UpdateTestResult(TestResult.Fail);
                        objTest1.UpdateTestDesc(string.Format("Accept:{0} #{1} Failed", initPdMessage.GetMessageName(), initPdMessage.ActualGlobalIndex));
                    }
                    }
                    else
                    {

                        objTest1.UpdateTestResult(TestResult.NotApplicable);
                        if (initPdMessage != null)
                        {
                            objTest1.UpdateTestDesc(string.Format("UUT Failed to responded with GoodCRC for {0} #{1}", initPdMessage.GetMessageName(), initPdMessage.ActualGlobalIndex));
                        }
                        else
                        {
                            objTest1.UpdateTestDesc(string.Format("Tester did not initiated the required message"));
                        }

                    }

                    //Reject 
                    index = 2;
                    // Reject step, index 2: a GoodCrc reply plus Passed status gives Pass,
                    // otherwise Fail, with NotApplicable when no Reject is found.
                    initPdMessage = ObjController.ApiHelper.GetInitiatePDMessage(plist, MsgType.Reject, true, index, SOP_TYPE.SOP, preMsgIndex);
                    if (initPdMessage != null && initPdMessage.msgType == MsgType.Reject)
                    {
                    responsePdMsg = ObjController.ApiHelper.GetResponsePDMessage(plist, initPdMessage, MsgType.Reject, MsgType.GoodCrc, false, 1, SOP_TYPE.SOP, 0, "");

                        if (responsePdMsg != null && responsePdMsg.msgType == MsgType.GoodCrc && initPdMessage.status == ValidationStatus.Passed)
                        {
                        objTest2.UpdateTestResult(TestResult.Pass);
                            objTest2.UpdateTestDesc(string.Format("Reject:{0} #{1} was successful", initPdMessage.GetMessageName(), initPdMessage.ActualGlobalIndex));

                        }
                        else
                        {
                        objTest2.UpdateTestResult(TestResult.Fail);
                            objTest2.UpdateTestDesc(string.Format("Reject:{0} #{1} Failed", initPdMessage.GetMessageName(), initPdMessage.ActualGlobalIndex));
                        }
                    }
                    else
                    {

                    objTest2.UpdateTestResult(TestResult.NotApplicable);
                    if (initPdMessage != null)
                    {
                        objTest2.UpdateTestDesc(string.Format("UUT Failed to responded with GoodCRC for {0} #{1}", initPdMessage.GetMessageName(), initPdMessage.ActualGlobalIndex));
                    }
                    else
                    {
                        objTest2.UpdateTestDesc(string.Format("Tester did not initiated the required message"));
                    }

                }

                    //Wait 
                    index = 3;
                    // Wait step, index 3, graded the same way as Accept and Reject.
                    initPdMessage = ObjController.ApiHelper.GetInitiatePDMessage(plist, MsgType.Wait, true, index, SOP_TYPE.SOP, preMsgIndex);
                    if (initPdMessage != null && initPdMessage.msgType == MsgType.Wait)
                    {
                    responsePdMsg = ObjController.ApiHelper.GetResponsePDMessage(plist, initPdMessage, MsgType.Wait, MsgType.GoodCrc, false, 1, SOP_TYPE.SOP, 0, "");

                        if (responsePdMsg != null && responsePdMsg.msgType == MsgType.GoodCrc && initPdMessage.status == ValidationStatus.Passed)
                        {
                        objTest3.UpdateTestResult(TestResult.Pass);
                            objTest3.UpdateTestDesc(string.Format("Wait:{0} #{1} was successful", initPdMessage.GetMessageName(), initPdMessage.ActualGlobalIndex));

                        }
                        else
                        {
                        objTest3.UpdateTestResult(TestResult.Fail);
                            objTest3.UpdateTestDesc(string.Format("Wait:{0} #{1} Failed", initPdMessage.GetMessageName(), initPdMessage.ActualGlobalIndex));
                        }
                    }
                    else
                    {

                    objTest3.UpdateTestResult(TestResult.NotApplicable);
                    if (initPdMessage != null)
                    {
                        objTest3.UpdateTestDesc(string.Format("UUT Failed to responded with GoodCRC for {0} #{1}", initPdMessage.GetMessageName(), initPdMessage.ActualGlobalIndex));
                    }
                    else
                    {
                        objTest3.UpdateTestDesc(string.Format("Tester did not initiated the required message"));
                    }
                }
                }



                // After grading, Detach is called again and the capture is read after 2 seconds.
                // This list goes to the packet CSV and to SendMessageTestCase_Validation.
                ObjController.WaitFor(2000);
                ObjController.Detach(ControllerPort.Port1);
                ObjController.WaitFor(2000);
                plist = null;
                plist = ObjController.GetMessages(ControllerPort.Port1, true);
                ObjController.SaveTestPDPacketInCSV(plist, "TG3_TS1_ControlValidMesaage");
                ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
                // The result from BIST_Validation replaces whatever the GoodCRC grading set on
                // objBistTest, so the saved value for that step always comes from this call.
                TestResult BistResult = commonCompliance.BIST_Validation(ObjController);
                objBistTest.UpdateTestResult(BistResult);
                TestResult ControlMessageResult = commonCompliance.SendMessageTestCase_Validation(plist, ObjController, this.TestName);
                // The four sub-results are added to the parent objTest in step order before it is
                // saved.
                objTest.AddTest(objBistTest);
                objTest.AddTest(objTest1);
                objTest.AddTest(objTest2);
                objTest.AddTest(objTest3);

                ObjController.SaveTestResultInCSV(objTest);

                ObjController.WaitFor(5000);

            }
            // StopCapture runs outside the inner block, after the 5-second wait that follows the
            // CSV save.
            ObjController.StopCapture(5000);
            ObjController.WaitFor(2000);
            Console.WriteLine("TG3_TS1_ControlValidMesaage_End");
        }
    }
}
