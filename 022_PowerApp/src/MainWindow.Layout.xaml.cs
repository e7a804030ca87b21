/*
 * Builds the main window's whole control tree in code and wires each control's events to handler
 * methods of the window. InitializeComponent adds eight tabs in a fixed order and calls one Build
 * method per tab. Each Build method creates its controls inside nested initializers and stores
 * them in the internal fields as it goes, so a field is filled only once its Build call has run.
 * AddTo stacks children into auto-height grid rows, AddOverlay lays a cover over a grid's rows,
 * and the small factory helpers each attach one handler. The mode name array fills both the Run
 * tab's port combo boxes and the Results tab's report combo boxes, so its order ties their indices
 * together.
 */
using System;
using System.Linq;
using System.Drawing.Printing;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.IO.Ports;
using InteractiveDataDisplay.WPF;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using ListBox = System.Windows.Controls.ListBox;
using DataGridCell = System.Windows.Controls.DataGridCell;
using Button = System.Windows.Controls.Button;
using Label = System.Windows.Controls.Label;
using ComboBox = System.Windows.Controls.ComboBox;
using CheckBox = System.Windows.Controls.CheckBox;
using RadioButton = System.Windows.Controls.RadioButton;
using TabControl = System.Windows.Controls.TabControl;
using DataGrid = System.Windows.Controls.DataGrid;
using Menu = System.Windows.Controls.Menu;
using MenuItem = System.Windows.Controls.MenuItem;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Panel = System.Windows.Controls.Panel;
using Image = System.Windows.Controls.Image;
using PowerApp.EmulatorModules;
using System.Windows.Forms;
using System.Windows.Threading;

namespace PowerApp
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Root tab host, placed in the last of the three rows of the window's content grid, under
        /// the title label and the main menu. SelectionChanged is a bubbling routed event, so
        /// besides tab switches its handler also receives selection changes raised by selectors
        /// nested inside its tabs unless they are marked handled. These include the port and report
        /// combo boxes, the per-port tab controls, the message list boxes and the equipment grid.
        /// e.OriginalSource tells them apart.
        /// </summary>
        internal TabControl MainTabControl;

        // Connect tab
        internal TabItem tabConnect;
        /// <summary>
        /// Parent panel of the trace capture pair. Neither radio button sets a GroupName, so WPF
        /// makes them mutually exclusive because they share this parent. The EPR, negotiation and
        /// cable panels below group their radios the same way.
        /// </summary>
        internal StackPanel rdoGroupPDTraceCapture;
        internal RadioButton rdoTraceCaptureDisallow;
        internal RadioButton rdoTraceCaptureAllow;
        internal StackPanel rdoGroupEPRMode;
        internal RadioButton rdoEPRModeDisabled;
        internal RadioButton rdoEPRModeEnabled;
        internal Button btnConnect;
        internal Button btnShowPlot;
        internal Button btnSniffer;
        internal Button btnReboot;
        internal Label lblMessage;
        internal ComboBox txtIP;
        internal Grid grdNegotiationType;
        internal RadioButton rdoNegotiationPD;
        internal RadioButton rdoNegotiationQC;
        /// <summary>
        /// Holds two inner stack panels, each its own radio group. The Normal/BRIVATRACable choice
        /// and the 3A/5A choice are therefore made independently of each other and of port 2's
        /// grid.
        /// </summary>
        internal Grid grdPort1Cable;
        internal RadioButton rdoPort1Normal;
        internal RadioButton rdoPort1BRIVATRACable;
        internal RadioButton rdoPort1BRIVATRACable3A;
        internal RadioButton rdoPort1BRIVATRACable5A;
        internal Grid grdPort2Cable;
        internal RadioButton rdoPort2Normal;
        internal RadioButton rdoPort2BRIVATRACable;
        internal RadioButton rdoPort2BRIVATRACable3A;
        internal RadioButton rdoPort2BRIVATRACable5A;
        internal Grid grdPowerSupplySettings;
        internal TextBox txtPowerMeterIP;

        // Global settings tab
        internal TabItem tabGlobalSettings;
        internal Grid grdGlobalSettings;
        /// <summary>
        /// Sole child of grdGlobalSettings, created inline when InitializeComponent adds the Global
        /// settings tab.
        /// </summary>
        internal PowerApp.MainSettings.MainSettingsPage GlobalSettings;

        // Equipment settings tab
        internal TabItem tabSettings;
        /// <summary>
        /// The tab holding this grid starts collapsed and disabled; its SelectionChanged handler is
        /// attached in BuildEquipmentTab before any items exist.
        /// </summary>
        internal DataGrid DataGridEquipmentList;
        internal Button btnShowStandaloneGraph;
        internal Button btnAddEquipment;
        internal Button btnDeleteEquipment;
        internal StackPanel pnlEquipmentSetting;

        // Test case tab
        internal TabItem tabTestCase;
        internal Grid grdTestCase;
        internal Button btnPortAsSource;
        internal Button btnPortAsSink;
        internal Button btnITestVCurve;
        internal Button btnTestPowerEfficiency;
        internal Button btnSinkCap;
        internal Button btnTestBattery;
        internal Button btnTestMultiPort;
        internal Button btnTestHub;
        internal Button btnTestCable;
        internal Button btnSnifferMode;
        internal Button btnSimulateAttachDetachFlip;

        // Run tab
        internal TabItem tabRun;
        internal Grid grdRun;

        // Port 1
        internal Border pnlPort1;
        internal Grid gridPort1Holder;
        internal Grid gridSaveReport1Overlay;
        internal Grid Port1_SelectionHolder;
        internal ComboBox cboPort1;
        /// <summary>
        /// Points at the item at index 3 of cboPort1, taken by position in BuildPort1Panel. It
        /// starts disabled together with the Power Efficiency test button.
        /// </summary>
        internal ComboBoxItem cmbTestPowerEfficiency1;
        /// <summary>
        /// Item at index 9 of cboPort1. Port 2's combo box has no sniffer entry, so this field has
        /// no port 2 counterpart.
        /// </summary>
        internal ComboBoxItem cmbTestSnifferMode1;
        internal Label Port1TestTimerDurationLabel;
        internal Grid Port1_SettingHolder;
        internal Grid grdSetVbusVoltage1;
        internal Label lblSetVbusVoltage1;
        internal TextBox txtSetVbusVoltage1;
        internal Slider sldSetVbusVoltage1;
        internal Grid grdSetVbusCurrent1;
        internal Label lblSetVbusCurrent1;
        internal TextBox txtSetVbusCurrent1;
        internal Slider sldSetVbusCurrent1;
        internal Grid grdIvCurveCurrentStep1;
        internal TextBox txtIvCurveFastStep1;
        internal TextBox txtIvCurveSlowStep1;
        internal TextBox txtIvCurveDelay1;
        internal Slider sldIvCurveFastStep1;
        internal Slider sldIvCurveSlowStep1;
        internal Slider sldIvCurveDelay1;
        internal StackPanel grdSetDelay1;
        internal Label lblSetDelay1;
        internal TextBox txtSetDelay1;
        internal Label lblSetDelay1s;
        internal Slider sldSetDelay1;
        internal TabControl tabPort1;
        internal TabItem tabPort1AsSource;
        internal Grid Port1Source;
        internal TabItem tabPort1AsSink;
        internal Grid Port1Sink;
        internal TabItem tabIVCurve1;
        internal Grid grdIVCurve1;
        internal TabItem tabBatteryTest1;
        internal Grid grdBattery1;
        internal TabItem tabSimulateAttachDetachFlip1;
        internal Grid grdSimulateAttachDetachFlip1;
        internal Button btnAttach1;
        internal Button btnManual1;
        /// <summary>
        /// Built by BuildPort2Panel as a plain Button, though it is declared with the port 1
        /// fields. InitializeComponent gives it its starting text together with btnManual1.
        /// </summary>
        internal Button btnManual2;
        internal Button btnRequestNewAPDO1;
        internal TabItem tabPlot1;
        internal Grid Port1GridGraph;
        /// <summary>
        /// Plot control from InteractiveDataDisplay.WPF, the only child of the port 1 plot tab's
        /// grid.
        /// </summary>
        internal Graph chrt1;
        internal TabItem tabFullMessage1;
        internal ListBox lstFullMessage1;
        internal Button btnSavePDMessagePort1;
        /// <summary>
        /// Fifth of the six link blocks under port 1's tab control, and the only one kept in a
        /// field.
        /// </summary>
        internal TextBlock Import_Port1;
        internal TabControl Port1TabControl;
        internal TabItem pnlPort1Run;
        internal Button btnSub1;
        internal Button btnStartStopTest1;
        /// <summary>
        /// The whole content of btnStartStopTest1. No Source is set in this file.
        /// </summary>
        internal Image btnImage1;
        internal StackPanel PortOneGraphPointsPanel;
        internal StackPanel pnlVoltagePort1;
        internal Border pnlVoltageValuePort1;
        internal Label txtVoltagePort1;
        internal StackPanel pnlCurrentPort1;
        internal Border pnlCurrentValuePort1;
        internal Label txtCurrentPort1;
        internal StackPanel pnlPowerPort1;
        internal Border pnlPowerValuePort1;
        internal Label txtPowerPort1;
        internal StackPanel pnlDPlusPort1;
        internal Border pnlDPlusValuePort1;
        internal Label txtDPlusPort1;
        internal StackPanel pnlDMinusPort1;
        internal Border pnlDMinusValuePort1;
        internal Label txtDMinusPort1;
        internal Label lblVbusValue1;
        internal Label lblStatus1;
        internal TextBlock statusPort1;
        /// <summary>
        /// Cover laid over the whole port 1 area in the Run tab. It is added after the panel, so it
        /// is drawn above it.
        /// </summary>
        internal Border pnlPort1Cover;

        // Port 2
        internal Border pnlPort2;
        internal Grid gridPort2Holder;
        internal Grid gridSaveReport2Overlay;
        internal Grid Port2_SelectionHolder;
        internal Label Port2TestTimerDurationLabel;
        internal ComboBox cboPort2;
        internal ComboBoxItem cmbTestPowerEfficiency2;
        internal Grid Port2_SettingHolder;
        internal Grid grdSetVbusVoltage2;
        internal Label lblSetVbusVoltage2;
        internal TextBox txtSetVbusVoltage2;
        internal Slider sldSetVbusVoltage2;
        internal Grid grdSetVbusCurrent2;
        internal Label lblSetVbusCurrent2;
        internal TextBox txtSetVbusCurrent2;
        internal Slider sldSetVbusCurrent2;
        internal Grid grdIvCurveCurrentStep2;
        internal TextBox txtIvCurveFastStep2;
        internal TextBox txtIvCurveSlowStep2;
        internal TextBox txtIvCurveDelay2;
        internal Slider sldIvCurveFastStep2;
        internal Slider sldIvCurveSlowStep2;
        internal Slider sldIvCurveDelay2;
        internal StackPanel grdSetDelay2;
        internal Label lblSetDelay2;
        internal TextBox txtSetDelay2;
        internal Label lblSetDelay2s;
        internal Slider sldSetDelay2;
        internal TabControl tabPort2;
        internal TabItem tabPort2AsSource;
        internal Grid Port2Source;
        internal TabItem tabPort2AsSink;
        internal Grid Port2Sink;
        internal TabItem tabIVCurve2;
        internal Grid grdIVCurve2;
        internal TabItem tabBatteryTest2;
        internal Grid grdBattery2;
        internal TabItem tabSimulateAttachDetachFlip2;
        internal Grid grdSimulateAttachDetachFlip2;
        internal Button btnAttach2;
        internal Button btnRequestNewAPDO2;
        internal TabItem tabPlot2;
        internal Grid Port2GridGraph;
        internal Graph chrt2;
        internal TabItem tabFullMessage2;
        internal ListBox lstFullMessage2;
        internal Button btnSavePDMessagePort2;
        internal TextBlock Import_Port2;
        internal TabControl Port2TabControl;
        internal TabItem pnlPort2Run;
        internal Button btnSub2;
        internal Button btnStartStopTest2;
        internal Image btnImage2;
        internal StackPanel PortTwoGraphPointsPanel;
        internal StackPanel pnlVoltagePort2;
        internal Border pnlVoltageValuePort2;
        internal Label txtVoltagePort2;
        internal StackPanel pnlCurrentPort2;
        internal Border pnlCurrentValuePort2;
        internal Label txtCurrentPort2;
        internal StackPanel pnlPowerPort2;
        internal Border pnlPowerValuePort2;
        internal Label txtPowerPort2;
        internal Label lblVbusValue2;
        internal Label lblStatus2;
        internal TextBlock statusPort2;
        internal Border pnlPort2Cover;
        /// <summary>
        /// Third row of grdRun, below the two port areas.
        /// </summary>
        internal Border bdrConfig;

        // Sequencer and emulator tabs
        internal TabItem tabSequencer;
        internal Grid grdSequencer;
        /// <summary>
        /// The only child of grdSequencer; its tab starts disabled.
        /// </summary>
        internal PowerApp.SequencerModules.Sequencer Sequencer;
        internal TabItem tabEmulator;
        internal Grid grdEmulator;
        /// <summary>
        /// The only child of grdEmulator; its tab starts both collapsed and disabled.
        /// </summary>
        internal PowerApp.EmulatorModules.Emulator Emulator;

        // Results tab
        internal TabItem tabResults;
        internal StackPanel Port1Report;
        /// <summary>
        /// Spans report 1's single-row grid and is drawn above Port1Report.
        /// </summary>
        internal Grid Port1GeneratingReportOverlay;
        internal StackPanel Port2Report;
        internal Grid Port2GeneratingReportOverlay;
        /// <summary>
        /// Holds one CheckBox per port 1 mode rather than ComboBoxItems; see BuildResultsTab.
        /// </summary>
        internal ComboBox cboPort1r;
        internal ComboBox cboPort2r;
        internal Button btnSavePortOneReport;
        internal Button btnResetReport1;
        internal Button btnOpenFolder;
        internal Button btnSavePortTwoReport;
        internal Button btnResetReport2;

        /// <summary>
        /// Top row of the window's content grid, above the main menu.
        /// </summary>
        internal Label lblTitle;
        /// <summary>
        /// First item of the Plot menu and the only main-menu item kept in a field.
        /// </summary>
        internal MenuItem ctxMenuAdvancedPlot;

        /// <summary>
        /// Builds all eight tabs, sets the starting state, and then makes the finished tree the
        /// window's Content. The Build methods fill the fields, so the starting-state lines must
        /// stay after every Build call; moved above them, they would dereference null fields and
        /// throw NullReferenceException. The tabs take indices in MainTabControl.Items in the order
        /// they are added: Connect 0, Global settings 1, Equipment 2, Test case 3, Run 4, Sequencer
        /// 5, Emulator 6, Results 7. Reordering the Add calls shifts these indices.
        /// </summary>
        private void InitializeComponent()
        {
            MainTabControl = new TabControl();
            MainTabControl.Items.Add(BuildConnectTab());
            MainTabControl.Items.Add(tabGlobalSettings = new TabItem
            {
                Content = grdGlobalSettings = AddTo(new Grid(),
                    GlobalSettings = new PowerApp.MainSettings.MainSettingsPage())
            });
            MainTabControl.Items.Add(BuildEquipmentTab());
            MainTabControl.Items.Add(BuildTestCaseTab());
            MainTabControl.Items.Add(BuildRunTab());
            MainTabControl.Items.Add(tabSequencer = new TabItem
            {
                Content = grdSequencer = AddTo(new Grid(),
                    Sequencer = new PowerApp.SequencerModules.Sequencer())
            });
            MainTabControl.Items.Add(tabEmulator = new TabItem
            {
                Content = grdEmulator = AddTo(new Grid(),
                    Emulator = new PowerApp.EmulatorModules.Emulator())
            });
            MainTabControl.Items.Add(BuildResultsTab());
            MainTabControl.SelectionChanged += MainTabControl_SelectionChanged;

            // Starting state: the texts and tags the handlers compare (a port at rest, before its first run),
            // and the Pro-only controls as the licence check in InitializeMainWindowCode switches them from.
            btnAttach1.Content = "Run Port 1";
            btnAttach2.Content = "Run Port 2";
            btnManual1.Content = btnManual2.Content = "Attach";
            btnSub1.Tag = btnSub2.Tag = "";
            btnSub1.Visibility = btnSub2.Visibility = Visibility.Collapsed;
            tabSettings.Visibility = tabEmulator.Visibility = Visibility.Collapsed;
            tabSettings.IsEnabled = tabEmulator.IsEnabled = tabSequencer.IsEnabled = false;
            btnTestPowerEfficiency.IsEnabled = cmbTestPowerEfficiency1.IsEnabled = cmbTestPowerEfficiency2.IsEnabled = false;
            btnSnifferMode.IsEnabled = cmbTestSnifferMode1.IsEnabled = false;

            Content = AddTo(new Grid(),
                lblTitle = new Label(),
                BuildMainMenu(),
                MainTabControl);
        }

        /// <summary>
        /// Builds the radio groups first so each can be placed whole as one row of the tab's grid,
        /// then creates the buttons and inputs inline. The tab's grid gets twelve auto rows in the
        /// listed order, from the trace capture group at the top to the power supply grid at the
        /// bottom. No radio button is checked in this file, so no Checked handler runs while the
        /// tree is built.
        /// </summary>
        private TabItem BuildConnectTab()
        {
            // Both radios share one handler, which WPF calls with the newly checked button as
            // sender. The button being cleared raises Unchecked, not Checked, so the handler runs
            // once per change.
            rdoGroupPDTraceCapture = AddTo(new StackPanel(),
                rdoTraceCaptureDisallow = CheckedRadio(rdoTraceCaptureCheckedChanged),
                rdoTraceCaptureAllow = CheckedRadio(rdoTraceCaptureCheckedChanged));

            // Unlike the pair above, each EPR radio has its own Checked handler, so the chosen
            // mode follows from which handler runs.
            rdoGroupEPRMode = AddTo(new StackPanel(),
                rdoEPRModeDisabled = CheckedRadio(rdoEPRModeDisabled_Checked),
                rdoEPRModeEnabled = CheckedRadio(rdoEPRModeEnabled_Checked));

            // A Grid parent groups its radios as well. AddTo puts the PD button in row 0 and the
            // QC button in row 1.
            grdNegotiationType = AddTo(new Grid(),
                rdoNegotiationPD = CheckedRadio(RdoNegotiation_Checked),
                rdoNegotiationQC = CheckedRadio(RdoNegotiation_Checked));

            // The outer grid has two rows, one per inner stack panel. The type pair and the
            // current pair use different handlers. Because each pair has its own parent, picking
            // 3A or 5A does not clear the Normal or BRIVATRACable choice.
            grdPort1Cable = AddTo(new Grid(),
                AddTo(new StackPanel(),
                    rdoPort1Normal = CheckedRadio(RdoPort1Cable_Checked),
                    rdoPort1BRIVATRACable = CheckedRadio(RdoPort1Cable_Checked)),
                AddTo(new StackPanel(),
                    rdoPort1BRIVATRACable3A = CheckedRadio(RdoPort1CableCurrent_Checked),
                    rdoPort1BRIVATRACable5A = CheckedRadio(RdoPort1CableCurrent_Checked)));

            // Same layout as port 1's cable grid, with port 2 handlers. A separate parent keeps
            // these radios out of port 1's groups.
            grdPort2Cable = AddTo(new Grid(),
                AddTo(new StackPanel(),
                    rdoPort2Normal = CheckedRadio(RdoPort2Cable_Checked),
                    rdoPort2BRIVATRACable = CheckedRadio(RdoPort2Cable_Checked)),
                AddTo(new StackPanel(),
                    rdoPort2BRIVATRACable3A = CheckedRadio(RdoPort2CableCurrent_Checked),
                    rdoPort2BRIVATRACable5A = CheckedRadio(RdoPort2CableCurrent_Checked)));

            grdPowerSupplySettings = AddTo(new Grid(),
                txtPowerMeterIP = new TextBox());

            // Assigns tabConnect and returns it in one expression, so InitializeComponent can add
            // the tab directly.
            return tabConnect = new TabItem
            {
                Content = AddTo(new Grid(),
                    rdoGroupPDTraceCapture,
                    rdoGroupEPRMode,
                    btnConnect = ClickButton(btnConnect_Click),
                    btnShowPlot = ClickButton(btnShowPlot_Click),
                    btnSniffer = ClickButton(btnSniffer_Click),
                    btnReboot = ClickButton(btnReboot_Click),
                    lblMessage = new Label(),
                    txtIP = new ComboBox(),
                    grdNegotiationType,
                    grdPort1Cable,
                    grdPort2Cable,
                    grdPowerSupplySettings)
            };
        }

        /// <summary>
        /// The grid has no items yet, so attaching the handler here cannot trigger a selection
        /// change during construction.
        /// </summary>
        private TabItem BuildEquipmentTab()
        {
            DataGridEquipmentList = new DataGrid();
            DataGridEquipmentList.SelectionChanged += DataGridEquipmentList_SelectionChanged;

            // The tab's grid has five rows. From top to bottom they hold the equipment list, three
            // action buttons and the setting panel.
            return tabSettings = new TabItem
            {
                Content = AddTo(new Grid(),
                    DataGridEquipmentList,
                    btnShowStandaloneGraph = ClickButton(btnShowStandaloneGraph_Click),
                    btnAddEquipment = ClickButton(btnAddEquipment_Click),
                    btnDeleteEquipment = ClickButton(btnDeleteEquipment_Click),
                    pnlEquipmentSetting = new StackPanel())
            };
        }

        private TabItem BuildTestCaseTab()
        {
            // Creates the eleven test buttons in the same order as Port1Modes, each with its own
            // click handler, in rows 0 to 10 of grdTestCase.
            return tabTestCase = new TabItem
            {
                Content = grdTestCase = AddTo(new Grid(),
                    btnPortAsSource = ClickButton(btnPortAsSource_Click),
                    btnPortAsSink = ClickButton(btnPortAsSink_Click),
                    btnITestVCurve = ClickButton(btnTestIVCurve_Click),
                    btnTestPowerEfficiency = ClickButton(btnTestPowerEfficiency_Click),
                    btnSinkCap = ClickButton(btnSinkCap_Click),
                    btnTestBattery = ClickButton(btnTestBattery_Click),
                    btnTestMultiPort = ClickButton(btnTestMultiPort_Click),
                    btnTestHub = ClickButton(btnTestHub_Click),
                    btnTestCable = ClickButton(btnTestCable_Click),
                    btnSnifferMode = ClickButton(btnSnifferMode_Click),
                    btnSimulateAttachDetachFlip = ClickButton(btnSimulateAttachDetachFlip_Click))
            };
        }

        /// <summary>
        /// Wraps each port panel in an outer one-row grid and lays a cover Border over it.
        /// AddOverlay runs after AddTo, so it reads a row count of 1 and the cover spans exactly
        /// that row. As the last child, the cover is drawn above the panel.
        /// </summary>
        private TabItem BuildRunTab()
        {
            Grid port1Area = AddTo(new Grid(), BuildPort1Panel());
            AddOverlay(port1Area, pnlPort1Cover = new Border());

            Grid port2Area = AddTo(new Grid(), BuildPort2Panel());
            AddOverlay(port2Area, pnlPort2Cover = new Border());

            // grdRun stacks the port 1 area, the port 2 area and bdrConfig in rows 0, 1 and 2.
            return tabRun = new TabItem
            {
                Content = grdRun = AddTo(new Grid(),
                    port1Area,
                    port2Area,
                    bdrConfig = new Border())
            };
        }

        /// <summary>
        /// Builds every control for port 1 and fills its fields. The holder grid is assembled last,
        /// from the pieces built above.
        /// </summary>
        // The port modes in the order the mode buttons and the SelectionChanged handlers select them by
        // index (port 2 has the first six, then the flip cycle), named as the sequencer's test list names
        // them; the report combo boxes follow them.
        private static readonly string[] Port1Modes = { "Manual - Port as Source", "Manual - Port as Sink", "OCP & IV Curves",
            "Power Efficiency", "PD Sink Capabilities", "Battery Cycler", "Multi-port Loading", "PD Hub Power Passthrough",
            "Cable E-Marker and Power Cap", "Sniffer Mode", "Simulate Attach Detach (Sink/Source) Flip Cycle" };
        /// <summary>
        /// Keeps the first six modes (indices 0 to 5) and appends index 10, the flip cycle, giving
        /// seven entries. Power Efficiency stays at index 3 in both arrays, while the flip cycle
        /// sits at index 6 here instead of 10.
        /// </summary>
        private static readonly string[] Port2Modes = Port1Modes.Take(6).Concat(Port1Modes.Skip(10)).ToArray();

        /// <summary>
        /// Creates the port's pieces first, each stored in its field, then stacks them into
        /// gridPort1Holder in five rows. The rows are mode selection, settings, the tab control,
        /// the links and the run controls. Handlers are attached as each control is created, before
        /// it is part of any visual tree.
        /// </summary>
        private Border BuildPort1Panel()
        {
            cboPort1 = new ComboBox();
            // Adds one ComboBoxItem per Port1Modes entry, so SelectedIndex here equals the mode's
            // index in the array.
            foreach (string mode in Port1Modes) cboPort1.Items.Add(new ComboBoxItem { Content = mode });
            // Items are picked by position, so indices 3 and 9 must track Port1Modes. For example,
            // inserting a mode before index 9 would make cmbTestSnifferMode1 point at another
            // mode, and the starting state in InitializeComponent would then disable the wrong
            // entry.
            cmbTestPowerEfficiency1 = (ComboBoxItem)cboPort1.Items[3];
            cmbTestSnifferMode1 = (ComboBoxItem)cboPort1.Items[9];
            // Attached after the items are added. No item is selected yet, so filling the list
            // does not call the handler.
            cboPort1.SelectionChanged += cboPort1_SelectionChanged;

            // Combo box in row 0 and timer label in row 1; port 2 places these two the other way
            // round.
            Port1_SelectionHolder = AddTo(new Grid(),
                cboPort1,
                Port1TestTimerDurationLabel = new Label());

            // Four setting blocks, one per row. Every text box comes from KeyInput and so shares
            // OnKeyDownHandler, which receives the box as sender. The voltage and current sliders
            // each report changes to their own ValueChanged handler. grdSetDelay1 is a StackPanel,
            // so AddTo adds no rows for its four children and they stack in the order given.
            Port1_SettingHolder = AddTo(new Grid(),
                grdSetVbusVoltage1 = AddTo(new Grid(),
                    lblSetVbusVoltage1 = new Label(),
                    txtSetVbusVoltage1 = KeyInput(),
                    sldSetVbusVoltage1 = ValueSlider(sldSetVbusVoltage1_ValueChanged)),
                grdSetVbusCurrent1 = AddTo(new Grid(),
                    lblSetVbusCurrent1 = new Label(),
                    txtSetVbusCurrent1 = KeyInput(),
                    sldSetVbusCurrent1 = ValueSlider(sldSetVbusCurrent1_ValueChanged)),
                grdIvCurveCurrentStep1 = AddTo(new Grid(),
                    txtIvCurveFastStep1 = KeyInput(),
                    txtIvCurveSlowStep1 = KeyInput(),
                    txtIvCurveDelay1 = KeyInput(),
                    sldIvCurveFastStep1 = new Slider(),
                    sldIvCurveSlowStep1 = new Slider(),
                    sldIvCurveDelay1 = new Slider()),
                grdSetDelay1 = AddTo(new StackPanel(),
                    lblSetDelay1 = new Label(),
                    txtSetDelay1 = KeyInput(),
                    lblSetDelay1s = new Label(),
                    sldSetDelay1 = new Slider()));

            // Seven tabs, with these indices: source 0, sink 1, IV curve 2, battery 3,
            // attach/detach/flip 4, plot 5, full message 6. tabPort1_SelectionChanged sees
            // selections by these positions.
            tabPort1 = new TabControl();
            tabPort1.Items.Add(tabPort1AsSource = new TabItem { Content = Port1Source = new Grid() });
            tabPort1.Items.Add(tabPort1AsSink = new TabItem { Content = Port1Sink = new Grid() });
            tabPort1.Items.Add(tabIVCurve1 = new TabItem { Content = grdIVCurve1 = new Grid() });
            tabPort1.Items.Add(tabBatteryTest1 = new TabItem { Content = grdBattery1 = new Grid() });
            // The flip tab's grid holds its three buttons in rows 0 to 2. btnAttach1 and
            // btnManual1 receive their starting text in InitializeComponent, which runs after this
            // builder.
            tabPort1.Items.Add(tabSimulateAttachDetachFlip1 = new TabItem
            {
                Content = grdSimulateAttachDetachFlip1 = AddTo(new Grid(),
                    btnAttach1 = ClickButton(btnAttach1_Click),
                    btnManual1 = ClickButton(btnManual1_Click),
                    btnRequestNewAPDO1 = ClickButton(btnRequestNewAPDO1_Click))
            });
            tabPort1.Items.Add(tabPlot1 = new TabItem
            {
                Content = Port1GridGraph = AddTo(new Grid(), chrt1 = new Graph())
            });
            // The message list is in row 0 and its save button in row 1 of the same grid.
            tabPort1.Items.Add(tabFullMessage1 = new TabItem
            {
                Content = AddTo(new Grid(),
                    lstFullMessage1 = new ListBox(),
                    btnSavePDMessagePort1 = ClickButton(btnSavePDMessagePort1_Click))
            });
            tabPort1.SelectionChanged += tabPort1_SelectionChanged;

            // The import hyperlink goes into a TextBlock kept in a field, while the other five
            // link blocks are anonymous. All six hyperlinks share Port1_Hyperlink_RequestNavigate,
            // which receives the raising Hyperlink as sender.
            Import_Port1 = new TextBlock();
            Import_Port1.Inlines.Add(Link(Port1_Hyperlink_RequestNavigate));
            StackPanel port1Links = AddTo(new StackPanel(),
                LinkBlock(Port1_Hyperlink_RequestNavigate),
                LinkBlock(Port1_Hyperlink_RequestNavigate),
                LinkBlock(Port1_Hyperlink_RequestNavigate),
                LinkBlock(Port1_Hyperlink_RequestNavigate),
                Import_Port1,
                LinkBlock(Port1_Hyperlink_RequestNavigate));

            // Builds five reading panels, for voltage, current, power, D+ and D-. Each panel gets
            // its own context menu, but all five menus call the same three handlers. A handler
            // therefore sees the clicked MenuItem as sender and can reach the value Border through
            // the open menu's PlacementTarget. Port 2 builds only the first three readings.
            PortOneGraphPointsPanel = AddTo(new StackPanel(),
                pnlVoltagePort1 = ReadingPanel(out pnlVoltageValuePort1, out txtVoltagePort1,
                    ctxMenu_ToggleElleZaVisibilityPortOne, ctxMenu_ChangeElleZaColorPortOne, ctxMenu_ChangeElleZaXOffsetPortOne),
                pnlCurrentPort1 = ReadingPanel(out pnlCurrentValuePort1, out txtCurrentPort1,
                    ctxMenu_ToggleElleZaVisibilityPortOne, ctxMenu_ChangeElleZaColorPortOne, ctxMenu_ChangeElleZaXOffsetPortOne),
                pnlPowerPort1 = ReadingPanel(out pnlPowerValuePort1, out txtPowerPort1,
                    ctxMenu_ToggleElleZaVisibilityPortOne, ctxMenu_ChangeElleZaColorPortOne, ctxMenu_ChangeElleZaXOffsetPortOne),
                pnlDPlusPort1 = ReadingPanel(out pnlDPlusValuePort1, out txtDPlusPort1,
                    ctxMenu_ToggleElleZaVisibilityPortOne, ctxMenu_ChangeElleZaColorPortOne, ctxMenu_ChangeElleZaXOffsetPortOne),
                pnlDMinusPort1 = ReadingPanel(out pnlDMinusValuePort1, out txtDMinusPort1,
                    ctxMenu_ToggleElleZaVisibilityPortOne, ctxMenu_ChangeElleZaColorPortOne, ctxMenu_ChangeElleZaXOffsetPortOne));

            // The button's content is the Image created here and stored in btnImage1. Changing the
            // button's look means setting that image's Source, not replacing the button's Content.
            btnStartStopTest1 = ClickButton(btnStartStopTest1_Click);
            btnStartStopTest1.Content = btnImage1 = new Image();

            // Holds a single tab whose grid stacks six controls in rows 0 to 5: btnSub1, the
            // start/stop button, the readings panel, lblVbusValue1, lblStatus1 and statusPort1.
            Port1TabControl = new TabControl();
            Port1TabControl.Items.Add(pnlPort1Run = new TabItem
            {
                Content = AddTo(new Grid(),
                    btnSub1 = ClickButton(btnSub1_Click),
                    btnStartStopTest1,
                    PortOneGraphPointsPanel,
                    lblVbusValue1 = new Label(),
                    lblStatus1 = new Label(),
                    statusPort1 = new TextBlock())
            });

            // The overlay added next spans all five rows, covering the whole port panel.
            // AddOverlay reads the row count when it runs, so it must stay after this AddTo call;
            // called earlier, its span would be 1.
            gridPort1Holder = AddTo(new Grid(),
                Port1_SelectionHolder,
                Port1_SettingHolder,
                tabPort1,
                port1Links,
                Port1TabControl);
            AddOverlay(gridPort1Holder, gridSaveReport1Overlay = new Grid());

            // Returned as pnlPort1 so BuildRunTab can wrap it in an outer grid under its own
            // cover.
            return pnlPort1 = new Border { Child = gridPort1Holder };
        }

        /// <summary>
        /// Follows the same pattern as BuildPort1Panel with port 2 fields and handlers. The combo
        /// box takes the seven entries of Port2Modes, and three readings are built instead of five.
        /// </summary>
        private Border BuildPort2Panel()
        {
            cboPort2 = new ComboBox();
            foreach (string mode in Port2Modes) cboPort2.Items.Add(new ComboBoxItem { Content = mode });
            // Index 3 is still Power Efficiency, because Port2Modes keeps the first six entries
            // unchanged. Port 2 has no sniffer item to take.
            cmbTestPowerEfficiency2 = (ComboBoxItem)cboPort2.Items[3];
            cboPort2.SelectionChanged += cboPort2_SelectionChanged;

            // Timer label in row 0 and combo box in row 1.
            Port2_SelectionHolder = AddTo(new Grid(),
                Port2TestTimerDurationLabel = new Label(),
                cboPort2);

            Port2_SettingHolder = AddTo(new Grid(),
                grdSetVbusVoltage2 = AddTo(new Grid(),
                    lblSetVbusVoltage2 = new Label(),
                    txtSetVbusVoltage2 = KeyInput(),
                    sldSetVbusVoltage2 = ValueSlider(sldSetVbusVoltage2_ValueChanged)),
                grdSetVbusCurrent2 = AddTo(new Grid(),
                    lblSetVbusCurrent2 = new Label(),
                    txtSetVbusCurrent2 = KeyInput(),
                    sldSetVbusCurrent2 = ValueSlider(sldSetVbusCurrent2_ValueChanged)),
                grdIvCurveCurrentStep2 = AddTo(new Grid(),
                    txtIvCurveFastStep2 = KeyInput(),
                    txtIvCurveSlowStep2 = KeyInput(),
                    txtIvCurveDelay2 = KeyInput(),
                    sldIvCurveFastStep2 = new Slider(),
                    sldIvCurveSlowStep2 = new Slider(),
                    sldIvCurveDelay2 = new Slider()),
                grdSetDelay2 = AddTo(new StackPanel(),
                    lblSetDelay2 = new Label(),
                    txtSetDelay2 = KeyInput(),
                    lblSetDelay2s = new Label(),
                    sldSetDelay2 = new Slider()));

            tabPort2 = new TabControl();
            tabPort2.Items.Add(tabPort2AsSource = new TabItem { Content = Port2Source = new Grid() });
            tabPort2.Items.Add(tabPort2AsSink = new TabItem { Content = Port2Sink = new Grid() });
            tabPort2.Items.Add(tabIVCurve2 = new TabItem { Content = grdIVCurve2 = new Grid() });
            tabPort2.Items.Add(tabBatteryTest2 = new TabItem { Content = grdBattery2 = new Grid() });
            tabPort2.Items.Add(tabSimulateAttachDetachFlip2 = new TabItem
            {
                Content = grdSimulateAttachDetachFlip2 = AddTo(new Grid(),
                    btnAttach2 = ClickButton(btnAttach2_Click),
                    btnManual2 = new Button(),
                    btnRequestNewAPDO2 = ClickButton(btnRequestNewAPDO2_Click))
            });
            tabPort2.Items.Add(tabPlot2 = new TabItem
            {
                Content = Port2GridGraph = AddTo(new Grid(), chrt2 = new Graph())
            });
            tabPort2.Items.Add(tabFullMessage2 = new TabItem
            {
                Content = AddTo(new Grid(),
                    lstFullMessage2 = new ListBox(),
                    btnSavePDMessagePort2 = ClickButton(btnSavePDMessagePort2_Click))
            });
            tabPort2.SelectionChanged += tabPort2_SelectionChanged;

            Import_Port2 = new TextBlock();
            Import_Port2.Inlines.Add(Link(Port2_Hyperlink_RequestNavigate));
            StackPanel port2Links = AddTo(new StackPanel(),
                LinkBlock(Port2_Hyperlink_RequestNavigate),
                LinkBlock(Port2_Hyperlink_RequestNavigate),
                LinkBlock(Port2_Hyperlink_RequestNavigate),
                LinkBlock(Port2_Hyperlink_RequestNavigate),
                Import_Port2,
                LinkBlock(Port2_Hyperlink_RequestNavigate));

            // Only three readings for port 2. Each has its own context menu wired to the PortTwo
            // handlers.
            PortTwoGraphPointsPanel = AddTo(new StackPanel(),
                pnlVoltagePort2 = ReadingPanel(out pnlVoltageValuePort2, out txtVoltagePort2,
                    ctxMenu_ToggleElleZaVisibilityPortTwo, ctxMenu_ChangeElleZaColorPortTwo, ctxMenu_ChangeElleZaXOffsetPortTwo),
                pnlCurrentPort2 = ReadingPanel(out pnlCurrentValuePort2, out txtCurrentPort2,
                    ctxMenu_ToggleElleZaVisibilityPortTwo, ctxMenu_ChangeElleZaColorPortTwo, ctxMenu_ChangeElleZaXOffsetPortTwo),
                pnlPowerPort2 = ReadingPanel(out pnlPowerValuePort2, out txtPowerPort2,
                    ctxMenu_ToggleElleZaVisibilityPortTwo, ctxMenu_ChangeElleZaColorPortTwo, ctxMenu_ChangeElleZaXOffsetPortTwo));

            btnStartStopTest2 = ClickButton(btnStartStopTest2_Click);
            btnStartStopTest2.Content = btnImage2 = new Image();

            Port2TabControl = new TabControl();
            Port2TabControl.Items.Add(pnlPort2Run = new TabItem
            {
                Content = AddTo(new Grid(),
                    btnSub2 = ClickButton(btnSub2_Click),
                    btnStartStopTest2,
                    PortTwoGraphPointsPanel,
                    lblVbusValue2 = new Label(),
                    lblStatus2 = new Label(),
                    statusPort2 = new TextBlock())
            });

            // Same five-row stack as port 1. gridSaveReport2Overlay is then laid across all five
            // rows.
            gridPort2Holder = AddTo(new Grid(),
                Port2_SelectionHolder,
                Port2_SettingHolder,
                tabPort2,
                port2Links,
                Port2TabControl);
            AddOverlay(gridPort2Holder, gridSaveReport2Overlay = new Grid());

            return pnlPort2 = new Border { Child = gridPort2Holder };
        }

        /// <summary>
        /// Each report panel sits alone in a one-row grid, with its generating-report overlay
        /// spanning that row and drawn above it. The report combo boxes are filled from the same
        /// arrays as the Run tab's combo boxes, so their entries line up by name.
        /// </summary>
        private TabItem BuildResultsTab()
        {
            Grid report1Area = AddTo(new Grid(), Port1Report = new StackPanel());
            AddOverlay(report1Area, Port1GeneratingReportOverlay = new Grid());

            Grid report2Area = AddTo(new Grid(), Port2Report = new StackPanel());
            AddOverlay(report2Area, Port2GeneratingReportOverlay = new Grid());

            // The report combo boxes have no selection when their handlers are attached, so the handlers
            // must accept a selection with no item. Each mode is a check box (the report writer saves the
            // ticked ones) tagged with its result id, the index port 1 gives the mode (port 2's flip cycle is 10).
            cboPort1r = new ComboBox();
            // Array.IndexOf relies on the mode names being distinct. For port 1 each tag equals
            // the item's own position, 0 to 10.
            foreach (string mode in Port1Modes) cboPort1r.Items.Add(new CheckBox { Content = mode, Tag = Array.IndexOf(Port1Modes, mode) });
            cboPort1r.SelectionChanged += CboPort1r_SelectionChanged;
            cboPort2r = new ComboBox();
            // Each name is looked up in Port1Modes instead of taking the loop position. The tags
            // are therefore 0 to 5 and then 10, while the item positions run 0 to 6.
            foreach (string mode in Port2Modes) cboPort2r.Items.Add(new CheckBox { Content = mode, Tag = Array.IndexOf(Port1Modes, mode) });
            cboPort2r.SelectionChanged += CboPort2r_SelectionChanged;

            // The tab's grid has nine rows, 0 to 8: the two report areas, the two combo boxes and
            // five buttons. The two save buttons reuse the File menu's save handlers. Those
            // handlers are raised with a Button as sender from here and with a MenuItem as sender
            // from the menu.
            return tabResults = new TabItem
            {
                Content = AddTo(new Grid(),
                    report1Area,
                    report2Area,
                    cboPort1r,
                    cboPort2r,
                    btnSavePortOneReport = ClickButton(MenuItem_Click_SavePort1Report),
                    btnResetReport1 = ClickButton(btnResetReport1_Click),
                    btnOpenFolder = ClickButton(btnOpenReport_Click),
                    btnSavePortTwoReport = ClickButton(MenuItem_Click_SavePort2Report),
                    btnResetReport2 = ClickButton(btnResetReport2_Click))
            };
        }

        /// <summary>
        /// Builds three submenus: File with four items, Plot with two and Help with four. Each item
        /// gets one Click handler, and no header is set in this file. The menu becomes the middle
        /// row of the window's content grid.
        /// </summary>
        private Menu BuildMainMenu()
        {
            var fileMenu = new MenuItem();
            fileMenu.Items.Add(ClickMenuItem(MenuItem_Click_OpenReportFolder));
            fileMenu.Items.Add(ClickMenuItem(MenuItem_Click_SavePort1Report));
            fileMenu.Items.Add(ClickMenuItem(MenuItem_Click_SavePort2Report));
            fileMenu.Items.Add(ClickMenuItem(MenuItem_Click_Exit));

            var plotMenu = new MenuItem();
            // Stored in a field as it is added; the basic-plot item beside it is reachable only
            // through plotMenu.Items.
            plotMenu.Items.Add(ctxMenuAdvancedPlot = ClickMenuItem(MenuItem_Click_AdvancePlot));
            plotMenu.Items.Add(ClickMenuItem(MenuItem_Click_BasicPlot));

            var helpMenu = new MenuItem();
            helpMenu.Items.Add(ClickMenuItem(MenuItem_Click_LicenseInfo));
            helpMenu.Items.Add(ClickMenuItem(MenuItem_Click_Subscribe));
            helpMenu.Items.Add(ClickMenuItem(MenuItem_Click_UserManual));
            helpMenu.Items.Add(ClickMenuItem(MenuItem_Click_About));

            var menu = new Menu();
            menu.Items.Add(fileMenu);
            menu.Items.Add(plotMenu);
            menu.Items.Add(helpMenu);
            return menu;
        }

        /// <summary>
        /// Creates one reading: a Label inside a Border that owns a three-item context menu, all
        /// wrapped in a StackPanel. The Border and Label come back through out parameters, so the
        /// caller can store them in fields in the same expression that stores the panel. Each call
        /// builds its own menu, so right-clicking a value opens a menu whose PlacementTarget is
        /// that value's Border.
        /// </summary>
        private static StackPanel ReadingPanel(out Border valueBorder, out Label valueLabel,
            RoutedEventHandler toggleVisibility, RoutedEventHandler changeColor, RoutedEventHandler changeXOffset)
        {
            var menu = new ContextMenu();
            menu.Items.Add(ClickMenuItem(toggleVisibility));
            menu.Items.Add(ClickMenuItem(changeColor));
            menu.Items.Add(ClickMenuItem(changeXOffset));

            valueLabel = new Label();
            valueBorder = new Border { ContextMenu = menu, Child = valueLabel };
            return AddTo(new StackPanel(), valueBorder);
        }

        /// <summary>
        /// Adds the children in order and returns the panel typed as passed in, so a call can sit
        /// inside an assignment or an initializer. For a Grid, each child first takes the next row
        /// index, then an Auto row is added. For example, three children added to an empty grid get
        /// rows 0, 1 and 2 and three row definitions. A StackPanel or other panel just receives the
        /// children. No columns are created here.
        /// </summary>
        private static T AddTo<T>(T panel, params UIElement[] children) where T : Panel
        {
            var grid = panel as Grid;
            foreach (UIElement child in children)
            {
                if (grid != null)
                {
                    Grid.SetRow(child, grid.RowDefinitions.Count);
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                panel.Children.Add(child);
            }
            return panel;
        }

        /// <summary>
        /// Adds the overlay as the grid's last child, so at equal ZIndex it is drawn above the
        /// earlier children. It spans from row 0 over every row that exists at call time. Math.Max
        /// keeps the span at 1 for a grid with no rows, since Grid does not accept a span below 1.
        /// Rows added after this call are not covered.
        /// </summary>
        private static void AddOverlay(Grid grid, UIElement overlay)
        {
            Grid.SetRowSpan(overlay, Math.Max(1, grid.RowDefinitions.Count));
            grid.Children.Add(overlay);
        }

        /// <summary>
        /// Creates a Button with one Click handler, so the caller can create, wire and store it in
        /// a single expression.
        /// </summary>
        private static Button ClickButton(RoutedEventHandler handler)
        {
            var button = new Button();
            button.Click += handler;
            return button;
        }

        /// <summary>
        /// Wires Checked only, so the handler runs when this radio becomes checked but not when it
        /// is cleared.
        /// </summary>
        private static RadioButton CheckedRadio(RoutedEventHandler handler)
        {
            var radio = new RadioButton();
            radio.Checked += handler;
            return radio;
        }

        /// <summary>
        /// Same pattern for menu items, used by both the main menu and the reading context menus.
        /// </summary>
        private static MenuItem ClickMenuItem(RoutedEventHandler handler)
        {
            var item = new MenuItem();
            item.Click += handler;
            return item;
        }

        /// <summary>
        /// The one instance helper. It binds this window's OnKeyDownHandler, which a static method
        /// could not reference, so every text box made here reports key presses to that single
        /// handler.
        /// </summary>
        private TextBox KeyInput()
        {
            var box = new TextBox();
            box.KeyDown += OnKeyDownHandler;
            return box;
        }

        /// <summary>
        /// Used for the VBUS voltage and current sliders of both ports; the other sliders in this
        /// file are created with new Slider().
        /// </summary>
        private static Slider ValueSlider(RoutedPropertyChangedEventHandler<double> handler)
        {
            var slider = new Slider();
            slider.ValueChanged += handler;
            return slider;
        }

        /// <summary>
        /// Creates a Hyperlink with no text and no NavigateUri set here; RequestNavigate is its
        /// only wiring.
        /// </summary>
        private static Hyperlink Link(RequestNavigateEventHandler handler)
        {
            var link = new Hyperlink();
            link.RequestNavigate += handler;
            return link;
        }

        /// <summary>
        /// Wraps the hyperlink as the single inline of a new TextBlock, so it can be added to a
        /// panel as one element.
        /// </summary>
        private static TextBlock LinkBlock(RequestNavigateEventHandler handler)
        {
            return new TextBlock(Link(handler));
        }
    }
}
