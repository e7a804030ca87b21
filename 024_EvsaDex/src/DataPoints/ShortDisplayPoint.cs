/*
 * Serializable holder for one stretch of chart data: the list of values, two pairs of long times
 * and integer Y-axis limits.
 */
using System;
using System.Collections.Generic;

namespace EvsaDex.DataPoints
{
    [Serializable]
    public class ShortDisplayPoint
    {
        public List<double> DisplayDataChunk;
        public long StartDataLongTime;
        public long EndDataLongTime;
        public long AbsoluteStartTime;
        public long AbsoluteEndTime;
        public int YaxisMax;
        public int YaxisMin;        

        public ShortDisplayPoint()
        {
            this.StartDataLongTime = 0;
            this.EndDataLongTime = 0;
            this.AbsoluteStartTime = 0;
            this.AbsoluteEndTime = 0;
            this.YaxisMin = 0;
            this.YaxisMax = 0;
            // The list is created here, so a new instance never has a null DisplayDataChunk; every
            // number starts at zero.
            this.DisplayDataChunk = new List<double>();
            
        }

        
    }
}
