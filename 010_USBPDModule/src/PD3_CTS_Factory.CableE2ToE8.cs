/*
 * Runs four cable-plug tests. Each one simulates a cable tester attach, loads a group of messages
 * for the tester to send, puts the controller in the user-test configuration, and then grades the
 * DUT from the captured CC-line list in ObjCommunication.m_StrmSrv.GetCCLineMsg. The private
 * Config_* builders produce the FwMsgGrp that a test passes to objTester.ConfigGroupMsgs, and this
 * happens before SetControllerConfiguration is called. Verdicts go to testObj.TestResultObject.
 * Exceptions are only logged. The detach and Stop_Service calls placed after each catch block undo
 * the setup on both normal and failed runs, and early returns repeat that cleanup themselves.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using System.Windows.Forms;
using NorveVo;

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        #region BRIVATRA_SinkTestsRev3

        /// <summary>
        /// Chunking test. It loads the tester group with changed chunk-delay and chunk-replace
        /// settings, then grades the DUT's reply to the tester's chunk. A Not_Supported reply is
        /// timed. A Chunk reply is followed until the sixth DUT chunk, which must be a re-request
        /// sent within 15 ms.
        /// </summary>
        public void CBL3_E2_ChunkSenderResponseTimer_Timeout(TestCaseDetails testObj)
        {
            try
            {
                CableTesterModeSimulate_Attach();
                ObjCommunication.Start_Service(testObj.DisplayName, null);
                FwMsgGrp ObjFwMsgGrp = Config_CAB3_E2_Tests2();
                ObjFwMsgGrp.cfgType = FwMsgCfgType.fwobj_tester;
                objTester.ConfigGroupMsgs(ObjFwMsgGrp, FwMsgGroupCategory.DeviceMessagegroup);
                // Both tester settings are undone after the catch block by the same calls with the
                // last argument flipped (true becomes false, false becomes true), so change both
                // places together.
                objTester.ChunkingDelayConfiguration(35, 5, true);
                objTester.ChunkNoReplace(5, 1, false);

                // Called only after the group and the chunk settings are loaded, so the run uses
                // them.
                objTester.SetControllerConfiguration(ControllerConfigEnum.CON_CFG_USER_TEST);
                //Get the message count
                ObjCommunication.VerifyChangeInMsgCount(4, 4, 2); // Tester sent 2 message, DUT should send 2 messages

                // Set as soon as a qualifying tester chunk is seen, even if no reply follows it.
                // The else branch below uses it to tell a missing capture apart from a silent DUT.
                bool bCheckMsgByttesRange = false;
                PDMessage ObjPdMessage = null;
                ValidateMsgSeq objValidateMsgSeq;
                // Finds the first tester-sent Chunk whose header masked with 31 equals 31 and
                // takes the message two places later as the DUT's reply, skipping the GoodCRC
                // expected at i+1. Example: tester Chunk at index 7, GoodCRC at 8, DUT message at
                // 9 gives ObjPdMessage as entry 9. If entry i+1 is not a GoodCRC, the scan goes on
                // to later tester chunks.
                for (int i = 0; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                {
                    if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Chunk && ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg && (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].Header & 31) == 31)
                    {
                        bCheckMsgByttesRange = true;
                        // The i+1 and i+2 bounds checks mean a qualifying chunk at the end of the
                        // capture leaves ObjPdMessage null instead of indexing past the list.
                        if (i + 1 < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                        {
                            if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i + 1].msgType == MsgType.GoodCRC)
                            {
                                if (i + 2 < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                                {
                                    ObjPdMessage = ObjCommunication.m_StrmSrv.GetCCLineMsg[i + 2];
                                    break;
                                }
                            }
                        }
                    }
                }

                // The start of the timed sequence is the tester's Chunk on SOP' with 0 in the
                // third position. Inside the chunk loop below it is replaced.
                objValidateMsgSeq = new ValidateMsgSeq(MsgType.Chunk, true, 0, SOP_TYPE.SOP_Prime, 0, MsgTypeSec.rev3dot0);

                if (ObjPdMessage != null)
                {
                    // Only a Not_Supported or a Chunk reply is graded further. Any other type
                    // fails, and its declared name goes into the description.
                    if (ObjPdMessage.msgType == MsgType.NotSupported || ObjPdMessage.msgType == MsgType.Chunk)
                    {
                        ValidateMsgSeq ObjResponseValidateMsgSeq = new ValidateMsgSeq(ObjPdMessage.msgType, false, 0, SOP_TYPE.SOP_Prime, 0, MsgTypeSec.rev3dot0);
                        // If the helper rejects this request and reply pair, this method writes no
                        // result of its own.
                        if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, objValidateMsgSeq, ObjResponseValidateMsgSeq))
                        {

                            if (ObjPdMessage.msgType == MsgType.NotSupported)
                            {
                                // A Not_Supported reply is timed with minTime_ms 40 and maxTime_ms
                                // -1. The chunk path below uses the opposite form, maxTime_ms 15
                                // with minTime_ms -1.
                                objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, objValidateMsgSeq, ObjResponseValidateMsgSeq, maxTime_ms: -1, minTime_ms: 40, isStartmsgGoodCRC: false, 0, false);
                            }
                            else
                            {
                                // Counts DUT-sent chunks whose header masked with 31 equals 31,
                                // starting from 0. The branch at count 5 therefore handles the
                                // sixth such DUT chunk in capture order.
                                int cunkCount = 0;
                                for (int i = 0; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                                {
                                    if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Chunk
                                        && !ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg
                                        && (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].Header & 31) == 31)
                                    {
                                        if (cunkCount == 5)
                                        {
                                            DecodePayload payLoad = new DecodePayload();
                                            ObjResponseValidateMsgSeq = new ValidateMsgSeq(ObjPdMessage.msgType, false, cunkCount, SOP_TYPE.SOP_Prime, 0, MsgTypeSec.rev3dot0);

                                            PDMessage chunkObj = ObjCommunication.m_StrmSrv.GetCCLineMsg[i];
                                            // The first two payload bytes form the extended header
                                            // value, low byte first. Example: bytes 0x0A then 0x80
                                            // give 0x800A.
                                            uint pdoValue = (((uint)chunkObj.PdoByteList[1]) << 8 |
                                            chunkObj.PdoByteList[0]);

                                            PDOData extendedHeaderPdo = payLoad.GetExtendedHeaderDetails(pdoValue);
                                            PDOElement extendedHeaderCheck = null;
                                            // The decoded RequestChunk field must be 1 for this
                                            // chunk. Any other value fails as a missing re-request
                                            // of the 5th chunk.
                                            UsbPDHelper.TryGetHeaderMsgElement(extendedHeaderPdo, PDOEnum.RequestChunk, out extendedHeaderCheck);

                                            if (chunkObj != null && extendedHeaderCheck.ParamValue == 0x01)
                                            {
                                                // The timing start becomes a tester Chunk on SOP,
                                                // with 6 in the position that the line building
                                                // ObjResponseValidateMsgSeq fills from cunkCount.
                                                // The sixth DUT chunk must follow it within 15 ms.
                                                objValidateMsgSeq = new ValidateMsgSeq(MsgType.Chunk, false, 6, SOP_TYPE.SOP, 0, MsgTypeSec.rev3dot0);
                                                if (objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, objValidateMsgSeq, ObjResponseValidateMsgSeq, maxTime_ms: 15, minTime_ms: -1, isStartmsgGoodCRC: false, 0, false))
                                                {
                                                    // Header and extended-header checks run only when
                                                    // the timing check passes, and the break then ends
                                                    // the scan. If timing fails, the loop carries on.
                                                    // Because cunkCount then passes 5, no later chunk
                                                    // reaches this branch again.
                                                    objHelper.Validate_MsgHeader(testObj.TestResultObject, chunkObj, Port_Power_Role.Cable_Plug__VCONN_Source_, PD_PORT_Type.MUT, true, false, true);
                                                    objHelper.Validate_ExtendedHeader(testObj.TestResultObject, chunkObj, 1, Request_chk.Request_Chunk, 1, 0, true, ObjCommunication.IsDUTUnChunked, -1);
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                // Records Fail and stops scanning when the sixth DUT
                                                // chunk does not carry RequestChunk 1.
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                testObj.TestResultObject.UpdateTestDesc("Dut failed to Re-Request 5th chunk", -1, false);
                                                break;
                                            }
                                        }
                                        // Before each increment, the start sequence is reset to
                                        // the DUT chunk at the current count on SOP'. This also
                                        // runs for the sixth chunk when its timing check returned
                                        // false.
                                        objValidateMsgSeq = new ValidateMsgSeq(MsgType.Chunk, false, cunkCount, SOP_TYPE.SOP_Prime, 0, MsgTypeSec.rev3dot0);
                                        cunkCount++;
                                    }
                                }
                            }
                        }


                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("DUT Sent invalid message " + ObjPdMessage.msgType.DeclaredName(), -1, false);
                    }
                }
                else
                {
                    // No reply was found. If no qualifying tester chunk appeared at all, the
                    // capture itself is in doubt, so the result is Fail_Open rather than Fail.
                    if (!bCheckMsgByttesRange)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail_Open);
                        testObj.TestResultObject.UpdateTestDesc("Could not able to capture the signal, please verify setup and try again", -1, false);

                    }
                    else
                    {
                        // Set by any DUT-sent message anywhere in the capture, not only one after
                        // the chunk. A DUT that sent something but gave no reply at i+2 passes,
                        // while one that sent nothing fails.
                        bool DutRespondedMessipad = false;
                        for (int i = 0; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                        {
                            if (!ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg)
                            {
                                DutRespondedMessipad = true;
                            }
                        }
                        if (DutRespondedMessipad)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                            testObj.TestResultObject.UpdateTestDesc("DUT not responded for Chunk msg", -1, false);
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("No GoodCRC message received from DUT", -1, false);
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the restore and Stop_Service calls
                // below still run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3-> CBL3_E2_ChunkSenderResponseTimer_Timeout()" + ex, DebLogIdentifier.Internal);
            }
            // Detaches the simulated tester, reverses both chunk settings made at the start, and
            // ends the capture for this test.
            CableTesterModeSimulate_Detach();
            objTester.ChunkNoReplace(5, 1, true);
            objTester.ChunkingDelayConfiguration(35, 5, false);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }



        #region Ch3_DataMsgTests

        //Message which send by tester
        private FwMsgGrp Config_CAB3_E6_Tests6()
        {
            // Tester communication is turned off while the buffers are built. It is turned back on
            // after the try block, and the catch also sets it.
            objTester.IsTesterCommEn = false;

            FwMsgGrp fwMsgGrp = new FwMsgGrp();
            try
            {
                //Discover Identity Initiator message
                int msgRev = 2;
                // Each SOP entry is built by setting the tester's message revision and then
                // copying objTester.m_databuffer_PDC. The entry therefore holds the buffer as it
                // stands after SetTesterMsgRevNum, so keep that call before AddRange.
                FwMsgCfg msgObj = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objTester.SetTesterMsgRevNum(msgRev, true);
                msgObj.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(msgObj);
                // The SOP' entry carries a fixed header value and one payload word. The second
                // UpdateHeader argument matches the msgRev set just above: 2 here, 1 for the SVID
                // entry.
                msgObj = new FwMsgCfg(true, true, SOP_TYPE.SOP_Prime, false);
                msgObj.UpdateHeader(4239, 2, 1);
                msgObj.UpdatePayload(new List<uint> { 0xFF00A001 });
                fwMsgGrp.msgList.Add(msgObj);


                //Discover SVID Initiator message
                msgRev = 1;
                msgObj = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objTester.SetTesterMsgRevNum(msgRev, true);
                msgObj.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(msgObj);
                msgObj = new FwMsgCfg(true, true, SOP_TYPE.SOP_Prime, false);
                msgObj.UpdateHeader(4175, 1, 1);
                msgObj.UpdatePayload(new List<uint> { 0xFF00A002 });
                fwMsgGrp.msgList.Add(msgObj);

                // A last SOP entry built at revision 2 ends the group, so the tester's revision is
                // left at 2 once the group is built.
                msgRev = 2;
                msgObj = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objTester.SetTesterMsgRevNum(msgRev, true);
                msgObj.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(msgObj);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                // On failure an empty group is returned. The caller still configures the tester,
                // but with no messages.
                fwMsgGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> Config_CAB3_E6_Tests6()" + ex, DebLogIdentifier.Internal);

            }
            objTester.IsTesterCommEn = true;
            return fwMsgGrp;
        }

        /// <summary>
        /// Revision test. The Discover Identity request must carry SPEC_REV field 2. A reply with 1
        /// passes at once. A reply with 2 leads on to the Discover SVID check, where a request with
        /// field 1 must be answered with 1.
        /// </summary>
        public void CBL3_E6_Not_Saving_Specification_Revision(TestCaseDetails testObj)
        {

            try
            {
                ObjCommunication.Start_Service(testObj.DisplayName);
                CableTesterModeSimulate_Attach();
                // The group is built after Start_Service and the attach, and is loaded before the
                // user-test configuration starts the run.
                FwMsgGrp ObjFwMsgGrp = Config_CAB3_E6_Tests6();
                ObjFwMsgGrp.cfgType = FwMsgCfgType.fwobj_tester;
                objTester.ConfigGroupMsgs(ObjFwMsgGrp, FwMsgGroupCategory.DeviceMessagegroup);

                objTester.SetControllerConfiguration(ControllerConfigEnum.CON_CFG_USER_TEST);
                ObjCommunication.VerifyChangeInMsgCount(4, 4, 1); // Tester sent 4 message, DUT should send 5 messages


                // ObjresponseValidateMsgSeq describes the tester-sent (true) Initiator and
                // ObjValidateMsgSeq the DUT's ACK. Both are Discover Identity on SOP'.
                ValidateMsgSeq ObjresponseValidateMsgSeq = new ValidateMsgSeq(VDM_CMD.DiscoveryIdentity_VDMID, SelvaDex.VDM_CMD_Type.Initiator, true, 0, SOP_TYPE.SOP_Prime, 0, MsgType.VendorDefined);
                ValidateMsgSeq ObjValidateMsgSeq = new ValidateMsgSeq(VDM_CMD.DiscoveryIdentity_VDMID, SelvaDex.VDM_CMD_Type.Responder_ACK, false, 0, SOP_TYPE.SOP_Prime, 0, MsgType.VendorDefined);

                // If this sequence check fails, the method writes no result of its own.
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjresponseValidateMsgSeq, ObjValidateMsgSeq, true))
                {
                    PDMessage requestObjPdMessage = objHelper.Get_VDM_Message(ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjresponseValidateMsgSeq, SOP_TYPE.SOP_Prime);

                    PDMessage responseObjPdMessage = objHelper.Get_VDM_Message(ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjValidateMsgSeq, SOP_TYPE.SOP_Prime, ObjresponseValidateMsgSeq);
                    if (requestObjPdMessage != null)
                    {
                        PDOData objPDOData = UsbPDHelper.GetHeaderDetails(requestObjPdMessage.Header, requestObjPdMessage.sopType, requestObjPdMessage.msgType);
                        PDOElement objPDOElement = objPDOData.GetPDOElement(PDOEnum.SPEC_REV, string.Empty);
                        if (responseObjPdMessage != null)
                        {
                            // A request field other than 2 is treated as a capture problem and
                            // gives Fail_Open, not a DUT failure. The same rule applies to the
                            // SVID request with field 1 below.
                            if (objPDOElement.ParamValue == 2)
                            {
                                objPDOData = UsbPDHelper.GetHeaderDetails(responseObjPdMessage.Header, responseObjPdMessage.sopType, responseObjPdMessage.msgType);
                                objPDOElement = objPDOData.GetPDOElement(PDOEnum.SPEC_REV, string.Empty);
                                if (objPDOElement.ParamValue == 2)
                                {
                                    ObjresponseValidateMsgSeq = new ValidateMsgSeq(VDM_CMD.DiscoverySVID_VDMID, SelvaDex.VDM_CMD_Type.Initiator, true, 0, SOP_TYPE.SOP_Prime, 0, MsgType.VendorDefined);
                                    ObjValidateMsgSeq = new ValidateMsgSeq(VDM_CMD.DiscoverySVID_VDMID, SelvaDex.VDM_CMD_Type.Responder_ACK, false, 0, SOP_TYPE.SOP_Prime, 0, MsgType.VendorDefined);

                                    requestObjPdMessage = objHelper.Get_VDM_Message(ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjresponseValidateMsgSeq, SOP_TYPE.SOP_Prime);
                                    responseObjPdMessage = objHelper.Get_VDM_Message(ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjValidateMsgSeq, SOP_TYPE.SOP_Prime, ObjresponseValidateMsgSeq);
                                    // If no Discover SVID ACK is found, a NAK is accepted as the
                                    // response instead, and either one is then graded by its
                                    // revision field.
                                    if (responseObjPdMessage == null)
                                    {
                                        ObjValidateMsgSeq = new ValidateMsgSeq(VDM_CMD.DiscoverySVID_VDMID, SelvaDex.VDM_CMD_Type.Responder_NAK, false, 0, SOP_TYPE.SOP_Prime, 0, MsgType.VendorDefined);
                                        responseObjPdMessage = objHelper.Get_VDM_Message(ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjValidateMsgSeq, SOP_TYPE.SOP_Prime, ObjresponseValidateMsgSeq);
                                    }
                                    if (requestObjPdMessage != null)
                                    {
                                        objPDOData = UsbPDHelper.GetHeaderDetails(requestObjPdMessage.Header, requestObjPdMessage.sopType, requestObjPdMessage.msgType);
                                        objPDOElement = objPDOData.GetPDOElement(PDOEnum.SPEC_REV, string.Empty);
                                        if (responseObjPdMessage != null)
                                        {
                                            if (objPDOElement.ParamValue == 1)
                                            {

                                                objPDOData = UsbPDHelper.GetHeaderDetails(responseObjPdMessage.Header, responseObjPdMessage.sopType, responseObjPdMessage.msgType);
                                                objPDOElement = objPDOData.GetPDOElement(PDOEnum.SPEC_REV, string.Empty);
                                                // The descriptions report field value n as Spec
                                                // Revision n+1, so 2 reads as revision 3 and 1 as
                                                // revision 2.
                                                if (objPDOElement.ParamValue == 1)
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                                }
                                                else if (objPDOElement.ParamValue == 2)
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                    testObj.TestResultObject.UpdateTestDesc("DUT responded with Spec Revision 3 for Discover-SVID initiator message.");
                                                }
                                                else
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                    testObj.TestResultObject.UpdateTestDesc("DUT responded with unexpected Spec Revision for Discover-SVID initiator message.");
                                                }
                                            }
                                            else
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail_Open);
                                                testObj.TestResultObject.UpdateTestDesc("Could not find expected messages, verify protocol capture and re-run if required.");
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for Discover-SVID initiator message.");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail_Open);
                                        testObj.TestResultObject.UpdateTestDesc("Could not find expected messages, verify protocol capture and re-run if required.");
                                    }
                                }
                                else if (objPDOElement.ParamValue == 1)
                                {
                                    // A Discover Identity reply with field 1 passes here and skips
                                    // the Discover SVID exchange entirely.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                    testObj.TestResultObject.UpdateTestDesc("DUT responded with Spec Revision 2 for Discover-ID initiator message.");
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT responded with unexpected Spec Revision for Discover-ID initiator message.");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail_Open);
                                testObj.TestResultObject.UpdateTestDesc("Could not find expected messages, verify protocol capture and re-run if required.");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for Discover-ID initiator message.");
                        }

                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail_Open);
                        testObj.TestResultObject.UpdateTestDesc("Could not find expected messages, verify protocol capture and re-run if required.");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3-> CBL3_E6_Not_Saving_Specification_Revision()" + ex, DebLogIdentifier.Internal);

            }
            // Shared cleanup, reached after normal completion or a logged exception.
            CableTesterModeSimulate_Detach();
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }
        #endregion
        /// <summary>
        /// Builds the two SOP' messages used by E7 and E8. The first has the same header value and
        /// payload word as the SOP' Discover Identity entry in Config_CAB3_E6_Tests6. The second is
        /// a Get_Status header with 0 as the third argument and no payload.
        /// </summary>
        private FwMsgGrp Config_GetStatus()
        {
            FwMsgGrp ObjFwMsgGrp = new FwMsgGrp();
            try
            {

                FwMsgCfg fwMsgCfg;

                fwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP_Prime, false);
                fwMsgCfg.UpdateHeader(4239, 2, 1);
                fwMsgCfg.UpdatePayload(new List<uint> { 0xFF00A001 });
                ObjFwMsgGrp.msgList.Add(fwMsgCfg);

                fwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP_Prime, false);
                fwMsgCfg.UpdateHeader(MsgType.GetStatus, 2, 0);
                ObjFwMsgGrp.msgList.Add(fwMsgCfg);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> CBL3_E7_Status_Sent_Timely()" + ex, DebLogIdentifier.Internal);

            }
            // After an exception, the group holds whatever was added before it, possibly nothing.
            return ObjFwMsgGrp;
        }

        /// <summary>
        /// Status timing test. For an active cable, the Status reply must arrive within 15 ms of
        /// Get_Status. Result is only ever assigned false, so callers should read the verdict from
        /// testObj.TestResultObject.
        /// </summary>
        public bool CBL3_E7_Status_Sent_Timely(TestCaseDetails testObj)
        {

            bool Result = false;
            try
            {
                ObjCommunication.Start_Service(testObj.DisplayName);
                CableTesterModeSimulate_Attach();
                FwMsgGrp ObjFwMsgGrp = Config_GetStatus();
                ObjFwMsgGrp.cfgType = FwMsgCfgType.fwobj_tester;
                objTester.ConfigGroupMsgs(ObjFwMsgGrp, FwMsgGroupCategory.DeviceMessagegroup);

                objTester.SetControllerConfiguration(ControllerConfigEnum.CON_CFG_USER_TEST);
                //Get the message count
                ObjCommunication.VerifyChangeInMsgCount(4, 4, 1); // Tester sent 2 message, DUT should send 2 messages
                ValidateMsgSeq ObjresponseValidateMsgSeq = new ValidateMsgSeq(VDM_CMD.DiscoveryIdentity_VDMID, SelvaDex.VDM_CMD_Type.Initiator, true, 0, SOP_TYPE.SOP_Prime, 0, MsgType.VendorDefined);
                ValidateMsgSeq ObjValidateMsgSeq = new ValidateMsgSeq(VDM_CMD.DiscoveryIdentity_VDMID, SelvaDex.VDM_CMD_Type.Responder_ACK, false, 0, SOP_TYPE.SOP_Prime, 0, MsgType.VendorDefined);


                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjresponseValidateMsgSeq, ObjValidateMsgSeq, true))
                {
                    PDMessage objPdMessage = objHelper.Get_VDM_Message(ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjValidateMsgSeq, SOP_TYPE.SOP_Prime, ObjresponseValidateMsgSeq);
                    if (objPdMessage != null)
                    {
                        // Fewer than five data objects fails the test. The early return repeats
                        // detach and Stop_Service because returning skips the cleanup at the end.
                        if (objPdMessage.PdoList.Count < 5)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("Insufficient VDO's in Discovery Id response");
                            CableTesterModeSimulate_Detach();
                            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                            return false;
                        }
                        // PdoList[1] is read only after the count check, so that index exists.
                        PDOData responseDiscoverIdObj = objPdMessage.PdoList[1];
                        PDOElement PDOElementTotalPower = responseDiscoverIdObj.GetPDOElement(PDOEnum.Active_Cable, string.Empty);

                        // Any Active_Cable value other than 0x100 is recorded as Pass. The
                        // Get_Status and Status checks below run only for 0x100.
                        if (PDOElementTotalPower.ParamValue != 0x100)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                            testObj.TestResultObject.UpdateTestDesc("Cable is not Active cable.");
                            CableTesterModeSimulate_Detach();
                            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                            return false;
                        }

                        ValidateMsgSeq ObjresponseValidateMsgSeq2 = new ValidateMsgSeq(MsgType.GetStatus, true, 0, SOP_TYPE.SOP_Prime, 0, MsgTypeSec.rev3dot0);
                        ValidateMsgSeq ObjValidateMsgSeq2 = new ValidateMsgSeq(MsgType.Status, false, 0, SOP_TYPE.SOP_Prime, 0, MsgTypeSec.rev3dot0);
                        if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjresponseValidateMsgSeq2, ObjValidateMsgSeq2, false, false, true))
                        {
                            // Only the 15 ms upper bound is applied, and the helper's return value
                            // is not used here.
                            objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjresponseValidateMsgSeq2, ObjValidateMsgSeq2, maxTime_ms: 15, minTime_ms: -1);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> CBL3_E7_Status_Sent_Timely()" + ex, DebLogIdentifier.Internal);

            }
            // Shared cleanup, reached after normal completion or a logged exception; the early
            // returns above repeat it.
            CableTesterModeSimulate_Detach();
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            return Result;
        }

        /// <summary>
        /// Status field test. It uses the same setup and Discover Identity gate as E7, then checks
        /// the Status reply's header, extended header, shutdown temperature and low byte against
        /// the cable's data object at PdoList[5]. Result is only assigned false.
        /// </summary>
        public bool CBL3_E8_Status_Field_Checks(TestCaseDetails testObj)
        {

            bool Result = false;
            try
            {
                ObjCommunication.Start_Service(testObj.DisplayName);
                CableTesterModeSimulate_Attach();
                FwMsgGrp ObjFwMsgGrp = Config_GetStatus();
                ObjFwMsgGrp.cfgType = FwMsgCfgType.fwobj_tester;
                objTester.ConfigGroupMsgs(ObjFwMsgGrp, FwMsgGroupCategory.DeviceMessagegroup);

                objTester.SetControllerConfiguration(ControllerConfigEnum.CON_CFG_USER_TEST);
                //Get the message count
                ObjCommunication.VerifyChangeInMsgCount(4, 4, 1); // Tester sent 2 message, DUT should send 2 messages
                ValidateMsgSeq ObjresponseValidateMsgSeq = new ValidateMsgSeq(VDM_CMD.DiscoveryIdentity_VDMID, SelvaDex.VDM_CMD_Type.Initiator, true, 0, SOP_TYPE.SOP_Prime, 0, MsgType.VendorDefined);
                ValidateMsgSeq ObjValidateMsgSeq = new ValidateMsgSeq(VDM_CMD.DiscoveryIdentity_VDMID, SelvaDex.VDM_CMD_Type.Responder_ACK, false, 0, SOP_TYPE.SOP_Prime, 0, MsgType.VendorDefined);


                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjresponseValidateMsgSeq, ObjValidateMsgSeq, true))
                {
                    PDMessage objPdMessage = objHelper.Get_VDM_Message(ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjValidateMsgSeq, SOP_TYPE.SOP_Prime, ObjresponseValidateMsgSeq);
                    if (objPdMessage != null)
                    {

                        PDOData responseDiscoverIdObj = objPdMessage.PdoList[1];
                        PDOElement PDOElementTotalPower = responseDiscoverIdObj.GetPDOElement(PDOEnum.Active_Cable, string.Empty);

                        // Non-active cables pass and return here, before the six-object count
                        // below is checked.
                        if (PDOElementTotalPower.ParamValue != 0x100)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                            testObj.TestResultObject.UpdateTestDesc("Cable is not Active cable.");
                            CableTesterModeSimulate_Detach();
                            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                            return false;
                        }

                        // Active cables need at least six data objects because PdoList[5] is read
                        // below. The early return repeats the cleanup, since returning skips the
                        // shared cleanup.
                        if (objPdMessage.PdoList.Count < 6)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("Insufficient VDO's in Discovery Id [Active cable] response");
                            CableTesterModeSimulate_Detach();
                            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                            return false;
                        }

                        ValidateMsgSeq ObjresponseValidateMsgSeq2 = new ValidateMsgSeq(MsgType.GetStatus, true, 0, SOP_TYPE.SOP_Prime, 0, MsgTypeSec.rev3dot0);
                        ValidateMsgSeq ObjValidateMsgSeq2 = new ValidateMsgSeq(MsgType.Status, false, 0, SOP_TYPE.SOP_Prime, 0, MsgTypeSec.rev3dot0);
                        if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjresponseValidateMsgSeq2, ObjValidateMsgSeq2, false, false, true))
                        {
                            PDMessage statusMsg = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjValidateMsgSeq2, SOP_TYPE.SOP, ObjresponseValidateMsgSeq2);
                            // A missing Status message gives Fail_Open. Otherwise the header and
                            // extended-header checks run before the field checks.
                            if (statusMsg != null)
                            {
                                objHelper.Validate_MsgHeader(testObj.TestResultObject, statusMsg, Port_Power_Role.Cable_Plug__VCONN_Source_, PD_PORT_Type.MUT, true, false, true);
                                objHelper.Validate_ExtendedHeader(testObj.TestResultObject, statusMsg, 1, Request_chk.No_Request_Chunking, 0, 2, true, true);

                                // The sixth data object of the Discover Identity ACK, guaranteed
                                // present by the count check above.
                                PDOData activeCableVdo1 = objPdMessage.PdoList[5];

                                PDOElement vdo2ShutdownTemp = statusMsg.PdoList[0].GetPDOElement(PDOEnum.ShutdownTemp, string.Empty);
                                // Bits 16 to 23 of that object's raw value form the limit.
                                // Example: raw 0x00503C00 gives (0x00503C00 >> 16) & 0xFF = 0x50 =
                                // 80, so a Status ShutdownTemp of 81 or more fails while 80
                                // passes.
                                if (vdo2ShutdownTemp.ParamValue > ((activeCableVdo1.PdoRawData >> 16) & 0xFF))
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("(Active Cable VDO#2): Dut Sent shutdown temperature is greater then status Internal temperature.");
                                }
                                // The low byte of the first Status data object must be zero. This
                                // check runs even after the temperature check failed, and neither
                                // field check writes Pass.
                                if ((statusMsg.PdoList[0].PdoRawData & 0xFF) != 0)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT sent invalid reserved bytes in Status message.");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail_Open);
                                testObj.TestResultObject.UpdateTestDesc("Could not able to Capture Status message, please re-run test again");
                                Result = false;
                            }
                        }

                    }
                }


            }
            catch (Exception ex)
            {
                Result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> CBL3_E8_Status_Field_Checks()" + ex, DebLogIdentifier.Internal);

            }
            // Shared cleanup, reached after normal completion or a logged exception; the early
            // returns above repeat it.
            CableTesterModeSimulate_Detach();
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            return Result;
        }

        #endregion
    }
}
