/*
 * A UserControl that paints a vertical gradient between a title colour, initialised to
 * SystemColors.Control, and BackColor, with extra bottom, left and right bands chosen by
 * iGradientSide. Each band is first drawn into an offscreen bitmap and then copied to the screen
 * region by region. A thin top strip, the Paint event and an optional raised border are drawn over
 * the bands.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AppFramworkComponents.ControlObjects
{
    public class CustUserControl : UserControl
   {
        private Color TitleBackGradientColor = SystemColors.Control;

        /// <summary>
        /// Selects the extra bands: 2 adds the bottom band, 3 also adds the left band, and 4 adds
        /// the right band as well.
        /// </summary>
        private int iGradientSide = 2;

        protected override void OnPaint(PaintEventArgs e)
        {
            
            // g covers the whole control size and serves as both the source and destination
            // rectangle when copying from the bitmap.
            Rectangle g = new Rectangle(new Point(0, 0), new Size(Size.Width, Size.Height));

            Bitmap off = new Bitmap(Size.Width, Size.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics clean = Graphics.FromImage(off);

            // Alpha 255 makes both gradient endpoints fully opaque, whatever alpha the source
            // colours carry.
            int num = 255;
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, (int)(g.Height * 1.0)), Color.FromArgb(num, TitleBackGradientColor), Color.FromArgb(num, BackColor));

            Rectangle r = new Rectangle(0, 0, g.Width, g.Height);
            clean.FillRectangle(linearGradientBrush, g);
            e.Graphics.DrawImage(off, g, g, GraphicsUnit.Pixel);

            //bottom side
            LinearGradientBrush lgb2 = new LinearGradientBrush(new Point(0, Size.Height - g.Height), new Point(0, (int)(Size.Height * 1.0)), Color.FromArgb(num, BackColor), Color.FromArgb(num, TitleBackGradientColor));
            if (iGradientSide == 2 || iGradientSide == 3 || iGradientSide == 4)
            {
                // Because g.Height equals Size.Height, this band starts at y = 0 and spans the
                // whole control. It repaints everything with the reversed gradient, title colour
                // at the bottom; for a 100-pixel-high control it runs from 0 to 100.
                r = new Rectangle(0, Size.Height - g.Height, g.Width, g.Height);
                Rectangle rr = new Rectangle(0, Size.Height - g.Height, g.Width, g.Height);
              
                clean.FillRectangle(lgb2, rr);

                e.Graphics.DrawImage(off, rr, rr, GraphicsUnit.Pixel);
            }

            //left side
            if (iGradientSide == 3 || iGradientSide == 4)
            {
                // The left band is a four-point polygon whose inner edge lies g.Height pixels in,
                // and only the g.Height-wide strip at the left is copied to the screen.
                LinearGradientBrush lgb3 = new LinearGradientBrush(new Point(0, 0), new Point(g.Height, 0), Color.FromArgb(num, TitleBackGradientColor), Color.FromArgb(num, BackColor));
                r = new Rectangle(0, 0, g.Height, Size.Height);

                Rectangle rr = new Rectangle(0, 0, g.Height, Size.Height);
                Rectangle rr2 = new Rectangle(0, 0, Size.Width, Size.Height);
                Point[] curvePoints2 = new Point[4]
                {
                    new Point(0, 0),
                    new Point(g.Height, g.Height),
                    new Point(g.Height, Size.Height - g.Height),
                    new Point(0,Size.Height)
                };
                clean.FillPolygon(lgb3, curvePoints2);

                e.Graphics.DrawImage(off, rr, rr, GraphicsUnit.Pixel);
            }

            //right side
            if (iGradientSide == 4)
            {
                 // Mirrors the left band from the right edge, with the gradient running leftwards
                 // from Size.Width.
                 LinearGradientBrush lgb4 = new LinearGradientBrush(new Point(Size.Width, 0), new Point(Size.Width- g.Height-3, 0), Color.FromArgb(num, TitleBackGradientColor), Color.FromArgb(num, BackColor));
                 r = new Rectangle(0, 0, g.Height, Size.Height);

                 Rectangle rr = new Rectangle(Size.Width - g.Height, 0, Size.Width, Size.Height);
                 Point[] curvePoints2 = new Point[4]
               {
                    new Point(Size.Width, 0),
                    new Point(Size.Width-g.Height-1, g.Height),
                    new Point(Size.Width - g.Height - 1, Size.Height - g.Height),
                    new Point(Size.Width,Size.Height)
               };
                 clean.FillPolygon(lgb4, curvePoints2);

                 e.Graphics.DrawImage(off, rr, rr, GraphicsUnit.Pixel);
            }

            Pen pe = new Pen(Color.Black);
            Color upperLeftMiddle = Color.FromArgb(255, TitleBackGradientColor.R, TitleBackGradientColor.G, TitleBackGradientColor.B);
           
           // The brush is defined between y = 10 and y = 5 but fills only the top 4 pixels,
           // blending an opaque copy of the title colour with BackColor.
           LinearGradientBrush zero = new LinearGradientBrush(new Point(0, 10), new Point(0, 5), upperLeftMiddle, BackColor);

            e.Graphics.FillRectangle(zero, new Rectangle(0, 0, g.Width, 4));

            zero.Dispose();
            linearGradientBrush.Dispose();
            lgb2.Dispose();
            pe.Dispose();
            off.Dispose();
            clean.Dispose();



            // Calling the base after the custom painting lets Paint handlers draw over the
            // gradient, and the border is drawn last so nothing covers it.
            base.OnPaint(e);
            
            

            if (this.BorderStyle == BorderStyle.Fixed3D)
            {
                ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.Raised);
            }
        }
    }
}
