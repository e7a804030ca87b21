/*
 * Holds a list of 32-bit data objects that GetByteData returns directly, so callers see and can
 * change the same list that ClearDataObjects empties.
 */
using System;
using System.Collections.Generic;

namespace NorveVo
{
    class BISTMessage
    {
        private const int PDOCountLimit = 7;
        private List<uint> m_BISTMsgPowerDataObject;
        
        public List<UInt32> GetByteData()
        {
            return m_BISTMsgPowerDataObject;
        }

        public bool ClearDataObjects()
        {
            m_BISTMsgPowerDataObject.Clear();
            return true;
        }

        public BISTMessage()
        {
            m_BISTMsgPowerDataObject = new List<UInt32>();
        }

        public bool AddBistDataObj()
        {
            return true;
        }

        
    }
}
