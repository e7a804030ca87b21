/*
 * A 10×10 drag handle that resizes whichever step control is assigned to FocusedControl. Pressing
 * the mouse records a starting point, and each left-button move changes the focused control's size
 * by the distance moved since the last event. While dragging, the four Indice handles on the Main
 * parent are hidden. Releasing enforces a minimum size on every control except usrStepCondition
 * and tells it to refresh its linkage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RunScript
{
    public class usrIndice : UserControl
    {
        /// <summary>
        /// Custom resizing handle 
        /// </summary>
        private Point ptCurrent;
        Pen BorderPEN = new Pen(Color.Gray, 2);
        Pen HBorderPEN = new Pen(Color.Gray, 2);
        SolidBrush xFIllBrush = new SolidBrush(Color.WhiteSmoke);

        SolidBrush yFIllBrush = new SolidBrush(Color.Red);
        /// <summary>
        /// Supplies the four handles Indice_1 to Indice_4 that a drag hides, so it must be non-null
        /// before the user drags.
        /// </summary>
        private Main myParent = null;
        private int intIndiceNo = -1;
        /// <summary>
        /// Assigned from outside this class; while it is null, dragging and releasing have no
        /// effect.
        /// </summary>
        public CStepControl FocusedControl = null;
        public Panel pnlIndice;

        #region " Windows Form Designer generated code "

        public usrIndice(Main parent)
        {
            myParent = parent;
            InitializeComponent();
            this.Size = new Size(10, 10);
        }

        private void pnlIndice_MouseEnter(object sender, EventArgs e)
        {
            // Red marks the handle as usable only when the focused control allows resizing.
            if (FocusedControl != null && FocusedControl.CanResize)
            {
                pnlIndice.BackColor = Color.Red;
            }

        }

        private void pnlIndice_MouseLeave(object sender, EventArgs e)
        {
            pnlIndice.BackColor = Color.White;
        }

        private void pnlIndice_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (FocusedControl != null)
                {
                    if (FocusedControl.CanResize)
                    {
                        //hide all indice
                        myParent.Indice_1.Visible = false;
                        myParent.Indice_2.Visible = false;
                        myParent.Indice_3.Visible = false;
                        myParent.Indice_4.Visible = false;

                        //move handle simultaneously to maintain relative position
                        int xDelta = e.X - ptCurrent.X;
                        int yDelta = e.Y - ptCurrent.Y;

                        if ((Math.Abs(xDelta) > 0) || (Math.Abs(yDelta) > 0))
                        {
                            // Moving the baseline to the current point keeps later moves from
                            // adding the same distance again.
                            ptCurrent = new Point(e.X, e.Y);

                            FocusedControl.Size = new Size(FocusedControl.Width + xDelta, FocusedControl.Height + yDelta);
                            FocusedControl.Refresh();
                        }
                    }
                }
            }
        }

        private void pnlIndice_MouseDown(object sender, MouseEventArgs e)
        {
            // Sets the baseline for the first MouseMove delta of this drag.
            ptCurrent = new Point(e.X, e.Y);
        }

        private void pnlIndice_MouseUp(object sender, MouseEventArgs e)
        {
            if (FocusedControl == null) return;

            // Height is clamped first, then width, so an 80×50 control ends as 100×70.
            if (FocusedControl.GetType() != typeof(usrStepCondition))
            {
                if (FocusedControl.Height < 70) FocusedControl.Size = new Size(FocusedControl.Width, 70);
                if (FocusedControl.Width < 100) FocusedControl.Size = new Size(100, FocusedControl.Height);
                FocusedControl.InvalidateLinkage();
            }
        }

        //UserControl overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        //Required by the Windows Form Designer
        private System.ComponentModel.IContainer components = null;

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        private void InitializeComponent()
        {
            this.pnlIndice = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            //
            //pnlIndice
            //
            this.pnlIndice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlIndice.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlIndice.Location = new System.Drawing.Point(0, 0);
            this.pnlIndice.Name = "pnlIndice";
            this.pnlIndice.Size = new System.Drawing.Size(10, 10);
            this.pnlIndice.TabIndex = 0;
            this.pnlIndice.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnlIndice_MouseDown);
            this.pnlIndice.MouseEnter += new System.EventHandler(this.pnlIndice_MouseEnter);
            this.pnlIndice.MouseLeave += new System.EventHandler(this.pnlIndice_MouseLeave);
            this.pnlIndice.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnlIndice_MouseMove);
            this.pnlIndice.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pnlIndice_MouseUp);
            //
            //usrIndice
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(9.0f, 20.0f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlIndice);
            this.Name = "usrIndice";
            this.Size = new System.Drawing.Size(10, 10);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
