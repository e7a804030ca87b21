using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class SourceTestsRev3
    {
        /// <summary>
        /// Test ID: SRC3-E1, Source_Capabilities Fields Checks. The first Source_Capabilities the
        /// DUT sent is checked: header, 1..7 data objects, first PDO a 5 V Fixed Supply, Fixed
        /// PDOs in rising voltage, APDOs last, reserved bits of later Fixed PDOs zero, power rules.
        /// </summary>
        public bool SRC3_E1_Source_Capability_Field_Checks(PDTestResult testobj, List<PDMessage> msglist)
        {
            bool Result = false;
            try
            {
                ValidateMsgSeq srcCapSeq = new ValidateMsgSeq(MsgType.SourceCap, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PD3_0_All);
                PDMessage srcCap = objHelper.Get_PDMessage(msglist, srcCapSeq, SOP_TYPE.SOP, null, 0);
                if (srcCap == null)
                {
                    testobj.UpdateTestResult(TestResult.Fail);
                    testobj.UpdateTestDesc("DUT failed to send Source Capabilities message");
                    return Result;
                }
                objHelper.Validate_MsgHeader(testobj, srcCap, Port_Power_Role.Source, PD_PORT_Type.DFP, false, false, true);

                int pdoCnt = srcCap.PdoByteList.Count / 4;
                if (srcCap.iDataObjCnt < 1 || srcCap.iDataObjCnt > 7 || pdoCnt < srcCap.iDataObjCnt)
                {
                    testobj.AddTest(testobj.MapPacketDetail_PD3(srcCap, "Invalid Number of Data Objects " + srcCap.iDataObjCnt + " in Source Capabilities message", TestResult.Fail));
                    return Result;
                }
                uint prevFixedVolt = 0;
                bool apdoSeen = false;
                for (int i = 0; i < srcCap.iDataObjCnt; i++)
                {
                    // Each PDO is 4 payload bytes, least significant first; bits 31..30 give its type.
                    uint pdo = srcCap.PdoByteList[4 * i] | ((uint)srcCap.PdoByteList[4 * i + 1] << 8) | ((uint)srcCap.PdoByteList[4 * i + 2] << 16) | ((uint)srcCap.PdoByteList[4 * i + 3] << 24);
                    uint pdoType = (pdo >> 30) & 0x3;
                    if (pdoType == 3)
                    {
                        apdoSeen = true;
                        continue;
                    }
                    if (apdoSeen)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(srcCap, "PDO " + (i + 1) + " follows an APDO; APDOs shall be the last PDOs", TestResult.Fail));
                    if (pdoType != 0)
                        continue;
                    // Fixed Supply: voltage in 50 mV units in bits 19..10.
                    uint volt = (pdo >> 10) & 0x3FF;
                    if (i == 0)
                    {
                        if (volt != 100)
                            testobj.AddTest(testobj.MapPacketDetail_PD3(srcCap, "First PDO is not vSafe5V (" + (volt * 50) + " mV)", TestResult.Fail));
                    }
                    else
                    {
                        if (((pdo >> 22) & 0xFF) != 0)
                            testobj.AddTest(testobj.MapPacketDetail_PD3(srcCap, "Bits 29..22 of Fixed PDO " + (i + 1) + " are not zero", TestResult.Fail));
                        if (volt <= prevFixedVolt)
                            testobj.AddTest(testobj.MapPacketDetail_PD3(srcCap, "Fixed PDO " + (i + 1) + " is not in increasing voltage order", TestResult.Fail));
                    }
                    prevFixedVolt = volt;
                }
                if (srcCap.PdoByteList.Count >= 4)
                {
                    uint firstPdo = srcCap.PdoByteList[0] | ((uint)srcCap.PdoByteList[1] << 8) | ((uint)srcCap.PdoByteList[2] << 16) | ((uint)srcCap.PdoByteList[3] << 24);
                    if (((firstPdo >> 30) & 0x3) != 0)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(srcCap, "First PDO is not a Fixed Supply PDO", TestResult.Fail));
                }
                objHelper.Power_Rules(testobj, srcCap, true);
                testobj.AddTest(testobj.MapPacketDetail_PD3(srcCap, "DUT sent " + srcCap.msgType.DeclaredName() + " message", testobj.TestResult));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourceTestsRev3->SRC3_E1_Source_Capability_Field_Checks()" + ex);
            }
            return Result;
        }

        /// <summary>
        /// Test ID: SRC3-E2, Accept Fields Checks. The DUT's Accept to the tester's Request (searched
        /// from startInd) must be a Rev3 control message from a Source and come within
        /// tReceiverResponse.
        /// </summary>
        public bool SRC3_E2_Accept_Field_Checks(PDTestResult testobj, List<PDMessage> msglist, int startInd)
        {
            bool Result = false;
            try
            {
                ValidateMsgSeq reqSeq = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, startInd, MsgTypeSec.PD3_0_All);
                ValidateMsgSeq accSeq = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, startInd, MsgTypeSec.PD3_0_All);
                PDMessage reqMsg = objHelper.Get_PDMessage(msglist, reqSeq, SOP_TYPE.SOP, null, startInd);
                PDMessage accMsg = objHelper.Get_PDMessage(msglist, accSeq, SOP_TYPE.SOP, reqSeq, startInd);
                if (reqMsg == null)
                {
                    testobj.UpdateTestResult(TestResult.Skip);
                    testobj.UpdateTestDesc("Tester failed to send Request message.");
                }
                else if (accMsg == null)
                {
                    testobj.AddTest(testobj.MapPacketDetail_PD3(reqMsg, "DUT failed to send Accept message for Request", TestResult.Fail));
                }
                else
                {
                    objHelper.Validate_MsgHeader(testobj, accMsg, Port_Power_Role.Source, PD_PORT_Type.DFP, false, true, true);
                    objHelper.ValidateResponseTime_Msgpck(testobj, reqMsg, accMsg, PDSpecLimits.tReceiverResponse_Max);
                    testobj.AddTest(testobj.MapPacketDetail_PD3(accMsg, "DUT responded with " + accMsg.msgType.DeclaredName(), testobj.TestResult));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourceTestsRev3->SRC3_E2_Accept_Field_Checks()" + ex);
            }
            return Result;
        }

        /// <summary>
        /// Test ID: SRC3-E3, PS_RDY Fields Checks. After the DUT's Accept to the tester's Request
        /// (from startInd), the DUT's PS_RDY must be a Rev3 control message from a Source and come
        /// within tPSTransition of the Accept.
        /// </summary>
        public bool SRC3_E3_PSRDY_Field_Checks(PDTestResult testobj, List<PDMessage> msglist, int startInd)
        {
            bool Result = false;
            try
            {
                ValidateMsgSeq reqSeq = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, startInd, MsgTypeSec.PD3_0_All);
                ValidateMsgSeq accSeq = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, startInd, MsgTypeSec.PD3_0_All);
                ValidateMsgSeq psrdySeq = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, startInd, MsgTypeSec.PD3_0_All);
                PDMessage accMsg = objHelper.Get_PDMessage(msglist, accSeq, SOP_TYPE.SOP, reqSeq, startInd);
                if (accMsg == null)
                {
                    testobj.UpdateTestResult(TestResult.Fail);
                    testobj.UpdateTestDesc("DUT failed to send Accept message for Request");
                    return Result;
                }
                PDMessage psrdyMsg = objHelper.Get_PDMessage(msglist, psrdySeq, SOP_TYPE.SOP, null, accMsg.MsgInd);
                if (psrdyMsg == null)
                {
                    testobj.AddTest(testobj.MapPacketDetail_PD3(accMsg, "DUT failed to send PS_RDY message after Accept", TestResult.Fail));
                    return Result;
                }
                objHelper.Validate_MsgHeader(testobj, psrdyMsg, Port_Power_Role.Source, PD_PORT_Type.DFP, false, true, true);
                objHelper.ValidateResponseTime_Msgpck(testobj, accMsg, psrdyMsg, PDSpecLimits.tPSTransition_max_ms);
                testobj.AddTest(testobj.MapPacketDetail_PD3(psrdyMsg, "DUT sent " + psrdyMsg.msgType.DeclaredName(), testobj.TestResult));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourceTestsRev3->SRC3_E3_PSRDY_Field_Checks()" + ex);
            }
            return Result;
        }

        /// <summary>
        /// Test ID: SRC3-E4, Specification Revision Check after Contract. Every message the DUT sent
        /// on SOP after its first PS_RDY must carry Specification Revision 10b (Rev3.0).
        /// </summary>
        public bool SRC3_E4_Revision_Check(PDTestResult testobj, List<PDMessage> msglist)
        {
            bool Result = false;
            try
            {
                ValidateMsgSeq psrdySeq = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PD3_0_All);
                PDMessage psrdyMsg = objHelper.Get_PDMessage(msglist, psrdySeq, SOP_TYPE.SOP, null, 0);
                if (psrdyMsg == null)
                {
                    testobj.UpdateTestResult(TestResult.Fail);
                    testobj.UpdateTestDesc("DUT failed to establish an explicit contract (no PS_RDY)");
                    return Result;
                }
                int checkedCnt = 0;
                for (int i = psrdyMsg.MsgInd + 1; i < msglist.Count; i++)
                {
                    PDMessage msg = msglist[i];
                    if (msg.IsTesterMsg || msg.sopType != SOP_TYPE.SOP || msg.msgType == MsgType.GoodCRC)
                        continue;
                    checkedCnt++;
                    // Bits 7..6 of the message header hold the Specification Revision.
                    uint rev = (msg.Header >> 6) & 0x03;
                    if (rev != 2)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(msg, "DUT sent " + msg.msgType.DeclaredName() + " with Specification Revision " + rev + " after a Rev3.0 contract", TestResult.Fail));
                }
                if (checkedCnt == 0)
                {
                    testobj.UpdateTestResult(TestResult.Fail);
                    testobj.UpdateTestDesc("DUT did not respond to the tester's message after the contract");
                }
                else
                    testobj.UpdateTestResult(TestResult.Pass);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourceTestsRev3->SRC3_E4_Revision_Check()" + ex);
            }
            return Result;
        }

        /// <summary>
        /// Test ID: SRC3-E5, Source_Capabilities_Extended sent timely. The reply to the tester's
        /// Get_Source_Cap_Extended (or Not_Supported) must come within tReceiverResponse.
        /// </summary>
        public bool SRC3_E5_Source_Cap_Extend_SentTimely(PDTestResult testobj, List<PDMessage> msglist)
        {
            return ResponseSentTimely(testobj, msglist, MsgType.Get_SourceCap_Extended, MsgType.Source_Cap_Extended, "SRC3_E5_Source_Cap_Extend_SentTimely");
        }

        /// <summary>
        /// Test ID: SRC3-E6, Source_Capabilities_Extended Fields Checks. The reply to the tester's
        /// Get_Source_Cap_Extended (from startInd) is checked: header, extended header with a
        /// 25-byte data block (24 from Rev3.0 sources), reserved bits of the data block.
        /// </summary>
        public bool SRC3_E6_Source_Cap_Extend_Checks(PDTestResult testobj, List<PDMessage> msglist, bool IsUnchunkedSupp, PD_PORT_Type PortType, int startInd)
        {
            bool Result = false;
            try
            {
                ValidateMsgSeq getSeq = new ValidateMsgSeq(MsgType.Get_SourceCap_Extended, true, 0, SOP_TYPE.SOP, startInd, MsgTypeSec.PD3_0_All);
                ValidateMsgSeq extSeq = new ValidateMsgSeq(MsgType.Source_Cap_Extended, false, 0, SOP_TYPE.SOP, startInd, MsgTypeSec.PD3_0_All);
                PDMessage extMsg = objHelper.Get_PDMessage(msglist, extSeq, SOP_TYPE.SOP, getSeq, startInd);
                if (extMsg == null)
                {
                    PDMessage notSupp = objHelper.Get_PDMessage(msglist, new ValidateMsgSeq(MsgType.Not_Supported, false, 0, SOP_TYPE.SOP, startInd, MsgTypeSec.PD3_0_All), SOP_TYPE.SOP, getSeq, startInd);
                    if (notSupp != null)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(notSupp, "DUT responded with Not_Supported message", TestResult.Pass));
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Fail);
                        testobj.UpdateTestDesc("DUT not responded for Get Source capabilities Extended message.");
                    }
                    return Result;
                }
                objHelper.Validate_MsgHeader(testobj, extMsg, Port_Power_Role.Source, PortType, true, false, true);
                // The 2-byte extended header plus the data block; 24 bytes (Rev3.0) or 25 (Rev3.1).
                int dataSize = extMsg.PdoByteList.Count >= 2 ? (int)((((uint)extMsg.PdoByteList[1] << 8) | extMsg.PdoByteList[0]) & 0x1FF) : 0;
                objHelper.Validate_ExtendedHeader(testobj, extMsg, 7, Request_chk.Request_Chunk, 0, 25, true, IsUnchunkedSupp, 24);
                if (extMsg.PdoByteList.Count >= 2 + 24 && dataSize >= 24)
                {
                    // Data block offsets (after the extended header): 9 Voltage Regulation
                    // (bits 7..2 reserved), 11 Compliance (bits 7..3 reserved), 12 Touch Current
                    // (bits 7..3 reserved), 19 Source Inputs (bits 7..3 reserved).
                    List<byte> sced = extMsg.PdoByteList;
                    if ((sced[2 + 9] & 0xFC) != 0)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(extMsg, "Reserved bits of Voltage Regulation field are not zero", TestResult.Fail));
                    if ((sced[2 + 11] & 0xF8) != 0)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(extMsg, "Reserved bits of Compliance field are not zero", TestResult.Fail));
                    if ((sced[2 + 12] & 0xF8) != 0)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(extMsg, "Reserved bits of Touch Current field are not zero", TestResult.Fail));
                    if ((sced[2 + 19] & 0xF8) != 0)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(extMsg, "Reserved bits of Source Inputs field are not zero", TestResult.Fail));
                    // Number of Batteries/Battery Slots: hot swappable (bits 7..4) and fixed (bits 3..0), at most 4 each.
                    if (((sced[2 + 20] >> 4) & 0xF) > 4 || (sced[2 + 20] & 0xF) > 4)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(extMsg, "Invalid Number of Batteries/Battery Slots field", TestResult.Fail));
                }
                else
                    testobj.AddTest(testobj.MapPacketDetail_PD3(extMsg, "DUT sent Invalid Byte List", TestResult.Fail));
                testobj.AddTest(testobj.MapPacketDetail_PD3(extMsg, "DUT responded with " + extMsg.msgType.DeclaredName(), testobj.TestResult));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourceTestsRev3->SRC3_E6_Source_Cap_Extend_Checks()" + ex);
            }
            return Result;
        }

        /// <summary>
        /// Test ID: SRC3-E7, Battery_Status sent timely. The reply to the tester's
        /// Get_Battery_Status (or Not_Supported) must come within tReceiverResponse.
        /// </summary>
        public bool SRC3_E7_Battery_Status_sentTimely(PDTestResult testobj, List<PDMessage> msglist)
        {
            return ResponseSentTimely(testobj, msglist, MsgType.Get_Battery_Status, MsgType.Battery_Status, "SRC3_E7_Battery_Status_sentTimely");
        }

        /// <summary>
        /// Test ID: SRC3-E8, Battery_Status Fields Checks. The Battery_Status reply to the tester's
        /// Get_Battery_Status (reference 0) is checked: header, one data object, reserved bits zero.
        /// </summary>
        public bool SRC3_E8_Battery_Status_Checks(PDTestResult testobj, List<PDMessage> msglist)
        {
            BatteryStatusChecks(testobj, msglist, false, "SRC3_E8_Battery_Status_Checks");
            return false;
        }

        /// <summary>
        /// Test ID: SRC3-E9, Battery_Status Fields Checks - Invalid Battery reference. The reply to
        /// a Get_Battery_Status naming a battery that does not exist must set the Invalid Battery
        /// Reference bit.
        /// </summary>
        public bool SRC3_E9_Battery_Status_InvalidRef_Check(PDTestResult testobj, List<PDMessage> msglist)
        {
            BatteryStatusChecks(testobj, msglist, true, "SRC3_E9_Battery_Status_InvalidRef_Check");
            return false;
        }

        /// <summary>
        /// Test ID: SRC3-E10, Unrecognized Message Received in Ready State. A Rev3 source answers a
        /// message it does not recognise with Not_Supported within tReceiverResponse.
        /// </summary>
        public bool SRC3_E10_Unrecognise_msg_Received(PDTestResult testobj, List<PDMessage> msglist)
        {
            bool Result = false;
            try
            {
                ValidateMsgSeq psrdySeq = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PD3_0_All);
                PDMessage psrdyMsg = objHelper.Get_PDMessage(msglist, psrdySeq, SOP_TYPE.SOP, null, 0);
                int start = psrdyMsg != null ? psrdyMsg.MsgInd + 1 : 0;
                PDMessage testerMsg = null;
                PDMessage dutResp = null;
                for (int i = start; i < msglist.Count; i++)
                {
                    PDMessage msg = msglist[i];
                    if (msg.sopType != SOP_TYPE.SOP || msg.msgType == MsgType.GoodCRC)
                        continue;
                    if (msg.IsTesterMsg)
                    {
                        if (dutResp == null)
                            testerMsg = msg;
                    }
                    else if (testerMsg != null)
                    {
                        dutResp = msg;
                        break;
                    }
                }
                if (testerMsg == null)
                {
                    testobj.UpdateTestResult(TestResult.Skip);
                    testobj.UpdateTestDesc("Tester failed to send the unrecognized message.");
                }
                else if (dutResp == null)
                    testobj.AddTest(testobj.MapPacketDetail_PD3(testerMsg, "DUT failed to respond to the unrecognized message", TestResult.Fail));
                else if (dutResp.msgType != MsgType.Not_Supported)
                    testobj.AddTest(testobj.MapPacketDetail_PD3(dutResp, "DUT responded with " + dutResp.msgType.DeclaredName() + " instead of Not_Supported", TestResult.Fail));
                else
                {
                    objHelper.Validate_MsgHeader(testobj, dutResp, Port_Power_Role.Source, PD_PORT_Type.DFP, false, true, true);
                    objHelper.ValidateResponseTime_Msgpck(testobj, testerMsg, dutResp, PDSpecLimits.tReceiverResponse_Max);
                    testobj.AddTest(testobj.MapPacketDetail_PD3(dutResp, "DUT responded with " + dutResp.msgType.DeclaredName(), testobj.TestResult));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourceTestsRev3->SRC3_E10_Unrecognise_msg_Received()" + ex);
            }
            return Result;
        }

        /// <summary>
        /// Test ID: VNDI3-E3, VDM Identity. The Discover Identity ACK (SOP, or SOP' for a cable) must
        /// carry SVID 0xFF00 and the VID/PID of the vendor info file. A NAK or no answer is taken as
        /// not supported.
        /// </summary>
        public bool VNDI3_E3_VDM_Identity(PDTestResult testobj, List<PDMessage> msglist, USBPDDeviceType devtype, ControllerConfigEnum modetester)
        {
            bool Result = false;
            try
            {
                bool isCable = devtype == USBPDDeviceType.CABLE || devtype == USBPDDeviceType.Cable_PD_Analyzer;
                SOP_TYPE sopType = isCable ? SOP_TYPE.SOP1 : SOP_TYPE.SOP;
                ValidateMsgSeq reqSeq = new ValidateMsgSeq(VDM_CMD.Discover_Identity, true, 0, sopType);
                PDMessage ackMsg = objHelper.Get_VDM_Message(msglist, new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.ACK, false, 0, sopType), sopType, reqSeq, 0);
                if (ackMsg == null)
                {
                    PDMessage nakMsg = objHelper.Get_VDM_Message(msglist, new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.NAK, false, 0, sopType), sopType, reqSeq, 0);
                    if (nakMsg != null)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(nakMsg, "DUT responded with Discover Identity NAK", TestResult.Pass));
                    else
                    {
                        testobj.UpdateTestResult(isCable ? TestResult.Fail : TestResult.Pass);
                        testobj.UpdateTestDesc("DUT not responded for Discover Identity message.");
                    }
                    return Result;
                }
                if (ackMsg.PdoByteList.Count < 16)
                {
                    testobj.AddTest(testobj.MapPacketDetail_PD3(ackMsg, "Discover Identity ACK has fewer than 4 data objects", TestResult.Fail));
                    return Result;
                }
                List<byte> b = ackMsg.PdoByteList;
                // VDM header: SVID in bits 31..16, structured VDM in bit 15.
                uint svid = ((uint)b[3] << 8) | b[2];
                if (svid != 0xFF00 || (b[1] & 0x80) == 0)
                    testobj.AddTest(testobj.MapPacketDetail_PD3(ackMsg, "Invalid VDM header: SVID 0x" + svid.ToString("X4"), TestResult.Fail));
                // ID Header VDO: USB Vendor ID in bits 15..0; Product VDO: USB Product ID in bits 31..16.
                uint VID = ((uint)b[5] << 8) | b[4];
                uint PID = ((uint)b[15] << 8) | b[14];
                USB_PD_Module_C2_Enums vidIndex = isCable ? USB_PD_Module_C2_Enums.Cable_VID_supported : USB_PD_Module_C2_Enums.VID_supported;
                USB_PD_Module_C2_Enums pidIndex = isCable ? USB_PD_Module_C2_Enums.Cable_PID_supported : USB_PD_Module_C2_Enums.PID_supported;
                VIFElementClass vidVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(vidIndex);
                if (ModuleHelper.TryGetVIFElementStatus_New(vidVIF, testobj, vidIndex, true))
                {
                    if (VID != vidVIF.SpecVal)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(ackMsg, "DUT's VID mismatch wrt VI file {DUT sent: " + VID.ToString() + " ~ Vi-File:" + vidVIF.SpecVal.ToString() + "}", TestResult.Fail));
                }
                VIFElementClass pidVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(pidIndex);
                if (ModuleHelper.TryGetVIFElementStatus_New(pidVIF, testobj, pidIndex, true))
                {
                    if (PID != pidVIF.SpecVal)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(ackMsg, "DUT's PID mismatch wrt VI file {DUT sent: " + PID.ToString() + " ~ Vi-File:" + pidVIF.SpecVal.ToString() + "}", TestResult.Fail));
                }
                testobj.AddTest(testobj.MapPacketDetail_PD3(ackMsg, "DUT responded with Discover Identity ACK", testobj.TestResult));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourceTestsRev3->VNDI3_E3_VDM_Identity()" + ex);
            }
            return Result;
        }

        /// <summary>
        /// Checks that the DUT answers the tester's request with the expected reply, or
        /// Not_Supported, within tReceiverResponse.
        /// </summary>
        private bool ResponseSentTimely(PDTestResult testobj, List<PDMessage> msglist, MsgType reqType, MsgType respType, string name)
        {
            bool Result = false;
            try
            {
                ValidateMsgSeq reqSeq = new ValidateMsgSeq(reqType, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PD3_0_All);
                PDMessage reqMsg = objHelper.Get_PDMessage(msglist, reqSeq, SOP_TYPE.SOP, null, 0);
                PDMessage respMsg = objHelper.Get_PDMessage(msglist, new ValidateMsgSeq(respType, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PD3_0_All), SOP_TYPE.SOP, reqSeq, 0);
                if (respMsg == null)
                    respMsg = objHelper.Get_PDMessage(msglist, new ValidateMsgSeq(MsgType.Not_Supported, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PD3_0_All), SOP_TYPE.SOP, reqSeq, 0);
                if (reqMsg == null)
                {
                    testobj.UpdateTestResult(TestResult.Skip);
                    testobj.UpdateTestDesc("Tester failed to initiate " + reqType.DeclaredName() + " message.");
                }
                else if (respMsg == null)
                    testobj.AddTest(testobj.MapPacketDetail_PD3(reqMsg, "DUT failed to send response for " + reqType.DeclaredName() + " message.", TestResult.Fail));
                else
                {
                    objHelper.ValidateResponseTime_Msgpck(testobj, reqMsg, respMsg, PDSpecLimits.tReceiverResponse_Max);
                    testobj.AddTest(testobj.MapPacketDetail_PD3(respMsg, "DUT responded with " + respMsg.msgType.DeclaredName(), testobj.TestResult));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourceTestsRev3->" + name + "()" + ex);
            }
            return Result;
        }

        /// <summary>
        /// Battery_Status reply to the tester's Get_Battery_Status: header (one data object), BSDO
        /// reserved bits 7..0 and 15..12 zero; the Invalid Battery Reference bit (8) must be set
        /// when invalidRef, clear otherwise. Not_Supported is accepted.
        /// </summary>
        private void BatteryStatusChecks(PDTestResult testobj, List<PDMessage> msglist, bool invalidRef, string name)
        {
            try
            {
                ValidateMsgSeq reqSeq = new ValidateMsgSeq(MsgType.Get_Battery_Status, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PD3_0_All);
                PDMessage bsMsg = objHelper.Get_PDMessage(msglist, new ValidateMsgSeq(MsgType.Battery_Status, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PD3_0_All), SOP_TYPE.SOP, reqSeq, 0);
                if (bsMsg == null)
                {
                    PDMessage notSupp = objHelper.Get_PDMessage(msglist, new ValidateMsgSeq(MsgType.Not_Supported, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PD3_0_All), SOP_TYPE.SOP, reqSeq, 0);
                    if (notSupp != null)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(notSupp, "DUT responded with Not_Supported message", TestResult.Pass));
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Fail);
                        testobj.UpdateTestDesc("DUT not responded for Get Battery Status message.");
                    }
                    return;
                }
                objHelper.Validate_MsgHeader(testobj, bsMsg, Port_Power_Role.Source, PD_PORT_Type.DFP, false, false, true);
                if (bsMsg.iDataObjCnt != 1 || bsMsg.PdoByteList.Count < 4)
                {
                    testobj.AddTest(testobj.MapPacketDetail_PD3(bsMsg, "Battery Status message shall carry one data object, DUT sent " + bsMsg.iDataObjCnt, TestResult.Fail));
                    return;
                }
                uint bsdo = bsMsg.PdoByteList[0] | ((uint)bsMsg.PdoByteList[1] << 8) | ((uint)bsMsg.PdoByteList[2] << 16) | ((uint)bsMsg.PdoByteList[3] << 24);
                if ((bsdo & 0xFF) != 0 || ((bsdo >> 12) & 0xF) != 0)
                    testobj.AddTest(testobj.MapPacketDetail_PD3(bsMsg, "Reserved bits of Battery Status Data Object are not zero", TestResult.Fail));
                bool invalidBit = ((bsdo >> 8) & 0x1) != 0;
                if (invalidRef && !invalidBit)
                    testobj.AddTest(testobj.MapPacketDetail_PD3(bsMsg, "DUT failed to set Invalid Battery Reference for an invalid battery reference", TestResult.Fail));
                else if (!invalidRef && invalidBit)
                    testobj.AddTest(testobj.MapPacketDetail_PD3(bsMsg, "DUT set Invalid Battery Reference for battery reference 0", TestResult.Warning));
                testobj.AddTest(testobj.MapPacketDetail_PD3(bsMsg, "DUT responded with " + bsMsg.msgType.DeclaredName(), testobj.TestResult));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourceTestsRev3->" + name + "()" + ex);
            }
        }
    }
}
