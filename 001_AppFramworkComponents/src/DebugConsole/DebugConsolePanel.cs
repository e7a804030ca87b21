/*
 * Gives an embeddable panel version of the debug console, built on a RichTextBoxEx with no
 * docking. OnSizeChanged sizes the box to the client area by hand. Appends color new text blue for
 * output or red for errors. The process data handlers forward each line to FWDebug on the UI
 * thread. SaveToLog writes the box's plain text to a file in a log folder under the application's
 * data path.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using DevComponents.DotNetBar.Controls;

namespace AppFramworkComponents.DebugConsole
{
    public class DebugConsolePanel : System.Windows.Forms.UserControl
    {

        private DevComponents.DotNetBar.Controls.RichTextBoxEx richTextDebug;
        private System.ComponentModel.IContainer components = null;

        public DebugConsolePanel()
        {
            InitializeComponent();

        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The box has no Dock setting, so it is sized to the client area and placed at the
            // origin on every resize.
            this.richTextDebug.Size = this.ClientSize;
            this.richTextDebug.Location = new Point(0, 0);
        }
        /// <summary>
        /// This static lock is shared by all DebugConsolePanel instances. It is a separate lock
        /// from the one in DebugConsoleForm.
        /// </summary>
        private static readonly Object _object = new Object();
        public void AppendOutputText(String strText) {
            // Visible is false while the panel or any of its parents is hidden, and text sent then
            // is discarded.
            if (richTextDebug.Visible)
                AppendText(richTextDebug, Color.Blue, strText);
        }
        public void AppendErrorText(String strText) {
            if (richTextDebug.Visible)
                AppendText(richTextDebug, Color.Red, strText);
        }
        private void AppendText(RichTextBoxEx box, Color color, string text)
        {
            lock (_object)
            {
                // The new text's range runs from the old length to the new one, and only that
                // range is recolored.
                int startCount = box.TextLength;

                box.AppendText(text);

                int endCount = box.TextLength;

                box.Select(startCount, endCount - startCount);
                {
                    box.SelectionColor = color;
                }
                box.SelectionLength = 0;
                box.Select(this.richTextDebug.Text.Length - 1, 0);
                // scrolls the text box to its caret position:
                box.ScrollToCaret();
            }

        }
        public void OutputDataReceived(Object sender, DataReceivedEventArgs e)
        {
            // A null Data marks the end of the redirected stream. Each non-null line gets "\r\n"
            // added, since Data does not include the terminator.
            if (e.Data != null)
            {

                String strOut = e.Data.ToString() + "\r\n";
                // Invoke blocks the reader thread until the UI thread has passed the line to
                // FWDebug.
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

        public void SaveToLog()
        {
            try
            {
                // The log folder is created on first use.
                if (!Directory.Exists(AppFrameWorkHelper.GetAppAppDataPath() + @"\log"))
                {
                    Directory.CreateDirectory(AppFrameWorkHelper.GetAppAppDataPath() + @"\log");
                }
                // SaveFile runs on the UI thread, which owns the box. An exception thrown inside
                // Invoke comes back to this thread and is swallowed by the catch below, along with
                // any directory error.
                this.Invoke(new System.Windows.Forms.MethodInvoker(
                    () =>
                    {
                        richTextDebug.SaveFile(AppFrameWorkHelper.GetAppAppDataPath() + @"\log\DebugConsole.txt",
                            System.Windows.Forms.RichTextBoxStreamType.PlainText);
                    }));
            }
            catch (Exception)
            {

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
            this.richTextDebug = new DevComponents.DotNetBar.Controls.RichTextBoxEx();
            this.SuspendLayout();
            // 
            // richTextDebug
            // 
            this.richTextDebug.BackgroundStyle.Class = "RichTextBoxBorder";
            this.richTextDebug.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.richTextDebug.Location = new System.Drawing.Point(0, 0);
            this.richTextDebug.Name = "richTextDebug";
            this.richTextDebug.Rtf = "{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fnil\\fcharset0 Microsoft Sans Serif;}}\r\n\\v" +
    "iewkind4\\uc1\\pard\\lang2057\\f0\\fs17 richTextBoxEx1\\par\r\n}\r\n";
            this.richTextDebug.Size = new System.Drawing.Size(522, 243);
            this.richTextDebug.TabIndex = 0;
            this.richTextDebug.Text = "richTextBoxEx1";
            // 
            // DebugConsolePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.richTextDebug);
            this.Name = "DebugConsolePanel";
            this.Size = new System.Drawing.Size(522, 243);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
