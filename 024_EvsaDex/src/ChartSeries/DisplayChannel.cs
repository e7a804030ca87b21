/*
 * Fast-line series of width 2 for one channel, drawn in the given colour in the named area and
 * plotted against the secondary Y axis, whose range SetY2AxisMinMax manages.
 */
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;
using EvsaDex.ChartAreas;

namespace EvsaDex.ChartSeries
{
    public class DisplayChannel : BaseChannel
    {
        public DisplayChannel(BaseChartArea ca, string chartAreaName, string seriesName, Color seriesColor)
            : base(ca)
        {
            ChartArea =chartAreaName ;
            YAxisType = AxisType.Secondary;
            ChartType = SeriesChartType.FastLine;
            Color = seriesColor;
            BorderWidth = 2;
            Name = seriesName;
            
        }
    }
}
