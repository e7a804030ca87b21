/*
 * Keeps what was learned about a port partner's configured packets: a configured message count, a
 * supported mode, and PDModeDetails entries stored under keys handed out by a private counter. The
 * index helpers take a mode's position in the dictionary's enumeration, not its key, and turn that
 * mode's stored indices into start and stop ranges over an AMS list or a message list. The last
 * mode always runs to the end of the given list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using AppFrameWork;
namespace USB_PDModule.USBPD_Rev2
{
    [Serializable]
    public class ConfiguredPacketDetails
    {
        /// <summary>
        /// m_iTotalCfgMsgCnt is the tracker for available supported messages being published by Port Partner under
        /// Supported Messages TLV
        /// </summary>
        private int m_iTotalCfgMsgCnt = 0;
        /// <summary>
        /// Read-only here; only UpdateTotalCfgMsgCount changes the value.
        /// </summary>
        public int TotalConfiguredMessageCount { get { return m_iTotalCfgMsgCnt; } }
        /// <summary>
        /// Dictionary to store the PDModeDetails
        /// </summary>
        private Dictionary<int, PDModeDetails> m_dictPDModeIndex = null;
        /// <summary>
        /// Hands out the live dictionary, so callers can change entries without going through the
        /// update methods.
        /// </summary>
        public Dictionary<int, PDModeDetails> DictPDModeIndex { get { return m_dictPDModeIndex; } }

        /// <summary>
        /// Mode of the port partner based on configured packets
        /// </summary>
        SupportedPDMode m_suppMode = SupportedPDMode.InvalidMode;
        public SupportedPDMode SuppMode { get { return m_suppMode; } }
        
        /// <summary>
        /// Flag to avoid index range validation
        /// This is required especially for 5V3A 45W PD20 CC BC1.2 TC16/17
        /// </summary>
        public bool SkipIndexCheck = false;
        public ConfiguredPacketDetails()
        {
            m_iTotalCfgMsgCnt = 0;
            m_dictPDModeIndex = new Dictionary<int, PDModeDetails>();
            m_suppMode = SupportedPDMode.InvalidMode;
        }
        /// <summary>
        /// To update the total configured message count
        /// </summary>
        /// <param name="cnt"></param>
        public void UpdateTotalCfgMsgCount(int cnt)
        {
            this.m_iTotalCfgMsgCnt = cnt;
        }
        public override string ToString()
        {
            string retstr = "";
            retstr += string.Format("CfgMsgCnt: {0};;SupMode: {1};;", this.TotalConfiguredMessageCount, this.m_suppMode.DeclaredName());
            foreach (var item in this.DictPDModeIndex)
            {
                PDModeDetails curMode = item.Value;
                retstr += string.Format("key:{0},Modedet:StInd:{1},FirstAMS:{2}," , item.Key, curMode.GlobalStInd_CfgAsserMsg, curMode.FirstAMSInd_CurrentMode) +
                    string.Format("GrpMsgInd:{0},AftPDCStInd:{1},AftPDMStAMS:{2},", curMode.GrpMsgInd, curMode.After_PDC_GlobalStInd_CfgAsserMsg, curMode.After_PDC_FirstAMSInd_CurrentMode);
                retstr += ";";
            }
            retstr += ";;";
            return retstr;
        }
        public bool AddElementToDictionary (PDModeDetails rev)
        {
            bool retVal = true;
            // The key comes from iDictIndex, not from the caller; if that key already exists, the
            // element is not added and false is returned.
            if(this.m_dictPDModeIndex.ContainsKey(this.iDictIndex))
            {
                retVal = false;
            }
            else
            {
                m_dictPDModeIndex.Add(iDictIndex, rev);
            }
            // The counter moves on even when the add fails. For example, if the dictionary was
            // replaced with keys 0 and 1, the next three calls try 0 (false), 1 (false) and 2
            // (added).
            iDictIndex++;
            return retVal;
        }
        public bool UpdateElementInDictionary(int CfgInd, PDModeDetails rev)
        {
            bool retVal = true;
            // Only replaces an existing key; an unknown CfgInd never adds an entry.
            if (this.m_dictPDModeIndex.ContainsKey(CfgInd))
            {
                m_dictPDModeIndex[CfgInd] = rev;
            }
            else
            {
                retVal = false;
            }
            return retVal;
        }
        public void UpdateSupportedMode(SupportedPDMode mode)
        {
            this.m_suppMode = mode;
        }

        /// <summary>
        /// Not reset by UpdatePDModeDetails, so keys keep counting on from earlier adds.
        /// </summary>
        private int iDictIndex = 0;

        public void GetAMSStSpInd(int iCurrentModeInd, out int iStInd, out int iSpInd, 
            List<NorveVo.AMS_validation.AtomicMessageSequence> amsLst, bool bIsAfterPDC = false)
        {
            iStInd = 0;
            iSpInd = 0;
            // There is no try block here, so an iCurrentModeInd outside the entry count throws to
            // the caller.
            List<KeyValuePair<int, PDModeDetails>> dp = this.DictPDModeIndex.ToList();
        
            iStInd = dp[iCurrentModeInd].Value.FirstAMSInd_CurrentMode;
            if (bIsAfterPDC)
                iStInd = dp[iCurrentModeInd].Value.After_PDC_FirstAMSInd_CurrentMode;
            iSpInd = amsLst.Count - 1;
            // Modes other than the last stop at their GlobalAMSSpInd_CurrentMode. With 3 modes and
            // 20 AMS items, mode 2 gives a stop of 19.
            if (!(iCurrentModeInd == dp.Count - 1))
            {
                iSpInd = dp[iCurrentModeInd].Value.GlobalAMSSpInd_CurrentMode;
            }
        }

        public void GetAssertionPacketStSpInd(int iCurrentModeInd, out int iStInd, out int iSpInd,
            List<PDMessage> msgLst, bool bIsAfterPDC = false)
        {
            // These -1 values stay as the result if the lookup below throws and is logged.
            iStInd = -1;
            iSpInd = -1;
            try
            {
                List<KeyValuePair<int, PDModeDetails>> dp = this.DictPDModeIndex.ToList();
                iStInd = dp[iCurrentModeInd].Value.GlobalStInd_CfgAsserMsg;
                if (bIsAfterPDC)
                    iStInd = dp[iCurrentModeInd].Value.After_PDC_GlobalStInd_CfgAsserMsg;
                iSpInd = msgLst.Count - 1;
                if (!(iCurrentModeInd == dp.Count - 1))
                {
                    // Unlike the AMS variant, the stop is one before the stored value; a stored 40
                    // gives 39.
                    iSpInd = dp[iCurrentModeInd].Value.GlobalSpInd__CfgAsserMsg - 1;
                }
            }
            catch(Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
        }

        /// <summary>
        /// Wrapper to update mode details; used to preserve Amended mode status
        /// </summary>
        /// <param name="obtPDModeDet"></param>
        public void UpdatePDModeDetails(Dictionary<int, PDModeDetails> obtPDModeDet)
        {
            // A null argument becomes an empty dictionary, so later lookups and ToString don't hit
            // a null.
            this.m_dictPDModeIndex = obtPDModeDet ?? new Dictionary<int, PDModeDetails>();
        }
    }
}
