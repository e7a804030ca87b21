/*
 * Runs ten rounds of a grouped message sequence against a unit under test and records each
 * outcome. After starting capture, setting DUT mode and attaching, it reads the USBPort1 message
 * list once; each round then sends a Request, a SoftReset and a HardReset, checking after each
 * send that the unit answered the first two with Accept and that the HardReset packet is present.
 * All checks are children of one PDTestResult that is added to ModuleHelper.ComplTestList and
 * saved as CSV and trace under the title. Exceptions end the run and go to the framework debug
 * logger.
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
    public class TG8_TS1_InitiateGroupofSameMessageFor_N_time
    {

        /// <summary>
        /// Both fields are created inside RunScript, so they hold usable objects only during and
        /// after a run.
        /// </summary>
        BrivatraC2Controller objController = null;
        APIValidationHelper apiValHelper = null;


        public TG8_TS1_InitiateGroupofSameMessageFor_N_time()
        {
            objController = null;
        }

        public void RunScript(Boolean enStreamer = true, ControllerPort port = ControllerPort.USBPort1)
        {
            try
            {

                objController = new BrivatraC2Controller(true);

                int retVal = objController.Initialize("192.168.255.1", 0, true);
                string title = "G8_TS1_Initiate same message for N times";

                List<MeasurementChannel> chList = new List<MeasurementChannel>();
                chList.Add(MeasurementChannel.CCTop_Current);
                chList.Add(MeasurementChannel.VBUS_Voltage);

                objController.StartCapture(null);
                objController.WaitFor(2000);
                objController.WaitFor(3000);

                objController.UseTesterCable(null);
                objController.Detach();
                objController.WaitFor(2000);
                objController.SetControllerMode(ControllerMode.DUT);
                objController.WaitFor(1000);
                objController.WaitFor(5000);

                // Attach uses the port argument, but the message list below is always read from
                // USBPort1.
                objController.Attach(port);
                objController.WaitFor(10000);

                apiValHelper = new APIValidationHelper();

                // The list is read once before the loop; every lookup in all ten rounds searches
                // this same list object.
                List<PDMessage> msgList = objController.GetMessages(ControllerPort.USBPort1);
                PDTestResult testresult = new PDTestResult("TG8_TS1_Result");

                apiValHelper = new APIValidationHelper();

                for (int i = 0; i < 10; i++)
                {
                    // startIndex is the list count at the start of each round, and all three
                    // lookups in the round use it with packet index 0, so they are tied to that
                    // round's position in the list rather than to earlier rounds.
                    int startIndex = msgList.Count;
                    RequestMessage pdoMessage = new RequestMessage();
                    pdoMessage.AddFixedVariableRequestDataObj(300, 300, 1);
                    // The request's data object values are the same every round, and a two-second
                    // wait follows before its response is looked up.
                    objController.SendPdoRequestMessage(pdoMessage);

                    objController.WaitFor(2000);

                    PDTestResult testCase1 = new PDTestResult("TG8_TS1_Request Message");
                    ValidateMsgSeq msgvalidate = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.Sop, startIndex, MsgTypeSec.First);

                    PDMessage reqMsg = apiValHelper.GetPDMsgFromList(msgList, msgvalidate, msgvalidate.iPktIndex);

                    // The response search begins just after the request's MsgInd; only an Accept
                    // passes, any other type fails and is named, and no response fails as well.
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
                        testCase1.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        testCase1.UpdateTestDesc(string.Format("UUT failed to respond {0} message", reqMsg.msgType.DeclaredName()));
                    }
                    testresult.AddTest(testCase1);

                    // The SoftReset is sent without a port argument, and its check uses the same
                    // startIndex as the Request.
                    objController.SendSoftReset();
                    objController.WaitFor(1000);

                    PDTestResult testcase2 = new PDTestResult("TG8_TS1_SoftReset Message");
                    ValidateMsgSeq msgvalidate1 = new ValidateMsgSeq(MsgType.SoftReset, true, 0, SOP_TYPE.Sop, startIndex, MsgTypeSec.First);

                    PDMessage softRstMsg = apiValHelper.GetPDMsgFromList(msgList, msgvalidate1, msgvalidate1.iPktIndex);

                    // As with the Request, the SoftReset passes only if an Accept follows it.
                    PDMessage softRstResp = apiValHelper.GetRespPDMsgFromList(msgList, softRstMsg.MsgInd + 1, msgvalidate1, out int softRstRespIndex, true, true);

                    if (softRstResp != null)
                    {
                        if (softRstResp.msgType == MsgType.Accept)
                        {
                            testcase2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                            testcase2.UpdateTestDesc(string.Format("UUT respond {0} message to {1} message #{2}",
                                                                    softRstResp.msgType.DeclaredName(),
                                                                    softRstMsg.msgType.DeclaredName(),
                                                                    softRstMsg.ActualGlobalIndex));

                        }
                        else
                        {
                            testcase2.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            testcase2.UpdateTestDesc(string.Format("UUT respond {0} message to {1} message #{2}",
                                                                  softRstResp.msgType.DeclaredName(),
                                                                  softRstMsg.msgType.DeclaredName(),
                                                                  softRstMsg.ActualGlobalIndex));
                        }

                    }
                    else
                    {
                        testcase2.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        testcase2.UpdateTestDesc(string.Format("UUT failed to respond {0} message", softRstMsg.msgType.DeclaredName()));
                    }
                    testresult.AddTest(testcase2);

                    // The HardReset check only confirms the packet type; the description adds its
                    // stop time rounded to five decimals, its global index and the CCTop_Current
                    // value read 0.1 after that stop time.
                    objController.SendHardReset(true);
                    objController.WaitFor(1000);

                    // iPktIndex is declared inside the loop, so it is 0 for every round's
                    // HardReset lookup.
                    int iPktIndex = 0;
                    PDTestResult testCase3 = new PDTestResult("TG8_TS1_HardReset Message");
                    ValidateMsgSeq msgvalidate2 = new ValidateMsgSeq(MsgType.HardReset, true, iPktIndex, SOP_TYPE.HardReset, startIndex, MsgTypeSec.First);

                    PDMessage hardRstMsg = apiValHelper.GetPDMsgFromList(msgList, msgvalidate2, msgvalidate2.iPktIndex);

                    if (hardRstMsg.msgType == MsgType.HardReset)
                    {
                        double dPulseStartTime = hardRstMsg.dStopTime;
                        double hardRstReqVolt = objController.GetMeasurementValue(MeasurementChannel.CCTop_Current, dPulseStartTime + 0.1);

                        testCase3.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        testCase3.UpdateTestDesc(string.Format("Tester send {0} message{1}: {2}  #{3} voltage", hardRstMsg.msgType.DeclaredName(), Math.Round(dPulseStartTime, 5),
                                                                        hardRstMsg.ActualGlobalIndex, hardRstReqVolt));
                        testresult.AddTest(testCase3);
                    }
                    else
                    {
                        // A packet of another type gives an Inconclusive case.
                        testCase3.UpdateTestResult(AppFrameWork.TestResult.Inconclusive);
                        testCase3.UpdateTestDesc(string.Format("Tester didn't initiate HardReset"));
                    }
                    iPktIndex++;
                }

                // The parent result goes into the shared list before the CSV and trace files are
                // written.
                ModuleHelper.ComplTestList.Add(testresult);

                objController.SaveTestResultAndPDPacketInCSV(title);
                objController.SaveTraceFile(title);

                // Cleanup waits for Enter, then detaches, clears group messages and stops capture
                // in that order.
                Console.WriteLine("Enter key");
                Console.ReadLine();
                objController.Detach();

                objController.GroupMessageClear();
                objController.StopCapture(5000);
            }

            catch (Exception ex)
            {
                // The log text is the current method's name followed by the exception text, logged
                // at Error level.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Security);
            }
        }
    }
}
