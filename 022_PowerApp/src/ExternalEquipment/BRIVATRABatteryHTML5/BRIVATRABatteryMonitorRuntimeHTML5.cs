/*
 * Connects a browser-based battery monitor to the app's charts. The settings page's Save button
 * picks line colours, copies the settings into serializable properties, adds level and source
 * lines to the chart chosen by FormDisplay and docks the run panel there. Incoming postback
 * messages are pushed into those lines by PlotGraphHTML5 on the settings page's dispatcher.
 * StartRun, StopRun and Detached switch the run state and rebuild the panel's context menu, while
 * SaveState and LoadState copy settings between the UI and the XML-serialized properties. Line
 * names are a fixed prefix plus ConnectionID, so that ID ties legend entries, graph keys and
 * incoming messages together.
 */
using PowerApp.HttpServer.Handlers;
using System;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Media;
using System.Xml.Serialization;

namespace PowerApp.ExternalEquipment.BRIVATRABatteryHTML5
{
    [Serializable]
    public class BRIVATRABatteryMonitorRuntimeHTML5 : PowerAppEquipmentBase
    {
        /// <summary>
        /// Hides the base member with new and is kept out of XML, so after deserialization it stays
        /// null until ParentWindow is set.
        /// </summary>
        [XmlIgnore]
        private new MainWindow mParent = null;

        /// <summary>
        /// Chooses the target chart: 0 is chrt1 (port 1), 1 is chrt2 (port 2) and 2 is the
        /// standalone graph in ExternalControl; it is copied from cmbGraphDisplay on Save and by
        /// SaveState.
        /// </summary>
        public int FormDisplay { get; set; }
        /// <summary>
        /// Set by StartRun, only when the standalone graph is chosen, to the milliseconds elapsed
        /// since DateTime.MinValue.
        /// </summary>
        public double CurrentTimebase_Offset { get; set; }
        /// <summary>
        /// First usable local IPv4 address as text, used in the browser URL on the settings page;
        /// null when no address qualifies.
        /// </summary>
        public string LocalIP { get; set; }

        /// <summary>
        /// Not serialized; the parameterised constructor and LoadState create it and attach its
        /// handlers.
        /// </summary>
        [XmlIgnore]
        public BRIVATRABatteryMonitorSettingsHTML5 usrBatteryMonitorSettingHTML5;

        /// <summary>
        /// Run panel, also rebuilt rather than serialized; it is docked into one chart host at a
        /// time.
        /// </summary>
        [XmlIgnore]
        public usrBRIVATRABatteryControlHTML5 usrControlHTML5;

        [XmlIgnore]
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
        /// Prefix of the level line's name. PlotGraphHTML5 joins it with the message id, so a
        /// message reaches the line only when its id equals ConnectionID.
        /// </summary>
        protected string _BatteryLevel = "Battery Level (%) W";

        /// <summary>
        /// With ConnectionID "3" this gives "Battery Level (%) W3", which serves as both the legend
        /// description and the dictLineGraph key of the level line.
        /// </summary>
        public string BATTERY_LEVEL
        {
            get
            {
                return (this._BatteryLevel + this.ConnectionID);
            }
        }

        /// <summary>
        /// Prefix of the source line's name, joined with ConnectionID or the message id in the same
        /// way as the level prefix.
        /// </summary>
        protected string _BatterySource = "Battery Source W";

        public string BATTERY_SOURCE
        {
            get
            {
                return (this._BatterySource + this.ConnectionID);
            }
        }

        /// <summary>
        /// Forms the disabled title item at the top of the panel's context menu.
        /// </summary>
        protected string _ItemName = "BRIVATRA Web Battery Monitor W";

        public string ITEM_NAME
        {
            get
            {
                return (this._ItemName + this.ConnectionID);
            }
        }

        /// <summary>
        /// Counts messages handled by PlotGraphHTML5; it is incremented only after both updates
        /// succeed.
        /// </summary>
        private Int32 intCount = 0;

        /// <summary>
        /// Cleared by InitializeGraph, StopRun and StopEquipmentRun, and set only by StartRun.
        /// </summary>
        public bool isStart { get; set; } = false;

        public bool IsLog { get; set; } = false;
        /// <summary>
        /// Read from txtInterval; any parse failure falls back to 1000.
        /// </summary>
        public int callbackInterval { get; set; } = 1000;
        /// <summary>
        /// Cleared on every StartRun and StopRun.
        /// </summary>
        public string RNID { get; set; } = null;
        /// <summary>
        /// Snapshot of chkLevel, and below of chkSource, taken by SaveState and put back by
        /// LoadState.
        /// </summary>
        public bool isChkLevel { get; set; } = false;
        public bool isChkSource { get; set; } = false;
        /// <summary>
        /// Set true once Save has docked the panel and false by Detached.
        /// </summary>
        public bool isEnabled { get; set; } = false;

        /// <summary>
        /// Parameterless constructor for XmlSerializer. It builds no pages and attaches no
        /// handlers, so LoadState must run before the pages are used.
        /// </summary>
        public BRIVATRABatteryMonitorRuntimeHTML5()
        {
            this.ID = this.ID;
            mParent = null;
            EquipmentName = "BRIVATRA Web Battery Monitor";
            EquipmentStatus = "Not Connected";
            ConnectionID = ID.ToString();
            IP = "-";
        }

        /// <summary>
        /// Builds the settings page (EditPage) and run page (RunPage), attaches the context-menu
        /// and Save handlers, and fills in the browser instructions. The settings page receives the
        /// ID as its starting txtID text.
        /// </summary>
        public BRIVATRABatteryMonitorRuntimeHTML5(int ID, MainWindow m)
        {
            this.ID = ID;
            mParent = m;
            EquipmentName = "BRIVATRA Web Battery Monitor";
            EquipmentStatus = "Not Connected";
            ConnectionID = ID.ToString();

            EditPage = usrBatteryMonitorSettingHTML5 = new BRIVATRABatteryMonitorSettingsHTML5(ID.ToString());
            RunPage = usrControlHTML5 = new usrBRIVATRABatteryControlHTML5(mParent);

            // Each menu item's Tag plus ConnectionID names a line; the handlers look that name up
            // in the chart legend.
            this.usrControlHTML5.ctxMenu1_Level.Click += new System.Windows.RoutedEventHandler(this.ctxMenu_ToggleElleZaVisibility);

            this.usrControlHTML5.ctxMenu2_Level.Click += new System.Windows.RoutedEventHandler(this.ctxMenu_ChangeElleZaColor);

            this.usrControlHTML5.ctxMenu3_Level.Click += new System.Windows.RoutedEventHandler(this.ctxMenu_ChangeElleZaXOffset);

            // The source line shares the colour handler; it has no visibility or offset entry.
            this.usrControlHTML5.ctxMenu2_Source.Click += new System.Windows.RoutedEventHandler(this.ctxMenu_ChangeElleZaColor);

            // A new monitor starts idle, so the menu offers Play.
            SetContextMenu(true);

            usrBatteryMonitorSettingHTML5.Save.Click += new System.Windows.RoutedEventHandler(EnableBRIVATRAWebBatteryMonitor);
            (this.EditPage as BRIVATRABatteryMonitorSettingsHTML5).txtID.TextChanged += TxtID_TextChanged;
            // The instructions point at port 8088 under /battery-monitor/ followed by the current
            // ID; TxtID_TextChanged rewrites them whenever the ID box changes.
            this.LocalIP = this.GetLocalIPAddress()?.ToString();
            (this.EditPage as BRIVATRABatteryMonitorSettingsHTML5).lblHtml5Description.Text = "Please launch Google Chrome browser on Remote DUT and navigate to \n\n" +
                 "http://" + this.LocalIP + ":8088/battery-monitor/" + (this.EditPage as BRIVATRABatteryMonitorSettingsHTML5).txtID.Text + "\n\n"
                + "to start monitoring.";
            IP = "-";
        }

        /// <summary>
        /// Mirrors a legend colour change onto the run panel's swatch. In a seven-character
        /// "#RRGGBB" value the "#" is replaced with "FF", so "#00FF00" becomes "FF00FF00", an
        /// opaque green; longer values are read as ARGB after the "#" is dropped. Parse failures
        /// are only logged.
        /// </summary>
        public void Chrt1_OnLineColorChanged(object sender, LegentItem e)
        {
            try
            {
                int argbValue = 0;
                if (e.LineColor.Length > 7)
                {
                    argbValue = Int32.Parse(e.LineColor.Replace("#", ""), System.Globalization.NumberStyles.HexNumber);
                }
                else
                {
                    argbValue = Int32.Parse(e.LineColor.Replace("#", "FF"), System.Globalization.NumberStyles.HexNumber);
                }
                System.Drawing.Color newSysColor = System.Drawing.Color.FromArgb(argbValue);
                System.Windows.Media.Color newMediaColor = System.Windows.Media.Color.FromArgb(newSysColor.A, newSysColor.R, newSysColor.G, newSysColor.B);

                // Source is checked before level. A description matches when it contains the line
                // name, so it must carry the current ConnectionID.
                if (e.Description.IndexOf(BATTERY_SOURCE) != -1)
                {
                    this.usrControlHTML5.pnlSourceValue.Background = new SolidColorBrush(newMediaColor);
                }
                else if (e.Description.IndexOf(BATTERY_LEVEL) != -1)
                {
                    this.usrControlHTML5.pnlLevelValue.Background = new SolidColorBrush(newMediaColor);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(this.GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name + "(object sender, LegentItem e)", ex.Message);
            }
        }

        /// <summary>
        /// Keeps the browser URL in step with the ID box on each edit.
        /// </summary>
        private void TxtID_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            (this.EditPage as BRIVATRABatteryMonitorSettingsHTML5).lblHtml5Description.Text = "Please launch Google Chrome browser on Remote DUT and navigate to \n\n" +
                "http://" + this.LocalIP + ":8088/battery-monitor/" + (this.EditPage as BRIVATRABatteryMonitorSettingsHTML5).txtID.Text + "\n\n"
               + "to start monitoring.";
        }

        /// <summary>
        /// Returns the first IPv4 address of the local host that is neither loopback nor link-local
        /// (169.254.x.x), in the order DNS returns them, or null when none qualifies.
        /// </summary>
        public System.Net.IPAddress GetLocalIPAddress()
        {
            // An empty host name asks DNS for the local machine's own addresses.
            var host = System.Net.Dns.GetHostAddresses("");
            foreach (var ip in host)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork &&
                    !System.Net.IPAddress.IsLoopback(ip) &&
                    !ip.ToString().StartsWith("169.254."))
                    return ip;
            }
            return default(System.Net.IPAddress);
        }

        /// <summary>
        /// Save handler. InitializeGraph runs first because it shows the colour dialog and copies
        /// cmbGraphDisplay into FormDisplay, which the branch below reads.
        /// </summary>
        private void EnableBRIVATRAWebBatteryMonitor(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                InitializeGraph();
                // The tooltip lists each PowerSourceHTML5 name with its position in declaration
                // order, one per line.
                Int32 intIndex = 0; String messages = "";
                string[] powerSources = Enum.GetNames(typeof(PowerSourceHTML5));
                foreach (string s in powerSources)
                {
                    messages += s + " = " + intIndex.ToString() + "\n";
                    intIndex++;
                }
                this.usrControlHTML5.pnlSourceValue.ToolTip = messages;

                // Standalone mode: the panel goes into ExternalControl, which is enlarged to 650,
                // shown and focused.
                if (FormDisplay == 2)
                {
                    this.usrControlHTML5.Height = 80;
                    mParent.ExternalControl.Height = 650;
                    this.usrControlHTML5.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    // Removing the panel from all three hosts first leaves it in exactly one
                    // place.
                    mParent.ExternalControl.RemoveItem(this.usrControlHTML5);
                    this.mParent.RemoveItem(1, this.usrControlHTML5);
                    this.mParent.RemoveItem(2, this.usrControlHTML5);
                    mParent.ExternalControl.AddItem(this, usrControlHTML5);
                    EquipmentStatus = "Standalone Plot";
                    mParent.ExternalControl.Show();
                    mParent.ExternalControl.Focus();
                    isEnabled = true;
                }
                else
                {
                    // Port mode: FormDisplay 0 docks at main-window slot 1 and 1 at slot 2, giving
                    // the status "Plot in Port1" or "Plot in Port2".
                    this.usrControlHTML5.Height = 80;
                    mParent.ExternalControl.Height = 150;
                    this.usrControlHTML5.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    mParent.ExternalControl.RemoveItem(this.usrControlHTML5);
                    this.mParent.RemoveItem(1, this.usrControlHTML5);
                    this.mParent.RemoveItem(2, this.usrControlHTML5);
                    this.mParent.AddItem(this.FormDisplay == 0 ? 1 : 2, this, this.usrControlHTML5);
                    EquipmentStatus = "Plot in Port" + (FormDisplay + 1).ToString();
                    isEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(this.GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name + "(object sender, System.Windows.RoutedEventArgs e)", ex.Message);
            }
        }

        /// <summary>
        /// Prepares the lines for a new session. The colour dialog is modal, so the later steps
        /// wait until it closes. RemoveAllGraph runs before ConnectionID is refreshed and removes
        /// lines named with the old ID; RemoveSingleGraph runs afterwards and removes any named
        /// with the new one. For example, changing the ID from "1" to "2" clears "Battery Level (%)
        /// W1" and then "Battery Level (%) W2" before W2 is added again.
        /// </summary>
        public void InitializeGraph()
        {
            RemoveAllGraph();

            PowerApp.Controls.frmElleZaPresetColours elleZaColorPicker =
               new PowerApp.Controls.frmElleZaPresetColours();
            elleZaColorPicker.AddGraphComponent(BATTERY_LEVEL);
            elleZaColorPicker.AddGraphComponent(BATTERY_SOURCE);

            elleZaColorPicker.ShowDialog();

            // Settings are read on the settings page's dispatcher, with the same reads as
            // SaveState except the two line checkboxes.
            this.usrBatteryMonitorSettingHTML5.Dispatcher.Invoke(() =>
            {
                this.IsLog = this.usrBatteryMonitorSettingHTML5.chkEnableLogging.IsChecked.Value;
                this.ConnectionID = this.usrBatteryMonitorSettingHTML5.txtID.Text;
                this.Port = this.usrBatteryMonitorSettingHTML5.txtPort.Text;
                this.FormDisplay = this.usrBatteryMonitorSettingHTML5.cmbGraphDisplay.SelectedIndex;

                try
                {
                    this.callbackInterval = Int32.Parse(this.usrBatteryMonitorSettingHTML5.txtInterval.Text);
                }
                catch (Exception)
                {
                    this.callbackInterval = 1000;
                }
                // A fresh setup always starts in the stopped state.
                this.isStart = false;
            });

            RemoveSingleGraph();
            this.usrBatteryMonitorSettingHTML5.Dispatcher.Invoke(() =>
            {
                // Lines are added only when logging is on; otherwise both value panels stay
                // collapsed from the removal above.
                if (this.usrBatteryMonitorSettingHTML5.chkEnableLogging.IsChecked == true)
                {
                    System.Collections.Generic.List<String> lstDescriptions = new System.Collections.Generic.List<string>();
                    if (this.usrBatteryMonitorSettingHTML5.chkLevel.IsChecked == true)
                    {
                        lstDescriptions.Add(BATTERY_LEVEL);
                        // FromArgb(r, g, b) sets alpha to 255, so the chart line is opaque while
                        // the panel swatch keeps the picker's own alpha.
                        System.Drawing.Color newSysColor = System.Drawing.Color.FromArgb(
                            elleZaColorPicker.GetSelectedElleZa(BATTERY_LEVEL).Colour.R,
                            elleZaColorPicker.GetSelectedElleZa(BATTERY_LEVEL).Colour.G,
                            elleZaColorPicker.GetSelectedElleZa(BATTERY_LEVEL).Colour.B
                        );

                        System.Windows.Media.Color newMediaColor = elleZaColorPicker.GetSelectedElleZa(BATTERY_LEVEL).Colour;

                        // FindGraph(FormDisplay) uses the value just read, so the lines land on
                        // the chart chosen in this save.
                        this.FindGraph(FormDisplay).AddGraph(BATTERY_LEVEL, newSysColor, null, true);
                        this.usrControlHTML5.pnlLevel.Visibility = System.Windows.Visibility.Visible;
                        this.usrControlHTML5.pnlLevelValue.Background = new SolidColorBrush(newMediaColor);
                    }
                    if (this.usrBatteryMonitorSettingHTML5.chkSource.IsChecked == true)
                    {
                        lstDescriptions.Add(BATTERY_SOURCE);
                        System.Drawing.Color newSysColor = System.Drawing.Color.FromArgb(
                            elleZaColorPicker.GetSelectedElleZa(BATTERY_SOURCE).Colour.R,
                            elleZaColorPicker.GetSelectedElleZa(BATTERY_SOURCE).Colour.G,
                            elleZaColorPicker.GetSelectedElleZa(BATTERY_SOURCE).Colour.B
                        );

                        System.Windows.Media.Color newMediaColor = elleZaColorPicker.GetSelectedElleZa(BATTERY_SOURCE).Colour;

                        // Maps the source names to plot values, Adapter to 1 and Battery to 0.
                        // Only the source line gets this map; the level line gets null.
                        System.Collections.Generic.Dictionary<string, double> text_Source = new System.Collections.Generic.Dictionary<string, double>
                        {
                            { PowerSourceHTML5.Adapter.ToString(), 1 },
                            { PowerSourceHTML5.Battery.ToString(), 0 }
                        };
                        this.FindGraph(FormDisplay).AddGraph(BATTERY_SOURCE, newSysColor, text_Source, false);
                        this.usrControlHTML5.pnlSource.Visibility = System.Windows.Visibility.Visible;
                        this.usrControlHTML5.pnlSourceValue.Background = new SolidColorBrush(newMediaColor);
                    }
                }
            });
        }

        /// <summary>
        /// Detaches the run panel from ExternalControl and both main-window slots, collapses both
        /// value panels and removes the level and source lines from all three charts, using the
        /// names under the current ConnectionID. Exceptions are only logged.
        /// </summary>
        private void RemoveAllGraph()
        {
            try
            {
                this.usrBatteryMonitorSettingHTML5.Dispatcher.Invoke(() =>
                {
                    mParent.ExternalControl.RemoveItem(this.usrControlHTML5);
                    this.mParent.RemoveItem(1, this.usrControlHTML5);
                    this.mParent.RemoveItem(2, this.usrControlHTML5);
                    this.usrControlHTML5.pnlLevel.Visibility = System.Windows.Visibility.Collapsed;
                    this.usrControlHTML5.pnlSource.Visibility = System.Windows.Visibility.Collapsed;
                    this.FindGraph(0).RemoveGraph(BATTERY_LEVEL);
                    this.FindGraph(0).RemoveGraph(BATTERY_SOURCE);
                    this.FindGraph(1).RemoveGraph(BATTERY_LEVEL);
                    this.FindGraph(1).RemoveGraph(BATTERY_SOURCE);
                    this.FindGraph(2).RemoveGraph(BATTERY_LEVEL);
                    this.FindGraph(2).RemoveGraph(BATTERY_SOURCE);
                });
            }
            catch (Exception ex)
            {
                Logger.WriteLog(this.GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name + "()", ex.Message);
            }
        }

        /// <summary>
        /// Performs the same steps as RemoveAllGraph. InitializeGraph calls it after ConnectionID
        /// has changed, and Detached calls it on removal.
        /// </summary>
        private void RemoveSingleGraph()
        {
            try
            {
                this.usrBatteryMonitorSettingHTML5.Dispatcher.Invoke(() =>
                {
                    mParent.ExternalControl.RemoveItem(this.usrControlHTML5);
                    this.mParent.RemoveItem(1, this.usrControlHTML5);
                    this.mParent.RemoveItem(2, this.usrControlHTML5);
                    this.usrControlHTML5.pnlLevel.Visibility = System.Windows.Visibility.Collapsed;
                    this.usrControlHTML5.pnlSource.Visibility = System.Windows.Visibility.Collapsed;
                    this.FindGraph(0).RemoveGraph(BATTERY_LEVEL);
                    this.FindGraph(0).RemoveGraph(BATTERY_SOURCE);
                    this.FindGraph(1).RemoveGraph(BATTERY_LEVEL);
                    this.FindGraph(1).RemoveGraph(BATTERY_SOURCE);
                    this.FindGraph(2).RemoveGraph(BATTERY_LEVEL);
                    this.FindGraph(2).RemoveGraph(BATTERY_SOURCE);
                });
            }
            catch (Exception ex)
            {
                Logger.WriteLog(this.GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name + "()", ex.Message);
            }
        }

        /// <summary>
        /// Maps a display index to its chart: 0 is chrt1, 1 is chrt2 and 2 is the standalone graph;
        /// any other index gives null.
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
        /// Starts a session on the chart selected in cmbGraphDisplay at this moment, which can
        /// differ from FormDisplay if the box changed after Save. Only this monitor's level and
        /// source lines are cleared, matched by name; other lines on the same chart keep their
        /// data.
        /// </summary>
        public void StartRun()
        {

            try
            {
                // For the standalone graph, the current time is recorded as milliseconds since
                // DateTime.MinValue and that graph's timebase is reset.
                if (this.usrBatteryMonitorSettingHTML5.cmbGraphDisplay.SelectedIndex == 2)
                {
                    this.CurrentTimebase_Offset = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                    this.mParent.ExternalControl.BRIVATRATabControl_ResetTimebase();
                }

                foreach (CLineGraph g in this.FindGraph(this.usrBatteryMonitorSettingHTML5.cmbGraphDisplay.SelectedIndex).dictLineGraph.Values)
                {
                    if (g.lineChart.Description.IndexOf(BATTERY_SOURCE) != -1 ||
                        g.lineChart.Description.IndexOf(BATTERY_LEVEL) != -1)
                    {
                        g.ClearGraph();
                    }
                }
                RNID = null;
                this.isStart = true;
                this.EquipmentStatus = "Running";
                // Swaps Play for Stop in the panel menu.
                this.SetContextMenu(false);

            }
            catch (Exception ex)
            {
                Logger.WriteLog(this.GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name + "()", ex.Message);
            }
        }

        /// <summary>
        /// Ends a session: the status becomes "Terminated", the flag is cleared and Play is offered
        /// again, while the lines and docking are kept.
        /// </summary>
        public void StopRun()
        {

            try
            {
                this.EquipmentStatus = "Terminated";
                RNID = null;
                this.isStart = false;
                this.SetContextMenu(true);
            }
            catch (Exception ex)
            {

                Logger.WriteLog(this.GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name + "()", ex.Message);
            }
        }

        /// <summary>
        /// Clicks a button programmatically through its UI Automation invoke pattern, raising Click
        /// as a user press would; failures are only logged.
        /// </summary>
        public void InvokeButtonMain(System.Windows.Controls.Button target)
        {
            try
            {
                ButtonAutomationPeer peer = new ButtonAutomationPeer(target);
                System.Windows.Automation.Provider.IInvokeProvider invokeProv = peer.GetPattern(PatternInterface.Invoke) as System.Windows.Automation.Provider.IInvokeProvider;
                invokeProv.Invoke();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(this.GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name + "(Button target)", ex.Message);
            }
        }
     
        /// <summary>
        /// Applies one posted reading on the settings page's dispatcher, because it touches chart
        /// and panel controls. Each checked item updates the line named by its prefix plus data.id.
        /// A percentage that cannot be parsed throws and is logged, and the source update and
        /// counter are then skipped for that message.
        /// </summary>
        public void PlotGraphHTML5(AboutHandler.PostbackMessage data)
        {
            try
            {
                this.usrBatteryMonitorSettingHTML5.Dispatcher.Invoke(() =>
                {
                    if (this.usrBatteryMonitorSettingHTML5.chkLevel.IsChecked == true)
                    {
                        this.FindGraph(FormDisplay).UpdateGraph(this._BatteryLevel + data.id.ToString(), Double.Parse(data.percentage.ToString() ?? ""));
                        // Parsing and reformatting normalises the shown text, so "87.50" is
                        // displayed as "87.5".
                        this.usrControlHTML5.txtLevel.Content = Double.Parse(data.percentage.ToString() ?? "").ToString() ?? "";
                    }
                    if (this.usrBatteryMonitorSettingHTML5.chkSource.IsChecked == true)
                    {
                        // The label shows the raw source text, and the chart receives the same
                        // string.
                        this.usrControlHTML5.txtSource.Content = data.source ?? "";
                        this.FindGraph(FormDisplay).UpdateGraph(this._BatterySource + data.id.ToString(), data.source);
                    }
                    this.intCount++;
                });
            }
            catch (Exception ex)
            {

                Logger.WriteLog(this.GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name + "(HttpServer.Handlers.AboutHandler.PostbackMessage data)", ex.Message);
            }
        }

        /// <summary>
        /// Full removal: the run is stopped, the monitor is marked disabled, the lines are removed
        /// and the panel is undocked. The status ends as "Not Connected", replacing the
        /// "Terminated" set by StopRun.
        /// </summary>
        public void Detached()
        {
            this.StopRun();
            isEnabled = false;
            this.RemoveSingleGraph();
            EquipmentStatus = "Not Connected";
        }

        /// <summary>
        /// Copies the settings page into the serializable properties. An unreadable interval
        /// becomes 1000, and unlike InitializeGraph this method also stores the two line
        /// checkboxes.
        /// </summary>
        public override void SaveState()
        {
            this.IsLog = this.usrBatteryMonitorSettingHTML5.chkEnableLogging.IsChecked.Value;
            this.ConnectionID = this.usrBatteryMonitorSettingHTML5.txtID.Text;
            this.Port = this.usrBatteryMonitorSettingHTML5.txtPort.Text;
            this.FormDisplay = this.usrBatteryMonitorSettingHTML5.cmbGraphDisplay.SelectedIndex;

            try
            {
                this.callbackInterval = Int32.Parse(this.usrBatteryMonitorSettingHTML5.txtInterval.Text);
            }
            catch (Exception)
            {
                this.callbackInterval = 1000;
            }

            this.isChkLevel = this.usrBatteryMonitorSettingHTML5.chkLevel.IsChecked.Value;
            this.isChkSource = this.usrBatteryMonitorSettingHTML5.chkSource.IsChecked.Value;
        }

        /// <summary>
        /// Clears only the run flag; the status and context menu stay as they are.
        /// </summary>
        public override void StopEquipmentRun()
        {
            this.isStart = false;
        }

        /// <summary>
        /// Rebuilds the pages after deserialization, since they are not serialized, and then
        /// restores the UI from the saved properties. The run panel takes mParent as it stands at
        /// this point, so ParentWindow should be set first.
        /// </summary>
        public override void LoadState()
        {
            EditPage = usrBatteryMonitorSettingHTML5 = new BRIVATRABatteryMonitorSettingsHTML5(ID.ToString());
            RunPage = usrControlHTML5 = new usrBRIVATRABatteryControlHTML5(mParent);

            this.usrControlHTML5.ctxMenu1_Level.Click += new System.Windows.RoutedEventHandler(this.ctxMenu_ToggleElleZaVisibility);

            this.usrControlHTML5.ctxMenu2_Level.Click += new System.Windows.RoutedEventHandler(this.ctxMenu_ChangeElleZaColor);

            this.usrControlHTML5.ctxMenu3_Level.Click += new System.Windows.RoutedEventHandler(this.ctxMenu_ChangeElleZaXOffset);

            this.usrControlHTML5.ctxMenu2_Source.Click += new System.Windows.RoutedEventHandler(this.ctxMenu_ChangeElleZaColor);

            usrBatteryMonitorSettingHTML5.Save.Click += new System.Windows.RoutedEventHandler(EnableBRIVATRAWebBatteryMonitor);
            // This handler is attached before txtID is filled below, so restoring ConnectionID
            // into the box also refreshes the URL whenever the text changes.
            usrBatteryMonitorSettingHTML5.txtID.TextChanged += TxtID_TextChanged;
            this.LocalIP = this.GetLocalIPAddress()?.ToString();
            usrBatteryMonitorSettingHTML5.lblHtml5Description.Text = "Please launch Google Chrome browser on Remote DUT and navigate to \n\n" +
                 "http://" + this.LocalIP + ":8088/battery-monitor/" + usrBatteryMonitorSettingHTML5.txtID.Text + "\n\n"
                + "to start monitoring.";

            // The fields are restored only after all handlers are attached. This triggers no Save,
            // so no lines are drawn until Save is pressed.
            usrBatteryMonitorSettingHTML5.txtID.Text = this.ConnectionID;
            usrBatteryMonitorSettingHTML5.txtInterval.Text = this.callbackInterval.ToString();
            usrBatteryMonitorSettingHTML5.chkEnableLogging.IsChecked = this.IsLog;
            usrBatteryMonitorSettingHTML5.txtPort.Text = this.Port;
            usrBatteryMonitorSettingHTML5.chkLevel.IsChecked = this.isChkLevel;
            usrBatteryMonitorSettingHTML5.chkSource.IsChecked = this.isChkSource;
            usrBatteryMonitorSettingHTML5.cmbGraphDisplay.SelectedIndex = this.FormDisplay;
            this.SetContextMenu(true);
        }

        #region ElleZa Context Menu Functions

        /// <summary>
        /// The menu Tag plus ConnectionID gives the legend description, which is also the
        /// dictLineGraph key.
        /// </summary>
        private void ctxMenu_ToggleElleZaVisibility(object sender, System.Windows.RoutedEventArgs e)
        {
            //Checks if the MenuItem belongs to one of the Graph Lines
            System.Windows.Controls.MenuItem menuItem = sender as System.Windows.Controls.MenuItem;
            String sTag = menuItem.Tag.ToString() + this.ConnectionID;

            // Works on the chart chosen by FormDisplay; if no legend entry matches, nothing
            // changes.
            Graph chrtWorker = FindGraph(this.FormDisplay);

            for (int i = 0; i < chrtWorker.lstLegend.Items.Count; i++)
            {
                LegentItem _tempLegendItem = (chrtWorker.lstLegend.Items[i] as LegentItem);
                if (_tempLegendItem.Description == sTag)
                {

                    // Only Hidden turns the line on; any other visibility hides it, and the legend
                    // checkbox follows the new state.
                    if (chrtWorker.dictLineGraph[sTag].lineChart.Visibility == System.Windows.Visibility.Hidden)
                    {
                        _tempLegendItem.IsCheck = true;
                        chrtWorker.dictLineGraph[sTag].lineChart.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        _tempLegendItem.IsCheck = false;
                        chrtWorker.dictLineGraph[sTag].lineChart.Visibility = System.Windows.Visibility.Hidden;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Finds the legend entry for the menu's line, selects it and passes the same sender to the
        /// chart's own colour handler; if nothing matches, nothing happens.
        /// </summary>
        private void ctxMenu_ChangeElleZaColor(object sender, System.Windows.RoutedEventArgs e)
        {
            //Checks if the MenuItem belongs to one of the Graph Lines
            System.Windows.Controls.MenuItem menuItem = sender as System.Windows.Controls.MenuItem;
            String sTag = menuItem.Tag.ToString() + this.ConnectionID;

            bool foundGraph = false;

            for (int i = 0; i < FindGraph(this.FormDisplay).lstLegend.Items.Count; i++)
            {
                LegentItem _tempLegendItem = (FindGraph(this.FormDisplay).lstLegend.Items[i] as LegentItem);
                if (_tempLegendItem.Description == sTag)
                {
                    FindGraph(FormDisplay).lstLegend.SelectedItem = FindGraph(this.FormDisplay).lstLegend.Items[i];
                    foundGraph = true;
                    break;
                }
            }
            if (foundGraph)
            {
                FindGraph(FormDisplay).LineMenuColor_Click(sender, e);
            }
        }

        /// <summary>
        /// Performs the same lookup as the colour handler, then passes control to the chart's
        /// offset handler.
        /// </summary>
        private void ctxMenu_ChangeElleZaXOffset(object sender, System.Windows.RoutedEventArgs e)
        {

            //Checks if the MenuItem belongs to one of the Graph Lines
            System.Windows.Controls.MenuItem menuItem = sender as System.Windows.Controls.MenuItem;
            String sTag = menuItem.Tag.ToString() + this.ConnectionID;

            bool foundGraph = false;

            for (int i = 0; i < FindGraph(this.FormDisplay).lstLegend.Items.Count; i++)
            {
                LegentItem _tempLegendItem = (FindGraph(this.FormDisplay).lstLegend.Items[i] as LegentItem);
                if (_tempLegendItem.Description == sTag)
                {
                    FindGraph(FormDisplay).lstLegend.SelectedItem = FindGraph(this.FormDisplay).lstLegend.Items[i];
                    foundGraph = true;
                    break;
                }
            }
            if (foundGraph)
            {
                FindGraph(FormDisplay).LineMenuOffset_Click(sender, e);
            }
        }

        #endregion
        #region Graph Panel Context Menu Functions

        /// <summary>
        /// Rebuilds the panel menu from scratch: a disabled title, a separator, Play when
        /// bPlayEnabled is true or Stop otherwise, then Remove From Graph. Clearing first stops
        /// repeated calls from stacking items.
        /// </summary>
        private void SetContextMenu(bool bPlayEnabled)
        {
            //Initialize container context menu objects
            usrControlHTML5.ContextMenu.Items.Clear();

            System.Windows.Controls.MenuItem ctxMenuStart_Panel = new System.Windows.Controls.MenuItem();
            ctxMenuStart_Panel.Header = "Play";
            ctxMenuStart_Panel.Click += new System.Windows.RoutedEventHandler(this.PlayContextMenu);

            System.Windows.Controls.MenuItem ctxMenuStop_Panel = new System.Windows.Controls.MenuItem();
            ctxMenuStop_Panel.Header = "Stop";
            ctxMenuStop_Panel.Click += new System.Windows.RoutedEventHandler(this.StopContextMenu);

            System.Windows.Controls.MenuItem ctxMenuRemove_Panel = new System.Windows.Controls.MenuItem();
            ctxMenuRemove_Panel.Header = "Remove From Graph";
            ctxMenuRemove_Panel.Click += new System.Windows.RoutedEventHandler(this.RemoveFromGraphContextMenu);

            if (bPlayEnabled)
            {
                usrControlHTML5.ContextMenu.Items.Insert(0, new System.Windows.Controls.MenuItem() { Header = this.ITEM_NAME, IsEnabled = false });
                usrControlHTML5.ContextMenu.Items.Insert(1, new System.Windows.Controls.Separator());
                usrControlHTML5.ContextMenu.Items.Insert(2, ctxMenuStart_Panel);
                usrControlHTML5.ContextMenu.Items.Insert(3, ctxMenuRemove_Panel);
            }
            else
            {
                usrControlHTML5.ContextMenu.Items.Insert(0, new System.Windows.Controls.MenuItem() { Header = this.ITEM_NAME, IsEnabled = false });
                usrControlHTML5.ContextMenu.Items.Insert(1, new System.Windows.Controls.Separator());
                usrControlHTML5.ContextMenu.Items.Insert(2, ctxMenuStop_Panel);
                usrControlHTML5.ContextMenu.Items.Insert(3, ctxMenuRemove_Panel);
            }
        }

        private void PlayContextMenu(object sender, System.Windows.RoutedEventArgs e)
        {
            StartRun();
        }

        private void StopContextMenu(object sender, System.Windows.RoutedEventArgs e)
        {
            StopRun();
        }

        /// <summary>
        /// Remove From Graph performs a full Detached, not just a stop.
        /// </summary>
        private void RemoveFromGraphContextMenu(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Detached();
        }

        #endregion

    }

    /// <summary>
    /// Holds a status string plus a nested object with the battery details.
    /// </summary>
    public class BRIVATRABatteryModelHTML5
    {
        public string status { get; set; }
        public BRIVATRABatteryInfoModelHTML5 data { get; set; }
        public BRIVATRABatteryModelHTML5() { }
    }

    /// <summary>
    /// Both battery values, charge percentage and power source, are kept as strings.
    /// </summary>
    public class BRIVATRABatteryInfoModelHTML5
    {
        public string RemainingChargePercent { get; set; }
        public string PowerSource { get; set; }
        public BRIVATRABatteryInfoModelHTML5() { }
    }
}
