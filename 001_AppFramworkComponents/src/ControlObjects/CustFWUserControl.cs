/*
 * A user control base carrying the framework's hint and mode properties but with no property bag
 * binding, since UpdateControlValue, Clear and PersistSetting do nothing. The constructor creates
 * the tooltip inside the components container. A right click fills that tooltip with HintLabel and
 * HintDescription, and mouse-up resets it to an empty string.
 */
using System.Windows.Forms;
using AppFrameWork;

namespace AppFramworkComponents.ControlObjects
{
    public class CustFWUserControl : UserControl,IFWControls
    {
        private ToolTip toolFWControlTip;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// An auto-property that starts false; nothing in this class sets it.
        /// </summary>
        public bool RaiseControlChangedEvent { get; set; }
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

        public CustFWUserControl()
        {
            InitializeComponent();
        }

        public void PersistSetting() { }

        public void UpdateControlValue(bool initializing)
        {
        }

        public void Clear()
        {

        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                toolFWControlTip.SetToolTip(this, HintLabel + "\n" + HintDescription);
            }
            base.OnMouseClick(e);
        }
        /// <summary>
        /// Clears the tooltip text on every mouse-up, whichever button was released.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            toolFWControlTip.SetToolTip(this, "");
            base.OnMouseUp(e);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolFWControlTip = new ToolTip(this.components);
            this.SuspendLayout();
            this.Name = "CustFWUserControl";
            this.ResumeLayout(false);
        }
    }
}
