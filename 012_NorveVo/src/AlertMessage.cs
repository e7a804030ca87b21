/*
 * Packs alert fields into 32-bit data objects held in one list, which is capped at seven entries.
 * GetByteData hands callers the live list, and ClearDataObjects empties it.
 */
using System;
using System.Collections.Generic;

namespace NorveVo
{
    class AlertMessage
    {
        private const int PDOCountLimit = 7;
        private List<uint> m_AlertMsgPowerDataObject;

        public AlertMessage()
        {
            m_AlertMsgPowerDataObject = new List<UInt32>();
        }

        public List<UInt32> GetByteData()
        {
            return m_AlertMsgPowerDataObject;
        }

        public bool ClearDataObjects()
        {
            m_AlertMsgPowerDataObject.Clear();
            return true;
        }

        private bool AddAlertDataObj(uint SwappableBatteries, uint FixedBatteries, uint Alert_Type)
        {
            // At the cap the object is refused and false is returned, leaving the list as it was.
            if (m_AlertMsgPowerDataObject.Count >= PDOCountLimit)
                return false;

            uint dataObj = 0;

            // Fields are not masked, so a SwappableBatteries value of 0x1F also sets bit 20.
            dataObj |= SwappableBatteries << 16;
            dataObj |= FixedBatteries << 20;
            dataObj |= Alert_Type << 24;

            m_AlertMsgPowerDataObject.Add(dataObj);
            return true;
        }

    }
}
