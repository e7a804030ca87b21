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
        public ValidateMsgSeq(VDM_CMD vdmint, VDM_CMD_Type vdmrsp, bool Iststrmsg, int occurInd = 0, SOP_TYPE soptyp = SOP_TYPE.Sop_Control, int pktIndex = 0, MsgType msgtype = MsgType.PD)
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
