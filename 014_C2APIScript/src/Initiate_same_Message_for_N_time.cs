/*
 * Runs three repeated-message checks against a unit under test on one controller port and records
 * each outcome. After starting a capture, setting DUT mode with the tester cable and attaching, it
 * reads the port's message list once and then runs three phases: ten SoftResets followed by ten
 * lookups for an Accept after each, ten HardResets followed by ten lookups of the HardReset
 * packets, and ten Requests followed by ten Accept checks. Every check becomes a child
 * PDTestResult under one parent that is added to ModuleHelper.ComplTestList and saved as CSV and
 * trace. Any exception ends the run and is written to the framework debug logger.
 */
using AppFrameWork;
using Brivatra.APIValidation;
using IxneRio;
using NorveVo;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule;

namespace C2APIScript
{
    public class Initiate_same_Message_for_N_time
    {
        /// <summary>
        /// Set by RunScript and used for every step; the constructor leaves it null, so RunScript
        /// is the only place the controller is created.
        /// </summary>
        BrivatraC2Controller objController = null;

        public Initiate_same_Message_for_N_time()
        {
            objController = null;
        }

        public void RunScript(Boolean enStreamer = true, ControllerPort port = ControllerPort.USBPort1)
        {
            try
            {
                objController = new BrivatraC2Controller(true);
                int retVal = objController.Initialize("192.168.255.1", 0, true);

                List<MeasurementChannel> chList = new List<MeasurementChannel>();
                chList.Add(MeasurementChannel.CCTop_Current);
                chList.Add(MeasurementChannel.VBUS_Voltage);

                string title = "TG8_TS1_Initiate same message for N times";

                // Capture is started before detach and attach, so those steps fall inside the
                // captured trace.
                objController.StartCapture(null);
                objController.WaitFor(2000);
                objController.WaitFor(3000);

                objController.UseTesterCable(null);
                objController.Detach();
                objController.WaitFor(2000);
                objController.SetControllerMode(ControllerMode.DUT);
                objController.WaitFor(1000);
                objController.WaitFor(5000);

                // Attach uses the port argument, and the ten-second wait that follows comes before
                // any messages are read.
                objController.Attach(port);
                objController.WaitFor(10000);

                APIValidationHelper apiValHelper = new APIValidationHelper();

                PDTestResult testresult = new PDTestResult("TG8_TS1_Result");
                // The message list is read once, before any reset is sent; every later lookup and
                // both startIndex values use this same list object.
                List<PDMessage> msgList = objController.GetMessages(port);

                //For testcase1 initiating 10 softreset messages before validation
                for (int i = 0; i < 10; i++)
                {
                    objController.SendSoftReset(port);
                    objController.WaitFor(1000);
                }

                //For testcase1 initiating one by one validation
                int cnt = 0;
                // Pass i uses cnt = i - 1, so the ten passes ask GetPDMsgFromList for SoftReset
                // packet indices 0 to 9, one for each reset sent above.
                for (int i = 1; i <= 10; i++)
                {
                    PDTestResult testCase1 = new PDTestResult("TG8_TS1_SoftReset Message");
                    ValidateMsgSeq msgvalidate = new ValidateMsgSeq(MsgType.SoftReset, true, cnt, SOP_TYPE.Sop, 0, MsgTypeSec.First);

                    PDMessage reqMsg = apiValHelper.GetPDMsgFromList(msgList, msgvalidate, msgvalidate.iPktIndex);

                    // The response search starts right after the request's MsgInd, and the case
                    // passes only when the response found is an Accept; any other type fails and
                    // the text names it.
                    PDMessage resp = apiValHelper.GetRespPDMsgFromList(msgList, reqMsg.MsgInd + 1, msgvalidate, out int respIndex, true, true);

                    if (resp != null)
                    {
                        if (resp.msgType == MsgType.Accept)
                        {
                            testCase1.UpdateTestResult(AppFrameWork.TestResult.Pass);
                            testCase1.UpdateTestDesc(string.Format("UUT respond {0} message to {1} message #{2}",
                                                                    resp.msgType.DeclaredName(),
                                                                    reqMsg.msgType.DeclaredName(),
                                                                    reqMsg.ActualGlobalIndex));

                        }
                        else
                        {
                            testCase1.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            testCase1.UpdateTestDesc(string.Format("UUT respond {0} message to {1} message #{2}",
                                                                  resp.msgType.DeclaredName(),
                                                                  reqMsg.msgType.DeclaredName(),
                                                                  reqMsg.ActualGlobalIndex));
                        }

                    }
                    else
                    {
                        // No response at all is a failure too; this message names only the request
                        // type.
                        testCase1.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        testCase1.UpdateTestDesc(string.Format("UUT failed to respond {0} message", reqMsg.msgType.DeclaredName()));
                    }
                    testresult.AddTest(testCase1);
                    cnt += 1;
                }
                
                //For testcase2 initiating 10 hardreset messages before validation
                int startIndex = msgList.Count;
                for (int i = 0; i < 10; i++)
                {
                    objController.SendHardReset(true, port);
                    objController.WaitFor(1000);
                }

                //For testcase2 initiating one by one validation
                int iPktIndex = 0;
                for (int i = 0; i < 10; i++)
                {
                    PDTestResult testCase2 = new PDTestResult("TG8_TS1_HardReset Message");
                    // iPktIndex runs 0 to 9 with startIndex fixed, so each pass asks for a
                    // different HardReset occurrence from that start point.
                    ValidateMsgSeq msgvalidate = new ValidateMsgSeq(MsgType.HardReset, true, iPktIndex, SOP_TYPE.HardReset, startIndex, MsgTypeSec.First);

                    PDMessage hardRstMsg = apiValHelper.GetPDMsgFromList(msgList, msgvalidate, msgvalidate.iPktIndex);

                    if (hardRstMsg.msgType == MsgType.HardReset)
                    {
                        // The packet's stop time is the reference: the CCTop_Current value is read
                        // 0.1 after it and placed in the description along with the time rounded
                        // to five decimals.
                        double dPulseStartTime = hardRstMsg.dStopTime;
                        double hardRstReqVolt = objController.GetMeasurementValue(MeasurementChannel.CCTop_Current, dPulseStartTime + 0.1);

                        testCase2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        testCase2.UpdateTestDesc(string.Format("Tester send {0} message{1}: {2}  #{3} voltage", hardRstMsg.msgType.DeclaredName(), Math.Round(dPulseStartTime, 5),
                                                                        hardRstMsg.ActualGlobalIndex, hardRstReqVolt));
                        testresult.AddTest(testCase2);
                    }
                    else
                    {
                        testCase2.UpdateTestResult(AppFrameWork.TestResult.Inconclusive);
                        testCase2.UpdateTestDesc(string.Format("Tester didn't initiate HardReset"));
                    }
                    iPktIndex++;
                }

                objController.WaitFor(10000);

                //For testcase3 initiating 10 request messages before validation
                int startIndex1 = msgList.Count;
                for (int i = 1; i <= 10; i++)
                {
                    RequestMessage pdoMessage = new RequestMessage();
                    // Each pass builds a new request object with the same data object values,
                    // sends it, and waits two seconds before the next.
                    pdoMessage.AddFixedVariableRequestDataObj(300, 300, 1);
                    objController.SendPdoRequestMessage(pdoMessage);

                    objController.WaitFor(2000);
                }

                //For testcase3 initiating one by one validation
                int cnt1 = 0;
                for (int i = 1; i <= 10; i++)
                {
                    PDTestResult testCase3 = new PDTestResult("TG8_TS1_Request Message");
                    ValidateMsgSeq msgvalidate = new ValidateMsgSeq(MsgType.Request, true, cnt1, SOP_TYPE.Sop, startIndex1, MsgTypeSec.First);

                    PDMessage reqMsg = apiValHelper.GetPDMsgFromList(msgList, msgvalidate, msgvalidate.iPktIndex);

                    if (reqMsg.msgType == MsgType.Request)
                    {

                        PDMessage resp = apiValHelper.GetRespPDMsgFromList(msgList, reqMsg.MsgInd + 1, msgvalidate, out int respIndex, true, true);

                        if (resp != null)
                        {
                            if (resp.msgType == MsgType.Accept)
                            {
                                testCase3.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                testCase3.UpdateTestDesc(string.Format("UUT respond {0} message to {1} message #{2}",
                                                                        resp.msgType.DeclaredName(),
                                                                        reqMsg.msgType.DeclaredName(),
                                                                        reqMsg.ActualGlobalIndex));

                            }
                            else
                            {
                                testCase3.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testCase3.UpdateTestDesc(string.Format("UUT respond {0} message to {1} message #{2}",
                                                                      resp.msgType.DeclaredName(),
                                                                      reqMsg.msgType.DeclaredName(),
                                                                      reqMsg.ActualGlobalIndex));
                            }

                            // The next packet index depends on the response: a SoftReset or
                            // HardReset sets cnt1 to 2, any other response advances it by one, and
                            // a missing response leaves it unchanged so the next pass looks up the
                            // same Request.
                            if (resp.msgType == MsgType.SoftReset || resp.msgType == MsgType.HardReset)
                            {
                                cnt1 = 2;
                            }
                            else
                            {
                                cnt1 += 1;
                            }
                        }
                        else
                        {
                            testCase3.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            testCase3.UpdateTestDesc(string.Format("UUT failed to respond {0} message", reqMsg.msgType.DeclaredName()));
                        }

                    }
                    else
                    {
                        // Inconclusive marks a packet found at that index whose type is not
                        // Request.
                        testCase3.UpdateTestResult(AppFrameWork.TestResult.Inconclusive);
                        testCase3.UpdateTestDesc(string.Format("Tester didn't initiate {0} message", reqMsg.msgType.DeclaredName()));
                    }
                    testresult.AddTest(testCase3);
                }
                
                
                // The parent result is registered with the shared ModuleHelper list before saving,
                // then written to CSV and a trace file under the title string.
                ModuleHelper.ComplTestList.Add(testresult);

                objController.SaveTestResultAndPDPacketInCSV(title);
                objController.SaveTraceFile(title);

                Console.WriteLine("Enter key");
                Console.ReadLine();
                objController.Detach();

                // Cleanup waits for Enter so the state can be inspected first; detach,
                // group-message clearing and capture stop follow in that order.
                objController.GroupMessageClear();
                objController.StopCapture(5000);
            }

            catch (Exception ex)
            {
                // The log entry joins the current method's name with the exception text and is
                // written at Error level.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Security);
            }
        }
    }
}
