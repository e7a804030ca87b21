/*
 * Prepares the tester for deterministic USB PD tests by loading VDM identity data, message and VDM
 * revisions and DMA buffers, and sends BIST packet bursts that are either built in software or
 * started by the tester firmware. It then grades the DUT's GoodCRC replies. It also drives a
 * PR_Swap/Wait exchange and dispatches the selected Type-C deterministic test cases. BIST checking
 * takes two routes: the FW route polls counters through ReadBistGoodCRCCount, while the SW route
 * waits until the captured CC-line list stops growing and then walks that list, pairing each BIST
 * message with the control message that follows it. That list, objTstrComm.m_StrmSrv.GetCCLineMsg,
 * is the shared state, and the scanning helpers advance a caller-held index through it. Results go
 * into PDTestResult objects, and most methods log exceptions instead of propagating them, so any
 * partial result stays in place.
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
        /// <summary>
        /// Replaces objTstrComm.configvdm with a fresh ConfigVDMonPDC, so any earlier VDM setup on
        /// it is dropped, then enables tester comm and fills the new object's Discover Identity
        /// list.
        /// </summary>
        public void Config_VDM_PriorTo_PDC()
        {
            try
            {
                objTstrComm.configvdm = new ConfigVDMonPDC();
                objTester.IsTesterCommEn = true;
                List<uint> lsDisID1 = new List<uint>();
                lsDisID1.Add(0xFF008041);
                lsDisID1.Add(0x58000000);
                lsDisID1.Add(0x00000000);
                lsDisID1.Add(0x00030000);
                lsDisID1.Add(0x00082E42);
                // The flags and the five identity words are only stored on configvdm here; they
                // keep the order in which they were added to lsDisID1.
                objTstrComm.configvdm.bconfigDiscIDSOP_P = true;
                objTstrComm.configvdm.bEnAllSOP = true;
                objTstrComm.configvdm.DiscIDPDOlst.AddRange(lsDisID1);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "DeterministicEngine-> Config_VDM_PDC()" + ex, DebLogIdentifier.NA);
            }
        }
        /// <summary>
        /// Only copies ModuleHelper.dVCONNVolt_det into m_dVConn; nothing is measured here, so the
        /// value is whatever ModuleHelper last stored.
        /// </summary>
        public void Get_VConn_Voltage()
        {
            try
            {
                // Calculate vConn voltage
                m_dVConn = ModuleHelper.dVCONNVolt_det;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "DeterministicEngine-> Get_VConn_Voltage()" + ex, DebLogIdentifier.NA);
            }
        }
        /// <summary>
        /// Enables tester comm and pushes the PD message revision and the VDM revision held in
        /// objTstrComm, with pauses of 500, 500 and 2000 ms, so a call takes about 3 s.
        /// </summary>
        public void Config_Cable_PreRequisites()
        {
            try
            {
                objTester.IsTesterCommEn = true;
                objTstrComm.WaitFor(500);
                objTester.SetTesterMsgRevNum(objTstrComm.m_iPDRevNumber_Deter, true);
                objTstrComm.WaitFor(500);
                objTester.SetVDMRevNum(objTstrComm.m_VDMRevNumber_Deter, true);
                objTstrComm.WaitFor(2000);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "DeterministicEngine-> Config_Cable_PreRequisites()" + ex, DebLogIdentifier.NA);
            }
        }
        /// <summary>
        /// Clears both the HRDMA and LRDMA buffers on the tester, then waits 1 s before returning.
        /// </summary>
        public void ResetDMA_BefPDC()
        {
            try
            {
                objTester.ResetDMAData(DMAList.HRDMA);
                objTester.ResetDMAData(DMAList.LRDMA);
                objTstrComm.WaitFor(1000);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "DeterministicEngine-> ResetDMA_BefPDC()" + ex, DebLogIdentifier.NA);
            }
        }
        /// <summary>
        /// Updates the status bar.
        /// </summary>
        /// <param name="strStatus">The string status.</param>
        public void UpdateTestStatus(string strStatus)
        {
            try
            {
                // The status text is prefixed with the current time in long time format followed
                // by ": ".
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": " + strStatus, 0));
            }
            catch (Exception eX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "DeterministicEngine-> UpdateTestStatus()" + eX, DebLogIdentifier.NA);
            }
        }

        /// <summary>
        /// Polls the tester's BIST and GoodCRC counters once per second while the GoodCRC count
        /// keeps rising, then grades the final counts against iBISTCount, allowing
        /// m_IBISTPktTolerance missing packets. iTimeDelay_sec caps the loop at iTimeDelay_sec + 1
        /// reads and iTimeDelay_sec waits. A value of 0 gives a single read and no wait, and 2
        /// gives three reads.
        /// </summary>
        public void Validate_BIST_Count(PDTestResult testObj, UInt32 iBISTCount, int iTimeDelay_sec)
        {
            try
            {
                UInt32 iBSTCnt = 0; UInt32 iGdCRCCount = 0;
                UInt32 iTempGdCRCount = 0;
                UInt32 iTempBSTCnt = iBISTCount;
                UInt32 iIterCnt = 0; UInt32 iPrevGdCRCCnt = 0;
                do
                {
                    // The previous reading is saved first so that the loop condition compares this
                    // reading with the one before it. The loop stops on the first reading that is
                    // not higher: readings of 40, 80 and 80 stop after the third. A first reading
                    // of 0 stops after one wait.
                    iPrevGdCRCCnt = iTempGdCRCount;
                    // The GoodCRC count used for grading is the return value of this call.
                    iTempGdCRCount = objTester.ReadBistGoodCRCCount(out iBSTCnt, out iGdCRCCount);
                    if (iIterCnt == iTimeDelay_sec) break;
                    iIterCnt++;
                    objTstrComm.WaitFor(1000);
                } while (iTempGdCRCount > iPrevGdCRCCnt);
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug,
                    String.Format("#BIST count validation change - {0} - BIST:{1} and goodCRC count:{2}", testObj.TestName, iBSTCnt, iTempGdCRCount)
                    , DebLogIdentifier.NA);

                // Example with iBISTCount 100 and a tolerance of 2: BIST 98 with GoodCRC 99
                // passes, BIST 100 with GoodCRC 90 fails, and BIST 90 with GoodCRC 95 is
                // incomplete.
                if (iBSTCnt >= iBISTCount - m_IBISTPktTolerance && iTempGdCRCount >= (iBISTCount - m_IBISTPktTolerance))
                {
                    testObj.UpdateTestResult(TestResult.TestPassed);
                }
                else if (iTempGdCRCount < iBSTCnt)
                {
                    testObj.UpdateTestResult(TestResult.TestFailed);
                    testObj.UpdateTestDesc("Number of goodCRC is less than expected. Expected count = " + iBISTCount.ToString() +
                                           ", Obtained count = " + iTempGdCRCount.ToString(), -1);
                }
                else if (iBSTCnt < iBISTCount)
                {
                    testObj.UpdateTestResult(TestResult.TestIncomplete);
                    testObj.UpdateTestDesc("Number of BIST packets is less than the expected. Expected count = " + iBISTCount.ToString() +
                                           ", Obtained count = " + iBSTCnt.ToString(), -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Validate_BIST_Count() " + ex, AppFrameWork.DebLogIdentifier.NA);
            }
        }
        /// <summary>
        /// Scans the captured CC-line list from iStartIndex, inclusive, for the first message whose
        /// type is the one ConfigureBISTPackets_SW_Init puts in its headers and whose SOP type
        /// matches. On a match, iStartIndex is set to that message's own index, not past it, so the
        /// caller must step beyond it before searching again. With no match, it returns null and
        /// iStartIndex is left unchanged.
        /// </summary>
        public PDMessage Get_BIST_Test_Data(ref int iStartIndex, SOP_TYPE sopType)
        {
            PDMessage msg = null;
            try
            {
                for (int iIndex = iStartIndex; iIndex < objTstrComm.m_StrmSrv.GetCCLineMsg.Count; iIndex++)
                {
                    msg = objTstrComm.m_StrmSrv.GetCCLineMsg[iIndex];
                    if (msg.msgType == (MsgType)LSADC_FPGA_QUATI_CURRENT
                        && msg.sopType == sopType)
                    {
                        iStartIndex = iIndex;
                        return msg;
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine -> Get_BIST_Test_Data() " + e, DebLogIdentifier.NA);
            }
            return null;
        }
        /// <summary>
        /// Looks past iBISTIndex for the first non-null Control-category message, skipping every
        /// other message on the way. A GoodCRC is returned and iBISTIndex moves onto it. Any other
        /// control message gives null and leaves the index where it was, so the caller decides how
        /// to move on.
        /// </summary>
        public PDMessage Get_GoodCRC_Response_BIST(ref int iBISTIndex)
        {
            PDMessage msg = null;
            try
            {
                for (int iIndex = iBISTIndex + 1; iIndex < objTstrComm.m_StrmSrv.GetCCLineMsg.Count; iIndex++)
                {
                    msg = objTstrComm.m_StrmSrv.GetCCLineMsg[iIndex];
                    if (msg != null && msg.m_MsgCategory == MsgCatagory.Control)
                    {
                        if (msg.msgType != MsgType.GOODCRC)
                        {
                            msg = null;
                        }
                        else
                        {
                            iBISTIndex = iIndex;
                        }
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine -> Get_GoodCRC_Response_BIST() " + e, DebLogIdentifier.NA);
            }
            // When no control message was found, msg may still hold the last non-control message
            // scanned; this check turns that case into null.
            return (msg != null && msg.m_MsgCategory == MsgCatagory.Control) ? msg : null;
        }
        /// <summary>
        /// Runs iCount rounds over the captured list, each finding the next BIST message and then
        /// the control message after it, and tallies BIST and GoodCRC counts before grading them.
        /// iStartIndex is a local copy used as the cursor for both scanning helpers. The cursor
        /// sits on the GoodCRC after a reply, or one past the BIST when there is none.
        /// </summary>
        public void Validate_BIST_Test_Data(int iStartIndex, int iCount, PDTestResult testObj, SOP_TYPE sopType)
        {
            try
            {
                string strMissingMsgs = "DUT failed to respond for following BIST packets: ";
                PDMessage msg = null, goodCRCMsg = null;
                int iTempBISTCnt = 0, iTempGoodCRCCnt = 0;
                PDMessage lastMsg = null, firstMsg = null;
                // strSvg collects the MsgInd of each BIST found, for the debug log only.
                String strSvg = "";
                for (int iItr = 0; iItr < iCount; iItr++)
                {
                    // Get BIST payload
                    msg = Get_BIST_Test_Data(ref iStartIndex, sopType);
                    // When no BIST is found, the cursor does not move, so every later round scans
                    // the same tail, finds nothing and logs another miss.
                    if (msg != null)
                    {
                        // Mapping start
                        testObj.MapPacketDetails(msg, testObj, null, false, "");
                        lastMsg = msg;
                        iTempBISTCnt++;
                        strSvg += String.Format("{0} , ", msg.MsgInd);

                        // Get GoodCRC from DUT
                        goodCRCMsg = Get_GoodCRC_Response_BIST(ref iStartIndex);
                        if (goodCRCMsg != null)
                        {
                            iTempGoodCRCCnt++;
                            // Mapping start
                            testObj.MapPacketDetails(goodCRCMsg, testObj, null, false, "");
                        }
                        else
                        {
                            // Get_BIST_Test_Data left the cursor on this BIST, so stepping one
                            // past it is needed; without this step, the next round would find the
                            // same BIST again and count it twice.
                            iStartIndex++;
                            // Missing packets are listed by their MsgInd plus
                            // GetProtCaptureIndex().
                            strMissingMsgs += String.Format("{0}, ", msg.MsgInd + GetProtCaptureIndex());
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, String.Format("#DEB msg  BIST packet is missing - Iteration - {0}", iItr),
                            DebLogIdentifier.NA);
                    }
                }
                if (lastMsg != null)
                {
                    // firstMsg is taken from the last BIST found, so the logged start time is that
                    // of the final BIST packet.
                    firstMsg = lastMsg;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, String.Format("#DEb msg Message type {0} start - {1}",
                                                                                      firstMsg.msgType.DeclaredName(), firstMsg.dStartTime.ToString()),
                                                                                      DebLogIdentifier.NA);
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, String.Format("Packet count BIST {0} and goodCRC {1}", iTempBISTCnt, iTempGoodCRCCnt), DebLogIdentifier.NA);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "#DEB: BIST index " + strSvg, DebLogIdentifier.NA);

                // GoodCRC can never outnumber BIST here, because a GoodCRC is only looked for
                // after a BIST is found. Equal counts pass only when all iCount BIST packets were
                // seen; otherwise the result is incomplete.
                if (iTempGoodCRCCnt == iTempBISTCnt)
                {
                    if (iTempBISTCnt < iCount)
                    {
                        testObj.UpdateTestResult(TestResult.TestIncomplete);
                        testObj.UpdateTestDesc(string.Format("Tester initiated {0} out of {1} BIST packets", iTempBISTCnt, iCount), -1);
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.TestPassed);
                    }
                }
                else
                {
                    // Example: BISTs at positions 10, 12 and 14, GoodCRCs at 11 and 15, and a
                    // non-GoodCRC control message at 13. This gives 3 BISTs and 2 GoodCRCs, so the
                    // test fails and the BIST at 12 is logged as missing.
                    if (iTempBISTCnt == iCount)
                    {
                        testObj.UpdateTestResult(TestResult.TestFailed);
                        testObj.UpdateTestDesc(string.Format("DUT responded for {0} packets out of {1} BIST packets", iTempGoodCRCCnt, iTempBISTCnt), -1);
                        int len = strMissingMsgs.Length;
                        if (strMissingMsgs != "")
                        {
                            // Drops the trailing ", " after the last index; on this path at least
                            // one index was appended, because GoodCRCs are fewer than BIST
                            // packets.
                            strMissingMsgs = strMissingMsgs.Remove(len - 2);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Stats, strMissingMsgs ?? "", DebLogIdentifier.NA);
                        }
                    }
                    else
                    {
                        // Some BIST packets were never seen and some seen ones went unanswered, so
                        // the result is failed and both tallies go into the description.
                        if (iTempBISTCnt > iTempGoodCRCCnt)
                        {
                            testObj.UpdateTestResult(TestResult.TestFailed);
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.TestIncomplete);
                        }
                        testObj.UpdateTestDesc(string.Format("Tester initiated {0} out of {1} BIST packets", iTempBISTCnt, iCount), -1);
                        testObj.UpdateTestDesc(string.Format("DUT responded for {0} packets out of {1} BIST packets", iTempGoodCRCCnt, iTempBISTCnt), -1);
                    }
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine -> Validate_BIST_Test_Data() " + e, DebLogIdentifier.NA);
            }
        }
        /// <summary>
        /// Has the tester request a PR_Swap, then walks the captured list for up to five PR_Swap
        /// messages and the reply to each. Accept passes and ends the loop. Wait is counted and the
        /// search resumes after it. Reject or NotSupported marks the test not supported and stops
        /// the service. Any other reply, no reply, or a missing PR_Swap ends the call as failed or
        /// incomplete. bIsAcceptFound is set only on Accept, and the last reply found, or null, is
        /// returned.
        /// </summary>
        public PDMessage Validate_PR_Swap_Wait_Response(int iPrevInd, TestCaseDetails testObj, ref bool IsTesterPR_swap, ref bool bIsAcceptFound)
        {
            PDMessage msg = null, seqMsg = null;
            try
            {
                objTester.SendDRSwap(DR_SWAP_ENUM.Request_PR_Swap);
                // m_iCurrentMsgListIndex is a shared field used as the PR_Swap search start. It
                // starts at iPrevInd and moves to each reply's MsgInd, so the next PR_Swap is
                // searched after the last reply.
                m_iCurrentMsgListIndex = iPrevInd;
                int iTempTstrMsgCnt = 0, iTempDUTMsgCnt = 0;
                // PR_Swap limit validation
                List<PDMessage> msgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                while (true)
                {
                    ValidateMsgSeq valSeqPrTstr = new ValidateMsgSeq(MsgType.PR_Swap, IsTesterPR_swap, 0, 0, 0, MsgTypeSec.NA);
                    PDMessage prMsgTx = objHelperclass.GetPDMsgFromList(msgList, valSeqPrTstr, m_iCurrentMsgListIndex, false);
                    if (prMsgTx != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(prMsgTx, testObj.TestResultObject, null, false, "");
                        int respTime = 0;
                        // The reply search begins at the message after the PR_Swap, its MsgInd +
                        // 1.
                        seqMsg = objHelperclass.GetPDMsgResponseFromList(msgList, prMsgTx.MsgInd + 1, valSeqPrTstr, out respTime, true, true);
                        if (seqMsg != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(seqMsg, testObj.TestResultObject, null, false, "");
                            m_iCurrentMsgListIndex = seqMsg.MsgInd;
                            if (seqMsg.msgType == MsgType.Accept)
                            {
                                bIsAcceptFound = true;
                                testObj.TestResultObject.UpdateTestResult(TestResult.TestPassed);
                            }
                            else if (seqMsg.msgType == MsgType.Wait)
                            {
                                iTempDUTMsgCnt++;
                                m_iCurrentMsgListIndex = seqMsg.MsgInd;
                                // From the fourth Wait on, the result is inconclusive, but the
                                // loop continues until five PR_Swaps have been answered.
                                if (iTempDUTMsgCnt > 3)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.TestInconclusive);
                                    testObj.TestResultObject.UpdateTestDesc("DUT responded with wait for PR_Swap", -1);
                                }

                            }
                            else if (seqMsg.msgType == MsgType.Reject || seqMsg.msgType == MsgType.NotSupported)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.TestNotSupported);
                                testObj.TestResultObject.UpdateTestDesc("DUT responded with reject for PR_Swap", -1);
                                // Stop the job
                                objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false);
                                return seqMsg;
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.TestFailed);
                                testObj.TestResultObject.UpdateTestDesc("Unexpected response for PR_Swap", -1);
                                return seqMsg;
                            }
                            iTempTstrMsgCnt++;
                            // The single | evaluates both sides and gives the same result as ||
                            // here. A result still at TestNotExecuted when the loop ends is
                            // changed to incomplete.
                            if (iTempTstrMsgCnt == 5 | bIsAcceptFound)
                            {
                                if (testObj.TestResultObject.TestResult == TestResult.TestNotExecuted)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.TestIncomplete);
                                    testObj.TestResultObject.UpdateTestDesc("PR_Swap Sequence is incomplete", -1);
                                }
                                break;
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.TestFailed);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for PR_Swap", -1);
                            return seqMsg;
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.TestIncomplete);
                        // The description depends on whether a Wait had already been seen before
                        // no further PR_Swap was found.
                        if (iTempDUTMsgCnt != 0)
                            testObj.TestResultObject.UpdateTestDesc("Tester failed to re-initiate PR_Swap", -1);
                        else
                            testObj.TestResultObject.UpdateTestDesc("Tester failed to initiate PR_Swap", -1);
                        return seqMsg;
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine -> Validate_PR_Swap_PC_Region() " + e, DebLogIdentifier.NA);
            }
            msg = seqMsg;
            return msg;
        }
        /// <summary>
        /// Builds iBistPktCount messages into one group sent as multiple messages after a delay.
        /// Each message has TxTimer 5 and a seven-word payload whose first word is 0x80000000 plus
        /// its index, so packet 3 carries 0x80000003. Tester comm is turned off first; only when
        /// bInitiate is true is it turned back on, the group configured and the send triggered. The
        /// wait of the total TxRx time and then half of it again runs in either case.
        /// </summary>
        public List<FwMsgCfg> ConfigureBISTPackets_SW_Init(int iBistPktCount, SelvaDex.SOP_TYPE sopType, bool bInitiate = false)
        {
            objTester.IsTesterCommEn = false;
            List<FwMsgCfg> msgList = new List<FwMsgCfg>();
            FwMsgGrp cfgMsgGrp = new FwMsgGrp();
            cfgMsgGrp.cfgType = FwMsgCfgType.mutipleMessageAfterDelay;
            try
            {
                for (int i = 0; i < iBistPktCount; i++)
                {
                    FwMsgCfg msg = new FwMsgCfg(true, false,sopType);
                    msg.TxTimer = 5;
                    List<UInt32> lstData = new List<uint>() { (uint)(0x80000000 + i), 1, 2, 3, 4, 5, 6 };
                    msg.UpdateHeader((MsgType)LSADC_FPGA_QUATI_CURRENT,
                                     m_iSpecRev,
                                     lstData.Count);
                    msg.UpdatePayload(lstData);
                    cfgMsgGrp.msgList.Add(msg);
                }
                // Send to PC
                if (bInitiate)
                {
                    objTester.IsTesterCommEn = true;
                    objTester.ConfigGroupMsgs(cfgMsgGrp, FwMsgGroupCategory.System);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Send_GrpMsg);
                }
                objTstrComm.WaitFor(cfgMsgGrp.GetTotalTime_TxRx());
                objTstrComm.WaitFor(cfgMsgGrp.GetTotalTime_TxRx() / 2);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine -> ConfigureBISTPackets_Runtime() " + ex, DebLogIdentifier.NA);
            }

            return msgList;
        }
        /// <summary>
        /// Has the tester send iBistPktCount BIST packets on sopType through Send_BIST_TestData,
        /// then waits until the capture goes quiet or 360 polls pass. Callers receive null from
        /// every path.
        /// </summary>
        public List<FwMsgCfg> ConfigureBISTPackets_FW_Init(int iBistPktCount, SelvaDex.SOP_TYPE sopType, bool bInitiate = false)
        {
            objTester.IsTesterCommEn = true;
            try
            {
                objTstrComm.Send_BIST_TestData(RxTestEnum.BusIdleTest_NoNoise, iBistPktCount,sopType, true, true);
                // BIST test dvice + BIST duration (5 sec) + buffer (5 sec)
                Read_All_Packets_Dynamic_Delay(360);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine -> ConfigureBISTPackets() " + ex, DebLogIdentifier.NA);
            }
            return null;
        }
        /// <summary>
        /// Polls the BIST and GoodCRC counters every 500 ms and stops after four polls in which the
        /// BIST count did not rise. A rise does not reset the countdown, so three rising polls
        /// followed by flat readings take seven polls, about 3.5 s. The test passes only when both
        /// counters equal iCount exactly; any other reading leaves the result unchanged.
        /// </summary>
        public void Validate_BIST_Packets_FW(int iStartIndex, int iCount, PDTestResult testObj, SOP_TYPE sopType)
        {
            try
            {
                // Check multiple counts on peg
                int iItrCnt = 4;
                UInt32 iBistCnt = 0, iGoodCRCCnt = 0, iPrevBstCnt = 0;
                do
                {
                    objTester.ReadBistGoodCRCCount(out iBistCnt, out iGoodCRCCnt);
                    if (iBistCnt > iPrevBstCnt)
                        iPrevBstCnt = iBistCnt;
                    else
                        iItrCnt--;
                    objTstrComm.WaitFor(500);
                } while (iItrCnt > 0);
                if (iBistCnt == iCount && iGoodCRCCnt == iCount)
                    testObj.UpdateTestResult(TestResult.TestPassed);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Deterministic Test Engine-> Validate_BIST_Packets_FW()" + e, DebLogIdentifier.NA);
            }

        }
        /// <summary>
        /// Waits for the capture to go idle, meaning 30 quiet polls of 500 ms with at most
        /// iMaxTimeout_sec polls, then runs the list-based check from iStartIndex. The list size
        /// before and after and the elapsed time are logged under Stats even when validation
        /// throws.
        /// </summary>
        public void Validate_BIST_Packets_SW(int iStartIndex, int iCount, PDTestResult testObj, SOP_TYPE sopType, int iMaxTimeout_sec = 360)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Stats, "Start of progressive read of BIST packets. " +
                objTstrComm.m_StrmSrv.GetCCLineMsg.Count.ToString(), DebLogIdentifier.NA);
            DateTime start = DateTime.Now;
            try
            {
                Read_All_Packets_Dynamic_Delay(iMaxTimeout_sec, 30);
                Validate_BIST_Test_Data(iStartIndex, iCount, testObj, sopType);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Deterministic Test Engine-> Validate_BIST_Packets_SW()" + e, DebLogIdentifier.NA);
            }
            DateTime end = DateTime.Now;
            TimeSpan duration = end - start;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Stats, "Total time to read all bist packets " + duration.ToString(), DebLogIdentifier.NA);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Stats, "Stop of progressive read of BIST packets. " +
                objTstrComm.m_StrmSrv.GetCCLineMsg.Count.ToString(), DebLogIdentifier.NA);
        }
        /// <summary>
        /// Polls the captured list every 500 ms and resets an idle countdown of iItrCnt_500ms
        /// whenever the list has grown. It returns once that many polls in a row see no growth, or
        /// once the total poll count exceeds iMaxTimeout_sec. Both limits count 500 ms polls, so
        /// the default of 360 caps the wait at 361 polls, about 180 s, and 30 idle polls make 15 s.
        /// There is no try block, so exceptions reach the caller.
        /// </summary>
        public void Read_All_Packets_Dynamic_Delay(int iMaxTimeout_sec = 360,int iItrCnt_500ms = 30)
        {
            // Run loop with no new packet for 15 seconds. Max wait would be 
            // BIST test (5 sec) + buffer (5 sec)
            int iMaxItrCnt = iItrCnt_500ms;
            int iTemItrCnt = iMaxItrCnt;
            // The baseline is the list size at entry, so only messages that arrive after the call
            // count as activity.
            int iLastMsgCnt = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
            int iTotalWaitItr = 0;
            do
            {
                if (objTstrComm.m_StrmSrv.GetCCLineMsg.Count > iLastMsgCnt)
                {
                    iLastMsgCnt = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    iTemItrCnt = iMaxItrCnt;
                }
                else
                {
                    iTemItrCnt--;
                }
                objTstrComm.WaitFor(500);
                iTotalWaitItr++;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Stats,
                    String.Format("#Phy E7 debug - Time: {0}  , Packet count: {1}", DateTime.Now.ToString(), objTstrComm.m_StrmSrv.GetCCLineMsg.Count),
                     DebLogIdentifier.NA);

                if (iTotalWaitItr > iMaxTimeout_sec)
                    break;
            } while (iTemItrCnt > 0);
        }
        /// <summary>
        /// Enables tester comm for a single-packet BIST send on soptype and waits 200 ms.
        /// IsTesterCommEn is then set to isTesterCommEn rather than to its value before the call.
        /// </summary>
        public void Initiaite_BIST_Test_Phy_Test_Prerequisite(SOP_TYPE soptype,bool isTesterCommEn)
        {
            try
            {
                objTester.IsTesterCommEn = true;
                objTstrComm.Send_BIST_TestData(
                       RxTestEnum.BusIdleTest_NoNoise,
                       1, soptype, false, false);
                objTstrComm.WaitFor(200);
                objTester.IsTesterCommEn = isTesterCommEn;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Deterministic Test Engine-> Initiaite_BIST_Test_Phy_Test_Prerequisite()" + ex, DebLogIdentifier.NA);
            }
        }
        /// <summary>
        /// Collects the selected deterministic Type-C tests and, when there are any, turns on
        /// CC_On_Tx once. It then walks ModuleHelper.TestCaseList in its own order and runs each
        /// selected test whose enum is one of the five handled here, wrapped in DebugLogging start
        /// and end calls. Only the E1 and E2 tests are followed by Config_CableEmulation(false,
        /// false) before their end log.
        /// </summary>
        public bool ExecuteType_C()
        {
            bool bReturn = false;
            try
            {
                List<ConfigTestSelection> lstConfigTester = null;
                // The out list is created before that method's try block, so Count can be read
                // here even if the method logged an exception.
                Get_Deterministic_Type_C_TestCaseCount(out lstConfigTester);
                if (lstConfigTester.Count > 0)
                {
                    // Enable Tx Decode for BIST test                    
                    objTester.SetControllerConfiguration(ControllerConfigEnum.CC_On_Tx);
                    for(int iIndex=0;iIndex < ModuleHelper.TestCaseList.Count; iIndex++)
                    {
                        TestCaseDetails tstObj = ModuleHelper.TestCaseList[iIndex];
                        if (tstObj.IsSelected)
                        {
                            if (tstObj.TestCaseEnum == ComplianceTestEnum.Deterministic_DFP_Attach_Detach)
                            {
                                objTstrComm.DebugLogging(tstObj.DisplayName, true, DateTime.Now.ToLongTimeString(),tstObj);
                                TD_PD_C_E1_DFP_Attach_Detach_Detection(tstObj);
                                objTester.Config_CableEmulation(false, false);
                                objTstrComm.DebugLogging(tstObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tstObj);
                            }
                            if (tstObj.TestCaseEnum == ComplianceTestEnum.Deterministic_UFP_Rp)
                            {
                                objTstrComm.DebugLogging(tstObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tstObj);
                                TD_PD_C_E2_UFP_Rp(tstObj);
                                objTester.Config_CableEmulation(false, false);
                                objTstrComm.DebugLogging(tstObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tstObj);
                            }
                            if (tstObj.TestCaseEnum == ComplianceTestEnum.Deterministic_Cable_Ra)
                            {
                                objTstrComm.DebugLogging(tstObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tstObj);
                                TD_PD_C_E3_Cable_Ra(tstObj);
                                objTstrComm.DebugLogging(tstObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tstObj);
                            }
                            if (tstObj.TestCaseEnum == ComplianceTestEnum.Deterministic_Cable_Receiver_Impedance)
                            {
                                objTstrComm.DebugLogging(tstObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tstObj);
                                TD_PD_C_E4_Cable_Receiver_Impedance(tstObj);
                                objTstrComm.DebugLogging(tstObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tstObj);
                            }
                            if (tstObj.TestCaseEnum == ComplianceTestEnum.Deterministic_DRP)
                            {
                                objTstrComm.DebugLogging(tstObj.DisplayName, true, DateTime.Now.ToLongTimeString(), tstObj);
                                TD_PD_C_E5_DRP(tstObj);
                                objTstrComm.DebugLogging(tstObj.DisplayName, false, DateTime.Now.ToLongTimeString(), tstObj);
                            }
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                bReturn = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->ExecutePhysicallayer_tests() " + ex, DebLogIdentifier.NA);
            }
            return bReturn;
        }
        /// <summary>
        /// Adds ConfigTestSelection entries to bSlctlst while scanning the selected tests;
        /// ExecuteType_C only checks whether the list is empty. The list stays empty when no
        /// selected test carries one of the five Type-C enums, and it is created before the try, so
        /// callers never get null.
        /// </summary>
        public void Get_Deterministic_Type_C_TestCaseCount(out List<ConfigTestSelection> bSlctlst)
        {
            bSlctlst = new List<ConfigTestSelection>();
            try
            {
                List<TestCaseDetails> tstCaseList = ModuleHelper.TestCaseList;
                ConfigTestSelection slctTest = null;
                for (int i = 0; i < tstCaseList.Count; i++)
                {
                    if (tstCaseList[i].IsSelected == true)
                    {
                        if (tstCaseList[i].TestCaseEnum == ComplianceTestEnum.Deterministic_DFP_Attach_Detach) slctTest = new ConfigTestSelection(ComplianceTestEnum.Deterministic_DFP_Attach_Detach, true);
                        if (tstCaseList[i].TestCaseEnum == ComplianceTestEnum.Deterministic_UFP_Rp) slctTest = new ConfigTestSelection(ComplianceTestEnum.Deterministic_UFP_Rp, true);
                        if (tstCaseList[i].TestCaseEnum == ComplianceTestEnum.Deterministic_Cable_Ra) slctTest = new ConfigTestSelection(ComplianceTestEnum.Deterministic_Cable_Ra, true);
                        if (tstCaseList[i].TestCaseEnum == ComplianceTestEnum.Deterministic_Cable_Receiver_Impedance) slctTest = new ConfigTestSelection(ComplianceTestEnum.Deterministic_Cable_Receiver_Impedance, true);
                        if (tstCaseList[i].TestCaseEnum == ComplianceTestEnum.Deterministic_DRP) slctTest = new ConfigTestSelection(ComplianceTestEnum.Deterministic_DRP, true);

                        if (slctTest != null) bSlctlst.Add(slctTest);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> Get_Deterministic_PHYTestcasesCount()" + ex, DebLogIdentifier.NA);
            }

        }

    }
}
