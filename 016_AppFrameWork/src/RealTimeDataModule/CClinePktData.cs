/*
 * Holds one decoded CC line packet for display or analysis: its index, start and stop ticks,
 * channel, type, description, SOP type, roles, decoded header and payload lines, and DP AUX raw
 * text. Values enter only through the constructors and are read back through getter-only
 * properties. The DP AUX field and the two time-difference fields are public and can be changed
 * afterwards.
 */
using System;
using System.Collections.Generic;

namespace AppFrameWork.RealTimeDataModule
{
    [Serializable]
    public class CClinePktData
    {
        private int m_Index = 0;
        private long m_StartTick = 0;
        private long m_StopTick = 0;
        private int m_Channel = 0;
        /// <summary>
        /// Nullable, so the full constructor can store null as well as true or false; the default
        /// constructor sets false.
        /// </summary>
        private bool? m_IsTesterMsg = false;
        private string m_PktType = "";
        private string m_Description = "";
        private string m_SOPType = "";
        private string m_DataRole = "";
        private string m_PowerRole = "";
        private List<string> m_Header_payloaddecode = null;

        public int Index
        {
            get
            {
                return m_Index;
            }
        }

        public long StartTick
        {
            get
            {
                return m_StartTick;
            }
        }
        public long StopTick
        {
            get
            {
                return m_StopTick;
            }
        }
        public int Channel
        {
            get
            {
                return m_Channel;
            }
        }
        public bool? IsTesterPkt
        {
            get
            {
                return m_IsTesterMsg;
            }
        }
        public string PktType
        {
            get
            {
                return m_PktType;
            }
        }
        public string Description
        {
            get
            {
                return m_Description;
            }
        }
        public string SOPType
        {
            get
            {
                return m_SOPType;
            }
        }
        public string DataRole
        {
            get
            {
                return m_DataRole;
            }
        }
        public string PowerRole
        {
            get
            {
                return m_PowerRole;
            }
        }

        /// <summary>
        /// Returns the stored list itself, so edits through it change this packet. It is empty
        /// after the default constructor and is whatever the caller passed, including null, after
        /// the full constructor.
        /// </summary>
        public List<string> Header_Payload
        {
            get
            {
                return m_Header_payloaddecode;
            }
        }

        /// <summary>
        /// Unlike the other backing fields this one is public, so it can be rewritten after
        /// construction even though DPAuxRawData has no setter.
        /// </summary>
        public string m_DPAuxRawData = "";

        public string DPAuxRawData
        {
            get
            {
                return m_DPAuxRawData;
            }
        }

        /// <summary>
        /// Neither constructor takes these; both start at 0 and are left for other code to fill.
        /// </summary>
        public long PrevPacketTimeDiff = 0;
        public long NextPacketTimeDiff = 0;

        /// <summary>
        /// SOP type, data role and power role are not assigned here and keep their "" field
        /// initializers.
        /// </summary>
        public CClinePktData()
        {
            m_Index = 0;
            m_StartTick = 0;
            m_StopTick = 0;
            m_Channel = 0;
            m_IsTesterMsg = false;
            m_PktType = "";
            m_Description = "";
            m_Header_payloaddecode = new List<string>();
            m_DPAuxRawData = "";
            PrevPacketTimeDiff = 0;
            NextPacketTimeDiff = 0;
        }

        /// <summary>
        /// startIndex and stopIndex are stored as StartTick and StopTick. Every argument is kept as
        /// given, with no checks.
        /// </summary>
        public CClinePktData(int index, long startIndex, long stopIndex, int channel, bool? isTesterPkt, string pktType, string description, string sopType, List<string> Header_paylodDec, string dataRole, string powrole, string dpAuxRawData)
        {
            m_Index = index;
            m_StartTick = startIndex;
            m_StopTick = stopIndex;
            m_Channel = channel;
            m_IsTesterMsg = isTesterPkt;
            m_PktType = pktType;
            m_Description = description;
            m_SOPType = sopType;
            m_Header_payloaddecode = Header_paylodDec;
            m_DataRole = dataRole;
            m_PowerRole = powrole;
            m_DPAuxRawData = dpAuxRawData;
        }
    }
}
