/*
 * Runs a bit-manipulation response test on controller index 0 and grades its outcome. CC1 is set
 * up as source, Bit_Manipulation_Response_Check is armed for GetSourceCapExtended, group messages
 * are set to send on a timer, and five seconds of attached traffic are recorded. The script then
 * finds the first matched GetSourceCapExtended and a Request in the recorded list. It checks the
 * next response: SoftReset passes, any other response or none fails, and a missing
 * GetSourceCapExtended or Request skips the test. The result and the packet list are saved to CSV
 * before the operator-gated StopCapture.
 */
using AppFrameWork;
using IxneRio;
using SelvaDex;
using BeltaRex;
using NorveVo;
using System;
using System.Collections.Generic;
using System.Reflection;
using TestCaseHelper;
using USB_PDModule;
using Brivatra.APIValidation;

namespace C2APIScript
{
    class TG7_TS1_Bit_Manipulation_Response_Check
    {
        /// <summary>
        /// Both fields are set in RunScript; the helper is created only once the messages have been
        /// collected.
        /// </summary>
        BrivatraC2Controller objController = null;
        APIValidationHelper apiValHelper = null;
        public TG7_TS1_Bit_Manipulation_Response_Check()
        {
            this.objController = null;
            this.apiValHelper = null;
        }

        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.CC1_Port)
        {
            try
            {
                objController = new BrivatraC2Controller(true);
                int cIndex = 0;
                string sIP = "192.168.4.12";
                int retVal = objController.Initialize(sIP, cIndex, true);

                List<MeasurementChannel> chList = new List<MeasurementChannel>();
                chList.Add(MeasurementChannel.CableCompOnPort1);
                chList.Add(MeasurementChannel.VBUS_Average);
                // Capture is started with null as the channel list.
                objController.StartCapture(null, 1000);


                objController.WaitFor(2000);


                //*************** Step-1 completed for Controller initialize *************

                objController.WaitFor(3000);

                objController.Detach(ControllerPort.CC1_Port);
                objController.WaitFor(2000);

                objController.SetControllerMode(ControllerMode.AsSource, ControllerPort.CC1_Port);
                objController.WaitFor(1000);

                // The folder is created before the two CSV saves at the end.
                objController.CreateReportFolder();
                byte errType = 0x02;
                bool is5thT1IncommingMsg = false;

                // The error type is passed as given, with the fifth-message flag false, for
                // GetSourceCapExtended over SOP at revision 3.0; this happens before timer sending
                // is configured.
                objController.Bit_Manipulation_Response_Check(MsgType.GetSourceCapExtended, SpecRevision.USB_PD_R3_0, 
                                                                SOP_TYPE.SOP, errType, is5thT1IncommingMsg);

                objController.GroupMessageConfigure(FwMsgCfgType.Send_On_Timer);

                objController.UseTesterCable(null, ControllerPort.CC1_Port);


                // Attaching starts the exchange, and the next five seconds of CC1 traffic are what
                // the checks look at.
                objController.Attach(ControllerPort.CC1_Port);

                //Wait for 5 seconds to send messages
                objController.WaitFor(5000);


                List<PDMessage> pdMsgList = objController.GetMessages(ControllerPort.CC1_Port);

                //*************** Verificaiton completed *************
                PDTestResult ptrTestResult = new PDTestResult("subTest1_Result", "");

                // This is passed as the match index for GetSourceCapExtended and used again as the
                // packet index in the lookup.
                int indxA = 1;
                PDTestResult testResult = new PDTestResult("subTest1_Result", "");

                apiValHelper = new APIValidationHelper();
                ValidateMsgSeq vmMGSC_Req = new ValidateMsgSeq(MsgType.GetSourceCapExtended, true, indxA);
                PDMessage msgGSC_Req = apiValHelper.GetPDMsgFromList(pdMsgList, vmMGSC_Req, vmMGSC_Req.iPktIndex);

                // Each missing piece stops the chain early. No GetSourceCapExtended or no Request
                // gives eSkip, no response gives eFail, SoftReset gives ePass and any other
                // response gives eFail.
                if (msgGSC_Req != null)
                {
                    // The Request is searched across all SOP types with index 0, and false is
                    // passed as the extra lookup argument.
                    ValidateMsgSeq vmReq = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.ALL);
                    PDMessage msgReq = apiValHelper.GetPDMsgFromList(pdMsgList, vmReq, vmReq.iPktIndex, false);

                    if (msgReq != null)
                    {
                        PDMessage respMsg;
                        int tmoutCnt;
                        // The response search starts at the entry right after the matched
                        // GetSourceCapExtended; tmoutCnt receives a count from the helper.
                        respMsg = apiValHelper.GetRespPDMsgFromList(pdMsgList, msgGSC_Req.MsgInd + 1, vmMGSC_Req, out tmoutCnt);

                        if (respMsg != null)
                        {
                            if (respMsg.msgType == MsgType.SoftReset)
                            {
                                // For example, if SoftReset follows the GetSourceCapExtended, the
                                // sub-test passes and its description names that message, the
                                // Request and the Request's global index.
                                testResult.UpdateTestResult(TestResult.ePass);
                                testResult.UpdateTestDesc(String.Format("UUT Not respond any message for Error {0} message  So Tester sent  {1} message: #{2}"
                                    , msgGSC_Req.msgType.DeclaredName(), msgReq.msgType.DeclaredName(), msgReq.ActualGlobalIndex));
                            }
                            else
                            {
                                // Any response other than SoftReset fails the sub-test, and its
                                // description names that response and the GetSourceCapExtended
                                // index.
                                testResult.UpdateTestResult(TestResult.eFail);
                                testResult.UpdateTestDesc(String.Format("UUT respond {0} message to {1} message: #{2}", respMsg.msgType.DeclaredName(), msgGSC_Req.msgType.DeclaredName(), msgGSC_Req.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            testResult.UpdateTestResult(TestResult.eFail);
                            testResult.UpdateTestDesc(String.Format("UUT failed to respond {0} message", msgReq.msgType.DeclaredName()));
                        }

                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.eSkip);
                        testResult.UpdateTestDesc(String.Format("Tester didn't initiate  message"));
                    }
                }
                else
                {
                    testResult.UpdateTestResult(TestResult.eSkip);
                    testResult.UpdateTestDesc(String.Format("Tester didn't initiate  message"));
                }

                // The sub-result is added once, whichever branch set it.
                ptrTestResult.AddTest(testResult);



                // The graded result is written before the raw packet list.
                objController.SaveTestResultInCSV(ptrTestResult);

                objController.SaveTestPDPacketInCSV(pdMsgList, this.GetType().Name, false);

                objController.Detach(ControllerPort.CC1_Port);

                Console.WriteLine("Enter key");
                // Capture keeps running until the operator presses Enter.
                Console.ReadLine();

                objController.StopCapture(5000);
            }
            catch (Exception ex)
            {
                // Logs "RunScript" joined to the exception text at Error level; any steps after
                // the failing one are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.None);
            }
        }

    }
}
