/*
 * Turns a list of captured USB PD messages into atomic message sequences, writes them to a CSV log
 * and assigns a spec revision to each message. GenerateAMSList walks the messages and asks the
 * shared PDStateMachine to build a sequence at each power-delivery message. For resets and power
 * role swaps, GetNextAMS either folds the sequence that follows into the current one or returns it
 * as a separate sequence. The state machine then merges the list. Its log holder is rebuilt from
 * the same messages before WriteToCSV reads timestamps through it. AMSValidationEngine then stamps
 * spec revisions on elements and messages. Start, stop and obtained indices held by sequences are
 * used directly as positions in the message list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.NetworkInformation;
using NorveVo.AMS_validation;
using System.IO;
using System.Globalization;
using SelvaDex;
using AppFrameWork;
using System.Windows.Forms;
using System.Linq;

namespace NorveVo.AMS_validation
{
    /// <summary>
    /// Owns the state machine, the working sequence list and the validation engine. LstAMS is
    /// replaced at the start of each GenerateAMSList call and filled through AddAMSToList, which
    /// numbers each sequence by its position when it is added.
    /// </summary>
    public class AMSGenerator
    {
        /// <summary>
        /// Public and shared with callers: GenerateAMSList replaces its objLogHolder on each run
        /// for WriteToCSV, and logs its DUT details when the run ends.
        /// </summary>
        public PDStateMachine objStateMachine = null;

        private List<AtomicMessageSequence> LstAMS = null;
        AMSValidationEngine ValEngine = null;
        public AMSGenerator()
        {
            objStateMachine = new PDStateMachine(null);
            LstAMS = new List<AtomicMessageSequence>();
            ValEngine = new AMSValidationEngine();
        }
        #region GenerateAMSList
        /// <summary>
        /// Description: Method to generate Atomic Message Sequence from the msglist
        /// </summary>
        /// <param name="msgList"></param>
        /// <param name="skipMsgs"></param>
        /// <returns></returns>
        public List<AtomicMessageSequence> GenerateAMSList(List<PDMessage> msgList, List<MsgType> skipMsgs = null)
        {
            List<PDMessage> chunkList = new List<PDMessage>();
            List<List<PDMessage>> chunkdDataMsg = new List<List<PDMessage>>();
            LstAMS = new List<AtomicMessageSequence>();
            // A null skip list becomes an empty one, so the Contains test below needs no null
            // check.
            skipMsgs = skipMsgs ?? new List<MsgType>();
            try
            {
                DateTime dt1 = DateTime.Now;
                int index = 0;
                // i is moved past each sequence that gets built: it is set to the sequence's stop
                // index and the loop's i++ moves to the next message, so messages inside a
                // sequence do not start new ones.
                for (int i = 0; i < msgList.Count; i++)
                {
                    PDMessage pdmsg = msgList[i];
                    // Only power-delivery messages that are not chunk messages can start a
                    // sequence. The skip list is checked only after this filter.
                    if (pdmsg.m_MsgCategory == MsgCatagory.PWR_DELIVERY && pdmsg.msgType != MsgType.CHUNKCABLE && pdmsg.msgType != MsgType.CHUNKSOURCESINK)
                    {
                        if (skipMsgs.Contains(pdmsg.msgType)) continue;
                        // amsList gets at most one extra sequence: one that followed a reset or
                        // role swap but was not folded into amsSec.
                        AtomicMessageSequence amsSec = GetAtomicMsgSeq(msgList, pdmsg, out List<AtomicMessageSequence> amsList);
                        index = amsSec.GlobalSpIndex;
                        // Example: a sequence that starts at 10 and ends at 14 sets i to 14, so
                        // the next candidate is message 15.
                        i = amsSec.GlobalSpIndex;
                        AddAMSToList(amsSec);
                        if (amsList.Count > 0)
                        {
                            // The extra sequence is numbered after amsSec, and scanning resumes
                            // after its stop index instead of amsSec's.
                            AddAMSToList(amsList);
                            i = amsList.Last().GlobalSpIndex;
                        }
                        chunkList.Clear();
                        chunkList.Add(pdmsg);
                        chunkdDataMsg.Add(chunkList);
                    }
                }
                // Merging runs before the second timestamp, so the elapsed time written to the CSV
                // includes it.
                this.MergeAMS();
                DateTime dt2 = DateTime.Now;
                TimeSpan diffTimeSpan = dt2.Subtract(dt1);
                // Must be set before WriteToCSV, which reads message timestamps through
                // objLogHolder.objLogCatPC.
                objStateMachine.objLogHolder = new AMSLogHolder(msgList);
                WriteToCSV(LstAMS, diffTimeSpan);
                // Runs last, on the merged list, so revisions are stamped per final sequence after
                // the CSV has been written.
                ValEngine.AMSValidator(LstAMS, msgList);
            }
            catch (Exception ex)
            {
                // A failure is only logged, and the partly built LstAMS is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, "AMSGenerator -> GenerateAMSList " + ex.ToString(), DebLogIdentifier.GRLDEBUG);
            }
            finally
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, "DUT role after Swap or PDC", DebLogIdentifier.GRLDEBUG);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, objStateMachine.DUTState.DictDUTDetails.ToString(true) ?? "", DebLogIdentifier.GRLDEBUG);
            }
            return LstAMS;
        }//Method ends
        #endregion

        /// <summary>
        /// Replaces LstAMS with the list merged by the state machine, and keeps the unmerged list
        /// if merging throws. isdebug is fixed to false, so the per-sequence dumps before and after
        /// never run and only the two marker lines are logged.
        /// </summary>
        private void MergeAMS()
        {
            try
            {
                bool isdebug = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, "AMS merge Bef", DebLogIdentifier.GRLDEBUG);
                if (isdebug)
                {
                    for (int i = 0; i < LstAMS.Count; i++)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, LstAMS[i].ToString() ?? "", DebLogIdentifier.GRLDEBUG);
                    }
                }
                LstAMS = objStateMachine.MergeAtomicSequences(LstAMS);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, "AMS merge Aft", DebLogIdentifier.GRLDEBUG);
                if (isdebug)
                {
                    for (int i = 0; i < LstAMS.Count; i++)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, LstAMS[i].ToString() ?? "", DebLogIdentifier.GRLDEBUG);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, string.Format("MergeAMS-->{0}", ex), DebLogIdentifier.GRLDEBUG);
            }
        }

        /// <summary>
        /// Description: Method to the atomic msg seq for the desired parameters
        /// </summary>
        /// <param name="msgList"></param>
        /// <param name="pdmsg"></param>
        /// <param name="amsList"></param>
        /// <returns></returns>
        public AtomicMessageSequence GetAtomicMsgSeq(List<PDMessage> msgList, PDMessage pdmsg, out List<AtomicMessageSequence> amsList)
        {
            AtomicMessageSequence retAMS = null;
            amsList = new List<AtomicMessageSequence>();
            try
            {
                AtomicMessageSequence amseq = new AtomicMessageSequence(pdmsg.ActualGlobalIndex, -1, AMSType.UNKNOWN, pdmsg.msgPwrRole);
                objStateMachine.ValidateAtomicMessageSequence(ref amseq, pdmsg, msgList);
                if (amseq.AMSCompletionStatus == AMSStatus.COMPLETE)
                {
                    if (amseq.SopType == SOP_TYPE.SOP_STAR_D || amseq.SopType == SOP_TYPE.SOP)
                    {
                        if (amseq.m_AMSName == AMSName.Hard_Reset || amseq.m_AMSName == AMSName.Soft_Reset || amseq.m_AMSName ==  AMSName.Power_Role_Swap)
                        {
                            if (amseq.SecAMSStat != AMSStatus_Secondary.COMPLETE_WAIT && amseq.SecAMSStat != AMSStatus_Secondary.SEQUENCE_REJECTED)
                            {
                                //handles pwr role swap, hard reset, soft reset
                                bool isAmsAppended = false;
                                AtomicMessageSequence ams = GetNextAMS(msgList, amseq, out isAmsAppended);
                                if (ams != null)
                                {
                                    // Each appended sequence moves amseq's stop index forward, so
                                    // the next GetNextAMS call looks past what was just folded in.
                                    // The loop ends on the first result that is null or not
                                    // appended.
                                    while (isAmsAppended)
                                    {
                                        isAmsAppended = false;
                                        ams = GetNextAMS(msgList, amseq, out isAmsAppended);
                                        if (ams == null)
                                            break;
                                    }
                                    // A final candidate that was not folded in is reported on its
                                    // own, so the caller lists it right after amseq.
                                    if (ams != null && isAmsAppended == false)
                                    {
                                        amsList.Add(ams);
                                    }
                                }
                            }
                        }
                    }
                }
                retAMS = amseq;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, "AMSGenerator -> GetAtomicMsgSeq() " + ex.ToString(), DebLogIdentifier.GRLDEBUG);
            }
            return retAMS;
        }//Method ends

        /// <summary>
        /// Checks whether udm msg or other msgs(Pwr role swap, hard reset and soft reset)available in the adapter udm msg
        /// </summary>
        /// <param name="msgList"></param>
        /// <param name="amseq"></param>
        /// <param name="isAmsAppended"></param>
        /// <returns></returns>
        private AtomicMessageSequence GetNextAMS(List<PDMessage> msgList, AtomicMessageSequence amseq, out bool isAmsAppended)
        {
             isAmsAppended = false;
            int iNextMsgInd = amseq.GlobalSpIndex + 1;
            AtomicMessageSequence retAMS = null;
            if (iNextMsgInd < msgList.Count)
            {
                PDMessage msgCurr = null;
                bool IsGrpCmdAssertFnd = false;
                // If no message qualifies, iNextMsgInd ends on the last list index and that last
                // message is still used as the candidate start.
                for (int i = iNextMsgInd; i < msgList.Count; i++)
                {
                    msgCurr = msgList[i];
                    iNextMsgInd = i;
                    if (msgCurr.m_MsgCategory == MsgCatagory.PWR_DELIVERY && msgCurr.msgType != MsgType.CHUNKCABLE && msgCurr.msgType != MsgType.CHUNKSOURCESINK)
                    {
                        break;
                    }
                    else
                        continue;
                }
                CheckGrpCmdAsrt(msgList, amseq, ref retAMS, msgCurr, ref IsGrpCmdAssertFnd);
                if (IsGrpCmdAssertFnd)
                    return retAMS;
                retAMS = new AtomicMessageSequence(iNextMsgInd, -1, AMSType.UNKNOWN, Port_Power_Role.INVALID);
                msgCurr = msgList[iNextMsgInd];
                objStateMachine.ValidateAtomicMessageSequence(ref retAMS, msgCurr, msgList);
                bool doAppend = true;
                // Only these candidates can be folded in: a hard reset or a source start-up cable
                // discovery on any SOP, or a soft reset, Discover Identity or Discover SVIDs on a
                // SOP other than plain SOP. Because && binds tighter than ||, the SOP test applies
                // only to the last three names.
                if (retAMS.m_AMSName == AMSName.Hard_Reset || retAMS.m_AMSName == AMSName.Source_startup_Cable_Plug_Discover_Identity
                    || retAMS.m_AMSName == AMSName.Soft_Reset && retAMS.SopType != SOP_TYPE.SOP
                    || retAMS.m_AMSName == AMSName.Discover_Identity && retAMS.SopType != SOP_TYPE.SOP
                    || retAMS.m_AMSName == AMSName.Discover_SVIDs && retAMS.SopType != SOP_TYPE.SOP
                    )
                {
                    // After a hard reset, the candidate is folded in only when two tests pass.
                    // First, it must start within maxGap of the reset's last obtained message.
                    // Second, no PwrNego control message may have an index between the reset's
                    // stop index and the candidate start, with both bounds included.
                    if (amseq.m_AMSName == AMSName.Hard_Reset)
                    {
                        int i;
                        i = amseq.ExpAMS.AmsElement.Where(x => x.ObtainedPDMsgIndex != -1).LastOrDefault().ObtainedPDMsgIndex;
                        PDMessage msgNego = msgList[i];
                        i = retAMS.ExpAMS.AmsElement.Where(x => x.ObtainedPDMsgIndex != -1).FirstOrDefault().ObtainedPDMsgIndex;
                        PDMessage msgHrdRst = msgList[i];
                        // Example: the reset's last message stops at 100.0 and the candidate
                        // starts at 101.5. The gap of 1.5 is within maxGap, so the negotiation
                        // check follows. A start at 102.0 gives a gap of 2.0 and blocks appending.
                        double gap = msgHrdRst.dStartTime - msgNego.dStopTime;
                        double maxGap = 1.9249999999999998;
                        if (gap > maxGap)
                            doAppend = false;
                        else
                        {
                            //Hard Reset msg to be consicdered only if pwr _Negotiatn not starts
                            PDMessage msg = msgList.Find(x => x.msgType == MsgType.Control && x.msgTypeSec == MsgTypeSec.PwrNego && (x.ActualGlobalIndex >= amseq.GlobalSpIndex && x.ActualGlobalIndex <= iNextMsgInd));
                            if (msg != null)
                            {
                                doAppend = false;
                            }
                        }
                    }
                    else if (amseq.m_AMSName == AMSName.Power_Role_Swap)
                    {
                        int i;
                        i = amseq.ExpAMS.AmsElement.Where(x => x.ObtainedPDMsgIndex != -1).LastOrDefault().ObtainedPDMsgIndex;
                        PDMessage lastMsg = msgList[i];
                        i = retAMS.ExpAMS.AmsElement.Where(x => x.ObtainedPDMsgIndex != -1).FirstOrDefault().ObtainedPDMsgIndex;
                        PDMessage firstMsg = msgList[i];
                        if (lastMsg.IsTesterMsg != firstMsg.IsTesterMsg)
                            doAppend = false;
                    }
                    // AppendAMS copies the candidate's stop index, status, errors and elements
                    // into amseq. This moves the start point of the next GetNextAMS call.
                    if (doAppend)
                    {
                        isAmsAppended = true;
                        amseq.AppendAMS(retAMS);
                        if(retAMS.m_AMSName ==  AMSName.Power_Negotiation)
                        {
                            retAMS = null;
                        }

                    }
                    else
                    {
                        isAmsAppended = false;
                    }
                }
                else if (retAMS.m_AMSName == amseq.m_AMSName)
                {
                    if (amseq.m_AMSName == AMSName.Hard_Reset || amseq.m_AMSName == AMSName.Soft_Reset)
                    {
                        isAmsAppended = false;
                    }
                }
            }
            else
            {
                // amseq already ends at or past the last message, so there is nothing after it to
                // examine.
                retAMS = null;
            }
            return retAMS;
        }//Method ends

        /// <summary>
        /// Blocks the look-ahead when a control message of type GetPPS_Status, Get_Source_Cap,
        /// Pencil_Ctrl, Get_Sink_Cap or PwrNego has an ActualGlobalIndex strictly between amseq's
        /// stop message and msgCurr. In that case retAMS is cleared and IsGrpCmdAssertFnd is set,
        /// so GetNextAMS returns null and those messages are left to the main loop in
        /// GenerateAMSList. Nothing changes when msgCurr is null or amseq's stop index is not below
        /// the list count.
        /// </summary>
        private static void CheckGrpCmdAsrt(List<PDMessage> msgList, AtomicMessageSequence amseq, ref AtomicMessageSequence retAMS, PDMessage msgCurr, ref bool IsGrpCmdAssertFnd)
        {
            try
            {
                if (msgCurr != null)
                {
                    PDMessage CurrAMSLastMsg = null;
                    if (amseq.GlobalSpIndex < msgList.Count)
                        CurrAMSLastMsg = msgList[amseq.GlobalSpIndex];
                    if (CurrAMSLastMsg != null)
                    {
                        PDMessage GrpCmdAssertMsg = msgList.Find(x => x.msgType == MsgType.Control
                         && (x.msgTypeSec == MsgTypeSec.GetPPS_Status || x.msgTypeSec == MsgTypeSec.Get_Source_Cap || x.msgTypeSec == MsgTypeSec.Pencil_Ctrl || x.msgTypeSec == MsgTypeSec.Get_Sink_Cap || x.msgTypeSec == MsgTypeSec.PwrNego)
                         && (x.ActualGlobalIndex > CurrAMSLastMsg.ActualGlobalIndex && x.ActualGlobalIndex < msgCurr.ActualGlobalIndex));
                        if (GrpCmdAssertMsg != null)
                        {
                            retAMS = null;
                            IsGrpCmdAssertFnd = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, "AMS generator -> CheckGrpCmdAsrt " + ex.ToString(), DebLogIdentifier.GRLDEBUG);
            }
        }

        /// <summary>
        /// Appends one row per sequence to AMS_Status_Log.csv in the test-case log folder, then a
        /// closing row with the current time and the elapsed generation time. The header is written
        /// only when the file does not exist yet, and Encoding.Unicode writes the file as UTF-16.
        /// Start and stop times are read from objStateMachine.objLogHolder, so that holder must be
        /// set before this call.
        /// </summary>
        public void WriteToCSV(List<AtomicMessageSequence> lstMsgSeq, TimeSpan time)
        {
            try
            {
                // Fixed to true, so the export always runs.
                bool bExportAMSReport = true;
                if (bExportAMSReport)
                {
                    string FilePath = string.Format(@"{0}\AMS_Status_Log.csv", Globals.TCLogPath);
                    bool AddHdr = false;
                    FileInfo fi = new FileInfo(FilePath);
                    if (!fi.Exists) AddHdr = true;
                    DateTime dt = DateTime.Now;
                    StreamWriter sw = new StreamWriter(FilePath, true, System.Text.Encoding.Unicode);
                    if (AddHdr == true)
                    {
                        sw.WriteLine("SeqNo,AMS Name,Status,Start,Stop,Start Index,Stop Index,SOP Type,Is Tester Init,SpecMismatch,BFSK Verified,BMC Status,PPDO Index,Pwr Role,Error, Expected AMS");
                    }

                    int seqMancnt = 0;
                    int amsComment = 1;
                    foreach (AtomicMessageSequence amsSeq in lstMsgSeq)
                    {
                        // Timestamps are divided by 1000 and printed with three decimals in the
                        // invariant culture, so 123456 becomes 123.456 with a dot in any locale.
                        // GlobalStIndex and GlobalSpIndex select messages from the log holder's
                        // list.
                        string amsStrLog = amsSeq.m_AMSName.DeclaredName() + "," + amsSeq.AMSCompletionStatus.DeclaredName()
                            + "," + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.000}", objStateMachine.objLogHolder.objLogCatPC.msg[amsSeq.GlobalStIndex].MsgStartTimestamp_usec / 1000.0)
                            + "," + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.000}", objStateMachine.objLogHolder.objLogCatPC.msg[amsSeq.GlobalSpIndex].dStopTime / 1000.0)
                            + "," + amsSeq.GlobalStIndex + "," + amsSeq.GlobalSpIndex + "," + amsSeq.SopType.DeclaredName() + "," + amsSeq.BIsTesterInit + ","
                            + amsSeq.BIsSpecVersNoMismatchOccured + "," + amsSeq.BBFSKVerified + "," + amsSeq.BmcStatus + "," + amsSeq.PPDOInd + "," + amsSeq.PwrRole.DeclaredName() + ",";
                        string strMsgErr = amsSeq.ErrorDesc;
                        // The line breaks that UpdateErrorDescription puts between errors become
                        // underscores, so each sequence stays on a single CSV line.
                        string strErr = strMsgErr.Replace("\n", "_");
                        amsStrLog = amsStrLog + strErr + ",";
                        for (int j = 0; j < amsSeq.ExpAMS.AmsElement.Count; j++)
                        {
                            // Each expected element is added as ;O=<obtained index>_<message
                            // type>, where -1 marks an element with no obtained message. Because
                            // semicolons separate them, all elements share the field after the
                            // error text.
                            amsStrLog = amsStrLog + ";O=" + amsSeq.ExpAMS.AmsElement[j].ObtainedPDMsgIndex.ToString() + "_" + amsSeq.ExpAMS.AmsElement[j].ReqMsgType.DeclaredName();
                        }
                        string retStr = sw.NewLine;
                        retStr = string.Format(",{0}:{1}", "iAMSIndex", amsSeq.AmsIndex);
                        retStr += string.Format(",{0}:{1}", "ExpAMSSEQ", amsSeq.ExpAMS.AmsElement.ListToString(InternalExt.EnumerableExtExp.CsvOptions.CollectionElements2LinesOnly));
                        // StreamWriter's NewLine defaults to Environment.NewLine, so the replace
                        // below turns this break, and any break inside the element list, into an
                        // underscore and the row stays one line.
                        retStr += sw.NewLine + "AMS Validation Method Log = ";
                        retStr = retStr + amsSeq.ErrorTrace.Replace("\n", "_");
                        if (retStr.Contains(Environment.NewLine))
                        {
                            retStr = retStr.Replace(Environment.NewLine, "_");
                        }
                        amsStrLog += retStr;
                        // Rows are numbered from 0 in list order, independently of AmsIndex.
                        sw.WriteLine((seqMancnt++) + "," + amsStrLog);
                    }
                    // The closing row gives local time as MM/dd/yyyy hh:mm:ss.fff on a 12-hour
                    // clock, and the elapsed TimeSpan in constant format, e.g. 00:00:01.2500000
                    // for 1.25 seconds.
                    sw.WriteLine(DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff:", CultureInfo.InvariantCulture)
                        + "," + time.ToString("c", CultureInfo.InvariantCulture));
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, "AMS generator -> writeToCSV " + ex.ToString(), DebLogIdentifier.GRLDEBUG);
            }
        }//Method ends

        /// <summary>
        /// Sets AmsIndex to the list count before adding, so it equals the sequence's position at
        /// insertion. A null sequence is ignored.
        /// </summary>
        public void AddAMSToList(AtomicMessageSequence ams)
        {
            if (ams != null)
            {
                ams.UpdateAMSIndex(LstAMS.Count);
                LstAMS.Add(ams);
            }
        }//Method ends

        /// <summary>
        /// Adds the sequences in order through the single-item overload, so their numbering
        /// continues from the current count.
        /// </summary>
        public void AddAMSToList(List<AtomicMessageSequence> amsLst)
        {
            if (amsLst != null)
            {
                for (int i = 0; i < amsLst.Count; i++)
                {
                    AddAMSToList(amsLst[i]);
                }
            }
        }//Method ends
    }//Klass ends

    /// <summary>
    /// Assigns spec revisions to sequence elements, to their chunk details and to the messages they
    /// point to, through AMSValidator.
    /// </summary>
    class AMSValidationEngine
    {
        public AMSValidationEngine()
        { }

        public void ExecuteAMSValidation(AtomicMessageSequence ams)
        {
            try
            {
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, "ExecuteAMSValidation : " + ex.ToString(), DebLogIdentifier.AMS);
            }
        }

        public void ValTimeDiff(AtomicMessageSequence ams)
        {
            try
            {
                if (ams != null)
                {
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, "ValTimeDiff : " + ex.ToString(), DebLogIdentifier.AMS);
            }
        }

        /// <summary>
        /// Walks the sequences in order, carrying one current revision that starts at PD_3_0. A
        /// revision decoded from a header stays in effect for later sequences, which then take the
        /// PD_1_0, PD_2_0 or default case and get it applied from element 0. That lasts until a
        /// hard reset, or a chunk or SOPs message between two sequences, resets it to PD_3_0. Under
        /// PD_3_0, only power negotiations and tester-initiated SOP1 sequences are decoded and
        /// updated.
        /// </summary>
        public void AMSValidator(List<AtomicMessageSequence> seqLst, List<PDMessage> msgLst)
        {
            try
            { 
                if (seqLst != null)
                {
                    SpecificationRevision_PD specRev = SpecificationRevision_PD.PD_3_0;
                    AtomicMessageSequence LstAmsSeq = new AtomicMessageSequence();
                    for (int i = 0; i < seqLst.Count; i++)
                    {
                        AtomicMessageSequence ams = seqLst[i];
                        PDMessage msgBetweenSequences = null;
                        if (i != 0)
                        {
                            // The gap runs from the previous sequence's stop index to the current
                            // start index, with both ends excluded. It starts from the previous
                            // start index instead when the previous sequence has no name.
                            int StInd = seqLst[i - 1].GlobalSpIndex;
                            if (seqLst[i - 1].m_AMSName == AMSName.NONE)
                                StInd = seqLst[i - 1].GlobalStIndex;
                            int SpInd = seqLst[i].GlobalStIndex;
                            msgBetweenSequences = msgLst.Find(x => (x.msgType == MsgType.CHUNKSOURCESINK || x.msgType == MsgType.SOPsMsgs) && (x.ActualGlobalIndex > StInd && x.ActualGlobalIndex < SpInd));
                        }
                        if (msgBetweenSequences != null || ams.m_AMSName == AMSName.Hard_Reset)
                            specRev = SpecificationRevision_PD.PD_3_0;//in case of soft rst or hard rst reset specrev to 3.0 always
                        switch (specRev)
                        {
                            case SpecificationRevision_PD.PD_1_0:
                                UpdateSpecRev(0, specRev, ams, msgLst);
                                break;
                            case SpecificationRevision_PD.PD_2_0:
                                UpdateSpecRev(0, specRev, ams, msgLst);
                                break;
                            case SpecificationRevision_PD.PD_3_0:
                                if (ams.m_AMSName == AMSName.Power_Negotiation)
                                {
                                    // The first tester SrcCap or Req element supplies the
                                    // revision. UpdateSpecRev starts at k, so earlier elements
                                    // keep their revision.
                                    int k = ams.ExpAMS.AmsElement.FindIndex(x => x.IsTesterMsg == true && (x.ReqMsgType == MsgType.SrcCap || x.ReqMsgType == MsgType.Req));
                                    if (k >= 0)
                                    {
                                        AMSElement ele = ams.ExpAMS.AmsElement[k];
                                        if (ele.ObtainedPDMsgIndex >= 0)
                                        {
                                            PDMessage msg = msgLst[ele.ObtainedPDMsgIndex];
                                            // The header's spec revision field is decoded and cast
                                            // straight to SpecificationRevision_PD, and becomes
                                            // the carried revision.
                                            uint DecSpecRev = UsbPDHelper.GetHeaderDetails(msg.Header, msg.sopType, msg.msgType).GetPDOElement(PDOEnum.SpecificRevision).ParamValue;
                                            specRev = (SpecificationRevision_PD)DecSpecRev;
                                            UpdateSpecRev(k, specRev, ams, msgLst);
                                        }
                                        else
                                            specRev = SpecificationRevision_PD.PD_3_0;
                                    }
                                    else
                                        specRev = SpecificationRevision_PD.PD_3_0;
                                }
                                else
                                {
                                    //just for capture of longer length of char report as table
                                    if (ams.SopType == SOP_TYPE.SOP1 && ams.BIsTesterInit.Value)
                                    {
                                        // The first element's message supplies the revision, which
                                        // is then applied from element 0 and carried forward.
                                        PDMessage msg = msgLst[ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                                        uint DecSpecRev = UsbPDHelper.GetHeaderDetails(msg.Header, msg.sopType, msg.msgType).GetPDOElement(PDOEnum.SpecificRevision).ParamValue;
                                        specRev = (SpecificationRevision_PD)DecSpecRev;
                                        UpdateSpecRev(0, specRev, ams, msgLst);
                                    }
                                }
                                break;
                            default:
                                {
                                    UpdateSpecRev(0, specRev, ams, msgLst);
                                    break;
                                }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, "AMSValidator : " + ex.ToString(), DebLogIdentifier.AMS);
            }
        }

        /// <summary>
        /// Applies the revision from StInd onward to the sequence's own elements and to those of
        /// each direct child, using the same StInd for the children. Grandchildren are not visited.
        /// </summary>
        private static void UpdateSpecRev(int StInd, SpecificationRevision_PD PktDecSpecRev, AtomicMessageSequence CurrSeq, List<PDMessage> msgLst)
        {
            try
            {
                UpdateSpecRevForCurrAMSEle(StInd, PktDecSpecRev, CurrSeq, msgLst);
                for (int childCnt = 0; childCnt < CurrSeq.ChildAMSLst.Count; childCnt++)
                {
                    UpdateSpecRevForCurrAMSEle(StInd, PktDecSpecRev, CurrSeq.ChildAMSLst[childCnt], msgLst);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, "UpdateSpecRev : " + ex.ToString(), DebLogIdentifier.AMS);
            }
        }

        /// <summary>
        /// Sets the revision on each element from StInd to the end, on the message that element
        /// obtained, and on each of its chunk details and their messages. Element messages are
        /// updated for any index from 0, chunk messages only for indices above 0.
        /// </summary>
        private static void UpdateSpecRevForCurrAMSEle(int StInd, SpecificationRevision_PD PktDecSpecRev, AtomicMessageSequence CurrSeq, List<PDMessage> msgLst)
        {
            for (int i = StInd; i < CurrSeq.ExpAMS.AmsElement.Count; i++)
            {
                AMSElement ele = CurrSeq.ExpAMS.AmsElement[i];
                ele.SpecRev = PktDecSpecRev;
                if (ele.ObtainedPDMsgIndex >= 0)
                    msgLst[ele.ObtainedPDMsgIndex].SpecRevAlgn = PktDecSpecRev;
                SpecificationRevision_PD chnkSpecRev = ele.SpecRev;
                for (int k = 0; k < ele.ChunkDetails.Count; k++)
                {
                    ChunkDetails chunkEle = ele.ChunkDetails[k];
                    chunkEle.SpecRev = chnkSpecRev;
                    if (chunkEle.ObtPDMsgIndex > 0)
                    {
                        msgLst[chunkEle.ObtPDMsgIndex].SpecRevAlgn = PktDecSpecRev;
                    }
                }
            }

        }
    }// Klass ends
}
