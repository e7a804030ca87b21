using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RunScript
{
    /// <summary>
    /// The arrow from one step to the next on the script canvas. A condition step has a TRUE and a FALSE
    /// linkage; other steps have one plain (EITHER) linkage.
    /// </summary>
    public class usrLinkage : Control
    {
        public enum enumLinkageType { EITHER = 0, TRUE = 1, FALSE = 2 };

        private Main myParent = null;

        /// <summary>Step the arrow leaves from.</summary>
        public object ControlStart = null;
        /// <summary>Step the arrow points to.</summary>
        public object ControlEnd = null;
        /// <summary>The step the arrow points to (ControlEnd).</summary>
        public object ControlTo
        {
            get { return ControlEnd; }
            set { ControlEnd = value; }
        }
        /// <summary>Step that started a linkage still waiting for its target.</summary>
        public object ControlFrom = null;
        public enumLinkageType LinkageType = enumLinkageType.EITHER;

        public usrLinkage(Main parent)
        {
            myParent = parent;
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint, true);
            BackColor = Color.Transparent;
            Enabled = false;
        }

        /// <summary>Moves the arrow to span its two steps again and repaints it.</summary>
        public void InvalidateLinkage()
        {
            Control start = ControlStart as Control;
            Control end = ControlEnd as Control;
            if (start == null || end == null)
                return;
            Rectangle r = Rectangle.Union(start.Bounds, end.Bounds);
            Bounds = r;
            SendToBack();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Control start = ControlStart as Control;
            Control end = ControlEnd as Control;
            if (start == null || end == null)
                return;
            Point p1 = new Point(start.Left + start.Width / 2 - Left, start.Bottom - Top);
            Point p2 = new Point(end.Left + end.Width / 2 - Left, end.Top - Top);
            Color color = LinkageType == enumLinkageType.TRUE ? Color.Green : LinkageType == enumLinkageType.FALSE ? Color.Red : Color.Black;
            using (Pen pen = new Pen(color, 2))
            {
                pen.CustomEndCap = new AdjustableArrowCap(4, 4);
                e.Graphics.DrawLine(pen, p1, p2);
            }
        }
    }
}
