/*
 * Runs two vendor-info compliance test cases against a DUT and grades them from the captured
 * CC-line traffic. Each test picks the tester's role from the DUT type and then either simulates a
 * PD contract or enters cable-tester mode. It then loads a firmware message group built by a
 * Config_VNDI_Tests helper, switches the controller to TxGroupMsg, waits m_captureDelay and
 * inspects ObjCommunication.m_StrmSrv.GetCCLineMsg. Results go into testObj.TestResultObject and
 * are weighed against VIF fields read through ModuleHelper. The E6 test changes the tester's
 * unchunked-extended-message setting on entry and restores it on each of its exit paths.
 */
using System;
using System.Collections.Generic;
using BeltaRex;
using TestCaseHelper;
using SelvaDex;
using AppFrameWork;

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        //=================================================================================
        // V NDI 3-E6. Unchunked extended messages usage TestCase
        //=================================================================================
        public void VNDI3_E6_Unchunked_Extended_Messages_Supported(TestCaseDetails testObj)
        {
            // Exceptions are logged and not rethrown, so control falls through to the restore call
            // and Stop_Service after the catch block.
            try
            {
                // Set once the group has been sent in either branch; the capture analysis below
                // runs only when it is set.
                bool SimulationDone = false;
                // The tester takes the opposite role: it is a source by default and a sink when
                // the DUT is a DFP or DRP.
                var TesterMode = ControllerConfigEnum.SrcCfg;
                if (DUTType == USBPDDeviceType.DFP || DUTType == USBPDDeviceType.DRP)
                    TesterMode = ControllerConfigEnum.SnkCfg;
                // Applied before any traffic; each exit path of this method calls it again with
                // (0, true, false) to undo it.
                objTester.SetTesterUnChkExdMsgSupport(0, false, true);

                if (DUTType != USBPDDeviceType.CableTester)
                {
                    // Config_VNDI_Tests6 takes the mode first and the SOP second, the reverse of
                    // Config_VNDI_Tests7. Non-cable DUTs are addressed on SOP.
                    FwMsgGrp fwVNDITest2Msgs = Config_VNDI_Tests6(TesterMode, SOP_TYPE.SOP);

                    Configure_PDC SimulateConfig = new Configure_PDC(1, 0.5, 0.5, 5);
                    SimulateConfig.SetUnchunkedExtnSupp = true;

                    // ControllerMode is set before the contract simulation so the communication
                    // object matches the role passed to SimulatePDContract.
                    ObjCommunication.ControllerMode = TesterMode;
                    ReturnStatus res = ObjCommunication.SimulatePDContract(TesterMode, RpValue.Rp3A0, null, SimulateConfig, testObj.DisplayName, true, null, true, iEstTestTimeSecs: 2,
                                        iEstMsgCnt: 8, EnableQD: false, EnableHsadc: false, EnableLSADC: true, EnablePortB: false, EnVconnELoad: true, bValidateReq: true);
                    // On a failed contract, the simulation's own result and error are copied into
                    // the test. The tester setting is restored and the service stopped, and the
                    // group is never sent.
                    if (!res.Status)
                    {
                        testObj.TestResultObject.UpdateTestResult(res.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(res.GetError(), stepNum: -1);
                        objTester.SetTesterUnChkExdMsgSupport(0, true, false);
                        ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                        return;
                    }
                    SimulationDone = true;
                    // The type is set before ConfigGroupMsgs so the group is loaded with it.
                    fwVNDITest2Msgs.cfgType = FwMsgCfgType.NormalCfg;
                    // The message count is read before the group is loaded and sent, and
                    // VerifyChangeInMsgCount is checked after the capture delay, so the
                    // transmission falls between the two.
                    ObjCommunication.GetMsgCount();
                    objTester.ConfigGroupMsgs(fwVNDITest2Msgs);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.TxGroupMsg);
                    ObjCommunication.WaitFor(m_captureDelay);
                    ObjCommunication.VerifyChangeInMsgCount(2, 4, 2);
                }
                else
                {
                    // A cable DUT gets no contract: the service is started directly and the group
                    // is addressed on SOP'. Cable-tester mode is prepared before the group is
                    // loaded, and no count snapshot is taken before sending.
                    ObjCommunication.Start_Service(testObj.DisplayName);
                    FwMsgGrp fwVNDITest2Msgs = Config_VNDI_Tests6(TesterMode, SOP_TYPE.SOPP);

                    objTester.PrepareCableTesterMode();
                    objTester.ConfigGroupMsgs(fwVNDITest2Msgs);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.TxGroupMsg);
                    ObjCommunication.WaitFor(m_captureDelay);
                    ObjCommunication.VerifyChangeInMsgCount(2, 4, 1);
                    SimulationDone = true;
                }

                // The VIF lookup runs after the traffic. Unavailable gives Incomplete, and Fail
                // gives NotApplicable because the DUT declares no unchunked support. A status that
                // is missing or anything else goes on to the capture analysis.
                USB_PD_Module_C2_Enums offset = USB_PD_Module_C2_Enums.VIF_UNCHUNKED_EXT_SUPPORTED;
                Status? status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(offset);
                bool vifFound = ModuleHelper.TryGetVIFElementStatus_New(status, testObj.TestResultObject, offset);
                if (vifFound && status == Status.Unavailable)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor-info File, please load Vendor info file and try again");
                    objTester.SetTesterUnChkExdMsgSupport(0, true, false);
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return;
                }
                if (vifFound && status == Status.Fail)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testObj.TestResultObject.UpdateTestDesc("DUT not supported , Unchunked extended messages");
                    objTester.SetTesterUnChkExdMsgSupport(0, true, false);
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return;
                }
                if (SimulationDone)
                {
                    bool bVIFStatus = false;
                    PDMessage msgVif = null;
                    // The scan finds tester-sent VDMs whose header has its low five bits all set.
                    // For a match followed by a GoodCRC and one more message, that third message
                    // is taken as the DUT's reply and the scan stops. Example: VDM, GoodCRC and
                    // Not_Supported at indexes 5, 6 and 7 give msgVif = index 7. A match without a
                    // following GoodCRC still sets bVIFStatus, and scanning goes on.
                    for (int indx = 0; indx < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; ++indx)
                    {
                        if (ObjCommunication.m_StrmSrv.GetCCLineMsg[indx].msgType == MsgType.VDM && ObjCommunication.m_StrmSrv.GetCCLineMsg[indx].IsTesterMsg &&
                            (ObjCommunication.m_StrmSrv.GetCCLineMsg[indx].Header & 0x1FU) == 0x1F)
                        {
                            bVIFStatus = true;
                            // The bounds checks stop a match near the end of the capture from
                            // indexing past the list.
                            int sidx1 = indx + 1, sidx2 = indx + 2;
                            if (sidx1 < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count && ObjCommunication.m_StrmSrv.GetCCLineMsg[sidx1].msgType == MsgType.GoodCRC)
                            {
                                if (sidx2 < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                                {
                                    msgVif = ObjCommunication.m_StrmSrv.GetCCLineMsg[sidx2];
                                    break;
                                }
                            }
                        }
                    }


                    // bVIFStatus can be true while msgVif is null; then only the GoodCRC check
                    // runs.
                    if (bVIFStatus)
                    {
                        // The SOP type follows the DUT type, so it matches the SOP the group was
                        // built with.
                        objHelper.VerifyGoodCRCresponse(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, MsgType.VDM, DUTType == USBPDDeviceType.CableTester ? SOP_TYPE.SOPP : SOP_TYPE.SOP,
                                                    0, true, true);

                        // The request side is the tester-sent VDM. The response side is built from
                        // whatever type the DUT replied with and is marked as not from the tester.
                        ValidateMsgSeq vdmSeq = new ValidateMsgSeq(MsgType.VDM, true, 0);
                        if (msgVif != null)
                        {
                            ValidateMsgSeq respSeq = new ValidateMsgSeq(msgVif.msgType, Iststermsg: false);
                            // Response timing is checked only when the VDM and its reply are found
                            // in sequence.
                            if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, vdmSeq, respSeq))
                            {
                                if (msgVif.msgType == MsgType.NOT_SUPPORTED)
                                    objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, vdmSeq, respSeq, 15, -1);
                                else
                                    objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, vdmSeq, respSeq, 15, -1);
                            }
                        }


                    }
                    else
                    {
                        // Incomplete rather than Fail, since no matching tester VDM was found in
                        // the capture.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        testObj.TestResultObject.UpdateTestDesc("Could not capture expected messages, verify protocol capture and re-run if required.");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                    testObj.TestResultObject.UpdateTestDesc("Could not capture expected messages, verify protocol capture and re-run if required.");
                }
                // Normal-path restore. The call after the try/catch repeats it so that the
                // exception path also ends with the tester restored and the service stopped.
                objTester.SetTesterUnChkExdMsgSupport(0, true, false);
            }
            catch (Exception ex)
            {
                objTester.SetTesterUnChkExdMsgSupport(0, true, false);
                // The test result is not updated here, so a test that throws keeps whatever result
                // was set before the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> VNDI3_E6_Unchunked_Extended_Messages_Supported()" + ex);
            }
            objTester.SetTesterUnChkExdMsgSupport(0, true, false);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }


        //Unchunked message
        private FwMsgGrp Config_VNDI_Tests7(SOP_TYPE soptype, ControllerConfigEnum testermode)
        {
            // In sink tester mode, the group starts with an EEPROM entry whose tx and rx are both
            // disabled, then adds a transmitted extended SECURITY_REQUEST. The request's body is
            // two bytes taken from mp7, then the mp7_1 payload word, then two zero bytes when the
            // DUT is not unchunked. If building fails, an empty group is returned, and
            // IsTesterCommEn is set true on both paths.
            FwMsgGrp fwMsgGrps = new FwMsgGrp();

            try
            {
                //Testcase 7 and 12
                if (testermode == ControllerConfigEnum.SnkCfg)
                {
                    //src_cap
                    var PDOcf = new FwMsgCfg(txEn: false, rxEn: false, sop: soptype, isEepromMsg: true);
                    PDOcf.UpdateHeader(header: 282, specRev: 0, dataObjectCount: 0, extended: false);
                    //Message ID 282!
                    fwMsgGrps.msgList.Add(PDOcf);
                }

                FwMsgCfg InvalidMsg = new FwMsgCfg(txEn: true, rxEn: true, sop: soptype, isEepromMsg: false);
                InvalidMsg.UpdateHeader(MsgType.SECURITY_REQUEST, 2, 2, true);
                //To catch only chunked Extended Message and auto good CRC (2nd Message) is ignored from tester
                uint mp7, mp7_1;
                // mp7 stays 4 only for a non-cable DUT whose IsDUTUnChunked is true. A cable DUT
                // gets 0x8004, and any other DUT gets 32772, which is also 0x8004.
                mp7 = 4;
                mp7_1 = 0x1810000;
                if (DUTType == USBPDDeviceType.CableTester)
                    mp7 = 0x8004;
                else if (!ObjCommunication.IsDUTUnChunked)
                    mp7 = 32772;
                // Added byte by byte due to lit endian issue
                InvalidMsg.MsgHdrPld.Add((byte)((mp7 >> 0) & 255));
                // Only the low 16 bits of mp7 are used, low byte first. For example, 0x8004
                // becomes 0x04 then 0x80, and 4 becomes 0x04 then 0x00.
                InvalidMsg.MsgHdrPld.Add((byte)((mp7 >> 8) & 255));

                //So If the DUT erroneously sends a Chunk Request message in response, it will be ignored by the Tester
                InvalidMsg.UpdatePayload(new List<uint>() { mp7_1 });
                // This depends only on IsDUTUnChunked, so it also applies to a cable DUT when that
                // flag is false.
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    InvalidMsg.MsgHdrPld.Add(0);
                    InvalidMsg.MsgHdrPld.Add(0);
                }

                fwMsgGrps.msgList.Add(InvalidMsg);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                // The caller receives an empty group and sends it as if it were normal.
                fwMsgGrps = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> Config_VNDI_Tests7()" + ex);
            }
            objTester.IsTesterCommEn = true;
            return fwMsgGrps;
        }

        //=================================================================================
        // V NDI 3-E7. Security message usage test case
        //=================================================================================
        public void VNDI3_E7_Security_Msgs_Supported(TestCaseDetails testObj)
        {
            try
            {
                // Only a missing VIF ends the test here. A VIF value of Fail still lets the
                // traffic run, and it is graded later against the security-support field.
                USB_PD_Module_C2_Enums port_offset = USB_PD_Module_C2_Enums.VIF_SECURITY_SUPPORTED;
                // The security-support VIF field is read before any traffic.
                Status? vStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(port_offset);
                // This return comes before a contract or service is started.
                if (ModuleHelper.TryGetVIFElementStatus_New(vStatus, testObj.TestResultObject, port_offset) && vStatus == Status.Unavailable)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor-info File, please load Vendor info file and try again");
                    return;
                }

                // The roles are the same as in E6: the tester is a sink for a DFP or DRP DUT and a
                // source otherwise.
                var TesterMode = ControllerConfigEnum.SrcCfg;
                if (DUTType == USBPDDeviceType.DFP || DUTType == USBPDDeviceType.DRP)
                    TesterMode = ControllerConfigEnum.SnkCfg;

                // Used to build and search every sequence below: SOP by default, SOP' for a cable
                // DUT.
                SOP_TYPE try_sop = SOP_TYPE.SOP;
                USB_PD_Module_C2_Enums vif_offset;

                if (DUTType != USBPDDeviceType.CableTester)
                {
                    ObjCommunication.ControllerMode = TesterMode;
                    // The contract uses Configure_PDC(MsgType.REQUEST). On failure, the
                    // simulation's result and error are copied and the service is stopped before
                    // any security traffic.
                    ReturnStatus result = ObjCommunication.SimulatePDContract(TesterMode, RpValue.Rp3A0, null, new Configure_PDC(MsgType.REQUEST), testObj.DisplayName);
                    if (!result.Status)
                    {
                        testObj.TestResultObject.UpdateTestResult(result.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(result.GetError(), stepNum: -1);
                        ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                        return;
                    }

                    //securitymessages
                    FwMsgGrp fwSecmsgs = Config_VNDI_Tests7(SOP_TYPE.SOP, TesterMode);

                    //Extended Message
                    // Test 11 or 7: FW message type 3 
                    fwSecmsgs.cfgType = FwMsgCfgType.NormalCfg;
                    // The count is read before the group is loaded and compared after the capture
                    // delay.
                    ObjCommunication.GetMsgCount();
                    objTester.ConfigGroupMsgs(fwSecmsgs);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.TxGroupMsg);
                    ObjCommunication.WaitFor(m_captureDelay);
                    ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);
                }
                else
                {
                    try_sop = SOP_TYPE.SOPP;
                    // The attach is simulated before the service starts. Unlike the other branch,
                    // no count snapshot is taken before sending.
                    CableTesterModeSimulate_Attach();

                    ObjCommunication.Start_Service(testObj.DisplayName);
                    //securitymessages
                    FwMsgGrp fwSecmsgs = Config_VNDI_Tests7(SOP_TYPE.SOPP, TesterMode);

                    // Test 11 or 7: FW message type 3 
                    fwSecmsgs.cfgType = FwMsgCfgType.NormalCfg;
                    objTester.ConfigGroupMsgs(fwSecmsgs);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.TxGroupMsg);
                    ObjCommunication.WaitFor(m_captureDelay);
                    ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);
                }

                // The chunked-support VIF field, with the cable variant for cable DUTs, is read
                // here; the grading branch depends on the security-support field.
                vif_offset = USB_PD_Module_C2_Enums.VIF_CHUNKED_SUPPORT;
                if (DUTType == USBPDDeviceType.CableTester) vif_offset = USB_PD_Module_C2_Enums.CBL_VIF_CHUNKED_SUPPORT;

                Status? status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(vif_offset);
                // Fail here means the DUT declares no security support. The first tester
                // SECURITY_REQUEST is located, and a response is searched for only after its
                // index.
                if (ModuleHelper.TryGetVIFElementStatus_New(vStatus, testObj.TestResultObject, port_offset) && vStatus == Status.Fail)
                {
                    ValidateMsgSeq reqSeq = new ValidateMsgSeq(MsgType.SECURITY_REQUEST, true, 0, try_sop);
                    ValidateMsgSeq respSeq = new ValidateMsgSeq(MsgType.NOT_SUPPORTED, Iststermsg: false);
                    PDMessage msg = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, reqSeq, try_sop);

                    int msgPos;
                    PDMessage msgResp = objHelper.GetPDMsgResponseFromList(ObjCommunication.m_StrmSrv.GetCCLineMsg, msg.MsgInd + 1, reqSeq, out msgPos);
                    // No response at all gives NotApplicable for a cable DUT and Fail for any
                    // other DUT.
                    if (msgResp == null)
                    {
                        if (DUTType == USBPDDeviceType.CableTester) testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                        else testObj.TestResultObject.UpdateTestResult(TestResult.Fail);

                        testObj.TestResultObject.UpdateTestDesc("DUT not responded for Security request message. ");
                    }
                    else
                    {
                        // This search takes no start index, so a Not_Supported anywhere in the
                        // capture counts, and finding one gives NotApplicable.
                        PDMessage ptlist = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, respSeq, try_sop);

                        if (ptlist == null)
                        {
                            // With no Not_Supported, a cable DUT gets NotApplicable without a
                            // description. Any other DUT fails either way; the description depends
                            // on whether a Security_Response from the DUT was captured.
                            respSeq = new ValidateMsgSeq(MsgType.SECURITY_RESPONSE, false, 0, try_sop);
                            if (DUTType == USBPDDeviceType.CableTester) testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                            else
                            {
                                ptlist = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, respSeq, try_sop);
                                if (ptlist == null)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("In VIF Security_Msgs_Supported set as (NO) and DUT failed to reply with Not_Supported message.");
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("In VIF Security_Msgs_Supported set as (NO) and DUT responded with security response message.");
                                }
                            }
                        }
                        else
                            testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    }
                }
                else
                {
                    //securitymessage
                    ValidateMsgSeq reqSeq = new ValidateMsgSeq(MsgType.SECURITY_REQUEST, true, 0, try_sop);
                    ValidateMsgSeq respSeq = new ValidateMsgSeq(MsgType.SECURITY_RESPONSE, false, 0, try_sop);

                    PDMessage msg = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, reqSeq, try_sop);

                    PDMessage rmsg = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, respSeq, try_sop);
                    if (rmsg == null)
                    {
                        if (DUTType == USBPDDeviceType.CableTester) testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                        else testObj.TestResultObject.UpdateTestResult(TestResult.Fail);

                        testObj.TestResultObject.UpdateTestDesc("DUT not responded for Security request message. ");
                    }
                    else if (rmsg.PdoList.Count > 1)
                    {
                        DecodePayload dp = new DecodePayload();
                        // The bytes are combined low byte first. For example, bytes 0x08 and 0x80
                        // give data 0x8008, which is decoded for the ChunkEnabled field.
                        uint data = ((uint)rmsg.PdoByteList[1] << 8) | rmsg.PdoByteList[0];
                        PDOData cap = dp.GetExtendedHeaderDetails(data);
                        PDOElement szext = null;
                        UsbPDHelper.TryGetHeaderMsgElement(cap, PDOEnum.ChunkEnabled, out szext);
                        // exprtst is true when the Chunked bit is anything other than 1.
                        bool exprtst = true;
                        if (szext.ParamValue == 1)
                            exprtst = false;
                        string dsps = "DUT set Chunked bit(" + szext.ParamValue + ")";

                        // A cable DUT must set the Chunked bit to 1. Any other value fails, and 1
                        // records the bit value with NotApplicable.
                        if (DUTType == USBPDDeviceType.CableTester)
                        {
                            if (exprtst)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DUT failed to set Chunked bit enable.");
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                                testObj.TestResultObject.UpdateTestDesc(dsps);
                            }
                        }
                        else if (ObjCommunication.IsDUTUnChunked != exprtst)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to set Chunked bit as -" + (!exprtst));
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                            testObj.TestResultObject.UpdateTestDesc(dsps);
                        }
                    }
                    else
                    {
                        // A response with fewer than two payload entries cannot supply the
                        // extended header and fails.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("DUT has insufficient PDO's of security response message");
                    }
                }
            }
            catch (Exception ex)
            {
                // The result is left as it was, and Stop_Service still runs after the catch.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> VNDI3_E7_Security_Msgs_Supported()" + ex);
            }
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }

        /// <summary>
        /// Builds a two-entry SOP group: an EEPROM entry with header 282 whose tx and rx are
        /// disabled, followed by a transmitted GET_SINK_CAP with no data objects. It returns an
        /// empty group if building fails, and sets IsTesterCommEn true on both paths.
        /// </summary>
        private FwMsgGrp Config_VNDI_Tests8()
        {
            FwMsgGrp fwMsgGrps = new FwMsgGrp();
            try
            {
                //discard auto good CRC response message
                FwMsgCfg fwGetMsg = new FwMsgCfg(txEn: false, rxEn: false, sop: SOP_TYPE.SOP, isEepromMsg: true);
                fwGetMsg.UpdateHeader(282, 0, 0, false);
                fwMsgGrps.msgList.Add(fwGetMsg);

                FwMsgCfg fwGoodCRC1 = new FwMsgCfg(txEn: true, rxEn: true, sop: SOP_TYPE.SOP, isEepromMsg: false);
                fwGoodCRC1.UpdateHeader(MsgType.GET_SINK_CAP, 2, 0, false);
                fwMsgGrps.msgList.Add(fwGoodCRC1);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                fwMsgGrps = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> Config_VNDI_Tests8()" + ex);
            }
            objTester.IsTesterCommEn = true;
            return fwMsgGrps;
        }
    }
}
