using System;
using System.Collections.Generic;

namespace PelvoTec.DataPoints
{
    /// <summary>
    /// A chunk of display values with its time span in clock ticks and the Y axis limits.
    /// </summary>
    [Serializable]
    public class ShortDisplayPoint
    {
        public List<double> DisplayDataChunk = new List<double>();
        public long StartDataLongTime;
        public long EndDataLongTime;
        public long AbsoluteStartTime;
        public long AbsoluteEndTime;
        public int YaxisMax;
        public int YaxisMin;
    }
}
