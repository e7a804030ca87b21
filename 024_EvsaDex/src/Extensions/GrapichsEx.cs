/*
 * Draws a glossy button face and builds the paths it needs, and adds two list helpers that pick
 * evenly spaced items. DrawButtonBackground layers four passes on one Graphics in a fixed order:
 * outer border, filled background, an optional bottom glow and a top shine, then the inner border,
 * so later passes paint over earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

namespace EvsaDex.Extensions
{
    public static class GrapichsEx
    {
        /// <summary>
        /// Rounds only the two top corners; the sides run straight down to a square bottom edge. d
        /// is twice the radius.
        /// </summary>
        public static GraphicsPath CreateTopRoundRectangle(Rectangle rectangle, int radius)
        {
            var path = new GraphicsPath();
            float l = rectangle.Left;
            float t = rectangle.Top;
            float w = rectangle.Width;
            float h = rectangle.Height;
            float d = radius << 1;

            path.AddArc(l, t, d, d, 180F, 90F);
            path.AddLine(l + radius, t, l + w - radius, t);
            path.AddArc(l + w - d, t, d, d, 270F, 90F);
            path.AddLine(l + w, t + radius, l + w, t + h);
            path.AddLine(l + w, t + h, l, t + h);
            path.AddLine(l, t + h, l, t + radius);
            path.CloseFigure();
            return path;
        }

        public static void DrawButtonBackground(
            this Graphics g,
            Rectangle rectangle,
            bool pressed,
            bool hovered,
            bool animating,
            bool enabled,
            Color outerBorderColor,
            Color backColor,
            Color glowColor,
            Color shineColor,
            Color innerBorderColor, float glowOpacity)
        {
            // The caller's smoothing mode is saved here and restored at the end.
            SmoothingMode smoothing = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            var outerBorderRect = rectangle;
            // Shrinking by one pixel keeps the pen stroke on the right and bottom edges inside the
            // rectangle.
            outerBorderRect.Width -= 1;
            outerBorderRect.Height -= 1;

            using (GraphicsPath outerBorder = CreateRoundRectangle(outerBorderRect))
            using (var outerBorderPen = new Pen(outerBorderColor))
                g.DrawPath(outerBorderPen, outerBorder);

            var backgroundRect = outerBorderRect;
            // The background sits one pixel inside the outer border on every side.
            backgroundRect.X += 1;
            backgroundRect.Y += 1;
            backgroundRect.Width -= 2;
            backgroundRect.Height -= 2;

            Rectangle outerShineRect = backgroundRect;
            // The shine covers the top half of the background.
            outerShineRect.Height >>= 1;

            using (GraphicsPath buttonPath = CreateRoundRectangle(backgroundRect))
            using (Brush buttonBrush = new SolidBrush(Color.FromArgb(255, backColor)))
                g.FillPath(buttonBrush, buttonPath);

            // Glow appears only while hovered or animating and never while pressed. Clipping to
            // the background keeps the oversized ellipse inside the button, and ResetClip removes
            // the clip before the shine is drawn.
            if ((hovered || animating) && !pressed)
            {
                using (GraphicsPath clipPath = CreateRoundRectangle(backgroundRect))
                {
                    g.SetClip(clipPath, CombineMode.Intersect);
                    using (GraphicsPath glowPath = CreateBottomRadialPath(backgroundRect))
                    using (var glowBrush = new PathGradientBrush(glowPath))
                    {
                        // Glow opacity scales an alpha of 178 and is rounded; an opacity of 1
                        // gives 178, and the gradient fades to fully transparent at the edge.
                        int centerAlpha = (int)(178 * glowOpacity + 0.5f);
                        RectangleF r = glowPath.GetBounds();
                        glowBrush.CenterPoint = new PointF((r.Left + r.Right) / 2, (r.Top + r.Bottom) / 2);
                        glowBrush.CenterColor = Color.FromArgb(centerAlpha, glowColor);
                        glowBrush.SurroundColors = new[] { Color.FromArgb(0, glowColor) };
                        g.FillPath(glowBrush, glowPath);
                    }
                    g.ResetClip();
                }
            }

            // The shine is skipped when the button is too small to have a top half.
            if (outerShineRect.Width > 0 && outerShineRect.Height > 0)
            {
                outerShineRect.Height += 1;
                using (GraphicsPath shinePath = CreateTopRoundRectangle(outerShineRect, 2))
                {
                    outerShineRect.Height += 1;
                    int shineAlpha = 153;
                    // Pressed or disabled buttons dim the shine: 0.4 × 153 + 0.5 gives 61, and the
                    // lower gradient colour is a third of that, 20, instead of 51.
                    if (pressed || !enabled) shineAlpha = (int)(.4f * shineAlpha + 0.5f);
                    using (var shineBrush = new LinearGradientBrush(outerShineRect,
                                                                Color.FromArgb(shineAlpha, shineColor),
                                                                Color.FromArgb(shineAlpha / 3, shineColor),
                                                                LinearGradientMode.Vertical))
                        g.FillPath(shineBrush, shinePath);
                }

                outerShineRect.Height -= 2;
            }

            using (GraphicsPath innerBorder = CreateRoundRectangle(backgroundRect))
            using (var innerBorderPen = new Pen(innerBorderColor))
                g.DrawPath(innerBorderPen, innerBorder);

            g.SmoothingMode = smoothing;
        }

        /// <summary>
        /// Four quarter-circle arcs of the given radius are placed in the corners and closed into
        /// one figure; a radius of 0 gives a plain rectangle.
        /// </summary>
        private static GraphicsPath GetRoundedRectangle(Rectangle bounds, int radius)
        {
            int diameter = radius * 2;
            var size = new Size(diameter, diameter);
            var arc = new Rectangle(bounds.Location, size);
            var path = new GraphicsPath();

            if (radius == 0)
            {
                path.AddRectangle(bounds);
                return path;
            }

            // top left arc  
            path.AddArc(arc, 180, 90);

            // top right arc  
            arc.X = bounds.Right - diameter;
            path.AddArc(arc, 270, 90);

            // bottom right arc  
            arc.Y = bounds.Bottom - diameter;
            path.AddArc(arc, 0, 90);

            // bottom left arc 
            arc.X = bounds.Left;
            path.AddArc(arc, 90, 90);

            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Builds a path of the plain rectangle with no rounded corners.
        /// </summary>
        private static GraphicsPath CreateRoundRectangle(Rectangle rectangle)
        {
            var path = new GraphicsPath();
            path.AddRectangle(rectangle);
            return path;
        }

        /// <summary>
        /// Rounds the top-left and bottom-left corners. The top edge and right side are straight
        /// lines, and GraphicsPath joins the bottom-right corner to the start of the lower arc.
        /// </summary>
        public static GraphicsPath CreateLeftRoundRectangle(Rectangle rectangle, int radius)
        {
            var path = new GraphicsPath();
            int diameter = radius * 2;
            var size = new Size(diameter, diameter);
            var arc = new Rectangle(rectangle.Location, size);
            // top left arc  
            path.AddArc(arc, 180, 90);

            arc.X = rectangle.Right - diameter;

            path.AddLine(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Top);
            path.AddLine(rectangle.Right, rectangle.Top, rectangle.Right, rectangle.Bottom);
            // bottom left arc 
            arc.Y = rectangle.Bottom - diameter;
            arc.X = rectangle.Left;
            path.AddArc(arc, 90, 90);


            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Grows the rectangle by 35% of its width on each side and moves its top up 15% of its
        /// height. With 2.3 times the height, the ellipse's centre lands on the middle of the
        /// rectangle's bottom edge, so the glow rises from below.
        /// </summary>
        private static GraphicsPath CreateBottomRadialPath(Rectangle rectangle)
        {
            var path = new GraphicsPath();
            var r = (RectangleF)rectangle;
            r.X -= r.Width * 0.35F;
            r.Y -= r.Height * 0.15F;
            r.Width *= 1.7F;
            r.Height *= 2.3F;
            path.AddEllipse(r);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// The sequence is copied into a list on first enumeration. Items are picked at the ceiling
        /// of index × count ÷ wanted; 10 items and 4 wanted give a step of 2.5 and indexes 0, 3, 5
        /// and 8. A count of zero or less yields nothing.
        /// </summary>
        public static IEnumerable<T> TakeProrated<T>(this IEnumerable<T> sequence, int numberOfItems)
        {
            var list = sequence.ToList();
            int itemCount = Math.Min(list.Count, numberOfItems);

            if (itemCount > 0)
            {
                decimal originalPerSelected = (decimal)list.Count / itemCount;
                for (int selectedItemIndex = 0;
                    selectedItemIndex < itemCount;
                    selectedItemIndex++)
                {
                    // figure out what the ideal index is for the item then round to yield 
                    // the actual (possibly adjacent) index we will return. Because the 
                    // multiplication stays in the decimal domain, we won't have issues with
                    // floating point rounding.
                    int origialIndex =
                        (int)Math.Ceiling(selectedItemIndex * originalPerSelected);
                    yield return list[origialIndex];
                }
            }
        }

        /// <summary>
        /// Keeps the item at the start of each block of count ÷ n items, so the result can hold
        /// more than n. With 10 items and n = 3 the block is 3, which keeps indexes 0, 3, 6 and 9.
        /// When n exceeds the count, every item is kept. An n of zero throws DivideByZeroException.
        /// </summary>
        public static List<T> SampleList<T>(this List<T> list, int n)
        {
            List<T> sampled = new List<T>();
            int interval = Math.Max(1, list.Count / n);

            for (int i = 0; i < list.Count; i++) if (sampled.Count == i / interval) sampled.Add(list[i]);

            return sampled;
        }
    }
}
