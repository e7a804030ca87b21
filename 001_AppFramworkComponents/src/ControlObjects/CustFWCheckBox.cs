/*
 * Binds a check box to the framework host's property bag entry named after the control, storing
 * Checked as "True" or "False". The entry is registered during layout and again on handle
 * creation. Each change of Checked writes the new text back to the bag, then notifies the Python
 * handler and each handler in the helper's list. UpdateControlValue pulls the stored value back
 * into the box. A context menu copies the name or opens a hint dialog, and in PlanDesign mode a
 * mouse press starts a drag carrying the name.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using AppFrameWork;

namespace AppFramworkComponents.ControlObjects
{
    [Serializable()]
    public class CustFWCheckBox : CheckBox, IFWControls
    {
        public bool IsTestCondition = false;
        public bool RaiseControlChangedEvent { get { return mRaiseControlEvent; } set { mRaiseControlEvent = value; } }
        bool mRaiseControlEvent = false;
        ToolTip toolFWControlTip = new ToolTip();
        ContextMenuStrip CMS = new ContextMenuStrip();
        /// <summary>
        /// Tooltip text is the hint description when one is set, otherwise a line naming the
        /// control; a box named chkAuto with no description gives "Control Name: chkAuto" plus a
        /// newline.
        /// </summary>
        private string ToolTipsHints
        {
            get
            {
                if (m_strHintDescription != "") return m_strHintDescription;
                else
                {
                    string ToolTipsHints = "Control Name: " + this.Name + "\n";
                    if (m_strHintDescription != "") ToolTipsHints += "Description: " + m_strHintDescription + "\n";
                    return ToolTipsHints;
                }
            }
        }
        public AppMode AppMode { get { return m_AppMode; } set { m_AppMode = value; } }
        public string HintLabel { get { return m_strHintLbl; } set { m_strHintLbl = value; } }
        public string HintDescription { get { return m_strHintDescription; } set { m_strHintDescription = value; } }
        public bool DebugOnly { get { return m_bDebug; } set { m_bDebug = value; } }
        public string PropertyName { get { return m_strPropertyName; } set { m_strPropertyName = value; } }
        string m_strHintLbl = "";
        string m_strHintDescription = "";
        bool m_bDebug = false;
        string m_strPropertyName = "";
        AppMode m_AppMode = AppMode.DevTest;
        public void PersistSetting() { }

        /// <summary>
        /// The box is checked only when the bag text equals "TRUE" ignoring case, so "True" or
        /// "true" check it and any other text clears it. The host and bag are used without a null
        /// check, so this must run after the host exists.
        /// </summary>
        public void UpdateControlValue(bool initializing)
        {

            string Checked = AppFrameWork.FWAppObj.FWHost.PropertyBag.GetValue(this.Name);
            bool bCheck = false;
            if (Checked.ToUpper() == "TRUE") bCheck = true; else bCheck = false;


            // Checked must be set on the thread owning the handle, so other threads go through
            // Invoke, which blocks until the UI thread assigns it; a real change then fires
            // OnCheckedChanged, which writes the value back and notifies handlers.
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    this.Checked = bCheck;
                });
            }
            else
            {
                this.Checked = bCheck;
            }

        }

        public void Clear()
        {

        }
        protected override void InitLayout()
        {
            // property binding

            base.InitLayout();
            if (AppFrameWork.FWAppObj.FWHost != null)
                AppFrameWork.FWAppObj.FWHost.PropertyBag.AddProperty(this.Name, new AppProperty(this.Name, this.Checked.ToString(), PropertyType.TextProperty, false, this));
        }
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
        }
        /// <summary>
        /// On handle creation the property is registered again, the context menu is attached and
        /// the control is marked as ready to raise change events.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (AppFrameWork.FWAppObj.FWHost != null)
                AppFrameWork.FWAppObj.FWHost.PropertyBag.AddProperty(this.Name, new AppProperty(this.Name, this.Checked.ToString(), PropertyType.TextProperty, false, this));

            // The first item shows the name, or empty text when Name is null, followed by the "-"
            // entry; clicks on either match no case in CMS_Click and do nothing.
            this.ContextMenuStrip = CMS;
            CMS.Items.Add(this.Name ?? "");
            CMS.Items.Add("-");
            CMS.Items.Add("Copy Variable");
            CMS.Items.Add("Show Hint");
            CMS.ItemClicked += CMS_Click;
            RaiseControlChangedEvent = true;
        }

        /// <summary>
        /// Dispatches on the clicked item's text. Copy Variable copies the Name only when it is
        /// neither null nor empty; Show Hint explains reading and setting the variable by Name and
        /// lists True and False as its values.
        /// </summary>
        private void CMS_Click(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripItem CurrrentItem = e.ClickedItem;
            switch (CurrrentItem.Text)
            {
                case "Copy Variable":
                    if (this.Name != "" && this.Name != null)
                        Clipboard.SetText(this.Name);
                    break;
                case "Show Hint":

                    string ToolTipsHints = "Control Name : " + this.Name + "\n" + "Description :" + m_strHintDescription + "\n" + "------------------------------------------------\n" +
                    "Access Variable:\n" + "FWPAppObj.GetVariable(" + this.Name + ")\n"
                    + "Set Variable:\n" + "FWPAppObj.SetVariable(" + this.Name + ",value)\n" + "Possible Values : \n"
                    + "True\n" + "False\n"
                        ;


                    // The hint is a non-modal, fixed-size 350 by 180 form, with a read-only text
                    // box 10 pixels narrower than the form and an OK button at (110, 110) that
                    // closes it.
                    Form DialogHint = new Form();
                    DialogHint.Size = new System.Drawing.Size(350, 180);
                    DialogHint.FormBorderStyle = FormBorderStyle.FixedSingle;
                    DialogHint.MaximizeBox = false;
                    DialogHint.MinimizeBox = false;
                    DialogHint.Text = "Hint";

                    Button BtnClose = new Button();
                    RichTextBox richTextBox = new RichTextBox();
                    richTextBox.Multiline = true;
                    richTextBox.ReadOnly = true;
                    richTextBox.BackColor = System.Drawing.SystemColors.Window;
                    richTextBox.Width = DialogHint.Width - 10;
                    BtnClose.Text = "OK";



                    BtnClose.Location = new Point(110, 110);
                    BtnClose.Size = new Size(50, 25);

                    BtnClose.Click += (o, m) =>
                    {
                        DialogHint.Close();
                    };
                    DialogHint.Controls.Add(richTextBox);
                    DialogHint.Controls.Add(BtnClose);

                    richTextBox.Text = ToolTipsHints;
                    DialogHint.ShowIcon = false;
                    DialogHint.Show();
                    break;
            }


        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                toolFWControlTip.SetToolTip(this, ToolTipsHints);
            }
            base.OnMouseClick(e);
        }
        protected override void OnMouseHover(EventArgs e)
        {
            toolFWControlTip.SetToolTip(this, ToolTipsHints);
            base.OnMouseHover(e);
        }
        /// <summary>
        /// Re-entrancy flag, true only while change handlers are being notified.
        /// </summary>
        bool bChanged = false;
        /// <summary>
        /// The bag is updated only when a host exists and the Name is already registered;
        /// StringToEnum turns the Name into the host's PropertyItem key first.
        /// </summary>
        protected override void OnCheckedChanged(EventArgs e)
        {
            if (AppFrameWork.FWAppObj.FWHost != null)
            {
                if (AppFrameWork.FWAppObj.FWHost.PropertyBag.IsExists(this.Name))
                {
                    AppFrameWork.PropertyItem enumName = AppFrameWork.FWAppObj.FWHost.StringToEnum(this.Name);
                    AppFrameWork.FWAppObj.FWHost.PropertyBag.UpdateProperty(enumName, new AppProperty(this.Name, this.Checked.ToString(), PropertyType.TextProperty, false, this));
                }
            }

            // A handler that changes Checked during notification re-enters here: the bag still
            // takes the new value, but this block is skipped. For example, a handler that unchecks
            // a just-checked box leaves the bag at "False" after one round of notifications.
            if (bChanged == false)
            {
                bChanged = true;
                if (AppFrameWorkHelper.PythonEventHandler != null)
                {
                    AppFrameWorkHelper.PythonEventHandler.OnControlChanged(this.Name);
                }
                if (AppFrameWorkHelper.listEvenHandler != null)
                {
                    foreach (FWEventHandler handler in AppFrameWorkHelper.listEvenHandler)
                    {
                        handler.OnControlChanged(this.Name);
                    }
                }
            }
            base.OnCheckedChanged(e);
            // Reset only after base handling, so CheckedChanged subscribers that change Checked
            // also cause no second round of notifications.
            bChanged = false;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                toolFWControlTip.SetToolTip(this, ToolTipsHints);
            }
            base.OnMouseUp(e);
        }
        /// <summary>
        /// In PlanDesign mode a press starts a move drag whose data is the Name string; DoDragDrop
        /// returns when the drag ends, then base handling runs.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            if (AppMode == AppMode.PlanDesign)
            {
                this.DoDragDrop(this.Name, DragDropEffects.Move);
            }
            base.OnMouseDown(mevent);
        }
    }
}
