/*
 * A WinForms button implementing IFWControls that routes mouse presses by mode. At runtime a press
 * fires the optional single- or double-click callback. In design mode a single press starts a drag
 * carrying the control's name. The other settings are stored as given, and only the mode changes
 * behaviour here.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AppFramworkComponents.TestListObj;

namespace AppFramworkComponents.ControlObjects
{
    public class CustFWButton : Button, IFWControls
    {
        /// <summary>
        /// Callbacks are public delegate fields rather than events, so any holder can assign or
        /// replace them; each receives only the button as sender.
        /// </summary>
        public delegate void DoubleClickEvent(object sender);
        public delegate void SingleClickEvent(object sender);
        public DoubleClickEvent DoubleClickEventHandler;
        public SingleClickEvent SingleClickEventHandler;
        public CustFWButton()
        {
            // Enables both standard click styles so the control handles double clicks as well as
            // single clicks.
            this.SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, true);
        }

        #region Tool Tips
        /// <summary>
        /// Gives the description when one is set; otherwise it falls back to a line naming the
        /// control, so a button named Run yields "Control Name: Run" followed by a newline.
        /// </summary>
        private string ToolTipsHints
        {
            get
            {
                if (m_strHintDescription != "")
                {
                    return m_strHintDescription;
                }
                else
                {
                    string strToolTips = "Control Name: " + this.Name + "\n";
                    if (m_strHintDescription != "")
                    {
                        strToolTips += "Description: " + m_strHintDescription + "\n";
                    }
                    return strToolTips;
                }
            }
        }
        #endregion
        private string m_strHintLbl = "";
        private string m_strHintDescription = "";

        public TestListObj.TestType CodeTestType = TestType.CSharp;
        public string ClickEventFunctionName = "";
        public bool RaiseControlChangedEvent { get; set; }
        private bool m_bDebug = false;
        private string m_strPropertyName = "";
        private AppFrameWork.AppMode m_AppMode = AppFrameWork.AppMode.Runtime;

        public AppFrameWork.AppMode AppMode
        {
            get { return m_AppMode; }
            set { m_AppMode = value; }
        }

        public string HintLabel
        {
            get { return m_strHintLbl; }
            set { m_strHintLbl = value; }
        }

        public string HintDescription
        {
            get { return m_strHintDescription; }
            set { m_strHintDescription = value; }
        }

        public bool DebugOnly
        {
            get { return m_bDebug; }
            set { m_bDebug = value; }
        }

        public string PropertyName
        {
            get { return m_strPropertyName; }
            set { m_strPropertyName = value; }
        }

        public void PersistSetting()
        {
        }
        public void UpdateControlValue(bool initializing)
        {

        }
        public void Clear()
        {
        }
        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            // The double-click test comes first, so a double click fires its callback even in
            // design mode instead of starting a drag.
            if (mevent.Clicks == 2)
            {
                if (DoubleClickEventHandler != null)
                {
                    DoubleClickEventHandler(this);
                }
            }
            else if (AppMode == AppFrameWork.AppMode.DesignMode)
            {
                // DoDragDrop does not return until the drag finishes; a drop target receives the
                // control's name as string data.
                this.DoDragDrop(this.Name, DragDropEffects.Move);
            }
            else if (mevent.Clicks == 1)
            {
                if (SingleClickEventHandler != null)
                {
                    SingleClickEventHandler(this);
                }
                // Calls the base handler and returns early so it runs only once; every other path
                // reaches the single base call below.
                base.OnMouseDown(mevent);
                return;
            }
            base.OnMouseDown(mevent);
        }
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // Forces a 150 by 30 size when the control is created, replacing any size assigned
            // before that.
            this.Size = new Size(150, 30);
        }
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }
    }
}
