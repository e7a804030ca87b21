/*
 * Extension methods that locate entries by global message index. AtomicMessageSequence lookups
 * test inclusive GlobalStIndex to GlobalSpIndex ranges on the top-level list, then descend at most
 * one level into ChildAMSLst. PDMessage lookups return the first list entry after a given
 * ActualGlobalIndex that passes type filters. Searches use List.Find or FindLast, so "first" means
 * list order, not the smallest index. Exceptions are caught rather than thrown, and null comes
 * back when nothing matches.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using AppFrameWork;
using NorveVo.AMS_validation;

namespace NorveVo
{
    /// <summary>
    /// Extension methods for searching message and AMS lists
    /// </summary>
    public static class LibExtension
    {
        /// <summary>
        /// With top-level ranges [0,5] and [6,10], index 7 returns [6,10], or the first child of it
        /// whose range holds 7. With getNextAms set, the result is replaced by the first top-level
        /// entry starting after the index, so index 3 yields [6,10].
        /// </summary>
        public static AtomicMessageSequence GetAMSForMsg(this List<AtomicMessageSequence> amsSeq, int TotMsgLstCnt, bool getNextAms = false)
        {
            AtomicMessageSequence reqdAMS = null; ;
            try
            {
                reqdAMS = amsSeq.Find(x => TotMsgLstCnt >= x.GlobalStIndex && TotMsgLstCnt <= x.GlobalSpIndex);

                if (reqdAMS != null)
                {
                    for (int indx = 0; indx < reqdAMS.ChildAMSLst.Count; indx++)
                    {
                        if (TotMsgLstCnt >= reqdAMS.ChildAMSLst[indx].GlobalStIndex && TotMsgLstCnt <= reqdAMS.ChildAMSLst[indx].GlobalSpIndex)
                        {
                            reqdAMS = reqdAMS.ChildAMSLst[indx];
                            break;
                        }
                    }
                }
                if (getNextAms)
                {
                    reqdAMS = amsSeq.Find(x => x.GlobalStIndex > TotMsgLstCnt);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "GetAMSIndexForMsg-> " + ex);
            }

            return reqdAMS;
        }

        /// <summary>
        /// The bool parameter is not read. It gives this method a signature distinct from
        /// object.ToString(), which an instance call would otherwise always pick over an extension.
        /// Each entry becomes one line with the key, DUT power role, DUT data role and VCONN source
        /// flag. An empty dictionary gives "".
        /// </summary>
        public static string ToString(this Dictionary<int, PowerDataRoles> dutBehavior, bool temp)
        {
            string textToLog = "";
            foreach (KeyValuePair<int, PowerDataRoles> kvp in dutBehavior)
            {
                textToLog += string.Format("{0} Pow:{1} Dat:{2} Vconn Src:{3}\n", kvp.Key, kvp.Value.PowerRole_DUT.DeclaredName(), kvp.Value.DataRole_DUT.DeclaredName(), kvp.Value.IsVconnSource);
            }
            return textToLog;
        }

        public static PDMessage GetNextPDMessage(this List<PDMessage> msgLst, int GlobalInd, int GlbSpInd = -1)
        {
            PDMessage reqdAMS = null;
            try
            {
                // GlbSpInd -1 means no upper bound; otherwise the match must also have
                // ActualGlobalIndex at most GlbSpInd. Only control messages count, and the
                // assertion start and end markers are skipped.
                if (GlbSpInd == -1)
                    reqdAMS = msgLst.Find(x => x.m_MsgCategory == MsgCatagory.Controlmessage && x.ActualGlobalIndex > GlobalInd
                        && x.msgType != MsgType.StartOf_Assertion && x.msgType != MsgType.EndOf_Assertion);
                else
                {
                    reqdAMS = msgLst.Find(x => x.m_MsgCategory == MsgCatagory.Controlmessage && x.ActualGlobalIndex > GlobalInd
                     && x.msgType != MsgType.StartOf_Assertion && x.msgType != MsgType.EndOf_Assertion && x.ActualGlobalIndex <= GlbSpInd);
                }

            }
            catch (Exception)
            {
            }

            return reqdAMS;
        }

        public static PDMessage GetNextAssertionMessage(this List<PDMessage> msgLst, int GlobalInd, MsgTypeSec secType, int glbSpInd = -1, int msgId = -1)
        {
            PDMessage reqdAMS = null;
            try
            {
                int GlbSpInd = glbSpInd;
                if (GlbSpInd == -1)
                {
                    // Without a stop index the bound becomes the list count, so indexes above
                    // Count are not matched. msgId -1 matches any ID.
                    GlbSpInd = msgLst.Count;
                }
                if (msgId == -1)
                    reqdAMS = msgLst.Find(x => x.ActualGlobalIndex > GlobalInd && x.msgTypeSec == secType
                        && x.ActualGlobalIndex <= GlbSpInd);
                else
                {
                    reqdAMS = msgLst.Find(x => x.ActualGlobalIndex > GlobalInd && x.msgTypeSec == secType
                        && x.ActualGlobalIndex <= GlbSpInd && x.msgID == msgId);
                }

            }
            catch (Exception)
            {
            }

            return reqdAMS;
        }

        public static AtomicMessageSequence GetNextAMS(this List<AtomicMessageSequence> amsSeq, int glbStartIndex, int glbStopIndex = 0)
        {
            AtomicMessageSequence rtnAMS = null;
            try
            {
                // A positive stop index requires the AMS to end strictly before it, unlike the
                // inclusive bounds used elsewhere. A value of 0 or below leaves the end unbounded.
                if (glbStopIndex > 0)
                    rtnAMS = amsSeq.Find(x => x.GlobalStIndex > glbStartIndex && x.GlobalSpIndex < glbStopIndex);
                else
                    rtnAMS = amsSeq.Find(x => x.GlobalStIndex > glbStartIndex);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "GetAMSIndexForMsg-> " + ex);
            }

            return rtnAMS;
        }

        public static AtomicMessageSequence GetPrevAMS(this List<AtomicMessageSequence> amsSeq, int glbStartIndex)
        {
            AtomicMessageSequence rtnAMS = null;
            try
            {
                // FindLast picks the last AMS starting before glbStartIndex. Its children are then
                // searched from last to first for one holding glbStartIndex - 1. With start 20,
                // parent [12,30] and children [12,15] and [16,22], index 19 selects [16,22]. If no
                // child holds that index, the parent is returned.
                rtnAMS = amsSeq.FindLast(x => x.GlobalStIndex < glbStartIndex);

                if (rtnAMS != null)
                {
                    int indexToFind = glbStartIndex - 1;
                    for (int indx = rtnAMS.ChildAMSLst.Count - 1; indx >= 0; indx--)
                    {
                        if (indexToFind >= rtnAMS.ChildAMSLst[indx].GlobalStIndex && indexToFind <= rtnAMS.ChildAMSLst[indx].GlobalSpIndex)
                        {
                            rtnAMS = rtnAMS.ChildAMSLst[indx];
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "GetAMSIndexForMsg-> " + ex);
            }

            return rtnAMS;
        }

        public static AtomicMessageSequence GetNextAvailableAms(this List<AtomicMessageSequence> amsSequ, AMSName amsName, int amsPacketStartIndex)
        {
            AtomicMessageSequence amsFound = null;
            try
            {
                // Only top-level entries are searched; children with that name are not considered.
                amsFound = amsSequ.Find(x => x.m_AMSName == amsName && x.GlobalStIndex > amsPacketStartIndex);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug, String.Format("GetNextAvailableAms-> {0}", ex));
            }

            return amsFound;
        }

        /// <summary>
        /// Get And Return the Previous AMS of the required type, or the matching child AMS within it.
        /// If none is found, will return null
        /// </summary>
        /// <param name="amsSeq"></param>
        /// <param name="glbStartIndex"></param>
        /// <returns></returns>
        public static AtomicMessageSequence GetPrevAMS(this List<AtomicMessageSequence> amsSeq, int glbStartIndex, AMSName requiredAMS)
        {
            // A child is chosen only if it both holds glbStartIndex - 1 and carries requiredAMS.
            // Otherwise the parent found by FindLast is returned.
            AtomicMessageSequence rtnAMS = null;
            try
            {
                rtnAMS = amsSeq.FindLast(x => x.GlobalStIndex < glbStartIndex && x.m_AMSName == requiredAMS);
                if (rtnAMS != null)
                {
                    int indexToFind = glbStartIndex - 1;
                    for (int indx = rtnAMS.ChildAMSLst.Count - 1; indx >= 0; indx--)
                    {
                        if (indexToFind >= rtnAMS.ChildAMSLst[indx].GlobalStIndex &&
                             indexToFind <= rtnAMS.ChildAMSLst[indx].GlobalSpIndex &&
                             rtnAMS.ChildAMSLst[indx].m_AMSName == requiredAMS)
                        {
                            rtnAMS = rtnAMS.ChildAMSLst[indx];
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "GetAMSIndexForMsg-> " + ex);
            }

            return rtnAMS;
        }

        /// <summary>
        /// The elements' texts, one per line.
        /// </summary>
        public static string ListToString<T>(this IEnumerable<T> items, InternalExt.EnumerableExtExp.CsvOptions options)
        {
            // The options argument is not read. string.Join calls ToString on each element and
            // writes null elements as empty lines.
            return string.Join(Environment.NewLine, items);
        }
    
    }
}

namespace NorveVo.InternalExt
{
    public static class EnumerableExtExp
    {
        /// <summary>
        /// How ListToString lays out a collection.
        /// </summary>
        public enum CsvOptions
        {
            CollectionElements2LinesOnly,
        }
    }
}
