/*
 * Runs four USB PD source-side timing tests (E3 to E6) on the device under test and writes each
 * verdict into testObj.TestResultObject rather than the bool return. Each test first brings up a
 * contract through objTstrComm.SimulatePDContract and records how many CC-line packets exist at
 * that point. It then calls a Config_TD_SRC_* helper that loads a group of tester commands and
 * waits for traffic. After that it searches only the packets captured since the recorded count and
 * checks message order, timing or a sampled analog channel. The Config helpers build their groups
 * while objTester.IsTesterCommEn is false and copy objTester.m_databuffer_PDC straight after each
 * setup call. Every test undoes its tester settings and stops the capture service after its
 * try/catch, so cleanup also runs after an exception.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        #region Test Cases
        /// <summary>
        /// Measures the spacing between the DUT's repeated Source Capabilities messages. It walks
        /// the packets captured after setup and, for each SrcCap after the first, takes the gap
        /// from the previous SrcCap's stop time to its start time. It keeps the largest gap in
        /// milliseconds and stops at the fifth SrcCap. A run with no SrcCap fails; otherwise the
        /// largest gap must lie above tTypeCSendSourceCap_Min + 0.9 and at or below
        /// tTypeCSendSourceCap_Max + 1.1.
        /// </summary>
        public bool TD_PD_SRC_E3_SourceCapabilityTimer_Timeout(TestCaseDetails testObj)
        {
            bool ret = false;
            int protCaptureIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();
            testObj.TestResultObject.ProtCaptureIndex = protCaptureIndex;
            try
            {
                // Three is added to the usual capture delay only in this test; E4 to E6 pass
                // iPDCDelay unchanged.
                int CapDelay = iPDCDelay + 3;
                List<LSADC_Channel> AnalogChannels = new List<LSADC_Channel>();
                // All four tests use this argument list, except for CapDelay and the analog
                // channels (empty here and in E4, PSC_C in E5 and E6).
                ReturnStatus RS = objTstrComm.SimulatePDContract(ControllerConfigEnum.SRC_LSADC_PSON_GATE_OUT_FET_ALL_PDO_Mode, m_RpValue, null, new Configure_PDC(MsgType.SOPP_Good_CRC), testObj.DisplayName, false, AnalogChannels, true, CapDelay, 10, false, false,true,false,false,true,true);
                if (RS.Status)
                {
                    // Packets at indexes below BaseCount belong to contract setup, so the scan
                    // below starts here and ignores them.
                    int BaseCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    // BaseCount is recorded before this call, so every packet the E3 configuration
                    // triggers falls inside the scanned range.
                    Config_TD_SRC_E3();
                    // Read after Config_TD_SRC_E3 returns; the loop re-reads Count on each pass.
                    List<PDMessage> CCquestreceived = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    PDMessage PdoFromDut = null;
                    PDMessage objGoodCrc = null;
                    int NoOfSrcCapFromDut = 0;
                    objTstrComm.VerifyChangeInMsgCount(1, 15, 1);
                    double maxDiff = 0;
                    // prevPktTime starts at 0, so the first SrcCap's difference is measured from
                    // time zero; the NoOfSrcCapFromDut check below keeps that value out of
                    // maxDiff.
                    double prevPktTime = 0;
                    
                    for (int i = BaseCount; i < CCquestreceived.Count; i++)
                    {
                        // Only SrcCap packets change the gap and the count; every other type is
                        // only added to the result details.
                        if (CCquestreceived[i].msgType == MsgType.SrcCap)
                        {
                            // dStartTime and dStopTime are in seconds, as the E5 and E6 checks
                            // show, so multiplying by 1000 gives milliseconds. Example: a SrcCap
                            // ending at 1.000 s followed by one starting at 1.150 s gives 150 ms.
                            double cimeDiff = (CCquestreceived[i].dStartTime - prevPktTime) * 1000;
                            if(NoOfSrcCapFromDut != 0)
                            maxDiff = Math.Max(maxDiff, cimeDiff);
                            NoOfSrcCapFromDut++;
                            // The next gap is measured from this packet's stop time, not its
                            // start, so it covers only the idle time between the two messages.
                            prevPktTime = CCquestreceived[i].dStopTime;
                            // Five SrcCap messages give four gaps. The fifth packet is mapped here
                            // with its extra arguments, and the break keeps it from being mapped a
                            // second time below.
                            if (NoOfSrcCapFromDut == 5)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "5th packet start time : " + CCquestreceived[i].dStartTime.ToString("#0.###"+"ms"));
                                testObj.TestResultObject.MapPacketDetails(CCquestreceived[i], testObj.TestResultObject, null, false, "");
                                break;
                            }
                        }
                        // Every packet after BaseCount, of any type, up to the fifth SrcCap is
                        // added to the result details.
                        testObj.TestResultObject.MapPacketDetails(CCquestreceived[i], testObj.TestResultObject);
                    }
                    // If the DUT sent exactly one SrcCap, no gap is taken and maxDiff stays 0, so
                    // that case goes on to the limit check with a gap of 0.
                    if (NoOfSrcCapFromDut == 0)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.ResultFail);
                        testObj.TestResultObject.UpdateTestDesc("PUT's source capabilities is missing");
                    }
                    else
                    {
                        double maxLimit = PDSpecLimits.tTypeCSendSourceCap_Max + 1.1;
                        double minLimit = PDSpecLimits.tTypeCSendSourceCap_Min + 0.9;
                        // The lower bound is exclusive and the upper one inclusive: maxDiff equal
                        // to minLimit fails, while maxDiff equal to maxLimit passes.
                        if (maxDiff > maxLimit || maxDiff <= minLimit)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.ResultFail);
                            testObj.TestResultObject.UpdateTestDesc("obtained time difference : " + maxDiff.ToString("#0.###") + "ms");
                        }
                        else 
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.ResultPass);
                            // The passing gap is logged at the same Error level used for every log
                            // message in this file.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "#SRC E3" + "Expected time difference : " + maxDiff.ToString("#0.###") + "ms");
                        }
                    }
                }
                else
                {
                    // When the contract fails, its own result and error text become the verdict
                    // and no SrcCap timing is measured.
                    testObj.TestResultObject.UpdateTestResult(RS.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(RS.GetError());
                }

            }
            catch (Exception excpn)
            {
                // The exception is only logged; the verdict stays as whatever was set before the
                // throw.
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_SRC_E3_SourceCapabilityTimer_Timeout() " + excpn);
            }
            // These lines run after the try/catch, so the controller returns to these two
            // configurations and the capture service stops even when the test threw.
            objTester.SetControllerConfiguration(ControllerConfigEnum.SRC_Cable_Rp_SopP_En);
            objTester.SetControllerConfiguration(ControllerConfigEnum.SRC_LSADC_PSON_GATE_OUT);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return ret;
        }

        /// <summary>
        /// Builds and runs the E4 command group. Its three entries are a wait for the end of the
        /// last contract (500), a packet-delay setting of 24 for Request messages sent from the
        /// buffer, and a switch to no buffering (500). Tester communication is off while the group
        /// is built and is turned back on before ConfigGroupMsgs and on every exit. After the
        /// traffic, the delay is set back to 0 with its flag false. The returned group is not used
        /// by its caller.
        /// </summary>
        private FwMsgGrp Config_TD_SRC_E4()
        {
            objTester.IsTesterCommEn = false;
            FwMsgGrp FwMsgs = new BeltaRex.FwMsgGrp();
            try
            {
                FwMsgs.cfgType = FwMsgCfgType.Cmd_Set;
                FwMsgs.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.SRC_NO_BUFFER_LAST_PD_CONTRACT_COMPLETE_WAIT_TX_END, 500));
                objTester.ConfigurePktDelay(MsgType.Request, Type_of_Msg.Send_Command_from_Buffer, 24, true);
                FwMsgCfg msg = new FwMsgCfg();
                // Copies the bytes that the preceding ConfigurePktDelay left in the shared
                // m_databuffer_PDC, so this line has to stay directly after that call.
                msg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                FwMsgs.msgList.Add(msg);
                FwMsgs.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.SRC_NO_BUFFER, 500));
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(FwMsgs);
                objTstrComm.WaitFor(1000);
                // The group is loaded first and this configuration is set only after a wait of
                // 1000; the E5/E6 helper sets the same configuration with no wait in between.
                objTester.SetControllerConfiguration(ControllerConfigEnum.SRC_BUFFER_LAST_PD_QUEUE);
                int waittime = FwMsgs.GetTotalTime_TxRx();
                // Waits for the group's total transmit and receive time. The message count check
                // and a further wait of 2000 follow before the delay is cleared.
                objTstrComm.WaitFor(FwMsgs.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 10, 1);
                objTstrComm.WaitFor(2000);
                // Reached only when no earlier call throws; the catch path restores tester
                // communication but leaves the packet delay as it was set.
                objTester.ConfigurePktDelay(MsgType.Request, Type_of_Msg.Send_Command_from_Buffer, 0, false);
            }
            catch (Exception excpn)
            {
                objTester.IsTesterCommEn = true;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_TD_SRC_E4()" + excpn);
            }
            objTester.IsTesterCommEn = true;
            return FwMsgs;
        }
        /// <summary>
        /// Checks what follows the DUT's Source Capabilities once the Config_TD_SRC_E4 delay is
        /// loaded: the tester's GoodCRC, then a Request, then a GoodCRC answering that Request.
        /// Gaps on the tester's side give Hold: no GoodCRC for the SrcCap, no Request, or another
        /// message in its place. A missing SrcCap, or a missing or wrong reply to the Request,
        /// gives Fail.
        /// </summary>
        public bool TD_PD_SRC_E4_SenderResponseTimer_Deadline_Request(TestCaseDetails testObj)
        {
            bool ret = false;
            int protCaptureIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();
            testObj.TestResultObject.ProtCaptureIndex = protCaptureIndex;
            try
            {
                ValidateMsgSeq CapMsgID, PsrdyMsgID;
                PDMessage SrcCap, SrcRcvdGoodCrc, StackRequest, ReqGoodCrc, StackAccept;
                SrcCap = SrcRcvdGoodCrc = StackRequest = ReqGoodCrc = StackAccept = null;
                int CapDelay = iPDCDelay;
                int NoOfSrcCap = 0;
                bool rev = false;
                List<LSADC_Channel> AnalogChannels = new List<LSADC_Channel>();
                ReturnStatus RS = objTstrComm.SimulatePDContract(ControllerConfigEnum.SRC_LSADC_PSON_GATE_OUT_FET_ALL_PDO_Mode, m_RpValue, null, new Configure_PDC(MsgType.SOPP_Good_CRC), testObj.DisplayName, false, AnalogChannels, true, CapDelay, 10, false, false, true, false, false, true, true);
                if (RS.Status)
                {
                    int BaseCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_TD_SRC_E4();
                    List<PDMessage> CCLinePackets = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    // The same ValidateMsgSeq arguments describe the Source Capabilities message
                    // in E5 and E6; the search starts at BaseCount.
                    CapMsgID = new ValidateMsgSeq(MsgType.SrcCap, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MSG_TD_SRC_E4);
                    SrcCap = objHelperclass.GetPDMsgFromList(CCLinePackets, CapMsgID, BaseCount, false);
                    if (SrcCap != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(SrcCap, testObj.TestResultObject);
                        // Finds the GoodCRC that answers SrcCap, located by its MsgInd and by
                        // whether it came from the tester.
                        SrcRcvdGoodCrc = objHelperclass.VerifyGoodCRCresponse(CCLinePackets, SrcCap.msgType, SrcCap.MsgInd, SrcCap.IsTesterMsg, out NoOfSrcCap, out rev);
                        if (SrcRcvdGoodCrc != null)
                        { 
                            testObj.TestResultObject.MapPacketDetails(SrcRcvdGoodCrc, testObj.TestResultObject);
                            // Both searches start just after the SrcCap and differ only in their
                            // fifth argument. As the failure texts below show, true finds the
                            // packet treated as the tester's Request and false the one treated as
                            // the DUT's reply.
                            StackRequest = objHelperclass.GetPDMsgResponseFromList(CCLinePackets, SrcCap.MsgInd + 1, CapMsgID, out NoOfSrcCap, true, true);
                            StackAccept = objHelperclass.GetPDMsgResponseFromList(CCLinePackets, SrcCap.MsgInd + 1, CapMsgID, out NoOfSrcCap, false, true);
                            if (StackAccept != null)
                            {
                                // StackAccept is recorded if found but does not affect the
                                // verdict. It is reassigned below if the Request gets no GoodCRC.
                                testObj.TestResultObject.MapPacketDetails(StackAccept, testObj.TestResultObject);
                            }
                            if (StackRequest != null)
                            {
                                testObj.TestResultObject.MapPacketDetails(StackRequest, testObj.TestResultObject);
                                // Any other type in the Request slot is put on Hold, with its
                                // declared name in the description.
                                if (StackRequest.msgType == MsgType.Request)
                                {
                                    // Passes as soon as a GoodCRC follows the Request;
                                    // SrcRcvdGoodCrc is reused for this second acknowledgement.
                                    SrcRcvdGoodCrc = objHelperclass.VerifyGoodCRCresponse(CCLinePackets, StackRequest.msgType, StackRequest.MsgInd, StackRequest.IsTesterMsg, out NoOfSrcCap, out rev);
                                    if (SrcRcvdGoodCrc != null)
                                    {
                                        testObj.TestResultObject.MapPacketDetails(SrcRcvdGoodCrc, testObj.TestResultObject);
                                        testObj.TestResultObject.UpdateTestResult(TestResult.ResultPass);
                                    }
                                    else
                                    {
                                        // Fallback when VerifyGoodCRCresponse finds nothing. It
                                        // searches from the packet after the Request with a
                                        // Request-based sequence whose second argument is true,
                                        // and passes only if the next response found is a GoodCRC.
                                        PsrdyMsgID = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MSG_TD_SRC_E4);
                                        ReqGoodCrc = StackRequest;
                                        StackAccept = objHelperclass.GetPDMsgResponseFromList(CCLinePackets, ReqGoodCrc.MsgInd + 1, PsrdyMsgID, out NoOfSrcCap, true, true);

                                        if (StackAccept != null)
                                        {
                                            testObj.TestResultObject.MapPacketDetails(StackAccept, testObj.TestResultObject);
                                            if (StackAccept.msgType != MsgType.GoodCRC)
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.ResultFail);
                                                testObj.TestResultObject.UpdateTestDesc("Unexpected response");
                                            }
                                            else testObj.TestResultObject.UpdateTestResult(TestResult.ResultPass);
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.ResultFail);
                                            testObj.TestResultObject.UpdateTestDesc("DUT failed to respond");
                                        }
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Hold);
                                    testObj.TestResultObject.UpdateTestDesc("Tester sent " + StackRequest.msgType.DeclaredName() + " instead of request");
                                }
                            }
                            else
                            {
                                // Hold is used where the missing packet is one the tester should
                                // have sent, so the DUT is not judged.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Hold);
                                testObj.TestResultObject.UpdateTestDesc("Tester failed to send Request");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Hold);
                            testObj.TestResultObject.UpdateTestDesc("Tester failed to send GoodCRC for Sourcecap");
                        }

                    }
                    else
                    {
                        // Fail here because the missing packet is the DUT's own Source
                        // Capabilities.
                        testObj.TestResultObject.UpdateTestResult(TestResult.ResultFail);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to send source cap");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(RS.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(RS.GetError());
                }
            }
            catch (Exception excpn)
            {
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_SRC_E4_SenderResponseTimer_Deadline_Request() " + excpn);
            }
            // Unlike E3, only the capture service is stopped here; Config_TD_SRC_E4 already
            // cleared the packet delay on its normal path.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return ret;
        }

        /// <summary>
        /// Builds and runs the group shared by E5 and E6. Its four entries are a wait for the end
        /// of the last contract (1000), a ConfigNotToSendPkt entry for Request with its flag true,
        /// a CfgCnt_Not_To_Send_Packet entry with count 3 for Request, and a switch to no buffering
        /// (1000). As in Config_TD_SRC_E4, tester communication is off while the entries are built.
        /// SRC_BUFFER_LAST_PD_QUEUE is set right after the group is loaded, with no wait between
        /// them.
        /// </summary>
        private FwMsgGrp Config_TD_SRC_E5E6()
        {
            FwMsgGrp FwMsgs = new BeltaRex.FwMsgGrp();
            try
            {
                // Disabled inside the try here, unlike Config_TD_SRC_E4 where it is done before
                // the try; the catch re-enables it either way.
                objTester.IsTesterCommEn = false;
                FwMsgs.cfgType = FwMsgCfgType.Cmd_Set;
                FwMsgs.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.SRC_NO_BUFFER_LAST_PD_CONTRACT_COMPLETE_WAIT_TX_END, 1000));
                FwMsgCfg msg = new FwMsgCfg();
                objTester.ConfigNotToSendPkt(true, MsgType.Request, VDM_CMD.Discover_Identity);
                msg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                FwMsgs.msgList.Add(msg);
                FwMsgCfg msg2 = new FwMsgCfg();
                objTester.CfgCnt_Not_To_Send_Packet(3, MsgType.Request, VDM_CMD.Discover_Identity);
                // Each FwMsgCfg is filled right after its own setup call, because both calls leave
                // their bytes in the same shared m_databuffer_PDC.
                msg2.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                FwMsgs.msgList.Add(msg2);
                FwMsgs.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.SRC_NO_BUFFER, 1000));
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(FwMsgs);
                objTester.SetControllerConfiguration(ControllerConfigEnum.SRC_BUFFER_LAST_PD_QUEUE);
                objTstrComm.WaitFor(FwMsgs.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 30, 1);
            }
            catch (Exception excpn)
            {
                objTester.IsTesterCommEn = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_TD_SRC_E4()" + excpn);
            }
            objTester.IsTesterCommEn = true;
            // Runs on every exit from the helper once the traffic has finished. The count set by
            // CfgCnt_Not_To_Send_Packet is not reset here; the callers reset it after
            // Stop_Service.
            objTester.ConfigNotToSendPkt(false, MsgType.SOPP_Good_CRC, VDM_CMD.Discover_Identity);
            return FwMsgs;
        }
        /// <summary>
        /// Checks that the DUT itself sends Hard_Reset when the Config_TD_SRC_E5E6 group is loaded.
        /// After the SrcCap and the tester's GoodCRC, the Hard_Reset must start 24 to 30 ms after
        /// that GoodCRC ends. A missing tester GoodCRC gives Hold. A missing SrcCap, a missing or
        /// wrong reply, or a reply outside the window gives Fail.
        /// </summary>
        public bool TD_PD_SRC_E5_SenderResponseTimer_Timeout_Request(TestCaseDetails testObj)
        {
            bool ret = false;
            testObj.TestResultObject.ProtCaptureIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();
            try
            {
                // Fetched before the contract is simulated, unlike the other tests, which fetch
                // the list after their setup call.
                List<PDMessage> CCLinePackets = objTstrComm.m_StrmSrv.GetCCLineMsg;
                PDMessage SrcCap, HardReset;
                SrcCap = HardReset = null;
                ValidateMsgSeq CapMsgID;
                int NoOfSrcCap = 0;
                bool rev = false;
                
                int CapDelay = iPDCDelay;
                int storeStartInd = ModuleHelper.GetProtCaptureIndexFromResultTable();
                List<LSADC_Channel> AnalogChannels = new List<LSADC_Channel>();
                // PSC_C is captured as an analog channel here and in E6; E3 and E4 pass an empty
                // list.
                AnalogChannels.Add(LSADC_Channel.PSC_C);
                ReturnStatus RS = objTstrComm.SimulatePDContract(ControllerConfigEnum.SRC_LSADC_PSON_GATE_OUT_FET_ALL_PDO_Mode, m_RpValue, null, new Configure_PDC(MsgType.SOPP_Good_CRC), testObj.DisplayName, false, AnalogChannels, true, CapDelay, 10, false, false, true, false, false, true, true);
                if (RS.Status)
                {
                    int BaseCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_TD_SRC_E5E6();
                    CapMsgID = new ValidateMsgSeq(MsgType.SrcCap, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MSG_TD_SRC_E4);
                    SrcCap = objHelperclass.GetPDMsgFromList(CCLinePackets, CapMsgID, BaseCount, false);
                    if (SrcCap != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(SrcCap, testObj.TestResultObject);

                        //first verify it got sent
                        PDMessage ccpkt = objHelperclass.VerifyGoodCRCresponse(CCLinePackets, SrcCap.msgType, SrcCap.MsgInd, SrcCap.IsTesterMsg, out NoOfSrcCap, out rev);
                        if (ccpkt != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(ccpkt, testObj.TestResultObject);
                            // Takes the first DUT-side response after the SrcCap, searched as in
                            // E4 with the SrcCap sequence and false as the fifth argument.
                            HardReset = objHelperclass.GetPDMsgResponseFromList(CCLinePackets, SrcCap.MsgInd + 1, CapMsgID, out NoOfSrcCap, false, true);
                            if (HardReset != null)
                            {
                                testObj.TestResultObject.MapPacketDetails(HardReset, testObj.TestResultObject);
                                // The IsTesterMsg check rejects a Hard Reset sent by the tester;
                                // E6 does not make this check.
                                if (HardReset.msgType == MsgType.Hard_Reset && !HardReset.IsTesterMsg)
                                {
                                    double TimeVariation = 0;
                                    // Both times are in seconds, and the window from 0.024 to
                                    // 0.030 is inclusive at both ends. Example: a GoodCRC ending
                                    // at 2.100 s and a Hard Reset starting at 2.127 s give 0.027,
                                    // which passes; a start at 2.132 s gives 0.032, which is
                                    // reported as 32ms.
                                    TimeVariation = HardReset.dStartTime - ccpkt.dStopTime;
                                    if (TimeVariation >= 0.024 && TimeVariation <= 0.03)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.ResultPass);
                                    }
                                    else
                                    {
                                        // Scaled only for the failure text; the comparison above
                                        // uses seconds.
                                        TimeVariation *= 1000; //to convert in to ms
                                        testObj.TestResultObject.UpdateTestResult(TestResult.ResultFail);
                                        testObj.TestResultObject.UpdateTestDesc("DUT sent HardReset at " + TimeVariation.ToString("#0.###") + "ms. But range is 24ms to 30ms");
                                    }

                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.ResultFail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT sent " + HardReset.msgType.DeclaredName() + " instead of HardReset");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.ResultFail);
                                testObj.TestResultObject.UpdateTestDesc("DUT failed to send HardReset");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Hold);
                            testObj.TestResultObject.UpdateTestDesc("Tester failed to send GoodCRC for Sourcecap");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.ResultFail);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to send Sourcecap");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(RS.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(RS.GetError());
                }

            }
            catch (Exception excpn)
            {
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_SRC_E5_SenderResponseTimer_Timeout_Request() " + excpn);
            }
            // Cleanup after the try/catch: re-enable tester communication, clear the not-to-send
            // setting, stop the capture service, then set the not-to-send count to 0.
            objTester.IsTesterCommEn = true;
            objTester.ConfigNotToSendPkt(false, MsgType.SOPP_Good_CRC, VDM_CMD.Discover_Identity);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            // The count is reset only after Stop_Service has run.
            objTester.CfgCnt_Not_To_Send_Packet(0, MsgType.SOPP_Good_CRC, VDM_CMD.Discover_Identity);
            return ret;
        }

        /// <summary>
        /// Checks VBUS after the DUT's Hard Reset, using the same Config_TD_SRC_E5E6 setup as E5.
        /// Once a Hard_Reset follows the SrcCap and the tester's GoodCRC, PSC_C is sampled 25 ms
        /// after the Hard Reset ends and must be at least vSafe5V_Min. Setup, search steps and
        /// cleanup follow E5; only the final check differs.
        /// </summary>
        public bool TD_PD_SRC_E6_PSHardResetTimer_Timeout(TestCaseDetails testObj)
        {
            bool ret = false;
            // CapMsgID holds the Source Capabilities packet that was found, and ReadyMsgID holds
            // the sequence used to find it.
            PDMessage CapMsgID, HardReset;
            ValidateMsgSeq ReadyMsgID;
            CapMsgID = HardReset = null;
            int NoOfSrcCap = 0;
            bool rev = false;
            testObj.TestResultObject.ProtCaptureIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();
            try
            {
                int CapDelay = iPDCDelay;
                List<LSADC_Channel> AnalogChannels = new List<LSADC_Channel>();
                AnalogChannels.Add(LSADC_Channel.PSC_C);
                ReturnStatus RS = objTstrComm.SimulatePDContract(ControllerConfigEnum.SRC_LSADC_PSON_GATE_OUT_FET_ALL_PDO_Mode, m_RpValue, null, new Configure_PDC(MsgType.SOPP_Good_CRC), testObj.DisplayName, false, AnalogChannels, true, CapDelay, 10, false, false, true, false, false, true, true);
                if (RS.Status)
                {
                    int BaseCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_TD_SRC_E5E6();
                    List<PDMessage> CCLinePackets = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    ReadyMsgID = new ValidateMsgSeq(MsgType.SrcCap, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MSG_TD_SRC_E4);
                    CapMsgID = objHelperclass.GetPDMsgFromList(CCLinePackets, ReadyMsgID, BaseCount, false);
                    if (CapMsgID != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(CapMsgID, testObj.TestResultObject);
                        //check if capmsgID is getting goodcrc 
                        PDMessage ccpkt = objHelperclass.VerifyGoodCRCresponse(CCLinePackets, CapMsgID.msgType, CapMsgID.MsgInd, CapMsgID.IsTesterMsg, out NoOfSrcCap, out rev);
                        if (ccpkt != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(ccpkt, testObj.TestResultObject);
                            HardReset = objHelperclass.GetPDMsgResponseFromList(CCLinePackets, CapMsgID.MsgInd + 1, ReadyMsgID, out NoOfSrcCap, false, true);
                            if (HardReset == null)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.ResultFail);
                                testObj.TestResultObject.UpdateTestDesc("DUT failed to initiate hardreset message.");
                            }
                            else
                            {
                                testObj.TestResultObject.MapPacketDetails(HardReset, testObj.TestResultObject);
                                if (HardReset.msgType == MsgType.Hard_Reset)
                                {
                                    bool ChangeReponse = false;
                                    // Done before GetValueAtTime so that the data read covers the
                                    // sample time. 0.025 s is added to the Hard Reset's stop time,
                                    // so a Hard Reset ending at 3.400 s is sampled at 3.425 s.
                                    FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(HardReset.dStopTime + 0.025); //reading ADC data
                                    double MeasVolt = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.PSC_C, HardReset.dStopTime + 0.025);
                                    // Only a lower bound is applied: any reading at or above
                                    // vSafe5V_Min passes.
                                    if (MeasVolt >= PDSpecLimits.vSafe5V_Min)
                                        ChangeReponse = true;
                                    if (ChangeReponse)
                                        testObj.TestResultObject.UpdateTestResult(TestResult.ResultPass);
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.ResultFail);
                                        // The failure text gives the same sample time, formatted
                                        // from seconds, so that point can be found in the signal
                                        // capture.
                                        string time = ModuleHelper.FormatTime(HardReset.dStopTime + 0.025, Units.sec);
                                        testObj.TestResultObject.UpdateTestDesc("VBUS range is not proper. Refer signal capture at " + time + "");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.ResultFail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT sent " + HardReset.msgType.DeclaredName() + " instead of Hard Reset");
                                }
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Hold);
                            testObj.TestResultObject.UpdateTestDesc("Tester failed to send GoodCRC for Source Cap");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.ResultFail);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to send Source Cap");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(RS.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(RS.GetError());
                }
            }
            catch (Exception excpn)
            {
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_SRC_E6_PSHardResetTimer_Timeout() " + excpn);
            }
            // Same cleanup order as E5, run even after an exception.
            objTester.IsTesterCommEn = true;
            objTester.ConfigNotToSendPkt(false, MsgType.SOPP_Good_CRC, VDM_CMD.Discover_Identity);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            objTester.CfgCnt_Not_To_Send_Packet(0, MsgType.SOPP_Good_CRC, VDM_CMD.Discover_Identity);

            return ret;
        }


        #endregion
    }

}
