/*
 * Holds one decoded packet record whose values are exposed through getter-only properties and
 * filled by one of two constructors. The parameterless constructor yields an empty record with
 * zeroed ticks, empty strings and an empty header list. The full constructor takes every value at
 * once and keeps the caller's header list rather than copying it. The two time-difference fields
 * and the raw AUX string field are public, so they can still change after construction.
 */
using System;
using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// Marked serializable so records can go through .NET serialization; private fields are part of
    /// the serialized state as well.
    /// </summary>
    [Serializable()]
    public class CClinePktData
    {

        private int m_Index = 0;
        private long m_StartTick = 0;
        private long m_StopTick = 0;
        private int m_Channel = 0;
        /// <summary>
        /// Nullable so a record can carry true, false or no value; it defaults to false, and only
        /// the full constructor can set it to null.
        /// </summary>
        private bool? m_IsTesterMsg = false;
        private string m_PktType = "";
        private string m_Description = "";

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
        #region USBPD specific

        public string SOPType
        {
            get
            {
                return m_SOPType;
            }
        }
        private string m_SOPType = "";
        #endregion
        #region Header/properties and Payload decoding
        /// <summary>
        /// Null only until a constructor runs: the parameterless one creates an empty list, while
        /// the full one stores whatever list is passed, null included.
        /// </summary>
        private List<string> m_Header_payloaddecode = null;
        public List<string> Header_Payload
        {
            get
            {
                return m_Header_payloaddecode;
            }
        }
        #endregion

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

        private string m_DataRole = "";
        private string m_PowerRole = "";

        // AUX
        public string DPAuxRawData
        {
            get
            {
                return m_DPAuxRawData;
            }
        }

        /// <summary>
        /// Public, so callers can overwrite it directly even though the DPAuxRawData property has
        /// no setter.
        /// </summary>
        public string m_DPAuxRawData = "";

        // Packet TimeDiff
        public long PrevPacketTimeDiff = 0;
        public long NextPacketTimeDiff = 0;


        public CClinePktData()
        {
            this.m_Index = 0;
            this.m_StartTick = 0;
            this.m_StopTick = 0;
            this.m_Channel = 0;
            this.m_IsTesterMsg = false;
            this.m_PktType = "";
            this.m_Description = "";
            this.m_Header_payloaddecode = new List<string>();
            this.m_DPAuxRawData = "";
            this.PrevPacketTimeDiff = 0;
            this.NextPacketTimeDiff = 0;

        }

        /// <summary>
        /// Stores startIndex and stopIndex as the start and stop ticks; SOP type and both roles are
        /// set only here, and the two time-difference fields stay at zero.
        /// </summary>
        public CClinePktData(int index, long startIndex, long stopIndex, int channel, bool? isTesterPkt, string pktType, string description, string sopType, List<string> Header_paylodDec, string dataRole, string powrole, string dpAuxRawData)
        {
            this.m_Index = index;
            this.m_StartTick = startIndex;
            this.m_StopTick = stopIndex;
            this.m_Channel = channel;
            this.m_IsTesterMsg = isTesterPkt;
            this.m_PktType = pktType;
            this.m_Description = description;
            this.m_SOPType = sopType;
            // Keeps the reference, so later changes to the caller's list show up through
            // Header_Payload.
            this.m_Header_payloaddecode = Header_paylodDec;
            this.m_DataRole = dataRole;
            this.m_PowerRole = powrole;
            this.m_DPAuxRawData = dpAuxRawData;
        }
    }
}
