using System.Drawing;
using System.Collections.Generic;
using AppFrameWork;
using System.Windows.Forms;
using DevComponents.DotNetBar;
namespace AppFramworkComponents
{
	/// <summary>
	/// The signal event argument is optional and defaults to SignalActivity.DEFAULT, so callers may
	/// link a range without naming an event.
	/// </summary>
	public delegate void DelegateLinkSignal(double startIndex, double endIndex, int BusOffset, SignalActivity signalEvent = SignalActivity.DEFAULT);//This delegate will be called from Panels to link the panel with signal properties and events
	public delegate void DelegateLinkFrame(int streamIndex, int frameIndex);// This delegate will be called from Panels to link the panel with frame properties and events

	/// <summary>
	/// Contract for one panel of a module; the host reaches panels through the LinkSignal,
	/// LinkFrame and LinkImgToFrame delegates, which it sets on the panel.
	/// </summary>
	public interface IAppPanel
	{
		DelegateLinkSignal LinkSignal
		{
			get;
			set;
		}
		DelegateLinkFrame LinkFrame
		{
			get;
			set;
		}
		/// <summary>
		/// Shares the DelegateLinkFrame signature, so it takes a stream index and a frame index
		/// just like LinkFrame.
		/// </summary>
		DelegateLinkFrame LinkImgToFrame
		{
			get;
			set;
		}
		PanelType AppPanelType
		{
			get;
			set;
		}
		Image Icon
		{
			get;
			set;
		}
		string PanelName
		{
			get;
			set;
		}
		string DisplayName
		{
			get;
			set;
		}
		bool IsBusy();
		/// <summary>
		/// Takes the Host the panel runs under and reports success as a bool.
		/// </summary>
		bool Initiaize(Host host);
		bool UpdateUI();//Update UI of active panel
		bool UpdateProperties();//update ui information to signal objects in module application
		void SavePanel();
		IAppPanel GetUI();
		ToolStripButton MenuButton
		{
			get;
			set;
		}

		int Width { get; set; }
		int Height
		{
			get;
			set;
		}
		/// <summary>
		/// The property path is passed as a list of names; isActionCmd marks a command that
		/// performs an action rather than setting a value.
		/// </summary>
		string ExecuteRemoteCommand(List<string> property, string value, bool isActionCmd);
	}

	/// <summary>
	/// Contract a plug-in module fulfils for the host: panels, project, licence, display options
	/// and the execution lifecycle.
	/// </summary>
	public interface ICompModule
	{
		/// <summary>
		/// Return the Event handler of this module
		/// Event handler contains the event notifiers
		/// </summary>
		/// <returns></returns>
		FWEventHandler GetEventHandler();

		string GetFileExtention();
		#region Acquisition Result QuickView


		List<string> GetOptionMenu();//Return MenuList

		List<System.Drawing.Color> UpdateBusdiagramColor();
		#endregion

		/// <summary>
		/// Get Application Enable run without support file option
		/// </summary>
		/// <returns>EnableRunWithoutAuq</returns>
		bool EnableRunWithoutAuq
		{
			get;
			set;
		}

		/// <summary>
		/// Returns project info
		/// </summary>
		AppFramworkComponents.ProjectInfo.ProjectInfoContainer ProjectInfo
		{
			get;
			set;
		}

		/// <summary>
		/// Returns license file name
		/// </summary>
		string AppLicenseName
		{
			get;
			set;
		}

		/// <summary>
		/// Returns applicaiton dispaly name
		/// </summary>
		string AppDisplayName
		{
			get;
			set;
		}
		/// <summary>
		/// Returns help file location string
		/// </summary>
		string HelpFileLocation
		{
			get;
			set;
		}

		/// <summary>
		/// Returns number of panels
		/// </summary>
		int PanelCount
		{
			// Kept as a separate settable value, so it is not tied to the count of the Panels list
			// by this contract.
			get;
			set;
		}

		/// <summary>
		/// Return list of panels
		/// </summary>
		List<IAppPanel> Panels
		{
			get;
			set;
		}

		/// <summary>
		/// Returns license type eg: Demo,Full
		/// </summary>
		LicenseType License
		{
			get;
			set;
		}

		/// <summary>
		/// Returns application version
		/// </summary>
		string AppVersion
		{
			get;
			set;
		}

		/// <summary>
		/// Return Application data folder eg: C:\Users\<Username>\AppData\Roaming\<Appname>
		/// </summary>
		string AppDataFolder
		{
			get;
			set;
		}

		/// <summary>
		/// Returns default signal window width
		/// </summary>
		int SignalPlotWidth
		{
			get;
			set;
		}

		/// <summary>
		/// Returns default signal window height
		/// </summary>
		int SignalPlotHeight
		{
			get;
			set;
		}

		/// <summary>
		/// Returns true if logger needs to be shown on execution
		/// </summary>
		bool ShowLogger
		{
			get;
			set;
		}

		/// <summary>
		/// Returns true if signal window needs to be shown on execution
		/// </summary>
		bool ShowSignalWindow
		{
			get;
			set;
		}

		/// <summary>
		/// Returns true if progress panel to be shown on execution
		/// </summary>
		bool ShowProgressPanel
		{
			get;
			set;
		}

		/// <summary>
		/// Returns true if thumbnailview needs to be shown on execution
		/// </summary>
		bool ShowThumbNailViewer
		{
			get;
			set;
		}

		/// <summary>
		/// Returns true if flash result table has to be shown on execution
		/// </summary>
		bool ShowFlashResultTable
		{
			get;
			set;
		}

		/// <summary>
		/// Returns True if application has preferable viewing area size settings
		/// </summary>
		bool EnablePreferableSize
		{
			get;
			set;
		}

		/// <summary>
		/// Returns if the overlay enabled
		/// </summary>
		bool IsOverlayEnabled
		{
			get;
			set;
		}
		/// <summary>
		/// Returns if the annotations enabled
		/// </summary>
		bool IsAnnotationEnabled
		{
			get;
			set;
		}
		/// <summary>
		/// List of integers for overlays; this contract does not define what the entries mean.
		/// </summary>
		List<int> OverlayList
		{
			get;
			set;
		}

		/// <summary>
		/// Returns if the test selection dock to be displayed after execution
		/// </summary>
		bool ShowTestSelectDockAfterRun
		{
			get;
			set;
		}

		/// <summary>
		/// Returns true if flash result table has super grid control
		/// </summary>
		bool Is_Contains_Flash_SuperGrid
		{
			get;
			set;
		}

		/// <summary>
		/// Panels can be looked up either by name or by PanelType.
		/// </summary>
		IAppPanel GetPanel(string name);

		IAppPanel GetPanel(PanelType pType);

		/// <summary>
		/// Module initialisation uses the same Host type that panels receive.
		/// </summary>
		bool Initiaize(Host host);

		bool CheckLicense();

		bool WorkerMethod();

		bool UnLoad();

		/// <summary>
		/// Is called from start up application to make initial changes before execution
		/// </summary>
		/// <returns></returns>
		bool PrepareExecute();

		/// <summary>
		/// Get License state on signal file loading 
		/// Return Demo if failed 
		/// </summary>
		/// <returns></returns>
		LicenseType LicenseState();

		/// <summary>
		/// Reuses UI data to traffic data structure before execution
		/// </summary>
		/// <returns></returns>
		bool UpdateProperties();
		 
		/// <summary>
		/// displays the configured parameters on UI
		/// </summary>
		/// <returns></returns>
		bool UpdateUI();

		/// <summary>
		/// Check if params in UI are customizable or fixed                   
		/// </summary>
		/// <returns></returns>
		bool Customizable();
		/// <summary>
		/// Takes the project container to create from and reports success as a bool.
		/// </summary>
		bool CreateNewProject(AppFramworkComponents.ProjectInfo.ProjectInfoContainer ProjectInfo);
		bool Forcestop();
		void SaveProject();
		/// <summary>
		/// A module may expose sub-applications, each described by a ModuleInfo.
		/// </summary>
		List<ModuleInfo> GetSubApps();
		void OnMenuStripClick(string strMenuItem);
		void GenerateModuleDocks();
		void GenerateReport();
		int GetHeight();
		void OnExecutionCompleted();
	};
}
