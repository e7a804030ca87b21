/*
 * Drives the main window's port 1 and port 2 test runs. The sequencer entry points pick a test in
 * cboPort1 or cboPort2, fill the IV curve sliders or the PDO list, and prepare a port. RunPort1
 * does the same preparation and then starts the test chosen by cboPort1's index, either directly
 * or on WorkerThread1. Preparing a port starts the C2 stream once (tracked by HasStreamStarted),
 * sets the cable, detaches, applies EPR settings, resets the chart time base and flags, and locks
 * the test controls. The toggle and run-all helpers start or stop the equipment panels whose
 * runtime FormDisplay is 0 for port 1 or 1 for port 2.
 */
using Flir.Atlas.Image;
using IxneRio;
using BeltaRex;
using NorveVo;
using HtmlAgilityPack;
using InteractiveDataDisplay.WPF;
using Newtonsoft.Json;
using PowerApp.ExternalEquipment;
using PowerApp.ExternalEquipment.APE7100;
using PowerApp.ExternalEquipment.FivePortSwitch;
using PowerApp.ExternalEquipment.FLIR;
using PowerApp.ExternalEquipment.GPM8213;
using PowerApp.ExternalEquipment.BRIVATRABattery;
using PowerApp.ExternalEquipment.BRIVATRABatteryHTML5;
using PowerApp.ExternalEquipment.ModularStream;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using SelvaDex;
using PowerApp.TestCase;
using AppFramworkComponents;

namespace PowerApp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region "Sequencer Public"
        /// <summary>
        /// used to set port1 tests by gui
        /// </summary>
        /// <param name="TestNum"></param>
        public void SequencerChangeTabBasedOnTestPort1(int TestNum)
        {
            // Indexes 0 to 9 map one-to-one to the same cboPort1 index and switch to the Run tab.
            // Any other value changes nothing, so the combo keeps its previous test.
            switch (TestNum)
            {
                case 0:
                    cboPort1.SelectedIndex = 0;
                    tabRun.IsSelected = true;
                    break;
                case 1:
                    cboPort1.SelectedIndex = 1;
                    tabRun.IsSelected = true;
                    break;
                case 2:
                    cboPort1.SelectedIndex = 2;
                    tabRun.IsSelected = true;
                    break;
                case 3:
                    cboPort1.SelectedIndex = 3;
                    tabRun.IsSelected = true;
                    break;
                case 4:
                    cboPort1.SelectedIndex = 4;
                    tabRun.IsSelected = true;
                    break;
                case 5:
                    cboPort1.SelectedIndex = 5;
                    tabRun.IsSelected = true;
                    break;
                case 6:
                    cboPort1.SelectedIndex = 6;
                    tabRun.IsSelected = true;
                    break;
                case 7:
                    cboPort1.SelectedIndex = 7;
                    tabRun.IsSelected = true;
                    break;
                case 8:
                    cboPort1.SelectedIndex = 8;
                    tabRun.IsSelected = true;
                    break;
                case 9:
                    cboPort1.SelectedIndex = 9;
                    tabRun.IsSelected = true;
                    break;
            }
        }

        /// <summary>
        /// used to set port2 tests by gui
        /// </summary>
        /// <param name="TestNum"></param>
        public void SequencerChangeTabBasedOnTestPort2(int TestNum)
        {
            // Port 2 only accepts 0 to 5. Higher values leave cboPort2 and the selected tab
            // unchanged.
            switch (TestNum)
            {
                case 0:
                    cboPort2.SelectedIndex = 0;
                    tabRun.IsSelected = true;
                    break;
                case 1:
                    cboPort2.SelectedIndex = 1;
                    tabRun.IsSelected = true;
                    break;
                case 2:
                    cboPort2.SelectedIndex = 2;
                    tabRun.IsSelected = true;
                    break;
                case 3:
                    cboPort2.SelectedIndex = 3;
                    tabRun.IsSelected = true;
                    break;
                case 4:
                    cboPort2.SelectedIndex = 4;
                    tabRun.IsSelected = true;
                    break;
                case 5:
                    cboPort2.SelectedIndex = 5;
                    tabRun.IsSelected = true;
                    break;
            }
        }

        /// <summary>
        /// used to run port1 with current inputed data
        /// </summary>
        public void SequencerBeginPort1Setup()
        {
            // This runs before the try block, so the plot tab is shown even if the setup below
            // fails.
            tabPlot1.IsSelected = true;
            try
            {
                // The attach flag is set first, so it stays true even when a later step throws and
                // the catch only logs.
                IsAttach1 = true;
                // In sniffer mode the controller is switched to sniffing and the test combo is
                // locked before any attach work starts.
                if (IsSniffer)
                {
                    C2.SetSnifferMode(true, false);
                    cboPort1.IsEnabled = false;
                }

                // The stream is started only once. Later setups skip both the controller
                // configuration and StartStream while HasStreamStarted stays true.
                if (HasStreamStarted == false)
                {

                    // On an EPR-capable model the controller configuration is sent before
                    // StartStream, because this branch is never reached again once the stream
                    // runs.
                    if(bC2EPRModel == true)
                    {
                        C2.SetControllerConfiguration(ControllerConfigEnum.CTRL_CONFIG_SRC_EPR_SNK_SRC_SNK, ControllerPort.PORT_1);
                    }
                    StartStream();
                }
                // The cable is set, then the port is detached and given 100 ms before the EPR
                // settings and chart reset. This puts each run in a detached state first.
                SetCablePort1();
                C2.Detach(ControllerPort.PORT_1);
                Thread.Sleep(100);
                // When EPR mode is on, EPR is enabled and set to enter/exit on this port.
                // Otherwise an EPR-capable model has EPR switched off, and other models get no EPR
                // call at all.
                if(bC2EPRMode == true)
                {
                    C2.SetEPRMode(true, ControllerPort.PORT_1);
                    C2.SetEPRActionConfiguration(EPRConfig.EPR_ENTER_EXIT, ControllerPort.PORT_1);
                }
                else
                {
                    if(bC2EPRModel == true)
                    {
                        C2.SetEPRMode(false, ControllerPort.PORT_1);
                    }
                }
                // Gives the current time as milliseconds since DateTime.MinValue. The chart uses
                // it as the zero point for this run's time axis.
                chrt1.CurrentTimebase_Offset = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                // Both flags are cleared so that source and VBus state from an earlier run does
                // not carry into this one.
                sourceTest1 = false;
                setVbusVal1 = false;

                // RunPort1 compares this exact button text to decide whether a press should stop
                // the port, so the text acts as the port's running state.
                btnAttach1.Content = "Stop Port 1";
                btnManual1.Content = "Detach";
                SetVBusStatusPanel(ControllerPort.PORT_1, true);

                // The sequencer path always clears the graph, whereas RunPort1 keeps it while
                // FakingData is set.
                chrt1.ClearGraph(false);
                ivCurvePointsPort1.ClearValues();

                // Test selection and the test case grid are locked while the port runs. The port
                // tab is also locked, but only when PD negotiation is selected.
                cboPort1.IsEnabled = false;
                if (rdoNegotiationPD.IsChecked == true)
                {
                    tabPort1.IsEnabled = false;
                };
                grdTestCase.IsEnabled = false;

                lstFullMessage1.Items.Clear();
                Port1PDMessageList.ClearAllPDList();
                // The emulator's list is cleared through a queued dispatcher call. It runs after
                // this method returns, not before the next line.
                this.Dispatcher.BeginInvoke(new ThreadStart(() => {
                    Emulator.lstFullMessageEmulator.Items.Clear();
                }));
                SetVBusStatusPanel(ControllerPort.PORT_1, true);
                // For indexes 6, 7, 8 and any index above 10 (but not 9 or 10), the port 2 VBus
                // panel is also turned on. For example, index 7 turns on both panels and index 9
                // only port 1's.
                if (cboPort1.SelectedIndex > 5 && cboPort1.SelectedIndex != 9 && cboPort1.SelectedIndex != 10)
                {
                    SetVBusStatusPanel(ControllerPort.PORT_2, true);
                }

            }
            catch (Exception ex) {
                // Only the message is logged. Whatever steps ran before the failure stay in
                // effect, such as relabelled buttons or a detached port.
                Logger.WriteLog("MainWindow", "SequencerBeginPort1Setup()", ex.Message);
            }
        }

        /// <summary>
        /// used to run port2 with current inputed data
        /// </summary>
        public void SequencerBeginPort2Setup()
        {
            try
            {
                // IsAttach2 is set before the stop check below, so it is true even on the path
                // that stops port 2.
                IsAttach2 = true;

                // If port 2 already shows the stop label, this call stops the test and returns
                // instead of setting the port up again.
                if (btnAttach2.Content.ToString() == "Stop Port 2")
                {
                    StopTestPort2();
                    return;
                }

                // Same one-time stream start as port 1. Whichever port is set up first sends the
                // EPR configuration, using its own port number.
                if (HasStreamStarted == false)
                {
                    if (bC2EPRModel == true)
                    {
                        C2.SetControllerConfiguration(ControllerConfigEnum.CTRL_CONFIG_SRC_EPR_SNK_SRC_SNK, ControllerPort.PORT_2);
                    }
                    StartStream();
                }

                // The order is the same as port 1: set the cable, detach, wait 100 ms, then apply
                // the EPR settings.
                SetCablePort2();
                C2.Detach(ControllerPort.PORT_2);
                Thread.Sleep(100);
                if (bC2EPRMode == true)
                {
                    C2.SetEPRMode(true, ControllerPort.PORT_2);
                    C2.SetEPRActionConfiguration(EPRConfig.EPR_ENTER_EXIT, ControllerPort.PORT_2);
                }
                else
                {
                    if (bC2EPRModel == true)
                    {
                        C2.SetEPRMode(false, ControllerPort.PORT_2);
                    }
                }
                // Resets port 2's chart time base to the current absolute time in milliseconds, as
                // for port 1.
                chrt2.CurrentTimebase_Offset = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                sourceTest2 = false;
                setVbusVal2 = false;

                // Unlike port 1, this path relabels only the attach button. It does not clear the
                // emulator list or select a plot tab.
                btnAttach2.Content = "Stop Port 2";
                SetVBusStatusPanel(ControllerPort.PORT_2, true);

                chrt2.ClearGraph(false);
                ivCurvePointsPort2.ClearValues();

                // The port 2 tab is locked only when PD negotiation is selected, matching port 1.
                cboPort2.IsEnabled = false;
                if (rdoNegotiationPD.IsChecked == true)
                {
                    tabPort2.IsEnabled = false;
                };
                grdTestCase.IsEnabled = false;

                // Clears port 2's shown messages and its PD message store, so the new run starts
                // with empty logs.
                lstFullMessage2.Items.Clear();
                Port2PDMessageList.ClearAllPDList();
            }
            catch (Exception ex) {
                Logger.WriteLog("MainWindow", "SequencerBeginPort2Setup()", ex.Message);
            }
        }

        /// <summary>
        /// used to update tab panel with given inputed data
        /// </summary>
        /// <param name="port"></param>
        /// <param name="FastStep"></param>
        /// <param name="SlowStep"></param>
        /// <param name="Delay"></param>
        /// <param name="OCPTrigger"></param>
        public void SequencerSetIVCurveGUI(int port, double FastStep, double SlowStep, double Delay, double OCPTrigger)
        {
            // Port 0 targets the first IV curve panel. Any other value, including negative ones,
            // goes to the second.
            if (port == 0)
            {
                // Only the slider values are set here. RunPort1 copies them into the IvCurve
                // fields when it starts case 2.
                IvCurve1.sldIvCurveFastStep.Value = FastStep;
                IvCurve1.sldIvCurveSlowStep.Value = SlowStep;
                IvCurve1.sldIvCurveDelay.Value = Delay;
                IvCurve1.sldIvCurveStartingOCP.Value = OCPTrigger;
            }
            else {
                IvCurve2.sldIvCurveFastStep.Value = FastStep;
                IvCurve2.sldIvCurveSlowStep.Value = SlowStep;
                IvCurve2.sldIvCurveDelay.Value = Delay;
                IvCurve2.sldIvCurveStartingOCP.Value = OCPTrigger;
            }
        }

        /// <summary>
        /// used to update tab panel with given inputed data
        /// </summary>
        /// <param name="port"></param>
        /// <param name="lst"></param>
        /// <param name="delay"></param>
        public void SequencerSetPDSinkCapGUI(int port, List<listBoxItem> lst, double delay)
        {
            // Port 0 fills Source1's source PDO list and any other value fills Source2's. Each
            // list is emptied first, so the items in lst replace it rather than add to it.
            if (port == 0)
            {
                Source1.lstSourcePDO.Items.Clear();
                foreach (listBoxItem item in lst)
                {
                    Source1.lstSourcePDO.Items.Add(item);
                }
                // The delay goes to the port's own delay slider, not to the list items.
                sldSetDelay1.Value = delay;
            }
            else
            {
                Source2.lstSourcePDO.Items.Clear();
                foreach (listBoxItem item in lst)
                {
                    Source2.lstSourcePDO.Items.Add(item);
                }
                sldSetDelay2.Value = delay;
            }
        }

        #endregion

        /// <summary>
        /// Starts the named port 1 equipment if it is idle, or stops it if it is running. Only the
        /// first panel that matches is toggled.
        /// </summary>
        private void ToggleSpecificPortOne(string itemToPlay)
        {
            // Children that are none of the five control types checked below are skipped.
            foreach (object o in PortOneGraphPointsPanel.Children)
            {
                if (o.GetType() == typeof(ExternalEquipment.FLIR.usrFLIRControl))
                {
                    var flirObject = ((o as ExternalEquipment.FLIR.usrFLIRControl).Tag as FLIRRuntime);
                    // A panel matches only if its runtime belongs to port 1 (FormDisplay 0),
                    // reports a connection and has exactly the requested item name.
                    if (flirObject.FormDisplay == 0 && flirObject.GetEquipmentConnectionStatus() && flirObject.ITEM_NAME == itemToPlay)
                    {
                        if (flirObject.IsStart == false)
                        {
                            flirObject.StartRun();
                        }
                        else
                        {
                            flirObject.StopRun();
                        }
                        // The break ends the whole search, so a second panel with the same name is
                        // never toggled.
                        break;
                    }
                }
                // The battery monitor runtimes are checked with isEnabled instead of a connection
                // status, and they use lowercase isStart for their running state.
                if (o.GetType() == typeof(ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl))
                {
                    var equipmentObject = ((o as ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl).Tag as BRIVATRABatteryMonitorRuntime);
                    if (equipmentObject.FormDisplay == 0 && equipmentObject.isEnabled && equipmentObject.ITEM_NAME == itemToPlay)
                    {
                        if (equipmentObject.isStart == false)
                        {
                            equipmentObject.StartRun();
                        }
                        else
                        {
                            equipmentObject.StopRun();
                        }
                        break;
                    }
                }

                if (o.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5))
                {
                    var equipmentObject = ((o as ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5).Tag as BRIVATRABatteryMonitorRuntimeHTML5);
                    if (equipmentObject.FormDisplay == 0 && equipmentObject.isEnabled && equipmentObject.ITEM_NAME == itemToPlay)
                    {
                        if (equipmentObject.isStart == false)
                        {
                            equipmentObject.StartRun();
                        }
                        else
                        {
                            equipmentObject.StopRun();
                        }
                        break;
                    }
                }
                // The power supply and power meter panels follow the same match, toggle and break
                // pattern as the FLIR panel.
                if(o.GetType() == typeof(ExternalEquipment.APE7100.usrInstekAPE7100Control))
                {
                    var equipmentObject = ((o as ExternalEquipment.APE7100.usrInstekAPE7100Control).Tag as InstekAPE7100Runtime);
                    if (equipmentObject.FormDisplay == 0 && equipmentObject.GetEquipmentConnectionStatus() && equipmentObject.ITEM_NAME == itemToPlay)
                    {
                        if (equipmentObject.IsStart == false)
                        {
                            equipmentObject.StartRun();
                        }
                        else
                        {
                            equipmentObject.StopRun();
                        }
                        break;
                    }
                }
                if (o.GetType() == typeof(ExternalEquipment.GPM8213.usrInstekGPM8213Control))
                {
                    var equipmentObject = ((o as ExternalEquipment.GPM8213.usrInstekGPM8213Control).Tag as InstekGPM8213Runtime);
                    if (equipmentObject.FormDisplay == 0 && equipmentObject.GetEquipmentConnectionStatus() && equipmentObject.ITEM_NAME == itemToPlay)
                    {
                        if (equipmentObject.IsStart == false)
                        {
                            equipmentObject.StartRun();
                        }
                        else
                        {
                            equipmentObject.StopRun();
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same toggle as port 1, but it searches the port 2 panel and requires FormDisplay 1.
        /// </summary>
        private void ToggleSpecificPortTwo(string itemToPlay)
        {
            foreach (object o in PortTwoGraphPointsPanel.Children)
            {
                if (o.GetType() == typeof(ExternalEquipment.FLIR.usrFLIRControl))
                {
                    var flirObject = ((o as ExternalEquipment.FLIR.usrFLIRControl).Tag as FLIRRuntime);
                    // A runtime with FormDisplay 0 is ignored here even if its name matches, so
                    // equipment is toggled only through the port it is assigned to.
                    if (flirObject.FormDisplay == 1 && flirObject.GetEquipmentConnectionStatus() && flirObject.ITEM_NAME == itemToPlay)
                    {
                        if (flirObject.IsStart == false)
                        {
                            flirObject.StartRun();
                        }
                        else
                        {
                            flirObject.StopRun();
                        }
                        break;
                    }
                }
                if (o.GetType() == typeof(ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl))
                {
                    var equipmentObject = ((o as ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl).Tag as BRIVATRABatteryMonitorRuntime);
                    if (equipmentObject.FormDisplay == 1 && equipmentObject.isEnabled && equipmentObject.ITEM_NAME == itemToPlay)
                    {
                        if (equipmentObject.isStart == false)
                        {
                            equipmentObject.StartRun();
                        }
                        else
                        {
                            equipmentObject.StopRun();
                        }
                        break;
                    }
                }
                if (o.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5))
                {
                    var equipmentObject = ((o as ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5).Tag as BRIVATRABatteryMonitorRuntimeHTML5);
                    if (equipmentObject.FormDisplay == 1 && equipmentObject.isEnabled && equipmentObject.ITEM_NAME == itemToPlay)
                    {
                        if (equipmentObject.isStart == false)
                        {
                            equipmentObject.StartRun();
                        }
                        else
                        {
                            equipmentObject.StopRun();
                        }
                        break;
                    }
                }
                if (o.GetType() == typeof(ExternalEquipment.APE7100.usrInstekAPE7100Control))
                {
                    var equipmentObject = ((o as ExternalEquipment.APE7100.usrInstekAPE7100Control).Tag as InstekAPE7100Runtime);
                    if (equipmentObject.FormDisplay == 1 && equipmentObject.GetEquipmentConnectionStatus() && equipmentObject.ITEM_NAME == itemToPlay)
                    {
                        if (equipmentObject.IsStart == false)
                        {
                            equipmentObject.StartRun();
                        }
                        else
                        {
                            equipmentObject.StopRun();
                        }
                        break;
                    }
                }
                if(o.GetType() == typeof(ExternalEquipment.GPM8213.usrInstekGPM8213Control))
                {
                    var equipmentObject = ((o as ExternalEquipment.GPM8213.usrInstekGPM8213Control).Tag as InstekGPM8213Runtime);
                    if (equipmentObject.FormDisplay == 1 && equipmentObject.GetEquipmentConnectionStatus() && equipmentObject.ITEM_NAME == itemToPlay)
                    {
                        if (equipmentObject.IsStart == false)
                        {
                            equipmentObject.StartRun();
                        }
                        else
                        {
                            equipmentObject.StopRun();
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Running from the port1 button. Runs the test case selected for port 1 (SRC, SNK, IVCurve, etc.).
        /// <para> - You can automatically run Port 1 only from here and you can also run from the Gui sequencer</para>
        /// </summary>
        /// <param name="bStandardPlayCall"> -  If true, then it is running standard play , else it is sequencer standard run</param>
        private void RunPort1(bool bStandardPlayCall = true)
        {
            // As in the sequencer setup, the plot tab is selected outside the try block.
            tabPlot1.IsSelected = true;
            try
            {
                IsAttach1 = true;
                // Only a standard play call treats the button as a toggle. A sequencer call with
                // false always goes on to set up and run.
                if (bStandardPlayCall)
                {
                    if (btnAttach1.Content.ToString() == "Stop Port 1")
                    {
                        // Stopping resets the report before StopTestPort1 and returns, so nothing
                        // below runs.
                        Report1.ResetReport(1, 2);
                        StopTestPort1();
                        return;
                    }
                }

                // If a report file is still being written, the abort flag is raised and the thread
                // waits a fixed 2 s for the writer to notice. The UI thread blocks for that time.
                if (Report1.isWritingToFile)
                {
                    Report1.isAbortCalled = true;
                    Thread.Sleep(2000);
                }
                // The PD state history is cleared only on this path. The sequencer setup leaves it
                // as it is.
                Port1PDStateList.Clear();
                if (IsSniffer)
                {
                    C2.SetSnifferMode(true, false);
                    cboPort1.IsEnabled = false;
                }
                if (HasStreamStarted == false)
                {
                    if (bC2EPRModel == true)
                    {
                        C2.SetControllerConfiguration(ControllerConfigEnum.CTRL_CONFIG_SRC_EPR_SNK_SRC_SNK, ControllerPort.PORT_1);
                    }
                    StartStream();
                }

                SetCablePort1();
                C2.Detach(ControllerPort.PORT_1);
                Thread.Sleep(100);
                if (bC2EPRMode == true)
                {
                    C2.SetEPRMode(true, ControllerPort.PORT_1);
                    C2.SetEPRActionConfiguration(EPRConfig.EPR_ENTER_EXIT, ControllerPort.PORT_1);
                }
                else
                {
                    if (bC2EPRModel == true)
                    {
                        C2.SetEPRMode(false, ControllerPort.PORT_1);
                    }
                }
                chrt1.CurrentTimebase_Offset = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                sourceTest1 = false;
                setVbusVal1 = false;

                btnAttach1.Content = "Stop Port 1";
                btnManual1.Content = "Detach";
                SetVBusStatusPanel(ControllerPort.PORT_1, true);
                // When FakingData is set, the old graph points are kept. The IV curve points below
                // are cleared either way.
                if (FakingData == false)
                {
                    chrt1.ClearGraph(false);
                }
                ivCurvePointsPort1.ClearValues();

                cboPort1.IsEnabled = false;
                if (rdoNegotiationPD.IsChecked == true)
                {
                    tabPort1.IsEnabled = false;
                };
                grdTestCase.IsEnabled = false;

                lstFullMessage1.Items.Clear();
                Port1PDMessageList.ClearAllPDList();
                this.Dispatcher.BeginInvoke(new ThreadStart(() => {
                    Emulator.lstFullMessageEmulator.Items.Clear();
                }));
                SetVBusStatusPanel(ControllerPort.PORT_1, true);
                // Same rule as the sequencer setup. Indexes 6, 7 and 8 are the tests below that
                // also clear chrt2.
                if (cboPort1.SelectedIndex > 5 && cboPort1.SelectedIndex != 9 && cboPort1.SelectedIndex != 10)
                {
                    SetVBusStatusPanel(ControllerPort.PORT_2, true);
                }

                #region 5 Port switch setup

                // Collects the switch ports chosen on a five-port switch whose tab in
                // Port1TabControl matches a connected switch by name plus ID. ps5port is that
                // matching switch runtime.
                List<int> TotalSwitch = new List<int>();
                // has5PortSwitch stays false and ps5port null unless a tab header matches. The
                // test threads receive these values as they stand.
                bool has5PortSwitch = false;
                FivePortSwitchRuntime ps5port = null;
                foreach (object o in Port1TabControl.Items)
                {
                    string header = (o as TabItem).Header.ToString();
                    if ((o as TabItem).Content.GetType() == typeof(FivePortSwitchControl))
                    {
                        // There is no break, so if several connected switches have the same name
                        // and ID, the last one in ListOfEquipmentsConnected wins.
                        foreach (PowerAppEquipmentBase PE in ListOfEquipmentsConnected)
                        {
                            if (PE.GetType() == typeof(FivePortSwitchRuntime))
                            {
                                FivePortSwitchRuntime ps = (FivePortSwitchRuntime)PE;
                                header = ps.EquipmentName + ps.ID.ToString();
                                if (header == (o as TabItem).Header.ToString())
                                {
                                    ps5port = ps;
                                    // TotalSwitch is given the runtime's own list object, so
                                    // changes to that list are visible to the test threads that
                                    // receive it.
                                    TotalSwitch = ps.lstSelectedSwitchPort;
                                    has5PortSwitch = true;
                                }
                            }
                        }
                    }
                }
                #endregion

                // Index 9 and any index not listed start nothing. The port stays prepared and
                // labelled as running.
                switch (cboPort1.SelectedIndex)
                {
                    case 0:
                        sourceTest1 = true;
                        // An empty PDO list ends the case after sourceTest1 has been set, with no
                        // source applied, no timer started and no status shown.
                        if (Source1.lstSourcePDO.Items.Count == 0) break;
                        // The list items are converted into a SourceCapability before the port is
                        // made a source with them.
                        SourceCapability pdos = SetListToPDO(Source1.lstSourcePDO);
                        Source1.PortAsSource(pdos);
                        // The source timer is set to 3000 ms and started only after the
                        // capabilities are applied.
                        mtimerSourceTest1.Interval = 3000;
                        mtimerSourceTest1.Start();
                        ShowStatus(ControllerPort.PORT_1, "Run Step 1/1, Port 1 as Source...");
                        break;

                    case 1:
                        // fixedStr stays empty for fixed PDOs. It holds the typed voltage only for
                        // PPS and AVS, and is passed on to PortAsSink.
                        string fixedStr = "";
                        if (Sink1.lstRequestPDO.Items.Count != 0)
                        {
                            // With no selection, the first PDO is used to read the maximum current
                            // and voltage.
                            listBoxItem ItemWhichChanged = Sink1.lstRequestPDO.SelectedItem as listBoxItem;
                            if (ItemWhichChanged == null)
                                ItemWhichChanged = Sink1.lstRequestPDO.Items[0] as listBoxItem;
                            // The description is split on spaces. Token 1 is the PDO kind, token 2
                            // the voltage or range, and token 3 the current or power with its
                            // trailing A or W removed, so 3A gives 3.
                            var splitted = ItemWhichChanged.Description.Split(' ');
                            MaxSourceCurrent1 = Convert.ToDouble(splitted[3].Replace("A", "").Replace("W", ""));
                            fixedStr = "";
                            // For PPS the user types a starting voltage. A range token such as
                            // (3.3V~11V) is shown in the prompt as 3.3V and 11V.
                            if (splitted[1] == "PPS:")
                            {
                                fixedStr = Microsoft.VisualBasic.Interaction.InputBox("Please select initial PPS voltage between " + splitted[2].Replace("(", "").Replace(")", "").Replace("~", " and "), "PPS", "", -1, -1);
                                // Any entry that is not numeric detaches port 1 without the stop
                                // flag and leaves RunPort1, so no sink request is made.
                                if (!Microsoft.VisualBasic.Information.IsNumeric(fixedStr))
                                {
                                    Detach1(false);
                                    return;
                                }

                                // The typed value is used as is. It is not checked against the
                                // range shown in the prompt.
                                MaxSourceVoltage1 = Convert.ToDouble(fixedStr);
                                btnSub1.Content = "Update PPS";
                                // The Tag tells the shared btnSub1 handler which kind of update to
                                // do later, here a new PPS voltage.
                                btnSub1.Tag = "UpdatePPSPDO";
                                btnSub1.ToolTip = "Select this to update to new PPS voltage.";
                                btnSub1.Visibility = Visibility.Visible;
                            }
                            else if (splitted[1] == "AVS:")
                            {
                                // AVS takes the same prompt and numeric check as PPS, but under
                                // its own title and button Tag.
                                fixedStr = Microsoft.VisualBasic.Interaction.InputBox("Please select initial AVS PPS voltage between " + splitted[2].Replace("(", "").Replace(")", "").Replace("~", " and "), "AVS PPS", "", -1, -1);
                                if (!Microsoft.VisualBasic.Information.IsNumeric(fixedStr))
                                {
                                    Detach1(false);
                                    return;
                                }

                                MaxSourceVoltage1 = Convert.ToDouble(fixedStr);
                                MaxSourceCurrent1 = 5; //If we are AVS, we do not know what amperage we are, just do a default
                                btnSub1.Content = "Update AVS";
                                btnSub1.Tag = "UpdateAVSPDO";
                                btnSub1.ToolTip = "Select this to update to new AVS PPS voltage.";
                                btnSub1.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                // For other PDO kinds the last character is cut from token 2, so
                                // 9V becomes 9.
                                MaxSourceVoltage1 = Convert.ToDouble(splitted[2].Substring(0, splitted[2].Length - 1));
                                btnSub1.Content = "Update PDO";
                                btnSub1.ToolTip = "To select new fixed voltage. Select new fixed PDO from listbox. and click update.";
                                btnSub1.Tag = "UpdateFixedPDO";
                                btnSub1.Visibility = Visibility.Visible;

                            }
                        }

                        // With no selection, the first PDO (index 1) is requested, as parsed
                        // above; PortAsSink then selects it for the status line below. With an
                        // empty list, ListIndex1 becomes 0 and SelectedItem stays null, so the
                        // exception goes to the catch after the sink has already been started.
                        ListIndex1 = (Sink1.lstRequestPDO.SelectedIndex == -1 && Sink1.lstRequestPDO.Items.Count != 0) ? 1 : Sink1.lstRequestPDO.SelectedIndex + 1;
                        // The port tab is re-enabled so the user can pick another PDO while
                        // running, even when the PD negotiation setting disabled it above.
                        tabPort1.IsEnabled = true;
                        // Index 1 is the first PDO, matching the SelectedIndex + 1 offset in
                        // ListIndex1.
                        Sink1.PortAsSink(fixedStr, MaxSourceCurrent1, ListIndex1, false);
                        // A VBus current slider left at 0 means the sink pulls the PDO's full
                        // current.
                        if (sldSetVbusCurrent1.Value == 0) PullCurrent1 = MaxSourceCurrent1;
                        ShowStatus(ControllerPort.PORT_1, "Run Step 1/1, Request " + (Sink1.lstRequestPDO.SelectedItem as listBoxItem).Description);
                        break;

                    // The slider values are copied into fields on the UI thread first, because the
                    // worker thread reads them inside its lambda.
                    case 2:
                        //IVCurve Test Case
                        IvCurveFastStep1 = IvCurve1.sldIvCurveFastStep.Value;
                        IvCurveSlowStep1 = IvCurve1.sldIvCurveSlowStep.Value;
                        IvCurveDelay1 = IvCurve1.sldIvCurveDelay.Value;
                        IvCurveOCPTrigger1 = IvCurve1.sldIvCurveStartingOCP.Value;

                        // The OCP trigger is passed as text, and the five-port switch result is
                        // handed to the IV curve test.
                        WorkerThread1 = new Thread(() => IvCurve1.TestIVCurve1(ivCurvePointsPort1, IvCurveFastStep1, IvCurveSlowStep1, IvCurveDelay1, IvCurveOCPTrigger1.ToString(), TotalSwitch, has5PortSwitch, ps5port));
                        WorkerThread1.Start();
                        break;

                    // The power efficiency test runs on WorkerThread1, like every test after this
                    // one.
                    case 3:
                        //Power Efficiency Case
                        WorkerThread1 = new Thread(TestPowerEfficiency1);
                        WorkerThread1.Start();
                        break;

                    // The sink capability test gets the same five-port switch list, flag and
                    // runtime as the IV curve test.
                    case 4://SINK CAPABILITY CASE
                        WorkerThread1 = new Thread(() => sinkcap.TestSinkCap1(TotalSwitch, has5PortSwitch, ps5port));
                        WorkerThread1.Start();
                        break;

                    // The battery test runs as a thread method with no arguments, so it works from
                    // its own state.
                    case 5: //Battery Test PD3.1 Case
                        WorkerThread1 = new Thread(Battery1.TestBattery);
                        WorkerThread1.Start();
                        break;

                    // The multiport, hub and cable tests also clear port 2's graph, because they
                    // also turn on port 2's VBus panel.
                    case 6://MultiPort PD3.0 Case
                        chrt2.ClearGraph(false);
                        WorkerThread1 = new Thread(multi.TestMultiPort);
                        WorkerThread1.Start();
                        break;

                    // The hub test clears chrt2 first and then runs on WorkerThread1.
                    case 7://Hub PD3.0 Case
                        chrt2.ClearGraph(false);
                        WorkerThread1 = new Thread(hub.TestHub);
                        WorkerThread1.Start();
                        break;

                    // The cable test clears chrt2 first and then runs on WorkerThread1.
                    case 8: //Cable PD3.0 Case
                        chrt2.ClearGraph(false);
                        WorkerThread1 = new Thread(cable.TestCable);
                        WorkerThread1.Start();
                        break;

                    // Index 10 runs the attach, detach and flip cycle test. It is excluded from
                    // the port 2 VBus panel rule above.
                    case 10:    //Attach/detach/flip cycle test
                        WorkerThread1 = new Thread(AttachDetachFlipCycle1.TestAttachDetachFlip);
                        WorkerThread1.Start();
                        break;
                }
            }
            catch (Exception ex) {
                // Failures inside the worker threads happen on those threads and are not caught
                // here. Only errors during setup and thread start reach this log.
                Logger.WriteLog("MainWindow", "RunPort1()", ex.Message);
            }
        }

        /// <summary>
        /// This will run just play listed for port 1.  It will run through the list of open devices and see if they are all checked and then will run the graphs.
        /// </summary>
        private void RunAllFromPort1()
        {
            try
            {
                // Called as a standard play, so if port 1 was showing the stop label it is
                // stopped. The equipment loop below runs either way.
                RunPort1();
                // Unlike the toggle helpers, this loop never stops equipment, does not filter by
                // name and has no break. It starts every idle port 1 panel and also covers the
                // ModularStream type.
                foreach (object o in PortOneGraphPointsPanel.Children)
                {
                    if (o.GetType() == typeof(ExternalEquipment.FLIR.usrFLIRControl))
                    {
                        var equipmentObject = ((o as ExternalEquipment.FLIR.usrFLIRControl).Tag as FLIRRuntime);
                        // Equipment is started only when it belongs to port 1, is connected and is
                        // not already running, so calling this twice does not restart it.
                        if (equipmentObject.FormDisplay == 0 && equipmentObject.GetEquipmentConnectionStatus() && equipmentObject.IsStart == false)
                        {
                            equipmentObject.StartRun();
                        }
                    }
                    else if (o.GetType() == typeof(ExternalEquipment.ModularStream.usrModularStreamControl))
                    {
                        var equipmentObject = ((o as ExternalEquipment.ModularStream.usrModularStreamControl).Tag as ModularStreamRuntime);
                        if (equipmentObject.FormDisplay == 0 && equipmentObject.GetEquipmentConnectionStatus() && equipmentObject.IsStart == false)
                        {
                            equipmentObject.StartRun();
                        }
                    }
                    else if (o.GetType() == typeof(ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl))
                    {
                        var equipmentObject = ((o as ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl).Tag as BRIVATRABatteryMonitorRuntime);
                        // Battery monitors are again gated on isEnabled rather than a connection
                        // check.
                        if (equipmentObject.FormDisplay == 0 && equipmentObject.isEnabled && equipmentObject.isStart == false)
                        {
                            equipmentObject.StartRun();
                        }
                    }
                    else if (o.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5))
                    {
                        var equipmentObject = ((o as ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5).Tag as BRIVATRABatteryMonitorRuntimeHTML5);
                        if (equipmentObject.FormDisplay == 0 && equipmentObject.isEnabled && equipmentObject.isStart == false)
                        {
                            equipmentObject.StartRun();
                        }
                    }
                    else if (o.GetType() == typeof(ExternalEquipment.APE7100.usrInstekAPE7100Control))
                    {
                        var equipmentObject = ((o as ExternalEquipment.APE7100.usrInstekAPE7100Control).Tag as InstekAPE7100Runtime);
                        if (equipmentObject.FormDisplay == 0 && equipmentObject.GetEquipmentConnectionStatus() && equipmentObject.IsStart == false)
                        {
                            equipmentObject.StartRun();
                        }
                    }
                    else if (o.GetType() == typeof(ExternalEquipment.GPM8213.usrInstekGPM8213Control))
                    {
                        var equipmentObject = ((o as ExternalEquipment.GPM8213.usrInstekGPM8213Control).Tag as InstekGPM8213Runtime);
                        if (equipmentObject.FormDisplay == 0 && equipmentObject.GetEquipmentConnectionStatus() && equipmentObject.IsStart == false)
                        {
                            equipmentObject.StartRun();
                        }
                    }
                }
            }
            catch (Exception ex) {
                // An exception from one panel ends the loop and is logged, so panels after it in
                // the list are not started.
                Logger.WriteLog("MainWindow", "RunAllFromPort1()", ex.Message);
            }
        }
    }
}
