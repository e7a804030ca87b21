/*
 * Base chart area for a full-size layout area and the stacked display areas. The constructor hides
 * the primary axes and the X cursor, shows a faint secondary Y axis with white labels, and creates
 * a RectangleAnnotation tag. The move, expand and reduce methods change Position one percent at a
 * time within fixed limits and put the tag back at the area's middle. SetY2AxisMinMax only ever
 * widens the value range and copies it onto AxisY. The tag is only created here; it is drawn only
 * after it is added to a chart's annotation collection.
 */
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;

namespace EvsaDex.ChartAreas
{
    public abstract class BaseChartArea : ChartArea
    {
        /// <summary>
        /// Copies of the placement given by DisplayChartArea; Position holds the live values that
        /// the move and resize methods change.
        /// </summary>
        protected float Top;
        protected float Height;
        /// <summary>
        /// Tag drawn beside the area; its Y is recomputed from Position each time the area moves or
        /// resizes.
        /// </summary>
        public RectangleAnnotation RectangleAnnotation;
        protected BaseChartArea()
        {
            BackColor = Color.Transparent;
           
            AxisX.Enabled =AxisEnabled.False;
            AxisX.MajorGrid.Enabled = false;
            AxisX.LineColor = Color.FromArgb(55,Color.DarkGreen);
            AxisX.MajorGrid.LineColor = Color.FromArgb(55, Color.DarkGreen);
            AxisX.MajorTickMark.Enabled = false;
            AxisX.MajorTickMark.LineColor = Color.FromArgb(55, Color.DarkGreen);
            AxisX.LabelStyle.ForeColor = Color.White;
            AxisX.LabelStyle.Font =new Font("Agency FB",7);
            AxisX.LabelStyle.Angle = 50;
            AxisX.ScrollBar.Enabled = false;
            CursorX.IsUserEnabled = false; 
            CursorX.IsUserSelectionEnabled = false;
            // A very small interval lets the cursor land on almost any X value instead of snapping
            // to whole units.
            CursorX.Interval = 0.00000001;
            CursorX.LineColor = Color.Transparent ;
            CursorX.AutoScroll = false;
            CursorX.SelectionColor = Color.Transparent;
            AxisX.ScaleView.Zoomable = false;

            AxisY.Enabled = AxisEnabled.False;
            // Values are plotted against this secondary axis (DisplayChannel uses
            // AxisType.Secondary); AxisY stays disabled but SetY2AxisMinMax keeps it at the same
            // range.
            AxisY2.Enabled =AxisEnabled.True;
            AxisY2.MajorGrid.Enabled = true;
            AxisY2.LineColor = Color.FromArgb(5,Color.DarkGreen);
            AxisY2.MajorGrid.LineColor = Color.FromArgb(5, Color.DarkGreen);
            AxisY2.MajorTickMark.LineColor = Color.FromArgb(5, Color.DarkGreen);
            // Two decimals followed by a literal A, so 0.5 shows as "0.50 A".
            AxisY2.LabelStyle.Format = "{0.00 A}";
            AxisY2.LabelStyle.ForeColor = Color.White;
          
            AxisY2.LabelStyle.Font = new Font("Agency FB", 8);
            AddRectangleAnnotation();
            BorderDashStyle = ChartDashStyle.Dot;
            BorderWidth = 0;
        }
        /// <summary>
        /// True only while Name is "BG"; the base ResetName clears the name, so a display area
        /// never matches, while LayoutChartArea restores "BG".
        /// </summary>
        public bool IsLayoutChart()
        {
            return (Name == "BG");
        }

        private void AddRectangleAnnotation()
        {
            // Position and size are in chart percent; Height 7 is why the move and resize methods
            // subtract 3.5 to centre the tag on the area.
            RectangleAnnotation = new RectangleAnnotation
            {
                X = 6.5,
                Visible = true,
                ForeColor = Color.FromArgb(99, Color.White),
                BackColor = Color.FromArgb(5, 187, 187, 187),
                BackSecondaryColor = Color.FromArgb(5, 87,87,87),
                Font = new Font("Agency FB", 10, System.Drawing.FontStyle.Regular),
                LineColor = Color.FromArgb(15, Color.FromArgb(255 - 224, 255 - 224, 255 - 224)),
                BackGradientStyle = GradientStyle.TopBottom,
                BackHatchStyle = ChartHatchStyle.LightUpwardDiagonal,
                Alignment = ContentAlignment.MiddleCenter,
                AllowSelecting = true,
                AllowMoving = true,
                Width = 3,
                Height = 7
            };
        }

        public double AxisXMinimum
        {
            get { return AxisX.Minimum; }
            set { AxisX.Minimum = value; }
        }

        public double AxisXMaximum
        {
            get { return AxisX.Maximum; }
            set { AxisX.Maximum = value; }
        }
        public double AxisYMinimum
        {
            get { return AxisY.Minimum; }
            set { AxisY.Minimum = value; }
        }

        public double AxisYMaximum
        {
            get { return AxisY.Maximum; }
            set { AxisY.Maximum = value; }
        }

        public double AxisXInterval
        {
            get { return AxisX.Interval; }
            set { AxisX.Interval = value; }
        }

        public void SetChartAreaVisibility(bool visible)
        {
            Visible = visible;
            RectangleAnnotation.Visible = visible;
        }
        public bool IsMerged { get; set; }
       
        /// <summary>
        /// Stops once Y drops below 45, so an area starting at 45 or above can go no lower than 44.
        /// </summary>
        public void MoveChartPositionUp()
        {
            if (Position.Y < 45)
               return;

            Position.Y -= 1;
            RectangleAnnotation.Y = Position.Y + Position.Height / 2F;
        }

        /// <summary>
        /// Stops once Y passes 99, so Y can reach at most 100.
        /// </summary>
        public void MoveChartPositionDown()
        {
            if (Position.Y > 99)
                return;

            Position.Y += 1;
            // Example: Y 50 and Height 20 give 50 + 10 - 3.5 = 56.5 for the tag.
            RectangleAnnotation.Y = Position.Y + Position.Height / 2F - 3.5;
        }
        /// <summary>
        /// Height grows one step at a time to at most 100.
        /// </summary>
        public void ExpandChartArea()
        {
            if (Position.Height > 99)
                return;

            Position.Height += 1;
            RectangleAnnotation.Y = Position.Y + Position.Height / 2F-3.5;
        }
        /// <summary>
        /// Height shrinks one step at a time to no less than 9.
        /// </summary>
        public void ReduceChartArea()
        {
            if (Position.Height < 10)
                return;

            Position.Height -= 1;
            RectangleAnnotation.Y = Position.Y + Position.Height / 2F -3.5;
        }
        /// <summary>
        /// Only widens the range: with 0..1 and a call of (-0.5, 2) the range becomes -0.5..2, and
        /// a later (0, 1) leaves it unchanged.
        /// </summary>
        public virtual void SetY2AxisMinMax(int series, double minValue, double maxValue)
        {
            if (AxisY2.Maximum < maxValue)
            {
                AxisY2.Maximum = maxValue;
            }
            if (AxisY2.Minimum > minValue)
            {
                AxisY2.Minimum = minValue;
            }
            AxisY.Maximum = AxisY2.Maximum;
            AxisY.Minimum = AxisY2.Minimum;
            // Interval equal to Maximum, so with a Minimum of 0 gridlines and labels appear only
            // at 0 and the maximum.
            AxisY2.Interval = AxisY2.Maximum;
        }

        public virtual void ResetBackgroundColor()
        {
            BackColor = Color.Transparent;
        }

        public virtual void ResetName()
        {
            Name = "";
        }
        /// <summary>
        /// False only makes the border colour transparent and leaves the width as it is; true draws
        /// a 1-pixel white border.
        /// </summary>
        public virtual void ConfigBorderColor(bool updatecolor)
        {
            if (!updatecolor)
                BorderColor = Color.Transparent;
            else
            {
                BorderColor = Color.White;
                BorderWidth = 1;
            }
        }
    }
}
