/*
 * Base user control for module panels. It holds the host reference, link delegates, names and an
 * icon, and adds an "Include Panel" check box whose state the module reads through IncludePanel
 * when it saves a project. The mode arrives through SetMode, which strips the shared token
 * template and shows the check box only in developer mode; InitLayout repeats that visibility
 * choice when the control is laid out. DecodeKey and GetDeveloperHashKey work as a pair: the first
 * writes a hex-encoded id under a CurrentUser registry key, and the second reads it back and
 * reverses the encoding.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using AppFrameWork;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using System.IO;

namespace AppFramworkComponents
{
    public class BaseBRIVATRAPanel : System.Windows.Forms.UserControl,IAppPanel
    {
        PanelType m_AppPanelType;
        String m_strIconImage="";
        Image m_Icon;
        AppFrameWork.Host m_Host;
        string m_DisplayName;
        string m_PanelName;
        DelegateLinkSignal m_LinkSignal;
        DelegateLinkFrame m_LinkFrame;
        DelegateLinkFrame m_LinkImgToFrame;

        public ToolStripButton MenuButton { get; set; }

        /// <summary>
        /// The mode starts as USER, so the check box stays hidden until SetMode receives the
        /// developer token.
        /// </summary>
        AppFrameWork.AppMode AppMode = AppFrameWork.AppMode.USER;
        String AppModeDecryptKey = "GRLXXXXSINKPROJECT";
        protected String SuperDeveloperID = "SUPER_DEVELOPER_ID_PLACEHOLDER";
        String KeyID = "KEY_ID_PLACEHOLDER";
        int PanelHeight = 280;

        /// <summary>
        /// Encodes SuperDeveloperID with KeyID using the same per-character add-and-hex scheme as
        /// the module's EncryptString, then stores the result in the "Pid" value.
        /// </summary>
        protected void DecodeKey()
        {
            String id = SuperDeveloperID;
            List<byte> strBytes = new List<byte>();
            int keyCnt = 0;
            foreach (char itm in id)
            {
                byte asciCode = (byte)(itm);
                short NewasciCode = (short)(asciCode + (short)(KeyID[keyCnt % KeyID.Length]));
                strBytes.Add((byte)(NewasciCode >> 8));
                strBytes.Add((byte)(NewasciCode));
                keyCnt++;
            }

            //Convert String to Hex String
            String sOutput = "";

            for (int i = 0; i < strBytes.Count; i++)
            {
                sOutput += strBytes[i].ToString("X2") + "-";
            }
            sOutput = sOutput.Remove(sOutput.Length - 1);

            // CreateSubKey opens the key if it exists and creates it otherwise, under the current
            // user's hive.
            Microsoft.Win32.RegistryKey KeyVal = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\CLASSES\.GspdmL");
            if (KeyVal == null) 
            {
                AppFrameWork.FWAppObj.FWHost.ShowMessage("Error in Registering", "error", "OKCancel",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, false,
                    AppFrameWork.ResponseButton.OK); 
            }

            KeyVal.SetValue("Pid", sOutput);
        }

        public virtual bool IsBusy()
        {
            return false;
        }

        /// <summary>
        /// Reverses DecodeKey. It parses the hex pairs, rebuilds each 16-bit value high byte first,
        /// and subtracts the key character at position i/2. Example: "00-8C" with key char 0x4B
        /// gives 0x8C - 0x4B = 0x41. A missing key or value, bad hex, or an odd byte count (which
        /// overruns i + 1) all end in "".
        /// </summary>
        protected String GetDeveloperHashKey()
        {
            try
            {
                Microsoft.Win32.RegistryKey Key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CLASSES\.GspdmL");
                if (Key == null)
                {
                    return "";
                }
                String HashVal = ((String)Key.GetValue("Pid"));

                if (HashVal == null)
                {
                    return "";
                }

                if (HashVal == "")
                {
                    return "";
                }

                string[] byteVals = HashVal.Split('-');
                if (byteVals == null)
                {
                    return "";
                }
                if (byteVals.Length == 0)
                {
                    return "";
                }


                List<byte> convertBytes = new List<byte>();
                for (int i = 0; i < byteVals.Length; i++)
                {
                    convertBytes.Add(Convert.ToByte(byteVals[i], 16));
                }

                String strOutput = "";
                for (int i = 0; i < convertBytes.Count; i += 2)
                {
                    short vals = (short)((convertBytes[i] << 8) + (convertBytes[i + 1]));
                    strOutput += ((char)(vals - KeyID[(i / 2) % KeyID.Length])).ToString();
                }
                return strOutput;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Inside this class, this private property hides Control.Height, so Height here reads
        /// PanelHeight (280), not the control's real height.
        /// </summary>
        private int Height
        {
            get
            {
                return PanelHeight;
            }
            set
            {
                PanelHeight = value;
            }
        }

        protected AppFrameWork.AppMode GetMode()
        {
            return AppMode;
        }

        /// <summary>
        /// Removes every occurrence of the template prefix and suffix. For example, "GRL" + N +
        /// "SINKPROJECT" reduces to N. A token that matches neither mode leaves AppMode unchanged;
        /// the check box is then hidden if the mode is USER and left as it was if the mode is
        /// DEVELOPER.
        /// </summary>
        public void SetMode(String strMode)
        {
            int indxBase = AppModeDecryptKey.IndexOf("XXXX");
            string startFix = AppModeDecryptKey.Substring(0, indxBase);
            string endFix = AppModeDecryptKey.Substring(indxBase + 4);
            strMode = strMode.Replace(startFix, "");
            strMode = strMode.Replace(endFix, "");
            if (strMode == AppFrameWork.AppMode.USER.DeclaredName())
                AppMode = AppFrameWork.AppMode.USER;
            if (strMode == AppFrameWork.AppMode.DEVELOPER.DeclaredName())
            {
                AppMode = AppFrameWork.AppMode.DEVELOPER;
                checkBoxIncludePanel.Visible = true;
            }
            if (AppMode == AppFrameWork.AppMode.USER)
            {
                checkBoxIncludePanel.Visible = false;
            }
        }

        /// <summary>
        /// A subclass override that does not call the base method leaves check box visibility to
        /// SetMode alone.
        /// </summary>
        public virtual void DoUserMode()
        {
            checkBoxIncludePanel.Visible = false;
        }
        public virtual void DoDeveloperMode()
        {


        }

        //To Include The Selected Panel in the Project.

        protected CheckBox checkBoxIncludePanel = new CheckBox();

        public DelegateLinkFrame LinkImgToFrame
        {
            get { return m_LinkImgToFrame; }
            set { m_LinkImgToFrame = value; }
        }
        public DelegateLinkFrame LinkFrame
        {
            get { return m_LinkFrame; }
            set { m_LinkFrame = value; }
        }
        public AppFrameWork.Host HostRef
        {
            get { return m_Host; }
            set { m_Host = value; }
        }
        public DelegateLinkSignal LinkSignal
        {
            get { return m_LinkSignal; }
            set { m_LinkSignal = value; }
        }

        /// <summary>
        /// The value lives only in the check box; there is no separate field behind it.
        /// </summary>
        public bool IncludePanel
        {
            get { return checkBoxIncludePanel.Checked; }
            set { checkBoxIncludePanel.Checked = value; }
        }

        public PanelType AppPanelType { get => m_AppPanelType; set => m_AppPanelType = value; }

        /// <summary>
        /// The image path is the application path, then "Icon", then the file name. Image.FromFile
        /// throws if the file is missing.
        /// </summary>
        public void SetIconImage(string strImageFile)
        {
            string imageLocation = System.IO.Path.Combine(System.IO.Path.Combine(AppFrameWorkHelper.GetAppPath(), "Icon"), strImageFile);
            m_Icon = System.Drawing.Image.FromFile(imageLocation);
        }

        public Image Icon { get => m_Icon; set => m_Icon = value; }

        /// <summary>
        /// Places the check box 130 px in from the right edge at y = 225 using the control's size
        /// before the resize at the end. It then fixes the panel at 920x270 and picks visibility
        /// from the current mode.
        /// </summary>
        protected override void InitLayout()
        {
            base.InitLayout();
            checkBoxIncludePanel.Name = "IncludePanel";
            checkBoxIncludePanel.Text = "Include Panel";
            checkBoxIncludePanel.Size = new System.Drawing.Size(300, checkBoxIncludePanel.Size.Height);
            checkBoxIncludePanel.CheckedChanged += new EventHandler(checkBoxIncludePanel_CheckedChanged);
            this.Controls.Add(checkBoxIncludePanel);
            checkBoxIncludePanel.Location = new System.Drawing.Point(this.Size.Width - 130, 225);

            checkBoxIncludePanel.Checked = IncludePanel;

            if (AppMode == AppFrameWork.AppMode.DEVELOPER)
            {
                checkBoxIncludePanel.Visible = true;
            }
            else
            {
                checkBoxIncludePanel.Visible = false;
            }
            this.Size = new System.Drawing.Size(920, 270);
        }

        /// <summary>
        /// Assigning Checked its own current value raises no new CheckedChanged event, so this
        /// handler does not recurse.
        /// </summary>
        void checkBoxIncludePanel_CheckedChanged(object sender, EventArgs e)
        {
            IncludePanel = checkBoxIncludePanel.Checked;
        }

        #region Properties
        public string PanelName { get => m_PanelName; set => m_PanelName = value; }
        public string DisplayName { get => m_DisplayName; set => m_DisplayName = value; }
        #endregion

        #region "BRIVATRA-ICompModule-Interface-functions"
        public bool Initiaize(AppFrameWork.Host host)
        {
            return true;
        }
        public virtual bool UpdateUI()
        {
            return true;
        }
        public virtual bool UpdateProperties()
        {
            return true;
        }
        public IAppPanel GetUI()
        {
            return this;
        }
        #endregion
        public virtual void SavePanel()
        {
        }

        /// <summary>
        /// The panel fills the dock's client area, and the check box moves to x = 30, 20 px above
        /// the bottom; for a client height of 300 it lands at y = 280.
        /// </summary>
        public void OnDockSizeChanged(Panel oDock)
        {
            this.Size = oDock.ClientRectangle.Size;
            checkBoxIncludePanel.Location = new System.Drawing.Point(30, oDock.ClientRectangle.Height - 20);
        }

        void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BaseBRIVATRAPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.Name = "BaseBRIVATRAPanel";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Only the first item of property is used as the key, and a null or empty list gives the
        /// key "". m_Host must be set through HostRef first. A known key is converted to a
        /// PropertyItem, updated with value, and the panel refreshed; an unknown key returns
        /// "FAIL".
        /// </summary>
        public virtual string ExecuteRemoteCommand(List<string> property, string value, bool isActionCmd)
        {
            string retMsg = "SUCCESS";
            string key = "";
            if (property != null)
            {
                if (property.Count > 0)
                    key = property[0];
            }
            if (m_Host.PropertyBag.IsExists(key))
            {
                AppFrameWork.PropertyItem itm = AppFrameWork.FWAppObj.FWHost.StringToEnum(key);
                m_Host.PropertyBag.UpdateProperty(itm, value);
                UpdateUI();
            }
            else
            {
                retMsg = "FAIL";
            }
            return retMsg;
        }
        /// <summary>
        /// Width maps to the control's width. Height uses base.Height because the private Height
        /// property in this class would otherwise shadow it.
        /// </summary>
        int IAppPanel.Width { get => this.Width; set => this.Width= value; }
        int IAppPanel.Height { get => base.Height; set => base.Height = value; }
    }
}
