/*
 * Paints a checkbox as a toggle switch: a rounded track inset by Padding and a round knob.
 * Unchecked, the knob is whitesmoke on the left over a light gray track; checked, it is green on
 * the right over dark gray. Painting errors are written to the debug logger instead of being
 * thrown.
 */
using AppFrameWork;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EvsaDex.CustomControls
{
    public class CustomCheckBox : CheckBox
    {
        public CustomCheckBox()
        {
            // UserPaint makes OnPaint draw the whole control, and AllPaintingInWmPaint skips a
            // separate erase pass.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            this.Padding = new Padding(6);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                this.OnPaintBackground(e);
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                using (GraphicsPath PATH = new GraphicsPath())
                {
                    // Padding.All is the uniform 6 set in the constructor; it returns -1 if the
                    // sides are later made unequal.
                    int h = this.Padding.All;
                    int w = this.Height - (2 * h);
                    // Example at Height 24: h 6 and w 12 give two 12-pixel half circles at the
                    // track's ends, and CloseFigure joins them into a pill shape.
                    PATH.AddArc(h, h, w, w, 90, 180);
                    PATH.AddArc(this.Width - w - h, h, w, w, -90, 180);
                    PATH.CloseFigure();

                    e.Graphics.FillPath(this.Checked ? Brushes.DarkGray : Brushes.LightGray, PATH);

                    // The knob spans the height minus one, so Height 24 gives a 23-pixel circle at
                    // x 0, or at Width - 24 when checked.
                    w = this.Height - 1;
                    //Create an ellipse rectangle
                    Rectangle RECT = this.Checked ? new Rectangle(this.Width - w - 1, 0, w, w) : new Rectangle(0, 0, w, w);

                    if (this.Checked)
                    {
                        using (Brush BRUSH = new SolidBrush(Color.FromArgb(0, 255, 0)))
                        {
                            e.Graphics.FillEllipse(BRUSH, RECT);
                        }
                    }
                    else
                    {
                        e.Graphics.FillEllipse(Brushes.WhiteSmoke, RECT);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TerminalMsg, "PLOT::Custom Control Exception ::" + ex.ToString());

            }
        }
    }
}
