/*
 * Helpers that read a captured, time-ordered List<PDMessage> and record a verdict (PASS, FAIL,
 * ERROR or INFO) plus a description in the PDTestResult they are given. Covered checks are the
 * delay between two VDM packets, whether VBUS collapsed after a request, the last DUT message ID
 * before a Soft_Reset, an initiator/GoodCRC/reply sequence, whether GoodCRC followed a plain or
 * VDM message, the newest DUT Source_Capabilities PDO list, the message that follows an index, and
 * the reply to a tester DR_Swap. The scanning methods walk the list by index and treat an entry
 * followed by another copy of the same message as a retry, keeping the later copy.
 * ValidatePDmsg_VDMmsgSeq calls VerifyMsgIdafterPRSwap and writes indexes back into the
 * ValidateMsgSeq objects it receives. Every method catches exceptions, logs them to the debug
 * logger and returns its current result variable.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class Rev3Helper
    {
        /// <summary>
        /// This function is used to validate the response time between request and response packets.
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="msglst"></param>
        /// <param name="stmsgIndex"></param>
        /// <param name="spmsgIndex"></param>
        /// <param name="maxTime_ms"></param>
        /// <param name="minTime_ms"></param>
        /// <returns></returns>
        public bool ValidateResponseTime_VDMmsg(PDTestResult testObj, List<PDMessage> msglst, ValidateMsgSeq stmsgIndex, ValidateMsgSeq spmsgIndex, double maxTime_ms, double minTime_ms)
        {
            // Stays false unless both packets are found and the measured gap lies inside the
            // limits.
            bool bIsPass = false;
            try
            {
                PDMessage stmsglst = null;
                PDMessage spmsglst = null;
                int j = 0;
                int i = 0;
                bool IsFound_InitMsg = false;
                int occurence_Count = 0;
                int vdmOccurence = 0;
                i = 0;
                // Start search: the entry must carry stmsgIndex.VdmInt as its VDM command, have
                // either the expected command type or CMD_INIT, and come from the side named by
                // stmsgIndex.IstesterMsg.
                while (i < msglst.Count)
                {
                    if ((stmsgIndex.VdmInt == msglst[i].vdmCmd) &&
                  ((stmsgIndex.VdmResp == msglst[i].vdmCmdType) || (msglst[i].vdmCmdType == VDM_CMD_Type.CMD_INIT)) && (msglst[i].IsTesterMsg == stmsgIndex.IstesterMsg))
                    {
                        // When the next entry has stmsgIndex.MsgTyp, the current match is taken as
                        // a retry and skipped, so the timing is measured from the later copy.
                        if ((i + 1 < msglst.Count) && (msglst[i + 1].msgType == stmsgIndex.MsgTyp))
                        {
                            i += 1;
                            continue;
                        }
                        // The first iOccurnInd qualifying matches are passed over; with iOccurnInd
                        // = 1 the first match is skipped and the second is taken as the start
                        // packet.
                        if (occurence_Count < stmsgIndex.iOccurnInd)
                        {
                            occurence_Count += 1;
                        }
                        else
                        {
                            stmsglst = msglst[i];
                            IsFound_InitMsg = true;
                            j = i;
                            break;
                        }
                    }
                    i += 1;
                }

                // When no start packet was found, i already equals msglst.Count, so the stop
                // search below does not run. Otherwise it begins at the start packet's own index.
                j = i;

                while (j < msglst.Count)
                {
                    // Stop packet: same VDM command as spmsgIndex.VdmInt, command type equal to
                    // spmsgIndex.VdmResp or CMD_RESP_ACK, and sent by the side named in
                    // spmsgIndex. The same retry skip as the start search is applied.
                    if (IsFound_InitMsg && (spmsgIndex.VdmInt == msglst[j].vdmCmd) &&
                              ((spmsgIndex.VdmResp == msglst[j].vdmCmdType) || (msglst[j].vdmCmdType == VDM_CMD_Type.CMD_RESP_ACK)) && (msglst[j].IsTesterMsg == spmsgIndex.IstesterMsg))
                    {
                        if ((j + 1 < msglst.Count) && (msglst[j + 1].msgType == spmsgIndex.MsgTyp))
                        {
                            j += 1;
                            continue;
                        }
                        else
                        {
                            spmsglst = msglst[j];
                            break;
                        }
                    }

                    j += 1;
                }

                if (stmsglst != null && spmsglst != null)
                {

                    double time_diff_ms = 0;
                    // On FPGA hardware the gap is computed from sample positions. For example, a
                    // request stop index of 1000, a response start index of 1450 and a sample
                    // interval of 1e-6 give (1450 - 1000) * 1e-6 = 0.00045, which is 0.45 ms.
                    if (PD_Controller.HWVer == HardwareSelect.FPGA)
                    {
                        double d_stopInd = stmsglst.dStopIndex;
                        double d_startInd = spmsglst.dStartIndex;
                        double d_frac = spmsglst.dSampleInt;
                        time_diff_ms = (d_startInd - d_stopInd) * d_frac;
                    }
                    else
                        time_diff_ms = (spmsglst.dStartTime - stmsglst.dStopTime);





                    // time_diff_ms is compared against the limits divided by 1000, so it is
                    // handled as seconds. With maxTime_ms = 30 and minTime_ms = 15, a gap of
                    // 0.0245 passes, while 0.031 or 0.012 fails. Both bounds are inclusive.
                    if (time_diff_ms > (maxTime_ms / 1000) || (time_diff_ms < (minTime_ms / 1000)))
                    {
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("FAIL: Dut response (Time:" + ModuleHelper.FormatTime(time_diff_ms, Units.time_ms) + ") Spec Limit Time interval is:(Min-Max) (" + ModuleHelper.FormatTime((minTime_ms / 1000f), Units.time_ms) + "-" + ModuleHelper.FormatTime((maxTime_ms / 1000), Units.time_ms) + ")");
                    }
                    else
                    {
                        bIsPass = true;
                        testObj.UpdateTestResult(TestResult.PASS);
                    }
                }
                else
                {
                    // A missing start or stop packet is reported as a capture problem (ERROR)
                    // rather than as a DUT failure.
                    testObj.UpdateTestResult(TestResult.ERROR);
                    testObj.UpdateTestDesc("Could not able to capture signal, please re-run again");

                }
            }
            catch (Exception ex)
            {
                bIsPass = false;
                // The exception is only logged and bIsPass stays false. No test result is written
                // on this path.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "Rev3Helper -> ValidateResponseTime() " + ex);

            }
            return bIsPass;
        }

        public bool ValidateReqMsgVolt(double dstarttime, double dstoptime, PDTestResult testobj)
        {
            // Nothing in this method sets this to true. The caller learns the outcome only through
            // testobj, which receives FAIL when a drop is seen and is left unchanged otherwise.
            bool bIsSuccess = false;
            try
            {
                // Both averages are read from the VBUS channel starting at dstarttime. The first
                // uses a span of 1 and the second uses the full dstarttime-to-dstoptime span.
                double dPre_VbusVtg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, dstarttime, 1, true);
                double dPost_VbusVtg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, dstarttime, dstoptime - dstarttime, true);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "start time " + dstarttime.ToString() + " stop time " + dstoptime.ToString());
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "Previous request votage" + (dPre_VbusVtg * 0.50).ToString() + " next request voltage " + dPost_VbusVtg.ToString());
                // The check fails when the later average is below 20% of the earlier one. For
                // example, an earlier value of 20 gives a threshold of 4, so a later average of
                // 3.5 fails and 4.5 does not.
                if (dPost_VbusVtg < (dPre_VbusVtg * 0.20))
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("DUT dropped VBUS voltage. Verify capture and confirm failure.");
                }
            }
            catch (Exception ex)
            {
                bIsSuccess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "Rev3Helper -> ValidateReqMsgVolt() " + ex);
            }
            return bIsSuccess;
        }
        /// <summary>
        /// This function is used to find the last message id received from DUT before a soft reset message.
        /// </summary>
        /// <param name="msgList"></param>
        /// <param name="msg"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public int VerifyMsgIdafterPRSwap(List<PDMessage> msgList, MsgType msg, int index)
        {
            // Returns 0 when msg is not Soft_Reset, when no DUT SOP0 message exists at or before
            // index, or when an exception is caught.
            int iMsgid = 0;
            try
            {
                // Only a Soft_Reset triggers the backward search. Any other message type,
                // including Hard_Reset, gives 0.
                if (msg == MsgType.Soft_Reset)
                {
                    //Find the last received msgId from DUT
                    for (int i = index; i >= 0; i--)
                    {
                        // The search walks backwards from index inclusive, so the first DUT SOP0
                        // entry it meets is the most recent one. If index is not below
                        // msgList.Count, the indexer throws and the exception is logged.
                        if (!msgList[i].IsTesterMsg && msgList[i].sopType == SOP_TYPE.SOP0)
                        {
                            // For example, with index = 12 and the newest DUT SOP0 entry at
                            // position 10 carrying msgID 5, the method returns 5.
                            iMsgid = msgList[i].msgID;
                            break;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "ComplianceTest : VerifyMsgIdafterPRSwap() -> ", ex);
            }
            return iMsgid;



        }
        /// <summary>
        /// Function to Validate PD-VDMversus Response
        /// </summary>
        /// <param name="msglst"></param>
        /// <returns></returns>
        public bool ValidatePDmsg_VDMmsgSeq(PDTestResult testObj, List<PDMessage> msglst, ValidateMsgSeq initMsg, ValidateMsgSeq respMsg, bool IsVDMmsg = true, bool IsNoResponsePASS = false, bool IsNack_NotsuppAccept = false, bool IsNAK_NA = false)
        {
            // Set true only when the expected reply follows the initiator's GoodCRC. Other
            // outcomes, including PASS recorded for a NACK, return false.
            bool bIsPass = false;
            try
            {
                bool IsFound_InitMsg = false;
                bool IsFound_VDMResponsePkt = false;
                // Marks that a GoodCRC-based outcome was recorded. Together with IsError it stops
                // the no-response fallback after the loop from adding a second verdict.
                bool bInit_IsGoodCRC = false;
                bool IsError = false;
                bool IsWaitMsg = false;
                int occurence_Count = 0;
                bool isNack = false;
                int nackcnt = 0;
                // The scan starts at initMsg.iPktIndex, so a caller can resume after an earlier
                // match. This method updates that field when the initiator is found.
                int j = initMsg.iPktIndex;
                while (j < msglst.Count)
                {
                    // An entry matches the initiator only if initMsg.IsVDMmsg_Validating agrees
                    // with IsVDMmsg and the message type, sender side and SOP all match. If the
                    // two flags disagree nothing matches, and the method ends with the "Could not
                    // find" ERROR.
                    if (((initMsg.IsVDMmsg_Validating == IsVDMmsg) && (msglst[j].msgType == initMsg.MsgTyp) && (msglst[j].IsTesterMsg == initMsg.IstesterMsg) && (msglst[j].sopType == initMsg.soptype)))
                    {
                        // In VDM mode the entry must also carry the expected VDM command and
                        // command type. Otherwise it is skipped.
                        if (IsVDMmsg && (msglst[j].vdmCmdType != initMsg.VdmResp || msglst[j].vdmCmd != initMsg.VdmInt))
                        {
                            j += 1;
                            continue;
                        }
                        // The first iOccurnInd matches are skipped, so iOccurnInd = 2 selects the
                        // third match. Once the count is reached, every later match goes straight
                        // to the found branch.
                        if (nackcnt < initMsg.iOccurnInd)
                        {
                            nackcnt += 1;

                        }
                        else
                        {
                            IsFound_InitMsg = true;
                            // The found packet and its index are stored in the caller's initMsg
                            // object, so they remain visible after the call returns.
                            initMsg.ExpMsg = msglst[j];
                            initMsg.ExpMsg.MsgInd = j;
                            initMsg.iPktIndex = j;
                            int i = j + 1;
                            testObj.MapPacketDetails(msglst[j], testObj);
                            if (i < msglst.Count)
                            {
                                // A following entry with the same VDM command or the same message
                                // type marks the current match as a retry. The scan moves on, and
                                // the next copy overwrites ExpMsg and iPktIndex.
                                if ((initMsg.IsVDMmsg_Validating == IsVDMmsg) && (msglst[i].vdmCmd == initMsg.VdmInt || msglst[i].msgType == initMsg.MsgTyp) && (msglst[j].IsTesterMsg == initMsg.IstesterMsg))
                                {
                                    j += 1;
                                    continue;
                                }
                                else if (msglst[i].msgType == MsgType.GoodCRC)
                                {
                                    i += 1;

                                    if (i < msglst.Count)
                                    {
                                        // A Wait reply does not decide the result. Moving j to the
                                        // Wait index makes the scan continue after it, so a
                                        // retried initiator can be evaluated later.
                                        if (msglst[i].msgType == MsgType.Wait)
                                        {
                                            IsWaitMsg = true;
                                            j = i;
                                        }
                                        else if ((msglst[i].msgType == MsgType.Soft_Reset || msglst[i].msgType == MsgType.Hard_Reset) || msglst[i].msgType == MsgType.Get_Status)
                                        {
                                            testObj.MapPacketDetails(msglst[i], testObj);
                                            IsError = true;
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                            // When the tester sent the message, the description
                                            // also carries the last DUT message ID before it.
                                            // VerifyMsgIdafterPRSwap finds that ID for Soft_Reset
                                            // and gives 0 for the other two types.
                                            if (msglst[i].IsTesterMsg)
                                            {
                                                int MsgID = VerifyMsgIdafterPRSwap(msglst, msglst[i].msgType, i);
                                                testObj.UpdateTestDesc("Tester sent " + string.Format("{0} message. MsgID Exp:0 Obt: {1} ", initMsg.Get_MsgName(msglst[i].msgType.DeclaredName()), MsgID));
                                            }
                                            else
                                            {
                                                testObj.UpdateTestDesc("DUT sent unexpected message(" + initMsg.Get_MsgName(msglst[i].msgType.DeclaredName()) + " ). Please verify the protocol capture and confirm failure");
                                            }
                                            return false;
                                        }
                                        else
                                        {
                                            // In plain-message mode, a reply is accepted when its
                                            // type, sender side and SOP match respMsg.
                                            if (!IsVDMmsg)
                                            {
                                                if ((msglst[i].msgType == respMsg.MsgTyp && msglst[i].IsTesterMsg == respMsg.IstesterMsg) && (msglst[i].sopType == respMsg.soptype))
                                                {
                                                    testObj.MapPacketDetails(msglst[i], testObj);
                                                    bInit_IsGoodCRC = true;
                                                    testObj.UpdateTestResult(TestResult.PASS);
                                                    bIsPass = true;
                                                    break;
                                                }
                                                else if (msglst[i].IsTesterMsg == respMsg.IstesterMsg)
                                                {
                                                    bInit_IsGoodCRC = true;
                                                    if (IsNack_NotsuppAccept == true)
                                                    {
                                                        testObj.UpdateTestResult(TestResult.PASS);
                                                    }
                                                    else if (msglst[i].msgType == MsgType.NACK)
                                                        testObj.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        testObj.UpdateTestResult(TestResult.FAIL);

                                                    testObj.UpdateTestDesc("DUT responded with " + initMsg.Get_MsgName(msglst[i].msgType.DeclaredName()) + " message");
                                                    bIsPass = false;
                                                    break;
                                                }
                                            }
                                            else
                                            {

                                                // In VDM mode the reply must repeat the initiator's
                                                // VDM command, carry respMsg.VdmResp as its command
                                                // type, and match respMsg's side and SOP. Its index
                                                // is written to respMsg.iPktIndex for the caller.
                                                if (((msglst[i].vdmCmd == initMsg.VdmInt) && (msglst[i].vdmCmdType == respMsg.VdmResp) && (msglst[i].IsTesterMsg == respMsg.IstesterMsg) && (msglst[i].sopType == respMsg.soptype)))
                                                {
                                                    bInit_IsGoodCRC = true;
                                                    respMsg.iPktIndex = i;
                                                    testObj.UpdateTestResult(TestResult.PASS);
                                                    bIsPass = true;
                                                    break;
                                                }
                                                else if (msglst[i].IsTesterMsg == respMsg.IstesterMsg)
                                                {
                                                    bInit_IsGoodCRC = true;

                                                    // With IsNack_NotsuppAccept set, a non-matching
                                                    // reply is INFO when IsNAK_NA is also set and PASS
                                                    // otherwise. The description names the NACK message
                                                    // type or the VDM command type that was received.
                                                    if (IsNack_NotsuppAccept == true)
                                                    {

                                                        if (IsNAK_NA)
                                                        {
                                                            testObj.UpdateTestResult(TestResult.INFO);
                                                            if (msglst[i].msgType == MsgType.NACK)
                                                                testObj.UpdateTestDesc("UUT sent " + initMsg.Get_MsgName(msglst[i].msgType.DeclaredName()) + " message in Response to VDM: " + initMsg.Get_MsgName(msglst[i].vdmCmd.DeclaredName()));
                                                            else
                                                                testObj.UpdateTestDesc("UUT sent " + initMsg.Get_MsgName(msglst[i].vdmCmdType.DeclaredName()) + " message in Response to VDM: " + initMsg.Get_MsgName(msglst[i].vdmCmd.DeclaredName()));
                                                        }
                                                        else
                                                        {
                                                            testObj.UpdateTestResult(TestResult.PASS);
                                                            if (msglst[i].msgType == MsgType.NACK)
                                                                testObj.UpdateTestDesc("UUT sent " + initMsg.Get_MsgName(msglst[i].msgType.DeclaredName()) + " message in Response to VDM: " + initMsg.Get_MsgName(msglst[i].vdmCmd.DeclaredName()));
                                                            else
                                                            {
                                                                testObj.UpdateTestDesc("UUT sent " + initMsg.Get_MsgName(msglst[i].vdmCmdType.DeclaredName()) + " message in Response to VDM: " + initMsg.Get_MsgName(msglst[i].vdmCmd.DeclaredName()));
                                                            }
                                                        }
                                                    }
                                                    else if (msglst[i].msgType == MsgType.NACK)
                                                    {
                                                        testObj.UpdateTestResult(TestResult.PASS);
                                                        testObj.UpdateTestDesc("DUT sent " + initMsg.Get_MsgName(msglst[i].msgType.DeclaredName()) + " message.");
                                                    }

                                                    else
                                                    {

                                                        testObj.UpdateTestResult(TestResult.FAIL);
                                                        testObj.UpdateTestDesc("DUT sent " + initMsg.Get_MsgName(msglst[i].vdmCmdType.DeclaredName()) + " message in Response to VDM: " + initMsg.Get_MsgName(msglst[i].vdmCmd.DeclaredName()));
                                                    }
                                                    break;
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // GoodCRC is the last captured entry, so no reply exists.
                                        // This is FAIL unless IsNoResponsePASS is set.
                                        bInit_IsGoodCRC = true;
                                        if (IsNoResponsePASS == false)
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                        else
                                            testObj.UpdateTestResult(TestResult.PASS);

                                        string desc = "DUT";
                                        // When the DUT sent the initiator, the missing reply
                                        // belongs to the tester. Unless no-response is allowed,
                                        // earlier results are cleared and replaced with ERROR
                                        // blaming the tester.
                                        if (initMsg.IstesterMsg == false)
                                        {
                                            if (IsNoResponsePASS == false)
                                            {
                                                desc = "Tester";
                                                testObj.ResetTestResults();
                                                testObj.UpdateTestResult(TestResult.ERROR);
                                            }
                                        }
                                        // The missing message is named from respMsg.VdmInt in VDM
                                        // validation and from respMsg.MsgTyp otherwise.
                                        if (initMsg.IsVDMmsg_Validating)
                                        {
                                            testObj.UpdateTestDesc(desc + " does not responded with " + initMsg.Get_MsgName(respMsg.VdmInt.DeclaredName()) + " message");
                                        }
                                        else
                                        {
                                            testObj.UpdateTestDesc(desc + " does not responded with " + initMsg.Get_MsgName(respMsg.MsgTyp.DeclaredName()) + " message");
                                        }
                                    }
                                }
                                else
                                {
                                    // Neither a retry nor GoodCRC followed the initiator. A reset
                                    // records FAIL and sets IsError. Any other message records
                                    // FAIL but leaves both flags clear, so the fallback after the
                                    // loop also adds its no-response verdict. The scan does not
                                    // stop in either case.
                                    if (msglst[i].msgType == MsgType.Soft_Reset
                                        || msglst[i].msgType == MsgType.Hard_Reset)
                                    {
                                        IsError = true;
                                        string sdes = string.Empty;
                                        if (msglst[i].IsTesterMsg)
                                            sdes = "Tester";
                                        else
                                            sdes = "DUT";
                                        testObj.UpdateTestResult(TestResult.FAIL);
                                        testObj.UpdateTestDesc(initMsg.Get_MsgName(msglst[i].msgType.DeclaredName()) + " message sent by " + sdes + ". Verify the capture and confirm the failure. Re-run the test if required");
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(TestResult.FAIL);
                                        testObj.UpdateTestDesc("DUT sent unexpected message: " + initMsg.Get_MsgName(msglst[i].msgType.DeclaredName()));
                                    }
                                }
                            }
                            else
                            {
                                // The initiator is the last captured entry, so no GoodCRC can
                                // follow it.
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("No GoodCRC message received from DUT");
                            }
                        }

                    }
                    j += 1;
                }

                // Fallback: the initiator was found but no branch recorded a GoodCRC-based outcome
                // or a reset. It applies the same FAIL/PASS/ERROR rules as the end-of-capture case
                // inside the loop.
                if (IsFound_InitMsg && bInit_IsGoodCRC == false && IsFound_VDMResponsePkt == false && IsError == false)
                {
                    if (IsNoResponsePASS == false)
                        testObj.UpdateTestResult(TestResult.FAIL);
                    else
                        testObj.UpdateTestResult(TestResult.PASS);

                    string desc = "DUT";
                    if (!initMsg.IstesterMsg)
                    {
                        if (IsNoResponsePASS == false)
                        {
                            desc = "Tester";
                            testObj.ResetTestResults();
                            testObj.UpdateTestResult(TestResult.ERROR);
                        }
                    }
                    if (initMsg.IsVDMmsg_Validating)
                    {
                        testObj.UpdateTestDesc(desc + " does not responded with " + initMsg.Get_MsgName(respMsg.VdmInt.DeclaredName()) + " message");
                    }
                    else
                    {
                        testObj.UpdateTestDesc(desc + " does not responded with " + initMsg.Get_MsgName(respMsg.MsgTyp.DeclaredName()) + " message");
                    }
                }
                else if (!IsFound_InitMsg)
                {
                    testObj.UpdateTestResult(TestResult.ERROR);
                    testObj.UpdateTestDesc("Could not find the expected message, please verify test setup and Re-run the test if required.");

                }







            }
            catch (Exception ex)
            {
                bIsPass = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "Rev3Helper -> ValidateVDMmsgSeq() " + ex);

            }
            return bIsPass;
        }
        /// <summary>
        /// This function is used to validate goodCRC response.
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="msglst"></param>
        /// <param name="msgtype"></param>
        /// <param name="soptype"></param>
        /// <param name="iOccurance"></param>
        /// <param name="IsTestermsg"></param>
        /// <param name="IsRespexpected"></param>
        /// <returns></returns>
        public PDMessage VerifyGoodCRCresponse(PDTestResult testObj, List<PDMessage> msglst, MsgType msgtype, SOP_TYPE soptype, int iOccurance = 0, bool IsTestermsg = false, bool IsRespexpected = true, int iStartInd = 0)
        {
            // Returns the GoodCRC entry that followed the selected message, or null if none was
            // found, a reset or Get_Status intervened, or an exception was caught.
            PDMessage respmsg = null;

            try
            {
                bool bIsGoodCRC = false;
                int currcnt = 0;
                // The scan starts at iStartInd, so the caller can limit the search to entries at
                // or after that index.
                int i = iStartInd;
                while (i < msglst.Count)
                {
                    if (msglst[i].msgType == msgtype && msglst[i].IsTesterMsg == IsTestermsg && msglst[i].sopType == soptype)
                    {
                        if (i + 1 < msglst.Count)
                        {
                            // A following copy of the same message type marks a retry. The next
                            // copy is examined instead.
                            if (msglst[i + 1].msgType == msgtype)
                            {
                                i += 1;
                                continue;
                            }
                            else if ((msglst[i + 1].msgType == MsgType.Soft_Reset
                                  || msglst[i + 1].msgType == MsgType.Hard_Reset)
                                  || msglst[i + 1].msgType == MsgType.Get_Status)
                            {
                                string s = "DUT";
                                if (msglst[i + 1].IsTesterMsg)
                                    s = "Tester";
                                testObj.MapPacketDetails(msglst[i + 1], testObj);
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("GoodCRC Response missing.");
                                testObj.UpdateTestDesc(s + " sent (" + msglst[i + 1].msgType.DeclaredName() + " ). Please verify the protocol capture and confirm failure");
                                return respmsg;
                            }
                            else if (currcnt < iOccurance)
                            {
                                currcnt++;
                            }
                            else if (msglst[i + 1].msgType == MsgType.GoodCRC)
                            {
                                bIsGoodCRC = true;
                                respmsg = msglst[i + 1];
                                // MsgInd is set to the GoodCRC's list index so the caller can
                                // continue from that point.
                                respmsg.MsgInd = i + 1;
                                break;
                            }
                        }

                    }

                    i += 1;
                }
                testObj.MapPacketDetails(respmsg, testObj);
                // When GoodCRC is expected, its absence is FAIL. The description blames the
                // receiving side: "Tester" when the DUT sent the message, "DUT" when the tester
                // did.
                if (IsRespexpected)
                {
                    if (bIsGoodCRC)
                        testObj.UpdateTestResult(TestResult.PASS);
                    else
                    {
                        string desc = "DUT";
                        if (!IsTestermsg)
                            desc = "Tester";
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc(desc + " failed to respond GoodCRC for " + msgtype.DeclaredName() + " message");
                    }
                }
                else
                {
                    // When GoodCRC must not appear, finding none is PASS and the method returns
                    // null. Finding one is FAIL.
                    if (!bIsGoodCRC)
                        testObj.UpdateTestResult(TestResult.PASS);
                    else
                    {
                        string desc = "DUT";
                        if (!IsTestermsg)
                            desc = "Tester";
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc(desc + " responded GoodCRC for " + msgtype.DeclaredName() + " message");
                    }
                }

            }
            catch (Exception ex)
            {
                respmsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "Rev3Helper -> VerifyGoodCRCResponse() " + ex);

            }
            return respmsg;
        }

        /// <summary>
        /// This function is used to validate goodCRC response.
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="msglst"></param>
        /// <param name="vdmCmd"></param>
        /// <param name="vdm_cmdtype"></param>
        /// <param name="soptype"></param>
        /// <param name="iOccurance"></param>
        /// <param name="IsTestermsg"></param>
        /// <param name="IsRespexpected"></param>
        /// <returns></returns>
        public PDMessage VerifyVDMGoodCRCresponse(PDTestResult testObj, List<PDMessage> msglst, VDM_CMD vdmCmd, VDM_CMD_Type vdm_cmdtype, SOP_TYPE soptype, int iOccurance, bool IsTestermsg = true, bool IsRespexpected = true)
        {
            // Returns the GoodCRC that followed the selected VDM packet, or null in every other
            // case.
            PDMessage respmsg = null;

            try
            {
                bool bIsGoodCRC = false;
                bool bIsPacketpresnt = false;
                int currcnt = 0;
                // The scan always starts at the beginning of the list. Matching uses VDM command,
                // VDM command type, sender side and SOP, and ignores msgType.
                int i = 0;
                while (i < msglst.Count)
                {
                    if (msglst[i].vdmCmd == vdmCmd
                        && msglst[i].vdmCmdType == vdm_cmdtype
                        && msglst[i].IsTesterMsg == IsTestermsg
                        && msglst[i].sopType == soptype)
                    {
                        // Records that at least one matching packet exists, so a missing packet
                        // can be told apart from a missing GoodCRC.
                        bIsPacketpresnt = true;
                        if (i + 1 < msglst.Count)
                        {
                            // A following entry with the same VDM command and command type marks a
                            // retry. The later copy is examined instead.
                            if (msglst[i + 1].vdmCmd == vdmCmd
                                && msglst[i + 1].vdmCmdType == vdm_cmdtype)
                            {
                                i += 1;
                                continue;
                            }
                            else if ((msglst[i + 1].msgType == MsgType.Soft_Reset
                                || msglst[i + 1].msgType == MsgType.Hard_Reset)
                                || msglst[i + 1].msgType == MsgType.Get_Status)
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("DUT sent  unexpected message(" + msglst[i + 1].msgType.DeclaredName() + " ). Please verify the protocol capture and confirm failure");
                                return respmsg;
                            }
                            else if (currcnt < iOccurance)
                            {
                                currcnt++;
                            }
                            else if (msglst[i + 1].msgType == MsgType.GoodCRC)
                            {
                                bIsGoodCRC = true;
                                respmsg = msglst[i + 1];
                                break;
                            }
                        }

                    }

                    i += 1;
                }
                // A matching packet never appeared at all. This is reported as ERROR rather than
                // as a GoodCRC verdict.
                if (!bIsPacketpresnt)
                {
                    testObj.UpdateTestResult(TestResult.ERROR);
                    testObj.UpdateTestDesc(string.Format("Tester packet {0}->{1} with {2} is not initiated", vdmCmd.DeclaredName(), vdm_cmdtype.DeclaredName(), soptype.DeclaredName()));

                }
                else if (IsRespexpected)
                {
                    if (bIsGoodCRC)
                        testObj.UpdateTestResult(TestResult.PASS);
                    else
                    {
                        string desc = "DUT";
                        // When the DUT sent the packet, the GoodCRC was the tester's
                        // responsibility, so the problem is ERROR rather than FAIL. The same split
                        // is applied in the not-expected branch below.
                        if (!IsTestermsg)
                        {
                            desc = "Tester";
                            testObj.UpdateTestResult(TestResult.ERROR);
                        }
                        else
                            testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc(desc + " failed to respond GoodCRC for " + vdmCmd.DeclaredName() + "-" + vdm_cmdtype.DeclaredName() + " message");
                    }
                }
                else
                {
                    if (!bIsGoodCRC)
                        testObj.UpdateTestResult(TestResult.PASS);
                    else
                    {
                        string desc = "DUT";
                        if (!IsTestermsg)
                        {
                            desc = "Tester";
                            testObj.UpdateTestResult(TestResult.ERROR);
                        }
                        else
                            testObj.UpdateTestResult(TestResult.FAIL);

                        testObj.UpdateTestDesc(desc + " responded GoodCRC for " + vdmCmd.DeclaredName() + "-" + vdm_cmdtype.DeclaredName() + " message");
                    }
                }

            }
            catch (Exception ex)
            {
                respmsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "Rev3Helper -> VerifyGoodCRCResponse() " + ex);

            }
            return respmsg;
        }



        /// <summary>
        /// This function is used to get the list of PDOs from the received last source packet.
        /// </summary>
        /// <param name="pdMsgCollec"></param>
        /// <returns></returns>
        public List<PsTestSelection> GetPDOListFromLastSrcPkt(List<PDMessage> pdMsgCollec,bool bfrcurreMsg=false,int currMsgInd=0)
        {
            // Stays empty when no DUT Source_Capabilities message is found or an exception is
            // caught.
            List<PsTestSelection> lstPsTestSel = new List<PsTestSelection>();
            try
            {
                // The search is restricted only when bfrcurreMsg is set and currMsgInd is
                // positive. It then keeps messages whose ActualGlobalIndex is below currMsgInd, so
                // currMsgInd = 0 falls back to searching the whole list.
                if(bfrcurreMsg&&currMsgInd>0)
                {
                    //Find the last source capabilities received from DUT before the current message
                    PDMessage foundMsg = pdMsgCollec.FindLast(msg => ((!msg.IsTesterMsg && msg.msgType == MsgType.Source_Capabilities)&& msg.ActualGlobalIndex <currMsgInd));
                    if (foundMsg != null)
                    {
                        // List<T>.FindLast returns the newest matching message or null. Turning
                        // that message into PDO entries is left to ModuleHelper.GetPDO_SrcList.
                        lstPsTestSel = ModuleHelper.GetPDO_SrcList(foundMsg);
                    }
                }
                else
                {
                    //Find the last source capabilities received from DUT
                    PDMessage foundMsg = pdMsgCollec.FindLast(msg => (!msg.IsTesterMsg && msg.msgType == MsgType.Source_Capabilities));
                    if (foundMsg != null)
                    {
                        lstPsTestSel = ModuleHelper.GetPDO_SrcList(foundMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, ex.StackTrace);
            }
            return lstPsTestSel;
        }

      
        /// <summary>
        /// This function is used to validate next packet.
        /// </summary>
        /// <param name="msgList"></param>
        /// <param name="nextMsg"></param>
        /// <param name="IsTesterMsg"></param>
        /// <param name="currMsgInd"></param>
        /// <param name="ind"></param>
        /// <returns></returns>
        public bool ValidateNextMessage(List<PDMessage> msgList, MsgType nextMsg, bool IsTesterMsg, int currMsgInd, out int ind)
        {
            // True only when the first meaningful entry after currMsgInd has type nextMsg and
            // comes from the side given by IsTesterMsg.
            bool bIsfound = false;
            bool bLoopexit = false;
            // ind is assigned before the try block so the out parameter always has a value, even
            // if an exception is logged.
            ind = 0;
            try
            {
                while (bLoopexit == false)
                {
                    if (msgList.Count > currMsgInd + 1)
                    {
                        // Unknown and Internal_HardReset entries are stepped over. For example,
                        // with currMsgInd = 4, entry 5 Unknown and entry 6 a DUT Accept, asking
                        // for Accept from the DUT gives ind = 6 and true.
                        if (msgList[currMsgInd + 1].msgType == nextMsg
                            && msgList[currMsgInd + 1].IsTesterMsg == IsTesterMsg)
                        {
                            bIsfound = true;
                            ind = currMsgInd + 1;
                            bLoopexit = true;
                        }
                        else if (msgList[currMsgInd + 1].msgType == MsgType.Unknown || msgList[currMsgInd + 1].msgType == MsgType.Internal_HardReset)
                        {
                            //Update the current index since it received the other packets.
                            currMsgInd += 1;
                        }
                        else
                        {
                            // The first other entry stops the search with false. ind is the last
                            // index passed over: in the example above, a Reject at entry 6 would
                            // give ind = 5.
                            ind = currMsgInd;
                            break;
                        }
                    }
                    else
                    {
                        // At the end of the list, ind is the last index reached and the result is
                        // false.
                        ind = currMsgInd;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "Rev3Helper-> ValidateNextMessage()" + ex);
            }
            return bIsfound;
        }
        /// <summary>
        /// This function is for validating DRS Validation.
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="msglist"></param>
        /// <param name="bDrsSupport"></param>
        /// <returns></returns>
        public bool CheckDRS(PDTestResult testObj, List<PDMessage> msglist, bool bDrsSupport = true)
        {
            // Reflects the verdict for the last DR_Swap the loop evaluates, because the scan
            // continues after each decision.
            bool bIsSuccess = false;
            try
            {
                bool bIsDrsInitpkt = false;
                bool bIsFound = false;
                int j = 0;
                while (j < msglist.Count)
                {
                    // Only DR_Swap messages sent by the tester start an evaluation. DR_Swap from
                    // the DUT is ignored.
                    if (msglist[j].msgType == MsgType.DR_Swap && msglist[j].IsTesterMsg)
                    {
                        bIsDrsInitpkt = true;
                        int currentMsgInd = j + 1;
                        if (currentMsgInd < msglist.Count)
                        {
                            // The entry that follows each tester DR_Swap is passed to
                            // MapPacketDetails, including entries that turn out to be retries.
                            testObj.MapPacketDetails(msglist[currentMsgInd], testObj);
                            if (msglist[currentMsgInd].msgType == MsgType.DR_Swap)
                            {
                                j += 1;
                                continue;
                            }
                            else if (msglist[currentMsgInd].msgType == MsgType.GoodCRC)
                            {
                                currentMsgInd += 1;
                                if (currentMsgInd < msglist.Count)
                                {
                                    // Wait does not decide the result. Moving j to the Wait index
                                    // lets the scan pick up a later DR_Swap retry and judge its
                                    // reply.
                                    if (msglist[currentMsgInd].msgType == MsgType.Wait)
                                    {
                                        bIsFound = true;
                                        j = currentMsgInd;
                                    }
                                    else if (bDrsSupport == true)
                                    {
                                        if (msglist[currentMsgInd].msgType == MsgType.Accept)
                                        {
                                            testObj.UpdateTestResult(TestResult.PASS);
                                            bIsSuccess = true;
                                        }
                                        else if (msglist[currentMsgInd].msgType == MsgType.Reject)
                                        {
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                            testObj.UpdateTestDesc("DUT rejected data role swap message");
                                            bIsSuccess = false;
                                        }
                                        else if (msglist[currentMsgInd].msgType == MsgType.Soft_Reset || msglist[currentMsgInd].msgType == MsgType.Hard_Reset)
                                        {
                                            testObj.UpdateTestResult(TestResult.ERROR);
                                            testObj.UpdateTestDesc("DUT sent" + msglist[currentMsgInd].msgType.DeclaredName() + " message. Please rerun the test");
                                            bIsSuccess = false;
                                        }
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                            testObj.UpdateTestDesc("DUT sent unexpected message: " + msglist[currentMsgInd].msgType.DeclaredName());
                                            bIsSuccess = false;
                                        }
                                    }
                                    else
                                    {
                                        // When the DUT does not support data role swap, the rules
                                        // are reversed: Reject passes and Accept fails. Resets and
                                        // other messages are handled as in the supported case.
                                        if (msglist[currentMsgInd].msgType == MsgType.Reject)
                                        {
                                            testObj.UpdateTestResult(TestResult.PASS);
                                            bIsSuccess = true;
                                        }
                                        else if (msglist[currentMsgInd].msgType == MsgType.Accept)
                                        {
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                            testObj.UpdateTestDesc("DUT accepted data role swap message");
                                            bIsSuccess = false;
                                        }
                                        else if (msglist[currentMsgInd].msgType == MsgType.Soft_Reset || msglist[currentMsgInd].msgType == MsgType.Hard_Reset)
                                        {
                                            testObj.UpdateTestResult(TestResult.ERROR);
                                            testObj.UpdateTestDesc("DUT sent" + msglist[currentMsgInd].msgType.DeclaredName() + " message. Please rerun the test");
                                            bIsSuccess = false;
                                        }
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                            testObj.UpdateTestDesc("DUT sent unexpected message: " + msglist[currentMsgInd].msgType.DeclaredName());
                                            bIsSuccess = false;
                                        }
                                    }
                                }
                                else
                                {

                                    // The GoodCRC is the last captured entry, so the DUT's reply
                                    // is missing.
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc("DUT does not respond for data role swap message");
                                    bIsSuccess = false;

                                }
                            }
                            else if (msglist[currentMsgInd].msgType == MsgType.Soft_Reset || msglist[currentMsgInd].msgType == MsgType.Hard_Reset)
                            {
                                testObj.UpdateTestResult(TestResult.ERROR);
                                testObj.UpdateTestDesc("DUT sent" + msglist[currentMsgInd].msgType.DeclaredName() + " message. Please rerun the test");
                                bIsSuccess = false;
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("DUT sent unexpected message: " + msglist[currentMsgInd].msgType.DeclaredName());
                                bIsSuccess = false;
                            }
                        }
                        else
                        {
                            // The DR_Swap is the last captured entry, so nothing follows it.
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("No GoodCRC message received from DUT");
                            bIsSuccess = false;
                        }
                    }

                    j += 1;
                }
                // No tester DR_Swap exists in the capture, so the test is reported as ERROR
                // regardless of any earlier result.
                if (!bIsDrsInitpkt)
                {
                    bIsSuccess = false;
                    testObj.UpdateTestResult(TestResult.ERROR);
                    testObj.UpdateTestDesc("Tester Failed to Initiate Dr-swap,Please Re-run the test.");

                }

            }
            catch (Exception ex)
            {
                bIsSuccess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "Rev3Helper : CheckDRS_DUT_UFP_To_DFP() -> ", ex);
            }
            return bIsSuccess;

        }


    }
}
