/*
 * Connects a phone battery data source over HTTP to the app's graphs. Saving the settings page
 * copies its values, shows a colour picker, adds one line per checked reading to the chosen graph,
 * and places the run panel in one of three hosts. Play starts a polling thread that downloads a
 * page, rebuilds JSON from its text, converts the values, and pushes them to the graph lines and
 * panel labels on the UI thread; the thread runs until isStart is cleared or a newer thread
 * replaces it. Lines, legend entries and colour matches are all keyed by a label plus the
 * equipment ID. SaveState copies control values into serializable properties, and LoadState
 * rebuilds the pages from them. The run panel's context menu is rebuilt to offer Play or Stop to
 * match the run state.
 */
using Newtonsoft.Json;

using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Timers;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using    System.Windows.Media;
using Color = System.Drawing.Color;

namespace PowerApp.ExternalEquipment.BRIVATRABattery
{
    /// <summary>
    /// Runtime side of one battery-monitor equipment instance. The UI pages, the parent window and
    /// the poll thread are excluded from serialization. Only the plain properties survive a save
    /// and load, and LoadState turns them back into controls.
    /// </summary>
    [Serializable()]
    public class BRIVATRABatteryMonitorRuntime : PowerAppEquipmentBase
    {
        /// <summary>
        /// Parent window that owns chrt1, chrt2 and ExternalControl. It is not serialized, so after
        /// the parameterless constructor it stays null until ParentWindow is set. That must happen
        /// before LoadState, which passes it to the run control's constructor.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private MainWindow mParent;
        /// <summary>
        /// Kept as text and pasted straight into the request URL by RetrieveData. It is not used
        /// when IP already contains "/phone".
        /// </summary>
        public string Port { get; set; }        
        /// <summary>
        /// Graph selector read from cmbGraphDisplay. FindGraph maps 0 to chrt1, 1 to chrt2 and 2 to
        /// the standalone graph; any other value gives null.
        /// </summary>
        public int FormDisplay { get; set; }
        /// <summary>
        /// Run flag shared with the poll thread. ThrGetData checks it before each iteration, so
        /// clearing it stops polling after the current download and sleep finish.
        /// </summary>
        public bool isStart { get; set; } = false;
        public bool IsLog { get; set; } = false;
        /// <summary>
        /// Pause between polls in milliseconds. Any text that does not parse as an integer falls
        /// back to 1000.
        /// </summary>
        public int Sleep { get; set; } = 1000;
        /// <summary>
        /// Unit label taken from the unit combo box. RetrieveData only knows "mA" and "A". With any
        /// other text, current and power are sent unrounded and unconverted, and InitializeGraph
        /// leaves the labels unchanged.
        /// </summary>
        public string CurrentUnit { get; set; } = "mA";
        /// <summary>
        /// This and the following isChk flags are serializable copies of the reading checkboxes.
        /// SaveState fills them and LoadState writes them back.
        /// </summary>
        public bool isChkLevel { get; set; } = false;
        public bool isChkTemp { get; set; } = false;
        public bool isChkCurrent { get; set; } = false;
        public bool isChkVoltage { get; set; } = false;
        public bool isChkStatus { get; set; } = false;        
        public bool isChkSource { get; set; } = false;
        public bool isChkPower { get; set; } = false;
        /// <summary>
        /// Selected index of the unit combo box, stored so LoadState can reselect it. CurrentUnit
        /// holds the displayed text.
        /// </summary>
        public int CurrentUnitIndex { get; set; } = 0;
        /// <summary>
        /// Index 0 of cmbOSType is stored as true. LoadState and SetOSType use it to enable and
        /// check the temperature, voltage, current and power boxes, or to disable and clear them.
        /// </summary>
        public bool isAndroid { get; set; } = true;
        /// <summary>
        /// Set true once the run panel has been placed in a host by EnableBRIVATRABatteryMonitor.
        /// Detached sets it back to false.
        /// </summary>
        public bool isEnabled { get; set; } = false;

        /// <summary>
        /// Label prefixes. The ID is appended to each one through the upper-case properties below
        /// to make keys for graph lines and legend entries.
        /// </summary>
        protected string _BatteryLevel = "Battery Level (%) A";
        protected string _BatteryTemp = "Battery Temp (C) A";
        protected string _BatteryVoltage = "Battery Voltage (V) A";
        protected string _BatteryCurrent = "Battery Current (A) A";
        protected string _BatteryPower = "Battery Power (W) A";
        protected string _BatteryStatus = "Battery Status A";
        protected string _BatterySource = "Battery Source A";
        protected string _ItemName = "BRIVATRA Phone Battery Monitor A";

        /// <summary>
        /// Milliseconds from DateTime.MinValue to the moment StartRun ran with the standalone graph
        /// selected. It is stored only, and only for that graph.
        /// </summary>
        public double CurrentTimebase_Offset { get; set; }
        /// <summary>
        /// With ID 3 this returns "Battery Level (%) A3". The same string is used to add, update,
        /// clear, remove and recolour this reading's line, so every step must use the property and
        /// not the bare prefix.
        /// </summary>
        public string BATTERY_LEVEL { get { return _BatteryLevel + ID.ToString(); } }
        public string BATTERY_TEMP { get { return _BatteryTemp + ID.ToString(); } }
        public string BATTERY_VOLTAGE { get { return _BatteryVoltage + ID.ToString(); } }
        public string BATTERY_CURRENT { get { return _BatteryCurrent + ID.ToString(); } }
        public string BATTERY_POWER { get { return _BatteryPower + ID.ToString(); } }
        public string BATTERY_STATUS { get { return _BatteryStatus + ID.ToString(); } }
        public string BATTERY_SOURCE { get { return _BatterySource + ID.ToString(); } }
        public string ITEM_NAME { get { return _ItemName + ID.ToString(); } }
        /// <summary>
        /// Public access to mParent, kept out of XML serialization like the field itself.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public MainWindow ParentWindow
        {
            get
            {
                return mParent;
            }
            set
            {
                mParent = value;
            }
        }
        /// <summary>
        /// Incremented once per completed UI update in RetrieveData.
        /// </summary>
        int intCount = 0;
        /// <summary>
        /// The thread allowed to poll. GetData replaces it on each start, and an older thread
        /// leaves its loop once it sees it is no longer this one. It is volatile so that each
        /// thread reads the latest assignment.
        /// </summary>
        [NonSerialized]
        private volatile Thread pollThread;

        /// <summary>
        /// Settings page. It is created by the two-argument constructor or by LoadState, and is
        /// also exposed as EditPage.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public BRIVATRABatteryMonitorSettings usrBatteryMonitorSetting;

        /// <summary>
        /// Run panel with value labels and context menus. It is exposed as RunPage and moved
        /// between the three hosts.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public usrBRIVATRABatteryControl usrControl;

        /// <summary>
        /// Builds an instance with status "Not Connected" and no parent, pages or event wiring.
        /// LoadState creates the pages, and ParentWindow must be set first.
        /// </summary>
        public BRIVATRABatteryMonitorRuntime()
        {
            this.ID = ID;
            mParent = null;
            EquipmentName = "BRIVATRA Phone Battery Monitor";
            EquipmentStatus = "Not Connected";
           
        }
        /// <summary>
        /// Builds a fully wired instance. It creates both pages, links the run panel back to this
        /// object, shows the Play menu, hooks the per-reading menu items and settings events, and
        /// seeds IP from the address box.
        /// </summary>
        public BRIVATRABatteryMonitorRuntime(int ID, MainWindow m)
        {
            this.ID = ID;
            mParent = m;
            EquipmentName = "BRIVATRA Phone Battery Monitor";
            EquipmentStatus = "Not Connected";
            // Each page is stored twice, as the base-class EditPage and RunPage and as a typed
            // field, so both names refer to the same control.
            EditPage = usrBatteryMonitorSetting = new BRIVATRABatteryMonitorSettings();
            RunPage = usrControl = new usrBRIVATRABatteryControl(mParent);

            // Gives the run panel a reference back to this equipment.
            usrControl.LinkedEquipment = this;

            // The menu starts in the stopped state, offering Play and Remove From Graph.
            SetContextMenu(true);

            // The first menu group toggles line visibility for the five numeric readings. Status
            // and source have no item in this group or in the offset group.
            usrControl.ctxMenu1_Temp.Click += ctxMenu_ToggleElleZaVisibility;
            usrControl.ctxMenu1_Level.Click += ctxMenu_ToggleElleZaVisibility;
            usrControl.ctxMenu1_Voltage.Click += ctxMenu_ToggleElleZaVisibility;
            usrControl.ctxMenu1_Current.Click += ctxMenu_ToggleElleZaVisibility;
            usrControl.ctxMenu1_Power.Click += ctxMenu_ToggleElleZaVisibility;

            // The second menu group recolours a line. All seven readings have an item here.
            usrControl.ctxMenu2_Temp.Click += ctxMenu_ChangeElleZaColor;
            usrControl.ctxMenu2_Level.Click += ctxMenu_ChangeElleZaColor;
            usrControl.ctxMenu2_Voltage.Click += ctxMenu_ChangeElleZaColor;
            usrControl.ctxMenu2_Current.Click += ctxMenu_ChangeElleZaColor;
            usrControl.ctxMenu2_Power.Click += ctxMenu_ChangeElleZaColor;
            usrControl.ctxMenu2_Status.Click += ctxMenu_ChangeElleZaColor;
            usrControl.ctxMenu2_Source.Click += ctxMenu_ChangeElleZaColor;

            // The third menu group changes a line's X offset, for the same five numeric readings
            // as the toggle group.
            usrControl.ctxMenu3_Temp.Click += ctxMenu_ChangeElleZaXOffset;
            usrControl.ctxMenu3_Level.Click += ctxMenu_ChangeElleZaXOffset;
            usrControl.ctxMenu3_Voltage.Click += ctxMenu_ChangeElleZaXOffset;
            usrControl.ctxMenu3_Current.Click += ctxMenu_ChangeElleZaXOffset;
            usrControl.ctxMenu3_Power.Click += ctxMenu_ChangeElleZaXOffset;

            // Pressing Save on the settings page runs EnableBRIVATRABatteryMonitor, which builds
            // the lines and places the panel.
            usrBatteryMonitorSetting.Save.Click += EnableBRIVATRABatteryMonitor;
            usrBatteryMonitorSetting.txtIP.TextChanged += TxtIP_TextChanged;




            // Seeds IP from the box's current text. After this, TxtIP_TextChanged keeps IP in step
            // with each edit.
            IP = usrBatteryMonitorSetting.txtIP.Text;

            usrBatteryMonitorSetting.cmbOSType.SelectionChanged += SetOSType;
            

        }
        /// <summary>
        /// Copies a legend line's new colour onto the matching value panel's background. LineColor
        /// is hex text with a leading '#', and Description names the line.
        /// </summary>
        public void Chrt1_OnLineColorChanged(object sender, LegentItem e)
        {
            try
            {
                int rgb = 0;
                // "#80112233" is longer than 7 characters, so only '#' is dropped, giving alpha
                // 0x80. "#112233" becomes "FF112233", which adds full alpha. Parsing as HexNumber
                // gives the 32-bit ARGB pattern, negative when alpha is 0x80 or more.
                if (e.LineColor.Length > 7)
                {
                    // contains an alpha value
                    rgb = Int32.Parse(e.LineColor.Replace("#", ""), System.Globalization.NumberStyles.HexNumber);
                }
                else
                {
                    rgb = Int32.Parse(e.LineColor.Replace("#", "FF"), System.Globalization.NumberStyles.HexNumber);
                }

                // FromArgb(int) splits the packed value into A, R, G and B. These are copied into
                // a WPF colour because the panels take WPF brushes.
                Color clr = Color.FromArgb(rgb);
                System.Windows.Media.Color wpfclr = System.Windows.Media.Color.FromArgb(clr.A, clr.R, clr.G, clr.B);

                // The match is a substring test made in this order, and the first hit wins. A
                // description only has to contain the key. With no hit, nothing changes.
                if (e.Description.IndexOf(BATTERY_SOURCE) != -1)
                {
                    usrControl.pnlSourceValue.Background = new SolidColorBrush(wpfclr);
                }
                else if (e.Description.IndexOf(BATTERY_LEVEL) != -1)
                {
                    usrControl.pnlLevelValue.Background = new SolidColorBrush(wpfclr);
                }
                else if (e.Description.IndexOf(BATTERY_CURRENT) != -1)
                {
                    usrControl.pnlCurrentValue.Background = new SolidColorBrush(wpfclr);
                }
                else if (e.Description.IndexOf(BATTERY_POWER) != -1)
                {
                    usrControl.pnlPowerValue.Background = new SolidColorBrush(wpfclr);
                }
                else if (e.Description.IndexOf(BATTERY_STATUS) != -1)
                {
                    usrControl.pnlBatteryStatusValue.Background = new SolidColorBrush(wpfclr);
                }
                else if (e.Description.IndexOf(BATTERY_TEMP) != -1)
                {
                    usrControl.pnlTempValue.Background = new SolidColorBrush(wpfclr);
                }
                else if (e.Description.IndexOf(BATTERY_VOLTAGE) != -1)
                {
                    usrControl.pnlVoltageValue.Background = new SolidColorBrush(wpfclr);
                }
            }
            catch (Exception ex)
            {
                // Bad hex text or a null field ends up here. The panels keep their old colours.
                Logger.WriteLog("BRIVATRABatteryMonitorRuntime", "Chrt1_OnLineColorChanged(object sender, LegentItem e)", ex.Message);
            }
        }


        /// <summary>
        /// Keeps IP equal to the address box after every edit. Invoke runs on the settings page's
        /// UI thread and returns once the assignment is done.
        /// </summary>
        private void TxtIP_TextChanged(object sender, TextChangedEventArgs e)
        {
            usrBatteryMonitorSetting.Dispatcher.Invoke(new Action(() =>
            {
                IP = usrBatteryMonitorSetting.txtIP.Text;
            }));
        }

        /// <summary>
        /// Fully detaches the equipment. It stops polling, removes its lines from all three graphs
        /// and the panel from all hosts, and sets status to "Not Connected", which replaces the
        /// "Terminated" set by StopRun.
        /// </summary>
        public void Detached()
        {
            this.StopRun();
            isEnabled = false;
            RemoveSingleGraph();            
            this.EquipmentStatus = "Not Connected";

        }
        /// <summary>
        /// Cancels the close request, so the window stays open, and instead stops polling and
        /// strips this equipment's lines and panel.
        /// </summary>
        private void FrmBatteryGraph_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.isStart = false;
            RemoveAllGraph();
            e.Cancel = true;
        }

        private void Pause_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Passes the graph picked by FormDisplay to the parent's export routine.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string preFix = "";
                Graph g = null;
                switch (FormDisplay)
                {
                    case 0:
                        g = mParent.chrt1;
                        break;
                    case 1:
                        g = mParent.chrt2;
                        break;
                    case 2:
                        g = mParent.ExternalControl.grphStandalone;
                        break;
                }

                mParent.ExportGraphData(g, "");
            }
            catch (Exception ex)
            {
                Logger.WriteLog("BRIVATRABatteryMonitorRuntime", "Save_Click(object sender, System.Windows.RoutedEventArgs e)", ex.Message);
            }
        }
        /// <summary>
        /// Save handler. InitializeGraph first applies the settings, asks for colours and rebuilds
        /// the lines. The rest only fills the status and source tooltips and places the panel.
        /// Exceptions are logged, so a failure part-way can leave the panel unplaced.
        /// </summary>
        private void EnableBRIVATRABatteryMonitor(object sender, RoutedEventArgs e)
        {
            try
            {
                InitializeGraph();

                // Each enum name gets its declaration position as its number, starting at 0. The
                // numbers therefore equal the enum's values only if it uses default numbering.
                string[] names = Enum.GetNames(typeof(BatteryStatus));
                Int32 value = 0;
                string tooltip = "";
                foreach (string name in names)
                {
                    tooltip += name + " = " + value.ToString() + "\n";
                    value++;
                }
                usrControl.pnlBatteryStatusValue.ToolTip = tooltip;

                tooltip = "";
                value = 0;
                names = Enum.GetNames(typeof(PowerSource));
                foreach (string name in names)
                {
                    tooltip += name + " = " + value.ToString() + "\n";
                    value++;
                }
                usrControl.pnlSourceValue.ToolTip = tooltip;


                // Index 2 puts the panel in the external window's standalone host. That window is
                // resized to 650 and brought to the front.
                if (FormDisplay == 2)//stand alone graph
                {
                    this.usrControl.Height = 80;
                    this.mParent.ExternalControl.Height = 650;
                    this.usrControl.VerticalAlignment = VerticalAlignment.Top;
                    // The panel is removed from all three hosts before it is added, so pressing
                    // Save again moves it instead of placing it a second time.
                    this.mParent.ExternalControl.RemoveItem(usrControl);
                    this.mParent.RemoveItem(1, usrControl);
                    this.mParent.RemoveItem(2, usrControl);
                    this.mParent.ExternalControl.AddItem(this, usrControl);
                    this.EquipmentStatus = "Standalone Plot";

                    mParent.ExternalControl.Show();
                    mParent.ExternalControl.Focus();
                    isEnabled = true;
                }
                else
                {
                    this.usrControl.Height = 80;
                    this.mParent.ExternalControl.Height = 150;
                    this.usrControl.VerticalAlignment = VerticalAlignment.Top;
                    this.mParent.ExternalControl.RemoveItem(usrControl);
                    this.mParent.RemoveItem(1, usrControl);
                    this.mParent.RemoveItem(2, usrControl);
                    // Graph index 0 maps to host slot 1 and index 1 to slot 2. The status text
                    // shows that slot, for example "Plot in Port1".
                    this.mParent.AddItem(FormDisplay == 0 ? 1 : 2, this, usrControl);
                    this.EquipmentStatus = "Plot in Port" + (FormDisplay + 1).ToString();
                    isEnabled = true;
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog("BRIVATRABatteryMonitorRuntime", "EnableBRIVATRABatteryMonitor(object sender, System.Windows.RoutedEventArgs e)", ex.Message);
            }
        }
        /// <summary>
        /// Play handler. It resets the standalone timebase when needed, clears the old points from
        /// this equipment's lines, starts a poll thread, and switches the menu to Stop. It reads
        /// the graph combo box directly, not FormDisplay. A selection of -1 makes FindGraph return
        /// null, and the exception is logged.
        /// </summary>
        public void StartRun()
        {
            try
            {
                if (usrBatteryMonitorSetting.cmbGraphDisplay.SelectedIndex == 2)
                {
                    // Total milliseconds since DateTime.MinValue. This stays far below the range
                    // where a double loses whole-millisecond precision.
                    var iMsNow = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;

                    CurrentTimebase_Offset = iMsNow;

                    mParent.ExternalControl.BRIVATRATabControl_ResetTimebase();
                }
                // Only lines whose description contains one of the seven keys are cleared. Other
                // equipment sharing the graph keeps its data.
                Graph g = this.FindGraph(this.usrBatteryMonitorSetting.cmbGraphDisplay.SelectedIndex);
                foreach (CLineGraph c in g.dictLineGraph.Values)
                {
                    if (c.lineChart.Description.IndexOf(this.BATTERY_SOURCE) != -1 || c.lineChart.Description.IndexOf(this.BATTERY_LEVEL) != -1
                        || c.lineChart.Description.IndexOf(this.BATTERY_CURRENT) != -1 || c.lineChart.Description.IndexOf(this.BATTERY_POWER) != -1
                        || c.lineChart.Description.IndexOf(this.BATTERY_STATUS) != -1 || c.lineChart.Description.IndexOf(this.BATTERY_TEMP) != -1
                        || c.lineChart.Description.IndexOf(this.BATTERY_VOLTAGE) != -1)
                    {
                        c.ClearGraph();
                    }
                }
                // Starts polling. Until IsLog is set, the thread loops without downloading.
                GetData();
                SetContextMenu(false);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("BRIVATRABatteryMonitorRuntime", "StartRun()", ex.Message);
            }
        }
        /// <summary>
        /// Marks the run as "Terminated", clears isStart so the poll loop stops at its next check,
        /// and puts Play back in the menu. The lines keep their data.
        /// </summary>
        public void StopRun()
        {
            try
            {
                this.EquipmentStatus = "Terminated";
                isStart = false;

                SetContextMenu(true);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("BRIVATRABatteryMonitorRuntime", "StopRun()", ex.Message);

            }
        }

        /// <summary>
        /// Presses a WPF button through its UI Automation invoke pattern, which raises its Click as
        /// a user press would. Failures such as a button that cannot be invoked are logged.
        /// </summary>
        public void InvokeButtonMain(System.Windows.Controls.Button target)
        {
            try
            {

                ButtonAutomationPeer peer = new ButtonAutomationPeer(target);

                IInvokeProvider invokeProv = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;

                invokeProv.Invoke();
            }
            catch (Exception ex)
            {
                Logger.WriteLog("BRIVATRABatteryMonitorRuntime", "InvokeButtonMain(Button target)", ex.Message);
            }
        }
        /// <summary>
        /// Applies the settings and rebuilds this equipment's lines. It must run on the UI thread,
        /// because the colour picker and the checkbox reads outside the Invoke blocks touch
        /// controls directly. The order is: copy the settings, pick colours modally, remove the old
        /// lines everywhere, then add the checked ones.
        /// </summary>
        public void InitializeGraph()
        {
            // Copies the settings into the runtime properties and sets the unit labels. It also
            // clears isStart, so a running poll thread stops at its next check.
            this.usrBatteryMonitorSetting.Dispatcher.Invoke(new Action(() =>
            {
                this.IsLog = this.usrBatteryMonitorSetting.chkEnableLogging.IsChecked.Value;
                this.IP = this.usrBatteryMonitorSetting.txtIP.Text;
                this.Port = this.usrBatteryMonitorSetting.txtPort.Text;
                this.FormDisplay = this.usrBatteryMonitorSetting.cmbGraphDisplay.SelectedIndex;
                try
                {
                    // Any bad or empty interval text falls back to 1000 ms without logging, unlike
                    // SaveState.
                    this.Sleep = Int32.Parse(this.usrBatteryMonitorSetting.txtSleep.Text);
                }
                catch
                {
                    this.Sleep = 1000;
                }
                try
                {
                    // SelectionBoxItem is null when nothing is selected. ToString then throws,
                    // which is caught below, and the unit becomes "mA".
                    this.CurrentUnit = this.usrBatteryMonitorSetting.cmbCurrentUnit.SelectionBoxItem.ToString();
                    switch (CurrentUnit)
                    {
                        case "mA":
                            usrControl.txtCurrentLabel.Content = "Current (mA):";
                            usrControl.txtPowerLabel.Content = "Power (mW)";
                            break;
                        case "A":
                            usrControl.txtCurrentLabel.Content = "Current (A):";
                            usrControl.txtPowerLabel.Content = "Power (W)";
                            break;
                    }

                }
                catch (Exception ex)
                {
                    Logger.WriteLog("BRIVATRABatteryMonitorRuntime", "InitializeGraph()", ex.Message);
                    this.CurrentUnit = "mA";
                }
                this.isStart = false;

            }));
            // The picker is given one entry per checked reading. Its colours are read back by key
            // after the dialog closes.
            PowerApp.Controls.frmElleZaPresetColours elleZaColorPicker = new PowerApp.Controls.frmElleZaPresetColours();

            
            if (this.usrBatteryMonitorSetting.chkLevel.IsChecked == true)
            {
                elleZaColorPicker.AddGraphComponent(this.BATTERY_LEVEL);
            }
            
            if (this.usrBatteryMonitorSetting.chkTemp.IsChecked == true)
            {
                elleZaColorPicker.AddGraphComponent(this.BATTERY_TEMP);
            }
            if (this.usrBatteryMonitorSetting.chkStatus.IsChecked == true)
            {
                elleZaColorPicker.AddGraphComponent(this.BATTERY_STATUS);
            }
            if (this.usrBatteryMonitorSetting.chkVoltage.IsChecked == true)
            {
                elleZaColorPicker.AddGraphComponent(this.BATTERY_VOLTAGE);
            }
            if (this.usrBatteryMonitorSetting.chkCurrent.IsChecked == true)
            {
                elleZaColorPicker.AddGraphComponent(this.BATTERY_CURRENT);
            }
            if (this.usrBatteryMonitorSetting.chkPower.IsChecked == true)
            {
                elleZaColorPicker.AddGraphComponent(this.BATTERY_POWER);
            }
            if (this.usrBatteryMonitorSetting.chkSource.IsChecked == true)
            {
                elleZaColorPicker.AddGraphComponent(this.BATTERY_SOURCE);
            }


            // Modal; this blocks until the user closes the picker.
            elleZaColorPicker.ShowDialog();
            // Old lines and the panel are removed from all three graphs and hosts before new ones
            // are added. This keeps a reading from being added twice when Save is pressed again.
            RemoveSingleGraph();
            this.usrBatteryMonitorSetting.Dispatcher.Invoke(new Action(() =>
            {
                // With logging unchecked, no lines are added and all value panels stay hidden
                // after the removal above.
                if (this.usrBatteryMonitorSetting.chkEnableLogging.IsChecked == true)
                {
                    Random rnd = new Random();
                    List<string> lstDesiredCheckBoxes = new List<string>();
                    if (this.usrBatteryMonitorSetting.chkLevel.IsChecked == true)
                    {
                        lstDesiredCheckBoxes.Add(this.BATTERY_LEVEL);
                        // The graph takes a System.Drawing colour built from R, G and B only, so
                        // its alpha is 255. The panel uses the picker's WPF colour, which keeps
                        // the chosen alpha.
                        System.Drawing.Color clr = System.Drawing.Color.FromArgb(elleZaColorPicker.GetSelectedElleZa(this.BATTERY_LEVEL).Colour.R, elleZaColorPicker.GetSelectedElleZa(this.BATTERY_LEVEL).Colour.G, elleZaColorPicker.GetSelectedElleZa(this.BATTERY_LEVEL).Colour.B);
                        System.Windows.Media.Color wpfclr = elleZaColorPicker.GetSelectedElleZa(this.BATTERY_LEVEL).Colour;
                        FindGraph(this.FormDisplay).AddGraph(this.BATTERY_LEVEL, clr, null, true);
                        usrControl.pnlLevel.Visibility = Visibility.Visible;
                        usrControl.pnlLevelValue.Background = new SolidColorBrush(wpfclr);
                        

                    }
                    if (this.usrBatteryMonitorSetting.chkTemp.IsChecked == true)
                    {
                        lstDesiredCheckBoxes.Add(this.BATTERY_TEMP);
                        System.Drawing.Color clr = System.Drawing.Color.FromArgb(elleZaColorPicker.GetSelectedElleZa(this.BATTERY_TEMP).Colour.R, elleZaColorPicker.GetSelectedElleZa(this.BATTERY_TEMP).Colour.G, elleZaColorPicker.GetSelectedElleZa(this.BATTERY_TEMP).Colour.B);
                        System.Windows.Media.Color wpfclr = elleZaColorPicker.GetSelectedElleZa(this.BATTERY_TEMP).Colour;
                        FindGraph(this.FormDisplay).AddGraph(this.BATTERY_TEMP, clr, null, true);
                        usrControl.pnlTemp.Visibility = Visibility.Visible;
                        usrControl.pnlTempValue.Background = new SolidColorBrush(wpfclr);
                        
                    }
                    if (this.usrBatteryMonitorSetting.chkStatus.IsChecked == true)
                    {
                        lstDesiredCheckBoxes.Add(this.BATTERY_STATUS);
                        System.Drawing.Color clr = System.Drawing.Color.FromArgb(elleZaColorPicker.GetSelectedElleZa(this.BATTERY_STATUS).Colour.R, elleZaColorPicker.GetSelectedElleZa(this.BATTERY_STATUS).Colour.G, elleZaColorPicker.GetSelectedElleZa(this.BATTERY_STATUS).Colour.B);
                        System.Windows.Media.Color wpfclr = elleZaColorPicker.GetSelectedElleZa(this.BATTERY_STATUS).Colour;
                        // Status names are plotted at fixed heights: Charging 0, Discharging 1,
                        // Full 2, NotCharging 3, Unknown 4. These are the heights this line is
                        // created with, whatever the enum order in the tooltip.
                        Dictionary<string, double> Annotation = new Dictionary<string, double>();
                        Annotation.Add(BatteryStatus.Charging.ToString(), 0);
                        Annotation.Add(BatteryStatus.NotCharging.ToString(), 3);
                        Annotation.Add(BatteryStatus.Discharging.ToString(), 1);
                        Annotation.Add(BatteryStatus.Full.ToString(), 2);
                        Annotation.Add(BatteryStatus.Unknown.ToString(), 4);
                        FindGraph(this.FormDisplay).AddGraph(this.BATTERY_STATUS, clr, Annotation, false);
                        usrControl.pnlBatteryStatus.Visibility = Visibility.Visible;
                        usrControl.pnlBatteryStatusValue.Background = new SolidColorBrush(wpfclr);
                        
                    }
                    if (this.usrBatteryMonitorSetting.chkVoltage.IsChecked == true)
                    {
                        lstDesiredCheckBoxes.Add(this.BATTERY_VOLTAGE);
                        System.Drawing.Color clr = System.Drawing.Color.FromArgb(elleZaColorPicker.GetSelectedElleZa(this.BATTERY_VOLTAGE).Colour.R, elleZaColorPicker.GetSelectedElleZa(this.BATTERY_VOLTAGE).Colour.G, elleZaColorPicker.GetSelectedElleZa(this.BATTERY_VOLTAGE).Colour.B);
                        System.Windows.Media.Color wpfclr = elleZaColorPicker.GetSelectedElleZa(this.BATTERY_VOLTAGE).Colour;
                        FindGraph(this.FormDisplay).AddGraph(this.BATTERY_VOLTAGE, clr, null, true);
                        usrControl.pnlVoltage.Visibility = Visibility.Visible;
                        usrControl.pnlVoltageValue.Background = new SolidColorBrush(wpfclr);
                        

                    }
                    if (this.usrBatteryMonitorSetting.chkCurrent.IsChecked == true)
                    {
                        lstDesiredCheckBoxes.Add(this.BATTERY_CURRENT);
                        System.Drawing.Color clr = System.Drawing.Color.FromArgb(elleZaColorPicker.GetSelectedElleZa(this.BATTERY_CURRENT).Colour.R, elleZaColorPicker.GetSelectedElleZa(this.BATTERY_CURRENT).Colour.G, elleZaColorPicker.GetSelectedElleZa(this.BATTERY_CURRENT).Colour.B);
                        System.Windows.Media.Color wpfclr = elleZaColorPicker.GetSelectedElleZa(this.BATTERY_CURRENT).Colour;
                        FindGraph(this.FormDisplay).AddGraph(this.BATTERY_CURRENT, clr, null, true);
                        usrControl.pnlCurrent.Visibility = Visibility.Visible;
                        usrControl.pnlCurrentValue.Background = new SolidColorBrush(wpfclr);
                        
                    }
                    if (this.usrBatteryMonitorSetting.chkPower.IsChecked == true)
                    {
                        lstDesiredCheckBoxes.Add(this.BATTERY_POWER);
                        System.Drawing.Color clr = System.Drawing.Color.FromArgb(elleZaColorPicker.GetSelectedElleZa(this.BATTERY_POWER).Colour.R, elleZaColorPicker.GetSelectedElleZa(this.BATTERY_POWER).Colour.G, elleZaColorPicker.GetSelectedElleZa(this.BATTERY_POWER).Colour.B);
                        System.Windows.Media.Color wpfclr = elleZaColorPicker.GetSelectedElleZa(this.BATTERY_POWER).Colour;
                        FindGraph(this.FormDisplay).AddGraph(this.BATTERY_POWER, clr, null, true);
                        usrControl.pnlPower.Visibility = Visibility.Visible;
                        usrControl.pnlPowerValue.Background = new SolidColorBrush(wpfclr);
                        

                    }
                    if (this.usrBatteryMonitorSetting.chkSource.IsChecked == true)
                    {
                        lstDesiredCheckBoxes.Add(this.BATTERY_SOURCE);
                        System.Drawing.Color clr = System.Drawing.Color.FromArgb(elleZaColorPicker.GetSelectedElleZa(this.BATTERY_SOURCE).Colour.R, elleZaColorPicker.GetSelectedElleZa(this.BATTERY_SOURCE).Colour.G, elleZaColorPicker.GetSelectedElleZa(this.BATTERY_SOURCE).Colour.B);
                        System.Windows.Media.Color wpfclr = elleZaColorPicker.GetSelectedElleZa(this.BATTERY_SOURCE).Colour;
                        // Source names are plotted at fixed heights: Battery 0, Ac 1, Usb 2,
                        // Wireless 3, Other 4.
                        Dictionary<string, double> Annotation = new Dictionary<string, double>();
                        Annotation.Add(PowerSource.Ac.ToString(), 1);
                        Annotation.Add(PowerSource.Battery.ToString(), 0);
                        Annotation.Add(PowerSource.Wireless.ToString(), 3);
                        Annotation.Add(PowerSource.Usb.ToString(), 2);
                        Annotation.Add(PowerSource.Other.ToString(), 4);
                        FindGraph(this.FormDisplay).AddGraph(this.BATTERY_SOURCE, clr, Annotation, false);
                        usrControl.pnlSource.Visibility = Visibility.Visible;
                        usrControl.pnlSourceValue.Background = new SolidColorBrush(wpfclr);
                    }
                }
            }));
        }
        /// <summary>
        /// Removes the panel from every host, hides all seven value rows, and removes all seven
        /// keyed lines from each of the three graphs. This does the same steps as
        /// RemoveSingleGraph.
        /// </summary>
        private void RemoveAllGraph()
        {
            try
            {
                this.usrBatteryMonitorSetting.Dispatcher.Invoke(new Action(() =>
                {
                    // Both host kinds are cleared so the panel is not left in any slot.
                    this.mParent.ExternalControl.RemoveItem(this.usrControl);
                    this.mParent.RemoveItem(1, this.usrControl);
                    this.mParent.RemoveItem(2, this.usrControl);                    
                    this.usrControl.pnlLevel.Visibility = Visibility.Hidden;
                    this.usrControl.pnlTemp.Visibility = Visibility.Hidden;
                    this.usrControl.pnlVoltage.Visibility = Visibility.Hidden;
                    this.usrControl.pnlCurrent.Visibility = Visibility.Hidden;
                    this.usrControl.pnlPower.Visibility = Visibility.Hidden;
                    this.usrControl.pnlBatteryStatus.Visibility = Visibility.Hidden;
                    this.usrControl.pnlSource.Visibility = Visibility.Hidden;
                    // Every graph is cleared whatever FormDisplay is, so lines left from an
                    // earlier graph choice are removed too.
                    this.FindGraph(0).RemoveGraph(this.BATTERY_LEVEL);
                    this.FindGraph(0).RemoveGraph(this.BATTERY_CURRENT);
                    this.FindGraph(0).RemoveGraph(this.BATTERY_SOURCE);
                    this.FindGraph(0).RemoveGraph(this.BATTERY_STATUS);
                    this.FindGraph(0).RemoveGraph(this.BATTERY_TEMP);
                    this.FindGraph(0).RemoveGraph(this.BATTERY_VOLTAGE);
                    this.FindGraph(0).RemoveGraph(this.BATTERY_POWER);
                    this.FindGraph(1).RemoveGraph(this.BATTERY_LEVEL);
                    this.FindGraph(1).RemoveGraph(this.BATTERY_CURRENT);
                    this.FindGraph(1).RemoveGraph(this.BATTERY_SOURCE);
                    this.FindGraph(1).RemoveGraph(this.BATTERY_STATUS);
                    this.FindGraph(1).RemoveGraph(this.BATTERY_TEMP);
                    this.FindGraph(1).RemoveGraph(this.BATTERY_VOLTAGE);
                    this.FindGraph(1).RemoveGraph(this.BATTERY_POWER);
                    this.FindGraph(2).RemoveGraph(this.BATTERY_LEVEL);
                    this.FindGraph(2).RemoveGraph(this.BATTERY_CURRENT);
                    this.FindGraph(2).RemoveGraph(this.BATTERY_SOURCE);
                    this.FindGraph(2).RemoveGraph(this.BATTERY_STATUS);
                    this.FindGraph(2).RemoveGraph(this.BATTERY_TEMP);
                    this.FindGraph(2).RemoveGraph(this.BATTERY_VOLTAGE);
                    this.FindGraph(2).RemoveGraph(this.BATTERY_POWER);
                }));

            }
            catch (Exception ex)
            {
                Logger.WriteLog("BRIVATRABatteryMonitorRuntime", "RemoveAllGraph()", ex.Message);
            }
        }

        /// <summary>
        /// The same removal as RemoveAllGraph, run on the settings page's UI thread.
        /// InitializeGraph uses it before re-adding lines, and Detached uses it to leave no trace.
        /// </summary>
        private void RemoveSingleGraph()
        {
            try
            {
                this.usrBatteryMonitorSetting.Dispatcher.Invoke(new Action(() =>
                {
                    this.mParent.ExternalControl.RemoveItem(this.usrControl);
                    this.mParent.RemoveItem(1, usrControl);
                    this.mParent.RemoveItem(2, usrControl);                    
                    this.usrControl.pnlLevel.Visibility = Visibility.Hidden;
                    this.usrControl.pnlTemp.Visibility = Visibility.Hidden;
                    this.usrControl.pnlVoltage.Visibility = Visibility.Hidden;
                    this.usrControl.pnlCurrent.Visibility = Visibility.Hidden;
                    this.usrControl.pnlPower.Visibility = Visibility.Hidden;
                    this.usrControl.pnlBatteryStatus.Visibility = Visibility.Hidden;
                    this.usrControl.pnlSource.Visibility = Visibility.Hidden;
                    this.FindGraph(0).RemoveGraph(this.BATTERY_LEVEL);
                    this.FindGraph(0).RemoveGraph(this.BATTERY_CURRENT);
                    this.FindGraph(0).RemoveGraph(this.BATTERY_SOURCE);
                    this.FindGraph(0).RemoveGraph(this.BATTERY_STATUS);
                    this.FindGraph(0).RemoveGraph(this.BATTERY_TEMP);
                    this.FindGraph(0).RemoveGraph(this.BATTERY_VOLTAGE);
                    this.FindGraph(0).RemoveGraph(this.BATTERY_POWER);
                    this.FindGraph(1).RemoveGraph(this.BATTERY_LEVEL);
                    this.FindGraph(1).RemoveGraph(this.BATTERY_CURRENT);
                    this.FindGraph(1).RemoveGraph(this.BATTERY_SOURCE);
                    this.FindGraph(1).RemoveGraph(this.BATTERY_STATUS);
                    this.FindGraph(1).RemoveGraph(this.BATTERY_TEMP);
                    this.FindGraph(1).RemoveGraph(this.BATTERY_VOLTAGE);
                    this.FindGraph(1).RemoveGraph(this.BATTERY_POWER);
                    this.FindGraph(2).RemoveGraph(this.BATTERY_LEVEL);
                    this.FindGraph(2).RemoveGraph(this.BATTERY_CURRENT);
                    this.FindGraph(2).RemoveGraph(this.BATTERY_SOURCE);
                    this.FindGraph(2).RemoveGraph(this.BATTERY_STATUS);
                    this.FindGraph(2).RemoveGraph(this.BATTERY_TEMP);
                    this.FindGraph(2).RemoveGraph(this.BATTERY_VOLTAGE);
                    this.FindGraph(2).RemoveGraph(this.BATTERY_POWER);
                }));
            }
            catch (Exception ex)
            {
                Logger.WriteLog("BRIVATRABatteryMonitorRuntime", "RemoveSingleGraph()", ex.Message);
            }
        }
        /// <summary>
        /// Maps a graph index to its control. Any value outside 0 to 2, such as -1 for no
        /// selection, returns null, and callers then fail on the first member access.
        /// </summary>
        private Graph FindGraph(int intType)
        {
            switch (intType)
            {
                case 0:
                    return mParent.chrt1;

                case 1:
                    return mParent.chrt2;

                case 2:
                    return mParent.ExternalControl.grphStandalone;

                default:
                    return null;
            }
        }
        /// <summary>
        /// One poll step on the worker thread. It downloads, parses and converts on this thread,
        /// then updates the graph and labels through the dispatcher. Any failure, including a parse
        /// error inside the dispatched block, stops the run.
        /// </summary>
        private void RetrieveData()
        {
            try
            {
                // With logging off, the call does nothing and the loop simply sleeps again.
                if (this.IsLog)
                {
                    WebClient client = new WebClient();
                    string html = "";
                    if (this.IP.IndexOf("/phone") > -1)
                    {
                        html = client.DownloadString("http://" + this.IP);
                    }
                    else
                    {
                        html = client.DownloadString("http://" + this.IP + ":" + Port + "/battery");
                    }


                    // The response is read as HTML. Every non-blank text node is trimmed and kept
                    // in document order, so JSON wrapped in markup is recovered as text.
                    HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(html);
                    List<string> nodes = new List<string>();

                    foreach (HtmlAgilityPack.HtmlNode node in doc.DocumentNode.DescendantNodesAndSelf())
                    {
                        if (node.NodeType == HtmlAgilityPack.HtmlNodeType.Text)
                        {
                            if (node.InnerText.Trim() != "")
                            {
                                nodes.Add(node.InnerText.Trim());
                            }

                        }
                    }
                    // The text pieces are joined with single spaces and then read as JSON into the
                    // battery model. Numeric fields arrive as strings and are parsed below.
                    string html_data = string.Join(" ", nodes);
                    BRIVATRABatteryModel data = JsonConvert.DeserializeObject<BRIVATRABatteryModel>(html_data);

                    // Invoke waits for the UI update to finish, and an exception thrown inside it
                    // comes back to this thread's catch block.
                    this.usrBatteryMonitorSetting.Dispatcher.Invoke(new Action(() =>
                    {
                        
                        if (this.usrBatteryMonitorSetting.chkLevel.IsChecked == true)
                        {
                            // The remaining charge is plotted and shown as parsed, with no
                            // rounding.
                            this.FindGraph(FormDisplay).UpdateGraph(this.BATTERY_LEVEL, double.Parse(data.data.RemainingChargePercent));
                            this.usrControl.txtLevel.Content = (double.Parse(data.data.RemainingChargePercent)).ToString() ?? "";
                        }
                        if (this.usrBatteryMonitorSetting.chkTemp.IsChecked == true)
                        {
                            this.FindGraph(FormDisplay).UpdateGraph(this.BATTERY_TEMP, double.Parse(data.data.Temperature));
                            // Temperature is shown with two decimals, for example "31.5" is shown
                            // as "31.50". The plotted value is not rounded.
                            this.usrControl.txtTemperature.Content = (double.Parse(data.data.Temperature)).ToString("0.00") ?? "";
                        }
                        if (this.usrBatteryMonitorSetting.chkStatus.IsChecked == true)
                        {
                            this.usrControl.txtStatus.Content = data.data.status ?? "";
                            // The status string is passed to the line as text. The empty-string
                            // fallback applies only to the label.
                            this.FindGraph(FormDisplay).UpdateGraph(this.BATTERY_STATUS, data.data.status);
                        }
                        if (this.usrBatteryMonitorSetting.chkVoltage.IsChecked == true)
                        {
                            // Voltage arrives divided by 1000 later: "4123" gives 4.123, rounded
                            // to 4.12, shown as "4.12".
                            this.FindGraph(FormDisplay).UpdateGraph(this.BATTERY_VOLTAGE, Math.Round((double.Parse(data.data.VoltageNow) / 1000), 2));
                            this.usrControl.txtVoltage.Content = (Math.Round((double.Parse(data.data.VoltageNow) / 1000), 2)).ToString("0.00") ?? "";
                        }
                        if (this.usrBatteryMonitorSetting.chkCurrent.IsChecked == true)
                        {
                            // In mA the raw value is only rounded to 2 decimals. In A it is
                            // divided by 1000 and rounded to a precision chosen from the raw
                            // value's size.
                            double value = 0;
                            int precision = 2;
                            value = double.Parse(data.data.CurrentNow);
                            switch (this.CurrentUnit)
                            {
                                case "mA":
                                    precision = 2;
                                    value = Math.Round(value, precision);
                                    break;
                                case "A":
                                    // The precision is picked from the undivided value. For raw
                                    // 523.4, the size is at least 10, so the precision is 2 and
                                    // the result is 0.5234 rounded to 0.52. For raw 5.7, the
                                    // precision is 3 and 0.0057 rounds to 0.006.
                                    if (Math.Abs(value) < 0.01)
                                        precision = 6;
                                    else if (Math.Abs(value) < 0.1)
                                        precision = 5;
                                    else if (Math.Abs(value) < 1)
                                        precision = 4;
                                    else if (Math.Abs(value) < 10)
                                        precision = 3;
                                    else precision = 2;

                                    // The number is parsed again from the model, so the unrounded
                                    // raw value is divided.
                                    value = Math.Round((double.Parse(data.data.CurrentNow) / 1000), precision);


                                    break;
                            }

                            this.FindGraph(FormDisplay).UpdateGraph(this.BATTERY_CURRENT, value);
                            this.usrControl.txtCurrent.Content = value.ToString() ?? "";
                        }
                        if (this.usrBatteryMonitorSetting.chkPower.IsChecked == true)
                        {
                            // Current is converted exactly as in the block above. Power is then
                            // voltage in volts times that current, so it comes out in mW for "mA"
                            // and in W for "A".
                            double cvalue = 0;
                            int precision = 2;
                            cvalue = double.Parse(data.data.CurrentNow);
                            switch (this.CurrentUnit)
                            {
                                case "mA":
                                    precision = 2;
                                    cvalue = Math.Round(cvalue, precision);
                                    break;
                                case "A":
                                    if (Math.Abs(cvalue) < 0.01)
                                        precision = 6;
                                    else if (Math.Abs(cvalue) < 0.1)
                                        precision = 5;
                                    else if (Math.Abs(cvalue) < 1)
                                        precision = 4;
                                    else if (Math.Abs(cvalue) < 10)
                                        precision = 3;
                                    else precision = 2;

                                    cvalue = Math.Round((double.Parse(data.data.CurrentNow) / 1000), precision);


                                    break;
                            }
                            // For VoltageNow "4000" and CurrentNow "500": in "mA" this gives 4.0 ×
                            // 500 = 2000; in "A" it gives 4.0 × 0.5 = 2, at the precision picked
                            // for the current.
                            double value = Math.Round((double.Parse(data.data.VoltageNow) / 1000) * cvalue, precision);

                            this.FindGraph(FormDisplay).UpdateGraph(this.BATTERY_POWER, value);
                            this.usrControl.txtPower.Content = value.ToString() ?? "";
                        }
                        if (this.usrBatteryMonitorSetting.chkSource.IsChecked == true)
                        {
                            this.usrControl.txtSource.Content = data.data.PowerSource ?? "";
                            this.FindGraph(FormDisplay).UpdateGraph(this.BATTERY_SOURCE, data.data.PowerSource);
                        }
                        // Counted only after a full update has run without an exception.
                        intCount++;
                    }));
                }
            }
            catch (Exception ex)
            {
                // One failed poll ends the run. isStart is cleared at once for the loop, and
                // StopRun runs on the parent's UI thread to set the status and restore the Play
                // menu.
                Logger.WriteLog("BRIVATRABatteryMonitorRuntime", "RetrieveData()", ex.Message);
                isStart = false;
                mParent.Dispatcher.Invoke(new Action(() => this.StopRun()));
            }
        }

        /// <summary>
        /// Poll loop body for the thread started by GetData. It repeats download-and-sleep until
        /// the run flag is cleared or GetData hands the poller role to a newer thread.
        /// </summary>
        private void ThrGetData()
        {
            // The identity check lets GetData restart polling without waiting. An earlier thread
            // sees it is no longer pollThread and exits after its current sleep.
            while (this.isStart && ReferenceEquals(this.pollThread, Thread.CurrentThread))
            {
                try
                {
                    // The status is written again on each pass, so any other status set while the
                    // loop is still running is replaced.
                    this.EquipmentStatus = "Running";
                    this.RetrieveData();
                    // Sleep is read on every pass, so a new interval applies from the next pause.
                    Thread.Sleep(this.Sleep);
                }
                catch (Exception ex)
                {
                    Logger.WriteLog("BRIVATRABatteryMonitorRuntime", "ThrGetData()", ex.Message);

                }
            }
        }
        /// <summary>
        /// Asks the selected graph, on the UI thread, to add the given number of generated points.
        /// The default is 10000.
        /// </summary>
        private void PlotFakeData(int FakePoint = 10000)
        {
            this.usrBatteryMonitorSetting.Dispatcher.Invoke(new Action(() => {
                FindGraph(this.FormDisplay).FakeDataPoint(FakePoint);
            }));
        }
        /// <summary>
        /// Sets isStart before the thread starts, so the new loop's first check passes.
        /// </summary>
        public void GetData()
        {
            isStart = true;
            // Each call starts a new thread and makes it the current poller; an older thread
            // ends at its next loop check.
            Thread t = new Thread(ThrGetData);
            pollThread = t;
            t.Start();
        }
        /// <summary>
        /// Copies the settings controls into the serializable properties. The interval and unit
        /// fall back to 1000 and "mA" with a log entry. It reads controls directly, so it must run
        /// on the UI thread.
        /// </summary>
        public override void SaveState()
        {
            this.IsLog = this.usrBatteryMonitorSetting.chkEnableLogging.IsChecked.Value;
            this.IP = this.usrBatteryMonitorSetting.txtIP.Text;
            this.Port = this.usrBatteryMonitorSetting.txtPort.Text;
            this.FormDisplay = this.usrBatteryMonitorSetting.cmbGraphDisplay.SelectedIndex;
            try
            {
                this.Sleep = Int32.Parse(this.usrBatteryMonitorSetting.txtSleep.Text);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("BRIVATRABatteryMonitorRuntime", "SaveState()", ex.Message);
                this.Sleep = 1000;
            }
            try
            {
                this.CurrentUnit = this.usrBatteryMonitorSetting.cmbCurrentUnit.SelectionBoxItem.ToString();
                
            }
            catch (Exception ex)
            {
                Logger.WriteLog("BRIVATRABatteryMonitorRuntime", "SaveState()", ex.Message);
                this.CurrentUnit = "mA";
            }
            // IsChecked.Value requires each checkbox to hold true or false, not null.
            isChkLevel = this.usrBatteryMonitorSetting.chkLevel.IsChecked.Value;
            isChkTemp = this.usrBatteryMonitorSetting.chkTemp.IsChecked.Value;
            isChkCurrent = this.usrBatteryMonitorSetting.chkCurrent.IsChecked.Value;
            isChkVoltage = this.usrBatteryMonitorSetting.chkVoltage.IsChecked.Value;
            isChkStatus = this.usrBatteryMonitorSetting.chkStatus.IsChecked.Value;
            isChkSource = this.usrBatteryMonitorSetting.chkSource.IsChecked.Value;
            isChkPower = this.usrBatteryMonitorSetting.chkPower.IsChecked.Value;
            CurrentUnitIndex = this.usrBatteryMonitorSetting.cmbCurrentUnit.SelectedIndex;
            // Only cmbOSType index 0 counts as Android; every other index, including -1, stores
            // false.
            if (this.usrBatteryMonitorSetting.cmbOSType.SelectedIndex == 0)
            {
                this.isAndroid = true;
            }
            else
            {
                this.isAndroid = false;
            }
        }


        /// <summary>
        /// Clears the run flag only. The poll loop ends at its next check, but the status and menu
        /// stay as they were.
        /// </summary>
        public override void StopEquipmentRun()
        {
            this.isStart = false;

        }
        /// <summary>
        /// Rebuilds both pages from the saved properties and wires the same events as the
        /// two-argument constructor. mParent must already be set, because it is passed to the run
        /// control.
        /// </summary>
        public override void LoadState()
        {

            // The pages are not serialized, so new ones are created here and also assigned to
            // EditPage and RunPage.
            EditPage = usrBatteryMonitorSetting = new BRIVATRABatteryMonitorSettings();
            RunPage = usrControl = new usrBRIVATRABatteryControl(mParent);

            //ctxMenu
            usrControl.ctxMenu1_Temp.Click += ctxMenu_ToggleElleZaVisibility;
            usrControl.ctxMenu1_Level.Click += ctxMenu_ToggleElleZaVisibility;
            usrControl.ctxMenu1_Voltage.Click += ctxMenu_ToggleElleZaVisibility;
            usrControl.ctxMenu1_Current.Click += ctxMenu_ToggleElleZaVisibility;
            usrControl.ctxMenu1_Power.Click += ctxMenu_ToggleElleZaVisibility;

            usrControl.ctxMenu2_Temp.Click += ctxMenu_ChangeElleZaColor;
            usrControl.ctxMenu2_Level.Click += ctxMenu_ChangeElleZaColor;
            usrControl.ctxMenu2_Voltage.Click += ctxMenu_ChangeElleZaColor;
            usrControl.ctxMenu2_Current.Click += ctxMenu_ChangeElleZaColor;
            usrControl.ctxMenu2_Power.Click += ctxMenu_ChangeElleZaColor;
            usrControl.ctxMenu2_Status.Click += ctxMenu_ChangeElleZaColor;
            usrControl.ctxMenu2_Source.Click += ctxMenu_ChangeElleZaColor;

            usrControl.ctxMenu3_Temp.Click += ctxMenu_ChangeElleZaXOffset;
            usrControl.ctxMenu3_Level.Click += ctxMenu_ChangeElleZaXOffset;
            usrControl.ctxMenu3_Voltage.Click += ctxMenu_ChangeElleZaXOffset;
            usrControl.ctxMenu3_Current.Click += ctxMenu_ChangeElleZaXOffset;
            usrControl.ctxMenu3_Power.Click += ctxMenu_ChangeElleZaXOffset;
            usrControl.LinkedEquipment = this;


            // Hooks Save before the saved values are written into the controls.
            usrBatteryMonitorSetting.Save.Click += EnableBRIVATRABatteryMonitor;
            usrBatteryMonitorSetting.txtIP.TextChanged += TxtIP_TextChanged;
            // Setting the text raises TextChanged, already hooked above, which copies the same
            // value back into IP.
            usrBatteryMonitorSetting.txtIP.Text = IP;
            usrBatteryMonitorSetting.txtPort.Text = Port;
            usrBatteryMonitorSetting.chkEnableLogging.IsChecked = this.IsLog;
            usrBatteryMonitorSetting.cmbGraphDisplay.SelectedIndex = FormDisplay;
            usrBatteryMonitorSetting.txtSleep.Text = Sleep.ToString();
            usrBatteryMonitorSetting.chkLevel.IsChecked = this.isChkLevel;
            usrBatteryMonitorSetting.chkTemp.IsChecked = this.isChkTemp;
            usrBatteryMonitorSetting.chkCurrent.IsChecked = this.isChkCurrent;
            usrBatteryMonitorSetting.chkPower.IsChecked = this.isChkPower;
            usrBatteryMonitorSetting.chkVoltage.IsChecked = this.isChkVoltage;
            usrBatteryMonitorSetting.chkStatus.IsChecked = this.isChkStatus;
            usrBatteryMonitorSetting.chkSource.IsChecked = this.isChkSource;
            usrBatteryMonitorSetting.cmbCurrentUnit.SelectedIndex = this.CurrentUnitIndex;

            // Hooked before cmbOSType.SelectedIndex is assigned below, so the assignment can run
            // SetOSType as well. The branch below sets the same four boxes again either way.
            usrBatteryMonitorSetting.cmbOSType.SelectionChanged += SetOSType;
            // The saved OS type decides the four boxes. With Android they end up checked even if
            // isChkTemp, isChkVoltage, isChkCurrent or isChkPower were saved as false; otherwise
            // they are cleared and disabled.
            if (this.isAndroid)
            {
                
                usrBatteryMonitorSetting.cmbOSType.SelectedIndex = 0;
                usrBatteryMonitorSetting.chkTemp.IsEnabled = true;
                usrBatteryMonitorSetting.chkVoltage.IsEnabled = true;
                usrBatteryMonitorSetting.chkCurrent.IsEnabled = true;
                usrBatteryMonitorSetting.chkPower.IsEnabled = true;

                usrBatteryMonitorSetting.chkTemp.IsChecked = true;
                usrBatteryMonitorSetting.chkVoltage.IsChecked = true;
                usrBatteryMonitorSetting.chkCurrent.IsChecked = true;
                usrBatteryMonitorSetting.chkPower.IsChecked = true;

            }
            else
            {
                usrBatteryMonitorSetting.cmbOSType.SelectedIndex = 1;
                usrBatteryMonitorSetting.chkTemp.IsEnabled = false;
                usrBatteryMonitorSetting.chkVoltage.IsEnabled = false;
                usrBatteryMonitorSetting.chkCurrent.IsEnabled = false;
                usrBatteryMonitorSetting.chkPower.IsEnabled = false;

                usrBatteryMonitorSetting.chkTemp.IsChecked = false;
                usrBatteryMonitorSetting.chkVoltage.IsChecked = false;
                usrBatteryMonitorSetting.chkCurrent.IsChecked = false;
                usrBatteryMonitorSetting.chkPower.IsChecked = false;
            }
            // A freshly loaded instance is not polling, so Play is offered.
            SetContextMenu(true);




        }
        /// <summary>
        /// Selection handler for the OS type. Index 0 enables and checks temperature, voltage,
        /// current and power; any other index disables and clears them, so those four readings
        /// can't be chosen.
        /// </summary>
        public void SetOSType(object sender, RoutedEventArgs e)
        {
            if (this.usrBatteryMonitorSetting.cmbOSType.SelectedIndex == 0)
            {
                usrBatteryMonitorSetting.chkTemp.IsEnabled = true;
                usrBatteryMonitorSetting.chkVoltage.IsEnabled = true;
                usrBatteryMonitorSetting.chkCurrent.IsEnabled = true;
                usrBatteryMonitorSetting.chkPower.IsEnabled = true;

                usrBatteryMonitorSetting.chkTemp.IsChecked = true;
                usrBatteryMonitorSetting.chkVoltage.IsChecked = true;
                usrBatteryMonitorSetting.chkCurrent.IsChecked = true;
                usrBatteryMonitorSetting.chkPower.IsChecked = true;
            }
            else
            {
                usrBatteryMonitorSetting.chkTemp.IsEnabled = false; 
                usrBatteryMonitorSetting.chkVoltage.IsEnabled = false;
                usrBatteryMonitorSetting.chkCurrent.IsEnabled = false;
                usrBatteryMonitorSetting.chkPower.IsEnabled = false;

                usrBatteryMonitorSetting.chkTemp.IsChecked = false;
                usrBatteryMonitorSetting.chkVoltage.IsChecked = false;
                usrBatteryMonitorSetting.chkCurrent.IsChecked = false;
                usrBatteryMonitorSetting.chkPower.IsChecked = false;
            }
        }


        // Handle the context menu functionality
        private void ctxMenu_ToggleElleZaVisibility(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem selectedItem = sender as System.Windows.Controls.MenuItem;
            // The item's Tag plus the ID must equal a legend description exactly, unlike the
            // substring test in Chrt1_OnLineColorChanged. With no equal entry, nothing happens.
            string strLegentTag = selectedItem.Tag.ToString() + ID.ToString();
            Graph mGraph = FindGraph(FormDisplay);
            for (int i = 0; i < mGraph.lstLegend.Items.Count; i++)
            {
                LegentItem item = mGraph.lstLegend.Items[i] as LegentItem;
                if (item.Description == strLegentTag)
                {
                    // The line's visibility and the legend check mark are flipped together so they
                    // stay in step. Only the first matching entry is changed.
                    if (mGraph.dictLineGraph[strLegentTag].lineChart.Visibility == Visibility.Hidden)
                    {
                        item.IsCheck = true;
                        mGraph.dictLineGraph[strLegentTag].lineChart.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        item.IsCheck = false;
                        mGraph.dictLineGraph[strLegentTag].lineChart.Visibility = Visibility.Hidden;
                    }
                    return;
                }
            }
        }
        /// <summary>
        /// Finds the legend entry for the clicked reading, makes it the legend's selected item,
        /// then forwards the click to the graph's own colour handler with that selection in place.
        /// </summary>
        private void ctxMenu_ChangeElleZaColor(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem selectedItem = sender as System.Windows.Controls.MenuItem;
            // The key is built the same way as in the visibility toggle: Tag plus ID, compared
            // exactly.
            string strLegentTag = selectedItem.Tag.ToString() + ID.ToString();
            bool bFound = false;
            for (int i = 0; i < FindGraph(FormDisplay).lstLegend.Items.Count; i++)
            {
                LegentItem item = FindGraph(FormDisplay).lstLegend.Items[i] as LegentItem;
                if (item.Description == strLegentTag)
                {
                    FindGraph(FormDisplay).lstLegend.SelectedItem = FindGraph(FormDisplay).lstLegend.Items[i];
                    bFound = true;
                    break;
                }
            }
            // Without a matching legend entry, for example before the line was added, the graph's
            // handler is not called.
            if (bFound == true)
            {
                //Trigger the elleza context menu
                FindGraph(FormDisplay).LineMenuColor_Click(sender, e);

            }
        }
        /// <summary>
        /// Works like the colour handler, but forwards the click to the graph's offset handler once
        /// the matching legend entry is selected.
        /// </summary>
        private void ctxMenu_ChangeElleZaXOffset(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem selectedItem = sender as System.Windows.Controls.MenuItem;
            string strLegentTag = selectedItem.Tag.ToString() + ID.ToString();
            bool bFound = false;
            for (int i = 0; i < FindGraph(FormDisplay).lstLegend.Items.Count; i++)
            {
                LegentItem item = FindGraph(FormDisplay).lstLegend.Items[i] as LegentItem;
                if (item.Description == strLegentTag)
                {
                    FindGraph(FormDisplay).lstLegend.SelectedItem = FindGraph(FormDisplay).lstLegend.Items[i];
                    bFound = true;
                    break;
                }
            }
            if (bFound == true)
            {
                //Trigger the elleza context menu
                FindGraph(FormDisplay).LineMenuOffset_Click(sender, e);

            }

        }
        // For us to re-attached the options
        private void SetContextMenu(bool bPlayEnabled)
        {
            // Clears the menu and builds new items on every call, so the Play, Stop and Remove
            // handlers are never attached twice. The result is a disabled title with the ID, a
            // separator, Play or Stop, then Remove From Graph.
            usrControl.ContextMenu.Items.Clear();
            System.Windows.Controls.MenuItem ctxMenuPlay = new System.Windows.Controls.MenuItem();
            ctxMenuPlay.Header = "Play";
            ctxMenuPlay.Click += new RoutedEventHandler(PlayContextMenu);

            System.Windows.Controls.MenuItem ctxMenuStop = new System.Windows.Controls.MenuItem();
            ctxMenuStop.Header = "Stop";
            ctxMenuStop.Click += new RoutedEventHandler(StopContextMenu);

            System.Windows.Controls.MenuItem ctxMenuRemoveFromGraph = new System.Windows.Controls.MenuItem();
            ctxMenuRemoveFromGraph.Header = "Remove From Graph";
            ctxMenuRemoveFromGraph.Click += new RoutedEventHandler(RemoveFromGraphContextMenu);

            // True gives Play, used when stopped; false gives Stop, used while polling.
            if (bPlayEnabled == true)
            {
                usrControl.ContextMenu.Items.Insert(0, new System.Windows.Controls.MenuItem { Header = ITEM_NAME, IsEnabled = false });
                usrControl.ContextMenu.Items.Insert(1, new System.Windows.Controls.Separator());
                usrControl.ContextMenu.Items.Insert(2, ctxMenuPlay);
                usrControl.ContextMenu.Items.Insert(3, ctxMenuRemoveFromGraph);            
            
            }
            else
            {
                usrControl.ContextMenu.Items.Insert(0, new System.Windows.Controls.MenuItem { Header = ITEM_NAME, IsEnabled = false });
                usrControl.ContextMenu.Items.Insert(1, new System.Windows.Controls.Separator());
                usrControl.ContextMenu.Items.Insert(2, ctxMenuStop);
                usrControl.ContextMenu.Items.Insert(3, ctxMenuRemoveFromGraph);
            }
        }

        /// <summary>
        /// Play item: runs StartRun, which also swaps the menu to Stop.
        /// </summary>
        private void PlayContextMenu(object sender, RoutedEventArgs e)
        {

            StartRun();
            
        }
        /// <summary>
        /// Stop item: runs StopRun, which also swaps the menu back to Play.
        /// </summary>
        private void StopContextMenu(object sender, RoutedEventArgs e)
        {
            StopRun();

        }
        /// <summary>
        /// Remove item: stops polling and takes the equipment off every graph and host through
        /// Detached.
        /// </summary>
        private void RemoveFromGraphContextMenu(object sender, RoutedEventArgs e)
        {
            
            this.Detached();
            
        }
    }
}
