/*
 * Runs a WPF dialog that collects the settings for one step of a test sequence and returns them as
 * a SequenceCreationSettings in ResultData. A caller picks the step with SetDisplay, which hides
 * every input panel, clears earlier results and shows the panel for that key. btnOK_Click checks
 * the fields for the current key and then hides the window. Closing the window also only hides it,
 * so the same instance can be shown again. For the emulator modes, device folders are read from
 * disk, and the VIF text file and encoded HTML file in each folder are decoded into sink
 * capabilities, a discover-identity VDM and accepted PDOs. These are kept in shared fields that
 * both the OK handler and the by-name lookup methods read.
 */
using SelvaDex;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TestCaseHelper;
using USB_PDModule;
using NorveVo;
using PowerApp.EmulatorModules;


namespace PowerApp.SequencerModules
{
    public partial class SequencerCreationDialog : Window
    {
        /// <summary>
        /// Holds the full directory paths of the source-device folders, filled by
        /// GetEmulatorFolderDetails. The selection handler and
        /// GetSourceDeviceFromEmulatorBasedOnName search these paths by substring to find the
        /// folder to load.
        /// </summary>
        public List<string> PortAsSourceEmulatorFolders = null;
        /// <summary>
        /// Sink counterpart of PortAsSourceEmulatorFolders, filled when the sink device folders are
        /// read and searched the same way.
        /// </summary>
        public List<string> PortAsSinkEmulatorFolders = null;
        /// <summary>
        /// sinkCaps, VDM, AcceptedPDOs and SinkPDOs hold whatever the most recent LoadEmulatorPDOs
        /// call produced, for whichever device and mode it ran. btnOK_Click and the by-name lookups
        /// copy these references into the settings they return.
        /// </summary>
        public SinkCapability sinkCaps = null;
        public VendorDefinedMessage VDM = null;
        /// <summary>
        /// One collection is bound to both sink list boxes, so an entry added on either panel
        /// appears on both. ResetDisplay empties it on every SetDisplay call.
        /// </summary>
        public ObservableCollection<UpdatePDOPPS> updatePDOPPSList = null;

        /// <summary>
        /// Key last accepted by SetDisplay, and the value btnOK_Click switches on. A key that
        /// SetDisplay rejects leaves the previous value in place.
        /// </summary>
        public string CurrentTestSelection { get; set; }
        /// <summary>
        /// Set by btnOK_Click only when input is valid, and set to null by ResetDisplay. For keys
        /// with no input fields (power efficiency, multi-port, hub, e-marker) it is still null
        /// after OK hides the window.
        /// </summary>
        public SequenceCreationSettings ResultData { get; set; }

        public List<HTML_TableValues> AcceptedPDOs { get; set; }
        public List<PsTestSelection> SinkPDOs { get; set; }

        /// <summary>
        /// Maps each selection key to the label shown in lblTestName. SetDisplay returns early for
        /// any key not in this map.
        /// </summary>
        private Dictionary<string, string> SequenceDialogDict = new Dictionary<string, string>();
        private DecodeHTML mHTMLDecode = new DecodeHTML();

        public SequencerCreationDialog()
        {
            InitializeComponent();
            LoadDefaultDictValues();
            // The sink-capability list is built once here, and ResetDisplay does not rebuild its
            // items, so the same item objects are reused each time the panel is shown.
            PopulatePDSinkCap();
            // The collection must exist before SetDisplay is first called, because ResetDisplay
            // calls Clear on it.
            updatePDOPPSList = new ObservableCollection<UpdatePDOPPS>();
            listboxPortAsSinkUpdatePDOPPS.ItemsSource = updatePDOPPSList;
            listboxPortAsSinkEmulatorUpdatePDOPPS.ItemsSource = updatePDOPPSList;
        }

         /// <summary>
         /// Adds 16 fixed entries for 5 V to 20 V, numbering them from the voltage minus 4. For
         /// example 5 V gives "PDO#1 Fixed: 5V 3A" and 20 V gives "PDO#16 Fixed: 20V 5A". Every
         /// entry starts checked and visible.
         /// </summary>
         private void PopulatePDSinkCap()
        {
            for (int iCount = 5; iCount < 21; iCount++)
            {
                // Voltages 16 V to 20 V (PDO#12 to PDO#16) are labelled 5A; 5 V to 15 V are
                // labelled 3A.
                if (iCount > 15)
                {
                    PDSinkCap_lstboxSinkCaps.Items.Add(new listBoxItem
                    {
                        Description = "PDO#" + (iCount - 4) + " Fixed: " + iCount + "V 5A",
                        isChecked = true,
                        isVisible = Visibility.Visible
                    });
                }
                else
                {
                    PDSinkCap_lstboxSinkCaps.Items.Add(new listBoxItem
                    {
                        Description = "PDO#" + (iCount - 4) + " Fixed: " + iCount + "V 3A",
                        isChecked = true,
                        isVisible = Visibility.Visible
                    });
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so this must run only once; the constructor is
        /// its only caller.
        /// </summary>
        private void LoadDefaultDictValues()
        {
            SequenceDialogDict.Add("PORT_AS_SOURCE", "Port as Source");
            SequenceDialogDict.Add("PORT_AS_SOURCE_EMULATOR", "Port as Source (Emulator)");
            SequenceDialogDict.Add("PORT_AS_SINK", "Port as Sink");
            SequenceDialogDict.Add("PORT_AS_SINK_EMULATOR", "Port as Sink (Emulator)");
            SequenceDialogDict.Add("IV_CURVE", "OCP & IV Curve");
            SequenceDialogDict.Add("POWER_EFFICIENCY", "Power Efficiency");
            SequenceDialogDict.Add("PD_SINK_CAP", "PD Sink Capabilities");
            SequenceDialogDict.Add("BATTERY_CYCLER", "Battery Cycler");
            SequenceDialogDict.Add("MULTI_PORT", "Multi-port Loading");
            SequenceDialogDict.Add("PD_HUB", "PD Hub Power Passthrough");
            SequenceDialogDict.Add("E_MARKER", "Cable E-Marker and Power Cap");
            SequenceDialogDict.Add("PAUSE", "Pause Test");
        }

        /// <summary>
        /// Called by the owner with a selection key before the dialog is shown. It decides which
        /// panel is visible and which branch btnOK_Click will take.
        /// </summary>
        public void SetDisplay(string TestDisplay)
        {
            // Resetting first means ResultData is null and all panels are hidden even when the key
            // is then rejected. In that case the window shows no input panel and the label keeps
            // its old text.
            ResetDisplay();
            string DisplayString;

            if (!SequenceDialogDict.TryGetValue(TestDisplay, out DisplayString))
                return;

            lblTestName.Content = DisplayString;
            CurrentTestSelection = TestDisplay;

            // Keys whose case has no body only change the label. No input panel is shown for them,
            // and OK accepts them without checks.
            switch (TestDisplay)
            {
                default:
                    break;
                case "PORT_AS_SOURCE":
                    grdPortAsSource.Visibility = Visibility.Visible;
                    break;
                case "PORT_AS_SOURCE_EMULATOR":
                    // The source combo box was just emptied by ResetDisplay, so this refills it
                    // from disk each time the panel is shown. Selecting its first entry loads that
                    // device's data.
                    ReadEmulatorSourceFolder();
                    grdPortAsSourceEmulatorEdition.Visibility = Visibility.Visible;
                    break;
                case "PORT_AS_SINK":
                    grdPortAsSink.Visibility = Visibility.Visible;
                    break;
                case "PORT_AS_SINK_EMULATOR":
                    ReadEmulatorSinkFolder();
                    grdPortAsSinkEmulatorEdition.Visibility = Visibility.Visible;
                    break;
                case "IV_CURVE":
                    grdIVCurve.Visibility = Visibility.Visible;
                    break;
                case "POWER_EFFICIENCY":
                    break;
                case "PD_SINK_CAP":
                    grdPDSinkCapabilities.Visibility = Visibility.Visible;
                    break;
                case "BATTERY_CYCLER":
                    grdBatteryCycler.Visibility = Visibility.Visible;
                    break;
                case "MULTI_PORT":
                    break;
                case "PD_HUB":
                    break;
                case "E_MARKER":
                    break;
                case "PAUSE":
                    grdPause.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Hides every input panel, empties both emulator device lists and the shared update list,
        /// and drops any earlier ResultData. It does not clear text boxes, so typed values stay for
        /// the next time a panel is shown.
        /// </summary>
        private void ResetDisplay()
        {
            updatePDOPPSList.Clear();

            //Port As Source fields
            grdPortAsSource.Visibility = Visibility.Collapsed;

            //Port As Source (Emulator) fields
            ResetEmulatorSourceDisplay();

            //Port As Sink fields
            grdPortAsSink.Visibility = Visibility.Collapsed;

            //Port As Sink (Emulator) fields
            ResetEmulatorSinkDisplay();

            //IV Curve fields
            grdIVCurve.Visibility = Visibility.Collapsed;

            //PD Sink Capabilities
            grdPDSinkCapabilities.Visibility = Visibility.Collapsed;

            //Battery Cycler fields
            grdBatteryCycler.Visibility = Visibility.Collapsed;

            //Pause fields
            grdPause.Visibility = Visibility.Collapsed;

            // A caller that reads ResultData after the dialog hides therefore sees only what the
            // latest successful OK produced.
            ResultData = null;
        }

        /// <summary>
        /// Checks the fields of the panel chosen by CurrentTestSelection. On success it stores a
        /// new SequenceCreationSettings in ResultData and hides the window. On failure it sets
        /// bErrInWindow, shows a message and stays open. Each case fills only the fields of its own
        /// test kind.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            bool bErrInWindow = false;

            switch (CurrentTestSelection)
            {
                case "PORT_AS_SOURCE":
                    var inputPortAsSourceTestDuration = 0;
                    // A file path must have been chosen, and the duration must parse as a whole
                    // number; TryParse fails on an empty box.
                    if (PortAsSourcePDOListFileLocation.Text == "" || PortAsSourcePDOListFileLocation.Text.Length == 0 ||
                        !int.TryParse(PortAsSourceTestDuration.Text, out inputPortAsSourceTestDuration))
                    {
                        bErrInWindow = true;
                        // This break leaves the switch, not just the if, so no settings are built
                        // and the error message follows.
                        break;
                    }

                    ResultData = new SequenceCreationSettings()
                    {
                        PortAsSourceDUTFileLocation = PortAsSourcePDOListFileLocation.Text,
                        PortAsSourceTestDuration = inputPortAsSourceTestDuration
                    };

                    break;

                case "PORT_AS_SOURCE_EMULATOR":
                    var inputPortAsSourceEmulatorTestDuration = 0;
                    // Only the duration and a device selection are checked here. The PDOs, sink caps
                    // and VDM come from the last emulator folder load.
                    if (!int.TryParse(PortAsSourceEmulatorTestDuration.Text, out inputPortAsSourceEmulatorTestDuration) ||
                        cmbSourceDevicesFromEmulator.SelectedItem == null)
                    {
                        bErrInWindow = true;
                        break;
                    }

                    // The accepted PDOs, sink caps and VDM are not read from the form. They come
                    // from whichever device the last LoadEmulatorPDOs call loaded.
                    ResultData = new SequenceCreationSettings()
                    {
                        PortAsSourceEmulatorSelectedDevice = cmbSourceDevicesFromEmulator.SelectedItem.ToString(),
                        PortAsSourceEmulatorAcceptedPDOs = AcceptedPDOs,
                        PortAsSourceEmulatorSinkCaps = sinkCaps,
                        PortAsSourceEmulatorVDMSource = VDM,
                        PortAsSourceEmulatorTestDuration = inputPortAsSourceEmulatorTestDuration
                    };
                    break;

                case "PORT_AS_SINK":
                    var inputPortAsSinkEmulatorPDOPosition = 0;
                    var inputPortAsSinkEmulatorTestDuration = 0;

                    // The PDO position and the duration must both be whole numbers. The PPS
                    // voltage below is optional.
                    if (!int.TryParse(PortAsSinkPDOPosition.Text, out inputPortAsSinkEmulatorPDOPosition) ||
                        !int.TryParse(PortAsSinkTestDuration.Text, out inputPortAsSinkEmulatorTestDuration))
                    {
                        bErrInWindow = true;
                        break;
                    }

                    string inputPortAsSinkPPS = "";
                    double inputPortAsSinkPPSVoltage = 0.0;
                    // An unparsable or empty PPS box leaves the string empty. A parsed value is
                    // written back through ToString, so "9.00" becomes "9".
                    if (double.TryParse(PortAsSinkPPS.Text, out inputPortAsSinkPPSVoltage))
                    {
                        inputPortAsSinkPPS = inputPortAsSinkPPSVoltage.ToString();

                    }

                    ResultData = new SequenceCreationSettings()
                    {
                        PortAsSinkPDOChoice = inputPortAsSinkEmulatorPDOPosition,
                        PortAsSinkPPS = inputPortAsSinkPPS,
                        PortAsSinkTestDuration = inputPortAsSinkEmulatorTestDuration,
                        PortAsSinkPreferredVBUSCurrent = PortAsSinkVbusCurrent.Value,
                        PortAsSinkUpdatePDOPPS = updatePDOPPSList.ToList()
                    };
                    break;

                case "PORT_AS_SINK_EMULATOR":
                    var inputPortAsSinkEmulatorPDOPosition2 = 0;
                    var inputPortAsSinkEmulatorTestDuration2 = 0;

                    // Same rules as the plain sink case, plus a device must be selected in the
                    // sink combo box.
                    if (!int.TryParse(PortAsSinkEmulatorPDOPosition.Text, out inputPortAsSinkEmulatorPDOPosition2) ||
                        !int.TryParse(PortAsSinkEmulatorTestDuration.Text, out inputPortAsSinkEmulatorTestDuration2) ||
                        cmbSinkDevicesFromEmulator.SelectedItem == null)
                    {
                        bErrInWindow = true;
                        break;
                    }

                    ResultData = new SequenceCreationSettings()
                    {
                        PortAsSinkEmulatorPDOChoice = inputPortAsSinkEmulatorPDOPosition2,
                        PortAsSinkEmulatorSelectedDevice = cmbSinkDevicesFromEmulator.SelectedItem.ToString(),
                        PortAsSinkEmulatorAcceptedPDOs = AcceptedPDOs,
                        PortAsSinkEmulatorSinkCaps = sinkCaps,
                        PortAsSinkEmulatorSinkPDOs = SinkPDOs,
                        PortAsSinkEmulatorVDMSource = VDM,
                        PortAsSinkEmulatorTestDuration = inputPortAsSinkEmulatorTestDuration2,
                        PortAsSinkEmulatorPreferredVBUSCurrent = PortAsSinkEmulatorVbusCurrent.Value,
                        PortAsSinkEmulatorUpdatePDOPPS = updatePDOPPSList.ToList()
                    };
                    break;

                case "IV_CURVE":
                    // These starting values do not survive. TryParse overwrites each one, writing
                    // 0 on failure, and any failure also sets the error flag so no settings are
                    // built.
                    double inputIVCurveDefaultFastStep = 0.5;
                    double inputIVCurveDefaultSlowStep = 0.025;
                    double inputIVCurveDefaultDelay = 5;

                    // The OCP trigger only has to be non-empty. It is passed on as typed text, not
                    // parsed.
                    if (IVCurveOCPTrigger.Text == "" || IVCurveOCPTrigger.Text.Length == 0)
                    {
                        bErrInWindow = true;
                    }

                    // Neither check breaks, so both are always evaluated. Settings are built only
                    // when the flag is still false after both.
                    if (!double.TryParse(IVCurve_txtIvCurveFastStep.Text, out inputIVCurveDefaultFastStep) ||
                        !double.TryParse(IVCurve_txtIvCurveSlowStep.Text, out inputIVCurveDefaultSlowStep) ||
                        !double.TryParse(IVCurve_txtIvCurveDelay.Text, out inputIVCurveDefaultDelay))
                    {
                        bErrInWindow = true;
                    }

                    if (bErrInWindow == false)
                    {
                        ResultData = new SequenceCreationSettings()
                        {
                            IVCurveOCPTrigger = IVCurveOCPTrigger.Text,
                            IVCurveFastStep = inputIVCurveDefaultFastStep,
                            IVCurveSlowStep = inputIVCurveDefaultSlowStep,
                            IVCurveDelay = inputIVCurveDefaultDelay
                        };
                    }
                    break;

                case "POWER_EFFICIENCY":
                    break;
                case "PD_SINK_CAP":
                    // Every item is copied whether checked or not. Each item's isChecked flag
                    // travels with it in the result.
                    var PDSinkCapSinkCaps = new List<listBoxItem>();

                    foreach (listBoxItem value in PDSinkCap_lstboxSinkCaps.Items)
                    {
                        PDSinkCapSinkCaps.Add(value);
                    }

                    ResultData = new SequenceCreationSettings()
                    {
                        PDSinkCapCheckedPDSinkCap = PDSinkCapSinkCaps,
                        PDSinkCapDelay = PDSinkCap_sldSetDelay.Value
                    };
                    break;

                case "BATTERY_CYCLER":
                    // The values for the threshold mode that is not selected keep these defaults
                    // in the result. For example, current mode always passes 0 h, 0 min and 5 s,
                    // and time mode passes 0.2 for the current.
                    double BatteryCyclerThresholdCurrent = 0.2;
                    int BatteryCyclerThresholdHours = 0;
                    int BatteryCyclerThresholdMinutes = 0;
                    int BatteryCyclerThresholdSeconds = 5;
                    int BatteryCyclerCycleCount = 3;

                    // A break in these inner ifs exits the whole switch, so a bad threshold stops
                    // processing before the cycle count is read.
                    if (BatteryCyclerRDOThresholdCurrent.IsChecked == true)
                    {
                        if (!double.TryParse(BatteryCyclerTxtCycleCurrent.Text, out BatteryCyclerThresholdCurrent))
                        {
                            bErrInWindow = true;
                            break;
                        }
                    }
                    else if (BatteryCyclerRDOThresholdTime.IsChecked == true)
                    {
                        if (!int.TryParse(BatteryCyclerCycleTime_txtCycleHour.Text, out BatteryCyclerThresholdHours) ||
                            !int.TryParse(BatteryCyclerCycleTime_txtCycleMinute.Text, out BatteryCyclerThresholdMinutes) ||
                            !int.TryParse(BatteryCyclerCycleTime_txtCycleSecond.Text, out BatteryCyclerThresholdSeconds))
                        {
                            bErrInWindow = true;
                            break;
                        }
                    }
                    // The cycle count is required whichever threshold mode is selected.
                    if (!int.TryParse(BatteryCyclerCycleCount_txtCycleCount.Text, out BatteryCyclerCycleCount))
                    {
                        bErrInWindow = true;
                        break;
                    }

                    if (bErrInWindow == false)
                    {
                        // If neither threshold radio button is checked, both inner parse blocks
                        // are skipped. IsChangeCurrent then becomes false and all threshold values
                        // stay at their defaults.
                        bool IsChangeCurrent = true;
                        bool IsChargeFirst = true;

                        if (BatteryCyclerRDOThresholdCurrent.IsChecked == true)
                        {
                            IsChangeCurrent = true;
                        }
                        else
                        {
                            IsChangeCurrent = false;
                        }

                        if (BatteryCyclerRdoChargeFirst.IsChecked == true)
                        {
                            IsChargeFirst = true;
                        }
                        else
                        {
                            IsChargeFirst = false;
                        }

                        ResultData = new SequenceCreationSettings()
                        {
                            BatteryCyclerIsCycleChangeCurrent = IsChangeCurrent,
                            BatteryCyclerIsCycleChargeFirst = IsChargeFirst,
                            BatteryCyclerCycleCurrent = BatteryCyclerThresholdCurrent,
                            BatteryCyclerCycleCount = BatteryCyclerCycleCount,
                            BatteryCyclerCycleHours = BatteryCyclerThresholdHours,
                            BatteryCyclerCycleMinutes = BatteryCyclerThresholdMinutes,
                            BatteryCyclerCycleSeconds = BatteryCyclerThresholdSeconds
                        };
                    }


                    break;
                case "MULTI_PORT":
                    break;
                case "PD_HUB":
                    break;
                case "E_MARKER":
                    break;
                case "PAUSE":
                    var inputPauseTestDuration = 0;
                    // The pause duration must be a whole number. The pause reason is free text and
                    // may be empty.
                    if (!int.TryParse(PauseTestDuration.Text, out inputPauseTestDuration))
                    {
                        bErrInWindow = true;
                        break;
                    }

                    ResultData = new SequenceCreationSettings()
                    {
                        PauseTestDuration = inputPauseTestDuration,
                        PauseReason = PauseReason.Text
                    };
                    break;
            }

            // A failed attempt leaves the window open and does not touch ResultData, so the user
            // can correct the fields and press OK again.
            if (bErrInWindow == true)
            {
                MessageBox.Show("You have one or more errors that you need to resolve before proceeding", "Unable To Create Sequence", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
                this.Hide();
        }

        /// <summary>
        /// Cancelling the close and hiding instead lets the owner reuse this window. Closing
        /// through the title bar therefore keeps any ResultData already set.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Hide();
            e.Cancel = true;
        }


        #region Port as Source

        private void PortAsSourceButtonSelectPDOListFileLocation_Click(object sender, RoutedEventArgs e)
        {
            SetDUTFileLocationPortAsSource();
        }

        /// <summary>
        /// One flat record for every test kind. btnOK_Click fills only the fields of the chosen
        /// key, and the rest keep their default null, zero or false values.
        /// </summary>
        public class SequenceCreationSettings
        {
            public string PortAsSourceDUTFileLocation;
            public int PortAsSourceTestDuration;

            public string PortAsSourceEmulatorSelectedDevice;
            public List<HTML_TableValues> PortAsSourceEmulatorAcceptedPDOs;
            public SinkCapability PortAsSourceEmulatorSinkCaps;
            public VendorDefinedMessage PortAsSourceEmulatorVDMSource;
            public int PortAsSourceEmulatorTestDuration;

            public int PortAsSinkPDOChoice;
            /// <summary>
            /// Empty when no valid PPS voltage was entered; otherwise the parsed voltage as text.
            /// </summary>
            public string PortAsSinkPPS;
            public int PortAsSinkTestDuration;
            public double PortAsSinkPreferredVBUSCurrent;
            public List<UpdatePDOPPS> PortAsSinkUpdatePDOPPS;

            public string PortAsSinkEmulatorSelectedDevice;
            public List<HTML_TableValues> PortAsSinkEmulatorAcceptedPDOs;
            public int PortAsSinkEmulatorPDOChoice;
            public double PortAsSinkEmulatorPreferredVBUSCurrent;
            public SinkCapability PortAsSinkEmulatorSinkCaps;
            public List<PsTestSelection> PortAsSinkEmulatorSinkPDOs;
            public VendorDefinedMessage PortAsSinkEmulatorVDMSource;
            public int PortAsSinkEmulatorTestDuration;
            public List<UpdatePDOPPS> PortAsSinkEmulatorUpdatePDOPPS;

            public string IVCurveOCPTrigger;
            public double IVCurveFastStep;
            public double IVCurveSlowStep;
            public double IVCurveDelay;

            public List<listBoxItem> PDSinkCapCheckedPDSinkCap;
            public double PDSinkCapDelay;

            /// <summary>
            /// True when the current-threshold option was checked at OK time, false otherwise,
            /// including when neither option was checked.
            /// </summary>
            public bool BatteryCyclerIsCycleChangeCurrent;
            public bool BatteryCyclerIsCycleChargeFirst;
            public int BatteryCyclerCycleHours;
            public int BatteryCyclerCycleMinutes;
            public int BatteryCyclerCycleSeconds;
            public int BatteryCyclerCycleCount;
            public double BatteryCyclerCycleCurrent;

            public int PauseTestDuration;
            public string PauseReason;
         }

        /// <summary>
        /// Uses the Windows Forms file dialog, starting in the DUT folder under the application's
        /// startup path and offering only .txt files. Cancelling leaves the current path text
        /// unchanged.
        /// </summary>
        private void SetDUTFileLocationPortAsSource()
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Title = "Select DUT file";
            ofd.InitialDirectory = System.Windows.Forms.Application.StartupPath + "\\DUT\\";
            ofd.Filter = "Text files|*.txt";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                PortAsSourcePDOListFileLocation.Text = ofd.FileName;
            }
        }

        /// <summary>
        /// Looks only at the last character of the composed text. Marking the event handled stops
        /// any non-digit from reaching the text box.
        /// </summary>
        private void PortAsSinkTestDuration_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!Char.IsDigit(e.Text, e.Text.Length - 1))
                e.Handled = true;
        }

        /// <summary>
        /// Enter moves keyboard focus one step back in tab order, so the focused control loses
        /// focus when Enter is pressed.
        /// </summary>
        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            }
        }

        #endregion

        #region Battery Cycler

        /// <summary>
        /// The null checks let this handler run before the panels exist, which can happen when a
        /// radio button is checked while the XAML is still loading.
        /// </summary>
        private void BatteryCyclerRDOThresholdCurrent_Checked(object sender, RoutedEventArgs e)
        {
            if (BatteryCyclerStackpanelCycleCurrent != null)
                BatteryCyclerStackpanelCycleCurrent.Visibility = Visibility.Visible;

            if (BatteryCyclerStackpanelCycleTime != null)
                BatteryCyclerStackpanelCycleTime.Visibility = Visibility.Hidden;
        }

        private void BatteryCyclerRDOThresholdTime_Checked(object sender, RoutedEventArgs e)
        {
            // Hidden, not Collapsed, so the panel keeps its layout space and the dialog does not
            // resize when the mode changes.
            BatteryCyclerStackpanelCycleCurrent.Visibility = Visibility.Hidden;
            BatteryCyclerStackpanelCycleTime.Visibility = Visibility.Visible;
        }
        #endregion

        #region Port As Source Emulator Edition
        /// <summary>
        /// Emptying the device list removes the selection. The selection handler's null check then
        /// makes it only clear the PDO list.
        /// </summary>
        private void ResetEmulatorSourceDisplay()
        {
            grdPortAsSourceEmulatorEdition.Visibility = Visibility.Collapsed;
            cmbSourceDevicesFromEmulator.Items.Clear();
        }
        private void ResetEmulatorSinkDisplay()
        {
            grdPortAsSinkEmulatorEdition.Visibility = Visibility.Collapsed;
            cmbSinkDevicesFromEmulator.Items.Clear();
        }

        private void ReadEmulatorSourceFolder()
        {
            // Fixed source-device root folder. Each subfolder is one device, and its name is what
            // the combo box shows.
            string path = @"C:\BRIVATRA\PowerAppEmulator\Source Devices\";
            List<string> folderNames = GetEmulatorFolderDetails(path, EmulatorMode.Source);
            foreach (var folderName in folderNames)
            {
                cmbSourceDevicesFromEmulator.Items.Add(folderName);
            }

            if (cmbSourceDevicesFromEmulator.Items.Count > 0)
            {
                // Moving the selection from none to the first item raises SelectionChanged, which
                // loads that device's VIF and HTML data and lists its PDOs.
                cmbSourceDevicesFromEmulator.SelectedIndex = 0;
            }
        }

        private void ReadEmulatorSinkFolder()
        {
            string path = @"C:\BRIVATRA\PowerAppEmulator\Sink Devices\";
            List<string> folderNames = GetEmulatorFolderDetails(path, EmulatorMode.Sink);
            foreach (var folderName in folderNames)
            {
                cmbSinkDevicesFromEmulator.Items.Add(folderName);
            }

            if (cmbSinkDevicesFromEmulator.Items.Count > 0)
            {
                cmbSinkDevicesFromEmulator.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Used to rebuild source-emulator settings from a saved device name without the user
        /// opening the panel. It returns the device name with the freshly loaded PDOs, sink caps
        /// and VDM, or null when no listed folder has that exact name.
        /// </summary>
        public SequenceCreationSettings GetSourceDeviceFromEmulatorBasedOnName(string name)
        {
            // The folders are read from disk only when the list is empty. Otherwise the existing
            // list is used, so folders added on disk after the last read are not seen.
            if (cmbSourceDevicesFromEmulator.Items.Count == 0)
            {
                ReadEmulatorSourceFolder();
            }

            for (int iItems = 0; iItems < cmbSourceDevicesFromEmulator.Items.Count; iItems++)
            {
                if (cmbSourceDevicesFromEmulator.Items[iItems].ToString() == name)
                {
                    // The name is matched as a substring of each full path, and the first path
                    // containing it is loaded. For example "Dev" would match a folder named "Dev2"
                    // if that folder came first.
                    foreach (string folderName in PortAsSourceEmulatorFolders)
                    {
                        if (folderName.Contains(name))
                        {
                            LoadEmulatorPDOs(folderName, EmulatorMode.Source);
                            break;
                        }
                    }
                    // The PDO list box is added to here without being cleared first.
                    PopulateSourceEmulatorDevicesIntoListbox();

                    return new SequenceCreationSettings()
                    {
                        PortAsSourceEmulatorSelectedDevice = name,
                        PortAsSourceEmulatorAcceptedPDOs = AcceptedPDOs,
                        PortAsSourceEmulatorSinkCaps = sinkCaps,
                        PortAsSourceEmulatorVDMSource = VDM
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// Sink version of the by-name lookup. Its result carries the accepted PDOs, sink caps,
        /// sink PDO list and VDM, but not the device name or a duration.
        /// </summary>
        public SequenceCreationSettings GetSinkDeviceFromEmulatorBasedOnName(string name)
        {
            if (cmbSinkDevicesFromEmulator.Items.Count == 0)
            {
                ReadEmulatorSinkFolder();
            }

            for (int iItems = 0; iItems < cmbSinkDevicesFromEmulator.Items.Count; iItems++)
            {
                if (cmbSinkDevicesFromEmulator.Items[iItems].ToString() == name)
                {
                    foreach (string folderName in PortAsSinkEmulatorFolders)
                    {
                        if (folderName.Contains(name))
                        {
                            LoadEmulatorPDOs(folderName, EmulatorMode.Sink);
                            break;
                        }
                    }
                    PopulateSinkEmulatorDevicesIntoListbox();

                    return new SequenceCreationSettings()
                    {
                        PortAsSinkEmulatorAcceptedPDOs = AcceptedPDOs,
                        PortAsSinkEmulatorSinkCaps = sinkCaps,
                        PortAsSinkEmulatorSinkPDOs = SinkPDOs,
                        PortAsSinkEmulatorVDMSource = VDM
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// Reloads the chosen source device and lists its PDOs. Errors are logged instead of
        /// thrown, and the cursor is reset to the arrow on both paths.
        /// </summary>
        private void cmbSourceDevicesFromEmulator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                listboxSourceDevicesFromEmulatorPDO.Items.Clear();
                Mouse.OverrideCursor = Cursors.Wait;

                // The selection is null while the combo box is being emptied or before any device
                // exists. Then only the PDO list is cleared.
                if (cmbSourceDevicesFromEmulator.SelectedItem != null)
                {
                    string folderToRead = cmbSourceDevicesFromEmulator.SelectedItem.ToString();

                    foreach (string folderName in PortAsSourceEmulatorFolders)
                    {
                        if (folderName.Contains(folderToRead))
                        {
                            LoadEmulatorPDOs(folderName, EmulatorMode.Source);
                            break;
                        }
                    }
                    PopulateSourceEmulatorDevicesIntoListbox();
                }

                Mouse.OverrideCursor = Cursors.Arrow;
            }
            catch (Exception exc)
            {
                Logger.WriteLog(GetType().Name,
                    "cmbSourceDevicesFromEmulator_SelectionChanged(object sender, SelectionChangedEventArgs e)", exc.Message);
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Lists the accepted PDOs as text, numbered by their position in AcceptedPDOs. Only FIXED
        /// and PPS entries produce a line.
        /// </summary>
        private void PopulateSourceEmulatorDevicesIntoListbox()
        {
            int iPDOCount = 1;

            if (AcceptedPDOs.Count != 0)
            {
                foreach (var aPDO in AcceptedPDOs)
                {

                    // A fixed PDO of 5 V, 3 A with OCP 3.3 is shown as "PDO#1: 5V 3A : OCP 3.3A".
                    if (aPDO.PowerSupplyType == PowerSupplyType.FIXED)
                        listboxSourceDevicesFromEmulatorPDO.Items.Add("PDO#" + iPDOCount.ToString()
                            + ": " + aPDO.Voltage.ToString() + "V " + aPDO.Current.ToString()
                            + "A : " + "OCP " + aPDO.OCP.ToString() + "A");

                    // A PPS PDO shows its voltage range instead, for example "PDO#2: (3.3 ~ 11)V
                    // 3A : OCP 3.3A".
                    if (aPDO.PowerSupplyType == PowerSupplyType.PPS)
                        listboxSourceDevicesFromEmulatorPDO.Items.Add("PDO#" + iPDOCount.ToString()
                            + ": " + "(" + aPDO.MinVoltage.ToString() + " ~ " + aPDO.MaxVoltage.ToString() + ")V "
                            + aPDO.Current.ToString()
                            + "A : " + "OCP " + aPDO.OCP.ToString() + "A");

                    // The counter advances for every entry, including ones of another type that
                    // printed nothing, so numbers always match list positions.
                    iPDOCount += 1;
                }
            }
        }

        private void cmbSinkDevicesFromEmulator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                listboxSinkDevicesFromEmulatorPDO.Items.Clear();
                Mouse.OverrideCursor = Cursors.Wait;

                if (cmbSinkDevicesFromEmulator.SelectedItem != null)
                {
                    string folderToRead = cmbSinkDevicesFromEmulator.SelectedItem.ToString();

                    foreach (string folderName in PortAsSinkEmulatorFolders)
                    {
                        if (folderName.Contains(folderToRead))
                        {
                            LoadEmulatorPDOs(folderName, EmulatorMode.Sink);
                            break;
                        }
                    }
                    PopulateSinkEmulatorDevicesIntoListbox();
                }

                Mouse.OverrideCursor = Cursors.Arrow;
            }
            catch (Exception exc)
            {
                Logger.WriteLog(GetType().Name,
                    "cmbSinkDevicesFromEmulator_SelectionChanged(object sender, SelectionChangedEventArgs e)", exc.Message);
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Lists the sink-mode accepted PDOs with the voltage rounded to a whole number. 9.04 V and
        /// 3 A become "PDO#1: 9 V 3 A". Math.Round rounds halves to even, so 20.5 gives 20.
        /// </summary>
        private void PopulateSinkEmulatorDevicesIntoListbox()
        {
            if (AcceptedPDOs.Count != 0)
            {
                for (int i = 0; i < AcceptedPDOs.Count; i++)
                {
                    listboxSinkDevicesFromEmulatorPDO.Items.Add("PDO#" + (i + 1).ToString() + ": " +
                        Math.Round((AcceptedPDOs[i].Voltage)).ToString() + " V " +
                        AcceptedPDOs[i].Current.ToString() + " A");
                }
            }
        }

        /// <summary>
        /// Loads one device folder. It reads the VIF file into sinkCaps and VDM, then decodes the
        /// HTML file into AcceptedPDOs (and SinkPDOs for sink mode). All of these results are
        /// written to the shared fields rather than returned.
        /// </summary>
        private void LoadEmulatorPDOs(string directoryPath, EmulatorMode mode)
        {
            try
            {
                string VIFPath = "";
                string htmlFilePath = "";
                string[] filePaths = Directory.GetFiles(directoryPath);

                foreach (var file in filePaths)
                {
                    // File names are matched by substring. If several files match, the last one
                    // listed wins.
                    if (file.Contains("VIF.txt"))
                        VIFPath = file;

                    if (file.Contains(".BRIVATRACryptHTML"))
                        htmlFilePath = file;
                }

                // sinkCaps and VDM are assigned before the HTML is decoded. If decoding throws,
                // they already hold the new device's data while AcceptedPDOs still holds the
                // previous device's.
                VIFInfo objVIF = GetVIFDetails(VIFPath);
                sinkCaps = GetSinkCaps(objVIF);
                VDM = GetVDMDiscoverID(objVIF);

                if (mode == EmulatorMode.Source)
                {
                    SourceEmulator(htmlFilePath);
                }
                else
                {
                    SinkEmulator(htmlFilePath);
                }  
            }
            catch (Exception exc)
            {
                Logger.WriteLog(GetType().Name, "LoadEmulatorPDOs(string directoryPath)", exc.Message);
            }

        }

        /// <summary>
        /// Resets a new VIF object, then tries to read the file. A read failure is logged and the
        /// reset object is still returned, so callers always get an object to query.
        /// </summary>
        private VIFInfo GetVIFDetails(string strFilePath)
        {
            VIFInfo objVif = new VIFInfo();
            objVif.Reset_VIFInfo();
            try
            {
                objVif.ReadVIFFile(strFilePath);
            }
            catch (Exception exc)
            {
                Logger.WriteLog(this.GetType().Name, "GetVIFDetails(string strFilePath)", exc.Message);
            }

            return objVif;
        }

        #region GET_CAPS and VDM

        /// <summary>
        /// Builds a sink capability message from the VIF's sink PDOs. It adds only fixed-supply
        /// entries, in VIF order, and skips every other supply type.
        /// </summary>
        private SinkCapability GetSinkCaps(VIFInfo objVIF)
        {
            SinkCapability objSinkCap = new SinkCapability();

            for (int i = 0; i < objVIF.ListSinkPDO.Count; i++)
            {
                SINK_PDO SinkPDO = objVIF.ListSinkPDO[i];
                // Casting to uint truncates. For example 9 V gives 9*1000/50 = 180 and 3 A gives
                // 300, while 4.99 V gives 99.8, stored as 99.
                uint uVoltage = (uint)(SinkPDO.Voltage.DecValue * 1000 / 50);             //convert to units of 50mV
                uint uCurrent = (uint)(SinkPDO.OpCurrent.DecValue * 1000 / 10);           // convert to units of 10mA
                if (SinkPDO.Supply_Type == PowerSupplyType.FIXED)
                {
                    objSinkCap.AddFixedSupply(uVoltage, uCurrent);
                }
            }
            return objSinkCap;
        }

        /// <summary>
        /// Builds the discover-identity VDM from VIF fields. It adds the structured header, the ID
        /// header VDO, the cert stat VDO and the product VDO in that order.
        /// </summary>
        private VendorDefinedMessage GetVDMDiscoverID(VIFInfo objVIF)
        {
            VendorDefinedMessage vdmDiscID = new VendorDefinedMessage();
            SelectStatus selectUSPDor = objVIF.GetVIFselectStatus(PDVendorInfoFields.USBPDBitField);
            // The version field passed to the header is 1 by default and 2 when the VIF marks the
            // USB PD bit field as unchecked or unsupported.
            uint uUSBPDor = 1u;
            if (selectUSPDor == SelectStatus.UNCHECKED_UNSUPPORTED)
                uUSBPDor = 2u;
            //Get Vendor ID
            VIFElement VIF_VendorID = objVIF.GetVIFValueFromElement(PDVendorInfoFields.VendorPortConExit1);       //bit{0-15} : Vendor ID of the Entity in the Port
            VIFElement VIF_ProductPage = objVIF.GetVIFValueFromElement(PDVendorInfoFields.ProductPage);
            VIFElement VIF_ProductType = objVIF.GetVIFValueFromElement(PDVendorInfoFields.ProductType);
            VIFElement VIF_Modal = objVIF.GetVIFValueFromElement(PDVendorInfoFields.ModalOp);
            bool bModal = false;
            if (VIF_Modal.VIFSpecValue == 1)
                bModal = true;
            VIFElement VIFcert = objVIF.GetVIFValueFromElement(PDVendorInfoFields.CertStat);
            VIFElement VIFping = objVIF.GetVIFValueFromElement(PDVendorInfoFields.VendorPortConenct1);
            VIFElement VIF_Adapter_VID_Present = objVIF.GetVIFValueFromElement(PDVendorInfoFields.VL_VID_Present);
            VIFElement VIF_Product_PID = objVIF.GetVIFValueFromElement(PDVendorInfoFields.ADP_ProductID);
            VIFElement VIF_Product_VID = objVIF.GetVIFValueFromElement(PDVendorInfoFields.ADP_VendorID);

            bool bAdapter_VID_Present = false;
            // The fifth ID-header argument comes from the element read into VIFping, and the sixth
            // from the element read into VIF_Adapter_VID_Present. Each flag is true only when its
            // element's value is exactly 1.
            if (VIFping.VIFSpecValue == 1)
                bAdapter_VID_Present = true;

            bool bSrcOrSinkAmA = false;
            if (VIF_Adapter_VID_Present.VIFSpecValue == 1)
                bSrcOrSinkAmA = true;

            vdmDiscID.AddStructuredVDMHeader(1, uUSBPDor, 0, 1, 0xFF00, 1);
            vdmDiscID.AddID_HeaderVDO((uint)VIF_VendorID.VIFSpecValue, (uint)VIF_ProductPage.VIFSpecValue, (uint)VIF_ProductType.VIFSpecValue, bModal, bAdapter_VID_Present, bSrcOrSinkAmA);
            vdmDiscID.AddCertStatVDO((uint)VIFcert.VIFSpecValue);
            vdmDiscID.AddProductVDO((uint)VIF_Product_VID.VIFSpecValue, (uint)VIF_Product_PID.VIFSpecValue);
            return vdmDiscID;
        }

        #endregion

        /// <summary>
        /// Source mode takes the decoded source rows as AcceptedPDOs without filtering. SinkPDOs is
        /// left as it was.
        /// </summary>
        private void SourceEmulator(string htmlFilePath)
        {
            AcceptedPDOs = new List<HTML_TableValues>();
         
            AcceptedPDOs = mHTMLDecode.InitSourceDecoding(htmlFilePath);
        }

        /// <summary>
        /// Sink mode keeps at most one row per SinkCaps value, and only when the measured voltage
        /// is strictly within 10 percent of it. It then numbers the kept rows from 1 as fixed
        /// entries in SinkPDOs.
        /// </summary>
        private void SinkEmulator(string htmlFilePath)
        {
            AcceptedPDOs = new List<HTML_TableValues>();
            SinkPDOs = new List<PsTestSelection>();

            List<HTML_TableValues> mPPDValues = new List<HTML_TableValues>();
            mPPDValues = mHTMLDecode.InitSinkDecoding(htmlFilePath);

            foreach (HTML_TableValues @value in mPPDValues)
            {
                int mSinkCap = @value.SinkCaps;
                double mVoltage = @value.Voltage;
                double mCurrent = @value.Current;

                // For SinkCaps 9 the window is 8.1 to 9.9 V, so 9.05 V is kept and 10 V is
                // dropped. A SinkCaps of 0 gives an empty window that rejects every row.
                double mMinThreshold = mSinkCap - (mSinkCap * 0.1);
                double mMaxThreshold = mSinkCap + (mSinkCap * 0.1);

                if (mVoltage < mMaxThreshold && mVoltage > mMinThreshold)
                {
                    bool bAlreadyAccepted = false;
                    // The first row accepted for a given SinkCaps value wins, and later rows with
                    // the same value are skipped.
                    foreach (HTML_TableValues values in AcceptedPDOs)
                    {
                        if (values.SinkCaps == mSinkCap)
                        {
                            bAlreadyAccepted = true;
                            break;
                        }
                    }

                    if (bAlreadyAccepted)
                        continue;

                    AcceptedPDOs.Add(new HTML_TableValues(mSinkCap, mVoltage, mCurrent, 0, PowerSupplyType.FIXED));
                }
            }

            // SinkPDOs mirrors AcceptedPDOs one to one, with index and PsIndex both equal to the
            // position plus 1.
            for (int i = 0; i < AcceptedPDOs.Count; i++)
            {
                PsTestSelection newPS = new PsTestSelection(i + 1, true);
                newPS.Voltage = AcceptedPDOs[i].Voltage;
                newPS.Current = AcceptedPDOs[i].Current;
                newPS.PsIndex = i + 1;
                newPS.supplytype = PowerSupplyType.FIXED;
                SinkPDOs.Add(newPS);
            }

        }

        /// <summary>
        /// Ensures the root folder exists, stores the full subfolder paths in the field for this
        /// mode, and returns just the folder names. A missing root is created, so the first run
        /// gives an empty list. On an exception the error is logged and null is returned.
        /// </summary>
        private List<string> GetEmulatorFolderDetails(string path, EmulatorMode mode)
        {
            List<string> folderNames = null;
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                if (mode == EmulatorMode.Source)
                {
                    // The stored full paths are what the selection handlers later search. They are
                    // replaced on every call for this mode.
                    PortAsSourceEmulatorFolders = Directory.GetDirectories(path, "*").ToList();
                    folderNames = GetFolderNames(PortAsSourceEmulatorFolders);
                }
                else
                {
                    PortAsSinkEmulatorFolders = Directory.GetDirectories(path, "*").ToList();
                    folderNames = GetFolderNames(PortAsSinkEmulatorFolders);
                }
                
            }
            catch (Exception exc)
            {
                Logger.WriteLog(GetType().Name, "GetFolderDetails(string path)", exc.Message);
            }

            return folderNames;
        }

        /// <summary>
        /// Keeps only the text after the last backslash of each path, in the same order as the
        /// input.
        /// </summary>
        private List<string> GetFolderNames(List<string> directories)
        {
            List<string> folderNames = new List<string>();

            for (int i = 0; i < directories.Count; i++)
            {
                // GetDirectories returns paths without a trailing separator, so "...\Sink
                // Devices\Charger" yields "Charger".
                string[] splitFolder = directories[i].Split('\\');
                folderNames.Add(splitFolder[splitFolder.Length - 1]);
            }

            return folderNames;
        }

        /// <summary>
        /// Passes the sink-emulator PDO list box to a new modal dialog, which is filled from it and
        /// shown until the user closes it.
        /// </summary>
        private void btnCheckEligiblePDOs_Click(object sender, RoutedEventArgs e)
        {
            EligiblePDODialog eligiblePDODialog = new EligiblePDODialog();
            eligiblePDODialog.FillListboxPDOs(listboxSinkDevicesFromEmulatorPDO);
            eligiblePDODialog.ShowDialog();
        }

        #endregion

        /// <summary>
        /// Opens a modal dialog for one update step. The entry is appended to the shared list only
        /// when the dialog returns true, so cancelling adds nothing.
        /// </summary>
        private void btnPortAsSinkUpdatePDOPPS_Click(object sender, RoutedEventArgs e)
        {
            UpdatePDOPPSDialog dialog = new UpdatePDOPPSDialog();
            dialog.ShowDialog();
            
            if (dialog.DialogResult == true)
            {
                UpdatePDOPPS item = new UpdatePDOPPS();
                item.PDOChoice = dialog.PDOChoice;
                item.TimeDuration = dialog.TestDuration;
                item.PreferredVbusCurrent = dialog.PreferredVbusCurrent;
                item.PPSVoltage = dialog.PPSVoltage;
                updatePDOPPSList.Add(item);
            }
        }

        /// <summary>
        /// Emulator variant of the update step. The PPS input is hidden and PPSVoltage is not set
        /// on the new entry.
        /// </summary>
        private void btnPortAsSinkEmulatorUpdatePDOPPS_Click(object sender, RoutedEventArgs e)
        {
            UpdatePDOPPSDialog dialog = new UpdatePDOPPSDialog();
            dialog.HidePPS();
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                UpdatePDOPPS item = new UpdatePDOPPS();
                item.PDOChoice = dialog.PDOChoice;
                item.TimeDuration = dialog.TestDuration;
                item.PreferredVbusCurrent = dialog.PreferredVbusCurrent;
                updatePDOPPSList.Add(item);
            }
        }

        /// <summary>
        /// The list box shows the collection in its own order, so the selected index is also the
        /// index to remove. -1 means nothing is selected.
        /// </summary>
        private void btnPortAsSinkDeletePDOPPS_Click(object sender, RoutedEventArgs e)
        {
            if (listboxPortAsSinkUpdatePDOPPS.SelectedIndex != -1)
            { 
                updatePDOPPSList.RemoveAt(listboxPortAsSinkUpdatePDOPPS.SelectedIndex);
            }

        }

        /// <summary>
        /// Removes from the same shared collection, so the entry also disappears from the plain
        /// sink panel's list.
        /// </summary>
        private void btnPortAsSinkEmulatorDeletePDOPPS_Click(object sender, RoutedEventArgs e)
        {
            if (listboxPortAsSinkEmulatorUpdatePDOPPS.SelectedIndex != -1)
            {
                updatePDOPPSList.RemoveAt(listboxPortAsSinkEmulatorUpdatePDOPPS.SelectedIndex);
            }
        }
    }
}
