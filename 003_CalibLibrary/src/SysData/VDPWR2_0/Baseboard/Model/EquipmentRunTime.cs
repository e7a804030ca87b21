/*
 * Plain data holders for equipment run-time totals and per-channel OVT records; they store values
 * only and contain no decoding or checking logic.
 */
using System.Collections.Generic;

namespace CalibLibrary.SysData.VDPWR2_0.Baseboard.Model
{
    #region EquipmentRuntime

    /// <summary>
    /// Totals and the last power-on time; on-time minutes and on-cycles are unsigned 64-bit, and
    /// the time is kept as six separate integers.
    /// </summary>
    public class EquipmentRunTime
    {
        public int NO_OF_POINTS { get; set; }
        public ulong EQUIPMENT_ON_TIME_MIN { get; set; }
        public ulong EQUIPMENT_ON_CYCLES { get; set; }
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
    #endregion

    #region OVTChannelData

    /// <summary>
    /// Groups one channel's counters with its list of OvtData entries; the list starts empty rather
    /// than null, so entries can be added straight after construction.
    /// </summary>
    public class OvtChannelData
    {
        public int ChannelIndex { get; set; }
        public int No_Of_Points { get; set; }
        public int Limit { get; set; }
        public int Count { get; set; }
        public int TrackingIndex { get; set; }
        public List<OvtData> OvtDataList { get; set; }

        public OvtChannelData()
        {
            ChannelIndex = 0;
            No_Of_Points = 0;
            Limit = 0;
            Count = 0;
            TrackingIndex = 0;
            OvtDataList = new List<OvtData>();
        }
    }

    /// <summary>
    /// Cannot change after construction: every property has a private setter and is set only in the
    /// constructor. The time is kept as six integers rather than a DateTime, so out-of-range parts
    /// are accepted as given.
    /// </summary>
    public class OvtData
    {
        #region "Public Properties"
        public int Index { get; private set; }
        public int Value { get; private set; }
        public int Day { get; private set; }
        public int Month { get; private set; }
        public int Year { get; private set; }
        public int Hour { get; private set; }
        public int Minute { get; private set; }
        public int Second { get; private set; }
        #endregion
        public OvtData(int index, int value, int day, int month, int year, int hour, int minute, int seconds)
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
    #endregion
}
