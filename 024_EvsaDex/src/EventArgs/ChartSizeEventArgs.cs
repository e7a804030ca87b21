/*
 * Event data giving a chart's left offset, its size, and its outer and inner plot positions, both
 * as RectangleF and as charting ElementPosition objects.
 */
using System;

namespace EvsaDex.EventArgs
{
    public class ChartSizeEventArgs : System.EventArgs
    {
        public int ChartLeft { get; set; }
        public System.Drawing.Size ChartSize { get; set; }
        public System.Drawing.RectangleF ChartPositionRectangleF { get; set; }
        public System.Drawing.RectangleF ChartInnerPlotPositionRectangleF { get; set; }
        public System.Windows.Forms.DataVisualization.Charting.ElementPosition ChartElementPosition { get; set; }
        public System.Windows.Forms.DataVisualization.Charting.ElementPosition ChartInnerElementPosition { get; set; }

    }
}
