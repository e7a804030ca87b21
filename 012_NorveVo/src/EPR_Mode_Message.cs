/*
 * Packs EPR_Mode requests into 32-bit data objects held in an internal list, and GetByteData hands
 * out that live list rather than a copy. AddEPR_ModeMessage appends at most one object until
 * ClearDataObjects empties the list.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using AppFrameWork;

namespace NorveVo
{
    public class EPR_Mode_Message
    {
        private const int PDOCountLimit = 1;
        private List<uint> m_EPRMsgPowerDataObject;

        // For Searching
        public List<KeyValuePair<string, string>> Header = new List<KeyValuePair<string, string>>();
        public List<Dictionary<string, string>> PDO = new List<Dictionary<string, string>>();

        public List<uint> GetByteData()
        {
            return m_EPRMsgPowerDataObject;
        }
        public EPR_Mode_Message()
        {
            this.m_EPRMsgPowerDataObject = new List<uint>();
        }

        public bool ClearDataObjects()
        {
            this.m_EPRMsgPowerDataObject.Clear();
            return true;
        }
        //5.4.10
        public bool AddEPR_ModeMessage(uint Action, uint Data)
        {
            // A second add is refused with false and leaves the list unchanged, so
            // ClearDataObjects must run before building a new object.
            if (this.m_EPRMsgPowerDataObject.Count >= PDOCountLimit)
                return false;

            UInt32 objectInfo = 0;
            UInt32 objectData = 0;

            #region EPR_Mode DO CommandType
            // Action 1 with Data 0x2A gives 0x01000000 | 0x002A0000 = 0x012A0000. Actions 2, 3 and
            // 5 keep only the action byte. Actions outside 1 to 5 are stored unshifted and Data is
            // dropped.
            if (Action >= 1 && Action <= 5)
            {
                if (Action == 4 || Action == 1)
                {
                    objectData |= Data << 16;
                }
                Action = objectInfo | (Action << 24);
            }
            #endregion
            UInt32 objectData1 = Action | objectData;

            this.m_EPRMsgPowerDataObject.Add(objectData1);
            return true;
        }

    }
}
