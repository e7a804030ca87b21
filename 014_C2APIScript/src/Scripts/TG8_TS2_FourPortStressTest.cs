/*
 * Runs a stress test across two controllers with two ports each. Controller two is initialized at
 * its own IP address, both controllers capture as sinks, and all four ports are attached, sent one
 * Request, soft reset, hard reset and detached. Controller two's port lists are read, turned into
 * AtomicMessageSequence lists, saved, and searched for five key messages; controller one's ports
 * then get the same treatment. ValidateMultiPort compares each key message across all four ports
 * into one PDTestResult, which is saved before both controller links are disposed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using TestCaseHelper;
using USB_PDModule;


namespace C2APIScript.Scripts
{
    /// <summary>
    /// Groups report file names, a message name and four PDTestResult objects for a four-port
    /// check. InitTestObject must be called first, because it creates the result objects, which are
    /// otherwise null.
    /// </summary>
    class TG8_Validator
    {
        public string ReportFile_Ctrl1_P1;
        public string ReportFile_Ctrl1_P2;
        public string ReportFile_Ctrl2_P1;
        public string ReportFile_Ctrl2_P2;

        public string MsgToBeValidated;

        /// <summary>
        /// test_Main holds the overall result. The other three hold the controller-one,
        /// controller-two and between-controllers results, as their titles from InitTestObject
        /// show.
        /// </summary>
        public PDTestResult test_Main;
        public PDTestResult test_Ctrl1_TestResult;
        public PDTestResult test_Ctrl2_TestResult;
        public PDTestResult test_Controller_TestResult;


        /// <summary>
        /// testName becomes both the message to validate and part of each title. For example,
        /// "SoftReset" gives the controller-one result the title "Test.TG8.TS2.SoftReset at
        /// controller1".
        /// </summary>
        public void InitTestObject(string testName)
        {
            MsgToBeValidated = testName;
            test_Main = new PDTestResult("Four Port stress test - " + testName, "");
            test_Ctrl1_TestResult = new PDTestResult("Test.TG8.TS2." + testName + " at controller1", "");
            test_Ctrl2_TestResult = new PDTestResult("Test.TG8.TS2." + testName + " at controller2", "");
            test_Controller_TestResult = new PDTestResult("Test.TG8.TS2." + testName + " Between controller1 and controller2", "");

        }

        public void ValidateTest(double timeLimit_Ctrl, double timeLimit_Port)
        {
        }

        public void GetTimestamp(string filePath, string strMsgName, string origin)
        {
        }

    }
    class TG8_TS2_FourPortStressTest : TestScript
    {
        public override string TestName { get; set; }
        public override string TestID { get; set; }

        public override string ReportPath { get; set; }

        public override ApiHelper ObjApiHelper { get; set; }

        public override IxneRio.BrivatraC2Controller ObjController { get; set; }


        public TG8_TS2_FourPortStressTest()
        {

        }

        public TG8_TS2_FourPortStressTest(IxneRio.BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            ObjController = objController;
            ObjApiHelper = objApiHelper;
            ReportPath = reportPath;

            TestName = "TG8_TS2_FourPortStressTest";
            TestID = "TG8_TS2";
        }

        public override void RunTest()
        {
            // Everything runs inside one try, so an exception at any step ends the whole test at
            // that point.
            try
            {

                TG8_Validator objTG8_Validator = new TG8_Validator();

                Console.WriteLine("TG8_TS2_FourPortStressTest_Execution_Started");
                PDTestResult PDTest = new PDTestResult(TestName, "");
                // Each name is TestName with a suffix and no separator, e.g.
                // "TG8_TS2_FourPortStressTestCtrl2_Port1_Capture". The same name is used for both
                // the CSV and the HTML of its list.
                string StrFileName = TestName + "Ctrl2_Port1_Capture";
                string StrFileName2 = TestName + "Ctrl2_Port2_Capture";
                string StrFileName3 = TestName + "Ctrl1_Port1_Capture";
                string StrFileName4 = TestName + "Ctrl1_Port2_Capture";

                // ObjController drives both controllers, and SetControllerIndex chooses which one
                // the following calls act on. Because of this, each block of port calls below is
                // preceded by the index it targets.
                int ControllerOneIndex = 0;
                int ControllerTwoIndex = 1;

                ObjController.SetControllerIndex(ControllerTwoIndex);

                string IP_Address_2 = ObjApiHelper.ControllerTwoIPAddress;

                // Only controller two gets an Initialize call in this method, using the second IP
                // address from the helper.
                int retVal = ObjController.Initialize(IP_Address_2, ControllerTwoIndex);

                // AddPlotDisplayList returns the updated list. That four-channel list is passed to
                // both StartCapture calls, so both controllers record the same channels.
                List<MeasurementChannel> measure = new List<MeasurementChannel>();
                measure = ObjController.AddPlotDisplayList(MeasurementChannel.VBus);
                measure = ObjController.AddPlotDisplayList(MeasurementChannel.CC1);
                measure = ObjController.AddPlotDisplayList(MeasurementChannel.VConn);
                measure = ObjController.AddPlotDisplayList(MeasurementChannel.CC1_CC2_Current);

                ObjController.SetControllerIndex(ControllerTwoIndex);

                ObjController.SetControllerMode(ControllerMode.Sink, ControllerPort.Port1);

                ObjController.StartCapture(measure, 1000, false, false,false, 1, ControllerPort.Port1, false);

                ObjController.WaitFor(500);

                // The CC line streaming timer is reset with controller two selected and before
                // controller one starts capture. Controller two's streamer data is read later
                // through StartReadingStreamerData.
                ObjController.CCLineStreamingTimerReset(ControllerTwoIndex);

                ObjController.SetControllerIndex(ControllerOneIndex);

                ObjController.SetControllerMode(ControllerMode.Sink, ControllerPort.Port1);

                ObjController.StartCapture(measure, 1000, false, false,false, 1, ControllerPort.Port1, false);

                ObjController.WaitFor(500);

                // All four ports are attached before any message is sent: controller one's two
                // first, then controller two's two.
                ObjController.Attach(ControllerPort.Port1);

                ObjController.Attach(ControllerPort.Port2);

                ObjController.SetControllerIndex(ControllerTwoIndex);

                ObjController.Attach(ControllerPort.Port1);

                ObjController.Attach(ControllerPort.Port2);

                ObjController.WaitFor(2000);

                // One Request object is built once and sent on all four ports, so every port sends
                // the same data object.
                RequestMessage RequestMessageObj = new RequestMessage(false);
                RequestMessageObj.AddFixedVariableRequestDataObj(300, 300, 1, false, false, false, false, false, false);

                ObjController.SetControllerIndex(ControllerOneIndex);

                ObjController.SendPdoRequestMessage(RequestMessageObj, ControllerPort.Port1);

                ObjController.SendPdoRequestMessage(RequestMessageObj, ControllerPort.Port2);

                ObjController.SetControllerIndex(ControllerTwoIndex);

                ObjController.SendPdoRequestMessage(RequestMessageObj, ControllerPort.Port1);

                ObjController.SendPdoRequestMessage(RequestMessageObj, ControllerPort.Port2);

                ObjController.WaitFor(2000);

                ObjController.SetControllerIndex(ControllerOneIndex);

                // Soft resets go to all four ports in the same controller order, followed by a 2 s
                // wait.
                ObjController.SendSoftReset(ControllerPort.Port1);

                ObjController.SendSoftReset(ControllerPort.Port2);

                ObjController.SetControllerIndex(ControllerTwoIndex);

                ObjController.SendSoftReset(ControllerPort.Port1);

                ObjController.SendSoftReset(ControllerPort.Port2);

                ObjController.WaitFor(2000);

                ObjController.SetControllerIndex(ControllerOneIndex);

                // On each controller, hard resets go to port 1 and then port 2 with a 10 ms gap. A
                // 1 s wait follows before detaching.
                ObjController.SendHardReset(false, ControllerPort.Port1);

                ObjController.WaitFor(10);

                ObjController.SendHardReset(false, ControllerPort.Port2);

                ObjController.SetControllerIndex(ControllerTwoIndex);

                ObjController.SendHardReset(false, ControllerPort.Port1);

                ObjController.WaitFor(10);

                ObjController.SendHardReset(false, ControllerPort.Port2);

                ObjController.WaitFor(1000);

                ObjController.SetControllerIndex(ControllerOneIndex);

                ObjController.Detach(ControllerPort.Port1);

                ObjController.Detach(ControllerPort.Port2);

                ObjController.SetControllerIndex(ControllerTwoIndex);

                ObjController.Detach(ControllerPort.Port1);

                ObjController.Detach(ControllerPort.Port2);

                // After all ports are detached and 2 s pass, controller two's streamer data is
                // read. The 10 s wait runs before its message lists are taken.
                ObjController.WaitFor(2000);

                ObjController.SetControllerIndex(ControllerTwoIndex);

                ObjController.StartReadingStreamerData(ControllerTwoIndex);

                ObjController.WaitFor(10000);

                ObjController.UpdateVoltageToPDMessage(ControllerPort.Port1);

                ObjController.UpdateVoltageToPDMessage(ControllerPort.Port2);

                // These two lists come from controller two, which is selected here. In the
                // variable names below, Ctrl1 and Ctrl2 follow the port (pDMessages1 is port 1,
                // pDMessages2 is port 2), while the Itr2 set comes from controller one.
                List<PDMessage> pDMessages1 = ObjController.GetMessages(ControllerPort.Port1);

                List<PDMessage> pDMessages2 = ObjController.GetMessages(ControllerPort.Port2);

                // One AMSGenerator builds the lists for all four captures, and null is passed as
                // its second argument each time.
                AMSGenerator objamsGenPort1 = new AMSGenerator();
                List<AtomicMessageSequence> amsListPort1 = new List<AtomicMessageSequence>();
                List<AtomicMessageSequence> amsListPort2 = new List<AtomicMessageSequence>();
                amsListPort1 = objamsGenPort1.GenerateAMSList(pDMessages1, null);
                amsListPort2 = objamsGenPort1.GenerateAMSList(pDMessages2, null);
                // Each list is saved as CSV and as four-port HTML under its own file name, with
                // true passed to both saves.
                ObjController.SaveTestPDPacketInCSV(pDMessages1, StrFileName, true);


                ObjController.SaveHTMLForPDPacketsForFourPort(pDMessages1, ReportPath, StrFileName, TestID, true);

                ObjController.SaveTestPDPacketInCSV(pDMessages2, StrFileName2, true);


                ObjController.SaveHTMLForPDPacketsForFourPort(pDMessages2, ReportPath, StrFileName2, TestID, true);

                ObjController.WaitFor(2000);

                // Five messages are picked from each list: the first control message of any type,
                // the Request in the SourceCap sequence, the GoodCRC in the ExplicitContract
                // sequence, the SoftReset in the SoftReset sequence, and a tester message looked
                // up at index 0 with a false flag.
                ValidateMsgSeq PdoAmsFirstMsgCTRL1 = new ValidateMsgSeq(MsgType.AnyMsg, false, 0, SOP_TYPE.Default, 0, MsgTypeSec.CtrlMsg);
                PDMessage pdReqMsgCtrl1 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages1, PdoAmsFirstMsgCTRL1, PdoAmsFirstMsgCTRL1.iPktIndex);

                ValidateMsgSeq PDOAmsFirstMsgCTRL2 = new ValidateMsgSeq(MsgType.AnyMsg, false, 0, SOP_TYPE.Default, 0, MsgTypeSec.CtrlMsg);
                PDMessage pdReqMsgCtrl2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages2, PDOAmsFirstMsgCTRL2, PDOAmsFirstMsgCTRL2.iPktIndex);

                // GetPDMessageIndexFromAMS finds an index for a named sequence and message type.
                // That index goes into the ValidateMsgSeq, and the list lookup is then given the
                // object's iPktIndex.
                int indxFirstSourceCapBatteryMsgCtrl1 = ObjController.ApiHelper.GetPDMessageIndexFromAMS(amsListPort1, AMSName.SourceCap, MsgType.Request);
                ValidateMsgSeq sourceCapBatteryCtrl1FirstMsg = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.Sop, indxFirstSourceCapBatteryMsgCtrl1, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgScBatteryCtrl1 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages1, sourceCapBatteryCtrl1FirstMsg, sourceCapBatteryCtrl1FirstMsg.iPktIndex);

                int indxFirstSourceCapBatteryMsgCtrl2 = ObjController.ApiHelper.GetPDMessageIndexFromAMS(amsListPort2, AMSName.SourceCap, MsgType.Request);
                ValidateMsgSeq sourceCapBatteryCtrl2FirstMsg = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.Sop, indxFirstSourceCapBatteryMsgCtrl2, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgScBatteryCtrl2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages2, sourceCapBatteryCtrl2FirstMsg, sourceCapBatteryCtrl2FirstMsg.iPktIndex);

                int indxFirstRequestMsgCtrl1 = ObjController.ApiHelper.GetPDMessageIndexFromAMS(amsListPort1, AMSName.ExplicitContract, MsgType.GoodCrC);
                ValidateMsgSeq requestMsgCtrl1FirstMsg = new ValidateMsgSeq(MsgType.GoodCrC, true, 0, SOP_TYPE.Sop, indxFirstRequestMsgCtrl1, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgReqCtrl1 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages1, requestMsgCtrl1FirstMsg, requestMsgCtrl1FirstMsg.iPktIndex);

                int indxFirstRequestMsgCtrl2 = ObjController.ApiHelper.GetPDMessageIndexFromAMS(amsListPort2, AMSName.ExplicitContract, MsgType.GoodCrC);
                ValidateMsgSeq requestMsgCtrl2FirstMsg = new ValidateMsgSeq(MsgType.GoodCrC, true, 0, SOP_TYPE.Sop, indxFirstRequestMsgCtrl2, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgReqCtrl2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages2, requestMsgCtrl2FirstMsg, requestMsgCtrl2FirstMsg.iPktIndex);

                int indxFirstSoftResetMsgCtrl1 = ObjController.ApiHelper.GetPDMessageIndexFromAMS(amsListPort1, AMSName.SoftReset, MsgType.SoftReset);
                // The soft reset lookups match on SOP_TYPE.SoftRst1, where the Request and GoodCRC
                // lookups use Sop.
                ValidateMsgSeq softResetMsgCtrl1FirstMsg = new ValidateMsgSeq(MsgType.SoftReset, true, 0, SOP_TYPE.SoftRst1, indxFirstSoftResetMsgCtrl1, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgSoftRstCtrl1 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages1, softResetMsgCtrl1FirstMsg, softResetMsgCtrl1FirstMsg.iPktIndex);


                int indxFirstSoftResetMsgCtrl2 = ObjController.ApiHelper.GetPDMessageIndexFromAMS(amsListPort2, AMSName.SoftReset, MsgType.SoftReset);
                ValidateMsgSeq softResetMsgCtrl2FirstMsg = new ValidateMsgSeq(MsgType.SoftReset, true, 0, SOP_TYPE.SoftRst1, indxFirstSoftResetMsgCtrl2, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgSoftRstCtrl2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages2, softResetMsgCtrl2FirstMsg, softResetMsgCtrl2FirstMsg.iPktIndex);

                ValidateMsgSeq PdoAmsSecondMsgCtrl1 = new ValidateMsgSeq(MsgType.AnyTesterMsg, true, 0, SOP_TYPE.Default, 0, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgReqCtrl1_2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages1, PdoAmsSecondMsgCtrl1, 0, false);

                ValidateMsgSeq PDOAmsSecondMsgCtrl2 = new ValidateMsgSeq(MsgType.AnyTesterMsg, true, 0, SOP_TYPE.Default, 0, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgReqCtrl2_2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages2, PDOAmsSecondMsgCtrl2, 0, false);


                // Second Iteration
                ObjController.ClearCaptureData();
                // Capture data and both port message lists are cleared while controller two is
                // still selected, before the switch to controller one.
                ObjController.ClearPDMessages(ControllerPort.Port1);
                ObjController.ClearPDMessages(ControllerPort.Port2);
                ObjController.WaitFor(2000);

                // With controller one selected again, these lists are expected to hold controller
                // one's ports and are saved as the Ctrl1 files.
                ObjController.SetControllerIndex(ControllerOneIndex);

                ObjController.WaitFor(2000);

                List<PDMessage> pDMessages3 = ObjController.GetMessages(ControllerPort.Port1);
                List<PDMessage> pDMessages4 = ObjController.GetMessages(ControllerPort.Port2);

                List<AtomicMessageSequence> amsList1 = new List<AtomicMessageSequence>();
                List<AtomicMessageSequence> amsList2 = new List<AtomicMessageSequence>();
                amsList1 = objamsGenPort1.GenerateAMSList(pDMessages3, null);
                amsList2 = objamsGenPort1.GenerateAMSList(pDMessages4, null);

                // In this pass the voltage update runs after GetMessages and the
                // AtomicMessageSequence build. In the first pass it ran before GetMessages.
                ObjController.UpdateVoltageToPDMessage(ControllerPort.Port1);

                ObjController.UpdateVoltageToPDMessage(ControllerPort.Port2);

                ObjController.SaveTestPDPacketInCSV(pDMessages3, StrFileName3, true);


                ObjController.SaveHTMLForPDPacketsForFourPort(pDMessages3, ReportPath, StrFileName3, TestID, true);

                ObjController.WaitFor(2000);

                ObjController.SaveTestPDPacketInCSV(pDMessages4, StrFileName4, true);

                ObjController.SaveHTMLForPDPacketsForFourPort(pDMessages4, ReportPath, StrFileName4, TestID, true);

                ObjController.WaitFor(2000);

                ObjController.SetControllerIndex(ControllerOneIndex);

                // Capture is stopped with controller one selected, after its lists are saved and
                // before the second-pass lookups.
                ObjController.StopCapture(5000);

                ObjController.WaitFor(2000);

                // These lookups repeat the first pass exactly, but run on pDMessages3/4 and
                // amsList1/2, which are controller one's lists.
                ValidateMsgSeq PdoAmsFirstMsgCTRL1Itr2 = new ValidateMsgSeq(MsgType.AnyMsg, false, 0, SOP_TYPE.Default, 0, MsgTypeSec.CtrlMsg);
                PDMessage pdReqMsgCtrl1Itr2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages3, PdoAmsFirstMsgCTRL1Itr2, PdoAmsFirstMsgCTRL1Itr2.iPktIndex);

                ValidateMsgSeq PdoAmsFirstMsgCTRL2Itr2 = new ValidateMsgSeq(MsgType.AnyMsg, false, 0, SOP_TYPE.Default, 0, MsgTypeSec.CtrlMsg);
                PDMessage pdReqMsgCtrl2Itr2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages4, PdoAmsFirstMsgCTRL2Itr2, PdoAmsFirstMsgCTRL2Itr2.iPktIndex);

                int indxFirstSourceCapBatteryMsgCtrl1Itr2 = ObjController.ApiHelper.GetPDMessageIndexFromAMS(amsList1, AMSName.SourceCap, MsgType.Request);
                ValidateMsgSeq sourceCapBatteryCtrl1FirstMsgItr2 = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.Sop, indxFirstSourceCapBatteryMsgCtrl1Itr2, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgScBatteryCtrl1Itr2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages3, sourceCapBatteryCtrl1FirstMsgItr2, sourceCapBatteryCtrl1FirstMsgItr2.iPktIndex);

                int indxFirstSourceCapBatteryMsgCtrl2Itr2 = ObjController.ApiHelper.GetPDMessageIndexFromAMS(amsList2, AMSName.SourceCap, MsgType.Request);
                ValidateMsgSeq sourceCapBatteryCtrl2FirstMsgItr2 = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.Sop, indxFirstSourceCapBatteryMsgCtrl2Itr2, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgScBatteryCtrl2Itr2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages4, sourceCapBatteryCtrl2FirstMsgItr2, sourceCapBatteryCtrl2FirstMsgItr2.iPktIndex);

                int indxFirstRequestMsgCtrl1Itr2 = ObjController.ApiHelper.GetPDMessageIndexFromAMS(amsList1, AMSName.ExplicitContract, MsgType.GoodCrC);
                ValidateMsgSeq requestMsgCtrl1FirstMsgItr2 = new ValidateMsgSeq(MsgType.GoodCrC, true, 0, SOP_TYPE.Sop, indxFirstRequestMsgCtrl1Itr2, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgReqCtrl1Itr2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages3, requestMsgCtrl1FirstMsgItr2, requestMsgCtrl1FirstMsgItr2.iPktIndex);

                int indxFirstRequestMsgCtrl2Itr2 = ObjController.ApiHelper.GetPDMessageIndexFromAMS(amsList2, AMSName.ExplicitContract, MsgType.GoodCrC);
                ValidateMsgSeq requestMsgCtrl2FirstMsgItr2 = new ValidateMsgSeq(MsgType.GoodCrC, true, 0, SOP_TYPE.Sop, indxFirstRequestMsgCtrl2Itr2, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgReqCtrl2Itr2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages4, requestMsgCtrl2FirstMsgItr2, requestMsgCtrl2FirstMsgItr2.iPktIndex);

                int indxFirstSoftResetMsgCtrl1Itr2 = ObjController.ApiHelper.GetPDMessageIndexFromAMS(amsList1, AMSName.SoftReset, MsgType.SoftReset);
                ValidateMsgSeq softResetMsgCtrl1FirstMsgItr2 = new ValidateMsgSeq(MsgType.SoftReset, true, 0, SOP_TYPE.SoftRst1, indxFirstSoftResetMsgCtrl1Itr2, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgSoftRstCtrl1Itr2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages3, softResetMsgCtrl1FirstMsgItr2, softResetMsgCtrl1FirstMsgItr2.iPktIndex);


                int indxFirstSoftResetMsgCtrl2Itr2 = ObjController.ApiHelper.GetPDMessageIndexFromAMS(amsList2, AMSName.SoftReset, MsgType.SoftReset);
                ValidateMsgSeq softResetMsgCtrl2FirstMsgItr2 = new ValidateMsgSeq(MsgType.SoftReset, true, 0, SOP_TYPE.SoftRst1, indxFirstSoftResetMsgCtrl2Itr2, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgSoftRstCtrl2Itr2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages4, softResetMsgCtrl2FirstMsgItr2, softResetMsgCtrl2FirstMsgItr2.iPktIndex);

                ValidateMsgSeq PdoAmsSecondMsgCtrl1Itr2 = new ValidateMsgSeq(MsgType.AnyTesterMsg, true, 0, SOP_TYPE.Default, 0, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgReqCtrl1_2Itr2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages3, PdoAmsSecondMsgCtrl1Itr2, 0, false);


                ValidateMsgSeq PDOAmsSecondMsgCtrl2Itr2 = new ValidateMsgSeq(MsgType.AnyTesterMsg, true, 0, SOP_TYPE.Default, 0, MsgTypeSec.CtrlMsg);
                PDMessage pdMsgReqCtrl2_2Itr2 = ObjController.ApiHelper.GetPDMsgFromList(pDMessages4, PDOAmsSecondMsgCtrl2Itr2, 0, false);

                // Each call gets one message kind from all four ports, in this order: controller
                // two port 1, controller two port 2, controller one port 1, controller one port 2.
                // Every call uses the same limits 1 and 0.3 and records into the shared PDTest.
                ObjController.ApiHelper.ValidateMultiPort(TestName, PDTest, pdReqMsgCtrl1, pdReqMsgCtrl2, pdReqMsgCtrl1Itr2, pdReqMsgCtrl2Itr2, 1, 0.3);
                ObjController.ApiHelper.ValidateMultiPort(TestName, PDTest, pdMsgScBatteryCtrl1, pdMsgScBatteryCtrl2, pdMsgScBatteryCtrl1Itr2, pdMsgScBatteryCtrl2Itr2, 1, 0.3);
                ObjController.ApiHelper.ValidateMultiPort(TestName, PDTest, pdMsgReqCtrl1, pdMsgReqCtrl2, pdMsgReqCtrl1Itr2, pdMsgReqCtrl2Itr2, 1, 0.3);
                ObjController.ApiHelper.ValidateMultiPort(TestName, PDTest, pdMsgSoftRstCtrl1, pdMsgSoftRstCtrl2, pdMsgSoftRstCtrl1Itr2, pdMsgSoftRstCtrl2Itr2, 1, 0.3);
                ObjController.ApiHelper.ValidateMultiPort(TestName, PDTest, pdMsgReqCtrl1_2, pdMsgReqCtrl2_2, pdMsgReqCtrl1_2Itr2, pdMsgReqCtrl2_2Itr2, 1, 0.3);


                // PDTest is saved once, after all five validations have recorded into it.
                ObjController.SaveTestResultInCSV(PDTest);

                // Each controller is selected before its link is disposed.
                ObjController.SetControllerIndex(ControllerOneIndex);
                ObjController.DisposeBRIVATRAControllerLink(ControllerOneIndex);
                
                ObjController.SetControllerIndex(ControllerTwoIndex);
                ObjController.DisposeBRIVATRAControllerLink(ControllerTwoIndex);

                Console.WriteLine("TG8_TS2_FourPortStressTest End");

                ObjController.DisposeBRIVATRAControllerLink(ControllerOneIndex);
                ObjController.DisposeBRIVATRAControllerLink(ControllerTwoIndex);
            }
            catch (Exception ex)
            {
                // The exception is only logged, with the method name joined directly to its text.
                // Steps after the failing one, such as SaveTestResultInCSV and disposing the
                // links, do not run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
    }
}
