/*
 * Holds the ordered list of AMS elements expected for a test and looks entries up by position,
 * message type, VDM command or first obtained PD message index. The index lookups return the
 * element's obtained message index, or -1 when nothing matches. GetDesiredAMS_Param bundles search
 * criteria: an index range, the AMS name, the allowed SOP types, the initiator and whether status
 * must match. MergeAMS is an expected AMS record that Compare checks against an obtained
 * AtomicMessageSequence, either by name and SOP alone or by status as well. Exceptions inside
 * lookups are caught and logged or swallowed, so callers get default values instead of exceptions.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using static SelvaDex.PDIFSharedMethods;

namespace NorveVo.AMS_validation
{
    class Enum
    {
    }

    public class ExpectedAMSSequence
    {
        List<AMSElement> _amsElement;
        public List<AMSElement> AmsElement
        {
            get { return _amsElement; }
        }
        public ExpectedAMSSequence(List<AMSElement> eleLst)
        {
            // Keeps the caller's list itself rather than a copy, so AddElement also changes that
            // list and later changes to the list show here.
            _amsElement = eleLst;
        }
        public ExpectedAMSSequence()
        {
            _amsElement = new List<AMSElement>();
        }
        public void AddElement(AMSElement ele)
        {
            _amsElement.Add(ele);
        }
        public AMSElement GetAMSElement(int index)
        {
            // A failed lookup yields this new default element, never null. An index at or past
            // Count is logged as invalid input, and a negative index throws inside the indexer and
            // is logged by the catch.
            AMSElement retVal = new AMSElement();
            try
            {
                if (_amsElement.Count > index)
                {
                    retVal = _amsElement[index];
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(FWAppObj.DebTyp, System.Reflection.MethodBase.GetCurrentMethod().Name + string.Format(" - {0}", FrmWrkError.InvalidInputOfFn));
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(FWAppObj.DebTyp, string.Format("{0} - {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }
            return retVal;
        }
        /// <summary>
        /// The two nullable flags are accepted and ignored. The call resolves to the overload below
        /// with both initiator flags false, so only the message type is matched.
        /// </summary>
        public int GetObtIndex(MsgType msgTy, out int EleIndex, bool? validatePDRevSOP, bool? validatewithAMSStatus = null) => GetObtIndex(msgTy, out EleIndex);
        public int GetObtIndex(MsgType msgTy, out int EleIndex, bool initiatorCheck = false, bool initiatorChckVal = false)
        {
            int index = -1;
            EleIndex = -1;
            AMSElement ele = new AMSElement();
            try
            {
                // Find and FindIndex scan with the same predicate, so EleIndex is the position of
                // the same first match that supplies the returned index, or -1 when there is none.
                if (initiatorCheck)
                {
                    ele = AmsElement.Find(x => x.ReqMsgType == msgTy && x.IsTesterMsg == initiatorChckVal);
                    EleIndex = AmsElement.FindIndex(x => x.ReqMsgType == msgTy && x.IsTesterMsg == initiatorChckVal);
                }
                else
                {
                    // Without the initiator check, the first element of this type is taken whether
                    // the tester or the DUT sent it.
                    ele = AmsElement.Find(x => x.ReqMsgType == msgTy);
                    EleIndex = AmsElement.FindIndex(x => x.ReqMsgType == msgTy);
                }
                if (ele != null)
                {
                    // This returns ObtainedPDMsgIndex; lookups by FirstObtainedPDMsgIndex go
                    // through GetAMSElementbyMsgIndex instead.
                    index = ele.ObtainedPDMsgIndex;
                }
            }
            catch (Exception)
            {
            }
            return index;
        }

        public int GetObtIndex(VDM_CMD cmd, VDM_CMD_Type cmdTy, bool isDUT, out int EleIndex)
        {
            int index = -1;
            EleIndex = -1;
            try
            {
                // All three conditions must hold; with no match, both the return value and
                // EleIndex stay -1.
                AMSElement ele = AmsElement.Find(x => x.VdmCMD == cmd && x.VdmCMDTy == cmdTy && x.IsTesterMsg == isDUT);
                EleIndex = AmsElement.FindIndex(x => x.VdmCMD == cmd && x.VdmCMDTy == cmdTy && x.IsTesterMsg == isDUT);
                if (ele != null)
                {
                    index = ele.ObtainedPDMsgIndex;
                }
            }
            catch (Exception)
            {
            }
            return index;
        }

        public AMSElement GetAMSElementbyMsgIndex(int msgInd)
        {
            // Unlike GetAMSElement, a failed lookup here returns null, so callers must check for
            // it.
            AMSElement ele = null;
            try
            {
                ele = AmsElement.Find(x => x.FirstObtainedPDMsgIndex == msgInd);
            }
            catch (Exception)
            {

            }
            return ele;
        }
    }
    public class GetDesiredAMS_Param
    {
        public int iStAMSInd;
        public int iSpAMSIndex;
        public AMSName reqAMS;
        public List<SOP_TYPE> SopTy;
        public bool IsTesterInit = false;
        public bool ChkAMSStatus = false;
        public bool vLast = false; // the last matching child, not the first
        public AMSName amsName { get => reqAMS; set => reqAMS = value; }

        /// <summary>
        /// ChkAMSStatus defaults to false here. Without reqAMS it is NONE until the caller sets it.
        /// </summary>
        public GetDesiredAMS_Param(int iStAMSInd, int iSpAMSIndex, AMSName reqAMS = AMSName.NONE, SOP_TYPE sopTy = SOP_TYPE.PD_SOP_TYPE_SOP, bool isAllSop = false, bool isTstrInit = false, bool chkAMSStatus = false)
        {
            this.iStAMSInd = iStAMSInd;
            this.iSpAMSIndex = iSpAMSIndex;
            InitCommonParam(reqAMS, sopTy, isAllSop, isTstrInit, chkAMSStatus);
        }
        public GetDesiredAMS_Param(AMSName reqAMS, SOP_TYPE sopTy = SOP_TYPE.PD_SOP_TYPE_SOP, bool isAllSop = false, bool isTstrInit = false, bool chkAMSStatus = true, bool vLast = false)
        {
            // This constructor takes no indices, so iStAMSInd and iSpAMSIndex stay 0, and status
            // checking is on by default, the opposite of the indexed constructor.
            this.vLast = vLast;
            InitCommonParam(reqAMS, sopTy, isAllSop, isTstrInit, chkAMSStatus);
        }
        /// <summary>
        /// The indexed constructor with the further flags some test cases name; every caller passes
        /// them as false and none of them changes the search.
        /// </summary>
        public GetDesiredAMS_Param(int iStAMSInd, int iSpAMSIndex, AMSName? reqAMS, SOP_TYPE sopTy = SOP_TYPE.PD_SOP_TYPE_SOP, bool isAllSop = false,
            bool? _IsEPRAssertHardReset = null, bool? CheckCollisionAMS = null, bool? dont_validate_tester_OR_uut = null, bool? ignoreDongls = null,
            bool? bIsOptional = null, bool? bIsOneOfList = null, bool? bIsMessageValid = null, bool? ignoreAMSElementVal_ca = null, bool? isTimedOut = null,
            bool? isCapidCheck = null, bool? ValidateResult = null, bool? getFailed = null, bool? iStopProcess = null, bool? isDP_DRD_AMS = null,
            bool? forcedNextAMSDeciderDetails = null)
            : this(iStAMSInd, iSpAMSIndex, reqAMS ?? AMSName.NONE, sopTy, isAllSop) { }
        /// <summary>
        /// This overload and the next drop their extra flags and forward to the first constructor,
        /// which leaves the initiator and status checks off.
        /// </summary>
        public GetDesiredAMS_Param(int AmsPos_StartAMS, int AmsPos_Spack, AMSName stAMSName, SOP_TYPE eScnType, bool? IdentityTestEnabled)
            : this(AmsPos_StartAMS, AmsPos_Spack, stAMSName, eScnType) { }
        public GetDesiredAMS_Param(int iStAMSIndex, int iSpAMSIndex, AMSName msgtype, SOP_TYPE sop, bool? iExact_StAMSIndex, bool? is1stScanMsg = null, bool? isMFTP = null)
            : this(iStAMSIndex, iSpAMSIndex, msgtype, sop) { }

        private void InitCommonParam(AMSName reqAMS, SOP_TYPE sopTy, bool isAllSop, bool isTstrInit, bool chkAMSStatus)
        {
            this.reqAMS = reqAMS;
            SopTy = new List<SOP_TYPE>();
            SopTy.Add(sopTy);
            // isAllSop replaces the single requested SOP with all five SOP kinds. For example,
            // sopTy SOP1 with isAllSop gives SOP, SOP1, SOP2, SOP1_Debug and SOP2_Debug, in that
            // order.
            if (isAllSop)
            {
                SopTy.Clear();
                SopTy.Add(SOP_TYPE.PD_SOP_TYPE_SOP);
                SopTy.Add(SOP_TYPE.PD_SOP_TYPE_SOP1);
                SopTy.Add(SOP_TYPE.PD_SOP_TYPE_SOP2);
                SopTy.Add(SOP_TYPE.PD_SOP_TYPE_SOP1_Debug);
                SopTy.Add(SOP_TYPE.PD_SOP_TYPE_SOP2_Debug);
            }
            IsTesterInit = isTstrInit;
            ChkAMSStatus = chkAMSStatus;
        }
    }
    public class MergeAMS
    {
        //Cmn
        public AMSName AMSTitle = AMSName.NONE;
        /// <summary>
        /// Status and SecStatus matter only when Compare is called with CheckStatus true.
        /// </summary>
        public AMSStatus Status = AMSStatus.NOT_VERIFIED;
        public AMSStatus_Secondary SecStatus = AMSStatus_Secondary.UNKNOWN;
        /// <summary>
        /// IsMandate is shown by ToString but plays no part in Compare.
        /// </summary>
        public bool IsMandate = false;
        public SOP_TYPE SopTy = SOP_TYPE.Invalid_TYPE;

        public MergeAMS(AMSName aMSTitle, AMSStatus status, AMSStatus_Secondary secStatus, bool isMandate, SOP_TYPE sopTyp = SOP_TYPE.PD_SOP_TYPE_SOP)
        {
            AMSTitle = aMSTitle;
            Status = status;
            SecStatus = secStatus;
            IsMandate = isMandate;
            SopTy = sopTyp;
        }
        public bool Compare(AtomicMessageSequence obtMsgSeq, bool CheckStatus)
        {
            bool isMatched = false;
            try
            {
                // A null obtained sequence does not match.
                if (obtMsgSeq != null)
                {
                    if (CheckStatus)
                    {
                        // With CheckStatus, the name, completion status, secondary status and SOP
                        // type must all agree; otherwise only the name and SOP type are compared.
                        if (AMSTitle == obtMsgSeq.m_AMSName && Status == obtMsgSeq.AMSCompletionStatus && SecStatus == obtMsgSeq.SecAMSStat && SopTy == obtMsgSeq.SopType)
                            isMatched = true;
                    }
                    else
                    {
                        if (AMSTitle == obtMsgSeq.m_AMSName && SopTy == obtMsgSeq.SopType)
                            isMatched = true;
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(FWAppObj.DebTyp, string.Format("{0}----{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }
            return isMatched;
        }
        public override string ToString()
        {
            string sTemp = "";
            try
            {
                // Any formatting failure is swallowed and an empty string is returned.
                sTemp = string.Format("{0}: Stat:{1} SecStat:{2} SOP:{3} Mandate:{4}", AMSTitle.DeclaredName(), Status.DeclaredName(), SecStatus, SopTy.DeclaredName(), IsMandate);
            }
            catch (Exception)
            {
            }
            return sTemp;
        }
    }

}
