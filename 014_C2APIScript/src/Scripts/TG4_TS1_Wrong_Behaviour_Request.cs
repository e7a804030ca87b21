/*
 * Runs a USB PD sink-mode test on controller port 0. The tester sends Requests the UUT's source
 * should refuse, then Requests built from the UUT's own Source_Capabilities, and grades the
 * captured traffic. Setup resets the controller, starts capture, detaches, switches to sink mode,
 * sets the cable type and attaches. The message list read after the 5000 ms settle is the one
 * every later lookup searches. Two counters steer the lookups: lastMessageIndx, the capture count
 * passed as the last index argument, and pdoAskedIndex, which advances as each tester Request is
 * graded. All results hang under testResult0, which is saved with the packets and an HTML report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using TestCaseHelper;
using IxneRio;

namespace C2APIScript.Scripts
{
    /// <summary>
    /// RunTest dereferences ObjController and ObjApiHelper at once. The parameterless constructor
    /// leaves every property unset, so that path only works if the properties are assigned
    /// afterwards.
    /// </summary>
    class TG4_TS1_Wrong_Behaviour_Request : TestScript
    {
        #region Constructors

        public override String TestName { get; set; }

        public override String TestID { get; set; }

        public override String ReportPath { get; set; }

        public override ApiHelper ObjApiHelper { get; set; }

        public override BrivatraC2Controller ObjController { get; set; }

        public TG4_TS1_Wrong_Behaviour_Request()
        {
        }

        /// <summary>
        /// TestName and TestID fixed here are the values RunTest later hands to
        /// SaveHTMLForPDPackets, alongside the stored ReportPath.
        /// </summary>
        public TG4_TS1_Wrong_Behaviour_Request(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            this.ObjController = objController;
            this.ObjApiHelper = objApiHelper;
            this.ReportPath = reportPath;
            this.TestName = "TG4_TS1_Wrong_Behaviour_Request";
            this.TestID = "TG4_TS1";
        }

        #endregion


        /// <summary>
        /// Results fall into three groups. The two fixed wrong Requests go into testResult1 and
        /// testResult2. One Valid Request result is made per capabilities PDO when there are at
        /// most seven, and eight Wrong Request results when there are fewer than seven. A tester
        /// Request that cannot be found marks its result NotExecuted, except in the invalid loop,
        /// where it counts as Pass.
        /// </summary>
        public override void RunTest()
        {
            Console.WriteLine("TG4_TS1_Wrong_Behaviour_Request_Execution_started");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode_Info, "Test Name: " + GetType().Name);
            // testResult0 is the parent; every other result is added to it, and only testResult0
            // is passed to SaveTestResultInCSV.
            PDTestResult testResult0 = new PDTestResult("TG4_TS1_Wrong_Behaviour_Request", "");
            PDTestResult testResult1 = new PDTestResult("Test.TG4.TS1.Wrong Request PD0", "");
            PDTestResult testResult2 = new PDTestResult("Test.TG4.TS1.Wrong Request PD8", "");
            List<MeasurementChannel> measChannels = null;
            // Reset and configure testers for these tests
            this.ObjController.ClearPlotDisplayList();
            this.ObjController.AddPlotDisplayList(MeasurementChannel.vbus);
            this.ObjController.AddPlotDisplayList(MeasurementChannel.ild);
            this.ObjController.ResetController();
            // Capture starts before the detach and attach so that the later GetMessages call sees
            // the traffic from the attach onwards.
            this.ObjController.StartCapture(null, 1000, false, true, true, 1, ControllerPort.CONTROLLER_PORT_0, false);
            this.ObjController.Detach(ControllerPort.CONTROLLER_PORT_0);
            // Port 0 is put in sink mode while detached, so on attach it acts as a sink toward the
            // UUT, which sends the Source_Capabilities read in step 4.
            this.ObjController.SetControllerMode(ControllerMode.Mode_Sink, ControllerPort.CONTROLLER_PORT_0);
            this.ObjController.WaitFor(1000);

            this.ObjController.GroupMessageClear();

            this.ObjController.SetCableType((int)ObjApiHelper.Cable_Type, ControllerPort.CONTROLLER_PORT_0);
            this.ObjController.Attach(ControllerPort.CONTROLLER_PORT_0);
            // The 5000 ms wait lets the attach exchange finish before the message list is fetched.
            this.ObjController.WaitFor(5000);

            List<PDMessage> m_messages = ObjController.GetMessages(ControllerPort.CONTROLLER_PORT_0, true);
            // lastMessageIndx keeps the message count at this point and is passed as the last
            // index argument of every lookup. pdoAskedIndex starts at 0 and is advanced after each
            // graded tester Request.
            int lastMessageIndx = m_messages.Count;
            int pdoAskedIndex = 0;
            // Step 1 and 2

            RequestMessage pd0_RequestMessage = new RequestMessage(false);
            // USB PD object positions start at 1, so position 0 is never valid and the UUT is
            // expected to refuse this Request; the third argument 0 matches the PD0 result name.
            pd0_RequestMessage.AddFixedVariableRequestDataObj(100, 100, 0, false, false, false, false, false, false);
            ObjController.SendPdoRequestMessage(pd0_RequestMessage, ControllerPort.CONTROLLER_PORT_0);
            // Each send is followed by a 2000 ms wait so that the UUT's answer is on the bus
            // before the next request goes out.
            ObjController.WaitFor(2000);

            // Finds the tester's own Request at pdoAskedIndex. If it is missing, the step is
            // NotExecuted rather than Fail, because there is no request to judge a response
            // against.
            PDMessage testerPdoRequestMessage0 = ObjController.ApiHelper.GetInitiatePDMessage(m_messages, MsgType.Request, true, pdoAskedIndex, SOP_TYPE.SOP,lastMessageIndx);

            if ((testerPdoRequestMessage0 != null) && (testerPdoRequestMessage0.msgType == MsgType.Request))
            {

                // Reject is only the type handed to the lookup; the check below also accepts Wait
                // or Hard_Reset. A null response falls to Fail with the "failed to respond" text.
                PDMessage responseMessage = ObjController.ApiHelper.GetResponsePDMessage(m_messages, testerPdoRequestMessage0, MsgType.Request, MsgType.Reject, true,
                    pdoAskedIndex, SOP_TYPE.SOP, lastMessageIndx,"");
                if (responseMessage != null && ((responseMessage.msgType == MsgType.Reject) || (responseMessage.msgType == MsgType.Wait)
                    || (responseMessage.msgType == MsgType.Hard_Reset)))

                {
                    testResult1.UpdateTestResult(TestResult.Pass);
                    testResult1.UpdateTestDesc(String.Format(("UUT responded with {0} #{1}"), responseMessage.GetMessageName(), responseMessage.ActualGlobalIndex));
                }

                else
                {
                    testResult1.UpdateTestResult(TestResult.Fail);

                    if (responseMessage != null)
                    {
                        testResult1.UpdateTestDesc(String.Format("UUT responded with invalid message:{0} #{1}", responseMessage.GetMessageName(), responseMessage.ActualGlobalIndex));
                    }
                    else
                    {
                        testResult1.UpdateTestDesc("UUT failed to respond ");
                    }
                }

                // Worked example: a Reject at pdoAskedIndex 0 moves it to 2, while an Accept or no
                // response moves it to 1. The PD8 lookup then starts from that value.
                if (responseMessage != null && ((responseMessage.msgType == MsgType.Reject) || (responseMessage.msgType == MsgType.Wait)
                    || (responseMessage.msgType == MsgType.Hard_Reset)))
                {
                    pdoAskedIndex += 2; // Existing size of PDOs and plus and a dummy one suffices
                }
                else
				    pdoAskedIndex += 1; // Existing size of PDOs and plus and a dummy one suffices
            }
            else
            {
                testResult1.UpdateTestResult(TestResult.NotExecuted);
                testResult1.UpdateTestDesc("Tester did not initiate the required message");
            }

            // Step 3
            RequestMessage pd8_RequestMessage = new RequestMessage(false);
            // A Source_Capabilities message carries at most seven PDOs, so position 8 is out of
            // range and this Request is expected to be refused like the PD0 one.
            pd8_RequestMessage.AddFixedVariableRequestDataObj(300, 300, 8, false, false, false, false, false, false);
            ObjController.SendPdoRequestMessage(pd8_RequestMessage, ControllerPort.CONTROLLER_PORT_0);
            ObjController.WaitFor(2000);

            // Uses the pdoAskedIndex left by the PD0 step, so the two steps must run in this
            // order.
            PDMessage testerPdoRequestMessage1 = ObjController.ApiHelper.GetInitiatePDMessage(m_messages, MsgType.Request, true, pdoAskedIndex, SOP_TYPE.SOP, lastMessageIndx);
            if ((testerPdoRequestMessage1 != null) && (testerPdoRequestMessage1.msgType == MsgType.Request))
            {
                PDMessage responseMessage = ObjController.ApiHelper.GetResponsePDMessage(m_messages, testerPdoRequestMessage1, MsgType.Request, MsgType.Reject, true,
                    pdoAskedIndex, SOP_TYPE.SOP, lastMessageIndx, "");
                if (responseMessage != null && ((responseMessage.msgType == MsgType.Reject) || (responseMessage.msgType == MsgType.Wait)
                    || (responseMessage.msgType == MsgType.Hard_Reset)))
                {
                    testResult2.UpdateTestResult(TestResult.Pass);
                    testResult2.UpdateTestDesc(String.Format(("UUT responded with {0} #{1}"), responseMessage.GetMessageName(), responseMessage.ActualGlobalIndex));
                }

                else
                {
                    testResult2.UpdateTestResult(TestResult.Fail);

                    if (responseMessage != null)
                    {
                        testResult2.UpdateTestDesc(String.Format("UUT responded with invalid message:{0} #{1}", responseMessage.GetMessageName(), responseMessage.ActualGlobalIndex));
                    }
                    else
                    {
                        testResult2.UpdateTestDesc("UUT responded with invalid message");
                    }
                }

                if (responseMessage != null && ((responseMessage.msgType == MsgType.Reject) || (responseMessage.msgType == MsgType.Wait)
                    || (responseMessage.msgType == MsgType.Hard_Reset)))
                {
                    pdoAskedIndex += 2; // Existing size of PDOs and plus and a dummy one suffices
                }
                else
                    pdoAskedIndex += 1;
            }
            else
            {
                testResult2.UpdateTestResult(TestResult.NotExecuted);
                testResult2.UpdateTestDesc("Tester did not initiate the required message");
            }

            // Re-reads the list count; the valid and invalid lookups below pass this value as
            // their last index argument.
            lastMessageIndx = m_messages.Count;

            // Step 4 - return a valid PDO - Send checking to In-Range  RDO
            for (int i = 0; i < m_messages.Count; i++)
            {
                // Only the first Source_Capabilities sent by the UUT (IsTesterMsg false) is used.
                // The break after its PDOs ends the outer loop, so later capabilities messages are
                // ignored.
                if (m_messages[i].msgType == MsgType.Source_Capabilities && !m_messages[i].IsTesterMsg)
                {
                    PDMessage uut_Cap_Msg = m_messages[i];
                    for (int j = 0; j < uut_Cap_Msg.PdoList.Count; j++)
                    {
                        // rdomaxvoltageElement reads the same MaxVoltage field as
                        // uut_pdomaxvoltageElement. A Fixed PDO showing 5000 therefore yields a
                        // Request of (5000, 5000, position 1).
                        PDOElement pdoTypeElement = uut_Cap_Msg.PdoList[j].GetPDOElement(PDOEnum.Supply, "");
                        PDOElement uut_pdomaxvoltageElement = uut_Cap_Msg.PdoList[j].GetPDOElement(PDOEnum.MaxVoltage, "");
                        PDOElement rdomaxvoltageElement = uut_Cap_Msg.PdoList[j].GetPDOElement(PDOEnum.MaxVoltage, "");
                        // Object positions are 1-based, so PDO j is requested at position j + 1;
                        // the first PDO goes out as position 1.
                        uint lastPdoIndex = (uint)(j + 1);
                        PowerSupplyType psType = UsbPDHelper.GetSupplyType(pdoTypeElement.ParamValue);
                        RequestMessage respMsg = new RequestMessage(false);
                        if (psType == PowerSupplyType.Fixed)
                        {
                            respMsg.AddFixedVariableRequestDataObj(rdomaxvoltageElement.ParamValue, uut_pdomaxvoltageElement.ParamValue, lastPdoIndex, false, false, false, false, false, false);
                        }
                        else if (psType == PowerSupplyType.Battery)
                        {
                            // For a Battery PDO the max voltage is passed before the min voltage.
                            PDOElement batteryMinVoltage = uut_Cap_Msg.PdoList[j].GetPDOElement(PDOEnum.BatteryMinVoltage, "");
                            PDOElement batteryMaxVoltage = uut_Cap_Msg.PdoList[j].GetPDOElement(PDOEnum.BatteryMaxVoltage, "");
                            respMsg.AddBatteryRequestDataObj(batteryMaxVoltage.ParamValue, batteryMinVoltage.ParamValue, lastPdoIndex, false, false, false, false, false);
                        }
                        else if (psType == PowerSupplyType.Variable)
                        {
                            respMsg.AddFixedVariableRequestDataObj(uut_pdomaxvoltageElement.ParamValue, uut_pdomaxvoltageElement.ParamValue, lastPdoIndex, false, false, false, false, false, false);
                        }
                        else if (psType == PowerSupplyType.Programmable)
                        {
                            PDOElement uut_pdomaxcurrentElement = uut_Cap_Msg.PdoList[j].GetPDOElement(PDOEnum.MaxCurrent, "");
                            // DecValue times 1000 is cast to uint before the integer divide by 20.
                            // For example, DecValue 2.25 gives 2250 / 20 = 112, with the fraction
                            // dropped. Programmable requests also wait an extra 2000 ms before the
                            // send, 4000 ms in all.
                            respMsg.AddProgramRequestDataObj(uut_pdomaxvoltageElement.ParamValue, (uint)(uut_pdomaxcurrentElement.DecValue * 1000) / 20, lastPdoIndex, false, false, false, false, false);
                            ObjController.WaitFor(2000);
                        }
                        // A supply type that matches none of the branches still sends respMsg,
                        // with no data object added to it.
                        ObjController.SendPdoRequestMessage(respMsg, ControllerPort.CONTROLLER_PORT_0);
                        ObjController.WaitFor(2000);
                    }
                    break;
                }
            }

            // ndos is the PDO count taken from the capture; with more than 7 the valid checks are
            // skipped, and with 7 or more the invalid checks are skipped entirely.
            int ndos = 0;
            ndos = ObjController.GetListOfPDOFromPDMessage(m_messages);
            int invalidIndex = ndos + 1;
            // pdoAskedIndex restarts at 0 for the valid-request lookups, paired with the
            // lastMessageIndx recorded after the wrong requests.
            pdoAskedIndex = 0;

            //Message to the last source capabilities PDO, Until a maximum of 7 
            if (ndos <= 7)
            {
                // Each iteration adds one result; with ndos 3, i runs from 0 to 2 and three Valid
                // Request results are added.
                for (int i = 0; i < ndos; i++) // Test all existing PDOs from SourceCap 
                {
                    PDTestResult m_ValidReqResult = new PDTestResult("Test.TG4.TS1.Valid Request", "");

                    //Calling for a PDO in that specific position
                    PDMessage testerPdoRequestMessage = ObjController.ApiHelper.GetInitiatePDMessage(m_messages, MsgType.Request, true, pdoAskedIndex, SOP_TYPE.SOP, lastMessageIndx);

                    //Check if that PDO was called by the Tester
                    if ((testerPdoRequestMessage != null) && (testerPdoRequestMessage.msgType == MsgType.Request))
                    {
                        // Only Accept passes. A Wait or Hard_Reset advances pdoAskedIndex by 2,
                        // and any other response or none advances it by 1. When the tester Request
                        // is not found, the index is not advanced, so the next iteration looks at
                        // the same index.
                        PDMessage deviceResponseMessage = ObjController.ApiHelper.GetResponsePDMessage(m_messages, testerPdoRequestMessage, MsgType.Request, MsgType.Accept, true,
                            pdoAskedIndex, SOP_TYPE.SOP, lastMessageIndx, "");
                        if (deviceResponseMessage != null)
                        {
                            if (deviceResponseMessage != null && deviceResponseMessage.msgType == MsgType.Accept)
                            {
                                m_ValidReqResult.UpdateTestResult(TestResult.Pass);
                                m_ValidReqResult.UpdateTestDesc(String.Format(("UUT responded with {0} #{1}"), deviceResponseMessage.GetMessageName(), deviceResponseMessage.ActualGlobalIndex));
                            }
                            else
                            {
                                m_ValidReqResult.UpdateTestResult(TestResult.Fail);
                                m_ValidReqResult.UpdateTestDesc(String.Format("UUT responded with invalid message:{0} #{1}", deviceResponseMessage.GetMessageName(), deviceResponseMessage.ActualGlobalIndex));
                            }

                            if (deviceResponseMessage != null && ((deviceResponseMessage.msgType == MsgType.Wait) || (deviceResponseMessage.msgType == MsgType.Hard_Reset)))
                            {
                                pdoAskedIndex += 2;
                            }
                            else
                                pdoAskedIndex += 1;
                        }
                        else
                        {
                            m_ValidReqResult.UpdateTestResult(TestResult.Fail);
                            m_ValidReqResult.UpdateTestDesc("DUT did not respond for Tester message");
                            pdoAskedIndex += 1;
                        }
                    }
                    else
                    {
                        m_ValidReqResult.UpdateTestResult(TestResult.NotExecuted);
                        m_ValidReqResult.UpdateTestDesc("Tester did not initiate the required message");
                    }
                    testResult0.AddTest(m_ValidReqResult);
                }
            }

            // Step 7 and 8 - Starting of invalid request  _reqObjPosition

            //Invalid Request is processed only if we have less than 7 PDOs
            if (ndos < 7)
            {
                // The loop reuses invalidIndex as its counter and always runs eight times, 0
                // through 7, whatever ndos is. Its value shows up only in the no-PDO description.
                for (invalidIndex = 0; invalidIndex < 8; invalidIndex++)
                {
                    //Creating the PD Result object
                    PDTestResult m_InvalidReqResult = new PDTestResult("Test.TG4.TS1.Wrong Request", "");
                    //Calling for the PDO in that specific position
                    PDMessage testerPdoRequestMessage = ObjController.ApiHelper.GetInitiatePDMessage(m_messages, MsgType.Request, true, pdoAskedIndex, SOP_TYPE.SOP, lastMessageIndx);

                    //Checking the position on the PDO requested is as expected
                    if ((testerPdoRequestMessage != null) && (testerPdoRequestMessage.msgType == MsgType.Request))
                    {
                        PDMessage deviceResponseMessage = ObjController.ApiHelper.GetResponsePDMessage(m_messages, testerPdoRequestMessage, MsgType.Request, MsgType.Accept, true,
                            pdoAskedIndex, SOP_TYPE.SOP, lastMessageIndx, "");
                        // A pass needs Reject, Wait or Hard_Reset, even though Accept is the type
                        // handed to the lookup.
                        if (deviceResponseMessage != null && ((deviceResponseMessage.msgType == MsgType.Reject) || (deviceResponseMessage.msgType == MsgType.Wait)
                            || (deviceResponseMessage.msgType == MsgType.Hard_Reset)))
                        {
                            m_InvalidReqResult.UpdateTestResult(TestResult.Pass);
                            m_InvalidReqResult.UpdateTestDesc(String.Format(("UUT responded with {0} #{1}"), deviceResponseMessage.GetMessageName(), deviceResponseMessage.ActualGlobalIndex));
                        }
                        else
                        {
                            m_InvalidReqResult.UpdateTestResult(TestResult.Fail);
                            if (deviceResponseMessage != null)
                            {
                                m_InvalidReqResult.UpdateTestDesc(String.Format("UUT responded with invalid message:{0} #{1}", deviceResponseMessage.GetMessageName(), deviceResponseMessage.ActualGlobalIndex));
                            }
                            else
                            {
                                m_InvalidReqResult.UpdateTestDesc("UUT responded with invalid message");
                            }
                        }

                        // Here a Reject advances the index by only 1; Wait or Hard_Reset advance
                        // it by 2.
                        if (deviceResponseMessage != null && ((deviceResponseMessage.msgType == MsgType.Wait) || (deviceResponseMessage.msgType == MsgType.Hard_Reset)))
                        {
                            pdoAskedIndex += 2;
                        }
                        else
                            pdoAskedIndex += 1;
                    }
                    else
                    {
                        // A missing tester Request is graded Pass here and read as the UUT having
                        // no PDO at that position.
                        m_InvalidReqResult.UpdateTestResult(TestResult.Pass);
                        m_InvalidReqResult.UpdateTestDesc(String.Format("In {0} Object Position there is no PDO at UUT SourceCap", invalidIndex));
                    }

                    testResult0.AddTest(m_InvalidReqResult);
                }
            }

            //Add the PD tests results to the general results
            testResult0.AddTest(testResult1);
            // testResult1 and testResult2 are added after all per-PDO results, so they come last
            // under testResult0.
            testResult0.AddTest(testResult2);

            // UpdateVoltageToPDMessage
            ObjController.UpdateVoltageToPDMessage(ControllerPort.CONTROLLER_PORT_0);

            // The result CSV is written first, then the packet CSV of m_messages under the test
            // name, then the HTML packet report keyed by ReportPath, TestName and TestID.
            ObjController.SaveTestResultInCSV(testResult0);
            ObjController.SaveTestPDPacketInCSV(m_messages, "TG4_TS1_Wrong_Behaviour_Request", false);
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID, false);

            // Teardown detaches port 0, stops capture with a 5000 argument, clears group messages
            // and waits 5000 ms before the end marker.
            ObjController.Detach(ControllerPort.CONTROLLER_PORT_0);

            ObjController.StopCapture(5000);
            ObjController.GroupMessageClear();
            ObjController.WaitFor(5000);
            Console.WriteLine("TG4_TS1_Wrong_Behaviour_Request_Execution_End");
        }
    }
}
