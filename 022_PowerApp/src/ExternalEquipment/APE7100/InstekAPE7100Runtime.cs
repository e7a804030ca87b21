/*
 * Drives a remote AC power source and meter over a text command link, and plots its power, voltage
 * and current readings on one of three graphs in the main window. Connecting sets the link's
 * resource name and turns the output on. After that, StartRun starts a timer whose handler queries
 * the three readings off the UI thread and pushes them to the graph and value labels through the
 * dispatcher. The settings page supplies the graph choice and the AC checkbox rows, and SaveState
 * and LoadState carry them through XML serialization. LoadState rebuilds the run page, which is
 * not serialized. The main-window reference must be set before LoadState or any graph call is
 * made.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using AppFramworkComponents;
using PrinoLio.Modules.USBPD.Equipment;
using System.Drawing;
using System.Windows.Media;
using PowerApp.Controls;

namespace PowerApp.ExternalEquipment.APE7100
{
    //This class implements the power source and power meter behaviour.
    [Serializable]
    public class InstekAPE7100Runtime : PowerAppEquipmentBase, IPowerSource, IPowerMeter
    {
        #region Variable Section
        /// <summary>
        /// The parent window is excluded from XML, so a deserialized object has none until
        /// ParentWindow is set. FindGraph, RemoveAllGraph, BeginPowerPlot_Click and the run page
        /// built in LoadState all dereference it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private MainWindow parent;
        /// <summary>
        /// Holds the AC voltage and frequency rows with their check state. SaveState reads them
        /// from the settings page and LoadState hands them back to it, so this list is what
        /// survives serialization.
        /// </summary>
        private List<VACCheckbox> _VACList;

        /// <summary>
        /// Pairs one voltage and frequency setting with whether its checkbox was ticked on the
        /// settings page.
        /// </summary>
        public struct VACCheckbox
        {
            public VACSettings VAC;
            public bool bChecked;
        }

        public struct VACSettings
        {
            public double Voltage;
            public double Frequency;
        }

        /// <summary>
        /// Both UI pages are excluded from XML. The settings page is created in every constructor,
        /// while the run page is created only by the ID constructor or by LoadState.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public InstekAPE7100Settings usrSettingInstekAPE7100;
        [System.Xml.Serialization.XmlIgnore]
        public usrInstekAPE7100Control usrControlInstekAPE7100;
        #endregion
        #region Property Getter & Setter 
        // Parent Window Get & Set //
        [System.Xml.Serialization.XmlIgnore]
        public MainWindow ParentWindow
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// Host and port joined with a colon, which is handed to the driver at the start of every
        /// Connect. It is getter-only, so XmlSerializer skips it.
        /// </summary>
        public string InstekResourceName
        {
            get
            {
                    return IP + ":" + Port;
            }
        }

        public List<VACCheckbox> VACList
        {
            get { return _VACList; }
            set { _VACList = value; }
        }

        /// <summary>
        /// Graph selector used by FindGraph: 0 and 1 are the two main-window charts and 2 is the
        /// standalone window. It is copied from the settings combo box in SaveState and
        /// InitializeGraph.
        /// </summary>
        public int FormDisplay { get; set; }
        #endregion
        #region Variable
        /// <summary>
        /// Single driver object through which every command and query in this class is sent.
        /// </summary>
        private GWInstek Instek = new GWInstek();
        /// <summary>
        /// Each prefix gets ConnectionID appended to form the names that key graph lines, legend
        /// entries and panel colour matching. For example, with ConnectionID "5", POWER_READING is
        /// "APE7100 W5".
        /// </summary>
        protected string _itemName = "APE7100 ";
        protected string _PowerReading = "APE7100 W";
        protected string _VoltageReading = "APE7100 V";
        protected string _CurrentReading = "APE7100 A";
        public string ITEM_NAME { get { return _itemName + ConnectionID; } }
        public string POWER_READING { get { return _PowerReading + ConnectionID; } }
        public string VOLTAGE_READING { get { return _VoltageReading + ConnectionID; } }
        public string CURRENT_READING { get { return _CurrentReading + ConnectionID; } }
        public bool IsStart { get; set; } = false;
        /// <summary>
        /// Polling period in milliseconds. It is copied into the timer's Interval only in the
        /// constructors, so changing Sleep afterwards does not alter the refresh rate.
        /// </summary>
        public int Sleep { get; set; } = 1000;
        /// <summary>
        /// A System.Timers.Timer with no synchronizing object raises Elapsed on a thread-pool
        /// thread. That is why the drawing code marshals UI work through the dispatcher.
        /// </summary>
        System.Timers.Timer mTimerRefreshUi = new System.Timers.Timer();
        /// <summary>
        /// Records the last output state this class commanded. It is not read back from the
        /// instrument, and it decides which way BtnSetAPEOutput_Click toggles.
        /// </summary>
        bool bOutputOn = false;
        #endregion
        #region Initialization
        // InstekAPE7100Runtime is the main program that controls the APE7100 Equipment
        public InstekAPE7100Runtime() 
        {
            // XmlSerializer needs this parameterless constructor. It wires only the settings page
            // and the timer, leaving ConnectionID, the run page and the context menu to LoadState.
            ID = 99999; // Placeholder ID
            IP = "127.0.0.1"; // Initial 
            Port = "2268"; // Default Port Number For this equipment
            EquipmentName = "APE7100"; // Initial Name Of This Equipment 
            EquipmentStatus = "Disconnected"; // Initial Equipment Status
            // Set Reference
            EditPage = usrSettingInstekAPE7100 = new InstekAPE7100Settings(this);
            parent = null; // Initial to null

            // Event Handling
            usrSettingInstekAPE7100.btnBeginPowerPlot.Click += BeginPowerPlot_Click;
            usrSettingInstekAPE7100.btnConnect.Click += new RoutedEventHandler(BtnConnect_Click);
            usrSettingInstekAPE7100.btnSetAPEOutput.Click += new RoutedEventHandler(BtnSetAPEOutput_Click);
            mTimerRefreshUi.Interval = Sleep;
            mTimerRefreshUi.Elapsed += MTimerRefreshUi_EventHandler;
        }
        /// <summary>
        /// Used when equipment is added at runtime. It builds both pages immediately and hooks the
        /// run page's context menu items to the line visibility, colour and offset handlers.
        /// </summary>
        public InstekAPE7100Runtime(int ID, MainWindow m) // Runtime constructor
        {
            this.ID = ID; // Equipment ID
            IP = "192.168.255.110";
            Port = "2268";
            EquipmentName = "APE7100"; // Defalt instrument model to be used for SCPI query 
            EquipmentStatus = "Disconnected";
            // Set Reference
            EditPage = usrSettingInstekAPE7100 = new InstekAPE7100Settings(this);
            parent = m;
            RunPage = usrControlInstekAPE7100 = new usrInstekAPE7100Control(parent);
            // Needs the run page created on the previous line, because SetContextMenu clears and
            // refills that control's context menu.
            SetContextMenu(true);
            usrControlInstekAPE7100.ctxMenu1_Power.Click += ctxMenu_ToggleElleZaVisibility;
            usrControlInstekAPE7100.ctxMenu1_Voltage.Click += ctxMenu_ToggleElleZaVisibility;
            usrControlInstekAPE7100.ctxMenu1_Current.Click += ctxMenu_ToggleElleZaVisibility;

            usrControlInstekAPE7100.ctxMenu2_Power.Click += ctxMenu_ChangeElleZaColor;
            usrControlInstekAPE7100.ctxMenu2_Voltage.Click += ctxMenu_ChangeElleZaColor;
            usrControlInstekAPE7100.ctxMenu2_Current.Click += ctxMenu_ChangeElleZaColor;

            usrControlInstekAPE7100.ctxMenu3_Power.Click += ctxMenu_ChangeElleZaXOffset;
            usrControlInstekAPE7100.ctxMenu3_Voltage.Click += ctxMenu_ChangeElleZaXOffset;
            usrControlInstekAPE7100.ctxMenu3_Current.Click += ctxMenu_ChangeElleZaXOffset;
            usrSettingInstekAPE7100.btnBeginPowerPlot.Click += BeginPowerPlot_Click;
            usrSettingInstekAPE7100.btnConnect.Click += new RoutedEventHandler(BtnConnect_Click);
            usrSettingInstekAPE7100.btnSetAPEOutput.Click += new RoutedEventHandler(BtnSetAPEOutput_Click);
            // Every reading name and ITEM_NAME depend on ConnectionID. The context menu handlers
            // also rebuild names from the ID, so they match only while ConnectionID equals
            // ID.ToString().
            ConnectionID = ID.ToString();
            mTimerRefreshUi.Interval = Sleep;
            mTimerRefreshUi.Elapsed += MTimerRefreshUi_EventHandler;
        }
        /// <summary>
        /// Toggles the output based on bOutputOn, so a first click after construction turns it on.
        /// Connect also turns it on.
        /// </summary>
        private void BtnSetAPEOutput_Click(object sender, RoutedEventArgs e)
        {
            if (bOutputOn == false)
            {
                SetAPEOutput(true);
            }
            else
            {
                SetAPEOutput(false);
            }
            return;
        }
        /// <summary>
        /// The flag and button label change only after WriteCmd returns. If the write throws, both
        /// keep their previous state, and the error is logged and shown in a message box.
        /// </summary>
        private void SetAPEOutput(bool bOn)
        {
            try
            {
                if (bOn == true)
                {
                    Instek.WriteCmd(":OUTPut:STATe ON");
                    bOutputOn = true;
                    usrSettingInstekAPE7100.btnSetAPEOutput.Content = "Turn Output OFF";
                }
                else
                {
                    Instek.WriteCmd(":OUTPut:STATe OFF");
                    bOutputOn = false;
                    usrSettingInstekAPE7100.btnSetAPEOutput.Content = "Turn Output ON";
                }
            }
            catch(Exception exc)
            {
                Logger.WriteLog("InstekAPE7100Runtime", "SetAPEOutput(bool bOn)", exc.Message);
                MessageBox.Show(exc.Message, "Unexpected Error When Setting APE Output", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Connects or disconnects depending on the current connection flag, so one button serves
        /// both actions.
        /// </summary>
        private void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            if (bConnected == false)
            {
                Connect();
            }
            else
            {
                Disconnect();
            }
        }
        #region Draw Power Reading
        /// <summary>
        /// Runs on a timer thread once per interval. Any exception is logged, so a failing poll
        /// never stops the timer.
        /// </summary>
        private void MTimerRefreshUi_EventHandler(object sender, ElapsedEventArgs e)
        {
            //GetPowerReading and draw the line
            try
            {
                DrawPSUPowerIntoGraph();
            }
            catch (Exception exc)
            {
                Logger.WriteLog("InstekAPE7100Runtime", "MTimerRefreshUi_EventHandler(object sender, System.Timers.ElapsedEventArgs e)", exc.Message);
            }
        }
        /// <summary>
        /// Queries the three readings one after another on the timer thread, then applies all six
        /// UI updates in one dispatcher call. Each getter returns 0 on a failed query, so a broken
        /// link plots as zeros rather than throwing.
        /// </summary>
        private void DrawPSUPowerIntoGraph()
        {
            //GetPowerReading and draw the line
            try
            {
                double Power = GetPSUPowerReading();
                double Voltage = GetPSUVoltage();
                double Current = GetPSUCurrent();
                // Invoke blocks the timer thread until the UI thread has updated the graph. If
                // FindGraph returns null for an out-of-range FormDisplay, the exception surfaces
                // here and is logged below.
                usrControlInstekAPE7100.Dispatcher.Invoke(() => {
                    FindGraph(FormDisplay).UpdateGraph(POWER_READING, Math.Round(Power, 2));
                    usrControlInstekAPE7100.txtPower.Content = Math.Round(Power, 2).ToString();
                    FindGraph(FormDisplay).UpdateGraph(VOLTAGE_READING, Math.Round(Voltage, 2));
                    usrControlInstekAPE7100.txtVoltage.Content = Math.Round(Voltage, 2).ToString();
                    FindGraph(FormDisplay).UpdateGraph(CURRENT_READING, Math.Round(Current, 2));
                    usrControlInstekAPE7100.txtCurrent.Content = Math.Round(Current, 2).ToString();
                });
            }
            catch (Exception exc)
            {
                Logger.WriteLog("InstekAPE7100Runtime", "DrawPSUPowerIntoGraph()", exc.Message);
            }
        }
        //=====================================
        // For the change of elleza color
        //=====================================
        public void Chrt1_OnLineColorChanged(object sender, LegentItem e)
        {
            // Recolours the value panel whose reading name appears in the changed legend item's
            // description, so the panel matches the line's new colour.
            try
            {
                int ncolor = 0;
                // A colour longer than seven characters already has alpha, for example "#80112233"
                // parses as 0x80112233. A shorter one like "#112233" becomes "FF112233", giving
                // full opacity.
                if (e.LineColor.Length > 7)
                    ncolor = int.Parse(e.LineColor.Replace("#", ""), System.Globalization.NumberStyles.HexNumber);
                else
                    ncolor = int.Parse(e.LineColor.Replace("#", "FF"), System.Globalization.NumberStyles.HexNumber);

                // FromArgb(int) reads the value as alpha, red, green, blue bytes. These are copied
                // into a WPF colour component by component.
                System.Drawing.Color lineColor = System.Drawing.Color.FromArgb(ncolor);
                var myAColor = System.Windows.Media.Color.FromArgb(lineColor.A, lineColor.R, lineColor.G, lineColor.B);

                // Checks power, then voltage, then current, and only the first description match
                // is recoloured.
                if (e.Description.IndexOf(POWER_READING) != -1)
                {
                    usrControlInstekAPE7100.pnlPowerValue.Background = new SolidColorBrush(myAColor);
                }
                else if (e.Description.IndexOf(VOLTAGE_READING) != -1)
                {
                    usrControlInstekAPE7100.pnlVoltageValue.Background = new SolidColorBrush(myAColor);
                }
                else if (e.Description.IndexOf(CURRENT_READING) != -1)
                {
                    usrControlInstekAPE7100.pnlCurrentValue.Background = new SolidColorBrush(myAColor);
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog("InstekAPE7100Runtime", "Chrt1_OnLineColorChanged(object sender, LegentItem e)", exc.Message);
            }
        }
        #endregion
        #endregion
        #region Connect
        /// <summary>
        /// Returns true only when the driver reports success. The resource name is refreshed first,
        /// so edits to IP or Port take effect on the next connect.
        /// </summary>
        public override bool Connect()
        {
            try
            {
                Instek.SetResourceName(InstekResourceName);
                bool bRes = Instek.Connect();
                if (bRes == true)
                {
                    EquipmentStatus = "Connected";
                    usrSettingInstekAPE7100.btnConnect.Content = "Disconnect";
                    MessageBox.Show("Successful connection to Power Supply", "Connection Successful", MessageBoxButton.OK, MessageBoxImage.Information);
                    bConnected = true;
                    // Output is switched on as part of a successful connect, which also sets
                    // bOutputOn and the output button label.
                    SetAPEOutput(true);
                    return true;
                }
                else
                {
                    EquipmentStatus = "Disconnected";
                    usrSettingInstekAPE7100.btnConnect.Content = "Connect";
                    MessageBox.Show("Error connecting to Power Supply", "Connection Failed", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    bConnected = false;
                    return false;
                }
            }
            catch (Exception exc)
            {
                // An exception path shows no message. It closes the driver and falls through to
                // mark the equipment disconnected and return false.
                Logger.WriteLog("InstekAPE7100Runtime", "Connect()", exc.Message);
                Instek.Disconnect();
            }
            bConnected = false;
            return false;
        }
        /// <summary>
        /// Returns true on every call and touches neither the timer nor the output flag. Detached
        /// stops the run before calling this.
        /// </summary>
        public override bool Disconnect()
        {
            Instek.Disconnect();
            EquipmentStatus = "Disconnected";
            usrSettingInstekAPE7100.btnConnect.Content = "Connect";
            bConnected = false;
            return true;
        }
        #endregion
        /// <summary>
        /// Returns an empty list unless the edit page's runtime type is exactly
        /// InstekAPE7100Settings. A derived type fails the GetType comparison.
        /// </summary>
        public List<VACSettings> GetSelectedVACSettings()
        {
            if (EditPage != null)
            {
                if (EditPage.GetType() == typeof(InstekAPE7100Settings))
                {
                    InstekAPE7100Settings EditPageObj = (EditPage as InstekAPE7100Settings);
                    return EditPageObj.GetSelectedVACSettings();
                }
            }
            return new List<VACSettings>();
        }
        #region SCPI Query
        /// <summary>
        /// Passes the command straight to the driver. Exceptions reach the caller.
        /// </summary>
        public void WriteCmd(string cmd) 
        {
            Instek.WriteCmd(cmd);
        }
        public string Query(string query) 
        {
            return Instek.Query(query);
        }
        /// <summary>
        /// Returns 0 on any failure, so a failed query cannot be told apart from a real reading of
        /// 0 Hz.
        /// </summary>
        public double GetPSUFrequencyHz() 
        {
            try
            {
                // The instrument replies with '.' as decimal separator, whatever the machine's
                // culture.
                return double.Parse(Instek.Query(":FREQuency?"), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception exc)
            {
                Logger.WriteLog("InstekAPE7100Runtime", "GetPSUFrequencyHz", exc.Message);
                return 0;
            }
        }
        /// <summary>
        /// Has no try block, so driver errors propagate to the caller.
        /// </summary>
        public void SetPSUFrequencyHz(double Hz) 
        {
            Instek.WriteCmd(":FREQuency " + Hz.ToString());
        }
        public double GetPSUVoltage() 
        {
            try
            {
                // Parses with invariant culture for the same reason as the frequency query, and
                // returns 0 on failure.
                return double.Parse(Instek.Query(":MEASure:Voltage?"), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception exc)
            {
                Logger.WriteLog("InstekAPE7100Runtime", "GetPSUVoltage()", exc.Message);
                return 0;
            }
        }
        public void SetPSUVoltage(double Voltage) 
        {
            Instek.WriteCmd(":VOLTage " + Voltage.ToString());
        }
        public double GetPSUCurrent() 
        {
            try
            {
                return double.Parse(Instek.Query(":MEASure:Current?"), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception exc)
            {
                Logger.WriteLog("InstekAPE7100Runtime", "GetPSUCurrent()", exc.Message);
                return 0;
            }
        }
        /// <summary>
        /// Throws on every call, so the current cannot be set through this class.
        /// </summary>
        public void SetPSUCurrent(double Current) 
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Rounds to two decimals, for example a reply of "12.3456" gives 12.35. Returns 0 on
        /// failure.
        /// </summary>
        public double GetPSUPowerReading() 
        {
            try
            {
                return Math.Round(double.Parse(Instek.Query(":MEASure:Power?"), System.Globalization.CultureInfo.InvariantCulture),2);
            }
            catch (Exception exc)
            {
                Logger.WriteLog("InstekAPE7100Runtime", "GetPSUPowerReading()", exc.Message);
                return 0;
            }
        }
        #endregion
        #region Save & Load
        /// <summary>
        /// Copies UI state into the serialized properties, namely the graph choice and the AC
        /// checkbox rows. It must run before the object is written out.
        /// </summary>
        public override void SaveState()
        {
            FormDisplay = usrSettingInstekAPE7100.cboxPortSelect.SelectedIndex;
            if (EditPage as InstekAPE7100Settings != null)
            {
                InstekAPE7100Settings EditPageObj = (EditPage as InstekAPE7100Settings);
                VACList = EditPageObj.SaveACCheckboxesVAC();
            }
        }
        /// <summary>
        /// Restores a deserialized object. ParentWindow must already be set, because the run page
        /// is built from it here and the graphs are reached through it later.
        /// </summary>
        public override void LoadState()
        {
            ConnectionID = ID.ToString();
            usrSettingInstekAPE7100.cboxPortSelect.SelectedIndex = FormDisplay;
            // A new run page replaces any earlier one, so all context menu handlers are attached
            // again to the new controls.
            RunPage = usrControlInstekAPE7100 = new usrInstekAPE7100Control(parent);
            usrControlInstekAPE7100.ctxMenu1_Power.Click += ctxMenu_ToggleElleZaVisibility;
            usrControlInstekAPE7100.ctxMenu1_Voltage.Click += ctxMenu_ToggleElleZaVisibility;
            usrControlInstekAPE7100.ctxMenu1_Current.Click += ctxMenu_ToggleElleZaVisibility;
            usrControlInstekAPE7100.ctxMenu2_Power.Click += ctxMenu_ChangeElleZaColor;
            usrControlInstekAPE7100.ctxMenu2_Voltage.Click += ctxMenu_ChangeElleZaColor;
            usrControlInstekAPE7100.ctxMenu2_Current.Click += ctxMenu_ChangeElleZaColor;
            usrControlInstekAPE7100.ctxMenu3_Power.Click += ctxMenu_ChangeElleZaXOffset;
            usrControlInstekAPE7100.ctxMenu3_Voltage.Click += ctxMenu_ChangeElleZaXOffset;
            usrControlInstekAPE7100.ctxMenu3_Current.Click += ctxMenu_ChangeElleZaXOffset;
            if (EditPage as InstekAPE7100Settings != null)
            {
                InstekAPE7100Settings EditPageObj = (EditPage as InstekAPE7100Settings);
                EditPageObj.RestoreVACSettingCheckboxes(VACList);
                EditPageObj.RestoreComboBoxPortSelection();
            }
            // Called only after the run page exists, because it rebuilds that page's context menu.
            SetContextMenu(true);
        }
        #endregion
        #region GUI invocation (part1)
        // Control Function 
        public void InitializeGraph()
        {
            // Get Elleza Color For The One we selected
            RemoveAllGraph();
            // The colour picker is shown modally, so the lines are added only after the user
            // closes it. Old lines are removed first, so re-initializing does not duplicate them.
            frmElleZaPresetColours elleZaColorPicker = new frmElleZaPresetColours();
            elleZaColorPicker.AddGraphComponent(POWER_READING);
            elleZaColorPicker.AddGraphComponent(VOLTAGE_READING);
            elleZaColorPicker.AddGraphComponent(CURRENT_READING);
            elleZaColorPicker.ShowDialog();
            usrControlInstekAPE7100.Dispatcher.Invoke(() =>
            {
                // The graph choice is read from the combo box at this point, so the selection
                // current when plotting begins decides where the lines go.
                FormDisplay = usrSettingInstekAPE7100.cboxPortSelect.SelectedIndex;
                Random r = new Random();

                List<string> lstgraph = new List<string>();
                lstgraph.Add(POWER_READING);
                // Only R, G and B are copied, so the elleza is always opaque while the panel
                // brush keeps the picked alpha.
                System.Drawing.Color c = System.Drawing.Color.FromArgb(elleZaColorPicker.GetSelectedElleZa(POWER_READING).Colour.R,
                    elleZaColorPicker.GetSelectedElleZa(POWER_READING).Colour.G,
                    elleZaColorPicker.GetSelectedElleZa(POWER_READING).Colour.B);
                var myAColor = elleZaColorPicker.GetSelectedElleZa(POWER_READING).Colour;

                System.Drawing.Color voltageColour = System.Drawing.Color.FromArgb(elleZaColorPicker.GetSelectedElleZa(VOLTAGE_READING).Colour.R,
                    elleZaColorPicker.GetSelectedElleZa(VOLTAGE_READING).Colour.G,
                    elleZaColorPicker.GetSelectedElleZa(VOLTAGE_READING).Colour.B);

                var myAColorVoltage = elleZaColorPicker.GetSelectedElleZa(VOLTAGE_READING).Colour;

                System.Drawing.Color currentColour = System.Drawing.Color.FromArgb(elleZaColorPicker.GetSelectedElleZa(CURRENT_READING).Colour.R,
                    elleZaColorPicker.GetSelectedElleZa(CURRENT_READING).Colour.G,
                    elleZaColorPicker.GetSelectedElleZa(CURRENT_READING).Colour.B);

                var myAColorCurrent = elleZaColorPicker.GetSelectedElleZa(CURRENT_READING).Colour;
                // Add the graph lines to the selected graph
                FindGraph(FormDisplay).AddGraph(POWER_READING, c, null, true);
                FindGraph(FormDisplay).AddGraph(VOLTAGE_READING, voltageColour, null, true);
                FindGraph(FormDisplay).AddGraph(CURRENT_READING, currentColour, null, true);

                usrControlInstekAPE7100.pnlPower.Visibility = Visibility.Visible;
                usrControlInstekAPE7100.pnlPowerValue.Background = new SolidColorBrush(myAColor);

                usrControlInstekAPE7100.pnlVoltage.Visibility = Visibility.Visible;
                usrControlInstekAPE7100.pnlVoltageValue.Background = new SolidColorBrush(myAColorVoltage);

                usrControlInstekAPE7100.pnlCurrent.Visibility = Visibility.Visible;
                usrControlInstekAPE7100.pnlCurrentValue.Background = new SolidColorBrush(myAColorCurrent);
            });
        }
        /// <summary>
        /// Detaches the run page from all three hosts and removes this unit's three lines from all
        /// three graphs, whichever ones were actually in use. Errors are logged and ignored.
        /// </summary>
        private void RemoveAllGraph()
        {
            try
            {
                // Declarate Graph window object
                usrSettingInstekAPE7100.Dispatcher.Invoke(() =>
                {
                    parent.ExternalControl.RemoveItem(usrControlInstekAPE7100);
                    parent.RemoveItem(1, usrControlInstekAPE7100);
                    parent.RemoveItem(2, usrControlInstekAPE7100);
                    
                    // Remove Panel
                    usrControlInstekAPE7100.pnlPower.Visibility = Visibility.Collapsed;
                    // Remove panel info in graph object
                    FindGraph(0).RemoveGraph(POWER_READING);
                    FindGraph(0).RemoveGraph(VOLTAGE_READING);
                    FindGraph(0).RemoveGraph(CURRENT_READING);
                    FindGraph(1).RemoveGraph(POWER_READING);
                    FindGraph(1).RemoveGraph(VOLTAGE_READING);
                    FindGraph(1).RemoveGraph(CURRENT_READING);
                    FindGraph(2).RemoveGraph(POWER_READING);
                    FindGraph(2).RemoveGraph(VOLTAGE_READING);
                    FindGraph(2).RemoveGraph(CURRENT_READING);
                });
            }
            catch (Exception exc)
            {
                Logger.WriteLog("InstekAPE7100Runtime", "RemoveAllGraph()", exc.Message);
            }
        }
        /// <summary>
        /// Maps the selector to a graph. Any other value, such as -1 from an empty combo selection,
        /// yields null, and callers then throw.
        /// </summary>
        private Graph FindGraph(int intType)
        {
            switch (intType)
            {
                case 0: return parent.chrt1;
                case 1: return parent.chrt2;
                case 2: return parent.ExternalControl.grphStandalone;
                default: return null;
            }
        }
        /// <summary>
        /// Order matters: the lines are removed and the timer stopped before the link is closed, so
        /// no poll runs against a closed connection after this.
        /// </summary>
        public void Detached()
        {
            IsStart = false;
            RemoveAllGraph();
            StopRun();
            Disconnect();
        }
        #endregion
        #region GUI invocation
        // GUI Related 
        private void BeginPowerPlot_Click(object sender, RoutedEventArgs e)
        {
            // Sets up the lines and then places the run page in exactly one host. It is removed
            // from all three before being added, so it never appears twice.
            InitializeGraph();
            // Standalone plotting enlarges the external window and shows and focuses it.
            if (FormDisplay == 2) // Standalone
            {
                usrControlInstekAPE7100.Height = 80;
                parent.ExternalControl.Height = 650;

                usrControlInstekAPE7100.VerticalAlignment = VerticalAlignment.Top;
                parent.ExternalControl.RemoveItem(usrControlInstekAPE7100);
                parent.RemoveItem(1, usrControlInstekAPE7100);
                parent.RemoveItem(2, usrControlInstekAPE7100);
                parent.ExternalControl.AddItem(this, usrControlInstekAPE7100);
                EquipmentStatus = "Standalone Plot";
                parent.ExternalControl.Show();
                parent.ExternalControl.Focus();
            }
            else // Port 1 = 0 or Port2 = 1
            {
                usrControlInstekAPE7100.Height = 80;
                parent.ExternalControl.Height = 150;
                usrControlInstekAPE7100.VerticalAlignment = VerticalAlignment.Top;
                parent.ExternalControl.RemoveItem(usrControlInstekAPE7100);
                parent.RemoveItem(1, usrControlInstekAPE7100);
                parent.RemoveItem(2, usrControlInstekAPE7100);
                // Selector 0 goes to main-window slot 1 and selector 1 to slot 2. The status text
                // uses FormDisplay + 1, giving "Plot in Port1" or "Plot in Port2".
                parent.AddItem((FormDisplay == 0) ? 1 : 2, this, usrControlInstekAPE7100); // Port2 = 2 in Mainwindow perspective
                EquipmentStatus = "Plot in Port" + (FormDisplay + 1).ToString();
            }
        }
        /// <summary>
        /// Raises the button's click through its UI Automation invoke pattern, as if the user
        /// pressed it. Failures such as a disabled button are logged.
        /// </summary>
        public void InvokeButtonMain(Button target)
        {
            try
            {
                ButtonAutomationPeer BtnAutomationPeer = new ButtonAutomationPeer(target);
                IInvokeProvider BtnInvoke = BtnAutomationPeer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                BtnInvoke.Invoke();
            }
            catch (Exception exc)
            {
                Logger.WriteLog("InstekAPE7100Runtime", "InvokeButtonMain(Button target)", exc.Message);
            }
        }
        /// <summary>
        /// Refuses to start while the status says a PE test is running. Otherwise it clears this
        /// unit's old points, locks the instant VAC button and starts polling.
        /// </summary>
        public void StartRun()
        {
            try
            {
                if (EquipmentStatus == "Running PE Test")
                {
                    MessageBox.Show("You are not allowed to run the power plot when PE test is running", "Cannot Run PE Test", MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }
                // if graphs is to be drawn on StandAlone mainFormGrapg, it needs to be handdle
                if (usrSettingInstekAPE7100.cboxPortSelect.SelectedIndex == 2)
                {
                    // The standalone graph's timebase is reset so a new run starts from the
                    // beginning of that plot.
                    parent.ExternalControl.BRIVATRATabControl_ResetTimebase();
                }

                // Uses the combo box's current index rather than FormDisplay. It clears only lines
                // whose description contains one of this unit's reading names.
                foreach (var item in FindGraph(usrSettingInstekAPE7100.cboxPortSelect.SelectedIndex).dictLineGraph.Values)
                {
                    if (item.lineChart.Description.IndexOf(POWER_READING) != -1 ||
                        item.lineChart.Description.IndexOf(VOLTAGE_READING) != -1 ||
                        item.lineChart.Description.IndexOf(CURRENT_READING) != -1 ||
                        item.lineChart.Description.IndexOf(POWER_READING) != -1 ||
                        item.lineChart.Description.IndexOf(VOLTAGE_READING) != -1 ||
                        item.lineChart.Description.IndexOf(CURRENT_READING) != -1)
                        item.ClearGraph();
                }

                // The status and menu are set after StartDrawingGraph returns. When the link is
                // down, StopRun inside it has already run, and these lines then overwrite its
                // status and menu.
                EquipmentStatus = "Plotting Power Graph";
                IsStart = true;
                usrSettingInstekAPE7100.btnInstantSetVACSetting.IsEnabled = false;
                StartDrawingGraph();
                SetContextMenu(false);
            }
            catch (Exception exc)
            {
                Logger.WriteLog("InstekAPE7100Runtime", "StartRun()", exc.Message);
            }
        }
        private void StartDrawingGraph()
        {
            // Only plot while the power supply is connected
            if (bConnected)
            {
                // Polling starts only when connected. The first reading arrives after one full
                // interval.
                mTimerRefreshUi.Enabled = true;
                mTimerRefreshUi.Start();
            }
            else
            {
                // When not connected, the user is warned and StopRun resets the button, flag,
                // timer and menu.
                MessageBox.Show("The power meter needs to be connected first.", "Power Meter Is Not Connected", MessageBoxButton.OK, MessageBoxImage.Warning);
                StopRun();
            }
        }
        /// <summary>
        /// Re-enables the instant VAC button, stops the timer and restores the Play entry in the
        /// context menu. Errors are logged.
        /// </summary>
        public void StopRun()
        {
            try
            {
                usrSettingInstekAPE7100.btnInstantSetVACSetting.IsEnabled = true;
                IsStart = false;
                mTimerRefreshUi.Enabled = false;
                mTimerRefreshUi.Stop();
                EquipmentStatus = "Connected";
                SetContextMenu(true);
            }
            catch (Exception exc)
            {
                Logger.WriteLog("InstekAPE7100Runtime", "StopRun()", exc.Message);
            }
        }
        #region Context Menu
        /// <summary>
        /// Builds the line name from the menu item's Tag plus the ID. For example, Tag "APE7100 V"
        /// with ID 3 gives "APE7100 V3", which must equal a legend description exactly.
        /// </summary>
        private void ctxMenu_ToggleElleZaVisibility(object sender, RoutedEventArgs e)
        {
            // Toggle line visiblity function
            MenuItem mnuitem = (sender as MenuItem);
            //Find graph and linechart description
            string lineChartDescription = mnuitem.Tag.ToString() + ID.ToString();
            Graph chrt = FindGraph(FormDisplay);
            for (int i = 0; i < chrt.lstLegend.Items.Count; i++)
            {
                LegentItem legend = (chrt.lstLegend.Items[i] as LegentItem);
                if (legend.Description == lineChartDescription)
                {
                    // A line that is hidden becomes visible and checked, and any other state
                    // becomes hidden and unchecked. The legend checkbox stays in step with the
                    // line.
                    if (chrt.dictLineGraph[lineChartDescription].lineChart.Visibility == Visibility.Hidden)
                    {
                        legend.IsCheck = true;
                        chrt.dictLineGraph[lineChartDescription].lineChart.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        legend.IsCheck = false;
                        chrt.dictLineGraph[lineChartDescription].lineChart.Visibility = Visibility.Hidden;
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Selects the matching legend entry and then reuses the graph's own colour handler, which
        /// acts on the selected entry. Nothing happens if no entry matches.
        /// </summary>
        private void ctxMenu_ChangeElleZaColor(object sender, RoutedEventArgs e)
        {
            // Change line colour function
            MenuItem mnuitem = (sender as MenuItem);
            //Find graph and linechart description
            string lineChartDescription = mnuitem.Tag.ToString() + ID.ToString();
            bool bfoundItem = false;
            for (int i = 0; i < FindGraph(FormDisplay).lstLegend.Items.Count; i++)
            {
                LegentItem legend = (FindGraph(FormDisplay).lstLegend.Items[i] as LegentItem);
                if (legend.Description == lineChartDescription)
                {
                    FindGraph(FormDisplay).lstLegend.SelectedItem = FindGraph(FormDisplay).lstLegend.Items[i];
                    bfoundItem = true;
                    break;
                }
            }
            if (bfoundItem)
            {
                FindGraph(FormDisplay).LineMenuColor_Click(sender, e);
            }
        }
        /// <summary>
        /// Same lookup as the colour handler, but it hands off to the graph's X offset handler for
        /// the selected entry.
        /// </summary>
        private void ctxMenu_ChangeElleZaXOffset(object sender, RoutedEventArgs e)
        {
            // Change line X offset function
            MenuItem mnuitem = (sender as MenuItem);
            //Find graph and linechart description
            string lineChartDescription = mnuitem.Tag.ToString() + ID.ToString();
            bool bfoundItem = false;
            for (int i = 0; i < FindGraph(FormDisplay).lstLegend.Items.Count; i++)
            {
                LegentItem legend = (FindGraph(FormDisplay).lstLegend.Items[i] as LegentItem);
                if (legend.Description == lineChartDescription)
                {
                    FindGraph(FormDisplay).lstLegend.SelectedItem = FindGraph(FormDisplay).lstLegend.Items[i];
                    bfoundItem = true;
                    break;
                }
            }
            if (bfoundItem)
            {
                FindGraph(FormDisplay).LineMenuOffset_Click(sender, e);
            }
        }
        // General Context Menu Function
        private void SetContextMenu(bool bPlayEnabled)
        {
            // The menu is rebuilt from new items on each call, so handlers never stack on old
            // items. Clearing first keeps exactly four entries.
            usrControlInstekAPE7100.ContextMenu.Items.Clear(); // Clear the context menu

            // Initiate new object
            MenuItem mnuPlay = new MenuItem();
            mnuPlay.Header = "Play";
            mnuPlay.Click += PlayContextMenu;

            MenuItem mnuStop = new MenuItem();
            mnuStop.Header = "Stop";
            mnuStop.Click += StopContextMenu;

            MenuItem mnuRemoveFromGraph = new MenuItem();
            mnuRemoveFromGraph.Header = "Remove From Graph";
            mnuRemoveFromGraph.Click += RemoveFromGraphContextMenu;

            // True shows Play for an idle unit and false shows Stop during a run. The disabled
            // name header, separator and Remove entry appear in both.
            if (bPlayEnabled)
            {
                usrControlInstekAPE7100.ContextMenu.Items.Insert(0, new MenuItem() { Header = ITEM_NAME, IsEnabled = false }); // Itemname
                usrControlInstekAPE7100.ContextMenu.Items.Insert(1, new Separator());
                usrControlInstekAPE7100.ContextMenu.Items.Insert(2, mnuPlay);
                usrControlInstekAPE7100.ContextMenu.Items.Insert(3, mnuRemoveFromGraph);
            }
            else
            {
                usrControlInstekAPE7100.ContextMenu.Items.Insert(0, new MenuItem() { Header = ITEM_NAME, IsEnabled = false }); // Itemname
                usrControlInstekAPE7100.ContextMenu.Items.Insert(1, new Separator());
                usrControlInstekAPE7100.ContextMenu.Items.Insert(2, mnuStop);
                usrControlInstekAPE7100.ContextMenu.Items.Insert(3, mnuRemoveFromGraph);
            }
        }
        private void PlayContextMenu(object sender, RoutedEventArgs e)
        {
            StartRun();
        }
        private void StopContextMenu(object sender, RoutedEventArgs e)
        {
            StopRun();
        }
        /// <summary>
        /// Removing from the graph also stops the run and disconnects the instrument, through
        /// Detached.
        /// </summary>
        private void RemoveFromGraphContextMenu(object sender, RoutedEventArgs e)
        {
            Detached();
        }
        #endregion Context Menu
        #endregion
    }
}
