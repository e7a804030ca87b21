using System.Collections;

namespace BeltaRex.SysData
{
    /// <summary>Kind of calibration data a channel holds.</summary>
    public enum BeltaRexDataType
    {
        NONE
    }

    /// <summary>
    /// Base of the per-channel calibration records: CalData maps each calibration point to its
    /// calibrated value, kept sorted by point.
    /// </summary>
    public class ChannelBaseClass
    {
        public SortedList CalData { get; set; } = new SortedList();
    }
}
