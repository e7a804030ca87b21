/*
 * Shows one piece of live content at a time: either a caller-supplied control or an image loaded
 * from a file into the built-in picture box. Both update methods take a per-instance lock and do
 * the control swap on the UI thread through Invoke. m_oControl records the current content so that
 * OnResize can keep it at the origin and at the view's size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace AppFramworkComponents.DebugConsole
{
    public class LiveUpdateView : System.Windows.Forms.UserControl
    {

        public LiveUpdateView()
        {
            InitializeComponent();
        }
        private PictureBox pictureBoxLiveUpdate;
        /// <summary>
        /// This is the control OnResize keeps at the origin and at this view's size. It is null
        /// until one of the update methods runs.
        /// </summary>
        public Control m_oControl = null;
        private System.ComponentModel.IContainer components = null;

        protected override void OnResize(EventArgs e)
        {
            if (m_oControl != null)
            {
                m_oControl.Location = new System.Drawing.Point(0, 0);
                m_oControl.Size = this.Size;
            }

            base.OnResize(e);
        }

        /// <summary>
        /// The lock is per instance. It is held while Invoke waits on the UI thread, so concurrent
        /// updates are applied one at a time.
        /// </summary>
        private object ThreadLockObj = new object();
        public void UpdateControl(Control oControl)
        {
            lock (ThreadLockObj)
            {
                this.Invoke(new System.Windows.Forms.MethodInvoker(
                    () =>
                    {
                        // Every current child is removed, including the picture box.
                        // ControlCollection.Clear does not dispose them.
                        this.Controls.Clear();
                        oControl.Size = this.Size;
                        m_oControl = oControl;
                        this.Controls.Add(oControl);
                    }));
            }
        }

        public void UpdateImage(String strFile)
        {
            lock (ThreadLockObj)
            {
                // A missing file leaves the view unchanged.
                if (File.Exists(strFile))
                {
                    FileStream fs = new FileStream(strFile, FileMode.Open);
                    Bitmap bm = new Bitmap(fs);
                    // The picture box receives the clone. The source bitmap and file stream are
                    // closed before the UI update.
                    Image oBuffer = (Image)bm.Clone();
                    bm.Dispose();
                    fs.Close();
                    fs.Dispose();
                    this.Invoke(new System.Windows.Forms.MethodInvoker(
                        () =>
                        {
                            // The picture box is only re-added after UpdateControl has removed it.
                            // Otherwise its image is just replaced.
                            if (!this.Controls.Contains(pictureBoxLiveUpdate))
                            {
                                this.Controls.Clear();
                                this.Controls.Add(pictureBoxLiveUpdate);
                            }
                            m_oControl = pictureBoxLiveUpdate;
                            m_oControl.Size = this.Size;
                            pictureBoxLiveUpdate.Image = oBuffer;
                        }));
                }
            }
        }

        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBoxLiveUpdate = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLiveUpdate)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxLiveUpdate
            // 
            this.pictureBoxLiveUpdate.BackColor = System.Drawing.Color.Black;
            this.pictureBoxLiveUpdate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxLiveUpdate.Location = new System.Drawing.Point(-1, -1);
            this.pictureBoxLiveUpdate.Name = "pictureBoxLiveUpdate";
            this.pictureBoxLiveUpdate.Size = new System.Drawing.Size(395, 275);
            this.pictureBoxLiveUpdate.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxLiveUpdate.TabIndex = 0;
            this.pictureBoxLiveUpdate.TabStop = false;
            // 
            // LiveUpdateView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.pictureBoxLiveUpdate);
            this.MinimumSize = new System.Drawing.Size(50, 50);
            this.Name = "LiveUpdateView";
            this.Size = new System.Drawing.Size(397, 277);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLiveUpdate)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
