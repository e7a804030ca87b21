/*
 * Provides a bordered, read-only RichTextBox that serves as its own debug log. AppendOutputText
 * and AppendErrorText add text in blue or red. Unlike the console form and panel, they append
 * whether or not the control is visible. SaveToLog writes the plain text to the same log path that
 * DebugConsolePanel uses.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace AppFramworkComponents.DebugConsole
{
    public class DebugLogView : RichTextBox
    {
        private System.ComponentModel.IContainer components = null;

        public DebugLogView()
        {
            InitializeComponent();
            // These settings follow InitializeComponent, so they take effect after the designer
            // defaults.
            this.ReadOnly = true;
            this.BorderStyle = BorderStyle.FixedSingle;

        }
        /// <summary>
        /// This lock is static, so appends are serialized across every DebugLogView instance.
        /// </summary>
        private static readonly Object _object = new Object();
        public void AppendOutputText(String strText)
        {
            // Text is appended even while the view is hidden.
            AppendText(this, Color.Blue, strText);
        }
        public void AppendErrorText(String strText)
        {
            AppendText(this, Color.Red, strText);
        }
        private void AppendText(RichTextBox box, Color color, string text)
        {

            lock (_object)
            {
                // Only the range between the old and new lengths is recolored. Text already in the
                // box keeps its color.
                int startCount = box.TextLength;

                box.AppendText(text);

                int endCount = box.TextLength;

                box.Select(startCount, endCount - startCount);
                {
                    box.SelectionColor = color;
                }
                box.SelectionLength = 0;
                // Moving the caret near the end before ScrollToCaret keeps the newest line in
                // view.
                box.Select(this.Text.Length - 1, 0);
                // scrolls the text box to its caret position:
                box.ScrollToCaret();
            }
            
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        public void SaveToLog()
        {
            try
            {
                // The log folder is created if needed. The target file is the one
                // DebugConsolePanel.SaveToLog writes.
                if (!Directory.Exists(AppFrameWorkHelper.GetAppAppDataPath() + @"\log"))
                {
                    Directory.CreateDirectory(AppFrameWorkHelper.GetAppAppDataPath() + @"\log");
                }
                // The save runs on the UI thread. Any failure, including one thrown inside Invoke,
                // is caught and ignored.
                this.Invoke(new System.Windows.Forms.MethodInvoker(
                    () =>
                    {
                        SaveFile(AppFrameWorkHelper.GetAppAppDataPath() + @"\log\DebugConsole.txt",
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
            this.SuspendLayout();
            // 
            // DebugLogView
            // 
            this.Name = "DebugLogView";
            this.Size = new System.Drawing.Size(396, 150);
            this.ResumeLayout(false);
        }
        #endregion

    }
}
