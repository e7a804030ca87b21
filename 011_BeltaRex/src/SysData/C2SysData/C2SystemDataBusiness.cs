/*
 * Defines plain data holders for static IP and gateway settings, equipment run time,
 * over-temperature readings per channel and a custom parameter block, each starting at zero or
 * empty. Only C2EPR_OVT_LimitUpdate has behaviour: it writes a limit into FRAM by calling the
 * integer overload of FramData.Write. That call sends one command packet over the Ethernet link
 * and waits before returning. The other classes hold no logic, so any range or consistency rules
 * for their values are left to the callers that fill them.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace BeltaRex.SysData.C2SysData
{
    /// <summary>
    /// Keeps each of the four address, gateway and RES parts as its own int with no range check, so
    /// callers must combine and validate them.
    /// </summary>
    public class C2StaticIP
    {
        public int StaticIP_Data1 { get; set; }

        public int StaticIP_Data2 { get; set; }
        public int StaticIP_Data3 { get; set; }
        public int StaticIP_Data4 { get; set; }

        public int Static_Gateway_Data1 { get; set; }
        public int Static_Gateway_Data2 { get; set; }
        public int Static_Gateway_Data3 { get; set; }
        public int Static_Gateway_Data4 { get; set; }

        public int StaticIP_RES1 { get; set; }
        public int StaticIP_RES2 { get; set; }
        public int StaticIP_RES3 { get; set; }
        public int StaticIP_RES4 { get; set; }
        public C2StaticIP()
        {
            StaticIP_Data1 = 0;
            StaticIP_Data2 = 0;
            StaticIP_Data3 = 0;
            StaticIP_Data4 = 0;

            Static_Gateway_Data1 = 0;
            Static_Gateway_Data2 = 0;
            Static_Gateway_Data3 = 0;
            Static_Gateway_Data4 = 0;

            StaticIP_RES1 = 0;
            StaticIP_RES2 = 0;
            StaticIP_RES3 = 0;
            StaticIP_RES4 = 0;
        }
    }

    /// <summary>
    /// Every counter and last-on time part is a separate int set to zero.
    /// </summary>
    public class EquipmentRunTime
    {
        public int NO_OF_POINTS { get; set; }//4 data 0 to 4 is enuff
        public int EQUIPMENT_ON_TIME_MIN { get; set; }
        public int EQUIPMENT_ON_CYCLES { get; set; }
        public int LAST_EQUIPMET_ON_DATE { get; set; }
        public int LAST_EQUIPMET_ON_MONTH { get; set; }
        public int LAST_EQUIPMET_ON_YEAR { get; set; }
        public int LAST_EQUIPMET_ON_HOUR { get; set; }
        public int LAST_EQUIPMET_ON_MIN { get; set; }
        public int LAST_EQUIPMET_ON_SEC { get; set; }
        public EquipmentRunTime()
        {
            NO_OF_POINTS = 0;
            EQUIPMENT_ON_TIME_MIN = 0;
            EQUIPMENT_ON_CYCLES = 0;
            LAST_EQUIPMET_ON_DATE = 0;
            LAST_EQUIPMET_ON_MONTH = 0;
            LAST_EQUIPMET_ON_YEAR = 0;
            LAST_EQUIPMET_ON_HOUR = 0;
            LAST_EQUIPMET_ON_HOUR = 0;
            LAST_EQUIPMET_ON_MIN = 0;
            LAST_EQUIPMET_ON_SEC = 0;
        }
    }

    /// <summary>
    /// Values can only be set through the constructor, so a reading cannot be changed after it is
    /// built.
    /// </summary>
    public class C2OvtData
    {
        public int Index { get; private set; }
        public int Value { get; private set; }
        public int Day { get; private set; }
        public int Month { get; private set; }
        public int Year { get; private set; }
        public int Hour { get; private set; }
        public int Minute { get; private set; }
        public int Second { get; private set; }

        public C2OvtData(int index, int value, int day, int month, int year, int hour, int minute, int seconds)
        {
            Index = index;
            Value = value;
            Day = day;
            Month = month;
            Year = year;
            Hour = hour;
            Minute = minute;
            Second = seconds;
        }
    }
    /// <summary>
    /// OvtDataList starts as an empty list rather than null, so readings can be added at once.
    /// </summary>
    public class C2OvtChannelData
    {
        public int ChannelIndex { get; set; }
        public int No_Of_Points { get; set; }
        public int Limit { get; set; }
        public int Count { get; set; }
        public int TrackingIndex { get; set; }

        /// <summary>
        /// Nothing here ties Count, Limit or No_Of_Points to the number of items in this list.
        /// </summary>
        public List<C2OvtData> OvtDataList { get; set; }

        public C2OvtChannelData()
        {
            ChannelIndex = 0;
            No_Of_Points = 0;
            Limit = 0;
            Count = 0;
            TrackingIndex = 0;

            OvtDataList = new List<C2OvtData>();
        }
    }


    /// <summary>
    /// Each instance owns its own FramData. The write path here does not use that object's RawData
    /// buffer.
    /// </summary>
    public class C2EPR_OVT_LimitUpdate
    {
        // FRAM Data
        private BeltaRex.SysData.Data.FramData mFramData;
        public C2EPR_OVT_LimitUpdate()
        {
            mFramData = new BeltaRex.SysData.Data.FramData();
            return;
        }
        /// <summary>
        /// Returns false on address 0, on a failed send or on an exception, and true only when the
        /// link write succeeds.
        /// </summary>
        public bool UpdateOVTemperatureLimit(int Limit, uint address)
        {
            try
            {
                // Address 0 is rejected before any packet is built or sent.
                if (address != 0)
                {
                    // The packet puts the address high byte first, then the limit low byte first.
                    // For example, Limit 300 at address 0x0120 ends with 0x01, 0x20, 0x2C, 0x01.
                    // Only the low 16 bits of each value are placed, and the call waits about 100
                    // ms afterwards.
                    return mFramData.Write(Limit, FramByte.TWO, address);
                }
            }
            catch (Exception ex)
            {
                // The error is logged at info level, and the method then falls through to return
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeInfo, ex.ToString(), DebLogIdentifier.Debug_log_All);
            }

            return false;
        }
    }

    /// <summary>
    /// All twenty fields start at zero. Only the first four have specific names.
    /// </summary>
    public class CustomBlock_16_SubBlock_1 // Parameters selecting and inputing is specific to chip id
    {
        public int BUSIDLE_TWO_TONE_OFFSET { get; set; }
        public int BUSIDLE_TWO_TONE_5M_PK_PK { get; set; }
        public int BUSIDLE_TWO_TONE_750K_PK_PK { get; set; }
        public int BUSIDLE_Voltage_Divider_Selection { get; set; }
        public int DATA5 { get; set; }
        public int DATA6 { get; set; }
        public int DATA7 { get; set; }
        public int DATA8 { get; set; }
        public int DATA9 { get; set; }
        public int DATA10 { get; set; }
        public int DATA11 { get; set; }
        public int DATA12 { get; set; }
        public int DATA13 { get; set; }
        public int DATA14 { get; set; }
        public int DATA15 { get; set; }
        public int DATA16 { get; set; }
        public int DATA17 { get; set; }
        public int DATA18 { get; set; }
        public int DATA19 { get; set; }
        public int DATA20 { get; set; }

        public CustomBlock_16_SubBlock_1()
        {
            BUSIDLE_TWO_TONE_OFFSET = 0;
            BUSIDLE_TWO_TONE_5M_PK_PK = 0;
            BUSIDLE_TWO_TONE_750K_PK_PK = 0;
            BUSIDLE_Voltage_Divider_Selection = 0;
            DATA5 = 0;
            DATA6 = 0;
            DATA7 = 0;
            DATA8 = 0;
            DATA9 = 0;
            DATA10 = 0;
            DATA11 = 0;
            DATA12 = 0;
            DATA13 = 0;
            DATA14 = 0;
            DATA15 = 0;
            DATA16 = 0;
            DATA17 = 0;
            DATA18 = 0;
            DATA19 = 0;
            DATA20 = 0;
        }


    }
}
