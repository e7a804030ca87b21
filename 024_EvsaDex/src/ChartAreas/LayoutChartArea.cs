/*
 * Background area named BG that covers the whole chart at (0, 0, 100, 100) and carries the visible
 * X axis, labelled in seconds. The display areas align to it, and it holds the user's X cursor
 * selection when zoom is enabled. Its tag is hidden and its secondary axis is off. For that reason
 * SetY2AxisMinMax does nothing here, and ResetName restores BG instead of clearing the name, so
 * IsLayoutChart stays true.
 */
using AxisType = System.Windows.Forms.DataVisualization.Charting.AxisType;
using AxisEnabled = System.Windows.Forms.DataVisualization.Charting.AxisEnabled;
using System.Drawing;

namespace EvsaDex.ChartAreas
{
    public class LayoutChartArea : BaseChartArea
    {
        public LayoutChartArea()
        {
            Name = "BG";
            BackColor = Color.Transparent;
            Position.Auto = false;
            Position.Height = 100;
            Position.Width = 100;
            Position.X = 0;
            Position.Y = 0;
            // Fixed inner plot: it starts 9% from the left, is 87% wide and 92% tall, which leaves
            // the bottom 8% for the slanted X labels.
            InnerPlotPosition.Auto = false;
            InnerPlotPosition.Height = 92;
            InnerPlotPosition.Width = 87;
            InnerPlotPosition.X = 9;
            InnerPlotPosition.Y = 0;

            AxisX.Enabled = AxisEnabled.True;
            AxisX.MajorTickMark.Enabled = true;
            AxisX.MajorGrid.Enabled = true;
            AxisX.MinorGrid.Enabled = false;
            AxisX.LineColor = Color.FromArgb(55,Color.DarkGreen);
            AxisX.MajorGrid.LineColor = Color.FromArgb(55, Color.DarkGreen);
            AxisX.MinorGrid.LineColor = Color.FromArgb(55,Color.DarkGreen);
            // Six decimals and a literal s, so 0.0125 shows as "0.012500s".
            AxisX.LabelStyle.Format = "{0.000000}s";

            AxisY.Enabled = AxisEnabled.True;
            AxisY.LineColor =Color.FromArgb(55, Color.DarkGreen);
            AxisY.MajorGrid.Enabled = false;
            AxisY.MinorGrid.Enabled = false;
            // The axis is enabled, but its labels are transparent, so no Y values are shown.
            AxisY.LabelStyle.ForeColor = Color.Transparent;
            AxisY.MajorTickMark.Enabled = false;

                     
            AxisY2.Enabled = AxisEnabled.False;

            RectangleAnnotation.Name = "BGD";
            RectangleAnnotation.Text = "BG";
            RectangleAnnotation.BackColor =Color.FromArgb(75, 236, 66, 52);
            RectangleAnnotation.BackSecondaryColor =Color.FromArgb(25, 236, 66, 52);
            RectangleAnnotation.Visible = false;
        }

        /// <summary>
        /// One switch for user cursor and selection. When it is off, the selection colour is
        /// transparent and the cursor line has zero width, so nothing is drawn.
        /// </summary>
        public void SetZoomEnabled(bool bEnable)
        {
            CursorX.IsUserEnabled = bEnable;
            CursorX.IsUserSelectionEnabled = bEnable;
            CursorX.SelectionColor = bEnable? Color.FromArgb(5, Color.White): Color.Transparent;
            CursorX.LineWidth = bEnable ? 1: 0;
        }
        public override void SetY2AxisMinMax(int series, double minValue, double maxValue)
        {
            return;
        }

        public override void ResetBackgroundColor()
        {
            BackColor = Color.Transparent;
        }

        public override void ResetName()
        {
            Name = "BG";
            RectangleAnnotation.Name = "BGD";
            RectangleAnnotation.Text = "BG";
        }

        public void ResetCursorSelection()
        {
            // Both ends are set to the same value, so no span is left selected.
            CursorX.SelectionStart = -1;
            CursorX.SelectionEnd = -1;
        }
    }
}
