/*
 * Builds a draggable, solid, slate-blue vertical line tagged MarkerType.O. The line is bound to
 * the given X axis and clipped to the named chart area.
 */
using System.Windows.Forms.DataVisualization.Charting;
using FensaVio;

namespace EvsaDex.Markers
{
    public sealed class OMarker : BaseMarker
    {
        public OMarker(Axis bindingAxis, string chartAreaName, double height)
        {
            MarkerType = MarkerType.O;
            AxisX = bindingAxis;
            IsSizeAlwaysRelative = true;
            // Draws the line across the full extent of the chart area.
            IsInfinitive = true;
            Name = "OMARKER";
            AllowMoving = true;
            LineColor = System.Drawing.Color.SlateBlue;
            LineWidth = 2;
            LineDashStyle = ChartDashStyle.Solid;
            ClipToChartArea = chartAreaName;
            Height = height;
        }
    }
}
