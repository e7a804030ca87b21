/*
 * Plots time series on an InteractiveDataDisplay chart inside a WPF user control, keeping each
 * series under its name in dictLineGraph together with its raw X and Y lists. Samples arrive
 * through the UpdateGraph overloads, which stamp them with the time elapsed since a shared
 * timebase offset, convert that to the chosen unit, append them and widen the vertical range. A
 * horizontal strip (ZoomRegion) and a vertical strip (VZoomRegion) are dragged with the mouse;
 * their pixel margins pass through Zoom_StartX and Zoom_StartY, whose setters move the chart
 * origin and replot the visible series. The GraphTotalPoint setter derives the scale factors that
 * ResetZoom, FitAll and the zoom setters read, so it has to run before those calculations. Series
 * can be exported to CSV, imported from that layout, or written out as a Plotly JavaScript file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using InteractiveDataDisplay.WPF;
using System.IO;

namespace PowerApp
{
    /// <summary>
    /// Interaction logic for Graph.xaml
    /// </summary>
    public partial class Graph : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Raised after the user picks a new colour for a line; the argument is the legend item
        /// rebuilt with that colour.
        /// </summary>
        public event EventHandler<LegentItem> OnLineColorChanged;
        /// <summary>
        /// Drag anchors in control coordinates: pStart/pEnd belong to drags on the hidden
        /// horizontal region, pGraphStart/pGraphEnd to drags on the plot panel, and pVStart to
        /// vertical drags; each move handler resets its anchor once a step is accepted.
        /// </summary>
        Point pEnd, pStart, pVEnd, pVStart, pGraphEnd, pGraphStart;
        /// <summary>
        /// Drag state flags: isMouseDown marks a drag begun on the hidden horizontal region,
        /// isGraphMouseDown one begun on the plot panel, and isVMouseDown a vertical drag begun on
        /// the vertical region or on the plot panel; button-up and mouse-leave handlers clear them.
        /// </summary>
        private bool isMouseDown = false;
        private bool isGraphMouseDown = false;
        private bool isVMouseDown = false;
        private bool isVGraphMouseDown = false;
        /// <summary>
        /// Colours for imported lines, taken in order by a running index that ImportGraphData
        /// starts at dictLineGraph.Count - 1 (never below zero); past the twelfth entry it uses
        /// random dark colours instead.
        /// </summary>
        private string[] arrColorCode = new string[] { "Blue", "Red", "Green", "MediumVioletRed", "OrangeRed", "Indigo", "DarkOliveGreen", "SteelBlue", "MidnightBlue", "Maroon", "Black", "DimGray" };
        /// <summary>
        /// Horizontal pointer movement in pixels since the last accepted step of a strip drag; a
        /// step is only applied when its magnitude exceeds 10.
        /// </summary>
        private double XSpan = 0;
        private double XGraphSpan = 0;
        /// <summary>
        /// Vertical pointer movement in pixels, computed as start minus current Y, so it is
        /// positive while the pointer moves up.
        /// </summary>
        private double YSpan = 0;
        private double YGraphSpan = 0;
        /// <summary>
        /// Visible point count above which plots are drawn with a step of ZoomPoint / MaxPoint; for
        /// example a ZoomPoint of 5000 gives a step of 5.
        /// </summary>
        private int MaxPoint = 1000;
        /// <summary>
        /// Owning window, set by SetActionOption; the "Popup" link calls its popup methods, so
        /// SetActionOption must run before that link is used.
        /// </summary>
        private MainWindow Parent = null;
        private bool _isStandaloneGraph = false;
        /// <summary>
        /// When true, the "Clear" link also removes every series and ImportGraphData keeps the
        /// existing series; when false, ImportGraphData removes all series before adding the
        /// imported ones.
        /// </summary>
        public bool isStandaloneGraph
        {
            get
            {
                return _isStandaloneGraph;
            }
            set
            {
                _isStandaloneGraph = value;
                if(value == true)
                {
                    
                }
            }
        }

        /// <summary>
        /// While SaveDataForBackup is true, each time a new X passes SaveDataForBackupInterval *
        /// SaveDataForBackupCount, the count is incremented and all data is exported to a numbered
        /// CSV; with interval 60 and count 1, the first X above 60 writes file 2, and the next
        /// trigger is above 120. X is in the configured unit, so in Minutes mode 60 means 60
        /// minutes.
        /// </summary>
        public bool SaveDataForBackup { get; set; } = true;
        public int SaveDataForBackupCount { get; set; } = 1;
        public int SaveDataForBackupInterval { get; set; } = 60;

        /// <summary>
        /// Set by SetActionOption; "1" and "2" select the popup window, and the value is embedded
        /// in backup file names.
        /// </summary>
        public string GraphName { get; set; } = "";
        /// <summary>
        /// Multiplier applied to the first non-empty series' sample count to obtain
        /// GraphTotalPoint; 400 samples with the default 2 give 800.
        /// </summary>
        public int AcquisitionFactor { get; set; } = 2;
        public string g1VDesc { get; set; } = "Voltage Test";
        /// <summary>
        /// Unit of the X axis: new samples are divided by 60 or 3600 from seconds, and
        /// RefreshGraphTimeConfig rescales stored X values when the unit changes.
        /// </summary>
        public enum TimeSetting
        {
            Seconds = 0,
            Minutes = 1,
            Hours = 2
        }
        public TimeSetting TimeConfig = TimeSetting.Seconds;
        /// <summary>
        /// Set only by the "Fit" link and cleared by every link click; while true, auto-follow
        /// calls FitAll after ResetZoom once the newest X passes the visible range.
        /// </summary>
        public bool bFitAllNew = false;
        private class ExtraGraphPlot
        {
            public string GraphVariableName;
            public string GraphName;
            public string GraphX;
            public string GraphY;
        };
        /// <summary>
        /// Writes every X or Y value of the named series as comma-separated invariant-culture
        /// numbers, joining at most 10000 values per string.Join; 25000 values are written as
        /// chunks starting at 0, 10000 and 20000, the last holding 5000. Any exception, such as a
        /// missing key, ends writing silently, and the method returns true in every case.
        /// </summary>
        private bool WriteGraphToFile(StreamWriter sw, string GraphName, string Axis)
        {
            try
            {
                int CountSize = 0;
                CountSize = dictLineGraph[GraphName].chrtData.valX.Count;
                // Only "Y" sizes the loop by the Y list; in the writes below only "X" selects
                // valX, and every other Axis string writes valY.
                if (Axis == "Y")
                    CountSize = dictLineGraph[GraphName].chrtData.valY.Count;
                int MinPlotCount = 10000;
                for (int i = 0; i < CountSize; i += MinPlotCount)
                {
                    // The comma joins this chunk to the previous one; the first chunk gets none,
                    // so the list has no leading separator.
                    string AddComma = ",";
                    if (i == 0)
                        AddComma = "";
                    // Strictly less than: a chunk that ends exactly at CountSize goes to the else
                    // branch, where LeftOverCount equals MinPlotCount.
                    if ((i + MinPlotCount) < CountSize)
                    {
                        if (Axis == "X")
                            sw.Write(AddComma + string.Join(",", dictLineGraph[GraphName].chrtData.valX.GetRange(i, MinPlotCount).Select(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture))));
                        else
                            sw.Write(AddComma + string.Join(",", dictLineGraph[GraphName].chrtData.valY.GetRange(i, MinPlotCount).Select(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture))));
                    }
                    else
                    {
                        int LeftOverCount = CountSize - i;
                        if (Axis == "X")
                            sw.Write(AddComma + string.Join(",", dictLineGraph[GraphName].chrtData.valX.GetRange(i, LeftOverCount).Select(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture))));
                        else
                            sw.Write(AddComma + string.Join(",", dictLineGraph[GraphName].chrtData.valY.GetRange(i, LeftOverCount).Select(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture))));
                    }
                }
            }
            catch (Exception)
            {
            }
            return true;
        }
        /// <summary>
        /// Writes tempJS\JSPlot.js under the startup folder: one JavaScript variable per series
        /// holding its x and y arrays, a data array of those variables, a fixed layout and a
        /// Plotly.newPlot call aimed at the element id, or id_OptionalID when OptionalID is given.
        /// bAppend adds to the existing file so several plots can share it; the path is returned,
        /// or an empty string after logging a failure.
        /// </summary>
        public string SaveLivePlotImage(string id, string OptionalID = "", bool bAppend = false)
        {
            string strPath = System.Windows.Forms.Application.StartupPath + "\\tempJS\\";
            // Directory creation runs outside the try, so an exception from it reaches the caller
            // instead of being logged.
            if (!Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }
            try
            {
                List<ExtraGraphPlot> lExtraGraphPlot = new List<ExtraGraphPlot>();

                StreamWriter sw = new StreamWriter(strPath + "JSPlot.js", bAppend);
                string strArrays = "";
                if (dictLineGraph.Count > 0)
                {
                    foreach (KeyValuePair<string, CLineGraph> kvp in dictLineGraph)
                    {
                        string TotalKeyName = kvp.Key;
                        TotalKeyName = TotalKeyName.Trim();
                        // Builds the variable name: spaces removed, '-' becomes "minus", '+'
                        // becomes "plus", the first parenthesised part is cut out and the result
                        // lower-cased; "Voltage (V)" becomes "Voltage(V)", then "Voltage", then
                        // "voltage".
                        string strKeyName = TotalKeyName.Replace(" ", "").Replace("-", "minus").Replace("+", "plus");
                        if (strKeyName.IndexOf('(') >= 0)
                        {
                            int AddIndex = strKeyName.IndexOf('(');
                            // If no ')' follows the '(', the count passed to Remove is negative
                            // and it throws; the catch below logs it and returns an empty string.
                            int CloseIndex = strKeyName.IndexOf(')');
                            strKeyName = strKeyName.Remove(AddIndex, CloseIndex - AddIndex + 1);
                        }
                        strKeyName = strKeyName.ToLower();
                        sw.Write("var " + strKeyName + " = {x: [");
                        // The trimmed key is used for lookup, so a key with surrounding spaces is
                        // not found inside WriteGraphToFile and its array stays empty.
                        WriteGraphToFile(sw, TotalKeyName, "X");
                        sw.Write("],y: [");
                        WriteGraphToFile(sw, TotalKeyName, "Y");
                        // The legend name in the plot is the trimmed key itself, not the derived
                        // variable name.
                        sw.Write("], type: 'lines', name: '" + TotalKeyName + "' };");
                        // Collects the variable names, comma-separated, for the data array written
                        // after the loop.
                        if (strArrays == "")
                            strArrays = strKeyName;
                        else
                            strArrays = (strArrays + "," + strKeyName);
                    }
                }
                // With no series the data array is empty, but the plot call is still written.
                sw.Write("var data = [" + strArrays + "];");
                sw.Write("var layout = {title: 'Plot',showlegend: true,xaxis:{title:'Points'},yaxis:{title:'(V), (A)'}}; ");
                if (OptionalID == "")
                    sw.Write("Plotly.newPlot('" + id + "', data, layout, {responsive: true});");
                else
                    sw.Write("Plotly.newPlot('" + id + "_" + OptionalID + "', data, layout, {responsive: true});");
                sw.Close();
                return strPath + "JSPlot.js";
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Graph.xaml.cs", "SaveLivePlotImage(string id, string OptionalID = \"\", bool bAppend = false)", ex.Message);
                return "";
            }
        }
        /// <summary>
        /// Same format as SaveLivePlotImage, but the file tempJS\JSPlot_Standalone.js is
        /// overwritten on every call and the plot targets the element 'PlotStandalone'.
        /// </summary>
        public string SaveStandalonePlotImage()
        {
            string strPath = System.Windows.Forms.Application.StartupPath + "\\tempJS\\";
            if (!Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }
            try
            {
                StreamWriter sw = new StreamWriter(strPath + "JSPlot_Standalone.js", false);
                string strArrays = "";
                string VoltageData = "";
                string CurrentData = "";
                string PowerData = "";
                List<string> lstDynamicPlot = new List<string>();
                int CheckKeyCount = 0;
                foreach (KeyValuePair<string, CLineGraph> kvp in dictLineGraph)
                {
                    string TotalKeyName = kvp.Key;
                    TotalKeyName = TotalKeyName.Trim();
                    string strKeyName = TotalKeyName.Replace(" ", "").Replace("-", "minus").Replace("+", "plus");

                    if (strKeyName.IndexOf('(') >= 0)
                    {
                        int AddIndex = strKeyName.IndexOf('(');
                        int CloseIndex = strKeyName.IndexOf(')');
                        strKeyName = strKeyName.Remove(AddIndex, CloseIndex - AddIndex + 1);
                    }
                    strKeyName = strKeyName.ToLower();
                    sw.Write("var " + strKeyName + " = {x: [");
                    WriteGraphToFile(sw, TotalKeyName, "X");
                    sw.Write("],y: [");
                    WriteGraphToFile(sw, TotalKeyName, "Y");
                    sw.Write("], type: 'lines', name: '" + TotalKeyName + "' };");
                    if (strArrays == "")
                        strArrays = strKeyName;
                    else
                        strArrays = (strArrays + "," + strKeyName);
                }
                sw.Write("var data = [" + strArrays + "];");
                sw.Write("var layout = {title: 'Plot',showlegend: true,xaxis:{title:'Points'},yaxis:{title:'(V), (A)'}}; ");
                // The target element id is fixed here, unlike the live variant, which takes it as
                // a parameter.
                sw.Write("Plotly.newPlot('PlotStandalone', data, layout, {responsive: true});");
                sw.Close();
                return strPath + "JSPlot_Standalone.js";
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Graph", "SaveStandalonePlotImage()", ex.Message);
                return "";
            }

        }

        /// <summary>
        /// Series by name; the same name is the line's Tag and Description and the legend item's
        /// Description, and RemoveGraph, CheckBox_Checked and LineMenuColor_Click look series up
        /// through those matches.
        /// </summary>
        public Dictionary<string, CLineGraph> dictLineGraph { get; set; } = new Dictionary<string, CLineGraph>();
        /// <summary>
        /// Per-series table from a text value to the numeric Y that UpdateGraph(string, string)
        /// plots.
        /// </summary>
        public Dictionary<string, Dictionary<string, double>> dictConversionTable = new Dictionary<string, Dictionary<string, double>>();
        /// <summary>
        /// Creates a library LineGraph with a 2-pixel stroke in the given colour, adds it to
        /// gridChrt, records it in dictLineGraph with empty data, stores an optional text-to-number
        /// table and, by default, adds a checked legend entry.
        /// </summary>
        public void AddGraph(string LineName, System.Drawing.Color color, Dictionary<string, double> enumLineConversion = null, bool bAddToLegend = true)
        {
            LineGraph lg = new LineGraph();
            // Converts the System.Drawing colour to a WPF colour, keeping alpha.
            System.Windows.Media.Color color2 = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
            lg.Tag = LineName;
            System.Windows.Media.SolidColorBrush brush2 = new System.Windows.Media.SolidColorBrush();
            brush2.Color = color2;
            lg.Stroke = brush2;
            lg.StrokeThickness = 2;
            lg.Description = LineName;
            // Hiding or showing the line refits the vertical range over all visible lines.
            lg.IsVisibleChanged += new DependencyPropertyChangedEventHandler(graph_IsVisibleChanged);
            gridChrt.Children.Add(lg);
            // LineName must not already be a key: Dictionary.Add throws on a duplicate.
            dictLineGraph.Add(LineName, new CLineGraph(lg) { chrtData = new LineGraphData() });
            if (enumLineConversion != null)
            {
                dictConversionTable.Add(LineName, enumLineConversion);
            }
            if (bAddToLegend == true)
            {
                // The legend colour is stored as #RRGGBB; HexConverter drops alpha.
                lstLegend.Items.Add(new LegentItem { Description = LineName, LineColor = HexConverter(color), IsCheck = true });
            }

        }
        /// <summary>
        /// Unhooks the visibility handler, removes the line from the grid and dictionary and
        /// removes the first legend entry with the same description; the conversion table entry is
        /// removed in a separate try so it goes even when the series was absent or its removal
        /// failed.
        /// </summary>
        public void RemoveGraph(string LineName)
        {
            try
            {
                if( dictLineGraph.ContainsKey(LineName) == true)
                {
                    dictLineGraph[LineName].lineChart.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(graph_IsVisibleChanged);
                    gridChrt.Children.Remove(dictLineGraph[LineName].lineChart);
                    dictLineGraph.Remove(LineName);
                    // Finds the index of the matching legend entry; with no match i ends equal to
                    // Count and nothing is removed.
                    int i = 0;
                    foreach (LegentItem objLegend in lstLegend.Items)
                    {
                        if (objLegend.Description == LineName)
                            break;
                        i++;
                    }
                    if (i < lstLegend.Items.Count)
                    {
                        lstLegend.Items.RemoveAt(i);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Graph", "RemoveGraph(string LineName)", ex.Message);
            }
            try
            {
                if (dictConversionTable.ContainsKey(LineName) == true)
                {
                    dictConversionTable.Remove(LineName);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Graph", "RemoveGraph(string LineName)", ex.Message);
            }
        }
        /// <summary>
        /// Runs on the UI thread: turns auto-follow back on, clears the vertical extents, sets
        /// ZoomPoint to 50, recomputes GraphTotalPoint, widens ZoomPoint so no more than about 100
        /// windows span the data, then shows the newest window and refits vertically.
        /// </summary>
        public void ResetScale()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    isAutoMove = true;
                    double TotalValX = 0;
                    double TotalValY = 0;
                    CurrentMaxY = 0;
                    CurrentMinY = 0;
                    double DynamicMaxX = 0;
                    double DynamicMinX = 0;
                    ZoomPoint = 50;
                    // GraphControlWidth stays 0 until OnRenderSizeChanged sees a width above 90,
                    // so nothing is rescaled before layout.
                    if (GraphControlWidth == 0)
                    {
                        return;
                    }

                    // Assigning 0 makes the setter return early; the loop then sets it from the
                    // first non-empty series, for example 400 samples * 2 = 800, which the setter
                    // stores rounded up as 820.
                    GraphTotalPoint = 0;
                    foreach (CLineGraph kvp in dictLineGraph.Values)
                    {
                        if (kvp.chrtData.valX.Count > 0)
                        {
                            GraphTotalPoint = kvp.chrtData.valX.Count * AcquisitionFactor;
                            break;
                        }
                    }
                    // The getter returns the rounded value, so an empty graph (0) or 20 raw points
                    // (stored as 40) are raised here to 50, which is stored as 60.
                    if (GraphTotalPoint < 50)
                    {
                        GraphTotalPoint = 50;
                    }

                    // Remainder is the number of windows of ZoomPoint points in the data; with
                    // 20000 samples the stored total is 40020, giving 800.4 windows, so ZoomPoint
                    // becomes 400.2.
                    double Remainder = GraphTotalPoint / ZoomPoint;
                    if (Remainder > 100)
                    {
                        ZoomPoint = GraphTotalPoint / 100;
                    }
                    // ResetZoom sets GraphTotalPoint again, so Point_ZoomFactor and the strip
                    // width are recomputed from the widened ZoomPoint.
                    ResetZoom();
                    FitVertical();
                    double TotalGridLines = DynamicMaxX / 40;
                    int nTotalGridLines = (int)TotalGridLines;
                }));
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Graph", "ResetScale()", ex.Message);
            }
        }
        /// <summary>
        /// Newest X value stored by any UpdateGraph overload; auto-follow compares it with the
        /// right end of the full range to decide when to re-zoom.
        /// </summary>
        public double int_Voltage_X { get; set; } = 0;
        public double int_Current_X { get; set; } = 0;
        /// <summary>
        /// True while the view follows the newest data; any horizontal drag sets it false,
        /// ResetScale sets it true, and pnlLive is shown while it is false.
        /// </summary>
        public bool isAutoMove { get; set; } = true;

        /// <summary>
        /// Needs series keyed "Voltage", "Current" and "Power"; a missing key throws and is logged.
        /// One X is shared by all three samples, and the power sample is Voltage * Current.
        /// </summary>
        public void UpdateGraph(double Current, double Voltage)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The first call fixes the timebase at the current time, so its X is 0, which
                    // is not above the starting int_Current_X of 0, and that call adds nothing.
                    if (CurrentTimebase_Offset < 0)
                    {
                        CurrentTimebase_Offset = (System.DateTime.Now - System.DateTime.MinValue).TotalMilliseconds;
                    }

                    double TimeNow = (System.DateTime.Now - System.DateTime.MinValue).TotalMilliseconds;
                    // Elapsed seconds since the timebase; a call 2.5 s after the offset was taken
                    // gives 2.5.
                    double fNewdata = (TimeNow - CurrentTimebase_Offset) / 1000 + 0;

                    // Samples not strictly later than the last stored X are dropped; the
                    // comparison uses the value in seconds, before the unit division below.
                    if (fNewdata <= int_Current_X)
                    {
                        return;
                    }

                    if (this.TimeConfig == TimeSetting.Minutes)
                    {
                        fNewdata = fNewdata / 60;
                    }
                    else if (this.TimeConfig == TimeSetting.Hours)
                    {
                        fNewdata = fNewdata / 3600;
                    }
                    int_Current_X = fNewdata;

                    dictLineGraph["Voltage"].AddPoint(fNewdata, Voltage, isAutoMove);
                    dictLineGraph["Current"].AddPoint(fNewdata, Current, isAutoMove);
                    dictLineGraph["Power"].AddPoint(fNewdata, Voltage * Current, isAutoMove);
                    // The top only grows: when a value reaches CurrentMaxY it becomes value + 5,
                    // so a voltage of 12 against a top of 10 gives 17; power takes part only while
                    // its line is visible.
                    if (Voltage >= CurrentMaxY)
                    {
                        CurrentMaxY = Voltage + 5;
                        chrt.PlotHeight = CurrentMaxY;

                    }
                    if (Current >= CurrentMaxY)
                    {
                        CurrentMaxY = Current + 5;
                        chrt.PlotHeight = CurrentMaxY;
                    }
                    if (dictLineGraph["Power"].lineChart.Visibility == System.Windows.Visibility.Visible)
                    {
                        if ((Voltage * Current) >= CurrentMaxY)
                        {
                            CurrentMaxY = (Voltage * Current) + 5;
                            chrt.PlotHeight = CurrentMaxY;
                        }
                    }


                    // The bottom only drops, to the value minus 2, whenever a value falls below
                    // CurrentMinY.
                    if (Voltage < CurrentMinY)
                    {
                        CurrentMinY = Voltage - 2;
                        chrt.PlotOriginY = CurrentMinY;
                    }
                    if (Current < CurrentMinY)
                    {
                        CurrentMinY = Current - 2;
                        chrt.PlotOriginY = CurrentMinY;
                    }
                    if (dictLineGraph["Power"].lineChart.Visibility == System.Windows.Visibility.Visible)
                    {
                        if ((Voltage * Current) < CurrentMinY)
                        {
                            CurrentMinY = (Voltage * Current) - 2;
                            chrt.PlotOriginY = CurrentMinY;
                        }
                    }


                    dictLineGraph["Voltage"].Plot();
                    dictLineGraph["Current"].Plot();
                    dictLineGraph["Power"].Plot();

                    // Each series records the shared X so the single-series overloads compare
                    // against it.
                    dictLineGraph["Voltage"].CurrentGraphX = fNewdata;
                    dictLineGraph["Current"].CurrentGraphX = fNewdata;
                    dictLineGraph["Power"].CurrentGraphX = fNewdata;

                    if (SaveDataForBackup == true)
                    {
                        // With interval 60 and count 1, the first X above 60 raises the count to 2
                        // and writes Port{GraphName}_2.csv under temp_csv; ExportGraphData logs
                        // any failure.
                        if (fNewdata > (SaveDataForBackupInterval * SaveDataForBackupCount))
                        {
                            SaveDataForBackupCount = SaveDataForBackupCount + 1;
                            ExportGraphData(System.Windows.Forms.Application.StartupPath + "\\temp_csv\\Port" + GraphName + "_" + SaveDataForBackupCount.ToString() + ".csv");
                        }
                    }
                }));
                // Runs after the dispatcher block returns. GraphX approximates the X at the right
                // end of the full range; once the newest X passes it, ResetZoom recomputes the
                // totals and shows the newest window.
                if (isAutoMove == true)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        this.pnlLive.Visibility = System.Windows.Visibility.Hidden;
                    }));
                    double GraphX = GraphTotalPoint * X_ZoomFactor;
                    if (int_Current_X > GraphX)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ResetZoom();
                            if (bFitAllNew == true)
                            {
                                FitAll();
                            }
                        }));
                    }
                }
                else
                {
                    // While not following, pnlLive is shown so the user can return through the
                    // "ContinueTrace" link.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        this.pnlLive.Visibility = System.Windows.Visibility.Visible;
                    }));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Graph", "UpdateGraph(double Current, double Voltage)", ex.Message);
            }
        }
        /// <summary>
        /// Adds one sample to a single series at the current elapsed time and ignores names that
        /// are not registered. A visible line is replotted and, while following, the vertical range
        /// grows and the view re-zooms; the backup check runs even for hidden lines.
        /// </summary>
        public void UpdateGraph(string LineName, double YValue)
        {
            if (this.dictLineGraph.ContainsKey(LineName) == false)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (CurrentTimebase_Offset < 0)
                    {
                        CurrentTimebase_Offset = (System.DateTime.Now - System.DateTime.MinValue).TotalMilliseconds;
                    }
                    double TimeNow = (System.DateTime.Now - System.DateTime.MinValue).TotalMilliseconds;
                    double fNewdata = (TimeNow - CurrentTimebase_Offset) / 1000;
                    double Diff = Math.Abs(fNewdata - dictLineGraph[LineName].CurrentGraphX);
                    // Compared against this series' own last X, so different series can each take
                    // a point at the same moment.
                    if (fNewdata <= dictLineGraph[LineName].CurrentGraphX)
                    {
                        return;
                    }
                    if (this.TimeConfig == TimeSetting.Minutes)
                    {
                        fNewdata = fNewdata / 60;
                    }
                    else if (this.TimeConfig == TimeSetting.Hours)
                    {
                        fNewdata = fNewdata / 3600;
                    }
                    dictLineGraph[LineName].CurrentGraphX = fNewdata;
                    int_Current_X = fNewdata;
                    dictLineGraph[LineName].AddPoint(fNewdata, YValue, isAutoMove);
                    if (dictLineGraph[LineName].lineChart.Visibility == System.Windows.Visibility.Visible)
                    {
                        dictLineGraph[LineName].Plot();
                        if (isAutoMove == true)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                this.pnlLive.Visibility = System.Windows.Visibility.Hidden;
                            }));
                            // Here the top grows only on a strictly greater value and the bottom
                            // drops to the value minus 1, and both happen only while the line is
                            // visible and auto-follow is on.
                            if (YValue > CurrentMaxY)
                            {
                                CurrentMaxY = YValue + 5;
                                chrt.PlotHeight = CurrentMaxY;
                            }
                            if (YValue < CurrentMinY)
                            {
                                CurrentMinY = YValue - 1;
                                chrt.PlotOriginY = CurrentMinY;
                            }

                            // Same auto-follow test as the three-series overload: re-zoom once the
                            // newest X passes the right end of the full range.
                            double GraphX = GraphTotalPoint * X_ZoomFactor;
                            if (int_Current_X > GraphX)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    ResetZoom();
                                    if (bFitAllNew == true)
                                    {
                                        FitAll();
                                    }
                                }));
                            }
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                this.pnlLive.Visibility = System.Windows.Visibility.Visible;
                            }));
                        }
                    }
                    if (SaveDataForBackup == true)
                    {
                        if (fNewdata > (SaveDataForBackupInterval * SaveDataForBackupCount))
                        {
                            SaveDataForBackupCount = SaveDataForBackupCount + 1;
                            ExportGraphData(System.Windows.Forms.Application.StartupPath + "\\temp_csv\\Port" + GraphName + "_" + SaveDataForBackupCount.ToString() + ".csv");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLog("Graph", "UpdateGraph(string LineName, double YValue)", ex.Message);
                }
            }));

        }
        /// <summary>
        /// Records a text-valued sample: with a conversion table the text is looked up, otherwise
        /// it is parsed with double.Parse under the current culture. Nothing is replotted and the
        /// vertical range is not changed here.
        /// </summary>
        public void UpdateGraph(string LineName, string strYValue)
        {
            if (this.dictLineGraph.ContainsKey(LineName) == false)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    // Each call sets a visible line to Hidden, so a series fed through this
                    // overload is recorded but not drawn until it is shown again.
                    if (dictLineGraph[LineName].lineChart.Visibility == System.Windows.Visibility.Visible)
                    {
                        dictLineGraph[LineName].lineChart.Visibility = System.Windows.Visibility.Hidden;
                    }

                    if (CurrentTimebase_Offset < 0)
                    {
                        CurrentTimebase_Offset = (System.DateTime.Now - System.DateTime.MinValue).TotalMilliseconds;
                    }
                    double TimeNow = (System.DateTime.Now - System.DateTime.MinValue).TotalMilliseconds;
                    double fNewdata = (TimeNow - CurrentTimebase_Offset) / 1000;
                    if (fNewdata <= dictLineGraph[LineName].CurrentGraphX)
                    {
                        return;
                    }
                    if (this.TimeConfig == TimeSetting.Minutes)
                    {
                        fNewdata = fNewdata / 60;
                    }
                    else if (this.TimeConfig == TimeSetting.Hours)
                    {
                        fNewdata = fNewdata / 3600;
                    }
                    // CurrentGraphX is advanced before the value is converted, so a text that
                    // fails to parse still moves the series' last X forward while adding no point.
                    dictLineGraph[LineName].CurrentGraphX = fNewdata;
                    int_Current_X = fNewdata;
                    double CurrentDoubleValue = 0;
                    if (dictConversionTable.ContainsKey(LineName) && dictConversionTable[LineName] != null)
                    {
                        // A text missing from the table is stored as 0.
                        if (dictConversionTable[LineName].ContainsKey(strYValue) == true)
                        {
                            CurrentDoubleValue = dictConversionTable[LineName][strYValue];
                        }
                        dictLineGraph[LineName].AddPoint(fNewdata, CurrentDoubleValue, isAutoMove);
                    }
                    else
                    {
                        CurrentDoubleValue = double.Parse(strYValue);
                        dictLineGraph[LineName].AddPoint(fNewdata, CurrentDoubleValue, isAutoMove);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLog("Graph", "UpdateGraph(string LineName, string strYValue)", ex.Message);
                }
            }));

        }
        /// <summary>
        /// Total point count before the setter rounds it up to a multiple of 20; ResetZoom reads it
        /// when keeping the strip in place.
        /// </summary>
        public double _GraphTotalPoint_unscaled = 0;
        public double GraphTotalPoint_unscaled
        {
            get
            {
                return _GraphTotalPoint_unscaled;
            }
            set
            {
                _GraphTotalPoint_unscaled = value;
            }
        }
        /// <summary>
        /// Shows all data: recomputes GraphTotalPoint, sets ZoomPoint to that rounded total,
        /// stretches the strip across the whole track, sets the origin to 0, replots the visible
        /// series over the full range, refits vertically and applies the origin and width to the
        /// chart.
        /// </summary>
        public void FitAll()
        {
            try
            {
                GraphTotalPoint = 0;
                foreach (CLineGraph kvp in dictLineGraph.Values)
                {
                    if (kvp.chrtData.valX.Count > 0)
                    {
                        GraphTotalPoint = kvp.chrtData.valX.Count * AcquisitionFactor;
                        break;
                    }
                }
                if (GraphTotalPoint < 50)
                {
                    GraphTotalPoint = 50;
                }


                double leftval, widthval;
                while (ZoomPoint > GraphTotalPoint)
                {
                    ZoomPoint = ZoomPoint - 50;
                }

                // ZoomPoint equals the total, so the origin computed below is (total - total) *
                // X_ZoomFactor = 0.
                ZoomPoint = GraphTotalPoint;
                leftval = 0;
                widthval = GraphControlWidth;
                ZoomRegion.Width = widthval;
                // widthval equals the track width, so the margin is 0.
                leftval = GraphControlWidth - widthval;
                ZoomRegion.Margin = new Thickness(leftval, 0, 0, 0);
                CurrentOriginalX = (GraphTotalPoint - ZoomPoint) * X_ZoomFactor;
                

                foreach (CLineGraph kvp in dictLineGraph.Values)
                {

                    if (kvp.lineChart.Visibility == System.Windows.Visibility.Visible)
                    {
                        if (kvp.chrtData.valX.Count > 0)
                        {
                            // With 800 samples the rounded total is 1620, above MaxPoint, but
                            // (int)(1620 / 1000) is 1, so the step is still 1.
                            if (ZoomPoint > MaxPoint)
                            {
                                int CalcSize = (int)(ZoomPoint / MaxPoint);
                                if (CalcSize < 1)
                                {
                                    CalcSize = 1;
                                }

                                this.lblLowRes.Visibility = System.Windows.Visibility.Hidden;
                                kvp.Plot(CalcSize, CurrentOriginalX, CurrentOriginalX + (ZoomPoint * X_ZoomFactor), 1000);
                            }
                            else
                            {
                                this.lblLowRes.Visibility = System.Windows.Visibility.Hidden;
                                kvp.Plot(1, CurrentOriginalX, CurrentOriginalX + (ZoomPoint * X_ZoomFactor), 1000);
                            }
                        }
                    }
                }

                FitVertical();

                chrt.PlotOriginX = CurrentOriginalX;

                // The width is the rounded total times X_ZoomFactor (newest X / raw total); for
                // 800 raw points and newest X 200 s that is 1620 * 0.25 = 405 X units.
                chrt.PlotWidth = ZoomPoint * X_ZoomFactor;

            }
            catch (Exception ex)
            {
                Logger.WriteLog("Graph", "FitAll()", ex.Message);
            }
        }

        /// <summary>
        /// Scans the Y of every point of every visible line; MinY and MaxY start at 0, so the range
        /// always includes 0. For data from -3 to 12, CurrentMaxY becomes 21 and CurrentMinY -4,
        /// vertical zoom returns to 1 with the strip at the bottom, and VResetZoom then sets the
        /// plot height to 21 - (-4) = 25.
        /// </summary>
        private void graph_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            double MinY = 0;
            double MaxY = 0;
            CurrentMaxY = 0;
            CurrentMinY = 0;
            foreach (CLineGraph kvp in dictLineGraph.Values)
            {
                if (kvp.lineChart.Visibility == System.Windows.Visibility.Visible)
                {
                    foreach (Point pt in kvp.lineChart.Points)
                    {
                        if (pt.Y > MaxY)
                        {
                            MaxY = pt.Y;
                        }
                        if (pt.Y < MinY)
                        {
                            MinY = pt.Y;
                        }
                    }
                }
            }
            CurrentMaxY = MaxY - MinY + 6;
            CurrentMinY = MinY - 1;
            chrt.PlotOriginY = CurrentMinY;
            chrt.PlotHeight = CurrentMaxY;
            Y_ZoomFactor = 1;
            Zoom_MinY = CurrentMinY;
            Zoom_StartY = CurrentMinY;
            VResetZoom(ZoomType.In, true);
        }

        /// <summary>
        /// Runs the vertical refit directly; sender and event data are not read by it.
        /// </summary>
        public void FitVertical()
        {
            graph_IsVisibleChanged(this, new DependencyPropertyChangedEventArgs());
        }
        public void ClearBuffer()
        {
            try
            {
                foreach (CLineGraph kvp in dictLineGraph.Values)
                {
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Graph", "ClearBuffer()", ex.Message);
            }
        }
        public void Redraw()
        {
        }
        /// <summary>
        /// Pixel length of the horizontal zoom track, which is the control width minus 90; 0 means
        /// it is not laid out yet, and ResetScale and ResetZoom then return early.
        /// GraphVControlHeight is the control height minus 80.
        /// </summary>
        public double GraphControlWidth { get; set; } = 0;
        public double GraphVControlHeight { get; set; } = 0;
        /// <summary>
        /// Swaps which of the two legend links is visible and shows the legend list.
        /// </summary>
        public void ShowGraphLegend()
        {
            this.HideLegend.Visibility = System.Windows.Visibility.Visible;
            this.ShowLegend.Visibility = System.Windows.Visibility.Collapsed;
            this.lstLegend.Visibility = System.Windows.Visibility.Visible;
        }
        public void HideGraphLegend()
        {
            this.HideLegend.Visibility = System.Windows.Visibility.Collapsed;
            this.ShowLegend.Visibility = System.Windows.Visibility.Visible;
            this.lstLegend.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// Milliseconds since DateTime.MinValue at the first sample; a negative value means unset.
        /// All UpdateGraph overloads share it, and ClearGraph with clearTimebase sets it to -1 so
        /// the next sample restarts X at 0.
        /// </summary>
        public double CurrentTimebase_Offset = -1;
        /// <summary>
        /// Sets the unit and axis title, converts every stored X of every series from the old unit
        /// to the new one, redraws the full lists and fits everything; switching 90 s to Minutes
        /// stores 1.5, and choosing the current unit leaves values unchanged.
        /// </summary>
        public void RefreshGraphTimeConfig(TimeSetting TimeConfig)
        {
            TimeSetting CurrentConfig = this.TimeConfig;
            if (TimeConfig == TimeSetting.Minutes)
            {
                this.TimeConfig = TimeSetting.Minutes;
                this.chrt.BottomTitle = "Minutes";
            }
            else if (TimeConfig == TimeSetting.Hours)
            {
                this.TimeConfig = TimeSetting.Hours;
                this.chrt.BottomTitle = "Hours";
            }
            else
            {
                this.TimeConfig = TimeSetting.Seconds;
                this.chrt.BottomTitle = "Seconds";
            }

            foreach (CLineGraph cln in dictLineGraph.Values)
            {
                for (int nIndex = 0; nIndex < cln.chrtData.valX.Count; nIndex++)
                {
                    if (CurrentConfig == TimeSetting.Seconds)
                    {
                        if (TimeConfig == TimeSetting.Minutes)
                        {
                            cln.chrtData.valX[nIndex] = cln.chrtData.valX[nIndex] / 60;
                        }
                        else if (TimeConfig == TimeSetting.Hours)
                        {
                            cln.chrtData.valX[nIndex] = cln.chrtData.valX[nIndex] / 3600;
                        }
                    }
                    else if (CurrentConfig == TimeSetting.Minutes)
                    {
                        if (TimeConfig == TimeSetting.Seconds)
                        {
                            cln.chrtData.valX[nIndex] = cln.chrtData.valX[nIndex] * 60;
                        }
                        else if (TimeConfig == TimeSetting.Hours)
                        {
                            cln.chrtData.valX[nIndex] = cln.chrtData.valX[nIndex] / 60;
                        }
                    }
                    else
                    {
                        if (TimeConfig == TimeSetting.Seconds)
                        {
                            cln.chrtData.valX[nIndex] = cln.chrtData.valX[nIndex] * 3600;
                        }
                        else if (TimeConfig == TimeSetting.Minutes)
                        {
                            cln.chrtData.valX[nIndex] = cln.chrtData.valX[nIndex] * 60;
                        }
                    }
                }
                // Hands the whole X and Y lists straight to the library LineGraph; the FitAll that
                // follows replots through CLineGraph.Plot over the fitted range.
                cln.lineChart.Plot(cln.chrtData.valX, cln.chrtData.valY);
            }
            FitAll();
        }
        /// <summary>
        /// Turns off the chart's own navigation and auto-fit so only this control's zoom logic
        /// moves the view. Each handler is removed before it is added, so it is subscribed once
        /// even if it was already attached.
        /// </summary>
        public Graph()
        {
            InitializeComponent();
            chrt.IsHorizontalNavigationEnabled = false;
            chrt.IsVerticalNavigationEnabled = false;
            chrt.IsAutoFitEnabled = false;
            HiddenRegion.MouseLeftButtonDown -= new MouseButtonEventHandler(ZoomRegion_MouseDown);
            HiddenRegion.MouseMove -= new MouseEventHandler(ZoomRegion_MouseMove);
            HiddenRegion.MouseLeftButtonUp -= new MouseButtonEventHandler(ZoomRegion_MouseLeftButtonUp);
            HiddenRegion.MouseLeave -= new MouseEventHandler(HiddenRegion_MouseLeave);
            HiddenRegion.MouseEnter -= new MouseEventHandler(HiddenRegion_MouseEnter);

            pnlGraphEvent.MouseLeftButtonDown -= new MouseButtonEventHandler(PnlGraphEvent_MouseDown);
            pnlGraphEvent.MouseLeftButtonUp -= new MouseButtonEventHandler(PnlGraphEvent_MouseLeftButtonUp);
            pnlGraphEvent.MouseMove -= new MouseEventHandler(PnlGraphEvent_MouseMove);


            HiddenRegion.MouseLeftButtonDown += new MouseButtonEventHandler(ZoomRegion_MouseDown);
            HiddenRegion.MouseMove += new MouseEventHandler(ZoomRegion_MouseMove);
            HiddenRegion.MouseLeftButtonUp += new MouseButtonEventHandler(ZoomRegion_MouseLeftButtonUp);
            HiddenRegion.MouseLeave += new MouseEventHandler(HiddenRegion_MouseLeave);
            HiddenRegion.MouseEnter += new MouseEventHandler(HiddenRegion_MouseEnter);

            pnlGraphEvent.MouseLeftButtonDown += new MouseButtonEventHandler(PnlGraphEvent_MouseDown);
            pnlGraphEvent.MouseLeftButtonUp += new MouseButtonEventHandler(PnlGraphEvent_MouseLeftButtonUp);
            pnlGraphEvent.MouseMove += new MouseEventHandler(PnlGraphEvent_MouseMove);



            HiddenVRegion.MouseLeftButtonDown += new MouseButtonEventHandler(HiddenVRegion_MouseLeftButtonDown);
            HiddenVRegion.MouseMove += new MouseEventHandler(HiddenVRegion_MouseMove);
            HiddenVRegion.MouseLeftButtonUp += new MouseButtonEventHandler(HiddenVRegion_MouseLeftButtonUp);
            HiddenVRegion.MouseLeave += new MouseEventHandler(HiddenVRegion_MouseLeave);
            pnlGraphLegend.MouseEnter += new MouseEventHandler(PnlGraphLegend_MouseEnter);

        }
        /// <summary>
        /// Entering the legend panel cancels every drag so that clicks in the legend do not move
        /// the strips.
        /// </summary>
        private void PnlGraphLegend_MouseEnter(object sender, MouseEventArgs e)
        {
            this.isGraphMouseDown = false;
            this.isMouseDown = false;
            this.Cursor = Cursors.Arrow;
            this.isVGraphMouseDown = false;
            this.isVMouseDown = false;
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Leaving the vertical region ends a vertical drag.
        /// </summary>
        private void HiddenVRegion_MouseLeave(object sender, MouseEventArgs e)
        {
            this.isVGraphMouseDown = false;
            this.isVMouseDown = false;
            this.Cursor = Cursors.Arrow;
        }

        private void HiddenVRegion_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isVMouseDown = false;
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Moves VZoomRegion's bottom margin with the pointer in steps larger than 10 pixels; the
        /// anchor is updated before the bounds check, so a rejected step is dropped. Starting at Y
        /// 200 with the pointer at 185, the span is 15 and a margin of 0 becomes 15, which
        /// Zoom_StartY turns into a chart origin.
        /// </summary>
        private void HiddenVRegion_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.isVMouseDown == true)
            {
                Point pEnd = Mouse.GetPosition(this);
                YSpan = pVStart.Y - pEnd.Y;
                if (Math.Abs(YSpan) > 10)
                {
                    pVStart = pEnd;
                    double YSpanVal = 0;

                    // The margin never goes below 0.
                    if ((VZoomRegion.Margin.Bottom + YSpan) < 0)
                    {
                        YSpanVal = 0;
                    }
                    else
                    {
                        YSpanVal = (VZoomRegion.Margin.Bottom + YSpan);
                    }

                    // A step is ignored if the strip's top would pass the track height by more
                    // than 10 pixels.
                    if ((YSpanVal + VZoomRegion.Height) > (this.GraphVControlHeight + 10))
                    {
                        return;
                    }
                    VZoomRegion.Margin = new Thickness(0, 0, 0, YSpanVal);
                    Zoom_StartY = YSpanVal;
                }
            }
        }

        /// <summary>
        /// Starts a vertical drag from the current pointer position.
        /// </summary>
        private void HiddenVRegion_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isVMouseDown = true;
            this.Cursor = Cursors.Hand;
            pVStart = Mouse.GetPosition(this);
        }

        /// <summary>
        /// Ends a vertical drag; for a panel drag it applies the remaining offset since the last
        /// accepted step, with no 10-pixel threshold, and turns auto-follow off.
        /// </summary>
        private void PnlGraphEvent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isVMouseDown = false;
            this.Cursor = Cursors.Arrow;
            if (isGraphMouseDown == true)
            {
                this.isAutoMove = false;
                pGraphEnd = Mouse.GetPosition(this);
                double XGraphSpan = pGraphEnd.X - pGraphStart.X;
                double XGraphSpanVal = 0;

                if ((ZoomRegion.Margin.Left + XGraphSpan) < 0)
                {
                    XGraphSpanVal = 0;
                }
                else
                {
                    XGraphSpanVal = (ZoomRegion.Margin.Left + XGraphSpan);
                }

                // This bound uses ActualWidth with no slack; on this early return isGraphMouseDown
                // stays set until HiddenRegion_MouseLeave or PnlGraphLegend_MouseEnter clears it.
                if ((XGraphSpanVal + ZoomRegion.ActualWidth) > (GraphControlWidth))
                {
                    return;
                }
                ZoomRegion.Margin = new Thickness(XGraphSpanVal, 0, 0, 0);
                Zoom_StartX = XGraphSpanVal;
                this.isMouseDown = false;
                this.isGraphMouseDown = false;
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// A press on the plot panel sets both the vertical and the panel drag flags, so one move
        /// can shift both strips.
        /// </summary>
        private void PnlGraphEvent_MouseMove(object sender, MouseEventArgs e)
        {
            Point pEnd = Mouse.GetPosition(this);
            if (this.isVMouseDown == true)
            {
                YSpan = pVStart.Y - pEnd.Y;
                if (Math.Abs(YSpan) > 10)
                {
                    pVStart = pEnd;
                    double YSpanVal = 0;

                    if ((VZoomRegion.Margin.Bottom + YSpan) < 0)
                    {
                        YSpanVal = 0;
                    }
                    else
                    {
                        YSpanVal = (VZoomRegion.Margin.Bottom + YSpan);
                    }

                    if ((YSpanVal + VZoomRegion.Height) > (this.GraphVControlHeight + 10))
                    {
                        return;
                    }
                    VZoomRegion.Margin = new Thickness(0, 0, 0, YSpanVal);
                    Zoom_StartY = YSpanVal;
                }
            }
            if (isGraphMouseDown == true)
            {
                // Dragging right raises the strip's left margin, moving the window towards later
                // data.
                XGraphSpan = pEnd.X - pGraphStart.X;
                if (Math.Abs(XGraphSpan) > 10)
                {
                    this.isAutoMove = false;
                    pGraphStart = pEnd;
                    double XGraphSpanVal = 0;

                    if ((ZoomRegion.Margin.Left + XGraphSpan) < 0)
                    {
                        XGraphSpanVal = 0;
                    }
                    else
                    {
                        XGraphSpanVal = (ZoomRegion.Margin.Left + XGraphSpan);
                    }

                    // Here the bound allows 10 pixels of slack and uses Width, unlike the
                    // button-up handler.
                    if ((XGraphSpanVal + ZoomRegion.Width) > (GraphControlWidth + 10))
                    {
                        return;
                    }
                    ZoomRegion.Margin = new Thickness(XGraphSpanVal, 0, 0, 0);
                    Zoom_StartX = XGraphSpanVal;
                }
            }


        }

        /// <summary>
        /// Starts a panel drag and a vertical drag from the same point and clears isMouseDown so
        /// the hidden-region drag is not active at the same time.
        /// </summary>
        private void PnlGraphEvent_MouseDown(object sender, MouseButtonEventArgs e)
        {
            isGraphMouseDown = true;
            this.isMouseDown = false;
            this.Cursor = Cursors.Hand;
            pGraphStart = Mouse.GetPosition(this);
            XGraphSpan = 0;
            isVMouseDown = true;
            this.Cursor = Cursors.Hand;
            pVStart = Mouse.GetPosition(this);
        }

        private void HiddenRegion_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Stores the owning window and graph name and shows or collapses the popup and import
        /// links.
        /// </summary>
        public void SetActionOption(string mGraphName, bool showPopupOption, bool showImportOption, MainWindow mParent)
        {
            this.Parent = mParent;
            GraphName = mGraphName;
            if (showPopupOption == true)
            {
                lnkPopup.Visibility = Visibility.Visible;
            }
            else
            {
                lnkPopup.Visibility = Visibility.Collapsed;
            }
            if(showImportOption == true)
            {
                Import_Port1.Visibility = Visibility.Visible;
            }
            else
            {
                Import_Port1.Visibility = Visibility.Collapsed;
            }
        }
        private void HiddenRegion_MouseLeave(object sender, MouseEventArgs e)
        {
            isGraphMouseDown = false;
            isMouseDown = false;
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Recomputes the track sizes: width minus three 30-pixel margins and height minus 80, each
        /// updated only above its threshold, so smaller sizes keep the previous values. The
        /// vertical strip then fills the track at the bottom and the view jumps to the newest data.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            try
            {
                if (sizeInfo.NewSize.Width > 90)
                {
                    GraphControlWidth = sizeInfo.NewSize.Width - 30 - 30 - 30;
                }
                if (sizeInfo.NewSize.Height > 80)
                {
                    GraphVControlHeight = sizeInfo.NewSize.Height - 80;
                }
                VZoomRegion.Height = GraphVControlHeight;
                Zoom_StartY = 0;
                ResetZoom();
            }
            catch (Exception)
            {

            }
            // Runs even when the code above threw, so base layout handling is not skipped.
            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Ends a drag begun on the hidden region, applying the offset left since the last accepted
        /// step and turning auto-follow off.
        /// </summary>
        private void ZoomRegion_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isMouseDown == true)
            {
                this.isAutoMove = false;
                pEnd = Mouse.GetPosition(this);
                double XSpan = pEnd.X - pStart.X;
                double XSpanVal = 0;

                if ((ZoomRegion.Margin.Left + XSpan) < 0)
                {
                    XSpanVal = 0;
                }
                else
                {
                    XSpanVal = (ZoomRegion.Margin.Left + XSpan);
                }

                // As in the panel handler, this early return keeps isMouseDown set, but the cursor
                // is not reset either.
                if ((XSpanVal + ZoomRegion.ActualWidth) > (GraphControlWidth))
                {
                    return;
                }
                ZoomRegion.Margin = new Thickness(XSpanVal, 0, 0, 0);
                Zoom_StartX = XSpanVal;
                this.isMouseDown = false;
            }
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Moves the strip in steps larger than 10 pixels; each accepted step becomes the new
        /// anchor and passes through Zoom_StartX to the chart.
        /// </summary>
        private void ZoomRegion_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.isMouseDown == true)
            {
                Point pEnd = Mouse.GetPosition(this);
                XSpan = pEnd.X - pStart.X;
                if (Math.Abs(XSpan) > 10)
                {
                    this.isAutoMove = false;
                    pStart = pEnd;
                    double XSpanVal = 0;

                    if ((ZoomRegion.Margin.Left + XSpan) < 0)
                    {
                        XSpanVal = 0;
                    }
                    else
                    {
                        XSpanVal = (ZoomRegion.Margin.Left + XSpan);
                    }

                    if ((XSpanVal + ZoomRegion.Width) > (GraphControlWidth + 10))
                    {
                        return;
                    }
                    ZoomRegion.Margin = new Thickness(XSpanVal, 0, 0, 0);
                    Zoom_StartX = XSpanVal;
                }
            }
        }

        /// <summary>
        /// Starts a drag on the hidden region from the current pointer position.
        /// </summary>
        private void ZoomRegion_MouseDown(object sender, MouseButtonEventArgs e)
        {
            isMouseDown = true;
            this.Cursor = Cursors.Hand;
            pStart = Mouse.GetPosition(this);
        }

        private void Chrt_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Data value at the bottom of the vertical track, set by the vertical refit.
        /// </summary>
        public double Zoom_MinY
        {
            get
            {
                return _zoomMinY;
            }
            set
            {
                _zoomMinY = value;
            }
        }
        private double _zoomMinY = 0;
        /// <summary>
        /// Converts the strip's bottom margin to a chart origin: data per pixel = PlotHeight /
        /// strip height, and origin = (start - Zoom_MinY) * that + Zoom_MinY. With PlotHeight 25, a
        /// 200-pixel strip, margin 40 and minimum 0, the origin is 40 * 0.125 = 5.
        /// </summary>
        public double Zoom_StartY
        {
            get
            {
                return _zoomStartY;
            }
            set
            {
                _zoomStartY = value;
                // A zero plot height becomes 1 so the scale below is not 0.
                if (chrt.PlotHeight == 0)
                    chrt.PlotHeight = 1;
                double ScaleFactor = chrt.PlotHeight / VZoomRegion.Height;
                double ZoomCtrlFactor = VZoomRegion.Height / GraphVControlHeight;

                double VZoomCalc = (_zoomStartY - _zoomMinY) * ScaleFactor;

                double ExtractValue = _zoomStartY * 1;

                CurrentOriginalY = (VZoomCalc * Y_ZoomFactor);
                chrt.PlotOriginY = VZoomCalc + _zoomMinY;
            }
        }
        /// <summary>
        /// CurrentOriginalX is the left X of the visible window in data units. CurrentMaxY and
        /// CurrentMinY hold the top and bottom used by the update methods, and CurrentMaxX holds
        /// the largest newest X among the series.
        /// </summary>
        public double CurrentOriginalY { get; set; } = 0;
        public double CurrentOriginalX { get; set; } = 0;
        public double CurrentMaxY { get; set; } = 0;
        public double CurrentMaxX { get; set; } = 0;
        public double CurrentMinY { get; set; } = 0;
        double _zoomStartY = 0;
        /// <summary>
        /// Hundle Y Zoom
        /// </summary>
        public double Y_ZoomFactor
        {
            get
            {
                return _Y_ZoomFactor;
            }
            set
            {
                _Y_ZoomFactor = value;
            }
        }
        /// <summary>
        /// Vertical magnification; the link and button handlers keep it at 1 or more, and
        /// VResetZoom divides both the track height and the plot height by it.
        /// </summary>
        double _Y_ZoomFactor = 1;
        /// <summary>
        /// Converts the strip's left margin to data X: origin = margin * Point_ScaleFactor *
        /// X_ZoomFactor. With a 600-pixel track and 800 raw points (1.333 points per pixel), margin
        /// 300 is point 400, and with X_ZoomFactor 0.25 the origin is 100. The visible series are
        /// then replotted from that origin over ZoomPoint * X_ZoomFactor.
        /// </summary>
        public double Zoom_StartX
        {
            get
            {
                return _zoomStartX;
            }
            set
            {
                _zoomStartX = value;
                double ScaleCalc = _zoomStartX * Point_ScaleFactor;
                double PointZoomCalc = _zoomStartX * Point_ZoomFactor;
                CurrentOriginalX = ScaleCalc * X_ZoomFactor;

                chrt.PlotOriginX = CurrentOriginalX;
                chrt.PlotWidth = this.ZoomPoint * X_ZoomFactor;

                foreach (KeyValuePair<string, CLineGraph> kvp in dictLineGraph)
                {
                    if (kvp.Value.lineChart.Visibility == System.Windows.Visibility.Visible)
                    {
                        if (kvp.Value.chrtData.valX.Count > 0)
                        {
                            if (this.ZoomPoint > MaxPoint)
                            {
                                int CalcSize = (int)(this.ZoomPoint / MaxPoint);
                                if (CalcSize < 1)
                                {
                                    CalcSize = 1;
                                }
                                this.lblLowRes.Visibility = System.Windows.Visibility.Hidden;
                                kvp.Value.Plot(CalcSize, CurrentOriginalX, CurrentOriginalX + (this.ZoomPoint * X_ZoomFactor), 1000);
                            }
                            else
                            {
                                this.lblLowRes.Visibility = System.Windows.Visibility.Hidden;
                                kvp.Value.Plot(1, CurrentOriginalX, CurrentOriginalX + (this.ZoomPoint * X_ZoomFactor), 1000);
                            }

                        }
                    }
                }
            }
        }
        double _zoomStartX = 0;
        /// <summary>
        /// Number of windows in the data (total / ZoomPoint, at least 1); the strip width is the
        /// track width divided by it.
        /// </summary>
        public double Point_ZoomFactor
        {
            get
            {
                return _point_zoomFactor;
            }
            set
            {
                _point_zoomFactor = value;
            }
        }
        /// <summary>
        /// Points per pixel of the track, computed from the unrounded total.
        /// </summary>
        public double Point_ScaleFactor
        {
            get
            {
                return _point_ScaleFactor;
            }
            set
            {
                _point_ScaleFactor = value;
            }
        }
        double _point_ScaleFactor = 0;
        double _point_zoomFactor = 0;
        /// <summary>
        /// Hundle X Zoom
        /// </summary>
        public double X_ZoomFactor
        {
            get
            {
                return _X_ZoomFactor;
            }
            set
            {
                _X_ZoomFactor = value;
            }
        }

        /// <summary>
        /// Data X per point: the newest X divided by the raw total, or 1 when the total is below
        /// 20. It is 0 until GraphTotalPoint is first set to a nonzero value, and ResetZoom uses 1
        /// in its place only for the width.
        /// </summary>
        double _X_ZoomFactor = 0;
        /// <summary>
        /// Number of points in the visible window; starts at 20 and is changed in steps by the zoom
        /// links and buttons.
        /// </summary>
        public double ZoomPoint
        {
            get
            {
                return _ZoomPoint;
            }
            set
            {
                _ZoomPoint = value;
            }
        }
        /// <summary>
        /// Starting window of 20 points.
        /// </summary>
        double _ZoomPoint = 20;
        /// <summary>
        /// Sets every derived scale from the raw total and afterwards stores a rounded value;
        /// assigning 0 stores it and leaves all factors unchanged. With 800 points, ZoomPoint 50, a
        /// 600-pixel track and newest X 200 this gives Point_ZoomFactor 16, a 37.5-pixel strip,
        /// 1.333 points per pixel and X_ZoomFactor 0.25.
        /// </summary>
        public double GraphTotalPoint
        {
            get
            {
                return _GraphTotalPoint;
            }
            set
            {
                _GraphTotalPoint = value;
                if (_GraphTotalPoint == 0)
                    return;
                // Rounds up to the next multiple of 20 strictly above: 800 becomes 820, 50 becomes
                // 60 and 40 becomes 60.
                int axisNum = (int)(_GraphTotalPoint / 20);
                double AbsorbVal = 20 * (axisNum + 1);
                Point_ZoomFactor = (_GraphTotalPoint) / ZoomPoint;
                if (Point_ZoomFactor <= 1)
                {
                    Point_ZoomFactor = 1;
                }
                double MaxWidth = this.GraphControlWidth / Point_ZoomFactor;
                ZoomRegion.Width = MaxWidth;
                double WidthRatio = (this.GraphControlWidth + MaxWidth) / MaxWidth;
                // The newest X is taken before X_ZoomFactor is computed from it just below.
                CurrentMaxX = GetGraphMax_X();
                Point_ScaleFactor = (_GraphTotalPoint) / this.GraphControlWidth;
                if (_GraphTotalPoint < 20)
                {
                    X_ZoomFactor = 1;
                }
                else
                {
                    X_ZoomFactor = CurrentMaxX / _GraphTotalPoint;
                }

                // The unrounded copy is saved first; the backing field is then overwritten, so the
                // getter returns the rounded value.
                GraphTotalPoint_unscaled = _GraphTotalPoint;
                _GraphTotalPoint = AbsorbVal;
            }
        }
        double _GraphTotalPoint = 0;

        /// <summary>
        /// Returns the largest last X among the non-empty series, or 0 when there are none or an
        /// exception occurs; each series' last element counts as its maximum, which holds when X
        /// values are appended in increasing order as the UpdateGraph overloads do.
        /// </summary>
        public double GetGraphMax_X()
        {
            try
            {
                double TotalXVal = 0;
                foreach (CLineGraph kvp in dictLineGraph.Values)
                {

                    if (kvp.chrtData.valX.Count > 0)
                    {
                        double loopVal = kvp.chrtData.valX[kvp.chrtData.valX.Count - 1];
                        if (loopVal > TotalXVal)
                        {
                            TotalXVal = loopVal;
                        }
                    }
                }

                return TotalXVal;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Empties every series, resets the visible range to width 50 and height 10, the newest X
        /// and the backup counter, then runs ResetScale; with clearTimebase the next sample starts
        /// again at X 0. Exceptions are ignored.
        /// </summary>
        public void ClearGraph(bool clearTimebase = false)
        {
            try
            {
                this.CurrentOriginalX = 0;
                this.CurrentMaxX = 50;
                this.CurrentMaxY = 10;
                this.chrt.PlotHeight = CurrentMaxY;
                this.chrt.PlotWidth = CurrentMaxX;
                this.chrt.PlotOriginX = CurrentOriginalX;
                int_Current_X = 0;
                SaveDataForBackupCount = 1;
                this.lblLowRes.Visibility = System.Windows.Visibility.Hidden;
                foreach (CLineGraph kvp in dictLineGraph.Values)
                {
                    kvp.CurrentGraphX = 0;
                    kvp.ClearGraph();
                }
                ResetScale();
                if (clearTimebase == true)
                {
                    CurrentTimebase_Offset = -1;
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Shared generator; the lock is there because System.Random is not safe for concurrent
        /// use.
        /// </summary>
        private static readonly Random random = new Random();
        private static readonly object syncLock = new object();
        public static double RandomNumber()
        {
            lock (syncLock)
            {
                // synchronize
                return random.NextDouble();
            }
        }
        /// <summary>
        /// Generates test data. DMax 1 adds one random Y to each series through UpdateGraph; larger
        /// values append DMax points straight to the raw lists, with X continuing from the series'
        /// count as point indices (100 existing points and DMax 3 give 100, 101, 102) and Y in [0,
        /// 1), then rescale. With no series the ElementAt call outside the try throws to the
        /// caller.
        /// </summary>
        public void FakeDataPoint(int DMax = 10000)
        {
            int Count = 0;
            int n = 0;

            Count = dictLineGraph.ElementAt(0).Value.chrtData.valX.Count;
            try
            {
                foreach (KeyValuePair<string, CLineGraph> enumerator in dictLineGraph)
                {
                    Count = dictLineGraph.ElementAt(n).Value.chrtData.valX.Count;
                    if (DMax == 1)
                    {
                        UpdateGraph(dictLineGraph.ElementAt(n).Key, new Random().NextDouble());
                    }
                    else
                    {
                        List<double> valX = Enumerable.Range(0, DMax).Select(x => (double)(x + Count)).ToList();
                        List<double> valY = Enumerable.Range(0, DMax).Select(x => RandomNumber()).ToList();
                        try
                        {
                            dictLineGraph.ElementAt(n).Value.chrtData.valX.AddRange(valX);
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            dictLineGraph.ElementAt(n).Value.chrtData.valY.AddRange(valY);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    n++;
                }
                if (DMax > 1)
                {
                    this.ResetScale();
                }
                // Debug labels: raw count and buffer count of the first series, and the number of
                // series.
                this.lbl1.Text = "Raw:" + this.dictLineGraph.ElementAt(0).Value.chrtData.valX.Count.ToString();
                this.lbl2.Text = "Buf:" + this.dictLineGraph.ElementAt(0).Value.chrtData.Buffer_valX.Count.ToString();
                this.lbl3.Text = "gLine:" + this.dictLineGraph.Count.ToString();
            }
            catch (Exception Ex)
            {
                MessageBox.Show("Error Faking@Count:  " + Count.ToString() + " \ni= " + n.ToString() + "\n\n" + Ex.Message + "\n" + Ex.StackTrace, "Error Faking Data Point", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Each hyperlink's Uri text names a command; bFitAllNew is cleared first, so only "Fit"
        /// leaves it on.
        /// </summary>
        private void Graph_Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            bFitAllNew = false;
             string text = e.Uri.ToString();
            if (text != null)
            {
                switch (text)
                {
                    case "V_ZoomOut":
                        // Vertical zoom factor floors at 1; the strip is resized without being
                        // moved to the bottom.
                        Y_ZoomFactor--;
                        if (Y_ZoomFactor <= 0)
                        {
                            Y_ZoomFactor = 1;
                        }
                        this.VResetZoom(ZoomType.Out, false);
                        break;
                    case "V_ZoomIn":
                        Y_ZoomFactor++;
                        this.VResetZoom(ZoomType.In, false);
                        break;
                    case "HideLegend":
                        this.HideGraphLegend();
                        break;
                    case "ShowLegend":
                        this.ShowGraphLegend();
                        break;
                    // ResetScale turns auto-follow back on and shows the newest window, and
                    // pending drags are dropped.
                    case "ContinueTrace":
                        this.ResetScale();
                        isMouseDown = false;
                        isGraphMouseDown = false;
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            this.pnlLive.Visibility = System.Windows.Visibility.Hidden;
                        }));
                        break;
                    case "Clear":
                        if (MessageBox.Show("Confirm Clearing All Data?", "Clear All", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            // After confirmation the data and timebase are cleared; a standalone
                            // graph also removes its series, with the keys copied first because
                            // RemoveGraph changes dictLineGraph.
                            ClearGraph(clearTimebase: true);
                            if (isStandaloneGraph == true)
                            {
                                List<string> RemovableKey = new List<string>();
                                foreach (string strKey in dictLineGraph.Keys)
                                {
                                    RemovableKey.Add(strKey);
                                }
                                foreach (string strKey in RemovableKey)
                                {
                                    this.RemoveGraph(strKey);
                                }
                            }
                        }
                        break;
                    case "Popup":
                        // Only graph names "1" and "2" open a popup, and both use Parent.
                        if (GraphName == "1")
                        {
                            Parent.ShowPopupGraph_Chart1();
                        }
                        else if (GraphName == "2")
                        {
                            Parent.ShowPopupGraph_Chart2();
                        }                        
                        break;
                    case "ResetScale":
                        this.ResetScale();
                        break;
                    case "Export":
                        ExportGraphData();
                        break;
                    case "Import":
                        ImportGraphData();
                        break;
                    case "Fit":
                        bFitAllNew = true;
                        this.ClearBuffer();
                        this.FitAll();
                        this.Redraw();
                        break;
                    case "ZoomOut":
                        // Step sizes grow with the window: below 50 add 10 (capped at 50), below
                        // 500 add 50, below 5000 add 500, otherwise add 1000; 20 goes to 30, 40,
                        // 50 and then 100. ResetZoom then keeps the strip's right edge in place.
                        if (ZoomPoint < 50)
                        {
                            ZoomPoint = ZoomPoint + 10;
                            if (ZoomPoint >= 50)
                            {
                                ZoomPoint = 50;
                            }
                        }
                        else if (ZoomPoint < 500)
                        {
                            ZoomPoint = ZoomPoint + 50;
                            if (ZoomPoint >= (5 * 1000))
                            {
                                ZoomPoint = 5 * 1000;
                            }
                        }
                        else if (ZoomPoint < (5 * 1000))
                        {
                            ZoomPoint = ZoomPoint + 500;
                        }
                        else
                        {
                            ZoomPoint = ZoomPoint + 1000;
                        }
                        this.ResetZoom(ZoomType.Out, false);
                        break;
                    case "ZoomIn":
                        // Mirror steps: up to 50 subtract 10 (not below 10), up to 500 subtract 50
                        // and up to 5000 subtract 100 (neither below 50), otherwise subtract 500;
                        // 5500 goes to 5000 and then 4900.
                        if (ZoomPoint <= 50)
                        {
                            ZoomPoint = ZoomPoint - 10;
                            if (ZoomPoint <= 10)
                            {
                                ZoomPoint = 10;
                            }
                        }
                        else if (ZoomPoint <= 500)
                        {
                            ZoomPoint = ZoomPoint - 50;
                            if (ZoomPoint <= 50)
                            {
                                ZoomPoint = 50;
                            }
                        }
                        else if (ZoomPoint <= (5 * 1000))
                        {
                            ZoomPoint = ZoomPoint - 100;
                            if (ZoomPoint <= 50)
                            {
                                ZoomPoint = 50;
                            }
                        }
                        else
                        {
                            ZoomPoint = ZoomPoint - 500;
                        }
                        this.ResetZoom(ZoomType.In, false);
                        break;
                    case "ShowAllGraph":
                        foreach (KeyValuePair<string, CLineGraph> kvp in dictLineGraph)
                        {
                            // Each line made visible triggers a vertical refit through its
                            // visibility handler.
                            dictLineGraph[kvp.Key].lineChart.Visibility = Visibility.Visible;
                        }
                        break;                    
                }
            }
        }

        /// <summary>
        /// Without a path a save dialog asks for one, and cancelling returns. ".csv" is appended
        /// unless the path already contains it. The first row holds each series' description
        /// followed by two commas, the second "X,Y," per series, and then one row per sample index;
        /// ImportGraphData reads this layout back.
        /// </summary>
        public void ExportGraphData(string strPath = "")
        {
            try
            {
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
                    string strSavePath = strPath;
                    if (strSavePath.Contains(".csv") == false)
                    {
                        strSavePath = strSavePath + ".csv";
                    }
                        System.IO.StreamWriter S = new System.IO.StreamWriter(strSavePath, false);
                    string strToWrite;
                    string[] strLineKeys = new string[dictLineGraph.Keys.Count];
                    int n = 0;
                    string strLineName = "";
                    string strLineXY = "";
                    foreach (string strKey in dictLineGraph.Keys)
                    {
                        strLineKeys[n++] = strKey;
                        strLineName = strLineName +  dictLineGraph[strKey].lineChart.Description + ",,";
                        strLineXY = strLineXY + "X,Y,";
                    }
                    S.WriteLine(strLineName);
                    S.WriteLine(strLineXY);
                    int rowIndex = 0;
                    bool anyLineLeft = true;
                    // The loop ends after writing a row in which every series had run out, so the
                    // file ends with one row of empty pairs; a series with 3 points beside one
                    // with 1 point gives rows of 2, 1 and 1 filled pairs and then that empty row.
                    while (anyLineLeft)
                    {
                        strToWrite = "";
                        anyLineLeft = false;
                        foreach (string strKey in dictLineGraph.Keys)
                        {
                            if (dictLineGraph[strKey].chrtData.valX.Count > rowIndex)
                            {
                                anyLineLeft = true;
                                // X is rounded to 2 decimals and both numbers use the current
                                // culture's format.
                                strToWrite = strToWrite + Math.Round(dictLineGraph[strKey].chrtData.valX[rowIndex], 2).ToString() + "," + dictLineGraph[strKey].chrtData.valY[rowIndex].ToString() +",";
                            }
                            else
                            {
                                // An exhausted series keeps its two columns empty so later pairs
                                // stay aligned.
                                strToWrite = strToWrite + ",,";
                            }
                        }
                        S.WriteLine(strToWrite);
                        rowIndex += 1;
                    }
                    S.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Graph", "ExportGraphData(string strPath = \"\")", ex.Message);
            }
        }
        /// <summary>
        /// Without a path an open dialog asks for one, and cancelling returns. Names at even
        /// positions of the first line become new series, unless the graph is standalone all
        /// existing series are removed first, and each later line's pairs are added in order to the
        /// new series before everything is fitted.
        /// </summary>
        public void ImportGraphData(string strPath = "")
        {
            try
            {
                if (strPath == "")
                {
                    System.Windows.Forms.OpenFileDialog objOFD = new System.Windows.Forms.OpenFileDialog();
                    if (objOFD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        strPath = objOFD.FileName;
                    }
                    else
                    {
                        return;
                    }
                }
                if (strPath != "")
                {
                    string strLoadPath = strPath;
                    StreamReader strReader = new StreamReader(strLoadPath);
                    string fileContent = strReader.ReadToEnd();
                    string[] lineContent;
                    lineContent = fileContent.Split('\n');
                    string strLine = lineContent[0].Replace("\r", "");
                    string[] arrElleZa = strLine.Split(',');
                    if (isStandaloneGraph == false)
                    {
                        List<string> RemovableKey = new List<string>();
                        foreach (string strKey in dictLineGraph.Keys)
                        {
                            RemovableKey.Add(strKey);
                        }
                        foreach (string strKey in RemovableKey)
                        {
                            this.RemoveGraph(strKey);
                        }
                    }
                    
                    // With the old series removed the index starts at 0 (Blue); a standalone graph
                    // with 3 series starts at index 2.
                    int arrColorCount = dictLineGraph.Count-1;
                    if (arrColorCount < 0)
                    {
                        arrColorCount = 0;
                    }
                    List<string> arrLineGraphKeys = new List<string>();

                    for (int i = 0; i < arrElleZa.Length; i += 2)
                    {
                        if (arrElleZa[i] != "")
                        {
                            System.Drawing.Color colorPicked;
                            if (arrColorCount < arrColorCode.Length)
                            {
                                colorPicked = System.Drawing.Color.FromName(arrColorCode[arrColorCount]);
                            }
                            else
                            {
                                System.Random rdm = new Random();
                                // Random channels below 100 give dark colours.
                                colorPicked = System.Drawing.Color.FromArgb(rdm.Next(100), rdm.Next(100), rdm.Next(100));
                            }
                            if (dictLineGraph.ContainsKey(arrElleZa[i]) == false)
                            {
                                this.AddGraph(arrElleZa[i], colorPicked, enumLineConversion: null, true);
                                arrLineGraphKeys.Add(arrElleZa[i]);
                            }
                            else
                            {
                                string textName = arrElleZa[i];
                                int nCount = 0;
                                foreach (string existingKey in dictLineGraph.Keys)
                                {
                                    // Counts keys that begin with the name, including the
                                    // identical one, so a first duplicate of "Voltage" becomes
                                    // "Voltage-1", and with "Voltage-1" present as well it becomes
                                    // "Voltage-2".
                                    if (existingKey.IndexOf(textName) == 0)
                                    {
                                        nCount++;
                                    }
                                }
                                this.AddGraph(textName + "-" + nCount.ToString(), colorPicked, enumLineConversion: null, true);
                                arrLineGraphKeys.Add(textName + "-" + nCount.ToString());
                            }
                            arrColorCount = arrColorCount + 1;
                        }
                    }
                    
                    // Only the series just added remain in the non-standalone case, so this
                    // empties those new series before any rows are read.
                    if (isStandaloneGraph == false)
                    {
                        foreach (string strKey in dictLineGraph.Keys)
                        {
                            dictLineGraph[strKey].ClearGraph();
                        }
                    }
                    // Rows 0 and 1 are the name and X,Y headers.
                    for (int n = 2; n < lineContent.Length; n++)
                    {
                        if (lineContent[n].Trim() != "")
                        {
                            string[] splitVal = lineContent[n].Trim().Split(',');
                            int nVal = 0;
                            foreach (string objLineName in arrLineGraphKeys)
                            {
                                // Only the X column is checked for presence; a missing or bad Y
                                // makes double.Parse throw, which skips that pair.
                                if (splitVal.Length > nVal)
                                {
                                    try
                                    {
                                        double check;
                                        if (double.TryParse(splitVal[nVal], out check))
                                        {
                                            // A pair whose X does not parse under the current
                                            // culture is skipped, so the empty pairs written by
                                            // the export are ignored.
                                            dictLineGraph[objLineName].AddPoint(double.Parse(splitVal[nVal]), double.Parse(splitVal[nVal + 1]), true);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else
                                {
                                    break;
                                }
                                nVal += 2;
                            }
                        }
                    }
                    FitAll();
                    strReader.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Graph", "ImportGraphData(string strPath = \"\")", ex.Message);
            }
        }

        /// <summary>
        /// The checkbox Tag carries the series key; unchecking hides the line, and the visibility
        /// handler refits the vertical range.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox cBox = sender as System.Windows.Controls.CheckBox;
            string strKey = cBox.Tag.ToString();
            dictLineGraph[strKey].lineChart.Visibility = cBox.IsChecked == true ? System.Windows.Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Formats #RRGGBB in upper-case hex and drops alpha, so Color.Red gives "#FF0000".
        /// </summary>
        string HexConverter(System.Drawing.Color c)
        {
            return ("#" + c.R.ToString("X2") + c.G.ToString("X2") +
                    c.B.ToString("X2"));
        }
        /// <summary>
        /// Opens the colour picker preset to the selected line's colour, applies the chosen colour
        /// to the line's stroke, replaces the legend entry at the same index with a new LegentItem
        /// and passes that new item to OnLineColorChanged. With no selection the dereference throws
        /// and is logged.
        /// </summary>
        public void LineMenuColor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PowerApp.Controls.frmColorPicker objcolorPicker = new Controls.frmColorPicker();
                LegentItem selectedLegend = lstLegend.SelectedItem as LegentItem;
                int colorNumber = 0;
                // Strings longer than 7 characters are taken as #AARRGGBB; a 7-character #RRGGBB
                // gets "FF" in place of "#", so "#FF0000" parses as the opaque FFFF0000.
                if (selectedLegend.LineColor.Length > 7)
                {
                    colorNumber = int.Parse(selectedLegend.LineColor.Replace("#", ""), System.Globalization.NumberStyles.HexNumber);
                }
                else
                {
                    colorNumber = int.Parse(selectedLegend.LineColor.Replace("#", "FF"), System.Globalization.NumberStyles.HexNumber);
                }
                System.Drawing.Color color = System.Drawing.Color.FromArgb(colorNumber);
                System.Drawing.Color objDrawColor = color;
                System.Windows.Media.Color winColor = System.Windows.Media.Color.FromArgb(objDrawColor.A, objDrawColor.R, objDrawColor.G, objDrawColor.B);
                objcolorPicker.SetColor(winColor);
                objcolorPicker.ShowDialog();
                System.Windows.Media.Color AssignColor = objcolorPicker.SelectedColor;
                System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush();
                brush.Color = AssignColor;

                dictLineGraph[selectedLegend.Description].lineChart.Stroke = brush;
                selectedLegend.LineColor = AssignColor.ToString();
                int n = 0;
                foreach (LegentItem objLegend in lstLegend.Items)
                {
                    if (objLegend.Description == selectedLegend.Description)
                        break;
                    n++;
                }
                lstLegend.Items.RemoveAt(n);
                LegentItem newLegend = new LegentItem { Description = selectedLegend.Description, LineColor = selectedLegend.LineColor, IsCheck = selectedLegend.IsCheck };
                lstLegend.Items.Insert(n, newLegend);
                if (this.OnLineColorChanged != null)
                {
                    this.OnLineColorChanged(this, newLegend);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Graph", "LineMenuColor_Click(object sender, RoutedEventArgs e)", ex.Message);
            }

        }
        public void LineMenuOffset_Click(object sender, RoutedEventArgs e)
        {            
            LegentItem selectedLegend = lstLegend.SelectedItem as LegentItem;
            // Cancelling the box returns an empty string, which is not numeric, so the offset
            // stays unchanged.
            string strInput = Microsoft.VisualBasic.Interaction.InputBox("Current Offset " + dictLineGraph[selectedLegend.Description].CurrentGraphOffset.ToString() + " s.\nPlease enter the offset value (in seconds s): ", "X Offset", "");
            if (Microsoft.VisualBasic.Information.IsNumeric(strInput))
            {
                // The new offset is stored on the series and FitAll replots so it takes effect.
                dictLineGraph[selectedLegend.Description].CurrentGraphOffset = double.Parse(strInput);
                this.FitAll();
            }
        }


        /// <summary>
        /// Handle V Zoom Out
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GraphVZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // The factor floors at 1 and the strip is resized without being moved to the bottom.
            Y_ZoomFactor--;
            if (Y_ZoomFactor <= 0)
            {
                Y_ZoomFactor = 1;
            }
            this.VResetZoom(ZoomType.Out, false);
        }
        /// <summary>
        /// Resizes the vertical strip to track height / Y_ZoomFactor and the plot height to
        /// (CurrentMaxY - CurrentMinY) / Y_ZoomFactor; with a 400-pixel track, factor 2 and a range
        /// of 25, the strip is 200 pixels and the height 12.5. Without a laid-out height it does
        /// nothing.
        /// </summary>
        public void VResetZoom(ZoomType zType = ZoomType.In, bool ShowLatest = true)
        {
            double heightVal;
            double HeightPointVal;

            double Margin_RightVal = VZoomRegion.Margin.Bottom + VZoomRegion.Height;
            if (this.GraphVControlHeight == 0)
            {
                return;
            }
            heightVal = this.GraphVControlHeight / Y_ZoomFactor;
            VZoomRegion.Height = heightVal;

            // If the resized strip would pass the track's top by more than 10 pixels, it is moved
            // down until its top meets the track top and the chart origin is reapplied.
            if (VZoomRegion.Height + VZoomRegion.Margin.Bottom > (this.GraphVControlHeight + 10))
            {
                double bVal = this.GraphVControlHeight - VZoomRegion.Height;
                VZoomRegion.Margin = new Thickness(0, 0, 0, bVal);
                Zoom_StartY = bVal;
            }
            HeightPointVal = (CurrentMaxY - CurrentMinY);
            chrt.PlotHeight = HeightPointVal / Y_ZoomFactor;
        }
        /// <summary>
        /// Recomputes GraphTotalPoint, reduces ZoomPoint until it fits, sizes the strip, then
        /// places the window at the newest data when ShowLatest is set or keeps the strip's right
        /// edge otherwise, and replots the visible series over that window.
        /// </summary>
        public void ResetZoom(ZoomType zType = ZoomType.In, bool ShowLatest = true)
        {
            double WidthVal;
            double leftVal;
            double PointVal;

            // The strip's right edge is captured before anything changes; the branch that keeps
            // the strip in place needs it.
            double Margin_RightVal = ZoomRegion.Margin.Left + ZoomRegion.Width;

            if (this.GraphControlWidth == 0)
            {
                return;
            }
            this.GraphTotalPoint = 0;
            foreach (CLineGraph kvp in dictLineGraph.Values)
            {
                if (kvp.chrtData.valX.Count > 0)
                {
                    this.GraphTotalPoint = kvp.chrtData.valX.Count * AcquisitionFactor;
                    break;
                }
            }
            if (GraphTotalPoint < 50)
            {
                GraphTotalPoint = 50;
            }
            // Point_ZoomFactor came from the GraphTotalPoint setter above, so it reflects
            // ZoomPoint before this loop reduces it.
            while (ZoomPoint > GraphTotalPoint)
            {
                ZoomPoint = ZoomPoint - 50;
            }

            PointVal = ZoomPoint;
            leftVal = 0;

            WidthVal = this.GraphControlWidth / Point_ZoomFactor;
            ZoomRegion.Width = WidthVal;
            if (ShowLatest == true)
            {
                leftVal = this.GraphControlWidth - WidthVal;
                ZoomRegion.Margin = new Thickness(leftVal, 0, 0, 0);
                // With a rounded total of 820, ZoomPoint 50 and X_ZoomFactor 0.25, the window
                // starts at 770 * 0.25 = 192.5 and is 12.5 wide.
                CurrentOriginalX = (GraphTotalPoint - ZoomPoint) * X_ZoomFactor;

                chrt.PlotOriginX = CurrentOriginalX;
                if (X_ZoomFactor == 0)
                {
                    chrt.PlotWidth = ZoomPoint * 1;
                }
                else
                {
                    chrt.PlotWidth = ZoomPoint * X_ZoomFactor;
                }
            }
            else
            {
                double ZoomPointRight = ZoomPoint * X_ZoomFactor;
                double RightCalc = (CurrentOriginalX + ZoomPointRight) / X_ZoomFactor;
                double LeftVal_Original = ZoomRegion.Margin.Left;
                // Keeps the right edge: with a 600-pixel track, 800 raw points and ZoomPoint 100
                // the strip is 75 pixels, so a right edge at 600 gives left 525, no pixels to its
                // right, and an origin of (800 - 100 - 0) * 0.25 = 175.
                leftVal = Margin_RightVal - WidthVal;
                ZoomRegion.Margin = new Thickness(leftVal, 0, 0, 0);
                double ScalingFactor = (GraphTotalPoint_unscaled / GraphControlWidth);
                double PointLength = GraphControlWidth - WidthVal - leftVal;
                double LeftAbsorbVal = PointLength * ScalingFactor;
                double LetCalOriginal = CurrentMaxX / GraphControlWidth;
                CurrentOriginalX = (GraphTotalPoint_unscaled - ZoomPoint - LeftAbsorbVal) * X_ZoomFactor;

                if (zType == ZoomType.In)
                {
                }
                else
                {
                    // Zooming out past the start pins the strip and the origin at 0, and the
                    // window is capped at the raw total.
                    if (leftVal < 0)
                    {
                        leftVal = 0;
                        ZoomRegion.Margin = new Thickness(leftVal, 0, 0, 0);
                        CurrentOriginalX = 0;
                        chrt.PlotOriginX = CurrentOriginalX;
                    }
                    if (ZoomPoint > GraphTotalPoint_unscaled)
                    {
                        ZoomPoint = GraphTotalPoint_unscaled;
                    }
                }
                chrt.PlotOriginX = CurrentOriginalX;
                chrt.PlotWidth = ZoomPoint * X_ZoomFactor;
            }

            foreach (CLineGraph kvp in dictLineGraph.Values)
            {
                if (kvp.lineChart.Visibility == System.Windows.Visibility.Visible)
                {
                    if (kvp.chrtData.valX.Count > 0)
                    {
                        // Windows wider than MaxPoint are drawn with a step of ZoomPoint /
                        // MaxPoint.
                        if (this.ZoomPoint > MaxPoint)
                        {
                            int CalcSize = (int)(this.ZoomPoint / MaxPoint);
                            if (CalcSize < 1)
                            {
                                CalcSize = 1;
                            }
                            this.lblLowRes.Visibility = System.Windows.Visibility.Hidden;
                            kvp.Plot(CalcSize, CurrentOriginalX, CurrentOriginalX + (this.ZoomPoint * X_ZoomFactor), 1000);
                        }
                        else
                        {
                            this.lblLowRes.Visibility = System.Windows.Visibility.Hidden;
                            kvp.Plot(1, CurrentOriginalX, CurrentOriginalX + (this.ZoomPoint * X_ZoomFactor), 1000);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handle V Zoom In
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GraphVZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Raises the vertical magnification with no upper limit and resizes the strip.
            Y_ZoomFactor++;
            this.VResetZoom(ZoomType.Out, false);
        }

        private void GraphZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Same stepping as the "ZoomOut" link, then the strip keeps its right edge.
            if (ZoomPoint < 50)
            {
                ZoomPoint = ZoomPoint + 10;
                if (ZoomPoint >= 50)
                {
                    ZoomPoint = 50;
                }
            }
            else if (ZoomPoint < 500)
            {
                ZoomPoint = ZoomPoint + 50;
                if (ZoomPoint >= (5 * 1000))
                {
                    ZoomPoint = 5 * 1000;
                }
            }
            else if (ZoomPoint < (5 * 1000))
            {
                ZoomPoint = ZoomPoint + 500;
            }
            else
            {
                ZoomPoint = ZoomPoint + 1000;
            }
            this.ResetZoom(ZoomType.Out, false);
        }

        private void GraphZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Same stepping as the "ZoomIn" link, then the strip keeps its right edge.
            if (ZoomPoint <= 50)
            {
                ZoomPoint = ZoomPoint - 10;
                if (ZoomPoint <= 10)
                {
                    ZoomPoint = 10;
                }
            }
            else if (ZoomPoint <= 500)
            {
                ZoomPoint = ZoomPoint - 50;
                if (ZoomPoint <= 50)
                {
                    ZoomPoint = 50;
                }
            }
            else if (ZoomPoint <= (5 * 1000))
            {
                ZoomPoint = ZoomPoint - 100;
                if (ZoomPoint <= 50)
                {
                    ZoomPoint = 50;
                }
            }
            else
            {
                ZoomPoint = ZoomPoint - 500;
            }
            this.ResetZoom(ZoomType.In, false);
        }
    }
}
