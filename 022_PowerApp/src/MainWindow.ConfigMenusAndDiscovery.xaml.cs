/*
 * Main window handlers for restoring saved equipment, the menu, cable setup, camera discovery,
 * chart context menus and licence-dependent tabs. LoadConfig reads one XML file and hands each
 * saved equipment runtime back to this window, filling ListOfEquipmentsConnected. The exit menu
 * later stops everything in that same list. Camera discovery raises events on its own threads;
 * they are marshalled through the Dispatcher into DiscoveryListOfCams, so that collection is only
 * changed on the UI thread. The chart context-menu handlers select a legend entry by tag before
 * passing the click on to chrt1 or chrt2.
 */
using Flir.Atlas.Live.Discovery;
using IxneRio;
using NorveVo;
using Microsoft.Win32;
using PowerApp.Controls;
using PowerApp.ExternalEquipment;
using PowerApp.ExternalEquipment.APE7100;
using PowerApp.ExternalEquipment.FLIR;
using PowerApp.ExternalEquipment.FivePortSwitch;
using PowerApp.ExternalEquipment.GPM8213;
using PowerApp.ExternalEquipment.BRIVATRABattery;
using PowerApp.ExternalEquipment.BRIVATRABatteryHTML5;
using PowerApp.ExternalEquipment.ModularStream;
using PowerApp.ExternalEquipment.PD_PWR;
using PowerApp.UserAccount;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml.Serialization;

namespace PowerApp
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>	
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Restores the IP list, the acquisition factor and the equipment runtimes from the saved
        /// XML config. A missing file leaves everything unchanged. Each section has its own
        /// try/catch, so a failure in the IP or factor section is logged and loading goes on.
        /// </summary>
        private void LoadConfig()
        {
            try
            {
                // The config always lives beside the executable, so the working directory does not
                // affect where it is found.
                string strPowerEquipmentConfigPath = System.Windows.Forms.Application.StartupPath + "\\PowerAppEquipmentConfig.xml";

                if (File.Exists(strPowerEquipmentConfigPath))
                {
                    SaveClass saveClass = new SaveClass();

                    // Deserialize the list  
                    using (StreamReader reader = new StreamReader(strPowerEquipmentConfigPath))
                    {
                        var xs = new XmlSerializer(typeof(SaveClass));
                        // The XML must have a SaveClass root; a mismatch throws and is logged by
                        // the outer catch, and nothing is loaded.
                        saveClass = xs.Deserialize(reader) as SaveClass;
                    }

                    //Load C2 controllers
                    try
                    {
                        List<string> C2IPs = saveClass.C2Addresses;

                        // The combo box is filled on the UI thread. An empty or null address list
                        // makes the indexing below throw, which is only logged.
                        Dispatcher.Invoke(() =>
                        {
                            foreach (var ip in C2IPs)
                            {
                                txtIP.Items.Add(ip);
                            }

                            // The last stored address becomes the current text. For example, with
                            // entries A, B and C, C is shown.
                            txtIP.Text = txtIP.Items[txtIP.Items.Count - 1].ToString();
                        });
                    }
                    catch (Exception ee)
                    {
                        Logger.WriteLog("MainWindow", "LoadConfig()", ee.Message);
                    }

                    //Load graph data acquisition factor
                    try
                    {
                        // A null value falls back to 1. Text that is not an integer throws in
                        // Int32.Parse, so the previous AcquisitionFactor is kept and the error is
                        // logged.
                        if (saveClass.AcquisitionFactor != null)
                        {
                            AcquisitionFactor = Int32.Parse(saveClass.AcquisitionFactor);
                        }
                        else
                        {
                            AcquisitionFactor = 1;
                        }
                    }
                    catch (Exception ee)
                    {
                        Logger.WriteLog("MainWindow", "LoadConfig()", ee.Message);
                    }

                    ObservableCollection<PowerAppEquipmentBase> TempList = saveClass.ListOfEquipments;

                    // IDs come from the shared EquipmentIDCounter in list order. The counter is
                    // bumped even for types not matched below, so an unmatched entry still uses up
                    // an ID but is never added.
                    foreach (PowerAppEquipmentBase equipment in TempList)
                    {
                        equipment.ID = EquipmentIDCounter;
                        // Matching is by exact runtime type, so a subclass of any of these types
                        // falls through every branch. Each branch gives the runtime this window,
                        // calls LoadState and only then adds it to the connected list.
                        if (equipment.GetType() == typeof(InstekAPE7100Runtime))
                        {
                            InstekAPE7100Runtime runtime = equipment as InstekAPE7100Runtime;
                            runtime.ParentWindow = this;
                            runtime.LoadState();
                            ListOfEquipmentsConnected.Add(runtime);
                        }
                      
                        else if (equipment.GetType() == typeof(BRIVATRABatteryMonitorRuntime))
                        {
                            BRIVATRABatteryMonitorRuntime runtime = equipment as BRIVATRABatteryMonitorRuntime;
                            runtime.ParentWindow = this;
                            runtime.LoadState();
                            ListOfEquipmentsConnected.Add(runtime);
                        }
                        else if (equipment.GetType() == typeof(BRIVATRABatteryMonitorRuntimeHTML5))
                        {
                            BRIVATRABatteryMonitorRuntimeHTML5 runtime = equipment as BRIVATRABatteryMonitorRuntimeHTML5;
                            runtime.ParentWindow = this;
                            runtime.LoadState();
                            ListOfEquipmentsConnected.Add(runtime);
                        }
                        else if (equipment.GetType() == typeof(FLIRRuntime))
                        {
                            FLIRRuntime runtime = equipment as FLIRRuntime;
                            runtime.ParentWindow = this;
                            runtime.LoadState();
                            ListOfEquipmentsConnected.Add(runtime);
                        }
                        else if (equipment.GetType() == typeof(ModularStreamRuntime))
                        {
                            ModularStreamRuntime runtime = equipment as ModularStreamRuntime;
                            runtime.ParentWindow = this;
                            runtime.LoadState();
                            ListOfEquipmentsConnected.Add(runtime);
                        }
                        else if (equipment.GetType() == typeof(InstekGPM8213Runtime))
                        {
                            InstekGPM8213Runtime runtime = equipment as InstekGPM8213Runtime;
                            runtime.ParentWindow = this;
                            runtime.LoadState();
                            ListOfEquipmentsConnected.Add(runtime);
                        }
                        else if (equipment.GetType() == typeof(FivePortSwitchRuntime))
                        {
                            FivePortSwitchRuntime runtime = equipment as FivePortSwitchRuntime;
                            runtime.ParentWindow = this;
                            runtime.LoadState();
                            ListOfEquipmentsConnected.Add(runtime);
                        }
                        else if (equipment.GetType() == typeof(PD_PWRRuntime))
                        {
                            PD_PWRRuntime runtime = equipment as PD_PWRRuntime;
                            runtime.ParentWindow = this;
                            runtime.LoadState();
                            ListOfEquipmentsConnected.Add(runtime);
                        }
                        // A throw from LoadState skips this increment and, through the outer
                        // catch, stops the rest of the list. Runtimes already added stay
                        // connected.
                        EquipmentIDCounter++;
                    }
                }
            }
            catch (Exception ee)
            {
                // This catches file, deserialisation and equipment-loop failures. Each is only
                // logged; none is shown to the user.
                Logger.WriteLog("MainWindow", "LoadConfig()", ee.Message);
            }
        }

        /// <summary>
        /// The attributes are the ones .NET Framework uses to let a method handle corrupted-state
        /// exceptions such as AccessViolationException, which HandleException checks for.
        /// </summary>
        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        private static void AppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            HandleException(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// This is the last stop for an unhandled exception. It may show an extra hint, appends the
        /// message and stack trace to err.log in the startup folder, shows a final message box and
        /// then ends the process.
        /// </summary>
        private static void HandleException(Exception ex)
        {
            // An access violation gets its own hint dialog first; the general dialog and exit
            // still follow.
            if (ex is AccessViolationException)
            {
                MessageBox.Show("Issue connecting to FLIR. Please try these steps to resolve this issue:\n- Make sure the FLIR tools software is opened before connecting the FLIR in PSP ", "FLIR C2 Connection Issue", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // The log opens in append mode, so earlier crashes stay in the file.
            using (var sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + "//err.log", append: true))
            {
                sw.WriteLine(DateTime.Now.ToString() + " ~ " + ex.Message);
                sw.WriteLine(ex.StackTrace);
            }

            MessageBox.Show("An unhandled exception occurred, and the application is terminating. For more information, see your Application log." + ex.Message + ex.StackTrace, "Unhandled Exception Occured. Imminent app closing", MessageBoxButton.OK, MessageBoxImage.Hand);
            // Exit code 1 ends the process at once, after the user has closed the dialog.
            System.Environment.Exit(1);
        }

		/// <summary>
		/// IsWindowClose is set before the question is asked. On Yes, every connected runtime is
		/// stopped, the named helper processes are killed and AppMutex is closed. On No, nothing
		/// else happens.
		/// </summary>
		private void MenuItem_Click_Exit(object sender, RoutedEventArgs e)
		{
			IsWindowClose = true;
			if (MessageBox.Show("Confirm shutting down Contoso software?", "App shut down", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				// Equipment is stopped before the helper processes are killed.
				foreach (PowerAppEquipmentBase equipment in ListOfEquipmentsConnected)
				{
					equipment.StopEquipmentRun();
				}

				// Every running process with this exact name is killed, however many there are.
				foreach (var process in Process.GetProcessesByName("CyviLix"))
				{
					process.Kill();
				}
				AppMutex.Close();
			}
			else
			{
				return;
			}
		}

		private void MenuItem_Click_LicenseInfo(object sender, RoutedEventArgs e)
        {
            frmUserAccount frm = new frmUserAccount(this);
            frm.ShowAccountFormAsync();
        }

        private void MenuItem_Click_About(object sender, RoutedEventArgs e)
        {
            // The dialog is modal, so this handler waits until it is closed.
            Controls.AboutUs dialog = new Controls.AboutUs("Version: " + this.PowerAppVersion, this.PowerAppLicenseTitle);

            dialog.ShowDialog();
        }

        private void MenuItem_Click_UserManual(object sender, RoutedEventArgs e)
        {
            Process.Start("https://contoso.example/download-center/");
        }

        private void MenuItem_Click_OpenReportFolder(object sender, RoutedEventArgs e)
        {
            // Reuses the report-folder button handler so both entry points open the same folder.
            btnOpenReport_Click(sender, e);
        }

        private void MenuItem_Click_SavePort1Report(object sender, RoutedEventArgs e)
        {
            Report1.SaveReport();
        }

        private void MenuItem_Click_SavePort2Report(object sender, RoutedEventArgs e)
        {
            Report2.SaveReport();
        }

        private void MenuItem_Click_Subscribe(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://payments.contoso.example/");
        }

        /// <summary>
        /// These three methods only pass through to the licence manager and return its string
        /// unchanged.
        /// </summary>
        public string GetLicenseHostID()
        {
            string strHostID = AppFramworkComponents.AppFrameWorkHelper.LicenseManager.GetSystemKey();

            return strHostID;
        }

        public string GetSystemID()
        {
            string strHostID = AppFramworkComponents.AppFrameWorkHelper.LicenseManager.GetSystemID();

            return strHostID;
        }

        public string ActivateProductLicense(string licenseKey)
        {
            string message = AppFramworkComponents.AppFrameWorkHelper.LicenseManager.ActivateLicense(licenseKey);

            return message;
        }

        /// <summary>
        /// Encrypt
        /// </summary>
        private string Encrypt(string ToEncrypt, bool useHasing, string Key)
        {
            // Encrypts UTF-8 text with TripleDES in ECB mode with PKCS7 padding and returns
            // Base64. With useHasing, the MD5 digest of Key gives a 16-byte key. Without it, the
            // raw UTF-8 bytes of Key are used and must be a length TripleDES accepts, or setting
            // tdes.Key throws. Example: 5 bytes of text pad to one 8-byte block, which is 12
            // Base64 characters; 8 bytes gain a full padding block, so 16 bytes give 24
            // characters.
            byte[] keyArray;
            byte[] Key_to_encrypt = Encoding.UTF8.GetBytes(ToEncrypt);

            if (useHasing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(Encoding.UTF8.GetBytes(Key));
                hashmd5.Clear();
            }
            else
            {
                keyArray = Encoding.UTF8.GetBytes(Key);
            }

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(Key_to_encrypt, 0, Key_to_encrypt.Length);
            tdes.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// Decrypt
        /// </summary>
        private string Decrypt(string cypherString, bool useHasing, string key)
        {
            // Reverses Encrypt. The text must be valid Base64 and useHasing and key must match the
            // values used to encrypt. A wrong key usually fails the PKCS7 padding check and the
            // exception is rethrown to the caller.
            byte[] keyArray;
            byte[] toEncryptArray = Convert.FromBase64String(cypherString);

            if (useHasing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(Encoding.UTF8.GetBytes(key));
                hashmd5.Clear();
            }
            else
            {
                keyArray = Encoding.UTF8.GetBytes(key);
            }
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateDecryptor();
            try
            {
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();
                return Encoding.UTF8.GetString(resultArray, 0, resultArray.Length);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        private void MenuItem_Click_AdvancePlot(object sender, RoutedEventArgs e)
        {
            btnShowPlot_Click(this, null);
        }

        private void MenuItem_Click_BasicPlot(object sender, RoutedEventArgs e)
        {
            try
            {
                StandaloneGraph.Show();
            }
            catch (Exception ee)
            {
                Logger.WriteLog("MainWindow", "MenuItem_Click_BasicPlot(object sender, RoutedEventArgs e)", ee.Message);
                MessageBox.Show("Error Opening Basic Standalone Plot", "Unexpected Error When Opening Standalone Graph", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void MenuItem_Click_Benchmark(object sender, RoutedEventArgs e)
        {
            try
            {
                BenchmarkForm.Show();
            }
            catch (Exception ee)
            {
                Logger.WriteLog("MainWindow", "MenuItem_Click_Benchmark(object sender, RoutedEventArgs e)", ee.Message);
                MessageBox.Show("Error Opening Benchmark Form", "Unexpected Error When Opening Benchmark Form", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Detaches the port, then builds a passive-cable message and hands it to C2.UseTesterCable
        /// with the chosen CC emulation. The two branches build the same message, with the same
        /// calls in the same order, except for the second argument to Passive_Cable_VDO.
        /// </summary>
        public void SetCable_Emarked(SelvaDex.ControllerPort port, int Current, SelvaDex.EmulateCableOn PreferredCCEmulation = SelvaDex.EmulateCableOn.PlugC)
        {
            // The port is detached before the new cable identity is applied.
            C2.Detach(port);
            // Only a value of exactly 5 takes this branch and passes 2. Any other value, 3 or 0
            // for example, passes 1.
            if (Current == 5)
            {
                var VDM = new VendorDefinedMessage();
                //Passive
                VDM.AddStructuredVDMHeader(1, 0, 0, 1, 0xFF01, 1);
                VDM.AddID_HeaderVDO(0, 0, 3, false, true, false);//03=Cable,D5=false,D6=true
                VDM.AddCertStatVDO(0);
                VDM.AddProductVDO(0, 3);
                VDM.Passive_Cable_VDO(2, 2, 20, 0, 0x01, 0x02, 0x00, 0x00, 0x0000);
                C2.UseTesterCable(VDM, port, PreferredCCEmulation);
            }
            else
            {
                var VDM = new VendorDefinedMessage();
                //Passive
                VDM.AddStructuredVDMHeader(1, 0, 0, 1, 0xFF01, 1);
                VDM.AddID_HeaderVDO(0, 0, 3, false, true, false);//03=Cable,D5=false,D6=true
                VDM.AddCertStatVDO(0);
                VDM.AddProductVDO(0, 3);
                VDM.Passive_Cable_VDO(2, 1, 20, 0, 0x01, 0x02, 0x00, 0x00, 0x0000);
                C2.UseTesterCable(VDM, port, PreferredCCEmulation);
            }
        }

        private void btnOpenReport_Click(object sender, RoutedEventArgs e)
        {
            string strFolder = System.Windows.Forms.Application.StartupPath + "\\Report\\";
            // The Report folder is created on first use, so opening it never meets a missing
            // directory.
            if (!Directory.Exists(strFolder)) Directory.CreateDirectory(strFolder);

            Process.Start(strFolder);
        }

        private void RdoPort1CableCurrent_Checked(object sender, RoutedEventArgs e)
        {
            SetCablePort1();
        }

        private void RdoPort2CableCurrent_Checked(object sender, RoutedEventArgs e)
        {
            SetCablePort2();
        }

        #region FLIR

        /// <summary>
        /// Errors reported by discovery are ignored.
        /// </summary>
        private void _discovery_DeviceError(object sender, Flir.Atlas.Live.Device.DeviceErrorEventArgs e)
        {
        }

        /// <summary>
        /// Discovery events arrive off the UI thread; BeginInvoke queues the change to the bound
        /// list without blocking the discovery thread.
        /// </summary>
        private void _discovery_DeviceLost(object sender, CameraDeviceInfoEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() => RemoveDevice(e.CameraDevice)));
        }

        private void _discovery_DeviceFound(object sender, CameraDeviceInfoEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() => AddDevice(e.CameraDevice)));
        }

        /// <summary>
        /// Finds the entry whose tagged camera has the same DeviceIdentifier, then removes it. If
        /// several match, the last one found is removed. With no match stfound stays null, so
        /// nothing is removed unless the list holds a null entry.
        /// </summary>
        private void RemoveDevice(CameraDeviceInfo cameraDeviceInfo)
        {
            DiscoveryItem stfound = null;
            foreach (var st in DiscoveryListOfCams)
            {
                CameraDeviceInfo lstFoundItem = st.Tag as CameraDeviceInfo;
                if (lstFoundItem != null && lstFoundItem.DeviceIdentifier == cameraDeviceInfo.DeviceIdentifier)
                {
                    stfound = st;
                }
            }

            // Only the first position holding that entry is removed, then the method returns.
            for (int i = 0; i <= DiscoveryListOfCams.Count - 1; i++)
            {
                if (DiscoveryListOfCams[i] == stfound)
                {
                    DiscoveryListOfCams.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Adds one list entry for each streaming format that passes the filter. Each entry carries
        /// its own copy of the device info, with that format selected.
        /// </summary>
        private void AddDevice(CameraDeviceInfo cameraDeviceInfo)
        {
            foreach (var s in cameraDeviceInfo.StreamingFormats)
            {
                // Formats that are not the default ImageFormat value are skipped. So are all
                // formats of any device whose name does not contain "FLIR" (a case-sensitive
                // match).
                if (s != default(Flir.Atlas.Live.Discovery.ImageFormat) || cameraDeviceInfo.Name.IndexOf("FLIR") == -1) continue;

                // A separate copy per entry means setting SelectedStreamingFormat does not change
                // the shared cameraDeviceInfo or the other entries.
                Flir.Atlas.Live.Discovery.CameraDeviceInfo clone = new Flir.Atlas.Live.Discovery.CameraDeviceInfo(cameraDeviceInfo);
                DiscoveryItem di = new DiscoveryItem();
                di.DiscoveryName = string.Format("{0}", cameraDeviceInfo.Name);
                if (cameraDeviceInfo.IpSettings != null)
                {
                    di.DiscoveryIP = cameraDeviceInfo.IpSettings.IpAddress;
                    di.DiscoveryWifi = cameraDeviceInfo.IpSettings.IsWireless ? "Yes" : "No";
                }
                else
                {
                    di.DiscoveryIP = "N/A";
                    di.DiscoveryWifi = "N/A";
                }


                clone.SelectedStreamingFormat = s;
                di.DiscoveryStreaming = s.ToString();
                di.Tag = clone;
                di.DiscoverySerial = cameraDeviceInfo.SerialNumber;
                DiscoveryListOfCams.Add(di);
            }
        }

        /// <summary>
        /// Matches the WaitCallback signature so disposal can run on a thread-pool thread.
        /// </summary>
        private static void DisposeMainDiscovery(object context)
        {
            Discovery discovery = (Discovery)context;
            discovery.Dispose();
        }

        private void DiscoveryStart()
        {
            // Any earlier discovery is torn down first, so only one instance raises events into
            // this window.
            DiscoveryStop();

            MainWindowDiscovery = new Discovery();
            MainWindowDiscovery.DeviceFound += new EventHandler<CameraDeviceInfoEventArgs>(this._discovery_DeviceFound);
            MainWindowDiscovery.DeviceLost += new EventHandler<CameraDeviceInfoEventArgs>(this._discovery_DeviceLost);
            MainWindowDiscovery.DeviceError += new EventHandler<Flir.Atlas.Live.Device.DeviceErrorEventArgs>(this._discovery_DeviceError);
            MainWindowDiscovery.Start();
        }

        /// <summary>
        /// Unsubscribes all three handlers, queues disposal on the thread pool and clears the
        /// field. Calling it with no discovery running does nothing.
        /// </summary>
        private void DiscoveryStop()
        {
            if (MainWindowDiscovery == null)
                return;

            MainWindowDiscovery.DeviceFound -= new EventHandler<CameraDeviceInfoEventArgs>(this._discovery_DeviceFound);
            MainWindowDiscovery.DeviceLost -= new EventHandler<CameraDeviceInfoEventArgs>(this._discovery_DeviceLost);
            MainWindowDiscovery.DeviceError -= new EventHandler<Flir.Atlas.Live.Device.DeviceErrorEventArgs>(this._discovery_DeviceError);

            // Disposal runs off the UI thread, so this method does not wait for it; the field is
            // cleared straight away.
            ThreadPool.QueueUserWorkItem(DisposeMainDiscovery, MainWindowDiscovery);
            MainWindowDiscovery = null;
        }

        #endregion
        private void btnResetReport1_Click(object sender, RoutedEventArgs e)
        {
            Report1.ResetReport(1, 0);
        }

        private void btnResetReport2_Click(object sender, RoutedEventArgs e)
        {
            Report2.ResetReport(2, 0);
        }
        /// <summary>
        /// Enables grdRun and feeds a made-up data point into chart 1 or 2. Any other port number
        /// only enables the grid.
        /// </summary>
        public  void Faking(int Port, int FakePoint = 10000)
		{
			grdRun.IsEnabled = true;
			if (Port == 1)
			{
				// A chart whose offset is zero or less is first given a timebase of milliseconds
				// since DateTime.MinValue, so later points share that starting point.
				if (chrt1.CurrentTimebase_Offset <= 0)
				{
					double milliseconds_now = (System.DateTime.Now - System.DateTime.MinValue).TotalMilliseconds;
					chrt1.CurrentTimebase_Offset = milliseconds_now;
				}
				chrt1.FakeDataPoint(FakePoint);
			}
			if (Port == 2)
			{
				if (chrt2.CurrentTimebase_Offset <= 0)
				{
					double milliseconds_now = (System.DateTime.Now - System.DateTime.MinValue).TotalMilliseconds;
					chrt2.CurrentTimebase_Offset = milliseconds_now;
				}
				chrt2.FakeDataPoint(FakePoint);
			}

		}

		/// <summary>
		/// The null check covers the case where the radio button is not yet assigned. When trace
		/// capture is allowed, the advanced-plot menu is shown and enabled; otherwise it is
		/// collapsed and disabled.
		/// </summary>
		private void rdoTraceCaptureCheckedChanged(object sender, RoutedEventArgs e)
        {          
            if (rdoTraceCaptureAllow != null)
            {
                if (rdoTraceCaptureAllow.IsChecked == true)
                {
                    ctxMenuAdvancedPlot.IsEnabled = true;
                    ctxMenuAdvancedPlot.Visibility = Visibility.Visible;
                }
                else
                {
					ctxMenuAdvancedPlot.IsEnabled = false;
					ctxMenuAdvancedPlot.Visibility = Visibility.Collapsed;
				}
            }
        }

        #region ElleZa Context Menu Events

        /// <summary>
        /// The menu item's Tag is the key into chrt1.dictLineGraph. Hidden lines become Visible; a
        /// Visible or Collapsed line becomes Hidden.
        /// </summary>
        private void ctxMenu_ToggleElleZaVisibilityPortOne(object sender, RoutedEventArgs e)
        {
            var MenuItemSelected = sender as System.Windows.Controls.MenuItem;

            string strTag = MenuItemSelected.Tag.ToString();

            if (chrt1.dictLineGraph[strTag].lineChart.Visibility == Visibility.Hidden)
            {
                chrt1.dictLineGraph[strTag].lineChart.Visibility = Visibility.Visible;
            }
            else
            {
                chrt1.dictLineGraph[strTag].lineChart.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Finds the legend entry whose Description equals the menu Tag, makes it the selected
        /// item, then calls the chart's colour handler with the same sender and arguments. With no
        /// match, nothing is selected or called.
        /// </summary>
        private void ctxMenu_ChangeElleZaColorPortOne(object sender, RoutedEventArgs e)
        {
            var MenuItemSelected = sender as System.Windows.Controls.MenuItem;

            string strTag = MenuItemSelected.Tag.ToString();

            bool IsFound = false;

            for (int i = 0; i < chrt1.lstLegend.Items.Count; i++)
            {
                LegentItem lgeTemp = chrt1.lstLegend.Items[i] as LegentItem;

                if(lgeTemp.Description == strTag)
                {
                    chrt1.lstLegend.SelectedItem = chrt1.lstLegend.Items[i];

                    IsFound = true;
                    break;
                }
            }

            if (IsFound)
            {
                chrt1.LineMenuColor_Click(sender, e);
            }
        }
        /// <summary>
        /// Same lookup as the colour handler, but a match goes on to the chart's X-offset handler.
        /// </summary>
        private void ctxMenu_ChangeElleZaXOffsetPortOne(object sender, RoutedEventArgs e)
        {
            var MenuItemSelected = sender as System.Windows.Controls.MenuItem;

            string strTag = MenuItemSelected.Tag.ToString();

            bool IsFound = false;

            for (int i = 0; i < chrt1.lstLegend.Items.Count; i++)
            {
                LegentItem lgeTemp = chrt1.lstLegend.Items[i] as LegentItem;

                if (lgeTemp.Description == strTag)
                {
                    chrt1.lstLegend.SelectedItem = chrt1.lstLegend.Items[i];

                    IsFound = true;
                    break;
                }
            }

            if (IsFound)
            {
                chrt1.LineMenuOffset_Click(sender, e);
            }
        }

        /// <summary>
        /// Port-two copy of the visibility toggle, using chrt2.
        /// </summary>
        private void ctxMenu_ToggleElleZaVisibilityPortTwo(object sender, RoutedEventArgs e)
        {
            var MenuItemSelected = sender as System.Windows.Controls.MenuItem;

            string strTag = MenuItemSelected.Tag.ToString();

            if (chrt2.dictLineGraph[strTag].lineChart.Visibility == Visibility.Hidden)
            {
                chrt2.dictLineGraph[strTag].lineChart.Visibility = Visibility.Visible;
            }
            else
            {
                chrt2.dictLineGraph[strTag].lineChart.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Port-two copy of the colour handler, using chrt2's legend.
        /// </summary>
        private void ctxMenu_ChangeElleZaColorPortTwo(object sender, RoutedEventArgs e)
        {
            var MenuItemSelected = sender as System.Windows.Controls.MenuItem;

            string strTag = MenuItemSelected.Tag.ToString();

            bool IsFound = false;

            for (int i = 0; i < chrt2.lstLegend.Items.Count; i++)
            {
                LegentItem lgeTemp = chrt2.lstLegend.Items[i] as LegentItem;

                if (lgeTemp.Description == strTag)
                {
                    chrt2.lstLegend.SelectedItem = chrt2.lstLegend.Items[i];

                    IsFound = true;
                    break;
                }
            }

            if (IsFound)
            {
                chrt2.LineMenuColor_Click(sender, e);
            }
        }

        /// <summary>
        /// Port-two copy of the X-offset handler, using chrt2's legend.
        /// </summary>
        private void ctxMenu_ChangeElleZaXOffsetPortTwo(object sender, RoutedEventArgs e)
        {
            var MenuItemSelected = sender as System.Windows.Controls.MenuItem;

            string strTag = MenuItemSelected.Tag.ToString();

            bool IsFound = false;

            for (int i = 0; i < chrt2.lstLegend.Items.Count; i++)
            {
                LegentItem lgeTemp = chrt2.lstLegend.Items[i] as LegentItem;

                if (lgeTemp.Description == strTag)
                {
                    chrt2.lstLegend.SelectedItem = chrt2.lstLegend.Items[i];

                    IsFound = true;
                    break;
                }
            }

            if (IsFound)
            {
                chrt2.LineMenuOffset_Click(sender, e);
            }
        }
        #endregion

        #region Sequencer Methods
        /// <summary>
        /// Lets the sequencer lock or unlock the start/stop button of each port.
        /// </summary>
        public void SequencerSetPortOnePlayStopButtonStatus(bool bEnabled)
        {
            btnStartStopTest1.IsEnabled = bEnabled;
        }

        public void SequencerSetPortTwoPlayStopButtonStatus(bool bEnabled)
        {
            btnStartStopTest2.IsEnabled = bEnabled;
        }

		#endregion

		//Open standalone graph software in new window
		private void btnShowStandaloneGraph_Click(object sender, RoutedEventArgs e)
        {
            // Showing ExternalControl goes through the Dispatcher so it runs on the UI thread.
            Dispatcher.Invoke(() =>
            {
                ExternalControl.Show();
            });
        }

        /// <summary>
        /// Asks for a file name and exports the port-one PD message list as CSV. If the dialog is
        /// cancelled the path stays empty and nothing is exported.
        /// </summary>
        private void btnSavePDMessagePort1_Click(object sender, RoutedEventArgs e)
        {
            string strPath = "";

            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();

            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                strPath = saveFileDialog1.FileName;
            }

            if (strPath != "")
            {
                // The export runs on a new thread, so the handler returns without waiting. ".csv"
                // is always appended: a chosen name of log.csv becomes log.csv.csv.
                System.Threading.Thread rtnDataAsyncThread = new System.Threading.Thread(delegate () { Port1PDMessageList.ExportToCSVCustomLocation(strPath + ".csv"); });
                rtnDataAsyncThread.Start();
            }
        }

        private void btnSavePDMessagePort2_Click(object sender, RoutedEventArgs e)
        {
            string strPath = "";

            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();

            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                strPath = saveFileDialog1.FileName;
            }

            if (strPath != "")
            {
                // Same export for port two, on its own thread.
                System.Threading.Thread rtnDataAsyncThread = new System.Threading.Thread(delegate () { Port2PDMessageList.ExportToCSVCustomLocation(strPath + ".csv"); });
                rtnDataAsyncThread.Start();
            }
        }

        /// <summary>
        /// Leaving EPR mode re-enables the emulator and sequencer tabs only for a licence type that
        /// is neither "EXPIRED" nor empty, or when BypassLicense is set. Otherwise the tabs keep
        /// their current state. The null check covers the tabs not yet being assigned.
        /// </summary>
        private void rdoEPRModeDisabled_Checked(object sender, RoutedEventArgs e)
        {
            if (tabSequencer != null && tabEmulator != null)
            {
                Dispatcher.Invoke(() =>
                {
                    if (PowerAppLicenseType != "EXPIRED" && PowerAppLicenseType != "")
                    {
                        tabEmulator.IsEnabled = true;
                        tabSequencer.IsEnabled = true;
                    }

                    if (BypassLicense)
                    {
                        tabEmulator.IsEnabled = true;
                        tabSequencer.IsEnabled = true;
                    }
                });
            }
        }

        /// <summary>
        /// Entering EPR mode disables both tabs unless BypassLicense is set, in which case they end
        /// up enabled.
        /// </summary>
        private void rdoEPRModeEnabled_Checked(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                tabEmulator.IsEnabled = false;
                tabSequencer.IsEnabled = false;

                if (BypassLicense)
                {
                    tabEmulator.IsEnabled = true;
                    tabSequencer.IsEnabled = true;
                }
            });
        }
	}
}
