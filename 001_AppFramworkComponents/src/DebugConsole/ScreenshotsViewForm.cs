/*
 * Displays a screenshot loaded from a file, stretched to fill a picture box that OnSizeChanged
 * keeps the size of the client area. Initialize makes host resizes re-run that fill. The
 * reflection-based host bound methods mirror the ones in DebugConsoleForm, but OnMove here only
 * sets bRepaint and does no clamping.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AppFramworkComponents.DebugConsole
{
    public class ScreenshotsViewForm : Form
    {
        private PictureBox PictureBoxScreen;
        /// <summary>
        /// Must be set before Initialize and before any call to the bound or background methods,
        /// which reflect over its runtime type.
        /// </summary>
        public Form HostApplication = null;//Parent/Host: this is usually the main form
        private System.ComponentModel.IContainer components = null;

        public ScreenshotsViewForm()
        {
            InitializeComponent();

        }

        public void UpdateScreenshots(String strFile)
        {
            // The stream is opened read-only and left open, because Image.FromStream needs its
            // stream for the image's lifetime.
            System.IO.FileStream fStream = new System.IO.FileStream(strFile, System.IO.FileMode.Open,
                System.IO.FileAccess.Read);
            System.Drawing.Image bmp = System.Drawing.Image.FromStream(fStream);

            this.PictureBoxScreen.Image = bmp;
            //display picture at stretched scale
            this.PictureBoxScreen.SizeMode = PictureBoxSizeMode.StretchImage;

            this.PictureBoxScreen.Visible = true;

        }

        public void Initialize()
        {
            // Each host resize re-runs OnSizeChanged, which refits the picture box to the client
            // area.
            HostApplication.SizeChanged += new EventHandler(HostApplication_SizeChanged);
        }
        void HostApplication_SizeChanged(object sender, EventArgs e)
        {
            OnSizeChanged(e);
        }
        public Rectangle GetHostBound()
        {
            // GetMethod returns null when the host type has no public method of that name, and the
            // call then throws NullReferenceException. The result is unboxed to a Rectangle.
            return (Rectangle)HostApplication.GetType().GetMethod("GetBounds")
                .Invoke(HostApplication, new object[0]);
        }

        public Rectangle GetPanelModuleBound()
        {
            return (Rectangle)HostApplication.GetType().GetMethod("GetPanelModuleBound")
                .Invoke(HostApplication, new object[0]);
        }

        public void SetBackgroundPaint(bool bPaint)
        {
            HostApplication.GetType().GetMethod("SetBackgroundPaint")
                 .Invoke(HostApplication, new object[] { bPaint });
        }

        bool bRepaint = true;

        public Rectangle GetMovableBound()
        {
            Rectangle r = HostApplication.ClientRectangle;
            Rectangle r2 = GetPanelModuleBound();
            // For a 800x600 host client and a panel 50 high, this gives (0, 50, 790, 520), the
            // area just below the panel.
            return new Rectangle(0, r2.Height, r.Width - 10, r.Height - r2.Height - 30);
        }

        protected override void OnMove(EventArgs e)
        {
            bRepaint = true;
            base.OnMove(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // The picture box fills the client rectangle, and the image is stretched to it with no
            // aspect correction.
            this.PictureBoxScreen.Size = this.ClientRectangle.Size;
            this.PictureBoxScreen.Location = this.ClientRectangle.Location;

            //display picture at stretched scale
            this.PictureBoxScreen.SizeMode = PictureBoxSizeMode.StretchImage;
            base.OnSizeChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Base painting, and any Paint handlers, run only while bRepaint is true.
            if (bRepaint)
            {
                base.OnPaint(e);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>

        private void InitializeComponent()
        {
            this.PictureBoxScreen = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxScreen)).BeginInit();
            this.SuspendLayout();
            // 
            // PictureBoxScreen
            // 
            this.PictureBoxScreen.Location = new System.Drawing.Point(12, 12);
            this.PictureBoxScreen.Name = "PictureBoxScreen";
            this.PictureBoxScreen.Size = new System.Drawing.Size(453, 326);
            this.PictureBoxScreen.TabIndex = 0;
            this.PictureBoxScreen.TabStop = false;
            // 
            // ScreenshotsViewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(469, 350);
            this.Controls.Add(this.PictureBoxScreen);
            this.Name = "ScreenshotsViewForm";
            this.ShowIcon = false;
            this.Text = "Screenshots";
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxScreen)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

    }
}
