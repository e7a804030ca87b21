/*
 * Holds the state of a two-port power test window: per-port flags, limits and test-case objects,
 * PD message and state lists, run timers, result table headers and links to equipment, graphs and
 * a web server. The constructor creates the controller, takes a named mutex, runs the main
 * initialization and shows a splash screen. A one-shot timer later closes the splash and shows the
 * window maximized. Because that timer fires on a worker thread, its handler moves the UI work
 * onto the application dispatcher.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SelvaDex;
using Flir.Atlas.Live.Discovery;
using Flir.Atlas.Image;
using Flir.Atlas.Live.Device;
using Flir.Atlas.Live;
using System.IO.Ports;
using WebEye.StreamControl.Wpf;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Markup;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Media3D;
using System.Diagnostics;
using System.Timers;
using CefSharp.Wpf;
using System.Xml.Serialization;
using System.Net.Http;
using AppFrameWork;
using PowerApp.MainSettings;
using static PowerApp.PDMessageManagement;
using PowerApp.Controls;
using Image = System.Windows.Controls.Image;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;

namespace PowerApp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public readonly System.Threading.Mutex AppMutex;
        private System.Threading.Thread WorkerThread1;
        private System.Threading.Thread WorkerThread2;
        private System.Threading.Thread WorkerThread;
        /// <summary>
        /// Reads the global plot speed on every access and keeps no copy, so a change to the global
        /// setting takes effect at once.
        /// </summary>
        public int PlotRecordSpeed { get { return MainSettings.MainSettings.GlobalPlotSpeed; } }
        private List<MeasurementChannel> MChannels;
        public IVCurvePoints ivCurvePointsPort1;
        public IVCurvePoints ivCurvePointsPort2;
        public ExternalEquipment.PowerAppEquipmentBase SelectedEquipmentTabItem;
        /// <summary>
        /// Looks up processes by name, not by file path, and kills each match it finds. If no
        /// process has that name, the loop does nothing.
        /// </summary>
        private void KillProcess(string processName)
        {
            foreach (Process proc in Process.GetProcessesByName(processName))
            {
                proc.Kill();
            }
        }

        #region Definitions
        #region AppDefinitions
        public string PowerAppVersion = "3.2.100387";
        string PowerAppTitle = "Northwind Power Suite";
        public string PowerAppName = "Northwind Power Suite Pro";
        public string PowerAppLicenseType = "";
        /// <summary>
        /// A separate field from PowerAppLicenseType despite the similar spelling; this one starts
        /// as "Basic" while the other starts empty.
        /// </summary>
        string PowerAppLicenceType = "Basic";
        public string PowerAppLicenseDuration = "";
        public string PowerAppLicenseName = "BRIVATRA_Power_Test_App_PRO";
        public string PowerAppLicenseTitle = "";
        string PowerAppLicenseCaption = "";
        // Last PD message shown per port (type and description), so a repeat is not listed twice.
        string KeyMsg1 = "", KeyMsg2 = "";
        // Latest VBUS reading in emulator mode.
        public string VbusValueEmulator = "";
        // Index selection of port 2 ("None": port 2 controls free).
        internal ComboBox cboIndex = new ComboBox { IsEditable = true, Text = "None" };
        PSPSplashScreen splashScreen = new PSPSplashScreen();
        /// <summary>
        /// The interval is in milliseconds, so 8500 gives 8.5 seconds; AutoReset is switched off in
        /// the constructor, so it fires once.
        /// </summary>
        System.Timers.Timer splashScreenTimer = new System.Timers.Timer(8500);

        /// <summary>
        /// Starts at 1 and can be set from outside the class.
        /// </summary>
        public int AcquisitionFactor { get; set; } = 1;
        bool PlotGraph = true;
        bool RetrieveCCMessages = true;

        public bool FakingData { get; set; } = false;
        bool BypassLicense = false;

        public ReportForm Report1;
        public ReportForm Report2;
        const string LICENSE_UP_ENCRIPTION = "<LICENSE_KEY_PLACEHOLDER>";

        #endregion

        #region DeviceDefinitions
        public Flir.Atlas.Live.Discovery.Discovery MainWindowDiscovery;
        public PDMessageList Port1PDMessageList;
        public PDMessageList Port2PDMessageList;
        public List<Dictionary<double, double>> Port1SinkCapability;
        public List<Dictionary<double, double>> Port2SinkCapability;
        private Thread Port1GenerateReportThread;
        private Thread Port2GenerateReportThread;
        public SelvaDex.PDMessage DUTSourceCapPort1;
        public SelvaDex.PDMessage DUTSourceCapPort2;
        public List<System.Windows.Controls.TabItem> ListItem_Port1 { get; set; } = new List<System.Windows.Controls.TabItem>();
        public List<System.Windows.Controls.TabItem> ListItem_Port2 { get; set; } = new List<System.Windows.Controls.TabItem>();
        /// <summary>
        /// Null only until the first line of the constructor, which creates the controller before
        /// any other initialization runs.
        /// </summary>
        public IxneRio.BrivatraC2Controller C2 = null;         //USB-PD Module C2 Library    
        bool IsWindowClose = false;
        bool IsVBusStarted = false;
        bool conFlag = false;
        public bool bC2Connected = false;                  //we need to know when the connection is active with the controller
        public bool bC2EPRMode = false;                    //connection shows EPR mode active
        public bool bC2EPRModel = false;                    //connection shows EPR mode active
        public bool IsAttach1 = false;
        public bool IsAttach2 = false;
        public bool IsGetPDO1 = false;
        public bool IsGetPDO2 = false;
        bool isEMarkerTest = false;
        bool setVbusVal1 = false;
        bool setVbusVal2 = false;
        /// <summary>
        /// Both ports start with the same limits: voltage 15.00 and current 3.00, each held in its
        /// own field so the ports can be changed apart.
        /// </summary>
        public double MaxSourceVoltage1 = 15.00;
        public double MaxSourceVoltage2 = 15.00;
        public double MaxSourceCurrent1 = 3.00;
        public double MaxSourceCurrent2 = 3.00;
        public double PullCurrent1 = 0;
        public double PullCurrent2 = 0;
        //Port1 sourse card variables
        public bool sourceTest1 = false;
        public bool sourceTest2 = false;
        /// <summary>
        /// Null when the window is built; both per-port source-test timers must be created before
        /// use.
        /// </summary>
        public System.Timers.Timer mtimerSourceTest1 = null;
        public System.Timers.Timer mtimerSourceTest2 = null;
        #endregion

        #region Testing_Variables
        public bool blnUpdateSourceCap_Port1 { get; set; } = true;
        public bool blnUpdateSourceCap_Port2 { get; set; } = true;
        /// <summary>
        /// IV curve defaults for port 1. The slow step, 0.025, is one twentieth of the fast step,
        /// 0.5. Port 2 starts with the same four values in its own fields.
        /// </summary>
        public double IvCurveFastStep1 = 0.5;
        public double IvCurveSlowStep1 = 0.025;
        public double IvCurveDelay1 = 0.100;
        bool isEmulator = false;
        public double IvCurveOCPTrigger1 = 1.0;
        bool IsSniffer = false;
        public PowerApp.TestCase.ManualSink Sink1 = null;
        public PowerApp.TestCase.ManualSink Sink2 = null;
        public PowerApp.TestCase.ManualSource Source1 = null;
        public PowerApp.TestCase.ManualSource Source2 = null;
        public PowerApp.TestCase.Battery Battery1 = null;
        public PowerApp.TestCase.Battery Battery2 = null;
        public PowerApp.TestCase.Cable cable = null;
        public PowerApp.TestCase.Hub hub = null;
        public PowerApp.TestCase.MultiPort multi = null;
        public PowerApp.TestCase.SinkCap sinkcap = null;
        public PowerApp.TestCase.IVCurve IvCurve1 = null;
        public PowerApp.TestCase.IVCurve IvCurve2 = null;
        public PowerApp.TestCase.PowerEfficiency PWREfficiency = null;
        public PowerApp.TestCase.AttachDetachFlipCycle AttachDetachFlipCycle1 = null;
        public PowerApp.TestCase.AttachDetachFlipCycle AttachDetachFlipCycle2 = null;
        /// <summary>
        /// Per-port list positions that start at the first entry, 0.
        /// </summary>
        public int ListIndex1 = 0;
        public int ListIndex2 = 0;


        //Port2 sourse card variables
        public double IvCurveFastStep2 = 0.5;
        public double IvCurveSlowStep2 = 0.025;
        public double IvCurveDelay2 = 0.100;
        public double IvCurveOCPTrigger2 = 1.0;
        #endregion

        #region EqipmentConnection
        /// <summary>
        /// Starts at 0 for the first piece of equipment connected.
        /// </summary>
        int EquipmentIDCounter = 0;
        /// <summary>
        /// An ObservableCollection raises change events when items are added or removed, so bound
        /// controls follow the connected equipment list.
        /// </summary>
        public ObservableCollection<ExternalEquipment.PowerAppEquipmentBase> ListOfEquipmentsConnected =
            new ObservableCollection<ExternalEquipment.PowerAppEquipmentBase>();
        #endregion
        #endregion


        #region"Graph"
        //" Graph CodeBehind Implementation
        public PowerApp.Controls.frmPlot PopupGraph = null;
        public PowerApp.Controls.frmStandaloneMultiTabGraph ExternalControl = null;
        public PowerApp.Controls.frmStandaloneGraph StandaloneGraph = null;
        public PowerApp.Controls.frmBenchmark BenchmarkForm = null;
        #endregion


        PowerApp.HttpServer.HttpServerRuntime httpWebServer = null;
        bool hasHttpServerStarted = false;

        #region Discovery
        public ObservableCollection<DiscoveryItem> DiscoveryListOfCams = new ObservableCollection<DiscoveryItem>();
        public bool bStartedDiscoveryProcess = false;
        #endregion

        #region Stream
        public bool HasStreamStarted = false;
        #endregion

        /// <summary>
        /// Each port has its own pair of timers, its own stopped flag and its own lock object, so
        /// work on one port's timer state never waits on the other port's lock.
        /// </summary>
        PowerApp.Controls.TestRunTimer Port1TestRunTimer = new PowerApp.Controls.TestRunTimer();
        PowerApp.Controls.TestRunTimer Port2TestRunTimer = new PowerApp.Controls.TestRunTimer();
        System.Timers.Timer Port1MainTestRunTimer = new System.Timers.Timer();
        System.Timers.Timer Port2MainTestRunTimer = new System.Timers.Timer();
        /// <summary>
        /// Both run timers start out marked as stopped.
        /// </summary>
        bool bStoppedPort1RunTimer = true;
        bool bStoppedPort2RunTimer = true;
        private readonly object port1TimerLock = new object();
        private readonly object port2TimerLock = new object();

        public List<PDLatestState> Port1PDStateList = new List<PDLatestState>();
        public List<PDLatestState> Port2PDStateList= new List<PDLatestState>();
        /// <summary>
        /// A limit of 500, declared next to the per-port PD state lists.
        /// </summary>
        int maxPDListLength = 500;

        /// <summary>
        /// The outer index picks a result table and the inner array gives its column headers. For
        /// example, ResultTitle[4] yields three columns: "Sink Cap.", "Voltage (V)" and "Current
        /// (A)". Entries 0, 1 and 5 hold one empty header, entry 9 holds no columns, entries 0–5
        /// are grouped under port 1 and entries 6–9 under port 2.
        /// </summary>
        public string[][] ResultTitle = 
        { //Port1
          //0 
          new string[] { "" },
          //1
          new string[] { "" },
          //2 Current Overload
          new string[] { "PDO","VAC", "OCP (A)", "%OCP", "OCP Timeout (sec)", "Voltage Drop(V)" },
          //3 Run Test Case - Measure Efficiency
          new string[] { "PDO","VAC","Loading","Po (W)","P in (W)","Efficiency","DoE VI Limit","DoE Margin","CoC Tier2 Limit","CoC Margin"},
          //4 PDO Sink Result Message
          new string[] { "Sink Cap.","Voltage (V)","Current (A)" },
          //5 Retrieved Result TestReport
          new string[] { "" },
          //Port2
          //6 Run Test Case - Measure Efficiency
          new string[] { "Port1 PDO","Port2 PDO","Port1 (V)","Port1 (A)","Port1 Loading(%)","Port2 (V)","Port2 (A)","Port2 Loading(%)" },
          //7 Run Test Case - Measure Efficiency
          new string[] { "Port1 PDO","Port2 PDO","Port1 (V)","Port2 (V)","%","Port1 (A)","Port2 (A)","%" },
          //8 Run Test Case - IR drop
          new string[] { "PDO","Port1 (V)","Port2 (V)","%","Port1 (A)","Port2 (A)","%","IR drop (mohm)" },
          //9 Battery Test result
          new string[] {} };
        
        APIHelper mAPIHelper = new APIHelper();
 
        #region "dataCapturing"
        /// <summary>
        /// Port one has eleven role flags and port two has seven. Each array starts with true at
        /// its first position.
        /// </summary>
        public bool[] PowerRolePortOne = new bool[] { true, false, false, false, true, true, false, true, true, false, false };
        public bool[] PowerRolePortTwo = new bool[] { true, false, false, false, true, true, false };
        #endregion

        /// <summary>
        /// The order matters: create the controller, take the mutex, run the main initialization,
        /// then show the splash and start its timer. Initialization can then use C2, and the timer
        /// can only fire after the splash is already showing.
        /// </summary>
        public MainWindow()
        {
            C2 = new IxneRio.BrivatraC2Controller();
            // Passing true asks for initial ownership of the named mutex "BRIVATRAPowerTestApp"; a
            // second instance opening the same name will not own it. The field is kept so the
            // mutex is not collected while the window lives.
            AppMutex = new System.Threading.Mutex(true, "BRIVATRAPowerTestApp");
            // Runs before the splash appears, so the setup work happens while the window itself
            // has not yet been shown by this constructor.
            InitializeMainWindowCode();
            // Shows the splash first, then hooks and starts the timer, so the Elapsed handler
            // always has an open splash to close.
            splashScreen.Show();
            splashScreenTimer.Elapsed += SplashScreenTimer_Elapsed;
            splashScreenTimer.AutoReset = false;
            splashScreenTimer.Start();
        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread unless a synchronizing object
        /// is set, so CheckAccess is normally false here and the dispatcher path runs. Both
        /// branches do the same three steps: close the splash, make the window visible and maximize
        /// it.
        /// </summary>
        private void SplashScreenTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                splashScreen.Close();
                // The window becomes visible only after the splash has closed, then it is
                // maximized.
                this.Visibility = Visibility.Visible;
                WindowState = System.Windows.WindowState.Maximized;
            }
            else
            {
                // Dispatcher.Invoke is synchronous, so the timer thread waits here until the UI
                // thread has closed the splash and shown the window.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    splashScreen.Close();
                    this.Visibility = Visibility.Visible;
                    WindowState = System.Windows.WindowState.Maximized;
                });
            }
        }
    }
}
