/*
 * Checks on PORT1 that a Discover ID VDM at SOP is followed by a SOFTRESET sent in response to it.
 * RunTest queues a structured VDM and then a SOFTRESET as a message group, configures the group
 * for execution and attaches the port. After detaching, it searches the captured messages for the
 * initiating VDM and a SOFTRESET answering it. The outcome and a description go into a
 * PDTestResult, saved alongside the packet CSV and HTML report. The controller and helper come
 * from the three-argument constructor and must be set before RunTest runs.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;
using IxneRio;
using SelvaDex;
using NorveVo;
using System.Windows.Forms;

namespace C2APIScript.Scripts
{
    class TG1_TS8_SoftresetResponseAfterVDM_DiscoverID_Message : TestScript
    {
        #region Properties
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override BrivatraC2Controller ObjController { get; set; }

        
        #endregion

        #region Constructor
        public TG1_TS8_SoftresetResponseAfterVDM_DiscoverID_Message() { }

        public TG1_TS8_SoftresetResponseAfterVDM_DiscoverID_Message(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            ObjController = objController;
            ObjApiHelper = objApiHelper;
            ReportPath = reportPath;

            this.TestName = "TG1_TS3_SoftReset_Response_for_VDM_DiscoverID_messages";
            this.TestID = "TG1_TS3";
        }
        #endregion

        #region Run Test
        public override void RunTest()
        {
            Console.WriteLine("TG1_TS3_SoftReset_Response_for_VDM_DiscoverID_messages Execution started");

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FW_WRITE_API_INFO_LOG_ID, "Test Name: " + this.GetType().Name, DebLogIdentifier.DEB_LOG_ID_DEFAULT);
            // One result object collects the PASS or FAIL and its description; SaveTestResultInCSV
            // writes it near the end.
            PDTestResult objTestResult = new PDTestResult("TG1_TS3_SoftReset_Response_for_VDM_DiscoverID_messages", "");
            List<MeasurementChannel> tempMeasChannel = null;

            ObjController.ClearPlotDisplayList();
            tempMeasChannel = ObjController.AddPlotDisplayList(MeasurementChannel.CC1_CURRENT);
            tempMeasChannel = ObjController.AddPlotDisplayList(MeasurementChannel.CC1_VOLTAGE);


            ObjController.ResetController();
            ObjController.StartCapture(tempMeasChannel, 1000, false, true, true, 1, ControllerPort.PORT1, false);

            // The port is detached before cable type, mode and message group are set, and is
            // attached only after the group has been configured.
            ObjController.Detach(ControllerPort.PORT1);

          

            ObjController.WaitFor(1000);

            ObjController.SetCableType((int)ObjApiHelper.Cable_Type, ControllerPort.PORT1);//Set Cable type as DRP/DFP/UFP for SRC/SNK                             

            ObjController.SetControllerMode(ControllerMode.WORKFLOWMODE, ControllerPort.PORT1);

            ObjController.WaitFor(1000);
            ObjController.GroupMessageClear();
            VendorDefinedMessage objActionResVDM = new VendorDefinedMessage();
            // Structured VDM header with command 0 and SVID 0xFF00. Its bytes become the payload
            // for the VDM added to the group below.
            objActionResVDM.AddStructuredVDMHeader(VDM_Type: 0x0001, Command: 0x00, Command_Type: 0x00, Object_Position: 0x00,SVID:0xFF00,VDM_Version: 0x01);
            byte[] msg_payload = objActionResVDM.GetRawData_InBytes();
            ObjController.SetMessagePayload(msg_payload);
            ObjController.GroupMessageAdd(MsgType.VDM, SpecRevision.REV3, SOP_TYPE.SOP, false, 500, null);//Adding VDM after 0.5sec
            // The SOFTRESET is queued after the VDM in the same group, with a delay argument of
            // 1000 against the VDM's 500.
            ObjController.GroupMessageAdd(MsgType.SOFTRESET, SpecRevision.REV3, SOP_TYPE.SOP, false, 1000);
            // The group is configured for execution before Attach, so it is ready when the port
            // connects.
            ObjController.GroupMessageConfigure(BeltaRex.FwMsgCfgType.ExecuteMsgGroup);
            ObjController.Attach(ControllerPort.PORT1);

            // Messages are read only after ten seconds attached, a detach and two more seconds.
            ObjController.WaitFor(10000);

            ObjController.Detach(ControllerPort.PORT1);

            ObjController.WaitFor(2000);
            List<PDMessage> lstMessageRecv = ObjController.GetMessages(ControllerPort.PORT1, true);
            int messageTypeIndex = 0;
            int objHeaderPosCount = 0;
            bool validationStatus = false;
            // Looks up the initiating VDM at SOP, starting from zero index arguments and a false
            // status. A null result, or one that is not a DISCOVER_ID VDM, falls to the FAIL
            // branch at the end.
            PDMessage objInitiateVDMMessage = ObjController.ApiHelper.GetInitiatePDMessage(lstMessageRecv, MsgType.VDM, validationStatus, messageTypeIndex, SOP_TYPE.SOP, objHeaderPosCount);
            if (objInitiateVDMMessage != null && objInitiateVDMMessage.msgType == MsgType.VDM && objInitiateVDMMessage.vdmCmd == VDM_CMD.DISCOVER_ID)
            {

                // Looks for a SOFTRESET answering that VDM. There are three outcomes: a SOFTRESET
                // gives PASS, another message gives FAIL naming it, and no message gives FAIL
                // noting the missing soft reset.
                PDMessage respPDMessage = ObjController.ApiHelper.GetResponsePDMessage(lstMessageRecv, objInitiateVDMMessage, MsgType.VDM, respPdMsgType: MsgType.SOFTRESET, false, occurInd: 0, SOP_TYPE.SOP, startInd: 0, "");

                if (respPDMessage!=null && respPDMessage.msgType == MsgType.SOFTRESET)
                {
                    objTestResult.UpdateTestResult(TestResult.PASS);
                    objTestResult.UpdateTestDesc(string.Format("Tester initiated {0} Message for VDM Discover_ID message #{1}",respPDMessage.GetMessageName(), respPDMessage.ActualGlobalIndex), -1, false);
                }
                else
                {
                    objTestResult.UpdateTestResult(TestResult.FAIL);
                    if (respPDMessage != null) {
                        objTestResult.UpdateTestDesc(string.Format("Tester responded with for Invalid message:{0} #{1}", respPDMessage.GetMessageName(), respPDMessage.ActualGlobalIndex), -1, false);
                    }
                    else {
                        objTestResult.UpdateTestDesc(string.Format("Tester failed to inject the Error Message(SoftReset) for {0}", objInitiateVDMMessage.GetMessageName(),objInitiateVDMMessage.ActualGlobalIndex), -1, false);
                    }
                   
                }
            }
            else
            {
                objTestResult.UpdateTestResult(TestResult.FAIL);
                objTestResult.UpdateTestDesc("DUT did not initiate SOP type VendorDefined message", -1, false);
            }



            ObjController.WaitFor(2000);
            ObjController.UpdateVoltageToPDMessage(ControllerPort.PORT1);
            // The message list is read again after UpdateVoltageToPDMessage. This new list, not
            // the one validated above, is what goes to the packet CSV.
            lstMessageRecv = ObjController.GetMessages(ControllerPort.PORT1, true);
            ObjController.SaveTestPDPacketInCSV(lstMessageRecv, "TG1_TS3_SoftReset_Response_for_VDM_DiscoverID_messages");

            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);

            //Save test results
            ObjController.SaveTestResultInCSV(objTestResult);

            ObjController.GroupMessageClear();
            ObjController.WaitFor(5000);

            // This detach repeats the one made before the messages were read, and capture is
            // stopped last.
            ObjController.Detach(ControllerPort.PORT1);
            ObjController.StopCapture(5000);
            Console.WriteLine("TG1_TS3_SoftReset_Response_for_VDM_DiscoverID_messages Execution End");

        }

        #endregion


    }
}
