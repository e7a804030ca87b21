/*
 * Finds initiating USB Power Delivery messages and their replies in captured message lists, times
 * each reply against PDSpecLimits, records pass, fail or skip verdicts in PDSecTest and
 * PDTestResult objects, and writes CSV and HTML reports. ValidatePDMessageResponse calls
 * GetPDMessageResponse, which first locates the initiator with GetPDMsgFromList. It then passes
 * the position that method stores in MsgInd to GetRespPDMsgFromList, which finds the acknowledging
 * GoodCRC and the reply, and hands both to tSenderResponse or tProtErrSoftHardReset. Verdicts go
 * to the shared ModuleHelper.ComplTestList, which the constructor clears.
 * CreateAPIReportFolderPath is the only method here that sets FinalFolderPath, so it should run
 * before the CSV methods that write into that folder. Each method catches its own exceptions and
 * logs them through the framework debug logger instead of throwing.
 */
using SelvaDex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppFrameWork;
using USB_PDModule;
using System.Reflection;
using NorveVo.AMS_validation;
using TestCaseHelper;

namespace Brivatra.APIValidation
{
    /// <summary>
    /// Each new instance clears the shared completed-test list, so results gathered through an
    /// earlier instance are dropped when another one is constructed.
    /// </summary>
    public class APIValidationHelper
    {
        #region Fields
        /// <summary>
        /// Retry limit for GetRespPDMsgFromList. The counter is incremented before the comparison,
        /// so counts 1 and 2 continue, and the third initiator-side message seen before any GoodCRC
        /// ends the search with no reply.
        /// </summary>
        int m_TstrMsgRetryCnt = 3;
        /// <summary>
        /// Replaced with a new API_CSV_Report on every CSV save call, so no writer state carries
        /// over between calls.
        /// </summary>
        API_CSV_Report apiCSVReport;
        /// <summary>
        /// Replaced with a new API_html_Report on every HTML generation call, like the CSV writer.
        /// </summary>
        API_html_Report apiHTMLReport;

        /// <summary>
        /// Base directory for report folders: the framework API path followed by Report\\, set once
        /// in the constructor.
        /// </summary>
        string folderPath;
        string folderName;
        /// <summary>
        /// Full path of the timestamped report folder, which the CSV save methods use as their
        /// target. Within this class only CreateAPIReportFolderPath assigns it, so it stays null
        /// until that method runs or a caller sets it.
        /// </summary>
        public string FinalFolderPath;
        /// <summary>
        /// Snapshots of FinalFolderPath, taken by CheckPrevAndPresReportFolder and
        /// CheckPrevAndPresTraceFolder.
        /// </summary>
        string prevReportFolderPath;
        string prevTraceFolderPath;
        #endregion

        #region Constructor
        public APIValidationHelper()
        {
            folderName = "API_Report";
            // ApiPath is concatenated directly, so the framework value needs a trailing separator
            // for Report to become a subfolder rather than part of the last folder name.
            folderPath = AppFrameWork.FWAppObj.FWHost.ApiPath + "Report\\";
            // Clears the static completed-test list shared through ModuleHelper, so every result
            // added before this helper existed is removed.
            ModuleHelper.ComplTestList.Clear();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the message in msgList, starting at iStartIndex, that matches pdMsgDetail by
        /// side (tester or UUT), message type and SOP type, and optionally by VDM command. It
        /// stores the list position in MsgInd so GetRespPDMsgFromList can continue from MsgInd + 1.
        /// With bIsFirstOccurance, the first match that has a following message is returned at
        /// once. Otherwise pdMsgDetail.iOccurnInd selects the zero-based occurrence among answered
        /// matches. Returns null when nothing matches or an exception is thrown.
        /// </summary>
        public PDMessage GetPDMsgFromList(System.Collections.Generic.List<PDMessage> msgList, ValidateMsgSeq pdMsgDetail, int iStartIndex, bool bIsFirstOccurance = false)
        {
            PDMessage retRespMsg = null;
            try
            {
                int iOccurInd = 0;
                // A Hard Reset is always searched for on SOP_Debug_Double_Prime, whatever SOP type
                // the caller asked for. The SOP comparison below uses this overridden value.
                if (pdMsgDetail.MsgTyp == MsgType.MT_RESET_HARD)
                    pdMsgDetail.soptype = SOP_TYPE.SOP_Debug_Double_Prime;
                // Scanning from iStartIndex lets callers skip earlier parts of the capture. An
                // iStartIndex at or beyond Count gives null.
                for (int i = iStartIndex; i < msgList.Count; i++)
                {
                    PDMessage iterMsg = msgList[i];
                    // Side is compared first, so a message of the right type sent by the other
                    // party is never a candidate.
                    if (iterMsg.IsTesterMsg == pdMsgDetail.IstesterMsg)
                    {
                        if ((iterMsg.msgType == pdMsgDetail.MsgTyp) && (iterMsg.sopType == pdMsgDetail.soptype))
                        {
                            if (pdMsgDetail.IsVDMmsg_Validating)
                            {
                                // When VDM validation is on, a candidate must also be a Vendor
                                // Defined message whose vdmCmd equals VdmInt. Any other match is
                                // skipped without counting as an occurrence.
                                if ((!(iterMsg.msgType == MsgType.MT_VENDOR_DEFINED)) || (pdMsgDetail.VdmInt != iterMsg.vdmCmd))
                                    continue;
                            }
                            // Whether a candidate counts as an occurrence depends on the message
                            // after it, so the last message in the list takes a separate branch.
                            if (i + 1 < msgList.Count)
                            {
                                PDMessage nextMsg = msgList[i + 1];
                                // In first-occurrence mode the following message is not inspected
                                // at all.
                                if (!bIsFirstOccurance)
                                {
                                    // A following message from the other party with a different
                                    // type, such as the partner's GoodCRC, counts the candidate as
                                    // one answered occurrence. Example: with iOccurnInd 1 and the
                                    // list [tester Request, UUT GoodCRC, tester Request, UUT
                                    // GoodCRC], index 0 raises the counter to 1 and index 2 is
                                    // returned.
                                    if (((nextMsg.IsTesterMsg != iterMsg.IsTesterMsg) && (nextMsg.msgType != iterMsg.msgType)))
                                    {
                                        if (pdMsgDetail.iOccurnInd == iOccurInd)
                                        {
                                            iterMsg.MsgInd = i;
                                            retRespMsg = iterMsg;
                                            break;
                                        }
                                        else
                                        {
                                            // Same effect as iOccurInd++. The counter grows only
                                            // on answered candidates, so a candidate followed by
                                            // the same type from the same side is not counted.
                                            iOccurInd = ++iOccurInd;
                                        }
                                    }
                                    else if (!((nextMsg.msgType != MsgType.MT_RESET_HARD) && (nextMsg.msgType != MsgType.MT_BIST)) || (nextMsg.msgType == MsgType.MT_RESET_SOFT))
                                    {
                                        // Reached when the next message is a Hard Reset, Soft
                                        // Reset or BIST and the answered test above failed. The
                                        // candidate is returned if either side or type differs,
                                        // without checking iOccurnInd, so a reset right after a
                                        // candidate ends the search at that candidate.
                                        if ((nextMsg.IsTesterMsg != iterMsg.IsTesterMsg) || (nextMsg.msgType != iterMsg.msgType))
                                        {
                                            iterMsg.MsgInd = i;
                                            retRespMsg = iterMsg;
                                            break;
                                        }
                                        else
                                        {
                                            // Reached only when the candidate is followed by an
                                            // identical reset or BIST from the same side. The
                                            // later one is examined on the next pass.
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    // In first-occurrence mode the first candidate is taken as it
                                    // is, even if no reply follows it.
                                    iterMsg.MsgInd = i;
                                    retRespMsg = iterMsg;
                                    break;
                                }
                            }
                            else
                            {
                                // The last message in the list has nothing after it to check, so
                                // it counts as an occurrence directly.
                                if (pdMsgDetail.iOccurnInd == iOccurInd)
                                {
                                    iterMsg.MsgInd = i;
                                    retRespMsg = iterMsg;
                                    break;
                                }
                                else
                                {
                                    iOccurInd = ++iOccurInd;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, such as one from a null list or a null pdMsgDetail, yields null
                // and is logged with the method name.
                retRespMsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + ex);
            }
            return retRespMsg;
        }

        /// <summary>
        /// Scans forward from iStInd, normally the initiator's MsgInd + 1, for the reply to the
        /// message described by pdMsgDetail. With the default flags, a GoodCRC from the side
        /// opposite the initiator is remembered and its index is returned in iGcrcInd. The reply is
        /// the next PD message from that opposite side after such a GoodCRC, while a Hard or Soft
        /// Reset from that side is returned even without a GoodCRC. iGcrcInd stays -1 when no
        /// GoodCRC is seen, and the result is null when the search ends without a reply.
        /// </summary>
        public PDMessage GetRespPDMsgFromList(System.Collections.Generic.List<PDMessage> msgList, int iStInd, ValidateMsgSeq pdMsgDetail, out int iGcrcInd, bool isPeerResponseExp = true, bool isGodCRCExp = true)
        {
            PDMessage retRespMsg = null;
            iGcrcInd = -1;
            try
            {
                int iMsgRtryCnt = 0;
                bool bGoodCRCRecd = false;

                // isPeerResponseExp1 names the side whose messages stop the search or count as
                // retries. By default this is the initiator's own side; passing isPeerResponseExp
                // false switches it to the other side.
                bool isPeerResponseExp1 = pdMsgDetail.IstesterMsg;
                if (!isPeerResponseExp)
                {
                    isPeerResponseExp1 = !pdMsgDetail.IstesterMsg; //if UUT to tester
                }
                // The loop stops at the first decisive message, so one call consumes at most one
                // GoodCRC and reply pair.
                for (var i = iStInd; i < msgList.Count; i++)
                {
                    PDMessage iterMsg = msgList[i];
                    // Capture start and end markers and non-PD messages are ignored and do not
                    // change the retry or GoodCRC state.
                    if (iterMsg.msgType == MsgType.MT_Capture_Start || iterMsg.msgType == MsgType.MT_Capture_End || iterMsg.m_MsgCategory != MsgCatagory.MSG_PD)
                        continue; //this is not useful messages thisn continue and read further
                    else if ((iterMsg.msgType == MsgType.MT_GOODCRC) && (iterMsg.IsTesterMsg != pdMsgDetail.IstesterMsg))
                    {
                        // Scanning continues after a GoodCRC. If several arrive before the reply,
                        // iGcrcInd ends on the last one, which callers use as the reference point
                        // for response timing.
                        bGoodCRCRecd = true;
                        iGcrcInd = i;
                    }
                    else if (iterMsg.IsTesterMsg == isPeerResponseExp1)
                    {
                        // A further initiator-side message after the GoodCRC means the partner did
                        // not reply in turn, so the result is null.
                        if (bGoodCRCRecd)
                        {
                            retRespMsg = null;
                            break;
                        }
                        else if (pdMsgDetail.IsMsgRetryEn)
                        {
                            // Before any GoodCRC, initiator-side messages are treated as
                            // retransmissions when IsMsgRetryEn is set. With m_TstrMsgRetryCnt at
                            // 3, the first two are tolerated and the third ends the search with
                            // null; without retries, the first one ends it.
                            iMsgRtryCnt++;
                            if (!(iMsgRtryCnt < m_TstrMsgRetryCnt))
                                break;
                        }
                        else
                            break;
                    }
                    else if ((iterMsg.msgType == MsgType.MT_RESET_HARD) || (iterMsg.msgType == MsgType.MT_RESET_SOFT))
                    {
                        // A reset that reaches this branch comes from the other side, because
                        // initiator-side messages were handled above. It is returned even before
                        // any GoodCRC, so callers can time it as a reset reply.
                        iterMsg.MsgInd = i;
                        retRespMsg = iterMsg;
                        break;
                    }
                    else if (bGoodCRCRecd && (iterMsg.IsTesterMsg != isPeerResponseExp1))
                    {
                        // The normal case: the first non-reset message from the other side after
                        // its GoodCRC is the reply, and MsgInd records its list position.
                        iterMsg.MsgInd = i;
                        retRespMsg = iterMsg;
                        break;
                    }
                    else if (!isGodCRCExp)
                    {
                        // With isGodCRCExp false, the first other-side message is accepted as the
                        // reply even though no GoodCRC preceded it. iGcrcInd then stays -1.
                        iterMsg.MsgInd = i;
                        retRespMsg = iterMsg;
                        break;
                    }
                    else
                    {
                        // When a GoodCRC is expected, any other-side message that arrives before
                        // it ends the search with null.
                        retRespMsg = null;
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                retRespMsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + ex);
            }
            return retRespMsg;
        }
        /// <summary>
        /// Locates the initiating message of the given type, side and SOP type and returns it with
        /// MsgInd set, or returns null. occurInd 0 selects first-occurrence mode in
        /// GetPDMsgFromList, and a higher value selects the zero-based occurInd-th answered match.
        /// </summary>
        public PDMessage GetInitiatePDMessage(List<PDMessage> msgCollec, MsgType initPdMsgType, bool isTesterMsg, int occurInd = 0, SOP_TYPE sopType = SOP_TYPE.SOP, int startInd = 0)
        {
            PDMessage retInitPdMsg = null;
            try
            {
                bool bInitPdFromStart = false;
                if (occurInd == 0)
                {
                    bInitPdFromStart = true;
                }
                ValidateMsgSeq validateMessageSeq = new ValidateMsgSeq(initPdMsgType, isTesterMsg, occurInd, sopType, startInd);
                // The start index is read back from the ValidateMsgSeq built from startInd rather
                // than passed through directly.
                retInitPdMsg = GetPDMsgFromList(msgCollec, validateMessageSeq, validateMessageSeq.iPktIndex, bInitPdFromStart);
            }
            catch (System.Exception ex)
            {
                retInitPdMsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + ex);
            }
            return retInitPdMsg;
        }

        /// <summary>
        /// Returns the reply to initPdMsg by searching from the position after its MsgInd, so
        /// initPdMsg should come from GetInitiatePDMessage or GetPDMsgFromList, which set MsgInd.
        /// Returns null when initPdMsg is null, when no reply is found, or on an exception. The
        /// GoodCRC index found on the way is not passed back.
        /// </summary>
        public PDMessage GetResponsePDMessage(List<PDMessage> msgCollec, PDMessage initPdMsg, MsgType initPdMsgType, MsgType respPdMsgType, bool isTesterMsg, int occurInd = 0, SOP_TYPE sopType = SOP_TYPE.SOP, int startInd = 0, string testCaseName = "")
        {
            int iGoodCRCInd = -1;
            PDMessage retInitPdMsg = null;
            try
            {
                ValidateMsgSeq validateMessageSeq = new ValidateMsgSeq(initPdMsgType, isTesterMsg, occurInd, sopType, startInd);
                if (null != initPdMsg)
                {
                    retInitPdMsg = this.GetRespPDMsgFromList(msgCollec, initPdMsg.MsgInd + 1, validateMessageSeq, out iGoodCRCInd);
                }
            }
            catch (System.Exception ex)
            {
                retInitPdMsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + ex);
            }
            return retInitPdMsg;
        }
        /// <summary>
        /// Writes the summary CSV and then the per-test-case packet CSV for pdMsgCollec into
        /// FinalFolderPath, which CreateAPIReportFolderPath should already have set. Returns false
        /// only when an exception is caught.
        /// </summary>
        public bool SaveCapturesInCSV(List<PDMessage> pdMsgCollec, string fileName, bool isVoltageUpdate = false)
        {
            bool retVal = true;
            try
            {
                // Records the current folder in prevReportFolderPath before anything is written.
                CheckPrevAndPresReportFolder();
                apiCSVReport = new API_CSV_Report();
                apiCSVReport.GenerateCSV_Report(this.FinalFolderPath);
                // The summary CSV is generated before the per-test-case file, and both go to the
                // same folder.
                apiCSVReport.GenerateCSV_Report_TestCase(pdMsgCollec, FinalFolderPath, fileName, isVoltageUpdate);
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Grades one reply time against the PDSpecLimits value that fits the reply type, then
        /// writes the verdict and a description into testResultObj. Time runs from the end of the
        /// GoodCRC to the end of the reply. The verdict is reported only through testResultObj. The
        /// return value is false only after a caught exception, for example a null goodCRCPdMsg or
        /// respPdMsg, which throws before testResultObj is touched.
        /// </summary>
        public bool tSenderResponse(PDMessage goodCRCPdMsg, PDMessage initPdMsg, PDMessage respPdMsg, PDSecTest testResultObj, SpecRevision specRev)
        {
            double timeRespose = 0.0;
            bool retVal = true;
            try
            {
                // Stop-time differences are multiplied by 1000 and rounded to 7 decimals, and the
                // descriptions label the result in ms. Example: a GoodCRC stop of 1.2500 and a
                // reply stop of 1.2621 give 0.0121 × 1000 = 12.1.
                double timeDiff = (respPdMsg.dStopTime - goodCRCPdMsg.dStopTime);
                timeRespose = timeDiff * 1000;
                timeRespose = Math.Round(timeRespose, 7);
                // Replies other than PS_RDY, Chunk and Reject are all graded against
                // tSenderResponse_Min. A time equal to the limit passes.
                if (respPdMsg.msgType != MsgType.MT_PS_RDY && respPdMsg.msgType != MsgType.MT_CHUNK && respPdMsg.msgType != MsgType.MT_REJECT)
                {
                    if (timeRespose <= PDSpecLimits.tSenderResponse_Min)
                    {
                        testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_PASS);
                        string testDesc = string.Format("UUT respond {0} message to {1} message Expected time is within tSenderResponse Min {2}ms Obtained time : {3} ms." +
                        "Packet index#{4}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(),
                        PDSpecLimits.tSenderResponse_Min, timeRespose, respPdMsg.ActualGlobalIndex);
                        testResultObj.UpdateTestDesc(testDesc);
                    }
                    else
                    {
                        testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                        string testDesc = string.Format("UUT respond {0} message to {1} message Expected time is within tSenderResponse Min {2}ms Obtained time : {3} ms." +
                        "Packet index#{4}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(),
                        PDSpecLimits.tSenderResponse_Min, timeRespose, respPdMsg.ActualGlobalIndex);
                        testResultObj.UpdateTestDesc(testDesc);
                    }
                }
                else if (respPdMsg.msgType == MsgType.MT_PS_RDY)
                {
                    // PS_RDY is graded against tPSSourceOn_SPR_Min, also inclusively.
                    if (timeRespose <= PDSpecLimits.tPSSourceOn_SPR_Min)
                    {
                        testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_PASS);
                        string testDesc = string.Format("UUT respond {0} message to {1} message Expected time is within tPSSourceOn SPR Min {2}ms Obtained time : {3} ms." +
                        "Packet index#{4}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(),
                        PDSpecLimits.tPSSourceOn_SPR_Min, timeRespose, respPdMsg.ActualGlobalIndex);
                        testResultObj.UpdateTestDesc(testDesc);
                    }
                    else
                    {
						testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
						string testDesc = string.Format("UUT respond {0} message to {1} message Expected time is withintPSSourceOn SPR Min {2}ms Obtained time : {3} ms." +
                        "Packet index#{4}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(),
						PDSpecLimits.tPSSourceOn_SPR_Min, timeRespose, respPdMsg.ActualGlobalIndex);
                        testResultObj.UpdateTestDesc(testDesc);
                    }
                }
                else
                {
                    // Only Chunk and Reject replies reach this point. Under REV_2, a Chunk reply
                    // to an extended, chunked request is checked against the tChunkingNotSupported
                    // window, and every other REV_2 case uses tSenderResponse_Min.
                    if (specRev == SpecRevision.REV_2)
                    {
                        if (respPdMsg.msgType == MsgType.MT_CHUNK)
                        {
                            PDOElement param = null;
                            PDOElement paramVal1 = null;
                            // Decodes the initiator's header, using its SOP and message type, so
                            // that the Extended flag can be read.
                            SelvaDex.PDOData headerData = UsbPDHelper.GetHeaderDetails(initPdMsg.Header, initPdMsg.sopType, initPdMsg.msgType);
                            UsbPDHelper.TryGetHeaderMsgElement(headerData, PDOEnum.MSG_EXTENDED, out param);
                            if (param.ParamValue != 0)
                            {
                                DecodePayload decPayLoad1 = new DecodePayload();
                                // The extended header is assembled little-endian from the first
                                // two payload bytes. Example: bytes 0x34 then 0x82 give 0x8234.
                                UInt16 uiVendPayload = (UInt16)(((initPdMsg.PdoByteList[1]) << 8 | initPdMsg.PdoByteList[0]) & 0xFFFF);
                                SelvaDex.PDOData applVendDef = decPayLoad1.GetExtendedHeaderDetails(uiVendPayload);
                                UsbPDHelper.TryGetHeaderMsgElement(applVendDef, PDOEnum.MSG_EXTENDED_Chunked, out paramVal1);
                                // A non-zero value here means the Chunked flag in the extended
                                // header is set.
                                if (paramVal1.ParamValue != 0)
                                {
                                    // A chunked request that carries data objects must be answered
                                    // within the inclusive window from tChunkingNotSupported_Min
                                    // to tChunkingNotSupported_Max. One without data objects is
                                    // graded against tSenderResponse_Min instead.
                                    if (initPdMsg.iDataObjCnt > 0)
                                    {
                                        if (timeRespose >= PDSpecLimits.tChunkingNotSupported_Min && timeRespose <= PDSpecLimits.tChunkingNotSupported_Max)
                                        {
                                            testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_PASS);
                                            string testDesc = string.Format("UUT respondeded {0} message to {1} message Expected time : tChunkingNotSupported(40ms <= X <= 50ms)" +
                                            " Obtained time : {2} ms." +
                                            "Packet index#{3}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(), timeRespose, respPdMsg.ActualGlobalIndex);
                                            testResultObj.UpdateTestDesc(testDesc);
                                        }
                                        else
                                        {
                                            testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                                            string testDesc = string.Format("UUT responded {0} message to {1} message Expected time :  tChunkingNotSupported(40ms <= X <= 50ms)" +
                                            " Obtained time : {2} ms." +
                                            "Packet index#{3}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(), timeRespose, respPdMsg.ActualGlobalIndex);
                                            testResultObj.UpdateTestDesc(testDesc);
                                        }
                                    }
                                    else
                                    {
                                        if (timeRespose <= PDSpecLimits.tSenderResponse_Min)
                                        {
                                            testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_PASS);
                                            string testDesc = string.Format("UUT responded {0} message to {1} message Expected time is within tSenderResponse Min {2}ms Obtained time : {3} ms." +
                                            "Packet index#{4}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(),
                                            PDSpecLimits.tSenderResponse_Min, timeRespose, respPdMsg.ActualGlobalIndex);
                                            testResultObj.UpdateTestDesc(testDesc);
                                        }
                                        else
                                        {
                                            testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                                            string testDesc = string.Format("UUT responded {0} message to {1} message Expected time is within tSenderResponse Min {2}ms Obtained time : {3} ms." +
                                            "Packet index#{4}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(),
                                            PDSpecLimits.tSenderResponse_Min, timeRespose, respPdMsg.ActualGlobalIndex);
                                            testResultObj.UpdateTestDesc(testDesc);
                                        }
                                    }
                                }
                                else
                                {
                                    // A Chunk reply to an extended request whose Chunked flag is
                                    // clear fails, whatever the measured time.
                                    testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                                    string testDesc = string.Format("UUT respond {0} message to {1} message Expected time :  tChunkingNotSupported(40ms <= X <= 50ms)" +
                                    " Obtained time : {2} ms." +
                                    "Packet index#{3}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(), timeRespose, respPdMsg.ActualGlobalIndex);
                                    testResultObj.UpdateTestDesc(testDesc);
                                }
                            }
                            else
                            {
                                // The initiator is not extended, so the Chunk reply is graded like
                                // an ordinary reply against tSenderResponse_Min.
                                if (timeRespose <= PDSpecLimits.tSenderResponse_Min)
                                {
                                    testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_PASS);
                                    string testDesc = string.Format("UUT respond {0} message to {1} message Expected time is within tSenderResponse Min {2}ms Obtained time : {3} ms." +
                                    "Packet index#{4}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(),
                                    PDSpecLimits.tSenderResponse_Min, timeRespose, respPdMsg.ActualGlobalIndex);
                                    testResultObj.UpdateTestDesc(testDesc);
                                }
                                else
                                {
                                    testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                                    string testDesc = string.Format("UUT respond {0} message to {1} message Expected time is within tSenderResponse Min {2}ms Obtained time : {3} ms." +
                                    "Packet index#{4}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(),
                                    PDSpecLimits.tSenderResponse_Min, timeRespose, respPdMsg.ActualGlobalIndex);
                                    testResultObj.UpdateTestDesc(testDesc);
                                }
                            }
                        }
                        else
                        {
                            // A Reject under REV_2 is graded against tSenderResponse_Min.
                            if (timeRespose <= PDSpecLimits.tSenderResponse_Min)
                            {
                                testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_PASS);
                                string testDesc = string.Format("UUT responded {0} message to {1} message Expected time is within tSenderResponse Min {2}ms Obtained time : {3} ms." +
                                "Packet index#{4}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(),
                                PDSpecLimits.tSenderResponse_Min, timeRespose, respPdMsg.ActualGlobalIndex);
                                testResultObj.UpdateTestDesc(testDesc);
                            }
                            else
                            {
                                testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                                string testDesc = string.Format("UUT responded {0} message to {1} message Expected time is within tSenderResponse Min {2}ms Obtained time : {3} ms." +
                                "Packet index#{4}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(),
                                PDSpecLimits.tSenderResponse_Min, timeRespose, respPdMsg.ActualGlobalIndex);
                                testResultObj.UpdateTestDesc(testDesc);
                            }
                        }
                    }
                    else
                    {
                        // For other spec revisions, only Reject is graded by time. A Chunk reply
                        // fails with a description that names Reject as the expected message.
                        if (null != respPdMsg && respPdMsg.msgType == MsgType.MT_REJECT)
                        {
                            if (timeRespose <= PDSpecLimits.tSenderResponse_Min)
                            {
                                testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_PASS);
                                string testDesc = string.Format("UUT responded {0} message to {1} message Expected time is within tSenderResponse Min {2}ms Obtained time : {3} ms." +
                                "Packet index#{4}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(),
                                PDSpecLimits.tSenderResponse_Min, timeRespose, respPdMsg.ActualGlobalIndex);
                                testResultObj.UpdateTestDesc(testDesc);
                            }
                            else
                            {
                                testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                                string testDesc = string.Format("UUT responded {0} message to {1} message Expected time is within tSenderResponse Min {2}ms Obtained time : {3} ms." +
                                "Packet index#{4}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(),
                                PDSpecLimits.tSenderResponse_Min, timeRespose, respPdMsg.ActualGlobalIndex);
                                testResultObj.UpdateTestDesc(testDesc);
                            }
                        }
                        else
                        {
                            if (null == respPdMsg)
                            {
                                testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                                testResultObj.UpdateTestDesc("UUT Failed to respond");
                            }
                            else
                            {
                                testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                                string testDesc = string.Format("UUT respondeded {0} message to {1} message. Expected message is Reject. " +
                                                        "Expected time should be within tSenderResponse Min {2}ms Obtained time : {3} ms." +
                                                        "Packet index#{4}", respPdMsg.msgType.DeclaredName(),
                                                        initPdMsg.msgType.DeclaredName(), PDSpecLimits.tSenderResponse_Min, timeRespose, respPdMsg.ActualGlobalIndex);
                                testResultObj.UpdateTestDesc(testDesc);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the method name and makes the return value false.
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Grades the time from the end of the GoodCRC to the end of a Soft or Hard Reset reply
        /// against PDSpecLimits.tSoftReset_Max, inclusively, using the same ms scaling as
        /// tSenderResponse. The verdict goes to testResultObj. The method returns false only after
        /// a caught exception, such as one from a null message.
        /// </summary>
        public bool tProtErrSoftHardReset(PDMessage goodCRCPdMsg, PDMessage initPdMsg, PDMessage respPdMsg, PDSecTest testResultObj)
        {
            double timeRespose = 0.0;
            bool retVal = true;
            try
            {
                double timeDiff = (respPdMsg.dStopTime - goodCRCPdMsg.dStopTime);
                timeRespose = timeDiff * 1000;
                timeRespose = Math.Round(timeRespose, 7);
                if (timeRespose <= PDSpecLimits.tSoftReset_Max)
                {
                    testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_PASS);
                    string testDesc = string.Format("UUT respond {0} message to {1} message Expected time is within tSoftReset_Max" +
                    "  {2}ms Obtained time : {3} ms. Packet index#{4}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(),
                    PDSpecLimits.tSoftReset_Max, timeRespose, respPdMsg.ActualGlobalIndex);
                    testResultObj.UpdateTestDesc(testDesc);
                }
                else
                {
                    testResultObj.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                    string testDesc = string.Format("UUT respond {0} message to {1} message Expected time is within tSoftReset_Max {2}ms Obtained time : {3} ms. Packet index#{4}", respPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(),
                    PDSpecLimits.tSoftReset_Max, timeRespose, respPdMsg.ActualGlobalIndex);
                    testResultObj.UpdateTestDesc(testDesc);
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Runs one request and reply check and records it as a new PDTestResult named
        /// testCaseName, holding one PDSecTest named after the initiator type, appended to
        /// ModuleHelper.ComplTestList. The verdict is SKIP when the initiator is missing, FAIL when
        /// no reply or an unexpected type arrives, and is otherwise set by the timing checks.
        /// Returns an empty string, or null after a caught exception. iGoodCRCInd receives the
        /// GoodCRC index, or -1.
        /// </summary>
        public string GetPDMessageResponse(List<PDMessage> msgCollec, MsgType initPdMsgType, MsgType respPdMsgType, out int iGoodCRCInd, bool isInitTesterMsg, int occurInd = 0, SOP_TYPE sopType = SOP_TYPE.SOP, int startInd = 0, string testCaseName = "", SpecRevision specRevision = SpecRevision.REV_2)
        {
            string msg = string.Empty;
            iGoodCRCInd = -1;
            PDMessage retRespPdMsg = null;
            PDMessage initPdMsg = null;
            string initPdMsgName = initPdMsgType.DeclaredName();

            // Created before the try so the finally block can always add it, even after an
            // exception.
            PDTestResult resultObj = new PDTestResult(testCaseName, "");
            // Starts as PENDING and keeps that state if a timing check throws before updating it.
            PDSecTest secTestObj = new PDSecTest(initPdMsgName, "", AppFrameWork.TestResult.TR_PENDING);
            try
            {
                // occurInd 0 switches GetPDMsgFromList to first-occurrence mode, as in
                // GetInitiatePDMessage.
                bool bInitPdFromStart = false;
                if (occurInd == 0)
                {
                    bInitPdFromStart = true;
                }
                ValidateMsgSeq validateMessageSeq = new ValidateMsgSeq(initPdMsgType, isInitTesterMsg, occurInd, sopType, startInd);
                initPdMsg = GetPDMsgFromList(msgCollec, validateMessageSeq, validateMessageSeq.iPktIndex, bInitPdFromStart);
                PDMessage msggoodcrc = null;
                if (null != initPdMsg)
                {
                    // The same ValidateMsgSeq supplies the side and retry settings to the reply
                    // search, which starts right after the initiator's position.
                    retRespPdMsg = this.GetRespPDMsgFromList(msgCollec, initPdMsg.MsgInd + 1, validateMessageSeq, out iGoodCRCInd);
                    // The GoodCRC message is the timing reference. It is null when the reply was
                    // accepted without one.
                    msggoodcrc = iGoodCRCInd >= 0 ? msgCollec[iGoodCRCInd] : null;
                    // With no reply to point to, the failure description uses the initiator's
                    // global packet index.
                    if (null == retRespPdMsg)
                    {
                        secTestObj.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                        secTestObj.UpdateTestDesc(string.Format("UUT failed to respond for {0} message. Expected Message:{1}." +
                            "Packet index#{2}", initPdMsg.msgType.DeclaredName(), respPdMsgType.DeclaredName(), initPdMsg.ActualGlobalIndex));
                    }
                    else if (retRespPdMsg.msgType == respPdMsgType || (retRespPdMsg.msgType == MsgType.MT_CHUNK) || retRespPdMsg.msgType == MsgType.MT_EXTENDED || retRespPdMsg.msgType == MsgType.MT_REJECT)
                    {
                        // Chunk, Extended and Reject replies are accepted in place of
                        // respPdMsgType, while a reset is accepted only when it is the expected
                        // type. An accepted reset is timed against tSoftReset_Max; every other
                        // accepted reply goes to tSenderResponse.
                        if (retRespPdMsg.msgType == MsgType.MT_RESET_HARD || retRespPdMsg.msgType == MsgType.MT_RESET_SOFT)
                        {
                            tProtErrSoftHardReset(msggoodcrc, initPdMsg, retRespPdMsg, secTestObj);
                        }
                        else
                        {
                            tSenderResponse(msggoodcrc, initPdMsg, retRespPdMsg, secTestObj, specRevision);
                        }
                    }
                    else
                    {
                        // Any other reply type fails, and the description names both the received
                        // and the expected types.
                        secTestObj.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                        secTestObj.UpdateTestDesc(string.Format("Invalid response {0} received for {1} message Expected Message:{2}." +
                            "Packet index#{3}", retRespPdMsg.msgType.DeclaredName(), initPdMsg.msgType.DeclaredName(), respPdMsgType.DeclaredName(), retRespPdMsg.ActualGlobalIndex));
                    }
                }
                else
                {
                    // No matching initiator means the tester did not send it, so the check is
                    // skipped rather than failed.
                    secTestObj.UpdateTestResult(AppFrameWork.TestResult.TR_SKIP);
                    secTestObj.UpdateTestDesc(string.Format("Tester failed to initiate {0} message", initPdMsgName));
                }
            }
            catch (System.Exception ex)
            {
                msg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // On every path, including exceptions, the sub-test is attached and the result is
                // appended to the shared list.
                resultObj.AddSecTest(secTestObj, true);
                ModuleHelper.ComplTestList.Add(resultObj);
            }
            return msg;
        }
        /// <summary>
        /// Builds FinalFolderPath as folderPath, then API_Report, then a timestamp, and creates the
        /// directory if it is absent. Each call normally gives a new folder name, so calling it
        /// between saves spreads reports across folders. If an error occurs it is only logged, and
        /// FinalFolderPath may already hold the new path even though the directory was not created.
        /// </summary>
        public void CreateAPIReportFolderPath()
        {
            try
            {
                string dateTime = GetCurrentDateAndTime();
                string finalFolderName = folderName + dateTime;
                this.FinalFolderPath = folderPath + finalFolderName;
                if (!Directory.Exists(FinalFolderPath))
                {
                    Directory.CreateDirectory(FinalFolderPath);
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APIPriv, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        private string GetCurrentDateAndTime()
        {
            string year = DateTime.Now.Year.ToString();
            string month = DateTime.Now.Month.ToString().PadLeft(2, '0');
            string day = DateTime.Now.Day.ToString().PadLeft(2, '0');
            string hour = DateTime.Now.Hour.ToString().PadLeft(2, '0');
            string minutes = DateTime.Now.Minute.ToString().PadLeft(2, '0');
            string seconds = DateTime.Now.Second.ToString().PadLeft(2, '0');
            // Milliseconds are padded to only two digits, so 7 ms gives 07 and 250 ms gives 250.
            // The timestamp length therefore varies by one character.
            string millisec = DateTime.Now.Millisecond.ToString().PadLeft(2, '0');
            // The result has the form yyyyMMdd_HHmmss followed directly by the milliseconds.
            return year + month + day + "_" + hour + minutes + seconds + millisec;
        }

        /// <summary>
        /// Copies FinalFolderPath into prevReportFolderPath. It is called before each summary CSV
        /// is written.
        /// </summary>
        private void CheckPrevAndPresReportFolder()
        {
            try
            {
                prevReportFolderPath = FinalFolderPath;
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APIPriv, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        /// <summary>
        /// Copies FinalFolderPath into prevTraceFolderPath and returns FinalFolderPath, which is
        /// null if no report folder path has been set.
        /// </summary>
        public string CheckPrevAndPresTraceFolder()
        {

            try
            {
                prevTraceFolderPath = FinalFolderPath;
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APIPriv, MethodBase.GetCurrentMethod().Name + ex);
            }
            return FinalFolderPath;
        }
        /// <summary>
        /// Adds baseResult to the shared completed-test list and then regenerates the summary CSV
        /// in FinalFolderPath. The result stays in the list even if report generation throws
        /// afterwards, and only that exception case returns false.
        /// </summary>
        public bool SaveTestResultInCSV(PDTestResult baseResult)
        {
            bool retVal = true;
            try
            {
                ModuleHelper.ComplTestList.Add(baseResult);
                CheckPrevAndPresReportFolder();
                apiCSVReport = new API_CSV_Report();
                apiCSVReport.GenerateCSV_Report(this.FinalFolderPath);
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + ex);
            }

            return retVal;
        }
        /// <summary>
        /// Writes only the per-test-case packet CSV into FinalFolderPath. Unlike SaveCapturesInCSV,
        /// it neither regenerates the summary nor updates prevReportFolderPath.
        /// </summary>
        public bool SavePDPacketInCSV(List<PDMessage> pdMsgCollec, string filename, bool isVoltageUpdate = false)
        {
            bool retVal = true;
            try
            {
                apiCSVReport = new API_CSV_Report();
                apiCSVReport.GenerateCSV_Report_TestCase(pdMsgCollec, this.FinalFolderPath, filename, isVoltageUpdate);
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + ex);
            }

            return retVal;
        }
        /// <summary>
        /// Builds the packet HTML report through a new API_html_Report, using fileNameHTML as given
        /// rather than FinalFolderPath. Failures are logged and not reported to the caller.
        /// </summary>
        public void GenerateHTMLForPDPackets(List<PDMessage> msgCollec, string fileNameHTML, string testName, string testId, bool isVoltageUpdate)
        {
            try
            {
                apiHTMLReport = new API_html_Report();
                apiHTMLReport.CreateHTMLForPacketList(msgCollec, fileNameHTML, testName, testId, isVoltageUpdate);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        /// <summary>
        /// isTBTTable: the summary of a TBT script run; it is written in the same table layout.
        /// </summary>
        public void GenerateHTMLForTestSummary(List<PDTestResult> testResultCollec, string fileNameHTML, string testName, string testId, bool isTBTTable = false)
        {
            // Failures are logged only, so the caller gets no indication that the summary was not
            // written.
            try
            {
                apiHTMLReport = new API_html_Report();
                apiHTMLReport.CreateHTMLForTestSummary(fileNameHTML, testResultCollec, testName, testId);
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + Ex);
            }

        }
        /// <summary>
        /// Returns the GoodCRC that follows a matching VDM message, one with the same VDM command,
        /// command type, side and SOP type, after skipping the first iOccurance matches. A match
        /// followed by another message with the same command and type is skipped without being
        /// counted. Example: iOccurance 1 with two matches, each followed by a GoodCRC, returns the
        /// GoodCRC after the second.
        /// </summary>
        public PDMessage VerifyVDMGoodCRCresponse(List<PDMessage> msglst, VDM_CMD vdmCmd, VDM_CMD_Type vdm_cmdtype, SOP_TYPE soptype, int iOccurance, bool IsTestermsg = true)
        {
            PDMessage msgobj = null;
            try
            {
                int goodcrccnt = 0;
                for (int index = 0; index < msglst.Count; index++)
                {
                    if ((msglst[index].vdmCmd == vdmCmd) && (msglst[index].vdmCmdType == vdm_cmdtype) && (msglst[index].IsTesterMsg == IsTestermsg) && (msglst[index].sopType == soptype))
                    {
                        // A match in the last position has no following message and is ignored.
                        if (index + 1 < msglst.Count)
                        {
                            if (msglst[index + 1].vdmCmd == vdmCmd && msglst[index + 1].vdmCmdType == vdm_cmdtype)
                                continue;
                            else if ((msglst[index + 1].msgType == MsgType.MT_RESET_SOFT) || (msglst[index + 1].msgType == MsgType.MT_RESET_HARD) || (msglst[index + 1].msgType == MsgType.MT_BIST))
                            {
                                // A Soft Reset, Hard Reset or BIST right after a match ends the
                                // whole search with null, so matches after that reset are never
                                // considered.
                                return msgobj;
                            }
                            else
                            {
                                // A match counts toward iOccurance whatever follows it. Once the
                                // count is reached, a match not followed by a GoodCRC is passed
                                // over and the search goes on.
                                if (goodcrccnt < iOccurance)
                                {
                                    goodcrccnt++;
                                }
                                else if (msglst[index + 1].msgType == MsgType.MT_GOODCRC)
                                {
                                    msgobj = msglst[index + 1];
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                msgobj = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, "Rev3Helper -> VerifyGoodCRCResponse() " + err);
            }
            return msgobj;
        }
        /// <summary>
        /// Returns the ActualGlobalIndex, not the list position, of the first message of type
        /// pDMessage, or of the last one when isFirstOccurence is false. Returns 0 when none
        /// matches or the list is empty, which reads the same as a match whose global index is 0.
        /// </summary>
        public int GetPrevMessageIndex(List<PDMessage> msglst, MsgType pDMessage, bool isFirstOccurence = true)
        {
            int pdMsgIndex = 0;
            try
            {
                for (int index = 0; index < msglst.Count; index++)
                {
                    if (isFirstOccurence)
                    {
                        if (msglst[index].msgType == pDMessage)
                        {
                            pdMsgIndex = msglst[index].ActualGlobalIndex;
                            break;
                        }
                    }
                    else
                    {
                        if (msglst[index].msgType == pDMessage)
                        {
                            // There is no break here, so each later match overwrites the index and
                            // the last match wins.
                            pdMsgIndex = msglst[index].ActualGlobalIndex;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + err);
            }
            return pdMsgIndex;
        }
        /// <summary>
        /// Returns ObtainedPDMsgIndex for cfgPDMsg from the AMS entries named aMSName, or 0. Only
        /// the first element of each such entry is compared. A match records its index and moves on
        /// to the next entry, so a later entry with the same name overwrites it. A mismatch returns
        /// at once whatever was recorded so far, and an entry with no elements is passed over.
        /// </summary>
        public int GetPDMessageIndexFromAMS(List<AtomicMessageSequence> atomicMessages, AMSName aMSName, MsgType cfgPDMsg)
        {
            int msgIndex = 0;
            try
            {
                for (int amsIndex = 0; amsIndex < atomicMessages.Count; amsIndex++)
                {
                    if (atomicMessages[amsIndex].m_AMSName == aMSName)
                    {
                        for (int i = 0; i < atomicMessages[amsIndex].ExpAMS.AmsElement.Count; i++)
                        {
                            if (atomicMessages[amsIndex].ExpAMS.AmsElement[i].ReqMsgType == cfgPDMsg)
                            {
                                msgIndex = atomicMessages[amsIndex].ExpAMS.AmsElement[i].ObtainedPDMsgIndex;
                                break;
                            }
                            else
                                return msgIndex;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + err);
            }
            return msgIndex;
        }

        /// <summary>
        /// Entry point for one request and reply validation: it forwards to GetPDMessageResponse
        /// and discards the GoodCRC index. The verdict is appended to ModuleHelper.ComplTestList,
        /// and the returned string is empty unless GetPDMessageResponse caught an exception, in
        /// which case it is null.
        /// </summary>
        public string ValidatePDMessageResponse(List<PDMessage> pdMsgCollec, MsgType initPdMsgType, MsgType respPdMsgType, bool isTesterMsg, ControllerPort port = ControllerPort.PORT_1, int occurInd = 0, SOP_TYPE sopType = SOP_TYPE.SOP, int startInd = 0, string testCaseName = "", SpecRevision specRevision = SpecRevision.REV_2)
        {
            string errMsg = string.Empty;
            try
            {
                int iGoodCRCInd;
                errMsg = this.GetPDMessageResponse(pdMsgCollec, initPdMsgType, respPdMsgType, out iGoodCRCInd, isTesterMsg, occurInd, sopType, startInd, testCaseName, specRevision);
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APIPriv, MethodBase.GetCurrentMethod().Name + err);
            }
            return errMsg;

        }

        /// <summary>
        /// Returns the name from GetMessageName, or an empty string for a null message or after a
        /// caught exception.
        /// </summary>
        public string GetMsgName(PDMessage pdMsg)
        {
            string msgName = string.Empty;
            try
            {
                if (null != pdMsg)
                {
                    msgName = pdMsg.GetMessageName();
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APIPriv, MethodBase.GetCurrentMethod().Name + Ex);
            }
            return msgName;
        }
        /// <summary>
        /// Adds three sub-results to testMain: Port1 to Port2 timing on controller 1, the same on
        /// controller 2, and Port1 timing between the two controllers. All differences use
        /// dStartTime and are absolute, so message order does not matter, and a pair passes only
        /// when strictly below its limit. Returns true once all three are added, or false after a
        /// caught exception. Example: controller 1 start times of 2.000 and 2.003 with
        /// timeLimitBtnPort 0.005 give 0.003, a pass.
        /// </summary>
        public bool ValidateMultiPort(string testName, PDTestResult testMain, PDMessage pdMsgCtrl1Port1, PDMessage pdMsgCtrl1Port2, PDMessage pdMsgCtrl2Port1,
            PDMessage pdMsgCtrl2Port2, double timeLimitBtnCtrl, double timeLimitBtnPort)
        {
            bool retValue = false;
            try
            {
                // All three sub-result names are built from the type of pdMsgCtrl1Port1.
                PDTestResult secCtrl1Port = new PDTestResult(string.Format("{0}_{1} message at controller1", testName, pdMsgCtrl1Port1.msgType.DeclaredName()), "");
                PDTestResult secCtrl2Port = new PDTestResult(string.Format("{0}_{1} message at controller2", testName, pdMsgCtrl1Port1.msgType.DeclaredName()), "");
                PDTestResult secCtrlsPorts = new PDTestResult(string.Format("{0}_{1} Between controller1 and controller2", testName, pdMsgCtrl1Port1.msgType.DeclaredName()), "");
                double timeBwCtrl1Port1Port2 = pdMsgCtrl1Port2.dStartTime - pdMsgCtrl1Port1.dStartTime;
                double timeBwCtrl2Port1Port2 = pdMsgCtrl2Port2.dStartTime - pdMsgCtrl2Port1.dStartTime;
                double timeBwCtrl1Port1Ctrl2Port1 = pdMsgCtrl2Port1.dStartTime - pdMsgCtrl1Port1.dStartTime;
                timeBwCtrl1Port1Port2 = Math.Abs(timeBwCtrl1Port1Port2);
                timeBwCtrl2Port1Port2 = Math.Abs(timeBwCtrl2Port1Port2);
                timeBwCtrl1Port1Ctrl2Port1 = Math.Abs(timeBwCtrl1Port1Ctrl2Port1);
                // A start time of zero or below is taken as a message that was not captured. The
                // pair then fails with a rerun request instead of being timed.
                if (pdMsgCtrl1Port1.dStartTime <= 0 || pdMsgCtrl1Port2.dStartTime <= 0)
                {
                    secCtrl1Port.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                    secCtrl1Port.UpdateTestDesc(string.Format("Controller#1: Unknown error occured during {0} between Port1 and Port2, Please rerun this test", pdMsgCtrl1Port1));
                }
                else
                {
                    if (timeBwCtrl1Port1Ctrl2Port1 >= 0 && timeBwCtrl1Port1Port2 < timeLimitBtnPort)
                    {
                        secCtrl1Port.UpdateTestResult(AppFrameWork.TestResult.TR_PASS);
                        secCtrl1Port.UpdateTestDesc(string.Format("Controller#1: {0} message event time difference between Port1 {1} Message #{2} and Port2 " +
                            " {3} Message #{4} is {5}s. ",
                            pdMsgCtrl1Port1.msgType.DeclaredName(), pdMsgCtrl1Port1.msgType.DeclaredName(), pdMsgCtrl1Port1.ActualGlobalIndex, pdMsgCtrl1Port2.msgType.DeclaredName(), pdMsgCtrl1Port2.ActualGlobalIndex,
                            timeBwCtrl1Port1Port2));
                    }
                    else
                    {
                        secCtrl1Port.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                        secCtrl1Port.UpdateTestDesc(string.Format("Controller#1: {0} message event time difference between Port1 {1} Message #{2} and Port2 " +
                        " {3} Message #{4} is {5}s",
                            pdMsgCtrl1Port1.msgType.DeclaredName(), pdMsgCtrl1Port1.msgType.DeclaredName(), pdMsgCtrl1Port1.ActualGlobalIndex, pdMsgCtrl1Port2.msgType.DeclaredName(), pdMsgCtrl1Port2.ActualGlobalIndex,
                            timeBwCtrl1Port1Port2));
                    }
                }
                // Controller 2 uses the same non-positive start time guard and the same port limit
                // as controller 1.
                if (pdMsgCtrl2Port1.dStartTime <= 0 || pdMsgCtrl2Port2.dStartTime <= 0)
                {
                    secCtrl2Port.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                    secCtrl2Port.UpdateTestDesc(string.Format("Controller#1: Unknown error occured during {0} message event between Port1 and Port2 Please rerun this test", pdMsgCtrl2Port1));
                }
                else
                {
                    if (timeBwCtrl1Port1Ctrl2Port1 >= 0 && timeBwCtrl2Port1Port2 < timeLimitBtnPort)
                    {
                        secCtrl2Port.UpdateTestResult(AppFrameWork.TestResult.TR_PASS);
                        secCtrl2Port.UpdateTestDesc(string.Format("Controller#2: {0} message event time difference between Port1 {1} Message #{2} and Port2 "+
                            " {3} Message #{4} is {5}s",
                            pdMsgCtrl2Port1.msgType.DeclaredName(),pdMsgCtrl2Port1.msgType.DeclaredName(),pdMsgCtrl2Port1.ActualGlobalIndex,pdMsgCtrl2Port2.msgType.DeclaredName(),pdMsgCtrl2Port2.ActualGlobalIndex,
                            timeBwCtrl2Port1Port2));
                    }
                    else
                    {
                        secCtrl2Port.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                        secCtrl2Port.UpdateTestDesc(string.Format("Controller#2: {0} message event time difference between Port1 {1} Message #{2} and Port2 "+
                            " {3} Message #{4} is {5}s",
                            pdMsgCtrl2Port1.msgType.DeclaredName(),pdMsgCtrl2Port1.msgType.DeclaredName(),pdMsgCtrl2Port1.ActualGlobalIndex,pdMsgCtrl2Port2.msgType.DeclaredName(),pdMsgCtrl2Port2.ActualGlobalIndex,
                            timeBwCtrl2Port1Port2));
                    }
                }
                // The cross-controller check compares only the two Port1 messages against
                // timeLimitBtnCtrl and has no guard for non-positive start times.
                if (timeBwCtrl1Port1Ctrl2Port1 >= 0 && timeBwCtrl1Port1Ctrl2Port1 < timeLimitBtnCtrl)
                {
                    secCtrlsPorts.UpdateTestResult(AppFrameWork.TestResult.TR_PASS);
                    secCtrlsPorts.UpdateTestDesc(string.Format("{0} message event time difference between Controller#1 Port1 {1} Message #{2} and Controller#2 Port1 "+
                        " {3} Message #{4} is {5}s",
                        pdMsgCtrl2Port1.msgType.DeclaredName(), pdMsgCtrl1Port1.msgType.DeclaredName(), pdMsgCtrl1Port1.ActualGlobalIndex, pdMsgCtrl2Port1.msgType.DeclaredName(), pdMsgCtrl2Port1.ActualGlobalIndex,
                        timeBwCtrl1Port1Ctrl2Port1));
                }
                else
                {
                    secCtrlsPorts.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                    secCtrlsPorts.UpdateTestDesc(string.Format("{0} message event time difference between Controller#1 Port1 {1} Message #{2} and Controller#2 Port1 "+
                        " {3} Message #{4} is {5}s",
                        pdMsgCtrl2Port1.msgType.DeclaredName(), pdMsgCtrl1Port1.msgType.DeclaredName(), pdMsgCtrl1Port1.ActualGlobalIndex, pdMsgCtrl2Port1.msgType.DeclaredName(), pdMsgCtrl2Port1.ActualGlobalIndex,
                        timeBwCtrl1Port1Ctrl2Port1));
                }
                // Sub-results are added only after all three are built, so an exception part way
                // through leaves testMain unchanged.
                testMain.AddTest(secCtrl1Port);
                testMain.AddTest(secCtrl2Port);
                testMain.AddTest(secCtrlsPorts);
                retValue = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + ex);
            }
            return retValue;
        }
        /// <summary>
        /// Single-controller form of ValidateMultiPort, with one sub-result for the absolute
        /// dStartTime difference between the two ports, which passes when strictly below
        /// timeLimitBtnPort. Returns true once it is added to testMain, or false after a caught
        /// exception, in which case testMain is unchanged.
        /// </summary>
        public bool ValidateTwoPort(string testName, PDTestResult testMain, PDMessage pdMsgCtrl1Port1, PDMessage pdMsgCtrl1Port2, double timeLimitBtnPort)
        {
            bool retValue = false;
            try
            {
                var secCtrl1Port = new PDTestResult(string.Format("{0}_{1} message at controller1", testName, pdMsgCtrl1Port1.msgType.DeclaredName()), "");
                double timeBwCtrl1Port1Port2 = pdMsgCtrl1Port2.dStartTime - pdMsgCtrl1Port1.dStartTime;
                timeBwCtrl1Port1Port2 = Math.Abs(timeBwCtrl1Port1Port2);
                // Non-positive start times fail the check without timing, as in ValidateMultiPort.
                if (pdMsgCtrl1Port1.dStartTime <= 0 || pdMsgCtrl1Port2.dStartTime <= 0)
                {
                    secCtrl1Port.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                    secCtrl1Port.UpdateTestDesc(string.Format("Unknown error occured during {0} between Port1 and Port2, Please rerun this test", pdMsgCtrl1Port1));
                }
                else
                {
                    if (timeBwCtrl1Port1Port2 < timeLimitBtnPort)
                    {
                        secCtrl1Port.UpdateTestResult(AppFrameWork.TestResult.TR_PASS);
                        secCtrl1Port.UpdateTestDesc(string.Format("{0} message event time difference between Port1 {1} Message #{2} and Port2 "+
                            " {3} Message #{4} is {5}s. ",
                            pdMsgCtrl1Port1.msgType.DeclaredName(), pdMsgCtrl1Port1.msgType.DeclaredName(), pdMsgCtrl1Port1.ActualGlobalIndex, pdMsgCtrl1Port2.msgType.DeclaredName(), pdMsgCtrl1Port2.ActualGlobalIndex,
                            timeBwCtrl1Port1Port2));
                    }
                    else
                    {
                        secCtrl1Port.UpdateTestResult(AppFrameWork.TestResult.TR_FAIL);
                        secCtrl1Port.UpdateTestDesc(string.Format("{0} message event time difference between Port1 {1} Message #{2} and Port2 "+
                            " {3} Message #{4} is {5}s",
                            pdMsgCtrl1Port1.msgType.DeclaredName(),pdMsgCtrl1Port1.msgType.DeclaredName(),pdMsgCtrl1Port1.ActualGlobalIndex,pdMsgCtrl1Port2.msgType.DeclaredName(),pdMsgCtrl1Port2.ActualGlobalIndex,
                            timeBwCtrl1Port1Port2));
                    }
                }
                testMain.AddTest(secCtrl1Port);
                retValue = true;
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + ex);
            }
            return retValue;
        }
        /// <summary>
        /// Sets the framework's IsAPIMode flag, true by default. Errors are logged only.
        /// </summary>
        public void SetTestMode(bool isAPIMode = true)
        {
            try
            {
                FWAppObj.FWHost.IsAPIMode = isAPIMode;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TS, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        #endregion Public Methods
    }
}
