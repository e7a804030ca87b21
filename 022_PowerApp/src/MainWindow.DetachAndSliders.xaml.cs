/*
 * Handles stopping runs, detaching ports and reacting to each port's buttons, tabs and sliders in
 * the main window for two ports. Stopping a port goes through Detach1 or Detach2, which reset that
 * port's controls on the dispatcher, stop the auto PPS timer and worker thread, and when asked
 * start a background thread that calls SaveData on the port's report object; Detach1 also stops
 * port two and saves its chart for mode indices 6 to 8. The btnSub handlers re-request a fixed,
 * PPS or AVS entry from the sink's request list and update MaxSourceCurrent and PullCurrent, which
 * the slider handlers and later updates read. The tab handlers choose whether the voltage or the
 * current slider is visible, and the slider handlers forward values to C2 only while the slider is
 * enabled.
 */
using SelvaDex;
using Newtonsoft.Json;
using PowerApp.EmulatorModules;
using PowerApp.MainSettings;
using PowerApp.TestCase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace PowerApp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Stops a port-two run: flags the source capabilities for refresh, runs Detach2 with its
        /// defaults (so a report thread is started), clears the source-test and VBUS-set flags,
        /// then hides btnSub2.
        /// </summary>
        public void StopTestPort2()
        {
            blnUpdateSourceCap_Port2 = true;
            Detach2();
            sourceTest2 = false;
            setVbusVal2 = false;
            btnSub2.Visibility = Visibility.Collapsed;
            // An empty Tag matches none of the tag checks in btnSub2_Click, so the button does
            // nothing even if shown again before a new tag is set.
            btnSub2.Tag = "";

            // Mode indices 0 and 6 get one more C2.Detach call on port two after Detach2; every
            // other index relies on Detach2 alone.
            switch (this.cboPort2.SelectedIndex)
            {
                case 0:
                case 6:
                    C2.Detach(ControllerPort.PORT_TWO);
                    break;
            }
            // The run timer is stopped only when bStoppedPort2RunTimer is not already set, so a
            // path that has stopped it is not repeated.
            if (!bStoppedPort2RunTimer)
            {
                Port2MainTestRunTimerStop();
            }
            // Port two's settings are re-enabled last, after the detach, the flag resets and the
            // timer stop.
            PowerApp.MainSettings.MainSettings.EnablePortTwoConfig();
        }

        /// <summary>
        /// Acts only when port one's mode index is 1; the button's Tag then picks between
        /// re-requesting a fixed PDO, a new PPS voltage or a new AVS voltage. Any other mode or tag
        /// does nothing.
        /// </summary>
        private void btnSub1_Click(object sender, RoutedEventArgs e)
        {
            switch (this.cboPort1.SelectedIndex)
            {
                case 1:
                    if (btnSub1.Tag.ToString() == "UpdateFixedPDO")
                    {
                        listBoxItem SelectedItem = Sink1.lstRequestPDO.SelectedItem as listBoxItem;
                        // The description is split on single spaces and read by position: word 1
                        // is checked for PPS and word 3 holds the current with an A suffix, e.g. a
                        // word 3 of 3A parses to 3.0.
                        string[] strSelectPDO = SelectedItem.Description.Split(' ');
                        // A PPS entry can't replace a running fixed request, so the user is warned
                        // and no request is sent.
                        if (strSelectPDO[1].IndexOf("PPS") >= 0)
                        {
                            MessageBox.Show("Fixed PDO can't be updated to APDO, please stop the run and select APDO to begin with.", "Unable To update PDO", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            MaxSourceCurrent1 = Convert.ToDouble(strSelectPDO[3].Replace("A", ""));
                            // If the new source maximum is below the present pull current, the
                            // current slider is lowered to it; its ValueChanged handler then
                            // forwards that value to C2 while the slider is enabled.
                            if (MaxSourceCurrent1 < PullCurrent1)
                            {
                                sldSetVbusCurrent1.Value = MaxSourceCurrent1;
                            }

                            // PortAsSink takes a 1-based position, so list index 0 becomes request
                            // number 1.
                            int Number = Sink1.lstRequestPDO.SelectedIndex + 1;
                            string parameters = "";
                            Sink1.PortAsSink(parameters, MaxSourceCurrent1, Number);
                            // PullCurrent1 follows the latest source maximum so the next update
                            // compares against it.
                            PullCurrent1 = MaxSourceCurrent1;
                            try
                            {
                                // A failure building the status text is only logged, so it cannot
                                // undo the request already sent.
                                ShowStatus(ControllerPort.PORT_ONE, "Run Step 1/1, Request " + (Sink1.lstRequestPDO.SelectedItem as listBoxItem).Description);
                            }
                            catch (Exception ex) { Logger.WriteLog("MainWindow", "btnSub1_Click(object sender, RoutedEventArgs e)", ex.Message); }
                        }
                    }
                    else if (btnSub1.Tag.ToString() == "UpdatePPSPDO")
                    {
                        // InputBox returns an empty string when cancelled, which IsNumeric
                        // rejects, so cancelling sends nothing.
                        string NewValue = Microsoft.VisualBasic.Interaction.InputBox("Please select new PPS voltage", "PPS", "", -1, -1);
                        if (Microsoft.VisualBasic.Information.IsNumeric(NewValue))
                        {
                            // ListIndex1 is used as a 1-based position (Items[ListIndex1 - 1]) and
                            // is read instead of the list's current selection.
                            listBoxItem SelectedItem = (Sink1.lstRequestPDO.Items[ListIndex1 - 1] as listBoxItem);
                            string[] strSelectPDO = SelectedItem.Description.Split(' ');
                            MaxSourceCurrent1 = Convert.ToDouble(strSelectPDO[3].Replace("A", ""));
                            if (MaxSourceCurrent1 < PullCurrent1)
                            {
                                sldSetVbusCurrent1.Value = MaxSourceCurrent1;
                            }

                            NorveVo.RequestMessage RM1 = new NorveVo.RequestMessage();
                            // Units come from plain arithmetic, each truncated by the uint cast:
                            // current in amps times 1000 over 50, voltage times 1000 over 20. For
                            // 3 A and an entry of 9.5 the message gets 60 and 475.
                            RM1.AddProgramRequestDataObj((uint)(MaxSourceCurrent1 * 1000 / 50), (uint)(Convert.ToDouble(NewValue) * 1000 / 20), (uint)ListIndex1);
                            // The request goes straight to C2 on port one, then the sink is given
                            // the same voltage, current and index through SetAutoRequestPPSValues.
                            C2.SendPdoRequestMessage(RM1, ControllerPort.PORT_ONE);
                            Sink1.SetAutoRequestPPSValues(NewValue, MaxSourceCurrent1, ListIndex1);
                            PullCurrent1 = MaxSourceCurrent1;
                        }
                    }
                    else if (btnSub1.Tag.ToString() == "UpdateAVSPDO")
                    {
                        string NewValue = Microsoft.VisualBasic.Interaction.InputBox("Please select new AVS PPS voltage", "AVS PPS", "", -1, -1);
                        if (Microsoft.VisualBasic.Information.IsNumeric(NewValue))
                        {
                            listBoxItem SelectedItem = (Sink1.lstRequestPDO.Items[ListIndex1 - 1] as listBoxItem);
                            string[] strSelectPDO = SelectedItem.Description.Split(' ');
                            // Word 3 may end in A or W here; both suffixes are stripped so either
                            // form parses to a number.
                            MaxSourceCurrent1 = Convert.ToDouble(strSelectPDO[3].Replace("A", "").Replace("W", ""));
                            if (MaxSourceCurrent1 < PullCurrent1)
                            {
                                sldSetVbusCurrent1.Value = MaxSourceCurrent1;
                            }

                            // This message uses the true constructor flag and is sent through
                            // Set_EPR_Request_Configuration instead of SendPdoRequestMessage; no
                            // sink values are updated on this path.
                            NorveVo.RequestMessage RM1 = new NorveVo.RequestMessage(true);
                            // Voltage here is times 1000 over 25 rather than 20, and the position
                            // sent is ListIndex1 + 7. For 2.5 A, an entry of 20 and ListIndex1 of
                            // 1, the values are 50, 800 and 8.
                            RM1.AddAVSRequestDataObj((uint)(MaxSourceCurrent1 * 1000 / 50), (uint)(Convert.ToDouble(NewValue) * 1000 / 25), (uint)(ListIndex1 + 7), false, true, false, true, true);
                            C2.Set_EPR_Request_Configuration(RM1, 0, ControllerPort.PORT_ONE);
                            PullCurrent1 = MaxSourceCurrent1;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Same flow as btnSub1_Click but for port two: it reads Sink2, ListIndex2 and
        /// sldSetVbusCurrent2 and sends on PORT_TWO.
        /// </summary>
        private void btnSub2_Click(object sender, RoutedEventArgs e)
        {
            switch (this.cboPort2.SelectedIndex)
            {
                case 1:
                    if (btnSub2.Tag.ToString() == "UpdateFixedPDO")
                    {
                        listBoxItem SelectedItem = Sink2.lstRequestPDO.SelectedItem as listBoxItem;
                        string[] strSelectPDO = SelectedItem.Description.Split(' ');
                        if (strSelectPDO[1].IndexOf("PPS") >= 0)
                        {
                            MessageBox.Show("Fixed PDO can't be updated to APDO, please stop the run and select APDO to begin with.", "Unable To Update PDO", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            MaxSourceCurrent2 = Convert.ToDouble(strSelectPDO[3].Replace("A", ""));
                            if (MaxSourceCurrent2 < PullCurrent2)
                            {
                                sldSetVbusCurrent2.Value = MaxSourceCurrent2;
                            }

                            int Number = Sink2.lstRequestPDO.SelectedIndex + 1;
                            string parameters = "";
                            Sink2.PortAsSink(parameters, MaxSourceCurrent2, Number);
                            PullCurrent2 = MaxSourceCurrent2;
                            try
                            {
                                ShowStatus(ControllerPort.PORT_TWO, "Run Step 1/1, Request " + (Sink2.lstRequestPDO.SelectedItem as listBoxItem).Description);
                            }
                            catch (Exception ex) { Logger.WriteLog("MainWindow", "btnSub2_Click(object sender, RoutedEventArgs e)", ex.Message); }
                        }
                    }
                    else if (btnSub2.Tag.ToString() == "UpdatePPSPDO")
                    {
                        string NewValue = Microsoft.VisualBasic.Interaction.InputBox("Please select new PPS voltage", "PPS", "", -1, -1);
                        if (Microsoft.VisualBasic.Information.IsNumeric(NewValue))
                        {
                            listBoxItem SelectedItem = (Sink2.lstRequestPDO.Items[ListIndex2 - 1] as listBoxItem);
                            string[] strSelectPDO = SelectedItem.Description.Split(' ');
                            MaxSourceCurrent2 = Convert.ToDouble(strSelectPDO[3].Replace("A", ""));
                            if (MaxSourceCurrent2 < PullCurrent2)
                            {
                                sldSetVbusCurrent2.Value = MaxSourceCurrent2;
                            }

                            NorveVo.RequestMessage RM1 = new NorveVo.RequestMessage();
                            // Same unit arithmetic as port one: current times 1000 over 50,
                            // voltage times 1000 over 20.
                            RM1.AddProgramRequestDataObj((uint)(MaxSourceCurrent2 * 1000 / 50), (uint)(Convert.ToDouble(NewValue) * 1000 / 20), (uint)ListIndex2);
                            C2.SendPdoRequestMessage(RM1, ControllerPort.PORT_TWO);

                            Sink2.SetAutoRequestPPSValues(NewValue, MaxSourceCurrent2, ListIndex2);
                            PullCurrent2 = MaxSourceCurrent2;
                        }
                    }
                    else if (btnSub2.Tag.ToString() == "UpdateAVSPDO")
                    {
                        string NewValue = Microsoft.VisualBasic.Interaction.InputBox("Please select new AVS PPS voltage", "AVS PPS", "", -1, -1);
                        if (Microsoft.VisualBasic.Information.IsNumeric(NewValue))
                        {
                            listBoxItem SelectedItem = (Sink2.lstRequestPDO.Items[ListIndex2 - 1] as listBoxItem);
                            string[] strSelectPDO = SelectedItem.Description.Split(' ');
                            MaxSourceCurrent2 = Convert.ToDouble(strSelectPDO[3].Replace("A", "").Replace("W", ""));
                            if (MaxSourceCurrent2 < PullCurrent2)
                            {
                                sldSetVbusCurrent2.Value = MaxSourceCurrent2;
                            }

                            NorveVo.RequestMessage RM1 = new NorveVo.RequestMessage(true);
                            // As on port one, the AVS voltage is divided by 25 and the position
                            // sent is ListIndex2 + 7.
                            RM1.AddAVSRequestDataObj((uint)(MaxSourceCurrent2 * 1000 / 50), (uint)(Convert.ToDouble(NewValue) * 1000 / 25), (uint)(ListIndex2 + 7), false, true, false, true, true);
                            C2.Set_EPR_Request_Configuration(RM1, 0, ControllerPort.PORT_TWO);
                            PullCurrent2 = MaxSourceCurrent2;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The button's text is both its label and its state: showing Detach makes a click call
        /// C2.Detach and switch to Attach, anything else calls C2.Attach and switches to Detach.
        /// Detach1 also sets it to Attach.
        /// </summary>
        private void btnManual1_Click(object sender, RoutedEventArgs e)
        {
            if (btnManual1.Content.ToString() == "Detach")
            {
                btnManual1.Content = "Attach";
                C2.Detach(ControllerPort.PORT_ONE);
            }
            else
            {
                btnManual1.Content = "Detach";
                C2.Attach(ControllerPort.PORT_ONE);
            }
        }

        /// <summary>
        /// Stops port one in emulator mode: C2.Detach runs on the calling thread, the UI reset
        /// waits for Dispatcher.Invoke, then SaveData runs on this same thread before the worker
        /// thread and plot are stopped.
        /// </summary>
        public void Detach_Emulator(string strGraphData)
        {
            try
            {
                C2.Detach(ControllerPort.PORT_ONE);

                this.Dispatcher.Invoke(() =>
                {
                    // Other methods test this text; Detach2 re-enables the test case grid only
                    // when port one shows Run Port 1.
                    btnAttach1.Content = "Run Port 1";
                    // In sniffer mode, sniffing is switched off and port one's mode box is freed.
                    if (IsSniffer)
                    {
                        C2.SetSnifferMode(false, false);
                        cboPort1.IsEnabled = true;
                    }

                    SetVBusStatusPanel(ControllerPort.PORT_ONE, false);
                    ShowStatus(ControllerPort.PORT_ONE, "Standby");
                    // The test case grid is re-enabled only when port two also shows its idle Run
                    // Port 2 text, so a running port two keeps it locked.
                    if (btnAttach2.Content.ToString() == "Run Port 2") grdTestCase.IsEnabled = true;
                    tabPort1.IsEnabled = true;
                    cboPort1.IsEnabled = true;
                    // Zeroing the sliders fires their ValueChanged handlers, which pass 0 to C2
                    // when the slider is enabled; for the current slider 0 also selects
                    // SWITCH_OFF.
                    sldSetVbusVoltage1.Value = 0;
                    sldSetVbusCurrent1.Value = 0;
                    btnRequestNewAPDO1.Visibility = Visibility.Hidden;
                });
                // The fixed id 1000 is passed to SaveData here instead of a mode index, and the
                // save runs before the worker thread is stopped.
                Report1.SaveData(1000, strGraphData);
                if (WorkerThread1 != null) WorkerThread1.Abort();
                StopPlot1();
            }
            catch (Exception ex)
            {
                // Any failure is logged and also shown to the user, and the remaining steps are
                // skipped.
                Logger.WriteLog("MainWindow", "Detach_Emulator(string strGraphData)", ex.Message);

                MessageBox.Show(ex.Message, "Unexpected Error When Stopping Emulator", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Stops port one. The UI reset is queued with BeginInvoke, so it runs later on the
        /// dispatcher while this method goes on to stop the timer, worker thread and plot and to
        /// start the report; the MessageBox inside the queued work waits for the user without
        /// holding up this method.
        /// </summary>
        public void Detach1(bool bStopSequence = true, string reportID = "", int nInputType = -1)
        {
            bool GenerateReport = bStopSequence; string OptionalID = reportID; int ActualTestID = nInputType; // the sequencer steps name the arguments
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    btnManual1.Content = "Attach";

                    // C2.Detach is called only when C2.GetVBusVoltage(1) reads above 5; otherwise
                    // only the UI is reset.
                    if (C2.GetVBusVoltage(1) > 5)
                    {
                        C2.Detach(ControllerPort.PORT_ONE);
                    }

                    // The remaining UI resets in this block run only after the user presses OK.
                    MessageBox.Show("Detach the port 1 and press Ok to continue the next test case.");
                    btnAttach1.Content = "Run Port 1";

                    if (IsSniffer)
                    {
                        C2.SetSnifferMode(false, false);
                        cboPort1.IsEnabled = true;
                    }

                    SetVBusStatusPanel(ControllerPort.PORT_ONE, false);
                    ShowStatus(ControllerPort.PORT_ONE, "Standby");
                    // IsAttach1 is cleared both here and in StopPlot1, which runs on this method's
                    // own thread.
                    IsAttach1 = false;
                    if (btnAttach2.Content.ToString() == "Run Port 2") grdTestCase.IsEnabled = true;
                    tabPort1.IsEnabled = true;
                    cboPort1.IsEnabled = true;
                    sldSetVbusCurrent1.Value = 0;
                    sldSetVbusVoltage1.Value = 0;
                    btnRequestNewAPDO1.Visibility = Visibility.Hidden;
                }));
                // Runs outside the queued dispatcher work, so it may finish before the UI reset
                // has happened.
                Sink1.StopAutoPPSRequestTimer();

                if (WorkerThread1 != null) WorkerThread1.Abort();
                StopPlot1();

                if (GenerateReport)
                {
                    // The image name is Plot followed by the mode index, e.g. Plot3; an empty
                    // result ends the method with port one already stopped but without a report.
                    string PlotData = chrt1.SaveLivePlotImage("Plot" + cboPort1.SelectedIndex.ToString(), OptionalID);
                    if (PlotData == "")
                    {
                        return;
                    }

                    // Mode indices 6, 7 and 8 also stop port two through Detach2(false), which
                    // skips port two's own report, and save port two's chart as Plot followed by
                    // the index and -2, e.g. Plot7-2.
                    if (this.cboPort1.SelectedIndex > 5 && this.cboPort1.SelectedIndex < 9)
                    {
                        Detach2(false);
                        if (OptionalID == "")
                        {
                            chrt2.SaveLivePlotImage("Plot" + cboPort1.SelectedIndex.ToString() + "-2", "", true);
                        }
                        else
                        {
                            chrt2.SaveLivePlotImage("Plot" + cboPort1.SelectedIndex.ToString() + "-2", OptionalID, true);
                        }
                    }

                    // Report creation runs on a separate thread so the UI is not held up. The result id is
                    // the mode's (the sequencer passes its step's mode as ActualTestID): SaveData writes that
                    // mode's table under it, and the result pickers read it.
                    int ReportID = (ActualTestID != -1) ? ActualTestID : cboPort1.SelectedIndex;
                    // The lambda captures ReportID, PlotData and OptionalID as locals fixed at
                    // this point, so the thread does not read controls; an empty OptionalID
                    // selects the two-argument SaveData.
                    Port1GenerateReportThread = new Thread(() => {
                        if (OptionalID == "") Report1.SaveData(ReportID, PlotData);
                        else Report1.SaveData(ReportID, PlotData, OptionalID);
                    });
                    Port1GenerateReportThread.Start();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "Detach1(bool GenerateReport = true, string OptionalID = \"\")", ex.Message);

                MessageBox.Show(ex.Message, "Unexpected Error When Stopping Port 1", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Stops port two. Unlike Detach1, the UI reset goes through Dispatcher.Invoke, so it
        /// finishes before this method continues; C2.Detach is called with no voltage check and no
        /// prompt is shown.
        /// </summary>
        public void Detach2(bool bStopSequence = true, string reportID = "", int nInputType = -1)
        {
            bool GenerateReport = bStopSequence; string OptionalID = reportID; int ActualTestID = nInputType; // the sequencer steps name the arguments
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    btnManual2.Content = "Attach";
                    C2.Detach(ControllerPort.PORT_TWO);

                    btnAttach2.Content = "Run Port 2";

                    SetVBusStatusPanel(ControllerPort.PORT_TWO, false);
                    ShowStatus(ControllerPort.PORT_TWO, "Standby");
                    IsAttach2 = false;
                    if (btnAttach1.Content.ToString() == "Run Port 1") grdTestCase.IsEnabled = true;
                    // Port two's tab and mode box are re-enabled only when cboIndex shows None;
                    // otherwise they stay disabled.
                    if (cboIndex.Text == "None")
                    {
                        tabPort2.IsEnabled = true;
                        cboPort2.IsEnabled = true;
                    }
                    sldSetVbusCurrent2.Value = 0;
                    sldSetVbusVoltage2.Value = 0;
                    // Clears the same VBUS-set flag that StopTestPort2 clears after calling this
                    // method.
                    setVbusVal2 = false;
                    btnRequestNewAPDO2.Visibility = Visibility.Hidden;
                }));
                Sink2.StopAutoPPSRequestTimer();

                // The null-conditional skips Abort when no worker thread exists.
                WorkerThread2?.Abort();
                if (GenerateReport)
                {
                    // The report id comes from cboPort2r unless the sequencer passes ActualTestID;
                    // an id of 6 is then saved as 10, e.g. ActualTestID 6 gives 10 and
                    // ActualTestID 3 stays 3.
                    int SelectedIndex = cboPort2r.SelectedIndex;
                    if (ActualTestID != -1)
                    {
                        SelectedIndex = ActualTestID;
                    }
                    if (SelectedIndex == 6)
                    {
                        SelectedIndex = 10;
                    }

                    // Port two's report gets an empty string for plot data; only the id and the
                    // optional id differ between the two threads.
                    if (OptionalID == "")
                    {
                        Port2GenerateReportThread = new Thread(() => {
                            Report2.SaveData(SelectedIndex, "");
                        });
                        Port2GenerateReportThread.Start();
                    }
                    else
                    {
                        Port2GenerateReportThread = new Thread(() => {
                            Report2.SaveData(SelectedIndex, "", OptionalID);
                        });
                        Port2GenerateReportThread.Start();
                    }
                }

                // The plot stops last, after the report thread has been started.
                StopPlot2();
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "Detach2(bool GenerateReport = true, string OptionalID = \"\")", ex.Message);

                MessageBox.Show(ex.Message, "Unexpected Error When Stopping Port 2", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region plot select chart update
        /// <summary>
        /// Clears IsAttach1 and calls StopStream; StopPlot2 calls the same StopStream, so stopping
        /// either port's plot reaches it.
        /// </summary>
        private void StopPlot1()
        {
            IsAttach1 = false;
            StopStream();
        }

        private void StopPlot2()
        {
            IsAttach2 = false;
            StopStream();
        }

        /// <summary>
        /// This function updates the list to match with the currently requested PDO index as the first 6 won't be updated
        /// </summary>
        /// <param name="NotUpdated">How many PDOs I Won't Change</param>
        /// <param name="ListIndex">Which Row Number In the Request List I Need To Change its Values</param>
        /// <param name="ListColumn">Start of the column</param>
        /// <param name="NewValue1">First Column new value (startfrom ListColumn)</param>
        /// <param name="NewValue2">Second Column New Value (startfrom ListColumn+1)</param>
        private void SetListValue(ListBox lst, int NotUpdated, int ListIndex, int ListColumn, string NewValue1, string NewValue2)
        {
            // A null list is ignored. The row must be at least NotUpdated and inside the list, so
            // with NotUpdated 6 rows 0 to 5 never change.
            if (lst == null)
                return;
            if (ListIndex >= NotUpdated && ListIndex < lst.Items.Count)
            {
                listBoxItem lboArr1 = lst.Items.GetItemAt(ListIndex) as listBoxItem;
                if (lboArr1 != null)
                {
                    // The row's description is split on spaces; only when word ListColumn differs
                    // from NewValue1 is it replaced, plus the next word when NewValue2 is not
                    // empty. The row is rebuilt from words 0 to 3 only, e.g. a b c d with
                    // ListColumn 2 and NewValue1 x becomes a b x d.
                    string[] SliceArr = lboArr1.Description.ToString().Split(' ');
                    if (SliceArr[ListColumn] != NewValue1)
                    {
                        SliceArr[ListColumn] = NewValue1;
                        if (NewValue2 != "") SliceArr[ListColumn + 1] = NewValue2;
                        // The row is replaced by a new item rather than edited in place, so the
                        // ListBox holds a new object to show; isChecked and isVisible are copied
                        // from the old item.
                        lst.Items[ListIndex] = null;
                        lst.Items[ListIndex] = new listBoxItem { Description = SliceArr[0] + " " + SliceArr[1] + " " + SliceArr[2] + " " + SliceArr[3], isChecked = lboArr1.isChecked, isVisible = lboArr1.isVisible };
                        // The updated row becomes the selected one.
                        lst.SelectedIndex = ListIndex;
                    }

                }
            }
        }

        #endregion

        /// <summary> 
        /// showing voltage and current slider in AsSink
        /// </summary>

        #region shwoing voltage and current
        private void tabPort1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The sink tab shows only the current controls and any other tab shows only the
            // voltage controls; then, on the attach/detach/flip tab, cboxTestSetC2As overrides:
            // index 0 shows voltage, any other index shows current.
            try
            {
                if (tabPort1AsSink.IsSelected)
                {
                    sldSetVbusVoltage1.Visibility = Visibility.Hidden;
                    lblSetVbusVoltage1.Visibility = Visibility.Hidden;
                    txtSetVbusVoltage1.Visibility = Visibility.Hidden;
                    sldSetVbusCurrent1.Visibility = Visibility.Visible;
                    lblSetVbusCurrent1.Visibility = Visibility.Visible;
                    txtSetVbusCurrent1.Visibility = Visibility.Visible;
                }
                else
                {
                    sldSetVbusVoltage1.Visibility = Visibility.Visible;
                    lblSetVbusVoltage1.Visibility = Visibility.Visible;
                    txtSetVbusVoltage1.Visibility = Visibility.Visible;
                    sldSetVbusCurrent1.Visibility = Visibility.Hidden;
                    lblSetVbusCurrent1.Visibility = Visibility.Hidden;
                    txtSetVbusCurrent1.Visibility = Visibility.Hidden;
                }

                if (tabSimulateAttachDetachFlip1.IsSelected)
                {
                    if (AttachDetachFlipCycle1.cboxTestSetC2As.SelectedIndex == 0)
                    {
                        sldSetVbusVoltage1.Visibility = Visibility.Visible;
                        lblSetVbusVoltage1.Visibility = Visibility.Visible;
                        txtSetVbusVoltage1.Visibility = Visibility.Visible;
                        sldSetVbusCurrent1.Visibility = Visibility.Hidden;
                        lblSetVbusCurrent1.Visibility = Visibility.Hidden;
                        txtSetVbusCurrent1.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        sldSetVbusVoltage1.Visibility = Visibility.Hidden;
                        lblSetVbusVoltage1.Visibility = Visibility.Hidden;
                        txtSetVbusVoltage1.Visibility = Visibility.Hidden;
                        sldSetVbusCurrent1.Visibility = Visibility.Visible;
                        lblSetVbusCurrent1.Visibility = Visibility.Visible;
                        txtSetVbusCurrent1.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "tabPort1_SelectionChanged(object sender, SelectionChangedEventArgs e)", ex.Message);
            }
        }

        private void tabPort2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The flip tab is grouped with the sink tab here, unlike port one, but the
                // override below sets its final state, so each tab ends with the same controls
                // shown as on port one.
                if (tabPort2AsSink.IsSelected || tabSimulateAttachDetachFlip2.IsSelected)
                {
                    sldSetVbusVoltage2.Visibility = Visibility.Hidden;
                    lblSetVbusVoltage2.Visibility = Visibility.Hidden;
                    txtSetVbusVoltage2.Visibility = Visibility.Hidden;
                    sldSetVbusCurrent2.Visibility = Visibility.Visible;
                    lblSetVbusCurrent2.Visibility = Visibility.Visible;
                    txtSetVbusCurrent2.Visibility = Visibility.Visible;
                }
                else
                {
                    sldSetVbusVoltage2.Visibility = Visibility.Visible;
                    lblSetVbusVoltage2.Visibility = Visibility.Visible;
                    txtSetVbusVoltage2.Visibility = Visibility.Visible;
                    sldSetVbusCurrent2.Visibility = Visibility.Hidden;
                    lblSetVbusCurrent2.Visibility = Visibility.Hidden;
                    txtSetVbusCurrent2.Visibility = Visibility.Hidden;
                }

                if (tabSimulateAttachDetachFlip2.IsSelected)
                {
                    if (AttachDetachFlipCycle2.cboxTestSetC2As.SelectedIndex == 0)
                    {
                        sldSetVbusVoltage2.Visibility = Visibility.Visible;
                        lblSetVbusVoltage2.Visibility = Visibility.Visible;
                        txtSetVbusVoltage2.Visibility = Visibility.Visible;
                        sldSetVbusCurrent2.Visibility = Visibility.Hidden;
                        lblSetVbusCurrent2.Visibility = Visibility.Hidden;
                        txtSetVbusCurrent2.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        sldSetVbusVoltage2.Visibility = Visibility.Hidden;
                        lblSetVbusVoltage2.Visibility = Visibility.Hidden;
                        txtSetVbusVoltage2.Visibility = Visibility.Hidden;
                        sldSetVbusCurrent2.Visibility = Visibility.Visible;
                        lblSetVbusCurrent2.Visibility = Visibility.Visible;
                        txtSetVbusCurrent2.Visibility = Visibility.Visible;
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "tabPort2_SelectionChanged(object sender, SelectionChangedEventArgs e)", ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Enter moves keyboard focus to the next element in tab order, the same way Tab does.
        /// </summary>
        private void OnKeyDownHandler(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Runs on every value change, including resets to 0 from Detach1 and the lowering done in
        /// btnSub1_Click; a disabled slider sends nothing. bC2EPRModel picks SetVbusVoltageForGen2
        /// over SetVbusVoltage, each given MaxSourceCurrent1 as the current.
        /// </summary>
        private void sldSetVbusVoltage1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (sldSetVbusVoltage1.IsEnabled)
                {
                    if (!bC2EPRModel)
                    {
                        C2.SetVbusVoltage(sldSetVbusVoltage1.Value, MaxSourceCurrent1, ControllerPort.PORT_ONE);
                    }
                    else
                    {
                        C2.SetVbusVoltageForGen2(sldSetVbusVoltage1.Value, MaxSourceCurrent1, ControllerPort.PORT_ONE);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "sldSetVbusVoltage1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)", ex.Message);
            }
        }

        /// <summary>
        /// Same as the port-one handler, using MaxSourceCurrent2 and PORT_TWO.
        /// </summary>
        private void sldSetVbusVoltage2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (sldSetVbusVoltage2.IsEnabled)
                {
                    if (!bC2EPRModel)
                    {
                        C2.SetVbusVoltage(sldSetVbusVoltage2.Value, MaxSourceCurrent2, ControllerPort.PORT_TWO);
                    }
                    else
                    {
                        C2.SetVbusVoltageForGen2(sldSetVbusVoltage2.Value, MaxSourceCurrent2, ControllerPort.PORT_TWO);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "sldSetVbusVoltage2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)", ex.Message);
            }
        }

        /// <summary>
        /// Sends the slider value to C2.SetEloadCurrent with a fixed first argument of 5 and
        /// ELOAD_CONFIG_1; exactly 0 selects SWITCH_OFF and anything else SWITCH_ON, e.g. 1.5 is
        /// sent with SWITCH_ON.
        /// </summary>
        private void sldSetVbusCurrent1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (sldSetVbusCurrent1.IsEnabled)
                    C2.SetEloadCurrent(5, sldSetVbusCurrent1.Value, sldSetVbusCurrent1.Value == 0 ? SwitchState.SWITCH_OFF : SwitchState.SWITCH_ON, EloadChannel.ELOAD_CONFIG_1, ControllerPort.PORT_ONE, bC2EPRModel);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "sldSetVbusCurrent1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)", ex.Message);
            }
        }

        /// <summary>
        /// Same as the port-one handler, sent on PORT_TWO.
        /// </summary>
        private void sldSetVbusCurrent2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (sldSetVbusCurrent2.IsEnabled)
                    C2.SetEloadCurrent(5, sldSetVbusCurrent2.Value, sldSetVbusCurrent2.Value == 0 ? SwitchState.SWITCH_OFF : SwitchState.SWITCH_ON, EloadChannel.ELOAD_CONFIG_1, ControllerPort.PORT_TWO, bC2EPRModel);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "sldSetVbusCurrent2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)", ex.Message);
            }
        }
    }
}
