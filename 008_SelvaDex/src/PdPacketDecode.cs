/*
 * Holds one message's decode results for display: the packet type, message id, data role, header,
 * payload words, times and decode text as strings, next to their typed values and decoded PDO
 * list. Callers fill the public fields after construction; no logic here reads or fills them.
 */
using System;
using System.Collections.Generic;

namespace SelvaDex
{
    public class PdPacketDecode
    {
        #region pdPacketDecode
        /// <summary>
        /// Overrides two initializer values: soptp becomes SOP rather than NONE, and payloadlist
        /// and PdoList become empty lists rather than null, so new objects start as SOP packets
        /// ready for appends. strIsTester and MsgDesc are not touched and keep their ""
        /// initializers.
        /// </summary>
        public PdPacketDecode()
        {
            try
            {
                soptp = SOP_TYPE.SOP;
                msgID = 0;
                msgPwrRole = Port_Power_Role.NONE;
                msgDataRole = PD_PORT_Type.NONE;
                m_Header = 0x0000;
                PdoList = new List<PDOData>();
                strPortDataRole = "";
                strPackettype = "";
                strmsgid = "";
                strpacketdecode = "";
                payloadlist = new List<string>();
                strheader = "";
                strStartTime = "";
                strStopTime = "";
                vdmCmd = VDM_CMD.Unknown;
                vdmCmdType = VDM_CMD_Type.UNKNOWN;
                msgType = MsgType.Unknown;
                msgTypeSec = MsgTypeSec.NONE;
                dStartTime = 0.0;
                dStopTime = 0.0;
                IsTesterMsg = false;
            }
            catch (Exception ex) { }
        }
        #endregion pdPacketDecode
        public string strIsTester = "";
        public bool IsTesterMsg = false;
        public SOP_TYPE soptp = SOP_TYPE.NONE;
        public MsgType msgType = MsgType.Unknown;
        public MsgTypeSec msgTypeSec = MsgTypeSec.NONE;
        /// <summary>
        /// msgID is unsigned here, while PDMessage stores it as int, so copying between the two
        /// types needs a cast.
        /// </summary>
        public UInt32 msgID = 0;
        public Port_Power_Role msgPwrRole = Port_Power_Role.NONE;
        public PD_PORT_Type msgDataRole = PD_PORT_Type.NONE;
        public VDM_CMD vdmCmd = VDM_CMD.Unknown;
        public VDM_CMD_Type vdmCmdType = VDM_CMD_Type.UNKNOWN;
        public string strPortDataRole = "";
        public string strPackettype = "";
        public string strmsgid = "";
        public string strpacketdecode = "";
        public string strheader = "";
        /// <summary>
        /// Null only under the field initializer; every constructed object gets an empty list.
        /// </summary>
        public List<string> payloadlist = null;
        public string strStartTime = "";
        public string strStopTime = "";
        public double dStartTime = 0.0;
        public double dStopTime = 0.0;
        public string MsgDesc = "";
        private string strErrorDesc = "";
        private string strErrorTypeDesc = "";
        public List<PDOData> PdoList = null;
        public int iDataObjCnt = 0;
        private UInt32 m_Header = 0x0000;
    }
}
