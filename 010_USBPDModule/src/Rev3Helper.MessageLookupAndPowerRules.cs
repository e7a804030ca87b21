/*
 * Grades captured USB PD message traces: how a device answers a tester-sent VCONN swap, locating
 * messages or VDM replies by type, sender, SOP and occurrence, deriving PDO lists and a PDO
 * transition order from the device's Source_Cap, averaging CC-line samples after a message,
 * checking advertised PDOs against power tiers read from the VIF, and timing the gap between two
 * messages. The three search helpers (Get_PDMessage, Get_VDM_Message, Get_MessageIndex) share one
 * convention: a matching entry is skipped when the next entry has the same type or VDM command, so
 * only the last of such a run is taken, and an occurrence index picks the nth run. Grading methods
 * report through the PDTestResult passed in, via UpdateTestResult and UpdateTestDesc. Every method
 * catches its own exceptions, logs them and falls back to null, -1, 0 or no verdict.
 * GetPDO_TransSequnce builds on GetPDOList_SrcPkt, and CheckVconnSwap calls Get_PDMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;
using BeltaRex;

namespace USB_PDModule
{
    public partial class Rev3Helper
    {
        #region Check Vconn_Swap

        /// <summary>
        /// Checks the DUT response to the VCONN swap message
        /// </summary>
        /// <param name="msgList"></param>
        /// <param name="testObj"></param>
        public void CheckVconnSwap(PDTestResult testObj, List<PDMessage> Msglist, bool bVconnSupport)
        {
            // The whole list is scanned, and every tester-sent Vconn_Swap found starts its own
            // evaluation, so a list with several swaps updates the result several times. The
            // expected shape after the swap is a GoodCRC followed by the device's reply.
            // bVconnSupport decides whether Accept or Reject is the passing reply, and
            // Not_Supported passes either way.
            try
            {
                // bisTesterMsg_SrcCap records that at least one tester Vconn_Swap was seen, and it
                // drives the Warning issued after the loop.
                bool bisTesterMsg_SrcCap = false, bisDutMsg_VconnSwap = false;
                for (int j = 0; j < Msglist.Count; j++)
                {
                    if (Msglist[j].msgType == MsgType.Vconn_Swap && Msglist[j].IsTesterMsg)
                    {
                        bisTesterMsg_SrcCap = true;
                        // Advancing j here moves the cursor onto the entry after the swap. The for
                        // loop's own increment then moves past whatever was examined, so those
                        // entries are not retested as the start of a new swap.
                        ++j;
                        if (j < Msglist.Count)
                        {
                            if (Msglist[j].msgType == MsgType.Vconn_Swap)
                            {
                                // When the swap is immediately repeated, this swap is left without
                                // a verdict and the loop resumes two entries later, so the repeat
                                // is not treated as a new starting swap.
                                continue;
                            }
                            // The packet details of whatever directly follows the swap are
                            // attached to the result before it is classified.
                            testObj.MapPacketDetails(Msglist[j], testObj, null);

                            // Only a GoodCRC right after the swap leads on to grading the device's
                            // reply in the entry after it; any other message is graded on its own
                            // further down.
                            if (Msglist[j].msgType == MsgType.GoodCRC)
                            {
                                ++j;
                                if(j < Msglist.Count)
                                {
                                    if(Msglist[j].msgType == MsgType.Ping)
                                    {
                                        // A Ping after the GoodCRC is passed over without a
                                        // verdict, and scanning continues from the entry after it.
                                        bisDutMsg_VconnSwap = true;
                                        continue;
                                    }
                                    else if (bVconnSupport)
                                    {
                                        // The device declares VCONN swap support. Accept passes,
                                        // Not_Supported passes with a note, Reject fails, Wait or
                                        // Soft_Reset gives a Warning asking for a rerun, and any
                                        // other reply fails.
                                        if (Msglist[j].msgType == MsgType.Accept)
                                        {
                                            testObj.UpdateTestResult(TestResult.Pass);
                                        }
                                        else if (Msglist[j].msgType == MsgType.Not_Supported)
                                        {
                                            testObj.UpdateTestResult(TestResult.Pass);
                                            testObj.UpdateTestDesc("DUT SENT Not supported message for VCONN swap message", -1);
                                        }
                                        else if (Msglist[j].msgType == MsgType.Reject)
                                        {
                                            testObj.UpdateTestResult(TestResult.Fail);
                                            testObj.UpdateTestDesc("DUT rejected VCONN swap message", -1);
                                        }
                                        else if (Msglist[j].msgType == MsgType.Wait || Msglist[j].msgType == MsgType.Soft_Reset)
                                        {

                                            testObj.UpdateTestResult(TestResult.Warning);
                                            testObj.UpdateTestDesc("DUT sent" + Msglist[j].msgType.DeclaredName() + " message. Please rerun the test", -1);
                                        }
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.Fail);
                                            testObj.UpdateTestDesc("DUT sent unexpected message: " + Msglist[j].msgType.DeclaredName(), -1);
                                        }
                                    }
                                    else
                                    {
                                        // The device does not declare support, so the pass and
                                        // fail roles of Accept and Reject are swapped relative to
                                        // the supported branch; the other replies are handled the
                                        // same way.
                                        if (Msglist[j].msgType == MsgType.Reject)
                                        {
                                            testObj.UpdateTestResult(TestResult.Pass);
                                        }
                                        else if (Msglist[j].msgType == MsgType.Not_Supported)
                                        {
                                            testObj.UpdateTestResult(TestResult.Pass);
                                            testObj.UpdateTestDesc("DUT SENT Not supported message for VCONN swap message", -1);
                                        }
                                        else if (Msglist[j].msgType == MsgType.Accept)
                                        {
                                            //Accept means fail for this case
                                            testObj.UpdateTestResult(TestResult.Fail);
                                            testObj.UpdateTestDesc("DUT accepted VCONN swap message", -1);
                                        }
                                        else if (Msglist[j].msgType == MsgType.Wait || Msglist[j].msgType == MsgType.Soft_Reset)
                                        {
                                            testObj.UpdateTestResult(TestResult.Warning);
                                            testObj.UpdateTestDesc("DUT sent" + Msglist[j].msgType.DeclaredName() + " message. Please rerun the test", -1);
                                        }
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.Fail);
                                            testObj.UpdateTestDesc("DUT sent unexpected message: " + Msglist[j].msgType.DeclaredName(), -1);
                                        }
                                    }
                                }
                                else
                                {
                                    // The GoodCRC was the last captured entry, so there is no
                                    // reply to grade.
                                    testObj.UpdateTestResult(TestResult.Fail);
                                    testObj.UpdateTestDesc("DUT does not respond for data role swap message", -1);
								}
							}
                            else if (Msglist[j].msgType == MsgType.Wait || Msglist[j].msgType == MsgType.Soft_Reset)
                            {
                                // The entry after the swap is not a GoodCRC. Wait or Soft_Reset
                                // there is treated as an inconclusive capture rather than a device
                                // failure.
                                testObj.UpdateTestResult(TestResult.Warning);
                                testObj.UpdateTestDesc("DUT sent" + Msglist[j].msgType.DeclaredName() + " message. Please rerun the test", -1); ;
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("DUT sent unexpected message: " + Msglist[j].msgType.DeclaredName(), -1);
                            }
                        }
                        else
                        {
                            // The swap itself was the last captured entry.
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("DUT does not respond for data role swap message", -1);

                            // Searches the list with Get_PDMessage for a DR_Swap described by this
                            // ValidateMsgSeq and, when one is found, attaches its packet details
                            // to the result.
                            ValidateMsgSeq vms = new ValidateMsgSeq(MsgType.DR_Swap, true, 0, SOP_TYPE.Sop, 0);
                            PDMessage timeoutMsg = Get_PDMessage(Msglist, vms);
                            if (timeoutMsg != null)
                                testObj.MapPacketDetails(timeoutMsg, testObj, null);
                        }
                    }
                }

                // No tester Vconn_Swap was found anywhere in the list, so the capture is reported
                // as unusable rather than the device as failing.
                if (!bisTesterMsg_SrcCap)
                {
                    testObj.UpdateTestResult(TestResult.Warning);
                    testObj.UpdateTestDesc("Could not capture the message, Re-run the test.", -1);
                }
            }
            catch (Exception ec_)
            {
                // Exceptions are only logged, and the result keeps whatever verdict was set before
                // the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debuger_Default, "Rev3Helper : CheckVconnSwap() -> ", ec_);
            }
        } 
        #endregion

        #region Power Rules

        /// <summary>
        /// Works in two phases: phase one locates an optional anchor described by testerinitmsg,
        /// and phase two searches forward from that anchor for the entry matching Getmsgtype's
        /// type, sender flag and SOP. The SOP used for filtering comes from the two ValidateMsgSeq
        /// objects. Returns null when nothing matches, when the anchor is never found, or on
        /// exception.
        /// </summary>
        public PDMessage Get_PDMessage(List<PDMessage> msglist, ValidateMsgSeq Getmsgtype, SOP_TYPE soptyp = SOP_TYPE.Sop, ValidateMsgSeq testerinitmsg = null, int startIndex = 0)
        {
            PDMessage usmsg = null;
            try
            {
                // ioccurrence counts the anchor runs already passed. ifnd counts the target
                // matches already passed and is used only when there is no anchor.
                int ioccurrence = 0;
                int ifnd = 0;
                bool istart = false;
                int i_istart_Ind = 0;
                // With an anchor, the start is the last entry of the (iOccurnInd+1)th run of
                // matching anchors. Example: iOccurnInd is 1 and anchors sit at 2, 3 and 8. Index
                // 2 is skipped because 3 repeats its type, 3 counts as occurrence 0, and 8 becomes
                // the start.
                for (int anchorInd = startIndex; anchorInd < msglist.Count; anchorInd++)
                {
                    if (testerinitmsg != null)
                    {
                        if (msglist[anchorInd].msgType == testerinitmsg.MsgTyp && msglist[anchorInd].IsTesterMsg == testerinitmsg.IstesterMsg && msglist[anchorInd].sopType == testerinitmsg.soptype)
                        {
                            // A following entry of the same type marks this one as a repeat. Only
                            // the neighbour's type is compared, not its sender or SOP.
                            if ((anchorInd + 1 < msglist.Count) && (msglist[anchorInd + 1].msgType == testerinitmsg.MsgTyp))
                                continue;

                            if (ioccurrence < testerinitmsg.iOccurnInd) ioccurrence++;
                            else
                            {
                                istart = true;
                                i_istart_Ind = anchorInd;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Without an anchor the search simply starts at startIndex.
                        istart = true;
                        i_istart_Ind = startIndex;
                        break;
                    }

                }
                // If the anchor was never found, istart stays false, this loop matches nothing and
                // null is returned. The search range includes the anchor entry itself.
                for (int msgInd = i_istart_Ind; msgInd < msglist.Count; msgInd++)
                {
                    if (istart && msglist[msgInd].msgType == Getmsgtype.MsgTyp && msglist[msgInd].IsTesterMsg == Getmsgtype.IstesterMsg && msglist[msgInd].sopType == Getmsgtype.soptype)
                    {
                        // Only the neighbour's type decides here, so a run of same-type entries
                        // yields its last entry.
                        if(msgInd + 1 < msglist.Count && (msglist[msgInd + 1].msgType == Getmsgtype.MsgTyp && msglist[msgInd].IsTesterMsg == Getmsgtype.IstesterMsg))
                            continue;

                        // Occurrence skipping applies only when there is no anchor. With an
                        // anchor, the first match after it is returned and Getmsgtype's iOccurnInd
                        // plays no part.
                        if (testerinitmsg == null)
                            if (ifnd < Getmsgtype.iOccurnInd)
                            {
                                ifnd++;
                                continue;
                            }
                        usmsg = msglist[msgInd];
                        // The returned message carries its position in the list in MsgInd, so
                        // callers can continue searching from there.
                        usmsg.MsgInd = msgInd;
                        break;
                    }

                }
            }
            catch (System.Exception ex)
            {
                usmsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debuger_Default, "Rev3Helper-> Get_PDMessage()" + ex, DebLogIdentifier.None);
            }
            return usmsg;
        }

        #endregion

        #region Source Tests

        /// <summary>
        /// Returns the VDM message 
        /// </summary>
        /// <param name="msglist"></param>
        /// <param name="sVDMType"></param>
        /// <param name="soptyp"></param>
        /// <param name="istesterInitiatorMsg"></param>
        /// <returns></returns>
        public PDMessage Get_VDM_Message(List<PDMessage> msglist, ValidateMsgSeq GetVDMtype, SOP_TYPE soptyp = SOP_TYPE.Sop, ValidateMsgSeq testerinitmsg = null, int iStartIndex = 0)
        {
            // Uses a single pass that tests both anchor and target on every entry. Finding the
            // anchor (testerinitmsg.VdmInt, sender flag, soptyp) switches istart on, and it stays
            // on. From then on, the first entry matching GetVDMtype's VDM command, command type
            // VdmResp, sender flag and soptyp is returned. Because both tests run on the same
            // entry, an anchor that also fits the target can itself be returned.
            PDMessage usmsg = null;
            try
            {
                int ioccurrence = 0;
                bool istart = false;
                int ifnd = 0;
                // Unlike Get_PDMessage, the SOP filter for both the anchor and the target here is
                // the soptyp argument.
                for (int msgInd = iStartIndex; msgInd < msglist.Count; msgInd++)
                {
                    //Find the starting point of VDM messages, VDM Request by tester
                    if (testerinitmsg != null)
                    {
                        if (msglist[msgInd].vdmCmd == testerinitmsg.VdmInt && msglist[msgInd].IsTesterMsg == testerinitmsg.IstesterMsg && msglist[msgInd].sopType == soptyp)
                        {
                            // A repeated VDM command in the next entry defers the anchor to the
                            // last entry of the run. This continue also skips the target test for
                            // the current entry.
                            if (msgInd + 1 < msglist.Count && msglist[msgInd + 1].vdmCmd == testerinitmsg.VdmInt) continue;
                            if (ioccurrence < testerinitmsg.iOccurnInd) ioccurrence++;
                            else
                            {
                                istart = true;
                            }
                        }
                    }
                    else
                    {
                        istart = true;
                    }

                    if (istart && msglist[msgInd].vdmCmd == GetVDMtype.VdmInt && msglist[msgInd].IsTesterMsg == GetVDMtype.IstesterMsg && msglist[msgInd].sopType == soptyp && msglist[msgInd].vdmCmdType == GetVDMtype.VdmResp)
                    {

                        // As with anchors, a target followed by the same VDM command is passed
                        // over in favour of the later entry.
                        if (msgInd + 1 < msglist.Count && msglist[msgInd + 1].vdmCmd == GetVDMtype.VdmInt) continue;

                        // Target occurrences are skipped only when there is no anchor, matching
                        // the rule in Get_PDMessage.
                        if (testerinitmsg == null)
                            if (ifnd < GetVDMtype.iOccurnInd)
                            {
                                ifnd++;
                                continue;
                            }

                        usmsg = msglist[msgInd];
                        usmsg.MsgInd = msgInd;
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                usmsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debuger_Default, "Rev3Helper-> Get_PDMessage()" + ex, DebLogIdentifier.None);
            }
            return usmsg;
        }

        /// <summary>
        /// Gives the PDO List of Source_Cap Packet
        /// </summary>
        /// <param name="msgList"></param>
        /// <returns></returns>
        public List<PsTestSelection> GetPDOList_SrcPkt(List<PDMessage> msgList)
        {
            // Takes the first Src_Cap sent by the device (not the tester) and converts it with
            // ModuleHelper.GetPDO_SrcList. Returns an empty list when no Src_Cap was captured and
            // null when an exception occurs, so callers must handle both cases.
            List<PsTestSelection> pdcTst = new List<PsTestSelection>();
            try
            {
                bool bcapFound = false;
                PDMessage SrcCap = new PDMessage();
                for (int i = 0; i < msgList.Count; i++)
                {
                    if (msgList[i].msgType == MsgType.Src_Cap && !msgList[i].IsTesterMsg)
                    {
                        bcapFound = true;
                        SrcCap = msgList[i];
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debuger_Info, "SourceCap PDO data is " + SrcCap.MsgDesc + ".", DebLogIdentifier.None);
                        break;
                    }
                }
                if (bcapFound)
                {
                    pdcTst = ModuleHelper.GetPDO_SrcList(SrcCap);
                }
            }
            catch (System.Exception ex)
            {
                pdcTst = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debuger_Default, "Rev3Helper-> GetPDOList_SrcPkt()" + ex, DebLogIdentifier.None);
            }

            return pdcTst;
        }
        /// <summary>
        /// Get the PDO Transition secession(5V->9V),(5V->12V),(5V->20V),(5V->9V)...
        /// </summary>
        /// <param name="msgList">Messages list</param>
        /// <returns></returns>
        public List<PsTestSelection> GetPDO_TransSequnce(List<PDMessage> msgList)
        {
            // Builds a visiting order in which each ordered pair of distinct PDOs appears exactly
            // once as consecutive entries, ending back at the first PDO. For PDOs A, B, C the
            // result is A,B,A,C,B,C,A, which gives A→B, B→A, A→C, C→B, B→C and C→A. With n PDOs
            // the result has n(n-1)+1 entries.
            List<PsTestSelection> pdoTstSeq = new List<PsTestSelection>();
            try
            {
                List<PsTestSelection> PDOlist = new List<PsTestSelection>();
                PDOlist = GetPDOList_SrcPkt(msgList);
                // Each block i visits every later PDO j and returns to i between visits. The
                // exception is after the last PDO, whose successor is the next block's start; that
                // boundary step supplies the transitions out of the last PDO.
                for (int i = 0; i < PDOlist.Count - 1; i++)
                {
                    pdoTstSeq.Add(PDOlist[i]);
                    for (int j = i + 1; j < PDOlist.Count; j++)
                    {
                        pdoTstSeq.Add(PDOlist[j]);
                        if (!(j == PDOlist.Count - 1)) pdoTstSeq.Add(PDOlist[i]);
                    }
                }
                // This is the closing step from the last PDO back to the first. With one PDO the
                // loops do nothing and the result is just that PDO. With none, indexing throws,
                // the exception is caught and null is returned; this also happens when
                // GetPDOList_SrcPkt found no Src_Cap or returned null.
                pdoTstSeq.Add(PDOlist[0]);
            }
            catch (System.Exception ex)
            {
                pdoTstSeq = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debuger_Default, "Rev3Helper-> GetPDO_TransSequnce()" + ex, DebLogIdentifier.None);
            }

            return pdoTstSeq;
        }
        /// <summary>
        /// Get the PDO Transition secession(5V->9V),(5V->12V),(5V->20V),(5V->9V)...
        /// </summary>
        /// <param name="msgList">Messages list</param>
        /// <returns></returns>
        public List<PsTestSelection> GetPDO_TransSequnce(List<PsTestSelection> pdoList)
        {
            // Applies the same ordering as the message-list overload to a PDO list the caller
            // already holds. A null or empty list ends in the caught exception and a null result.
            List<PsTestSelection> pdoTstSeq = new List<PsTestSelection>();
            try
            {
                List<PsTestSelection> PDOlist = pdoList;
                for (int i = 0; i < PDOlist.Count - 1; i++)
                {
                    pdoTstSeq.Add(PDOlist[i]);
                    for (int j = i + 1; j < PDOlist.Count; j++)
                    {
                        pdoTstSeq.Add(PDOlist[j]);
                        if (!(j == PDOlist.Count - 1)) pdoTstSeq.Add(PDOlist[i]);
                    }
                }
                pdoTstSeq.Add(PDOlist[0]);
            }
            catch (System.Exception ex)
            {
                pdoTstSeq = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debuger_Default, "Rev3Helper-> GetPDO_TransSequnce()" + ex, DebLogIdentifier.None);
            }

            return pdoTstSeq;
        }

        /// <summary>
        /// collect the Cc line signal samples after the EOP. returns  the average value after capturing the signal
        /// </summary>
        /// <param name="objccline"></param>
        /// <param name="CheckAftermsg"></param>
        /// <param name="rpvalue"></param>
        /// <returns></returns>
        public double GetRpAssertionValue(PDProtocolDecode objccline, MsgType CheckAftermsg, ControllerConfigEnum rpvalue)
        {
            // Takes the first message of type CheckAftermsg from either sender. The entry after it
            // marks where sampling begins (its stop index), and the entry after that, if present,
            // bounds the gap. Returns 0 when nothing follows CheckAftermsg, when no sample was
            // read, or on exception.
            double dbRpValue = 0;
            try
            {
                PDMessage getrpaftermsg = null;
                PDMessage getrpbeforemsg = null;
                for (int i = 0; i < objccline.MsgList.Count; i++)
                {
                    if (objccline.MsgList[i].msgType == CheckAftermsg)
                    {
                        if (i + 1 < objccline.MsgList.Count)
                            getrpaftermsg = objccline.MsgList[i + 1];
                        if (i + 2 < objccline.MsgList.Count)
                            getrpbeforemsg = objccline.MsgList[i + 2];
                        break;
                    }
                }
                if (getrpaftermsg != null)
                {
                    // All positions here are sample indices taken from the messages' stop and
                    // start indices, compared against the signal's RecordLength.
                    double itimeintval = getrpaftermsg.dStopIndex;
                    double rec_index = itimeintval;
                    double dbsum = 0;
                    // With no later message, the start point is pushed (1/SampleInterval)*1e-4
                    // samples past the stop index. For example, a SampleInterval of 1e-8 gives
                    // 10000 samples.
                    if (getrpbeforemsg == null)
                        itimeintval += ((1 / objccline.m_CCLine.SampleInterval) * 1e-4);
                    else
                    {
                        // Otherwise the start point is the middle of the idle gap. For example, a
                        // stop at 20000 and a next start at 60000 put the start at 40000.
                        double dbavgvalues = (getrpbeforemsg.dStartIndex - rec_index) / 2;
                        itimeintval += dbavgvalues;
                    }
                    // A start point beyond the recording is pulled back to halfway between the
                    // stop index and the end of the record.
                    if (itimeintval >= objccline.m_CCLine.Signal.RecordLength)
                    {
                        itimeintval = rec_index + ((objccline.m_CCLine.Signal.RecordLength - rec_index) / 2);
                    }
                    dbsum = 0;
                    // The averaging window is a tenth of the no-follower offset,
                    // (1/SampleInterval)*1e-5 samples. For example, a SampleInterval of 1e-8 gives
                    // 1000 samples.
                    var dbintValues = (1 / objccline.m_CCLine.SampleInterval) * 0.00001;
                    Int32 isamples = 0;
                    // j starts at the truncated start point and runs while it is below the start
                    // plus the window. An integral start of 40000 therefore reads 1000 samples,
                    // while 40000.5 reads 1001. Reading stops at the record end, and isamples
                    // counts what was actually read.
                    for (Int64 j = (Int64)(itimeintval); j < itimeintval + dbintValues; j++)
                    {
                        if (j >= objccline.m_CCLine.Signal.RecordLength) break;
                        dbsum += objccline.m_CCLine.Signal.GetSafeData(j);
                        isamples++;
                    }

                    // This guards the division for the case where the whole window lay past the
                    // end of the record.
                    if (isamples > 0)
                        dbRpValue = (dbsum / isamples);
                }
            }
            catch (System.Exception ex)
            {
                dbRpValue = 0;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debuger_Default, "Rev3Helper-> ValidateRpValue()" + ex, DebLogIdentifier.None);
            }
            return dbRpValue;
        }

        /// <summary>
        /// Use to get the index of the message 
        /// </summary>
        /// <param name="msglist"></param>
        /// <param name="Getmsgtype"></param>
        /// <param name="soptyp"></param>
        /// <returns></returns>
        public int Get_MessageIndex(List<PDMessage> msglist, ValidateMsgSeq Getmsgtype, SOP_TYPE soptyp = SOP_TYPE.Sop)
        {
            // Returns the list index of the (iOccurnInd+1)th match, with repeats collapsed to the
            // last entry of each run, or -1 when there is none or on exception. Example: matches
            // at 4, 5 and 9 with iOccurnInd 1. Index 4 is skipped because 5 repeats it, 5 counts
            // as the first match, and 9 is returned. Unlike Get_PDMessage there is no anchor, SOP
            // comes from soptyp, and MsgInd is not set.
            int usmsgInd = -1;
            try
            {
                int ifnd = 0;
                for (int msgInd = 0; msgInd < msglist.Count; msgInd++)
                {
                    // IsVDMmsg_Validating chooses between matching on message type and matching on
                    // VDM command plus VDM command type.
                    if (!Getmsgtype.IsVDMmsg_Validating)
                    {
                        if (msglist[msgInd].msgType == Getmsgtype.MsgTyp && msglist[msgInd].sopType == soptyp && msglist[msgInd].IsTesterMsg == Getmsgtype.IstesterMsg)
                        {
                            if (msgInd + 1 < msglist.Count && msglist[msgInd + 1].msgType == Getmsgtype.MsgTyp)
                                continue;

                            if (ifnd < Getmsgtype.iOccurnInd)
                            {
                                ifnd++;
                                continue;
                            }
                            usmsgInd = msgInd;
                            break;

                        }
                    }
                    else
                    {
                        if (msglist[msgInd].vdmCmd == Getmsgtype.VdmInt && msglist[msgInd].vdmCmdType == Getmsgtype.VdmResp && msglist[msgInd].sopType == soptyp && msglist[msgInd].IsTesterMsg == Getmsgtype.IstesterMsg)
                        {
                            // In VDM mode, a run is defined by the next entry sharing both the VDM
                            // command and the command type.
                            if (msgInd + 1 < msglist.Count && msglist[msgInd + 1].vdmCmd == Getmsgtype.VdmInt && msglist[msgInd + 1].vdmCmdType == Getmsgtype.VdmResp)
                                continue;
                            if (ifnd < Getmsgtype.iOccurnInd)
                            {
                                ifnd++;
                                continue;
                            }
                            usmsgInd = msgInd;
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                usmsgInd = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debuger_Default, "Rev3Helper-> Get_MessageIndex()" + ex, DebLogIdentifier.None);
            }
            return usmsgInd;
        }
        /// <summary>
        /// Identifies the each PDO reading based on the voltage value.(Ex: for 5V, expected current will be less than equal to 3A).
        /// </summary>
        /// <param name="srccap">Source Cap Message </param>
        /// <returns>Returns pass or fault. If at least one validation fails in testing then returns fail</returns> 
        public void Power_Rules(PDTestResult testobj, PDMessage srccap, bool bIsAPDOValidation = true)
        {
            // Reads the maximum source power from the loaded VIF, sorts each advertised PDO into
            // fixed or programmable power bands, and then requires the PDOs expected for the tier
            // that maximum falls in. If the VIF is not loaded the verdict is Warning. If the VIF
            // element status check fails, this method sets no verdict itself. Otherwise the result
            // is Pass unless some rule appended a failure message.
            try
            {
                if (!ModuleHelper.IsVIFLoaded)
                {
                    testobj.UpdateTestResult(TestResult.Warning);
                    testobj.UpdateTestDesc("Could not find VI file, Import VI file and re-run.", -1);
                    return;
                }
                VIFElementClass measelement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Src_VbusC1MeasPwrMax);
                bool bstatus = ModuleHelper.TryGetVIFElementStatus_New(measelement, testobj, USB_PD_Module_C2_Enums.Src_VbusC1MeasPwrMax);
                if (bstatus)
                {
                    // dbmaxpwr_W only selects which tier is checked at the end; sorting PDOs into
                    // bands uses each PDO's own voltage and current.
                    double dbmaxpwr_W = measelement.DecodedVal;
                    List<PsTestSelection> PDOlist = ModuleHelper.GetPDO_SrcList(srccap);
                    // Each bRes flag records that some PDO met that band's power window, whereas
                    // each MinVolt flag records a failure.
                    bool bRes_5v = false, bRes_5v_3a = false;
                    bool bRes_9v = false, bRes_9v_2a = false;
                    bool bRes_12v = false;
                    bool bRes_15v = false, bRes_15v_3a = false;
                    bool bRes_20v = false, bRes_20v_5a = false;
                    bool bRes_5V_MinVolt = false, bRes_9V_MinVolt = false, bRes_15V_MinVolt = false, bRes_20V_MinVolt = false;
                    string sMsg = "";
                    TestResult tstres = TestResult.Warning;
                    // Tier ceilings in watts are 15, 27, 45 and 100. The round-off limits widen
                    // the nominal programmable voltages: up to 5.9 counts as 5V, up to 11 as 9V,
                    // up to 16 as 15V and up to 21 as 20V. A minimum voltage from 3 to 3.3 is
                    // accepted.
                    double dbMaxpwr_5v = 15, dbMaxpwr_9v = 27, dbMaxpwr_15v = 45, dbMaxpwr_20v = 100;
                    double RoundOff_low_lmt = 3, RoundOff_upp_lmt = 3.3, rndOff_5V = 5.9, rndOff_9V = 11, rndOff_15V = 16, rndOff_20V = 21;
                    bool bApdoExist = false;
                    // bApdoExist is true only when APDO validation is on and at least one
                    // programmable PDO is present. When it is false, the programmable requirements
                    // in the tier checks are waived.
                    for (int i = 0; i < PDOlist.Count; i++)
                    {
                        if(PDOlist[i].supplytype == PowerSupplyType.ProgrammableSupply & bIsAPDOValidation)
                        {
                            bApdoExist = true;
                        }
                    }
                        for (int i = 0; i < PDOlist.Count; i++)
                    {
                        // Programmable PDOs take this branch only when bIsAPDOValidation is true.
                        // Otherwise they fall through to the fixed branch and use their raw
                        // Voltage times Current.
                        if(PDOlist[i].supplytype == PowerSupplyType.ProgrammableSupply & bIsAPDOValidation)
                        {
                            double dbVolatge = PDOlist[i].Voltage;
                            double dbCurrent = PDOlist[i].Current;
                            double multiFacor = dbVolatge;
                            double dbMinVoltage = PDOlist[i].MinVoltage;
                            // The minimum voltage is rounded to one decimal, so 3.34 becomes 3.3
                            // and passes, while 3.36 becomes 3.4 and is flagged.
                            dbMinVoltage = Math.Round(dbMinVoltage, 1);
                            // Programmable power uses the nominal voltage of the band, not the
                            // PDO's maximum voltage. The first clause is true for any voltage, so
                            // this band covers everything up to 5.9. For example, 11V at 3A counts
                            // as 9 × 3 = 27 W. A voltage above 21 keeps its own value as the
                            // factor.
                            if ((dbVolatge >= RoundOff_low_lmt || dbVolatge <= RoundOff_upp_lmt) && dbVolatge <= rndOff_5V) multiFacor = 5;
                            else if (dbVolatge > rndOff_5V && dbVolatge <= rndOff_9V) multiFacor = 9;
                            else if (dbVolatge > rndOff_9V && dbVolatge <= rndOff_15V) multiFacor = 15;
                            else if (dbVolatge > rndOff_15V && dbVolatge <= rndOff_20V) multiFacor = 20;
                            double maxpower = multiFacor * dbCurrent;

                            // The band tests are not exclusive. A PDO can enter several bands,
                            // each of which needs power above the previous ceiling, and its
                            // minimum voltage is checked in every band it enters. For example, 11V
                            // at 3A (27 W) skips 5V because it is over 5.9, sets the 9V_Prog flag
                            // because 27 is above 15 and at most 27, and misses 15V because 27 is
                            // not above 27.
                            if ((dbVolatge >= RoundOff_low_lmt || dbVolatge <= RoundOff_upp_lmt) && dbVolatge <= rndOff_5V)// check for 5V_Prog,
                            {
                                if (maxpower <= dbMaxpwr_5v) { bRes_5v_3a = true; }
                                if (dbMinVoltage < RoundOff_low_lmt  || dbMinVoltage >RoundOff_upp_lmt) {
                                    bRes_5V_MinVolt = true;
                                }
                            }
                            if (dbVolatge > RoundOff_upp_lmt && dbVolatge <= rndOff_9V && (maxpower > dbMaxpwr_5v))//check for 9V_Prog
                            {
                                if (maxpower <= dbMaxpwr_9v) { bRes_9v_2a = true; }
                                if (dbMinVoltage < RoundOff_low_lmt || dbMinVoltage > RoundOff_upp_lmt)
                                {
                                    bRes_9V_MinVolt = true;
                                }

                            }
                            if (dbVolatge > RoundOff_upp_lmt && dbVolatge <= rndOff_15V && (maxpower > dbMaxpwr_9v))//check for 15V_Prog
                            {
                                if (maxpower <= dbMaxpwr_15v) { bRes_15v_3a = true; }
                                if (dbMinVoltage < RoundOff_low_lmt || dbMinVoltage > RoundOff_upp_lmt)
                                {
                                    bRes_15V_MinVolt = true;
                                }
                            }
                            if (dbVolatge > RoundOff_upp_lmt && dbVolatge <= rndOff_20V && (maxpower > dbMaxpwr_15v))//check for 20V_prog
                            {
                                if (maxpower <= dbMaxpwr_20v) { bRes_20v_5a = true; }
                                if (dbMinVoltage < RoundOff_low_lmt || dbMinVoltage > RoundOff_upp_lmt)
                                {
                                    bRes_20V_MinVolt = true;
                                }
                            }
                        }
                             
                        else
                        {
                            double dbVolatge = PDOlist[i].Voltage;
                            double dbCurrent = PDOlist[i].Current;
                            double maxpower = dbVolatge * dbCurrent;
                            // Fixed PDOs above 3A get wider windows that reach the next tier's
                            // ceiling. The voltage matches use exact equality on the stored
                            // values.
                            if (dbCurrent > 3)
                            {
                                // Because of how || groups here, any PDO over 3A with at most 27 W
                                // sets bRes_5v, whatever its voltage.
                                if ((dbVolatge == 5 && maxpower <= dbMaxpwr_5v) || maxpower <= dbMaxpwr_9v) { bRes_5v = true; }
                                if (dbVolatge == 9 && maxpower > dbMaxpwr_5v && maxpower <= dbMaxpwr_15v) { bRes_9v = true; }
                                if (dbVolatge == 12 && maxpower > dbMaxpwr_5v && maxpower <= dbMaxpwr_20v) { bRes_12v = true; }
                                if (dbVolatge == 15 && maxpower > dbMaxpwr_9v && maxpower <= dbMaxpwr_20v) { bRes_15v = true; }
                                if (dbVolatge > 15 && dbVolatge <= 20 && (maxpower > dbMaxpwr_15v && maxpower <= dbMaxpwr_20v)) { bRes_20v = true; }
                            }
                            else
                            {
                                // Up to 3A, 5V needs at most 15 W, 9V and 12V need 15–27 W, 15V
                                // needs 27–45 W, and anything above 15 up to 20 V needs 45–100 W,
                                // with each lower bound exclusive. For example, 9V at 3A is 27 W
                                // and sets bRes_9v, and 20V at 3A is 60 W and sets bRes_20v.
                                if (dbVolatge == 5 && maxpower <= dbMaxpwr_5v) { bRes_5v = true; }
                                if (dbVolatge == 9 && maxpower > dbMaxpwr_5v && maxpower <= dbMaxpwr_9v) { bRes_9v = true; }
                                if (dbVolatge == 12 && maxpower > dbMaxpwr_5v && maxpower <= dbMaxpwr_9v) { bRes_12v = true; }
                                if (dbVolatge == 15 && maxpower > dbMaxpwr_9v && maxpower <= dbMaxpwr_15v) { bRes_15v = true; }
                                if (dbVolatge > 15 && dbVolatge <= 20 && (maxpower > dbMaxpwr_15v && maxpower <= dbMaxpwr_20v)) { bRes_20v = true; }
                            }

                        }

                    }
                    // Minimum-voltage failures are reported whatever the VIF power tier is.
                    if (bRes_5V_MinVolt)
                    {
                        sMsg += "Power Rules: DUT failed to set Min voltage in between 3 to 3.3V for 5V Prog PDO.\n";
                        tstres = TestResult.Fail;
                    }
                    if (bRes_9V_MinVolt)
                    {
                        sMsg += "Power Rules: DUT failed to set Min voltage in between 3 to 3.3V  for 9V Prog PDO.\n";
                        tstres = TestResult.Fail;
                    }
                    if (bRes_15V_MinVolt)
                    {
                        sMsg += "Power Rules: DUT failed to set Min voltage in between 3 to 3.3V  for 15V Prog PDO.\n";
                        tstres = TestResult.Fail;
                    }
                    if (bRes_20V_MinVolt)
                    {
                        sMsg += "Power Rules: DUT failed to set Min voltage in between 3 to 3.3V  for 20V Prog PDO.\n";
                        tstres = TestResult.Fail;
                    }

                    // Only the tier containing the VIF maximum is checked, and tiers are
                    // cumulative, each also requiring the lower fixed voltages. For example, 60 W
                    // requires 5V, 9V, 15V and 20V fixed PDOs, plus a 20V_Prog PDO when bApdoExist
                    // is true. A maximum above 100 W matches no tier.
                    if (dbmaxpwr_W <= dbMaxpwr_5v)
                    {
                        if (!bRes_5v) { sMsg += "Power Rules: DUT failed to set 5V PDO.\n"; tstres = TestResult.Fail; };
                        if (!bRes_5v_3a & bApdoExist ) { sMsg += "Power Rules: DUT failed to set 5V_Prog PDO.\n"; tstres = TestResult.Fail; }
                    }
                    if (dbmaxpwr_W > dbMaxpwr_5v && dbmaxpwr_W <= dbMaxpwr_9v)
                    {
                        if (!bRes_5v) { sMsg += "Power Rules: DUT failed to set 5V PDO.\n"; tstres = TestResult.Fail; };
                        if (!bRes_9v) { sMsg += "Power Rules: DUT failed to set 9V PDO.\n"; tstres = TestResult.Fail; };
                        if (!bRes_9v_2a & bApdoExist ) { sMsg += "Power Rules: DUT failed to set 9V_Prog PDO.\n"; tstres = TestResult.Fail; }
                    }
                    if (dbmaxpwr_W > dbMaxpwr_9v && dbmaxpwr_W <= dbMaxpwr_15v)
                    {
                        if (!bRes_5v) { sMsg += "Power Rules: DUT failed to set 5V@3A PDO.\n"; tstres = TestResult.Fail; };
                        if (!bRes_9v) { sMsg += "Power Rules: DUT failed to set 9V PDO.\n"; tstres = TestResult.Fail; };
                        if (!bRes_15v) { sMsg += "Power Rules: DUT failed to set 15V PDO.\n"; tstres = TestResult.Fail; };
                        if (!bRes_15v_3a & bApdoExist ) { sMsg += "Power Rules: DUT failed to set 15V_Prog PDO.\n"; tstres = TestResult.Fail; }
                    }
                    if (dbmaxpwr_W > dbMaxpwr_15v && dbmaxpwr_W <= dbMaxpwr_20v)
                    {
                        if (!bRes_5v) { sMsg += "Power Rules: DUT failed to set 5V@3A PDO.\n"; tstres = TestResult.Fail; };
                        if (!bRes_9v) { sMsg += "Power Rules: DUT failed to set 9V PDO.\n"; tstres = TestResult.Fail; };
                        if (!bRes_15v) { sMsg += "Power Rules: DUT failed to set 15V PDO.\n"; tstres = TestResult.Fail; };
                        if (!bRes_20v) { sMsg += "Power Rules: DUT failed to set 20V PDO.\n"; tstres = TestResult.Fail; };
                        if (!bRes_20v_5a & bApdoExist ) { sMsg += "Power Rules: DUT failed to set 20V_Prog PDO.\n"; tstres = TestResult.Fail; }
                    }
                    // tstres starts as Warning only as a marker meaning nothing failed. The
                    // description is written even when it is empty.
                    if (tstres == TestResult.Warning) tstres = TestResult.Pass;
                    testobj.UpdateTestDesc(sMsg, -1);
                    testobj.UpdateTestResult(tstres);
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debuger_Default, "SourceTestsRev3->Power_Rules()" + ex, DebLogIdentifier.None);
            }
        }       
        #endregion
        
        #region USB PD Rev 3 Tests

        /// <summary>
        /// Calculates the response time between eop to es1 (GoodCrc). It sets Test result based on the calculated value with specs timing intva;ues
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="startMsg">the message after which the time interval to be calcualted</param>
        /// <param name="stopmsg">Stop Message</param>
        /// <param name="maxTime_ms">Maximum value in specs in msecs.</param>
        /// <param name="minTime_ms">Minimum value in specs in msecs.</param>
        /// <returns></returns>
        public double ValidateResponseTime_Msgpck(PDTestResult testObj, PDMessage startMsg, PDMessage stopmsg, double maxTime_ms = -1, double minTime_ms = -1)
        {
            // Measures from the end of startMsg to the start of stopmsg in seconds and fails when
            // the gap lies outside the limits. Limits are given in milliseconds, and a negative
            // limit (the default) disables that side. Returns the measured time even on Fail, and
            // -1 when either message is null or on exception.
            double dbResponseTime = -1;
            try
            {
                if (startMsg != null && stopmsg != null)
                {
                    double finalTime_s = 0;
                    // On C2 hardware the time is the sample-index difference times stopmsg's
                    // sample interval; for example, indices 1000 to 1200 at 1e-6 give 0.0002.
                    // Other hardware subtracts the stored timestamps directly.
                    if (PD_Controller.HWVer == HardwareSelect.C2)
                    {
                        double dbstop = startMsg.dStopIndex;
                        double dbstart = stopmsg.dStartIndex;
                        double dbsrate = stopmsg.dSampleInt;
                        finalTime_s = (dbstart - dbstop) * dbsrate;
                    }
                    else
                        finalTime_s = stopmsg.dStartTime - startMsg.dStopTime;
                    dbResponseTime = finalTime_s;
                    bool bstatus = false;
                    if (maxTime_ms >= 0)
                    {
                        // The comparison is done in seconds. For example, a maxTime_ms of 15
                        // allows up to 0.015, so a measured 0.012 passes that side.
                        if (finalTime_s > maxTime_ms / 1000)
                        {
                            bstatus = true;
                        }
                    }
                    if (minTime_ms >= 0)
                    {
                        if (finalTime_s < minTime_ms / 1000)
                        {
                            bstatus = true;
                        }
                    }
                    // The failure description names whichever limits were enabled.
                    if (bstatus)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        if (minTime_ms >= 0 && maxTime_ms >= 0)
                            testObj.UpdateTestDesc("FAIL: Dut response Time:(" + ModuleHelper.FormatTime(finalTime_s) + "),Spec Limit Time interval is:(Min-Max) " + ModuleHelper.FormatTime(minTime_ms / 1000) + "-" + ModuleHelper.FormatTime(maxTime_ms / 1000) + ")", -1);
                        else if (minTime_ms >= 0)
                            testObj.UpdateTestDesc("FAIL: Dut response Time:(" + ModuleHelper.FormatTime(finalTime_s) + "),Spec Limit Time interval is:(Min: ) " + ModuleHelper.FormatTime(minTime_ms / 1000) + ")", -1);
                        else if (maxTime_ms >= 0)
                            testObj.UpdateTestDesc("FAIL: Dut response Time:(" + ModuleHelper.FormatTime(finalTime_s) + "),Spec Limit Time interval is:(Max:) " + ModuleHelper.FormatTime(maxTime_ms / 1000) + ")", -1);
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Pass);
                    }
                }
                else
                {
                    // A missing message is treated as a capture problem rather than a device
                    // failure.
                    testObj.UpdateTestResult(TestResult.Warning);
                    testObj.UpdateTestDesc("Could not able to capture signal, please re-run again");
                }
            }
            catch (Exception ex)
            {
                dbResponseTime = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debuger_Default, "Rev3Helper -> ValidateResponseTime() " + ex, DebLogIdentifier.None);
            }
            return dbResponseTime;
        }
        #endregion
    }
}
