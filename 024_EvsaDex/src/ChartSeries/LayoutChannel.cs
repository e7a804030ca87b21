/*
 * Series named BG in the BG area; its transparent colour means the area holds a series while no
 * line is visible.
 */
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;
using EvsaDex.ChartAreas;

namespace EvsaDex.ChartSeries
{
    public class LayoutChannel : BaseChannel
    {
        public LayoutChannel(BaseChartArea ca)
            : base(ca)
        {
            ChartArea = "BG";
            ChartType = SeriesChartType.FastLine;
            Color = Color.Transparent;
            BorderWidth = 1;
            Name = "BG";
        }
    }
}
