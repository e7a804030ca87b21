/*
 * Feeds PD messages and bus measurements from C2 into the main window. StartCapture starts one
 * background loop, ShowVbusValue, which polls C2 for each attached port and queues list, label and
 * chart updates onto the UI thread. Each received message also goes to ShowKeyMessage1 or
 * ShowKeyMessage2 on the UI thread. Those record a per-port state history, refill the
 * requestable-PDO list through ShowSourceCap and parse sink capabilities with AddLatestSinkCapMsg.
 * SetListToPDO turns the rows of such a list back into a SourceCapability. The other handlers pick
 * test modes through the port combo boxes, reboot C2, toggle sniffing, shut the window down and
 * look up connected five-port switches.
 */
using SelvaDex;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Tesseract;

using PowerApp.ExternalEquipment;
using IxneRio;
using System.Management;
using Newtonsoft.Json;
using Microsoft.VisualBasic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using NorveVo;

using AppFrameWork;
namespace PowerApp
{
    public partial class MainWindow : Window
    {
        #region Functions

        private void btnShowPlot_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
            }
            catch (Exception ex)
            {
                // Any exception is logged under this handler's signature and shown in an error
                // dialog; it is not rethrown, so the window stays usable.
                Logger.WriteLog("MainWindow", "btnShowPlot_Click(object sender, RoutedEventArgs e)", ex.Message);
                MessageBox.Show(ex.Message, "Unexpected Error When Starting Advance Plot", MessageBoxButton.OK, MessageBoxImage.Error);

            }

        }



        /// <summary>
        /// Gives immediate feedback and locks the run and test-case grids before the reboot request
        /// is issued.
        /// </summary>
        private void btnReboot_Click(object sender, RoutedEventArgs e)
        {
            lblMessage.Content = "Disconnect";
            grdRun.IsEnabled = false;
            grdTestCase.IsEnabled = false;

            // BeginInvoke queues the reboot on this window's dispatcher, so the click handler
            // returns first and RebootController then runs on the UI thread when the dispatcher
            // reaches it.
            Dispatcher.BeginInvoke(new ThreadStart(() => C2.RebootController()));

        }

        /// <summary>
        /// Each click flips sniffer mode and passes the new value to C2.
        /// </summary>
        private void btnSniffer_Click(object sender, RoutedEventArgs e)
        {
            IsSniffer = !IsSniffer;
            C2.SetSnifferMode(IsSniffer);
            // IsAttach1 follows the sniffer flag, so the capture loop keeps reading port 1
            // messages and measurements while sniffing. Port 1's own controls are disabled for as
            // long as sniffing is on.
            IsAttach1 = IsSniffer;
            EnableDisablePort(1, !IsSniffer);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// This function creates a new worker thread to be executed
        /// </summary>
        private void StartCapture()
        {
            // Guards against a second capture thread. The new thread sets IsVBusStarted as its
            // first statement, so until it runs, another call would pass this check again; the
            // half-second sleep below blocks the caller while the thread gets going.
            if (!IsVBusStarted)
            {
                WorkerThread = new Thread(ShowVbusValue);
                WorkerThread.Start();
                Thread.Sleep(500);
            }
        }

        bool blnSourceUpdated_port1;
        /// <summary>
        /// Handles one port 1 PD message on the UI thread, where the capture loop queues it. It
        /// appends a PDLatestState entry for each recognised type, refreshes or stores source
        /// capabilities and replaces the stored sink capabilities. Types not listed in the switch
        /// are ignored.
        /// </summary>
        public void ShowKeyMessage1(PDMessage msg)
        {
            try
            {
                // Only a repeat of the immediately preceding message is skipped, because KeyMsg1
                // holds just the last type name plus description. A sequence A, B, A processes all
                // three, while A, A processes the second A not at all.
                if (KeyMsg1 == (msg.msgType.DeclaredName() + msg.MsgDesc))
                    return;

                KeyMsg1 = msg.msgType.DeclaredName() + msg.MsgDesc;
                switch (msg.msgType.DeclaredName())
                {
                    case "SourceCap":
                    case "EPR_Source_Capabilities":

                        // Only capabilities sent by a Source update the list and
                        // DUTSourceCapPort1; the SOURCE_CAP state below is added whatever the
                        // power role.
                        if (msg.msgPwrRole.DeclaredName() == "Source")
                        {
                            if (blnUpdateSourceCap_Port1)
                            {
                                // In EPR mode a plain SourceCap is ignored for display and only
                                // EPR_Source_Capabilities are shown in EPR form. Outside EPR mode
                                // both types are shown through the non-EPR layout.
                                if (bC2EPRMode)
                                {
                                    if (msg.msgType.DeclaredName() == "EPR_Source_Capabilities")
                                    {
                                        ShowSourceCap(msg.MsgDesc, Sink1.lstRequestPDO, 1, true);
                                    }
                                }
                                else
                                {
                                    ShowSourceCap(msg.MsgDesc, Sink1.lstRequestPDO, 1, false);
                                }
                            }
                            // Stored even when list updates are switched off, so the latest DUT
                            // capabilities are always kept.
                            DUTSourceCapPort1 = msg;

                            // IsGetPDO1 makes a one-shot capability fetch: once a source's
                            // capabilities arrive, the port is detached, streaming stops and the
                            // flag is cleared, so later messages do not repeat this step.
                            if (IsGetPDO1)
                            {
                                C2.Detach(ControllerPort.Port1);
                                StopStream();
                                IsGetPDO1 = false;
                            }
                        }

                        Port1PDStateList.Add(PDMessageManagement.PDLatestState.SOURCE_CAP);
                        break;
                    case "Request":
                        Port1PDStateList.Add(PDMessageManagement.PDLatestState.REQUEST);
                        break;
                    case "Get_Sink_Cap":
                        Port1PDStateList.Add(PDMessageManagement.PDLatestState.GET_SINK_CAP);
                        break;
                    case "SinkCap":
                        AddLatestSinkCapMsg(ControllerPort.Port1, msg.MsgDesc);
                        Port1PDStateList.Add(PDMessageManagement.PDLatestState.SINK_CAP);
                        break;
                    case "Accept":
                        Port1PDStateList.Add(PDMessageManagement.PDLatestState.ACCEPT);
                        break;
                    case "Reject":
                        Port1PDStateList.Add(PDMessageManagement.PDLatestState.REJECT);
                        break;

                    // PR_Swap is matched but adds no state entry.
                    case "PR_Swap":

                        break;
                    case "PS_RDY":
                        Port1PDStateList.Add(PDMessageManagement.PDLatestState.PS_RDY);
                        break;
                    case "Hard_Reset":
                        Port1PDStateList.Add(PDMessageManagement.PDLatestState.HARD_RESET);
                        break;
                    case "Attach":
                        Port1PDStateList.Add(PDMessageManagement.PDLatestState.ATTACH);
                        break;
                    case "Detach":
                        // A detach drops the parsed sink capabilities, so values from a previous
                        // device are not kept.
                        Port1SinkCapability = null;
                        Port1PDStateList.Add(PDMessageManagement.PDLatestState.DETACH);
                        break;
                }

            }
            catch (Exception ex)
            {
                // Parsing errors from AddLatestSinkCapMsg or ShowSourceCap land here too and are
                // logged and shown in a dialog for port 1.
                Logger.WriteLog("MainWindow", "ShowKeyMessage1(PDMessage msg)", ex.Message);
                MessageBox.Show(ex.Message, "Unexpected Error When Displaying PD Messages Port 1", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
        /// <summary>
        /// Port 2 counterpart of ShowKeyMessage1, using KeyMsg2, Sink2's list, DUTSourceCapPort2
        /// and Port2PDStateList. It has no Get_Sink_Cap or Hard_Reset case, so those types add
        /// nothing to the port 2 history.
        /// </summary>
        private void ShowKeyMessage2(PDMessage msg)
        {
            try
            {
                if (KeyMsg2 == (msg.msgType.DeclaredName() + msg.MsgDesc))
                    return;

                KeyMsg2 = (msg.msgType.DeclaredName() + msg.MsgDesc);
                switch (msg.msgType.DeclaredName())
                {
                    case "SourceCap":
                    case "EPR_Source_Capabilities":
                        if (msg.msgPwrRole.DeclaredName() == "Source")
                        {
                            if (blnUpdateSourceCap_Port2)
                            {
                                if (bC2EPRMode)
                                {
                                    if (msg.msgType.DeclaredName() == "EPR_Source_Capabilities")
                                    {
                                        ShowSourceCap(msg.MsgDesc, Sink2.lstRequestPDO, 2, true);
                                    }
                                }
                                else
                                {
                                    ShowSourceCap(msg.MsgDesc, Sink2.lstRequestPDO, 2, false);
                                }
                            }
                            DUTSourceCapPort2 = msg;

                            if (IsGetPDO2)
                            {
                                C2.Detach(ControllerPort.Port2);
                                StopStream();
                                IsGetPDO2 = false;
                            }
                            
                        }

                        Port2PDStateList.Add(PDMessageManagement.PDLatestState.SOURCE_CAP);
                        break;
                    case "Request":
                        Port2PDStateList.Add(PDMessageManagement.PDLatestState.REQUEST);
                        break;
                    case "SinkCap":
                        AddLatestSinkCapMsg(ControllerPort.Port2, msg.MsgDesc);
                        Port2PDStateList.Add(PDMessageManagement.PDLatestState.SINK_CAP);
                        break;
                    case "Accept":
                        Port2PDStateList.Add(PDMessageManagement.PDLatestState.ACCEPT);
                        break;
                    case "Reject":
                        Port2PDStateList.Add(PDMessageManagement.PDLatestState.REJECT);
                        break;

                    case "PR_Swap":

                        break;
                    case "PS_RDY":
                        Port2PDStateList.Add(PDMessageManagement.PDLatestState.PS_RDY);
                        break;
                    case "Attach":
                        Port2PDStateList.Add(PDMessageManagement.PDLatestState.ATTACH);
                        break;
                    case "Detach":
                        Port2SinkCapability = null;
                        Port2PDStateList.Add(PDMessageManagement.PDLatestState.DETACH);
                        break;
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "ShowKeyMessage2(PDMessage msg)", ex.Message);
                MessageBox.Show(ex.Message, "Unexpected Error When Displaying PD Messages Port 2", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// This function is used for displaying the source capabilities received by C2 for both port 1 and port 2
        /// </summary>
        /// <param name="MsgDesc"></param>
        /// <param name="lst"></param>
        /// <param name="Port"></param>
        /// <param name="bEPRMode"></param>
        private void ShowSourceCap(string MsgDesc, System.Windows.Controls.ListBox lst, int Port = 1, bool bEPRMode = false)
        {
            try
            {
                // Rebuilds the list from scratch on every call, so rows from earlier capabilities
                // never remain.
                lst.Items.Clear();
                // Entries are separated by ';'. The first entry gets a leading space, which makes
                // every row read "PDO#n " followed by the entry, and which also gives SetListToPDO
                // its space-separated tokens.
                string[] SourceCapDescriptions = MsgDesc.Split(';');
                SourceCapDescriptions[0] = " " + SourceCapDescriptions[0];

                int index = 0;

                if (!bEPRMode)
                {
                    // GetUpperBound(0) is the last index, so the loop stops before the final split
                    // entry. For "FS 5V 3A;FS 9V 2A;" the split gives three entries, the last
                    // empty, and two rows are built: "PDO#1 Fixed 5V 3A" and "PDO#2 Fixed 9V 2A".
                    for (int i = 0; i < SourceCapDescriptions.GetUpperBound(0); i++)
                    {
                        // Row visibility depends on the port's combo box: only index 2, which
                        // btnTestIVCurve_Click selects, shows the rows; any other mode adds them
                        // collapsed.
                        if ((Port == 1 ? cboPort1 : cboPort2).SelectedIndex == 2)
                        {
                            lst.Items.Add(new listBoxItem
                            {
                                Description = "PDO#" + (i + 1).ToString() + SourceCapDescriptions[i].Replace("FS", "Fixed"),
                                isChecked = true,
                                isVisible = Visibility.Visible
                            });
                        }
                        else
                        {
                            lst.Items.Add(new listBoxItem
                            {
                                Description = "PDO#" + (i + 1).ToString() + SourceCapDescriptions[i].Replace("FS", "Fixed"),
                                isChecked = true,
                                isVisible = Visibility.Collapsed
                            });
                        }
                            
                        
                    }
                }
                else
                {
                    // Set once an "unchunked" entry (case-insensitive match) is seen. It changes
                    // the numbering of every EPR PDO that follows and is not shown as a row
                    // itself.
                    bool isChunkSupport = false;
                    for (int i = 0; i < SourceCapDescriptions.GetUpperBound(0); i++)
                    {
                        if (SourceCapDescriptions[i].ToLower() == "unchunked")
                        {
                            isChunkSupport = true;
                            continue;
                        }
                        // In EPR mode only entries containing "EPR PDO" become rows. The "EPR PDO:
                        // " prefix is removed, FS becomes Fixed and "AVS PPS" is shortened to AVS.
                        if (SourceCapDescriptions[i].Contains("EPR PDO"))
                        {
                            if ((Port == 1 ? cboPort1 : cboPort2).SelectedIndex == 2)
                            
                            {
                                // Numbering uses i + 1 after an unchunked entry and i otherwise.
                                // An EPR PDO at split index 2 is labelled PDO#3 if an unchunked
                                // entry came earlier and PDO#2 if not.
                                if (isChunkSupport)
                                {
                                    lst.Items.Add(new listBoxItem
                                    {
                                        Description = "PDO#" + (i + 1).ToString() + SourceCapDescriptions[i].Replace("EPR PDO: ", "").Replace("FS", "Fixed").Replace("AVS PPS", "AVS"),
                                        isChecked = true,
                                        isVisible = Visibility.Visible
                                    });
                                }
                                else
                                {
                                    lst.Items.Add(new listBoxItem
                                    {
                                        Description = "PDO#" + (i).ToString() + SourceCapDescriptions[i].Replace("EPR PDO: ", "").Replace("FS", "Fixed").Replace("AVS PPS", "AVS"),
                                        isChecked = true,
                                        isVisible = Visibility.Visible
                                    });
                                }
                            }
                            else
                            {
                                if (isChunkSupport)
                                {
                                    lst.Items.Add(new listBoxItem
                                    {
                                        Description = "PDO#" + (i + 1).ToString() + SourceCapDescriptions[i].Replace("EPR PDO: ", "").Replace("FS", "Fixed").Replace("AVS PPS", "AVS"),
                                        isChecked = true,
                                        isVisible = Visibility.Collapsed
                                    });
                                }
                                else
                                {
                                    lst.Items.Add(new listBoxItem
                                    {
                                        Description = "PDO#" + (i).ToString() + SourceCapDescriptions[i].Replace("EPR PDO: ", "").Replace("FS", "Fixed").Replace("AVS PPS", "AVS"),
                                        isChecked = true,
                                        isVisible = Visibility.Collapsed
                                    });
                                }
                            }
                        }
                    }
                }

                // Selects the first row even when no row was added.
                lst.SelectedIndex = 0;

                // Sink1 and Sink2 own these lists; when their "same PDO" box is checked, they
                // re-pick their earlier PDO choice from the fresh list.
                if ((lst == Sink1.lstRequestPDO) && (Sink1.chkboxSelectSamePDO.IsChecked == true))
                {
                    Sink1.RepickSourceCapPDOSelection();
                }
                else if ((lst == Sink2.lstRequestPDO) && (Sink2.chkboxSelectSamePDO.IsChecked == true))
                {
                    Sink2.RepickSourceCapPDOSelection();
                }
            }
            catch (Exception ex)
            {
                // Errors such as a null MsgDesc are logged and reported in a dialog instead of
                // reaching the dispatcher.
                Logger.WriteLog("MainWindow", "ShowSourceCap(string MsgDesc, ListBox lst, int Port = 1)", ex.Message);
                MessageBox.Show(ex.Message, "Unexpected Error When Displaying Source Caps Into List", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// This function is used to retrieve the latest sink capability message of the DUT, substituted the older stored sink caps of DUT
        /// </summary>
        /// <param name="controllerPort"></param>
        /// <param name="MsgDesc"></param>
        private void AddLatestSinkCapMsg(ControllerPort controllerPort, string MsgDesc)
        {
            // Turns a SinkCap description into a list of one-entry volts-to-amps dictionaries.
            // Every "FS:" is removed before splitting on ';'. For "FS:5V 3A;FS:9V 2A" the result
            // is [{5: 3}, {9: 2}].
            string[] capEntries = MsgDesc.Replace("FS:", "").Trim().Split(';');
            if (controllerPort == ControllerPort.Port1)
            {
                // The list is replaced rather than appended to, so only the latest sink
                // capabilities are kept.
                Port1SinkCapability = null;
                Port1SinkCapability = new List<Dictionary<double, double>>();

                for (int i = 0; i < capEntries.Length; i++)
                {
                    // Blank entries, such as the one after a trailing ';', are skipped.
                    if (capEntries[i].Trim() != "")
                    {
                        var voltsAndAmps = capEntries[i].Trim().Split(' ');
                        Dictionary<double, double> dataPair = new Dictionary<double, double>();

                        // The first space-separated token is the voltage without its "V" and the
                        // second is the current without its "A". An entry with fewer than two
                        // tokens or a non-numeric value throws, and nothing here catches it, so
                        // the caller's handler reports it. Parsing uses the current culture.
                        dataPair.Add(double.Parse(voltsAndAmps[0].Replace("V", "")), double.Parse(voltsAndAmps[1].Replace("A", "")));

                        Port1SinkCapability.Add(dataPair);
                    }
                }
            }
            else
            {
                Port2SinkCapability = null;
                Port2SinkCapability = new List<Dictionary<double, double>>();

                for (int i = 0; i < capEntries.Length; i++)
                {
                    if (capEntries[i].Trim() != "")
                    {
                        var voltsAndAmps = capEntries[i].Trim().Split(' ');
                        Dictionary<double, double> dataPair = new Dictionary<double, double>();

                        dataPair.Add(double.Parse(voltsAndAmps[0].Replace("V", "")), double.Parse(voltsAndAmps[1].Replace("A", "")));

                        Port2SinkCapability.Add(dataPair);
                    }
                }
            }

        }

        /// <summary>
        /// Asks for confirmation before shutting down. On Yes it saves the configuration, stops
        /// discovery, kills the named helper processes, releases the app mutex and shuts the
        /// application down.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                IsWindowClose = true;
                // IsWindowClose is set before the user answers; it lets the capture loop's
                // exception handler clear IsVBusStarted.
                if (MessageBox.Show("Confirm shutting down Contoso software?","App shut down",MessageBoxButton.YesNo,MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    
                    SaveConfig();

                    DiscoveryStop();

                    // Any "CyviLix" process is killed on exit. The error path below does the
                    // same, so a failure while saving still ends those processes.
                    foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcessesByName("CyviLix"))
                    {
                        process.Kill();
                    }
                    AppMutex.Close();
                    Application.Current.Shutdown();
                }
                else
                {
                    // Cancelling the close event keeps the window open after a No.
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure during the Yes path is only logged, with no dialog, and the
                // application is still shut down.
                Logger.WriteLog("MainWindow", "OnClosing(CancelEventArgs e)", ex.Message);
                foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcessesByName("CyviLix"))
                {
                    process.Kill();
                }
                AppMutex.Close();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Any port value other than Port1 yields Sink2's list.
        /// </summary>
        public ListBox GetListBox(ControllerPort port)
        {
            if (port == ControllerPort.Port1)
                return Sink1.lstRequestPDO;
            else
                return Sink2.lstRequestPDO;
        }

        /// <summary>
        /// Rebuilds a SourceCapability from the text rows of a request-PDO list, in EPR form when
        /// bC2EPRMode is set. The rows must follow the "PDO#n Type Voltage Current" layout that
        /// ShowSourceCap produces; a row with fewer tokens or non-numeric values throws to the
        /// caller.
        /// </summary>
        public SourceCapability SetListToPDO(ListBox lst)
        {
            SourceCapability source = null;

            // The same EPR flag is later passed to every fixed supply added below.
            if (bC2EPRMode)
            {
                source = new SourceCapability(true);
            }
            else
            {
                source = new SourceCapability(false);
            }

            double voltage = 0;
            double current = 0;

            for (int i = 0; i < lst.Items.Count; i++)
            {
                var item = ((listBoxItem)lst.Items.GetItemAt(i));
                // Splitting on single spaces gives tokens: [0] the PDO label, [1] the type, [2]
                // the voltage or voltage range, [3] the current.
                var valStr = item.Description.ToString().Split(' ');

                // The current is read the same way for both row types, from the fourth token with
                // its "A" removed.
                current = Convert.ToDouble(valStr[3].Replace("A",""));
                    
                if (valStr[1] == "PPS:")
                {
                    // A PPS row carries a range such as "(3.3~21)V". The lower end is taken from
                    // before '~' after removing "(", and the upper end from after it after
                    // removing ")V".
                    var vol = valStr[2].Split('~');

                    vol[0] = vol[0].Replace("(", "");
                    voltage = Convert.ToDouble(vol[1].Replace(")V", ""));

                    // Values are converted to PPS units: voltages in 100 mV steps and current in
                    // 50 mA steps, truncated by the uint cast. For "(3.3~21)V" and 3A, the maximum
                    // 21 V becomes 210, the minimum 3.3 V about 33, and 3 A becomes 60. The upper
                    // end is passed first.
                    source.AddPpsApdo((uint)((voltage * 1000) / 100), (uint)((Convert.ToDouble(vol[0]) * 1000) / 100), (uint)((current * 1000) / 50), true);
                }
                else
                {
                    // Any non-PPS row is treated as a fixed supply whose third token is the
                    // voltage.
                    voltage = Convert.ToDouble(valStr[2].Replace("V", ""));
                    if (bC2EPRMode)
                    {
                        // Fixed supplies use 50 mV voltage steps and 10 mA current steps, so "5V
                        // 3A" gives 100 and 300. All capability flags are passed as false and peak
                        // current as not supported; only the final EPR argument differs between
                        // the branches.
                        source.AddFixedSupply((uint)((voltage * 1000) / 50), (uint)((current * 1000) / 10), false, false, false, false, false, false,
                            PeakCurrentCapability.NOT_SUPPORTED, true);
                    }
                    else
                    {
                        source.AddFixedSupply((uint)((voltage * 1000) / 50), (uint)((current * 1000) / 10), false, false, false, false, false, false,
                            PeakCurrentCapability.NOT_SUPPORTED, false);
                    }

                }
            }

            return source;
        }

        /// <summary>
        /// Callable from any thread, because the label updates are queued onto the dispatcher.
        /// Power is shown as the product of the values passed in, and "0.##" keeps at most two
        /// decimals, so 3.456 A is shown as "3.46A".
        /// </summary>
        public void ShowVBus(ControllerPort port, double Vol, double Cur, double DPlus = 0, double DMinus = 0)
        {
            Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                if (port == ControllerPort.Port1)
                {
                    // Port 1 also shows D+ and D- and, when isEmulator is set, mirrors voltage,
                    // current and power onto the emulator view.
                    txtCurrentPort1.Content = Cur.ToString("0.##A");
                    txtVoltagePort1.Content = Vol.ToString("0.##V");
                    txtPowerPort1.Content = (Vol * Cur).ToString("0.##W");
                    txtDPlusPort1.Content = DPlus.ToString("0.##V");
                    txtDMinusPort1.Content = DMinus.ToString("0.##V");

                    if (isEmulator)
                    {
                        Emulator.txtCurrentEmulator.Content = Cur.ToString("0.##A");
                        Emulator.txtVoltageEmulator.Content = Vol.ToString("0.##V");
                        Emulator.txtPowerEmulator.Content = (Vol * Cur).ToString("0.##W");
                    }

                }
                else
                {
                    // Port 2 shows only current, voltage and power; its D+ and D- arguments are
                    // accepted but not displayed.
                    txtCurrentPort2.Content = Cur.ToString("0.##A");
                    txtVoltagePort2.Content = Vol.ToString("0.##V");
                    txtPowerPort2.Content = (Vol * Cur).ToString("0.##W");

                }
            }));
        }

        /// <summary>
        /// Updates both the label and the text block for the port, queued onto the dispatcher so
        /// worker threads can call it.
        /// </summary>
        public void ShowStatus(ControllerPort port, string Status)
        {
            Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                if (port == ControllerPort.Port1)
                {
                    lblStatus1.Content = Status;
                    statusPort1.Text = Status;
                }
                else
                {
                    lblStatus2.Content = Status;
                    statusPort2.Text = Status;
                }
            }));
        }

        /// <summary>
        /// Returns C2's raw reading; unlike the capture loop, no cable-resistance correction is
        /// added.
        /// </summary>
        public double GetPresentMeasurementValue(MeasurementChannel chn)
        {
            return C2.GetPresentMeasurementValue(chn);
        }

        /// <summary>
        /// Capture loop run on WorkerThread. Each pass either fakes data or reads PD messages and
        /// measurements for the ports that are attached, then sleeps PlotRecordSpeed. Measurements
        /// are taken only on passes where Interval is a multiple of AcquisitionFactor.
        /// </summary>
        private void ShowVbusValue()
        {
            IsVBusStarted = true;
            // Pass counter for the acquisition divider; it starts at 1 and is reset and advanced
            // at the end of every pass that does not throw.
            int Interval = 1;

            List<PDMessage> lstMsg = new List<PDMessage>();
            // Count consecutive plotted passes with current above 7 on port 1 and port 2. Any
            // lower reading resets the count.
            UInt32 FRAMResetCounter = 0;
            UInt32 FRAMResetCounter2 = 0;
            // Keeps running while the window is open, even after an exception in a pass. It stops
            // only once the window is closing and an exception has cleared IsVBusStarted,
            // or on the FRAM break below.
            while ((!IsWindowClose) || (IsVBusStarted))
            {
                // A sixth consecutive high-current pass on either port shows the warning and ends
                // the loop; IsVBusStarted is then cleared after the loop.
                if ((FRAMResetCounter > 5) || (FRAMResetCounter2 > 5))
                {
                    MessageBox.Show("Potential FRAM issue detected. Please press the connect button in the Connect page to reconnect PSP to C2. Please restart C2 hardware as well", "Potential FRAM issue", MessageBoxButton.OK, MessageBoxImage.Warning);
                    break;
                }
                try
                {
                    // With fake data, C2 is not queried; Faking runs synchronously on the UI
                    // thread for each attached port.
                    if (FakingData)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (IsAttach1)
                            {
                                Faking(1, 1);
                            }
                            if (IsAttach2)
                            {
                                Faking(2, 1);
                            }
                        }));
                    }
                    else
                    {
                        int status = C2.GetConnectionStatus();

                        // Messages are read while the port is attached or while a one-shot PDO
                        // fetch is pending, unless an e-marker test is running.
                        if ((IsAttach1) || (IsGetPDO1))
                        {
                            if (!isEMarkerTest)
                            {
                                // Polling continues while RetrieveCCMessages is set, or until the
                                // port's request-PDO list has been filled from received
                                // capabilities.
                                if ((RetrieveCCMessages) || (Sink1.lstRequestPDO.Items.Count == 0))
                                {
                                    lstMsg = C2.GetMessages(ControllerPort.Port1, true);
                                    // Clear stored PD message if it reaches max length
                                    if ((lstMsg.Count > 0) && (lstFullMessage1.Items.Count >= maxPDListLength))
                                    {
                                        C2.ClearPDMessages(ControllerPort.Port1);
                                        // Invoke rather than BeginInvoke, so the full-message and
                                        // emulator lists are empty before the new rows are queued.
                                        lstFullMessage1.Dispatcher.Invoke(new Action(() =>
                                        {
                                            lstFullMessage1.Items.Clear();
                                        }));
                                        Emulator.Dispatcher.Invoke(new Action(() =>
                                        {
                                            Emulator.lstFullMessageEmulator.Items.Clear();
                                        }));
                                    }


                                    // Iterates over a copy of the received list; lstMsg is cleared
                                    // at the end of the pass.
                                    foreach (PDMessage msg in lstMsg.ToArray())
                                    {
                                        // The report list is filled here on the worker thread,
                                        // while the UI rows are queued.
                                        Port1PDMessageList.AddPDMessage(new rptPdMsg()
                                        {
                                            PowerRole = msg.msgPwrRole.DeclaredName(),
                                            MessageType = msg.msgType.DeclaredName(),
                                            Description = msg.MsgDesc
                                        });
                                        // Each message's UI row and its ShowKeyMessage1 call are
                                        // queued on the dispatcher in arrival order, so
                                        // key-message handling always runs on the UI thread.
                                        lstFullMessage1.Dispatcher.BeginInvoke(new ThreadStart(() =>
                                        {
                                            ListViewItem item = new ListViewItem();
                                            item.Content = msg.msgPwrRole.DeclaredName() + ",\t" + msg.msgType.DeclaredName() + ", " + msg.MsgDesc;
                                            lstFullMessage1.Items.Add(item);

                                            ShowKeyMessage1(msg);


                                        }));

                                        Emulator.Dispatcher.BeginInvoke(new ThreadStart(() =>
                                        {
                                            ListViewItem itemEmulator = new ListViewItem();
                                            itemEmulator.Content = msg.msgPwrRole.DeclaredName() + ",\t" + msg.msgType.DeclaredName() + ", " + msg.MsgDesc;
                                            Emulator.lstFullMessageEmulator.Items.Add(itemEmulator);
                                        }));

                                    }
                                    if (lstMsg.Count > 0)
                                    {
                                        // Queued after the rows, so it runs once they are in the
                                        // list; it scrolls only when the list holds more than one
                                        // row.
                                        lstFullMessage1.Dispatcher.BeginInvoke(new ThreadStart(() =>
                                        {
                                            lstFullMessage1.UpdateLayout();
                                            if (lstFullMessage1.Items.Count > 1)
                                            {
                                                lstFullMessage1.ScrollIntoView(lstFullMessage1.Items[lstFullMessage1.Items.Count - 1]);
                                            }
                                        }));
                                    }
                                    // In emulator mode C2's stored port 1 messages are not cleared
                                    // after reading; port 2 always clears them.
                                    if (isEmulator == false)
                                    {
                                        C2.ClearPDMessages(ControllerPort.Port1);
                                    }
                                    lstMsg.Clear();
                                }
                            }
                        }

                        if (IsAttach1)
                        {
                            // Port 1 measurements include D+ and D- in addition to VBUS voltage
                            // and current.
                            if ((Interval % AcquisitionFactor) == 0)
                            {
                                double Vol = C2.GetPresentMeasurementValue(MeasurementChannel.Port1VBusVoltage);
                                double Cur = C2.GetPresentMeasurementValue(MeasurementChannel.Port1Current);
                                double DData = C2.GetPresentMeasurementValue(MeasurementChannel.Port1DPlus);
                                double DDataInv = C2.GetPresentMeasurementValue(MeasurementChannel.Port1DMinus);
                                // Compensates for the voltage dropped along the cable: a
                                // resistance setting of 0.1 and a current of 3 add 0.3, so a
                                // reading of 20 becomes 20.3.
                                double DeltaVol = PowerApp.MainSettings.MainSettings.PortOneCableResistanceValue * Cur;
                                Vol += DeltaVol;

                                // Labels and charts get absolute values.
                                ShowVBus(ControllerPort.Port1, Math.Abs(Vol), Math.Abs(Cur), DData, DDataInv);
                                if (isEmulator == true)
                                {
                                    Emulator.chartEmulator.UpdateGraph(Math.Abs(Cur), Math.Abs(Vol));
                                    VbusValueEmulator = "VBUS now " + Vol.ToString("0.##V ") + Cur.ToString("0.##A ");
                                }
                                else
                                {
                                    // The high-current count is kept only when plotting outside
                                    // emulator mode; emulator passes leave it unchanged.
                                    if (PlotGraph)
                                    {
                                        if (Cur > 7)
                                        {
                                            FRAMResetCounter++;
                                        }
                                        else
                                        {
                                            FRAMResetCounter = 0;
                                        }

                                        chrt1.UpdateGraph(Math.Abs(Cur), Math.Abs(Vol));

                                        if (IsSniffer)
                                        {
                                            chrt1.UpdateGraph("D+", DData);
                                            chrt1.UpdateGraph("D-", DDataInv);
                                        }
                                        else
                                        {
                                            // The visibility of the D- panel is read through the
                                            // dispatcher, because this runs on the worker thread.
                                            if (pnlDMinusPort1.Dispatcher.Invoke(() => pnlDMinusPort1.Visibility) == Visibility.Visible)
                                            {
                                                chrt1.UpdateGraph("D+", DData);
                                                chrt1.UpdateGraph("D-", DDataInv);
                                            }
                                        }
                                    }
                                }

                                // The IV-curve trace receives the compensated voltage and current
                                // with their signs, unlike the charts, which get absolute values.
                                Application.Current.Dispatcher.Invoke(new Action(() => ivCurvePointsPort1.TraceService_TraceUpdated(Vol, Cur)));

                                // One-shot: the first measurement after setVbusVal1 is set moves
                                // the slider to the measured voltage, then the flag is cleared and
                                // the source-test timer is stopped.
                                if (sourceTest1 && setVbusVal1)
                                {
                                    sldSetVbusVoltage1.Dispatcher.Invoke(new Action(() => sldSetVbusVoltage1.Value = Vol));
                                    setVbusVal1 = false;
                                    mtimerSourceTest1.Stop();
                                }
                            }
                        }

                        // Port 2 follows the same steps as port 1, except that the emulator list
                        // is not cleared or filled and controller messages are always cleared.
                        if ((IsAttach2) || (IsGetPDO2))
                        {
                            if (!isEMarkerTest)
                            {
                                if ((RetrieveCCMessages) || (Sink2.lstRequestPDO.Items.Count == 0))
                                {
                                    lstMsg = C2.GetMessages(ControllerPort.Port2, true);

                                    // Clear stored PD message if it reaches max length
                                    if ((lstMsg.Count > 0) && (lstFullMessage2.Items.Count >= maxPDListLength))
                                    {
                                        C2.ClearPDMessages(ControllerPort.Port2);
                                        lstFullMessage2.Dispatcher.Invoke(new Action(() =>
                                        {
                                            lstFullMessage2.Items.Clear();
                                        }));
                                    }

                                    foreach (PDMessage msg in lstMsg.ToArray())
                                    {
                                        Port2PDMessageList.AddPDMessage(new rptPdMsg()
                                        {
                                            PowerRole = msg.msgPwrRole.DeclaredName(),
                                            MessageType = msg.msgType.DeclaredName(),
                                            Description = msg.MsgDesc
                                        });
                                        lstFullMessage2.Dispatcher.BeginInvoke(new ThreadStart(() =>
                                        {
                                            ListViewItem item = new ListViewItem();
                                            item.Content = msg.msgPwrRole.DeclaredName() + ",\t" + msg.msgType.DeclaredName() + ", " + msg.MsgDesc;
                                            lstFullMessage2.Items.Add(item);

                                            ShowKeyMessage2(msg);
                                        }));
                                    }
                                    if (lstMsg.Count > 0)
                                    {
                                        lstFullMessage2.Dispatcher.BeginInvoke(new ThreadStart(() =>
                                        {
                                            lstFullMessage2.UpdateLayout();
                                            lstFullMessage2.ScrollIntoView(lstFullMessage2.Items[lstFullMessage2.Items.Count - 1]);
                                        }));
                                    }
                                    C2.ClearPDMessages(ControllerPort.Port2);
                                    lstMsg.Clear();
                                }
                            }
                        }
                        if (IsAttach2)
                        {
                            if ((Interval % AcquisitionFactor) == 0)
                            {
                                // Port 2 reads only voltage and current; it has no D+ or D-
                                // readings and no emulator branch.
                                double Vol = C2.GetPresentMeasurementValue(MeasurementChannel.Port2VBusVoltage);
                                double Cur = C2.GetPresentMeasurementValue(MeasurementChannel.Port2Current);
                                double DeltaVol = PowerApp.MainSettings.MainSettings.PortTwoCableResistanceValue * Cur;
                                Vol += DeltaVol;

                                ShowVBus(ControllerPort.Port2, Math.Abs(Vol), Math.Abs(Cur));
                                if (PlotGraph)
                                {
                                    if (Cur > 7)
                                    {
                                        FRAMResetCounter2++;
                                    }
                                    else
                                    {
                                        FRAMResetCounter2 = 0;
                                    }
                                    chrt2.UpdateGraph(Math.Abs(Cur), Math.Abs(Vol));
                                }

                                Application.Current.Dispatcher.Invoke(new Action(() => ivCurvePointsPort2.TraceService_TraceUpdated(Vol, Cur)));

                                if (sourceTest2 && setVbusVal2)
                                {
                                    sldSetVbusVoltage2.Dispatcher.Invoke(new Action(() => sldSetVbusVoltage2.Value = Vol));
                                    setVbusVal2 = false;
                                    mtimerSourceTest2.Stop();
                                }
                            }
                        }
                    }
                    // A multiple of AcquisitionFactor resets Interval to 0, and 0 is itself a
                    // multiple, so the next pass measures again. With AcquisitionFactor 3,
                    // Interval runs 1, 2, 3, 0, 1, 2, 3, 0, measuring on the passes where it is 3
                    // and 0. With 1, every pass measures.
                    if ((Interval != 0) && ((Interval % AcquisitionFactor) == 0))
                    {
                        Interval = 0;
                    }
                    else
                    {
                        Interval++;
                    }
                }
                catch (Exception ex)
                {
                    // Logged and swallowed, so one failed read does not end capture. IsVBusStarted
                    // is cleared only when the window is closing, as the loop then ends; while it
                    // runs the flag stays set, so StartCapture starts no second thread.
                    if (IsWindowClose) IsVBusStarted = false;
                    Logger.WriteLog("MainWindow", "ShowVbusValue()", ex.Message);
                }
                // The pause also follows a pass that threw, so failed reads are retried at the
                // normal rate.
                Thread.Sleep(PlotRecordSpeed);
            }
            // Clearing the flag lets a later StartCapture create a new capture thread.
            IsVBusStarted = false;
        }
        #endregion

        #region Checkbox & Helper Functions

        /// <summary>
        /// These mode buttons set the port combo boxes to a fixed index and switch to the run tab.
        /// Here both ports get index 0.
        /// </summary>
        private void btnPortAsSource_Click(object sender, RoutedEventArgs e)
        {
            cboPort1.SelectedIndex = 0;
            cboPort2.SelectedIndex = 0;
            tabRun.IsSelected = true;
        }

        private void btnPortAsSink_Click(object sender, RoutedEventArgs e)
        {
            cboPort1.SelectedIndex = 1;
            cboPort2.SelectedIndex = 1;
            tabRun.IsSelected = true;
        }

        /// <summary>
        /// Index 2 is the mode in which ShowSourceCap shows its PDO rows instead of collapsing
        /// them.
        /// </summary>
        private void btnTestIVCurve_Click(object sender, RoutedEventArgs e)
        {
            cboPort1.SelectedIndex = 2;
            cboPort2.SelectedIndex = 2;
            tabRun.IsSelected = true;
        }

        private void btnTestPowerEfficiency_Click(object sender, RoutedEventArgs e)
        {
            cboPort1.SelectedIndex = 3;
            cboPort2.SelectedIndex = 3;
            tabRun.IsSelected = true;
        }

        private void btnSinkCap_Click(object sender, RoutedEventArgs e)
        {
            cboPort1.SelectedIndex = 4;
            cboPort2.SelectedIndex = 4;
            tabRun.IsSelected = true;
        }

        private void btnTestBattery_Click(object sender, RoutedEventArgs e)
        {
            cboPort1.SelectedIndex = 5;
            cboPort2.SelectedIndex = 5;

            tabRun.IsSelected = true;
        }

        /// <summary>
        /// This button and the next three set only port 1's combo box, leaving port 2's mode as it
        /// was.
        /// </summary>
        private void btnTestMultiPort_Click(object sender, RoutedEventArgs e)
        {
            cboPort1.SelectedIndex = 6;
            tabRun.IsSelected = true;
        }

        private void btnTestHub_Click(object sender, RoutedEventArgs e)
        {
            cboPort1.SelectedIndex = 7;
            tabRun.IsSelected = true;
        }

        private void btnTestCable_Click(object sender, RoutedEventArgs e)
        {
            cboPort1.SelectedIndex = 8;
            tabRun.IsSelected = true;
        }

        private void btnSnifferMode_Click(object sender, RoutedEventArgs e)
        {
            cboPort1.SelectedIndex = 9;
            tabRun.IsSelected = true;
        }

        /// <summary>
        /// Uses different indices for the two ports: 10 for port 1 and 6 for port 2.
        /// </summary>
        private void btnSimulateAttachDetachFlip_Click(object sender, RoutedEventArgs e)
        {
            cboPort1.SelectedIndex = 10;
            cboPort2.SelectedIndex = 6;
            tabRun.IsSelected = true;
        }


        /// <summary>
        /// Returns the first connected equipment whose runtime type is exactly
        /// FivePortSwitchRuntime and whose ID matches, or null when none does.
        /// </summary>
        public ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime GetFivePortSwitchEquipment(int ID)
        {
            ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime FivePortSwitch = null;

            foreach (ExternalEquipment.PowerAppEquipmentBase equip in ListOfEquipmentsConnected)
            {
                // The exact type comparison means subclasses of FivePortSwitchRuntime are not
                // matched.
                if (equip.GetType() == typeof(ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime))
                {
                    if (equip.ID == ID)
                    {
                        FivePortSwitch = (ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime)equip;
                        break;
                    }
                }
            }

            return FivePortSwitch;
        }

        /// <summary>
        /// Rebuilds the sequencer's switch choices from the connected equipment: the combo box is
        /// cleared first, then all matching switches are added in list order. An empty list is
        /// still passed when no switch is connected.
        /// </summary>
        private void ReloadSequencerFivePortSwitchCollection()
        {
            List<string> FifePortSwitch = new List<string>();

            Sequencer.ClearSwitchPortCombobox();

            foreach (ExternalEquipment.PowerAppEquipmentBase equip in ListOfEquipmentsConnected)
            {
                if (equip.GetType() == typeof(ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime))
                {
                    // Entries are labelled by ID only, such as "Five Port Switch 2".
                    FifePortSwitch.Add("Five Port Switch " + equip.ID.ToString());
                }
            }

            Sequencer.AddSwitchPorts(FifePortSwitch);
        }

        #endregion
    }
}
