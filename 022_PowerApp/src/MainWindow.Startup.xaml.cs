/*
 * Builds the main window at startup and handles the timer, resize, chart-colour and closing events
 * that startup wires up. InitializeMainWindowCode creates the per-port user controls and places
 * them into the XAML grids. It resolves the license tier, which decides which tabs and tools are
 * enabled and whether the embedded HTTP server starts. It then prepares folders, graphs, tab
 * items, measurement channels, equipment bindings, test-run timers and PD message lists, and tries
 * to start equipment discovery. The per-port timers count the test duration down once a second and
 * stop the port's tests on the UI thread when it reaches zero.
 */
using CefSharp.Wpf;
using SelvaDex;
using PowerApp.TestCase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using Application = System.Windows.Forms.Application;
using Brush = System.Windows.Media.Brush;
using ComboBox = System.Windows.Controls.ComboBox;
using ContextMenu = System.Windows.Forms.ContextMenu;
using MenuItem = System.Windows.Forms.MenuItem;
using Orientation = System.Windows.Controls.Orientation;
using AppFrameWork;

namespace PowerApp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region USB-PD MAIN WINDOW METHODS

        /// <summary>
        /// Runs the whole startup sequence in one try block, so an exception at any step skips
        /// every later step and leaves the window only partly set up; the error is then logged.
        /// </summary>
        private void InitializeMainWindowCode()
        {
            try
            {
                // Registers this window globally before any control is constructed, because the
                // controls below receive or may look up the main window.
                MainSettings.MainSettings.main = this;

                Logger.RemoveAllPreviousLog();

                // The per-port controls are created before InitializeComponent, but they can only
                // be placed into the named XAML grids after it, since those grid fields are
                // assigned by InitializeComponent.
                Sink1 = new ManualSink(ControllerPort.Port1, this);
                Sink2 = new ManualSink(ControllerPort.Port2, this);
                Source1 = new ManualSource(ControllerPort.Port1, this);
                Source2 = new ManualSource(ControllerPort.Port2, this);
                Battery1 = new Battery(ControllerPort.Port1, this);
                Battery2 = new Battery(ControllerPort.Port2, this);

                AttachDetachFlipCycle1 = new AttachDetachFlipCycle(ControllerPort.Port1, this);
                AttachDetachFlipCycle2 = new AttachDetachFlipCycle(ControllerPort.Port2, this);

                // The two report forms get distinct names so that either one can be told apart
                // when both are hosted in the same window.
                Report1 = new ReportForm(this);
                Report1.Name = "Report1";
                Report2 = new ReportForm(this);
                Report2.Name = "Report2";
                cable = new Cable(this);
                hub = new Hub(this);
                multi = new MultiPort(this);
                sinkcap = new SinkCap(this);
                IvCurve1 = new IVCurve(this);
                IvCurve2 = new IVCurve(this);
                PWREfficiency = new PowerEfficiency(this);
                InitializeComponent();

                // From here on the XAML-named elements exist, so each port's control is added to
                // that port's grid.
                MainSettings.MainSettings.PageReference = GlobalSettings;
                Port1Sink.Children.Add(Sink1);
                Port2Sink.Children.Add(Sink2);
                Port1Source.Children.Add(Source1);
                Port2Source.Children.Add(Source2);
                grdIVCurve1.Children.Add(IvCurve1);
                grdIVCurve2.Children.Add(IvCurve2);
                grdBattery1.Children.Add(Battery1);
                grdBattery2.Children.Add(Battery2);

                grdSimulateAttachDetachFlip1.Children.Add(AttachDetachFlipCycle1);
                grdSimulateAttachDetachFlip2.Children.Add(AttachDetachFlipCycle2);

                Port1Report.Children.Add(Report1);
                Port2Report.Children.Add(Report2);

                // Gives each chart its identifier; the standalone multi-tab graph below uses "3",
                // so the three chart surfaces do not share an identifier.
                chrt1.SetActionOption("1", true, false, this);
                chrt2.SetActionOption("2", true, false, this);

                Import_Port2.Visibility = Visibility.Collapsed;
                Import_Port1.Visibility = Visibility.Collapsed;
                gridSaveReport1Overlay.Visibility = Visibility.Collapsed;
                gridSaveReport2Overlay.Visibility = Visibility.Collapsed;

                // Registers the global unhandled-exception handler only after the main window
                // reference is in place.
                Emulator.main = this;
                AppDomain.CurrentDomain.UnhandledException += AppDomainUnhandledException;

                // Called once for each of the indices 1, 2 and 3, in that order.
                IntializeElleZa(1);
                IntializeElleZa(2);
                IntializeElleZa(3);

                // With FakingData the declared license type is forced to "PERM". This only matters
                // on the non-bypass path, where that value is compared after the license scan.
                if (FakingData)
                {
                    PowerAppLicenseType = "PERM";
                }

                // With BypassLicense the license manager is skipped completely. The display tier
                // is set to "Developer", the same features as a valid license are enabled, and the
                // HTTP server is started.
                if (BypassLicense)
                {
                    // PowerAppLicenceType holds the tier shown in the title, while
                    // PowerAppLicenseType holds the declared license name that is compared against
                    // "EXPIRED", "PERM" and "DEMO". These are two separate members.
                    PowerAppLicenceType = "Developer";
                    PowerAppLicenseTitle = "Permanent license";
                    PowerAppLicenseCaption = " (Activated)";

                    tabSettings.Visibility = Visibility.Visible;
                    tabEmulator.Visibility = Visibility.Visible;
                    tabSettings.IsEnabled = true;
                    tabEmulator.IsEnabled = true;
                    tabSequencer.IsEnabled = true;
                    btnTestPowerEfficiency.IsEnabled = true;
                    btnTestPowerEfficiency.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 20, 77));

                    cmbTestPowerEfficiency1.IsEnabled = true;
                    cmbTestPowerEfficiency2.IsEnabled = true;

                    btnSnifferMode.IsEnabled = true;
                    btnSnifferMode.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 20, 77));
                    cmbTestSnifferMode1.IsEnabled = true;

                    //start up web server
                    try
                    {
                        // A failure to start the server is only logged, so startup goes on and
                        // hasHttpServerStarted is not set to true here.
                        httpWebServer = new HttpServer.HttpServerRuntime(this);
                        httpWebServer.StartEngine();

                        hasHttpServerStarted = true;
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLog("MainWindow", "MainWindow()", ex.Message);
                    }
                }
                else
                {
                    // Describes this application as a module under PowerAppLicenseName so the
                    // framework's module and license managers can report its license.
                    AppFrameWork.ModuleInfo minfo = new AppFrameWork.ModuleInfo(PowerAppLicenseName, PowerAppName, "", PowerAppVersion, true);

                    // This is IMPORTANT  DON'T REMOVE
                    try
                    {
                        AppFramworkComponents.AppFrameWorkHelper.moduleManager.Modules.Add(minfo);
                        List<AppFrameWork.ModuleInfo> mdlist = new List<AppFrameWork.ModuleInfo>();
                        mdlist.Add(minfo);
                        // Asks the module manager for the license status; the license type itself
                        // comes from the license list scan below.
                        int Resulto = AppFramworkComponents.AppFrameWorkHelper.moduleManager.GetLicenseStatus(PowerAppLicenseName);
                        // copy the licenses collection from main form that initialize LicenseManager
                        AppFramworkComponents.AppFrameWorkHelper.LicenseManager.Initialize(ref mdlist);

                        int nNumberOfDaysLeftMax = -10000;   // use this in case number of days left is -1 (PERMANENT), therefore we get always the max 
                        // Among all license entries whose name matches PowerAppLicenseName,
                        // ignoring case, the entry with the most days left wins. Its days and
                        // declared name become PowerAppLicenseDuration and PowerAppLicenseType.
                        // For entries with 5 and 30 days the 30-day entry is used. If no entry
                        // matches, both values keep what they held before.
                        foreach (AppFrameWork.AppLicense item in AppFramworkComponents.AppFrameWorkHelper.LicenseManager.AppLicenseList)
                        {
                            if (item.AppLicenseName.ToLower() == PowerAppLicenseName.ToLower())
                            {
                                if (item.NumberOfDaysLeft > nNumberOfDaysLeftMax)
                                {
                                    nNumberOfDaysLeftMax = item.NumberOfDaysLeft;
                                    // make A Trial / Activated License
                                    PowerAppLicenseDuration = item.NumberOfDaysLeft.ToString();
                                    // The declared name is upper-cased so the comparisons below
                                    // against "EXPIRED", "PERM" and "DEMO" do not depend on case.
                                    PowerAppLicenseType = item.License.DeclaredName().ToUpper();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A license manager failure is only logged and leaves PowerAppLicenseType
                        // unchanged, so the tier chosen below depends on whatever value it already
                        // had.
                        Logger.WriteLog("MainWindow.xaml.cs", "InitializeMainWindowCode", ex.Message);
                    }
                    // An expired or empty license type gives the Basic tier. This branch enables
                    // none of the tabs and tools and does not start the HTTP server.
                    if (PowerAppLicenseType == ("EXPIRED") || (PowerAppLicenseType == ""))
                    {

                        PowerAppLicenceType = "Basic";
                        PowerAppLicenseTitle = "License expired";
                        PowerAppLicenseCaption = " (Expired)";
                    }
                    else
                    {
                        // Only PERM and DEMO set the title and caption. Any other non-expired,
                        // non-empty type still enables every feature below but leaves the title
                        // and caption as they were.
                        if (PowerAppLicenseType == ("PERM"))
                        {
                            PowerAppLicenceType = "Pro";
                            PowerAppLicenseTitle = "Permanent license";
                            PowerAppLicenseCaption = " (Activated)";
                        }
                        else if (PowerAppLicenseType == ("DEMO"))
                        {
                            PowerAppLicenceType = "Pro";
                            // Shows the days left, taken from the winning entry. A duration of
                            // "12" gives "License expires in 12 days".
                            PowerAppLicenseTitle = "License expires in " + PowerAppLicenseDuration + " days";
                            PowerAppLicenseCaption = " (Activated)";
                        }
                        // Every non-expired, non-empty license type enables the same features as
                        // the bypass path: the Settings, Emulator and Sequencer tabs,
                        // power-efficiency and sniffer controls, and the HTTP server.
                        tabSettings.Visibility = Visibility.Visible;
                        tabEmulator.Visibility = Visibility.Visible;
                        tabSettings.IsEnabled = true;
                        tabEmulator.IsEnabled = true;
                        tabSequencer.IsEnabled = true;
                        btnTestPowerEfficiency.IsEnabled = true;
                        btnTestPowerEfficiency.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 20, 77));

                        cmbTestPowerEfficiency1.IsEnabled = true;
                        cmbTestPowerEfficiency2.IsEnabled = true;

                        btnSnifferMode.IsEnabled = true;
                        btnSnifferMode.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 20, 77));
                        cmbTestSnifferMode1.IsEnabled = true;

                        //start up web server
                        try
                        {
                            // As on the bypass path, a server start failure is logged and does not
                            // stop initialization.
                            httpWebServer = new HttpServer.HttpServerRuntime(this);
                            httpWebServer.StartEngine();

                            hasHttpServerStarted = true;
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLog("MainWindow", "MainWindow()", ex.Message);
                        }
                    }
                }

                // Builds the window title from the app title, the display tier, the version and
                // the caption. With tier "Pro" and caption " (Activated)" the title ends in "Pro.
                // v<version> (Activated)".
                this.Title = PowerAppTitle + " " + PowerAppLicenceType + ". v" + PowerAppVersion + PowerAppLicenseCaption;

                // The standalone report folder is created if it is missing;
                // Directory.CreateDirectory also creates any missing parent folders.
                string sReportStandAlonePath = @"C:\ExampleLab\PowerTestApp\Report\";
                if (!Directory.Exists(sReportStandAlonePath))
                    Directory.CreateDirectory(sReportStandAlonePath);

                // The temporary CSV download folder is kept next to the executable, under the
                // startup path.
                string sReportDownloadPath = Application.StartupPath + @"\temp_csv\";
                if (!Directory.Exists(sReportDownloadPath))
                    Directory.CreateDirectory(sReportDownloadPath);


                // Only Report1 is asked to reset the standalone folder and create the temp folder,
                // so this setup happens once rather than once per port.
                Report1.ResetStandaloneFolder();
                Report1.CreateTempFolder();
                chrt1.ClearGraph(false);
                chrt2.ClearGraph(false);
                // Chart line-colour changes are routed to the handlers below, which recolour the
                // value panels and forward the change to hosted equipment controls.
                chrt1.OnLineColorChanged += Chrt1_OnLineColorChanged;
                chrt2.OnLineColorChanged += Chrt2_OnLineColorChanged;
                ivCurvePointsPort1 = new IVCurvePoints();
                ivCurvePointsPort2 = new IVCurvePoints();

                // Each auxiliary window is created once here and hooked to a Closing handler; the
                // handlers shown in this file cancel the close and hide the window so the same
                // instance can be shown again.
                PopupGraph = new Controls.frmPlot();
                PopupGraph.Closing += PopupGraph_Closing;

                ExternalControl = new Controls.frmStandaloneMultiTabGraph(this);
                ExternalControl.Closing += ExternalControl_Closing;
                ExternalControl.grphStandalone.SetActionOption("3", true, false, this);

                StandaloneGraph = new Controls.frmStandaloneGraph();
                StandaloneGraph.Closing += StandaloneGraph_Closing;

                BenchmarkForm = new Controls.frmBenchmark();
                BenchmarkForm.Closing += BenchmarkForm_Closing;

                //dynamically allow add next TabItems for the future to dynamically add PowerAppEquipment controls instance
                Port1TabControl.DataContext = ListItem_Port1;

                Port2TabControl.DataContext = ListItem_Port2;


                // Moves the XAML-declared port run tab out of its holder grid and into the tab
                // control's item list. A WPF element can have only one parent, so it must be
                // removed from both the logical tree and the grid before it is added.
                TabItem pnlPowerAppGraphPoints =
                                pnlPort1Run;
                this.RemoveLogicalChild(pnlPowerAppGraphPoints);
                gridPort1Holder.Children.Remove(pnlPowerAppGraphPoints);
                pnlPowerAppGraphPoints.Visibility = Visibility.Visible;
                // FindResource throws if "TabHeader" cannot be resolved, which would end the whole
                // startup sequence through the outer catch.
                pnlPowerAppGraphPoints.HeaderTemplate = Port1TabControl.FindResource("TabHeader") as DataTemplate;
                pnlPowerAppGraphPoints.Header = "Port 1";
                ListItem_Port1.Add(pnlPowerAppGraphPoints);

                // Setting DataContext to null and then back to the list makes the tab control
                // rebind, so it shows the item just added.
                Port1TabControl.DataContext = null;
                Port1TabControl.DataContext = ListItem_Port1;




                // The same detach, restyle and rebind steps are applied to the Port 2 run tab.
                TabItem pnlPowerAppGraphPoints2 =
                                pnlPort2Run;
                this.RemoveLogicalChild(pnlPowerAppGraphPoints2);
                gridPort2Holder.Children.Remove(pnlPowerAppGraphPoints2);
                pnlPowerAppGraphPoints2.Visibility = Visibility.Visible;
                pnlPowerAppGraphPoints2.HeaderTemplate = Port2TabControl.FindResource("TabHeader") as DataTemplate;
                pnlPowerAppGraphPoints2.Header = "Port 2";
                ListItem_Port2.Add(pnlPowerAppGraphPoints2);

                Port2TabControl.DataContext = null;
                Port2TabControl.DataContext = ListItem_Port2;

                // Index 1 selects the second entry of each port combo box.
                cboPort1.SelectedIndex = 1;
                cboPort2.SelectedIndex = 1;

                // The ten measurement channels are stored in this fixed order: sink values, then
                // D+ and D-, then source values, then the two battery channels.
                MChannels = new List<SelvaDex.MeasurementChannel>();
                MChannels.Add(SelvaDex.MeasurementChannel.VSINK);
                MChannels.Add(SelvaDex.MeasurementChannel.ISINK);
                MChannels.Add(SelvaDex.MeasurementChannel.PSINK);
                MChannels.Add(SelvaDex.MeasurementChannel.DPLUS);
                MChannels.Add(SelvaDex.MeasurementChannel.DMINUS);
                MChannels.Add(SelvaDex.MeasurementChannel.VSRC);
                MChannels.Add(SelvaDex.MeasurementChannel.ISRC);
                MChannels.Add(SelvaDex.MeasurementChannel.PSRC);
                MChannels.Add(SelvaDex.MeasurementChannel.VBATS);
                MChannels.Add(SelvaDex.MeasurementChannel.VBATT);


                // The equipment collection is created and bound to the grid before LoadConfig, so
                // anything added during configuration loading appears in the grid.
                ListOfEquipmentsConnected = new ObservableCollection<ExternalEquipment.PowerAppEquipmentBase>();
                //bind the datagrid to observable list
                DataGridEquipmentList.ItemsSource = ListOfEquipmentsConnected;


                LoadConfig();

                // LoadConfig must run first because it can fill the IP list. The default address
                // is selected only when the list is empty; otherwise it is just added if absent,
                // so a loaded entry stays the one shown.
                string strDefaultIP = "192.168.255.1";

                if (txtIP.Items.Count == 0)
                {
                    txtIP.Text = strDefaultIP;
                    txtIP.Items.Add(strDefaultIP);

                }
                else
                {
                    if (!txtIP.Items.Contains(strDefaultIP))
                    {
                        txtIP.Items.Add(strDefaultIP);
                    }
                }

                // The duration labels bind to the countdown objects, so each decrement made by the
                // timers below is what the labels display.
                Port1TestTimerDurationLabel.DataContext = Port1TestRunTimer;
                Port2TestTimerDurationLabel.DataContext = Port2TestRunTimer;

                // The System.Timers timers tick once a second and keep repeating; their Elapsed
                // handlers run on thread-pool threads, not the UI thread.
                Port1MainTestRunTimer.Interval = 1000;
                Port2MainTestRunTimer.Interval = 1000;
                Port1MainTestRunTimer.Elapsed += Port1MainTestRunTimer_Elapsed;
                Port2MainTestRunTimer.Elapsed += Port2MainTestRunTimer_Elapsed;
                Port1MainTestRunTimer.AutoReset = true;
                Port2MainTestRunTimer.AutoReset = true;

                chrt1.AcquisitionFactor = AcquisitionFactor;
                chrt2.AcquisitionFactor = AcquisitionFactor;

                // Each graph legend panel is made visible first and then passed to
                // HideGraphLegend, which leaves the final legend state to that method.
                chrt1.pnlGraphLegend.Visibility = Visibility.Visible;
                chrt1.HideGraphLegend();

                chrt2.pnlGraphLegend.Visibility = Visibility.Visible;
                chrt2.HideGraphLegend();

                Sequencer.MainWrapper = this;
                // The handler is attached after LoadConfig, so collection changes made while
                // loading the configuration do not fire it. The explicit reload right after brings
                // the switch collection in line with the current list.
                ListOfEquipmentsConnected.CollectionChanged += ListOfEquipmentsConnected_CollectionChanged;

                ReloadSequencerFivePortSwitchCollection();

                // Each port gets its own PD message list capped at maxPDListLength, and the
                // matching report form receives that same instance.
                Port1PDMessageList = new PDMessageList(1, maxPDListLength);
                Port2PDMessageList = new PDMessageList(2, maxPDListLength);

                Report1.pdMessageList = Port1PDMessageList;
                Report2.pdMessageList = Port2PDMessageList;

                // Discovery is attempted last, once the equipment list and the license type are
                // final.
                AttemptToStartDiscovery();
            }
            catch (Exception ex)
            {
                // On failure the previous logs are cleared before the error is written.
                Logger.RemoveAllPreviousLog();
                Logger.WriteLog("MainWindow", "InitializeMainWindowCode()", ex.Message);
            }

        }

        #endregion

        #region USB-PD MAIN WINDOW METHODS

        #region TIMER

        /// <summary>
        /// Runs on a thread-pool thread once a second. The lock keeps two overlapping ticks from
        /// both decrementing or both stopping. With a duration of 3, the ticks at 1 s, 2 s and 3 s
        /// count down to 0, and the tick at 4 s stops the run.
        /// </summary>
        private void Port1MainTestRunTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (port1TimerLock)
            {
                // After a stop, a tick that was already queued does nothing, because the stopped
                // flag is checked inside the lock.
                if (!bStoppedPort1RunTimer)
                {
                    if (Port1TestRunTimer.TimerDuration > 0)
                    {
                        Port1TestRunTimer.TimerDuration--;
                    }
                    else
                    {
                        Port1MainTestRunTimerStop();
                    }
                }
            }
        }

        /// <summary>
        /// Marks the port as stopped before stopping the timer, so a pending tick is ignored.
        /// StopAllFromPort1 is then run synchronously on the UI thread through the Dispatcher,
        /// because UI state cannot be changed from the timer thread, and the duration is reset to 0
        /// afterwards.
        /// </summary>
        private void Port1MainTestRunTimerStop()
        {
            bStoppedPort1RunTimer = true;
            Port1MainTestRunTimer.Stop();
            Dispatcher.Invoke(new Action(() => StopAllFromPort1()));
            Port1TestRunTimer.TimerDuration = 0;
        }

        /// <summary>
        /// The Port 2 counterpart of the Port 1 countdown, with its own lock, stopped flag and
        /// timer.
        /// </summary>
        private void Port2MainTestRunTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (port2TimerLock)
            {
                if (!bStoppedPort2RunTimer)
                {
                    if (Port2TestRunTimer.TimerDuration > 0)
                    {
                        Port2TestRunTimer.TimerDuration--;
                    }
                    else
                    {
                        Port2MainTestRunTimerStop();
                    }
                }
            }
        }

        /// <summary>
        /// Stops Port 2 in the same order as Port 1: set the flag, stop the timer, run
        /// StopAllFromPort2 on the UI thread, then reset the duration.
        /// </summary>
        private void Port2MainTestRunTimerStop()
        {
            bStoppedPort2RunTimer = true;
            Port2MainTestRunTimer.Stop();
            Dispatcher.Invoke(new Action(() => StopAllFromPort2()));
            Port2TestRunTimer.TimerDuration = 0;
        }

        #endregion

        #region USB-PD EQUIPMENT TAB FUNCTIONS

        /// <summary>
        /// Every add, remove or reset in the equipment list rebuilds the sequencer's five-port
        /// switch collection, so the sequencer always reflects the current equipment.
        /// </summary>
        private void ListOfEquipmentsConnected_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ReloadSequencerFivePortSwitchCollection();
        }

        /// <summary>
        /// start discovery method
        /// </summary>
        public void AttemptToStartDiscovery()
        {
            // Once discovery has started, further calls do nothing, so DiscoveryStart runs at most
            // once per window.
            if (bStartedDiscoveryProcess)
            {
                // prevent multithreaded or double discovery
            }
            else
            {
                bool bDiscoveryCandidateExist = false;

                // We just search for the first FLIR Equipment we encounter
                foreach (ExternalEquipment.PowerAppEquipmentBase equipment in ListOfEquipmentsConnected)
                {
                    // The comparison uses the exact runtime type, so a type derived from
                    // FLIRRuntime does not count as a candidate.
                    if (equipment.GetType() == typeof(ExternalEquipment.FLIR.FLIRRuntime))
                    {
                        bDiscoveryCandidateExist = true;
                        break;
                    }
                }
                bool bAllowedDiscovery = false;
                // check if the license is not in expired state FOR THE CURRENT APP and if the initial license scan found a valid license for this application
                if (PowerAppLicenseType != "EXPIRED")
                {
                    bAllowedDiscovery = true;
                }

                // If either condition fails, the started flag stays false and a later call, for
                // example after equipment is added, can still start discovery.
                if (bDiscoveryCandidateExist && bAllowedDiscovery)
                {
                    DiscoveryStart();
                    bStartedDiscoveryProcess = true;
                }
            }

        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Resizes each report to half the new width minus 50 and the height minus 200. A 1600 by
        /// 900 window gives each report 750 by 700. Zero sizes, such as while minimized, are
        /// skipped. The base method always runs afterwards, even when resizing throws.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            try
            {
                if ((sizeInfo.NewSize.Width > 0) && (sizeInfo.NewSize.Height > 0))
                {
                    Report1.ResizePage((sizeInfo.NewSize.Width / 2.0f) - 50.0, sizeInfo.NewSize.Height - 200);
                    Report2.ResizePage((sizeInfo.NewSize.Width / 2.0f) - 50.0, sizeInfo.NewSize.Height - 200);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "OnRenderSizeChanged(SizeChangedInfo sizeInfo)", ex.Message);
            }
            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Port 2 chart handler: recolours the matching value panel and forwards the colour change
        /// to every hosted equipment control in the Port 2 panel. Only Voltage, Current and Power
        /// panels exist for this port.
        /// </summary>
        private void Chrt2_OnLineColorChanged(object sender, LegentItem e)
        {
            try
            {
                int col = 0;
                // Colours longer than 7 characters already carry alpha, so "#80112233" parses as
                // 0x80112233. A 7-character "#112233" gets "FF" in place of "#", which gives the
                // fully opaque 0xFF112233. Large values parse as negative ints, which FromArgb
                // still splits into the correct A, R, G and B bytes.
                if (e.LineColor.Length > 7)
                {
                    col = Int32.Parse((e.LineColor.Replace("#", "")), System.Globalization.NumberStyles.HexNumber);
                }
                else
                {
                    col = Int32.Parse((e.LineColor.Replace("#", "FF")), System.Globalization.NumberStyles.HexNumber);
                }
                System.Drawing.Color drawingColor = System.Drawing.Color.FromArgb(col);
                System.Drawing.Color systemDrawingColor = drawingColor;
                System.Windows.Media.Color systemColor = System.Windows.Media.Color.FromArgb(systemDrawingColor.A, systemDrawingColor.R, systemDrawingColor.G, systemDrawingColor.B);

                // The first matching word wins, in the order Voltage, Current, Power; a
                // description that matches none changes no panel but is still forwarded.
                if (e.Description.IndexOf("Voltage") != -1)
                {
                    pnlVoltageValuePort2.Background = new SolidColorBrush(systemColor);
                }
                else if (e.Description.IndexOf("Current") != -1)
                {
                    pnlCurrentValuePort2.Background = new SolidColorBrush(systemColor);
                }
                else if (e.Description.IndexOf("Power") != -1)
                {
                    pnlPowerValuePort2.Background = new SolidColorBrush(systemColor);
                }

                // Each child whose exact type is one of the listed equipment controls keeps its
                // runtime object in Tag, and that runtime receives the event. Every runtime is
                // called through Chrt1_OnLineColorChanged, even for this port. An exception from
                // any child, such as a Tag of another type that yields null, ends the loop and is
                // logged.
                foreach (var con in PortTwoGraphPointsPanel.Children)
                {
                    //FLIR Camera Support
                    if (con.GetType() == typeof(ExternalEquipment.FLIR.usrFLIRControl))
                    {
                        ExternalEquipment.FLIR.usrFLIRControl usr = ((con as ExternalEquipment.FLIR.usrFLIRControl));
                        ExternalEquipment.FLIR.FLIRRuntime con_FLIRruntime = usr.Tag as ExternalEquipment.FLIR.FLIRRuntime;
                        con_FLIRruntime.Chrt1_OnLineColorChanged(sender, e);
                    }

                    // Modular Stream Camera Support
                    if (con.GetType() == typeof(ExternalEquipment.ModularStream.usrModularStreamControl))
                    {
                        ExternalEquipment.ModularStream.usrModularStreamControl usr = ((con as ExternalEquipment.ModularStream.usrModularStreamControl));
                        ExternalEquipment.ModularStream.ModularStreamRuntime con_MScontrol = usr.Tag as ExternalEquipment.ModularStream.ModularStreamRuntime;
                        con_MScontrol.Chrt1_OnLineColorChanged(sender, e);
                    }

                    ///BRIVATRABattery
                    if (con.GetType() == typeof(ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl))
                    {
                        ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl usr = ((con as ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl));
                        ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime con_BRIVATRAControl = usr.Tag as ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime;
                        con_BRIVATRAControl.Chrt1_OnLineColorChanged(sender, e);
                    }

                    // HTML 5 USB-PD Battery Monitoring
                    if (con.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5))
                    {
                        ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5 usr = ((con as ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5));
                        ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5 con_BRIVATRAControlHTML = usr.Tag as ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5;
                        con_BRIVATRAControlHTML.Chrt1_OnLineColorChanged(sender, e);
                    }

                    ///Instek Portable Loader
                    if (con.GetType() == typeof(ExternalEquipment.APE7100.usrInstekAPE7100Control))
                    {
                        ExternalEquipment.APE7100.usrInstekAPE7100Control usr = ((con as ExternalEquipment.APE7100.usrInstekAPE7100Control));
                        ExternalEquipment.APE7100.InstekAPE7100Runtime con_AP7100Control = usr.Tag as ExternalEquipment.APE7100.InstekAPE7100Runtime;
                        con_AP7100Control.Chrt1_OnLineColorChanged(sender, e);
                    }

                    if (con.GetType() == typeof(ExternalEquipment.GPM8213.usrInstekGPM8213Control))
                    {
                        ExternalEquipment.GPM8213.usrInstekGPM8213Control usr = ((con as ExternalEquipment.GPM8213.usrInstekGPM8213Control));
                        ExternalEquipment.GPM8213.InstekGPM8213Runtime con_GPM8213Control = usr.Tag as ExternalEquipment.GPM8213.InstekGPM8213Runtime;
                        con_GPM8213Control.Chrt1_OnLineColorChanged(sender, e);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "Chrt2_OnLineColorChanged(object sender, LegentItem e)", ex.Message);
            }
        }

        /// <summary>
        /// Port 1 chart handler: it works the same way as the Port 2 handler, but it also recolours
        /// the D+ and D- panels, checked after Voltage, Current and Power, and it forwards to the
        /// controls in the Port 1 panel.
        /// </summary>
        private void Chrt1_OnLineColorChanged(object sender, LegentItem e)
        {
            try
            {
                int col = 0;
                // Parses the colour the same way as the Port 2 handler: 9-character values keep
                // their alpha, and 7-character values get an opaque "FF" prefix.
                if (e.LineColor.Length > 7)
                {
                    col = Int32.Parse((e.LineColor.Replace("#", "")), System.Globalization.NumberStyles.HexNumber);
                }
                else
                {
                    col = Int32.Parse((e.LineColor.Replace("#", "FF")), System.Globalization.NumberStyles.HexNumber);
                }
                System.Drawing.Color drawingColor = System.Drawing.Color.FromArgb(col);
                System.Drawing.Color systemDrawingColor = drawingColor;
                System.Windows.Media.Color systemColor = System.Windows.Media.Color.FromArgb(systemDrawingColor.A, systemDrawingColor.R, systemDrawingColor.G, systemDrawingColor.B);

                if (e.Description.IndexOf("Voltage") != -1)
                {
                    pnlVoltageValuePort1.Background = new SolidColorBrush(systemColor);
                }
                else if (e.Description.IndexOf("Current") != -1)
                {
                    pnlCurrentValuePort1.Background = new SolidColorBrush(systemColor);
                }
                else if (e.Description.IndexOf("Power") != -1)
                {
                    pnlPowerValuePort1.Background = new SolidColorBrush(systemColor);
                }
                else if (e.Description.IndexOf("D+") != -1)
                {
                    pnlDPlusValuePort1.Background = new SolidColorBrush(systemColor);
                }
                else if (e.Description.IndexOf("D-") != -1)
                {
                    pnlDMinusValuePort1.Background = new SolidColorBrush(systemColor);
                }

                // Forwards the event to each hosted equipment runtime, found through the control's
                // Tag. An exception from any control stops forwarding to the rest.
                foreach (var con in PortOneGraphPointsPanel.Children)
                {
                    //FLIR Camera Support
                    if (con.GetType() == typeof(ExternalEquipment.FLIR.usrFLIRControl))
                    {
                        ExternalEquipment.FLIR.usrFLIRControl usr = ((con as ExternalEquipment.FLIR.usrFLIRControl));
                        ExternalEquipment.FLIR.FLIRRuntime con_FLIRruntime = usr.Tag as ExternalEquipment.FLIR.FLIRRuntime;
                        con_FLIRruntime.Chrt1_OnLineColorChanged(sender, e);
                    }

                    // Modular Stream Camera Support
                    if (con.GetType() == typeof(ExternalEquipment.ModularStream.usrModularStreamControl))
                    {
                        ExternalEquipment.ModularStream.usrModularStreamControl usr = ((con as ExternalEquipment.ModularStream.usrModularStreamControl));
                        ExternalEquipment.ModularStream.ModularStreamRuntime con_MScontrol = usr.Tag as ExternalEquipment.ModularStream.ModularStreamRuntime;
                        con_MScontrol.Chrt1_OnLineColorChanged(sender, e);
                    }

                    ///BRIVATRABattery
                    if (con.GetType() == typeof(ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl))
                    {
                        ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl usr = ((con as ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl));
                        ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime con_BRIVATRAControl = usr.Tag as ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime;
                        con_BRIVATRAControl.Chrt1_OnLineColorChanged(sender, e);
                    }

                    // HTML 5 USB-PD Battery Monitoring
                    if (con.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5))
                    {
                        ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5 usr = ((con as ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5));
                        ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5 con_BRIVATRAControlHTML = usr.Tag as ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5;
                        con_BRIVATRAControlHTML.Chrt1_OnLineColorChanged(sender, e);
                    }

                    ///Instek Portable Loader
                    if (con.GetType() == typeof(ExternalEquipment.APE7100.usrInstekAPE7100Control))
                    {
                        ExternalEquipment.APE7100.usrInstekAPE7100Control usr = ((con as ExternalEquipment.APE7100.usrInstekAPE7100Control));
                        ExternalEquipment.APE7100.InstekAPE7100Runtime con_AP7100Control = usr.Tag as ExternalEquipment.APE7100.InstekAPE7100Runtime;
                        con_AP7100Control.Chrt1_OnLineColorChanged(sender, e);
                    }

                    if (con.GetType() == typeof(ExternalEquipment.GPM8213.usrInstekGPM8213Control))
                    {
                        ExternalEquipment.GPM8213.usrInstekGPM8213Control usr = ((con as ExternalEquipment.GPM8213.usrInstekGPM8213Control));
                        ExternalEquipment.GPM8213.InstekGPM8213Runtime con_GPM8213Control = usr.Tag as ExternalEquipment.GPM8213.InstekGPM8213Runtime;
                        con_GPM8213Control.Chrt1_OnLineColorChanged(sender, e);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "Chrt1_OnLineColorChanged(object sender, LegentItem e)", ex.Message);
            }
        }
        #region form closing events
        /// <summary>
        /// Cancelling the close and hiding the window keeps the single instance created at startup,
        /// so it can be shown again with its state intact.
        /// </summary>
        private void StandaloneGraph_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            StandaloneGraph.Hide();
        }
        /// <summary>
        /// The benchmark window is kept alive the same way: the close is cancelled and the window
        /// is hidden.
        /// </summary>
        private void BenchmarkForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            BenchmarkForm.Hide();
        }
        #endregion
        #endregion
        #endregion
    }
}
