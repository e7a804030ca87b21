/*
 * Central host object for the application framework. Its constructor reads application metadata
 * from a binary file and picks the settings for the active mode. It then builds a folder tree
 * under a drive root plus an app index, and creates the property bag, module manager, results
 * keeper and data managers that other code reaches through its properties. Debug logging has many
 * producers and one writer: WriteToDebugLogger only enqueues text on a concurrent queue, and a 100
 * ms timer drains that queue into the log file under DebugFileLock, which ClearDebugLogFile also
 * takes while it backs up and resets the file. User prompts are not shown directly: ShowMessage
 * publishes a WebUIMessage in UIMessage, then polls UIMessageResponse until HasResponse turns true
 * or a poll limit runs out.
 */
using Brivatra.Core.FilesManager;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Timers;
using CalibLibrary;
using System.Linq;
using AppFrameWork.WebAppModels;
using AppFrameWork.WebAppModels.Thunderbolt;
using System.Threading;
using System.Threading.Tasks;

namespace AppFrameWork
{
    #region "Enums"

    #endregion
    #region "GSPFIStyle Defs"
    #endregion
    //#################################
    //************* HOST ************
    //#################################
    public class Host
    {
        #region "Event Handlers"
        /// <summary>
        /// Created by the constructor around StatusUpdateMsg, so invoking it copies a
        /// StatusObject's text into StatusMessage; the other delegate fields here stay null until
        /// outside code assigns them.
        /// </summary>
        public UpdateStatus UpdateStatusDelegate;
        public DelegateOnRunButtonClick DelegateRunButtonClick;
        public DelegateStatusMessage DelegateStatus;
        public DelegateResultLogger DelegateTestResultLogger;
        public DelegateThumbNailViewer DelegateThumbNailLocation;
        public DelegateStatusLogger DelegateLogger;
        public DelegateHostEvents DelegateHostEvents;
        public DelegateForceStopEvents DelegateForceStopEvent;
        public DelegateAbortDataReadThread DelegateAbortDataRead;
        public DetegateRunRemoteCommand DetegateRemoteCommand;
        #endregion
        public FileSystemWatcher FileWatcher;

        #region "Private members"
        /// <summary>
        /// Full path of the debug log; the timer writer, the clear and backup routines all use this
        /// same path, so changing it through UpdateDebugLoggerPath or DebugFileName redirects every
        /// later flush.
        /// </summary>
        private string m_DebugFileName;

        private bool m_IsAppLoaded;
        private string m_TempFilePath;
        private string m_StatusLogger;

        private string m_Location;

        private string m_TestInformation;
        
        private string m_ThumbDescription;

        private string m_TestResultsLogger;

        /// <summary>
        /// Thumbnail state is held in these fields until UpdateThumbNail passes all four together
        /// to the thumbnail delegate in one call.
        /// </summary>
        private TestResult m_TestResult;

        private int m_ProgressValue;

        private SequenceState m_SequenceState;

        private bool m_StopRunSequence;

        private HostState m_HostState;

        private bool m_Host_APIState;

        private HostState m_HostStateGetCaps;

        private DebugModeType m_DebugMode;

        private BRIVATRALicenseManager m_LicenseManager;

        private GRLRTDataManager m_RTDataManager;

        private PropertyBag m_PropertyBag;

        private ModuleManager m_ModuleManager;

        private SignalClassFactory m_SignalClassFactory;

        private ResultsKeeper m_ResultsKeeper;

        private LicenseValidator m_LicenseValidator;

        /// <summary>
        /// Queue shared between any thread calling WriteToDebugLogger and the timer callback
        /// WriteLogToFile, which is the only code here that dequeues from it.
        /// </summary>
        private ConcurrentQueue<string> m_DebugLogs;

        /// <summary>
        /// Fires every 100 ms on a thread pool thread and flushes m_DebugLogs into the log file.
        /// </summary>
        private System.Timers.Timer m_DebugLogTimer;

        private string m_strAppInd = "";

        private string m_StatusMessage = "";

        /// <summary>
        /// Combined with AppDataFolder plus "AppData\\" by SysFRAMFileName to form the full system
        /// data file path.
        /// </summary>
        private string SystemFRAMFileName = "SysData";

        private bool m_ShowPointsInPlot = false;

        private bool m_EnableRunWithoutAuq = false;
        #endregion 

        #region "Public members"
        public AppType ApplicationType;
        public BuildMode BuildMode;
        public AppRegReadMode AppReadmode;
        public string FWversion;
        public string PPSFWVersion;
        public string EloadFWVersion;
        public string pcXVersion;
        public string SWVersion;
        public string UIVersion;
        public int AppPortNumber;
        public string AppLicenseVersion;
        public string AppNameLicense;
        public bool PDMTestCaseExecutionStatus;
        public bool IsMultiControllerMode_VDPWR;
        public bool DisableADC_CCLineRawDataDecode;
        public int Controller_Index;
        public List<HardwareConnectionInfo> HW_Connection_Infos;

        public string ScreenCaptureBarName = "";
        public int ScreenCaptureCount = 0;
        public string ScreenCaptureLocation = "";
        public string AppDataFolder = "";
        public string AppDisplayName = "";
        public string AppVersion = "";
        public string TestResPath = "";
        public string CableCompensation = "";
        public string CableIRDrop = "";
        public string PDMMetaFileName = "PDMMeta.deb";
        public string MetaDataFileName = "MetaData.deb";
        public string FramDataFileName = "Framdata.bin";
        public bool CRCDataToLogger = false;
        public bool IsPopUpDisabled = false;
        /// <summary>
        /// When true, both ShowMessage overloads return at once without publishing a prompt, so
        /// unattended runs never block waiting for a reply.
        /// </summary>
        public bool IsAPIMode = false;
        /// <summary>
        /// Decides whether ShowMessage polling has a limit: when false, the polling loops wait
        /// until a reply arrives, however long that takes.
        /// </summary>
        public bool FivePortEnabled = false;
        public string SupportEmailID = "support@testlab.example";
        public string TempReportPath = "Report\\TempReport";
        public string DirTempreport = "";
        public string SystemDrive = "";
        public bool IsGen2DefGradOffVal = false;
        public string ApiPath = "";
        public bool ResetControllerIndex = false;
        public bool PDMCurrentTestFWImpl = false;
        public bool IsPowerTestCaseEnableVbusSense = false;

        /// <summary>
        /// Boolean property that indicated if the current client app is loaded or not
        /// </summary>
        public bool IsAppLoaded
        {
            get => m_IsAppLoaded; set => m_IsAppLoaded = value;
        }
        /// <summary>
        /// Is the application in Multi-controller mode?
        /// </summary>
        public bool IsMultiControllerMode;

        /// <summary>
        /// Run Run Without Autenticating In LoopBack
        /// </summary>
        public bool EnableRunWithoutAuq
        {
            get { return m_EnableRunWithoutAuq; }
            set { m_EnableRunWithoutAuq = value; }
        }
        public bool ShowPointDetailsInPlot
        {
            get { return m_ShowPointsInPlot; }
            set { m_ShowPointsInPlot = value; }
        }
        public EthernetConnectionState EthernetConnectionStatus
        {
            get { return ethConnectionStatus; }
            set { ethConnectionStatus = value; }
        }
        public TestExecutionState TestExeState;

        /// <summary>
        /// If the CSV files - Data vs Index for VBUS .. IsRangeA , ..IsRangeB and CC Line .. IsRangeA , .. IsRangeB should be saved on disk
        /// </summary>
        public bool IsSaveCSVFile;

        /// <summary>
        /// An object to read the file content from the constructor arguments.
        /// It helps to read the content in web services.
        /// Previously, it was hard to read the arguments in web services.
        /// With file arguments, web services are switched to the file reading, with different threads at the same time.
        /// UI and other apps will continue using the objects they have been using.
        /// </summary>
        public FileHelper FileHelperObj;

        public BRIVATRALicenseManager LicenseManager
        {
            get { return m_LicenseManager; }
            set { m_LicenseManager = value; }
        }

        public GRLRTDataManager RTDataManager
        {
            get => m_RTDataManager;
            set => m_RTDataManager = value;
        }
 


        /// <summary>
        /// Debug Mode
        /// </summary>
        public DebugModeType DebugMode
        {
            get
            {
                return m_DebugMode;
            }
            set
            {
                m_DebugMode = value;
            }
        }

        public HostState HostState
        {
            get
            {
                return m_HostState;
            }
            set
            {
                m_HostState = value;
            }
        }

        public bool Host_APIState
        {
            get
            {
                return m_Host_APIState;
            }
            set
            {
                m_Host_APIState = value;
            }
        }

        public HostState HostStateGetCaps
        {
            get
            {
                return m_HostStateGetCaps;
            }
            set
            {
                m_HostStateGetCaps = value;
            }
        }

        /// <summary>
        /// Run/Pause/Stop Sequence
        /// </summary>
        public bool StopRunSequence
        {
            get
            {
                return m_StopRunSequence;
            }
            set
            {
                m_StopRunSequence = value;

            }
        }

        public SequenceState SequenceState
        {
            get
            {
                return m_SequenceState;
            }
            set
            {
                m_SequenceState = value;
            }
        }

        public string StatusMessage
        {
            get
            {
                return m_StatusMessage;
            }
            set
            {
                m_StatusMessage = value;
            }
        }

        public string TestResultsLogger  
        {
            get
            {
                return m_TestResultsLogger;
            }
            set
            {
                m_TestResultsLogger = value;
                // The delegate is invoked with no null check, so DelegateTestResultLogger must be
                // assigned before this setter is used or it throws NullReferenceException.
                DelegateTestResultLogger.Invoke(m_TestResultsLogger);
            }
        }


        public string ThumbNailLocation
        {
            get
            {
                return m_Location;
            }
            set
            {
                m_Location = value;
            }
        }

        public TestResult ThumbNailTestResult
        {
            get
            {
                return m_TestResult;
            }
            set
            {
                m_TestResult = value;
            }
        }

        public string ThumbNailTestInformation
        {
            get
            {
                return m_TestInformation;
            }
            set
            {
                m_TestInformation = value;
            }
        }

        public string ThumbNailThumbDescription
        {
            get
            {
                return m_ThumbDescription;
            }
            set
            {
                m_ThumbDescription = value;
            }
        }

        public void UpdateThumbNail()
        {
            // Sends the stored location, result, information and description together; the four
            // ThumbNail properties only store values, so they must be set before this call for the
            // viewer to get the new values.
            DelegateThumbNailLocation(true, m_Location, m_TestResult, m_TestInformation, m_ThumbDescription);
        }

        public string StatusLogger
        {
            get
            {
                return m_StatusLogger;
            }
            set
            {
                m_StatusLogger = value;

                // Like TestResultsLogger, the setter calls DelegateLogger directly, so the
                // delegate must be assigned before any status text is set.
                DelegateLogger(true, m_StatusLogger);
            }
        }

        public int ProgressValue
        {
            get
            {
                return m_ProgressValue;
            }
            set
            {
                m_ProgressValue = value;
            }
        }

        public System.Windows.Forms.Panel DockPanel;

        public PropertyBag PropertyBag
        {
            get
            {
                return m_PropertyBag;
            }
            set
            {
                m_PropertyBag = value;
            }
        }

        public ModuleManager ModuleManager
        {
            get
            {
                return m_ModuleManager;
            }
            set
            {
                m_ModuleManager = value;
            }
        }

        public SignalClassFactory SignalClassFactory
        {
            get
            {
                return m_SignalClassFactory;
            }
            set
            {
                m_SignalClassFactory = value;
            }
        }


        public ResultsKeeper ResultsKeeper
        {
            get
            {
                return m_ResultsKeeper;
            }
            set
            {
                m_ResultsKeeper = value;
            }

        }

        /// <summary>
        /// Reads and writes AppDataFolder, not m_TempFilePath; setting it moves the base folder
        /// used by later path lookups such as SysFRAMFileName, but paths already built in the
        /// constructor stay unchanged.
        /// </summary>
        public string TempFilePath
        {
            get
            {
                return AppDataFolder;
            }
            set
            {
                AppDataFolder = value;
            }

        }


        public string Appindex
        {
            get
            {
                return m_strAppInd;
            }
            set
            {
                m_strAppInd = value;
            }
        }

         public string SysFRAMFileName
        {
            get
            {
                // The folder text is joined directly, so AppDataFolder must end with a backslash;
                // for example "D:\\X\\App\\" gives "D:\\X\\App\\AppData\\SysData".
                return AppDataFolder + "AppData\\" + SystemFRAMFileName;
            }
        }

        public string StrApplicationName
        {
            get
            {
                // The read mode is checked before the application type, so VDPWR mode gives its
                // own name even when ApplicationType is C2Gen2.
                if (this.AppReadmode == AppRegReadMode.VDPWR)
                    return "V-DPWR-EPR";
                if (this.ApplicationType == AppType.C2Gen2)
                    return "C2-EPR";
                else
                    return "C2";
            }
        }

        public string TestReportHeaderName
        {
            get
            {
                // VDPWR mode gives the application name plus " Test Report" and C2Gen2 gives the
                // name plus " Compliance Test Report"; any other type returns the bare text "C2"
                // with no suffix.
                if (this.AppReadmode == AppRegReadMode.VDPWR)
                    return StrApplicationName + " Test Report";
                if (this.ApplicationType == AppType.C2Gen2)
                    return StrApplicationName + " Compliance Test Report";
                else
                    return "C2";
            }
        }

        public void UpdateDebugLoggerPath(string path)
        {
            // The path is expected without a trailing separator because "\\DebugLogger.log" is
            // appended; the file name is switched before the directory is created, so a flush
            // between these two steps can target a folder that does not exist yet.
            m_DebugFileName = path + "\\DebugLogger.log";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        #endregion

        #region "Class Constructors"

        public FrameworkStyle FrameworkStyle = FrameworkStyle.FormStyle;


        /// <summary>
        /// Every setting that depends on the metadata file is loaded here, so a Host built before
        /// that file is in place starts with empty versions and paths. Pass a non-empty strAppindex
        /// to give this instance its own root folder, and pass isMultiControllerVdpwr to keep the
        /// existing debug log instead of clearing it.
        /// </summary>
        public Host(string strAppindex = "", bool isMultiControllerVdpwr = false)
        {
            try
            {

            // Application metadata comes from the binary file, not from constructor arguments;
            // ApplicationMode then selects which entry of ApplicationData applies.
            AppMetadata appmeta = StaticJsonHelper.ReadBinaryFile();
            CRCDataToLogger = false;
            // UIMessage starts as an empty WebUIMessage, so readers polling for prompts see an
            // object rather than null before the first ShowMessage.
            this.UIMessage = new WebUIMessage();
            this.m_RemoteAPPState = BRIVATRAAppState.LOCAL;
            this.m_RemoteAPIStatus = HostState.READY;
            this.m_RemoteAPITimeout = 5; // 5 Seconds default
            m_DebugLogs = new ConcurrentQueue<string>();

            this.m_IsAppLoaded = false;


            this.m_StatusMessage = "";

            this.m_ProgressValue = 0;

            this.m_SequenceState = SequenceState.SINGLE;

            this.m_StopRunSequence = false;

            this.m_HostState = HostState.READY;

            this.m_Host_APIState = false;

            this.m_DebugMode = DebugModeType.STATUS;

            this.m_EnableRunWithoutAuq = false;  /// Block when RunButton AUQ is happening

            this.m_strAppInd = strAppindex;
                // if HOMEDRIVE is not defined, default to C:
                SystemDrive = System.Environment.GetEnvironmentVariable("HOMEDRIVE");
                // Accepts only a two-character drive such as "D:". Any other value falls back to
                // C:, so the root becomes for example "C:\BRIVATRA2\" for app index "2".
                if (SystemDrive == null || SystemDrive.Length != 2) SystemDrive = "C:";
            // The root is the drive plus the app index, so each distinct index gives a separate
            // tree of AppData, Temp and report folders.
            m_TempFilePath = SystemDrive + "\\BRIVATRA" + strAppindex + "\\";


                AppDetail appdetail;
                // On a lookup miss, ApplicationType, the version strings, AppDataFolder and the
                // paths built from it keep their field defaults, which are mostly empty strings,
                // and only a debug line is written.
                if (appmeta.ApplicationData.TryGetValue(appmeta.ApplicationMode, out appdetail))
                {
                    this.ApplicationType = appmeta.ApplicationMode;
                    this.FWversion = appdetail.FWVersion;
                    this.PPSFWVersion = appdetail.PPSVersion;
                    this.EloadFWVersion = appdetail.ELoadVersion;
                    this.pcXVersion = appdetail.pcXVersion;
                    this.SWVersion = appdetail.SWVersion;
                    this.UIVersion = appdetail.UIVersion;
                    this.AppPortNumber = appdetail.AppPortNumber;
                    this.AppReadmode = appdetail.AppReadmode;
                    this.AppDataFolder = m_TempFilePath + appdetail.AppDataFolder;
                    this.AppDisplayName = appdetail.AppDisplayName;
                    this.BuildMode = appdetail.BuildMode;
                    this.TempReportPath = appdetail.TempReportPath;
                    AppLicenseVersion = appdetail.AppLicenseVersion;
                    this.AppNameLicense = appdetail.AppNameLicense;
                }
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Host --> ApplicationMode in appconfiguration.json is incorrect;",DebLogIdentifier.NONE);


            ApiPath = AppDataFolder;
            // Folder names are appended directly to AppDataFolder, so it must end with a backslash
            // for Temp and AppData to be created as subfolders rather than as sibling names.
            if (!Directory.Exists(AppDataFolder))
            {
                Directory.CreateDirectory(AppDataFolder);
            }

            if (!Directory.Exists(AppDataFolder + "Temp\\"))
            {
                Directory.CreateDirectory(AppDataFolder + "Temp\\");
            }
            if (!Directory.Exists(AppDataFolder + "AppData\\"))
            {
                Directory.CreateDirectory(AppDataFolder + "AppData\\");
            }
            // Taken from the running Windows Forms application's product version, not from the
            // metadata file.
            AppVersion = System.Windows.Forms.Application.ProductVersion;
            CableCompensation = AppDataFolder + "CableCompensation\\";
            CableIRDrop = CableCompensation + "Reports\\";

            // The log path must be set before ClearDebugLogFile below, which backs up and rewrites
            // this exact file.
            m_DebugFileName = AppDataFolder + "AppData\\" + "DebugLogger.log";

            m_PropertyBag = new PropertyBag(AppDataFolder + "AppData\\");

            // The module manager and results keeper receive this Host, so they are built only
            // after the paths and property bag they may read are ready.
            m_ModuleManager = new ModuleManager(this);
            m_SignalClassFactory = new SignalClassFactory();

            m_ResultsKeeper = new ResultsKeeper(this);

            m_LicenseManager = new BRIVATRALicenseManager();
            m_RTDataManager = new GRLRTDataManager(AppDataFolder);

            this.IsMultiControllerMode_VDPWR = isMultiControllerVdpwr;

            // In multi-controller VDPWR mode the existing log is kept and later lines are
            // appended; otherwise it is backed up to a CopyOf file and restarted with a header
            // line.
            if (!this.IsMultiControllerMode_VDPWR)
                this.ClearDebugLogFile();

            WriteToDebugLogger(DebugModeType.STATUS, string.Format("Host --> IsMultiControllerMode_VDPWR = {0}", IsMultiControllerMode_VDPWR),DebLogIdentifier.NONE);

            UpdateStatusDelegate = new UpdateStatus(StatusUpdateMsg);

            // The timer is started only after the initial clear, so nothing is flushed into the
            // log file before it has been reset.
            m_DebugLogTimer = new System.Timers.Timer(100);
            m_DebugLogTimer.Elapsed += WriteLogToFile;
            m_DebugLogTimer.Enabled = true;
            m_DebugLogTimer.AutoReset = true;



            this.FivePortEnabled = false;
            TestExeState = TestExecutionState.NotSet;
            this.AppExecutionState = BRIVATRAExecState.ONLINE;
            this.TestResPath = AppDataFolder + "testresult.deb";
            this.TraceMetaDat = new TraceFileMetaData();
                // Built from AppDataFolder and the TempReportPath taken from metadata, or from the
                // field's default relative path when the metadata lookup missed.
                this.DirTempreport = AppDataFolder + TempReportPath;
                this.IsMultiControllerMode = false;
                this.PDMTestCaseExecutionStatus = false;
                this.DisableADC_CCLineRawDataDecode = false;
                this.HW_Connection_Infos = new List<HardwareConnectionInfo>();
                // The watcher is created without a path, filter or handler; watching starts only
                // after other code configures it and attaches handlers such as
                // File_Watcher_Changed.
                FileWatcher = new FileSystemWatcher();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Has the FileSystemEventHandler signature; it ignores which file changed and always
        /// reloads the whole property file.
        /// </summary>
        public void File_Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            PropertyBag._LoadProperyFile();
        }

        /// <summary>
        /// Waits first for queued lines to drain, then takes the same lock as the timer writer so
        /// backup and reset cannot interleave with a flush. IsActionInit true overwrites the log
        /// with a single header line; false empties the file only if the queue is still empty at
        /// that moment, and otherwise leaves it unchanged.
        /// </summary>
        public void ClearDebugLogFile(bool IsActionInit = true)
        {
            try
            {
                WaitForDebugLogWriteCompletion();
                lock (DebugFileLock)
                {
                    BackupDebugLogFile();

                    if (IsActionInit)
                    {
                        using (var myFile = new StreamWriter(m_DebugFileName))
                        {
                            myFile.WriteLine("Run action initiated at " + DateTime.Now.ToString());
                        }
                    }
                    else
                    {
                        // Entries may have been queued during the wait; truncating only when the
                        // queue is empty keeps those lines from landing in a file that was just
                        // reset.
                        if (this.m_DebugLogs.Count == 0)
                        {
                            using (var myFile = new StreamWriter(m_DebugFileName, false))
                            {
                            }
                        } else
                        {
                        }
                    }
                }

            }
            catch (Exception exp)
            {
                // Any failure, typically the file being held open elsewhere, leads to a dialog
                // asking the user to close the log file; the clear is not retried after it.
                string strMsg = "Kindly close the DebugLogger.log file and Click OK " + m_DebugFileName + " " + exp.ToString() ;
                FWAppObj.FWHost.ShowMessage(strMsg, FWAppObj.FWHost.AppDisplayName);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Checks the queue up to 7 * 60 = 420 times with one-second waits, so it returns as soon
        /// as the queue is empty or gives up silently after about seven minutes with lines still
        /// queued.
        /// </summary>
        public void WaitForDebugLogWriteCompletion()
        {
            int i = 0;
            while (i < 7 * 60)
            {
                if (this.m_DebugLogs.Count == 0)
                    return;
                this.WaitFor(1000);

                i++;
            }
        }

        /// <summary>
        /// Keeps the calling thread busy comparing DateTime ticks until the requested milliseconds
        /// have passed, rather than sleeping.
        /// </summary>
        public void WaitFor(int waitTimeMilli)
        {
            try
            {

            // Zero or negative waits are raised to 1 ms, so the loop always runs at least once and
            // ends.
            if (waitTimeMilli <= 0)
                waitTimeMilli = 1;

            var startTime = DateTime.Now.Ticks;
            var timeDifference = DateTime.Now.Ticks - startTime;
            var count = 0;
            while (true)
            {
                count++;
                var newTime = DateTime.Now.Ticks;
                timeDifference = newTime - startTime;

                System.TimeSpan tz = new System.TimeSpan(timeDifference);
                if (tz.TotalMilliseconds >= waitTimeMilli)
                    break;

                count = 0;
            }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex?.ToString(),DebLogIdentifier.NONE);
            }
        }

        /// <summary>
        /// Copies the log to a file named "CopyOf" plus the original name in the same folder, for
        /// example "...\\AppData\\DebugLogger.log" to "...\\AppData\\CopyOfDebugLogger.log",
        /// keeping only the most recent backup.
        /// </summary>
        private void BackupDebugLogFile()
        {
            try
            {
                var backupFileName = Path.GetFileName(m_DebugFileName);
                var backupFilePath = Path.GetDirectoryName(m_DebugFileName);

                backupFileName = backupFilePath + "\\CopyOf" + backupFileName;
                if (File.Exists(backupFileName))
                {
                    try
                    {
                        File.Delete(backupFileName);
                    }
                    catch (Exception exp)
                    {
                        // If the old backup cannot be deleted, the method returns without copying,
                        // so the previous backup stays as it was.
                        return;
                    }
                }

                // The copy is skipped when there is no log yet, for example on first start.
                if (File.Exists(m_DebugFileName) && !File.Exists(backupFileName))
                    File.Copy(m_DebugFileName, backupFileName);
            }
            catch (Exception exp)
            {
                WriteToDebugLogger(DebugModeType.STATUS, "BackupDebugLogFile()" + exp.StackTrace, DebLogIdentifier.NONE);
            }
        }
        private void StatusUpdateMsg(StatusObject statusObj)
        {
            this.StatusMessage = statusObj.StatusMsg;
        }

        /// <summary>
        /// CreateFile mode empties an existing detail file or creates a new one and logs its
        /// location; WriteDataInFile appends logData as one line. Lines go straight to disk here,
        /// bypassing the queue and timer used by the main debug log.
        /// </summary>
        public void WriteToDebugLogger_ErrorCase(TimeStampDebugMode Mode, string logData = "")
        {
            try
            {
                string path = AppDataFolder + "AppData\\" + "DebugLogger_DetailLogger.txt";
                if (Mode == TimeStampDebugMode.CreateFile)
                {
                    // File.Create truncates an existing file to zero length; the stream is closed
                    // at once so later appends can open the file.
                    if (File.Exists(path))
                        File.Create(path).Close();

                    else
                        using (FileStream fs = File.Create(path))
                        {
                            WriteToDebugLogger(DebugModeType.STATUS, "Detail Logger File is Created @ Location ::" + path, DebLogIdentifier.NONE);
                        }
                }
                if (Mode == TimeStampDebugMode.WriteDataInFile)
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(logData);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex?.ToString(),DebLogIdentifier.NONE);
            }
        }
        /// <summary>
        /// Same create-or-append pattern as WriteToDebugLogger_ErrorCase but for the time-stamp
        /// file; here a failure queues a fixed message without the exception text.
        /// </summary>
        public void WriteToDebugLogger_TestStatus(TimeStampDebugMode Mode, string logData = "")
        {
            try
            {
                string path = AppDataFolder + "AppData\\" + "DebugLogger_TimeStamp.txt";
                if (Mode == TimeStampDebugMode.CreateFile)
                {
                    if (File.Exists(path))
                        File.Create(path).Close();

                    else
                        using (FileStream fs = File.Create(path))
                        {
                            WriteToDebugLogger(DebugModeType.STATUS, "TimeStamp File is Created @ Location ::" + path, DebLogIdentifier.NONE);
                        }
                }
                if (Mode == TimeStampDebugMode.WriteDataInFile)
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(logData);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToDebugLogger(DebugModeType.STATUS, "Exception :: TimeStamp File AppFrm -->> Host -- >>  WriteToDebugLogger_TestStatus",DebLogIdentifier.NONE);
            }
        }
        /// <summary>
        /// Only enqueues text, so the call returns at once and the timer writes it within about 100
        /// ms. Entries tagged WebServ are dropped; any other non-NONE tag is prefixed, for example
        /// "&lt;tag name&gt;#### message"; the objMode argument does not change how the entry is
        /// handled.
        /// </summary>
        public void WriteToDebugLogger(DebugModeType objMode, string str, DebLogIdentifier filter = DebLogIdentifier.NONE)
        {
            try
            {
                if(filter == DebLogIdentifier.WebServ)
                    return;
                if(filter != DebLogIdentifier.NONE)
                    str = string.Format("{0}#### ", filter.DeclaredName()) + str;
                m_DebugLogs.Enqueue(str);
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Flattens the exception's message, stack trace, source, target site and full text into
        /// one queued entry. The m_LogWritingInProgress flag lets only one caller build an entry at
        /// a time; a caller that finds it set retries about 100 times at 2 ms and then drops its
        /// entry.
        /// </summary>
        public void WriteToDebugLogger(DebugModeType objMode, string str, Exception exp)
        {

            if (m_LogWritingInProgress)
            {
                int iCounter = 0;
                do
                {
                    System.Threading.Thread.Sleep(2);
                    iCounter++;
                    if (iCounter > 100)
                    {
                        return;
                    }

                } while (m_LogWritingInProgress);
            }

            m_LogWritingInProgress = true;

            try {
                WriteToDebugLogger(DebugModeType.STATUS, str + "\n" + exp.Message + " \n" + exp.StackTrace + " \n" + exp.Source + " \n" + exp.TargetSite.ToString() + "\n" + exp.ToString(), DebLogIdentifier.NONE);
            }
            catch(Exception ex)
            {
                // If building the text throws, for example because TargetSite is null, the flag is
                // cleared and nothing is queued for this call.
                m_LogWritingInProgress = false;
            }
            m_LogWritingInProgress = false;
        }

        /// <summary>
        /// Set and cleared only by the exception overload of WriteToDebugLogger; the plain overload
        /// and the timer writer do not check it.
        /// </summary>
        bool m_LogWritingInProgress = false;

        /// <summary>
        /// Lock shared by WriteLogToFile and ClearDebugLogFile, so a flush, a backup and a reset of
        /// the log file never run at the same time.
        /// </summary>
        object DebugFileLock = new object();

        /// <summary>
        /// Timer callback: opens the log in append mode once per tick and writes every entry it can
        /// dequeue, including entries queued while it runs. With AutoReset, ticks can overlap; the
        /// lock makes a later tick wait until the earlier flush finishes.
        /// </summary>
        private void WriteLogToFile(System.Object source, ElapsedEventArgs e)
        {
            lock (DebugFileLock)
            {
                try
                {
                    string str = "";
                    if (m_DebugLogs.Count > 0)
                    {
                        using (var myFile = new StreamWriter(m_DebugFileName, true))
                        {
                            while (m_DebugLogs.TryDequeue(out str))
                            {
                                myFile.WriteLine(str);
                            }
                        }
                    }
                }
                catch (System.IO.IOException ex)
                {
                    // An IOException shows a dialog asking the user to close the file; entries
                    // already dequeued before the failure are not written back to the queue.
                    string strMsg = "Kindly close the DebugLogger.log file and Click OK " + m_DebugFileName ;
                    FWAppObj.FWHost.ShowMessage(strMsg, FWAppObj.FWHost.AppDisplayName);
                }
                catch (Exception exp)
                {
                }
                finally
                {
                }
            }
        }

        /// <summary>
        /// Maps error levels to dialog icons: INFORMATION uses ShowMessage's default icon,
        /// FATAL_ERROR shows Error, WARNING shows Warning and QUESTION shows Question. Every case
        /// shows only an OK button, and levels other than these four show nothing.
        /// </summary>
        public void HandleError(ErrorHandler errHandler)
        {
            try
            {
                if (errHandler.ErrorLevel == ErrorLevel.INFORMATION)
                {
                    string strMsg = errHandler.ErrorString;
                    FWAppObj.FWHost.ShowMessage(strMsg, FWAppObj.FWHost.AppDisplayName);
                }
                else if (errHandler.ErrorLevel == ErrorLevel.FATAL_ERROR)
                {
                    string strMsg = errHandler.ErrorString;
                    FWAppObj.FWHost.ShowMessage(strMsg, FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                if (errHandler.ErrorLevel == ErrorLevel.WARNING)
                {
                    string strMsg = errHandler.ErrorString;
                    FWAppObj.FWHost.ShowMessage(strMsg, FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
                if (errHandler.ErrorLevel == ErrorLevel.QUESTION)
                {
                    string strMsg = errHandler.ErrorString;
                    FWAppObj.FWHost.ShowMessage(strMsg, FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Question);
                }
            }
            catch (Exception e)
            {
                WriteToDebugLogger(DebugModeType.STATUS, "Host : HandleError() - ", e);
            }
        }

        #endregion



        #region "Dock Layout"
        public void ResumeDockLayout()
        {
        }

        void RefreshDockLayout()
        {
        }

        void SuspendDockLayout()
        {
        }


        void BringtoFrontDockLayout()
        {
        }

        void SendtoBackDockLayout()
        {
        }

        public void ShowDock()
        {
            SuspendDockLayout();
            BringtoFrontDockLayout();
            ResumeDockLayout();
        }

        public void HideDock()
        {
            SuspendDockLayout();
            SendtoBackDockLayout();
            ResumeDockLayout();
        }
        #endregion
        #region "APT Methods"
        public string m_TableScreen = "ScreenShot";

        /// <summary>
        /// Registers a results table named by m_TableScreen with four columns: an integer Index and
        /// the string columns HEADER, DESC and PATH. It uses the ResultsKeeper reached through
        /// FWAppObj.FWHost, not necessarily the one held by this instance.
        /// </summary>
        public void Create_ScreenShot_Resutls_Table()
        {
            try
            {
                FWAppObj.FWHost.ResultsKeeper.AddTable(new ResultsTable(this.m_TableScreen, "Screen Shot", FWAppObj.FWHost, false, 0));
                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(this.m_TableScreen, new ResultsColumnMetaData("Index", "Ind", false, false, ResultsTableField.INT, 0));
                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(this.m_TableScreen, new ResultsColumnMetaData("HEADER", "HEADER", false, false, ResultsTableField.STRING));
                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(this.m_TableScreen, new ResultsColumnMetaData("DESC", "DESC", false, false, ResultsTableField.STRING));
                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(this.m_TableScreen, new ResultsColumnMetaData("PATH", "PATH", false, false, ResultsTableField.STRING));

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "UHSEngine : Create_ScreenShot_Resutls_Table() -> ", e);
            }
        }
        #endregion
        #region "Remote variables"
        /// <summary>
        /// Timeout for remote API calls, in the units set by the constructor; these remote fields
        /// only store values for other code to read.
        /// </summary>
        private int m_RemoteAPITimeout = 5;
        private HostState m_RemoteAPIStatus = HostState.READY;
        private BRIVATRAAppState m_RemoteAPPState = BRIVATRAAppState.LOCAL;
        private string m_RemoteErrDesciption = "";

        public int RemoteAPITimeout
        {
            set
            {
                this.m_RemoteAPITimeout = value;
            }
            get
            {
                return this.m_RemoteAPITimeout;
            }
        }
        public HostState RemoteAPIStatus
        {
            set
            {
                this.m_RemoteAPIStatus = value;
            }
            get
            {
                return this.m_RemoteAPIStatus;
            }
        }
        public BRIVATRAAppState RemoteAppState
        {
            set
            {
                this.m_RemoteAPPState = value;
            }
            get
            {
                return this.m_RemoteAPPState;
            }
        }
        public string RemoteErrDescription
        {
            set
            {
                this.m_RemoteErrDesciption = value;
            }
            get
            {
                return this.m_RemoteErrDesciption;
            }

        }
        public BRIVATRAExecState AppExecutionState { get; set; }

        private EthernetConnectionState ethConnectionStatus = EthernetConnectionState.DISCONNECTED;


        public WebUIMessage UIMessage { get; set; }

        public WebUIMessageReply UIMessageResponse { get; set; }
        #endregion
        #region "Global Flags"
        /// <summary>
        /// Sets the flag - IsEPRMode;
        /// </summary>
        public bool IsEPRMode = false;
        #endregion
        #region "PD modes"
        public PDAppMode AppdModePD = PDAppMode.PROTOCOL_DECODE;
        #endregion

        /// <summary>
        /// The PropertyItem named by the text (a property bag key).
        /// </summary>
        public PropertyItem StringToEnum(string name)
        {
            return (PropertyItem)Enum.Parse(typeof(PropertyItem), name);
        }
        #region "Metadata"
        public TraceFileMetaData TraceMetaDat = null;

        #endregion
        #region "Messages"

        //Get DebugFileName property
        public string DebugFileName { get => m_DebugFileName; set => m_DebugFileName = value; }

        /// <summary>
        /// Static, so prompt indexes keep rising across all Host instances; each prompt gets the
        /// next number, so a reader can tell a new prompt from one already handled.
        /// </summary>
        private static int messageBoxIndex;
        /// <summary>
        /// Handles the dialog messages
        /// </summary>
        public System.Windows.Forms.DialogResult ShowMessage(string strMsg, string strMsgTitle = null, System.Windows.Forms.MessageBoxButtons msgBtn = System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon msgIcon = System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton messageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions messageBoxOptions = System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, bool waitForResponse = true, List<string> comboBoxEntries = null, bool bEnableTimer = false, ResponseButton defbutton = ResponseButton.No, int timercount_Sec = 15, bool bMandatePopUp = false, bool hasInput = false, ThunderboltPowerData requiredInputsObj = null, string hyperLinkURL = null, string hyperLinkText = null)
        {
            // Returns at once in API mode, giving OK without publishing a prompt or waiting.
            if (FWAppObj.FWHost.IsAPIMode == true)
            {
                return System.Windows.Forms.DialogResult.OK;
            }
            else
            {
                // ResponseButton.None asks for a default: Yes for YesNo and YesNoCancel prompts,
                // OK for any other buttons. The parameter default is No, so this applies only when
                // a caller passes None.
                if (defbutton == ResponseButton.None)
                {
                    defbutton = ResponseButton.OK;
                    if (msgBtn == System.Windows.Forms.MessageBoxButtons.YesNo || msgBtn == System.Windows.Forms.MessageBoxButtons.YesNoCancel)
                        defbutton = ResponseButton.Yes;
                }
                if (string.IsNullOrEmpty(strMsgTitle))
                {
                    strMsgTitle = FWAppObj.FWHost.AppDisplayName;
                }
                
                System.Windows.Forms.DialogResult bFound = System.Windows.Forms.DialogResult.OK;
                try
                {
                    // Replacing UIMessage is how the prompt is published; an outside reader is
                    // expected to display it and fill UIMessageResponse, the object this method
                    // polls.
                    UIMessage = new WebUIMessage()
                    {
                        IsValid = true,
                        Buttons = msgBtn,
                        DefaultButton = messageBoxDefaultButton,
                        Icon = msgIcon,
                        Message = strMsg,
                        Title = strMsgTitle,
                        Index = ++messageBoxIndex,
                        ComboBoxEntries = comboBoxEntries,
                        DefaultResponseButton = defbutton,
                        ShowTimer = bEnableTimer,
                        TimerCount = timercount_Sec,
                        MandatePopUp = bMandatePopUp,
                        HasInput = hasInput,
                        requiredInputsObj = requiredInputsObj,
                        HyperLinkURL = hyperLinkURL,
                        HyperLinkText = hyperLinkText
                    };
                    // A fresh reply with HasResponse false is made for each prompt, so an answer
                    // to a previous prompt cannot end this wait.
                    UIMessageResponse = new WebUIMessageReply()
                    {
                        HasResponse = false
                    };
                    if (waitForResponse)
                    {
                        // Polls every 500 ms; in five-port mode the limit is 5 polls, about 2.5 s,
                        // and otherwise the wait has no limit. If time runs out, ResponseButton is
                        // read from the reply as it stands.
                        double maxPolls = 90;
                        if (this.FivePortEnabled)
                            maxPolls = 5;
                        double polls = 0;
                        while (UIMessageResponse.HasResponse == false && (polls < maxPolls || this.FivePortEnabled == false))
                        {
                            System.Threading.Thread.Sleep(500);
                            polls++;
                        }
                        // The numeric value of ResponseButton is read directly as a DialogResult,
                        // so both enums must use the same numbers for the result to be correct.
                        return (System.Windows.Forms.DialogResult)UIMessageResponse.ResponseButton;
                    }
                    else
                    {
                        // Without waiting, the caller gets None and must read UIMessageResponse
                        // later if it needs the answer.
                        return System.Windows.Forms.DialogResult.None;
                    }

                }
                catch
                {
                    return bFound;
                }

            }
        }

        /// <summary>
        /// Returns the whole reply object rather than a DialogResult, so callers can read combo box
        /// or input values as well as the button. In API mode it returns the current
        /// UIMessageResponse unchanged, which may be a reply left from an earlier prompt.
        /// </summary>
        public WebUIMessageReply ShowMessage(string strMsg, string image, string strMsgTitle, System.Windows.Forms.MessageBoxButtons msgBtn = System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon msgIcon = System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton messageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1, bool bEnableTimer = false, ResponseButton defbutton = ResponseButton.No, int timercount_Sec = 400, int iSpinnerId = 0, string strSpinDesc = "", bool bMandatePopUp = false, List<string> comboBoxEntries = null, bool hasInput = false, ThunderboltPowerData requiredInputsObj = null, string hyperLinkURL = null, string hyperLinkText = null, bool bSilentMode = false)
        {
            if (FWAppObj.FWHost.IsAPIMode == true)
            {
                return UIMessageResponse;
            }
            else
            {
                if (defbutton == ResponseButton.None)
                {
                    defbutton = ResponseButton.OK;
                    if (msgBtn == System.Windows.Forms.MessageBoxButtons.YesNo || msgBtn == System.Windows.Forms.MessageBoxButtons.YesNoCancel)
                        defbutton = ResponseButton.Yes;
                }
                if (string.IsNullOrEmpty(strMsgTitle))
                {
                    strMsgTitle = FWAppObj.FWHost.AppDisplayName;
                }
                try
                {
                    UIMessage = new WebUIMessage()
                    {
                        IsValid = true,
                        Buttons = msgBtn,
                        DefaultButton = messageBoxDefaultButton,
                        Icon = msgIcon,
                        ImageName = image,
                        Message = strMsg,
                        Title = strMsgTitle,
                        Index = ++messageBoxIndex,
                        DefaultResponseButton = defbutton,
                        ShowTimer = bEnableTimer,
                        TimerCount = timercount_Sec,
                        SpinnerId = iSpinnerId,
                        SpinnerDesc = strSpinDesc,
                        MandatePopUp = bMandatePopUp,
                        ComboBoxEntries = comboBoxEntries,
                        HasInput = hasInput,
                        requiredInputsObj = requiredInputsObj,
                        HyperLinkURL = hyperLinkURL,
                        HyperLinkText = hyperLinkText
                    };
                    UIMessageResponse = new WebUIMessageReply()
                    {
                        HasResponse = false
                    };

                    // In five-port mode the limit follows the timer, for example the default 400 s
                    // gives 405 polls of 500 ms, about 202.5 s; outside five-port mode the wait
                    // has no limit.
                    double maxPolls = 90;
                    if (this.FivePortEnabled)
                        maxPolls = (timercount_Sec + 5);
                    double polls = 0;

                    // A nonzero spinner id, or silent mode, does not wait for a reply. It pauses 2 s and returns
                    // the reply object, which may still have HasResponse false.
                    if (iSpinnerId == 0 && !bSilentMode)
                    {
                        while (UIMessageResponse.HasResponse == false && (polls < maxPolls || this.FivePortEnabled == false))
                        {
                            System.Threading.Thread.Sleep(500);
                            polls++;
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(2000);
                    }
                    return UIMessageResponse;

                }
                catch
                {
                    {
                        // Unlike the first overload, a failure here returns null, so callers must
                        // check for null before reading the reply.
                        return null;
                    }

                }

            }
        }
        /// <summary>
        /// Formats up to printLength bytes as text like "0x0A, 0xFF, "; zero, negative or too large
        /// a length means the whole buffer, so 5 of 20 bytes prints the first 5 only. Above 10,000
        /// bytes the work is split across four tasks whose results are joined in order, so the
        /// output matches a single pass.
        /// </summary>
        public async Task<string> ConvertBytesToString(List<byte> bufData, int printLength = -1)
        {
            string strFinalData = string.Empty;
            try
            {
                if (printLength <= 0)
                    printLength = bufData.Count;
                if (printLength > bufData.Count)
                    printLength = bufData.Count;
                List<byte> printBytes = new List<byte>();
                if (printLength < bufData.Count)
                {
                    printBytes = new List<byte>(bufData.GetRange(0, printLength));
                }
                else
                {
                    printBytes.AddRange(bufData);
                }

                if (printBytes.Count > 10000)
                {
                    // Three equal parts take Count / 4 bytes each and the last takes the
                    // remainder; for 10,001 bytes that gives 2,500, 2,500, 2,500 and 2,501.
                    int singleBufCnt = printBytes.Count / 4;
                    List<byte> bufOne = printBytes.GetRange(0, singleBufCnt);
                    printBytes.RemoveRange(0, singleBufCnt);
                    Task<string> task1 = Task<string>.Run(() =>
                    {
                        return ByteToStringInHexFormat(bufOne);
                    });

                    List<byte> bufTwo = printBytes.GetRange(0, singleBufCnt);
                    printBytes.RemoveRange(0, singleBufCnt);
                    Task<string> task2 = Task<string>.Run(() =>
                    {
                        return ByteToStringInHexFormat(bufTwo);
                    });

                    List<byte> bufThree = printBytes.GetRange(0, singleBufCnt);
                    printBytes.RemoveRange(0, singleBufCnt);
                    Task<string> task3 = Task<string>.Run(() =>
                    {
                        return ByteToStringInHexFormat(bufThree);
                    });

                    List<byte> bufFour = printBytes.GetRange(0, printBytes.Count);
                    printBytes.Clear();
                    Task<string> task4 = Task<string>.Run(() =>
                    {
                        return ByteToStringInHexFormat(bufFour);
                    });

                    var strDataOne = await task1;
                    var strDataTwo = await task2;
                    var strDataThree = await task3;
                    var strDataFour = await task4;
                    // Joined in buffer order, so the output keeps the original byte order
                    // whichever task finishes first.
                    strFinalData = strDataOne + strDataTwo + strDataThree + strDataFour;
                }
                else
                {
                    strFinalData = await ByteToStringInHexFormat(printBytes);
                }

                return strFinalData;
            }
            catch (Exception ex)
            {
                WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex?.ToString(),DebLogIdentifier.NONE);
            }
            return strFinalData;
        }
        /// <summary>
        /// Has no await, so it runs synchronously and the returned task is already complete; the
        /// parallelism in ConvertBytesToString comes only from Task.Run.
        /// </summary>
        private async Task<string> ByteToStringInHexFormat(List<byte> data)
        {
            string strData = string.Empty;
            try
            {
                for (int i = 0; i < data.Count; i++)
                {
                    // "X" gives uppercase hex without padding, so PadLeft adds a leading zero for
                    // values below 16; for example byte 10 becomes "A", then "0A", then "0x0A, ".
                    // Every entry, including the last, ends with ", ".
                    strData += "0x" + data[i].ToString("X").ToUpper().PadLeft(2, '0') + ", ";
                }
            }
            catch (Exception ex)
            {
                WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex?.ToString(),DebLogIdentifier.NONE);
            }
            return strData;
        }

        public string GetCurrentDateAndTime()
        {
            string strCurrentDateTime = string.Empty;
            try
            {
                // Uses a 12-hour clock with milliseconds and an AM/PM designator; the space after
                // MM appears in the output, and "/" follows the current culture's date separator.
                strCurrentDateTime = DateTime.Now.ToString("MM /dd/yyyy hh:mm:ss.fff tt") ?? "";
            }
            catch (Exception ex)
            {
                WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex?.ToString(),DebLogIdentifier.NONE);
            }
            return strCurrentDateTime;
        }
        public string ConvertTicksToTimeFormat(long ticks)
        {
            string strTime = string.Empty;
            try
            {
                // Ticks count 100 ns from the DateTime minimum, so a duration fits as a time of
                // day; for example 15,000,000 ticks gives "00:00:01.500000". Negative or too large
                // values throw, and the method then returns an empty string.
                strTime = new DateTime(ticks).ToString("HH:mm:ss.ffffff");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + ex?.ToString(),DebLogIdentifier.NONE);
            }
            return strTime;
        }
        #endregion

        #region Enum Caching 
        /// <summary>
        /// Static caches shared by all Host instances, keyed by the caller's enumKey string rather
        /// than by enum type.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string[]> _gen1ChannelEnumNames = new ConcurrentDictionary<string, string[]>();
        private static readonly ConcurrentDictionary<string, string[]> _gen2ChannelEnumNames = new ConcurrentDictionary<string, string[]>();
        public string[] GetGen1ChannelEnumNames(string enumKey, LSADC_Channel enumObj)
        {
            string[] enumNames = null;
            try
            {
                // The names array is built before GetOrAdd runs, but if the key is already present
                // the array stored earlier is returned; calls with the same key therefore always
                // get the first array stored for it.
                enumNames = _gen1ChannelEnumNames.GetOrAdd(enumKey, Enum.GetNames(
                    enumObj.GetType())); // Gets or adds
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex?.ToString(),DebLogIdentifier.NONE);
            }
            return
                enumNames;
        }

        public string[] GetGen2ChannelEnumNames(string enumKey, C2Gen2_LSADC_Channel enumObj)
        {
            string[] enumNames = null;
            try
            {
                // Same cache pattern as GetGen1ChannelEnumNames, in its own dictionary, so the
                // same key can hold different name lists for the two channel enums.
                enumNames = _gen2ChannelEnumNames.GetOrAdd(enumKey, Enum.GetNames(
                    enumObj.GetType())); // Gets or adds
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex?.ToString(), DebLogIdentifier.NONE);
            }
            return
                enumNames;
        }
        #endregion Enum Caching
    }
}
