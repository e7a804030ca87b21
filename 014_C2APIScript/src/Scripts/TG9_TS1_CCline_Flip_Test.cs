using System;
using System.Collections.Generic;
using SelvaDex;
using AppFrameWork;
using IxneRio;
using NorveVo;
using Brivatra.APIValidation;
using TestCaseHelper;
using BeltaRex;
using Newtonsoft.Json;

namespace C2APIScript.Scripts
{
    /// <summary>
    /// Checks identity discovery and contract negotiation on CC2 and then on CC1; objResult is
    /// shared by both passes, and a CC1 pass does not replace a CC2 failure.
    /// </summary>
    class TG9_TS1_CCline_Flip_Test : TestScript
    {
        public override string TestName { get; set; }
        public override string TestID { get; set; }
        public override string ReportPath { get; set; }
        public override ApiHelper ObjApiHelper { get; set; }
        public override BrivatraC2Controller ObjController { get; set; }

        public TG9_TS1_CCline_Flip_Test()
        {
        }

        /// <summary>
        /// ObjApiHelper must be set here, since RunTest reads its Controller_Port; the
        /// parameterless constructor leaves it null.
        /// </summary>
        public TG9_TS1_CCline_Flip_Test(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            ObjController = objController;
            ObjApiHelper = objApiHelper;
            ReportPath = reportPath;
            TestName = "TG9_TS1_CCline_Flip_Test";
            TestID = "TG7_TS1";
        }
        public override void RunTest()
        {
            Console.WriteLine("TG9_TS1_CCline_Flip_Test");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "Test Name: " + this.GetType().Name, DebLogIdentifier.Apps);
            PDTestResult testResult = new PDTestResult("TG9_TS1_CCline_Flip_Test", "");
            PDTestResult objResult = new PDTestResult("TG9_TS1_CCline_Flip_Test", "");
            /// Observe PD message packet to validate test is PASSED. <BR />
            /// In below shown PD packet, Discover_ID request message is transmitted by UUT with valid data role, matching PD spec revision,
            /// valid port partner role and Product type (UFP) field is sent in VDO. <BR />
            /// Tester responds with a valid GoodCRC and NAK message. PD Contract is negotiated and operating in CC line 2. <BR />
            /// Now flip the CC line and negotiate the same scenario and re-verify the test again.<BR />
            /// User has to verify whether the CC line is flip-able or not from their design. If not please drop this test script.

            List<MeasurementChannel> plotNotRequired = null;
            // Plots only the CC1 and CC2 voltages so both cable orientations can be seen in the
            // capture.
            plotNotRequired = ObjController.ClearPlotDisplayList();
            ObjController.AddPlotDisplayList(MeasurementChannel.CC2Voltage);
            ObjController.AddPlotDisplayList(MeasurementChannel.CC1Voltage);
            ObjController.ResetController();
            // Capture starts before the first attach so that the whole negotiation is recorded.
            ObjController.StartCapture();
            ObjController.Detach(ControllerPort.Port0);
            // Pin5 is used for the CC2 pass; the CC1 pass below switches to Pin3.
            ObjController.UseTesterCable(null, ControllerPort.Port0, EmulateCableOn.Pin5);
            ObjController.SetControllerMode(ControllerMode.SourceController, ControllerPort.Port0);
            ObjController.WaitFor(1000);
            ObjController.Attach(ObjApiHelper.Controller_Port);
            // Stays attached for 5 s so discovery and negotiation can finish, then detaches and
            // waits 2 s before the messages are read.
            ObjController.WaitFor(5000);
            ObjController.Detach(ObjApiHelper.Controller_Port);
            ObjController.WaitFor(2000);
            List<PDMessage> uutPacket = ObjController.GetMessages(ObjApiHelper.Controller_Port);
            // Both stay 0 and are passed unchanged to every message lookup in both passes.
            int dataRole = 0; int portPartnerRole = 0;
            bool cc2Passed = false;
            // Verifying whether the packet is captured in CC2
            PDMessage Discover_ID = (PDMessage)ObjController.GetAssertionPDMsg(ControllerPort.Port0, MsgTypeSec.ControllerCC2ActiveSuccess);
            // The packet checks run only if the tester reports CC2 as active; otherwise the result
            // is Error.
            if (Discover_ID != null && Discover_ID.MsgDesc == MsgTypeSec.ControllerCC2ActiveSuccess.DeclaredName())
            {
                PDMessage Discover_ID_Req = ObjController.ApiHelper.GetInitiatePDMessage(uutPacket, MsgType.DISCOVER_ID, false, dataRole, SOP_TYPE.SOP, portPartnerRole);
                if (Discover_ID_Req != null && Discover_ID_Req.msgType == MsgType.DISCOVER_ID)
                {
                    PDMessage Discover_ID_GoodCRC = ObjController.ApiHelper.GetResponsePDMessage(uutPacket, Discover_ID_Req, MsgType.DISCOVER_ID, MsgType.GoodCRC, false, dataRole, SOP_TYPE.SOP, portPartnerRole);
                    if (Discover_ID_GoodCRC != null && Discover_ID_GoodCRC.msgType == MsgType.GoodCRC)
                    {
                        PDMessage Src_Cap = ObjController.ApiHelper.GetInitiatePDMessage(uutPacket, MsgType.SOURCE_CAPABILITIES, false, dataRole, SOP_TYPE.SOP, portPartnerRole);
                        PDMessage Request = ObjController.ApiHelper.GetInitiatePDMessage(uutPacket, MsgType.REQUEST, false, dataRole, SOP_TYPE.SOP, portPartnerRole);
                        // Source_Capabilities and Request are looked up on their own, with no link
                        // to the Discover_ID exchange, and both must be present for a pass.
                        if (Src_Cap != null && Src_Cap.msgType == MsgType.SOURCE_CAPABILITIES && Request != null && Request.msgType == MsgType.REQUEST)
                        {
                            objResult.UpdateTestResult(TestResult.Passed);
                            objResult.UpdateTestDesc(string.Format("Tester initiated {0} message in CC2 and PD_Contract negotiated. Packet {1}", Discover_ID.GetMessageName(),
                                Discover_ID.ActualGlobalIndex));
                            cc2Passed = true;
                        }
                        else
                        {
                            objResult.UpdateTestResult(TestResult.Failed);
                            // On this path Discover_ID and Discover_ID_Req are already non-null,
                            // so the message only depends on whether Src_Cap and Request were
                            // found.
                            if (Discover_ID != null && Discover_ID_Req != null && Src_Cap != null && Request != null)
                            {
                                objResult.UpdateTestDesc(string.Format("Tester initiated invalid message {0}.Packet {1}", Discover_ID.GetMessageName(),
                                    Discover_ID.ActualGlobalIndex));
                            }
                            else
                            {
                                objResult.UpdateTestDesc("UUT failed to respond for Discover_ID message");
                            }
                        }
                    }
                    else
                    {
                        objResult.UpdateTestResult(TestResult.Error);
                        objResult.UpdateTestDesc("Tester packet is missing");
                    }
                }
                else
                {
                    objResult.UpdateTestResult(TestResult.Failed);
                    objResult.UpdateTestDesc("DUT packet is missing");
                }
            }
            else
            {
                objResult.UpdateTestResult(TestResult.Error);
                objResult.UpdateTestDesc("Tester packet is missing");
            }



            // Verifying whether the packet is captured in CC1
            ObjController.UseTesterCable(null, ControllerPort.Port0, EmulateCableOn.Pin3);
            ObjController.Attach(ObjApiHelper.Controller_Port);
            ObjController.WaitFor(5000);
            ObjController.Detach(ObjApiHelper.Controller_Port);
            ObjController.WaitFor(2000);
            // Replaces the CC2 packets, so the CSV saved below holds only the CC1 pass.
            uutPacket = ObjController.GetMessages(ObjApiHelper.Controller_Port);
            // Repeats the CC2 checks for CC1; a CC1 failure overrides the CC2 result and adds to its description,
            // and a CC1 pass is recorded only if CC2 passed.
            Discover_ID = (PDMessage)ObjController.GetAssertionPDMsg(ControllerPort.Port0, MsgTypeSec.ControllerCC1ActiveSuccess);
            if (Discover_ID != null && Discover_ID.MsgDesc == MsgTypeSec.ControllerCC1ActiveSuccess.DeclaredName())
            {
                PDMessage Discover_ID_Req = ObjController.ApiHelper.GetInitiatePDMessage(uutPacket, MsgType.DISCOVER_ID, false, dataRole, SOP_TYPE.SOP, portPartnerRole);
                if (Discover_ID_Req != null && Discover_ID_Req.msgType == MsgType.DISCOVER_ID)
                {
                    PDMessage Discover_ID_GoodCRC = ObjController.ApiHelper.GetResponsePDMessage(uutPacket, Discover_ID_Req, MsgType.DISCOVER_ID, MsgType.GoodCRC, false, dataRole, SOP_TYPE.SOP, portPartnerRole);
                    if (Discover_ID_GoodCRC != null && Discover_ID_GoodCRC.msgType == MsgType.GoodCRC)
                    {
                        PDMessage Src_Cap = ObjController.ApiHelper.GetInitiatePDMessage(uutPacket, MsgType.SOURCE_CAPABILITIES, false, dataRole, SOP_TYPE.SOP, portPartnerRole);
                        PDMessage Request = ObjController.ApiHelper.GetInitiatePDMessage(uutPacket, MsgType.REQUEST, false, dataRole, SOP_TYPE.SOP, portPartnerRole);
                        if (Src_Cap != null && Src_Cap.msgType == MsgType.SOURCE_CAPABILITIES && Request != null && Request.msgType == MsgType.REQUEST)
                        {
                            if (cc2Passed)
                            {
                                objResult.UpdateTestResult(TestResult.Passed);
                                objResult.UpdateTestDesc(string.Format("Tester initiated {0} message in CC1 and PD_Contract negotiated. Packet {1}", Discover_ID.GetMessageName(),
                                    Discover_ID.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            objResult.UpdateTestResult(TestResult.Failed);
                            if (Discover_ID != null && Discover_ID_Req != null && Src_Cap != null && Request != null)
                            {
                                objResult.UpdateTestDesc(string.Format("Tester initiated invalid message {0}.Packet {1}", Discover_ID.GetMessageName(),
                                    Discover_ID.ActualGlobalIndex));
                            }
                            else
                            {
                                objResult.UpdateTestDesc("UUT failed to respond for Discover_ID message");
                            }
                        }
                    }
                    else
                    {
                        objResult.UpdateTestResult(TestResult.Error);
                        objResult.UpdateTestDesc("Tester packet is missing");
                    }
                }
                else
                {
                    objResult.UpdateTestResult(TestResult.Failed);
                    objResult.UpdateTestDesc("DUT packet is missing");
                }
            }
            else
            {
                objResult.UpdateTestResult(TestResult.Error);
                objResult.UpdateTestDesc("Tester packet is missing");
            }
            // Only the final state of objResult is added, so a pass is reported only when both passes succeed.
            testResult.AddTest(objResult);

            ///Voltage Readings Snippet
            ObjController.UpdateVoltageToPDMessage(ControllerPort.Port0);
            //Create the CSV and HTML format report files
            ObjController.SaveTestPDPacketInCSV(uutPacket, "TG9_TS1_CCline_Flip_Test");
            // Reports are saved after both passes, using the packets that are still in uutPacket.
            ObjController.SaveHTMLForPDPackets(ReportPath, TestName, TestID);
            //used to save test outcome to CSV file
            ObjController.SaveTestResultInCSV(objResult);  


            ///Clean up Snippet
            ObjController.GroupMessageClear();          
            // Clears the group message setup and waits 5 s before the last detach, then gives
            // StopCapture 5000 to finish the capture.
            ObjController.WaitFor(5000);
            ObjController.Detach(ControllerPort.Port0);
            ObjController.StopCapture(5000);
            Console.WriteLine("TG9_TS1_CCline_Flip_Test_End");
        }
    }
}
