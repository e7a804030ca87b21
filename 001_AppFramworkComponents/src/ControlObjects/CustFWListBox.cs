/*
 * Binds a drop-down combo box to the property bag entry named after the control, storing the
 * selected item's text. Selecting an item writes its text to the bag, then notifies the Python
 * handler and each handler in the helper's list. UpdateControlValue goes the other way: it selects
 * the item matching the bag value and falls back to the first item. The entry is registered during
 * layout and again on handle creation. Handle creation also builds a context menu for copying the
 * name and showing a hint that lists the items.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using AppFrameWork;
namespace AppFramworkComponents.ControlObjects
{
    [Serializable()]
    public class CustFWListBox : ComboBox, IFWControls
    {

        ToolTip toolFWControlTip = new ToolTip();
        ContextMenuStrip CMS = new ContextMenuStrip();
        public bool RaiseControlChangedEvent { get { return mRaiseControlEvent; } set { mRaiseControlEvent = value; } }
        public AppMode AppMode { get { return m_AppMode; } set { m_AppMode = value; } }
        public string HintLabel { get { return m_strHintLbl; } set { m_strHintLbl = value; } }
        public string HintDescription { get { return m_strHintDescription; } set { m_strHintDescription = value; } }

        /// <summary>
        /// Hover tooltip text is the description when one is set, otherwise a line naming the
        /// control.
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
        public bool DebugOnly { get { return m_bDebug; } set { m_bDebug = value; } }
        public string PropertyName { get { return m_strPropertyName; } set { m_strPropertyName = value; } }
        string m_strHintLbl = "";
        string m_strHintDescription = "";
        bool m_bDebug = false;
        string m_strPropertyName = "";
        AppMode m_AppMode = AppMode.DevTest;
        bool mRaiseControlEvent = false;
        public void PersistSetting() { }

        /// <summary>
        /// Finds the first item whose text equals the bag value exactly, case included. Items are
        /// cast to string, so a non-string item throws InvalidCastException. With items A, B, C a
        /// stored "B" selects index 1, while a stored "Z" matches nothing and takes the fallback
        /// below.
        /// </summary>
        public void UpdateControlValue(bool initializing)
        {

            int iSelectedIndex = -1;
            string ListValue = AppFrameWork.FWAppObj.FWHost.PropertyBag.GetValue(this.Name);
            for (int i = 0; i < this.Items.Count; i++)
            {
                if (((string)this.Items[i]) == ListValue)
                {
                    iSelectedIndex = i;
                    break;
                }
            }

            if (iSelectedIndex != -1)
            {
                // SelectedIndex is set through Invoke when called off the UI thread; the change
                // fires OnSelectedIndexChanged, which writes the item back to the bag and notifies
                // handlers.
                if (this.InvokeRequired)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        this.SelectedIndex = iSelectedIndex;
                    });
                }
                else
                {
                    this.SelectedIndex = iSelectedIndex;
                }

            }
            else
            {
                // With no match but at least one item, the first item is selected and the bag is
                // overwritten with the box's Text, so with A, B, C and a stored "Z" the bag ends
                // up holding "A". With no items nothing is selected and the bag keeps its value.
                if (Items.Count != 0)
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            this.SelectedIndex = 0;
                        });
                    }
                    else
                    {
                        this.SelectedIndex = 0;
                    }
                    AppFrameWork.PropertyItem enumName = AppFrameWork.FWAppObj.FWHost.StringToEnum(this.Name);
                    AppFrameWork.FWAppObj.FWHost.PropertyBag.UpdateProperty(enumName, new AppProperty(this.Name, this.Text, PropertyType.TextProperty, false, this));
                }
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
                AppFrameWork.FWAppObj.FWHost.PropertyBag.AddProperty(this.Name, new AppProperty(this.Name, this.Text, PropertyType.TextProperty, false, this));
        }
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (AppFrameWork.FWAppObj.FWHost != null)
                AppFrameWork.FWAppObj.FWHost.PropertyBag.AddProperty(this.Name, new AppProperty(this.Name, this.Text, PropertyType.TextProperty, false, this));
            // Same layout as the other framework menus: a name item, a "-" item, then the two
            // actions, which CMS_Click matches by text.
            this.ContextMenuStrip = CMS;
            CMS.Items.Add(this.Name ?? "");
            CMS.Items.Add("-");
            CMS.Items.Add("Copy Variable");
            CMS.Items.Add("Show Hint");
            CMS.ItemClicked += CMS_Click;
            RaiseControlChangedEvent = true;
        }

        private void CMS_Click(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripItem CurrrentItem = e.ClickedItem;
            switch (CurrrentItem.Text)
            {

                // The hint ends with one line per item, in list order, as the allowed values,
                // shown in a non-modal 350 by 180 form whose OK button closes it.
                case "Show Hint":
                    string ToolTipsHints = "Control Name : " + this.Name + "\n" + "Description :" + m_strHintDescription + "\n" + "------------------------------------------------\n" +
                         "Access Variable:\n" + "FWPAppObj.GetVariable(" + this.Name + ")\n"
                         + "Set Variable:\n" + "FWPAppObj.SetVariable(" + this.Name + ",value)\n" + "Possible Values : \n"
                         ;
                    string PossibleValue = "";
                    for (int i = 0; i < Items.Count; i++)
                    {
                        PossibleValue = PossibleValue + Items[i].ToString() + "\n";
                    }
                    ToolTipsHints += PossibleValue;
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
                    DialogHint.ShowIcon = false;
                    richTextBox.Text = ToolTipsHints;
                    DialogHint.Show();
                    break;
                // Copies the Name to the clipboard only when it is non-empty.
                case "Copy Variable":
                    if (this.Name != "" && this.Name != null)
                        Clipboard.SetText(this.Name);
                    break;
            }


        }

        /// <summary>
        /// A right click sets the tooltip to HintLabel and HintDescription joined by a newline, a
        /// different text from the one hovering sets, so the tip shown depends on which event came
        /// last.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                toolFWControlTip.SetToolTip(this, HintLabel + "\n" + HintDescription);
            }
            base.OnMouseClick(e);
        }

        /// <summary>
        /// The bag takes the selected item's text only for a real selection (index 0 or above)
        /// whose Name is registered. Handlers are notified on every change, including a reset to
        /// -1. With no re-entrancy guard here, a handler that changes the selection triggers a
        /// nested round of notifications.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (AppFrameWork.FWAppObj.FWHost != null)
            {
                if (this.SelectedIndex >= 0 && AppFrameWork.FWAppObj.FWHost.PropertyBag.IsExists(this.Name))
                {
                    AppFrameWork.PropertyItem enumName = AppFrameWork.FWAppObj.FWHost.StringToEnum(this.Name);
                    // Reads Items[SelectedIndex]; this is reached whenever the selection changes
                    // to a valid index.
                    AppFrameWork.FWAppObj.FWHost.PropertyBag.UpdateProperty(enumName, new AppProperty(this.Name, this.Items[this.SelectedIndex].ToString(), PropertyType.TextProperty, false, this));
                }
            }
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
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }
        protected override void OnMouseHover(EventArgs e)
        {
            toolFWControlTip.SetToolTip(this, ToolTipsHints);
            base.OnMouseHover(e);
        }

        /// <summary>
        /// In PlanDesign mode a mouse press starts a move drag carrying the Name string before base
        /// handling.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            if (AppMode == AppMode.PlanDesign)
            {
                this.DoDragDrop(this.Name, DragDropEffects.Move);
            }
            base.OnMouseDown(mevent);
        }
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
        }
    }
}
