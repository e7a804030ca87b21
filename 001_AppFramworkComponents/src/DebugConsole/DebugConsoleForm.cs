/*
 * Shows a read-only rich text console in a separate window and keeps that window inside an area of
 * a host form. AppendOutputText and AppendErrorText add text, colored blue or red. The process
 * data handlers instead pass each line to FWDebug on the UI thread. The geometry code gets a
 * rectangle from the host through reflection and combines it with the host's client area in
 * GetMovableBound. OnMove and OnSizeChanged use that bound to clamp moves and to replace minimize
 * and maximize with their own layouts. HostApplication must be set before Initialize, and closing
 * only hides the window.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace AppFramworkComponents.DebugConsole
{
    public class DebugConsoleForm : Form
    {
        /// <summary>
        /// Must be set before Initialize, and before any move or resize that reaches
        /// GetMovableBound. Its runtime type must expose public parameterless GetBounds and
        /// GetPanelModuleBound methods, and a public SetBackgroundPaint(bool).
        /// </summary>
        public Form HostApplication = null;//Parent/Host: this is usually the main form
        private RichTextBox richTextDebug;
        private System.ComponentModel.IContainer components = null;

        public DebugConsoleForm()
        {
            InitializeComponent();

        }

        public void Initialize()
        {
            // Every host resize re-runs this form's OnSizeChanged, so the clamping is applied
            // again. Calling Initialize twice subscribes the handler twice.
            HostApplication.SizeChanged += new EventHandler(HostApplication_SizeChanged);
        }
        void HostApplication_SizeChanged(object sender, EventArgs e)
        {
            OnSizeChanged(e);
        }
        public Rectangle GetHostBound()
        {
            // GetMethod returns null when the host type has no public method of that name, which
            // makes the call throw NullReferenceException. If the host has overloads with that
            // name, GetMethod throws AmbiguousMatchException. The boxed result is unboxed to a
            // Rectangle.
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

        /// <summary>
        /// Cleared by OnMove whenever a clamp fires, so that OnPaint skips base painting for that
        /// move.
        /// </summary>
        bool bRepaint = true;

        public Rectangle GetMovableBound()
        {
            Rectangle r = HostApplication.ClientRectangle;
            Rectangle r2 = GetPanelModuleBound();
            // The area starts below the panel rectangle's height, with 10 pixels taken off the
            // width and 30 off the height. For a 800x600 host client and a panel 50 high, it gives
            // (0, 50, 790, 520), whose Bottom is 570.
            return new Rectangle(0, r2.Height,  r.Width - 10, r.Height - r2.Height - 30);
        }

        protected override void OnMove(EventArgs e)
        {
            bRepaint = true;
            int py = this.Location.Y;
            int px = this.Location.X;
            // The movable area's Width and Bottom act as the right and bottom limits, so with the
            // area above a 300-high form at Y 400 moves to Y 370. The top and left clamps run
            // last, so they win when the form is larger than the area.
            if (this.Location.Y + this.Size.Height > this.GetMovableBound().Bottom)
            {
                bRepaint = false;
                py = this.GetMovableBound().Bottom - this.Height;
            }
            if (this.Location.X + this.Size.Width > this.GetMovableBound().Width)
            {
                bRepaint = false;
                px = this.GetMovableBound().Width - this.Width;
            }

            // The left limit is the panel rectangle's X. The top limit below is that rectangle's
            // Height, the same top edge GetMovableBound uses.
            if (px <= this.GetPanelModuleBound().X)
            {
                bRepaint = false;
                px = this.GetPanelModuleBound().X;
            }

            if (py <= this.GetPanelModuleBound().Height)
            {
                bRepaint = false;
                py = this.GetPanelModuleBound().Height;
            }
            // The clamped position is assigned even when no clamp fired.
            this.Location = new Point(px, py);
            base.OnMove(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Both boxes are re-enabled on every size change. A box disabled by one of the
            // branches below stays disabled only until the next change.
            this.MinimizeBox = true;
            this.MaximizeBox = true;
            if (WindowState == FormWindowState.Minimized)
            {
                // The strip is 100 wide and starts 30 pixels above the bottom of the display
                // rectangle. It is checked against the Bounds of the other minimized MDI children
                // of the host.
                Rectangle r3 = new Rectangle(0, this.DisplayRectangle.Height - 30,
                                100, this.DisplayRectangle.Height - this.ClientRectangle.Height );
                int iMinY = 0;
				bool bIntersected = true;
                // bIntersected ends false only when some other minimized child's Bounds meets r3,
                // and the loop stops as soon as it is true. With no clash, the first pass breaks
                // and iMinY stays 0. With a movable height of 520 and a clash on every pass, the
                // loop ends with iMinY at 450.
                for (iMinY = 0 ;iMinY < this.GetMovableBound().Height - 100 ;iMinY += 50)
                {
                    foreach (Form fm in HostApplication.MdiChildren)
                    {
                        if (fm == this) continue;

                        bIntersected = true;

                        if (fm.WindowState == FormWindowState.Minimized)
                        {
                            if (r3.IntersectsWith(fm.Bounds))
                            {
                                bIntersected = false;
                                break;
                            }
                        }
                    }
                    if(bIntersected )
                    {
                        break;
                    }
                }
                // The form is not left minimized. It is restored and shrunk to a strip 150 wide
                // whose height is the non-client difference. Its minimize box is then turned off.
                WindowState = FormWindowState.Normal;
                this.Location = new Point(0, iMinY);
                this.Size = new System.Drawing.Size(150, DisplayRectangle.Height - ClientRectangle.Height);
                this.MinimizeBox = false;
            }
            else if(WindowState == FormWindowState.Maximized )
            {
                // The form is not left maximized. For a movable area of (0, 50, 790, 520), it ends
                // at (0, 50, 760, 460), and its maximize box is turned off.
                WindowState = FormWindowState.Normal;
                this.Bounds = GetMovableBound();
                this.Location = new Point(Bounds.X, Bounds.Y);
                this.Bounds = new Rectangle(this.GetMovableBound().X, this.GetMovableBound().Y,
                    this.GetMovableBound().Width - 30, this.GetMovableBound().Height - 60);
                this.MaximizeBox = false;
            }
            else
            {
                // Only this branch tolerates a null host. When the bottom edge passes the area,
                // the height is reset to the area height minus 60 without moving the form.
                if (HostApplication != null)
                {
                    if (Location.Y + Size.Height > this.GetMovableBound().Bottom)
                    {
                        this.Height = this.GetMovableBound().Height - 60;
                    }
                }
            }
            base.OnSizeChanged(e);
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            // While bRepaint is false, base painting and any Paint handlers are skipped.
            if (bRepaint)
            {
                base.OnPaint(e);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The close is cancelled, so the instance survives and can be shown again.
            // base.OnClosing still runs with Cancel set to true.
            e.Cancel = true;
            this.Hide();
            base.OnClosing(e);
        }
        /// <summary>
        /// This lock is static, so appends from every DebugConsoleForm instance are serialized with
        /// one another.
        /// </summary>
        private static readonly Object _object = new Object();
        public void AppendOutputText(String strText) {
            // Visible is false while the form is hidden, so text sent then is dropped rather than
            // stored.
            if (richTextDebug.Visible)
                AppendText(richTextDebug, Color.Blue, strText);
        }
        public void AppendErrorText(String strText) {
            if (richTextDebug.Visible)
                AppendText(richTextDebug, Color.Red, strText);
        }
        private void AppendText(RichTextBox box, Color color, string text)
        {

            lock (_object)
            {
                // The lengths before and after the append give the range of the new text.
                // Appending "abc" to 10 characters selects 10 to 13 for coloring.
                int startCount = box.TextLength;

                box.AppendText(text);

                int endCount = box.TextLength;

                box.Select(startCount, endCount - startCount);
                {
                    box.SelectionColor = color;
                }
                box.SelectionLength = 0;
                // Selection and caret move to just before the last character, and ScrollToCaret
                // brings the end of the log into view.
                box.Select(this.richTextDebug.Text.Length - 1, 0);
                // scrolls the text box to its caret position:
                box.ScrollToCaret();
            }

        }
        public void OutputDataReceived(Object sender, DataReceivedEventArgs e)
        {
            // A null Data marks the end of the redirected stream, so nothing is forwarded. Data
            // does not include the line terminator, which is why "\r\n" is added.
            if (e.Data != null)
            {

                String strOut = e.Data.ToString() + "\r\n";
                // Invoke runs the delegate on the UI thread and blocks this reader thread until it
                // returns. The form's handle must already exist.
                this.Invoke(new System.Windows.Forms.MethodInvoker(
                    () =>
                    {
                        FWDebug.Print(strOut);
                    }));

            }
        }
        public void ErrorDataReceived(Object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {

                String strOut = e.Data.ToString() + "\r\n";
                this.Invoke(new System.Windows.Forms.MethodInvoker(
                    () =>
                    {
                        FWDebug.PrintErr(strOut);
                    }));
    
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
            this.richTextDebug = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // richTextDebug
            // 
            this.richTextDebug.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextDebug.ForeColor = System.Drawing.Color.MidnightBlue;
            this.richTextDebug.Location = new System.Drawing.Point(0, 0);
            this.richTextDebug.Name = "richTextDebug";
            this.richTextDebug.ReadOnly = true;
            this.richTextDebug.Size = new System.Drawing.Size(672, 350);
            this.richTextDebug.TabIndex = 0;
            this.richTextDebug.Text = "";
            // 
            // DebugConsoleForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(672, 350);
            this.Controls.Add(this.richTextDebug);
            this.DoubleBuffered = true;
            this.Name = "DebugConsoleForm";
            this.Opacity = 0.6;
            this.ShowIcon = false;
            this.Text = "Debug Console";
            this.ResumeLayout(false);
        }
        #endregion

    }
}
