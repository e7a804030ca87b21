/*
 * Drives a network power meter and plots its watt readings on one of three graphs: two charts on
 * the main window or a standalone graph in the external window. The settings page's Connect button
 * opens the GWInstek link, and Begin Power Plot picks a colour and attaches the live panel and a
 * graph line. StartRun then starts a timer whose ticks query the meter and push rounded readings
 * to the graph and panel through the UI dispatcher. FormDisplay, which records the chosen graph,
 * is shared by plotting, removal and the context menu handlers. SaveState and LoadState keep the
 * port choice and VAC setting across serialization and rebuild the run page afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Xml.Serialization;
using AppFramworkComponents.TestEquipmentObj;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Globalization;
using PrinoLio.Modules.USBPD.Equipment;
using PowerApp.ExternalEquipment.APE7100;
using PowerApp.Controls;
using System.Drawing;
using System.Timers;

namespace PowerApp.ExternalEquipment.GPM8213
{
    /// <summary>
    /// GUI members are marked XmlIgnore, so only plain settings such as FormDisplay, Sleep and
    /// CurrentVAC are written out; LoadState rebuilds the UI side after loading.
    /// </summary>
    [Serializable]
    public class InstekGPM8213Runtime : PowerAppEquipmentBase, IPowerMeter 
    {
        //Keep track of the parent window
        [XmlIgnore]
        private MainWindow parent;
        [XmlIgnore]
        public MainWindow ParentWindow { get { return parent; } set { parent = value; } }

        /// <summary>
        /// Owns the meter link; Connect, Disconnect, WriteCmd, Query and each timer tick all go
        /// through this one object.
        /// </summary>
        GWInstek Instek = new GWInstek();

        public string InstekResourceName { get { return IP + ":" + Port; } }
        private SingleVACSetting _CurrentVAC;
        public SingleVACSetting CurrentVAC { get { return _CurrentVAC; } set { _CurrentVAC = value; } }

        #region GUI_data

        [XmlIgnore]
        public InstekGPM8213Settings usrSettingInstekPowerMeter;

        [XmlIgnore]
        public usrInstekGPM8213Control usrControlInstekPowerMeter;

        #endregion

        /// <summary>
        /// Prefixes that get ConnectionID appended, so each instance's menu header and graph key
        /// are distinct.
        /// </summary>
        protected string _itemName = "GPM8213 ";
        protected string _PowerReading = "GPM8213 W";

        public string ITEM_NAME { get { return (_itemName + ConnectionID); } }
        public string POWER_READING { get { return (_PowerReading + ConnectionID); } }

        public bool IsStart { get; set; } = false;

        /// <summary>
        /// Graph target: 0 selects chrt1, 1 selects chrt2 and 2 selects the external window's
        /// standalone graph (see FindGraph); it mirrors the port combo box.
        /// </summary>
        public int FormDisplay { get; set; }

        /// <summary>
        /// Refresh period in milliseconds; the constructors copy it into the timer interval once.
        /// </summary>
        public int Sleep { get; set; } = 2000;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, which is why each UI update in the
        /// tick path goes through Dispatcher.Invoke.
        /// </summary>
        System.Timers.Timer mTimerRefreshUi = new System.Timers.Timer();


        /// <summary>
        /// Parameterless constructor, as XmlSerializer requires; no parent or run page exists yet,
        /// so LoadState must build usrControlInstekPowerMeter before any context menu or plot call.
        /// </summary>
        public InstekGPM8213Runtime()
        {
            ID = 99999;
            IP = "127.0.0.1";
            Port = "23";
            EquipmentName = "GPM8213";
            EquipmentStatus = "Disconnected";
            EditPage = usrSettingInstekPowerMeter = new InstekGPM8213Settings(this);

            //click on power plot button
            usrSettingInstekPowerMeter.btnBeginPowerPlot.Click += BeginPowerPlot_Click;
            usrSettingInstekPowerMeter.btnConnect.Click += BtnConnect_Click;
            parent = null;

            //Load State set it again 
            mTimerRefreshUi.Interval = Sleep;
            mTimerRefreshUi.Elapsed += MTimerRefreshUi_EventHandler;
        }


        /// <summary>
        /// Full constructor used when the user adds a meter; it builds both settings and run pages,
        /// so the context menu can be filled straight away.
        /// </summary>
        public InstekGPM8213Runtime(int ID,MainWindow m)
        {
            this.ID = ID;
            IP = "192.168.255.110";
            Port = "23";
            EquipmentName = "GPM8213";
            EquipmentStatus = "Disconnected";
            EditPage = usrSettingInstekPowerMeter = new InstekGPM8213Settings(this);
            parent = m;
            RunPage = usrControlInstekPowerMeter = new usrInstekGPM8213Control(parent);

            SetContextMenu(true);

            //click on power plot button
            usrSettingInstekPowerMeter.btnBeginPowerPlot.Click += BeginPowerPlot_Click;
            usrSettingInstekPowerMeter.btnConnect.Click += BtnConnect_Click;
            // ConnectionID goes into ITEM_NAME and POWER_READING, so two meters with different IDs
            // get different elleza keys, for example "GPM8213 W3".
            ConnectionID = ID.ToString();

            usrControlInstekPowerMeter.ctxMenu1_Power.Click += ctxMenu_ToggleElleZaVisibility;
            usrControlInstekPowerMeter.ctxMenu2_Power.Click += ctxMenu_ChangeElleZaColor;
            usrControlInstekPowerMeter.ctxMenu3_Power.Click += ctxMenu_ChangeElleZaXOffset;

            //Load State set it again 
            mTimerRefreshUi.Interval = Sleep;
            mTimerRefreshUi.Elapsed += MTimerRefreshUi_EventHandler;

        }

        #region GUI event handlers

        /// <summary>
        /// Toggles the link according to bConnected, so the same button both connects and
        /// disconnects.
        /// </summary>
        private void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            if (bConnected == false)
                Connect();
            else
                Disconnect();
        }

        /// <summary>
        /// InitializeGraph runs first because it refreshes FormDisplay from the combo box, and the
        /// branch below depends on that value.
        /// </summary>
        private void BeginPowerPlot_Click(object sender, RoutedEventArgs e)
        {

            InitializeGraph();

            // Standalone case: the external window is made tall enough for its graph, the panel is
            // detached from every host first so it is never in two places, then the window is
            // shown.
            if (FormDisplay == 2)
            {
                usrControlInstekPowerMeter.Height = 80;
                parent.ExternalControl.Height = 650;
                usrControlInstekPowerMeter.VerticalAlignment = VerticalAlignment.Top;
                parent.ExternalControl.RemoveItem(usrControlInstekPowerMeter);
                parent.RemoveItem(1, usrControlInstekPowerMeter);
                parent.RemoveItem(2, usrControlInstekPowerMeter);
                parent.ExternalControl.AddItem(this, usrControlInstekPowerMeter);
                EquipmentStatus = "Standalone Plot";
                parent.ExternalControl.Show();
                parent.ExternalControl.Focus();
            }
            else
            {
                usrControlInstekPowerMeter.Height = 80;
                parent.ExternalControl.Height = 150;
                usrControlInstekPowerMeter.VerticalAlignment = VerticalAlignment.Top;
                parent.ExternalControl.RemoveItem(usrControlInstekPowerMeter);
                parent.RemoveItem(1, usrControlInstekPowerMeter);
                parent.RemoveItem(2, usrControlInstekPowerMeter);

                // Main-window case: FormDisplay 0 docks into slot 1 and FormDisplay 1 into slot 2,
                // and the status reads "Plot in Port1" or "Plot in Port2".
                parent.AddItem((FormDisplay == 0) ? 1 : 2, this, usrControlInstekPowerMeter);
                EquipmentStatus = ("Plot in Port" + ((FormDisplay + 1).ToString()));
            }
        }

        #endregion

        #region Timer Refreshing UI 


        //Resume thread running to refresh ui
        private void MTimerRefreshUi_EventHandler(object sender, ElapsedEventArgs e)
        {
            // Exceptions are logged rather than raised so one failed query does not end the
            // refresh loop.
            try
            {
                DrawPSUPowerIntoGraph();
               
            }
            catch (Exception ex)
            {
                Logger.WriteLog(nameof(InstekGPM8213Runtime), "MTimerRefreshUi_EventHandler(object sender, System.Timers.ElapsedEventArgs e)", ex.Message);
            }
        }

        #endregion

        #region Graph methods

        /// <summary>
        /// Shows the colour picker modally, then clears any previous line before adding a fresh
        /// one, so repeated plotting never leaves a duplicate key.
        /// </summary>
        public void InitializeGraph()
        {
            frmElleZaPresetColours elleZaColorPicker = new frmElleZaPresetColours();
            elleZaColorPicker.AddGraphComponent(POWER_READING);
            elleZaColorPicker.ShowDialog();

            ////Remove from graph if Exists
            RemoveSingleGraph();

            usrControlInstekPowerMeter.Dispatcher.Invoke(new Action(() =>
            {
                // Runs on the UI thread because the combo box, graph and panel are WPF objects.
                FormDisplay = usrSettingInstekPowerMeter.cboxPortSelect.SelectedIndex;

                Random rng = new Random();
                List<string> lstItemComponent = new List<string>();
                lstItemComponent.Add(POWER_READING);
                // The graph API takes a System.Drawing colour while the panel brush needs a WPF
                // colour, so the same picked colour is converted for each.
                System.Drawing.Color color = System.Drawing.Color.FromArgb(elleZaColorPicker.GetSelectedElleZa(POWER_READING).Colour.R,
                                                                           elleZaColorPicker.GetSelectedElleZa(POWER_READING).Colour.G,
                                                                           elleZaColorPicker.GetSelectedElleZa(POWER_READING).Colour.B
                                                                           );
                System.Windows.Media.Color mediaColor = elleZaColorPicker.GetSelectedElleZa(POWER_READING).Colour;
                FindGraph(FormDisplay).AddGraph(POWER_READING, color, null, true);
                //USB graph
                usrControlInstekPowerMeter.pnlPower.Visibility = Visibility.Visible;
                usrControlInstekPowerMeter.pnlPowerValue.Background = new SolidColorBrush(mediaColor);
            }));
        }

        /// <summary>
        /// Marks the meter as not running and removes its line and panel from every host.
        /// </summary>
        public void Detached()
        {
            IsStart = false;
            RemoveSingleGraph();
        }

        /// <summary>
        /// Removes from all three hosts and all three graphs rather than only FormDisplay's, so
        /// cleanup holds even if the port selection changed after plotting.
        /// </summary>
        private void RemoveSingleGraph()
        {
            try
            {
                usrSettingInstekPowerMeter.Dispatcher.Invoke(new Action(() =>
                {
                    parent.ExternalControl.RemoveItem(usrControlInstekPowerMeter);
                    parent.RemoveItem(1, usrControlInstekPowerMeter);
                    parent.RemoveItem(2, usrControlInstekPowerMeter);
                    //USB graph
                    usrControlInstekPowerMeter.pnlPower.Visibility = Visibility.Hidden;

                    //remove from all plot
                    FindGraph(0).RemoveGraph(POWER_READING);
                    FindGraph(1).RemoveGraph(POWER_READING);
                    FindGraph(2).RemoveGraph(POWER_READING);

                }));

            }
            catch (Exception ex)
            {
                Logger.WriteLog(nameof(InstekGPM8213Runtime), "RemoveSingleGraph()", ex.Message);
            }
        }


        /// <summary>
        /// Maps a port index to its graph; any value other than 0, 1 or 2 gives null.
        /// </summary>
        private Graph FindGraph(int intType)
        {
            switch (intType)
            {
                case 0:
                    return parent.chrt1;
                case 1:
                    return parent.chrt2;
                case 2:
                    return parent.ExternalControl.grphStandalone;
                default:
                    return null;
            }

        }

        /// <summary>
        /// Called from the timer thread: the meter is queried off the UI thread, and only the graph
        /// and label update is marshalled across.
        /// </summary>
        private void DrawPSUPowerIntoGraph()
        {
            try
            {
                double Power = GetPSUPowerReading();

                usrControlInstekPowerMeter.Dispatcher.Invoke(new Action(() =>
                {
                    // Values are rounded to two places before display; for example 12.3456 W is
                    // drawn and shown as 12.35.
                    FindGraph(FormDisplay).UpdateGraph(POWER_READING, Math.Round(Power, 2));
                    usrControlInstekPowerMeter.txtPower.Content = (Math.Round(Power, 2).ToString() ?? "");
                }));
            }
            catch (Exception ex)
            {
                Logger.WriteLog(nameof(InstekGPM8213Runtime), "DrawPSUPowerIntoGraph()", ex.Message);
            }
        }

        /// <summary>
        /// Updates the panel background when a legend line's colour changes, keeping the value
        /// panel the same colour as this meter's line.
        /// </summary>
        public void Chrt1_OnLineColorChanged(object sender, LegentItem e)
        {
            //HexCode does not include Transparent
            //Update existing USB Power graph UI label and colors
            try
            {
                int iStrRadix = 0;
                // Hex strings longer than 7 characters carry alpha, so "#80FF0000" parses as is; a
                // 7-character "#FF0000" becomes "FFFF0000", which is fully opaque.
                if (e.LineColor.Length > 7)
                {
                    iStrRadix = Int32.Parse(e.LineColor.Replace("#", ""), NumberStyles.HexNumber);
                }
                else
                {
                    iStrRadix = Int32.Parse(e.LineColor.Replace("#", "FF"), NumberStyles.HexNumber);
                }

                // The parsed int holds the colour as ARGB; for an opaque colour it is negative
                // once the top byte is FF, which FromArgb(int) accepts.
                System.Drawing.Color dRGB = System.Drawing.Color.FromArgb(iStrRadix);
                System.Drawing.Color stripped = dRGB;
                System.Windows.Media.Color rgbMedia = System.Windows.Media.Color.FromArgb(stripped.A, stripped.R, stripped.G, stripped.B);


                // Matches by substring, so only lines whose description contains this meter's
                // POWER_READING key recolour its panel.
                if (e.Description.IndexOf(POWER_READING) != -1)
                {
                    usrControlInstekPowerMeter.pnlPowerValue.Background = new System.Windows.Media.SolidColorBrush(rgbMedia);
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(nameof(InstekGPM8213Runtime), "Chrt1_OnLineColorChanged(object sender, LegentItem e)", ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Prepares the selected graph before starting: the standalone graph gets its time base
        /// reset, and old points of this meter's line are cleared so a new run starts empty.
        /// </summary>
        public void StartRun()
        {
            try
            {
                if (usrSettingInstekPowerMeter.cboxPortSelect.SelectedIndex == 2)
                {
                    parent.ExternalControl.BRIVATRATabControl_ResetTimebase();
                }
                foreach (CLineGraph i in FindGraph(usrSettingInstekPowerMeter.cboxPortSelect.SelectedIndex).dictLineGraph.Values)
                {
                    if ((i.lineChart.Description.IndexOf(POWER_READING) != -1) | (i.lineChart.Description.IndexOf(POWER_READING) != -1))
                    {
                        i.ClearGraph();
                    }
                }

                // IsStart and status are set before StartDrawingGraph, which may call StopRun if
                // the meter is not connected.
                EquipmentStatus = "Running";
                IsStart = true;
                StartDrawingGraph();

                //no open mouse secondary menu
                SetContextMenu(false);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(nameof(InstekGPM8213Runtime), "StartRun()", ex.Message);
            }

        }


        void StartDrawingGraph()
        {
            // The timer only starts with a live link; otherwise the user is warned and StopRun
            // clears IsStart and disables the timer.
            if (bConnected == true)
            {
                mTimerRefreshUi.Enabled = true;
                mTimerRefreshUi.Start();
            }
            else
            {
                MessageBox.Show("The power meter needs to be connected first.", "Power Meter Not Connected", MessageBoxButton.OK, MessageBoxImage.Hand);
                StopRun();
            }
        }


        /// <summary>
        /// Stops the refresh timer, resets status to "Connected" and restores the Play menu.
        /// </summary>
        public void StopRun()
        {
            try
            {
                IsStart = false;
               
                //Discontinue GUI update refreshing
                mTimerRefreshUi.Enabled = false;
                mTimerRefreshUi.Stop();
                
                EquipmentStatus = "Connected"; //update GUI
                SetContextMenu(true);
                
            }
            catch (Exception ex)
            {
                Logger.WriteLog(nameof(InstekGPM8213Runtime), "StopRun()", ex.Message);
            }
        }


        /// <summary>
        /// Raises the button's Click through its UI Automation invoke pattern, as if the user had
        /// pressed it; failures, such as a disabled button, are logged.
        /// </summary>
        public void InvokeButtonMain(Button target)
        {
            try
            {

                ButtonAutomationPeer peer = new ButtonAutomationPeer(target);
                IInvokeProvider invokeProvider = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                invokeProvider.Invoke();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(nameof(InstekGPM8213Runtime), "InvokeButtonMain(Button target)", ex.Message);
            }
        }


        #region MainLogic


        /// <summary>
        /// Points the link at IP:Port, then opens it; success sets bConnected and flips the button
        /// text to "Disconnect".
        /// </summary>
        public override bool Connect()
        {
            try
            {

                Instek.SetResourceName(InstekResourceName);
                bool bResult = Instek.Connect();

                if (bResult == true)
                {
                    EquipmentStatus = "Connected";
                    usrSettingInstekPowerMeter.btnConnect.Content = "Disconnect";
                    MessageBox.Show("Successful connection to Power Supply", "Connection Successful", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    bConnected = true;
                    return true;
                }
                else
                {
                    EquipmentStatus = "Disconnected";
                    usrSettingInstekPowerMeter.btnConnect.Content = "Connect";
                    MessageBox.Show("Error connecting to Power Supply", "Connection Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                    bConnected = false;
                    return false;
                }




            }
            catch (Exception Ex)
            {
                Logger.WriteLog(nameof(InstekGPM8213Runtime), "Connect()", Ex.Message);
                Instek.Disconnect();
            }
            bConnected = false;
            return false;
        }


        /// <summary>
        /// Always reports success after closing the link and resetting status, button text and
        /// bConnected.
        /// </summary>
        public override bool Disconnect()
        {
            Instek.Disconnect();
            EquipmentStatus = "Disconnected";
            usrSettingInstekPowerMeter.btnConnect.Content = "Connect";
            bConnected = false;
            return true;
        }

        public void WriteCmd(string cmd)
        {
            Instek.WriteCmd(cmd);
        }

        public string Query(string query)
        {
            return Instek.Query(query);
        }

        /// <summary>
        /// Sends the numeric query and parses the third comma-separated field with invariant
        /// culture; for a reply of "a,b,12.5" it returns 12.5, and a reply with fewer than three
        /// fields gives 0.0.
        /// </summary>
        public double GetPSUPowerReading()
        {
            string PowerString = Instek.Query(":NUMERIC:NORMAL:VALUE?");
            string[] tokens = PowerString.Split(',');
            if (tokens.Length > 2)
                return Double.Parse(tokens[2], CultureInfo.InvariantCulture);
            else
                return 0.0;

        }


        #endregion

        #region Serialization to persist runtime setting
        /// <summary>
        /// Copies the live combo box choice and the settings page's VAC setting into serializable
        /// properties before saving.
        /// </summary>
        public override void SaveState()
        {
            FormDisplay = usrSettingInstekPowerMeter.cboxPortSelect.SelectedIndex;
            InstekGPM8213Settings settingPage = this.EditPage as InstekGPM8213Settings;
            if (settingPage != null)
            {
                CurrentVAC = settingPage.SaveVACSetting();
            }
        }

        /// <summary>
        /// After loading, rebuilds the run page, since it is not serialized, rewires its menu
        /// items, and restores combo box and checkbox state from the saved values; parent must be
        /// set before this runs.
        /// </summary>
        public override void LoadState()
        {
            ConnectionID = this.ID.ToString();
            RunPage =  usrControlInstekPowerMeter = new usrInstekGPM8213Control(parent);
            usrControlInstekPowerMeter.ctxMenu1_Power.Click += ctxMenu_ToggleElleZaVisibility;
            usrControlInstekPowerMeter.ctxMenu2_Power.Click += ctxMenu_ChangeElleZaColor;
            usrControlInstekPowerMeter.ctxMenu3_Power.Click += ctxMenu_ChangeElleZaXOffset;

            usrSettingInstekPowerMeter.cboxPortSelect.SelectedIndex = FormDisplay;
            InstekGPM8213Settings settingPage = this.EditPage as InstekGPM8213Settings;
            if (settingPage != null)
            {
                settingPage.RestoreVACSettingCheckboxes(CurrentVAC);
                settingPage.RestoreComboBoxPortSelection();
            }


            SetContextMenu(true);
        }


        #endregion

        #region Context Menu

        /// <summary>
        /// Builds a line key from the menu item's Tag plus ID; with a Tag of "GPM8213 W" and ID 3
        /// it gives "GPM8213 W3", matching POWER_READING, and that legend entry's visibility and
        /// tick box are toggled together.
        /// </summary>
        private void ctxMenu_ToggleElleZaVisibility(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem ctxMenu = sender as System.Windows.Controls.MenuItem;
            string strLineGraph = ctxMenu.Tag.ToString() + this.ID.ToString();
            Graph graph = FindGraph(FormDisplay);

            // Only the first legend item whose description matches is changed.
            for (int a = 0; a < graph.lstLegend.Items.Count; a++)
            {
                LegentItem itm = graph.lstLegend.Items[a] as LegentItem;
                if (itm.Description == strLineGraph)
                {
                    if (graph.dictLineGraph[strLineGraph].lineChart.Visibility == Visibility.Hidden)
                    {
                        itm.IsCheck = true;
                        graph.dictLineGraph[strLineGraph].lineChart.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        itm.IsCheck = false;
                        graph.dictLineGraph[strLineGraph].lineChart.Visibility = Visibility.Hidden;
                    }
                    break;
                }
            }
        }


        /// <summary>
        /// Selects the matching legend entry first because the graph's colour handler acts on the
        /// selected legend item; nothing happens if no entry matches.
        /// </summary>
        private void ctxMenu_ChangeElleZaColor(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem ctxMenu = sender as System.Windows.Controls.MenuItem;
            string strLineGraph = ctxMenu.Tag.ToString() + this.ID.ToString();
            bool bLineFound = false;
            for (int a = 0; a < FindGraph(FormDisplay).lstLegend.Items.Count; a++)
            {
                LegentItem itm = FindGraph(FormDisplay).lstLegend.Items[a] as LegentItem;
                if (itm.Description == strLineGraph)
                {
                    FindGraph(FormDisplay).lstLegend.SelectedItem = FindGraph(FormDisplay).lstLegend.Items[a];
                    bLineFound = true;
                    break;
                }
            }
            if (bLineFound)
                FindGraph(FormDisplay).LineMenuColor_Click(sender, e);
        }

        /// <summary>
        /// Same selection step as the colour handler, then opens the graph's X offset editor for
        /// that line.
        /// </summary>
        private void ctxMenu_ChangeElleZaXOffset(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem ctxMenu = sender as System.Windows.Controls.MenuItem;
            string strLineGraph = ctxMenu.Tag.ToString() + this.ID.ToString();
            bool bLineFound = false;
            for (int a = 0; a < FindGraph(FormDisplay).lstLegend.Items.Count; a++)
            {
                LegentItem itm = FindGraph(FormDisplay).lstLegend.Items[a] as LegentItem;
                if (itm.Description == strLineGraph)
                {
                    FindGraph(FormDisplay).lstLegend.SelectedItem = FindGraph(FormDisplay).lstLegend.Items[a];
                    bLineFound = true;
                    break;
                }
            }
            if (bLineFound)
                FindGraph(FormDisplay).LineMenuOffset_Click(sender, e);
        }



        /// <summary>
        /// Rebuilds the menu from scratch each time: a disabled header with ITEM_NAME, a separator,
        /// then Play when idle or Stop when running, and Remove From Graph in both cases.
        /// </summary>
        private void SetContextMenu(bool bPlayEnabled)
        {
            usrControlInstekPowerMeter.ContextMenu.Items.Clear();
            System.Windows.Controls.MenuItem newPlayMenuItem = new System.Windows.Controls.MenuItem();
            newPlayMenuItem.Header = "Play";
            newPlayMenuItem.Click += PlayContextMenu;
            System.Windows.Controls.MenuItem newStopMenuItem = new System.Windows.Controls.MenuItem();
            newStopMenuItem.Header = "Stop";
            newStopMenuItem.Click += StopContextMenu;
            System.Windows.Controls.MenuItem removeFromGraphMenu = new System.Windows.Controls.MenuItem();
            removeFromGraphMenu.Header = "Remove From Graph";
            removeFromGraphMenu.Click += RemoveFromGraphContextMenu;
            if (bPlayEnabled)
            {
                usrControlInstekPowerMeter.ContextMenu.Items.Insert(0, new System.Windows.Controls.MenuItem()
                {
                    Header = ITEM_NAME,
                    IsEnabled = false

                });
                usrControlInstekPowerMeter.ContextMenu.Items.Insert(1, new Separator());
                usrControlInstekPowerMeter.ContextMenu.Items.Insert(2, newPlayMenuItem);
                usrControlInstekPowerMeter.ContextMenu.Items.Insert(3, removeFromGraphMenu);
            }
            else
            {
                usrControlInstekPowerMeter.ContextMenu.Items.Insert(0, new System.Windows.Controls.MenuItem()
                {
                    Header = ITEM_NAME,
                    IsEnabled = false

                });
                usrControlInstekPowerMeter.ContextMenu.Items.Insert(1, new Separator());
                usrControlInstekPowerMeter.ContextMenu.Items.Insert(2, newStopMenuItem);
                usrControlInstekPowerMeter.ContextMenu.Items.Insert(3, removeFromGraphMenu);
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
        /// Removing from the graph also clears IsStart, although the refresh timer is not stopped
        /// here.
        /// </summary>
        private void RemoveFromGraphContextMenu(object sender, RoutedEventArgs e)
        {
            Detached();
        }

        #endregion

        /// <summary>
        /// Holds a voltage and frequency pair that SaveState collects from the settings page and
        /// LoadState restores to its checkboxes; public fields let XmlSerializer persist it.
        /// </summary>
        public struct SingleVACSetting
        {
            public double Voltage;
            public double Frequency;
        }

    }
}
