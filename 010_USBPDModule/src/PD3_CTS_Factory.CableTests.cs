/*
 * Builds tester message groups and runs USB PD compliance tests: one sink test that checks how the
 * device under test handles a delayed chunked extended message, and a set of cable tests sent on
 * SOP_Prime. Each runner follows one pattern. It prepares the tester (a cable attach or a PD
 * contract), builds a FwMsgGrp in a Config_ method, loads it with ConfigGroupMsgs, and starts
 * CC1/CC2 monitoring. It then waits m_captureDelay, judges the captured list in
 * ObjCommunication.m_StrmSrv.GetCCLineMsg, and ends by detaching or restoring settings and calling
 * Stop_Service. CableTestCases dispatches the selected cable tests to these runners.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;
using System.Windows.Forms;
using SelvaDex;
using BeltaRex;
using CalibLibrary;
using System.Linq;

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        #region SINK3_E19_ChunkSenderResponseTimer Timeout
        /// <summary>
        /// Builds the sink-side message group: a header-only SOP message followed by the first
        /// chunk of a 264-byte extended message, and registers the full payload with the tester. On
        /// any exception it returns an empty group; IsTesterCommEn is set to true on every path.
        /// </summary>
        FwMsgGrp Config_SNK3_E19_Tests()
        {
            FwMsgGrp FwMsgGrp_Local = new FwMsgGrp();
            try
            {
                // Layout is 4 fixed leading bytes plus 260 data bytes, which is 10 blocks of 26
                // bytes.
                byte[] exdPld = new byte[264];
                exdPld[0] = 0x9F; exdPld[1] = 0xF1; exdPld[2] = 4; exdPld[3] = 0x81;
                int charCount = 0;
                // Fills bytes 4..263 with a counter that wraps at 256: i=0..255 writes 0..255 to
                // indices 4..259, then the counter resets so i=256..259 writes 0..3 to indices
                // 260..263.
                for (int i = 0; i < 260; i++)
                {
                    exdPld[i + 4] = (byte)(charCount);
                    charCount++;
                    if (charCount == 256)
                        charCount = 0;
                }
                
                // Copies the first 26 data bytes into the fifth 26-byte block (block 4 starts at 4
                // + 26*4 = 108), so indices 108..133 hold 0..25 instead of 104..129.
                for (int i = 0; i < 26; i++)
                {
                    exdPld[(26 * 4) + 4 + i] = exdPld[i + 4];
                }

                // The complete payload must be registered before the first chunk is queued, so the
                // tester can serve the remaining chunks when the device requests them.
                objTester.ConfigExdMsgSettings(31, exdPld, true);
                byte[] byteArr = new byte[30];
                
                // The first 30 bytes are the 4 leading bytes plus the first 26 data bytes (values
                // 0..25), i.e. only the first chunk goes into the group.
                for (int i = 0; i < 30; i++)
                {
                    byteArr[i] = exdPld[i];
                }

                // Header-only message sent ahead of the chunk; its header is built with
                // UpdateHeader rather than raw bytes.
                FwMsgCfg FwMsgCfg_Local1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                FwMsgCfg_Local1.UpdateHeader(282, 0, 0, false);
                FwMsgGrp_Local.msgList.Add(FwMsgCfg_Local1);

                // The chunk message carries raw header and payload bytes through MsgHdrPld instead
                // of UpdateHeader/UpdatePayload.
                FwMsgCfg FwMsgCfg_Local3 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                FwMsgCfg_Local3.MsgHdrPld.AddRange(byteArr);
                FwMsgGrp_Local.msgList.Add(FwMsgCfg_Local3);               
            }
            catch (Exception ex)
            {
                // The catch also re-enables tester communication and replaces any partly built
                // group, so callers get an empty group and not a half-filled one.
                objTester.IsTesterCommEn = true;
                FwMsgGrp_Local = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, "PD3_CTS_Factory-> Config_SNK3_E19_Tests2()" + ex);
            }
            objTester.IsTesterCommEn = true;
            return FwMsgGrp_Local;
        }
        /// <summary>
        /// Sets up a PD contract with the device as sink, sends a chunked extended message with
        /// tester chunk delays and a chunk swap, then checks that the device answers the first
        /// chunk and later re-requests the fifth chunk. Results go into testObj.TestResultObject;
        /// the returned value stays false on every path, and cleanup after the catch always
        /// restores tester settings and stops the service.
        /// </summary>
        public bool SNK3_E19_ChunkSenderResponseTimer_Timeout(TestCaseDetails testObj)
        {
            bool retVal_Locbl = false;
            try
            {
                // These tester settings are switched here and switched back with inverted flags in
                // both the early-return path and the final cleanup; the same holds for
                // ConfigSRCPDO.
                objTester.SetTesterUnChkExdMsgSupport(0, false, true);
                ConfigSRCPDO(false);
                ReturnStatus status = ObjCommunication.SimulatePDContract(ControllerConfigEnum.SINKPDO, RpValue.DefaultValue, null, new Configure_PDC(false), testObj.DisplayName, true, null, true);
                // A failed contract ends the test early, so it must repeat the restore steps that
                // the normal path gets from the final cleanup block.
                if (!status.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(status.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(status.GetError());
                    ConfigSRCPDO(true);
                    objTester.SetTesterUnChkExdMsgSupport(0, true, false);
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }

                // Chunk delay and ChunkNoReplace(5, 1, false) are applied around building the
                // group and are undone at the end with the last flag inverted, in the reverse
                // order.
                objTester.ChunkingDelayConfiguration(35, 5, true);
                FwMsgGrp Localfg = Config_SNK3_E19_Tests();
                objTester.ChunkNoReplace(5, 1, false);
                int startCount = ObjCommunication.GetMsgCount(1);
                Localfg.cfgType = FwMsgCfgType.Functional;
                objTester.ConfigGroupMsgs(Localfg);
                objTester.SetControllerConfiguration(ControllerConfigEnum.STARTMONITORING_CC1CC2);
                ObjCommunication.WaitFor(m_captureDelay);
                ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);
                bool isAnyChunkMsg = false;
                int cntIndex = 0;
                PDMessage pdMsg = null;
                // Finds the first tester-sent chunk whose header has all five low bits set,
                // followed by a GoodCRC, and takes the message after that GoodCRC as the device's
                // reply. cntIndex keeps the index of the last matching tester chunk, which is the
                // one that produced pdMsg when the loop breaks.
                for (int i = 0; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                {
                    if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.MessageChunk && ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg && (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].Header & 0x1f) == 0x1f)
                    {
                        isAnyChunkMsg = true;
                        int newI = i + 1;
                        cntIndex = i;
                        // Both bounds checks keep i+1 and i+2 inside the captured list when the
                        // chunk is at or near its end.
                        if ((newI < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count) && (ObjCommunication.m_StrmSrv.GetCCLineMsg[newI].msgType == MsgType.GoodCRC))
                        {
                            int newI1 = newI + 1;
                            if (newI1 < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                            {
                                pdMsg = ObjCommunication.m_StrmSrv.GetCCLineMsg[newI1];
                                break;
                            }
                        }
                    }
                }

                // Expected tester side: the first (index 0) tester chunk message.
                ValidateMsgSeq toValidate_Tester3_MsgSeq_result = new ValidateMsgSeq(MsgType.MessageChunk, true, 0);

                if (pdMsg != null)
                {
                    ValidateMsgSeq toValidate_Remote3_MsgSeq_result = new ValidateMsgSeq(pdMsg.msgType);

                    if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, toValidate_Tester3_MsgSeq_result, toValidate_Remote3_MsgSeq_result))
                    {
                        // A NotSupported reply is checked only for timing, with -1 and 40 as the
                        // bound arguments; any other reply goes through the chunk-request checks
                        // below.
                        if (pdMsg.msgType == MsgType.NotSupported)
                            objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, toValidate_Tester3_MsgSeq_result, toValidate_Remote3_MsgSeq_result, -1, 40, false, cntIndex);
                        else
                        {
                            // Counts device-sent chunk messages with all five low header bits set,
                            // in capture order; on reaching the sixth (count 5) it checks that
                            // this is a request for chunk 1 sent in time after tester chunk 6.
                            int totalChunkMSg = 0;
                            for(int i = 0; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count;i++)
                            {
                                if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.MessageChunk && !ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg && (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].Header & 0x1f) == 0x1f)
                                {
                                    // Only the sixth matching device message is examined; the
                                    // tester sequence object is rebuilt after every match so it
                                    // always points at the tester chunk with the current count.
                                    if(totalChunkMSg == 5)
                                    {
                                        DecodePayload dpStatus = new SelvaDex.DecodePayload();
                                        toValidate_Remote3_MsgSeq_result = new ValidateMsgSeq(pdMsg.msgType, false, totalChunkMSg);
                                        PDMessage remotePdmsg = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, toValidate_Remote3_MsgSeq_result, SOP_TYPE.SOP_Prime, toValidate_Tester3_MsgSeq_result);
                                        // Reads the 16-bit extended header little-endian from the
                                        // first two payload bytes, e.g. bytes [0x34, 0x12] give
                                        // 0x1234. With no message found it uses 0, and the check
                                        // below then fails because remotePdmsg is null.
                                        uint headerData = remotePdmsg != null ? (uint)((remotePdmsg.PdoByteList[1] << 8) | remotePdmsg.PdoByteList[0]) : 0;
                                        PDOData hdrStatus = dpStatus.GetExtendedHeaderDetails(headerData);
                                        PDOElement dataSize = null;
                                        UsbPDHelper.TryGetHeaderMsgElement(hdrStatus, PDOEnum.DataSize, out dataSize);
                                        // A DataSize of 1 in this extended header is taken as the
                                        // re-request; anything else, or a missing header element,
                                        // fails the test.
                                        if (remotePdmsg != null && dataSize != null && dataSize.ParamValue == 1)
                                        {
                                            // Timing is measured from the seventh tester chunk
                                            // (index 6) on SOP; here 15 is passed in the first
                                            // bound slot and -1 in the second.
                                            toValidate_Tester3_MsgSeq_result = new ValidateMsgSeq(MsgType.MessageChunk, false, 6, SOP_TYPE.SOP, 0);
                                            if (objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, toValidate_Tester3_MsgSeq_result, toValidate_Remote3_MsgSeq_result, 15, -1, false, cntIndex))
                                            {
                                                objHelper.Validate_MsgHeader(testObj.TestResultObject, remotePdmsg, Port_Power_Role.Cable_Plug__VCONN_Source_, PD_PORT_Type.MUT, true, false, true);
                                                objHelper.Validate_ExtendedHeader(testObj.TestResultObject, remotePdmsg, 1, Request_chk.Requested, 1, 0);
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("Dut failed to Re-Request 5th chunk");
                                        }
                                    }
                                    totalChunkMSg += 1;
                                    toValidate_Tester3_MsgSeq_result = new ValidateMsgSeq(MsgType.MessageChunk, true, totalChunkMSg);
                                }
                            }
                            // Fewer than 9 matching device chunk messages marks the test failed,
                            // even if the earlier checks passed.
                            if(totalChunkMSg < 9) /* 9 chunks req will come post 5th Chunk retry*/
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                testObj.TestResultObject.UpdateTestDesc("No.of Chunks Dut Requested :" + totalChunkMSg.ToString() + " ,but expected to request 10 Chunks");
                            }
                        }
                    }
                }
                else
                {
                    // No pdMsg means either no tester chunk was captured at all (setup problem,
                    // NotExecuted) or a chunk was sent but the device gave no reply after GoodCRC
                    // (Failed).
                    if (!isAnyChunkMsg)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NotExecuted);
                        testObj.TestResultObject.UpdateTestDesc("Could not able to capture the signal, please verify setup and try again");
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testObj.TestResultObject.UpdateTestDesc("DUT not responded for Chunk msg");
                    }
                }
                objTester.SetTesterUnChkExdMsgSupport(0, true, false);
            }
            catch (Exception ex)
            {
                retVal_Locbl = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, "ComplianceFactoryRev3-> SNK3_E19_ChunkSenderResponseTimer_Timeout()" + ex);
            }
            // Runs on every path after the try/catch, including after exceptions, so the tester is
            // left in its normal state for the next test.
            ConfigSRCPDO(true);
            objTester.SetTesterUnChkExdMsgSupport(0, true, false);
            objTester.ChunkNoReplace(5, 1, true);
            objTester.ChunkingDelayConfiguration(35, 5, false);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            return retVal_Locbl;
        }

        #endregion

        #region Cable Tests

        #region CableTesterMode Simulation
        /// <summary>
        /// Switches the tester into cable mode with the VCONN voltage from
        /// ModuleHelper.dVCONNVolt_pd3 and IscableVCONN3v, then posts a timestamped status line.
        /// Exceptions are only logged, so callers continue even if the attach failed.
        /// </summary>
        public void CableTesterModeSimulate_Attach()
        {
            try
            {
                
                // Used only in the status text; the voltage applied to the tester comes from
                // ModuleHelper.dVCONNVolt_pd3.
                string vconnVolt = "5.75";
                double Vconn_dutVolt = ModuleHelper.dVCONNVolt_pd3;
                objTester.PrepareCableTesterMode(Vconn_dutVolt, IscableVCONN3v, true);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Cable Attached with VCONN(" + vconnVolt + "V) and VBUS(5V)"));
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, "ComplianceTest : PrepareCableTesterMode() -> ", ex); }
        }
        /// <summary>
        /// Unplugs the simulated cable and then restores the tester's source plug, in that order,
        /// and posts a timestamped status line; exceptions are only logged.
        /// </summary>
        public void CableTesterModeSimulate_Detach()
        {
            try
            {
                objTester.SetControllerConfiguration(ControllerConfigEnum.Cbl_UnPlug);
                objTester.SetControllerConfiguration(ControllerConfigEnum.SourcePlug);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Cable Detached"));
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, "ComplianceTest : PrepareCableTesterMode() -> ", ex); }
        }
        #endregion
        #region Cable Test Cases
        /// <summary>
        /// Runs every selected cable test in list order. A test that fails the VIF check is
        /// skipped, and the others still run. Each test is wrapped in start and end debug-log
        /// entries. The cable is detached once at the end even if the loop throws. The return value
        /// is true when the loop completes and false when it throws.
        /// </summary>
        public bool CableTestCases()
        {
            bool retVal_Locbl = false;
            try
            {
                CableTestsRev3 objCableTest = new CableTestsRev3();
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    TestCaseDetails testObj = ModuleHelper.TestCaseList[i];
                    if (testObj.IsSelected)
                    {
                        // The VIF check runs before any logging or dispatch, so a test that fails
                        // it gets no start or end log entries.
                        bool retVal = PD3_VIF_Check(testObj.TestResultObject);
                        if (!retVal)
                            continue;
                        // Each test enum maps to one runner; the checks are independent ifs, and a
                        // test object runs at most one runner because it has a single
                        // TestCaseEnum.
                        if (testObj.TestCaseEnum == ComplianceTestEnum.CBL3_E1_Receiving_Chunked_Extended_Message)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            CBL3_E1_Receiving_Chunked_Extended_Message(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        if (testObj.TestCaseEnum == ComplianceTestEnum.CBL3_E2_ChunkSenderResponseTimer_Timeout)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            CBL3_E2_ChunkSenderResponseTimer_Timeout(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        if (testObj.TestCaseEnum == ComplianceTestEnum.CBL3_E3_Manufacturer_Info_Fields_Checks)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            Exe_CAB_Tests3(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        if (testObj.TestCaseEnum == ComplianceTestEnum.CBL3_E4_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Target)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            Exe_CAB_Tests4(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        if (testObj.TestCaseEnum == ComplianceTestEnum.CBL3_E5_Unrecognized_Message_Received)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            Exe_CAB_Tests5(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        if (testObj.TestCaseEnum == ComplianceTestEnum.CBL3_E6_Not_Saving_Specification_Revision)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            CBL3_E6_Not_Saving_Specification_Revision(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        if (testObj.TestCaseEnum == ComplianceTestEnum.CBL3_E7_Status_Sent_Timely)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            CBL3_E7_Status_Sent_Timely(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        if (testObj.TestCaseEnum == ComplianceTestEnum.CBL3_E8_Status_Field_Checks)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            CBL3_E8_Status_Field_Checks(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                    }
                }
                retVal_Locbl = true;
            }
            catch (Exception ex)
            {
                retVal_Locbl = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, "ComplianceFactoryRev3-> CableTestCases()" + ex);
            }
            // Outside the try/catch, so the cable is detached even when a runner throws and the
            // loop stops early.
            CableTesterModeSimulate_Detach();
            return retVal_Locbl;
        }
        #endregion

        #region CBL3_E3_Manufacturer_Info_Fields_Checks
        /// <summary>
        /// Builds a single SOP_Prime message with header type 37, one data object and the 0x8002
        /// word; an exception leaves the group empty.
        /// </summary>
        FwMsgGrp Config_CAB_Tests3()
        {
            FwMsgGrp FwMsgGrp_Local = new FwMsgGrp();
            try
            {
                FwMsgCfg FwMsgCfg_Local1 = new FwMsgCfg(true, true, SOP_TYPE.SOP_Prime);
                // The third argument, 1, matches the single payload word passed next.
                FwMsgCfg_Local1.UpdateHeader((MsgType)37, 2, 1, true);
                FwMsgCfg_Local1.UpdatePayload(new List<uint>() { 0x8002 });
                FwMsgGrp_Local.msgList.Add(FwMsgCfg_Local1);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, "PD3_CTS_Factory-> Config_CAB_Tests3()" + ex); }
            return FwMsgGrp_Local;
        }
        /// <summary>
        /// Runs the message group from Config_CAB_Tests3 against the attached cable and passes the
        /// captured CC-line messages to CableTestsRev3 for the field checks. Stop_Service runs
        /// after the catch, so the service is stopped even if a step throws.
        /// </summary>
        void Exe_CAB_Tests3(TestCaseDetails testObj)
        {
            try
            {
                // Attach comes before Start_Service so capture starts with the cable already in
                // cable tester mode.
                CableTesterModeSimulate_Attach();
                ObjCommunication.Start_Service(testObj.DisplayName);
                CableTestsRev3 objCableTest = new CableTestsRev3();                
                FwMsgGrp fgMsgGrp = Config_CAB_Tests3();
                fgMsgGrp.cfgType = FwMsgCfgType.Functional;
                objTester.ConfigGroupMsgs(fgMsgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.STARTMONITORING_CC1CC2);

                ObjCommunication.WaitFor(m_captureDelay);
                ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);
                objCableTest.CBL3_E3_Manufacturer_Info_Fields_Checks(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);

                // Detach is inside the try, so an exception skips it; CableTestCases detaches
                // again after its loop.
                CableTesterModeSimulate_Detach();
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, "PD3_CTS_Factory-> Exe_SNK_Tests17()" + ex); }
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }
        #endregion

        #region CBL3_E4_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Target
        /// <summary>
        /// Same message as Config_CAB_Tests3 except the data word, 0x28002, which differs from
        /// 0x8002 only by the added 0x20000 above the low 16 bits.
        /// </summary>
        FwMsgGrp Config_CAB_Tests4()
        {
            FwMsgGrp FwMsgGrp_Local = new FwMsgGrp();
            try
            {
                FwMsgCfg FwMsgCfg_Local1 = new FwMsgCfg(true, true, SOP_TYPE.SOP_Prime);
                FwMsgCfg_Local1.UpdateHeader((MsgType)37, 2, 1, true);
                FwMsgCfg_Local1.UpdatePayload(new List<uint>() { 0x28002 });
                FwMsgGrp_Local.msgList.Add(FwMsgCfg_Local1);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, "PD3_CTS_Factory-> Config_CAB_Tests4()" + ex); }
            return FwMsgGrp_Local;
        }
        /// <summary>
        /// Same sequence as Exe_CAB_Tests3 with Config_CAB_Tests4 and the invalid-target check in
        /// CableTestsRev3; Stop_Service always runs after the catch.
        /// </summary>
        void Exe_CAB_Tests4(TestCaseDetails testObj)
        {
            try
            {
                CableTesterModeSimulate_Attach();
                ObjCommunication.Start_Service(testObj.DisplayName);
                CableTestsRev3 objCableTest = new CableTestsRev3();

                FwMsgGrp fgMsgGrp = Config_CAB_Tests4();
                fgMsgGrp.cfgType = FwMsgCfgType.Functional;
                objTester.ConfigGroupMsgs(fgMsgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.STARTMONITORING_CC1CC2);

                ObjCommunication.WaitFor(m_captureDelay);
                ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);
                objCableTest.CBL3_E4_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Target(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);

                CableTesterModeSimulate_Detach();
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, "PD3_CTS_Factory-> Exe_CAB_Tests4()" + ex); }
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }
        #endregion

        #region CBL3_E5_Unrecognized_Message_Received
        /// <summary>
        /// Builds one SOP_Prime message with header type 0x1f and seven data words; an exception
        /// leaves the group empty.
        /// </summary>
        FwMsgGrp Config_CAB_Tests5()
        {
            FwMsgGrp FwMsgGrp_Local = new FwMsgGrp();
            try
            {
                FwMsgCfg FwMsgCfg_Local1 = new FwMsgCfg(true, true, SOP_TYPE.SOP_Prime);
                // The count argument 7 matches the seven words passed to UpdatePayload.
                FwMsgCfg_Local1.UpdateHeader(0x1f, 2, 7, true);//Invalid message
                FwMsgCfg_Local1.UpdatePayload(new List<uint>() { 0x100801A, 0x5040302, 0x9080706, 0xD0C0B0A, 0x11100F0E, 0x15141312, 0x19181716 });
                FwMsgGrp_Local.msgList.Add(FwMsgCfg_Local1);
            }
            catch (Exception ex){FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, "PD3_CTS_Factory-> Config_CAB_Tests5()" + ex);}
            return FwMsgGrp_Local;
        }
        /// <summary>
        /// Same sequence as Exe_CAB_Tests3 with Config_CAB_Tests5 and the unrecognized-message
        /// check in CableTestsRev3; Stop_Service always runs after the catch.
        /// </summary>
        void Exe_CAB_Tests5(TestCaseDetails testObj)
        {
            try
            {
                CableTesterModeSimulate_Attach();
                ObjCommunication.Start_Service(testObj.DisplayName);
                CableTestsRev3 objCableTest = new CableTestsRev3();

                FwMsgGrp fgMsgGrp = Config_CAB_Tests5();
                fgMsgGrp.cfgType = FwMsgCfgType.Functional;
                objTester.ConfigGroupMsgs(fgMsgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.STARTMONITORING_CC1CC2);

                ObjCommunication.WaitFor(m_captureDelay);
                ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);
                objCableTest.CBL3_E5_Unrecognized_Message_Received(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);

                CableTesterModeSimulate_Detach();
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, "PD3_CTS_Factory-> Exe_CAB_Tests5()" + ex); }
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }
        #endregion

        #region CBL3_E1_Receiving_Chunked_Extended_Message
        /// <summary>
        /// Attaches the cable, runs the shared Receiving_chunked_extended_message routine with the
        /// Cbl_SendChunkSourceCap controller setting on SOP_Prime, and detaches; an exception is
        /// logged and skips the detach.
        /// </summary>
        public void CBL3_E1_Receiving_Chunked_Extended_Message(TestCaseDetails testObj)
        {
            try
            {
                CableTesterModeSimulate_Attach();
                Receiving_chunked_extended_message(testObj, ControllerConfigEnum.Cbl_SendChunkSourceCap, SOP_TYPE.SOP_Prime);
                CableTesterModeSimulate_Detach();
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, "SinkTestsRev3-> CBL3_E1_Receiving_Chunked_Extended_Message()" + ex); }
        }
        #endregion

        #region CBL3_E2_ChunkSenderResponseTimer_Timeout
        /// <summary>
        /// Same payload construction as Config_SNK3_E19_Tests: 264 bytes with wrapping counter data
        /// and the first block copied into block 4, registered with ConfigExdMsgSettings. The group
        /// here holds only the first 30-byte chunk, sent on SOP_Prime, with no header-only message
        /// before it.
        /// </summary>
        FwMsgGrp Config_CAB3_E2_Tests2()
        {
            FwMsgGrp FwMsgGrp_Local = new FwMsgGrp();
            try
            {
                byte[] exdPld = new byte[264];
                exdPld[0] = 0x9F; exdPld[1] = 0xF1; exdPld[2] = 4; exdPld[3] = 0x81;
                int charCount = 0;
                for (int i = 0; i < 260; i++)
                {
                    exdPld[i + 4] = (byte)(charCount);
                    charCount++;
                    if (charCount == 256)
                        charCount = 0;
                }

                for (int i = 0; i < 26; i++)
                {
                    exdPld[(26 * 4) + 4 + i] = exdPld[i + 4];
                }

                objTester.ConfigExdMsgSettings(31, exdPld, true);
                byte[] byteArr = new byte[30];

                for (int i = 0; i < 30; i++)
                {
                    byteArr[i] = exdPld[i];
                }

                // Raw header and payload go through MsgHdrPld, as in the sink builder, but
                // addressed to SOP_Prime.
                FwMsgCfg FwMsgCfg_Local3 = new FwMsgCfg(true, true, SOP_TYPE.SOP_Prime, false);
                FwMsgCfg_Local3.MsgHdrPld.AddRange(byteArr);
                FwMsgGrp_Local.msgList.Add(FwMsgCfg_Local3);

            }
            catch (Exception ex)
            {
                // On failure the group is replaced with an empty one and tester communication is
                // re-enabled, the same as on the normal path.
                objTester.IsTesterCommEn = true;
                FwMsgGrp_Local = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, "PD3_CTS_Factory-> Config_CAB3_E2_Tests2()" + ex);
            }
            objTester.IsTesterCommEn = true;
            return FwMsgGrp_Local;
        }
        #endregion
        #endregion
    }
}
