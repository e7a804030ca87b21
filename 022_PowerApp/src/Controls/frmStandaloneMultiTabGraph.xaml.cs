/*
 * Hosts a standalone graph and a panel of equipment user controls, and routes graph events and run
 * commands to the runtime object stored in each control's Tag. AddItem and RemoveItem maintain the
 * panel, and every other handler walks the panel's children and matches each child's exact type
 * against six known control types. On a match, the child's Tag is cast to the matching runtime to
 * forward line colours, check running state, or start and stop runs. The start/stop button shows a
 * PlayButtonDialog listing those runtimes and then calls PlayAll, StopAll or ToggleSpecific
 * according to the ButtonTag it returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using PowerApp.ExternalEquipment;
using PowerApp.ExternalEquipment.APE7100;
using PowerApp.ExternalEquipment.FLIR;
using PowerApp.ExternalEquipment.GPM8213;
using PowerApp.ExternalEquipment.BRIVATRABattery;
using PowerApp.ExternalEquipment.BRIVATRABatteryHTML5;
using PowerApp.ExternalEquipment.ModularStream;

namespace PowerApp.Controls
{
    public partial class frmStandaloneMultiTabGraph
    {
        /// <summary>
        /// Owner window from the constructor, used to set the timebase offset on its
        /// ExternalControl graph and to remove tabs.
        /// </summary>
        MainWindow mParent;
        public List<TabItem> ListItem { get; set; } = new List<TabItem>();

        public frmStandaloneMultiTabGraph(MainWindow p)
        {
            InitializeComponent();
            // Stored before any handler can run, because the timebase reset and tab closing both
            // dereference it.
            mParent = p;

            grphStandalone.OnLineColorChanged += grphStandalone_OnLineColorChanged; // This is the receiver allowing the controls to update their colors
        }

        /// <summary>
        /// Once removed, the control is no longer visited by the colour, timebase or play/stop
        /// loops, because all of them iterate this panel's children.
        /// </summary>
        public void RemoveItem(UserControl control)
        {
            StandalonePortGraphPointsPanel.Children.Remove(control);
        }

        /// <summary>
        /// The Tag must be the runtime that matches the control's type, for example a FLIRRuntime
        /// on a usrFLIRControl. The handlers recover it with an "as" cast to that exact runtime
        /// type, so a mismatched Tag becomes null and the next member access throws.
        /// </summary>
        public void AddItem(PowerAppEquipmentBase eqp, UserControl obj)
        {
            obj.Tag = eqp;
            StandalonePortGraphPointsPanel.Children.Add(obj);
        }

        /// <summary>
        /// Forwards a legend line colour change from the standalone graph to every recognised
        /// equipment runtime in the panel. Any exception, such as a null runtime from a mismatched
        /// Tag, ends the loop at that child and is swallowed. Children after it then miss the
        /// update.
        /// </summary>
        private void grphStandalone_OnLineColorChanged(object sender, LegentItem e)
        {
            try
            {
                // Children that match none of the six types are skipped silently.
                foreach (var vB in StandalonePortGraphPointsPanel.Children)
                {
                    // GetType() == typeof(...) is an exact match, so a subclass of one of these
                    // controls would not be recognised. The checks are not chained with else, but
                    // at most one can match a given child.
                    if (vB.GetType() == typeof(usrFLIRControl))
                    {
                        var equipmentRuntime = (vB as usrFLIRControl).Tag as FLIRRuntime;
                        equipmentRuntime.Chrt1_OnLineColorChanged(sender, e);
                    }
                    if (vB.GetType() == typeof(usrModularStreamControl))
                    {
                        var equipmentRuntime = (vB as usrModularStreamControl).Tag as ModularStreamRuntime;
                        equipmentRuntime.Chrt1_OnLineColorChanged(sender, e);
                    }
                    if (vB.GetType() == typeof(usrBRIVATRABatteryControl))
                    {
                        var equipmentRuntime = (vB as usrBRIVATRABatteryControl).Tag as BRIVATRABatteryMonitorRuntime;
                        equipmentRuntime.Chrt1_OnLineColorChanged(sender, e);
                    }
                    if (vB.GetType() == typeof(usrBRIVATRABatteryControlHTML5))
                    {
                        var equipmentRuntime = (vB as usrBRIVATRABatteryControlHTML5).Tag as BRIVATRABatteryMonitorRuntimeHTML5;
                        equipmentRuntime.Chrt1_OnLineColorChanged(sender, e);
                    }
                    if (vB.GetType() == typeof(usrInstekAPE7100Control))
                    {
                        var equipmentRuntime = (vB as usrInstekAPE7100Control).Tag as InstekAPE7100Runtime;
                        equipmentRuntime.Chrt1_OnLineColorChanged(sender, e);
                    }
                    if (vB.GetType() == typeof(usrInstekGPM8213Control))
                    {
                        var equipmentRuntime = (vB as usrInstekGPM8213Control).Tag as InstekGPM8213Runtime;
                        equipmentRuntime.Chrt1_OnLineColorChanged(sender, e);
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// We should only run this if there are no runs
        /// </summary>
        public void BRIVATRATabControl_ResetTimebase()
        {
            // Starts true and flips to false at the first runtime reporting a run in progress. The
            // loop breaks there because one running device is enough to block the reset. There is
            // no try/catch here, so a mismatched Tag throws to the caller.
            var isAllStopped = true;
            foreach (var vB in StandalonePortGraphPointsPanel.Children)
            {
                // Same exact-type dispatch as the colour handler, chained with else-if so each
                // child is tested until one type matches.
                if (vB.GetType() == typeof(usrFLIRControl))
                {
                    var equipmentRuntime = (vB as usrFLIRControl).Tag as FLIRRuntime;
                    if (equipmentRuntime.IsStart == true)
                    {
                        isAllStopped = false;
                        break;
                    }
                }
                else if (vB.GetType() == typeof(usrModularStreamControl))
                {
                    var equipmentRuntime = (vB as usrModularStreamControl).Tag as ModularStreamRuntime;
                    if (equipmentRuntime.IsStart == true)
                    {
                        isAllStopped = false;
                        break;
                    }
                }
                else if (vB.GetType() == typeof(usrBRIVATRABatteryControl))
                {
                    // The two BRIVATRA battery runtimes expose a lowercase isStart, which is why
                    // this branch differs from the others.
                    var equipmentRuntime = (vB as usrBRIVATRABatteryControl).Tag as BRIVATRABatteryMonitorRuntime;
                    // A null isStart would compare unequal to true and count as stopped, if the
                    // field is a nullable bool; only an explicit true blocks the reset.
                    if (equipmentRuntime.isStart == true)
                    {
                        isAllStopped = false;
                        break;
                    }
                }
                else if (vB.GetType() == typeof(usrBRIVATRABatteryControlHTML5))
                {
                    var equipmentRuntime = (vB as usrBRIVATRABatteryControlHTML5).Tag as BRIVATRABatteryMonitorRuntimeHTML5;
                    if (equipmentRuntime.isStart == true)
                    {
                        isAllStopped = false;
                        break;
                    }
                }
                else if (vB.GetType() == typeof(usrInstekAPE7100Control))
                {
                    var equipmentRuntime = (vB as usrInstekAPE7100Control).Tag as InstekAPE7100Runtime;
                    if (equipmentRuntime.IsStart == true)
                    {
                        isAllStopped = false;
                        break;
                    }
                }
                else if (vB.GetType() == typeof(usrInstekGPM8213Control))
                {
                    var equipmentRuntime = (vB as usrInstekGPM8213Control).Tag as InstekGPM8213Runtime;
                    if (equipmentRuntime.IsStart == true)
                    {
                        isAllStopped = false;
                        break;
                    }
                }
            }
            if (isAllStopped == true) //we know everything is stop as an empty collection will show true too.
            {
                // Current local time expressed as total milliseconds since DateTime.MinValue,
                // becoming the new zero reference for the timebase.
                var offset = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                // The offset goes to the parent window's ExternalControl graph, while the loop
                // below clears the line graphs of this form's own grphStandalone.
                mParent.ExternalControl.grphStandalone.CurrentTimebase_Offset = offset;
                foreach (var x in grphStandalone.dictLineGraph.Values)
                {
                    // Every line graph is emptied, so plotted history is discarded along with the
                    // timebase change.
                    x.ClearGraph();
                }
            }
        }
        /// <summary>
        /// The hyperlink is used as a button: the event only resets the graph scale and no
        /// navigation is performed here.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            grphStandalone.ResetScale();
        }
        private void CloseTab_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender's DataContext text is the key passed to the parent to identify which tab
            // to remove; a null sender or DataContext throws here.
            var tag = (sender as System.Windows.FrameworkElement).DataContext.ToString();
            mParent.RemoveExternalFormTab(tag);
        }

        private void btnStartStop_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            PlayButtonDialog dlg = new PlayButtonDialog();
            // The dialog is configured before its options are populated and shown.
            dlg.SetPort(2, false);
            // Gathers every recognised child's runtime through the shared base type, with no
            // FormDisplay or connection filter. The dialog can therefore list devices that
            // PlayAll, StopAll and ToggleSpecific will later ignore. A Tag that does not derive
            // from PowerAppEquipmentBase is added as null.
            var listControls = new List<PowerAppEquipmentBase>();
            foreach (var vB in StandalonePortGraphPointsPanel.Children)
            {
                if (vB.GetType() == typeof(usrFLIRControl))
                {
                    var equipmentRuntime = (vB as usrFLIRControl).Tag as PowerAppEquipmentBase;
                    listControls.Add(equipmentRuntime);
                }
                if (vB.GetType() == typeof(usrModularStreamControl))
                {
                    var equipmentRuntime = (vB as usrModularStreamControl).Tag as PowerAppEquipmentBase;
                    listControls.Add(equipmentRuntime);
                }
                if (vB.GetType() == typeof(usrBRIVATRABatteryControl))
                {
                    var equipmentRuntime = (vB as usrBRIVATRABatteryControl).Tag as PowerAppEquipmentBase;
                    listControls.Add(equipmentRuntime);
                }
                if (vB.GetType() == typeof(usrBRIVATRABatteryControlHTML5))
                {
                    var equipmentRuntime = (vB as usrBRIVATRABatteryControlHTML5).Tag as PowerAppEquipmentBase;
                    listControls.Add(equipmentRuntime);
                }
                if (vB.GetType() == typeof(usrInstekAPE7100Control))
                {
                    var equipmentRuntime = (vB as usrInstekAPE7100Control).Tag as PowerAppEquipmentBase;
                    listControls.Add(equipmentRuntime);
                }
                if (vB.GetType() == typeof(usrInstekGPM8213Control))
                {
                    var equipmentRuntime = (vB as usrInstekGPM8213Control).Tag as PowerAppEquipmentBase;
                    listControls.Add(equipmentRuntime);
                }
            }
            // Must run before ShowDialog so the dialog has its options when it opens.
            dlg.PopulatePanelOfOptions(listControls); // PopulatePanelOfOptions
            dlg.ShowDialog();
            // Only an accepted dialog acts; cancelling or closing it leaves every run unchanged.
            if (dlg.DialogResult == true)
            {
                // Two fixed tags select the bulk actions. Any other tag is treated as an equipment
                // ITEM_NAME and handed to ToggleSpecific.
                if (dlg.ButtonTag == "PlayAllPortStandalone")
                {
                    PlayAll();
                }
                else if (dlg.ButtonTag == "StopAllPortStandalone")
                {
                    StopAll();
                }
                else
                {
                    ToggleSpecific(dlg.ButtonTag);
                }
            }
        }

        /// <summary>
        /// Starts every eligible runtime that is not already running. Eligible means FormDisplay
        /// equals 2 and the device is connected, or for the BRIVATRA runtimes, isEnabled is true.
        /// Running devices are left as they are, so calling this twice does not restart anything.
        /// </summary>
        private void PlayAll()
        {
            foreach (var vB in StandalonePortGraphPointsPanel.Children)
            {
                if (vB.GetType() == typeof(usrFLIRControl))
                {
                    var equipmentRuntime = (vB as usrFLIRControl).Tag as FLIRRuntime;
                    // Because && short-circuits, GetEquipmentConnectionStatus is only queried for
                    // runtimes whose FormDisplay is 2, and IsStart only for connected ones.
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.GetEquipmentConnectionStatus() && equipmentRuntime.IsStart == false)
                    {
                        equipmentRuntime.StartRun();
                    }
                }
                else if (vB.GetType() == typeof(usrModularStreamControl))
                {
                    var equipmentRuntime = (vB as usrModularStreamControl).Tag as ModularStreamRuntime;
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.GetEquipmentConnectionStatus() && equipmentRuntime.IsStart == false)
                    {
                        equipmentRuntime.StartRun();
                    }
                }
                else if (vB.GetType() == typeof(usrBRIVATRABatteryControl))
                {
                    var equipmentRuntime = (vB as usrBRIVATRABatteryControl).Tag as BRIVATRABatteryMonitorRuntime;
                    // The BRIVATRA runtimes are checked by isEnabled instead of a live connection
                    // query.
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.isEnabled == true && equipmentRuntime.isStart == false)
                    {
                        equipmentRuntime.StartRun();
                    }
                }
                else if (vB.GetType() == typeof(usrBRIVATRABatteryControlHTML5))
                {
                    var equipmentRuntime = (vB as usrBRIVATRABatteryControlHTML5).Tag as BRIVATRABatteryMonitorRuntimeHTML5;
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.isEnabled == true && equipmentRuntime.isStart == false)
                    {
                        equipmentRuntime.StartRun();
                    }
                }
                else if (vB.GetType() == typeof(usrInstekAPE7100Control))
                {
                    var equipmentRuntime = (vB as usrInstekAPE7100Control).Tag as InstekAPE7100Runtime;
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.GetEquipmentConnectionStatus() && equipmentRuntime.IsStart == false)
                    {
                        equipmentRuntime.StartRun();
                    }
                }
                else if (vB.GetType() == typeof(usrInstekGPM8213Control))
                {
                    var equipmentRuntime = (vB as usrInstekGPM8213Control).Tag as InstekGPM8213Runtime;
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.GetEquipmentConnectionStatus() && equipmentRuntime.IsStart == false)
                    {
                        equipmentRuntime.StartRun();
                    }
                }
            }
        }

        /// <summary>
        /// Flips the run state of the first eligible runtime whose ITEM_NAME equals itemToPlay: it
        /// starts the device if idle and stops it if running. The eligibility rules are the same as
        /// PlayAll. If no child matches, for example because the named device is disconnected or
        /// has another FormDisplay, nothing happens.
        /// </summary>
        private void ToggleSpecific(string itemToPlay)
        {
            foreach (var vB in StandalonePortGraphPointsPanel.Children)
            {
                if (vB.GetType() == typeof(usrFLIRControl))
                {
                    var equipmentRuntime = (vB as usrFLIRControl).Tag as FLIRRuntime;
                    // Name equality is ordinal and case-sensitive, since string == is used.
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.GetEquipmentConnectionStatus() && equipmentRuntime.ITEM_NAME == itemToPlay)
                    {
                        if (equipmentRuntime.IsStart == false)
                        {
                            equipmentRuntime.StartRun();
                        }
                        else
                        {
                            equipmentRuntime.StopRun();
                        }
                        // This break exits the foreach, so if two runtimes share a name, only the
                        // first in panel order is toggled.
                        break;
                    }
                }
                else if (vB.GetType() == typeof(usrModularStreamControl))
                {
                    var equipmentRuntime = (vB as usrModularStreamControl).Tag as ModularStreamRuntime;
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.GetEquipmentConnectionStatus() && equipmentRuntime.ITEM_NAME == itemToPlay)
                    {
                        if (equipmentRuntime.IsStart == false)
                        {
                            equipmentRuntime.StartRun();
                        }
                        else
                        {
                            equipmentRuntime.StopRun();
                        }
                        break;
                    }
                }
                else if (vB.GetType() == typeof(usrBRIVATRABatteryControl))
                {
                    var equipmentRuntime = (vB as usrBRIVATRABatteryControl).Tag as BRIVATRABatteryMonitorRuntime;
                    // The BRIVATRA branches use isEnabled and the lowercase isStart, as in
                    // PlayAll.
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.isEnabled == true && equipmentRuntime.ITEM_NAME == itemToPlay)
                    {
                        if (equipmentRuntime.isStart == false)
                        {
                            equipmentRuntime.StartRun();
                        }
                        else
                        {
                            equipmentRuntime.StopRun();
                        }
                        break;
                    }
                }
                else if (vB.GetType() == typeof(usrBRIVATRABatteryControlHTML5))
                {
                    var equipmentRuntime = (vB as usrBRIVATRABatteryControlHTML5).Tag as BRIVATRABatteryMonitorRuntimeHTML5;
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.isEnabled == true && equipmentRuntime.ITEM_NAME == itemToPlay)
                    {
                        if (equipmentRuntime.isStart == false)
                        {
                            equipmentRuntime.StartRun();
                        }
                        else
                        {
                            equipmentRuntime.StopRun();
                        }
                        break;
                    }
                }
                else if (vB.GetType() == typeof(usrInstekAPE7100Control))
                {
                    var equipmentRuntime = (vB as usrInstekAPE7100Control).Tag as InstekAPE7100Runtime;
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.GetEquipmentConnectionStatus() && equipmentRuntime.ITEM_NAME == itemToPlay)
                    {
                        if (equipmentRuntime.IsStart == false)
                        {
                            equipmentRuntime.StartRun();
                        }
                        else
                        {
                            equipmentRuntime.StopRun();
                        }
                        break;
                    }
                }
                else if (vB.GetType() == typeof(usrInstekGPM8213Control))
                {
                    var equipmentRuntime = (vB as usrInstekGPM8213Control).Tag as InstekGPM8213Runtime;
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.GetEquipmentConnectionStatus() && equipmentRuntime.ITEM_NAME == itemToPlay)
                    {
                        if (equipmentRuntime.IsStart == false)
                        {
                            equipmentRuntime.StartRun();
                        }
                        else
                        {
                            equipmentRuntime.StopRun();
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Stops every eligible runtime whose run flag is true, mirroring PlayAll's filter. A
        /// runtime with IsStart true whose connection check now returns false, or whose FormDisplay
        /// is not 2, is not stopped here.
        /// </summary>
        private void StopAll()
        {
            foreach (var vB in StandalonePortGraphPointsPanel.Children)
            {
                if (vB.GetType() == typeof(usrFLIRControl))
                {
                    var equipmentRuntime = (vB as usrFLIRControl).Tag as FLIRRuntime;
                    // The IsStart == true test skips idle devices, so StopRun is only called on
                    // runs that are in progress.
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.GetEquipmentConnectionStatus() && equipmentRuntime.IsStart == true)
                    {
                        equipmentRuntime.StopRun();
                    }
                }
                else if (vB.GetType() == typeof(usrModularStreamControl))
                {
                    var equipmentRuntime = (vB as usrModularStreamControl).Tag as ModularStreamRuntime;
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.GetEquipmentConnectionStatus() && equipmentRuntime.IsStart == true)
                    {
                        equipmentRuntime.StopRun();
                    }
                }
                else if (vB.GetType() == typeof(usrBRIVATRABatteryControl))
                {
                    var equipmentRuntime = (vB as usrBRIVATRABatteryControl).Tag as BRIVATRABatteryMonitorRuntime;
                    // isEnabled gates the BRIVATRA runtimes here too, so a disabled battery
                    // monitor keeps running even when its isStart is true.
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.isEnabled == true && equipmentRuntime.isStart == true)
                    {
                        equipmentRuntime.StopRun();
                    }
                }
                else if (vB.GetType() == typeof(usrBRIVATRABatteryControlHTML5))
                {
                    var equipmentRuntime = (vB as usrBRIVATRABatteryControlHTML5).Tag as BRIVATRABatteryMonitorRuntimeHTML5;
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.isEnabled == true && equipmentRuntime.isStart == true)
                    {
                        equipmentRuntime.StopRun();
                    }
                }
                else if (vB.GetType() == typeof(usrInstekAPE7100Control))
                {
                    var equipmentRuntime = (vB as usrInstekAPE7100Control).Tag as InstekAPE7100Runtime;
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.GetEquipmentConnectionStatus() && equipmentRuntime.IsStart == true)
                    {
                        equipmentRuntime.StopRun();
                    }
                }
                else if (vB.GetType() == typeof(usrInstekGPM8213Control))
                {
                    var equipmentRuntime = (vB as usrInstekGPM8213Control).Tag as InstekGPM8213Runtime;
                    if (equipmentRuntime.FormDisplay == 2 && equipmentRuntime.GetEquipmentConnectionStatus() && equipmentRuntime.IsStart == true)
                    {
                        equipmentRuntime.StopRun();
                    }
                }
            }
        }
        
    }
}
