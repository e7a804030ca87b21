/*
 * Starts and stops test runs on the two controller ports of the main window, together with the
 * external equipment whose controls sit in each port's graph panel. A play button opens a
 * PlayButtonDialog, fills it with the runtimes found in that panel's equipment controls, and
 * routes the tag of the chosen button to one of these actions: a single-port run, a run of the
 * port plus its equipment, a timed run, a stop-all, or a per-equipment toggle. RunPort2 prepares
 * the controller, chart and UI for port 2, then dispatches on the test type chosen in cboPort2 and
 * runs the longer tests on a worker thread. Equipment is matched to a port by FormDisplay: 0 for
 * port 1 and 1 for port 2. The attach button's caption "Stop Port N" is the shared sign that a
 * port is running.
 */
using SelvaDex;
using BeltaRex;
using HtmlAgilityPack;
using System;
using System.Windows;
using System.Windows.Controls;
using TestCaseHelper;

namespace PowerApp
{
    public partial class MainWindow : Window
    {
        //Stop all port from context menu
        private void StopAllFromPort1()
        {
            // Any exception below is logged and ends the rest of the loop, so equipment later in
            // the panel is not stopped. This includes the null runtime that results when a
            // control's Tag is not of the expected runtime type.
            try
            {
                // Port 1's report is reset before StopTestPort1 stops the port itself.
                // StopAllFromPort2 follows the same order with Report2.
                Report1.ResetReport(1, 2);
                StopTestPort1();

                // Only runtimes with FormDisplay 0 are stopped here; port 2 uses FormDisplay 1. A
                // runtime is stopped only when it is connected and already started, so idle or
                // offline equipment is left alone. Children of any other type are skipped.
                foreach (object ctrl in PortOneGraphPointsPanel.Children)
                {
                    // Types are compared exactly, so a subclass of a listed control matches no
                    // branch.
                    if (ctrl.GetType() == typeof(ExternalEquipment.FLIR.usrFLIRControl))
                    {
                        ExternalEquipment.FLIR.FLIRRuntime runtime = (ctrl as ExternalEquipment.FLIR.usrFLIRControl).Tag as ExternalEquipment.FLIR.FLIRRuntime;
                        // FormDisplay is tested first, and && short-circuits, so equipment of the
                        // other port is never asked for its connection status.
                        if (runtime.FormDisplay == 0 && runtime.GetEquipmentConnectionStatus() && runtime.IsStart)
                            runtime.StopRun();
                    }
                    else if (ctrl.GetType() == typeof(ExternalEquipment.ModularStream.usrModularStreamControl))
                    {
                        ExternalEquipment.ModularStream.ModularStreamRuntime runtime = (ctrl as ExternalEquipment.ModularStream.usrModularStreamControl).Tag as ExternalEquipment.ModularStream.ModularStreamRuntime;
                        if (runtime.FormDisplay == 0 && runtime.GetEquipmentConnectionStatus() && runtime.IsStart)
                            runtime.StopRun();
                    }
                    else if (ctrl.GetType() == typeof(ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl))
                    {
                        ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime runtime = (ctrl as ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl).Tag as ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime;
                        // The two battery monitor runtimes use isEnabled and isStart in place of
                        // the connection check and IsStart used by the other types.
                        if (runtime.FormDisplay == 0 && runtime.isEnabled && runtime.isStart)
                            runtime.StopRun();
                    }
                    else if (ctrl.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5))
                    {
                        ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5 runtime = (ctrl as ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5).Tag as ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5;
                        if (runtime.FormDisplay == 0 && runtime.isEnabled && runtime.isStart)
                            runtime.StopRun();
                    }
                    else if (ctrl.GetType() == typeof(ExternalEquipment.APE7100.usrInstekAPE7100Control))
                    {
                        ExternalEquipment.APE7100.InstekAPE7100Runtime runtime = (ctrl as ExternalEquipment.APE7100.usrInstekAPE7100Control).Tag as ExternalEquipment.APE7100.InstekAPE7100Runtime;
                        if (runtime.FormDisplay == 0 && runtime.GetEquipmentConnectionStatus() && runtime.IsStart)
                            runtime.StopRun();
                    }
                    else if (ctrl.GetType() == typeof(ExternalEquipment.GPM8213.usrInstekGPM8213Control))
                    {
                        ExternalEquipment.GPM8213.InstekGPM8213Runtime runtime = (ctrl as ExternalEquipment.GPM8213.usrInstekGPM8213Control).Tag as ExternalEquipment.GPM8213.InstekGPM8213Runtime;
                        if (runtime.FormDisplay == 0 && runtime.GetEquipmentConnectionStatus() && runtime.IsStart)
                            runtime.StopRun();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "StopAllFromPort1()", ex.Message);
            }
        }

        //Main play from port buttons
        public void btnStartStopTest1_Click(object sender, RoutedEventArgs e)
        {
            // EPR mode counts as active when either bC2EPRMode is set or the enable radio button
            // is checked. In that mode only indices 0 and 1 of cboPort1 may run. Index 2, for
            // example, shows the message and returns before any dialog opens.
            if (bC2EPRMode || rdoEPRModeEnabled.IsChecked == true)
            {
                if (cboPort1.SelectedIndex > 1)
                {
                    MessageBox.Show(@"Only Port As Source/Sink test are allowed in EPR mode for now", "Test Mode Not Allowed", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }

            // The dialog gets a zero-based port index (0 here, 1 for port 2) and whether the port
            // is running, judged by the attach button's caption.
            PlayButtonDialog dialog = new PlayButtonDialog();
            dialog.SetPort(0, btnAttach1.Content.ToString() == "Stop Port 1");

            // abc collects, in panel order, the runtime held in the Tag of each recognised
            // equipment control in port 1's panel, for the dialog's options.
            System.Collections.Generic.List<ExternalEquipment.PowerAppEquipmentBase> abc = new System.Collections.Generic.List<ExternalEquipment.PowerAppEquipmentBase>();

            foreach (object ctrl in PortOneGraphPointsPanel.Children)
            {
                // The same exact type match as in StopAllFromPort1. Here the Tag is read as the
                // common base type, so every runtime is added whatever its concrete class. A Tag
                // of another type adds null.
                if (ctrl.GetType() == typeof(ExternalEquipment.FLIR.usrFLIRControl))
                {
                    ExternalEquipment.PowerAppEquipmentBase runtime = (ctrl as ExternalEquipment.FLIR.usrFLIRControl).Tag as ExternalEquipment.PowerAppEquipmentBase;
                    abc.Add(runtime);
                }
                else if (ctrl.GetType() == typeof(ExternalEquipment.ModularStream.usrModularStreamControl))
                {
                    ExternalEquipment.PowerAppEquipmentBase runtime = (ctrl as ExternalEquipment.ModularStream.usrModularStreamControl).Tag as ExternalEquipment.PowerAppEquipmentBase;
                    abc.Add(runtime);
                }
                else if (ctrl.GetType() == typeof(ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl))
                {
                    ExternalEquipment.PowerAppEquipmentBase runtime = (ctrl as ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl).Tag as ExternalEquipment.PowerAppEquipmentBase;
                    abc.Add(runtime);
                }
                else if (ctrl.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5))
                {
                    ExternalEquipment.PowerAppEquipmentBase runtime = (ctrl as ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5).Tag as ExternalEquipment.PowerAppEquipmentBase;
                    abc.Add(runtime);
                }
                else if (ctrl.GetType() == typeof(ExternalEquipment.APE7100.usrInstekAPE7100Control))
                {
                    ExternalEquipment.PowerAppEquipmentBase runtime = (ctrl as ExternalEquipment.APE7100.usrInstekAPE7100Control).Tag as ExternalEquipment.PowerAppEquipmentBase;
                    abc.Add(runtime);
                }
                else if (ctrl.GetType() == typeof(ExternalEquipment.GPM8213.usrInstekGPM8213Control))
                {
                    ExternalEquipment.PowerAppEquipmentBase runtime = (ctrl as ExternalEquipment.GPM8213.usrInstekGPM8213Control).Tag as ExternalEquipment.PowerAppEquipmentBase;
                    abc.Add(runtime);
                }
            }
            dialog.PopulatePanelOfOptions(abc);

            // ShowDialog blocks until the dialog closes. Only a DialogResult of true leads to an
            // action, and ButtonTag selects which one.
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                if (dialog.ButtonTag == "PlayPort1")
                {
                    // Port one's settings are disabled before RunPort1, as btnAttach1_Click also
                    // does.
                    PowerApp.MainSettings.MainSettings.DisablePortOneConfig();
                    RunPort1();
                }
                else if (dialog.ButtonTag == "PlayAllPort1")
                {
                    // Starts the port test and the port's equipment together, with no timer.
                    RunAllFromPort1();
                }
                else if (dialog.ButtonTag == "PlayAllUntilPort1")
                {
                    // Cancelling the timer dialog changes nothing. On confirm, the duration is
                    // stored, the main timer started and the run begun. Only then is
                    // bStoppedPort1RunTimer cleared, which lets StopTestPort1 stop this timer
                    // later.
                    Controls.PortTimerDialog dialog1 = new Controls.PortTimerDialog();
                    if (dialog1.ShowDialog() == true)
                    {
                        Port1TestRunTimer.TimerDuration = dialog1.TimerDuration;
                        Port1MainTestRunTimer.Start();
                        RunAllFromPort1();
                        bStoppedPort1RunTimer = false;
                    }
                }
                else if (dialog.ButtonTag == "StopPort1")
                {
                    // The StopPort1 tag takes the same two calls as PlayPort1.
                    PowerApp.MainSettings.MainSettings.DisablePortOneConfig();
                    RunPort1();
                }
                else if (dialog.ButtonTag == "StopAllPort1")
                {
                    StopAllFromPort1();
                }
                else
                {
                    // Any tag not matched above is passed unchanged to ToggleSpecificPortOne.
                    ToggleSpecificPortOne(dialog.ButtonTag);
                }
            }
        }

        /// <summary>
        /// Port 2 twin of btnStartStopTest1_Click. It runs the same EPR check against cboPort2,
        /// uses port index 1 and PortTwoGraphPointsPanel, and routes to the Port2 tags, timers and
        /// run methods.
        /// </summary>
        public void btnStartStopTest2_Click(object sender, RoutedEventArgs e)
        {
            if (bC2EPRMode || rdoEPRModeEnabled.IsChecked == true)
            {
                if (cboPort2.SelectedIndex > 1)
                {
                    MessageBox.Show(@"Only Port As Source/Sink test are allowed in EPR mode for now", "Test Mode Not Allowed", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }

            PlayButtonDialog dialog = new PlayButtonDialog();
            dialog.SetPort(1, btnAttach2.Content.ToString() == "Stop Port 2");


            System.Collections.Generic.List<ExternalEquipment.PowerAppEquipmentBase> abc = new System.Collections.Generic.List<ExternalEquipment.PowerAppEquipmentBase>();

            // Collects port 2's equipment runtimes the same way the port 1 handler does.
            foreach (object ctrl in PortTwoGraphPointsPanel.Children)
            {
                if (ctrl.GetType() == typeof(ExternalEquipment.FLIR.usrFLIRControl))
                {
                    ExternalEquipment.PowerAppEquipmentBase runtime = (ctrl as ExternalEquipment.FLIR.usrFLIRControl).Tag as ExternalEquipment.PowerAppEquipmentBase;
                    abc.Add(runtime);
                }
                else if (ctrl.GetType() == typeof(ExternalEquipment.ModularStream.usrModularStreamControl))
                {
                    ExternalEquipment.PowerAppEquipmentBase runtime = (ctrl as ExternalEquipment.ModularStream.usrModularStreamControl).Tag as ExternalEquipment.PowerAppEquipmentBase;
                    abc.Add(runtime);
                }
                else if (ctrl.GetType() == typeof(ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl))
                {
                    ExternalEquipment.PowerAppEquipmentBase runtime = (ctrl as ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl).Tag as ExternalEquipment.PowerAppEquipmentBase;
                    abc.Add(runtime);
                }
                else if (ctrl.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5))
                {
                    ExternalEquipment.PowerAppEquipmentBase runtime = (ctrl as ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5).Tag as ExternalEquipment.PowerAppEquipmentBase;
                    abc.Add(runtime);
                }
                else if (ctrl.GetType() == typeof(ExternalEquipment.APE7100.usrInstekAPE7100Control))
                {
                    ExternalEquipment.PowerAppEquipmentBase runtime = (ctrl as ExternalEquipment.APE7100.usrInstekAPE7100Control).Tag as ExternalEquipment.PowerAppEquipmentBase;
                    abc.Add(runtime);
                }
                else if (ctrl.GetType() == typeof(ExternalEquipment.GPM8213.usrInstekGPM8213Control))
                {
                    ExternalEquipment.PowerAppEquipmentBase runtime = (ctrl as ExternalEquipment.GPM8213.usrInstekGPM8213Control).Tag as ExternalEquipment.PowerAppEquipmentBase;
                    abc.Add(runtime);
                }
            }
            dialog.PopulatePanelOfOptions(abc);

            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                if (dialog.ButtonTag == "PlayPort2")
                {
                    PowerApp.MainSettings.MainSettings.DisablePortTwoConfig();
                    RunPort2();
                }
                else if (dialog.ButtonTag == "PlayAllPort2")
                {
                    RunAllFromPort2();
                }
                else if (dialog.ButtonTag == "PlayAllUntilPort2")
                {
                    Controls.PortTimerDialog dialog1 = new Controls.PortTimerDialog();
                    if (dialog1.ShowDialog() == true)
                    {
                        Port2TestRunTimer.TimerDuration = dialog1.TimerDuration;
                        Port2MainTestRunTimer.Start();
                        // Dispatcher.Invoke called on the UI thread, as in this click handler,
                        // runs the delegate at once. RunAllFromPort2 therefore finishes before
                        // bStoppedPort2RunTimer is cleared, the same order port 1 keeps without
                        // Invoke.
                        Dispatcher.Invoke(new Action(() => RunAllFromPort2()));
                        bStoppedPort2RunTimer = false;
                    }
                }
                else if (dialog.ButtonTag == "StopPort2")
                {
                    // StopPort2 reaches RunPort2 with bStandardPlayCall true. When btnAttach2
                    // reads "Stop Port 2", RunPort2 resets the report, calls StopTestPort2 and
                    // returns, so this acts as a stop.
                    PowerApp.MainSettings.MainSettings.DisablePortTwoConfig();
                    RunPort2();
                }
                else if (dialog.ButtonTag == "StopAllPort2")
                {
                    StopAllFromPort2();
                }
                else
                {
                    ToggleSpecificPortTwo(dialog.ButtonTag);
                }
            }
        }

        //Stop Test for port1 on main window
        public void StopTestPort1()
        {
            // Returns port 1 to idle: the source-cap update flag is raised, Detach1 is called with
            // true, and the source-test and VBUS flags are cleared.
            blnUpdateSourceCap_Port1 = true;
            Detach1(true);

            sourceTest1 = false;
            setVbusVal1 = false;

            // The sub button is hidden and its Tag emptied so no update action from the previous
            // run stays on it.
            btnSub1.Visibility = Visibility.Hidden;
            btnSub1.Tag = "";

            // Only selections 0 and 10 call C2.Detach for Port1; every other index skips this
            // call.
            switch (cboPort1.SelectedIndex)
            {
                case 0: // Source
                case 10:
                    C2.Detach(ControllerPort.Port1);
                    break;
            }

            // The run timer is stopped only while bStoppedPort1RunTimer is false. The play-until
            // paths clear that flag right after starting the timer.
            if (!bStoppedPort1RunTimer)
            {
                Port1MainTestRunTimerStop();
            }
            // Re-enabling the settings comes last, after the detach and timer steps, and undoes
            // DisablePortOneConfig from the play paths.
            MainSettings.MainSettings.EnablePortOneConfig();
        }

        private void btnPlayAllPort1ContextMenu_Click(object sender, RoutedEventArgs e)
        {
            RunAllFromPort1();
        }

        private void btnStopAllPort1ContextMenu_Click(object sender, RoutedEventArgs e)
        {
            StopAllFromPort1();
        }

        private void btnPlayAllUntilPort1ContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // Context-menu form of the PlayAllUntilPort1 choice. It keeps the same order:
            // duration, timer start, run, then flag reset.
            Controls.PortTimerDialog dialog = new Controls.PortTimerDialog();
            if (dialog.ShowDialog() == true)
            {
                Port1TestRunTimer.TimerDuration = dialog.TimerDuration;
                Port1MainTestRunTimer.Start();
                RunAllFromPort1();
                bStoppedPort1RunTimer = false;
            }
        }

        /// <summary>
        /// Starts a test on port 2 according to cboPort2. On a standard play call while the port is
        /// running, it stops the port instead. Passing false skips that check and goes straight to
        /// the start sequence.
        /// </summary>
        private void RunPort2(bool bStandardPlayCall = true)
        {
            try
            {
                // IsAttach2 is set before the stop check, so it is also true on the stop path.
                IsAttach2 = true;
                if (bStandardPlayCall)
                {
                    if (btnAttach2.Content.ToString() == "Stop Port 2")
                    {
                        Report2.ResetReport(2, 2);
                        StopTestPort2();
                        return;
                    }
                }

                // If the report is still being written, the abort flag is set and the thread
                // blocks for a fixed 2000 ms before per-run data is cleared. Called from a click,
                // this holds the window for that time.
                if (Report2.isWritingToFile)
                {
                    Report2.isAbortCalled = true;
                    System.Threading.Thread.Sleep(2000);
                }
                // Per-run data for port 2 is cleared in steps: the PD states here, then the chart,
                // IV points and message lists below.
                Port2PDStateList.Clear();
                // The stream is started only when not yet running. If bC2EPRModel is set, the EPR
                // controller configuration is applied to Port2 first.
                if (!HasStreamStarted)
                {
                    if (bC2EPRModel)
                    {
                        C2.SetControllerConfiguration(ControllerConfigEnum.C2_EPR_EnableEPR, ControllerPort.Port2);
                    }

                    StartStream();
                }
                // The cable is set, port 2 detached and a 100 ms pause taken before the EPR mode
                // is set, so each run begins from a detached port.
                SetCablePort2();
                C2.Detach(ControllerPort.Port2);
                System.Threading.Thread.Sleep(100);

                // With bC2EPRMode, EPR mode is turned on with the CAP action. Otherwise it is
                // turned off only when bC2EPRModel is set. With neither flag, no EPR call is made.
                if (bC2EPRMode)
                {
                    C2.SetEPRMode(true, ControllerPort.Port2);
                    C2.SetEPRActionConfiguration(EPRConfig.CAP, ControllerPort.Port2);
                }
                else
                {
                    if (bC2EPRModel)
                    {
                        C2.SetEPRMode(false, ControllerPort.Port2);
                    }
                }

                // The chart offset is the current local time in milliseconds since
                // DateTime.MinValue. A run started one second after another gets an offset 1000
                // larger.
                double DeKa_TimeOffset = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                chrt2.CurrentTimebase_Offset = DeKa_TimeOffset;

                sourceTest2 = false;
                setVbusVal2 = false;

                // This caption is what a later standard RunPort2 call and the play dialog read as
                // "port 2 is running".
                btnAttach2.Content = "Stop Port 2";
                SetVBusStatusPanel(ControllerPort.Port2, true);

                // With FakingData set, the existing graph is kept; the IV curve points are cleared
                // either way.
                if (!FakingData)
                {
                    chrt2.ClearGraph();
                }
                ivCurvePointsPort2.ClearValues();

                // The test-type box and the test-case grid stay disabled for the run. The port tab
                // is disabled only for PD negotiation, and the Sink case re-enables it.
                cboPort2.IsEnabled = false;

                if (rdoNegotiationPD.IsChecked == true)
                {
                    tabPort2.IsEnabled = false;
                }
                grdTestCase.IsEnabled = false;

                // Both message lists are emptied so this run's messages start fresh.
                lstFullMessage2.Items.Clear();
                Port2PDMessageList.ClearAllPDList();

                // TotalSwitch, has5PortSwitch and FPSRuntime keep their defaults (empty list,
                // false, null) unless a five-port-switch tab matches. They are passed only to the
                // IV curve and sink cap workers.
                System.Collections.Generic.List<int> TotalSwitch = new System.Collections.Generic.List<int>();

                bool has5PortSwitch = false;
                ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime FPSRuntime = null;
                // A tab matches when its content is a FivePortSwitchControl and a connected
                // FivePortSwitchRuntime's EquipmentName followed by its ID equals the tab header.
                // For example, name "Switch" with ID 2 matches header "Switch2". With several
                // matches, the last one found wins.
                foreach (object doc in Port2TabControl.Items)
                {
                    string strTabHeader = (doc as TabItem).Header.ToString();
                    if ((doc as TabItem).Content.GetType() == typeof(ExternalEquipment.FivePortSwitch.FivePortSwitchControl))
                    {
                        foreach (ExternalEquipment.PowerAppEquipmentBase equipment in ListOfEquipmentsConnected)
                        {
                            if (equipment.GetType() == typeof(ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime))
                            {
                                ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime runtime = equipment as ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime;
                                strTabHeader = runtime.EquipmentName + runtime.ID.ToString();
                                if (strTabHeader == (doc as TabItem).Header.ToString())
                                {
                                    FPSRuntime = runtime;
                                    TotalSwitch = runtime.lstSelectedSwitchPort;
                                    has5PortSwitch = true;
                                }
                            }
                        }
                    }
                }

                // Dispatches on the selected test type. Indices above 6 start nothing.
                switch (cboPort2.SelectedIndex)
                {
                    case 0: // Source
                        // sourceTest2 is set even when the PDO list is empty. In that case no
                        // capability is sent and no timer starts.
                        sourceTest2 = true;
                        if (Source2.lstSourcePDO.Items.Count > 0)
                        {
                            // The listed PDOs are turned into one source capability and applied.
                            // mtimerSourceTest2 then ticks every 3000 ms.
                            NorveVo.SourceCapability sourceCap = SetListToPDO(Source2.lstSourcePDO);

                            Source2.PortAsSource(sourceCap);
                            mtimerSourceTest2.Interval = 3000;
                            mtimerSourceTest2.Start();
                            ShowStatus(ControllerPort.Port2, "Run Step " + "1/1" + ", Port 2 as Source...");
                        }
                        break;
                    case 1: // Sink
                        // voltageSetting stays empty for fixed PDOs and for an empty list, and is
                        // passed to PortAsSink as is.
                        string voltageSetting = "";
                        // With nothing selected, the first PDO is requested, as on port 1.
                        listBoxItem requestedItem = (Sink2.lstRequestPDO.SelectedItem ?? (Sink2.lstRequestPDO.Items.Count > 0 ? Sink2.lstRequestPDO.Items[0] : null)) as listBoxItem;
                        if (Sink2.lstRequestPDO.Items.Count > 0)
                        {
                            // The requested description is split on spaces. arr[1] is the PDO type,
                            // arr[2] the voltage or range, and arr[3] the current or power. For
                            // example, "3A" gives 3 and "45W" gives 45.
                            string[] arr = requestedItem.Description.ToString().Split(' ');
                            // For AVS this value is replaced by 5 below.
                            MaxSourceCurrent2 = Convert.ToDouble((arr[3]).Replace("A", "").Replace("W", ""));
                            voltageSetting = "";
                            if (arr[1] == "PPS:")
                            {
                                // The range in arr[2] is reformatted for the prompt: "(3.3V~21V)"
                                // becomes "3.3V and 21V". A non-numeric answer calls Detach2 and
                                // leaves RunPort2 before PortAsSink.
                                voltageSetting = Microsoft.VisualBasic.Interaction.InputBox("Please select initial PPS voltage between " + arr[2].Replace("(", "").Replace(")", "").Replace("~", " and "), "PPS", "", -1, -1);
                                if (!Microsoft.VisualBasic.Information.IsNumeric(voltageSetting))
                                {
                                    Detach2();
                                    return;
                                }
                                MaxSourceVoltage2 = Convert.ToDouble(voltageSetting);
                                // The Tag names the update that a later click on the sub button
                                // performs during the run.
                                btnSub2.Content = "Update PPS";
                                btnSub2.Tag = "UpdatePPSPDO";
                                btnSub2.ToolTip = "Select this to update to new PPS voltage.";
                                btnSub2.Visibility = Visibility.Visible;
                            }
                            else if (arr[1] == "AVS:")
                            {
                                voltageSetting = Microsoft.VisualBasic.Interaction.InputBox("Please select initial AVS PPS voltage between " + arr[2].Replace("(", "").Replace(")", "").Replace("~", " and "), "AVS PPS", "", -1, -1);
                                if (!Microsoft.VisualBasic.Information.IsNumeric(voltageSetting))
                                {
                                    Detach2();
                                    return;
                                }
                                MaxSourceVoltage2 = Convert.ToDouble(voltageSetting);
                                // AVS requests use a fixed current of 5, whatever arr[3] gave.
                                MaxSourceCurrent2 = 5;
                                btnSub2.Content = "Update AVS";
                                btnSub2.Tag = "UpdateAVSPDO";
                                btnSub2.ToolTip = "Select this to update to new AVS PPS voltage.";
                                btnSub2.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                // For a fixed PDO the last character of arr[2] is dropped, so
                                // "20V" gives 20.
                                MaxSourceVoltage2 = Convert.ToDouble(arr[2].Substring(0, arr[2].Length - 1));
                                btnSub2.Content = "Update PDO";
                                btnSub2.Tag = "UpdateFixedPDO";
                                btnSub2.ToolTip = "To select new fixed voltage. Select new fixed PDO from listbox. and click update.";
                                btnSub2.Visibility = Visibility.Visible;
                            }
                        }
                        // Converts to a 1-based list index. With an empty list, IndexOf gives -1,
                        // which gives 0.
                        ListIndex2 = Sink2.lstRequestPDO.Items.IndexOf(requestedItem) + 1;

                        // PortAsSink receives the prompt text unchanged, not the parsed
                        // MaxSourceVoltage2.
                        Sink2.PortAsSink(voltageSetting, MaxSourceCurrent2, ListIndex2);
                        // Re-enabled even when the tab was disabled above for PD negotiation.
                        tabPort2.IsEnabled = true;

                        // A zero current slider means no pull current was chosen, so the PDO's
                        // maximum is used.
                        if (sldSetVbusCurrent2.Value == 0)
                            PullCurrent2 = MaxSourceCurrent2;

                        try
                        {
                            // This reads SelectedItem, not requestedItem. With nothing selected
                            // the cast yields null, the exception is logged and the status line is
                            // not updated.
                            ShowStatus(ControllerPort.Port2, "Run Step " + "1/1" + ", Request " + (Sink2.lstRequestPDO.SelectedItem as listBoxItem).Description);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLog("MainWindow", "btnAttach2_Click(object sender, RoutedEventArgs e)", ex.Message);
                        }
                        break;
                    case 2: // IV Curve
                        // Slider values are copied into fields on the UI thread because WPF
                        // controls may only be read on their own thread. The worker lambda then
                        // reads these fields.
                        IvCurveFastStep2 = IvCurve2.sldIvCurveFastStep.Value;
                        IvCurveSlowStep2 = IvCurve2.sldIvCurveSlowStep.Value;
                        IvCurveDelay2 = IvCurve2.sldIvCurveDelay.Value;
                        IvCurveOCPTrigger2 = IvCurve2.sldIvCurveStartingOCP.Value;
                        // Every test type other than source and sink runs on a new WorkerThread2,
                        // which replaces the previous thread reference without waiting for that
                        // thread.
                        WorkerThread2 = new System.Threading.Thread(() => IvCurve2.TestIVCurve2(ivCurvePointsPort2, IvCurveFastStep2, IvCurveSlowStep2, IvCurveDelay2, IvCurveOCPTrigger2.ToString(), TotalSwitch, has5PortSwitch, FPSRuntime));
                        WorkerThread2.Start();
                        break;
                    case 3: // Power Efficiency Test
                        // The power efficiency, battery and cycle tests take no arguments; only
                        // the IV curve and sink cap workers get the switch selection.
                        WorkerThread2 = new System.Threading.Thread(TestPowerEfficiency2);
                        WorkerThread2.Start();
                        break;
                    case 4: // Sink Cap Test
                        WorkerThread2 = new System.Threading.Thread(() => sinkcap.TestSinkCap2(TotalSwitch, has5PortSwitch, FPSRuntime));
                        WorkerThread2.Start();
                        break;
                    case 5: // Battery Test
                        WorkerThread2 = new System.Threading.Thread(Battery2.TestBattery);
                        WorkerThread2.Start();
                        break;
                    case 6:
                        WorkerThread2 = new System.Threading.Thread(AttachDetachFlipCycle2.TestAttachDetachFlip);
                        WorkerThread2.Start();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception from setup or from starting a worker is logged and the method
                // returns. UI changes already made stay in place.
                Logger.WriteLog("MainWindow", "RunPort2()", ex.Message);
            }
        }

        private void RunAllFromPort2()
        {
            try
            {
                // RunPort2 gets its default standard-play flag, so if port 2 is already running
                // this call stops the port test, while the loop below still starts idle equipment.
                RunPort2();

                // Starts each FormDisplay 1 runtime that is connected (enabled, for the battery
                // monitors) and not yet started. Runtimes already running are left alone.
                foreach (object ctrl in PortTwoGraphPointsPanel.Children)
                {
                    if (ctrl.GetType() == typeof(ExternalEquipment.FLIR.usrFLIRControl))
                    {
                        ExternalEquipment.FLIR.FLIRRuntime runtime = (ctrl as ExternalEquipment.FLIR.usrFLIRControl).Tag as ExternalEquipment.FLIR.FLIRRuntime;
                        if (runtime.FormDisplay == 1 && runtime.GetEquipmentConnectionStatus() && !runtime.IsStart)
                            runtime.StartRun();
                    }
                    else if (ctrl.GetType() == typeof(ExternalEquipment.ModularStream.usrModularStreamControl))
                    {
                        ExternalEquipment.ModularStream.ModularStreamRuntime runtime = (ctrl as ExternalEquipment.ModularStream.usrModularStreamControl).Tag as ExternalEquipment.ModularStream.ModularStreamRuntime;
                        if (runtime.FormDisplay == 1 && runtime.GetEquipmentConnectionStatus() && !runtime.IsStart)
                            runtime.StartRun();
                    }
                    else if (ctrl.GetType() == typeof(ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl))
                    {
                        ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime runtime = (ctrl as ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl).Tag as ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime;
                        if (runtime.FormDisplay == 1 && runtime.isEnabled && !runtime.isStart)
                            runtime.StartRun();
                    }
                    else if (ctrl.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5))
                    {
                        ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5 runtime = (ctrl as ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5).Tag as ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5;
                        if (runtime.FormDisplay == 1 && runtime.isEnabled && !runtime.isStart)
                            runtime.StartRun();
                    }
                    else if (ctrl.GetType() == typeof(ExternalEquipment.APE7100.usrInstekAPE7100Control))
                    {
                        ExternalEquipment.APE7100.InstekAPE7100Runtime runtime = (ctrl as ExternalEquipment.APE7100.usrInstekAPE7100Control).Tag as ExternalEquipment.APE7100.InstekAPE7100Runtime;
                        if (runtime.FormDisplay == 1 && runtime.GetEquipmentConnectionStatus() && !runtime.IsStart)
                            runtime.StartRun();
                    }
                    else if (ctrl.GetType() == typeof(ExternalEquipment.GPM8213.usrInstekGPM8213Control))
                    {
                        ExternalEquipment.GPM8213.InstekGPM8213Runtime runtime = (ctrl as ExternalEquipment.GPM8213.usrInstekGPM8213Control).Tag as ExternalEquipment.GPM8213.InstekGPM8213Runtime;
                        if (runtime.FormDisplay == 1 && runtime.GetEquipmentConnectionStatus() && !runtime.IsStart)
                            runtime.StartRun();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "RunAllFromPort2()", ex.Message);
            }
        }

        private void StopAllFromPort2()
        {
            try
            {
                // Mirrors StopAllFromPort1 for port 2. Report2 is reset and StopTestPort2 called
                // first, then started FormDisplay 1 runtimes are stopped. An exception ends the
                // loop and is logged.
                Report2.ResetReport(2, 2);
                StopTestPort2();

                foreach (object ctrl in PortTwoGraphPointsPanel.Children)
                {
                    if (ctrl.GetType() == typeof(ExternalEquipment.FLIR.usrFLIRControl))
                    {
                        ExternalEquipment.FLIR.FLIRRuntime runtime = (ctrl as ExternalEquipment.FLIR.usrFLIRControl).Tag as ExternalEquipment.FLIR.FLIRRuntime;
                        if (runtime.FormDisplay == 1 && runtime.GetEquipmentConnectionStatus() && runtime.IsStart)
                            runtime.StopRun();
                    }
                    else if (ctrl.GetType() == typeof(ExternalEquipment.ModularStream.usrModularStreamControl))
                    {
                        ExternalEquipment.ModularStream.ModularStreamRuntime runtime = (ctrl as ExternalEquipment.ModularStream.usrModularStreamControl).Tag as ExternalEquipment.ModularStream.ModularStreamRuntime;
                        if (runtime.FormDisplay == 1 && runtime.GetEquipmentConnectionStatus() && runtime.IsStart)
                            runtime.StopRun();
                    }
                    else if (ctrl.GetType() == typeof(ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl))
                    {
                        ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime runtime = (ctrl as ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl).Tag as ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime;
                        if (runtime.FormDisplay == 1 && runtime.isEnabled && runtime.isStart)
                            runtime.StopRun();
                    }
                    else if (ctrl.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5))
                    {
                        ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5 runtime = (ctrl as ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5).Tag as ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5;
                        if (runtime.FormDisplay == 1 && runtime.isEnabled && runtime.isStart)
                            runtime.StopRun();
                    }
                    else if (ctrl.GetType() == typeof(ExternalEquipment.APE7100.usrInstekAPE7100Control))
                    {
                        ExternalEquipment.APE7100.InstekAPE7100Runtime runtime = (ctrl as ExternalEquipment.APE7100.usrInstekAPE7100Control).Tag as ExternalEquipment.APE7100.InstekAPE7100Runtime;
                        if (runtime.FormDisplay == 1 && runtime.GetEquipmentConnectionStatus() && runtime.IsStart)
                            runtime.StopRun();
                    }
                    else if (ctrl.GetType() == typeof(ExternalEquipment.GPM8213.usrInstekGPM8213Control))
                    {
                        ExternalEquipment.GPM8213.InstekGPM8213Runtime runtime = (ctrl as ExternalEquipment.GPM8213.usrInstekGPM8213Control).Tag as ExternalEquipment.GPM8213.InstekGPM8213Runtime;
                        if (runtime.FormDisplay == 1 && runtime.GetEquipmentConnectionStatus() && runtime.IsStart)
                            runtime.StopRun();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "StopAllFromPort2()", ex.Message);
            }
        }

        private void btnPlayAllPort2ContextMenu_Click(object sender, RoutedEventArgs e)
        {
            RunAllFromPort2();
        }

        private void btnStopAllPort2ContextMenu_Click(object sender, RoutedEventArgs e)
        {
            StopAllFromPort2();
        }

        private void btnPlayAllUntilPort2ContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // Same order as the port 1 context menu, with the run wrapped in Dispatcher.Invoke.
            Controls.PortTimerDialog dialog = new Controls.PortTimerDialog();
            if (dialog.ShowDialog() == true)
            {
                Port2TestRunTimer.TimerDuration = dialog.TimerDuration;
                Port2MainTestRunTimer.Start();
                Dispatcher.Invoke(new Action(() => RunAllFromPort2()));
                bStoppedPort2RunTimer = false;
            }
        }

        private void btnAttach1_Click(object sender, RoutedEventArgs e)
        {
            // The attach button skips the play dialog and does what the PlayPort1 choice does.
            PowerApp.MainSettings.MainSettings.DisablePortOneConfig();
            RunPort1();
        }

        private void btnAttach2_Click(object sender, RoutedEventArgs e)
        {
            // Like the PlayPort2 choice: RunPort2's own caption check decides whether this click
            // starts or stops the port.
            PowerApp.MainSettings.MainSettings.DisablePortTwoConfig();
            RunPort2();
        }
    }
}
