/*
 * Defines the contract a module implements to plug into the host. It has display and layout
 * properties the host can read and set, plus lifecycle and UI calls from Initiaize(Host) through
 * PrepareExecute, WorkerMethod and Forcestop to UnLoad. Most calls return bool, and the interface
 * itself fixes no call order. IBaseReportPanel has only GenerateReport, with the same signature
 * IModule declares, so one method can satisfy both interfaces.
 */
using System.Collections.Generic;
using System.Drawing;

namespace AppFrameWork
{

    public interface IModule
    {
        string GetFileExtention();
        List<string> GetOptionMenu();

        #region PROPERTIES

        bool EnableRunWithoutAuq { get; set; }
        string AppLicenseName { get; set; }
        /// <summary>
        /// This is App Title.
        /// This is the filename of the object we add 
        /// this dll after compiliation.
        /// This name will be used in version information 
        /// windows and title.
        /// </summary>
        string AppDisplayName { get; set; }
        string HelpFileLocation { get; set; }
        int PanelCount { get; set; }
        /// <summary>
        /// License and LicenseState both use LicenseType, whose values 0 to 6 and 100 to 105 form
        /// two separate groups.
        /// </summary>
        LicenseType License { get; set; }
        string AppVersion { get; set; }
        string AppDataFolder { get; set; }
        int SignalPlotWidth { get; set; }
        int SignalPlotHeight { get; set; }
        bool ShowLogger { get; set; }
        bool ShowSignalWindow { get; set; }
        bool ShowProgressPanel { get; set; }
        bool ShowThumbNailViewer { get; set; }
        bool ShowFlashResultTable { get; set; }
        bool EnablePreferableSize { get; set; }
        bool IsOverlayEnabled { get; set; }
        bool IsAnnotationEnabled { get; set; }
        List<int> OverlayList { get; set; }
        bool ShowTestSelectDockAfterRun { get; set; }
        bool Is_Contains_Flash_SuperGrid { get; set; }

        #endregion

        #region FUNCTIONS

        /// <summary>
        /// The only member that receives the Host.
        /// </summary>
        bool Initiaize(Host host);
        bool CheckLicense();
        bool WorkerMethod();
        bool UnLoad();
        List<Color> UpdateBusdiagramColor();
        bool PrepareExecute();
        LicenseType LicenseState();
        bool UpdateProperties();
        bool UpdateUI();
        bool Customizable();
        bool Forcestop();
        void SaveProject();
        List<ModuleInfo> GetSubApps();
        void OnMenuStripClick(string strMenuItem);
        void GenerateModuleDocks();
        void GenerateReport();
        int GetHeight();
        void OnExecutionCompleted();

        #endregion
    }

    /// <summary>
    /// Base Report Panel
    /// </summary>
    public interface IBaseReportPanel
    {
        /// <summary>
        /// Generate Event Report
        /// </summary>
        void GenerateReport();
    }
}
