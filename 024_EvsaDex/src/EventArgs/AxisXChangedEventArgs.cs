/*
 * Event data for a change of the X axis: its minimum, maximum, interval and scale view size.
 */
using System;

namespace EvsaDex.EventArgs
{
    public class AxisXChangedEventArgs : System.EventArgs
    {
        public double AxisXMinimum { get; set; }
        public double AxisXMaximum { get; set; }
        public double AxisXInterval { get; set; }
        public double ScaleViewSize { get; set; }
    }
}
