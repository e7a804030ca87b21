/*
 * Event data giving an X axis minimum, maximum and interval.
 */
using System;

namespace EvsaDex.Helpers
{
    public class AxisXIntervalEventArgs : EventArgs
    {
        public double AxisXMinimum { get; set; }
        public double AxisXMaximum { get; set; }
        public double AxisXInterval { get; set; }
    }
}
