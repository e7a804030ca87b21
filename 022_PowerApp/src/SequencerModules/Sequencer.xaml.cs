/*
 * Lets the user build, save, load, validate and run two separate ordered lists of test steps, one
 * list per port. Steps are added by btnAddTest_Click and CreateNewFivePortSwitchSequence into two
 * observable collections, which the list boxes display directly. A run button starts
 * BeginSequenceListRun on its own thread for that port. The worker walks the list in order,
 * calling each step's BeginAction, waiting in one-second slices and calling StopAction, while the
 * per-port allow flag written by the run button lets the user cut the waits short. The running
 * flags are set only by the worker and drive the button captions and which editing buttons are
 * enabled. Recipes round-trip both lists through XmlSerializer, and each step is rebuilt on load.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using PowerApp.ExternalEquipment.FivePortSwitch;
using System.IO;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.Windows.Input;

namespace PowerApp.SequencerModules
{
    /// <summary>
    /// Interaction logic for Sequencer.xaml
    /// </summary>
    public partial class Sequencer : UserControl
    {
        /// <summary>
        /// Host window reference. The constructor never sets it, so it must be assigned from
        /// outside before a run is started or a switch is looked up, because those paths
        /// dereference it. Every new or loaded step also copies it into its main field, so steps
        /// created before it is assigned carry a null host.
        /// </summary>
        public MainWindow MainWrapper;

        /// <summary>
        /// Steps for port 1 in run order. It is the ItemsSource of lstboxTestListSequencePort1, so
        /// a list box index is also a collection index, which RemoveAt and Move rely on. The worker
        /// enumerates it with foreach during a run, and changing a collection while it is being
        /// enumerated throws an InvalidOperationException. That is why adding, removing, moving and
        /// loading are refused or disabled while port 1 runs.
        /// </summary>
        public ObservableCollection<SequenceObject> FullSequenceListPort1;
        /// <summary>
        /// Same role for port 2: bound to lstboxTestListSequencePort2 and walked by the worker that
        /// btnRunPort2_Click starts with port argument 1.
        /// </summary>
        public ObservableCollection<SequenceObject> FullSequenceListPort2;

        /// <summary>
        /// This is to allow the sequencer to keep running on port 1
        /// </summary>
        private bool bSequencerAllowRunPort1 = false;
        /// <summary>
        /// This is to allow the sequencer to keep running on port 2
        /// </summary>
        private bool bSequencerAllowRunPort2 = false;
        /// <summary>
        /// This is to store the port running status
        /// </summary>
        private bool bPort1Running = false;
        /// <summary>
        /// This is to store the port running status
        /// </summary>
        private bool bPort2Running = false;
        /// <summary>
        /// Next ReportID handed to a port 1 step. Each added test or loaded step takes the current
        /// value and then increments it, so the first three steps get 0, 1 and 2. Five Port Switch
        /// steps take no ID and do not advance it. Nothing here resets the counter, so after a
        /// recipe load the numbering carries on from the last value.
        /// </summary>
        private int Port1ID = 0;
        /// <summary>
        /// Port 2 counterpart of Port1ID, advanced in the same places for port 2 steps.
        /// </summary>
        private int Port2ID = 0;
        /// <summary>
        /// Backing field for Port1_Validated. It starts false, is cleared whenever a step is added
        /// to or loaded into port 1, and is set from the result of the port 1 validate button.
        /// </summary>
        private bool bPort1Validated = false;
        /// <summary>
        /// Port 2 counterpart of bPort1Validated, cleared by port 2 additions and set by the port 2
        /// validate button.
        /// </summary>
        private bool bPort2Validated = false;

        /// <summary>
        /// This is to check if the sequencer for Port 1 has been validated
        /// </summary>
        private bool Port1_Validated
        {
            get { return bPort1Validated; }
            set { bPort1Validated = value; }
        }

        /// <summary>
        /// This is to check if the sequencer for Port 2 has been validated
        /// </summary>
        private bool Port2_Validated
        {
            get { return bPort2Validated; }
            set { bPort2Validated = value; }
        }

        /// <summary>
        /// This is used to check if port 1 is running
        /// </summary>
        private bool Port1Running
        {
            get { return bPort1Running; }
            // Stores the flag first, then rewrites the run button caption through
            // Dispatcher.Invoke, which runs the update synchronously on the UI thread. This lets
            // the worker thread in BeginSequenceListRun set the property without touching the
            // button itself, and it works equally when called on the UI thread. The setter returns
            // only after the caption has changed.
            set
            {
                //the value of running (play) is being set to true , so the default button content needs to be to stop
                bPort1Running = value;

                if (bPort1Running)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        btnRunPort1.Content = "Stop Port 1 Sequence";
                    });
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        btnRunPort1.Content = "Run Port 1 Sequence";
                    });
                }
            }
        }

        /// <summary>
        /// This is used to check if port 2 is running
        /// </summary>
        private bool Port2Running
        {
            get { return bPort2Running; }
            // Port 2 version of the Port1Running setter: it stores the flag and then swaps
            // btnRunPort2's caption between its stop and run text through the dispatcher.
            set
            {
                //the value of running (play) is being set to true , so the default button content needs to be to stop
                bPort2Running = value;

                if (bPort2Running)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        btnRunPort2.Content = "Stop Port 2 Sequence";
                    });
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        btnRunPort2.Content = "Run Port 2 Sequence";
                    });
                }
            }
        }

        //initialisation of the controlls for this page
        public Sequencer()
        {
            // InitializeComponent has to run before the following lines, because it creates the
            // list boxes that the collections are bound to.
            InitializeComponent();

            // Binding the list box to the collection means every later Add, RemoveAt, Move and
            // Clear appears in the list box with no further code. The selected index then lines up
            // with the collection index.
            FullSequenceListPort1 = new ObservableCollection<SequenceObject>();
            lstboxTestListSequencePort1.ItemsSource = FullSequenceListPort1;

            FullSequenceListPort2 = new ObservableCollection<SequenceObject>();
            lstboxTestListSequencePort2.ItemsSource = FullSequenceListPort2;

            // creation of the new sequence dialog
            SequenceDialog = new SequencerCreationDialog();
        }

        /// <summary>
        /// This is to clear the contents of the combobox
        /// </summary>
        public void ClearSwitchPortCombobox()
        {
            // Resets the equipment list to a single 'None' entry at index 0 and selects it.
            // CreateNewFivePortSwitchSequence and the recipe loader treat index 0 as 'no switch',
            // so callers clear first and then append the real switches with AddSwitchPorts.
            cmbSwitchPortEquipment.Items.Clear();
            cmbSwitchPortEquipment.Items.Add("None");
            cmbSwitchPortEquipment.SelectedIndex=0;
        }

        /// <summary>
        /// This is to add the available switches to the combobox
        /// </summary>
        /// <param name="Switches"></param>
        public void AddSwitchPorts(List<String> Switches)
        {
            // Appends each name in order after the existing entries, without checking for
            // duplicates. Chosen entries are later parsed by stripping the prefix 'Five Port
            // Switch ' and reading an integer, so 'Five Port Switch 3' gives 3. Entries must
            // follow that form, or Int32.Parse throws a FormatException when such an entry is
            // picked.
            foreach (String FPS in Switches)
            {
                cmbSwitchPortEquipment.Items.Add(FPS);
            }
        }

        #region New Sequence
        /// <summary>
        /// This is the new sequence creation dialog
        /// </summary>
        private SequencerCreationDialog SequenceDialog;

        /// <summary>
        /// This is the thread for sequencer on port 1
        /// </summary>
        private Thread SequenceThreadPort1;

        /// <summary>
        /// This is the thread for sequecner on port 2
        /// </summary>
        private Thread SequenceThreadPort2;

        /// <summary>
        /// Adds one step of the test chosen in cmbTestList to the port chosen in cmbPort, where
        /// index 0 is port 1 and any other index is port 2. Most cases reuse the single
        /// SequenceDialog: SetDisplay picks the page, ShowDialog blocks until the dialog closes,
        /// and a null ResultData adds nothing. Each new step receives the host window, a zero-based
        /// chosenPort, the port's next ReportID and a 'Test: ' title, and then the port's validated
        /// flag is cleared and its counter advanced. A running port refuses the step with a
        /// message, because the worker is enumerating its collection.
        /// </summary>
        private void btnAddTest_Click(object sender, RoutedEventArgs e)
        {
            // The selected item is cast to ComboBoxItem, so cmbTestList must hold ComboBoxItem
            // entries with content and have a selection. Their text is what the switch below
            // matches on, so renaming an entry in the XAML needs the matching case label renamed
            // as well.
            string TestName = ((ComboBoxItem)(cmbTestList.SelectedItem)).Content.ToString();
            
            switch (TestName)
            {
                // Source step driven by a DUT file location. Its TimeoutDuration comes from the
                // dialog, and the runner reads it as minutes.
                case "Manual - Port as Source":
                    SequenceDialog.SetDisplay("PORT_AS_SOURCE");
                    SequenceDialog.ShowDialog();

                    // When ResultData is null, no step is added for either port and no counter
                    // moves.
                    if (SequenceDialog.ResultData != null)
                    {
                        // The port choice is read after the dialog has closed, so the step goes to
                        // whichever port is selected at that moment.
                        if (cmbPort.SelectedIndex == 0)
                        {
                            if (!Port1Running)
                            {
                                FullSequenceListPort1.Add(new SequenceObjectPortAsSource()
                                {
                                    main = MainWrapper,
                                    chosenPort = 0,
                                    ReportID = Port1ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    DUTFileLocation = SequenceDialog.ResultData.PortAsSourceDUTFileLocation,
                                    TimeoutDuration = SequenceDialog.ResultData.PortAsSourceTestDuration
                                });
                                // Any change to the list invalidates an earlier validation of that
                                // port, so the user has to validate again.
                                Port1_Validated = false;
                                // The counter is advanced only after a successful add, so a
                                // cancelled dialog or a refused add leaves the next ID unchanged.
                                Port1ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            if (!Port2Running)
                            {
                                FullSequenceListPort2.Add(new SequenceObjectPortAsSource()
                                {
                                    main = MainWrapper,
                                    chosenPort = 1,
                                    ReportID = Port2ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    DUTFileLocation = SequenceDialog.ResultData.PortAsSourceDUTFileLocation,
                                    TimeoutDuration = SequenceDialog.ResultData.PortAsSourceTestDuration
                                });
                                Port2_Validated = false;
                                Port2ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    break;

                // Emulator variant of the source step. Besides the duration, it copies the chosen
                // device name and that device's accepted PDOs, sink capabilities and VDM settings
                // from the dialog result.
                case "Manual - Port as Source (Emulator)":
                    SequenceDialog.SetDisplay("PORT_AS_SOURCE_EMULATOR");
                    SequenceDialog.ShowDialog();

                    if (SequenceDialog.ResultData != null)
                    {
                        if (cmbPort.SelectedIndex == 0)
                        {
                            if (!Port1Running)
                            {
                                FullSequenceListPort1.Add(new SequenceObjectPortAsSourceEmulator()
                                {
                                    main = MainWrapper,
                                    chosenPort = 0,
                                    ReportID = Port1ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    DeviceName = SequenceDialog.ResultData.PortAsSourceEmulatorSelectedDevice,
                                    AcceptedPDOs = SequenceDialog.ResultData.PortAsSourceEmulatorAcceptedPDOs,
                                    SinkCaps = SequenceDialog.ResultData.PortAsSourceEmulatorSinkCaps,
                                    VDM = SequenceDialog.ResultData.PortAsSourceEmulatorVDMSource,
                                    TimeoutDuration = SequenceDialog.ResultData.PortAsSourceEmulatorTestDuration
                                });
                                Port1_Validated = false;
                                Port1ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            if (!Port2Running)
                            {
                                FullSequenceListPort2.Add(new SequenceObjectPortAsSourceEmulator()
                                {
                                    main = MainWrapper,
                                    chosenPort = 1,
                                    ReportID = Port2ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    DeviceName = SequenceDialog.ResultData.PortAsSourceEmulatorSelectedDevice,
                                    AcceptedPDOs = SequenceDialog.ResultData.PortAsSourceEmulatorAcceptedPDOs,
                                    SinkCaps = SequenceDialog.ResultData.PortAsSourceEmulatorSinkCaps,
                                    VDM = SequenceDialog.ResultData.PortAsSourceEmulatorVDMSource,
                                    TimeoutDuration = SequenceDialog.ResultData.PortAsSourceEmulatorTestDuration
                                });
                                Port2_Validated = false;
                                Port2ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    break;

                // Sink step. It copies the PDO choice, PPS, preferred VBUS current and the list of
                // later PDO/PPS changes, which the runner plays through only after the main
                // timeout has passed.
                case "Manual - Port as Sink":
                    SequenceDialog.SetDisplay("PORT_AS_SINK");
                    SequenceDialog.ShowDialog();

                    if (SequenceDialog.ResultData != null)
                    {
                        if (cmbPort.SelectedIndex == 0)
                        {
                            if (!Port1Running)
                            {
                                FullSequenceListPort1.Add(new SequenceObjectPortAsSink()
                                {
                                    main = MainWrapper,
                                    chosenPort = 0,
                                    ReportID = Port1ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    PDOChoice = SequenceDialog.ResultData.PortAsSinkPDOChoice,
                                    PPS = SequenceDialog.ResultData.PortAsSinkPPS,
                                    TimeoutDuration = SequenceDialog.ResultData.PortAsSinkTestDuration,
                                    PreferredVBUSCurrent = SequenceDialog.ResultData.PortAsSinkPreferredVBUSCurrent,
                                    updatePDOPPSList = SequenceDialog.ResultData.PortAsSinkUpdatePDOPPS
                                });
                                Port1_Validated = false;
                                Port1ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            if (!Port2Running)
                            {
                                FullSequenceListPort2.Add(new SequenceObjectPortAsSink()
                                {
                                    main = MainWrapper,
                                    chosenPort = 1,
                                    ReportID = Port2ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    PDOChoice = SequenceDialog.ResultData.PortAsSinkPDOChoice,
                                    PPS = SequenceDialog.ResultData.PortAsSinkPPS,
                                    TimeoutDuration = SequenceDialog.ResultData.PortAsSinkTestDuration,
                                    PreferredVBUSCurrent = SequenceDialog.ResultData.PortAsSinkPreferredVBUSCurrent,
                                    updatePDOPPSList = SequenceDialog.ResultData.PortAsSinkUpdatePDOPPS
                                });
                                Port2_Validated = false;
                                Port2ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    break;

                // Sink emulator step. It combines the sink fields (PDO choice, current, timeout,
                // update list) with the emulator device's accepted PDOs, sink PDOs, sink
                // capabilities and VDM settings.
                case "Manual - Port as Sink (Emulator)":
                    SequenceDialog.SetDisplay("PORT_AS_SINK_EMULATOR");
                    SequenceDialog.ShowDialog();

                    if (SequenceDialog.ResultData != null)
                    {
                        if (cmbPort.SelectedIndex == 0)
                        {
                            if (!Port1Running)
                            {
                                FullSequenceListPort1.Add(new SequenceObjectPortAsSinkEmulator()
                                {
                                    main = MainWrapper,
                                    chosenPort = 0,
                                    ReportID = Port1ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    PDOChoice = SequenceDialog.ResultData.PortAsSinkEmulatorPDOChoice,
                                    TimeoutDuration = SequenceDialog.ResultData.PortAsSinkEmulatorTestDuration,
                                    PreferredVBUSCurrent = SequenceDialog.ResultData.PortAsSinkEmulatorPreferredVBUSCurrent,
                                    DeviceName = SequenceDialog.ResultData.PortAsSinkEmulatorSelectedDevice,
                                    AcceptedPDOs = SequenceDialog.ResultData.PortAsSinkEmulatorAcceptedPDOs,
                                    SinkPDOs = SequenceDialog.ResultData.PortAsSinkEmulatorSinkPDOs,
                                    SinkCaps = SequenceDialog.ResultData.PortAsSinkEmulatorSinkCaps,
                                    VDM = SequenceDialog.ResultData.PortAsSinkEmulatorVDMSource,
                                    updatePDOPPSList = SequenceDialog.ResultData.PortAsSinkEmulatorUpdatePDOPPS
                                });
                                Port1_Validated = false;
                                Port1ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            if (!Port2Running)
                            {
                                FullSequenceListPort2.Add(new SequenceObjectPortAsSinkEmulator()
                                {
                                    main = MainWrapper,
                                    chosenPort = 1,
                                    ReportID = Port2ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    PDOChoice = SequenceDialog.ResultData.PortAsSinkEmulatorPDOChoice,
                                    TimeoutDuration = SequenceDialog.ResultData.PortAsSinkEmulatorTestDuration,
                                    PreferredVBUSCurrent = SequenceDialog.ResultData.PortAsSinkEmulatorPreferredVBUSCurrent,
                                    DeviceName = SequenceDialog.ResultData.PortAsSinkEmulatorSelectedDevice,
                                    AcceptedPDOs = SequenceDialog.ResultData.PortAsSinkEmulatorAcceptedPDOs,
                                    SinkPDOs = SequenceDialog.ResultData.PortAsSinkEmulatorSinkPDOs,
                                    SinkCaps = SequenceDialog.ResultData.PortAsSinkEmulatorSinkCaps,
                                    VDM = SequenceDialog.ResultData.PortAsSinkEmulatorVDMSource,
                                    updatePDOPPSList = SequenceDialog.ResultData.PortAsSinkEmulatorUpdatePDOPPS
                                });
                                Port2_Validated = false;
                                Port2ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    break;

                // OCP and IV curve step. It takes no timeout, because the runner waits for the
                // step to set TestOver; the trigger, the fast and slow steps and the delay are
                // passed to the step.
                case "OCP & IV Curves":
                    SequenceDialog.SetDisplay("IV_CURVE");
                    SequenceDialog.ShowDialog();

                    if (SequenceDialog.ResultData != null)
                    {
                        if (cmbPort.SelectedIndex == 0)
                        {
                            if (!Port1Running)
                            {
                                FullSequenceListPort1.Add(new SequenceObjectIVCurve()
                                {
                                    main = MainWrapper,
                                    chosenPort = 0,
                                    ReportID = Port1ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    OCPTrigger = SequenceDialog.ResultData.IVCurveOCPTrigger,
                                    FastStep = SequenceDialog.ResultData.IVCurveFastStep,
                                    SlowStep = SequenceDialog.ResultData.IVCurveSlowStep,
                                    Delay = SequenceDialog.ResultData.IVCurveDelay
                                });
                                Port1_Validated = false;
                                Port1ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            if (!Port2Running)
                            {
                                FullSequenceListPort2.Add(new SequenceObjectIVCurve()
                                {
                                    main = MainWrapper,
                                    chosenPort = 1,
                                    ReportID = Port2ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    OCPTrigger = SequenceDialog.ResultData.IVCurveOCPTrigger,
                                    FastStep = SequenceDialog.ResultData.IVCurveFastStep,
                                    SlowStep = SequenceDialog.ResultData.IVCurveSlowStep,
                                    Delay = SequenceDialog.ResultData.IVCurveDelay
                                });
                                Port2_Validated = false;
                                Port2ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    break;

                case "Power Efficiency":
                    break;

                // Sink capability step. It copies the checked capabilities and a delay, and like
                // the IV curve the runner waits on its TestOver flag rather than on a timeout.
                case "PD Sink Capabilities":
                    SequenceDialog.SetDisplay("PD_SINK_CAP");
                    SequenceDialog.ShowDialog();

                    if (SequenceDialog.ResultData != null)
                    {
                        if (cmbPort.SelectedIndex == 0)
                        {
                            if (!Port1Running)
                            {
                                FullSequenceListPort1.Add(new SequenceObjectPDSinkCapabilities()
                                {
                                    main = MainWrapper,
                                    chosenPort = 0,
                                    ReportID = Port1ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    selectedPDSinkCaps = SequenceDialog.ResultData.PDSinkCapCheckedPDSinkCap,
                                    Delay = SequenceDialog.ResultData.PDSinkCapDelay
                                });
                                Port1_Validated = false;
                                Port1ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            if (!Port2Running)
                            {
                                FullSequenceListPort2.Add(new SequenceObjectPDSinkCapabilities()
                                {
                                    main = MainWrapper,
                                    chosenPort = 1,
                                    ReportID = Port2ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    selectedPDSinkCaps = SequenceDialog.ResultData.PDSinkCapCheckedPDSinkCap,
                                    Delay = SequenceDialog.ResultData.PDSinkCapDelay
                                });
                                Port2_Validated = false;
                                Port2ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    break;

                // Battery cycle step. The cycle mode flags, current, count and
                // hours/minutes/seconds values pass through unchanged, and the runner waits on
                // TestOver with no timeout of its own.
                case "Battery Cycler":
                    SequenceDialog.SetDisplay("BATTERY_CYCLER");
                    SequenceDialog.ShowDialog();

                    if (SequenceDialog.ResultData != null)
                    {
                        if (cmbPort.SelectedIndex == 0)
                        {
                            if (!Port1Running)
                            {
                                FullSequenceListPort1.Add(new SequenceObjectBatteryCycler()
                                {
                                    main = MainWrapper,
                                    chosenPort = 0,
                                    ReportID = Port1ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    bCycleChangeIsCurrent = SequenceDialog.ResultData.BatteryCyclerIsCycleChangeCurrent,
                                    bCycleCountChargeFirst = SequenceDialog.ResultData.BatteryCyclerIsCycleChargeFirst,
                                    CycleCurrent = SequenceDialog.ResultData.BatteryCyclerCycleCurrent,
                                    CycleCount = SequenceDialog.ResultData.BatteryCyclerCycleCount,
                                    CycleHours = SequenceDialog.ResultData.BatteryCyclerCycleHours,
                                    CycleMinutes = SequenceDialog.ResultData.BatteryCyclerCycleMinutes,
                                    CycleSeconds = SequenceDialog.ResultData.BatteryCyclerCycleSeconds
                                });
                                Port1_Validated = false;
                                Port1ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            if (!Port2Running)
                            {
                                FullSequenceListPort2.Add(new SequenceObjectBatteryCycler()
                                {
                                    main = MainWrapper,
                                    chosenPort = 1,
                                    ReportID = Port2ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    bCycleChangeIsCurrent = SequenceDialog.ResultData.BatteryCyclerIsCycleChangeCurrent,
                                    bCycleCountChargeFirst = SequenceDialog.ResultData.BatteryCyclerIsCycleChargeFirst,
                                    CycleCurrent = SequenceDialog.ResultData.BatteryCyclerCycleCurrent,
                                    CycleCount = SequenceDialog.ResultData.BatteryCyclerCycleCount,
                                    CycleHours = SequenceDialog.ResultData.BatteryCyclerCycleHours,
                                    CycleMinutes = SequenceDialog.ResultData.BatteryCyclerCycleMinutes,
                                    CycleSeconds = SequenceDialog.ResultData.BatteryCyclerCycleSeconds
                                });
                                Port2_Validated = false;
                                Port2ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    break;

                case "Multi-port Loading":
                    break;

                case "PD Hub Power Passthrough":
                    break;

                // Opens no dialog and adds the step only when port 1 is selected. With port 2
                // selected, this case adds nothing and shows no message. Keeping this test in the
                // port 1 list is what SequenceInPortOneContainsTwoPortTests checks before either
                // port starts.
                case "Cable E-Marker and Power Cap":
                    if (cmbPort.SelectedIndex == 0)
                    {
                        if (!Port1Running)
                        {
                            FullSequenceListPort1.Add(new SequenceObjectCableEMarker()
                            {
                                main = MainWrapper,
                                chosenPort = 0,
                                ReportID = Port1ID,
                                SequenceObjectTitle = "Test: " + TestName
                            });
                            Port1_Validated = false;
                            Port1ID++;
                        }
                        else
                            MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);

                    }
                    break;

                // Pause step. Unlike the other timed steps, the runner counts its TimeoutDuration
                // in seconds, and the step can also be ended early through its bUnpause flag.
                case "Pause":
                    SequenceDialog.SetDisplay("PAUSE");
                    SequenceDialog.ShowDialog();

                    if (SequenceDialog.ResultData != null)
                    {
                        if (cmbPort.SelectedIndex == 0)
                        {
                            if (!Port1Running)
                            {
                                FullSequenceListPort1.Add(new SequenceObjectPause()
                                {
                                    main = MainWrapper,
                                    chosenPort = 0,
                                    ReportID = Port1ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    PauseReason = SequenceDialog.ResultData.PauseReason,
                                    TimeoutDuration = SequenceDialog.ResultData.PauseTestDuration
                                });
                                Port1_Validated = false;
                                Port1ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            if (!Port2Running)
                            {
                                FullSequenceListPort2.Add(new SequenceObjectPause()
                                {
                                    main = MainWrapper,
                                    chosenPort = 1,
                                    ReportID = Port2ID,
                                    SequenceObjectTitle = "Test: " + TestName,
                                    PauseReason = SequenceDialog.ResultData.PauseReason,
                                    TimeoutDuration = SequenceDialog.ResultData.PauseTestDuration
                                });
                                Port2_Validated = false;
                                Port2ID++;
                            }
                            else
                                MessageBox.Show("You cannot add a test to this port while it is running", "Cannot Add Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    break;
            }
        }
        #endregion

        //This function either runs the seqeuncer on port 1 or port 2
        private void BeginSequenceListRun(int Port)
        {
            // Runs on a background thread created by one of the run buttons, so every control
            // change here goes through Dispatcher.Invoke. Port 0 selects the port 1 list and any
            // other value selects port 2. Steps run one after another. Each timed wait is cut into
            // one-second sleeps, and the port's allow flag is read before each sleep, so clearing
            // it ends the current wait at the next check and the test after each step then ends
            // the whole run.
            ObservableCollection<SequenceObject> FullSequenceList;

            //this is used to determine which port the sequencer should play
            if (Port == 0)
            {
                FullSequenceList = FullSequenceListPort1;
            }
            else
            {
                FullSequenceList = FullSequenceListPort2;
            }

            // Marks the port as running before any step starts, which switches the run button to
            // its stop caption. It also disables remove and move for that list, so the collection
            // cannot change under the foreach below.
            if (Port == 0)
            {
                //while the sequencer is running, it will set the bool to true so that the xaml objects can be disabled
                Port1Running = true;
                this.Dispatcher.Invoke(() =>
                {
                    btnRemoveSelectedSequencePort1.IsEnabled = false;
                    btnMoveSequenceUpPort1.IsEnabled = false;
                    btnMoveSequenceDownPort1.IsEnabled = false;
                    // Passes false to the host window's play/stop status method for this port; the
                    // end of the run passes true to the same method.
                    MainWrapper.SequencerSetPortOnePlayStopButtonStatus(false);
                });
            }
            else
            {
                Port2Running = true;
                this.Dispatcher.Invoke(() =>
                {
                    btnRemoveSelectedSequencePort2.IsEnabled = false;
                    btnMoveSequenceUpPort2.IsEnabled = false;
                    btnMoveSequenceDownPort2.IsEnabled = false;
                    MainWrapper.SequencerSetPortTwoPlayStopButtonStatus(false);
                });
            }

            // Called after Port1Running or Port2Running has been set, so the shared add, load and
            // save buttons pick up the new state when the running port is the one selected in
            // cmbPort.
            AdjustAddTestButtonEnabledStatus();

            //for each item in the sequencer, depending on its type, there is an action associated with it
            foreach (SequenceObject SequenceObj in FullSequenceList)
            {
                // Each step is matched by its exact runtime type. An object whose type is a
                // subclass of one of these would match no branch and would be passed over without
                // running.
                if (SequenceObj.GetType() == typeof(SequenceObjectPortAsSource))
                {
                    //if a sequence object is of PAS, and whilst the sequencer is supposed to be running
                    ((SequenceObjectPortAsSource)SequenceObj).BeginAction();
                    // The duration is in minutes, converted to milliseconds and counted down in
                    // 1000 ms slices: a TimeoutDuration of 5 gives 300000, which is 300 sleeps of
                    // one second. A duration of 0 skips the loop, so the step stops right after it
                    // starts.
                    int TimeoutCounter = ((SequenceObjectPortAsSource)SequenceObj).TimeoutDuration * 60 * 1000;
                    for (int i = 0; i < TimeoutCounter; i += 1000)
                    {
                        //as long as the Port1Running bool is true and once 
                        if (Port == 0)
                        {
                            // Checked before every sleep, so a stop request ends this wait within
                            // about one second. StopAction below still runs for the step.
                            if (!bSequencerAllowRunPort1) break;
                        }
                        else
                        {
                            if (!bSequencerAllowRunPort2) break;
                        }
                        Thread.Sleep(1000);
                    }
                    ((SequenceObjectPortAsSource)SequenceObj).StopAction();
                }

                else if (SequenceObj.GetType() == typeof(SequenceObjectPortAsSourceEmulator))
                {
                    //if a sequence object is of PAS, and whilst the sequencer is supposed to be running
                    ((SequenceObjectPortAsSourceEmulator)SequenceObj).BeginAction();
                    // Same minutes-to-milliseconds countdown as the plain source step: 2 minutes
                    // gives 120000 ms, which is 120 one-second slices.
                    int TimeoutCounter = ((SequenceObjectPortAsSourceEmulator)SequenceObj).TimeoutDuration * 60 * 1000;
                    for (int i = 0; i < TimeoutCounter; i += 1000)
                    {
                        //as long as the Port1Running bool is true and once 
                        if (Port == 0)
                        {
                            if (!bSequencerAllowRunPort1) break;
                        }
                        else
                        {
                            if (!bSequencerAllowRunPort2) break;
                        }

                        Thread.Sleep(1000);
                    }
                    ((SequenceObjectPortAsSourceEmulator)SequenceObj).StopAction();
                    // Waits 100 ms after StopAction before the runner moves on to the next step.
                    Thread.Sleep(100);
                }

                else if (SequenceObj.GetType() == typeof(SequenceObjectPortAsSink))
                {
                    //if a sequence object is of PAK, and whilst the sequencer is supposed to be running
                    ((SequenceObjectPortAsSink)SequenceObj).BeginAction();
                    ((SequenceObjectPortAsSink)SequenceObj).AttemptToGetDUTPDO();
                    // Waits two seconds after AttemptToGetDUTPDO before the first
                    // CheckIfThereIsPDO poll.
                    Thread.Sleep(2000);

                    int PDOAttempt;
                    // Polls up to three times, one second apart. If the first, second or third
                    // check succeeds, the loop breaks with PDOAttempt at 0, 1 or 2. If all three
                    // fail, the loop ends with PDOAttempt at 3.
                    for (PDOAttempt = 0; PDOAttempt < 3; PDOAttempt++)
                    {
                        if (((SequenceObjectPortAsSink)SequenceObj).CheckIfThereIsPDO())
                        {
                            break;
                        }

                        Thread.Sleep(1000);
                    }
                    // The step runs the sink, waits, applies its PDO/PPS updates and calls
                    // StopAction only when a PDO was seen. After three empty polls, none of that
                    // happens and the runner goes straight on to the next step.
                    if (PDOAttempt < 3)
                    {
                        ((SequenceObjectPortAsSink)SequenceObj).RunSink();
                        // Same minutes countdown: a TimeoutDuration of 10 keeps the sink running
                        // for up to 600 one-second slices.
                        int TimeoutCounter = ((SequenceObjectPortAsSink)SequenceObj).TimeoutDuration * 60 * 1000;
                        for (int i = 0; i < TimeoutCounter; i += 1000)
                        {
                            //as long as the Port1Running bool is true and once 
                            if (Port == 0)
                            {
                                if (!bSequencerAllowRunPort1) break;
                            }
                            else
                            {
                                if (!bSequencerAllowRunPort2) break;
                            }
                            Thread.Sleep(1000);
                        }

                        //While the sequencer is supposed to be running, it will run the option to change the PDO and PPS if they must not be 0 (indefinitely)
                        foreach (UpdatePDOPPS UPDPPS in ((SequenceObjectPortAsSink)SequenceObj).updatePDOPPSList)
                        {
                            // Each queued update is attempted only while the port is still allowed
                            // to run, so a stop request skips every remaining entry.
                            if (Port == 0)
                            {
                                if (!bSequencerAllowRunPort1) break;
                            }
                            else
                            {
                                if (!bSequencerAllowRunPort2) break;
                            }

                            // An update refused by CanUpdatePDOPPS is skipped without any wait, so
                            // the next entry follows immediately.
                            if (((SequenceObjectPortAsSink)SequenceObj).CanUpdatePDOPPS(UPDPPS))
                            {
                                ((SequenceObjectPortAsSink)SequenceObj).UpdatePDOPPS(UPDPPS);
                                // Each accepted update holds for its own TimeDuration in minutes
                                // before the next entry is considered; a value of 3 gives 180
                                // one-second slices.
                                int PDO_PPS_DelayTime = UPDPPS.TimeDuration * 60 * 1000;

                                for (int i = 0; i < PDO_PPS_DelayTime; i += 1000)
                                {
                                    //as long as the Port1Running bool is true and once 
                                    if (Port == 0)
                                    {
                                        if (!bSequencerAllowRunPort1) break;
                                    }
                                    else
                                    {
                                        if (!bSequencerAllowRunPort2) break;
                                    }
                                    Thread.Sleep(1000);
                                }
                            }
                        }
                        ((SequenceObjectPortAsSink)SequenceObj).StopAction();
                    }
                }

                else if (SequenceObj.GetType() == typeof(SequenceObjectPortAsSinkEmulator))
                {
                    //if a sequence object is of PAK, and whilst the sequencer is supposed to be running
                    ((SequenceObjectPortAsSinkEmulator)SequenceObj).BeginAction();

                    //thread to run the data in the background
                    if (Port == 0) {
                        // Source data is pulled on a separate thread while this thread polls below
                        // for the result. The controller port passed in follows the sequencer
                        // port.
                        Thread PullSourceData = new Thread(() => ((SequenceObjectPortAsSinkEmulator)SequenceObj).GetDUTSourceData(SelvaDex.ControllerPort.Port1));
                        PullSourceData.Start();
                    }
                    else {
                        Thread PullSourceData = new Thread(() => ((SequenceObjectPortAsSinkEmulator)SequenceObj).GetDUTSourceData(SelvaDex.ControllerPort.Port2));
                        PullSourceData.Start();
                    }

                    // Waits for up to DataTimeout polls, one second apart, for SourcePDOList to
                    // become non-null, which is about ten seconds. The loop exits with DataSuccess
                    // true as soon as a list appears, or with DataSuccess false after the tenth
                    // empty poll.
                    int DataReceived = 0;
                    int DataTimeout = 10;
                    bool DataSuccess = false;
                    while (DataReceived < DataTimeout) {
                        if (((SequenceObjectPortAsSinkEmulator)SequenceObj).SourcePDOList != null)
                        {
                            DataSuccess = true;
                            break;
                        }
                        DataReceived++;
                        Thread.Sleep(1000);
                    }

                    // Without source data, the sink is not started and no timed wait happens.
                    // Unlike the plain sink step, the PDO/PPS update list and StopAction below
                    // still run in that case.
                    if (DataSuccess)
                    {
                        ((SequenceObjectPortAsSinkEmulator)SequenceObj).StartRunSink();

                        // The timed wait happens only when CanSwitchPDO allows a switch. Otherwise
                        // the runner goes directly to the update list.
                        if (((SequenceObjectPortAsSinkEmulator)SequenceObj).CanSwitchPDO())
                        {
                            ((SequenceObjectPortAsSinkEmulator)SequenceObj).SwitchToEligiblePDO();
                            int TimeoutCounter = ((SequenceObjectPortAsSinkEmulator)SequenceObj).TimeoutDuration * 60 * 1000;
                            for (int i = 0; i < TimeoutCounter; i += 1000)
                            {
                                //as long as the Port1Running bool is true and once 
                                if (Port == 0)
                                {
                                    if (!bSequencerAllowRunPort1) break;
                                }
                                else
                                {
                                    if (!bSequencerAllowRunPort2) break;
                                }
                                Thread.Sleep(1000);
                            }
                        }
                    }

                    //While the sequencer is supposed to be running, it will run the option to change the PDO and PPS if they must not be 0 (indefinitely)
                    foreach (UpdatePDOPPS UPDPPS in ((SequenceObjectPortAsSinkEmulator)SequenceObj).updatePDOPPSList)
                    {
                        if (Port == 0)
                        {
                            if (!bSequencerAllowRunPort1) break;
                        }
                        else
                        {
                            if (!bSequencerAllowRunPort2) break;
                        }

                        if (((SequenceObjectPortAsSinkEmulator)SequenceObj).CanUpdatePDOPPS(UPDPPS))
                        {
                            ((SequenceObjectPortAsSinkEmulator)SequenceObj).UpdatePDOPPS(UPDPPS);
                            // Each accepted update holds for TimeDuration minutes, counted in
                            // one-second slices as in the plain sink branch.
                            int PDO_PPS_DelayTime = UPDPPS.TimeDuration * 60 * 1000;

                            for (int i = 0; i < PDO_PPS_DelayTime; i += 1000)
                            {
                                //as long as the Port1Running bool is true and once 
                                if (Port == 0)
                                {
                                    if (!bSequencerAllowRunPort1) break;
                                }
                                else
                                {
                                    if (!bSequencerAllowRunPort2) break;
                                }
                                Thread.Sleep(1000);
                            }
                        }
                    }
                    ((SequenceObjectPortAsSinkEmulator)SequenceObj).StopAction();
                    // Waits 100 ms after StopAction before the next step begins.
                    Thread.Sleep(100);
                }

                else if (SequenceObj.GetType() == typeof(SequenceObjectIVCurve))
                {
                    ((SequenceObjectIVCurve)SequenceObj).BeginAction();

                    ((SequenceObjectIVCurve)SequenceObj).GetDutPDO(Port);

                    // Waits three seconds after GetDutPDO before the curve test thread starts.
                    Thread.Sleep(3000);

                    if (Port == 0)
                    {
                        // The curve test runs on its own thread and reports completion through
                        // TestOver. This thread polls once a second and stops waiting when
                        // TestOver is set or when the port's allow flag is cleared, whichever
                        // comes first.
                        Thread SequencerIVCurvePort1 = new Thread(() => ((SequenceObjectIVCurve)SequenceObj).StartIVCurveTestPort1());
                        SequencerIVCurvePort1.Start();
                        while (!((SequenceObjectIVCurve)SequenceObj).TestOver && bSequencerAllowRunPort1) {
                            Thread.Sleep(1000);
                        }
                    }
                    else
                    {
                        Thread SequencerIVCurvePort2 = new Thread(() => ((SequenceObjectIVCurve)SequenceObj).StartIVCurveTestPort2());
                        SequencerIVCurvePort2.Start();
                        while (!((SequenceObjectIVCurve)SequenceObj).TestOver && bSequencerAllowRunPort2)
                        {
                            Thread.Sleep(1000);
                        }
                    }

                    ((SequenceObjectIVCurve)SequenceObj).TestOver = true;
                    ((SequenceObjectIVCurve)SequenceObj).StopAction();
                }
                else if (SequenceObj.GetType() == typeof(SequenceObjectPDSinkCapabilities))
                {
                    ((SequenceObjectPDSinkCapabilities)SequenceObj).BeginAction();

                    // Waits three seconds after BeginAction before starting the capability test
                    // thread.
                    Thread.Sleep(3000);

                    if (Port == 0)
                    {
                        // Same pattern as the IV curve: the test runs on its own thread while this
                        // thread polls TestOver and the port 1 allow flag once a second.
                        Thread SequencerPDSinkCapDelayPort1 = new Thread(() => ((SequenceObjectPDSinkCapabilities)SequenceObj).StartPDSinkCapabilitiesTestPort1());
                        SequencerPDSinkCapDelayPort1.Start();
                        while (!((SequenceObjectPDSinkCapabilities)SequenceObj).TestOver && bSequencerAllowRunPort1)
                        {
                            Thread.Sleep(1000);
                        }
                    }
                    else
                    {
                        Thread SequencerPDSinkCapDelayPort2 = new Thread(() => ((SequenceObjectPDSinkCapabilities)SequenceObj).StartPDSinkCapabilitiesTestPort2());
                        SequencerPDSinkCapDelayPort2.Start();
                        while (!((SequenceObjectPDSinkCapabilities)SequenceObj).TestOver && bSequencerAllowRunPort2)
                        {
                            Thread.Sleep(1000);
                        }
                    }
                    ((SequenceObjectPDSinkCapabilities)SequenceObj).TestOver = true;
                    ((SequenceObjectPDSinkCapabilities)SequenceObj).StopAction();
                }
                else if (SequenceObj.GetType() == typeof(SequenceObjectBatteryCycler))
                {
                    ((SequenceObjectBatteryCycler)SequenceObj).BeginAction();

                    if (Port == 0)
                    {
                        // Battery cycling runs on a separate thread with no timeout here. The
                        // runner waits for as long as the step leaves TestOver false and the port
                        // is still allowed to run.
                        Thread SequencerBatteryCyclerPort1 = new Thread(() => ((SequenceObjectBatteryCycler)SequenceObj).StartBatteryTestPort1());
                        SequencerBatteryCyclerPort1.Start();
                        while (!((SequenceObjectBatteryCycler)SequenceObj).TestOver && bSequencerAllowRunPort1)
                        {
                            Thread.Sleep(1000);
                        }
                    }
                    else
                    {
                        Thread SequencerBatteryCyclerPort2 = new Thread(() => ((SequenceObjectBatteryCycler)SequenceObj).StartBatteryTestPort2());
                        SequencerBatteryCyclerPort2.Start();
                        while (!((SequenceObjectBatteryCycler)SequenceObj).TestOver && bSequencerAllowRunPort2)
                        {
                            Thread.Sleep(1000);
                        }
                    }

                    ((SequenceObjectBatteryCycler)SequenceObj).TestOver = true;
                    ((SequenceObjectBatteryCycler)SequenceObj).StopAction();
                }

                else if (SequenceObj.GetType() == typeof(SequenceObjectCableEMarker))
                {
                    //if a sequence object is of Cable Emarker, and whilst the sequencer is supposed to be running
                    ((SequenceObjectCableEMarker)SequenceObj).BeginAction();

                    // The cable test is started without a port argument, and its wait loop reads
                    // only the port 1 allow flag. This matches the step only ever being placed in
                    // the port 1 list.
                    Thread CableEMarkerModule = new Thread(() => ((SequenceObjectCableEMarker)SequenceObj).StartCableEMarkerTest());
                    CableEMarkerModule.Start();

                    while (!((SequenceObjectCableEMarker)SequenceObj).TestOver)
                    {
                        if (!bSequencerAllowRunPort1)
                            break;

                        Thread.Sleep(1000);
                    }
                    ((SequenceObjectCableEMarker)SequenceObj).TestOver = true;
                    ((SequenceObjectCableEMarker)SequenceObj).StopAction();
                }
                else if (SequenceObj.GetType() == typeof(SequenceObjectPause))
                {
                    //if a sequence object is of Pause, and whilst the sequencer is supposed to be running
                    ((SequenceObjectPause)SequenceObj).BeginAction();
                    // Pause counts in seconds, not minutes: a TimeoutDuration of 30 gives 30000
                    // ms, which is at most 30 one-second slices. The loop also ends early when
                    // bUnpause becomes true or the port's allow flag is cleared.
                    int TimeoutCounter = ((SequenceObjectPause)SequenceObj).TimeoutDuration * 1000;
                    for (int i = 0; i < TimeoutCounter; i += 1000)
                    {
                        // bUnpause is checked before the allow flag and before sleeping, so an
                        // unpause takes effect within one slice.
                        if (((SequenceObjectPause)SequenceObj).bUnpause)
                            break;

                        //as long as the Port1Running bool is true and once 
                        if (Port == 0)
                        {
                            if (!bSequencerAllowRunPort1) break;
                        }
                        else
                        {
                            if (!bSequencerAllowRunPort2) break;
                        }
                        // ReduceSecondFromRemainingDuration is called only after each full second
                        // has been slept, so a pause that is broken off early has counted down
                        // just the seconds that actually passed.
                        Thread.Sleep(1000);
                        ((SequenceObjectPause)SequenceObj).ReduceSecondFromRemainingDuration();
                    }
                    ((SequenceObjectPause)SequenceObj).StopAction();
                }
                else if (SequenceObj.GetType() == typeof(SequenceObjectFivePortSwitch))
                {
                    ((SequenceObjectFivePortSwitch)SequenceObj).BeginAction();
                    // Switch steps have no StopAction and no completion check. A fixed two-second
                    // wait follows the switch before the next step.
                    Thread.Sleep(2000);
                }

                // Checked after every step, so a stop request also skips all steps not yet
                // started. Without this check, each later step would still call BeginAction before
                // its wait loop exited.
                if (Port == 0)
                {
                    if (!bSequencerAllowRunPort1) break;
                }
                else
                {
                    if (!bSequencerAllowRunPort2) break;
                }
            }

            // MessageBox.Show is called from the worker thread and blocks it until dismissed, so
            // the running flag and the disabled buttons are restored only after the user closes
            // this message. The same message appears whether the list finished or was stopped.
            MessageBox.Show("The sequencer run has ended for Port " + (Port + 1).ToString(), "Sequencer Run Completed", MessageBoxButton.OK, MessageBoxImage.Information);
            
            if(Port == 0)
            {
                // Clearing Port1Running restores the run caption, and remove, move and the host's
                // play/stop control are re-enabled through the dispatcher.
                Port1Running = false;
                this.Dispatcher.Invoke(() =>
                {
                    btnRemoveSelectedSequencePort1.IsEnabled = true;
                    btnMoveSequenceUpPort1.IsEnabled = true;
                    btnMoveSequenceDownPort1.IsEnabled = true;
                    MainWrapper.SequencerSetPortOnePlayStopButtonStatus(true);
                });
            }
            else
            {
                Port2Running = false;
                this.Dispatcher.Invoke(() =>
                {
                    btnRemoveSelectedSequencePort2.IsEnabled = true;
                    btnMoveSequenceUpPort2.IsEnabled = true;
                    btnMoveSequenceDownPort2.IsEnabled = true;
                    MainWrapper.SequencerSetPortTwoPlayStopButtonStatus(true);
                });
            }
            // Evaluated again so that the shared add, load and save buttons become usable once
            // more if this port is the one selected.
            AdjustAddTestButtonEnabledStatus();
        }

        /// <summary>
        /// Asks each step of the chosen port's list to validate itself, in order, and stops at the
        /// first failure, returning false; steps after it are not checked. An empty list, or a Port
        /// value other than 0 or 1, returns true, because the flag starts true and no step changes
        /// it.
        /// </summary>
        private bool ValidateSequencer(int Port)
        {
            bool bSequencerObjectSuccessful = true;

            if (Port == 0)
            {
                foreach (SequenceObject SequenceObj in FullSequenceListPort1)
                {
                    bSequencerObjectSuccessful = SequenceObj.Validate();
                    if (!bSequencerObjectSuccessful)
                    {
                        break;
                    }
                }
            }
            else if (Port == 1)
            {
                foreach (SequenceObject SequenceObj in FullSequenceListPort2)
                {
                    bSequencerObjectSuccessful = SequenceObj.Validate();
                    if (!bSequencerObjectSuccessful)
                    {
                        break;
                    }
                }
            }

            if (bSequencerObjectSuccessful)
            {
                //All items in the sequencer list box validated
                return true;
            }
            else
            {
                //There is at least 1 Item in the sequencer list box which does not work
                return false;
            }
        }

        /// <summary>
        /// Writes the allow flag that the worker polls; Port 0 means port 1 and any other value
        /// means port 2. It is set to true before the worker starts, and setting it to false is how
        /// a run is stopped.
        /// </summary>
        private void SetAllowSequencerToRun(int Port, bool value)
        {
            if (Port == 0)
            {
                bSequencerAllowRunPort1 = value;
            }
            else
            {
                bSequencerAllowRunPort2 = value;
            }
        }

        
        /// <summary>
        /// Reports whether the port 1 list holds a Cable E-Marker step, returning true at the first
        /// match and false for an empty list. Only port 1 is searched, because btnAddTest_Click
        /// adds that step to port 1 only.
        /// </summary>
        private Boolean SequenceInPortOneContainsTwoPortTests() {
            ObservableCollection<SequenceObject> FullSequenceList;
            
            FullSequenceList = FullSequenceListPort1;

            foreach (SequenceObject SequenceObj in FullSequenceList) //WITH THE NEED TO SUPPORT 2 port TESTS, WE CAN ONLY ALLOW 2 PORT TESTS ON PORT1
            {
                if (SequenceObj.GetType() == typeof(SequenceObjectCableEMarker)) 
                {
                    return true;
                }
            }
            return false;
        }
        #region Sequencer Buttons

        /// <summary>
        /// This button starts the sequencer for port 1 or stops it
        /// </summary>
        private void btnRunPort1_Click(object sender, RoutedEventArgs e)
        {
            // A port 1 list with a Cable E-Marker step cannot start while port 2 is running. The
            // method returns before the start/stop branch, leaving both ports as they were.
            if(SequenceInPortOneContainsTwoPortTests()) {
                if(bPort2Running) {
                    MessageBox.Show("Unable to run sequence which contains dual port tests while Port 2 is running", "Cannot Run Sequencer", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            
            // Reads the backing field directly. The same button starts or stops the run depending
            // on whether the worker has marked the port as running.
            if (!bPort1Running)
            {
                // Refuses to start while the host window's IsAttach1 is true; the message asks the
                // user to stop the port one test operation first.
                if (!MainWrapper.IsAttach1)
                {
                    MainWrapper.Report1.ResetReport(1, 0);
                    // The allow flag must be true before the thread starts. Otherwise the worker
                    // would see it cleared and break out after the first step.
                    SetAllowSequencerToRun(0, true);
                    // A new thread is created on every start, and the field keeps only the latest
                    // one. Port1Running is set by that thread rather than here, so the caption
                    // changes once the worker begins.
                    SequenceThreadPort1 = new Thread(() => BeginSequenceListRun(0));

                    SequenceThreadPort1.Start();
                }
                else
                {
                    MessageBox.Show("You need to stop the test under Test Operation Port One first before running the sequencer","Cannot Run Sequencer",MessageBoxButton.OK,MessageBoxImage.Information);
                }
            }
            else
            {
                // Stopping only clears the allow flag. The worker notices at its next check, calls
                // StopAction for the current step, shows the end message and then clears
                // Port1Running.
                SetAllowSequencerToRun(0, false);
            }
        }
        
        private void btnRemoveSelectedSequencePort1_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected. Because the list box is bound to the
            // collection, the same index removes the same step. This button is disabled while port
            // 1 runs.
            if (lstboxTestListSequencePort1.SelectedIndex != -1)
            {
                FullSequenceListPort1.RemoveAt(lstboxTestListSequencePort1.SelectedIndex);
            }
        }

        private void btnRemoveSelectedSequencePort2_Click(object sender, RoutedEventArgs e)
        {
            // Port 2 counterpart; the same -1 guard and the same index correspondence apply.
            if (lstboxTestListSequencePort2.SelectedIndex != -1)
            {
                FullSequenceListPort2.RemoveAt(lstboxTestListSequencePort2.SelectedIndex);
            }
        }
        /// <summary>
        /// This button starts the sequencer for port 2 or stops it
        /// </summary>
        private void btnRunPort2_Click(object sender, RoutedEventArgs e)
        {
            // Port 2 may not start while port 1 runs a list that contains a Cable E-Marker step.
            // Because this test runs before the start/stop branch, it applies to both kinds of
            // click.
            if (SequenceInPortOneContainsTwoPortTests()) {
                if(bPort1Running) {
                    MessageBox.Show("Unable to run sequence as Port 1 which contains dual port tests is running", "Cannot Run Sequencer", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            
            if (!bPort2Running)
            {
                // Same IsAttach guard as for port 1, using the host's port 2 flag and report.
                if (!MainWrapper.IsAttach2)
                {
                    MainWrapper.Report2.ResetReport(2, 0);
                    SetAllowSequencerToRun(1, true);
                    // Port argument 1 makes the worker pick FullSequenceListPort2 and the port 2
                    // allow flag.
                    SequenceThreadPort2 = new Thread(() => BeginSequenceListRun(1));

                    SequenceThreadPort2.Start();
                }
                else
                {
                    MessageBox.Show("You need to stop the test under Test Operation Port Two first before running the sequencer", "Cannot Run Sequencer", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                // Clears the port 2 allow flag; the worker winds down at its next check.
                SetAllowSequencerToRun(1, false);
            }
        }

        #endregion
        #region

        /// <summary>
        /// Adds a switch step using the equipment and switch port chosen in the switch combo boxes.
        /// </summary>
        private void btnAddSwitch_Click(object sender, RoutedEventArgs e)
        {
            CreateNewFivePortSwitchSequence();
        }

        private void CreateNewFivePortSwitchSequence()
        {
            // Index 0 is the 'None' entry placed there by ClearSwitchPortCombobox, so nothing is
            // added.
            if (cmbSwitchPortEquipment.SelectedIndex == 0)
                return;

            //This is currently done for one FPS, so no adjustments are done here properly (the fetched number is "just there" in view of multiple FPS)
            int FivePortSwitchEquipmentNumber = Int32.Parse(cmbSwitchPortEquipment.Items[(cmbSwitchPortEquipment.SelectedIndex)].ToString().Replace("Five Port Switch ", ""));
            FivePortSwitchRuntime FivePortSwitch = MainWrapper.GetFivePortSwitchEquipment(FivePortSwitchEquipmentNumber);
            // Switch ports are 1-based while SelectedIndex is 0-based, so the first entry, index
            // 0, becomes port 1.
            Int32 FivePortSwitchPort = cmbSwitchPortSelection.SelectedIndex + 1;

            // A number that matches no equipment gives null from GetFivePortSwitchEquipment, and
            // the step is dropped without a message.
            if (FivePortSwitch == null)
            {
                return;
            }

            // No running check is made here, because the add-switch button is disabled through
            // AdjustAddTestButtonEnabledStatus while the selected port runs. Switch steps take no
            // ReportID and do not advance the ID counter.
            if(cmbPort.SelectedIndex == 0)
            {
                // The title is built from the number and the port, so switch 2 and port 3 give
                // 'Five Port Switch 2 to port 3'.
                FullSequenceListPort1.Add(new SequenceObjectFivePortSwitch()
                {
                    main = MainWrapper,
                    chosenPort = 0,
                    SequenceObjectTitle = "Five Port Switch " + FivePortSwitchEquipmentNumber.ToString() + " to port " + FivePortSwitchPort.ToString(),
                    Equipment = FivePortSwitch,
                    SwitchPort = FivePortSwitchPort
                });
                Port1_Validated = false;
            }
            else
            {
                FullSequenceListPort2.Add(new SequenceObjectFivePortSwitch()
                {
                    main = MainWrapper,
                    chosenPort = 1,
                    SequenceObjectTitle = "Five Port Switch " + FivePortSwitchEquipmentNumber.ToString() + " to port " + FivePortSwitchPort.ToString(),
                    Equipment = FivePortSwitch,
                    SwitchPort = FivePortSwitchPort
                });
                Port2_Validated = false;
            }
        }


        private void btnAddPD_PWRSequence_Click(object sender, RoutedEventArgs e)
        {
            CreateNewPD_PWRSequence();
        }

        private void CreateNewPD_PWRSequence()
        {
            if (cmbPD_PWREquipment.SelectedIndex == 0)
                return;
        }

        #endregion

        #region UI handle for sequenceobject details

        /// <summary>
        /// Shows the selected port 1 step's details in the shared SequencerObjectDetails box, or
        /// clears the box when nothing is selected. Both ports write to the same box, so it shows
        /// whichever list was changed or double-clicked last.
        /// </summary>
        private void PortOneShowDetails() {
            if (lstboxTestListSequencePort1.SelectedIndex != -1 && lstboxTestListSequencePort1.Items.Count > 0)
            {
                SequencerObjectDetails.Text = ((SequenceObject)(lstboxTestListSequencePort1.SelectedItem)).GetSequenceObjectDetails();
            }
            else
            {
                SequencerObjectDetails.Text = "";
            }
        }

        /// <summary>
        /// Port 2 counterpart, writing to the same details box and clearing it when the port 2 list
        /// has no selection.
        /// </summary>
        private void PortTwoShowDetails() {
            if (lstboxTestListSequencePort2.SelectedIndex != -1 && lstboxTestListSequencePort2.Items.Count > 0)
            {
                SequencerObjectDetails.Text = ((SequenceObject)(lstboxTestListSequencePort2.SelectedItem)).GetSequenceObjectDetails();
            }
            else
            {
                SequencerObjectDetails.Text = "";
            }
        }

        #endregion

        /// <summary>
        /// A double-click refreshes the details even when the selection itself did not change, for
        /// example after the other list has overwritten the shared box.
        /// </summary>
        private void lstboxTestListSequencePort1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PortOneShowDetails();
        }

        private void lstboxTestListSequencePort2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PortTwoShowDetails();
        }

        /// <summary>
        /// Fires on every selection change, including a change to no selection, which the -1 check
        /// in PortOneShowDetails handles by clearing the box.
        /// </summary>
        private void lstboxTestListSequencePort1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PortOneShowDetails();
        }

        private void lstboxTestListSequencePort2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PortTwoShowDetails();
        }

        /// <summary>
        /// One handler serves both ports' up buttons and tells them apart by caption. The captions
        /// 'Move Up (Port 1)' and 'Move Up (Port 2)' in the XAML must stay exactly as written, or
        /// the click does nothing.
        /// </summary>
        private void btnMoveSequenceUp_Click(object sender, RoutedEventArgs e)
        {
            Button sender_button = sender as Button;
            if (sender_button.Content.ToString() == "Move Up (Port 1)")
            {
                // Index 0 cannot move up. For a selected index of 2, Move(2, 1) swaps that step
                // with the one above it, and the bound list box follows.
                if (lstboxTestListSequencePort1.SelectedIndex != -1 && lstboxTestListSequencePort1.SelectedIndex != 0)
                {
                    FullSequenceListPort1.Move(lstboxTestListSequencePort1.SelectedIndex, lstboxTestListSequencePort1.SelectedIndex - 1);
                }
            }
            else if (sender_button.Content.ToString() == "Move Up (Port 2)")
            {
                if (lstboxTestListSequencePort2.SelectedIndex != -1 && lstboxTestListSequencePort2.SelectedIndex != 0)
                {
                    FullSequenceListPort2.Move(lstboxTestListSequencePort2.SelectedIndex, lstboxTestListSequencePort2.SelectedIndex - 1);
                }
            }
        }

        /// <summary>
        /// Same caption-based dispatch for the down buttons, using 'Move Down (Port 1)' and 'Move
        /// Down (Port 2)'.
        /// </summary>
        private void btnMoveSequenceDown_Click(object sender, RoutedEventArgs e)
        {
            Button sender_button = sender as Button;
            if (sender_button.Content.ToString() == "Move Down (Port 1)")
            {
                // The last entry cannot move down. With 5 steps and index 4 selected, 4 + 1 < 5 is
                // false and nothing happens, while index 3 would move to 4.
                if (lstboxTestListSequencePort1.SelectedIndex != -1 && lstboxTestListSequencePort1.SelectedIndex + 1 < lstboxTestListSequencePort1.Items.Count)
                {
                    FullSequenceListPort1.Move(lstboxTestListSequencePort1.SelectedIndex, lstboxTestListSequencePort1.SelectedIndex + 1);
                }
            }
            else if (sender_button.Content.ToString() == "Move Down (Port 2)")
            {
                if (lstboxTestListSequencePort2.SelectedIndex != -1 && lstboxTestListSequencePort2.SelectedIndex + 1 < lstboxTestListSequencePort2.Items.Count)
                {
                    FullSequenceListPort2.Move(lstboxTestListSequencePort2.SelectedIndex, lstboxTestListSequencePort2.SelectedIndex + 1);
                }
            }
        }

        /// <summary>
        /// Stores the validation result for port 1. A later add or load clears it again.
        /// </summary>
        private void btnValidateSequencePort1_Click(object sender, RoutedEventArgs e)
        {
            bool ValidateResult = ValidateSequencer(0);

            if (ValidateResult)
            {
                Port1_Validated = true;
            }
            else
            {
                Port1_Validated = false;
            }
        }

        /// <summary>
        /// Stores the validation result for port 2, which a later port 2 add or load clears again.
        /// </summary>
        private void btnValidateSequencePort2_Click(object sender, RoutedEventArgs e)
        {
            bool ValidateResult = ValidateSequencer(1);

            if (ValidateResult)
            {
                Port2_Validated = true;
            }
            else
            {
                Port2_Validated = false;
            }
        }

        #region port selection and enabled/disabled of add buttons

        /// <summary>
        /// Keeps the first eight test entries visible for both ports. From index 8 on, entries are
        /// shown for port 1 and hidden for port 2, except index 11, whose visibility is left as it
        /// is. Positions, not names, decide this, so inserting or reordering entries in cmbTestList
        /// changes which tests port 2 can pick.
        /// </summary>
        private void cmbPort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //empty on launch, since the combobox cmbTestList has not been created yet
            if (cmbTestList == null)
            {
                return;
            }
            else
                for (int i = 0; i < cmbTestList.Items.Count; i++)
                {
                    //check all items for visibility on the port selection changed
                    if (i > 7)
                    {
                        // Items are cast with 'as ListBoxItem'. ComboBoxItem derives from
                        // ListBoxItem, so the entries that btnAddTest_Click reads as ComboBoxItem
                        // pass this cast.
                        ListBoxItem CheckableItem = cmbTestList.Items[i] as ListBoxItem;
                        //if its a port selection of 1 , then set it to visible and do nothing
                        if (cmbPort.SelectedIndex == 0)
                        {
                            CheckableItem.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            //otherwise set it to collapsed if it isn't any of those, as we only want to allow Port 2 tests for that
                            if (i != 11)
                                CheckableItem.Visibility = Visibility.Collapsed;
                        }
                    }
                }

            //set the select item to be the first item in the combobox
            if (cmbTestList.Items.Count > 0)
            {
                // Index 0 is never hidden, so resetting to it avoids leaving a collapsed entry
                // selected after switching to port 2.
                cmbTestList.SelectedIndex = 0;
            }

            //adjust the add test button (Prevented from adding test when playing)
            AdjustAddTestButtonEnabledStatus();
        }

        /// <summary>
        /// Add test, add switch, add PD_PWR, load and save are shared by both ports, so their
        /// enabled state follows whichever port is selected in cmbPort: disabled when that port is
        /// running and enabled otherwise. Dispatcher.Invoke lets the worker call this at the start
        /// and end of a run, and the UI thread call it on a port change.
        /// </summary>
        private void AdjustAddTestButtonEnabledStatus()
        {
            this.Dispatcher.Invoke(() =>
            {
                if (cmbPort.SelectedIndex == 0)
                {
                    if (Port1Running)
                    {
                        btnLoadSequenceRecipes.IsEnabled = false;
                        btnSaveSequenceRecipes.IsEnabled = false;
                        btnAddTest.IsEnabled = false;
                        btnAddSwitch.IsEnabled = false;
                        btnAddPD_PWRSequence.IsEnabled = false;
                    }
                    else
                    {
                        btnLoadSequenceRecipes.IsEnabled = true;
                        btnSaveSequenceRecipes.IsEnabled = true;
                        btnAddTest.IsEnabled = true;
                        btnAddSwitch.IsEnabled = true;
                        btnAddPD_PWRSequence.IsEnabled = true;
                    }
                }
                else
                {
                    if (Port2Running)
                    {
                        btnLoadSequenceRecipes.IsEnabled = false;
                        btnSaveSequenceRecipes.IsEnabled = false;
                        btnAddTest.IsEnabled = false;
                        btnAddSwitch.IsEnabled = false;
                        btnAddPD_PWRSequence.IsEnabled = false;
                    }
                    else
                    {
                        btnLoadSequenceRecipes.IsEnabled = true;
                        btnSaveSequenceRecipes.IsEnabled = true;
                        btnAddTest.IsEnabled = true;
                        btnAddSwitch.IsEnabled = true;
                        btnAddPD_PWRSequence.IsEnabled = true;
                    }
                }
            });
        }
        #endregion

        #region Recipe Loading and Saving
        /// <summary>
        /// Loading is refused while either port is running, because both lists are cleared and
        /// refilled.
        /// </summary>
        private void btnLoadSequenceRecipes_Click(object sender, RoutedEventArgs e)
        {
            if (bPort1Running || bPort2Running)
            {
                MessageBox.Show("You cannot load a recipe while a port is running", "Cannot Load Recipe", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            //create an open file dialog for .seqrec files
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.Title = "Load Sequencer Recipe File";
            openFileDialog1.InitialDirectory = System.Windows.Forms.Application.StartupPath;
            openFileDialog1.Filter = "Fabrikam PSP Sequencer Recipe Files|*.seqrec";
            // Only an OK result continues. Cancelling the file dialog leaves both lists untouched.
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //create a new SaveSequencerClass item named Load
                SaveSequencerClass Load = new SaveSequencerClass();
                //if the file is indeed a .seqrec file
                if (Path.GetExtension(openFileDialog1.FileName) == ".seqrec") {
                    //create a new stream reader
                    using (StreamReader reader = new StreamReader(openFileDialog1.FileName)) {
                        //initialise a serialiser
                        XmlSerializer xmlser = new XmlSerializer(typeof(SaveSequencerClass));

                        //assign the details loaded from the file, as deserialised, and fit it into saved sequencer
                        try {
                            // A read or format failure shows a message and returns before the
                            // lists are cleared, so the current sequence survives a bad file. The
                            // extension test above is an exact, case-sensitive comparison. Any
                            // other extension skips reading and leaves Load as the fresh instance,
                            // yet the steps below still clear both lists.
                            Load = xmlser.Deserialize(reader) as SaveSequencerClass;
                        }
                        catch (Exception) {
                            MessageBox.Show("The selected recipe file could not be read", "Cannot Load Recipe", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }

                //as long as theres no error loading the details
                try {
                    //empty the port 1 and port 2 observable collections
                    FullSequenceListPort1.Clear();
                    // Both lists are cleared inside the try block. Any exception below is caught
                    // at the end with no message, leaving the lists holding whatever steps were
                    // rebuilt before it.
                    FullSequenceListPort2.Clear();

                    // Switch steps are not restored from the file alone. They are rebuilt against
                    // the switches picked in the dialog below, and a variable stays null when
                    // 'None' is chosen or the dialog is not confirmed, which drops every switch
                    // step for that port.
                    FivePortSwitchRuntime FivePortSwitchPort1 = null;
                    FivePortSwitchRuntime FivePortSwitchPort2 = null;
                    
                    //create a new dialog that allows the user to select a FPS to be used for the file
                    SequencerLoadFivePortSwitchDialog FivePortSwitchLoad = new SequencerLoadFivePortSwitchDialog();
                    //for every available FPS, add it to the controls for port 1 and 2
                    for (int i = 0; i < cmbSwitchPortEquipment.Items.Count; i++) {
                        // Both combo boxes receive the same entries as cmbSwitchPortEquipment,
                        // including 'None' at index 0, which is selected by default.
                        FivePortSwitchLoad.cmbSelectedFivePortSwitchPortOne.Items.Add(cmbSwitchPortEquipment.Items[i]);
                        FivePortSwitchLoad.cmbSelectedFivePortSwitchPortOne.SelectedIndex = 0;
                        FivePortSwitchLoad.cmbSelectedFivePortSwitchPortTwo.Items.Add(cmbSwitchPortEquipment.Items[i]);
                        FivePortSwitchLoad.cmbSelectedFivePortSwitchPortTwo.SelectedIndex = 0;
                    }
                    FivePortSwitchLoad.ShowDialog();
                    if (FivePortSwitchLoad.DialogResult == true) //the user clicks the select which FPS its on to output the value
                    {
                        //as long as the selectedIndex of the ComboBox is not "None", the FPS for port 1 will be loaded properly
                        if (FivePortSwitchLoad.cmbSelectedFivePortSwitchPortOne.SelectedIndex != 0)
                        {
                            // Uses the same prefix-stripping parse as
                            // CreateNewFivePortSwitchSequence. A null lookup result leaves port 1
                            // without a switch.
                            int FivePortSwitchPort1EquipNum = Int32.Parse(FivePortSwitchLoad.cmbSelectedFivePortSwitchPortOne.Items[(FivePortSwitchLoad.cmbSelectedFivePortSwitchPortOne.SelectedIndex)].ToString().Replace("Five Port Switch ", ""));
                            FivePortSwitchPort1 = MainWrapper.GetFivePortSwitchEquipment(FivePortSwitchPort1EquipNum);
                        }
                        //as long as the selectedIndex of the ComboBox is not "None", the FPS for port 2 will be loaded properly
                        if (FivePortSwitchLoad.cmbSelectedFivePortSwitchPortTwo.SelectedIndex != 0) {
                            int FivePortSwitchPort2EquipNum = Int32.Parse(FivePortSwitchLoad.cmbSelectedFivePortSwitchPortTwo.Items[(FivePortSwitchLoad.cmbSelectedFivePortSwitchPortTwo.SelectedIndex)].ToString().Replace("Five Port Switch ", ""));
                            FivePortSwitchPort2 = MainWrapper.GetFivePortSwitchEquipment(FivePortSwitchPort2EquipNum);
                        }
                    }
                    
                    //for every item in the sequencelist of port1, check if it exists, and assign to the new observable collection.
                    //For FPS objects, it requires some additional controlls further
                    foreach (SequenceObject SequenceObj in Load.FullSequenceListPort1)
                    {
                        // Each loaded step is rebuilt rather than added as read. It gets the host
                        // window, this port's chosenPort and a fresh ReportID from the running
                        // counter, while its settings come from the file. The ReportID and
                        // chosenPort stored in the file are not read.
                        if (SequenceObj.GetType() == typeof(SequenceObjectPortAsSource))
                        {
                            SequenceObjectPortAsSource pas = (SequenceObjectPortAsSource)SequenceObj;
                            FullSequenceListPort1.Add(new SequenceObjectPortAsSource() { main = MainWrapper, chosenPort = 0, ReportID = Port1ID, SequenceObjectTitle = pas.SequenceObjectTitle, DUTFileLocation = pas.DUTFileLocation, TimeoutDuration = pas.TimeoutDuration });
                            Port1_Validated = false;
                            Port1ID++;
                        }

                        else if (SequenceObj.GetType() == typeof(SequenceObjectPortAsSourceEmulator))
                        {
                            SequenceObjectPortAsSourceEmulator pasEmulator = (SequenceObjectPortAsSourceEmulator)SequenceObj;

                            // Emulator settings are looked up again by device name, so only the
                            // name, title and timeout come from the file. A name that the dialog
                            // does not return settings for gives null, and the step is left out
                            // without notice.
                            SequencerCreationDialog.SequenceCreationSettings pasSettings = SequenceDialog.GetSourceDeviceFromEmulatorBasedOnName(pasEmulator.DeviceName);
                            if (pasSettings != null)
                            {
                                FullSequenceListPort1.Add(new SequenceObjectPortAsSourceEmulator()
                                {
                                    main = MainWrapper,
                                    chosenPort = 0,
                                    ReportID = Port1ID,
                                    SequenceObjectTitle = pasEmulator.SequenceObjectTitle,
                                    DeviceName = pasEmulator.DeviceName,
                                    AcceptedPDOs = pasSettings.PortAsSourceEmulatorAcceptedPDOs,
                                    SinkCaps = pasSettings.PortAsSourceEmulatorSinkCaps,
                                    VDM = pasSettings.PortAsSourceEmulatorVDMSource,
                                    TimeoutDuration = pasEmulator.TimeoutDuration
                                });
                                Port1_Validated = false;
                                Port1ID++;
                            }
                        }
                        else if (SequenceObj.GetType() == typeof(SequenceObjectPortAsSink))
                        {
                            SequenceObjectPortAsSink pak = (SequenceObjectPortAsSink)SequenceObj;
                            FullSequenceListPort1.Add(new SequenceObjectPortAsSink() {
                                main = MainWrapper,
                                chosenPort = 0,
                                ReportID = Port1ID,
                                SequenceObjectTitle = pak.SequenceObjectTitle,
                                PDOChoice = pak.PDOChoice,
                                PPS = pak.PPS,
                                TimeoutDuration = pak.TimeoutDuration,
                                PreferredVBUSCurrent = pak.PreferredVBUSCurrent,
                                updatePDOPPSList = pak.updatePDOPPSList
                            });
                            Port1_Validated = false;
                            Port1ID++;
                        }
                        else if (SequenceObj.GetType() == typeof(SequenceObjectPortAsSinkEmulator))
                        {
                            SequenceObjectPortAsSinkEmulator pakEmulator = (SequenceObjectPortAsSinkEmulator)SequenceObj;
                            // Same name lookup for sink emulator devices. Accepted PDOs, sink
                            // PDOs, sink capabilities and VDM come from the lookup; the PDO
                            // choice, current, timeout and update list come from the file.
                            SequencerCreationDialog.SequenceCreationSettings pakSettings = SequenceDialog.GetSinkDeviceFromEmulatorBasedOnName(pakEmulator.DeviceName);
                            if(pakSettings != null)
                            {
                                FullSequenceListPort1.Add(new SequenceObjectPortAsSinkEmulator()
                                {
                                    main = MainWrapper,
                                    chosenPort = 0,
                                    ReportID = Port1ID,
                                    SequenceObjectTitle = pakEmulator.SequenceObjectTitle,
                                    PDOChoice = pakEmulator.PDOChoice,
                                    TimeoutDuration = pakEmulator.TimeoutDuration,
                                    PreferredVBUSCurrent = pakEmulator.PreferredVBUSCurrent,
                                    DeviceName = pakEmulator.DeviceName,
                                    AcceptedPDOs = pakSettings.PortAsSinkEmulatorAcceptedPDOs,
                                    SinkPDOs = pakSettings.PortAsSinkEmulatorSinkPDOs,
                                    SinkCaps = pakSettings.PortAsSinkEmulatorSinkCaps,
                                    VDM = pakSettings.PortAsSinkEmulatorVDMSource,
                                    updatePDOPPSList = pakEmulator.updatePDOPPSList
                                });
                                Port1_Validated = false;
                                Port1ID++;
                            }
                        }
                        else if (SequenceObj.GetType() == typeof(SequenceObjectIVCurve))
                        {
                            SequenceObjectIVCurve ivcurve = (SequenceObjectIVCurve)SequenceObj;
                            FullSequenceListPort1.Add(new SequenceObjectIVCurve()
                            {
                                main = MainWrapper,
                                chosenPort = 0,
                                ReportID = Port1ID,
                                SequenceObjectTitle = ivcurve.SequenceObjectTitle,
                                OCPTrigger = ivcurve.OCPTrigger,
                                FastStep = ivcurve.FastStep,
                                SlowStep = ivcurve.SlowStep,
                                Delay = ivcurve.Delay
                            });
                            Port1_Validated = false;
                            Port1ID++;
                        }
                        else if (SequenceObj.GetType() == typeof(SequenceObjectPDSinkCapabilities))
                        {
                            SequenceObjectPDSinkCapabilities pdsinkcap = (SequenceObjectPDSinkCapabilities)SequenceObj;
                            FullSequenceListPort1.Add(new SequenceObjectPDSinkCapabilities()
                            {
                                main = MainWrapper,
                                chosenPort = 0,
                                ReportID = Port1ID,
                                SequenceObjectTitle = pdsinkcap.SequenceObjectTitle,
                                selectedPDSinkCaps = pdsinkcap.selectedPDSinkCaps,
                                Delay = pdsinkcap.Delay
                            });
                            Port1_Validated = false;
                            Port1ID++;
                        }
                        else if (SequenceObj.GetType() == typeof(SequenceObjectBatteryCycler))
                        {
                            SequenceObjectBatteryCycler battCycler = (SequenceObjectBatteryCycler)SequenceObj;
                            FullSequenceListPort1.Add(new SequenceObjectBatteryCycler()
                            {
                                main = MainWrapper,
                                chosenPort = 0,
                                ReportID = Port1ID,
                                SequenceObjectTitle = battCycler.SequenceObjectTitle,
                                bCycleChangeIsCurrent = battCycler.bCycleChangeIsCurrent,
                                bCycleCountChargeFirst = battCycler.bCycleCountChargeFirst,
                                CycleCurrent = battCycler.CycleCurrent,
                                CycleCount = battCycler.CycleCount,
                                CycleHours = battCycler.CycleHours,
                                CycleMinutes = battCycler.CycleMinutes,
                                CycleSeconds = battCycler.CycleSeconds
                            });
                            Port1_Validated = false;
                            Port1ID++;
                        }
                        else if (SequenceObj.GetType() == typeof(SequenceObjectCableEMarker))
                        {
                            SequenceObjectCableEMarker cableEmarker = (SequenceObjectCableEMarker)SequenceObj;
                            FullSequenceListPort1.Add(new SequenceObjectCableEMarker()
                            {
                                main = MainWrapper,
                                chosenPort = 0,
                                ReportID = Port1ID,
                                SequenceObjectTitle = cableEmarker.SequenceObjectTitle
                            });
                            Port1_Validated = false;
                            Port1ID++;
                        }
                        else if (SequenceObj.GetType() == typeof(SequenceObjectFivePortSwitch))
                        {
                            // Uses the switch chosen for port 1 in the dialog, not the one that
                            // was saved. The title is rebuilt from that switch's ID and the saved
                            // switch port, so ID 1 and port 4 give 'Five Port Switch 1 to port 4'.
                            if(FivePortSwitchPort1 != null)
                            {
                                SequenceObjectFivePortSwitch FivePortSwitch = (SequenceObjectFivePortSwitch)SequenceObj;
                                FullSequenceListPort1.Add(new SequenceObjectFivePortSwitch()
                                {
                                    main = MainWrapper,
                                    chosenPort = 0,
                                    SequenceObjectTitle = "Five Port Switch " + FivePortSwitchPort1.ID.ToString() + " to port " + FivePortSwitch.SwitchPort.ToString(),
                                    Equipment = FivePortSwitchPort1,
                                    SwitchPort = FivePortSwitch.SwitchPort
                                });
                                Port1_Validated = false;
                            }
                        }
                        else if (SequenceObj.GetType() == typeof(SequenceObjectPause))
                        {
                            SequenceObjectPause pause = (SequenceObjectPause)SequenceObj;
                            FullSequenceListPort1.Add(new SequenceObjectPause()
                            {
                                main = MainWrapper,
                                chosenPort = 0,
                                ReportID = Port1ID,
                                SequenceObjectTitle = pause.SequenceObjectTitle,
                                PauseReason = pause.PauseReason,
                                TimeoutDuration = pause.TimeoutDuration
                            });
                            Port1_Validated = false;
                            Port1ID++;
                        }
                    }

                    //same as for port 1
                    foreach (SequenceObject SequenceObj in Load.FullSequenceListPort2)
                    {
                        // Mirrors the port 1 loop with chosenPort 1 and Port2ID. It has no Cable
                        // E-Marker branch, so such a step in the port 2 data is not restored, in
                        // line with that test only being added on port 1.
                        if (SequenceObj.GetType() == typeof(SequenceObjectPortAsSource))
                        {
                            SequenceObjectPortAsSource pas = (SequenceObjectPortAsSource)SequenceObj;
                            FullSequenceListPort2.Add(new SequenceObjectPortAsSource() { main = MainWrapper, chosenPort = 1, ReportID = Port2ID, SequenceObjectTitle = pas.SequenceObjectTitle, DUTFileLocation = pas.DUTFileLocation, TimeoutDuration = pas.TimeoutDuration });
                            Port2_Validated = false;
                            Port2ID++;
                        }

                        else if (SequenceObj.GetType() == typeof(SequenceObjectPortAsSourceEmulator))
                        {
                            SequenceObjectPortAsSourceEmulator pasEmulator = (SequenceObjectPortAsSourceEmulator)SequenceObj;

                            SequencerCreationDialog.SequenceCreationSettings pasSettings = SequenceDialog.GetSourceDeviceFromEmulatorBasedOnName(pasEmulator.DeviceName);
                            if (pasSettings != null)
                            {
                                FullSequenceListPort2.Add(new SequenceObjectPortAsSourceEmulator()
                                {
                                    main = MainWrapper,
                                    chosenPort = 1,
                                    ReportID = Port2ID,
                                    SequenceObjectTitle = pasEmulator.SequenceObjectTitle,
                                    DeviceName = pasEmulator.DeviceName,
                                    AcceptedPDOs = pasSettings.PortAsSourceEmulatorAcceptedPDOs,
                                    SinkCaps = pasSettings.PortAsSourceEmulatorSinkCaps,
                                    VDM = pasSettings.PortAsSourceEmulatorVDMSource,
                                    TimeoutDuration = pasEmulator.TimeoutDuration
                                });
                                Port2_Validated = false;
                                Port2ID++;
                            }
                        }

                        else if (SequenceObj.GetType() == typeof(SequenceObjectPortAsSink))
                        {
                            SequenceObjectPortAsSink pak = (SequenceObjectPortAsSink)SequenceObj;
                            FullSequenceListPort2.Add(new SequenceObjectPortAsSink()
                            {
                                main = MainWrapper,
                                chosenPort = 1,
                                ReportID = Port2ID,
                                SequenceObjectTitle = pak.SequenceObjectTitle,
                                PDOChoice = pak.PDOChoice,
                                PPS = pak.PPS,
                                TimeoutDuration = pak.TimeoutDuration,
                                PreferredVBUSCurrent = pak.PreferredVBUSCurrent,
                                updatePDOPPSList = pak.updatePDOPPSList
                            });
                            Port2_Validated = false;
                            Port2ID++;
                        }
                        else if (SequenceObj.GetType() == typeof(SequenceObjectPortAsSinkEmulator))
                        {
                            SequenceObjectPortAsSinkEmulator pakEmulator = (SequenceObjectPortAsSinkEmulator)SequenceObj;
                            SequencerCreationDialog.SequenceCreationSettings pakSettings = SequenceDialog.GetSinkDeviceFromEmulatorBasedOnName(pakEmulator.DeviceName);
                            if (pakSettings != null)
                            {
                                FullSequenceListPort2.Add(new SequenceObjectPortAsSinkEmulator()
                                {
                                    main = MainWrapper,
                                    chosenPort = 1,
                                    ReportID = Port2ID,
                                    SequenceObjectTitle = pakEmulator.SequenceObjectTitle,
                                    PDOChoice = pakEmulator.PDOChoice,
                                    TimeoutDuration = pakEmulator.TimeoutDuration,
                                    PreferredVBUSCurrent = pakEmulator.PreferredVBUSCurrent,
                                    DeviceName = pakEmulator.DeviceName,
                                    AcceptedPDOs = pakSettings.PortAsSinkEmulatorAcceptedPDOs,
                                    SinkPDOs = pakSettings.PortAsSinkEmulatorSinkPDOs,
                                    SinkCaps = pakSettings.PortAsSinkEmulatorSinkCaps,
                                    VDM = pakSettings.PortAsSinkEmulatorVDMSource,
                                    updatePDOPPSList = pakEmulator.updatePDOPPSList
                                });
                                Port2_Validated = false;
                                Port2ID++;
                            }
                        }
                        else if (SequenceObj.GetType() == typeof(SequenceObjectIVCurve))
                        {
                            SequenceObjectIVCurve ivcurve = (SequenceObjectIVCurve)SequenceObj;
                            FullSequenceListPort2.Add(new SequenceObjectIVCurve()
                            {
                                main = MainWrapper,
                                chosenPort = 1,
                                ReportID = Port2ID,
                                SequenceObjectTitle = ivcurve.SequenceObjectTitle,
                                OCPTrigger = ivcurve.OCPTrigger,
                                FastStep = ivcurve.FastStep,
                                SlowStep = ivcurve.SlowStep,
                                Delay = ivcurve.Delay
                            });
                            Port2_Validated = false;
                            Port2ID++;
                        }
                        else if (SequenceObj.GetType() == typeof(SequenceObjectPDSinkCapabilities))
                        {
                            SequenceObjectPDSinkCapabilities pdsinkcap = (SequenceObjectPDSinkCapabilities)SequenceObj;
                            FullSequenceListPort2.Add(new SequenceObjectPDSinkCapabilities()
                            {
                                main = MainWrapper,
                                chosenPort = 1,
                                ReportID = Port2ID,
                                SequenceObjectTitle = pdsinkcap.SequenceObjectTitle,
                                selectedPDSinkCaps = pdsinkcap.selectedPDSinkCaps,
                                Delay = pdsinkcap.Delay
                            });
                            Port2_Validated = false;
                            Port2ID++;
                        }
                        else if (SequenceObj.GetType() == typeof(SequenceObjectBatteryCycler))
                        {
                            SequenceObjectBatteryCycler battCycler = (SequenceObjectBatteryCycler)SequenceObj;
                            FullSequenceListPort2.Add(new SequenceObjectBatteryCycler()
                            {
                                main = MainWrapper,
                                chosenPort = 1,
                                ReportID = Port2ID,
                                SequenceObjectTitle = battCycler.SequenceObjectTitle,
                                bCycleChangeIsCurrent = battCycler.bCycleChangeIsCurrent,
                                bCycleCountChargeFirst = battCycler.bCycleCountChargeFirst,
                                CycleCurrent = battCycler.CycleCurrent,
                                CycleCount = battCycler.CycleCount,
                                CycleHours = battCycler.CycleHours,
                                CycleMinutes = battCycler.CycleMinutes,
                                CycleSeconds = battCycler.CycleSeconds
                            });
                            Port2_Validated = false;
                            Port2ID++;
                        }
                        else if (SequenceObj.GetType() == typeof(SequenceObjectFivePortSwitch))
                        {
                            // Uses the switch picked for port 2, independently of the choice made
                            // for port 1.
                            if (FivePortSwitchPort2 != null)
                            {
                                SequenceObjectFivePortSwitch FivePortSwitch = (SequenceObjectFivePortSwitch)SequenceObj;
                                FullSequenceListPort2.Add(new SequenceObjectFivePortSwitch()
                                {
                                    main = MainWrapper,
                                    chosenPort = 1,
                                    SequenceObjectTitle = "Five Port Switch " + FivePortSwitchPort2.ID.ToString() + " to port " + FivePortSwitch.SwitchPort.ToString(),
                                    Equipment = FivePortSwitchPort2,
                                    SwitchPort = FivePortSwitch.SwitchPort
                                });
                                Port2_Validated = false;
                            }
                        }
                        else if (SequenceObj.GetType() == typeof(SequenceObjectPause))
                        {
                            SequenceObjectPause pause = (SequenceObjectPause)SequenceObj;
                            FullSequenceListPort2.Add(new SequenceObjectPause()
                            {
                                main = MainWrapper,
                                chosenPort = 1,
                                ReportID = Port2ID,
                                SequenceObjectTitle = pause.SequenceObjectTitle,
                                PauseReason = pause.PauseReason,
                                TimeoutDuration = pause.TimeoutDuration
                            });
                            Port2_Validated = false;
                            Port2ID++;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Writes both lists to a .seqrec file as XML through XmlSerializer over
        /// SaveSequencerClass, the same type the load handler deserialises. The StreamWriter
        /// creates the file or overwrites an existing one at the chosen path.
        /// </summary>
        private void btnSaveSequenceRecipes_Click(object sender, RoutedEventArgs e)
        {
            //create a new savefiledialog
            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog1.Title = "Save Sequencer Recipe";
            saveFileDialog1.InitialDirectory = System.Windows.Forms.Application.StartupPath;
            saveFileDialog1.Filter = "Fabrikam PSP Sequencer Recipe Files|*.seqrec";
            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //create a new sequencer object
                SaveSequencerClass SaveSequencer = new SaveSequencerClass();
                // The file holds the steps of both lists in their current order, which is the
                // order the runner and the loader will use.
                SaveSequencer.FullSequenceListPort1 = FullSequenceListPort1;
                SaveSequencer.FullSequenceListPort2 = FullSequenceListPort2;

                //create a new streamwriter to save the contents to file, with the filename as provided by the savefiledialog
                using (StreamWriter writer = new StreamWriter(saveFileDialog1.FileName)) {
                    //initialise a serialiser
                    XmlSerializer xmlser = new XmlSerializer(typeof(SaveSequencerClass));
                    //serialise the savesequencer object into xml using the streamwriter
                    xmlser.Serialize(writer, SaveSequencer);
                }
            }
        }
        #endregion
    }
}
