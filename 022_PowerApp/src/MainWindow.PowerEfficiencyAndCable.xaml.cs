/*
 * Drives the per-port parts of the main window: the VBUS status colors, PPS voltage requests, the
 * start of the power efficiency test, the cable emulation choice, the negotiation mode, the report
 * pages, and the tabs or panels that hold attached equipment. Port one and port two handlers are
 * near copies that differ in the controls, lists and flags they touch. The power efficiency entry
 * points run the equipment dialog and settings reads through Dispatcher.Invoke, so they can be
 * called from any thread. They pass the chosen supply to PWREfficiency, and when they refuse they
 * run one reset: Detach, clearing the IV curve points, and clearing the sourceTest and setVbusVal
 * flags. AddItem and RemoveItem keep ListItem_Port1/2 and the graph panels in step and rebind the
 * tab controls after each change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using InteractiveDataDisplay.WPF;
using IxneRio;
using NorveVo;
using SelvaDex;
using PowerApp.TestCase;
using System.Threading;
using PowerApp.ExternalEquipment;
using System.Timers;
using System.Diagnostics;
using Flir.Atlas.Image;
using PowerApp.Controls;
using Microsoft.VisualBasic;

namespace PowerApp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Setting VBUS Status Panel
        /// <summary>
        /// Switches one port's start/stop button and reading panels between two looks. With isStart
        /// true they get the Stop icon and colored panels; otherwise they get the Play icon,
        /// Gainsboro panels and a dark blue button. BeginInvoke queues the work on the UI thread
        /// and returns at once, so it may be called from any thread, but the change is not yet
        /// visible when the call returns.
        /// </summary>
        public void SetVBusStatusPanel(ControllerPort port, bool isStart)
        {
            this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                // Each System.Drawing named color is copied channel by channel (A, R, G, B) into a
                // WPF Color, because the panels take System.Windows.Media brushes.
                Color currentColor;
                Color powerColor;
                Color voltColor;
                Color amperesColor;
                Color dminusColor;
                Color dplusColor;

                string sImageName = "";
                if (isStart)
                {
                    sImageName = "pack://application:,,,/CyviLix;component/Images/Stop.png";
                    // While running, the button turns red and each reading panel gets its own
                    // color, so current, voltage, power, D+ and D- can be told apart.
                    currentColor = Color.FromArgb(System.Drawing.Color.Red.A, System.Drawing.Color.Red.R, System.Drawing.Color.Red.G, System.Drawing.Color.Red.B);
                    powerColor = Color.FromArgb(System.Drawing.Color.Green.A, System.Drawing.Color.Green.R, System.Drawing.Color.Green.G, System.Drawing.Color.Green.B);
                    voltColor = Color.FromArgb(System.Drawing.Color.Blue.A, System.Drawing.Color.Blue.R, System.Drawing.Color.Blue.G, System.Drawing.Color.Blue.B);
                    dminusColor = Color.FromArgb(System.Drawing.Color.Purple.A, System.Drawing.Color.Purple.R, System.Drawing.Color.Purple.G, System.Drawing.Color.Purple.B);
                    dplusColor = Color.FromArgb(System.Drawing.Color.Black.A, System.Drawing.Color.Black.R, System.Drawing.Color.Black.G, System.Drawing.Color.Black.B);
                    amperesColor = Color.FromArgb(System.Drawing.Color.Red.A, System.Drawing.Color.Red.R, System.Drawing.Color.Red.G, System.Drawing.Color.Red.B);
                }
                else
                {
                    sImageName = "pack://application:,,,/CyviLix;component/Images/Play.png";
                    amperesColor = Color.FromArgb(System.Drawing.Color.Gainsboro.A, System.Drawing.Color.Gainsboro.R, System.Drawing.Color.Gainsboro.G, System.Drawing.Color.Gainsboro.B);
                    voltColor = Color.FromArgb(System.Drawing.Color.Gainsboro.A, System.Drawing.Color.Gainsboro.R, System.Drawing.Color.Gainsboro.G, System.Drawing.Color.Gainsboro.B);
                    powerColor = Color.FromArgb(System.Drawing.Color.Gainsboro.A, System.Drawing.Color.Gainsboro.R, System.Drawing.Color.Gainsboro.G, System.Drawing.Color.Gainsboro.B);
                    dplusColor = Color.FromArgb(System.Drawing.Color.Gainsboro.A, System.Drawing.Color.Gainsboro.R, System.Drawing.Color.Gainsboro.G, System.Drawing.Color.Gainsboro.B);
                    dminusColor = Color.FromArgb(System.Drawing.Color.Gainsboro.A, System.Drawing.Color.Gainsboro.R, System.Drawing.Color.Gainsboro.G, System.Drawing.Color.Gainsboro.B);
                    currentColor = Color.FromArgb(System.Drawing.Color.DarkBlue.A, System.Drawing.Color.DarkBlue.R, System.Drawing.Color.DarkBlue.G, System.Drawing.Color.DarkBlue.B);

                }

                // Any port value other than PortOne falls into the port two branch.
                if (port == ControllerPort.PortOne)
                {
                    btnStartStopTest1.Background = new SolidColorBrush(currentColor);           //Start AND Stop Button Background Color
                    btnImage1.Source = new ImageSourceConverter().ConvertFromString(sImageName) as ImageSource;
                    pnlCurrentValuePort1.Background = new SolidColorBrush(amperesColor);        //Amperes Background Color
                    pnlVoltageValuePort1.Background = new SolidColorBrush(voltColor);           //Voltage Background Color
                    pnlPowerValuePort1.Background = new SolidColorBrush(powerColor);            //Power Background Color
                    pnlDPlusValuePort1.Background = new SolidColorBrush(dplusColor);            //DPlus Background Color
                    pnlDMinusValuePort1.Background = new SolidColorBrush(dminusColor);          //DMinus Background Color
                    // The emulator window mirrors only port one, and only its current, voltage and
                    // power panels.
                    if (isEmulator)
                    {
                        Emulator.pnlCurrentValueEmulator.Background = new SolidColorBrush(amperesColor);        //Amperes Background Color
                        Emulator.pnlVoltageValueEmulator.Background = new SolidColorBrush(voltColor);           //Voltage Background Color
                        Emulator.pnlPowerValueEmulator.Background = new SolidColorBrush(powerColor);            //Power Background Color
                    }
                }
                else
                {
                    // Port two has no D+ or D- panels to recolor here, so five controls change
                    // instead of the eight changed for port one.
                    btnStartStopTest2.Background = new SolidColorBrush(currentColor);           //Start AND Stop Button Background Color
                    btnImage2.Source = new ImageSourceConverter().ConvertFromString(sImageName) as ImageSource;
                    pnlCurrentValuePort2.Background = new SolidColorBrush(amperesColor);        //Amperes Background Color
                    pnlVoltageValuePort2.Background = new SolidColorBrush(voltColor);           //Voltage Background Color
                    pnlPowerValuePort2.Background = new SolidColorBrush(powerColor);            //Power Background Color
                }
            }));
        }
        #endregion
        private void btnSavePDO2_Click(object sender, RoutedEventArgs e)
        {
            // Saves the PDO request list shown in Sink2 through Source2 and passes an empty string
            // as the second argument.
            Source2.SavePDO(Sink2.lstRequestPDO, "");
        }

        /// <summary>
        /// Asks for a PPS voltage and sends a programmable request on port one that combines that
        /// voltage with the current slider. Input that IsNumeric rejects, such as an empty or
        /// cancelled box, sends nothing.
        /// </summary>
        private void btnRequestNewAPDO1_Click(object sender, RoutedEventArgs e)
        {
            //To get access to change Voltage
            string ppsVoltage = Interaction.InputBox("Please select new PPS voltage", "PPS");
            if (Microsoft.VisualBasic.Information.IsNumeric(ppsVoltage))
            {
                RequestMessage reqMessage = new RequestMessage(false);
                // Both uint casts bind before the multiplication, so only the whole part of each
                // value is scaled. A slider at 3 gives 3*1000/50 = 60, and an input of 9 gives
                // 9*1000/20 = 450. ListIndex1 goes through unchanged as the third argument.
                reqMessage.AddProgramRequestDataObj(((uint)sldSetVbusCurrent1.Value * 1000) / 50, (uint)Convert.ToDouble(ppsVoltage) * 1000 / 20, (uint)ListIndex1);
                C2.SendPdoRequestMessage(reqMessage, ControllerPort.PortOne);
            }
        }

        /// <summary>
        /// Port two copy of the handler above: it reads sldSetVbusCurrent2 and ListIndex2 and sends
        /// on PortTwo.
        /// </summary>
        private void btnRequestNewAPDO2_Click(object sender, RoutedEventArgs e)
        {
            //To get access to change Voltage
            string ppsVoltage = Interaction.InputBox("Please select new PPS voltage", "PPS");
            if (Microsoft.VisualBasic.Information.IsNumeric(ppsVoltage))
            {
                RequestMessage reqMessage = new RequestMessage(false);
                reqMessage.AddProgramRequestDataObj(((uint)sldSetVbusCurrent2.Value * 1000) / 50, (uint)Convert.ToDouble(ppsVoltage) * 1000 / 20, (uint)ListIndex2);
                C2.SendPdoRequestMessage(reqMessage, ControllerPort.PortTwo);
            }
        }


        /// <summary>
        /// Starts the power efficiency test on port one after the user picks a connected supply or
        /// power meter assigned to that port. If no equipment is chosen, the APE7100 is busy
        /// plotting, or no VAC option is ticked, it shows a message and undoes the port setup. That
        /// reset runs Detach1, clears ivCurvePointsPort1 and sets sourceTest1 and setVbusVal1 to
        /// false.
        /// </summary>
        private void TestPowerEfficiency1()
        {
            #region 1. to wait till transmition of power from Battery / PowerSupply 2. To start test
            Report1.EfficiencyMiscPlot.ClearPoints();
            // Set inside the dispatcher delegate and read after it. Dispatcher.Invoke is
            // synchronous, so the value is final before the null check below. It stays null if
            // nothing is listed, the dialog is not accepted, or no ID matches.
            PowerAppEquipmentBase EquipmentToUse = null;
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    SelectEquipmentDialog SelectEqp = new SelectEquipmentDialog();

                    // Only GPM8213 and APE7100 units that report a live connection and whose
                    // CurrentPort is PortOne are offered. Each entry is the equipment name, a
                    // space and its ID.
                    for (int i = 0; i < ListOfEquipmentsConnected.Count; i++)
                    {
                        if (ListOfEquipmentsConnected[i].GetType() == typeof(ExternalEquipment.GPM8213.InstekGPM8213Runtime))
                        {
                            if (ListOfEquipmentsConnected[i].GetEquipmentConnectionStatus())
                            {
                                if (ListOfEquipmentsConnected[i].CurrentPort == PowerAppEquipmentBase.CurrentTestPort.PortOne)
                                {

                                    SelectEqp.cboxEquipmentSelect.Items.Add(ListOfEquipmentsConnected[i].EquipmentName + " " + ListOfEquipmentsConnected[i].ID.ToString());

                                }
                            }
                        }

                        if (ListOfEquipmentsConnected[i].GetType() == typeof(ExternalEquipment.APE7100.InstekAPE7100Runtime))
                        {
                            if (ListOfEquipmentsConnected[i].GetEquipmentConnectionStatus())
                            {
                                if (ListOfEquipmentsConnected[i].CurrentPort == PowerAppEquipmentBase.CurrentTestPort.PortOne)
                                {
                                    SelectEqp.cboxEquipmentSelect.Items.Add(ListOfEquipmentsConnected[i].EquipmentName + " " + ListOfEquipmentsConnected[i].ID.ToString());

                                }
                            }
                        }
                    }

                    try
                    {
                        // With no entries the dialog is never shown, so EquipmentToUse stays null
                        // and the PSU-not-linked message follows.
                        if (SelectEqp.cboxEquipmentSelect.Items.Count > 0)
                        {
                            SelectEqp.cboxEquipmentSelect.SelectedIndex = 0;
                            // ShowDialog returns a nullable bool, and only an explicit true counts
                            // as accepted.
                            if (SelectEqp.ShowDialog() == true)
                            {
                                // int.Parse throws on text that is not a whole number. The catch
                                // below logs and shows the error, and EquipmentToUse stays null,
                                // so the no-PSU reset then runs as well.
                                int EquipmentIDSelected = int.Parse(SelectEqp.EquipmentIDSelected);

                                // Takes the first equipment in the whole list with that ID,
                                // whatever its type or port.
                                for (int i = 0; i < ListOfEquipmentsConnected.Count; i++)
                                {
                                    if (ListOfEquipmentsConnected[i].ID == EquipmentIDSelected)
                                    {
                                        EquipmentToUse = ListOfEquipmentsConnected[i];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLog("MainWindow", "TestPowerEfficiency1()", ex.Message);
                        MessageBox.Show(ex.Message, "Unexpected Error When Running Power Efficiency Port 1", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                }));

                // The type checks below choose the route. A selected object of any other type
                // starts no test and runs no reset.
                if (EquipmentToUse != null)
                {
                    if (EquipmentToUse.GetType() == typeof(ExternalEquipment.APE7100.InstekAPE7100Runtime))
                    {

                        ExternalEquipment.APE7100.InstekAPE7100Runtime InstekPSU = (ExternalEquipment.APE7100.InstekAPE7100Runtime)EquipmentToUse;

                        // A supply that is drawing the power graph is refused, and its status is
                        // left as it was.
                        if (InstekPSU.EquipmentStatus != "Plotting Power Graph")
                        {
                            // The status marks the supply busy while the test runs. It is set back
                            // to Connected after TestPowerEfficiency returns, and also after the
                            // VAC check fails.
                            InstekPSU.EquipmentStatus = "Running PE Test";

                            int SelectedVACSettings = 0;
                            // GetSelectedVACSettings is read on the UI thread. The Func's return
                            // value is discarded, and the count reaches this method through the
                            // captured variable.
                            this.Dispatcher.Invoke(new Func<int>(() =>
                            {
                                SelectedVACSettings = InstekPSU.GetSelectedVACSettings().Count;
                                return SelectedVACSettings;
                            }));

                            // At least one VAC option must be ticked in the equipment settings;
                            // with zero, the test is not started.
                            if (SelectedVACSettings > 0)
                            {
                                PWREfficiency.TestPowerEfficiency(ControllerPort.PortOne, InstekPSU);
                            }
                            else
                            {
                                MessageBox.Show("Please check at least one option for VAC setting under the equipment's settings", "VAC Setting Required", MessageBoxButton.OK, MessageBoxImage.Error);
                                Detach1(false, "", -1);
                                ivCurvePointsPort1.ClearValues();
                                sourceTest1 = false;
                                setVbusVal1 = false;
                            }
                            InstekPSU.EquipmentStatus = "Connected";
                        }
                        else
                        {
                            MessageBox.Show("You are not allowed to run PE test while power plot is running", "Cannot Run Power Efficiency At This Time", MessageBoxButton.OK, MessageBoxImage.Warning);
                            Detach1(false, "", -1);
                            ivCurvePointsPort1.ClearValues();
                            sourceTest1 = false;
                            setVbusVal1 = false;
                        }
                    }
                    else if (EquipmentToUse.GetType() == typeof(ExternalEquipment.GPM8213.InstekGPM8213Runtime))
                    {
                        // A GPM8213 goes straight to the test, with no busy-status check and no
                        // VAC check.
                        ExternalEquipment.GPM8213.InstekGPM8213Runtime InstekPSU = (ExternalEquipment.GPM8213.InstekGPM8213Runtime)EquipmentToUse;
                        PWREfficiency.TestPowerEfficiency(ControllerPort.PortOne, InstekPSU);
                    }

                }
                else
                {
                    MessageBox.Show("Please connect a Power Supply Unit as it is required for Power Efficiency test", "PSU not linked", MessageBoxButton.OK, MessageBoxImage.Error);
                    Detach1(false, "", -1);
                    ivCurvePointsPort1.ClearValues();
                    sourceTest1 = false;
                    setVbusVal1 = false;
                }
            }
            catch (Exception ex)
            {
                // Logs and shows any exception from the selection or the test. The port setup is
                // not reset on this path.
                Logger.WriteLog("MainWindow", "TestPowerEfficiency1()", ex.Message);
                MessageBox.Show(ex.Message, "Unexpected Error When Running Power Efficiency On Port 1", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            #endregion
        }

        /// <summary>
        /// Port two version of TestPowerEfficiency1, which resets through Detach2,
        /// ivCurvePointsPort2, sourceTest2 and setVbusVal2. It has no try/catch, so exceptions,
        /// including int.Parse on the selected ID, reach the caller. It neither checks nor sets the
        /// APE7100 EquipmentStatus.
        /// </summary>
        private void TestPowerEfficiency2()
        {
            #region 1. to wait till transmition of power from Battery / PowerSupply 2. To start test
            Report2.EfficiencyMiscPlot.ClearPoints();

            PowerAppEquipmentBase EquipmentToUse = null;
            this.Dispatcher.Invoke(new Action(() =>
            {
                SelectEquipmentDialog SelectEqp = new SelectEquipmentDialog();

                // Offers GPM8213 and APE7100 units that are connected and whose CurrentPort is
                // PortTwo.
                for (int i = 0; i < ListOfEquipmentsConnected.Count; i++)
                {
                    if (ListOfEquipmentsConnected[i].GetType() == typeof(ExternalEquipment.GPM8213.InstekGPM8213Runtime))
                    {
                        if (ListOfEquipmentsConnected[i].GetEquipmentConnectionStatus())
                        {
                            if (ListOfEquipmentsConnected[i].CurrentPort == PowerAppEquipmentBase.CurrentTestPort.PortTwo)
                            {

                                SelectEqp.cboxEquipmentSelect.Items.Add(ListOfEquipmentsConnected[i].EquipmentName + " " + ListOfEquipmentsConnected[i].ID.ToString());
                                break;
                            }
                        }
                    }

                    if (ListOfEquipmentsConnected[i].GetType() == typeof(ExternalEquipment.APE7100.InstekAPE7100Runtime))
                    {
                        if (ListOfEquipmentsConnected[i].GetEquipmentConnectionStatus())
                        {
                            if (ListOfEquipmentsConnected[i].CurrentPort == PowerAppEquipmentBase.CurrentTestPort.PortTwo)
                            {
                                SelectEqp.cboxEquipmentSelect.Items.Add(ListOfEquipmentsConnected[i].EquipmentName + " " + ListOfEquipmentsConnected[i].ID.ToString());
                                break;
                            }
                        }
                    }
                }
                if (SelectEqp.cboxEquipmentSelect.Items.Count > 0)
                {
                    SelectEqp.cboxEquipmentSelect.SelectedIndex = 0;
                    if (SelectEqp.ShowDialog() == true)
                    {
                        int EquipmentIDSelected = int.Parse(SelectEqp.EquipmentIDSelected);

                        for (int i = 0; i < ListOfEquipmentsConnected.Count; i++)
                        {
                            if (ListOfEquipmentsConnected[i].ID == EquipmentIDSelected)
                            {
                                EquipmentToUse = ListOfEquipmentsConnected[i];
                                break;
                            }
                        }
                    }
                }
            }));

            // The same type routing as port one: an APE7100 needs a ticked VAC option, and a
            // GPM8213 goes straight to the test.
            if (EquipmentToUse != null)
            {
                if (EquipmentToUse.GetType() == typeof(ExternalEquipment.APE7100.InstekAPE7100Runtime))
                {
                    ExternalEquipment.APE7100.InstekAPE7100Runtime InstekPSU = (ExternalEquipment.APE7100.InstekAPE7100Runtime)EquipmentToUse;

                    int SelectedVACSettings = 0;
                    this.Dispatcher.Invoke(new Func<int>(() =>
                    {
                        SelectedVACSettings = InstekPSU.GetSelectedVACSettings().Count;
                        return SelectedVACSettings;
                    }));

                    if (SelectedVACSettings > 0)
                    {
                        PWREfficiency.TestPowerEfficiency(ControllerPort.PortTwo, InstekPSU);
                    }
                    else
                    {
                        // The same refusal as port one, but shown with a warning icon instead of
                        // an error icon.
                        MessageBox.Show("Please check at least one option for VAC setting under the equipment's settings", "VAC Setting Required", MessageBoxButton.OK, MessageBoxImage.Warning);
                        Detach2(false, "", -1);
                        ivCurvePointsPort2.ClearValues();
                        sourceTest2 = false;
                        setVbusVal2 = false;
                    }
                }
                else if (EquipmentToUse.GetType() == typeof(ExternalEquipment.GPM8213.InstekGPM8213Runtime))
                {
                    ExternalEquipment.GPM8213.InstekGPM8213Runtime InstekPSU = (ExternalEquipment.GPM8213.InstekGPM8213Runtime)EquipmentToUse;
                    PWREfficiency.TestPowerEfficiency(ControllerPort.PortTwo, InstekPSU);
                }
            }
            else
            {
                MessageBox.Show("Please connect a Power Supply Unit as it is required for Power Efficiency test", "PSU not linked", MessageBoxButton.OK, MessageBoxImage.Error);
                Detach2(false, "", -1);
                ivCurvePointsPort2.ClearValues();
                sourceTest2 = false;
                setVbusVal2 = false;
            }
            #endregion
        }

        #region Tab1
        /// <summary>
        /// SelectionChanged is a routed event, so it also arrives from selectors nested inside the
        /// tab control. The handler only asks whether the results tab is now selected. tabResults
        /// is null while the window is still being built, and the early return covers that.
        /// </summary>
        private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (tabResults == null)
                    return;
                if (tabResults.IsSelected)
                {
                    // Both report pages refresh on every visit to the results tab.
                    // Dispatcher.Invoke called on the UI thread runs each delegate at once, in
                    // order.
                    this.Dispatcher.Invoke(new Action(() => Report1.RefreshPage()));
                    this.Dispatcher.Invoke(new Action(() => Report2.RefreshPage()));
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the tab change itself still takes effect.
                Logger.WriteLog("MainWindow", "MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)", ex.Message);
            }
        }

        private void CboPort1r_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Points port one's report browser at the local Result.html with the selected index as
            // the result id. For example, index 2 gives ...\temp\Report1\Result.html?id=Result2,
            // and with nothing selected the index is -1, which gives Result-1.
            Report1.WebBrowser.Address = (System.Windows.Forms.Application.StartupPath + "\\temp\\Report1\\Result.html?id=Result" + cboPort1r.SelectedIndex.ToString());
        }

        /// <summary>
        /// Unlike port one, the id comes from the selected item's Tag, not its index. With no
        /// selection, an item that is not a FrameworkElement, or a null Tag, it falls back to -1.
        /// </summary>
        private void CboPort2r_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Port 2's modes are tagged with their result id (its flip cycle, index 6, writes Result10).
            Report2.WebBrowser.Address = (System.Windows.Forms.Application.StartupPath + "\\temp\\Report2\\Result.html?id=Result" + ((cboPort2r.SelectedItem as FrameworkElement)?.Tag ?? -1));
        }


        /// <summary>
        /// Shared by the port one cable radio buttons. Checked fires for the button that becomes
        /// checked, and SetCablePort1 reads which one that is.
        /// </summary>
        private void RdoPort1Cable_Checked(object sender, RoutedEventArgs e)
        {
            SetCablePort1();
        }


        /// <summary>
        /// Applies the port one cable choice to C2. The normal radio uses a plain Type-C cable, the
        /// 3A radio emulates an e-marked cable with 3, and any other state, including no radio
        /// checked, emulates one with 5. Nothing is sent while grdPort1Cable is disabled, so the
        /// choice only takes effect through a later call made while the grid is enabled.
        /// </summary>
        public void SetCablePort1()
        {

            if (grdPort1Cable.IsEnabled)
            {
                if (rdoPort1Normal.IsChecked == true)
                {
                    C2.UseTypeCCable(ControllerPort.PortOne);
                }
                else if (rdoPort1BRIVATRACable3A.IsChecked == true)
                {
                    SetCable_Emarked(ControllerPort.PortOne, 3, EmulateCableOn.PDO);
                }
                else
                {
                    SetCable_Emarked(ControllerPort.PortOne, 5, EmulateCableOn.PDO);

                }
            }
        }

        private void RdoPort2Cable_Checked(object sender, RoutedEventArgs e)
        {
            SetCablePort2();
        }

        /// <summary>
        /// Port two copy of SetCablePort1, gated by grdPort2Cable.
        /// </summary>
        public void SetCablePort2()
        {
            if (grdPort2Cable.IsEnabled)
            {
                if (rdoPort2Normal.IsChecked == true)
                {
                    C2.UseTypeCCable(ControllerPort.PortTwo);
                }
                else if (rdoPort2BRIVATRACable3A.IsChecked == true)
                {
                    SetCable_Emarked(ControllerPort.PortTwo, 3, EmulateCableOn.PDO);
                }
                else
                {
                    SetCable_Emarked(ControllerPort.PortTwo, 5, EmulateCableOn.PDO);

                }
            }
        }

        /// <summary>
        /// Switches the sink panel between PD and QC negotiation. Sink1 is null while the window is
        /// still being built, and Checked can already fire then, so the handler returns until the
        /// sinks exist. Both sinks' request lists are emptied, but only Sink1's buttons and entries
        /// are set up.
        /// </summary>
        private void RdoNegotiation_Checked(object sender, RoutedEventArgs e)
        {
            //negotiation
            if (Sink1 == null)
                return;
            Sink1.lstRequestPDO.Items.Clear();
            Sink2.lstRequestPDO.Items.Clear();
            // PD mode hides the 200 mV step buttons and shows the button that reads source caps
            // from the device, leaving the request list empty until then.
            if (rdoNegotiationPD.IsChecked == true)
            {
                Sink1.btnQCIncrement200mV.Visibility = Visibility.Hidden;
                Sink1.btnQCDecrement200mV.Visibility = Visibility.Hidden;
                Sink1.btnGetDutPDO.Content = "1) Get PD source caps";
                Sink1.btnGetDutPDO.Visibility = Visibility.Visible;
            }
            else
            {
                Sink1.btnQCIncrement200mV.Visibility = Visibility.Visible;
                Sink1.btnQCDecrement200mV.Visibility = Visibility.Visible;
                Sink1.btnGetDutPDO.Content = "1) Set QC mode";
                // QC mode collapses the caps button and shows the 200 mV steps. The list is filled
                // with three fixed QC entries instead of caps read from the device, and the first
                // entry is selected.
                Sink1.btnGetDutPDO.Visibility = Visibility.Collapsed;

                Sink1.lstRequestPDO.Items.Add(new listBoxItem { Description = "QC#1  5V 3A", isChecked = true, isVisible = Visibility.Visible });
                Sink1.lstRequestPDO.Items.Add(new listBoxItem { Description = "QC#2  9V 2A", isChecked = true, isVisible = Visibility.Visible });
                Sink1.lstRequestPDO.Items.Add(new listBoxItem { Description = "QC#3  12V 1.5A", isChecked = true, isVisible = Visibility.Visible });
                
                Sink1.lstRequestPDO.SelectedIndex = 0;
            }
        }
        #endregion

        private void btnBRIVATRA_FLIR_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnAPE7100_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Undoes AddItem for one port. A five-port switch control is removed as a tab, found by
        /// comparing each tab header with its LinkedEquipment.ITEM_NAME, so it is found only when
        /// that name equals the header AddItem set. Any other control is taken out of the port's
        /// graph panel. Ports other than 1 and 2 do nothing, and exceptions are only logged.
        /// </summary>
        public void RemoveItem(int Port, UserControl control)
        {
            try
            {
                if (Port == 1)
                {
                    //Check if the user is attaching the 5 Port Switch
                    if (control.GetType() == typeof(ExternalEquipment.FivePortSwitch.FivePortSwitchControl))
                    {
                        // i counts the tabs passed over, so after the loop it is the index of the
                        // matching tab.
                        int i = 0;
                        bool SelectedTab = true;
                        bool ContainTabItem = false;
                        // Records whether any tab was selected, so the selection moves to the
                        // first tab only if one was shown before.
                        if (Port1TabControl.SelectedIndex == -1)
                        {
                            SelectedTab = false;
                        }

                        foreach (System.Windows.Controls.TabItem TabItemObject in ListItem_Port1)
                        {
                            if (TabItemObject.Header.ToString() == (control as ExternalEquipment.FivePortSwitch.FivePortSwitchControl).LinkedEquipment.ITEM_NAME)
                            {
                                ContainTabItem = true;
                                break;
                            }
                            i++;
                        }

                        // A header that matches no tab leaves the list and the binding untouched.
                        if (ContainTabItem == true)
                        {
                            ListItem_Port1.RemoveAt(i);

                            // DataContext is set to null and back because assigning the same list
                            // instance again would not count as a change, and the tab control
                            // would not rebind.
                            Port1TabControl.DataContext = null;
                            Port1TabControl.DataContext = ListItem_Port1;

                            if (SelectedTab == true)
                            {
                                Port1TabControl.SelectedIndex = 0;
                            }
                        }

                    }
                    else
                    {
                        PortOneGraphPointsPanel.Children.Remove(control);
                    }
                }

                // Port two mirror of the block above, using ListItem_Port2, Port2TabControl and
                // PortTwoGraphPointsPanel.
                if (Port == 2)
                {
                    //Check if the user is attaching the 5 Port Switch
                    if (control.GetType() == typeof(ExternalEquipment.FivePortSwitch.FivePortSwitchControl))
                    {
                        bool SelectedTab = true;
                        bool ContainTabItem = false;
                        if (Port2TabControl.SelectedIndex == -1)
                        {
                            SelectedTab = false;
                        }

                        int i = 0;
                        foreach (TabItem TabItemObject in ListItem_Port2)
                        {
                            if (TabItemObject.Header.ToString() == (control as ExternalEquipment.FivePortSwitch.FivePortSwitchControl).LinkedEquipment.ITEM_NAME)
                            {
                                ContainTabItem = true;
                                break;
                            }
                            i++;
                        }

                        if (ContainTabItem == true)
                        {
                            ListItem_Port2.RemoveAt(i);

                            Port2TabControl.DataContext = null;
                            Port2TabControl.DataContext = ListItem_Port2;

                            if (SelectedTab == true)
                            {
                                Port2TabControl.SelectedIndex = 0;
                            }
                        }

                    }
                    else
                    {
                        PortTwoGraphPointsPanel.Children.Remove(control);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "RemoveItem(int Port, string str)", ex.Message);
            }
        }

        /// <summary>
        /// Attaches an equipment control to a port. A five-port switch runtime gets its own tab,
        /// headed by the runtime's ITEM_NAME and built from the TabHeader template. Any other
        /// equipment's control goes into the graph points panel with the equipment stored in its
        /// Tag. Unlike RemoveItem there is no try/catch, so FindResource throwing on a missing
        /// TabHeader resource reaches the caller.
        /// </summary>
        public void AddItem(int Port, PowerAppEquipmentBase eqp, UserControl obj)
        {
            if (Port == 1)
            {
                //Check if the user is attaching the 5 Port Switch
                if (eqp.GetType() == typeof(ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime))
                {
                    bool SelectedTab = true;

                    // Records whether a tab was selected before the add, so the selection moves to
                    // the first tab only if one was shown.
                    if (Port1TabControl.SelectedIndex == -1)
                    {
                        SelectedTab = false;
                    }

                    TabItem ti = new TabItem();
                    ti.Header = (eqp as ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime).ITEM_NAME;
                    // The name uses the count before the add; with two tabs already listed, the
                    // new one is named tab2.
                    int i = ListItem_Port1.Count;
                    ti.Name = string.Format("tab{0}", i);
                    ti.HeaderTemplate = Port1TabControl.FindResource("TabHeader") as DataTemplate;
                    ti.Content = obj;

                    ListItem_Port1.Add(ti);

                    // Cleared first so that reassigning the same list makes the tab control rebind
                    // and show the new tab.
                    Port1TabControl.DataContext = null;
                    Port1TabControl.DataContext = ListItem_Port1;

                    if (SelectedTab == true)
                    {
                        Port1TabControl.SelectedIndex = 0;
                    }
                }
                else
                {
                    // The equipment is stored in the control's Tag before the control joins the
                    // port one panel.
                    obj.Tag = eqp;
                    PortOneGraphPointsPanel.Children.Add(obj);
                }
            }

            // Port two mirror, using ListItem_Port2, Port2TabControl and PortTwoGraphPointsPanel.
            if (Port == 2)
            {
                //Check if the user is attaching the 5 Port Switch
                if (eqp.GetType() == typeof(ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime))
                {
                    bool SelectedTab = true;

                    if (Port2TabControl.SelectedIndex == -1)
                    {
                        SelectedTab = false;
                    }

                    TabItem ti = new TabItem();
                    ti.Header = (eqp as ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime).ITEM_NAME;
                    int i = ListItem_Port2.Count;
                    ti.Name = string.Format("tab{0}", i);
                    ti.HeaderTemplate = Port2TabControl.FindResource("TabHeader") as DataTemplate;
                    ti.Content = obj;

                    ListItem_Port2.Add(ti);

                    Port2TabControl.DataContext = null;
                    Port2TabControl.DataContext = ListItem_Port2;

                    if (SelectedTab == true)
                    {
                        Port2TabControl.SelectedIndex = 0;
                    }
                }
                else
                {
                    obj.Tag = eqp;
                    PortTwoGraphPointsPanel.Children.Add(obj);
                }
            }
        }

        public void AddNewTab()
        {
        }

        /// <summary>
        /// Finds the first external-equipment tab whose header equals mouseDownTabTitle. It
        /// detaches the connected runtime whose rebuilt display name equals that header, choosing
        /// which runtime type to search from the tab content's type. It then rebinds the tab
        /// control to ExternalControl.ListItem, selects the first tab and stops. A title that
        /// matches no tab changes nothing.
        /// </summary>
        public void RemoveExternalFormTab(string mouseDownTabTitle)
        {
            foreach (TabItem TabItemObject in ExternalControl.BRIVATRATabControl.Items)
            {
                string str = TabItemObject.Header.ToString();
                if (str == mouseDownTabTitle)
                {
                    // Battery monitor headers are EquipmentName, then a space, A and the ID, so an
                    // ID of 3 gives a header ending in A3. Only the first matching runtime is
                    // detached.
                    if (TabItemObject.Content.GetType() == typeof(ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl))
                    {
                        foreach(PowerAppEquipmentBase eq in ListOfEquipmentsConnected)
                        {
                            if (eq.GetType() == typeof(ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime))
                            {
                                ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime Runtime = (ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime)eq;
                                string EquipmentName = Runtime.EquipmentName + " A" + Runtime.ID.ToString();
                                if(EquipmentName == str)
                                {
                                    Runtime.Detached();
                                    break;
                                }
                            }
                        }
                    }

                    // FLIR runtimes are matched on the fixed text FLIR Thermal, a space and the
                    // ID, not on EquipmentName.
                    if (TabItemObject.Content.GetType() == typeof(ExternalEquipment.FLIR.usrFLIRControl))
                    {
                        foreach (PowerAppEquipmentBase eq in ListOfEquipmentsConnected)
                        {
                            if (eq.GetType() == typeof(ExternalEquipment.FLIR.FLIRRuntime))
                            {
                                ExternalEquipment.FLIR.FLIRRuntime Runtime = (ExternalEquipment.FLIR.FLIRRuntime)eq;
                                string EquipmentName = "FLIR Thermal " + Runtime.ID.ToString();
                                if (EquipmentName == str)
                                {
                                    Runtime.Detached();
                                    break;
                                }
                            }
                        }
                    }

                    // HTML5 battery monitor headers put W before the ID, where the other battery
                    // monitor puts A.
                    if (TabItemObject.Content.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5))
                    {
                        foreach (PowerAppEquipmentBase eq in ListOfEquipmentsConnected)
                        {
                            if (eq.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5))
                            {
                                ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5 Runtime = (ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5)eq;
                                string EquipmentName = Runtime.EquipmentName + " W" + Runtime.ID.ToString();
                                if (EquipmentName == str)
                                {
                                    Runtime.Detached();
                                    break;
                                }
                            }
                        }
                    }

                    // GPM8213 and APE7100 headers use ConnectionID after the name instead of ID.
                    if (TabItemObject.Content.GetType() == typeof(ExternalEquipment.GPM8213.usrInstekGPM8213Control))
                    {
                        foreach (PowerAppEquipmentBase eq in ListOfEquipmentsConnected)
                        {
                            if (eq.GetType() == typeof(ExternalEquipment.GPM8213.InstekGPM8213Runtime))
                            {
                                ExternalEquipment.GPM8213.InstekGPM8213Runtime Runtime = (ExternalEquipment.GPM8213.InstekGPM8213Runtime)eq;
                                string EquipmentName = Runtime.EquipmentName + " " + Runtime.ConnectionID;
                                if (EquipmentName == str)
                                {
                                    Runtime.Detached();
                                    break;
                                }
                            }
                        }
                    }

                    if (TabItemObject.Content.GetType() == typeof(ExternalEquipment.APE7100.usrInstekAPE7100Control))
                    {
                        foreach (PowerAppEquipmentBase eq in ListOfEquipmentsConnected)
                        {
                            if (eq.GetType() == typeof(ExternalEquipment.APE7100.InstekAPE7100Runtime))
                            {
                                ExternalEquipment.APE7100.InstekAPE7100Runtime Runtime = (ExternalEquipment.APE7100.InstekAPE7100Runtime)eq;
                                string EquipmentName = Runtime.EquipmentName +  " " + Runtime.ConnectionID;
                                if (EquipmentName == str)
                                {
                                    Runtime.Detached();
                                    break;
                                }
                            }
                        }
                    }

                    // Cleared and reassigned so the tab control rebinds to
                    // ExternalControl.ListItem, after which the first tab is selected.
                    ExternalControl.BRIVATRATabControl.DataContext = null;
                    ExternalControl.BRIVATRATabControl.DataContext = ExternalControl.ListItem;
                    ExternalControl.BRIVATRATabControl.SelectedIndex = 0;
                    // Stops after the first tab with that title, so the enumeration of Items does
                    // not go on after the tab control has been rebound.
                    break;
                }
            }
        }
    }
}
