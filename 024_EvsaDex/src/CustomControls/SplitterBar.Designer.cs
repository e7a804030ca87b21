namespace EvsaDex.CustomControls
{
    partial class SplitterBar
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.Name = "SplitterBar";
            this.Size = new System.Drawing.Size(150, 4);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SplitterBar_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SplitterBar_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SplitterBar_MouseUp);
            this.ResumeLayout(false);
        }
    }
}
