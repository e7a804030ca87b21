/*
 * One stacked plot strip that takes its X and Width from the layout area so it lines up with the
 * shared time axis. The caller supplies its height, top, name and back colour.
 */
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;

namespace EvsaDex.ChartAreas
{
    public class DisplayChartArea: BaseChartArea
    {
        public DisplayChartArea(LayoutChartArea lca, float height, float top, string name, Color chartAreaBackColor)
        {
            this.Name = name;
            BackColor = chartAreaBackColor;
            // Aligns this plot with the area named BG. The value range starts at 0..1 for
            // SetY2AxisMinMax to widen.
            AlignWithChartArea = "BG";
            Position.Auto = false;
            Position.X = lca.Position.X;
            Position.Width = lca.Position.Width;
            Position.Height = height;
            Position.Y = top;
            Top =top; 
            Height =height;
            AxisY2.Minimum = 0;
            AxisY2.Maximum = 1;
            RectangleAnnotation.Name = name + "D";
            RectangleAnnotation.Text = name;
          
        }

  
    }
}
