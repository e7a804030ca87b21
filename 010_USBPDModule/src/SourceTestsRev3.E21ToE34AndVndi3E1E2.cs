/*
 * Runs USB Power Delivery compliance checks over a captured message list, with one public method
 * per test ID. Each method receives the shared PDTestResult and records pass, fail or abort
 * outcomes on it through AddTest, UpdateTestResult and UpdateTestDesc. Most methods build a pair
 * of ValidateMsgSeq descriptors for the request and the expected response, ask objHelper to find
 * that pair in msglist, and then check response time, headers, VIF values or payload bytes. When
 * the expected response is missing, several methods look next for Not_Supported, Reject or another
 * message to explain the failure. Each method catches its own exceptions and only writes them to
 * the debug logger. The returned bool stays false on every path, so callers must read the outcome
 * from testobj.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using AppFrameWork;
using System.Windows;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class SourceTestsRev3
    {
        /// <summary>
        /// Test ID: SRC3-E21, Manufacturer Info references invalid port or battery Check
        /// </summary>
        /// <returns></returns>
        public bool SRC3_E21_ManufacturerInfo_Ref_InvalidRef_Checks(PDTestResult testobj, List<PDMessage> msglist, int startInd, bool IsUnchunkedSupp)
        {
            bool Result = false;
            PDMessage ReqMsg;
            try
            {
                //DUT Will Recieve Get_Manufacturer_info message
                ValidateMsgSeq validReq = new ValidateMsgSeq(MsgType.Get_Manufacturer_Info, true, 0, SOP_TYPE.NA, startInd, MsgTypeSec.PD3_0_All);
                ValidateMsgSeq validResp = new ValidateMsgSeq(MsgType.Manufacturer_Info, false, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);

                string responsestr = "";
                // Fourteen characters, which matches the 14 bytes read at indices 6 through 19
                // below. The comparison is exact, so the payload must end with the NUL, and any
                // difference in case, spacing or length fails.
                string Teststr = "Not Supported\0";

                // The payload is inspected only when the Get_Manufacturer_Info to
                // Manufacturer_Info sequence is confirmed from startInd. Otherwise this method
                // records nothing further itself.
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, validReq, validResp, false, false, true, false))
                {
                    // Fetches the Manufacturer_Info that follows the Get_Manufacturer_Info found
                    // from startInd. A null here falls to the Fail branch at the end of this
                    // block.
                    ReqMsg = objHelper.Get_PDMessage(msglist, validResp, SOP_TYPE.NA, validReq, startInd);
                    if (ReqMsg != null)
                    {
                        objHelper.Validate_MsgHeader(testobj, ReqMsg, Port_Power_Role.Source, PD_PORT_Type.UFP, true, false, true);

                        objHelper.Validate_ExtendedHeader(testobj, ReqMsg, 5, Request_chk.NA, 0, 18, true,IsUnchunkedSupp,-1);
                        ///Validate between 7th Octet to 20th Octet  Manufacture contain the content "Not_supported".
                        //at the time of testing we pick fixed string "Not_Supported" as sent by DUT
                        if (ReqMsg.PdoByteList.Count > 19)
                        {
                            for (uint index = 6; index < 20; index++)
                            {
                                // Each byte is turned straight into one char, so the payload is
                                // read as single-byte text and appended in order to build the
                                // 14-character string.
                                responsestr += Convert.ToChar(ReqMsg.PdoByteList[(int)index]).ToString();
                            }

                            if (responsestr.Equals(Teststr))
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(ReqMsg, "Decoded manufacture info string is matched with specified string format", TestResult.Pass));
                            }
                            else
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(ReqMsg, "Decoded manufacture info string is not matched with specified string format", TestResult.Fail));
                            }
                        }
                        else
                        {
                            testobj.AddTest(testobj.MapPacketDetail_PD3(ReqMsg, "DUT sent Invalid Byte List", TestResult.Fail));
                        }
                    }
                    else
                    {
                        // The sequence was confirmed but no response could be retrieved from
                        // startInd, so Fail is set directly with a description and no packet
                        // entry.
                        testobj.UpdateTestResult(TestResult.Fail);
                        testobj.UpdateTestDesc("DUT failed to send Manufacturer Info message");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "SourceTestsRev3->SRC3_E21_ManufacturerInfo_Ref_InvalidRef_Checks()" + ex);//Putting Exception to the Log File
            }


            return Result;
        }

        /// <summary>
        /// Test ID: SRC3-E23, VCONN Swap Supported Check 
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msglist"></param>
        /// <returns></returns>
        public bool SRC3_E23_VCONN_Swap(PDTestResult testobj, List<PDMessage> msglist)
        {
            bool Result = false;
            PDMessage ReqMsg;

            try
            {
                //Validate DUTs response for VCONN Swap message.
                ValidateMsgSeq validReq = new ValidateMsgSeq(MsgType.VCONN_Swap, true, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);
                // Accept is the expected reply. The reply time is checked against the limit of 15
                // only when that sequence is found.
                ValidateMsgSeq validResp = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);

                if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, validReq, validResp, false, false, true, false))
                {
                    objHelper.ValidateResponseTime_Msgpck(testobj, msglist, validReq, validResp, 15, -1, false, 0, false);
                }

                // This runs whether or not Accept was found above. The Not_Supported lookup is
                // independent of the Accept check, so both paths can add results.
                validResp = new ValidateMsgSeq(MsgType.Not_Supported, false, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);
                ReqMsg = objHelper.Get_PDMessage(msglist, validResp, SOP_TYPE.NA, validReq, 0);

                if (ReqMsg != null)
                {
                    //VI file status check
                    Status? vconnSwapStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VCONN_Swap_supported);
                    // The VIF comparison runs only when the DUT answered Not_Supported and the VIF
                    // status lookup succeeds.
                    if (ModuleHelper.TryGetVIFElementStatus_New(vconnSwapStatus, testobj, USB_PD_Module_C2_Enums.VCONN_Swap_supported, true))
                    {
                        // Not_Supported counts as a Fail only when the VIF declares VCONN swap
                        // supported. With any other status this branch records nothing.
                        if (vconnSwapStatus == Status.Supported)
                        {
                            testobj.AddTest(testobj.MapPacketDetail_PD3(ReqMsg, "VIF mismatch, DUT sent Not_Supported message and VIF sent VCONN Supported.", TestResult.Fail));
                        }
                    }
                }
                else
                {
                    //DUT is not able to send Not_Supported message
                    validResp = new ValidateMsgSeq(MsgType.Reject, false, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);
                    // With no Not_Supported, a Reject after the VCONN_Swap fails the test. If
                    // neither message exists, only the Accept check above has affected the result.
                    ReqMsg = objHelper.Get_PDMessage(msglist, validResp, SOP_TYPE.NA, validReq, 0);

                    if (ReqMsg != null)
                    {
                        testobj.UpdateTestResult(TestResult.Fail);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "SourceTestsRev3->SRC3_E23_VCONN_Swap()" + ex);//Putting Exception to the Log File
            }

            return Result;
        }

        /// <summary>
        /// Test ID: SRC3-E24, Unexpected Message Received in Ready State Check 
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msglist"></param>
        /// <returns></returns>
        public bool SRC3_E24_Unexpected_Message_Received_in_Ready_State(PDTestResult testobj, List<PDMessage> msglist)
        {
            bool Result = false;


            try
            {
                bool ISRecievedMsg = false;
                bool IsrespMsg = false;
                PDMessage Reqmsg = null;
                PDMessage respMsg = null;
                // A single pass over the list. The first tester Accept arms the search, and the
                // first DUT Soft_Reset after it ends the search. respMsg moves to each later
                // tester Accept until the break, so it ends on the last tester Accept before the
                // Soft_Reset. If no Soft_Reset follows, it ends on the last tester Accept in the
                // whole list.
                for (int i = 0; i < msglist.Count; i++)
                {
                    if (msglist[i].msgType == MsgType.Accept && msglist[i].IsTesterMsg == true)
                    {
                        ISRecievedMsg = true;
                        respMsg = msglist[i];
                    }
                    // This is checked in the same iteration that set the flag. A message cannot be
                    // both Accept and Soft_Reset, so the Soft_Reset has to sit at a later index.
                    if (ISRecievedMsg)
                    {
                        if (msglist[i].msgType == MsgType.Soft_Reset && msglist[i].IsTesterMsg == false)
                        {
                            Reqmsg = msglist[i];
                            IsrespMsg = true;
                            break;
                        }
                    }
                }
                // There are three outcomes. No tester Accept gives Abort. An Accept without a
                // later DUT Soft_Reset gives a Fail tied to respMsg. Both present leads to the
                // timing check.
                if (ISRecievedMsg)
                {
                    if (IsrespMsg)
                    {
                        ValidateMsgSeq validReq = new ValidateMsgSeq(MsgType.Accept, true, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);
                        ValidateMsgSeq validResp = new ValidateMsgSeq(MsgType.Soft_Reset, false, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);

                        // Timing runs from the tester Accept to the DUT Soft_Reset with the limit
                        // of 15. The packet entry reuses testobj's current result, so it shows
                        // whatever the timing check left there.
                        if (objHelper.ValidateResponseTime_Msgpck(testobj, msglist, validReq, validResp, 15, -1, false, 0, false))
                        {
                            if (Reqmsg != null)
                                testobj.AddTest(testobj.MapPacketDetail_PD3(Reqmsg, "DUT responded with " + Reqmsg.msgType.DeclaredName()+" message.", testobj.TestResult));
                        }
                    }
                    else
                    {
                        testobj.AddTest(testobj.MapPacketDetail_PD3(respMsg, "DUT failed to Send SoftReset message", TestResult.Fail));
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Abort);
                    testobj.UpdateTestDesc("Could not find expected messages, verify protocol capture and re-run if required.");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "SourceTestsRev3->SRC3_E24_Unexpected_Message_Received_in_Ready_State()" + ex);//Putting Exception to the Log File
            }

            return Result;
        }

        /// <summary>
        /// Test ID: SRC3-E27, PPS Status Sent Timely
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msglist"></param>
        /// <returns></returns>
        public bool SRC3_E27_PPS_Status_Sent_Timely(PDTestResult testobj, List<PDMessage> msglist)
        {
            bool Result = false;

            try
            {

                //Validate response time for the PPS_Status message sent by DUT with expected response time required from the tester to respond.
                ValidateMsgSeq validReq = new ValidateMsgSeq(MsgType.Get_Status, true, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);
                ValidateMsgSeq validResp = new ValidateMsgSeq(MsgType.Status, false, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);

                // Looks for the Status that follows the tester Get_Status. Only when one exists is
                // its response time checked and reported with testobj's current result.
                PDMessage PPS_status_Msg = objHelper.Get_PDMessage(msglist, validResp, SOP_TYPE.NA, validReq, 0);

                if (PPS_status_Msg != null)
                {
                    bool ret = objHelper.ValidateResponseTime_Msgpck(testobj, msglist, validReq, validResp, 15, -1, false, 0, false);
                    if (ret)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(PPS_status_Msg, "DUT responded with " + PPS_status_Msg.msgType.DeclaredName() + " message", testobj.TestResult));
                }
                else
                {
                    // No Status was found. A Not_Supported reply to the Get_Status is itself a
                    // Fail.
                    validResp = new ValidateMsgSeq(MsgType.Not_Supported, false, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);
                    PPS_status_Msg = objHelper.Get_PDMessage(msglist, validResp, SOP_TYPE.NA, validReq, 0);

                    if (PPS_status_Msg != null)
                    {
                        testobj.AddTest(testobj.MapPacketDetail_PD3(PPS_status_Msg, "DUT Responded with Not_Supported message.", TestResult.Fail));
                    }
                    else
                    {
                        PPS_status_Msg = null;
                        // Last-resort scan over the whole list. For each tester Get_Status with at
                        // least two messages after it, the message two positions later is taken.
                        // Later matches overwrite earlier ones, so the last qualifying Get_Status
                        // wins. For example, a tester Get_Status at index 4 in a 10-message list
                        // picks msglist[6], whatever its type.
                        for (int i = 0; i < msglist.Count; i++)
                        {
                            if (msglist[i].msgType == MsgType.Get_Status && msglist[i].IsTesterMsg == true)
                            {
                                if (msglist.Count > i + 2)
                                {
                                    PPS_status_Msg = msglist[i + 2];
                                }
                            }
                        }
                        // Whatever message was found there is reported as a Fail under its own
                        // type name. Finding none fails with a description only.
                        if (PPS_status_Msg != null)
                        {
                            testobj.AddTest(testobj.MapPacketDetail_PD3(PPS_status_Msg, "DUT Responded with " + PPS_status_Msg.msgType.DeclaredName() + " message.", TestResult.Fail));
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Fail);
                            testobj.UpdateTestDesc("DUT does not Responded for Get_pps_status message.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "ComplianceFactoryRev3-> SRC3_E27_PPS_Status_Sent_Timely()" + ex);//Putting Exception to the Log File
            }
            return Result;
        }

        /// <summary>
        /// Test ID: SRC3-E28, PPS Status Fields Check
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msglist"></param>
        /// <param name="startInd"></param>
        /// <param name="IsUnchunkedSupp"></param>
        /// <param name="reqmsg"></param>
        /// <returns></returns>
        public bool SRC3_E28_PPS_Status_Fields_Check(PDTestResult testobj, List<PDMessage> msglist, int startInd, bool IsUnchunkedSupp, PDMessage reqmsg)
        {
            bool Result = false;

            try
            {
                //Validate fields of PPS_Status message sent by DUT
                ValidateMsgSeq validReq = new ValidateMsgSeq(MsgType.Get_Status, true, 0, SOP_TYPE.NA, startInd, MsgTypeSec.PD3_0_All);
                // Unlike E27, the Get_Status search starts at startInd. The reference values are
                // read from the reqmsg argument, not from msglist.
                ValidateMsgSeq validResp = new ValidateMsgSeq(MsgType.Status, false, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);

                PDMessage PPS_status_Msg = objHelper.Get_PDMessage(msglist, validResp, SOP_TYPE.NA, validReq, startInd);

                if (PPS_status_Msg != null)
                {
                    objHelper.Validate_MsgHeader(testobj, PPS_status_Msg, Port_Power_Role.Source, PD_PORT_Type.UFP, true, false, true);

                    // An empty parsed payload is a Fail, and no field checks are made.
                    if (PPS_status_Msg.PdoList.Count > 0)
                    {
                        objHelper.Validate_ExtendedHeader(testobj, PPS_status_Msg, 2, Request_chk.NA, 0, 4, true, IsUnchunkedSupp, -1);
                        
                        validResp = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.NA,0, MsgTypeSec.PD3_0_All);

                        // reqmsg supplies the reference values. If the caller passes null, the
                        // test aborts even though a Status was found.
                        PDMessage GetStatus_Msg = reqmsg;

                        if (GetStatus_Msg != null)
                        {
                            PDOElement reqVoltElement = null;
                            PDOElement reqCurrElement = null;

                            // These lookups may leave their outputs null. A null here skips the
                            // matching voltage or current check below without recording anything.
                            UsbPDHelper.TryGetPayloadMsgElement(GetStatus_Msg.PdoList, PDOEnum.Status_EDID, out reqVoltElement);
                            UsbPDHelper.TryGetPayloadMsgElement(GetStatus_Msg.PdoList, PDOEnum.Status_Current_Return, out reqCurrElement);
                            
                            PDOElement outputVolt = null;
                            PDOElement outputCurrent = null;
                            PDOElement realtimeFlag = null;

                            UsbPDHelper.TryGetPayloadMsgElement(PPS_status_Msg.PdoList, PDOEnum.Output_Volt, out outputVolt);
                            UsbPDHelper.TryGetPayloadMsgElement(PPS_status_Msg.PdoList, PDOEnum.Output_Current, out outputCurrent);
                            UsbPDHelper.TryGetPayloadMsgElement(PPS_status_Msg.PdoList, PDOEnum.Real_Time_Flags, out realtimeFlag);

                            // The voltage check needs both values present. An output of 0xFFFF is
                            // not range-checked and adds a Pass entry instead.
                            if (outputVolt != null && reqVoltElement != null)
                            {
                                //Max voltage should not exceed +-3% of the sent PPS.
                                double TempMax = reqVoltElement.ParamValue * 1.03;
                                double TempMin = reqVoltElement.ParamValue * 0.97;

                                // The bounds are 97% and 103% of the requested value, each then
                                // widened by its remainder mod 20. For example, a requested 5000
                                // gives TempMax about 5150, remainder 10, so about 5160. TempMin
                                // is about 4850, remainder 10, so about 4840. An output from 4840
                                // to 5160 then passes.
                                if (outputVolt.ParamValue != 0xFFFF)
                                {
                                    if (TempMax % 20 != 0)
                                    {
                                        TempMax += TempMax % 20;
                                    }
                                    if (TempMin % 20 != 0)
                                        TempMin -= TempMin % 20;

                                    // An out-of-range output adds a Fail entry attached to reqmsg,
                                    // not to the Status message. Every failure entry in this block
                                    // uses that same packet.
                                    if (outputVolt.ParamValue > TempMax || outputVolt.ParamValue < TempMin)
                                    {
                                        testobj.AddTest(testobj.MapPacketDetail_PD3(GetStatus_Msg, "Invalid PPS Status message, DUT sent Invalid output voltage field", TestResult.Fail));
                                    }
                                }
                                else
                                {
                                    testobj.AddTest(testobj.MapPacketDetail_PD3(GetStatus_Msg, "DUT sent Not Supported Field [0xFFFF] of output Voltage.", TestResult.Pass));
                                }
                            }

                            if (outputCurrent != null && reqCurrElement != null)
                            {
                                // An output current of 0xFF skips the check. Any other value above
                                // 4 fails, whatever value the tester sent in reqCurrElement. reqCurrElement only
                                // decides whether this block runs at all.
                                if (outputCurrent.ParamValue != 0xFF)
                                {
                                    //Check if max requested current returned by tester
                                    if (outputCurrent.ParamValue > 4)
                                    {
                                        testobj.AddTest(testobj.MapPacketDetail_PD3(GetStatus_Msg, "Invalid PPS Status message, DUT sent Invalid output Current field", TestResult.Fail));
                                    }
                                }
                                else
                                {
                                    testobj.AddTest(testobj.MapPacketDetail_PD3(GetStatus_Msg, "DUT sent Not Supported Field [0xFFFF] of output Current.", TestResult.Pass));
                                }
                            }
                            if (realtimeFlag != null)
                            {
                                // The sub-element is looked up separately. A null flagObj only
                                // skips the check just below, not the bit checks that follow.
                                PDOElement flagObj = realtimeFlag.GetPDOSub_Element(PDOEnum.Real_Time_Flags_OPE, "");
                                if (flagObj != null)
                                {
                                    //Flag should not be 0 or 1
                                    if ((flagObj.ParamValue == 0) && flagObj.ParamValue == 1)
                                    {
                                        testobj.AddTest(testobj.MapPacketDetail_PD3(GetStatus_Msg, "Invalid PPS Status message, DUT sent Invalid Real time flag field", TestResult.Fail));
                                    }
                                }

                                // The bits are tested on the whole Real_Time_Flags value. Bit 0
                                // set, bit 3 set, or any of bits 4 to 7 set each add a separate
                                // Fail entry. For example, 0x02 passes all three checks, while
                                // 0x19 fails all three.
                                if ((realtimeFlag.ParamValue & 0x1) != 0)
                                {
                                    testobj.AddTest(testobj.MapPacketDetail_PD3(GetStatus_Msg, "Invalid PPS Status bit 0, DUT sent Invalid Real time flag field", TestResult.Fail));
                                }

                                if (((realtimeFlag.ParamValue >> 3) & 1) != 0)
                                {
                                    testobj.AddTest(testobj.MapPacketDetail_PD3(GetStatus_Msg, "Invalid PPS Status bit 3(OMF), DUT sent Invalid Real time flag field", TestResult.Fail));
                                }
                                if (((realtimeFlag.ParamValue >> 4) & 0xF) != 0)
                                {
                                    testobj.AddTest(testobj.MapPacketDetail_PD3(GetStatus_Msg, "Invalid PPS Status (bit 4-7),DUT sent Invalid Real time flag field", TestResult.Fail));
                                }
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Abort);
                            testobj.UpdateTestDesc("Could not find PPS_Status message, verify setup and re-run.");
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Fail);
                        testobj.UpdateTestDesc("DUT sent Invalid PPS_Status Message.");
                    }
                }
                else
                {
                    // No Status followed the Get_Status from startInd. The same fallback chain as
                    // E27 applies: Not_Supported first, then the message two places after the last
                    // tester Get_Status, then a plain Fail.
                    validResp = new ValidateMsgSeq(MsgType.Not_Supported, false, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);
                    PPS_status_Msg = objHelper.Get_PDMessage(msglist, validResp, SOP_TYPE.NA, validReq, startInd);

                    if (PPS_status_Msg != null)
                    {
                        testobj.AddTest(testobj.MapPacketDetail_PD3(PPS_status_Msg, "DUT Responded with Not_Supported message.", TestResult.Fail));
                    }
                    else
                    {
                        PPS_status_Msg = null;
                        // This scan covers the whole list from index 0 and ignores startInd, so it
                        // can pick a Get_Status that comes before startInd.
                        for (int i = 0; i < msglist.Count; i++)
                        {
                            if (msglist[i].msgType == MsgType.Get_Status && msglist[i].IsTesterMsg == true)
                            {
                                if (msglist.Count > i + 2)
                                {
                                    PPS_status_Msg = msglist[i + 2];
                                }
                            }
                        }
                        if (PPS_status_Msg != null)
                        {
                            testobj.AddTest(testobj.MapPacketDetail_PD3(PPS_status_Msg, "DUT Responded with " + PPS_status_Msg.msgType.DeclaredName() + " message.", TestResult.Fail));
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Fail);
                            testobj.UpdateTestDesc("DUT does not Responded for Get_pps_status message.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "ComplianceFactoryRev3-> SRC3_E28_PPS_Status_Fields_Check()" + ex);//Putting Exception to the Log File
            }

            return Result;
        }

        /// <summary>
        /// Test ID: SRC3-E33, Country_Code Sent Timely
        /// To check Response Message is Country_Codes Message sent by DUT
        /// If yes, to check Response Message is sent by DUT with in 15 ms.
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msglist"></param>
        public bool SRC3_E33_Country_Codes_Sent_Timely(PDTestResult testobj, List<PDMessage> msglist)
        {
            bool Result = false;

            try
            {
                ValidateMsgSeq validReq = new ValidateMsgSeq(MsgType.Get_Country_Codes, true, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);
                ValidateMsgSeq validResp = new ValidateMsgSeq(MsgType.Country_Codes, false, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);

                //To check Response Message is Country_Codes Message message send by Duts.
                PDMessage ReqMsg = null;
                // The Country_Codes is taken by GetPDMsgFromList at index 0, not from the position
                // of the matched Get_Country_Codes. Its packet entry is added only when the timing
                // check against 15 returns true.
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, validReq, validResp, false, false, true, false))
                {
                    //Get the Country_Codes message from the List.
                    ReqMsg = objHelper.GetPDMsgFromList(msglist, validResp, 0, false);

                    //Validate Response Time of the Country_Codes message send by Duts.
                    if (objHelper.ValidateResponseTime_Msgpck(testobj, msglist, validReq, validResp, 15, -1, false, 0, false))
                        if (ReqMsg != null)
                            testobj.AddTest(testobj.MapPacketDetail_PD3(ReqMsg, "DUT responded with " + ReqMsg.msgType.DeclaredName() + " message", testobj.TestResult));
                }
            }
            catch (Exception ex)
            {
                Result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "ComplianceFactoryRev3-> SRC3_E33_Country_Codes_Sent_Timely()" + ex);//Putting Exception to the Log File
            }
            return Result;
        }

        /// <summary>
        /// Test ID: SRC3-E34, Country_Codes Fields Checks
        /// To check Response Message is Country_Codes Message sent by DUT and to validate each fields individually.
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msglist"></param>
        /// <param name="startInd"></param>
        /// <param name="IsUnchunkedSupp"></param>
        public bool SRC3_E34_Country_Codes_Fields_Checks(PDTestResult testobj, List<PDMessage> msglist, int startInd, bool IsUnchunkedSupp)
        {
            bool Result = false;

            try
            {
                // Counts every DUT Country_Codes in the whole list, ignoring startInd. The count
                // bounds how many occurrences are fetched below, so occurrences before startInd
                // still add iterations.
                int ccMsgCtr = 0;
                // get count of country code messages.
                for (int msgInd = 0; msgInd < msglist.Count; msgInd++)
                {
                    if ((msglist[msgInd].msgType == MsgType.Country_Codes) && (msglist[msgInd].IsTesterMsg == false))
                        ccMsgCtr++;
                }

                ValidateMsgSeq validReq = new ValidateMsgSeq(MsgType.Get_Country_Codes, true, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);
                ValidateMsgSeq validResp = new ValidateMsgSeq(MsgType.Country_Codes, false, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);
                
                //To check Response Message is Country_Codes Message sent by DUTs.
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, validReq, validResp, false, false, true, false))
                {
                    for (int index = 0; index < ccMsgCtr; index++)
                    {
                        // The third argument selects the index-th occurrence, so each pass fetches
                        // the next Country_Codes from startInd. A missing one sets Abort, but the
                        // loop carries on with the remaining indices.
                        validResp = new ValidateMsgSeq(MsgType.Country_Codes, false, index, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);
                        PDMessage CCMsg = objHelper.Get_PDMessage(msglist, validResp, SOP_TYPE.NA, validReq, startInd);
                        if (CCMsg != null)
                        {
                            PDOElement dataSizeElement = null;
                            UsbPDHelper.TryGetPayloadMsgElement(CCMsg.PdoList, PDOEnum.BDO_Size, out dataSizeElement);

                            // Expected is computed as (size + 5) / 4 in integer division, capped
                            // at 7. For example, size 6 gives 11 / 4 = 2, size 26 gives 31 / 4 =
                            // 7, and size 30 gives 8, which is cut to 7. dataSizeElement must have
                            // been found, or the dereference throws into the catch.
                            int Expected = (int)((dataSizeElement.ParamValue + 5) / 4);

                            //Validation for maximum byte length of country code message
                            if (Expected > 7)
                                Expected = 7;
                            //To Validate packet Length of CC Message.
                            objHelper.Validate_MsgHeader(testobj, CCMsg, Port_Power_Role.Source, PD_PORT_Type.UFP, true, false, true);
                            //To Validate Extended Header of CC Message.
                            objHelper.Validate_ExtendedHeader(testobj, CCMsg, Expected, Request_chk.NA, 0, (int)dataSizeElement.ParamValue, true, IsUnchunkedSupp, -1);

                            // The length is a 16-bit little-endian value built from payload bytes
                            // 2 and 3. For example, bytes 0x02 then 0x00 give 2.
                            uint CountryCodeLength = ((uint)CCMsg.PdoByteList[3] << 8 | CCMsg.PdoByteList[2]);

                            //To Validate Data Size of CC Message with no of Valid CC separated by space (0x20).
                            if(CountryCodeLength != ((dataSizeElement.ParamValue/2)-1))
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(CCMsg, "Country code length is not matched with Datasize.", TestResult.Fail));
                            }
                            // From byte 4 onward, zero bytes are accepted and every other byte
                            // must be 'A' through 'Z'. Each offending byte adds its own Fail
                            // entry, so one bad code can produce several.
                            for (int byteInd = 4; byteInd < CCMsg.PdoByteList.Count; byteInd++)
                            {
                                //To Validate Data Size of CC Message is 0x00 filled.
                                if (CCMsg.PdoByteList[byteInd] !=0 )
                                {
                                    if (CCMsg.PdoByteList[byteInd] < 'A' || CCMsg.PdoByteList[byteInd] > 'Z')
                                    {
                                        testobj.AddTest(testobj.MapPacketDetail_PD3(CCMsg, "Country code length is not an ASCII formate with capital letters.", TestResult.Fail));
                                    }
                                }
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Abort);
                            testobj.UpdateTestDesc("Could not find Country Codes message, verify setup and re-run.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "ComplianceFactoryRev3-> SRC3_E34_Country_Codes_Fields_Checks()" + ex);//Putting Exception to the Log File
            }
            return Result;
        }

        /// <summary>
        /// Test ID: VNDI3-E1, Validate Source_Capabilities
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msglist"></param>
        /// <returns></returns>
        public bool VNDI3_E1_Source_Capabilities(PDTestResult testobj, List<PDMessage> msglist)
        {
            bool Result = false;

            try
            {
                int Source_Capabilitiesctr = 0;
                // Counts per-message description strings through SourcecapsConsistancy_Checks. The
                // counts are summarised into testobj's description after the loop.
                Dictionary<string, int> hashofSrccaps = new Dictionary<string, int>();
                for (int i = 0; i < msglist.Count - 1; i++)
                {
                    if (msglist[i].msgType == MsgType.Source_Capabilities && msglist[i].IsTesterMsg == false)
                    {

                        PDMessage dutSrcCaps = msglist[i];

                        if (dutSrcCaps != null)
                        {
                            // Each Source_Capabilities gets its own PDTestResult, built with its
                            // list index, so its consistency result stays separate. Power_Rules,
                            // by contrast, writes straight into testobj.
                            PDTestResult srctestresult = new PDTestResult(testobj.TestName, i);

                            Source_Cap_Consistancy_check(srctestresult, dutSrcCaps);
                            
                            objHelper.Power_Rules(testobj, dutSrcCaps, true);
                            
                            // Receives the per-message description right after
                            // Source_Cap_Consistancy_check has filled srctestresult, so this call
                            // must follow that check.
                            SourcecapsConsistancy_Checks(hashofSrccaps, srctestresult.TestDesc);
                            
                            // The per-message result held in srctestresult becomes the result of
                            // this packet entry on testobj.
                            testobj.AddTest(testobj.MapPacketDetail_PD3(dutSrcCaps, "DUT sent " + dutSrcCaps.msgType.DeclaredName()+" message", srctestresult.TestResult));
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Fail);
                            testobj.UpdateTestDesc("DUT sent unexpected message");
                        }
                        Source_Capabilitiesctr++;
                    }
                }
                string Extsrccaps = "";
                // Each dictionary pair becomes one line. For example, key "X" with value 3 gives
                // "X --count(3)". The joined text is added to testobj only after all messages are
                // processed, and an empty dictionary adds an empty string.
                foreach (KeyValuePair<string, int> pair in (hashofSrccaps))
                {
                    Extsrccaps = Extsrccaps + pair.Key + " --count(" + pair.Value + ")\n";
                }
                testobj.UpdateTestDesc(Extsrccaps);
            }
            catch (Exception ex)
            {
                Result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "SourceTestsRev3->VNDI3_E1_Source_Capabilities()" + ex);//Putting Exception to the Log File
            }

            return Result;
        }

        /// <summary>
        /// Test ID: VNDI3-E2, Validate Spec Revision and Unchunked Extended Messages Supported of the Request message against the VI file.
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msglist"></param>
        /// <returns></returns>
        public bool VNDI3_E2_Request(PDTestResult testobj, List<PDMessage> msglist)
        {
            bool Result = false;

            try
            {
                ///Validate Fields of Request message with DUT and Tester Values.
                ValidateMsgSeq validReq = new ValidateMsgSeq(MsgType.Request, false, 0, SOP_TYPE.NA, 0, MsgTypeSec.PD3_0_All);

                // Takes the first DUT Request with no preceding-request filter. If the capture has
                // none, ReqMsg is null and the header read below throws into the catch, so no
                // field is compared.
                PDMessage ReqMsg = objHelper.Get_PDMessage(msglist, validReq, SOP_TYPE.NA, null, 0);
                // The spec revision is taken from header bits 7:6. For example, Header 0x1082
                // shifted right by 6 gives 0x42, and masking with 0x03 leaves 2.
                uint DUTSpecRevision = (ReqMsg.Header >> 6) & 0x03;

                SpecRevision? vifSpecRevision = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.I3_0_TestCases_Max_Spec);
                ModuleHelper.TryGetVIFElementStatus_New(vifSpecRevision, testobj, USB_PD_Module_C2_Enums.I3_0_TestCases_Max_Spec, true);

                // The DUT value is compared to the VIF value cast to uint. A mismatch adds a Fail
                // entry, while a match sets Pass directly on testobj.
                if (DUTSpecRevision != (uint)vifSpecRevision.Value)
                {
                    testobj.AddTest(testobj.MapPacketDetail_PD3(ReqMsg, "Spec Revision not match with VI file", TestResult.Fail));
                }
                else
                    testobj.UpdateTestResult(TestResult.Pass);

                PDOElement reqUnchunkedElement = null;
                UsbPDHelper.TryGetPayloadMsgElement(ReqMsg.PdoList, PDOEnum.Unchunk_extd_msg, out reqUnchunkedElement);
                VIFElementClass unchunkedElement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Unchunked_msg_supprt);
                // The unchunked comparison runs only when the VIF status lookup succeeds. The
                // Request field must also have been found, since its ParamValue is read directly.
                if (ModuleHelper.TryGetVIFElementStatus_New(unchunkedElement,
                    testobj, USB_PD_Module_C2_Enums.Unchunked_msg_supprt, true))
                {
                    if (reqUnchunkedElement.ParamValue != unchunkedElement.DecodedVal)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(ReqMsg, "unchunked extended msg support not matched with VI file", TestResult.Fail));
                    else
                        testobj.UpdateTestResult(TestResult.Pass);
                }
            }
            catch (Exception ex)
            {
                Result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "SourceTestsRev3->VNDI3_E1_Source_Capabilities()" + ex);//Putting Exception to the Log File
            }

            return Result;
        }
    }
}
