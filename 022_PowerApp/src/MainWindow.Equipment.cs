/*
 * Manages external equipment for the main window: the user adds it through a dialog, removes it
 * from a data grid, edits it in a settings panel, and detaches it by closing its tab on Port 1 or
 * Port 2. ListOfEquipmentsConnected is the shared state. Add and delete change it. The tab close
 * handlers search it for the runtime object whose generated name equals the tab header. SaveConfig
 * writes it, with the IP list, to an XML file after every add or delete. The file also runs the
 * Port 1 emulator sink setup through calls on C2 and returns each port's DUT source capability
 * field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using PowerApp.TestCase;
using System.Data;
using NorveVo;
using IxneRio;
using SelvaDex;
using PowerApp.ExternalEquipment;
using PowerApp.ExternalEquipment.APE7100;
using PowerApp.ExternalEquipment.GPM8213;
using PowerApp.ExternalEquipment.BRIVATRABattery;
using PowerApp.ExternalEquipment.FLIR;
using PowerApp.ExternalEquipment.ModularStream;
using PowerApp.ExternalEquipment.BRIVATRABatteryHTML5;
using Microsoft.Win32;
using PowerApp.ExternalEquipment.FivePortSwitch;
using System.Threading;
using PowerApp.EmulatorModules;

namespace PowerApp
{
    /// <summary>
    /// Logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Event handler for clicking on the X of an equipment tab in Port 1
        /// </summary>

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked close image's DataContext holds the header text of its tab. That string
            // is the only key used to find both the tab and the matching equipment object.
            string DataContextValue = ((FrameworkElement)sender).DataContext.ToString();

            // Each tab is checked by header. Only the first tab whose header equals the clicked
            // value is handled, because the outer break follows the rebinding below.
            foreach (var item in Port1TabControl.Items)
            {
                string Header = ((TabItem)item).Header.ToString();

                if (Header == DataContextValue)
                {
                    //Is battery monitor device? 
                    if (((TabItem)item).Content.GetType() == typeof(ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl))
                    {
                        // The tab content's control type picks which runtime type to look for.
                        // Each runtime is then matched by rebuilding the header string its tab
                        // would carry. Only an exact GetType match counts, so a subclass of a
                        // runtime type is never chosen.
                        foreach (PowerAppEquipmentBase value in ListOfEquipmentsConnected)
                        {
                            if (value.GetType() == typeof(ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime))
                            {
                                ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime BatteryMonitor = value as ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime;

                                // The header for this monitor type is the name, a space, "A", then
                                // the ID. For example, name "Monitor" with ID 3 gives "Monitor
                                // A3". The inner break stops at the first match, so only one
                                // runtime is detached.
                                string TestName = BatteryMonitor.EquipmentName + " A" + BatteryMonitor.ID.ToString();

                                if (TestName == Header)
                                {
                                    BatteryMonitor.Detached();
                                    break;
                                }
                            }
                        }

                    }

                    //Is FLIR device?
                    if (((TabItem)item).Content.GetType() == typeof(ExternalEquipment.FLIR.usrFLIRControl))
                    {
                        // The control is cast here, but matching relies only on the runtime
                        // objects in ListOfEquipmentsConnected.
                        ExternalEquipment.FLIR.usrFLIRControl FLIRController = ((TabItem)item).Content as ExternalEquipment.FLIR.usrFLIRControl;

                        foreach (PowerAppEquipmentBase value in ListOfEquipmentsConnected)
                        {
                            if (value.GetType() == typeof(ExternalEquipment.FLIR.FLIRRuntime))
                            {
                                ExternalEquipment.FLIR.FLIRRuntime FLIRThermal = value as ExternalEquipment.FLIR.FLIRRuntime;

                                // The FLIR header ignores EquipmentName and uses a fixed prefix
                                // plus the ID. ID 2 gives "FLIR Thermal 2".
                                string TestName = "FLIR Thermal " + FLIRThermal.ID.ToString();

                                if (TestName == Header)
                                {
                                    FLIRThermal.Detached();
                                    break;
                                }
                            }
                        }
                    }

                    //Is Webbased battery monitor device? 
                    if (((TabItem)item).Content.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5))
                    {
                        foreach (PowerAppEquipmentBase value in ListOfEquipmentsConnected)
                        {
                            if (value.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5))
                            {
                                ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5 BatteryMonitor = value as ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5;

                                // The web monitor uses "W" where the other monitor uses "A". This
                                // keeps the two types apart when they share a name and ID:
                                // "Monitor W3" against "Monitor A3".
                                string TestName = BatteryMonitor.EquipmentName + " W" + BatteryMonitor.ID.ToString();

                                if (TestName == Header)
                                {
                                    BatteryMonitor.Detached();
                                    break;
                                }
                            }
                        }

                    }

                    //Is Instek GPM-8213 Power Meter?
                    if (((TabItem)item).Content.GetType() == typeof(ExternalEquipment.GPM8213.usrInstekGPM8213Control))
                    {
                        foreach (PowerAppEquipmentBase value in ListOfEquipmentsConnected)
                        {
                            if (value.GetType() == typeof(ExternalEquipment.GPM8213.InstekGPM8213Runtime))
                            {
                                ExternalEquipment.GPM8213.InstekGPM8213Runtime Instek = value as ExternalEquipment.GPM8213.InstekGPM8213Runtime;

                                // Both meter and supply headers use ConnectionID rather than ID,
                                // joined to the name by one space.
                                string TestName = Instek.EquipmentName + " " + Instek.ConnectionID;
                                if (TestName == Header)
                                {
                                    Instek.Detached();
                                    break;
                                }
                            }
                        }
                    }

                    //Is Instek APE-7100 Power Supply?
                    if (((TabItem)item).Content.GetType() == typeof(ExternalEquipment.APE7100.usrInstekAPE7100Control))
                    {
                        foreach (PowerAppEquipmentBase value in ListOfEquipmentsConnected)
                        {
                            if (value.GetType() == typeof(ExternalEquipment.APE7100.InstekAPE7100Runtime))
                            {
                                ExternalEquipment.APE7100.InstekAPE7100Runtime Instek = value as ExternalEquipment.APE7100.InstekAPE7100Runtime;

                                // Same rule as the meter: name, a space, then ConnectionID. Only
                                // the runtime type tells a supply tab from a meter tab.
                                string TestName = Instek.EquipmentName + " " + Instek.ConnectionID;
                                if (TestName == Header)
                                {
                                    Instek.Detached();
                                    break;
                                }
                            }
                        }
                    }

                    //Is Five Port Switch?
                    if (((TabItem)item).Content.GetType() == typeof(ExternalEquipment.FivePortSwitch.FivePortSwitchControl))
                    {
                        // Unlike the other types, this loop has no break. Every switch runtime
                        // whose name and ID produce the header gets Detached().
                        foreach (PowerAppEquipmentBase value in ListOfEquipmentsConnected)
                        {
                            if (value.GetType() == typeof(ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime))
                            {
                                ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime FivePortSwitch = value as ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime;

                                // The switch header has no separator. Name "Switch" with ID 2
                                // gives "Switch2".
                                string TestName = FivePortSwitch.EquipmentName + FivePortSwitch.ID.ToString();

                                if (TestName == ((TabItem)item).Header.ToString())
                                {
                                    FivePortSwitch.Detached();
                                }
                            }
                        }
                    }

                    // Setting DataContext to null before putting back ListItem_Port1 makes the
                    // bindings re-read the list even though the reference is unchanged. The tab
                    // control then shows the list's current contents, and selection returns to the
                    // first tab.
                    Port1TabControl.DataContext = null;
                    Port1TabControl.DataContext = ListItem_Port1;
                    Port1TabControl.SelectedIndex = 0;
                    // Leaving the loop here stops enumeration over an item collection that the
                    // rebinding may have replaced.
                    break;
                }

            }
        }

        /// <summary>
        /// Event handler for clicking on the X of an equipment tab in Port 2
        /// </summary>

        private void Image_MouseDown_port2(object sender, MouseButtonEventArgs e)
        {
            // Port 2 uses the same header keys and the same type dispatch as the Port 1 handler.
            // It searches Port2TabControl and rebinds it to ListItem_Port2.
            string DataContextValue = ((FrameworkElement)sender).DataContext.ToString();

            foreach (var item in Port2TabControl.Items)
            {
                string Header = ((TabItem)item).Header.ToString();

                if (Header == DataContextValue)
                {
                    //Is battery monitor device? 
                    if (((TabItem)item).Content.GetType() == typeof(ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl))
                    {
                        // The whole of ListOfEquipmentsConnected is searched, not a per-port list.
                        // A runtime is found by its header string whichever port's tab was closed.
                        foreach (PowerAppEquipmentBase value in ListOfEquipmentsConnected)
                        {
                            if (value.GetType() == typeof(ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime))
                            {
                                ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime BatteryMonitor = value as ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime;

                                // Monitor header format is name + " A" + ID, so "Monitor A3" for
                                // ID 3.
                                string TestName = BatteryMonitor.EquipmentName + " A" + BatteryMonitor.ID.ToString();

                                if (TestName == Header)
                                {
                                    BatteryMonitor.Detached();
                                    break;
                                }
                            }
                        }
                    }

                    //Is FLIR device?
                    if (((TabItem)item).Content.GetType() == typeof(ExternalEquipment.FLIR.usrFLIRControl))
                    {
                        ExternalEquipment.FLIR.usrFLIRControl FLIRController = ((TabItem)item).Content as ExternalEquipment.FLIR.usrFLIRControl;

                        foreach (PowerAppEquipmentBase value in ListOfEquipmentsConnected)
                        {
                            if (value.GetType() == typeof(ExternalEquipment.FLIR.FLIRRuntime))
                            {
                                ExternalEquipment.FLIR.FLIRRuntime FLIRThermal = value as ExternalEquipment.FLIR.FLIRRuntime;

                                // FLIR header is "FLIR Thermal " plus the ID, independent of
                                // EquipmentName.
                                string TestName = "FLIR Thermal " + FLIRThermal.ID.ToString();

                                if (TestName == Header)
                                {
                                    FLIRThermal.Detached();
                                    break;
                                }
                            }
                        }
                    }

                    //Is Webbased battery monitor device? 
                    if (((TabItem)item).Content.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5))
                    {
                        foreach (PowerAppEquipmentBase value in ListOfEquipmentsConnected)
                        {
                            if (value.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5))
                            {
                                ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5 BatteryMonitor = value as ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5;

                                // The web monitor uses "W", keeping it distinct from the "A"
                                // monitor header with the same name and ID.
                                string TestName = BatteryMonitor.EquipmentName + " W" + BatteryMonitor.ID.ToString();

                                if (TestName == Header)
                                {
                                    BatteryMonitor.Detached();
                                    break;
                                }
                            }
                        }

                    }

                    //Is Instek GPM-8213 Power Meter?
                    if (((TabItem)item).Content.GetType() == typeof(ExternalEquipment.GPM8213.usrInstekGPM8213Control))
                    {
                        foreach (PowerAppEquipmentBase value in ListOfEquipmentsConnected)
                        {
                            if (value.GetType() == typeof(ExternalEquipment.GPM8213.InstekGPM8213Runtime))
                            {
                                ExternalEquipment.GPM8213.InstekGPM8213Runtime Instek = value as ExternalEquipment.GPM8213.InstekGPM8213Runtime;

                                // Meter and supply headers both use name, a space and
                                // ConnectionID. The runtime type check is what separates them.
                                string TestName = Instek.EquipmentName + " " + Instek.ConnectionID;
                                if (TestName == Header)
                                {
                                    Instek.Detached();
                                    break;
                                }
                            }
                        }
                    }

                    //Is Instek APE-7100 Power Supply?
                    if (((TabItem)item).Content.GetType() == typeof(ExternalEquipment.APE7100.usrInstekAPE7100Control))
                    {
                        foreach (PowerAppEquipmentBase value in ListOfEquipmentsConnected)
                        {
                            if (value.GetType() == typeof(ExternalEquipment.APE7100.InstekAPE7100Runtime))
                            {
                                ExternalEquipment.APE7100.InstekAPE7100Runtime Instek = value as ExternalEquipment.APE7100.InstekAPE7100Runtime;

                                string TestName = Instek.EquipmentName + " " + Instek.ConnectionID;
                                if (TestName == Header)
                                {
                                    Instek.Detached();
                                    break;
                                }
                            }
                        }

                    }

                    //Is Five Port Switch?
                    if (((TabItem)item).Content.GetType() == typeof(ExternalEquipment.FivePortSwitch.FivePortSwitchControl))
                    {
                        // No break here, so every switch runtime with a matching header is
                        // detached.
                        foreach (PowerAppEquipmentBase value in ListOfEquipmentsConnected)
                        {
                            if (value.GetType() == typeof(ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime))
                            {
                                ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime FivePortSwitch = value as ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime;

                                // Name and ID are joined with no separator, for example "Switch2".
                                string TestName = FivePortSwitch.EquipmentName + FivePortSwitch.ID.ToString();

                                if (TestName == ((TabItem)item).Header.ToString())
                                {
                                    FivePortSwitch.Detached();
                                }
                            }
                        }
                    }

                    // The null-then-reassign forces the Port 2 tab bindings to refresh from
                    // ListItem_Port2, and the first tab is selected again.
                    Port2TabControl.DataContext = null;
                    Port2TabControl.DataContext = ListItem_Port2;
                    Port2TabControl.SelectedIndex = 0;
                    break;
                }

            }
        }

        //Set the port as emulator
        //This is for backend... call backend set functions
        public void PortAsEmulatorSink(InitEmulator mInitEmulator)
        {
            // Every step targets Port1 regardless of caller. The order is mode, sink capability,
            // attach, then the discovery response. This configures the port before attaching and
            // sets the reply after attach.
            C2.SetControllerMode(ControllerMode.Sink, ControllerPort.Port1);
            // Each Thread.Sleep blocks the calling thread for 500 ms. The three pauses add about
            // 1.5 s before the discovery response is set, so this should not run on the UI thread
            // if responsiveness matters.
            Thread.Sleep(500);
            C2.SetSinkCapability(mInitEmulator.GetSinkCapability, ControllerPort.Port1); ;
            Thread.Sleep(500);
            C2.Attach(ControllerPort.Port1);
            Thread.Sleep(500);
            // Registers the reply taken from mInitEmulator for DISCOVERY_ID messages on SOP.
            C2.SetVendorDefinedMessageResponse(VDM_CMD.DISCOVERY_ID, mInitEmulator.GetVDMDiscoverID, SelvaDex.SOP_TYPE.SOP, ControllerPort.Port1);
        }

        public void IsAttach(Boolean status)
        {
            // One flag sets both fields, so IsAttach1 and isEmulator always hold the same value
            // after this call.
            IsAttach1 = status;
            isEmulator = status;
        }

        //Fetch DUT Capability during a sink/source test
        public NorveVo.SourceCapability GetDutSourceCapabilityPort1()
        {
            // Clearing first means a later read through DutCaps_SourcePort1 returns null until new
            // data is stored, rather than a capability left from an earlier test.
            DUTSourceCapPort1 = null; // Clear source cap before test begin
            // Runs Sink1's button handler directly, with this window as sender and no event args.
            // The fetched capability is read later through DutCaps_SourcePort1.
            Sink1.btnGetDutPDO_Click(this, null);

            // The return value is null in every case; callers read the result through
            // DutCaps_SourcePort1.
            return null;
        }

        //Fetch DUT Capability during a sink/source test
        public NorveVo.SourceCapability GetDutSourceCapabilityPort2()
        {
            // Same sequence as Port 1, using DUTSourceCapPort2 and Sink2. The result is read
            // through DutCaps_SourcePort2.
            DUTSourceCapPort2 = null; // Clear source cap before test begin
            Sink2.btnGetDutPDO_Click(this, null);

            return null;

        }

        // return the dut source cap port 1
        public SelvaDex.PDMessage DutCaps_SourcePort1()
        {
            // Returns the stored PDMessage as is. It is null after GetDutSourceCapabilityPort1
            // clears it and until something stores a new one.
            return DUTSourceCapPort1;
        }

        // return the dut source cap port 2
        public SelvaDex.PDMessage DutCaps_SourcePort2()
        {
            return DUTSourceCapPort2;
        }

        private void btnAddEquipment_Click(object sender, RoutedEventArgs e)
        {
            // The dialog's EquipmentType string picks the runtime class. A value matching none of
            // the branches adds nothing but still saves the config.
            CreateEquipmentDialog dialogBox = new CreateEquipmentDialog();
            //If user successfuly add a new equipment
            if (dialogBox.ShowDialog() == true)
            {
                if (dialogBox.EquipmentType == "Instek Power Supply")
                {
                    // Each new runtime gets the current counter as its ID, and the counter is then
                    // incremented. For example, counter 4 gives ID 4 and leaves the counter at 5.
                    // The counter moves only when an entry is actually added.
                    InstekAPE7100Runtime tempInstek = new InstekAPE7100Runtime(EquipmentIDCounter, this);
                    ListOfEquipmentsConnected.Add(tempInstek);
                    EquipmentIDCounter++;
                }
                else if (dialogBox.EquipmentType == "BRIVATRA Phone Battery Monitor")
                {
                    ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime entry = new ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime(EquipmentIDCounter, this);
                    ListOfEquipmentsConnected.Add(entry);
                    EquipmentIDCounter++;
                }
                else if (dialogBox.EquipmentType == "FLIR Thermal Camera")
                {
                    ExternalEquipment.FLIR.FLIRRuntime entry = new ExternalEquipment.FLIR.FLIRRuntime(EquipmentIDCounter, this);
                    ListOfEquipmentsConnected.Add(entry);
                    EquipmentIDCounter++;
                    // Only FLIR entries start discovery right after being added.
                    AttemptToStartDiscovery();

                }
                else if (dialogBox.EquipmentType == "BRIVATRA Web Battery Monitor")
                {
                    ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5 entry = new ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5(EquipmentIDCounter, this);
                    ListOfEquipmentsConnected.Add(entry);
                    EquipmentIDCounter++;
                }
                else if (dialogBox.EquipmentType == "Instek Power Meter")
                {
                    ExternalEquipment.GPM8213.InstekGPM8213Runtime entry = new ExternalEquipment.GPM8213.InstekGPM8213Runtime(EquipmentIDCounter, this);
                    ListOfEquipmentsConnected.Add(entry);
                    EquipmentIDCounter++;
                }
                else if (dialogBox.EquipmentType == "Modular Stream Plotter")
                {
                    //Check whether VC++ redistributable 2015-2019 is installed.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\DevDiv\VC\Servicing\14.0\RuntimeMinimum");

                    if (key == null)
                    {
                        if (MessageBox.Show("Microsoft Visual C++ Redistributable (2015-2019) x86 is required to run this equipment module. Would you like to download the redistributable now?", "Microsoft Visual C++ Redistributable x86 Not Found", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            Process.Start("https://support.microsoft.com/en-us/topic/the-latest-supported-visual-c-downloads-2647da03-1eea-4433-9aff-95f26a218cc0");
                        }
                    }
                    else
                    {
                        // The registry value is cast straight to string, so a Version value of
                        // another type would throw here.
                        object val = key.GetValue("Version");
                        string runtime_version = (string)val;

                        //Runtime version should be 14.xx.xxxxx
                        if (runtime_version.StartsWith("14"))
                        {
                            ExternalEquipment.ModularStream.ModularStreamRuntime entry = new ExternalEquipment.ModularStream.ModularStreamRuntime(EquipmentIDCounter, this);
                            ListOfEquipmentsConnected.Add(entry);
                            EquipmentIDCounter++;
                        }
                        else
                        {
                            if (MessageBox.Show("Microsoft Visual C++ Redistributable (2015-2019) is required to run this equipment module. Would you like to download the redistributable now?", "Microsoft Visual C++ Redistributable Not Found", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                Process.Start("https://support.microsoft.com/en-us/topic/the-latest-supported-visual-c-downloads-2647da03-1eea-4433-9aff-95f26a218cc0");
                            }
                        }
                    }
                }
                else if (dialogBox.EquipmentType == "BRIVATRA 5 Port Switch")
                {
                    ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime entry = new ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime(EquipmentIDCounter, this);
                    ListOfEquipmentsConnected.Add(entry);
                    EquipmentIDCounter++;
                }
                else if (dialogBox.EquipmentType == "BRIVATRA Type-C VBUS & VCONN Shorting Board")
                {
                    // The shorting board type is created from the PD_PWR namespace by its full
                    // name.
                    ExternalEquipment.PD_PWR.PD_PWRRuntime entry = new ExternalEquipment.PD_PWR.PD_PWRRuntime(EquipmentIDCounter, this);
                    ListOfEquipmentsConnected.Add(entry);
                    EquipmentIDCounter++;
                }
                // Saving happens after every accepted dialog, including the runtime-missing case
                // where the list did not change.
                SaveConfig();
                // Selecting the last row picks the entry just added, and the SelectionChanged
                // handler then shows its edit page. With an empty list this sets the index to -1,
                // which clears the selection.
                DataGridEquipmentList.SelectedIndex = ListOfEquipmentsConnected.Count - 1;
            }
        }

        private void btnDeleteEquipment_Click(object sender, RoutedEventArgs e)
        {
            if (DataGridEquipmentList != null)
            {
                if (DataGridEquipmentList.Items.Count > 0)
                {
                    // A null selection matches no entry, because Equals against null is false, so
                    // nothing is removed.
                    PowerAppEquipmentBase selectedObject = DataGridEquipmentList.SelectedItem as PowerAppEquipmentBase;
                    foreach (PowerAppEquipmentBase value in ListOfEquipmentsConnected)
                    {
                        if (value.Equals(selectedObject))
                        {
                            // Only these seven types are detached before removal. The shorting
                            // board has no Detached() and is removed from the list as it is.
                            if (value.GetType() == typeof(InstekAPE7100Runtime))
                            {
                               (value as InstekAPE7100Runtime).Detached();
                            }

                            // Dispatch uses exact GetType comparison, so each runtime's own
                            // Detached() is called only for that exact class.
                            if (value.GetType() == typeof(BRIVATRABatteryMonitorRuntime))
                            {
                                (value as BRIVATRABatteryMonitorRuntime).Detached();
                            }

                            if (value.GetType() == typeof(FLIRRuntime))
                            {
                                (value as FLIRRuntime).Detached();
                            }

                            if (value.GetType() == typeof(ModularStreamRuntime))
                            {
                                (value as ModularStreamRuntime).Detached();
                            }

                            if (value.GetType() == typeof(BRIVATRABatteryMonitorRuntimeHTML5))
                            {
                                (value as BRIVATRABatteryMonitorRuntimeHTML5).Detached();
                            }

                            if (value.GetType() == typeof(InstekGPM8213Runtime))
                            {
                                (value as InstekGPM8213Runtime).Detached();
                            }

                            if (value.GetType() == typeof(FivePortSwitchRuntime))
                            {
                                (value as FivePortSwitchRuntime).Detached();
                            }

                            // The settings panel is cleared because it may still hold the removed
                            // entry's edit page.
                            pnlEquipmentSetting.Children.Clear();
                            ListOfEquipmentsConnected.Remove(value);
                            SaveConfig();
                            // The collection was just changed, so enumeration must stop here.
                            // Continuing would use an enumerator invalidated by Remove.
                            break;
                        }
                    }
                }
            }
        }

        private void DataGridEquipmentList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the exact runtime types checked below put an edit page in the panel. For other
            // or null selections the panel is left as it is.
            PowerAppEquipmentBase selectedObject = DataGridEquipmentList.SelectedItem as PowerAppEquipmentBase;

            if (selectedObject != null)
            {
                //Get APE7100 Instek Power Supply Edit Control
                if (selectedObject.GetType() == typeof(InstekAPE7100Runtime))
                {
                    InstekAPE7100Runtime instek = selectedObject as InstekAPE7100Runtime;
                    pnlEquipmentSetting.Children.Clear();
                    // Each branch clears the panel first, so it holds at most one edit page: the
                    // one returned by the selected runtime's GetRelatedEditPage.
                    pnlEquipmentSetting.Children.Add(instek.GetRelatedEditPage());
                }

                //Get BRIVATRA Phone Battery Monitor Edit Control
                if (selectedObject.GetType() == typeof(BRIVATRABatteryMonitorRuntime))
                {

                    BRIVATRABatteryMonitorRuntime batterymonitor = selectedObject as BRIVATRABatteryMonitorRuntime;
                    pnlEquipmentSetting.Children.Clear();
                    pnlEquipmentSetting.Children.Add(batterymonitor.GetRelatedEditPage());
                }

                //Get FLIR Thermal Camera Edit Control
                if (selectedObject.GetType() == typeof(FLIRRuntime))
                {

                    FLIRRuntime batterymonitor = selectedObject as FLIRRuntime;
                    pnlEquipmentSetting.Children.Clear();
                    pnlEquipmentSetting.Children.Add(batterymonitor.GetRelatedEditPage());
                }

                if (selectedObject.GetType() == typeof(ModularStreamRuntime))
                {

                    ModularStreamRuntime entry = selectedObject as ModularStreamRuntime;
                    pnlEquipmentSetting.Children.Clear();
                    pnlEquipmentSetting.Children.Add(entry.GetRelatedEditPage());
                }

                //Get BRIVATRA Web Battery Monitor Edit Control
                if (selectedObject.GetType() == typeof(BRIVATRABatteryMonitorRuntimeHTML5))
                {

                    BRIVATRABatteryMonitorRuntimeHTML5 batterymonitor = selectedObject as BRIVATRABatteryMonitorRuntimeHTML5;
                    pnlEquipmentSetting.Children.Clear();
                    pnlEquipmentSetting.Children.Add(batterymonitor.GetRelatedEditPage());
                }

                //Get GPM8213 Instek Power Meter Edit Control
                if (selectedObject.GetType() == typeof(InstekGPM8213Runtime))
                {

                    InstekGPM8213Runtime instek = selectedObject as InstekGPM8213Runtime;
                    pnlEquipmentSetting.Children.Clear();
                    pnlEquipmentSetting.Children.Add(instek.GetRelatedEditPage());
                }

                //Get Five Port Switch Edit Control
                if (selectedObject.GetType() == typeof(FivePortSwitchRuntime))
                {
                    FivePortSwitchRuntime entry = selectedObject as FivePortSwitchRuntime;
                    pnlEquipmentSetting.Children.Clear();
                    pnlEquipmentSetting.Children.Add(entry.GetRelatedEditPage());
                }

                //Get PD PWR Edit Control
                if (selectedObject.GetType() == typeof(ExternalEquipment.PD_PWR.PD_PWRRuntime))
                {
                    // The shorting board also has an edit page here, although delete removes it
                    // without calling Detached().
                    ExternalEquipment.PD_PWR.PD_PWRRuntime entry = selectedObject as ExternalEquipment.PD_PWR.PD_PWRRuntime;
                    pnlEquipmentSetting.Children.Clear();
                    pnlEquipmentSetting.Children.Add(entry.GetRelatedEditPage());
                }
            }
        }

        public ObservableCollection<PowerAppEquipmentBase> GetListOfEquipmentConnected()
        {
            // Returns the field itself, so changes made through the returned collection change the
            // window's list and anything bound to it.
            return ListOfEquipmentsConnected;
        }

        /// <summary>
        /// Save configuration into xml file.
        /// </summary>
        private void SaveConfig()
        {
            // Any exception in saving, serializing or writing is caught below and only logged. The
            // caller gets no error, and the file keeps whatever was written before the failure.
            try
            {
                //We only perform the save in one collection of observablecollection
                //Save the state for every equipment added
                foreach (PowerAppEquipmentBase value in ListOfEquipmentsConnected)
                {
                    // Each entry's SaveState() runs before serialization, so each object holds its
                    // current state when the list is written.
                    value.SaveState();
                }

                var saveClass = new SaveClass();

                List<string> C2IPs = new List<string>();
                // Dispatcher.Invoke runs the copy on the UI thread and waits for it. C2IPs is
                // therefore filled before the next step, even when SaveConfig is called from
                // another thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    for (int i = 0; i < txtIP.Items.Count; i++)
                    {
                        C2IPs.Add(txtIP.Items[i].ToString());
                    }
                }));

                saveClass.C2Addresses = C2IPs;
                saveClass.ListOfEquipments = ListOfEquipmentsConnected;

                // The file sits next to the executable under a fixed name, so every save replaces
                // the same file.
                string path = System.Windows.Forms.Application.StartupPath + "\\PowerAppEquipmentConfig.xml"; //Where we going to create the file

                //Create file if not exist
                if (!File.Exists(path))
                {
                    File.Create(path).Dispose();
                }

                //Write to disk
                using (StreamWriter writer = new StreamWriter(path))
                {
                    // The StreamWriter opens the path for overwrite, so the file holds only the
                    // newest SaveClass: the IP list and the whole equipment list.
                    XmlSerializer m_xmlSerializer = new XmlSerializer(typeof(SaveClass));
                    m_xmlSerializer.Serialize(writer, saveClass);
                }
            }
            catch (Exception e)
            {
                // The log entry records only the exception message, tagged with this class and
                // method name.
                Logger.WriteLog("MainWindow", "SaveConfig()", e.Message);
            }
        }
    }
}
