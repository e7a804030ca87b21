/*
 * Event data for a chart selection in progress: start and end values, two mouse-down integers and
 * a selected flag.
 */
using System;

namespace EvsaDex.EventArgs
{
    public class ChartSelectionChangingEventArgs : System.EventArgs
    {
        public double SelectionStart { get; set; }

        public double SelectionEnd { get; set; }

        public int MouseDownLeft { get; set; }

        public int MouseDownRight { get; set; }

        public bool Selected { get; set; }
    }
}
