/*
 * Drives a FLIR thermal camera as one piece of plotted equipment, tying the settings page and the
 * run-time panel to a ThermalCameraStreaming instance and to a collection of focus points whose
 * temperatures become graph lines. FormDisplay picks the target graph: 0 and 1 are the main
 * window's two charts, 2 is the standalone external window. The Save button runs EnableFLIR_Click,
 * which rebuilds the lines, applies image-saving settings, connects the selected camera and moves
 * the run panel into its host. StartRun then connects and starts a timer that pushes each focus
 * point's temperature into the graph through the UI dispatcher, while StopRun and Detached undo
 * this. SaveState and LoadState copy the settings page to and from public fields that XML
 * serialization keeps.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using Microsoft.VisualBasic;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Windows.Interop;
using Flir.Atlas.Live.Discovery;


namespace PowerApp.ExternalEquipment.FLIR
{
    /// <summary>
    /// Equipment wrapper for the FLIR camera. Members marked XmlIgnore hold UI and live-device
    /// objects that exist only while the program runs, so XML serialization leaves them out.
    /// </summary>
    [Serializable()]
    public class FLIRRuntime : PowerAppEquipmentBase
    {
        /// <summary>
        /// Label prefixes. The matching public properties below add " " and the equipment ID, so ID
        /// 3 gives "Max Temp FLIR 3". StartRun clears any line whose description contains one of
        /// those strings.
        /// </summary>
        private string _MAX_TEMP = "Max Temp FLIR";
        private string _MIN_TEMP = "Min Temp FLIR";
        private string _SPOT_TEMP = "Spot Temp FLIR";

        /// <summary>
        /// Disabled title item at the top of the context menu, shown through ITEM_NAME with the ID
        /// appended.
        /// </summary>
        protected string _ItemName = "FLIR Thermal";

        [System.Xml.Serialization.XmlIgnore]
        private MainWindow mParent;

        /// <summary>
        /// Set by StartRun and cleared by StopRun and Detached.
        /// </summary>
        public bool IsStart { get; set; } = false;

        /// <summary>
        /// Timer period in milliseconds. InitializeGraph overwrites it from the settings text box
        /// and falls back to 1000 when that text is not a number.
        /// </summary>
        public int Sleep { get; set; } = 1000;

        //Private members
        private System.Timers.Timer mTimerRefreshUi = new System.Timers.Timer();
        /// <summary>
        /// Owns the camera connection and image saving. All connect, stop and save settings go
        /// through this one instance.
        /// </summary>
        private ThermalCameraStreaming mThermalCamera = new ThermalCameraStreaming();

        /// <summary>
        /// Public fields without XmlIgnore, so XML serialization writes them. SaveState and
        /// LoadState copy them to and from the settings page. ImageSavePath changes only inside
        /// SetImagePath.
        /// </summary>
        public string ImageSavePath = "";
        public bool bSaveImageCheckbox = true;
        /// <summary>
        /// Holds the txtSleep text, which is the refresh interval, not a count. LoadState writes it
        /// into txtSleep and SaveState reads it back.
        /// </summary>
        public int iAquisitionNumber = 500;
        public int iSaveInterval = 1;

        // FLIR List of Focus Points
        [System.Xml.Serialization.XmlIgnore]
        public ObservableCollection<FLIRFocusPoint> FocusPoints = new ObservableCollection<FLIRFocusPoint>();

        /// <summary>
        /// Device picked in the discovery list. EnableFLIR_Click passes it to ConnectCameraOnly.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Flir.Atlas.Live.Discovery.CameraDeviceInfo SelectedCameraDevice { get; set; } = null;

        // Flir UserControl Edit Page

        [System.Xml.Serialization.XmlIgnore]
        public usrFLIRSettings usrSetting;

        // FLIR UserControl Running Page

        [System.Xml.Serialization.XmlIgnore]
        public usrFLIRControl usrControl;
        [System.Xml.Serialization.XmlIgnore]
        public MainWindow ParentWindow { get { return mParent; } set { mParent = value; } }

        public string MAX_TEMP
        {
            get
            {
                return _MAX_TEMP + " " + ID.ToString();
            }
        }
        public string MIN_TEMP
        {
            get
            {
                return _MIN_TEMP + " " + ID.ToString();
            }
        }
        public string SPOT_TEMP
        {
            get
            {
                return _SPOT_TEMP + " " + ID.ToString();
            }
        }


        public string ITEM_NAME
        {
            get
            {
                return _ItemName + " " + ID.ToString();
            }
        }

        /// <summary>
        /// Graph target, copied from the cmbGraphDisplay index in InitializeGraph. FindGraph maps
        /// 0, 1 and 2 to a chart and returns null for anything else.
        /// </summary>
        public int FormDisplay { get; set; }
        /// <summary>
        /// Parameterless constructor, which XmlSerializer needs. mParent stays null until
        /// ParentWindow is set, so handlers that use mParent must not run before that. It does not
        /// build the context menu; LoadState or StopRun does that later.
        /// </summary>
        public FLIRRuntime()
        {
            ID = 99999;

            mParent = null;

            EquipmentName = "FLIR Thermal Camera";
            EquipmentStatus = "Disconnected";

            // edit page
            EditPage = usrSetting = new usrFLIRSettings();

            // run page
            RunPage = usrControl = new usrFLIRControl();
            // Hooks the settings page: Save enables the camera, Browse picks the image folder, and
            // the device list is bound to the main window's discovery list once it loads.
            usrSetting.Save.Click += EnableFLIR_Click;
            usrControl.LinkedEquipment = this;
            usrSetting.btnBrowseSaveImageFolder.Click += BrowseSaveImageFolder_Click;
            usrSetting.listViewDevices.Loaded += ListViewDevices_Loaded;
            ((System.Collections.Specialized.INotifyCollectionChanged)usrSetting.listViewDevices.Items).CollectionChanged += FLIRRuntime_CollectionChanged;
            usrSetting.btnSelect.Click += BtnSelectCamDevice_Click;

            // The interval is read from Sleep here and again when the graph is set up.
            mTimerRefreshUi.Interval = Sleep;
            // Elapsed fires on a thread-pool thread. ImageProcessing therefore marshals the graph
            // updates to the UI thread.
            mTimerRefreshUi.Elapsed += MTimerRefreshUi_EventHandler;

            IP = "-";
            EquipmentStatus = "";
            CurrentPort = CurrentTestPort.PortOne;

            // Binds the temperature panels to FocusPoints, so panels appear and vanish as points
            // are added or removed.
            if (usrControl.TemperatureValuePanels.ItemsSource == null)
            {
                usrControl.TemperatureValuePanels.ItemsSource = FocusPoints;
            }
        }

        /// <summary>
        /// Main constructor. It does the same wiring as the parameterless one, keeps the given ID
        /// and parent window, and then builds the idle context menu (title, Play, Remove From
        /// Graph).
        /// </summary>
        public FLIRRuntime(int ID, MainWindow m)
        {
            this.ID = ID;
            mParent = m;

            // properties
            EquipmentName = "FLIR Thermal Camera";
            EquipmentStatus = "Disconnected";

            // edit page
            EditPage = usrSetting = new usrFLIRSettings();


            // run page
            RunPage = usrControl = new usrFLIRControl();
            usrSetting.Save.Click += EnableFLIR_Click;
            usrSetting.btnBrowseSaveImageFolder.Click += BrowseSaveImageFolder_Click;
            usrSetting.listViewDevices.Loaded += ListViewDevices_Loaded;
            ((System.Collections.Specialized.INotifyCollectionChanged)usrSetting.listViewDevices.Items).CollectionChanged += FLIRRuntime_CollectionChanged;
            usrSetting.btnSelect.Click += BtnSelectCamDevice_Click;
            usrControl.LinkedEquipment = this;

            mTimerRefreshUi.Interval = Sleep;
            mTimerRefreshUi.Elapsed += MTimerRefreshUi_EventHandler;

            IP = "-";
            EquipmentStatus = "";
            CurrentPort = CurrentTestPort.PortOne;

            if (usrControl.TemperatureValuePanels.ItemsSource == null)
            {
                usrControl.TemperatureValuePanels.ItemsSource = FocusPoints;
            }
            SetContextMenu(true);
        }


        /// <summary>
        /// Appends a focus point unless the name is blank after trimming or a point with the same
        /// Title already exists, and returns whether one was added. Because points are only
        /// appended, callers such as AddFocusPoint can find the new one at the last index. The ID
        /// parameter hides the property of the same name.
        /// </summary>
        bool CreateFocusPoint(string Name, int ID)
        {
            bool bFocusPointExist = false;
            if (Name.Trim() == "")
            {
                return false;
            }

            foreach (FLIRFocusPoint f in this.FocusPoints)
            {
                if (f.Title == Name)
                {
                    bFocusPointExist = true;
                    break;
                }
            }
            if (bFocusPointExist)
            {
                return false;
            }

            FLIRFocusPoint fp = new FLIRFocusPoint(Name, ID);
            FocusPoints.Add(fp);

            // The streaming object gets its back-reference to this runtime only here, so it has
            // none until the first focus point is created.
            mThermalCamera.parentRuntime = this;

            return true;
        }
        /// <summary>
        /// Hides the "searching" overlay as soon as the device list holds at least one item. It
        /// never shows the overlay again.
        /// </summary>
        private void FLIRRuntime_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (usrSetting.listViewDevices.Items.Count > 0)
            {
                usrSetting.overlaySearch.Visibility = Visibility.Hidden;
            }
        }
        private void ListViewDevices_Loaded(object sender, RoutedEventArgs e)
        {
            // Needs mParent, which is null after the parameterless constructor until ParentWindow
            // is set.
            usrSetting.listViewDevices.ItemsSource = mParent.DiscoveryListOfCams;
        }
        private void BtnSelectCamDevice_Click(object sender, RoutedEventArgs e)
        {
            SelectCameraFromListCtrl();
        }
        /// <summary>
        /// Takes only the first selected item and expects its Tag to be a CameraDeviceInfo. It
        /// stores the device both here and in the streaming object, shows its serial and enables
        /// Save. Nothing happens when nothing is selected.
        /// </summary>
        private void SelectCameraFromListCtrl()
        {
            var lItem = usrSetting.listViewDevices.SelectedItems;
            if (lItem.Count > 0)
            {
                DiscoveryItem di = lItem[0] as DiscoveryItem;
                CameraDeviceInfo cdi = (CameraDeviceInfo)di.Tag;

                this.SelectedCameraDevice = cdi;
                mThermalCamera.SelectedCameraDevice = cdi;
                usrSetting.lblSelectedCameraSerial.Content = this.SelectedCameraDevice.SerialNumber.ToString();
                usrSetting.Save.IsEnabled = true;
            }
        }

        private void ShowCamera_Click(object sender, RoutedEventArgs e)
        {
            mThermalCamera.ReopenClosedCamera();
        }

        /// <summary>
        /// Copies a legend colour change onto the matching temperature panels. It parses the colour
        /// text as hex ARGB, converts the System.Drawing colour to a WPF colour, and recolours
        /// every focus point whose GraphDescription appears anywhere in the legend description.
        /// Parse errors are logged and leave the panels unchanged.
        /// </summary>
        public void Chrt1_OnLineColorChanged(object sender, LegentItem e)
        {
            try
            {
                int htmlValue = 0;

                // Longer than "#RRGGBB" means alpha is already present: "#80FF0000" becomes
                // "80FF0000". Otherwise "#" is replaced by "FF" to add full alpha: "#1E90FF"
                // becomes "FF1E90FF". HexNumber parsing lets values above int.MaxValue wrap to a
                // negative int, which FromArgb reads as packed ARGB.
                if (e.LineColor.Length > 7)
                {
                    htmlValue = int.Parse(e.LineColor.Replace("#", ""), System.Globalization.NumberStyles.HexNumber);
                }
                else
                {
                    htmlValue = int.Parse(e.LineColor.Replace("#", "FF"), System.Globalization.NumberStyles.HexNumber);
                }

                var dColor = System.Drawing.Color.FromArgb(htmlValue);

                var tmpDrawColor = dColor;
                System.Windows.Media.Color mColor = System.Windows.Media.Color.FromArgb(tmpDrawColor.A, tmpDrawColor.R, tmpDrawColor.G, tmpDrawColor.B);

                foreach (FLIRFocusPoint fp in this.FocusPoints)
                {
                    if (e.Description.IndexOf(fp.GraphDescription) != -1) // found a focus point with the same name with the legend item
                    {
                        fp.PanelColour = new SolidColorBrush(mColor);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog("FLIRRuntime", "Chrt1_OnLineColorChanged(object sender, LegentItem e)", ex.Message);
            }

        }

        private void BrowseSaveImageFolder_Click(object sender, RoutedEventArgs e)
        {
            SetImagePath(false);
        }

        /// <summary>
        /// Connects the camera and starts the refresh timer. On a false result or an exception it
        /// calls StopRun, so the timer and camera are stopped and the menu offers Play again.
        /// Returns the connect result.
        /// </summary>
        public bool StartFLIR()
        {
            bool success = false;
            try
            {
                success = mThermalCamera.Connect();
                if (success)
                {
                    if (mTimerRefreshUi.Enabled == false)
                    {
                        mTimerRefreshUi.Enabled = true;
                    }
                    mTimerRefreshUi.Start();
                }
                else
                {
                    StopRun();
                }

            }
            catch (Exception e)
            {
                Logger.WriteLog("FLIRRuntime", "StartFLIR()", e.Message);
                MessageBox.Show(e.Message, "Error Connecting to FLIR C2", MessageBoxButton.OK, MessageBoxImage.Error);
                StopRun();
            }

            return success;
        }
        /// <summary>
        /// Catches every exception so a failing tick is logged and the timer keeps running.
        /// </summary>
        private void MTimerRefreshUi_EventHandler(object sender, ElapsedEventArgs e)
        {
            try
            {
                ImageProcessing();
            }
            catch (Exception ex)
            {
                Logger.WriteLog("FLIRRuntime", "MTimerRefreshUi_EventHandler(object sender, System.Timers.ElapsedEventArgs e)", ex.Message);
            }
        }
        private void ImageProcessing()
        {
            try
            {
                // Synchronous Invoke. The timer thread waits until each focus point's temperature,
                // rounded to two decimals, has been added to the graph that FormDisplay selects.
                usrSetting.Dispatcher.Invoke(() =>
                {

                    foreach (FLIRFocusPoint f in this.FocusPoints)
                    {
                        FindGraph(this.FormDisplay).UpdateGraph(f.GraphDescription, Math.Round(f.Temperature, 2));
                    }
                });

            }
            catch (Exception e)
            {
                Logger.WriteLog("FLIRRuntime", "ImageProcessing()", e.Message);
            }

        }

        /// <summary>
        /// Applies image-saving settings to the streaming object. With hasCorrectPathAlready false
        /// it opens a folder dialog: OK stores the folder and shows it with a trailing backslash.
        /// Cancel with no stored path (empty or "\\") shows an error and returns false. Cancel with
        /// a stored path keeps that path, still applies the remaining settings and returns false.
        /// With true it takes the path from the text box. Success ends with CreateFolderName.
        /// </summary>
        private bool SetImagePath(bool hasCorrectPathAlready)
        {
            bool success = false;
            try
            {
                // Sets image saving to match the checkbox and takes the interval from the text box. A non-numeric
                // interval throws, is reported in the catch block, and the method returns false.
                if (usrSetting.chkSaveImage.IsChecked == true)
                {
                    mThermalCamera.ClearImages();
                }
                mThermalCamera.IsImageSaveEnbled = usrSetting.chkSaveImage.IsChecked == true;
                mThermalCamera.ImageSaveInterval = int.Parse(usrSetting.textBoxSaveInterval.Text);


                if (!hasCorrectPathAlready)
                {
                    System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog();

                    System.Windows.Forms.DialogResult dlg = folderBrowser.ShowDialog();
                    if (dlg == System.Windows.Forms.DialogResult.OK)
                    {
                        this.mThermalCamera.ImageStorePath = folderBrowser.SelectedPath;
                        usrSetting.textBoxSaveLocation.Text = folderBrowser.SelectedPath + "\\";
                        success = true;
                    }
                    else
                    {
                        if (this.mThermalCamera.ImageStorePath == "" || this.mThermalCamera.ImageStorePath == "\\")
                        {
                            MessageBox.Show("Please select a valid image path.", "Invalid Image Path", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }
                }
                else
                {
                    this.mThermalCamera.ImageStorePath = usrSetting.textBoxSaveLocation.Text;
                    success = true;
                }

                // Copies the text box, not the chosen folder, so the saved path carries the
                // trailing backslash added above.
                ImageSavePath = usrSetting.textBoxSaveLocation.Text;
                if (usrSetting.chkClearImages.IsChecked == true)
                {
                    this.mThermalCamera.bClearImages = true;
                }
                else
                {
                    this.mThermalCamera.bClearImages = false;
                }

                this.mThermalCamera.CreateFolderName();
            }
            catch (Exception ex)
            {
                Logger.WriteLog("FLIRRuntime", "SetImagePath(bool hasCorrectPathAlready)", ex.Message);
                MessageBox.Show(ex.Message, "Unexpected Error On Setting Image Path", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return success;
        }

        /// <summary>
        /// Save handler. It rebuilds the graph lines, applies image saving, connects the selected
        /// camera and moves the run panel into the host FormDisplay selects. If ConnectCameraOnly
        /// fails it returns early; the lines are rebuilt, but the panel is not moved and the status
        /// is unchanged. Exceptions are logged only.
        /// </summary>
        private void EnableFLIR_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedCameraDevice == null)
            {
                MessageBox.Show("You need to SELECT a FLIR device first before proceeding", "No FLIR C2 Device Selected", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            try
            {
                // Runs first because it sets FormDisplay and Sleep from the settings page, and the
                // branches below depend on FormDisplay.
                InitializeGraph();

                if (usrSetting.chkSaveImage.IsChecked == true)
                {
                    // A path of at most one character (empty or a lone backslash) counts as
                    // missing and opens the folder dialog. Otherwise the typed path is reused. A
                    // false result stops the whole enable.
                    if (usrSetting.textBoxSaveLocation.Text.Length <= 1)
                    {
                        if (!SetImagePath(false))
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (!SetImagePath(true))
                        {
                            return;
                        }
                    }
                }
                else
                {
                    this.mThermalCamera.IsImageSaveEnbled = false;
                }

                // Includes the ID so several FLIR runtimes get distinct streaming window titles.
                this.mThermalCamera.ImageStreamingWindowTitle = "Camera for FLIR Thermal " + this.ID.ToString();

                // Standalone: the panel is first taken out of both main-window ports and the
                // external window, so it is hosted exactly once, and then added to the external
                // window, which is shown and focused.
                if (FormDisplay == 2)
                {

                    bool success = mThermalCamera.ConnectCameraOnly(SelectedCameraDevice);
                    if (!success)
                    {
                        return;
                    }

                    usrControl.Height = 80;
                    mParent.ExternalControl.Height = 650;

                    bool bInExtPort = false;

                    // only when the there is no link , should add usrFLIR to the new control
                    if (bInExtPort == false)
                    {
                        usrControl.VerticalAlignment = VerticalAlignment.Top;
                        mParent.RemoveItem(1, usrControl);
                        mParent.RemoveItem(2, usrControl);
                        mParent.ExternalControl.RemoveItem(usrControl);

                        mParent.ExternalControl.AddItem(this, usrControl);

                    }

                    EquipmentStatus = "Standalone Plot";
                    mParent.ExternalControl.Show();
                    mParent.ExternalControl.Focus();
                    this.mThermalCamera.IsStandaloneWindow = true;
                    bConnected = true;
                }
                else
                {
                    // Port 1 or 2: the panel leaves the external window and the other port, then
                    // joins port 1 when FormDisplay is 0 and port 2 otherwise. The status becomes
                    // "Plot in Port1" or "Plot in Port2", with no space before the digit.
                    bool success = mThermalCamera.ConnectCameraOnly(SelectedCameraDevice);
                    if (!success)
                    {
                        return;
                    }
                    usrControl.Height = 80;
                    mParent.ExternalControl.Height = 150;


                    bool bInExtPort = false;

                    // only when the there is no link , should add usrFLIR to the new control
                    if (bInExtPort == false)
                    {
                        usrControl.VerticalAlignment = VerticalAlignment.Top;
                        mParent.ExternalControl.RemoveItem(usrControl);
                        if (FormDisplay == 0)
                            mParent.RemoveItem(2, usrControl);
                        if (FormDisplay == 1)
                            mParent.RemoveItem(1, usrControl);

                        mParent.AddItem(FormDisplay == 0 ? 1 : 2, this, usrControl);
                    }
                    EquipmentStatus = "Plot in Port" + (FormDisplay + 1);
                    this.mThermalCamera.IsStandaloneWindow = true;
                    bConnected = true;
                }

                // Uses the IP field to show the selected camera's serial number. An empty label
                // leaves IP unchanged.
                if (usrSetting.lblSelectedCameraSerial.Content.ToString() != "" && usrSetting.lblSelectedCameraSerial.Content.ToString().Length > 0)
                {
                    this.IP = usrSetting.lblSelectedCameraSerial.Content.ToString();

                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog("FLIRRuntime", "EnableFLIR_Click(object sender, RoutedEventArgs e)", ex.Message);
            }

        }

        /// <summary>
        /// Starts a run. A standalone display first resets the external window's timebase. Then
        /// every line in the chosen graph whose description contains this runtime's Max, Min or
        /// Spot label is cleared before the camera connects, and the menu switches to Stop, Show
        /// Camera and Remove.
        /// </summary>
        public void StartRun()
        {
            try
            {
                if (usrSetting.cmbGraphDisplay.SelectedIndex == 2)
                {
                    mParent.ExternalControl.BRIVATRATabControl_ResetTimebase();
                }

                {
                    foreach (CLineGraph line in FindGraph(usrSetting.cmbGraphDisplay.SelectedIndex).dictLineGraph.Values)
                    {
                        if (line.lineChart.Description.IndexOf(this.MAX_TEMP) != -1 ||
                            line.lineChart.Description.IndexOf(this.MIN_TEMP) != -1 ||
                            line.lineChart.Description.IndexOf(this.SPOT_TEMP) != -1
                            )
                        {
                            line.ClearGraph();
                        }
                    }
                }

                this.StartFLIR();
                IsStart = true;
                SetContextMenu(false);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("FLIRRuntime", "StartRun()", ex.Message);
            }

        }
        /// <summary>
        /// Stops the timer before the camera process, so no tick reads a camera that is closing,
        /// and returns the menu to its Play layout. It is also called from StartFLIR after a failed
        /// connect.
        /// </summary>
        public void StopRun()
        {
            try
            {
                IsStart = false;
                mTimerRefreshUi.Enabled = false;
                mTimerRefreshUi.Stop();
                mThermalCamera.StopCameraProcess();
                SetContextMenu(true);
            }
            catch (Exception e)
            {
                Logger.WriteLog("FLIRRuntime", "StopRun()", e.Message);
            }

        }
        /// <summary>
        /// Handler for "Remove From Graph". It stops the run, takes the panel out of every host,
        /// removes this runtime's lines from all three graphs and clears the status.
        /// </summary>
        public void Detached()
        {
            IsStart = false;
            this.StopRun();
            this.RemoveAllGraph();
            EquipmentStatus = "";
        }

        /// <summary>
        /// Rebuilds this runtime's graph lines from the settings page. It reads the display choice
        /// and interval, removes every existing line and host, and adds lines only when logging is
        /// checked.
        /// </summary>
        public void InitializeGraph()
        {
            usrControl.Dispatcher.Invoke(() =>
            {
                FormDisplay = usrSetting.cmbGraphDisplay.SelectedIndex; /// 1 = Port2, 2=Extenal, 0=port1

                try
                {
                    // "abc" falls back to 1000. A text like "0" or "-5" parses, but the timer
                    // rejects it when Interval is set with an ArgumentException, which leaves this
                    // lambda and reaches the caller's catch.
                    Sleep = int.Parse(usrSetting.txtSleep.Text);
                }
                catch (Exception)
                {
                    Sleep = 1000;
                }
                mTimerRefreshUi.Interval = Sleep;
            });

            // Runs between the two Invoke calls and uses its own dispatcher call. It also takes
            // the panel out of its host, which EnableFLIR_Click then adds back.
            this.RemoveAllGraph();

            usrControl.Dispatcher.Invoke(() =>
            {

                if (usrSetting.chkEnableLogging.IsChecked == true)
                {
                    Random rndColor = new Random();

                    // CreateFocusPoint rejects names that already exist, so enabling again does
                    // not duplicate Max Temp or Min Temp. The loop below still gives every point,
                    // user points included, a new random colour and a new elleza.
                    this.CreateFocusPoint("Max Temp", this.ID);
                    this.CreateFocusPoint("Min Temp", this.ID);

                    foreach (FLIRFocusPoint f in this.FocusPoints)
                    {
                        // Next(255) gives each channel 0 to 254. Alpha stays at 255 because this
                        // FromArgb overload takes only RGB.
                        var drwColor = System.Drawing.Color.FromArgb(rndColor.Next(255), rndColor.Next(255), rndColor.Next(255));

                        f.ElleZaColour = drwColor;

                        System.Windows.Media.Color mColor;
                        var tmpDrawColor = drwColor;
                        mColor = System.Windows.Media.Color.FromArgb(tmpDrawColor.A, tmpDrawColor.R, tmpDrawColor.G, tmpDrawColor.B);
                        f.PanelColour = new SolidColorBrush(mColor);

                        FindGraph(this.FormDisplay).AddGraph(f.GraphDescription, f.ElleZaColour);
                    }

                }

            });

        }

        /// <summary>
        /// Removes the panel from all three hosts and removes every focus point's line from all
        /// three graphs, whatever FormDisplay is, so no line is left behind after a display change.
        /// </summary>
        void RemoveAllGraph()
        {
            try
            {
                usrControl.Dispatcher.Invoke(() =>
                {
                    mParent.ExternalControl.RemoveItem(usrControl);
                    mParent.RemoveItem(1, usrControl);
                    mParent.RemoveItem(2, usrControl);

                    foreach (FLIRFocusPoint f in this.FocusPoints)
                    {
                        FindGraph(0).RemoveGraph(f.GraphDescription);
                        FindGraph(1).RemoveGraph(f.GraphDescription);
                        FindGraph(2).RemoveGraph(f.GraphDescription);
                    }
                });
            }
            catch (Exception e)
            {
                Logger.WriteLog("FLIRRuntime", "RemoveAllGraph()", e.Message);
            }

        }

        /// <summary>
        /// Single-target form of RemoveAllGraph: 0 is port 1 and chrt1, 1 is port 2 and chrt2, 2 is
        /// the external window and its standalone graph. Any other value does nothing.
        /// </summary>
        void RemoveAllGraph(int PortType)
        {
            try
            {
                this.usrControl.Dispatcher.Invoke(() =>
                {
                    if (PortType == 0)
                    {
                        mParent.RemoveItem(1, usrControl);
                        foreach (FLIRFocusPoint f in this.FocusPoints)
                            FindGraph(0).RemoveGraph(f.GraphDescription);
                    }
                    else if (PortType == 1)
                    {
                        mParent.RemoveItem(2, usrControl);
                        foreach (FLIRFocusPoint f in this.FocusPoints)
                            FindGraph(1).RemoveGraph(f.GraphDescription);
                    }
                    else if (PortType == 2)
                    {
                        mParent.ExternalControl.RemoveItem(usrControl);
                        foreach (FLIRFocusPoint f in this.FocusPoints)
                            FindGraph(2).RemoveGraph(f.GraphDescription);
                    }
                });
            }
            catch (Exception e)
            {
                Logger.WriteLog("FLIRRuntime", "RemoveAllGraph(int PortType)", e.Message);
            }

        }

        /// <summary>
        /// Returns null for values other than 0 to 2. Every caller uses the result directly, so
        /// FormDisplay must hold 0, 1 or 2 when they run.
        /// </summary>
        Graph FindGraph(int intType)
        {
            switch (intType)
            {
                case 0: return mParent.chrt1;
                case 1: return mParent.chrt2;
                case 2: return mParent.ExternalControl.grphStandalone;
                default: return null;
            }
        }

        /// <summary>
        /// Puts saved settings back on the settings page. CurrentPort maps to combobox index 0 or
        /// 1, and any other port maps to 2. The saved image path goes to both the text box and the
        /// streaming object. The stored interval goes back into txtSleep. The menu is reset to its
        /// Play layout.
        /// </summary>
        public override void LoadState()
        {
            if (CurrentPort == CurrentTestPort.PortOne)
            {
                usrSetting.cmbGraphDisplay.SelectedIndex = 0;
            }
            else if (CurrentPort == CurrentTestPort.PortTwo)
            {
                usrSetting.cmbGraphDisplay.SelectedIndex = 1;
            }
            else
            {
                // Stand-Alonw
                usrSetting.cmbGraphDisplay.SelectedIndex = 2;
            }

            this.usrSetting.textBoxSaveLocation.Text = this.ImageSavePath;
            this.mThermalCamera.ImageStorePath = this.ImageSavePath;
            if (bSaveImageCheckbox == true)
            {
                this.usrSetting.chkSaveImage.IsChecked = true;
            }
            else
            {
                this.usrSetting.chkSaveImage.IsChecked = false;
            }
            this.usrSetting.txtSleep.Text = this.iAquisitionNumber.ToString();
            this.usrSetting.textBoxSaveInterval.Text = this.iSaveInterval.ToString();

            SetContextMenu(true);
        }

        /// <summary>
        /// Copies the settings page back into CurrentPort and the serialized fields. Index 0 and 1
        /// map to the two ports, and anything else, including -1 for no selection, maps to
        /// Standalone. Text that is not a number leaves the previous interval or save interval
        /// unchanged.
        /// </summary>
        public override void SaveState()
        {
            if (usrSetting.cmbGraphDisplay.SelectedIndex == 0)
            {
                CurrentPort = CurrentTestPort.PortOne;
            }
            else if (usrSetting.cmbGraphDisplay.SelectedIndex == 1)
            {
                CurrentPort = CurrentTestPort.PortTwo;
            }
            else
            {
                CurrentPort = CurrentTestPort.Standalone;
            }

            if (usrSetting.chkSaveImage.IsChecked == true)
            {
                bSaveImageCheckbox = true;
            }
            else
            {
                bSaveImageCheckbox = false;
            }

            int dummyInt;

            if (int.TryParse(usrSetting.txtSleep.Text, out dummyInt))
            {
                this.iAquisitionNumber = dummyInt;
            }

            if (int.TryParse(usrSetting.textBoxSaveInterval.Text, out dummyInt))
            {
                this.iSaveInterval = dummyInt;
            }
        }

        /// <summary>
        /// Asks for a name and adds a point and its line to the current graph. A cancelled InputBox
        /// returns an empty string, which CreateFocusPoint rejects. Next(100) keeps each channel
        /// between 0 and 99, so these lines are darker than the ones InitializeGraph colours.
        /// </summary>
        public void AddFocusPoint()
        {
            string result = Interaction.InputBox("Please Input Unique Point Name:", "Add Point", "", -1, -1);

            if (this.CreateFocusPoint(result, this.ID) == true)
            {
                Random rndColor = new Random();
                var drwColor = System.Drawing.Color.FromArgb(rndColor.Next(100), rndColor.Next(100), rndColor.Next(100));
                FocusPoints[FocusPoints.Count - 1].ElleZaColour = drwColor;

                System.Windows.Media.Color mColor;
                var tmpDrawColor = drwColor;
                mColor = System.Windows.Media.Color.FromArgb(tmpDrawColor.A, tmpDrawColor.R, tmpDrawColor.G, tmpDrawColor.B);
                FocusPoints[FocusPoints.Count - 1].PanelColour = new SolidColorBrush(mColor);

                FindGraph(this.FormDisplay).AddGraph(FocusPoints[FocusPoints.Count - 1].GraphDescription, FocusPoints[FocusPoints.Count - 1].ElleZaColour);
            }
        }

        /// <summary>
        /// Removes the line and the point whose Title matches. CreateFocusPoint keeps titles
        /// unique, so at most one point matches when points come only from there. With no match,
        /// focusPoint stays null and Remove finds nothing to remove.
        /// </summary>
        public void RemoveFocusPoint(string FocusPointName)
        {
            FLIRFocusPoint focusPoint = null;

            foreach (FLIRFocusPoint f in this.FocusPoints)
            {
                if (f.Title == FocusPointName)
                {
                    this.FindGraph(this.FormDisplay).RemoveGraph(f.GraphDescription);
                    focusPoint = f;
                }
            }
            this.FocusPoints.Remove(focusPoint);
        }

        #region Line Context Menu Functions

        /// <summary>
        /// The menu item's Tag holds the line description. This shows a hidden line or hides any
        /// other line, and keeps the legend check box in step. It stops at the first matching
        /// legend entry.
        /// </summary>
        public void ctxMenu_ToggleElleZaVisibility(object sender, RoutedEventArgs e)
        {
            MenuItem mItem = sender as MenuItem;
            string tagDescription = mItem.Tag.ToString();

            Graph graph = FindGraph(this.FormDisplay);

            for (int i = 0; i < graph.lstLegend.Items.Count; i++)
            {
                LegentItem lg = graph.lstLegend.Items[i] as LegentItem;

                if (lg.Description == tagDescription)
                {
                    if (graph.dictLineGraph[tagDescription].lineChart.Visibility == Visibility.Hidden)
                    {
                        lg.IsCheck = true;
                        graph.dictLineGraph[tagDescription].lineChart.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        lg.IsCheck = false;
                        graph.dictLineGraph[tagDescription].lineChart.Visibility = Visibility.Hidden;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Selects the legend entry whose description equals the menu item's Tag, then calls the
        /// graph's colour handler. If no entry matches, nothing is called.
        /// </summary>
        public void ctxMenu_ChangeElleZaColor(object sender, RoutedEventArgs e)
        {
            MenuItem mItem = sender as MenuItem;
            string tagDescription = mItem.Tag.ToString();

            bool bFound = false;
            for (int i = 0; i < FindGraph(this.FormDisplay).lstLegend.Items.Count; i++)
            {
                LegentItem lg = FindGraph(this.FormDisplay).lstLegend.Items[i] as LegentItem;
                if (lg.Description == tagDescription)
                {
                    FindGraph(this.FormDisplay).lstLegend.SelectedItem = FindGraph(this.FormDisplay).lstLegend.Items[i];
                    bFound = true;
                    break;
                }
            }

            if (bFound)
            {
                FindGraph(this.FormDisplay).LineMenuColor_Click(sender, e);
            }

        }
        /// <summary>
        /// Same lookup as the colour handler, but it passes on to the graph's offset handler.
        /// </summary>
        public void ctxMenu_ChangeElleZaXOffset(object sender, RoutedEventArgs e)
        {
            MenuItem mItem = sender as MenuItem;
            string tagDescription = mItem.Tag.ToString();

            bool bFound = false;
            for (int i = 0; i < FindGraph(this.FormDisplay).lstLegend.Items.Count; i++)
            {
                LegentItem lg = FindGraph(this.FormDisplay).lstLegend.Items[i] as LegentItem;
                if (lg.Description == tagDescription)
                {
                    FindGraph(this.FormDisplay).lstLegend.SelectedItem = FindGraph(this.FormDisplay).lstLegend.Items[i];
                    bFound = true;
                    break;
                }
            }

            if (bFound)
            {
                FindGraph(this.FormDisplay).LineMenuOffset_Click(sender, e);
            }
        }
        #endregion
        /// <summary>
        /// Rebuilds the panel's context menu from new items each call, so handlers from earlier
        /// calls stay on discarded items. Idle layout: disabled title, separator, Play, Remove From
        /// Graph. Running layout: title, separator, Stop, Show Camera, Remove From Graph.
        /// </summary>
        void SetContextMenu(bool bPlayEnabled)
        {            
            // clear items
            usrControl.ContextMenu.Items.Clear();

            MenuItem mnuPlay = new MenuItem();
            mnuPlay.Header = "Play";
            mnuPlay.Click += PlayContextMenu;


            MenuItem mnuStop = new MenuItem();
            mnuStop.Header = "Stop";
            mnuStop.Click += StopContextMenu;

            MenuItem mnuRemoveFromGraph = new MenuItem();
            mnuRemoveFromGraph.Header = "Remove From Graph";
            mnuRemoveFromGraph.Click += RemoveFromGraphContextMenu;

            MenuItem mnuShowCamera = new MenuItem();
            mnuShowCamera.Header = "Show Camera";
            mnuShowCamera.Click += ShowCamera_Click;

            if (bPlayEnabled)
            {
                this.usrControl.ContextMenu.Items.Insert(0, new MenuItem() { Header = ITEM_NAME, IsEnabled = false });
                this.usrControl.ContextMenu.Items.Insert(1, new Separator());
                this.usrControl.ContextMenu.Items.Insert(2, mnuPlay);
                this.usrControl.ContextMenu.Items.Insert(3, mnuRemoveFromGraph);
            }
            else
            {
                this.usrControl.ContextMenu.Items.Insert(0, new MenuItem() { Header = ITEM_NAME, IsEnabled = false });
                this.usrControl.ContextMenu.Items.Insert(1, new Separator());
                this.usrControl.ContextMenu.Items.Insert(2, mnuStop);
                this.usrControl.ContextMenu.Items.Insert(3, mnuShowCamera);
                this.usrControl.ContextMenu.Items.Insert(4, mnuRemoveFromGraph);
            }
        }

        /// <summary>
        /// Menu handlers: Play runs StartRun, Stop runs StopRun, and Remove runs Detached.
        /// </summary>
        private void PlayContextMenu(object sender, RoutedEventArgs e)
        {
            StartRun();
        }

        private void StopContextMenu(object sender, RoutedEventArgs e)
        {
            StopRun();
        }

        private void RemoveFromGraphContextMenu(object sender, RoutedEventArgs e)
        {
            Detached();
        }
    }

}
