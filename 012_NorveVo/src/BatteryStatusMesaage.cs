using SelvaDex;
using System;
using System.Collections.Generic;

namespace NorveVo
{
    /// <summary>
    /// Builds 32-bit battery status objects with at most 7 of them. Battery_Info holds the field
    /// the last BatteryInfoField call built.
    /// </summary>
    public class BatteryStatusMesaage
    {
        private const int PDOCountLimit = 7;
        private List<uint> m_BatteryStatusPowerDataObject;
        private uint Battery_Info = 0;


        public BatteryStatusMesaage()
        {
            m_BatteryStatusPowerDataObject = new List<UInt32>();
        }

        public List<UInt32> GetByteData()
        {
            return m_BatteryStatusPowerDataObject;
        }

        public bool ClearDataObjects()
        {
            m_BatteryStatusPowerDataObject.Clear();
            return true;
        }

        /// <summary>
        /// Adding BatteryStatus PDO
        /// </summary>
        /// <param name="BatteryPresentCapacity"></param>
        /// <returns></returns>
        public bool AddBatteryStatusPDO(uint BatteryPresentCapacity)
        {
            // A full list returns false and nothing is appended.
            if (m_BatteryStatusPowerDataObject.Count >= PDOCountLimit)
                return false;

            uint dataObj = 0;
            // BatteryInfoField must be called first, or the info byte stays 0.
            dataObj |= Battery_Info << 8;
            // The capacity is not masked, so its bits above 16 shift out past bit 31.
            dataObj |= BatteryPresentCapacity << 16;
            m_BatteryStatusPowerDataObject.Add(dataObj);
            return true;
        }

        /// <summary>
        /// Battery Info Field Configuration
        /// </summary>
        /// <param name="batteryStatus"></param>
        /// <param name="InvalidBatteryReference"></param>
        /// <param name="BatteryisPresent"></param>
        /// <returns></returns>
        public uint BatteryInfoField(BatteryStatus batteryStatus , bool InvalidBatteryReference = false, bool BatteryisPresent = false)
        {
            // The field is rebuilt from zero on each call, so flags from earlier calls do not stay
            // in the value.
            Battery_Info = 0;
            if (InvalidBatteryReference)
                Battery_Info |= 1 << 0;
            if (BatteryisPresent)
                Battery_Info |= 2 << 0;

            /* 00b Battery is charging
             * 01b Battery is discharging
             * 10b The battery is Idle (neither charging nor discharging)
             * 11b Reserved
             */

            if (batteryStatus == BatteryStatus.Charging)
                Battery_Info |= 0 << 0;
            else if (batteryStatus == BatteryStatus.Discharging)
                Battery_Info |= 1 << 2;
            else if (batteryStatus == BatteryStatus.Idle)
                Battery_Info |= 2 << 2;

            // Also returns the field that was built up, which AddBatteryStatusPDO puts into bits 8
            // to 15.
            return Battery_Info;
        }
    }
}
