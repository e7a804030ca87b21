/*
 * Connects to a networked tester, streams its capture data, and manages the main window's two port
 * charts, a shared popup chart window, CSV export and import of chart data, and an HTTP postback
 * bridge for HTML5 battery monitor pages. ConnectController runs on a worker thread, and every UI
 * change it makes goes through Dispatcher.Invoke. StartStream and StopStream share the
 * HasStreamStarted flag, and StopStream stops capture only when neither port is attached. Charts
 * chrt1 and chrt2 move between their port grids and the single PopupGraph panel, which holds at
 * most one of them at a time. The closing handlers cancel the close and hide their windows so that
 * the same instances can be shown again.
 */
using PowerApp.ExternalEquipment;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Navigation;
using Flir.Atlas.Image;
using Flir.Atlas.Live.Device;
using Flir.Atlas.Live.Discovery;
using SelvaDex;
using IxneRio;
using NorveVo;
using PowerApp.ExternalEquipment.FLIR;
using Newtonsoft.Json;
using PowerApp.ExternalEquipment.BRIVATRABatteryHTML5;
using CefSharp.Wpf;
using System.IO;
using PowerApp.ExternalEquipment.FivePortSwitch;
using Application = System.Windows.Application;

namespace PowerApp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Handles the standalone equipment window closing. It detaches every connected runtime
        /// whose rebuilt tab header matches an open tab, then cancels the close and hides the
        /// window instead of destroying it.
        /// </summary>
        private void ExternalControl_Closing(object sender, CancelEventArgs e)
        {
            // Runs before the tab scan and outside its try block, so the standalone data is saved
            // even when detaching later throws.
            Report1.SaveStandaloneData("");
            try
            {
                string strTabHeader;
                // Tabs are walked from the last index down to zero by the postfix decrement. With
                // Count 3 the loop visits 2, 1, 0, and an empty tab control runs no iterations.
                int itemindex = ExternalControl.BRIVATRATabControl.Items.Count;
                while (itemindex-- > 0)
                {
                    object item = ExternalControl.BRIVATRATabControl.Items[itemindex];
                    // The tab's content type decides which runtime type to look for. A runtime is
                    // detached only when its header, rebuilt in that type's format, equals the
                    // tab's header text. A tab item that is not a TabItem gives a null, and the
                    // NullReferenceException lands in the catch below.
                    if ((item as System.Windows.Controls.TabItem).Content.GetType() == typeof(ExternalEquipment.BRIVATRABattery.usrBRIVATRABatteryControl))
                    {
                        foreach (PowerAppEquipmentBase equipment in ListOfEquipmentsConnected)
                        {
                            if (equipment.GetType() == typeof(ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime))
                            {
                                ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime equipmentRuntime = (ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime)equipment;
                                // The header is built from the name, " A" and the numeric ID. For
                                // example, name "Mon" with ID 2 gives "Mon A2".
                                strTabHeader = equipmentRuntime.EquipmentName + " A" + equipmentRuntime.ID.ToString();

                                if (strTabHeader == (item as System.Windows.Controls.TabItem).Header.ToString())
                                {
                                    equipmentRuntime.Detached();
                                }
                            }
                        }
                    }
                    if ((item as System.Windows.Controls.TabItem).Content.GetType() == typeof(ExternalEquipment.FLIR.usrFLIRControl))
                    {

                        foreach (PowerAppEquipmentBase equipment in ListOfEquipmentsConnected)
                        {
                            if (equipment.GetType() == typeof(ExternalEquipment.FLIR.FLIRRuntime))
                            {
                                ExternalEquipment.FLIR.FLIRRuntime equipmentRuntime = (ExternalEquipment.FLIR.FLIRRuntime)equipment;
                                string strHeader = equipmentRuntime.EquipmentName + " FLIR" + equipmentRuntime.ID.ToString();

                                if (strHeader == (item as System.Windows.Controls.TabItem).Header.ToString())
                                {

                                    equipmentRuntime.Detached();
                                    // Stops after the first matching FLIR runtime. The other
                                    // branches keep scanning and detach every runtime whose header
                                    // matches.
                                    break;

                                }
                            }
                        }

                    }
                    if ((item as System.Windows.Controls.TabItem).Content.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.usrBRIVATRABatteryControlHTML5))
                    {
                        foreach (PowerAppEquipmentBase equipment in ListOfEquipmentsConnected)
                        {
                            if (equipment.GetType() == typeof(ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5))
                            {
                                BRIVATRABatteryMonitorRuntimeHTML5 equipmentRuntime = (BRIVATRABatteryMonitorRuntimeHTML5)equipment;
                                // HTML5 monitors are keyed by " W" plus the ConnectionID string
                                // rather than the numeric ID.
                                strTabHeader = equipmentRuntime.EquipmentName + " W" + equipmentRuntime.ConnectionID;

                                if (strTabHeader == (item as System.Windows.Controls.TabItem).Header.ToString())
                                {
                                    equipmentRuntime.Detached();
                                }
                            }
                        }
                    }
                    if ((item as System.Windows.Controls.TabItem).Content.GetType() == typeof(ExternalEquipment.GPM8213.usrInstekGPM8213Control))
                    {
                        foreach (PowerAppEquipmentBase equipment in ListOfEquipmentsConnected)
                        {
                            if (equipment.GetType() == typeof(ExternalEquipment.GPM8213.InstekGPM8213Runtime))
                            {
                                ExternalEquipment.GPM8213.InstekGPM8213Runtime equipmentRuntime = (ExternalEquipment.GPM8213.InstekGPM8213Runtime)equipment;
                                // Uses name, one space and ConnectionID, the same format as the
                                // APE7100 branch below.
                                strTabHeader = equipmentRuntime.EquipmentName + " " + equipmentRuntime.ConnectionID;

                                if (strTabHeader == (item as System.Windows.Controls.TabItem).Header.ToString())
                                {

                                    equipmentRuntime.Detached();

                                }
                            }
                        }

                    }
                    if ((item as System.Windows.Controls.TabItem).Content.GetType() == typeof(ExternalEquipment.APE7100.usrInstekAPE7100Control))
                    {
                        foreach (PowerAppEquipmentBase equipment in ListOfEquipmentsConnected)
                        {
                            if (equipment.GetType() == typeof(ExternalEquipment.APE7100.InstekAPE7100Runtime))
                            {
                                ExternalEquipment.APE7100.InstekAPE7100Runtime equipmentRuntime = (ExternalEquipment.APE7100.InstekAPE7100Runtime)equipment;
                                strTabHeader = equipmentRuntime.EquipmentName + " " + equipmentRuntime.ConnectionID;

                                if (strTabHeader == (item as System.Windows.Controls.TabItem).Header.ToString())
                                {

                                    equipmentRuntime.Detached();

                                }
                            }
                        }

                    }
                    if ((item as System.Windows.Controls.TabItem).Content.GetType() == typeof(ExternalEquipment.FivePortSwitch.FivePortSwitchControl))
                    {
                        foreach (PowerAppEquipmentBase equipment in ListOfEquipmentsConnected)
                        {
                            if (equipment.GetType() == typeof(ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime))
                            {
                                ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime equipmentRuntime = (ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime)equipment;
                                // No separator is added here, so name "Sw" with ID 1 gives "Sw1".
                                strTabHeader = equipmentRuntime.EquipmentName + equipmentRuntime.ID.ToString();

                                if (strTabHeader == (item as System.Windows.Controls.TabItem).Header.ToString())
                                {

                                    equipmentRuntime.Detached();

                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the scan of the remaining tabs, but the close is still
                // cancelled and the window hidden below.
                Logger.WriteLog("MainWindow", "ExternalControl_Closing(object sender, CancelEventArgs e)", ex.Message);
                System.Windows.MessageBox.Show(ex.Message, "Unexpected Error Closing Standalone Graph", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Cancelling keeps the window instance alive, so it can be shown again later without
            // being recreated.
            e.Cancel = true;
            ExternalControl.Hide();


        }

        /// <summary>
        /// For every HTTP Postback received, will get what webpage did the post and what instance is it talking about
        /// </summary>
        public string RaiseHTTPPostbackData(string data)
        {
            int requestStatus = 0;//0: no equipment, 1: ok, 2: not start, 3: the requested id is wrong, 4 connection id is wrong
            int responseInterval = 0;
            // An empty equipment list skips parsing the body altogether and returns status 0.
            if (ListOfEquipmentsConnected.Count > 0)
            {
                try
                {

                    foreach (PowerAppEquipmentBase equipment in ListOfEquipmentsConnected)
                    {
                        if (equipment.GetType() == typeof(BRIVATRABatteryMonitorRuntimeHTML5))
                        {
                            BRIVATRABatteryMonitorRuntimeHTML5 equipmentRuntime = (BRIVATRABatteryMonitorRuntimeHTML5)equipment;
                            System.Console.WriteLine("Connection ID: " + equipmentRuntime.ConnectionID);
                            System.Console.WriteLine("Is graph started: " + equipmentRuntime.isStart);
                            // The body is deserialized again for each HTML5 runtime found.
                            // Malformed JSON, or a ConnectionID that int.Parse rejects, throws
                            // into the catch below.
                            PowerApp.HttpServer.Handlers.AboutHandler.PostbackMessage requestData = JsonConvert.DeserializeObject<PowerApp.HttpServer.Handlers.AboutHandler.PostbackMessage>(data);
                            if (int.Parse(equipmentRuntime.ConnectionID) == requestData.id)
                            {
                                if (equipmentRuntime.isStart)
                                {
                                    // The first accepted postback after start binds the runtime to
                                    // that request's RNID. Later postbacks must carry the same
                                    // RNID or they get status 3.
                                    if (equipmentRuntime.RNID == null)
                                    {
                                        equipmentRuntime.RNID = requestData.RNID;
                                    }
                                    if (equipmentRuntime.RNID == requestData.RNID)
                                    {
                                        // Only this branch plots data and reports the runtime's
                                        // callback interval back to the page.
                                        equipmentRuntime.PlotGraphHTML5(requestData);
                                        requestStatus = 1;
                                        responseInterval = equipmentRuntime.callbackInterval;
                                        break;
                                    }
                                    else
                                    {
                                        requestStatus = 3;//wrong request id
                                        break;
                                    }
                                }
                                else
                                {
                                    requestStatus = 2;//Need to start the monitor
                                    break;
                                }
                            }
                        }
                        // Reached after every item that did not break, so a loop that ends without
                        // a match returns 4. An earlier 4 is overwritten when a later runtime
                        // matches. Example: with [FLIR runtime, HTML5 runtime "5" started] and a
                        // post id of 5, the first pass sets 4 and the second sets 1 and breaks.
                        requestStatus = 4;
                    }
                }
                catch (Exception ex)
                {
                    // After an exception the returned status is whatever was reached before it: 0
                    // if the first item threw, 4 if a non-matching item preceded it.
                    Logger.WriteLog("MainWindow", "RaiseHTTPPostbackData(string data)", ex.Message);
                }
            }
            else
            {
                requestStatus = 0;
            }
            // Built by concatenation. Status 1 with interval 500 gives
            // {"status":1,"interval":500}.
            return "{\"status\":" + requestStatus.ToString() + ",\"interval\":" + responseInterval.ToString() + "}";
        }

        /// <summary>
        /// Handles a close of the popup chart window. Whichever port chart it holds is moved back
        /// to its port grid with the legend hidden, and the window is hidden for reuse.
        /// </summary>
        private void PopupGraph_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            if (PopupGraph.pnlPreviewPlot.Children.Contains(chrt2))
            {
                // The chart is removed from the popup panel before being added to the port grid,
                // because a WPF element can have only one parent at a time and adding it while
                // still parented throws.
                this.RemoveLogicalChild(chrt2);
                PopupGraph.pnlPreviewPlot.Children.Remove(chrt2);
                Port2GridGraph.Children.Add(chrt2);
                chrt2.pnlGraphLegend.Visibility = Visibility.Hidden;
            }

            if (PopupGraph.pnlPreviewPlot.Children.Contains(chrt1))
            {
                this.RemoveLogicalChild(chrt1);
                PopupGraph.pnlPreviewPlot.Children.Remove(chrt1);
                Port1GridGraph.Children.Add(chrt1);
                chrt1.pnlGraphLegend.Visibility = Visibility.Hidden;
            }

            // Hides rather than closes, since e.Cancel was set above and PopupGraph is reused by
            // the show methods.
            PopupGraph.Hide();
        }
        /// <summary>
        /// Adds the Voltage, Current and Power series to the chart chosen by Port. Port 3 selects
        /// the emulator chart, port 1 selects chrt1, and any other value selects chrt2.
        /// </summary>
        private void IntializeElleZa(int Port)
        {
            try
            {
                if (Port == 3)
                {

                    Emulator.chartEmulator.AddGraph("Voltage", System.Drawing.Color.Blue, null, true);
                    Emulator.chartEmulator.AddGraph("Current", System.Drawing.Color.Red, null, true);
                    Emulator.chartEmulator.AddGraph("Power", System.Drawing.Color.DarkGreen, null, true);

                }
                else
                {
                    // The ternary sends every port other than 1 to chrt2. For example, Port 2 or
                    // Port 0 both configure chrt2.
                    Graph portGraph = Port == 1 ? chrt1 : chrt2;
                    portGraph.AddGraph("Voltage", System.Drawing.Color.Blue, null, true);
                    portGraph.AddGraph("Current", System.Drawing.Color.Red, null, true);
                    portGraph.AddGraph("Power", System.Drawing.Color.DarkGreen, null, true);

                    // Port 1 ends up with five series (adding D+ and D-), while ports 2 and 3 end
                    // up with three.
                    if (Port == 1)
                    {
                        chrt1.AddGraph("D+", System.Drawing.Color.Purple, null, true);
                        chrt1.AddGraph("D-", System.Drawing.Color.DarkOrange, null, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "InitializeElleZa(int Port)", ex.Message);
            }
        }

        /// <summary>
        /// Dispatches on the sender button's Tag: Popup, ResetScale or Export for chart 1. Any
        /// other tag does nothing.
        /// </summary>
        private void GraphAction1_Click(object sender, RoutedEventArgs e)
        {

            System.Windows.Controls.Button btnSender = (System.Windows.Controls.Button)sender;
            switch (btnSender.Tag.ToString())
            {
                case "Popup":
                    // If chart 1 is not already in the popup, it is taken out of its grid and
                    // chart 2 is returned to its own grid first, so the popup holds one chart.
                    // Focus runs either way, so a repeated click only brings the existing popup
                    // forward.
                    if (!PopupGraph.pnlPreviewPlot.Children.Contains(chrt1))
                    {
                        this.RemoveLogicalChild(chrt1);
                        Port1GridGraph.Children.Remove(chrt1);

                        if (PopupGraph.pnlPreviewPlot.Children.Contains(chrt2))
                        {
                            this.RemoveLogicalChild(chrt2);
                            PopupGraph.pnlPreviewPlot.Children.Remove(chrt2);
                            Port2GridGraph.Children.Add(chrt2);
                            chrt2.pnlGraphLegend.Visibility = Visibility.Hidden;
                        }
                        chrt1.pnlGraphLegend.Visibility = Visibility.Visible;
                        PopupGraph.pnlPreviewPlot.Children.Add(chrt1);
                        PopupGraph.Show();
                    }
                    PopupGraph.Focus();
                    break;
                case "ResetScale":
                    chrt1.ResetScale();
                    break;
                case "Export":
                    ExportGraphData(chrt1);
                    break;


            }
        }
        /// <summary>
        /// Same dispatch as GraphAction1_Click, applied to chart 2, with an extra Import tag that
        /// reloads chart 2 from a chosen CSV file.
        /// </summary>
        private void GraphAction2_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button btnSender = (System.Windows.Controls.Button)sender;
            switch (btnSender.Tag.ToString())
            {
                case "Popup":


                    if (!PopupGraph.pnlPreviewPlot.Children.Contains(chrt2))
                    {
                        this.RemoveLogicalChild(chrt2);
                        Port2GridGraph.Children.Remove(chrt2);

                        if (PopupGraph.pnlPreviewPlot.Children.Contains(chrt1))
                        {
                            this.RemoveLogicalChild(chrt1);
                            PopupGraph.pnlPreviewPlot.Children.Remove(chrt1);
                            Port1GridGraph.Children.Add(chrt1);
                            chrt1.pnlGraphLegend.Visibility = Visibility.Hidden;
                        }
                        chrt2.pnlGraphLegend.Visibility = Visibility.Visible;
                        PopupGraph.pnlPreviewPlot.Children.Add(chrt2);
                        PopupGraph.Show();
                    }
                    PopupGraph.Focus();
                    break;
                case "ResetScale":
                    chrt2.ResetScale();
                    break;
                case "Export":
                    ExportGraphData(chrt2);
                    break;
                case "Import":
                    ImportGraphData(chrt2);
                    break;


            }
        }
        /// <summary>
        /// Uses the hyperlink's Uri text as a command name for chart 1. The navigation is only a
        /// carrier for the command, and unknown values fall through with no action.
        /// </summary>
        private void Port1_Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            switch (e.Uri.ToString())
            {
                case "Clear":
                    chrt1.ClearGraph();
                    break;
                case "Popup":
                    if (!PopupGraph.pnlPreviewPlot.Children.Contains(chrt1))
                    {
                        this.RemoveLogicalChild(chrt1);
                        Port1GridGraph.Children.Remove(chrt1);

                        if (PopupGraph.pnlPreviewPlot.Children.Contains(chrt2))
                        {
                            this.RemoveLogicalChild(chrt2);
                            PopupGraph.pnlPreviewPlot.Children.Remove(chrt2);
                            Port2GridGraph.Children.Add(chrt2);
                            chrt2.pnlGraphLegend.Visibility = Visibility.Hidden;
                        }
                        chrt1.pnlGraphLegend.Visibility = Visibility.Visible;
                        PopupGraph.pnlPreviewPlot.Children.Add(chrt1);
                        PopupGraph.Show();
                    }
                    PopupGraph.Focus();
                    break;
                case "ResetScale":
                    chrt1.ResetScale();
                    break;
                case "Export":
                    ExportGraphData(chrt1);
                    break;
                case "Import":
                    ImportGraphData(chrt1);
                    break;
                case "Fit":
                    // The buffer is cleared before FitAll and Redraw, so the fit and redraw run on
                    // the chart's current series.
                    chrt1.ClearBuffer();
                    chrt1.FitAll();
                    chrt1.Redraw();
                    break;

            }
        }
        private void Port2_Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            switch (e.Uri.ToString())
            {
                case "Clear":
                    chrt2.ClearGraph();
                    break;
                case "Popup":
                    if (!PopupGraph.pnlPreviewPlot.Children.Contains(chrt2))
                    {
                        this.RemoveLogicalChild(chrt2);
                        Port2GridGraph.Children.Remove(chrt2);

                        if (PopupGraph.pnlPreviewPlot.Children.Contains(chrt1))
                        {
                            this.RemoveLogicalChild(chrt1);
                            PopupGraph.pnlPreviewPlot.Children.Remove(chrt1);
                            Port1GridGraph.Children.Add(chrt1);
                            chrt1.pnlGraphLegend.Visibility = Visibility.Hidden;
                        }
                        chrt2.pnlGraphLegend.Visibility = Visibility.Visible;
                        PopupGraph.pnlPreviewPlot.Children.Add(chrt2);
                        PopupGraph.Show();
                    }

                    PopupGraph.Focus();
                    break;
                case "ResetScale":
                    chrt2.ResetScale();
                    break;
                case "Export":
                    ExportGraphData(chrt2);
                    break;
                case "Import":
                    ImportGraphData(chrt2);
                    // After importing, chart 2's scale is reset. The chart 1 handler does not do
                    // this after its import.
                    chrt2.ResetScale();
                    break;
                case "Fit":
                    // For chart 2, Fit turns on the inner chart's auto-fit flag rather than
                    // fitting once as the Port 1 handler does.
                    chrt2.chrt.IsAutoFitEnabled = true;

                    break;
            }
        }
        /// <summary>
        /// Writes every series of the graph to a CSV file, with one X,Y column pair per series in
        /// the dictionary's key order. An empty path opens a save dialog, and cancelling it writes
        /// nothing.
        /// </summary>
        public void ExportGraphData(Graph gg, string strPath = "")
        {

            try
            {
                string strTime;
                if (strPath == "")
                {
                    System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                    if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        strPath = saveFileDialog.FileName;
                    }
                    else
                    {
                        return;
                    }
                }
                if (strPath != "")
                {
                    string strFileName = strPath;
                    // Opening a StreamWriter on a path overwrites any existing file there.
                    System.IO.StreamWriter objWrt = new System.IO.StreamWriter(strFileName);
                    string[] strLineList = new string[gg.dictLineGraph.Keys.Count];
                    int i = 0;
                    string strItem = "";
                    string strItem1 = "";
                    foreach (string key in gg.dictLineGraph.Keys)
                    {
                        strLineList[i++] = key;
                        // First header row: each series description followed by ",,", so it spans
                        // its X,Y pair. For example, series "Voltage" and "Current" give
                        // "Voltage,,Current,,".
                        strItem += gg.dictLineGraph[key].lineChart.Description + ",,";
                        strItem1 += "X,Y,";
                    }
                    objWrt.WriteLine(strItem);
                    objWrt.WriteLine(strItem1);
                    int iCount = 0;
                    bool bFlag = true;
                    // Each pass writes row iCount across all series. The loop ends after the first
                    // pass in which no series has a point at that index.
                    while (bFlag)
                    {
                        bFlag = false;
                        strItem = "";
                        foreach (string key in gg.dictLineGraph.Keys)
                        {
                            if (gg.dictLineGraph[key].lineChart.Points.Count > iCount)
                            {
                                bFlag = true;
                                // X is rounded to two decimals and Y is written as is. For
                                // example, X 1.236 becomes "1.24".
                                strTime = System.Math.Round(gg.dictLineGraph[key].lineChart.Points[iCount].X, 2).ToString();
                                strItem += strTime + "," + gg.dictLineGraph[key].lineChart.Points[iCount].Y.ToString() + ",";
                            }
                            else
                            {
                                // A series shorter than the others is padded with an empty pair,
                                // so later columns stay aligned. Series with 3 and 1 points give
                                // rows 1 and 2 ending in ",,".
                                strItem += ",,";
                            }
                        }
                        // The final pass, where bFlag stays false, still writes a row of bare
                        // commas. ImportGraphData adds no point from it because its empty fields
                        // fail to parse.
                        objWrt.WriteLine(strItem);
                        iCount++;
                    }
                    objWrt.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "ExportGraphData(Graph gg, string strPath = \"\")", ex.Message);
            }

        }
        /// <summary>
        /// Reads a CSV in ExportGraphData's layout back into the graph. Column pairs are matched to
        /// series by position in the dictionary's key order, not by the header names. An empty path
        /// opens a file dialog, and cancelling it changes nothing.
        /// </summary>
        public void ImportGraphData(Graph gg, string strPath = "")
        {

            try
            {
                if (strPath == "")
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        strPath = openFileDialog.FileName;
                    }
                    else
                    {
                        return;
                    }
                }
                if (strPath != "")
                {
                    string strFileName = strPath;
                    System.IO.StreamReader objWrt = new System.IO.StreamReader(strFileName);
                    string[] strLines;
                    // Splits only on '\n'. A trailing '\r' from Windows line endings is removed by
                    // the Trim calls below.
                    strLines = objWrt.ReadToEnd().Split(new char[] { '\n' });
                    // Every series is cleared before reading, so the file's contents replace the
                    // graph even if some lines fail to parse.
                    foreach (string key in gg.dictLineGraph.Keys)
                    {
                        gg.dictLineGraph[key].ClearGraph();

                    }
                    // Starts at index 2 to skip the two header rows that export writes.
                    for (int i = 2; i < strLines.Length; i++)
                    {
                        if (strLines[i].Trim() != "")
                        {
                            // Row "0.5,3.3,0.5,1.2," splits into five fields. The first key gets
                            // (0.5, 3.3), the second gets (0.5, 1.2), and the trailing empty field
                            // is ignored.
                            string[] strCur = strLines[i].Trim().Split(new char[] { ',' });
                            int iCounter = 0;
                            foreach (string key in gg.dictLineGraph.Keys)
                            {
                                if (strCur.Length > iCounter)
                                {
                                    try
                                    {
                                        double dblData;
                                        // Only the X field is tested, so an empty pair from
                                        // padding is skipped. A Y that double.Parse rejects, or a
                                        // missing Y field, throws into the inner catch, which logs
                                        // it and moves to the next series.
                                        if (Double.TryParse(strCur[iCounter], out dblData))
                                        {
                                            gg.dictLineGraph[key].AddPoint(double.Parse(strCur[iCounter]), double.Parse(strCur[iCounter + 1]), true);
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.WriteLog("MainWindow", "ImportGraphData(Graph gg, string strPath = \"\")", ex.Message);
                                    }
                                }
                                else
                                {
                                    // A row with fewer fields than the remaining series stops
                                    // filling that row.
                                    break;
                                }
                                iCounter += 2;
                            }
                        }
                    }
                    // Runs after all rows are read, so the chart is fitted, redrawn and its zoom
                    // reset once for the whole file.
                    gg.FitAll();
                    gg.Redraw();
                    gg.ResetZoom(ZoomType.In, true);

                    objWrt.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "ImportGraphData(Graph gg, string strPath = \"\")", ex.Message);
            }

        }

        /// <summary>
        /// Brings the external control window forward when it is open and not minimized, then moves
        /// chart 1 into the popup using the same swap as the chart 1 button handlers, and focuses
        /// the popup.
        /// </summary>
        public void ShowPopupGraph_Chart1()
        {
            if (ExternalControl != null)
            {
                if (!(ExternalControl.WindowState == WindowState.Minimized))
                {
                    ExternalControl.Activate();
                }
            }
            if (!PopupGraph.pnlPreviewPlot.Children.Contains(chrt1))
            {
                this.RemoveLogicalChild(chrt1);
                Port1GridGraph.Children.Remove(chrt1);

                if (PopupGraph.pnlPreviewPlot.Children.Contains(chrt2))
                {
                    this.RemoveLogicalChild(chrt2);
                    PopupGraph.pnlPreviewPlot.Children.Remove(chrt2);
                    Port2GridGraph.Children.Add(chrt2);
                    chrt2.pnlGraphLegend.Visibility = Visibility.Hidden;
                }
                chrt1.pnlGraphLegend.Visibility = Visibility.Visible;
                PopupGraph.pnlPreviewPlot.Children.Add(chrt1);
                PopupGraph.Show();
            }
            PopupGraph.Focus();
        }

        /// <summary>
        /// Mirror of ShowPopupGraph_Chart1 for chart 2: chart 1 is sent back to its port grid if it
        /// is in the popup.
        /// </summary>
        public void ShowPopupGraph_Chart2()
        {
            if (ExternalControl != null)
            {
                if (!(ExternalControl.WindowState == WindowState.Minimized))
                {
                    ExternalControl.Activate();
                }
            }

            if (!PopupGraph.pnlPreviewPlot.Children.Contains(chrt2))
            {
                this.RemoveLogicalChild(chrt2);
                Port2GridGraph.Children.Remove(chrt2);

                if (PopupGraph.pnlPreviewPlot.Children.Contains(chrt1))
                {
                    this.RemoveLogicalChild(chrt1);
                    PopupGraph.pnlPreviewPlot.Children.Remove(chrt1);
                    Port1GridGraph.Children.Add(chrt1);
                    chrt1.pnlGraphLegend.Visibility = Visibility.Hidden;
                }
                chrt2.pnlGraphLegend.Visibility = Visibility.Visible;
                PopupGraph.pnlPreviewPlot.Children.Add(chrt2);
                PopupGraph.Show();
            }
            PopupGraph.Focus();
        }

        /// <summary>
        /// Runs ConnectController on a new thread so the window stays responsive while connecting.
        /// </summary>
        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Threading.Thread aThread = new System.Threading.Thread(new System.Threading.ThreadStart(ConnectController));
                aThread.Start();

            }
            catch (Exception ex)
            {
                // Only a failure to create or start the thread reaches here. Errors inside
                // ConnectController are handled by its own try block.
                Logger.WriteLog("MainWindow", "btnConnect_Click(object sender, RoutedEventArgs e)", ex.Message);
                System.Windows.MessageBox.Show(ex.Message, "Unexpected Error When Connecting To C2", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Starts capture once while HasStreamStarted is false. It locks the trace-capture and EPR
        /// radio groups so their choices cannot change mid-stream.
        /// </summary>
        public void StartStream()
        {
            try
            {
                if (!HasStreamStarted)
                {
                    // IsChecked is a nullable bool, so an indeterminate state counts as unchecked
                    // and takes the no-tracing branch.
                    if (rdoTraceCaptureAllow.IsChecked == true)
                    {
                        // With tracing allowed, the sub-sampling ratio comes from settings and the
                        // fourth argument is true. The no-tracing branch below passes a fixed 1000
                        // and false.
                        C2.StartCapture(MChannels, MainSettings.MainSettings.AdvancedPlotSubSamplingRatio, false, true, true, 1);
                    }
                    else//No tracing
                    {
                        C2.StartCapture(MChannels, 1000, false, false, true, 1);
                    }
                    HasStreamStarted = true;
                    // Goes through the Dispatcher because this method can be called from non-UI
                    // threads.
                    rdoGroupPDTraceCapture.Dispatcher.Invoke(new System.Action(() => rdoGroupPDTraceCapture.IsEnabled = false));
                    rdoGroupEPRMode.Dispatcher.Invoke(new System.Action(() => rdoGroupEPRMode.IsEnabled = false));

                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "StartStream()", ex.Message);
                // The flag is cleared on failure, so a later call tries to start again.
                HasStreamStarted = false;
            }

        }
        public void StopStream()
        {
            try
            {
                // Capture stops only when it is running and neither port is attached. With either
                // port attached, the call does nothing.
                if (HasStreamStarted && !IsAttach1 && !IsAttach2)
                {
                    C2.StopCapture(100);
                    HasStreamStarted = false;
                    rdoGroupPDTraceCapture.Dispatcher.Invoke(new System.Action(() => rdoGroupPDTraceCapture.IsEnabled = true));
                    rdoGroupEPRMode.Dispatcher.Invoke(new System.Action(() => rdoGroupEPRMode.IsEnabled = true));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("MainWindow", "StopStream()", ex.Message);
                System.Windows.MessageBox.Show(ex.Message, "Unexpected Error When Stopping C2 Stream", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Connects to the tester at the IP in txtIP on a worker thread, retries once when the
        /// serial number comes back empty, and detects the EPR model from the serial. It then
        /// enables the UI groups, starts capture and records the IP in the history list. The
        /// finally block re-enables the button and IP box on every exit path, including the early
        /// returns.
        /// </summary>
        private void ConnectController()
        {
            try
            {
                // Disables the button and IP box and saves the config on the UI thread before
                // connecting, so a second click cannot start a parallel attempt.
                btnConnect.Dispatcher.Invoke(new System.Action(() => { btnConnect.IsEnabled = false; txtIP.IsEnabled = false; SaveConfig(); }));
                string strIP = "";
                string value = "";
                // Both reads take the same text. value is later added to the IP history, and strIP
                // is used for the connection.
                this.Dispatcher.Invoke(new System.Action(() => { value = txtIP.Text.ToString(); }));
                this.Dispatcher.Invoke(new System.Action(() => { strIP = txtIP.Text; }));
                // An empty IP returns before anything is initialized, leaving the status as
                // "Disconnected".
                if (strIP == "")
                {
                    lblMessage.Dispatcher.Invoke(new System.Action(() => lblMessage.Content = "Disconnected"));
                    btnConnect.Dispatcher.Invoke(new System.Action(() => btnConnect.IsEnabled = true));
                    bC2Connected = false;
                    return;
                }
                // conFlag is set only after a successful connection, so it tells a first connect
                // apart from a reconnect.
                if (!conFlag) lblMessage.Dispatcher.Invoke(new System.Action(() => lblMessage.Content = "Connecting... please wait"));
                else lblMessage.Dispatcher.Invoke(new System.Action(() => lblMessage.Content = "Re-Connecting... please wait"));
                if (conFlag)
                {

                    // On a reconnect, the running capture is stopped (with 5000 as its argument)
                    // before Initialize is called again.
                    C2.StopCapture(5000);
                }
                C2.Initialize(strIP, 0, true);

                // Any nonzero connection status counts as failure.
                if (C2.GetConnectionStatus() != 0)
                {
                    btnConnect.Dispatcher.Invoke(new System.Action(() => btnConnect.IsEnabled = true));
                    lblMessage.Dispatcher.Invoke(new System.Action(() => lblMessage.Content = "Connection failed"));
                    bC2Connected = false;
                    return;
                }
                else
                {
                    C2.UseTypeCCable(ControllerPort.C2Port1);
                    C2.UseTypeCCable(ControllerPort.C2Port2);
                }

                string SerialNumber = C2.GetSerialNumber();
                // An empty serial triggers one full retry of Initialize and the cable setup. A
                // second empty serial shows an error box and aborts.
                if (SerialNumber == "")
                {
                    C2.Initialize(strIP, 0, true);

                    if (C2.GetConnectionStatus() != 0)
                    {
                        btnConnect.Dispatcher.Invoke(new System.Action(() => btnConnect.IsEnabled = true));
                        lblMessage.Dispatcher.Invoke(new System.Action(() => lblMessage.Content = "Connection failed"));
                        bC2Connected = false;
                        return;
                    }
                    else
                    {
                        C2.UseTypeCCable(ControllerPort.C2Port1);
                        C2.UseTypeCCable(ControllerPort.C2Port2);
                    }

                    SerialNumber = C2.GetSerialNumber();

                    if (SerialNumber == "")
                    {
                        System.Windows.MessageBox.Show("There is an issue connecting to C2. Please restart the C2 and try again", "Issue Connecting to C2", MessageBoxButton.OK, MessageBoxImage.Error);
                        btnConnect.Dispatcher.Invoke(new System.Action(() => btnConnect.IsEnabled = true));
                        lblMessage.Dispatcher.Invoke(new System.Action(() => lblMessage.Content = "Connection failed"));
                        bC2Connected = false;
                        return;
                    }
                }
                // The EPR model flag is set only when the serial contains that substring.
                if (SerialNumber.Contains("BRIVATRA-C2-EPR"))
                {
                    bC2EPRModel = true;
                }
                else
                {
                    bC2EPRModel = false;
                }
                rdoEPRModeEnabled.Dispatcher.Invoke(new System.Action(() =>
                {

                    // Both sources' PDO lists are cleared on every connect. In EPR mode the PPS
                    // checkboxes are disabled, and otherwise they are enabled.
                    Source1.lstSourcePDO.Items.Clear();
                    Source2.lstSourcePDO.Items.Clear();
                    if (rdoEPRModeEnabled.IsChecked == true)
                    {
                        bC2EPRMode = true;
                        Source1.Dispatcher.Invoke(new System.Action(() =>
                        {
                            Source1.chkPPS.IsEnabled = false;
                        }
                        ));
                        Source2.Dispatcher.Invoke(new System.Action(() =>
                        {
                            Source2.chkPPS.IsEnabled = false;
                        }
                        ));
                    }
                    else
                    {
                        bC2EPRMode = false;
                        Source1.Dispatcher.Invoke(new System.Action(() =>
                        {
                            Source1.chkPPS.IsEnabled = true;
                        }
));
                        Source2.Dispatcher.Invoke(new System.Action(() =>
                        {
                            Source2.chkPPS.IsEnabled = true;
                        }
                    ));
                    }
                }
                ));
                string C2FirmwareVersion = C2.GetFirmwareVersion();
                // Both reports receive the same serial number, firmware version and app version.
                Report1.SetReportInfo(SerialNumber, C2FirmwareVersion, PowerAppVersion);
                Report2.SetReportInfo(SerialNumber, C2FirmwareVersion, PowerAppVersion);

                this.Dispatcher.Invoke(new System.Action(() => lblMessage.Content = "Tester Serial No\n" + SerialNumber +
                     "\n\nTester IP Address\n" + strIP + "\n\nC2 Firmware Version\n" + C2FirmwareVersion));

                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    grdGlobalSettings.IsEnabled = true;
                    grdTestCase.IsEnabled = true;
                    grdRun.IsEnabled = true;
                    grdEmulator.IsEnabled = true;
                    btnReboot.IsEnabled = true;
                    btnShowPlot.IsEnabled = true;
                    btnSniffer.IsEnabled = true;
                    grdPort1Cable.IsEnabled = true;
                    grdPort2Cable.IsEnabled = true;
                    grdSequencer.IsEnabled = true;
                    // Runs inside the UI-thread block after all control groups have been enabled.
                    Detach1(false);
                    Detach2(false);
                }
            ));


                // Marks later calls as reconnects, which stop capture before reinitializing.
                conFlag = true;

                // Called after the UI is enabled and conFlag is set.
                StartCapture();


                btnConnect.Dispatcher.Invoke(new System.Action(() => btnConnect.IsEnabled = true));

                grdNegotiationType.Dispatcher.Invoke(new System.Action(() =>
                    grdNegotiationType.IsEnabled = true
                ));

                // New timers are created and their handlers attached on each successful connect.
                // They are not started or given an interval here.
                mtimerSourceTest1 = new System.Timers.Timer();
                mtimerSourceTest1.Elapsed += new ElapsedEventHandler(mSourceTestFlagSet_1);
                mtimerSourceTest2 = new System.Timers.Timer();
                mtimerSourceTest2.Elapsed += new ElapsedEventHandler(mSourceTestFlagSet_2);

                bC2Connected = true;
                this.Dispatcher.Invoke(new System.Action(() =>
                {

                    // The oldest address is dropped once the list has more than six items, so
                    // after the add below the list holds at most seven. A list of 7 drops to 6,
                    // then grows back to 7.
                    if (txtIP.Items.Count > 6)
                    {
                        txtIP.Items.RemoveAt(0);
                    }
                    // A known address is moved to the end as the most recent entry, and the box
                    // text is set back to it after the remove and re-add.
                    if (!txtIP.Items.Contains(value))
                    {
                        txtIP.Items.Add(value);
                    }
                    else
                    {
                        txtIP.Items.Remove(value);
                        txtIP.Items.Add(value);
                        txtIP.Text = value;
                    }
                }
                    ));
            }
            catch (Exception ex)
            {
                // Any exception reports "Connection failed". The finally block below re-enables
                // the controls as well.
                btnConnect.Dispatcher.Invoke(new System.Action(() => btnConnect.IsEnabled = true));
                lblMessage.Dispatcher.Invoke(new System.Action(() => lblMessage.Content = "Connection failed"));
                Logger.WriteLog("MainWindow", "ConnectController()", ex.Message);
            }
            finally
            {
                // Runs after every return above, so the button and IP box never stay disabled.
                btnConnect.Dispatcher.Invoke(new System.Action(() => btnConnect.IsEnabled = true));
                txtIP.Dispatcher.Invoke(new System.Action(() => { txtIP.IsEnabled = true; }));
            }
        }


        /// <summary>
        /// Elapsed handler for the port 1 source-test timer. It only raises setVbusVal1, and a
        /// System.Timers.Timer without a synchronizing object raises this on a thread-pool thread.
        /// </summary>
        private void mSourceTestFlagSet_1(object sender, ElapsedEventArgs e)
        {
            setVbusVal1 = true;
        }
        /// <summary>
        /// Port 2 counterpart of mSourceTestFlagSet_1. It only raises setVbusVal2.
        /// </summary>
        private void mSourceTestFlagSet_2(object sender, ElapsedEventArgs e)
        {
            setVbusVal2 = true;
        }
    }



}
