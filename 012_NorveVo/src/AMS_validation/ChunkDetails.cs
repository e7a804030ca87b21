/*
 * Records one PD message chunk: its obtained message index, requested message type and secondary
 * type, whether the tester sent it, its retry count and its GoodCRC index. Only the tester flag,
 * the obtained index and the GoodCRC index are exposed, and the GoodCRC index alone can be changed
 * after construction.
 */
using AppFrameWork;
using SelvaDex;
using System;
using static SelvaDex.PDIFSharedMethods;
namespace NorveVo.AMS_validation
{
    public class ChunkDetails
    {
        int _ObtPDMsgIndex;
        MsgType m_ReqMsgType;
        MsgTypeSec m_ReqMsgTypeSec;
        bool bIsTesterMsg;
        int _RetryCount;
        int _bGoodCRCInd;
        int _FirstObt_PDMsgInd;

        public SpecificationRevision_PD SpecRev = (SpecificationRevision_PD)PD_SPEC_REV_Type.PD_SPEC_REV_3p0;
        ChunkTy Type = ChunkTy.None;
        public ChunkDetails(int obtPDMsgIndex, MsgType reqMsgType, MsgTypeSec reqMsgTypeSec, bool bIsTesterMsg, int retryCount, int bGoodCRCInd, int firstObt_PDMsgInd)
        {
            _ObtPDMsgIndex = obtPDMsgIndex;
            m_ReqMsgType = reqMsgType;
            m_ReqMsgTypeSec = reqMsgTypeSec;
            this.bIsTesterMsg = bIsTesterMsg;
            _RetryCount = retryCount;
            _bGoodCRCInd = bGoodCRCInd;
            _FirstObt_PDMsgInd = firstObt_PDMsgInd;
            // SpecRev is set to PD revision 3.0 on every instance, the same value the field
            // initializer already gives it.
            SpecRev = (SpecificationRevision_PD)PD_SPEC_REV_Type.PD_SPEC_REV_3p0;

        }
        public override string ToString()
        {
            // Prints the first obtained message index, not ObtPDMsgIndex, and shows the tester
            // flag as True or False.
            return string.Format("Pkt:{0} GcInd:{1} {2} {3}", _FirstObt_PDMsgInd, _bGoodCRCInd, m_ReqMsgType.DeclaredName(), bIsTesterMsg);
        }
        public bool IsTesterMsg { get { return bIsTesterMsg; } }
        public int ObtPDMsgIndex { get { return _ObtPDMsgIndex; } }
        public int GoodCRCInd { get { return _bGoodCRCInd; } set { _bGoodCRCInd = value; } }
    }
}
