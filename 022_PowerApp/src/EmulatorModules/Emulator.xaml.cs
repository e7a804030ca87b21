/*
 * Drives a USB Power Delivery emulator screen where the user picks sink or source mode, picks a
 * device folder, and runs or stops the emulation against a controller reached through the main
 * window. Choosing a mode relists the device folders, and choosing a device loads its PDO table
 * into mInitEmulator and displays it. Running in source mode advertises the loaded PDOs. Running
 * in sink mode first needs the device under test's source capabilities: a background thread polls
 * for them and hands them to the UI thread, where they are matched against the emulator's sink
 * PDOs and the last match is requested. The button caption, Run or Stop, is the state that decides
 * whether the next click starts or stops.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SelvaDex;
using NorveVo;
using PowerApp.TestCase;
using USB_PDModule;

namespace PowerApp.EmulatorModules

{
    public partial class Emulator : UserControl
    {
        #region Variable

        /// <summary>
        /// The owning window, which exposes the stream, controller, sink, source and eload calls;
        /// it must be set before any run or fetch, since those paths dereference it without a
        /// check.
        /// </summary>
        public MainWindow main { get; set; }

        /// <summary>
        /// True only when Run in sink mode found no source PDOs and started a fetch. The fetch
        /// completion reads it on the UI thread to decide whether to continue into StartRunSink,
        /// and both button handlers reset it to false first.
        /// </summary>
        bool isGetSourceThenRun = false;
        /// <summary>
        /// Holds the loaded device's folder list and PDO tables; it is created once and reloaded on
        /// each device selection rather than replaced.
        /// </summary>
        InitEmulator mInitEmulator = new InitEmulator();
        /// <summary>
        /// Source PDOs parsed from the device under test. An empty list is what makes Run in sink
        /// mode fetch them before starting; the list is cleared at the start of each fetch and
        /// filled only when the fetch completes.
        /// </summary>
        List<TestCaseHelper.PsTestSelection> mSrcPdoList = new List<TestCaseHelper.PsTestSelection>();

        /// <summary>
        /// Starts as Sink and is switched by the radio handlers; it picks both the device folder
        /// and which init and run path is used.
        /// </summary>
        EmulatorMode Mode = EmulatorMode.Sink;

        /// <summary>
        /// Identifies the newest fetch thread. A polling thread keeps looping only while it is
        /// still this one, so starting a new fetch ends the previous one after its current sleep;
        /// volatile so the worker sees the reassignment made on the UI thread.
        /// </summary>
        volatile System.Threading.Thread mActiveFetchThread = null;

        #endregion

        #region Constructor

        public Emulator()
        {
            InitializeComponent();
        }

        #endregion

        #region EventHandler

        private void RadioButtonSinkEmulator_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing the selection first makes the selection handler run with no item, which
                // only empties the supported PDO list, before the device list is rebuilt for the
                // new mode.
                listBoxDeviceList.UnselectAll();
                lableDeviceCaps.Visibility = Visibility.Visible;
                listBoxSourcePDOs.Visibility = Visibility.Visible;
                listBoxSourcePDOs.Items.Clear();
                labelSwitchableSourceCaps.Visibility = Visibility.Visible;
                listBoxEligibleSourceCaps.Visibility = Visibility.Visible;
                listBoxEligibleSourceCaps.Items.Clear();
                buttonGetSourceCaps.IsEnabled = true;
                buttonGetSourceCaps.Visibility = Visibility.Visible;
                // Mode is set before ReadFolder because ReadFolder picks the folder from it.
                Mode = EmulatorMode.Sink;
                ReadFolder();
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Emulator", "RadioButtonSinkEmulator_Checked(object sender, RoutedEventArgs e)", ex.Message);
                UsbPDHelper.WriteDebugLog("Mainwindow : RadioButtonSinkEmulator_Checked() -> ", ex);
            }
        }

        private void RadioButtonSourceEmulator_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                listBoxDeviceList.UnselectAll();
                // Source mode hides the DUT capability controls and disables the fetch button,
                // since source runs never read the device under test's capabilities.
                lableDeviceCaps.Visibility = Visibility.Hidden;
                listBoxSourcePDOs.Items.Clear();
                listBoxSourcePDOs.Visibility = Visibility.Hidden;
                labelSwitchableSourceCaps.Visibility = Visibility.Hidden;
                listBoxEligibleSourceCaps.Visibility = Visibility.Hidden;
                buttonGetSourceCaps.IsEnabled = false;
                buttonGetSourceCaps.Visibility = Visibility.Hidden;
                Mode = EmulatorMode.Source;
                ReadFolder();
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Emulator", "RadioButtonSourceEmulator_Checked(object sender, RoutedEventArgs e)", ex.Message);
                UsbPDHelper.WriteDebugLog("Mainwindow : RadioButtonSourceEmulator_Checked() -> ", ex);
            }
        }

        /// <summary>
        /// Read select folder
        /// </summary>
        private void ReadFolder()
        {
            listBoxDeviceList.Items.Clear();

            string[] d = { };
            
            // The folder defaults to the sink set and is replaced only in Source mode. Each entry
            // returned by GetFolderDetails becomes one row, and the selection handler later
            // matches these row texts against GetFolderDirectories.
            string folderPath = @"C:\TestLab\PowerAppEmulator\Sink Devices\";
            if (Mode == EmulatorMode.Source)
                folderPath = @"C:\TestLab\PowerAppEmulator\Source Devices\";
            
            d = mInitEmulator.GetFolderDetails(folderPath).ToArray();

            foreach (string t in d)
            {
                listBoxDeviceList.Items.Add(t);
            }
        }

        private void ListBoxDeviceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Reset cap list
                listBoxSupportedPDOs.Items.Clear();

                // Set Cursor Wait Image
                Mouse.OverrideCursor = Cursors.Wait;

                if (listBoxDeviceList.SelectedItem != null)
                {
                    string selectedItem = listBoxDeviceList.SelectedItem.ToString();
                    // The first directory whose path contains the selected text as a substring is
                    // loaded and the search stops, so later matches are ignored.
                    foreach (string w in mInitEmulator.GetFolderDirectories)
                    {
                        if (w.Contains(selectedItem))
                        {
                            mInitEmulator.LoadEmulator(w, Mode);
                            break;
                        }
                    }

                    // The display follows the mode the table was loaded with; both display methods
                    // only append to the list cleared above.
                    if (Mode == EmulatorMode.Source)
                    {
                        InitSourceEmulation();
                    }
                    else if (Mode == EmulatorMode.Sink)
                    {
                        InitSinkEmulation();
                    }
                }

                // Set Cursor Back to normal Image
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Emulator", "ListBoxDeviceList_SelectionChanged(object sender, SelectionChangedEventArgs e)", ex.Message);
                UsbPDHelper.WriteDebugLog("Mainwindow : ListBoxDeviceList_SelectionChanged() -> ", ex);
                // The cursor is restored here too, since an exception skips the reset at the end
                // of the try block.
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Function for initialize sink emulation.
        /// </summary>
        private void InitSinkEmulation()
        {
            // Display PDOs to list
            if (mInitEmulator.AcceptedPDOs.Count != 0)
            {
                // Rows are numbered from 1 in list order. The voltage is rounded to whole volts
                // for display only, so 9.0 shows as 9, while the current is shown unrounded.
                for (int i = 0; i < mInitEmulator.AcceptedPDOs.Count; i++)
                {
                    listBoxSupportedPDOs.Items.Add("PDO#" + (i + 1) + ": " + Math.Round(mInitEmulator.AcceptedPDOs[i].Voltage, 0) + " V " + mInitEmulator.AcceptedPDOs[i].Current + " A");
                }
            }
        }

        /// <summary>
        /// Function for initialize source emulation.
        /// </summary>
        private void InitSourceEmulation()
        {
            // The counter advances for every entry, including ones that are neither Fixed nor
            // Programmable and so get no row, so each row number is the entry's 1-based position
            // in AcceptedPDOs.
            int pdoListCount = 1;
            // Display PDOs to list
            if (mInitEmulator.AcceptedPDOs.Count != 0)
            {
                foreach (HTML_TableValues HTML_value in mInitEmulator.AcceptedPDOs)
                {
                    if (HTML_value.PowerSupplyType == PowerSupplyType.Fixed)
                        listBoxSupportedPDOs.Items.Add("PDO#" + pdoListCount + ": " + HTML_value.Voltage + "V " + HTML_value.Current + "A : OCP " + HTML_value.OCP + "A");
                    // Programmable entries show their MinVoltage to MaxVoltage range instead of
                    // Voltage, which the range constructor leaves at 0.
                    if (HTML_value.PowerSupplyType == PowerSupplyType.Programmable)
                        listBoxSupportedPDOs.Items.Add("PDO#" + pdoListCount + ": (" + HTML_value.MinVoltage + " ~ " + HTML_value.MaxVoltage + ")V " + HTML_value.Current + "A : OCP " + HTML_value.OCP + "A");
                    pdoListCount++;
                }
            }
        }

        /// <summary>
        /// True paints the four readout panels in distinct colours while running; false paints all
        /// four Gainsboro. The System.Drawing colours are copied component by component because WPF
        /// brushes take System.Windows.Media colours.
        /// </summary>
        private void SetStatus(bool Status)
        {
            try
            {
                if (Status)
                {
                    pnlPDOValueEmulator.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(System.Drawing.Color.Black.A, System.Drawing.Color.Black.R, System.Drawing.Color.Black.G, System.Drawing.Color.Black.B));
                    pnlCurrentValueEmulator.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(System.Drawing.Color.Red.A, System.Drawing.Color.Red.R, System.Drawing.Color.Red.G, System.Drawing.Color.Red.B));
                    pnlVoltageValueEmulator.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(System.Drawing.Color.Blue.A, System.Drawing.Color.Blue.R, System.Drawing.Color.Blue.G, System.Drawing.Color.Blue.B));
                    pnlPowerValueEmulator.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(System.Drawing.Color.Green.A, System.Drawing.Color.Green.R, System.Drawing.Color.Green.G, System.Drawing.Color.Green.B));
                }
                else
                {
                    System.Windows.Media.Color c = System.Windows.Media.Color.FromArgb(System.Drawing.Color.Gainsboro.A, System.Drawing.Color.Gainsboro.R, System.Drawing.Color.Gainsboro.G, System.Drawing.Color.Gainsboro.B);
                    pnlPDOValueEmulator.Background = new SolidColorBrush(c);
                    pnlCurrentValueEmulator.Background = new SolidColorBrush(c);
                    pnlVoltageValueEmulator.Background = new SolidColorBrush(c);
                    pnlPowerValueEmulator.Background = new SolidColorBrush(c);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Emulator", "SetStatus(bool Status)", ex.Message);
            }
        }

        //Turn Pattern Generator ON and OFF
        private void StartEmulator()
        {
            try
            {
                // The button caption is the run state: Stop means a run is active, so this click
                // ends it, and any other caption starts one.
                if (buttonExecuteEmulator.Content.ToString() == "Stop")
                {
                    //stopping the pattern generator
                    buttonExecuteEmulator.Content = "Run";
                    // The live plot image is captured before detaching, and the returned result is
                    // passed to Detach_Emulator.
                    string image = chartEmulator.SaveLivePlotImage("Plot1000", "", false);
                    this.main.Detach_Emulator(image);
                    this.main.IsAttach(false);
                    SetStatus(false);
                    listBoxDeviceList.IsEnabled = true;
                    radioButtonSourceEmulator.IsEnabled = true;
                    radioButtonSinkEmulator.IsEnabled= true;
                    listBoxEligibleSourceCaps.Items.Clear();
                    main.StopStream();
                }
                else
                {
                    //starting the pattern generator
                    chartEmulator.ClearGraph(false);
                    // After the graph is cleared, the chart timebase is set to now, counted in
                    // milliseconds since DateTime.MinValue.
                    chartEmulator.CurrentTimebase_Offset = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;

                    if (mInitEmulator != null)
                    {
                        // Check if device is selected
                        if (listBoxDeviceList.SelectedIndex >= 0)
                        {
                            // The stream is started only once. On an EPR-model controller, port 1
                            // is configured for the EPR path before the stream starts.
                            if (this.main.HasStreamStarted == false)
                            {
                                if(main.bC2EPRModel == true)
                                {
                                    this.main.C2.SetControllerConfiguration(ControllerConfigEnum.EPR_100_ControllerPath1, ControllerPort.Port1);
                                }

                                this.main.StartStream();
                            }

                            if (Mode == EmulatorMode.Sink)
                            {
                                // With no source PDOs yet, the run is deferred: the flag tells the
                                // fetch completion to call StartRunSink, and returning here leaves
                                // the button on Run until then.
                                if (mSrcPdoList.Count == 0)
                                {
                                    isGetSourceThenRun = true;
                                    // Run Operations Asynchronously.
                                    GetSourcePDOsAsync();
                                    return;
                                }
                                else
                                    StartRunSink();
                            }
                            else if (Mode == EmulatorMode.Source)
                            {
                                StartRunSource();
                            }
                        }
                        else
                        {
                            MessageBox.Show("You have not seleted any devices. Please select a device from the Device List", "No Device Selected", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Emulator", "StartEmulator()", ex.Message);
                UsbPDHelper.WriteDebugLog("Mainwindow : StartEmulator() -> ", ex);
                // On failure, the attach state and controls go back to idle and selectable so
                // another run can be tried.
                main.IsAttach(false);
                buttonExecuteEmulator.Content = "Run";
                main.Detach1(false, "", -1);
                listBoxDeviceList.IsEnabled = true;
                radioButtonSourceEmulator.IsEnabled = true;
                radioButtonSinkEmulator.IsEnabled = true;
            }
        }

        /// <summary>
        /// Run sink emulation.
        /// </summary>
        private void StartRunSink()
        {
            // Controls that could change mode or device are locked for the run and released only
            // by Stop or a failure path.
            listBoxDeviceList.IsEnabled = false;
            main.IsAttach(true);
            SetStatus(true);
            buttonExecuteEmulator.Content = "Stop";
            radioButtonSourceEmulator.IsEnabled = false;
            radioButtonSinkEmulator.IsEnabled = false;

            main.PortAsEmulatorSink(mInitEmulator);

            // Give list of emulator supported PDOs
            List<TestCaseHelper.PsTestSelection> acceptedPDOs = mInitEmulator.GetSinkPDO;
            // FinalPDOs pairs the device's source PDOs with the emulator's sink PDOs, and the last
            // pair is requested. If nothing matches, the list is empty, the last-index lookup
            // throws, and the caller's catch restores the idle controls.
            List<TestCaseHelper.PsTestSelection> sinkCapsList_Final = FinalPDOs(mSrcPdoList, acceptedPDOs);
            TestCaseHelper.PsTestSelection finalPDO = sinkCapsList_Final[sinkCapsList_Final.Count - 1];
            txtPDOEmulator.Content = finalPDO.PsIndex;
            SendReqMsg(finalPDO);
            // The matches are listed so the user can request a different one while the run is
            // active.
            FillEligibleSourceCapsListbox(sinkCapsList_Final);
        }

        private void listBoxEligibleSourceCaps_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (buttonExecuteEmulator.Content.ToString() == "Stop")
            {
                // Each row's Tag holds the PsTestSelection it displays, so selecting a row
                // requests that PDO's index and current directly.
                TestCaseHelper.PsTestSelection ps = ((listBoxEligibleSourceCaps.SelectedItem as ListBoxItem).Tag) as TestCaseHelper.PsTestSelection;
                txtPDOEmulator.Content = ps.PsIndex;
                SendReqMsg(ps);
            }
        }

        private void FillEligibleSourceCapsListbox(List<TestCaseHelper.PsTestSelection> pdoList)
        {
            // The counter advances for every entry, but rows are added only for Fixed entries, so
            // row numbers keep each entry's position in pdoList.
            int PDO_cntr = 1;
            foreach (TestCaseHelper.PsTestSelection ps in pdoList)
            {
                if (ps.supplytype == PowerSupplyType.Fixed)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Content = "PDO#" + PDO_cntr + ": " + ps.Voltage + "V " + ps.Current + "A ";
                    item.Tag = ps;
                    listBoxEligibleSourceCaps.Items.Add(item);
                }
                PDO_cntr++;
            }
        }

        /// <summary>
        /// Run source emulation.
        /// </summary>
        private void StartRunSource()
        {
            listBoxDeviceList.IsEnabled = false;
            main.IsAttach(true);
            SetStatus(true);
            buttonExecuteEmulator.Content = "Stop";
            radioButtonSourceEmulator.IsEnabled = false;
            radioButtonSinkEmulator.IsEnabled = false;
            // This empty capability object is replaced by the one built from the loaded table
            // below.
            SourceCapability srcCaps = new SourceCapability(false);

            // Give list of emulator supported PDOs
            srcCaps = GetSourceEmulatorPDOs(mInitEmulator.AcceptedPDOs);
            main.Source1.PortAsSource(srcCaps);
            // No single PDO is requested in source mode, so the readout shows a dash.
            txtPDOEmulator.Content = "-";
        }

        /// <summary>
        /// Function for get accepted voltage and current.
        /// </summary>
        /// <param name="acceptedPDOs">Give the HTML table value</param>
        /// <returns>Return the PDOs in this format</returns>
        private SourceCapability GetSourceEmulatorPDOs(List<HTML_TableValues> acceptedPDOs)
        {
            // Converts each entry to step counts: the value is cast after multiplying by 1000,
            // then divided as an integer. Fixed voltage uses 50 mV steps and current 10 mA steps,
            // so 9 V 3 A gives 9000/50 = 180 and 3000/10 = 300. Programmable entries use 100 mV
            // steps for max and min voltage and 50 mA steps for current, so 5 to 21 V at 3 A gives
            // 210, 50 and 60. Remainders below one step are dropped.
            SourceCapability srcCaps = new SourceCapability(false);
            foreach (HTML_TableValues HTML_value in acceptedPDOs)
            {
                if (HTML_value.PowerSupplyType == PowerSupplyType.Fixed)
                    if (main.bC2EPRMode == true)
                    {
                        // The two fixed-supply calls differ only in the last argument, which
                        // follows bC2EPRMode.
                        srcCaps.AddFixedSupply(((uint)(HTML_value.Voltage * 1000) / 50), (uint)(HTML_value.Current * 1000) / 10, false, false, false, false, false, false, PeakCurrentCapability.Peak1, true);
                    }
                    else
                    {
                        srcCaps.AddFixedSupply(((uint)(HTML_value.Voltage * 1000) / 50), (uint)(HTML_value.Current * 1000) / 10, false, false, false, false, false, false, PeakCurrentCapability.Peak1, false);
                    }
                if (HTML_value.PowerSupplyType == PowerSupplyType.Programmable)
                    srcCaps.AddPpsApdo(((uint)(HTML_value.MaxVoltage * 1000) / 100), (uint)(HTML_value.MinVoltage * 1000) / 100, (uint)(HTML_value.Current * 1000) / 50, true);
            }

            return srcCaps;
        }

        #endregion
        
        private void ButtonGetSourceCaps_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing the flag makes this fetch only fill the source PDO list, without
                // starting a sink run when it completes.
                isGetSourceThenRun = false;
                // Run Operations Asynchronously.
                GetSourcePDOsAsync();
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Emulator", "ButtonGetSourceCaps_Click(object sender, RoutedEventArgs e)", ex.Message);
                UsbPDHelper.WriteDebugLog("Mainwindow : ButtonGetSourceCaps_Click() -> ", ex);
            }
        }

        /// <summary>
        /// For each sink entry in order, and each Fixed source entry, a match is made when the sink
        /// voltage lies strictly inside ±5% of the source voltage. The result takes the source's
        /// PsIndex, the sink's type and voltage, and the lower of the two currents. For example, a
        /// 20 V 3 A source gives the open window 19 to 21 V, so a 20 V 5 A sink entry yields that
        /// source's index with 20 V and 3 A. One sink entry can match several source entries, and
        /// the output is ordered by sink entry first.
        /// </summary>
        private List<TestCaseHelper.PsTestSelection> FinalPDOs(List<TestCaseHelper.PsTestSelection> srcPdoList, List<TestCaseHelper.PsTestSelection> srcCapsList_DUT)
        {
            List<TestCaseHelper.PsTestSelection> psList = new List<TestCaseHelper.PsTestSelection>();

            for (int i = 0; i < srcCapsList_DUT.Count; i++)
            {
                for (int j = 0; j < srcPdoList.Count; j++)
                {
                    ///Fixed
                    double offsetMinus = srcPdoList[j].Voltage - (srcPdoList[j].Voltage * 0.05);
                    double offsetPlus = srcPdoList[j].Voltage + (srcPdoList[j].Voltage * 0.05);

                    if (srcPdoList[j].supplytype == PowerSupplyType.Fixed && (offsetMinus < srcCapsList_DUT[i].Voltage && (srcCapsList_DUT[i].Voltage < offsetPlus)))
                    {
                        TestCaseHelper.PsTestSelection ps = new TestCaseHelper.PsTestSelection(j, true);
                        ps.PsIndex = srcPdoList[j].PsIndex;
                        ps.supplytype = srcCapsList_DUT[i].supplytype;
                        ps.Voltage = srcCapsList_DUT[i].Voltage;
                        ps.Current = srcCapsList_DUT[i].Current;
                        if (ps.Current > srcPdoList[j].Current)
                        {
                            ps.Current = srcPdoList[j].Current;
                        }
                        psList.Add(ps);
                    }
                    ////PPS
                    else if (srcPdoList[j].supplytype == PowerSupplyType.Programmable)
                    {

                    }
                }
            }

            return psList;
        }

        /// <summary>
        /// Requests the given PDO index with its current as a standard sink run on Sink1, then sets
        /// the eload on port 1 to draw that same current.
        /// </summary>
        public void SendReqMsg(TestCaseHelper.PsTestSelection ps)
        {
            this.main.Sink1.PortAsSink("", ps.Current, ps.PsIndex, false, ManualSink.SinkRunType.Standard);
            this.main.SetEloadCurrent(ControllerPort.Port1, ps.Current);
        }

        private void ThrGetDUTSource()
        {
            // Runs on the background thread. The first poll is made before the loop, so a message
            // that is already available skips the sleep entirely.
            PDMessage dutSrcCaps = this.main.DutCaps_SourcePort1();
            // Polls the controller once a second and has no timeout. The worker thread ends after
            // a source-capabilities message arrives or when a newer fetch replaces it.
            while (dutSrcCaps == null && System.Threading.Thread.CurrentThread == mActiveFetchThread)
            {
                dutSrcCaps = this.main.DutCaps_SourcePort1();
                System.Threading.Thread.Sleep(1000);
            }

            // Null here means a newer fetch took over, so this thread exits without touching the
            // UI.
            if (dutSrcCaps == null)
                return;

            // Parsing and all list updates are posted to the UI thread, because WPF controls may
            // only be used from the thread that owns them. BeginInvoke does not wait, so the
            // worker ends right after posting.
            this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
            {
                Rev3Helper rev3 = new Rev3Helper();
                List<TestCaseHelper.PsTestSelection> srcPdoList = rev3.GetPDOList_SrcPkt(new List<PDMessage>() { dutSrcCaps });

                srcPdoList = new List<TestCaseHelper.PsTestSelection>();

                // MsgDesc is split on semicolons, and the loop stops before the last segment
                // because GetUpperBound returns the last index and the test is exclusive. Each
                // non-PPS segment is trimmed, loses its FS prefix and is split on spaces, so a
                // segment such as FS: 9V 3A gives 9 V and 3 A, with PsIndex set to its 1-based
                // position.
                string[] v = dutSrcCaps.MsgDesc.Split(';');
                v[0] = " " + v[0];
                for (int l = 0; l < v.GetUpperBound(0); l++)
                {
                    if (v[l].IndexOf("PPS") >= 0)
                    {
                    }
                    else
                    {
                        TestCaseHelper.PsTestSelection ps = new TestCaseHelper.PsTestSelection(l + 1, true);
                        ps.PsIndex = l + 1;
                        string[] a = v[l].Trim().Replace("FS: ", "").Split(' ');
                        // double.Parse uses the current culture and throws on a token that is not
                        // a number once the unit letter is removed.
                        ps.Voltage = double.Parse(a[0].Replace("V", ""));
                        ps.Current = double.Parse(a[1].Replace("A", ""));
                        ps.supplytype = PowerSupplyType.Fixed;

                        if (ps.Voltage == 5)
                        {

                        }

                        srcPdoList.Add(ps);
                    }
                }

                if (srcPdoList != null)
                {
                    for (int i = 0; i < srcPdoList.Count; i++)
                    {
                        if (srcPdoList[i].supplytype == PowerSupplyType.Fixed)
                        {
                            // Rows are numbered by position in the parsed list, which leaves out
                            // PPS segments, so a row number can differ from the PsIndex taken from
                            // the message.
                            listBoxSourcePDOs.Items.Add("PDO#" + (i + 1) + ": " + srcPdoList[i].Voltage + " V " + srcPdoList[i].Current + " A ");
                        }
                        else if (srcPdoList[i].supplytype == PowerSupplyType.Programmable)
                        {
                        }
                    }
                }

                // Storing the list here, on the UI thread, is what lets a later Run in sink mode
                // skip the fetch.
                this.mSrcPdoList = srcPdoList;

                // Only a fetch started by Run continues into the sink run; a fetch from the button
                // stops after listing.
                if (isGetSourceThenRun)
                {
                    if (Mode == EmulatorMode.Sink)
                    {
                        try
                        {
                            StartRunSink();
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLog("Emulator", "ThrGetDUTSource()", ex.Message);
                            UsbPDHelper.WriteDebugLog("Mainwindow : ThrGetDUTSource() -> ", ex);
                            // Same rollback as the StartEmulator catch, needed because this run
                            // starts from a dispatcher callback outside that handler.
                            main.IsAttach(false);
                            buttonExecuteEmulator.Content = "Run";
                            main.Detach1(false, "", -1);
                            listBoxDeviceList.IsEnabled = true;
                            radioButtonSourceEmulator.IsEnabled = true;
                            radioButtonSinkEmulator.IsEnabled = true;
                        }
                    }
                }

            }), null);
        }

        private void GetSourcePDOsAsync()
        {
            // Because mSrcPdoList is cleared here, a Run during the fetch sees an empty list and
            // starts its own fetch, which replaces this one.
            listBoxSourcePDOs.Items.Clear();
            mSrcPdoList.Clear();

            SourceCapability sc = this.main.GetDutSourceCapabilityPort1();

            PDMessage srcCaps = null;

            System.Threading.Thread thrGetDUTSource = new System.Threading.Thread(new System.Threading.ThreadStart(ThrGetDUTSource));

            // A background thread does not keep the process alive while it is still polling. The
            // field is set before Start so the new thread's loop check already finds itself
            // active, and any older poller stops.
            thrGetDUTSource.IsBackground = true;
            mActiveFetchThread = thrGetDUTSource;
            thrGetDUTSource.Start();
        }

        private void ButtonExecuteEmulator_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag is cleared before StartEmulator, which sets it again only when it
                // defers a sink run to a fetch.
                isGetSourceThenRun = false;
                StartEmulator();
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Emulator", "ButtonExecuteEmulator_Click(object sender, RoutedEventArgs e)", ex.Message);
                UsbPDHelper.WriteDebugLog("Mainwindow : ButtonExecuteEmulator_Click() -> ", ex);
            }
        }
    }

    /// <summary>
    /// Pairs a PD message with a byte array. A call with no arguments binds to the parameterless
    /// constructor, and both constructors leave unset properties null.
    /// </summary>
    public class ExecutionSequence
    {
        public PDMessage PDMessage { get; set; }
        public byte[] PatternsByteArry { get; set; }

        public ExecutionSequence()
        {
            this.PDMessage = null;
            this.PatternsByteArry = null;
        }

        public ExecutionSequence(PDMessage pDMessage = null, byte[] patternsByteArry = null)
        {
            this.PDMessage = pDMessage;
            this.PatternsByteArry = patternsByteArry;
        }
    }

    /// <summary>
    /// One row of a loaded PDO table. The fixed form sets Voltage and leaves MinVoltage and
    /// MaxVoltage at 0, while the range form sets those two and leaves Voltage at 0. Both default
    /// the type to Fixed, so a range entry must pass Programmable to be displayed and converted
    /// from its range rather than from Voltage.
    /// </summary>
    public class HTML_TableValues
    {
        public int SinkCaps { get; set; }
        public double Voltage { get; set; }
        public double MinVoltage { get; set; }
        public double MaxVoltage { get; set; }
        public double Current { get; set; }
        public double OCP { get; set; }
        public PowerSupplyType PowerSupplyType { get; set; }

        public HTML_TableValues(int sinkCaps, double voltage, double current, double ocp = 0, PowerSupplyType powerSupplyType = PowerSupplyType.Fixed)
        {
            this.SinkCaps = sinkCaps;
            this.Voltage = voltage;
            this.Current = current;
            this.OCP = ocp;
            this.PowerSupplyType = powerSupplyType;
        }

        public HTML_TableValues(int sinkCaps, double minVoltage, double maxVoltage, double current, double ocp = 0, PowerSupplyType powerSupplyType = PowerSupplyType.Fixed)
        {
            this.SinkCaps = sinkCaps;
            this.MinVoltage = minVoltage;
            this.MaxVoltage = maxVoltage;
            this.Current = current;
            this.OCP = ocp;
            this.PowerSupplyType = powerSupplyType;
        }
    }
}
