/*
 * Base module for the host framework: it holds display flags, license state and the module's panel
 * list, and gives virtual defaults that subclasses override. GenerateModuleDocks splits Panels
 * into one test-selection panel and a container holding the rest, then docks both. SaveProject
 * asks each panel to save, records the names of included panels in ProjectInfo and writes the
 * project file. SetAppMode pushes a developer or user mode token into each derived panel, using
 * the template the panels strip back off. Panels and ProjectInfo start out null, so they must be
 * assigned before the docking, saving, mode and refresh methods run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using AppFrameWork;
namespace AppFramworkComponents
{
    public class BaseBRIVATRAModule : ICompModule
    {
        /// <summary>
        /// These initializers are the only starting values for ShowRunButton, ShowProgressPanel and
        /// EnablePreferableSize, because the constructor does not touch these three fields.
        /// </summary>
        bool m_bShowRunButton = true;

        bool m_ProgressIndicator = true;
        bool m_EnablePreferrableSize = false;
        /// <summary>
        /// Set by GenerateModuleDocks to the window of the right-side "Panel" dock. It stays null
        /// under other framework styles or when no test-selection panel exists.
        /// </summary>
        public DevComponents.DotNetBar.Bar MainDock = null;

        #region "BRIVATRA-Properties"
        /// <summary>
        /// Mode token template. The panels swap "XXXX" for an AppMode name, and
        /// BaseBRIVATRAPanel.SetMode strips the same prefix and suffix back off, so both classes
        /// must keep this text identical.
        /// </summary>
        string AppModeDecryptKey = "GRLXXXXSINKPROJECT";
        private bool m_EnableRunWithoutAuq = false;
        string m_AppLicenseName;
        string m_AppDisplayName;
        int m_PanelCount;
        LicenseType m_License;
        AppFrameWork.Host m_Host;
        /// <summary>
        /// The constructor never creates this list, so Panels is null until a caller assigns it.
        /// </summary>
        List<IAppPanel> m_Panels;
        string m_AppVersion;
        string m_AppDataFolder;
        int m_SignalPlotWidth;
        int m_SignalPlotHeight;
        string m_HelpFileLocation;
        bool m_ShowLogger;
        bool m_ShowFlashResultTable;
        bool m_ShowTestSelectDockAfterRun;
        bool m_ShowSignalWindow;
        bool m_ShowThumbNailViewer = false;
        bool m_Is_Contains_Flash_SuperGrid=false;
        bool m_IsOverlayEnabled = false;
        bool m_IsAnnotationEnabled = false;
        List<int> m_OverlayList = new List<int>();
        /// <summary>
        /// Holds the last TEST_SELECTION panel that GenerateModuleDocks found. It is never cleared,
        /// so a later call that finds none keeps the earlier one.
        /// </summary>
        BaseBRIVATRAPanel mTestPanel;
        public DelegateLinkFrame LinkFrame;
        #endregion

        public bool IsOverlayEnabled { get => m_IsOverlayEnabled; set => m_IsOverlayEnabled = value; }
        public bool IsAnnotationEnabled { get => m_IsAnnotationEnabled; set => m_IsAnnotationEnabled = value; }
        public List<int> OverlayList { get => m_OverlayList; set => m_OverlayList = value; }
        public bool ShowLogger { get => m_ShowLogger; set => m_ShowLogger = value; }
        public bool ShowSignalWindow { get => m_ShowSignalWindow; set => m_ShowSignalWindow = value; }
        public bool EnablePreferableSize { get => m_EnablePreferrableSize; set => m_EnablePreferrableSize = value; }
        public bool ShowProgressPanel { get => m_ProgressIndicator; set => m_ProgressIndicator = value; }
        public bool ShowThumbNailViewer { get => m_ShowThumbNailViewer; set => m_ShowThumbNailViewer = value; }
        public bool ShowFlashResultTable { get => m_ShowFlashResultTable; set => m_ShowFlashResultTable = value; }
        public bool ShowTestSelectDockAfterRun { get => m_ShowTestSelectDockAfterRun; set => m_ShowTestSelectDockAfterRun = value; }
        public bool Is_Contains_Flash_SuperGrid { get => m_Is_Contains_Flash_SuperGrid; set => m_Is_Contains_Flash_SuperGrid = value; }

        /// <summary>
        /// Returns a new handler on each call. A subclass overrides this to supply its own handler.
        /// </summary>
        public virtual FWEventHandler GetEventHandler()
        {
            return new FWEventHandler();
        }

        //The ProjectInfo stores all informations for the project.
        public AppFramworkComponents.ProjectInfo.ProjectInfoContainer ProjectInfo { get; set; }
        
        /// <summary>
        /// The extension has no leading dot, because SaveProject inserts the dot itself.
        /// </summary>
        public virtual string GetFileExtention()
        {
            return "BRIVATRAProj";
        }
        public string HelpFileLocation { get => m_HelpFileLocation; set => m_HelpFileLocation = value; }
        public int SignalPlotWidth { get => m_SignalPlotWidth; set => m_SignalPlotWidth = value; }
        public int SignalPlotHeight { get => m_SignalPlotHeight; set => m_SignalPlotHeight = value; }
        public bool ShowRunButton { get => m_bShowRunButton; set => m_bShowRunButton = value; }

        /// <summary>
        /// Starts with an EXPIRED license, a 1000x400 signal plot and the signal window shown.
        /// Panels and ProjectInfo are left unset for the caller to assign.
        /// </summary>
        public BaseBRIVATRAModule()
        {
            m_AppLicenseName = "";
            m_AppDisplayName = "";
            m_PanelCount = 0;
            m_License = LicenseType.EXPIRED;
            m_AppVersion = "";
            m_AppDataFolder = "";
            m_SignalPlotWidth = 1000;
            m_SignalPlotHeight = 400;
            m_HelpFileLocation = "";
            m_ShowLogger = false;
            m_ShowTestSelectDockAfterRun = false;
            m_ShowFlashResultTable = false;
            ShowFlashResultTable = false;
            ShowThumbNailViewer = false;
            ShowLogger = false;
            ShowTestSelectDockAfterRun = false;
            ShowSignalWindow = true;
            m_IsOverlayEnabled = false;
            m_IsAnnotationEnabled = false;
            m_OverlayList = new List<int>();
            m_EnableRunWithoutAuq = false;
        }

        public AppFrameWork.Host HostRef { get => m_Host; set => m_Host = value; }
        
        public string AppLicenseName { get => m_AppLicenseName; set => m_AppLicenseName = value; }

        public string AppDataFolder { get => m_AppDataFolder; set => m_AppDataFolder = value; }


        public string AppDisplayName { get => m_AppDisplayName; set => m_AppDisplayName = value; }


        public int PanelCount { get => m_PanelCount; set => m_PanelCount = value; }

        public List<IAppPanel> Panels { get => m_Panels; set => m_Panels = value; }

        public LicenseType License { get => m_License; set => m_License = value; }

        public string AppVersion { get => m_AppVersion; set => m_AppVersion = value; }

        #region "BRIVATRA-Virtual-functions"

        /// <summary>
        /// Entries are menu item texts. In this class OnMenuStripClick acts only on "Save Property"
        /// and "Recall Property", so the other entries do something only if a subclass handles
        /// them.
        /// </summary>
        public virtual List<string> GetOptionMenu()
        {
            List<string> OptionMenu = new List<string>();
            OptionMenu.Add("Setup");
            OptionMenu.Add("Recall Property");
            OptionMenu.Add("Save Property");
            OptionMenu.Add("Toggle Signal Plot");
            OptionMenu.Add("Toggle Frame Image");
            OptionMenu.Add("Show Results");
            return OptionMenu;
        }

        public virtual bool CreateNewProject(AppFramworkComponents.ProjectInfo.ProjectInfoContainer ProjectInfo)
        {
            return true;
        }

        public virtual bool Customizable()
        {
            return false;
        }

        /// <summary>
        /// Returning null means the module has no sub-apps.
        /// </summary>
        public virtual List<ModuleInfo> GetSubApps()
        {
            return null;
        }

        #endregion

        #region "BRIVATRA-ICompModule-Interface-functions"

        /// <summary>
        /// The explicit ICompModule members in this region return fixed values, either null or
        /// true. They are not virtual, so a subclass can change them only by re-implementing the
        /// interface.
        /// </summary>
        List<System.Drawing.Color> ICompModule.UpdateBusdiagramColor()
        {
            return null;
        }

        IAppPanel ICompModule.GetPanel(string name)
        {
            return null;
        }
        IAppPanel ICompModule.GetPanel(PanelType pType)
        {
            return null;
        }
        bool ICompModule.Initiaize(AppFrameWork.Host host)
        {
            return true;
        }

        bool ICompModule.CheckLicense()
        {
            return true;
        }

        bool ICompModule.WorkerMethod()
        {
            return true;
        }

        bool ICompModule.Forcestop()
        {
            return true;
        }

        bool ICompModule.UnLoad()
        {
            return true;
        }

        bool ICompModule.PrepareExecute()
        {
            return true;
        }

        #endregion
        public virtual void GenerateGeneralInfo()
        {
        }

        /// <summary>
        /// Reports the License property, which stays EXPIRED unless something assigns it.
        /// </summary>
        LicenseType ICompModule.LicenseState()
        {
            return License;
        }

        bool ICompModule.UpdateProperties() => true;

        /// <summary>
        /// Refreshes the panels in list order. The first exception ends the loop, so later panels
        /// are not refreshed, and the exception is discarded. This also covers a null Panels list,
        /// and the method returns true either way.
        /// </summary>
        bool ICompModule.UpdateUI()
        {
            try
            {
                for (int i = 0; i < Panels.Count; i++)
                {
                    Panels[i].UpdateUI();
                }
            }
            catch(Exception)
            { }
           
            return true;
        }

        public virtual void GenerateModuleDocks()
        {
            // Docks are built only under the DOT_NET framework style; under any other style this
            // method does nothing.
            if (AppFrameWork.FWAppObj.FWHost.FrameworkStyle == AppFrameWork.FrameworkStyle.DOT_NET)
            {
                // All panels except the test-selection panel are added as child controls of this
                // one container, which then sits in a single dock.
                System.Windows.Forms.Panel dckModPnl = new System.Windows.Forms.Panel();
                foreach (IAppPanel ap in Panels)
                {
                    if (ap.AppPanelType == PanelType.TEST_SELECTION)
                    {
                        // If several panels have the TEST_SELECTION type, each overwrites the
                        // last, so the final one in list order is the one docked.
                        mTestPanel = (BaseBRIVATRAPanel)(ap);
                    }
                    else
                        dckModPnl.Controls.Add((System.Windows.Forms.Control)ap);
                }
                // Both docks are added together only when a test panel is known. Without one, the
                // container holding the other panels is built but never docked.
                if (mTestPanel != null)
                {
                    AppFrameWorkHelper.DockManager.AddDock(AppFrameWorkHelper.DockManager.BarManager, "Test List", DevComponents.DotNetBar.eDockSide.Document, 0,
                                      true, 400, 250, true, mTestPanel, null);
                    MainDock = AppFrameWorkHelper.DockManager.AddDock(AppFrameWorkHelper.DockManager.BarManager, "Panel", DevComponents.DotNetBar.eDockSide.Right, 2,
                                    true, 200, 800, true, dckModPnl, null).WindowHandel;
                }
            }
        }

        public void SaveProject()
        {
            // Empties the included-panel list at the start of each save so names from earlier
            // saves do not pile up.
            if (ProjectInfo.lIncludedPanels != null)
            {
                ProjectInfo.lIncludedPanels.Clear();
            }
            else
            {
                ProjectInfo.lIncludedPanels = new List<string>();
            }
            if (Panels != null)
            {
                foreach(IAppPanel i in Panels)
                {
                    // SavePanel runs for every panel, included or not, before the include check is
                    // made.
                    i.SavePanel();
                    // IsSubclassOf is false for an exact BaseBRIVATRAPanel instance, so only
                    // derived panel types can be listed as included.
                    if (i.GetType().IsSubclassOf(typeof(BaseBRIVATRAPanel)))
                    {
                        {
                            if (((BaseBRIVATRAPanel)i).IncludePanel)
                            {
                                if (ProjectInfo.lIncludedPanels != null)
                                {
                                    ProjectInfo.lIncludedPanels.Add(i.DisplayName);
                                }
                            }
                        }
                    }
                }
            }

            // With Path "Proj", ProjectName "Demo" and the default extension, this writes
            // "Proj\Demo\Demo.BRIVATRAProj": one folder per project, named like the file.
            ProjectInfo.Save(ProjectInfo.Path + "\\"  + ProjectInfo.ProjectName + "\\" + ProjectInfo.ProjectName + "." + GetFileExtention());
        }

        public virtual void GenerateReport()
        { }
        /// <summary>
        /// Menu text is matched exactly. The file path chosen in either dialog goes to
        /// AppFrameWorkHelper, and cancelling a dialog does nothing.
        /// </summary>
        public virtual void OnMenuStripClick(string strMenuItem)
        {
            if (strMenuItem == "Save Property")
            {
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string filePath = sfd.FileName;
                    AppFrameWorkHelper.SaveProperty(filePath);
                }
            }
            else if (strMenuItem == "Recall Property")
            {
                System.Windows.Forms.OpenFileDialog sfd = new System.Windows.Forms.OpenFileDialog();
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string filePath = sfd.FileName;
                    AppFrameWorkHelper.RecallProperty(filePath);
                }
            }
        }

        /// <summary>
        /// Handles only panels derived from BaseBRIVATRAPanel. For mode name N, the token passed to
        /// SetMode is "GRL" + N + "SINKPROJECT", and the panel strips the same prefix and suffix to
        /// get N back. The global FWAppObj.AppMode is rewritten for each panel, so after the loop
        /// it holds the last panel's result.
        /// </summary>
        protected void SetAppMode()
        {
            foreach (IAppPanel panel in Panels)
            {
                if (panel.GetType().IsSubclassOf(typeof(BaseBRIVATRAPanel)))
                {
                    // A developer license for "Beltara General Rx Test" sets the mode here first.
                    if (GetInstalledLicenses().ContainsKey("Beltara General Rx Test"))
                    {
                        // GetInstalledLicenses builds a new dictionary on every call, so this
                        // check rebuilds it up to three times per panel.
                        if (GetInstalledLicenses()["Beltara General Rx Test"] == LicenseType.DEMO_DEVELOPER ||
                            GetInstalledLicenses()["Beltara General Rx Test"] == LicenseType.PERM_DEVELOPER )
                        {
                            ((BaseBRIVATRAPanel)(panel)).SetMode(AppModeDecryptKey.Replace("XXXX", AppFrameWork.AppMode.DEVELOPER.DeclaredName()));
                            ((BaseBRIVATRAPanel)(panel)).DoDeveloperMode();
                            AppFrameWork.FWAppObj.AppMode = AppFrameWork.AppMode.DEVELOPER;
                        }
                        else
                        {
                            ((BaseBRIVATRAPanel)(panel)).SetMode(AppModeDecryptKey.Replace("XXXX", AppFrameWork.AppMode.USER.DeclaredName()));
                            ((BaseBRIVATRAPanel)(panel)).DoUserMode();
                            AppFrameWork.FWAppObj.AppMode = AppFrameWork.AppMode.USER;
                        }
                    }
                    // This check runs after the installed-license check, so the mode each panel
                    // keeps, and the global AppMode, come from this module's License property.
                    if (License == LicenseType.DEMO_DEVELOPER ||
                        License == LicenseType.PERM_DEVELOPER)
                    {
                        ((BaseBRIVATRAPanel)(panel)).SetMode(AppModeDecryptKey.Replace("XXXX", AppFrameWork.AppMode.DEVELOPER.DeclaredName()));
                        ((BaseBRIVATRAPanel)(panel)).DoDeveloperMode();
                        AppFrameWork.FWAppObj.AppMode = AppFrameWork.AppMode.DEVELOPER;
                    }
                    else
                    {
                        ((BaseBRIVATRAPanel)(panel)).SetMode(AppModeDecryptKey.Replace("XXXX", AppFrameWork.AppMode.USER.DeclaredName()));
                        ((BaseBRIVATRAPanel)(panel)).DoUserMode();
                        AppFrameWork.FWAppObj.AppMode = AppFrameWork.AppMode.USER;
                    }
                }
            }
        }

        /// <summary>
        /// By default the module has no optional licenses.
        /// </summary>
        public virtual List<string> GetOptionalLicenseOption()
        {
            List<string> OptListItems = new List<string>();
            return OptListItems;
        }

        /// <summary>
        /// Each inner list is one group. The default is a single group that holds only
        /// AppLicenseName.
        /// </summary>
        public virtual List<List<string>> GetRequiredLicenseOption()
        {
            List<List<string>> GroupOfItems = new List<List<string>>();

            List<string> MainObl = new List<string>();
            MainObl.Add(AppLicenseName);
            GroupOfItems.Add(MainObl);

            return GroupOfItems;
        }

        /// <summary>
        /// Joins the optional names and then each required group in order, skipping null lists, and
        /// drops repeated names while keeping the first. Example: optional ["A","B"] and required
        /// [["B","C"]] give ["A","B","C"].
        /// </summary>
        public List<string> GetAllLicenseOptions()
        {
            List<string> lcs = new List<string>();
            List<string> opt = GetOptionalLicenseOption();
            if (opt != null)
            {
                lcs.AddRange(opt);
            }

            List<List<string>> Reqd = GetRequiredLicenseOption();
            if (Reqd != null)
            {
                for (int i = 0; i < Reqd.Count; i++)
                {
                    if (Reqd[i] != null)
                    {
                        lcs.AddRange(Reqd[i]);
                    }
                }
            }

            List<string> t = new List<string>();
            for (int i = 0; i < lcs.Count; i++)
            {
                if (!t.Contains(lcs[i]))
                {
                    t.Add(lcs[i]);
                }
            }
            return t;
        }

        public virtual int GetHeight()
        {
            return 240;
        }
        public virtual string ValidateLicense()
        {
            return "BRIVATRA_LICENSE_VALIDATION_SUCCESSFUL";
        }

        /// <summary>
        /// Maps each installed license name to its state. Dictionary.Add throws if two entries
        /// share the same AppLicenseName.
        /// </summary>
        protected Dictionary<string,LicenseType> GetInstalledLicenses()
        {
            Dictionary<string, LicenseType> Licenses = new Dictionary<string, LicenseType>();
            foreach (var itm in AppFrameWorkHelper.LicenseManager.AppLicenseList)
            {
                Licenses.Add(itm.AppLicenseName, itm.License);
            }
            return Licenses;
        }

        /// <summary>
        /// Each character is cast to a byte, which keeps only its low 8 bits, and the key character
        /// at the same position (wrapping by the key length) is added to it. The sum is stored as
        /// two bytes, high byte first, and written as "X2" hex joined with "-". Example: 0x41 plus
        /// key char 0x4B gives 0x008C, written "00-8C". An empty strValue leaves sOutput empty, and
        /// Remove(-1) then throws.
        /// </summary>
        string EncryptString(string strValue, string EncryptKey)
        {
            string OrgValue = strValue;
            List<byte> strBytes = new List<byte>();
            int keyCnt = 0;
            foreach (char itm in OrgValue)
            {
                byte asciCode = (byte)(itm);
                short NewasciCode = (short)(asciCode + (short)(EncryptKey[keyCnt % EncryptKey.Length]));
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
            return sOutput;
        }

        /// <summary>
        /// Encodes both the license name and its state's declared name with the same key. Two names
        /// that encode the same make Add throw.
        /// </summary>
        public Dictionary<string, string> GetEndcodedLS()
        {
            Dictionary<string, string> Licenses = new Dictionary<string, string>();
            string EncryptKey = "LICENSE_ENCRYPT_KEY_PLACEHOLDER";
            foreach (var itm in AppFrameWorkHelper.LicenseManager.AppLicenseList)
            {
                Licenses.Add(EncryptString(itm.AppLicenseName, EncryptKey),
                    EncryptString(itm.License.DeclaredName(), EncryptKey));
            }
            return Licenses;
        }

        /// <summary>
        /// Panels are compared by reference, so only the calling panel is skipped; a null
        /// CurrentPanel refreshes every panel.
        /// </summary>
        public virtual void UpdateAllPanels(BaseBRIVATRAPanel CurrentPanel)
        {
            for (int i = 0; i < Panels.Count; i++)
            {
                if (Panels[i] != CurrentPanel)
                {
                    Panels[i].UpdateUI();
                }
            }
        }

        /// <summary>
        /// This hook is empty and not virtual, so a subclass cannot override it.
        /// </summary>
        public void OnExecutionCompleted()
        {
        }

        #region FrameworkCommand
        public bool EnableRunWithoutAuq { get => m_EnableRunWithoutAuq; set => m_EnableRunWithoutAuq = value; }
        #endregion
    }
}
