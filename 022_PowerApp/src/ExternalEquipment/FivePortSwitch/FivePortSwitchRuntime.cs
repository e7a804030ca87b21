using SelvaDex;
using PowerApp.ExternalEquipment.APE7100;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace PowerApp.ExternalEquipment.FivePortSwitch
{
    /// <summary>
    /// Equipment wrapper for the five-way serial switch. It owns the settings page, the run-time
    /// control page and one SerialPort object, and it wires every path button on both pages to
    /// handlers here. The two pages track different things: the settings buttons and the control
    /// panels show the single active path, while the control buttons show a multi-selection.
    /// </summary>
    [Serializable]
    public class FivePortSwitchRuntime : PowerAppEquipmentBase
    {
        #region Overridden Variable Member
        /// <summary>
        /// Reference of MainWindow. Use to access GUI component and Common Method
        /// </summary>
        [XmlIgnore]
        MainWindow mParent;
        #endregion

        #region Variable Member
        /// <summary>
        /// Contain the setting tab user control
        /// </summary>
        [XmlIgnore]
        public FivePortSwitchSettings usrSetting;

        /// <summary>
        /// Contain the Controller tab user control
        /// </summary>
        [XmlIgnore]
        public FivePortSwitchControl usrControl;

        /// <summary>
        /// The COM port to use
        /// </summary>
        string comPort;

        /// <summary>
        /// The switch path to use
        /// </summary>
        int path;

        /// <summary>
        /// Name of the equipment
        /// </summary>
        protected string _ItemName = "BRIVATRA 5 Port Switch";

        /// <summary>
        /// The paths selected on the control tab
        /// </summary>
        public List<int> lstSelectedSwitchPort = new List<int>();
        #endregion

        #region Properties
        /// <summary>
        /// the COM Port to use
        /// </summary>
        public string COMPORT
        {
            get { return comPort; }
            set { comPort = value; }
        }

        /// <summary>
        /// The Switch Path to Use
        /// </summary>
        public int PATH
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// Access to mainWindow object which instantiated FivePortSwitchRuntime
        /// </summary>
        [XmlIgnore]
        public MainWindow ParentWindow { get => mParent; set => mParent = value; }

        /// <summary>
        /// Device Name
        /// </summary>
        public string ITEM_NAME
        {
            get
            {
                // The ID is appended with no separator, so ID 3 gives "BRIVATRA 5 Port Switch3".
                return _ItemName + ID.ToString();
            }
        }
        #endregion

        /// <summary>
        /// The Variable used to hold which BRIVATRA battery monitoring should be displayed
        /// </summary>
        public int FormDisplay { get; set; }

        /// <summary>
        /// The implementation to change path on the switch
        /// </summary>
        [XmlIgnore]
        public System.IO.Ports.SerialPort serialPort;

        #region Constructors
        /// <summary>
        /// The parent is assigned before FivePortSwitchControl is built, so the control receives
        /// the real window.
        /// </summary>
        public FivePortSwitchRuntime(int ID, MainWindow parent)
        {
            this.ID = ID;
            this.ParentWindow = parent;

            IP = "-";
            EquipmentName = _ItemName;
            EquipmentStatus = "";

            // The SerialPort object is created once and reused by ChangeCOMPort and ChangePath for
            // the lifetime of this object.
            serialPort = new System.IO.Ports.SerialPort();
            usrSetting = new FivePortSwitchSettings();
            EditPage = usrSetting;

            usrControl = new FivePortSwitchControl(mParent);
            RunPage = usrControl;
            usrControl.LinkedEquipment = this;

            //Bind event to button to switch path
            usrControl.btnSwitchPath1.Click += BtnSwitchSelected_Click;
            usrControl.btnSwitchPath2.Click += BtnSwitchSelected_Click;
            usrControl.btnSwitchPath3.Click += BtnSwitchSelected_Click;
            usrControl.btnSwitchPath4.Click += BtnSwitchSelected_Click;
            usrControl.btnSwitchPath5.Click += BtnSwitchSelected_Click;

            //Bind event to load battery monitor
            usrSetting.btnEnable.Click += EnableBRIVATRABatteryMonitor;

            //Bind event to button specifically on setting page
            usrSetting.btnSwitchCOM.Click += BtnSwitchCOM_Click;
            usrSetting.btnRefreshCOM.Click += BtnRefreshCOM_Click;
            usrSetting.btnSwitchPath1.Click += BtnSwitchPath_Click;
            usrSetting.btnSwitchPath2.Click += BtnSwitchPath_Click;
            usrSetting.btnSwitchPath3.Click += BtnSwitchPath_Click;
            usrSetting.btnSwitchPath4.Click += BtnSwitchPath_Click;
            usrSetting.btnSwitchPath5.Click += BtnSwitchPath_Click;
        }

        /// <summary>
        /// The public parameterless constructor is what XmlSerializer uses. Fields marked XmlIgnore
        /// are rebuilt here instead of being restored.
        /// </summary>
        public FivePortSwitchRuntime()
        {
            // A fixed placeholder ID. mParent stays null, so the control page is built without a
            // parent window.
            ID = 99999;
            this.ParentWindow = null;

            serialPort = new System.IO.Ports.SerialPort();
            IP = "-";
            EquipmentName = _ItemName;
            EquipmentStatus = "";

            usrSetting = new FivePortSwitchSettings();
            EditPage = usrSetting;

            usrControl = new FivePortSwitchControl(mParent);
            RunPage = usrControl;
            usrControl.LinkedEquipment = this;

            //Bind event to button to switch path
            usrControl.btnSwitchPath1.Click += BtnSwitchSelected_Click;
            usrControl.btnSwitchPath2.Click += BtnSwitchSelected_Click;
            usrControl.btnSwitchPath3.Click += BtnSwitchSelected_Click;
            usrControl.btnSwitchPath4.Click += BtnSwitchSelected_Click;
            usrControl.btnSwitchPath5.Click += BtnSwitchSelected_Click;

            //Bind event to load battery monitor
            usrSetting.btnEnable.Click += EnableBRIVATRABatteryMonitor;

            //Bind event to button specifically on setting page
            usrSetting.btnSwitchCOM.Click += BtnSwitchCOM_Click;
            usrSetting.btnRefreshCOM.Click += BtnRefreshCOM_Click;
            usrSetting.btnSwitchPath1.Click += BtnSwitchPath_Click;
            usrSetting.btnSwitchPath2.Click += BtnSwitchPath_Click;
            usrSetting.btnSwitchPath3.Click += BtnSwitchPath_Click;
            usrSetting.btnSwitchPath4.Click += BtnSwitchPath_Click;
            usrSetting.btnSwitchPath5.Click += BtnSwitchPath_Click;
        }

        #endregion

        #region Program Control Callback 
        public void Detached()
        {
            EquipmentStatus = "Not Connected";
            // Invoke keeps the UI removal on the control's thread, so Detached can be called from
            // another thread. The control is removed from all three hosts, wherever it was placed.
            usrControl.Dispatcher.Invoke(delegate
            {
                mParent.ExternalControl.RemoveItem(usrControl);
                mParent.RemoveItem(1, usrControl);
                mParent.RemoveItem(2, usrControl);
            });
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Enable the graph to be added
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EnableBRIVATRABatteryMonitor(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // When nothing is picked, SelectedIndex is -1. That routes the control to host 2
                // below and makes the status read "Plot in Port0".
                FormDisplay = usrSetting.cmbGraphDisplay.SelectedIndex;//Get the configration for BRIVATRA Battery Monitor Display

                // The control is shrunk and the host is set to a fixed height so the control fits
                // alongside the plot.
                usrControl.Height = 80; //Minimize the Height of switch control i.e. no caption, since it used to add graph as well
                mParent.ExternalControl.Height = 150;

                // Moving the control clears the multi-selection. The colour reset on the next line
                // keeps the buttons in line with the now empty list.
                lstSelectedSwitchPort = new List<int>();
                SetControlButtonAllColor(System.Windows.Media.Color.FromRgb(245, 245, 245)); //Reset the color of the button and the Control

                usrControl.chkTieIn.IsChecked = false;
                usrControl.chkTieIn.Visibility = System.Windows.Visibility.Hidden;
                usrControl.lblTieIn.Visibility = System.Windows.Visibility.Hidden;
                usrControl.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                // The control is removed from every host before it is added, so enabling it twice
                // never places it in two hosts at once.
                mParent.ExternalControl.RemoveItem(usrControl);
                mParent.RemoveItem(1, usrControl);
                mParent.RemoveItem(2, usrControl);
                // Index 0 goes to host 1 and any other index goes to host 2.
                mParent.AddItem(FormDisplay == 0 ? 1 : 2, this, usrControl);

                // The status is one-based, so index 1 gives "Plot in Port2".
                EquipmentStatus = "Plot in Port" + (FormDisplay + 1);

            }
            catch (Exception ex)
            {
                Logger.WriteLog(nameof(InstekAPE7100Runtime), "EnableBRIVATRABatteryMonitor(object sender, RoutedEventArgs e)", ex.Message);
            }
        }

        /// <summary>
        /// Event Handler when selecting any of the path button in control tab
        /// Most likely only concern with the multi selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSwitchSelected_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            //retrieve the path, conver to int
            int path = 0;
            // The path number comes from the button's name suffix, so "btnSwitchPath4" gives 4. If
            // a button is renamed so that the suffix is not an integer, int.Parse throws here, and
            // this handler does not catch it.
            string portName = ((System.Windows.Controls.Button)sender).Name.Replace("btnSwitchPath", "");
            path = int.Parse(portName);

            // Toggle rule: clicking a selected path removes it, and clicking an unselected path
            // adds it. Because of this, the list never holds duplicates.
            if (lstSelectedSwitchPort.Contains(path))
            {
                lstSelectedSwitchPort.Remove(path);

                SetButtonControlColor(path, false);
            }
            else
            {
                lstSelectedSwitchPort.Add(path);

                SetButtonControlColor(path, true);
            }

            // Keeps the selection in ascending order whatever the click order, so clicking 4, 1, 3
            // gives [1, 3, 4].
            lstSelectedSwitchPort.Sort();
        }

        /// <summary>
        /// Event Handler when selecting any of the path button in the Setting tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSwitchPath_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //retrieve the path, conver to int
            int path = int.Parse(((System.Windows.Controls.ComboBoxItem)usrSetting.cboxPortSelect.SelectedItem).Content.ToString());
            string portName = ((System.Windows.Controls.Button)sender).Name.Replace("btnSwitchPath", "");
            path = int.Parse(portName);
            //switch to that path and update the GUI + variable
            bool bSwitch = ChangePath(path);

            if (bSwitch == true)
            {
                usrSetting.lblSelectedPath.Content = "Selected Path : " + path;
                // The same success-only update applies on the settings tab.
                PATH = path;
            }
        }

        /// <summary>
        /// Switch to a particular path without changing selection to the radio
        /// </summary>
        /// <param name="Path"></param>
        public void SwitchPath(int Path)
        {
            // The label and PATH are updated only when the write succeeded, so PATH always records
            // the last path that was actually sent.
            bool bSwitch = ChangePath(Path);

            if (bSwitch == true)
            {
                usrSetting.lblSelectedPath.Content = "Selected Path : " + Path;
                PATH = Path;
            }
        }

        /// <summary>
        /// Event Handler when the switch COM is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSwitchCOM_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SwitchCOM();
        }

        /// <summary>
        /// Event handler when the refresh COM is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnRefreshCOM_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.IO.Ports.SerialPort serialPortTest = new System.IO.Ports.SerialPort();

            //Loop through all availble COMPORT and check whether it is a switch or not
            for (int k = 0; k < usrSetting.cboxCOMSelect.Items.Count; k++)
            {
                // Strips the "(Switch)" tag before probing. Without this, repeated refreshes would
                // keep appending tags, and "COM8(Switch)" would not be a valid port name.
                string sCOMPORT = ((System.Windows.Controls.ComboBoxItem)usrSetting.cboxCOMSelect.Items[k]).Content.ToString().Replace("(Switch)", "").Trim();
                bool bType = false;

                try
                {
                    serialPortTest.PortName = sCOMPORT;
                    serialPortTest.BaudRate = 9600;
                    // A port is marked as a switch whenever it opens at 9600 baud. Nothing is sent
                    // to or read from the device in this check.
                    serialPortTest.Open();
                    serialPortTest.Close();

                    bType = true;
                }
                catch (Exception)
                {
                    bType = false;
                }


                if (bType == true)
                {
                    ((System.Windows.Controls.ComboBoxItem)usrSetting.cboxCOMSelect.Items[k]).Content = sCOMPORT + "(Switch)";
                    // SelectedIndex is overwritten for each port that opens, so the last openable
                    // port in the list ends up selected.
                    usrSetting.cboxCOMSelect.SelectedIndex = k; //Also select the port
                }
                else
                    ((System.Windows.Controls.ComboBoxItem)usrSetting.cboxCOMSelect.Items[k]).Content = sCOMPORT;

            }
        }

        /// <summary>
        /// Swicth the active COM Port. Used when changing the COM Port whihc the switch is attached to
        /// </summary>
        public void SwitchCOM()
        {
            //retrieve the COMPOSRT, remove the trailing and tag (e.g. COM8(Switch)) and store only as "COM8"
            string sCOMPORT = ((System.Windows.Controls.ComboBoxItem)usrSetting.cboxCOMSelect.SelectedItem).Content.ToString().Replace("(Switch)", "").Trim();

            //switch the COMPORT to  new COMPORT
            bool bCOM = ChangeCOMPort(sCOMPORT);

            if (bCOM == true)
            {
                usrSetting.lblSelectedCOM.Content = "Selected COM Port : " + sCOMPORT;

                //Set the PATH to current path, should be equal to 1.
                int switchpath = 1;
                COMPORT = sCOMPORT;
                EquipmentStatus = sCOMPORT;

                //Set the button BackColor to their default state
                SetButtonAllColor(System.Windows.Media.Color.FromRgb(245, 245, 245));

                // The result of ChangePath is ignored here, so bConnected below becomes true as
                // soon as the COM port opened.
                if (ChangePath(switchpath))
                {
                }

                bConnected = true;
            }
            else
            {
                bConnected = false;
                System.Windows.MessageBox.Show("Error selecting the COM port. Ensure that the correct COMPort is attached", "COMPort Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Set all button colour to a particular colour
        /// </summary>
        /// <param name="c"></param>
        private void SetButtonAllColor(System.Windows.Media.Color c)
        {
            //Set the path button(2b) and the path panel (1) to indicate the current battery
            usrSetting.btnSwitchPath1.Background = new System.Windows.Media.SolidColorBrush(c);
            usrSetting.btnSwitchPath2.Background = new System.Windows.Media.SolidColorBrush(c);
            usrSetting.btnSwitchPath3.Background = new System.Windows.Media.SolidColorBrush(c);
            usrSetting.btnSwitchPath4.Background = new System.Windows.Media.SolidColorBrush(c);
            usrSetting.btnSwitchPath5.Background = new System.Windows.Media.SolidColorBrush(c);

            if (usrControl != null)
            {
                usrControl.pnlSwitchPath1.Background = new System.Windows.Media.SolidColorBrush(c);
                usrControl.pnlSwitchPath2.Background = new System.Windows.Media.SolidColorBrush(c);
                usrControl.pnlSwitchPath3.Background = new System.Windows.Media.SolidColorBrush(c);
                usrControl.pnlSwitchPath4.Background = new System.Windows.Media.SolidColorBrush(c);
                usrControl.pnlSwitchPath5.Background = new System.Windows.Media.SolidColorBrush(c);
            }
        }

        /// <summary>
        /// Set the button colour on the control tab
        /// </summary>
        /// <param name="c"></param>
        private void SetControlButtonAllColor(System.Windows.Media.Color c)
        {
            usrControl.btnSwitchPath1.Background = new System.Windows.Media.SolidColorBrush(c);
            usrControl.btnSwitchPath2.Background = new System.Windows.Media.SolidColorBrush(c);
            usrControl.btnSwitchPath3.Background = new System.Windows.Media.SolidColorBrush(c);
            usrControl.btnSwitchPath4.Background = new System.Windows.Media.SolidColorBrush(c);
            usrControl.btnSwitchPath5.Background = new System.Windows.Media.SolidColorBrush(c);
        }

        /// <summary>
        /// Set the button colour on the control tabx based on the path and whether to enable or disable
        /// </summary>
        /// <param name="Path"></param>
        /// <param name="Enable"></param>
        private void SetButtonControlColor(int Path, bool Enable)
        {
            // Selected control buttons get the dark colour, and deselected ones go back to the
            // default (245, 245, 245). A path outside 1 to 5 changes nothing.
            if (Enable == true)
            {
                switch (Path)
                {
                    case 1:
                        usrControl.btnSwitchPath1.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(000, 000, 50));
                        break;

                    case 2:
                        usrControl.btnSwitchPath2.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(000, 000, 50));
                        break;

                    case 3:
                        usrControl.btnSwitchPath3.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(000, 000, 50));
                        break;

                    case 4:
                        usrControl.btnSwitchPath4.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(000, 000, 50));
                        break;

                    case 5:
                        usrControl.btnSwitchPath5.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(000, 000, 50));
                        break;

                }
            }
            else
            {
                switch (Path)
                {
                    case 1:
                        usrControl.btnSwitchPath1.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(245, 245, 245));
                        break;

                    case 2:
                        usrControl.btnSwitchPath2.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(245, 245, 245));
                        break;

                    case 3:
                        usrControl.btnSwitchPath3.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(245, 245, 245));
                        break;

                    case 4:
                        usrControl.btnSwitchPath4.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(245, 245, 245));
                        break;

                    case 5:
                        usrControl.btnSwitchPath5.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(245, 245, 245));
                        break;

                }
            }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Change the COMport to use
        /// </summary>
        /// <param name="COM"></param>
        /// <returns></returns>
        private bool ChangeCOMPort(string COM)
        {
            try
            {
                // PortName and BaudRate stay set on the shared serialPort even when Open fails,
                // and ChangePath uses them afterwards.
                serialPort.PortName = COM;
                serialPort.BaudRate = 9600;
                serialPort.Open();
                // Opening and then closing the port only checks that it can be opened. The port is
                // not left open.
                serialPort.Close();
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(nameof(InstekAPE7100Runtime), "ChangeCOMPort(string COM)", ex.Message);
                return false;

            }
        }

        /// <summary>
        /// Change the path to connect to
        /// </summary>
        /// <param name="Path">Path to switch to</param>
        /// <returns></returns>
        public bool ChangePath(int Path)
        {
            try
            {
                // The port is opened and closed around every command, so it is not held open
                // between switches. This depends on PortName and BaudRate having been set earlier
                // by ChangeCOMPort.
                serialPort.Open();
                // The command is plain text with no terminator. For example, path 3 sends "PORT3".
                serialPort.Write("PORT" + Path.ToString());
                serialPort.Close();

                //Change the button color and colors in the respectively setting and control tab
                usrControl.Dispatcher.Invoke(() =>
                {
                    // All buttons are reset first, so exactly one path shows green afterwards. A
                    // path outside 1 to 5 matches no case, which leaves every button in the
                    // default colour while the method still returns true.
                    SetButtonAllColor(System.Windows.Media.Color.FromRgb(245, 245, 245));
                    switch (Path)
                    {
                        case 1:
                            usrSetting.btnSwitchPath1.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 128, 0));
                            if (usrControl != null)
                                usrControl.pnlSwitchPath1.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 128, 0));
                            break;

                        case 2:
                            usrSetting.btnSwitchPath2.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 128, 0));
                            if (usrControl != null)
                                usrControl.pnlSwitchPath2.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 128, 0));
                            break;

                        case 3:
                            usrSetting.btnSwitchPath3.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 128, 0));
                            if (usrControl != null)
                                usrControl.pnlSwitchPath3.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 128, 0));
                            break;

                        case 4:
                            usrSetting.btnSwitchPath4.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 128, 0));
                            if (usrControl != null)
                                usrControl.pnlSwitchPath4.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 128, 0));
                            break;

                        case 5:
                            usrSetting.btnSwitchPath5.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 128, 0));
                            if (usrControl != null)
                                usrControl.pnlSwitchPath5.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 128, 0));
                            break;
                    }
                });
                // True means the open, write and close finished without an exception and the
                // highlight was updated. A failure is logged and returns false without changing
                // any colours.
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLog("InstekAPE7100Runtime", "ChangePath(int Path)", ex.Message);
                return false;
            }
        }
        #endregion


        #region Overridden Method
        /// <summary>
        /// Load state for the switch when new workspace is loaded
        /// </summary>
        public override void LoadState()
        {
        }

        /// <summary>
        /// Save state for the switch when workspace is closed/saved
        /// </summary>
        public override void SaveState()
        {
        }
       

        #endregion
    }
}
