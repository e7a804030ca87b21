/*
 * Holds one atomic message sequence: its start and stop positions in the global message list,
 * name, completion and secondary status, SOP type, initiator and power role. It also holds the
 * expected elements, with the messages obtained for them, and its child sequences. The state
 * machine and AMSGenerator fill it through the Update methods, AppendAMS and AddAMSChild. The stop
 * index can move through UpdateStopIndex, AddAMSChild and AppendAMS, while the start index changes
 * only in the constructors and UpdateStartIndex. The lookup methods search only direct children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using AppFrameWork;

namespace NorveVo.AMS_validation
{
    /// <summary>
    /// A stop index of -1 means the sequence has not been closed yet. AMSGenerator uses both
    /// indices directly as positions in the message list.
    /// </summary>
    [Serializable]
    public class AtomicMessageSequence
    {
        List<AtomicMessageSequence> m_ChildAMSLst = null;
        ExpectedAMSSequence _ExpectedAMS = null;
        int _spPDMessageIndex;
        public int GlobalSpIndex { get { return _spPDMessageIndex; } }
        int _stPDMessageIndex;
        private string _errorDesc;
        public AMSName m_AMSName;
        private SOP_TYPE _SopType;
        AMSStatus m_AMSCompletionStatus;
        AMSStatus_Secondary m_SecAMSStat = AMSStatus_Secondary.NOT_SET;
        AMSType m_AMSType;
        bool? bIsTesterInit;
        /// <summary>
        /// Stays -1 until AMSGenerator.AddAMSToList sets it to the sequence's list position.
        /// </summary>
        int amsIndex = -1;
        Port_Power_Role PowRle;
        bool? bIsAMSstarted;
        public AMSStatus AMSCompletionStatus => m_AMSCompletionStatus;
        public List<AtomicMessageSequence> ChildAMSLst => m_ChildAMSLst;
        public ExpectedAMSSequence ExpAMS => _ExpectedAMS;
        public AMSType AMSType => m_AMSType;
        public int GlobalStIndex => _stPDMessageIndex;
        public string ErrorDesc => _errorDesc;
        public SOP_TYPE SopType => _SopType;
        public AMSStatus_Secondary SecAMSStat => m_SecAMSStat;
        public bool? BIsTesterInit => bIsTesterInit;
        public int AmsIndex => amsIndex;
        public Port_Power_Role PwrRole => PowRle;
        public bool? BIsAMSstarted => bIsAMSstarted;
        // Columns of the AMS status log that no check of this build sets.
        public bool? BIsSpecVersNoMismatchOccured => null;
        public bool? BBFSKVerified => null;
        public string BmcStatus => "";
        public int PPDOInd => -1;
        public string ErrorTrace => "";
        /// <summary>
        /// parameterized contructor to instantiate Classic mesg
        /// </summary>
        /// <param name="iStartIndex">start of global message index</param>
        /// <param name="iStopIndex">end of global message index</param>
        /// <param name="amsType">current ams type</param>
        public AtomicMessageSequence(int iStartIndex, int iStopIndex, AMSType amsType = AMSType.UNKNOWN, Port_Power_Role powRle = Port_Power_Role.INVALID)
        {
            _spPDMessageIndex = iStopIndex;
            _stPDMessageIndex = iStartIndex;
            m_AMSType = amsType;
            m_AMSCompletionStatus = AMSStatus.NOT_VERIFIED;
            m_ChildAMSLst = new List<AtomicMessageSequence>();
            _ExpectedAMS = new ExpectedAMSSequence();
            m_AMSName = AMSName.NONE;
            _errorDesc = "";
            _SopType = SOP_TYPE.INVALID; ;
            m_SecAMSStat = AMSStatus_Secondary.NOT_SET;
            bIsTesterInit = null;
            amsIndex = -1;
            PowRle = powRle;
            bIsAMSstarted = null;
        }//Method ends

        /// <summary>
        /// Uses the same defaults as the other constructor, with both indices -1 and power role
        /// INVALID.
        /// </summary>
        public AtomicMessageSequence()
        {
            _spPDMessageIndex = -1;
            _stPDMessageIndex = -1;
            m_AMSType = AMSType.UNKNOWN;
            m_AMSCompletionStatus = AMSStatus.NOT_VERIFIED;
            m_ChildAMSLst = new List<AtomicMessageSequence>();
            _ExpectedAMS = new ExpectedAMSSequence();
            m_AMSName = AMSName.NONE;
            _errorDesc = "";
            _SopType = SOP_TYPE.INVALID; ;
            m_SecAMSStat = AMSStatus_Secondary.NOT_SET;
            bIsTesterInit = null;
            amsIndex = -1;
            PowRle = Port_Power_Role.INVALID;
            bIsAMSstarted = null;
        }

        //method to update AMS Status
        public void UpdateAMSStatus(AMSStatus stat)
        {
            this.m_AMSCompletionStatus = stat;
        }//Method ends

        public void UpdateSOPType(SOP_TYPE sop)
        {
            _SopType = sop;
        }//Method ends

        public void UpdateAMSInitiator(bool? bIsTester)
        {
            bIsTesterInit = bIsTester;
        }//Method ends

        public void UpdateSecondaryAMSStat(AMSStatus_Secondary sec)
        {
            m_SecAMSStat = sec;
        }//Method ends

        public void UpdateAMSType(AMSType ty)
        {
            try
            {
                m_AMSType = ty;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "UpdateAMSType" + ex, DebLogIdentifier.GRLDEBUG);
            }
        }//Method ends

        /// <summary>
        /// Joins errors with \n: adding "A" to an empty text gives "A", and then "B" gives "A\nB".
        /// A null first error leaves the text empty, while a null later one adds a trailing \n.
        /// WriteToCSV turns each \n into an underscore.
        /// </summary>
        public void UpdateErrorDescription(string strErr)
        {
            if (_errorDesc != "")
                _errorDesc = _errorDesc + "\n" + strErr;
            else
                _errorDesc = strErr ?? "";
        }//Method ends

        /// <summary>
        /// Sets the stop index to the larger of the child's start and stop whenever either is
        /// non-negative, overwriting the parent's stop without comparing. Example: a child with St
        /// 40 and Sp -1 gives a stop of 40. A null child is ignored.
        /// </summary>
        public void AddAMSChild(AtomicMessageSequence ch)
        {
            if (ch != null)
            {
                if (ch.GlobalStIndex >= 0 || ch.GlobalSpIndex >= 0)
                {
                    this._spPDMessageIndex = Math.Max(ch.GlobalStIndex, ch.GlobalSpIndex);
                }
                m_ChildAMSLst.Add(ch);
            }
            else
            {
            }
        }//Method ends

        /// <summary>
        /// When children exist, the argument is ignored and the last child's stop index is used.
        /// </summary>
        public void UpdateStopIndex(int index)
        {
            if (this.ChildAMSLst != null && this.ChildAMSLst.Count > 0)
            {
                //assign the stop index of the last child
                this._spPDMessageIndex = this.ChildAMSLst[ChildAMSLst.Count - 1].GlobalSpIndex;
            }
            else
            {
                this._spPDMessageIndex = index;
            }
        }//Method ends

        public void UpdateStartIndex(int index)
        {
            this._stPDMessageIndex = index;
        }//Method ends

        public void UpdateObtainedAMSSeq(ExpectedAMSSequence lstele)
        {
            try
            {
                this._ExpectedAMS = lstele;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "UpdateObtainedAMSSeq" + ex, DebLogIdentifier.GRLDEBUG);
            }
        }

        /// <summary>
        /// Folds a following sequence in: its stop index and completion status replace these, its
        /// error text is appended, and its elements are added after the current ones. Start index,
        /// name, SOP and children stay as they were. GetNextAMS uses this to extend a reset or role
        /// swap.
        /// </summary>
        public void AppendAMS(AtomicMessageSequence ams)
        {
            this._spPDMessageIndex = ams._spPDMessageIndex;
            this.UpdateErrorDescription(ams.ErrorDesc);
            this.m_AMSCompletionStatus = ams.m_AMSCompletionStatus;
            for (int ctr = 0; ctr < ams._ExpectedAMS.AmsElement.Count; ctr++)
            {
                this._ExpectedAMS.AddElement(ams._ExpectedAMS.AmsElement[ctr]);
            }
        }

        public void UpdateAMSIndex(int i)
        {
            amsIndex = i;
        }

        /// <summary>
        /// Finds the last element whose obtained index is above 0 and returns its GoodCRCInd when
        /// that is above 0, otherwise the obtained index. Returns -1 when no element qualifies or a
        /// lookup throws. An element that obtained message 0 is not counted.
        /// </summary>
        public int GetLastValidMsgInd()
        {
            int lastvalidInd = -1;
            ;
            try
            {
                AMSElement Element = ExpAMS.AmsElement.FindLast(x => x.ObtainedPDMsgIndex > 0);
                if (Element != null)
                {
                    lastvalidInd = Element.ObtainedPDMsgIndex;
                    if (Element.GoodCRCInd > 0)
                    {
                        lastvalidInd = Element.GoodCRCInd;
                    }
                }
            }
            catch (Exception)
            {
            }
            return lastvalidInd;
        }
        #region ViewAMSReport
        public override string ToString()
        {
            return String.Format("{0}:{1} St:{2} Sp:{3} ChildAMSCnt:{4}", m_AMSName.DeclaredName(), AMSCompletionStatus.DeclaredName(), GlobalStIndex, GlobalSpIndex, ChildAMSLst.Count);
        }//Method ends
        #endregion

        #region GetDesiiredAMSSeq
        /// <summary>The first child AMS of that name, whatever its SOP.</summary>
        public AtomicMessageSequence GetDesiredChildList(AMSName amsName) => ChildAMSLst.FirstOrDefault(ams => ams.m_AMSName == amsName);
        /// <summary>
        /// Returns the first child that matches both name and SOP, or null.
        /// </summary>
        public AtomicMessageSequence GetDesiredChildList(AMSName amsName, SOP_TYPE SopType)
        {
            AtomicMessageSequence retAMS = null;
            try
            {
                for (int count = 0; count < ChildAMSLst.Count; count++)
                {
                    if (amsName == ChildAMSLst[count].m_AMSName && SopType == ChildAMSLst[count].SopType)
                    {
                        retAMS = ChildAMSLst[count];
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, "GetDesiredChildList() " + ex.ToString(), DebLogIdentifier.GRLDEBUG);
            }
            return retAMS;
        }
        /// <summary>
        /// With ChkAMSStatus set, only COMPLETE children match. Otherwise amsStat is copied from
        /// the child, so its status always matches. IsTesterInit is compared as a nullable, so null
        /// matches only an unset initiator. With vLast the scan continues and the last match wins;
        /// otherwise the first match is returned.
        /// </summary>
        public AtomicMessageSequence GetDesiredChildList(GetDesiredAMS_Param expParam)
        {
            AtomicMessageSequence retAMS = null;
            try
            {
                for (int count = 0; count < ChildAMSLst.Count; count++)
                {
                    AMSStatus amsStat = AMSStatus.COMPLETE;
                    if (!expParam.ChkAMSStatus)
                        amsStat = ChildAMSLst[count].AMSCompletionStatus;
                    if (expParam.reqAMS == ChildAMSLst[count].m_AMSName
                        && expParam.SopTy.Contains(ChildAMSLst[count].SopType)
                        && expParam.IsTesterInit == ChildAMSLst[count].BIsTesterInit
                        && amsStat == ChildAMSLst[count].AMSCompletionStatus)
                    {
                        retAMS = ChildAMSLst[count];
                        if (!expParam.vLast)
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, "GetDesiredChildList() " + ex.ToString(), DebLogIdentifier.GRLDEBUG);
            }
            return retAMS;
        }
        #endregion
        #region RevisionState
        /// <summary>
        /// Lists each element as obtained index:revision name followed by ", ", keeping the
        /// trailing separator. Returns an empty string when there are no elements.
        /// </summary>
        public string GetRevisionState()
        {
            string RevStat = "";
            int e = ExpAMS.AmsElement.Count;
            for (int i = 0; i < e; i++)
            {
                RevStat += $"{ExpAMS.AmsElement[i].ObtainedPDMsgIndex}:{ExpAMS.AmsElement[i].SpecRev.DeclaredName()}, ";
            }

            return RevStat;
        }
        #endregion

        public void UpdateAMSstart(bool? bIsStarted)
        {
            bIsAMSstarted = bIsStarted;
        }
    }
}
