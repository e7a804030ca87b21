using System;
using AppFrameWork;
using SelvaDex;

namespace USB_PDModule
{
    /// <summary>
    /// Describes one expected message in a sequence check: its type, which occurrence to match, the
    /// packet index, and whether the tester sent it.
    /// </summary>
    public class ValidateMsgSeq
    {
        public MsgType MsgTyp = MsgType.PD;
        public MsgTypeSec msgTypeSec = MsgTypeSec.Invalid_PD_Rsp;
        public VDM_CMD VdmInt = VDM_CMD.VDM_Attention;
        public VDM_CMD_Type VdmResp = VDM_CMD_Type.VDM_Invalid;
        public VDM_CMD_QC VdmInt_QC = VDM_CMD_QC.Invalid_VDM;
        public VDM_CMD_Type_QC VdmResp_QC = VDM_CMD_Type_QC.Invalid_VDM;
        public SOP_TYPE soptype = SOP_TYPE.InvalidSop;
        public bool IstesterMsg = false;
        public bool IsVDMmsg_Validating = false;
        public int iOccurnInd = 1;
        public int iPktIndex = 0;
        public bool IsMsgRetryEn = false;
        public PDMessage ExpMsg = null;
        public ValidateMsgSeq(VDM_CMD_QC vdmint, VDM_CMD_Type_QC vdmrsp, bool Iststrmsg, int occurInd = 0, SOP_TYPE soptyp = SOP_TYPE.Sop_Control, int pktIndex = 0, MsgType msgtype = MsgType.PD, bool QcData = true)
        {
            try
            {
                Init(Iststrmsg, soptyp, occurInd);
                IsVDMmsg_Validating = true;
                VdmInt_QC = vdmint;
                VdmResp_QC = vdmrsp;
                // Plain PD is replaced with DR_Swap for VDM checks; any other type given is kept
                // as is.
                if (msgtype == MsgType.PD)
                    MsgTyp = MsgType.DR_Swap;
                else
                    MsgTyp = msgtype;
                iPktIndex = pktIndex;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateMsgSeq -> ValidateMsgSeq() " + ex);
            }

        }
        public ValidateMsgSeq(MsgType tstermsg, bool Iststermsg, int occurInd = 0, SOP_TYPE soptyp = SOP_TYPE.Sop_Control, int pktIndex = 0, MsgTypeSec typeSecPDMsg = MsgTypeSec.Invalid_PD_Rsp)
        {
            Init(Iststermsg, soptyp, occurInd);
            MsgTyp = tstermsg;
            iPktIndex = pktIndex;
            msgTypeSec = typeSecPDMsg;
        }
        /// <summary>
        /// Unlike the other constructors, this one leaves IstesterMsg at false.
        /// </summary>
        public ValidateMsgSeq(MsgType pdMsg, int occurInd = 0, SOP_TYPE soptyp = SOP_TYPE.Sop_Control, int pktIndex = 0, MsgTypeSec typeSecPDMsg = MsgTypeSec.Invalid_PD_Rsp)
        {
            iOccurnInd = occurInd;
            MsgTyp = pdMsg;
            iPktIndex = pktIndex;
            soptype = soptyp;
            msgTypeSec = typeSecPDMsg;
        }
        public ValidateMsgSeq(VDM_CMD vdmint, bool Iststrmsg, int occurInd = 0, SOP_TYPE soptyp = SOP_TYPE.Sop_Control)
        {
            Init(Iststrmsg, soptyp, occurInd);
            IsVDMmsg_Validating = true;
            VdmInt = vdmint;
        }
        public ValidateMsgSeq(VDM_CMD vdmint, VDM_CMD_Type vdmrsp, bool Iststrmsg = false, int occurInd = 0, SOP_TYPE soptyp = SOP_TYPE.Sop_Control, int pktIndex = 0, MsgType msgtype = MsgType.PD)
        {
            try
            {
                Init(Iststrmsg, soptyp, occurInd);
                IsVDMmsg_Validating = true;
                VdmInt = vdmint;
                VdmResp = vdmrsp;
                if (msgtype == MsgType.PD)
                    MsgTyp = MsgType.DR_Swap;
                else
                    MsgTyp = msgtype;
                iPktIndex = pktIndex;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateMsgSeq -> ValidateMsgSeq() " + ex);
            }
        }
        // The same constructors under the argument names the test families call them with. A named
        // parameter's nullable type (bool?, int?) keeps positional calls on the constructors above.
        public ValidateMsgSeq(VDM_CMD vdmint, VDM_CMD_Type vdmrsp, bool bTester, int lCBLS, MsgType otherMsgType)
            : this(vdmint, vdmrsp, bTester, 0, (SOP_TYPE)lCBLS, 0, otherMsgType) { }
        public ValidateMsgSeq(VDM_CMD vdmint, VDM_CMD_Type vdmrsp, int srcModeSeqIndex)
            : this(vdmint, vdmrsp, false, srcModeSeqIndex) { }
        public ValidateMsgSeq(VDM_CMD_QC vdmint, VDM_CMD_Type_QC vdmrsp, bool? expectedResponseAck, int numSkipCounter, SOP_TYPE sop_type, int dataMsgId, MsgType msgtype, bool responseTimerOnOff)
            : this(vdmint, vdmrsp, expectedResponseAck == true, numSkipCounter, sop_type, dataMsgId, msgtype, responseTimerOnOff) { }
        public ValidateMsgSeq(MsgType tstermsg, bool? isTesterMsg, int occurInd = 0, SOP_TYPE sopType = SOP_TYPE.Sop_Control, int pktIndex = 0, MsgTypeSec msgTypeSec = MsgTypeSec.Invalid_PD_Rsp)
            : this(tstermsg, isTesterMsg == true, occurInd, sopType, pktIndex, msgTypeSec) { }
        public ValidateMsgSeq(MsgType tstermsg, bool? is_TesterInit, int? bits_2to0, SOP_TYPE soptyp, int pktIndex, MsgTypeSec typeSecPDMsg)
            : this(tstermsg, is_TesterInit == true, bits_2to0 ?? 0, soptyp, pktIndex, typeSecPDMsg) { }
        public ValidateMsgSeq(MsgType tstermsg, bool? isSOP, int occurInd, SOP_TYPE soptyp)
            : this(tstermsg, isSOP == true, occurInd, soptyp) { }
        public ValidateMsgSeq(MsgType msgType, bool? bUUT, int iCollisionIndex = 0, SOP_TYPE sop_type = SOP_TYPE.Sop_Control, int iPktIndex = 0)
            : this(msgType, bUUT == true, iCollisionIndex, sop_type, iPktIndex) { }
        public ValidateMsgSeq(MsgType tstermsg, bool bTester, int lCBLS, MsgTypeSec headerExt)
            : this(tstermsg, bTester, 0, (SOP_TYPE)lCBLS, 0, headerExt) { }
        public ValidateMsgSeq(MsgType tstermsg, bool Iststermsg, int? occurInd, MsgTypeSec? msgtype_sec = null, MsgTypeSec? sectype = null, MsgTypeSec? MsgTypeSec = null)
            : this(tstermsg, Iststermsg, occurInd ?? 0, SOP_TYPE.Sop_Control, 0, msgtype_sec ?? sectype ?? MsgTypeSec ?? SelvaDex.MsgTypeSec.Invalid_PD_Rsp) { }
        public ValidateMsgSeq(MsgType tstermsg, bool Iststermsg, int occurInd, SOP_TYPE soptyp, int? msgid, MsgTypeSec msgIndSec)
            : this(tstermsg, Iststermsg, occurInd, soptyp, msgid ?? 0, msgIndSec) { }
        /// <summary>The second message sub-type is not kept.</summary>
        public ValidateMsgSeq(MsgType tstermsg, bool Iststermsg, int occurInd, SOP_TYPE soptyp, int? loopCount, MsgTypeSec typeSecPDMsg, MsgTypeSec typeSec2 = MsgTypeSec.Invalid_PD_Rsp)
            : this(tstermsg, Iststermsg, occurInd, soptyp, loopCount ?? 0, typeSecPDMsg) { }
        public ValidateMsgSeq(MsgType tstermsg, bool Iststermsg, int? D2, SOP_TYPE SopType, int Preamble, MsgTypeSec ptttCheck)
            : this(tstermsg, Iststermsg, D2 ?? 0, SopType, Preamble, ptttCheck) { }
        public ValidateMsgSeq(MsgType tstermsg, bool Iststermsg, SOP_TYPE SopType, int GlobalIdx)
            : this(tstermsg, Iststermsg, 0, SopType, GlobalIdx) { }
        public ValidateMsgSeq(MsgType tstermsg, SOP_TYPE? SOP, int iPktIndex, MsgTypeSec sec_Command)
            : this(tstermsg, 0, SOP ?? SOP_TYPE.Sop_Control, iPktIndex, sec_Command) { }
        public ValidateMsgSeq(MsgType tstermsg, bool Iststermsg, SOP_TYPE? SOP, int iPktIndex, MsgTypeSec sec_Command)
            : this(tstermsg, Iststermsg, 0, SOP ?? SOP_TYPE.Sop_Control, iPktIndex, sec_Command) { }
        public ValidateMsgSeq(MsgType tstermsg, int expMsgCount, SOP_TYPE sop, MsgTypeSec rev)
            : this(tstermsg, expMsgCount, sop, 0, rev) { }
        /// <summary>The sub-type given as its number (0xC2 is MsgTypeSec.NONE).</summary>
        public ValidateMsgSeq(MsgType tstermsg, bool Iststermsg, int occurInd, SOP_TYPE soptyp, int pktIndex, int typeSecValue)
            : this(tstermsg, Iststermsg, occurInd, soptyp, pktIndex, (MsgTypeSec)typeSecValue) { }
        public ValidateMsgSeq(VDM_CMD vdmint, VDM_CMD_Type vdmrsp, bool Iststrmsg, int occurInd, SOP_TYPE soptyp, int? prevMsgInd, MsgType msgTypeToLook)
            : this(vdmint, vdmrsp, Iststrmsg, occurInd, soptyp, prevMsgInd ?? 0, msgTypeToLook) { }
        public ValidateMsgSeq(VDM_CMD vdmint, VDM_CMD_Type vdmrsp, bool? isTesterMsg, int occurInd, SOP_TYPE sopType, int pktIndex, MsgType msgtype)
            : this(vdmint, vdmrsp, isTesterMsg == true, occurInd, sopType, pktIndex, msgtype) { }
        public ValidateMsgSeq(MsgType MessageType, bool bResponse, int occurInd, SOP_TYPE? SOP, int startIndex, MsgTypeSec VDMPacketType)
            : this(MessageType, bResponse, occurInd, SOP ?? SOP_TYPE.Sop_Control, startIndex, VDMPacketType) { }
        public ValidateMsgSeq(MsgType tstermsg, bool? IgnoreMATCH)
            : this(tstermsg, IgnoreMATCH == true) { }
        public ValidateMsgSeq(MsgType tstermsg, bool Iststermsg, SOP_TYPE msgSOPType)
            : this(tstermsg, Iststermsg, 0, msgSOPType) { }
        public ValidateMsgSeq(MsgType tstermsg, bool Iststermsg, SOP_TYPE? sOP_TYP, MsgTypeSec sec_msgType = MsgTypeSec.Invalid_PD_Rsp)
            : this(tstermsg, Iststermsg, 0, sOP_TYP ?? SOP_TYPE.Sop_Control, 0, sec_msgType) { }
        public ValidateMsgSeq(MsgType tstermsg, bool? IsTesterMsg, MsgTypeSec? expMsgType = null, MsgTypeSec? MsgTypeSec = null)
            : this(tstermsg, IsTesterMsg == true, 0, SOP_TYPE.Sop_Control, 0, expMsgType ?? MsgTypeSec ?? SelvaDex.MsgTypeSec.Invalid_PD_Rsp) { }
        public ValidateMsgSeq(MsgType tstermsg, bool Iststermsg, int chekMsgIndex, SOP_TYPE sop_Type, int? searchStInd)
            : this(tstermsg, Iststermsg, chekMsgIndex, sop_Type, searchStInd ?? 0) { }
        public ValidateMsgSeq(MsgType objTestCaseMsgType, MsgTypeSec msgTypeSource)
            : this(objTestCaseMsgType, 0, SOP_TYPE.Sop_Control, 0, msgTypeSource) { }
        public MsgType msgType { get => MsgTyp; set => MsgTyp = value; }
        public bool IsTesterMsg { get => IstesterMsg; set => IstesterMsg = value; }
        public void Init(bool Iststrmsg, SOP_TYPE soptyp = SOP_TYPE.Sop_Control, int occurInd = 0)
        {
            try
            {
                iOccurnInd = occurInd;
                IstesterMsg = Iststrmsg;
                soptype = soptyp;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateMsgSeq -> Init() " + ex);
            }
        }
        /// <summary>
        /// Turns an enum-style name into readable text by swapping underscores for spaces; a null
        /// input gives an empty string.
        /// </summary>
        public string Get_MsgName(string msgInt)
        {
            string str = "";
            try
            {
                str = msgInt.Replace('_', ' ');
            }
            catch (Exception ex)
            {

            }
            return str;
        }
    }
}
