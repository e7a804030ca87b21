/*
 * Binds a text box to the property bag entry named after the control, holding its Text. Every text
 * change, typed or set by UpdateControlValue, writes the text to the bag and notifies the Python
 * handler and each handler in the helper's list. Registration happens during layout and again on
 * handle creation. Handle creation also builds a context menu (clipboard copy and paste, copying
 * the name, a hint dialog) and hooks the parent's mouse-up so the menu can appear while the box is
 * disabled.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using AppFrameWork;

namespace AppFramworkComponents.ControlObjects
{
    [Serializable()]
    public class CustFWTextBox : TextBox, IFWControls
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
                   if(m_strHintDescription!="") ToolTipsHints += "Description: " + m_strHintDescription + "\n";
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
        /// Copies the bag value into Text, via Invoke when called off the UI thread; the resulting
        /// TextChanged writes the same value back to the bag and notifies handlers. The host is
        /// used without a null check.
        /// </summary>
        public void UpdateControlValue(bool initializing)
        {
            
            string strValue = AppFrameWork.FWAppObj.FWHost.PropertyBag.GetValue(this.Name);
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    this.Text = strValue;
                });
            }
            else
            {
                this.Text = strValue;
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
            // Unlike InitLayout, this registration also requires the bag itself to be non-null.
            if (AppFrameWork.FWAppObj.FWHost != null)
            {
                if (AppFrameWork.FWAppObj.FWHost.PropertyBag != null)
                {
                    AppFrameWork.FWAppObj.FWHost.PropertyBag.AddProperty(this.Name, new AppProperty(this.Name, this.Text, PropertyType.TextProperty, false, this));
                }
            }
            // The name item and the "-" item come first and match no case in CMS_Click; the four
            // actions below them are matched by their exact text.
            this.ContextMenuStrip = CMS;
            CMS.Items.Add(this.Name??"");
            CMS.Items.Add("-");
            CMS.Items.Add("Copy (CTRL + C)");
            CMS.Items.Add("Paste (CTRL + V)");
            CMS.Items.Add("Copy Variable");
            CMS.Items.Add("Show Hint");
            CMS.ItemClicked += CMS_Click;
            // The hook is attached only when a parent exists at handle creation; a box moved to
            // another parent later keeps its hook on the first one.
            if (this.Parent != null)
            {
                this.Parent.MouseUp += Parent_MouseUp;
            }
            RaiseControlChangedEvent = true;
        }

        /// <summary>
        /// A disabled control gets no mouse input, so the parent shows the menu at the
        /// parent-relative point instead. This fires for any right-button release on the parent
        /// while the box is disabled, not only one over the box.
        /// </summary>
        private void Parent_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {

                if (this.Enabled == false)
                {
                    if (CMS != null)
                    {
                        if (this.Parent != null)
                        {
                            CMS.Show(this.Parent, e.Location);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Copy and Paste use the text box's own clipboard operations on the current selection and
        /// caret; Copy Variable copies the Name only when it is non-empty.
        /// </summary>
        private void CMS_Click(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripItem CurrrentItem = e.ClickedItem;
            switch (CurrrentItem.Text)
            {
                case "Copy (CTRL + C)":
                    this.Copy();
                    break;
                case "Paste (CTRL + V)":
                    this.Paste();
                    break;
                case "Copy Variable":
                    if (this.Name != "" && this.Name != null)
                        Clipboard.SetText(this.Name);
                    break;
                // The hint describes the value as the box's free text rather than a list of
                // choices, in a non-modal 350 by 180 form closed by its OK button.
                case "Show Hint":

                    string ToolTipsHints = "Control Name : " + this.Name + "\n" + "Description :" + m_strHintDescription + "\n" + "------------------------------------------------\n"+
                    "Access Variable:\n" + "FWPAppObj.GetVariable(" + this.Name + ")\n"
                    + "Set Variable:\n" + "FWPAppObj.SetVariable(" + this.Name + ",value)\n" + "Value = (Text)"
                        ;
                    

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
            }


        }

        /// <summary>
        /// A right click sets the tooltip to HintLabel and HintDescription joined by a newline,
        /// replacing the text that hovering sets.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                toolFWControlTip.SetToolTip(this, HintLabel + "\n" + HintDescription);
            }
            base.OnMouseClick(e);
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
        /// With no host this returns before everything, base.OnTextChanged included, so TextChanged
        /// subscribers hear nothing until a host exists. Otherwise the text is stored when the Name
        /// is registered. Handlers are notified on every change, one round per keystroke while
        /// typing, and with no re-entrancy guard.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            if (AppFrameWork.FWAppObj.FWHost == null)
                return;
            if (AppFrameWork.FWAppObj.FWHost != null)
            {
                if (AppFrameWork.FWAppObj.FWHost.PropertyBag != null)
                {
                    if (AppFrameWork.FWAppObj.FWHost.PropertyBag.IsExists(this.Name))
                    {
                        AppFrameWork.PropertyItem enumName = AppFrameWork.FWAppObj.FWHost.StringToEnum(this.Name);
                        AppFrameWork.FWAppObj.FWHost.PropertyBag.UpdateProperty(enumName, new AppProperty(this.Name, this.Text, PropertyType.TextProperty, false, this));
                    }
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
            

            base.OnTextChanged(e);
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
    }
}
