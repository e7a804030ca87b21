/*
 * Describes one expected message in an AMS check and records where that message was matched. The
 * constructors fix what is required: a message type with an optional secondary type, a VDM command
 * and command type, or a BIST type. As matching proceeds, the Update methods fill in the observed
 * message index, the GoodCRC index, the first-message index, the retry count and the chunk
 * details. Every index field starts at -1, so -1 means not yet found. ToString summarizes the
 * required types, the tester flag, the matched index and the GoodCRC index.
 */
using SelvaDex;
using System.Collections.Generic;
using AppFrameWork;
namespace NorveVo.AMS_validation
{
    public class AMSElement
    {
        #region PRIVATE MEMBERs

        /// <summary>
        /// The index fields use -1 for unset. Only the parameterless constructor sets _RetryCount
        /// to -1; after the other constructors it stays at the int default 0 until UpdateRetryCount
        /// is called.
        /// </summary>
        int _ObtPDMsgIndex, _RetryCount, _bGoodCRCInd;

        MsgType m_ReqMsgType;
        MsgTypeSec m_ReqMsgTypeSec;
        VDM_CMD vdmCMD;
        VDM_CMD_Type vdmCMDTy;
        bool bIsTesterMsg;

        BIST_TYPE _BistTy;
        int _FirstObt_PDMsgInd;
        List<ChunkDetails> ChunkDet = null;
        public SpecificationRevision_PD SpecRev = SpecificationRevision_PD.ALL_PD_VERSIONS;

        #endregion
      
        #region CONSTRUCTOR

        public AMSElement(MsgType msTy, bool btstr, MsgTypeSec msgTySec = MsgTypeSec.IGNORE)
        {
            _ObtPDMsgIndex = -1;
            m_ReqMsgType = msTy;
            m_ReqMsgTypeSec = msgTySec;
            bIsTesterMsg = btstr;

            this.vdmCMD = VDM_CMD.IGNORE;
            this.vdmCMDTy = VDM_CMD_Type.IGNORE;

            _bGoodCRCInd = -1;
            _FirstObt_PDMsgInd = -1;
            ChunkDet = new List<ChunkDetails>();

            _BistTy = BIST_TYPE.IGNORE;
            SpecRev = SpecificationRevision_PD.ALL_PD_VERSIONS;
        }

        /// <summary>
        /// The VDM form always requires MsgType.VDM and leaves the secondary type as IGNORE.
        /// </summary>
        public AMSElement(VDM_CMD vdm, VDM_CMD_Type vdmty, bool tstr)
        {
            _ObtPDMsgIndex = -1;
            m_ReqMsgType = MsgType.VDM;
            m_ReqMsgTypeSec = MsgTypeSec.IGNORE;
            vdmCMD = vdm;
            vdmCMDTy = vdmty;
            this.bIsTesterMsg = tstr;

            _bGoodCRCInd = -1;
            _FirstObt_PDMsgInd = -1;
            ChunkDet = new List<ChunkDetails>();

            this._BistTy = BIST_TYPE.IGNORE;
            SpecRev = SpecificationRevision_PD.ALL_PD_VERSIONS;
        }

        /// <summary>
        /// msTy is assigned after the VDM default below, so the stored required type is msTy, not
        /// VDM.
        /// </summary>
        public AMSElement(MsgType msTy, BIST_TYPE bistTy, bool tstr)
        {
            this._BistTy = bistTy;
            _ObtPDMsgIndex = -1;
            m_ReqMsgType = MsgType.VDM;
            m_ReqMsgTypeSec = MsgTypeSec.IGNORE;
            vdmCMD = VDM_CMD.IGNORE;
            vdmCMDTy = VDM_CMD_Type.IGNORE;
            this.bIsTesterMsg = tstr;

            _bGoodCRCInd = -1;
            _FirstObt_PDMsgInd = -1;
            ChunkDet = new List<ChunkDetails>();

            m_ReqMsgType = msTy;
            SpecRev = SpecificationRevision_PD.ALL_PD_VERSIONS;
        }

        public AMSElement()
        {
            _ObtPDMsgIndex = -1;
            m_ReqMsgType = MsgType.IGNORE;
            m_ReqMsgTypeSec = MsgTypeSec.IGNORE;
            // default(VDM_CMD) is the enum's zero value, whereas the other constructors set
            // VDM_CMD.IGNORE.
            vdmCMD = default(VDM_CMD);
            vdmCMDTy = VDM_CMD_Type.IGNORE;
            bIsTesterMsg = false;
            _RetryCount = -1;
            _bGoodCRCInd = -1;

            _BistTy = BIST_TYPE.IGNORE;
            _FirstObt_PDMsgInd = -1;
            ChunkDet = new List<ChunkDetails>();
            SpecRev = SpecificationRevision_PD.ALL_PD_VERSIONS; 
        }
        public int ObtainedPDMsgIndex { get => _ObtPDMsgIndex;}
        public MsgType ReqMsgType { get => m_ReqMsgType;}
        public MsgTypeSec ReqMsgTypeSec { get => m_ReqMsgTypeSec;}
        public bool IsTesterMsg { get => bIsTesterMsg;}
        public VDM_CMD VdmCMD { get => vdmCMD;}
        public VDM_CMD_Type VdmCMDTy { get => vdmCMDTy;}
        public int RetryCount { get => _RetryCount; }
        public int GoodCRCInd { get => _bGoodCRCInd; }
        public BIST_TYPE BistType { get => _BistTy; set => _BistTy = value; }
        public int FirstObtainedPDMsgIndex { get => _FirstObt_PDMsgInd; }
        /// <summary>
        /// Returns the live list rather than a copy, so changes made by callers show up here.
        /// </summary>
        public List<ChunkDetails> ChunkDetails { get => ChunkDet; }
        #endregion CONSTRUCTOR
           public void UpdatePDMessageIndex(int msgInd)
        {
            _ObtPDMsgIndex = msgInd;
        }

        public void UpdateRetryCount(int i)
        {
            _RetryCount = i;
        }

        public void UpdateGoodCRCIndex(int obtInd)
        {
            _bGoodCRCInd = obtInd;
        }

        public void UpdateFirstPDMessageIndex(int msgInd)
        {
            _FirstObt_PDMsgInd = msgInd;
        }

        /// <summary>
        /// Replaces the list by reference; passing null makes a later AddChunkDetails throw
        /// NullReferenceException.
        /// </summary>
        public void UpdateChunkDetails(List<ChunkDetails> chunkDet)
        {
            this.ChunkDet = chunkDet;
        }

        public void AddChunkDetails(ChunkDetails det)
        {
            this.ChunkDet.Add(det);
        }

        /// <summary>
        /// The VDM command fields, retry count, first index and chunk details are left out of this
        /// text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("MTy:{0}, MTySec:{1}, IsTstr:{2}, Msg:{3}, ", this.ReqMsgType.DeclaredName(),
                this.ReqMsgTypeSec.DeclaredName(), this.IsTesterMsg, this._ObtPDMsgIndex)
                + string.Format("GC:{0} Rev:{1}", this._bGoodCRCInd, this.SpecRev.DeclaredName());
        }
    }
}
