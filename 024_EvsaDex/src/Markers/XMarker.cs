/*
 * Same setup as the O marker but brown and tagged MarkerType.X: a draggable vertical line on the
 * given X axis, clipped to the named chart area.
 */
using System.Windows.Forms.DataVisualization.Charting;
using FensaVio;

namespace EvsaDex.Markers
{
    public sealed class XMarker : BaseMarker
    {
        public XMarker(Axis bindingAxis, string chartAreaName, double height)
        {
            MarkerType = MarkerType.X;
            AxisX = bindingAxis;
            // Height is read in relative chart coordinates, not axis units.
            IsSizeAlwaysRelative = true;
            IsInfinitive = true;
            Name = "XMARKER";
            AllowMoving = true;
            LineColor = System.Drawing.Color.Brown;
            LineWidth = 2;
            LineDashStyle = ChartDashStyle.Solid;
            ClipToChartArea = chartAreaName;
            Height = height;
        }

    }
}
