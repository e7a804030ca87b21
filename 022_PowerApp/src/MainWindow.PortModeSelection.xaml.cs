/*
 * Reconfigures the main window's two port panels when a test mode is picked in either port's mode
 * combo box. Each selection handler first resets its port. It mirrors the index into a second
 * combo, picks the source or sink tab from a per-port role table, and puts the shared Source and
 * Sink controls back in their default grids. It also restores PDO list placement, hides the
 * voltage, current and delay panels, and clears the PDO lists. A switch then turns on only what
 * the chosen mode needs. Port 1 modes that drive both ports call DisablePort2_forDualPortRun to
 * hide port 2's controls, and picking a single-port mode later brings them back; helpers parse PDO
 * list entries into fields and push an eload current onto a slider through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Drawing;
using SelvaDex;
using TestCaseHelper;
using PowerApp.TestCase;

namespace PowerApp
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Handles port 1's mode selection; the index order matches the case labels below, from 0
        /// (manual source) to 10 (flip cycle). Any exception is caught and only its message is
        /// logged, so steps already applied before the failure stay in effect.
        /// </summary>
        private void cboPort1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                // SelectedIndex is -1 when nothing is selected; indexing PowerRolePortOne with it
                // throws, and the handler then ends in the catch.
                int item = cboPort1.SelectedIndex;

                if (cboPort1r != null)
                {
                    cboPort1r.SelectedIndex = item;
                }

                // The role table sets the default tab: true opens the source tab, false (or an
                // unassigned source tab) opens the sink tab.
                if (PowerRolePortOne[item] && tabPort1AsSource != null)
                {
                    tabPort1AsSource.IsSelected = true;
                }
                else
                {
                    if (tabPort1AsSink != null )
                    {
                        tabPort1AsSink.IsSelected = true;
                    }
                }

                // A WPF element can have only one parent, so every grid that may host Source1 or
                // Sink1 is emptied before the two controls go back to their default grids. The
                // null checks let this run while named elements are still unassigned, for example
                // if the event fires during XAML loading.
                if (Port1Source != null) Port1Source.Children.Clear();
                if (Port1Sink != null ) Port1Sink.Children.Clear();
                if (AttachDetachFlipCycle1 != null) AttachDetachFlipCycle1.grdSinkSource.Children.Clear();
                if (IvCurve1 != null) IvCurve1.ManualSinkControl.Children.Clear();
                if (Port1Source != null) Port1Source.Children.Add(Source1);
                if (Port1Sink != null) Port1Sink.Children.Add(Sink1);

                //Reset SourcePDO and SinkPDO list placement
                Source1.lstSourcePDO.SetValue(Grid.RowProperty       , 1);
                // Row 1, column 0 with single spans is the default cell. Cases 4, 6, 7 and 8
                // stretch the lists to start at row 0 and span two rows and two columns, so each
                // selection must undo that first.
                Source1.lstSourcePDO.SetValue(Grid.ColumnProperty    , 0);
                Source1.lstSourcePDO.SetValue(Grid.RowSpanProperty   , 1);
                Source1.lstSourcePDO.SetValue(Grid.ColumnSpanProperty, 1);
                Sink1.lstRequestPDO.SetValue(Grid.RowProperty        , 1);
                Sink1.lstRequestPDO.SetValue(Grid.ColumnProperty     , 0);
                Sink1.lstRequestPDO.SetValue(Grid.RowSpanProperty    , 1);
                Sink1.lstRequestPDO.SetValue(Grid.ColumnSpanProperty , 1);

                //Hide Sink and Source voltage/current controls 
                if (grdSetVbusVoltage1 != null) grdSetVbusVoltage1.Visibility = Visibility.Collapsed;
                if (grdSetVbusCurrent1 != null) grdSetVbusCurrent1.Visibility = Visibility.Collapsed;
                if (grdIvCurveCurrentStep1 != null) grdIvCurveCurrentStep1.Visibility = Visibility.Collapsed;
                // The delay control stays hidden unless case 4 shows it again.
                if (grdSetDelay1 != null) grdSetDelay1.Visibility = Visibility.Collapsed;

                // Restores the default label because case 2 overwrites it with the IV curve
                // wording.
                Sink1.lblRequestPDO.Content = "2) Select PDO to Request";

                //Clear DLists
                if(cboPort1.Text == "Manual - Port as Source") Source1.SavePDO(Source1.lstSourcePDO ,"_tmp1");

                // The SavePDO call just above stores the source PDO list under "_tmp1", but only
                // while the combo text reads the manual source mode. It runs before the list is
                // emptied here, so the entries are saved first.
                Source1.grdPortAsSource.Visibility = Visibility.Collapsed;
                Source1.grdPortAsSource2.Visibility = Visibility.Collapsed;
                Source1.lstSourcePDO.Items.Clear();
                // Hidden, unlike Collapsed, keeps the sink grid's layout space while it is
                // invisible.
                Sink1.grdPortAsSink.Visibility = Visibility.Hidden;
                Sink1.grdPortAsSink2.Visibility = Visibility.Collapsed;
                Sink1.lstRequestPDO.Items.Clear();

                // Both mode flags are reset so that only the branch needing them sets them again:
                // case 8 sets isEMarkerTest and case 9 sets IsSniffer.
                isEMarkerTest = false;
                IsSniffer = false;
                if (chrt1 != null)
                {
                    // The D+ and D- traces are dropped here and added back only by case 9, or by
                    // case 1 with QC negotiation checked.
                    chrt1.RemoveGraph("D+");
                    chrt1.RemoveGraph("D-");
                }

                if (pnlDMinusPort1 != null) pnlDMinusPort1.Visibility = Visibility.Hidden;
                if (pnlDPlusPort1 != null) pnlDPlusPort1.Visibility = Visibility.Hidden;
                // Undoes any lock on the port 2 panel and removes its cover, so single-port modes
                // start with port 2 usable.
                if (pnlPort2 != null) pnlPort2.IsEnabled = true;
                if (pnlPort2Cover != null) pnlPort2Cover.Visibility = Visibility.Collapsed;



                //Apply Selection Criteria
                switch (item)
                {

                    // Shows both source grids and the voltage control, then AutoLoadPDO("1")
                    // refills port 1's source list, which was emptied above.
                    case 0://Manual - Port as Source
                        Source1.grdPortAsSource.Visibility = Visibility.Visible;
                        Source1.grdPortAsSource2.Visibility = Visibility.Visible;

                        if (grdSetVbusVoltage1 != null)
                        {
                            grdSetVbusVoltage1.Visibility = Visibility.Visible;
                        }

                        Source1.AutoLoadPDO("1");
                        break;

                    //Manual - Port as Sink
                    case 1:
                        // Shows the sink grids and the current control. With QC negotiation
                        // checked, it also adds D+ and D- traces, their panels and three QC
                        // request entries; otherwise the request list stays empty.
                        Sink1.grdPortAsSink.Visibility = Visibility.Visible;
                        Sink1.grdPortAsSink2.Visibility = Visibility.Visible;
                        grdSetVbusCurrent1.Visibility = Visibility.Visible;

                        if (rdoNegotiationQC.IsChecked == true)
                        {
                            chrt1.AddGraph("D+", System.Drawing.Color.Black, null, true);
                            chrt1.AddGraph("D-", System.Drawing.Color.Purple, null, true);
                            pnlDMinusPort1.Visibility = Visibility.Visible;
                            pnlDPlusPort1.Visibility = Visibility.Visible;
                            Sink1.lstRequestPDO.Items.Add(new listBoxItem() { Description = "QC#1  5V 3A", isChecked = true, isVisible = Visibility.Visible });
                            Sink1.lstRequestPDO.Items.Add(new listBoxItem() { Description = "QC#2  9V 2A", isChecked = true, isVisible = Visibility.Visible });
                            Sink1.lstRequestPDO.Items.Add(new listBoxItem() { Description = "QC#3  12V 1.5A", isChecked = true, isVisible = Visibility.Visible });
                        }
                        break;

                    //IV Curve Sink Mode
                    case 2:
                        // Adds the same three QC entries as case 1 but without the D+ and D-
                        // traces.
                        if (rdoNegotiationQC.IsChecked == true)
                        {
                            Sink1.lstRequestPDO.Items.Add(new listBoxItem() { Description = "QC#1  5V 3A", isChecked = true, isVisible = Visibility.Visible });
                            Sink1.lstRequestPDO.Items.Add(new listBoxItem() { Description = "QC#2  9V 2A", isChecked = true, isVisible = Visibility.Visible });
                            Sink1.lstRequestPDO.Items.Add(new listBoxItem() { Description = "QC#3  12V 1.5A", isChecked = true, isVisible = Visibility.Visible });
                        }

                        Sink1.lblRequestPDO.Content = "2) Select PDOs for IV Curve Test:";
                        Sink1.grdPortAsSink2.Visibility = Visibility.Visible;
                        // Sink1 was put back into Port1Sink above and must leave that parent
                        // before IvCurve1.ManualSinkControl can host it. The IV curve tab is then
                        // selected to show it.
                        Port1Sink.Children.Clear();
                        tabIVCurve1.IsSelected = true;
                        IvCurve1.ManualSinkControl.Children.Add(Sink1);
                        break;

                    //IV Curve Source Mode
                    case 3:
                        // Mode 3 keeps only the common reset, so both port 1 PDO grids stay
                        // hidden.
                        break;

                    //Battery Test in Sink Mode
                    case 4:
                        // Stretches the source PDO list over two rows and two columns and shows
                        // the delay control.
                        Source1.lstSourcePDO.SetValue(Grid.RowProperty      , 0);
                        Source1.lstSourcePDO.SetValue(Grid.ColumnProperty   , 0);
                        Source1.lstSourcePDO.SetValue(Grid.RowSpanProperty  , 2);
                        Source1.lstSourcePDO.SetValue(Grid.ColumnSpanProperty,2);
                        grdSetDelay1.Visibility = Visibility.Visible;

                        //Append default PDOs to display
                        for (int i = 5; i < 21; i++)
                        {
                            // The loop runs i = 5 to 20, adding 16 entries numbered i - 4.
                            // Voltages up to 15 get 3 A and higher ones get 5 A: i = 5 gives
                            // "PDO#1 Fixed: 5V 3A", i = 16 gives "PDO#12 Fixed: 16V 5A", and i =
                            // 20 gives "PDO#16 Fixed: 20V 5A".
                            if(i > 15)
                                Source1.lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#" + (i - 4).ToString() + " Fixed: " + i.ToString() + "V 5A", isChecked = true, isVisible = Visibility.Visible });
                            else
                                Source1.lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#" + (i - 4).ToString() + " Fixed: " + i.ToString() + "V 3A", isChecked = true, isVisible = Visibility.Visible });
                        }

                        break;

                    //Battery Test in Source Mode
                    case 5:
                        // Only switches to the battery test tab; both PDO lists stay empty.
                        tabBatteryTest1.IsSelected = true;
                        break;

                    //e-Marker Test
                    case 6:
                        // A dual-port mode: port 2 is detached and its controls hidden, then both
                        // sink request lists are stretched to two rows by two columns.
                        DisablePort2_forDualPortRun();

                        Sink1.lstRequestPDO.SetValue(Grid.RowProperty      , 0);
                        Sink1.lstRequestPDO.SetValue(Grid.ColumnProperty   , 0);
                        Sink1.lstRequestPDO.SetValue(Grid.RowSpanProperty  , 2);
                        Sink1.lstRequestPDO.SetValue(Grid.ColumnSpanProperty,2);
                        Sink2.lstRequestPDO.SetValue(Grid.RowProperty      , 0);
                        Sink2.lstRequestPDO.SetValue(Grid.ColumnProperty   , 0);
                        Sink2.lstRequestPDO.SetValue(Grid.RowSpanProperty  , 2);
                        Sink2.lstRequestPDO.SetValue(Grid.ColumnSpanProperty,2);
                        break;

                    //PG, BRIVATRA in Source Mode
                    case 7:
                        // Port 2's sink list and port 1's source list are stretched. Six fixed
                        // source PDOs are added, all checked, with isVisible set to Hidden.
                        DisablePort2_forDualPortRun();

                        Sink2.lstRequestPDO.SetValue(Grid.RowProperty      , 0);
                        Sink2.lstRequestPDO.SetValue(Grid.ColumnProperty   , 0);
                        Sink2.lstRequestPDO.SetValue(Grid.RowSpanProperty  , 2);
                        Sink2.lstRequestPDO.SetValue(Grid.ColumnSpanProperty, 2);
                        Source1.lstSourcePDO.SetValue(Grid.RowProperty, 0);
                        Source1.lstSourcePDO.SetValue(Grid.ColumnProperty, 0);
                        Source1.lstSourcePDO.SetValue(Grid.RowSpanProperty, 2);
                        Source1.lstSourcePDO.SetValue(Grid.ColumnSpanProperty, 2);

                        Source1.lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#1 Fixed: 5V 3A", isChecked = true, isVisible = Visibility.Hidden });
                        Source1.lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#2 Fixed: 9V 3A", isChecked = true, isVisible = Visibility.Hidden });
                        Source1.lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#3 Fixed: 12V 3A", isChecked = true, isVisible = Visibility.Hidden });
                        Source1.lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#4 Fixed: 15V 3A", isChecked = true, isVisible = Visibility.Hidden });
                        Source1.lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#5 Fixed: 20V 3A", isChecked = true, isVisible = Visibility.Hidden });
                        Source1.lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#6 Fixed: 20V 5A", isChecked = true, isVisible = Visibility.Hidden });
                        break;

                    //Simulate Detach/Attach
                    case 8:

                        // Port 1 is set up as a source and port 2 as a sink.
                        // DisablePort2_forDualPortRun already selects port 2's sink tab, and it is
                        // selected again here; port 2's source grids are collapsed.
                        DisablePort2_forDualPortRun();
                        tabPort1AsSource.IsSelected = true;
                        tabPort2AsSink.IsSelected = true;

                        Source2.grdPortAsSource.Visibility = Visibility.Collapsed;
                        Source2.grdPortAsSource2.Visibility = Visibility.Collapsed;

                        Source1.lstSourcePDO.SetValue(Grid.RowProperty, 0);
                        Source1.lstSourcePDO.SetValue(Grid.ColumnProperty, 0);
                        Source1.lstSourcePDO.SetValue(Grid.RowSpanProperty, 2);
                        Source1.lstSourcePDO.SetValue(Grid.ColumnSpanProperty, 2);

                        Sink2.lstRequestPDO.SetValue(Grid.RowProperty, 0);
                        Sink2.lstRequestPDO.SetValue(Grid.ColumnProperty, 0);
                        Sink2.lstRequestPDO.SetValue(Grid.RowSpanProperty, 2);
                        Sink2.lstRequestPDO.SetValue(Grid.ColumnSpanProperty, 2);

                        // Port 1's sink grids are also shown, together with port 2's current
                        // control and port 1's voltage control.
                        Sink1.grdPortAsSink.Visibility = Visibility.Visible;
                        Sink1.grdPortAsSink2.Visibility = Visibility.Visible;
                        
                        grdSetVbusCurrent2.Visibility = Visibility.Visible;
                        grdSetVbusVoltage1.Visibility = Visibility.Visible;

                        // isEMarkerTest is set in this mode, then four checked fixed source PDOs
                        // are added with isVisible set to Hidden.
                        isEMarkerTest = true;
                        Source1.lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#1 Fixed: 5V 3A", isChecked = true, isVisible = Visibility.Hidden });
                        Source1.lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#2 Fixed: 9V 3A", isChecked = true, isVisible = Visibility.Hidden });
                        Source1.lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#3 Fixed: 15V 3A", isChecked = true, isVisible = Visibility.Hidden });
                        Source1.lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#4 Fixed: 20V 3A", isChecked = true, isVisible = Visibility.Hidden });
                        break;

                    //Sniffer Test
                    case 9:

                        // In EPR mode a notice is shown, but the code after it still runs, so the
                        // sniffer flag, traces and panels are applied either way.
                        if(bC2EPRMode)
                        {
                            MessageBox.Show("This test is temporarily disabled with EPR mode.", "Temporarily Disabled Test", MessageBoxButton.OK, MessageBoxImage.Information);
                        }

                        IsSniffer = true;

                        chrt1.AddGraph("D+", System.Drawing.Color.Black, null, true);
                        chrt1.AddGraph("D-", System.Drawing.Color.Purple, null, true);
                        pnlDMinusPort1.Visibility = Visibility.Visible;
                        pnlDPlusPort1.Visibility = Visibility.Visible;

                        break;

                    //Simulate Attach Detach(Sink/Source) Flip Cycle
                    case 10:
                        // Opens the flip-cycle tab and moves Source1 or Sink1 into its grid, based
                        // on that tab's own combo.
                        tabSimulateAttachDetachFlip1.IsSelected = true;
                        SetSinkSourceUIForAttachDetachFlipCycle(0);
                        break;
                }

                //Launch PORT2 based on PORT1 Selected                
                if (item < 6 || item == 9)
                {
                    // Indices below 6 and index 9 use port 1 alone. If port 2 was collapsed by
                    // DisablePort2_forDualPortRun (cases 6 to 8), its combo is set to index 1 and
                    // its handler is called directly, so port 2 is rebuilt even when index 1 was
                    // already selected and no event fires. Its controls are then shown again. Case
                    // 10 is outside this range and leaves port 2 as it is.
                    if (cboPort2 != null)
                    if(cboPort2.Visibility == Visibility.Collapsed)
                    {
                        //If disabled by a dual-port mode (DisablePort2_forDualPortRun) then select Port2 dropdown to Port2 not Port1 and enable it.
                        cboPort2.SelectedIndex = 1;
                        cboPort2_SelectionChanged(null, null);
                        // enable
                        cboPort2.Visibility = Visibility.Visible;
                        btnAttach2.Visibility = Visibility.Visible;
                        Report2.Visibility = Visibility.Visible;
                        btnStartStopTest2.Visibility = Visibility.Visible;
                    }
                }

            }


            catch (Exception ex)
            {

                Logger.WriteLog("MainWindow", "cboPort1_SelectionChanged(object sender, SelectionChangedEventArgs e)", ex.Message);
            }
        }

        /// <summary>
        /// Hides port 2 for modes where port 1's test drives both ports. Detach2 runs first, before
        /// any control is hidden. A collapsed cboPort2 is the marker cboPort1_SelectionChanged
        /// checks to restore port 2 later. On exit port 2's sink tab is selected, with its sink
        /// grids invisible and its request list empty.
        /// </summary>
        public void DisablePort2_forDualPortRun()
        {
            try
            { 
                // Disable Port 2 Visibilities
                Detach2();
                cboPort2.Visibility = Visibility.Collapsed;
                btnAttach2.Visibility = Visibility.Collapsed;
                btnStartStopTest2.Visibility = Visibility.Collapsed;
                Report2.Visibility = Visibility.Collapsed;

                tabPort2AsSink.IsSelected = true;
                Sink2.grdPortAsSink.Visibility = Visibility.Hidden;
                Sink2.grdPortAsSink2.Visibility = Visibility.Collapsed;
                Sink2.lstRequestPDO.Items.Clear();
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "DisablePort2_forDualPortRun()", ex.Message);
            }
        }

        /// <summary>
        /// Port 1 sets the enabled state of port 1's start/stop button and mode combo; any other
        /// number acts on port 2's pair.
        /// </summary>
        public void EnableDisablePort(int Port, bool Enable)
        {
            try
            {
                if (Port == 1)
                {
                    btnStartStopTest1.IsEnabled = Enable;
                    cboPort1.IsEnabled = Enable;
                }
                else
                {
                    btnStartStopTest2.IsEnabled = Enable;
                    cboPort2.IsEnabled = Enable;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "EnableDisablePort(int Port, bool Enable)", ex.Message);
            }
        }

        /// <summary>
        /// Port 0 selects port 1's controls and any other value selects port 2's. There is no
        /// try/catch here, so exceptions reach the caller; both selection handlers catch and log
        /// them.
        /// </summary>
        public void SetSinkSourceUIForAttachDetachFlipCycle(int port = 0)
        {
            if (port == 0)
            {
                // Clear All
                Port1Source.Children.Remove(Source1);
                // Removes both shared controls from their default grids and empties the flip grid,
                // so the chosen control can be parented there.
                Port1Sink.Children.Remove(Sink1);
                AttachDetachFlipCycle1.grdSinkSource.Children.Clear();

                // Clear All Port Types
                grdSetVbusVoltage1.Visibility = Visibility.Collapsed;
                grdSetVbusCurrent1.Visibility = Visibility.Collapsed;

                // Index 0 of the flip-cycle combo means source: the source grids, port 1's PDOs
                // and the voltage control are set up, and Source1 is hosted in the flip grid. Any
                // other index hosts Sink1 with an emptied request list and shows the current
                // control.
                if (AttachDetachFlipCycle1.cboxTestSetC2As.SelectedIndex == 0) // Source
                {
                    Source1.grdPortAsSource.Visibility = Visibility.Visible;
                    Source1.grdPortAsSource2.Visibility = Visibility.Visible;
                    Source1.AutoLoadPDO("1");
                    grdSetVbusVoltage1.Visibility = Visibility.Visible;

                    Port1Source.Children.Remove(Source1);
                    AttachDetachFlipCycle1.grdSinkSource.Children.Add(Source1);

                }
                else // Sink
                {
                    Sink1.grdPortAsSink.Visibility = Visibility.Visible;
                    Sink1.grdPortAsSink2.Visibility = Visibility.Visible;
                    grdSetVbusCurrent1.Visibility = Visibility.Visible;

                    Port1Sink.Children.Remove(Sink1);
                    Sink1.lstRequestPDO.Items.Clear();
                    AttachDetachFlipCycle1.grdSinkSource.Children.Add(Sink1);
                }
            }
            else
            {                
                // Clear All
                Port2Source.Children.Remove(Source2);
                Port2Sink.Children.Remove(Sink2);
                AttachDetachFlipCycle2.grdSinkSource.Children.Clear();

                // Clear All Port Types
                grdSetVbusVoltage2.Visibility = Visibility.Collapsed;
                grdSetVbusCurrent2.Visibility = Visibility.Collapsed;

                // Same choice for port 2, using Source2 and Sink2, AutoLoadPDO("2") and port 2's
                // voltage and current controls.
                if (AttachDetachFlipCycle2.cboxTestSetC2As.SelectedIndex == 0) // Source
                {
                    Source2.grdPortAsSource.Visibility = Visibility.Visible;
                    Source2.grdPortAsSource2.Visibility = Visibility.Visible;
                    Source2.AutoLoadPDO("2");
                    grdSetVbusVoltage2.Visibility = Visibility.Visible;

                    Port2Source.Children.Remove(Source2);
                    AttachDetachFlipCycle2.grdSinkSource.Children.Add(Source2);
                }
                else // Sink
                {
                    Sink2.grdPortAsSink.Visibility = Visibility.Visible;
                    Sink2.grdPortAsSink2.Visibility = Visibility.Visible;
                    grdSetVbusCurrent2.Visibility = Visibility.Visible;

                    Port2Sink.Children.Remove(Sink2);
                    Sink2.lstRequestPDO.Items.Clear();
                    AttachDetachFlipCycle2.grdSinkSource.Children.Add(Sink2);

                }
            }
        }

        /// <summary>
        /// The port 2 counterpart has a shorter mode list: indices 0 to 5 set up the same modes as
        /// port 1's first six, and index 6 is the flip cycle. It adds no QC entries or D+ and D-
        /// traces, leaves the mode flags alone and never restores another port.
        /// </summary>
        private void cboPort2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                int item = cboPort2.SelectedIndex;

                if (cboPort2r != null)
                {
                    cboPort2r.SelectedIndex = item;
                }


                // Same role lookup as port 1 using PowerRolePortTwo; an index of -1 throws and the
                // catch logs it.
                if (PowerRolePortTwo[item] && tabPort2AsSource != null)
                {
                    tabPort2AsSource.IsSelected = true;
                }
                else
                {
                    if (tabPort2AsSink != null)
                    {
                        tabPort2AsSink.IsSelected = true;
                    }
                }
                // Same single-parent rule as port 1: every possible host is emptied before Source2
                // and Sink2 return to their default grids.
                if (Port2Source != null) Port2Source.Children.Clear();
                if (Port2Sink != null) Port2Sink.Children.Clear();
                if (AttachDetachFlipCycle2 != null) AttachDetachFlipCycle2.grdSinkSource.Children.Clear();
                if (IvCurve2 != null) IvCurve2.ManualSinkControl.Children.Clear();
                if (Port2Source != null) Port2Source.Children.Add(Source2);
                if (Port2Sink != null) Port2Sink.Children.Add(Sink2);

                //Reset SourcePDO and SinkPDO list placement
                Sink2.lstRequestPDO.SetValue(Grid.RowProperty      , 1);
                Sink2.lstRequestPDO.SetValue(Grid.ColumnProperty   , 0);
                Sink2.lstRequestPDO.SetValue(Grid.RowSpanProperty  , 1);
                Sink2.lstRequestPDO.SetValue(Grid.ColumnSpanProperty, 1);
                Source2.lstSourcePDO.SetValue(Grid.RowProperty     , 1);
                Source2.lstSourcePDO.SetValue(Grid.ColumnProperty  , 0);
                Source2.lstSourcePDO.SetValue(Grid.RowSpanProperty , 1);
                Source2.lstSourcePDO.SetValue(Grid.ColumnSpanProperty, 1);

                //Hide Sink and Source voltage/current controls 
                if (grdSetVbusVoltage2 != null) grdSetVbusVoltage2.Visibility = Visibility.Collapsed;
                if (grdSetVbusCurrent2 != null) grdSetVbusCurrent2.Visibility = Visibility.Collapsed;
                if (grdIvCurveCurrentStep2 != null) grdIvCurveCurrentStep2.Visibility = Visibility.Collapsed;
                if (grdSetDelay2 != null) grdSetDelay2.Visibility = Visibility.Collapsed;

                // Resets the label that case 2 overwrites.
                Sink2.lblRequestPDO.Content = "2) Select PDO to Request";

                //Clear DLists
                if (cboPort2.Text == "Manual - Port as Source") Source1.SavePDO(Source2.lstSourcePDO, "_tmp2");
                // The SavePDO call above stores port 2's source list under "_tmp2" before it is
                // emptied here. Unlike port 1, port 2's sink grid is collapsed rather than hidden.
                Source2.grdPortAsSource.Visibility = Visibility.Collapsed;
                Source2.grdPortAsSource2.Visibility = Visibility.Collapsed;
                Source2.lstSourcePDO.Items.Clear();
                Sink2.grdPortAsSink.Visibility = Visibility.Collapsed;
                Sink2.grdPortAsSink2.Visibility = Visibility.Collapsed;
                Sink2.lstRequestPDO.Items.Clear();

                //Apply Selection Criteria
                switch (item)
                {

                    case 0://Manual - Port as Source
                        Source2.grdPortAsSource.Visibility = Visibility.Visible;
                        Source2.grdPortAsSource2.Visibility = Visibility.Visible;

                        if (grdSetVbusVoltage2 != null)
                        {
                            grdSetVbusVoltage2.Visibility = Visibility.Visible;
                        }
                        // Refills port 2's source list, which was emptied above.
                        Source2.AutoLoadPDO("2");
                        break;
                    case 1: //Manual - Port as Sink
                        Sink2.grdPortAsSink.Visibility = Visibility.Visible;
                        Sink2.grdPortAsSink2.Visibility = Visibility.Visible;
                        grdSetVbusCurrent2.Visibility = Visibility.Visible;
                        break;
                    case 2://IV Curve Sink Mode
                        Sink2.lblRequestPDO.Content = "2) Select PDOs for IV Curve Test:";
                        Sink2.grdPortAsSink2.Visibility = Visibility.Visible;
                        // Sink2 must leave Port2Sink before IvCurve2.ManualSinkControl can host
                        // it.
                        Port2Sink.Children.Clear();
                        tabIVCurve2.IsSelected = true;
                        IvCurve2.ManualSinkControl.Children.Add(Sink2);
                        break;
                    case 3://IV Curve Source Mode
                        break;
                    case 4:   // Battery Test Sink
                        // Builds the same stretched battery list as port 1: 16 entries, 5 to 15 V
                        // at 3 A and 16 to 20 V at 5 A.
                        Source2.lstSourcePDO.SetValue(Grid.RowProperty      , 0);
                        Source2.lstSourcePDO.SetValue(Grid.ColumnProperty   , 0);
                        Source2.lstSourcePDO.SetValue(Grid.RowSpanProperty  , 2);
                        Source2.lstSourcePDO.SetValue(Grid.ColumnSpanProperty,2);
                        grdSetDelay2.Visibility = Visibility.Visible;

                        //Append default PDOs to display
                        for (int i = 5; i < 21; i++)
                        {
                            if(i > 15)
                                Source2.lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#" + (i - 4).ToString() + " Fixed: " + i.ToString() + "V 5A", isChecked = true, isVisible = Visibility.Visible });
                            else
                                Source2.lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#" + (i - 4).ToString() + " Fixed: " + i.ToString() + "V 3A", isChecked = true, isVisible = Visibility.Visible });
                        }

                        break;
                    case 5:     // Battery Test Source
                        tabBatteryTest2.IsSelected = true;
                        break;
                    case 6: //Simulate Attach Detach(Sink/Source) Flip Cycle
                        tabSimulateAttachDetachFlip2.IsSelected = true;
                        // Moves Source2 or Sink2 into port 2's flip grid, based on that tab's
                        // combo.
                        SetSinkSourceUIForAttachDetachFlipCycle(1);

                        break;
                }
            }

            catch (Exception ex)
            {

                Logger.WriteLog("MainWindow", "cboPort2_SelectionChanged(object sender, SelectionChangedEventArgs e)", ex.Message);
            }
        }

        /// <summary>
        /// Splits the Description of the entry at ListIndex on single spaces. The appended space
        /// adds a trailing empty token, so a four-word entry fills five slots. Fewer tokens throw
        /// IndexOutOfRangeException, and an item that is not a listBoxItem gives null from "as" and
        /// throws. The result holds the voltage (or the PPS minimum) in [2], the PPS maximum or an
        /// empty string in [3], and the current without "A" in [4].
        /// </summary>
        public string[] GetListValueRequest(ListBox lst, int ListIndex)
        {
            string[] retval = (((lst.Items.GetItemAt(ListIndex) as listBoxItem).Description.ToString() + " ").Split(' '));
            // For example, "PDO#1 Fixed: 5V 3A" splits to {"PDO#1","Fixed:","5V","3A",""} and ends
            // as [2]="5", [3]="", [4]="3". The QC entries "QC#1  5V 3A" have a double space, which
            // yields an empty second token, so they line up the same way.
            retval[4] = retval[3].Replace("A", "");
            // PPS
            if (retval[1] == "PPS:")
            {
                // A PPS voltage token of the form "(min~max)V" is split on '~': "(3.3~11)V" gives
                // "(3.3" and "11)V", which are trimmed to "3.3" and "11".
                string[] retvals = retval[2].Split('~');
                retval[2] = retvals[0].Replace("(", "");
                retval[3] = retvals[1].Replace(")V", "");
            }
            else
            {
                retval[2] = retval[2].Replace("V", "");
                retval[3] = "";
            }

            return retval;
        }
        /// <summary>
        /// Parses source list entries exactly as GetListValueRequest does, with the same slot
        /// layout and the same failures on short or non-listBoxItem entries.
        /// </summary>
        public string[] GetListValueSource(ListBox lst, int ListIndex)
        {
            string[] retval = (((lst.Items.GetItemAt(ListIndex) as listBoxItem).Description.ToString() + " ").Split(' '));
            retval[4] = retval[3].Replace("A", "");
            // PPS
            if (retval[1] == "PPS:")
            {
                string[] retvals = retval[2].Split('~');
                retval[2] = retvals[0].Replace("(", "");
                retval[3] = retvals[1].Replace(")V", "");
            }
            else
            {
                retval[2] = retval[2].Replace("V", "");
                retval[3] = "";
            }

            return retval;
        }

        #region Temporary
        /// <summary>
        /// Queues the slider update on the window's dispatcher so callers on other threads can use
        /// it; it returns before the value is set. Src1 sets port 1's current slider and any other
        /// port sets port 2's.
        /// </summary>
        public void SetEloadCurrent(ControllerPort port, double Current)
        {
            this.Dispatcher.BeginInvoke(new ThreadStart(() => { if (port == ControllerPort.Src1) sldSetVbusCurrent1.Value = Current; else sldSetVbusCurrent2.Value = Current; }));
        }

        #endregion
    }
}
