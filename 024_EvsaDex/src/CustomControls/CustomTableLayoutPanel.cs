/*
 * Table layout panel that draws its own cell lines. On each CellPaint it strokes the chosen edges
 * of that cell with a half-transparent gray pen 1.5 wide. The four Draw flags pick the edges; the
 * constructor turns all of them on, and each setter repaints the panel. Neighbouring cells share
 * edges, so inner lines are drawn by both cells. Errors while painting are logged, not thrown.
 */
using AppFrameWork;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EvsaDex.CustomControls
{
    public class CustomTableLayoutPanel : TableLayoutPanel
    {
        /// <summary>
        /// Backing flags that the cell paint handler reads for every cell.
        /// </summary>
        private bool _drawLeft;
        private bool _drawTop;
        private bool _drawRight;
        private bool _drawBottom;

        [System.ComponentModel.PropertyTab("Data")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Extended Properties")]
        [System.ComponentModel.Description("Draw Controls Left Border")]
        public bool DrawLeft
        {
            get
            {
                return _drawLeft;
            }
            set
            {
                _drawLeft = value;
                // Invalidate queues a repaint, so a change made in the designer or at run time
                // shows at once.
                Invalidate();
            }
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        [System.ComponentModel.Category("Extended Properties")]
        [System.ComponentModel.Description("Draw Controls Right Border")]
        public bool DrawRight
        {
            get
            {
                return _drawRight;
            }
            set
            {
                _drawRight = value;
                Invalidate();
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        [System.ComponentModel.Category("Extended Properties")]
        [System.ComponentModel.Description("Draw Controls Bottom Border")]
        public bool DrawBottom
        {
            get
            {
                return _drawBottom;
            }
            set
            {
                _drawBottom = value;
                Invalidate();
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        [System.ComponentModel.Category("Extended Properties")]
        [System.ComponentModel.Description("Draw Controls Top Border")]
        public bool DrawTop
        {
            get
            {
                return _drawTop;
            }
            set
            {
                _drawTop = value;
                Invalidate();
            }

        }


        public CustomTableLayoutPanel()
            : base()
        {
            // Each cell is painted through this handler, using the flags set just below.
            this.CellPaint += new TableLayoutCellPaintEventHandler(CustomTableLayoutPanel_CellPaint);
            this.DrawLeft = true;
            this.DrawTop = true;
            this.DrawBottom = true;
            this.DrawRight = true;
        }

        private void CustomTableLayoutPanel_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            try
            {
                // The sender is this panel; its RowCount and ColumnCount identify the outer cells.
                TableLayoutPanel panel = sender as TableLayoutPanel;
                Rectangle bounds = e.CellBounds;

                using (Pen pen = new Pen(Color.FromArgb(99, Color.FromArgb(135, 135, 135)), 1.5F))  //To change color simply change the Color from FromArgb 
                {
                    pen.Alignment = PenAlignment.Center;
                    pen.DashStyle = DashStyle.Solid;
                    // Rectangle Bottom and Right lie one past the last pixel, so the last row and
                    // column shrink by one to keep their lines inside the panel. For example, Top
                    // 100 and Height 30 give Bottom 129 instead of 130.
                    if (e.Row == panel.RowCount - 1)
                    {
                        bounds.Height -= 1;

                    }
                    if (e.Column == panel.ColumnCount - 1)
                    {
                        bounds.Width -= 1;
                    }

                    // Each edge is drawn on its own, and the centred pen spreads its 1.5 width
                    // over both sides of the edge.
                    if (_drawLeft)
                    {
                        e.Graphics.DrawLine(pen, new Point(bounds.Left, bounds.Top), new Point(bounds.Left, bounds.Bottom));
                    }
                    if (_drawTop)
                    {
                        e.Graphics.DrawLine(pen, new Point(bounds.Left, bounds.Top), new Point(bounds.Right, bounds.Top));
                    }

                    if (_drawRight)
                    {
                        e.Graphics.DrawLine(pen, new Point(bounds.Right, bounds.Top), new Point(bounds.Right, bounds.Bottom));
                    }
                    if (_drawBottom)
                    {
                        e.Graphics.DrawLine(pen, new Point(bounds.Left, bounds.Bottom), new Point(bounds.Right, bounds.Bottom));
                    }
                  

                }
               
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TerminalMsg, "PLOT:: Custom Table Layout Exception ::" + ex.ToString());
            }
           
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.CausesValidation = false;
            this.ResumeLayout(false);
        }
       
    }
}
